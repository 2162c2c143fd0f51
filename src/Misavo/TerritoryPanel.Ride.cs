using System.Windows.Input;

namespace Misavo;

internal sealed partial class TerritoryPanel
{
    /// <summary>
    /// Each tick feeds the game the clock, the watts and the steering, then draws
    /// what it returns. Held keys set a floor on the sensed watts, or coast.
    /// </summary>
    void Step()
    {
        // The Ride button counts presses, so a press toggles autopilot whatever has focus.
        if (ridePresses is { } before && sensors.RideAutopilotPresses != before)
            ToggleAutopilot();
        ridePresses = sensors.RideAutopilotPresses;
        // Until the saved board is in, the game is not stepped.
        if (!ready) return;                       // not while the load would clobber them
        var snapshot = sensors.Snapshot;
        double now = SensorStore.Now;
        double watts = snapshot.HasPower ? snapshot.PowerWatts : 0;
        if (held.Contains(Key.W) || held.Contains(Key.Up)) watts = Math.Max(watts, PedalWatts);
        if (held.Contains(Key.S) || held.Contains(Key.Down)) watts = 0;   // S is coast, not reverse
        int keySteer = (held.Contains(Key.D) || held.Contains(Key.Right) ? 1 : 0)
                 - (held.Contains(Key.A) || held.Contains(Key.Left) ? 1 : 0);
        // Keys and the Ride's steering add up, clamped to one turn each way.
        sbyte steering = (sbyte)Math.Clamp(keySteer + sensors.RideSteer, -1, 1);

        var next = game.Step(new uniffi.misavo.TerritoryInput(
            now, watts, steering, autopilot, Board.ViewWidth, Board.ViewHeight));
        if (frame is { } previous)
        {
            // A capture counts only when the counter changes and is above zero, so a counter reset
            // to 0 does not flash.
            if (next.Captures != previous.Captures && next.Captures > 0) captureAt = now;
            if (next.TrailCuts != previous.TrailCuts) cutAt = now;
        }
        frame = next;
        double glow = captureAt is { } at ? Math.Max(0, 1 - (now - at) / HighlightSeconds) : 0;
        double cut = cutAt is { } cutTime ? Math.Max(0, 1 - (now - cutTime) / HighlightSeconds) : 0;
        board.Show(next, glow, cut);
        // Standings are rebuilt only when the revision changes or the list is empty, not on every
        // tick.
        if (frame is null || next.Revision != shownRevision || standings.Children.Count == 0)
        {
            shownRevision = next.Revision;
            ShowStandings(next);
        }
        // Runs every tick; the revision, interval and in-flight checks inside decide whether it
        // writes.
        Save();
    }
}
