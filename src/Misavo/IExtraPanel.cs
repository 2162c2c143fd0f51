namespace Misavo;

/// <summary>Which extra page or tool panel this is.</summary>
internal enum ExtraPanelId { Whiteboard, Countdown, WebPage, Stopwatch, Landscape, Territory }

/// <summary>The parts every page or tool panel has in common — the engine doesn't know
/// or care which it is, it just needs them shown, refreshed, and closed.</summary>
internal interface IExtraPanel
{
    /// <summary>The panel itself.</summary>
    MovablePanel Panel { get; }

    /// <summary>Refreshed on workout change or when customizing starts or stops.</summary>
    void Refresh(bool customizing);

    /// <summary>This panel was closed — stop whatever it runs and pack it away.</summary>
    void Close();
}
