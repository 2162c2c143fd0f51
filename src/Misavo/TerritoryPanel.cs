/*
 * Hosts the territory game as a movable overlay panel. The constructor creates a 2000 by 2000 cell
 * game, stacks the Board under a standings and status header, and starts a 30 Hz render-priority
 * timer whose ticks run Step. Key events fill the held set that Step reads. Autopilot flips are
 * stored in Settings and shown through the panel's AUTO segment. Close stops the timer, drops held
 * keys and forces a last save.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Misavo;

/// <summary>Territory game, live: pedal paints the board your rider owns.</summary>
internal sealed partial class TerritoryPanel : IExtraPanel
{
    /// <summary>
    /// Panel size in pixels. Board also derives its view height from this 300/360 ratio.
    /// </summary>
    private static readonly Size Size = new(360, 300);
    private const uint BoardCells = 2000;
    /// <summary>
    /// Holding W or Up raises the sensed watts to at least this, without lowering higher real
    /// power.
    /// </summary>
    const double PedalWatts = 200;
    /// <summary>
    /// Capture and trail-cut flashes fade linearly from 1 to 0 over this many seconds.
    /// </summary>
    const double HighlightSeconds = 1.5;
    /// <summary>
    /// Seconds between timed saves, measured on SensorStore.Now.
    /// </summary>
    const double SaveEvery = 20;
    const double TopSpeedKmh = 60;

    readonly SensorStore sensors;
    readonly AccountStore account;
    readonly uniffi.misavo.TerritoryGame game;
    /// <summary>
    /// Steering and pedal keys currently down. They are cleared on Close and LostFocus so a key
    /// released elsewhere does not stay held.
    /// </summary>
    readonly HashSet<Key> held = new();
    readonly DispatcherTimer tick = new(DispatcherPriority.Render) { Interval = TimeSpan.FromSeconds(1.0 / 30) };
    readonly Board board;
    readonly StackPanel standings;
    readonly TextBlock sync = Theme.Text("", 7, Theme.InkFaint, italic: true);
    PanelConfig config;
    bool autopilot;
    /// <summary>
    /// Stays null until the first Step, so the first press count read becomes a baseline rather
    /// than a toggle.
    /// </summary>
    int? ridePresses;
    /// <summary>
    /// ready is set when Load finishes either way. canSave is set only after a successful load, and
    /// saving keeps two saves from running at once.
    /// </summary>
    bool customizing, ready, canSave, saving;
    ulong savedRevision;
    double savedAt;
    uniffi.misavo.TerritoryFrame? frame;
    /// <summary>
    /// The revision the standings were last built for. Step rebuilds them only when this changes.
    /// </summary>
    ulong? shownRevision;
    double? captureAt, cutAt;
    readonly TextBlock help = Theme.Text("", 7, Theme.InkFaint, italic: true);

    public TerritoryPanel(SensorStore sensors, AccountStore account,
        GeometryStore geometry, Action onClose)
    {
        this.sensors = sensors;
        this.account = account;
        game = new uniffi.misavo.TerritoryGame(BoardCells, BoardCells);
        autopilot = Settings.GetBool("territory.autopilot");
        config = Config();
        board = new Board { Width = Size.Width, Height = Size.Height, ClipToBounds = true };
        standings = new StackPanel();

        var header = new DockPanel { Margin = new Thickness(8), LastChildFill = false,
            IsHitTestVisible = false };
        DockPanel.SetDock(standings, Dock.Top);
        var footer = new StackPanel();
        footer.Children.Add(sync);
        footer.Children.Add(help);
        DockPanel.SetDock(footer, Dock.Bottom);
        header.Children.Add(standings);
        header.Children.Add(footer);

        var root = new Grid { Width = Size.Width, Height = Size.Height, ClipToBounds = true };
        root.Children.Add(board);
        root.Children.Add(header);
        Panel = new MovablePanel(config, () => geometry.Geometry, value => geometry.Geometry = value,
            root, onClose);

        // The timer starts before the load completes; Step returns early until ready is set, so
        // early ticks leave the game untouched.
        tick.Tick += (_, _) => Step();
        tick.Start();
        Load();
        // Must follow the Panel assignment, because it calls Panel.Update.
        ShowAutopilot();
    }

    public MovablePanel Panel { get; }

    public void Refresh(bool customizing)
    {
        // Kept so a later autopilot toggle redraws the header in the same mode.
        this.customizing = customizing;
        Panel.Update(config, customizing);
    }

    public void Close()
    {
        tick.Stop();
        held.Clear();
        // Forcing skips the revision and interval checks only. No save happens without a loaded
        // account board, or while another save is in flight.
        Save(force: true);
    }

    static readonly HashSet<Key> Keys = new()
        { Key.A, Key.D, Key.S, Key.W, Key.Left, Key.Right, Key.Down, Key.Up };

    public bool HandleKey(Key key, bool down)
    {
        // Returns false for non-steering keys and for presses chorded with Ctrl, Alt or Win, leaving
        // those to other handlers; Shift is allowed. A release always lets the key go.
        if (!Keys.Contains(key)
            || down && (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Windows)) != 0)
            return false;
        // Repeated key-down events add nothing new to the set.
        if (down)
            held.Add(key);
        else
            held.Remove(key);
        return true;
    }

    public void LostFocus() => held.Clear();

    /// <summary>
    /// The AUTO segment shows as selected (index 0) while autopilot is on and unselected (−1)
    /// otherwise. Clicking it toggles.
    /// </summary>
    PanelConfig Config() => new("Territory", "◩", Theme.Lime)
    {
        BaseSize = Size,
        Closable = true,
        Segments = new PanelSegments(new[] { "AUTO" }, autopilot ? 0 : -1, _ => ToggleAutopilot()),
    };

    /// <summary>Switches who drives, remembers it, and says so — the AUTO segment is the indicator.</summary>
    void ToggleAutopilot()
    {
        autopilot = !autopilot;
        Settings.Set("territory.autopilot", autopilot);
        ShowAutopilot();
    }

    /// <summary>The head shows who drives; the hint tells the Ride button what it does.</summary>
    void ShowAutopilot()
    {
        // The config is rebuilt because the segment's selection is fixed when it is created.
        config = Config();
        Panel.Update(config, customizing);
        help.Text = autopilot ? "Autopilot · A/D or Ride takes over · Ride Y off"
            : "A/D or Zwift Ride steer · W pedal · S coast · Ride Y auto";
    }

    /// <summary>
    /// Thousands separators in the invariant culture, for example 12345 becomes "12,345".
    /// </summary>
    public static string Count(uint cells) =>
        cells.ToString("#,0", CultureInfo.InvariantCulture);

    /// <summary>Ranks the rider and the bots by ground; ties keep the rider first.</summary>
    void ShowStandings(uniffi.misavo.TerritoryFrame current)
    {
        // The rider's entry goes in first so that its index wins ties.
        var entries = new List<(string Name, uint Cells, Brush Color, bool Mine)>
            { ("You", current.OwnedCells, Theme.InkBrush, true) };
        foreach (var rider in current.Riders)
            entries.Add((rider.Name, rider.OwnedCells, Board.RiderBrush((int)rider.Id), false));
        // Sorting by the original index breaks ties, so with You and a bot both on 120 cells, You
        // ranks first.
        var ranked = entries.Select((entry, index) => (entry, index))
            .OrderByDescending(x => x.entry.Cells)
            .ThenBy(x => x.index)
            .Select(x => x.entry)
            .ToList();

        // The list is rebuilt from scratch each time rather than updated in place.
        standings.Children.Clear();
        for (int rank = 0; rank < ranked.Count; rank++)
        {
            var (name, cells, color, mine) = ranked[rank];
            var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 2) };
            var place = Theme.Text($"{rank + 1}", 8, Theme.InkFaint, FontWeights.Black, italic: true);
            // Fixed widths of 10, 34 and 44 px keep the place, name and count columns aligned
            // across rows.
            place.Width = 10;
            place.TextAlignment = TextAlignment.Right;
            row.Children.Add(place);
            row.Children.Add(new Rectangle
            {
                Width = 6, Height = 6, Fill = color,
                Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center,
            });
            var label = Theme.Text(name.ToUpperInvariant(), 8,
                mine ? Theme.Brush(Theme.Lime) : Theme.InkMuted, FontWeights.Black, italic: true);
            label.Width = 34;
            row.Children.Add(label);
            var owned = Theme.Text(Count(cells), 8,
                mine ? Theme.Brush(Theme.Lime) : Theme.InkBrush, FontWeights.Black, italic: true);
            owned.Width = 44;
            owned.TextAlignment = TextAlignment.Right;
            row.Children.Add(owned);
            standings.Children.Add(row);
        }
    }
}
