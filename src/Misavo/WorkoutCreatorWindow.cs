/*
 * Builds a window for creating, editing, saving and starting workout plans, keeping an editable
 * draft and re-parsing it after every change. Edits flow from text fields and small keys into the
 * draft, then through Rebuild or Validate, which turns the draft into JSON and hands it to the
 * plan engine. The last plan that parsed is kept in one shared field, and the Save, Ctrl+S and
 * start actions all read from it. A library column lists saved plans so they can be loaded or
 * recycled. A nested element draws the parsed steps as a filled intensity profile.
 */
using System.Globalization;
using Microsoft.Win32;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using uniffi.misavo;

namespace Misavo;

internal sealed class WorkoutCreatorWindow : Window
{
    /// <summary>
    /// The single window instance; Show reuses it while it is open, and the Closed handler clears
    /// it.
    /// </summary>
    private static WorkoutCreatorWindow? open;
    /// <summary>
    /// Fixed widths for the six grid columns: number, name, length, level, ramp target and ERG.
    /// </summary>
    private static readonly double[] Widths = [34, 200, 90, 90, 150, 70];
    private readonly SensorStore sensors;
    /// <summary>
    /// The plan being edited. Every field and key writes straight into it, and Load replaces it
    /// wholesale.
    /// </summary>
    private DraftPlan draft = new();
    /// <summary>
    /// Library path of the plan being edited; null for a new or deleted plan. It decides the
    /// highlighted library entry, whether Delete is offered, and what counts as renaming on save.
    /// </summary>
    private string? filePath;
    /// <summary>
    /// Message shown in the verdict when the draft is valid; empty shows the default ready text.
    /// </summary>
    private string status = "";
    private readonly TextBox nameField;
    private readonly StackPanel sportKeys = new() { Orientation = Orientation.Horizontal, Margin = new Thickness(12, 0, 0, 0) };
    private readonly TextBlock summary = Theme.Text("", 12, Theme.Brush(Theme.Amber), System.Windows.FontWeights.Black, true);
    private readonly PlanProfile profile = new() { Height = 190 };
    private readonly Grid columns = new();
    private readonly StackPanel rows = new();
    private readonly TextBlock verdict = Theme.Text("", 11, Theme.Brush(Theme.Lime), System.Windows.FontWeights.Black, true);
    private readonly StackPanel actions = new() { Orientation = Orientation.Horizontal };
    private readonly StackPanel headerKeys = new() { Orientation = Orientation.Horizontal };
    private readonly StackPanel library = new();
    /// <summary>
    /// The JSON and parsed plan from the last successful validation, or null while the draft is
    /// invalid. The window owns the plan and disposes it when it is replaced or the window closes,
    /// unless ownership is handed to the sensor store.
    /// </summary>
    private (string Json, WorkoutPlan Plan)? valid;

    // On run rows the length column also holds the time/miles toggle, so it is wider.
    private const double RunLengthWidth = 140;

    /// <summary>
    /// Opens the creator or brings the open one forward, loading the given plan file into it when
    /// one is passed.
    /// </summary>
    public static void Show(Window owner, SensorStore sensors, string? editing = null)
    {
        if (open is not null)
        {
            open.Activate();
            // Loading into a window that is already open replaces its current draft.
            if (editing is not null) open.LoadFile(editing);
            return;
        }
        // The window takes 88% of the work area, with a floor of 860 by 580 for small screens.
        open = new WorkoutCreatorWindow(sensors)
        {
            Width = Math.Max(860, SystemParameters.WorkArea.Width * 0.88),
            Height = Math.Max(580, SystemParameters.WorkArea.Height * 0.88)
        };
        // Clearing the static reference on close lets the next Show create a fresh window.
        open.Closed += delegate { open = null; };
        open.Show();
        if (editing is not null) open.LoadFile(editing);
        SessionLog.Shared.Info("creator", "Opened the workout creator");
    }

