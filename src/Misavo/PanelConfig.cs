/*
 * Defines chainable styling helpers for text and buttons, plus an immutable panel description
 * whose init-only settings default to the theme's panel size, resizable, with no sections.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Misavo;

static class ElementExtensions
{
    /// <summary>
    /// Changes the given TextBlock and returns it, so the call can be chained.
    /// </summary>
    public static TextBlock Faint(this TextBlock text)
    {
        text.Foreground = Theme.InkFaint;
        return text;
    }

    public static ChromeButton Spaced(this ChromeButton key)
    {
        // Margin is 8 on the right and bottom only; left and top stay 0.
        key.Margin = new(0, 0, 8, 8);
        return key;
    }
}

internal sealed record PanelConfig(string Title, string Glyph, Color Tint)
{
    public Size BaseSize { get; init; } = Theme.PanelSize;
    public bool FixedSize { get; init; }
    public bool Resizable { get; init; } = true;
    public bool Minimizable { get; init; }
    public bool Removable { get; init; }
    public bool Closable { get; init; }
    public PanelToggle Toggle { get; init; }
    public PanelNudge Nudge { get; init; }
    public PanelSegments Segments { get; init; }
    public ClockPeek Peek { get; init; }
    /// <summary>
    /// Starts as an empty array rather than null.
    /// </summary>
    public PanelSection[] Sections { get; init; } = [];
}
