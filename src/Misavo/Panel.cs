// A panel's body, declared in C#. A panel carries a title and a value, and may add a
// unit, a detail line, a progress fraction, a clock, a toggle, a stepper, a segmented
// control, a clock peek, or sections of labelled rows.
//
// Toggle, Nudge, Segments and Peek each carry the state a control shows and the
// handler it invokes.
using System;

namespace Misavo;

internal sealed record PanelToggle(bool IsOn, Action Action);

internal sealed record PanelNudge(Action Decrement, Action Increment);

/// <summary>
/// Record equality compares the Labels array by reference, so two instances holding separate arrays
/// with the same labels are not equal.
/// </summary>
internal sealed record PanelSegments(string[] Labels, int Selected, Action<int> Select);

internal sealed record ClockPeek(bool Held, Action<bool> Hold);

/// <summary>A clock line under the value: what it counts and its reading, such as
/// "step left" and "02:30".</summary>
internal sealed record PanelClock(string Label, string Reading);

/// <summary>
/// One labelled row inside a panel section.
/// </summary>
internal sealed record PanelSectionRow(
    int Id,
    string Label,
    string Value,
    SectionRowState State = SectionRowState.Plain
);

/// <summary>A named group of rows inside a panel.</summary>
internal sealed record PanelSection(
    string Id,
    string Title,
    string Summary,
    PanelSectionRow[] Rows
);

internal sealed record PanelContent(string Title, string Value)
{
    /// <summary>
    /// Unit and Detail default to empty strings, never null, unless set explicitly.
    /// </summary>
    public string Unit { get; init; } = "";
    public string Detail { get; init; } = "";
    public double? Progress { get; init; }
    public PanelClock? Clock { get; init; }
    public PanelToggle? Toggle { get; init; }
    public PanelNudge? Nudge { get; init; }
    public PanelSegments? Segments { get; init; }
    public ClockPeek? Peek { get; init; }
    /// <summary>
    /// Defaults to an empty array rather than null, so readers can iterate without a null check.
    /// Equality compares this array by reference, not by contents.
    /// </summary>
    public PanelSection[] Sections { get; init; } = Array.Empty<PanelSection>();
}