    /// <summary>
    /// Builds the fixed layout once: library on the left, then header, profile, column titles and
    /// footer docked around the scrolling step rows. Rebuild fills in the parts that depend on the
    /// draft.
    /// </summary>
    private WorkoutCreatorWindow(SensorStore sensors)
    {
        this.sensors = sensors;
        Title = "Workout Creator"; Icon = AppIcon.Image; MinWidth = 820; MinHeight = 560;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        Background = Theme.Brush(Theme.Void);
        nameField = Forms.Field("Workout name", draft.Name, 16);
        nameField.Width = 380;
        // Each keystroke in the name updates the draft and re-validates, so the summary and Save
        // stay current.
        nameField.TextChanged += delegate { draft.Name = nameField.Text; Validate(); };
        var header = new DockPanel { Margin = new Thickness(0, 0, 0, 14) };
        DockPanel.SetDock(headerKeys, Dock.Right);
        header.Children.Add(headerKeys);
        // The sport buttons and the name share one left-aligned group.
        var identity = new StackPanel { Orientation = Orientation.Horizontal };
        identity.Children.Add(nameField);
        identity.Children.Add(sportKeys);
        summary.VerticalAlignment = VerticalAlignment.Center;
        summary.Margin = new Thickness(12, 0, 0, 0);
        identity.Children.Add(summary);
        header.Children.Add(identity);
        var profileBox = Theme.PixelBox(profile, Theme.PanelDark, Theme.Opacity(Theme.Ink, 0.3), 2, 4, new Thickness(0));
        profileBox.Margin = new Thickness(0, 0, 0, 14);
        var foot = new DockPanel { Margin = new Thickness(0, 14, 0, 0) };
        DockPanel.SetDock(actions, Dock.Right);
        foot.Children.Add(actions);
        verdict.VerticalAlignment = VerticalAlignment.Center; verdict.TextWrapping = TextWrapping.Wrap;
        verdict.TextTrimming = TextTrimming.None;
        foot.Children.Add(verdict);
        columns.Margin = new Thickness(0, 0, 0, 8);
        var scroll = new ScrollViewer { Content = rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        // The library sits as its own left column and spans the full height.
        var bank = new DockPanel { Width = 220, Margin = new Thickness(0, 0, 20, 0) };
        var heading = Theme.Text("LIBRARY", 9, Theme.InkFaint, System.Windows.FontWeights.Black, true);
        heading.Margin = new Thickness(0, 0, 0, 8);
        DockPanel.SetDock(heading, Dock.Top);
        bank.Children.Add(heading);
        bank.Children.Add(new ScrollViewer { Content = library, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
        var column = new DockPanel { Margin = new Thickness(20) };
        DockPanel.SetDock(bank, Dock.Left);
        column.Children.Add(bank);
        var document = new DockPanel();
        column.Children.Add(document);
        // Pieces docked to the top stack in array order, so the header sits above the profile and
        // the column titles. The scroll viewer is added last and fills the space that remains.
        foreach (var (piece, region) in new (UIElement Piece, Dock Region)[]
        {
            (header, Dock.Top), (profileBox, Dock.Top), (columns, Dock.Top), (foot, Dock.Bottom)
        })
        {
            DockPanel.SetDock(piece, region);
            document.Children.Add(piece);
        }
        document.Children.Add(scroll);
        Content = column;
        // Ctrl+S saves the plan open now and the window stays open.
        PreviewKeyDown += (_, args) =>
        {
            // Ctrl+S only saves while the draft parses; otherwise the key passes through
            // unhandled.
            if (args.Key == Key.S && Keyboard.Modifiers == ModifierKeys.Control && valid is { } v)
            { Save(v.Json); args.Handled = true; }
        };
        // The start action depends on whether a workout is active, so the buttons are rebuilt
        // whenever the sensor store reports a change.
        sensors.Changed += BuildActions;
        // Unsubscribing on close keeps the long-lived sensor store from calling into a closed
        // window; a plan this window still owns is released.
        Closed += delegate { sensors.Changed -= BuildActions; valid?.Plan.Dispose(); valid = null; };
        Rebuild();
        BuildLibrary();
    }

    /// <summary>
    /// Swaps in a new draft. Setting the name field fires its TextChanged handler; because the new
    /// draft is assigned first, that handler writes the same name into it and validates it.
    /// </summary>
    private void Load(DraftPlan plan, string? path, string message)
    {
        draft = plan; filePath = path; status = message;
        nameField.Text = plan.Name;
        Rebuild(); BuildLibrary();
    }

    /// <summary>
    /// Rebuilds the header keys and the library list from the files in the plan library. It is
    /// called after every load, save or delete, so the highlight and the Delete key follow
    /// filePath.
    /// </summary>
    private void BuildLibrary()
    {
        headerKeys.Children.Clear();
        headerKeys.Children.Add(new ChromeButton("New", "＋", action: () => Load(new DraftPlan(), null, "")));
        // Delete is offered up here only while a saved plan is open.
        if (filePath is { } current)
            headerKeys.Children.Add(new ChromeButton("Delete", "✕", action: () => Delete(current))
            {
                Margin = new Thickness(8, 0, 0, 0)
            });
        // The fallback for plans saved outside the library.
        headerKeys.Children.Add(new ChromeButton("Open…", "▸", action: OpenFile) { Margin = new Thickness(8, 0, 0, 0) });
        headerKeys.Children.Add(new ChromeButton("Guide", "↗", action: () => Shell.Open("https://guide.example/workouts/")) { Margin = new Thickness(8, 0, 0, 0) });
        library.Children.Clear();
        // An empty result shows a placeholder line in place of entries.
        var saved = PlanLibrary.List(false);
        if (saved.Length == 0)
            library.Children.Add(Theme.Text("NO SAVED PLANS YET", 9, Theme.InkFaint, System.Windows.FontWeights.Heavy, true));
        foreach (var path in saved)
        {
            // Paths are compared without regard to case, matching the comparisons in Save and
            // Delete.
            var editing = string.Equals(path, filePath, StringComparison.OrdinalIgnoreCase);
            // A click loads the plan into the draft to edit it again. The action
            // keys sit on the right of their own row so the trailing end of a long name
            // is never underneath them.
            var label = Theme.Text(Path.GetFileNameWithoutExtension(path), 11, editing ? Theme.Brush(Theme.PanelDark) : Theme.Brush(Theme.Ink), System.Windows.FontWeights.Heavy, true);
            label.TextTrimming = System.Windows.TextTrimming.CharacterEllipsis;
            var surface = new Border
            {
                Child = label, Padding = new Thickness(7, 5, 7, 5),
                Background = editing ? Theme.Brush(Theme.Amber, 0.9) : Theme.Brush(Theme.Panel),
                BorderBrush = Theme.Brush(Theme.Ink, 0.3), BorderThickness = new Thickness(1),
                Cursor = Cursors.Hand, ToolTip = "Edit " + Path.GetFileName(path)
            };
            // Marking the event handled stops the click from also reaching parent elements.
            surface.MouseLeftButtonUp += (_, args) => { args.Handled = true; LoadFile(path); };
            var remove = SmallKey("✕", false, () => Delete(path));
            remove.Margin = new Thickness(4, 0, 0, 0);
            remove.ToolTip = "Delete " + Path.GetFileName(path);
            var row = new DockPanel { Margin = new Thickness(0, 0, 0, 4) };
            DockPanel.SetDock(remove, Dock.Right);
            row.Children.Add(remove);
            row.Children.Add(surface);
            library.Children.Add(row);
        }
    }

    // Deleting asks first, then moves the plan to the Recycle Bin.
    private void Delete(string path)
    {
        var choice = Dialogs.Ask(this, "Delete " + Path.GetFileNameWithoutExtension(path) + "?",
            "The plan moves to the Recycle Bin.", ["Delete", "Cancel"], new[] { Theme.Red });
        // Index 0 is the Delete choice; Cancel or dismissing the dialog returns without touching
        // the file.
        if (choice != 0) return;
        try
        {
            PlanLibrary.Recycle(path);
            SessionLog.Shared.Info("creator", "Deleted " + path);
            // Deleting the open plan keeps the draft in the editor but detaches it from the file,
            // so the next save writes it as a new file.
            if (string.Equals(path, filePath, StringComparison.OrdinalIgnoreCase))
            { filePath = null; status = "Deleted " + Path.GetFileName(path); Validate(); }
        }
        catch (Exception exception)
        {
            SessionLog.Shared.Error("creator", "Cannot delete " + path + ": " + exception.Message);
            Dialogs.Tell(this, "Cannot delete the plan", exception.Message);
        }
        BuildLibrary();
    }

    /// <summary>
    /// Recreates every draft-dependent control: the sport and clock keys, the column titles for the
    /// current sport, and one row or block per entry. It ends with a validation.
    /// </summary>
    private void Rebuild()
    {
        // The sport switch and the clock toggle sit up top beside the name.
        sportKeys.Children.Clear();
        foreach (var (title, sport, glyph) in new (string Title, PlanSport Sport, string Glyph)[] { ("Bike", PlanSport.Bike, "◍"), ("Run", PlanSport.Run, "▷") })
            sportKeys.Children.Add(new ChromeButton(title, glyph, draft.Sport == sport ? Theme.Cyan : null, null, delegate { draft.SwitchSport(sport); Rebuild(); }) { Margin = new Thickness(0, 0, 6, 0) });
        sportKeys.Children.Add(new ChromeButton("Hide clock", "◌", draft.HideClock ? Theme.Cyan : null, null, delegate { draft.HideClock = !draft.HideClock; Rebuild(); })
        {
            Margin = new Thickness(6, 0, 0, 0),
            ToolTip = "Hide the time and distance left while the workout runs; hold SHOW on the Plan pane to peek"
        });
        var bike = draft.Sport == PlanSport.Bike;
        columns.Children.Clear();
        // The header row passes no controls, so it leaves its trailing star column empty.
        columns.Children.Add(Row(new[] { "#", "Name", bike ? "Length" : "Time or miles", bike ? "Watts" : "Pace /mi", "Ramp to", bike ? "ERG" : "" }
            .Select(title => (UIElement)Theme.Text(title, 9, Theme.InkFaint, System.Windows.FontWeights.Black, true)).ToArray(), null, bike));
        rows.Children.Clear();
        // Passed by reference through Block so numbering runs across blocks. A step, a two-step
        // block and another step are numbered 1, 2, 3, 4.
        var ordinal = 0;
        foreach (var entry in draft.Entries)
            if (entry.IsBlock) rows.Children.Add(Block(entry, ref ordinal));
            else if (entry.Steps.Count > 0) rows.Children.Add(StepRow(entry.Steps[0], ++ordinal, EntryControls(entry)));
        var add = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 6, 0, 8) };
        add.Children.Add(new ChromeButton("Step", "＋", Theme.Lime, null, delegate { draft.Entries.Add(new DraftEntry([NewStep("", "5:00")])); Rebuild(); }));
        // A new repeat block starts with a hard work step and an easy recovery step.
        add.Children.Add(new ChromeButton("Repeat block", "↻", Theme.Violet, null, delegate { draft.Entries.Add(new DraftEntry([NewStep("Work", "3:00", true), NewStep("Recover", "2:00")]) { IsBlock = true }); Rebuild(); }) { Margin = new Thickness(8, 0, 0, 0) });
        rows.Children.Add(add);
        Validate();
    }

    /// <summary>
    /// Draws a repeat block: a head with the repeat count, an add-step key and the entry controls,
    /// then one numbered row per step, all inside a dashed frame.
    /// </summary>
    private UIElement Block(DraftEntry entry, ref int ordinal)
    {
        var inner = new StackPanel();
        var head = new DockPanel { Margin = new Thickness(0, 0, 0, 6) };
        var tools = new StackPanel { Orientation = Orientation.Horizontal };
        tools.Children.Add(new ChromeButton("Step", "＋", action: delegate { entry.Steps.Add(NewStep()); Rebuild(); }) { Margin = new Thickness(0, 0, 8, 0) });
        tools.Children.Add(EntryControls(entry));
        DockPanel.SetDock(tools, Dock.Right);
        head.Children.Add(tools);
        var repeat = new StackPanel { Orientation = Orientation.Horizontal };
        var loop = Theme.Text("↻ Repeat", 11, Theme.Brush(Theme.Violet), System.Windows.FontWeights.Black, true);
        loop.VerticalAlignment = VerticalAlignment.Center;
        repeat.Children.Add(loop);
        // The count is kept as text in the entry; the plan engine checks whether it is valid.
        var count = Field("3", entry.RepeatCount, value => entry.RepeatCount = value);
        count.Width = 50; count.Margin = new Thickness(8, 0, 8, 0);
        repeat.Children.Add(count);
        var times = Theme.Text("×", 12, Theme.Brush(Theme.Violet), System.Windows.FontWeights.Black, true);
        times.VerticalAlignment = VerticalAlignment.Center;
        repeat.Children.Add(times);
        head.Children.Add(repeat);
        inner.Children.Add(head);
        foreach (var step in entry.Steps)
        {
            var remove = SmallKey("✕", false, delegate
            {
                // Removing a block's last step also removes the block, so no empty block stays in
                // the draft.
                entry.Steps.Remove(step);
                if (entry.Steps.Count == 0) draft.Entries.Remove(entry);
                Rebuild();
            });
            inner.Children.Add(StepRow(step, ++ordinal, remove));
        }
        var frame = new System.Windows.Shapes.Rectangle { Stroke = Theme.Brush(Theme.Violet, 0.6), StrokeThickness = 1.5, StrokeDashArray = [2.5 * 4 / 3, 2.0 * 4 / 3] };
        // The frame lies over the rows, so it must not take hit tests or the fields beneath could
        // not be clicked.
        frame.IsHitTestVisible = false;
        var stack = new Grid { Margin = new Thickness(0, 0, 0, 6) };
        stack.Children.Add(new Border { Child = inner, Padding = new Thickness(10) });
        stack.Children.Add(frame);
        return stack;
    }

    /// <summary>
    /// Builds one grid row for a step. Which fields appear depends on the sport: watts and an ERG
    /// key on a bike, pace and a time or miles toggle on a run, plus a ramp target when ramping.
    /// </summary>
    private UIElement StepRow(DraftStep step, int ordinal, UIElement controls)
    {
        var bike = draft.Sport == PlanSport.Bike;
        var name = Field("Name", step.Name, value => step.Name = value);
        // The placeholder shows the unit the length is read in, miles or minutes and seconds.
        UIElement distance = Field(step.Miles ? "mi" : "m:ss", step.Duration, value => step.Duration = value);
        if (!bike)
        {
            // The time/miles toggle only matters for a run, so bike rows leave it out.
            var time = (TextBox)distance; time.Width = 78;
            var unit = SmallKey(step.Miles ? "MI" : "TIME", step.Miles, delegate { step.ToggleMiles(); Rebuild(); });
            unit.Margin = new Thickness(6, 0, 0, 0);
            var pair = new StackPanel { Orientation = Orientation.Horizontal };
            pair.Children.Add(time); pair.Children.Add(unit);
            distance = pair;
        }
        var level = bike ? Field("W", step.Watts, value => step.Watts = value) : Field("m:ss", step.Pace, value => step.Pace = value);
        var end = new StackPanel { Orientation = Orientation.Horizontal };
        end.Children.Add(SmallKey(step.Ramp ? "→" : "—", step.Ramp, delegate
        {
            step.Ramp = !step.Ramp;
            if (step.Ramp)
            {
                // Turning a ramp on seeds empty targets from the start values, so a new ramp
                // begins flat rather than empty.
                if (step.ToWatts.Length == 0) step.ToWatts = step.Watts;
                if (step.ToPace.Length == 0) step.ToPace = step.Pace;
            }
            Rebuild();
        }));
        if (step.Ramp)
        {
            var target = bike ? Field("W", step.ToWatts, value => step.ToWatts = value) : Field("m:ss", step.ToPace, value => step.ToPace = value);
            target.Width = 78; target.Margin = new Thickness(6, 0, 0, 0);
            end.Children.Add(target);
        }
        // Run rows get an empty Border so every row still has six cells for the column widths.
        UIElement erg = bike ? SmallKey(step.Erg ? "ON" : "OFF", step.Erg, delegate { step.Erg = !step.Erg; Rebuild(); }) : new Border();
        var number = Theme.Text(ordinal.ToString(CultureInfo.InvariantCulture), 11, Theme.InkMuted, System.Windows.FontWeights.Black, true);
        number.VerticalAlignment = VerticalAlignment.Center;
        var row = Row([number, name, distance, level, end, erg], controls, bike);
        row.Margin = new Thickness(0, 0, 0, 6);
        return row;
    }

    // Cells take fixed column widths; the row's controls are pinned to the right edge.
    private static Grid Row(UIElement[] cells, UIElement? controls, bool bike)
    {
        var grid = new Grid();
        for (var index = 0; index < cells.Length; index++)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(index == 2 && !bike ? RunLengthWidth : Widths[index])
            });
            if (cells[index] is FrameworkElement element)
            {
                // Fields stretch across their column with a gap on the right; other
                // cells hug the left.
                if (element is TextBox) element.Margin = new Thickness(0, 0, 12, 0);
                element.HorizontalAlignment = element is TextBox ? System.Windows.HorizontalAlignment.Stretch : System.Windows.HorizontalAlignment.Left;
            }
            Grid.SetColumn(cells[index], index);
            grid.Children.Add(cells[index]);
        }
        // A trailing star column takes the remaining width and holds the row's controls.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        if (controls is FrameworkElement controlsElement)
        {
            controlsElement.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            // Controls go in the star column at index cells.Length, just after the last cell.
            Grid.SetColumn(controlsElement, cells.Length);
            grid.Children.Add(controlsElement);
        }
        return grid;
    }

    /// <summary>
    /// Builds the move, duplicate and remove keys that act on a whole entry.
    /// </summary>
    private UIElement EntryControls(DraftEntry entry)
    {
        var line = new StackPanel { Orientation = Orientation.Horizontal };
        line.Children.Add(SmallKey("↑", false, delegate { Move(entry, -1); }));
        line.Children.Add(SmallKey("↓", false, delegate { Move(entry, 1); }));
        // The copy is inserted just after its original.
        line.Children.Add(SmallKey("⧉", false, delegate { draft.Entries.Insert(draft.Entries.IndexOf(entry) + 1, entry.Copy()); Rebuild(); }));
        line.Children.Add(SmallKey("✕", false, delegate { draft.Entries.Remove(entry); Rebuild(); }));
        return line;
    }

    /// <summary>
    /// Swaps the entry with its neighbour in the given direction. Moving the first entry up or the
    /// last one down does nothing.
    /// </summary>
    private void Move(DraftEntry entry, int offset)
    {
        var index = draft.Entries.IndexOf(entry);
        var other = index + offset;
        if (index < 0 || other < 0 || other >= draft.Entries.Count) return;
        (draft.Entries[index], draft.Entries[other]) = (draft.Entries[other], draft.Entries[index]);
        Rebuild();
    }

    /// <summary>
    /// Builds a small clickable key from a Border. A lit key shows a lime background and dark text
    /// to mark an active state.
    /// </summary>
    private static Border SmallKey(string title, bool lit, System.Action action)
    {
        var label = Theme.Text(title, 10, lit ? Theme.Brush(Theme.PanelDark) : Theme.InkMuted, System.Windows.FontWeights.Black, true);
        label.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        var button = new Border { Child = label, MinWidth = 24, Padding = new Thickness(5, 4, 5, 4), Margin = new Thickness(0, 0, 4, 0), Background = lit ? Theme.Brush(Theme.Lime, 0.85) : Theme.Brush(Theme.Panel), BorderBrush = Theme.Brush(Theme.Ink, 0.3), BorderThickness = new Thickness(1), Cursor = Cursors.Hand, VerticalAlignment = VerticalAlignment.Center };
        button.MouseLeftButtonUp += (_, args) => { args.Handled = true; action(); };
        return button;
    }

    /// <summary>
    /// Builds a text field whose edits write back through the callback and then re-validate the
    /// whole draft.
    /// </summary>
    private TextBox Field(string placeholder, string text, System.Action<string> changed)
    {
        var field = Forms.Field(placeholder, text, 11);
        field.TextChanged += delegate { changed(field.Text); Validate(); };
        return field;
    }

    /// <summary>
    /// Defaults for a new step. A hard step gets 260 W and a 7:30 pace; an easy one gets 150 W and
    /// 9:30.
    /// </summary>
    private static DraftStep NewStep(string name = "", string duration = "5:00", bool hard = false) =>
        new() { Name = name, Duration = duration, Watts = hard ? "260" : "150", Pace = hard ? "7:30" : "9:30" };

    /// <summary>
    /// Serialises the draft, parses it with the plan engine, and updates the profile, the summary,
    /// the verdict and the action keys to match the result.
    /// </summary>
    private void Validate()
    {
        string? failure = null;
        // The previous plan is disposed before parsing, so a failed parse leaves valid null and
        // the save and start actions disappear.
        valid?.Plan.Dispose(); valid = null;
        try
        {
            // The plan engine parses the same JSON a started workout runs, so an
            // invalid plan is caught here instead of on the trainer.
            var json = draft.Json();
            valid = (json, WorkoutPlan.FromJson(json, null));
        }
        catch (PlanException exception) { failure = exception.Message; }

        if (valid is { } value)
        {
            var flat = value.Plan.Steps();
            profile.Show(flat, draft.Sport);
            // Steps given by distance have an estimated duration, so the total is marked as
            // approximate.
            var approximate = flat.Any(step => step.DistanceMeters is not null) ? "≈ " : "";
            summary.Text = approximate + Durations.Format((int)value.Plan.TotalDuration()) + "  ·  " + flat.Length + " STEPS";
            verdict.Text = status.Length == 0 ? "✓ READY" : status.ToUpperInvariant();
            verdict.Foreground = Theme.Brush(Theme.Lime);
        }
        else
        {
            profile.Show([], draft.Sport);
            summary.Text = "";
            verdict.Text = "✕ " + (failure ?? "").ToUpperInvariant();
            verdict.Foreground = Theme.Brush(Theme.Red);
        }
        // Actions depend on valid, so they are rebuilt after every validation.
        BuildActions();
    }

    /// <summary>
    /// Close is always offered. Save appears only for a valid draft, and Save &amp; start only
    /// while no workout is running.
    /// </summary>
    private void BuildActions()
    {
        actions.Children.Clear();
        actions.Children.Add(new ChromeButton("Close", "✕", action: Close));
        if (valid is not { } result) return;
        // The captured JSON is from this validation; the buttons are rebuilt after each
        // validation, so it matches the current draft.
        actions.Children.Add(new ChromeButton("Save", "✓", Theme.Lime, "Ctrl+S", delegate { Save(result.Json); }) { Margin = new Thickness(8, 0, 0, 0) });
        if (!sensors.Snapshot.WorkoutActive)
            actions.Children.Add(new ChromeButton("Save & start", "▷", Theme.Amber, null, delegate
            {
                // Save re-validates, which disposes the plan captured earlier and stores a new
                // one, so the plan is read from valid again after saving.
                if (valid is not { } current || !Save(current.Json) || valid is not { } saved) return;
                var plan = saved.Plan;
                // Clearing the field keeps the Closed handler from disposing a plan the store now
                // uses.
                valid = null; // the store takes ownership of the plan
                sensors.StartWorkout(plan);
                Close();
            }) { Margin = new Thickness(8, 0, 0, 0) });
    }

    /// <summary>
    /// Writes the JSON to the library under the cleaned-up draft name and returns whether the file
    /// was written. It asks before overwriting a different plan, and removes the old file when the
    /// name changed.
    /// </summary>
    private bool Save(string json)
    {
        // Save writes the plan open now under its current name; a plan renamed in
        // place goes under its new name and the old copy leaves.
        var libraryDirectory = PlanLibrary.Directory;
        var invalid = Path.GetInvalidFileNameChars();
        // Characters not allowed in file names become hyphens, so "Tempo/Hills" is saved as
        // "Tempo-Hills.json". A blank name falls back to "Workout".
        var stem = new string(draft.Name.Trim().Select(c => invalid.Contains(c) ? '-' : c).ToArray());
        var target = Path.Combine(libraryDirectory, (stem.Length == 0 ? "Workout" : stem) + ".json");
        // Saving over the file already open needs no prompt; only another plan with the same name
        // does.
        if (!string.Equals(target, filePath, StringComparison.OrdinalIgnoreCase) && File.Exists(target))
        {
            var choice = Dialogs.Ask(this, "Replace " + Path.GetFileName(target) + "?",
                "A plan with this name is already in your library.", ["Replace", "Cancel"],
                new[] { Theme.Amber });
            if (choice != 0) return false;
        }
        try
        {
            Directory.CreateDirectory(libraryDirectory);
            // Written as UTF-8 without a byte order mark.
            File.WriteAllText(target, json, new UTF8Encoding(false));
            // The old file is removed only after the new one is written, and a failure to remove
            // it is only logged.
            if (filePath is { } previous && !string.Equals(previous, target, StringComparison.OrdinalIgnoreCase) && File.Exists(previous))
            {
                try { File.Delete(previous); SessionLog.Shared.Info("creator", "Renamed " + Path.GetFileName(previous) + " to " + Path.GetFileName(target)); }
                catch (Exception exception)
                { SessionLog.Shared.Warn("creator", "Cannot remove " + previous + " after renaming: " + exception.Message); }
            }
            filePath = target;
            status = "Saved to " + Path.GetFileName(target);
            SessionLog.Shared.Info("creator", "Saved " + target);
            // Validating again refreshes the verdict with the saved message and replaces valid.
            Validate();
            BuildLibrary();
            return true;
        }
        catch (Exception exception)
        {
            status = "";
            SessionLog.Shared.Error("creator", "Cannot save " + target + ": " + exception.Message);
            Dialogs.Tell(this, "Cannot save the plan", exception.Message);
            return false;
        }
    }

    /// <summary>
    /// Lets the user pick any JSON plan, starting in the library folder, which is created first so
    /// the dialog can open there.
    /// </summary>
    private void OpenFile()
    {
        Directory.CreateDirectory(PlanLibrary.Directory);
        var dialog = new OpenFileDialog { Filter = "Workout plans (*.json)|*.json", InitialDirectory = PlanLibrary.Directory };
        if (dialog.ShowDialog(this) != true) return;
        LoadFile(dialog.FileName);
    }

    /// <summary>
    /// Loads the file twice: PlanLibrary checks it as a plan and supplies a fallback name, then the
    /// raw JSON becomes the editable draft. Any failure is shown in a dialog and leaves the current
    /// draft unchanged.
    /// </summary>
    private void LoadFile(string path)
    {
        try
        {
            // The checked plan is only needed here and is disposed when the method ends.
            using var plan = PlanLibrary.Load(path);
            var draft = DraftPlan.From(File.ReadAllText(path)) ?? throw new PlanException.Invalid("Cannot read " + Path.GetFileName(path));
            if (draft.Name.Length == 0) draft.Name = plan.Name();
            Load(draft, path, "Opened " + Path.GetFileName(path));
        }
        catch (PlanException exception) { Dialogs.Tell(this, "Cannot open the plan", exception.Message); }
        catch (Exception exception) { Dialogs.Tell(this, "Cannot open the plan", exception.Message); }
    }

    /// <summary>
    /// Draws each step as a filled shape from the baseline up to its start and end values, with
    /// time ticks below and the peak value in a corner.
    /// </summary>
    private sealed class PlanProfile : FrameworkElement
    {
        private uniffi.misavo.PlanStep[] steps = [];
        private PlanSport sport;
        private static readonly Pen Edge = new(Theme.Brush(Theme.Void), 1);

        /// <summary>
        /// Swapping the steps forces a redraw; an empty array leaves a blank profile.
        /// </summary>
        public void Show(uniffi.misavo.PlanStep[] next, PlanSport kind) { steps = next; sport = kind; InvalidateVisual(); }

        protected override void OnRender(DrawingContext context)
        {
            // A transparent fill across the whole area makes all of it take part in hit testing.
            context.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            if (steps.Length == 0) return;
            var last = steps[^1];
            // The end of the last step is the total length, used as the right edge of the time
            // axis.
            var total = last.CumulativeStart + last.Duration;
            // The highest value is scaled by 1.15 to leave headroom, so the tallest step fills
            // about 87% of the plot height.
            var peak = steps.Max(s => Math.Max(s.StartValue, s.EndValue)) * 1.15;
            // Nothing is drawn when all values or the total length are zero, since both serve as
            // divisors below.
            if (total <= 0 || peak <= 0) return;
            // The plot keeps a 12 pixel inset and another 14 pixels at the bottom for tick labels;
            // widths never drop below 1.
            var plot = new Rect(12, 12, Math.Max(1, ActualWidth - 24), Math.Max(1, ActualHeight - 24 - 14));
            double X(double time) => plot.Left + plot.Width * time / total;
            double Y(double value) => plot.Bottom - plot.Height * value / peak;
            foreach (var step in steps)
            {
                var geometry = new StreamGeometry();
                using (var shape = geometry.Open())
                {
                    shape.BeginFigure(new Point(X(step.CumulativeStart), plot.Bottom), true, true);
                    shape.LineTo(new Point(X(step.CumulativeStart), Y(step.StartValue)), true, false);
                    shape.LineTo(new Point(X(step.CumulativeStart + step.Duration), Y(step.EndValue)), true, false);
                    shape.LineTo(new Point(X(step.CumulativeStart + step.Duration), plot.Bottom), true, false);
                }
                // Multiplying by 1.15 cancels the headroom, so severity is the step's share of the
                // highest value. With a 300 W peak, a 200 W step gives about 0.67 and is drawn
                // lime.
                var severity = Math.Max(step.StartValue, step.EndValue) / peak * 1.15;
                // Bike steps without ERG are drawn fainter; run steps and ERG steps are drawn
                // stronger.
                context.DrawGeometry(Theme.Brush(Intensity(severity), step.Erg || sport == PlanSport.Run ? 0.85 : 0.45), Edge, geometry);
            }
            // The axis: time runs under the course at a tick interval that fits the length, and
            // peak effort sits in the top right corner.
            var tickInterval = total > 7200 ? 900.0 : total > 3600 ? 600.0 : 300.0;
            var pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            // The half-second allowance keeps the final tick when it falls exactly on the total.
            for (double mark = 0; mark <= total + 0.5; mark += tickInterval)
            {
                var label = Label(Durations.Format((int)mark), Theme.InkFaint, pixelsPerDip);
                context.DrawText(label, new Point(X(mark) - label.Width / 2, plot.Bottom + 3));
            }
            // The headroom is removed again, so the label shows the true peak: watts for a bike,
            // or for a run the fastest pace computed from a speed in meters per second.
            var peakValue = sport == PlanSport.Bike ? $"{(int)(peak / 1.15)} W PEAK" : Pace(peak / 1.15) + " /MI FASTEST";
            var peakLabel = Label(peakValue, Theme.InkMuted, pixelsPerDip);
            context.DrawText(peakLabel, new Point(plot.Right - 4 - peakLabel.Width, plot.Top + 4));
        }

        private static FormattedText Label(string text, System.Windows.Media.Brush brush, double pixelsPerDip) =>
            new(text, CultureInfo.InvariantCulture, System.Windows.FlowDirection.LeftToRight, new Typeface(Theme.Pixel, System.Windows.FontStyles.Normal, System.Windows.FontWeights.Bold, System.Windows.FontStretches.Normal), 9, brush, pixelsPerDip);

        /// <summary>
        /// Maps a share of the peak to a colour: below 0.55 cyan, below 0.75 lime, below 0.9 amber,
        /// otherwise magenta.
        /// </summary>
        private static Color Intensity(double value) => value < 0.55 ? Theme.Cyan : value < 0.75 ? Theme.Lime : value < 0.9 ? Theme.Amber : Theme.Magenta;

        /// <summary>
        /// Turns a speed into minutes and seconds per mile, with a dash for zero or negative
        /// speeds.
        /// </summary>
        private static string Pace(double mps) { if (mps <= 0) return "—"; var seconds = (int)Math.Round(Miles.MetersPerMile / mps); return seconds / 60 + ":" + (seconds % 60).ToString("00"); }
    }
}
