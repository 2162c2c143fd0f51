/*
 * Builds and runs the app's single window: a title row, a row of chrome keys, and a canvas that
 * holds sensor panels, optional extra panels and minimized chips. Almost every change on screen
 * goes through Refresh. Refresh runs at the end of construction and on every Changed event from
 * the sensor and account stores. It rewrites key labels and tints, adds and removes panels, copies
 * FTP values into settings and reacts to edges such as a newly pending push. Popovers are
 * registered once with a signature function and a builder, and RefreshPopup rebuilds an open
 * popover only when its signature string changes. Overlay mode hides the chrome and keeps the
 * window topmost, and closing is intercepted so a running or unpushed workout can be confirmed and
 * the sensor store torn down before the application shuts down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shell;
using System.Windows.Threading;
using Microsoft.Win32;
using uniffi.misavo;
using InputKey = System.Windows.Input.Key;

namespace Misavo;

/// <summary>
/// The only window. Transparent at the OS level so the CRT edges render
/// alpha-blended; overlay mode hides the chrome and keeps only the panels
/// on a see-through, topmost window.
/// </summary>
sealed class MainWindow : Window
{
    /// <summary>
    /// Fetched once for the type through the generated bindings. PlanSection filters this list with
    /// sensors.Fits each time a plan popover is built, so only the plans for the current sport are
    /// offered.
    /// </summary>
    static readonly WorkoutPlan[] BuiltinPlans = MisavoMethods.BuiltinPlans();

    /// <summary>
    /// The stores are created in the constructor. The sensor store gets this window's Dispatcher,
    /// and its Changed event, like the account store's, re-runs Refresh.
    /// </summary>
    readonly SensorStore sensors;
    readonly LayoutStore layout;
    readonly ExtrasStore extras;
    readonly RaceCountdownStore raceCountdown;
    readonly WebPageStore webPage;
    // Landscape's and Territory's remembered rectangle: like a moved panel it survives the app restarting.
    readonly GeometryStore landscapeGeometry = new("landscape.geometry.v1", new PanelState(0.5, 0.15, 1, 1));
    /// <summary>
    /// Kept under its own settings key, separately from the landscape geometry, and handed to the
    /// Territory panel when Refresh creates it.
    /// </summary>
    readonly GeometryStore territoryGeometry = new("territory.geometry.v1", new PanelState(0.5, 0.5, 1, 1));
    readonly AccountStore account;
    /// <summary>
    /// True while in overlay mode. Only SetTransparent changes it. Refresh reads it to blank the
    /// canvas and to turn customizing off, and the chip drag ignores presses while it is set.
    /// </summary>
    bool transparent;
    /// <summary>
    /// Loaded from the "distanceUnitKm" setting. SetKm is the single writer that also persists it
    /// and refreshes. Onboarding and the Landscape panel read it through closures, so they always
    /// see the current value.
    /// </summary>
    bool distanceKm;
    /// <summary>
    /// True while the clock-peek control is held. Refresh clears it whenever no plan is running or
    /// the plan has finished, so a stale press can't leave the clock revealed.
    /// </summary>
    bool peekingClock;
    // The note typed for the pending workout's activity, by workout id.
    readonly Dictionary<string, string> pushNotes = new();

    // ---- chrome ----
    readonly Grid root = new();
    /// <summary>
    /// Sits first in root so it paints under everything. SetTransparent hides it in overlay mode,
    /// leaving the window see-through.
    /// </summary>
    readonly UIElement backdrop = Theme.CrtBackground();
    /// <summary>
    /// The title row is as tall as the bar-drop band, and its 48-unit caption area from Chrome is
    /// what makes it draggable.
    /// </summary>
    readonly DockPanel titleRow = new() { Height = BarDropHeight, LastChildFill = false };
    readonly DockPanel controls = new() { Margin = new Thickness(0, 0, 0, 6) };
    /// <summary>
    /// Holds, in paint order, the fill, grid, scanlines, border, empty-state text, panel layer,
    /// chip layer, minimized bar and support ask, each added by BuildCanvas.
    /// </summary>
    readonly Grid canvasArea = new() { MinHeight = 320 };
    readonly Border canvasFill = new(),
                    canvasGrid = new() { IsHitTestVisible = false },
                    canvasScanlines = new() { Background = Theme.Scanlines(4, 0.14), IsHitTestVisible = false },
                    canvasBorder = new() { BorderThickness = new Thickness(2), IsHitTestVisible = false };
    /// <summary>
    /// Holds the sensor panels and the extra panels alike. Clipping is off so a panel dragged to
    /// the edge isn't cut off.
    /// </summary>
    readonly Canvas panelLayer = new() { ClipToBounds = false };
    readonly StackPanel emptyState = new() { HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                                             VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                             IsHitTestVisible = false };
    /// <summary>
    /// Chips whose layout has no stored ChipX/ChipY wrap along the bottom of the canvas here.
    /// </summary>
    readonly WrapPanel minimizedBar = new() { VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                                              Margin = new Thickness(8) };
    /// <summary>
    /// Chips with a stored position, plus the drag ghost while a drag runs. It is added above
    /// panelLayer so these chips stay clickable over the panels.
    /// </summary>
    readonly Canvas chipLayer = new() { ClipToBounds = false };

    // ---- chip drag ----
    // A minimized chip follows the cursor; dropped near the bottom it goes back in the bar,
    // anywhere else it stays at that spot on the canvas.
    (PanelId Id, PanelContent Content, Point Press)? chipPress;
    /// <summary>
    /// Non-null only once a press has moved past the threshold. While it is set, Refresh doesn't
    /// rebuild the chips, and LostMouseCapture treats the drag as abandoned.
    /// </summary>
    MinimizedChip chipGhost;
    /// <summary>
    /// A press must travel at least this far before a drag starts, so a plain click still reaches
    /// the chip's own buttons.
    /// </summary>
    const double ChipDragThreshold = 4;
    /// <summary>
    /// Also the drop band: a chip released within this distance of the canvas bottom goes back to
    /// the bar.
    /// </summary>
    const double BarDropHeight = 44;

    // ---- controls (kept so their labels refresh) ----
    readonly ChromeButton opaqueButton;
    /// <summary>
    /// Kept as fields because Refresh rewrites their Title, Tint and Visibility on every run.
    /// </summary>
    readonly ChromeButton workoutKey = new("Workout ▾", "▷", Theme.Lime),
                          stopKey = new("Stop ▾", "■", Theme.Red),
                          devicesKey = new("Devices", "◎", Theme.Cyan, "Ctrl+D"),
                          customizeKey = new("Customize", "▦", null),
                          resetKey = new("Reset", "↺", null),
                          removedKey = new("Removed ▾", "⊟", Theme.Magenta),
                          overlayKey = new("Overlay", "▨", Theme.Cyan, "Ctrl+T"),
                          pushKey = new("Push ▾", "⇪", Theme.Orange),
                          helpKey = new("Help ▾", "?", null),
                          extrasKey = new("Extras ▾", "✎", null),
                          accountKey = new("Account", "◉", null),
                          feedbackKey = new("Feedback", "✉", null);
    /// <summary>
    /// A nearly opaque overlay that covers the canvas. Only Refresh changes its visibility, through
    /// AskingForSupport.
    /// </summary>
    readonly Grid supportAsk = new() { Visibility = Visibility.Collapsed, Background = Theme.Brush(Theme.Void, 0.96) };
    readonly ChromeButton supportKey = new("Support", "↗", Theme.Lime),
                          notNowKey = new("Not now", "✕", null),
                          logKey = new("Log", "≡", null),
                          quitKey = new("Quit", "✕", Theme.Red);
    /// <summary>
    /// One entry per sensor panel on the canvas, paired with the readout it displays. Refresh
    /// removes an entry when its content goes null, when the panel is removed from the layout or
    /// when it is minimized.
    /// </summary>
    readonly Dictionary<PanelId, (MovablePanel Panel, PanelReadout Readout)> telemetry = new();
    /// <summary>
    /// Every popover, in registration order, with the signature that says when its content is stale
    /// and the builder that recreates it.
    /// </summary>
    readonly List<(Popup Popup, Func<string> Signature, Func<UIElement> Build)> popups = new();
    /// <summary>
    /// The signature each popover was last built with. Open deletes the entry so reopening always
    /// rebuilds.
    /// </summary>
    readonly Dictionary<Popup, string> popupSignatures = new();
    Popup workoutPopup, stopPopup, devicesPopup, pushPopup, helpPopup, removedPopup;
    /// <summary>
    /// Re-read from PlanLibrary.List(true) when the Workout or Stop key is clicked and after a
    /// deletion, not on every refresh.
    /// </summary>
    string[] planFiles = Array.Empty<string>();
    /// <summary>
    /// Shown in red at the foot of the plan section. It is part of both plan signatures, so setting
    /// it rebuilds the open popover.
    /// </summary>
    string planError = "";
    /// <summary>
    /// The extra panels currently shown, by id. The one-minute upkeep timer reports each of them to
    /// Usage.
    /// </summary>
    readonly Dictionary<ExtraPanelId, IExtraPanel> extraPanels = new();
    Popup extrasPopup, accountPopup;
    /// <summary>
    /// Whether a push was pending at the end of the previous Refresh. Comparing it to the current
    /// state finds the moment a workout first becomes pending.
    /// </summary>
    bool hadPendingPush;
    /// <summary>
    /// Set while the FTP result dialog is queued or showing, so later Refresh passes don't open a
    /// second one.
    /// </summary>
    bool ftpPromptOpen;
    /// <summary>
    /// Set once the user has passed ConfirmQuit, so the close issued after teardown isn't asked
    /// about again.
    /// </summary>
    bool quitConfirmed;
    /// <summary>
    /// Once true, OnClosing lets the close go through.
    /// </summary>
    bool teardownDone;
    /// <summary>
    /// The last FTP test result copied into settings. Refresh copies a result only when it differs
    /// from this, so a hand-typed FTP survives later refreshes.
    /// </summary>
    int? copiedFtpResult;
    /// <summary>
    /// Shared heading text for the push popover.
    /// </summary>
    const string PushHeading = "Push to Strava?";
    /// Per-device worked / didn't-work flags for the workout awaiting its verdict. In
    /// memory only: a verdict doesn't outlive the session that produced it.
    readonly Dictionary<string, bool> equipmentVerdicts = new();
    /// <summary>
    /// Optional "what went wrong" text per device id. The field appears only for devices with a ✕
    /// verdict. It is cleared together with the verdicts when the push popover is closed with Trash
    /// or Done.
    /// </summary>
    readonly Dictionary<string, string> equipmentNotes = new();

    /// <summary>
    /// Wires the stores, the window chrome and the layout, then runs Refresh once so the keys show
    /// their initial state before the window appears.
    /// </summary>
    public MainWindow()
    {
        sensors = new SensorStore(Dispatcher);
        layout = new LayoutStore();
        extras = new ExtrasStore();
        raceCountdown = new RaceCountdownStore();
        webPage = new WebPageStore();
        account = new AccountStore();
        account.Owner = this;
        distanceKm = Settings.GetBool("distanceUnitKm");
        // Usage is given the account before Start is called.
        Usage.Account = account;
        Usage.Start();
        // Every minute, each open extra panel is reported to Usage as open for another 60 seconds.
        var upkeep = new DispatcherTimer { Interval = TimeSpan.FromMinutes(1) };
        upkeep.Tick += (_, _) =>
        {
            foreach (var id in extraPanels.Keys) Usage.PanelOpen(UsagePanelFor(id), 60);
        };
        upkeep.Start();

        Title = "MisaVo";
        Icon = AppIcon.Image;
        Width = 1080;
        Height = 760;
        MinWidth = 880;
        MinHeight = 640;
        // WPF accepts AllowsTransparency only with WindowStyle.None, so the OS frame is replaced
        // by WindowChrome and the custom title keys.
        WindowStyle = WindowStyle.None;
        AllowsTransparency = true;
        Background = Brushes.Transparent;
        ResizeMode = ResizeMode.CanResize;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        // Pixel font with display-mode text: blocky bitmap text is the theme.
        FontFamily = Theme.Pixel;
        UseLayoutRounding = true;
        TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);

        // Restores the caption drag area and the resize border that the borderless style removed.
        // SetTransparent swaps this chrome out in overlay mode.
        WindowChrome.SetWindowChrome(this, Chrome(normal: true));

        // The three Build methods fill the fields that the DockPanel below arranges. BuildCanvas
        // also builds the support ask, which hooks account handlers.
        BuildTitleRow();
        BuildControls();
        BuildCanvas();

        var content = new DockPanel { Margin = new Thickness(18, 4, 18, 18) };
        // Both rows dock to the top in the order they are added. canvasArea goes in last and fills
        // the remaining space.
        DockPanel.SetDock(titleRow, Dock.Top);
        DockPanel.SetDock(controls, Dock.Top);
        content.Children.Add(titleRow);
        content.Children.Add(controls);
        content.Children.Add(canvasArea);

        // The backdrop is added first so the content paints over it.
        root.Children.Add(backdrop);
        root.Children.Add(content);

        // ---- transparent mode ----
        opaqueButton = new ChromeButton("Exit overlay", "▣", Theme.Cyan, "Ctrl+T")
        {
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
            VerticalAlignment = System.Windows.VerticalAlignment.Top,
            Margin = new Thickness(12),
            Visibility = Visibility.Collapsed
        };
        opaqueButton.Click += () => SetTransparent(false);
        // Without this flag, a click inside the caption area would drag the window instead of
        // pressing the button.
        WindowChrome.SetIsHitTestVisibleInChrome(opaqueButton, true);
        root.Children.Add(opaqueButton);

        Content = root;

        // Both stores drive the same full Refresh, and Refresh itself is written to be re-entered.
        sensors.Changed += Refresh;
        account.Changed += Refresh;

        // ---- keyboard: ctrl+T overlay, escape returns, ctrl+Q quits ----
        PreviewKeyDown += OnKeyDown;
        PreviewKeyUp += OnKeyUp;
        // Keep-awake is told whether the window is in front. An unpaid trial re-checks the support
        // state each time the window is activated.
        Activated += (_, _) => { KeepAwake.InFront = true; if (account.TrialOverUnpaid) account.RefreshSupport(); };
        Deactivated += (_, _) =>
        {
            KeepAwake.InFront = false;
            (extraPanels.GetValueOrDefault(ExtraPanelId.Territory) as TerritoryPanel)?.LostFocus();
        };
        // Adds a 7-unit margin around the content while maximized and removes it in any other
        // state.
        StateChanged += (_, _) => root.Margin =
            WindowState == WindowState.Maximized ? new Thickness(7) : new Thickness(0);

        // Bluetooth, onboarding and the crash check wait until the window has loaded.
        Loaded += (_, _) => OnLoaded();

        Refresh();
    }

    /// <summary>
    /// The normal chrome has a 48-unit caption band and a 6-unit resize border. The overlay chrome
    /// has neither, so the overlay window can't be dragged by its top or resized. The glass frame
    /// is zero, so no system frame is drawn.
    /// </summary>
    static WindowChrome Chrome(bool normal) => new()
    {
        CaptionHeight = normal ? 48 : 0,
        ResizeBorderThickness = normal ? new Thickness(6) : new Thickness(0),
        GlassFrameThickness = new Thickness(0),
        CornerRadius = new CornerRadius(0),
        UseAeroCaptionButtons = false
    };

    /// <summary>
    /// Starts Bluetooth, waits 300 ms, then either shows onboarding or waits another 700 ms and
    /// runs the crash check. The crash check never runs in the same launch as onboarding.
    /// </summary>
    async void OnLoaded()
    {
        sensors.StartBluetooth();
        await Task.Delay(300);

        // An onboarding version below 1 means onboarding hasn't been completed. The Setup & Safety
        // key resets the version to 0 to show it again.
        if (Settings.GetInt("onboardingVersion") < 1)
            ShowOnboarding();
        else
        {
            // Give the window a moment before the launch check can open a dialog.
            await Task.Delay(700);
            CrashReporter.CheckAtLaunch(this, account);
        }
    }

    /// <summary>
    /// Onboarding gets a getter and SetKm, so a unit choice made there is saved and redrawn like
    /// any other.
    /// </summary>
    void ShowOnboarding() => Onboarding.Show(this, sensors, account,
        () => distanceKm, km => SetKm(km));

    // ---- construction ----

    void BuildTitleRow()
    {
        // chromatic title: cyan + magenta ghosts offset behind a white core
        var mark = new Grid { VerticalAlignment = System.Windows.VerticalAlignment.Center };
        // Three copies of the title share one grid cell: cyan shifted up-left, magenta down-right,
        // and the ink core at the origin, added last so it paints on top.
        foreach (var (color, dx, dy) in new (System.Windows.Media.Color Color, int Dx, int Dy)[]
                 { (Theme.Cyan, -2, -2), (Theme.Magenta, 2, 2), (Theme.Ink, 0, 0) })
        {
            var glyph = Theme.Text("MISAVO", 21, Theme.Brush(color), FontWeights.Black);
            glyph.RenderTransform = new TranslateTransform(dx, dy);
            mark.Children.Add(glyph);
        }
        DockPanel.SetDock(mark, Dock.Left);
        titleRow.Children.Add(mark);

        // Window controls live in the real title area. IsHitTestVisibleInChrome makes
        // them clickable despite sitting inside the caption rect.
        var keys = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal,
                                    VerticalAlignment = System.Windows.VerticalAlignment.Center };
        // Minimize, maximize and close use WindowKey because the window has no system caption
        // buttons. Close goes through OnClosing and its quit checks.
        var min = WindowKey("─", () => WindowState = WindowState.Minimized);
        var max = WindowKey("▢", ToggleMaximize);
        var close = WindowKey("✕", Close);
        keys.Children.Add(min); keys.Children.Add(max); keys.Children.Add(close);
        DockPanel.SetDock(keys, Dock.Right);
        titleRow.Children.Add(keys);
    }

    /// <summary>
    /// Toggles between Maximized and Normal. The StateChanged handler then adjusts the root margin.
    /// </summary>
    void ToggleMaximize() =>
        WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;

    /// <summary>
    /// Builds a 34×26 caption button that is marked hit-testable inside the caption area and
    /// highlights on hover. The action runs on button-up and the event is marked handled, so the
    /// click doesn't also reach the caption.
    /// </summary>
    static Border WindowKey(string glyph, Action action)
    {
        var text = Theme.Text(glyph, 12, Theme.InkMuted, FontWeights.Bold);
        text.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        text.VerticalAlignment = System.Windows.VerticalAlignment.Center;
        var key = new Border { Width = 34, Height = 26, Margin = new Thickness(2, 0, 0, 0),
                               Background = Brushes.Transparent, Cursor = Cursors.Hand, Child = text };
        WindowChrome.SetIsHitTestVisibleInChrome(key, true);
        key.MouseEnter += (_, _) => { key.Background = Theme.Brush(Theme.Panel); text.Foreground = Theme.InkBrush; };
        key.MouseLeave += (_, _) => { key.Background = Brushes.Transparent; text.Foreground = Theme.InkMuted; };
        key.MouseLeftButtonUp += (_, e) => { e.Handled = true; action(); };
        return key;
    }

    /// <summary>
    /// Puts nine keys in a wrapping left group and five in a right-hand stack, then registers the
    /// popovers and binds every key's click.
    /// </summary>
    void BuildControls()
    {
        var left = new WrapPanel();
        var right = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };

        foreach (var key in new[] { workoutKey, stopKey, devicesKey,
                                    customizeKey, resetKey, removedKey, extrasKey, overlayKey, pushKey })
        {
            key.Margin = new Thickness(0, 0, 10, 6);
            left.Children.Add(key);
        }
        foreach (var key in new[] { accountKey, helpKey, feedbackKey, logKey, quitKey })
        {
            key.Margin = new Thickness(10, 0, 0, 6);
            right.Children.Add(key);
        }

        // The right group is docked and added first, so the last child, the left WrapPanel, fills
        // what is left and wraps when the window narrows.
        DockPanel.SetDock(right, Dock.Right);
        right.VerticalAlignment = System.Windows.VerticalAlignment.Top;
        controls.Children.Add(right);
        controls.Children.Add(left);

        // Popovers on the left keys; the rest are plain bindings.
        workoutPopup = Popover(workoutKey, 270, () => WorkoutSignature(), () => WorkoutPopover());
        stopPopup = Popover(stopKey, 270, () => StopSignature(), () => StopPopover());
        devicesPopup = Popover(devicesKey, 470, () => DevicesSignature(), () => DevicesPopover());
        pushPopup = Popover(pushKey, 430, () => PushSignature(), () => PushPopover());
        helpPopup = Popover(helpKey, 240, () => $"{Usage.Enabled}", () => HelpPopover());
        removedPopup = Popover(removedKey, 230, () => string.Join(",", layout.Removed), () => RemovedPopover());
        // The extras signature is one true/false per offered panel, so toggling any of them
        // rebuilds the popover.
        extrasPopup = Popover(extrasKey, 230, () => string.Join(",", ExtraPanels.Offered.Select(extras.Contains)), () => ExtrasPopover());
        accountPopup = Popover(accountKey, 430, () => AccountSignature(), () => AccountPopover());
        extrasKey.Click += () => Open(extrasPopup);
        accountKey.Click += () => Open(accountPopup);
        feedbackKey.Click += () => Feedback.Compose(sensors.ConnectedDeviceNames);
        // The Workout and Stop keys re-read the plans folder and clear any old error before
        // opening, so the list matches what is on disk.
        workoutKey.Click += () => { planFiles = PlanLibrary.List(true); planError = ""; Open(workoutPopup); };
        stopKey.Click += () => { planFiles = PlanLibrary.List(true); planError = ""; Open(stopPopup); };
        devicesKey.Click += () => Open(devicesPopup);
        // Customize mode is a flag in the layout store. Refresh passes it to every panel and tints
        // this key magenta while it is on.
        customizeKey.Click += () => { layout.Customizing = !layout.Customizing; Refresh(); };
        resetKey.Click += () => { layout.Reset(); Refresh(); };
        overlayKey.Click += () => SetTransparent(true);
        pushKey.Click += () => Open(pushPopup);
        helpKey.Click += () => Open(helpPopup);
        removedKey.Click += () => Open(removedPopup);
        logKey.Click += () => ExportLog();
        // Quit calls Close, so it goes through the same confirmation and teardown in OnClosing as
        // the window's ✕.
        quitKey.Click += Close;
    }

    /// <summary>
    /// Stacks the canvas layers in paint order inside a single grid cell and hooks resizing and the
    /// preview mouse events for chip dragging.
    /// </summary>
    void BuildCanvas()
    {
        canvasArea.Children.Add(canvasFill);
        canvasArea.Children.Add(canvasGrid);
        canvasArea.Children.Add(canvasScanlines);
        canvasArea.Children.Add(canvasBorder);

        var waiting = Theme.Text("◎ NO SIGNAL", 17, Theme.Brush(Theme.Magenta), FontWeights.Black);
        waiting.Effect = Theme.Phosphor(Theme.Magenta, 9);
        waiting.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        var tip = Theme.Text("Connect a sensor", 10, Theme.InkFaint);
        tip.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        tip.Margin = new Thickness(0, 8, 0, 0);
        emptyState.Children.Add(waiting);
        emptyState.Children.Add(tip);

        canvasArea.Children.Add(emptyState);
        canvasArea.Children.Add(panelLayer);
        // Above the panels: chips placed on the canvas must stay draggable.
        canvasArea.Children.Add(chipLayer);
        canvasArea.Children.Add(minimizedBar);

        // Support ask, normally hidden. Built last, so it paints over the panels and chips.
        BuildSupportAsk();

        // Any resize re-lays every panel and every placed chip against the new size.
        canvasArea.SizeChanged += (_, _) => LayoutPanels();

        // Chip drag while customizing: drop on the canvas to place, near the bottom to put it back in the bar.
        canvasArea.PreviewMouseLeftButtonDown += OnChipPress;
        canvasArea.PreviewMouseMove += OnChipDrag;
        canvasArea.PreviewMouseLeftButtonUp += OnChipDrop;
        // If capture is lost mid-drag, the drag is dropped without touching the layout. Refresh
        // then rebuilds the chips it skipped while the drag ran, which also undims their source.
        canvasArea.LostMouseCapture += (_, _) => { if (chipGhost != null) { EndChipDrag(); Refresh(); } };
    }

    // ---- the support ask: a card with two buttons over the canvas ----
    void BuildSupportAsk()
    {
        var card = new StackPanel { HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                    MaxWidth = 460 };
        var title = Theme.Text("♥ SUPPORT MISAVO", 17, Theme.Brush(Theme.Magenta),
                               FontWeights.Black);
        title.Effect = Theme.Phosphor(Theme.Magenta, 9);
        title.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        var lines = Theme.Text("YOUR 30-DAY TRIAL IS OVER, AND MISAVO KEEPS WORKING EITHER WAY. " +
                               "IF IT'S EARNED A PLACE IN YOUR TRAINING, $1.99 A MONTH KEEPS IT GOING",
                               10, Theme.InkMuted);
        lines.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        lines.TextAlignment = TextAlignment.Center;
        lines.TextWrapping = TextWrapping.Wrap;
        lines.Margin = new Thickness(0, 14, 0, 14);
        var row = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal,
                                   HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
        foreach (var key in new[] { supportKey, notNowKey }) { key.Margin = new Thickness(5, 0, 5, 0); row.Children.Add(key); }
        card.Children.Add(title);
        card.Children.Add(lines);
        card.Children.Add(row);
        supportAsk.Children.Add(card);
        canvasArea.Children.Add(supportAsk);
        supportKey.Click += account.SupportFromAsk;
        notNowKey.Click += account.DismissSupportAsk;
    }

    /// <summary>
    /// The ask is never shown while a workout is active, even when the account wants it.
    /// </summary>
    bool AskingForSupport => account.ShouldAskForSupport && !sensors.Snapshot.WorkoutActive;

    // ---------------- popovers ----------------

    /// <summary>Opens below its key; content is rebuilt when state it reads changes.</summary>
    Popup Popover(UIElement anchor, double width, Func<string> signature, Func<UIElement> build)
    {
        var popup = new Popup
        {
            PlacementTarget = anchor, Placement = PlacementMode.Bottom, VerticalOffset = 6,
            StaysOpen = false, AllowsTransparency = true, PopupAnimation = PopupAnimation.None,
            Width = width
        };
        popups.Add((popup, signature, build));
        return popup;
    }

    /// <summary>
    /// Opens one popover and closes every other. Dropping the stored signature forces a full
    /// rebuild, so a popover reopened with unchanged state still shows fresh controls.
    /// </summary>
    void Open(Popup popup)
    {
        // one popover open at a time
        foreach (var (other, _, _) in popups)
            if (!ReferenceEquals(other, popup))
                other.IsOpen = false;

        popupSignatures.Remove(popup);   // reopening shows current state
        RefreshPopup(popup);
        popup.IsOpen = true;
    }

    /// <summary>
    /// Rebuilds the popup's content only when the signature differs from the last one built. Typing
    /// in a popover's field therefore isn't undone by refreshes that leave the signature alone. A
    /// popup that was never registered makes First throw.
    /// </summary>
    void RefreshPopup(Popup popup)
    {
        var (_, signature, build) = popups.First(entry => ReferenceEquals(entry.Popup, popup));
        var key = signature();
        if (popupSignatures.TryGetValue(popup, out var shown) && shown == key)
            return;

        popupSignatures[popup] = key;
        popup.Child = new Border
        {
            Background = Theme.Brush(Theme.Void), BorderBrush = Theme.Brush(Theme.Ink, 0.3), BorderThickness = new Thickness(1),
            Padding = new Thickness(14), Child = build()
        };
    }

    /// <summary>
    /// A heading with an 8-unit gap beneath it. The default size is 9.
    /// </summary>
    static TextBlock Heading(string text, System.Windows.Media.Color color, double size = 9)
    {
        var heading = Theme.Text(text, size, Theme.Brush(color), FontWeights.Black);
        heading.Margin = new Thickness(0, 0, 0, 8);
        return heading;
    }

    /// <summary>
    /// Wrapping body text that is never trimmed. It defaults to the faint ink brush.
    /// </summary>
    static TextBlock Note(string text, Brush brush = null, double size = 9)
    {
        var note = Theme.Text(text, size, brush ?? Theme.InkFaint);
        note.TextWrapping = TextWrapping.Wrap;
        note.TextTrimming = TextTrimming.None;
        note.Margin = new Thickness(0, 0, 0, 8);
        return note;
    }

    /// <summary>
    /// A ChromeButton with its click bound and a bottom margin that stacks keys 8 units apart by
    /// default.
    /// </summary>
    static ChromeButton Key(string title, string glyph, System.Windows.Media.Color? tint, Action action, double bottom = 8)
    {
        var key = new ChromeButton(title, glyph, tint) { Margin = new Thickness(0, 0, 0, bottom) };
        key.Click += action;
        return key;
    }

    /// <summary>
    /// A one-unit faint rule between sections.
    /// </summary>
    static Border Divider() => new()
    {
        Height = 1, Background = Theme.InkFaint, Margin = new Thickness(0, 2, 0, 10)
    };

    /// <summary>
    /// Concatenates the error, the plan file list and the active flag. For example, no error, files
    /// "a.json" and "b.zwo" and no workout gives "a.json,b.zwoFalse". A change to any part rebuilds
    /// the popover.
    /// </summary>
    string WorkoutSignature() =>
        planError + string.Join(",", planFiles) + sensors.Snapshot.WorkoutActive;

    /// <summary>
    /// Adds the workout mode and current plan name, so starting, switching or ending a plan
    /// rebuilds the Stop popover.
    /// </summary>
    string StopSignature() =>
        planError + string.Join(",", planFiles) + sensors.Snapshot.WorkoutMode + sensors.Plan?.Name();

    /// <summary>
    /// Offers the three free workouts, then the plan section, then the workout creator. Each start
    /// closes the popover itself.
    /// </summary>
    UIElement WorkoutPopover()
    {
        var stack = new StackPanel();

        stack.Children.Add(Heading("Start workout", Theme.Ink).Faint());
        stack.Children.Add(Key("Run", "▷", Theme.Lime, () => { sensors.StartWorkout(WorkoutMode.Running); workoutPopup.IsOpen = false; }));
        stack.Children.Add(Key("Ride", "◍", Theme.Lime, () => { sensors.StartWorkout(WorkoutMode.Biking); workoutPopup.IsOpen = false; }));
        stack.Children.Add(Key("Mock swim", "≈", Theme.Lime, () => { sensors.StartWorkout(WorkoutMode.MockSwim); workoutPopup.IsOpen = false; }));

        stack.Children.Add(Divider());
        PlanSection(stack, "Plans");
        stack.Children.Add(Key("Create…", "✎", Theme.Violet,
            () => { workoutPopup.IsOpen = false; WorkoutCreatorWindow.Show(this, sensors, null); }));
        return stack;
    }

    /// <summary>
    /// Finishing stops the workout. Ending a plan keeps the workout running free. The plan section
    /// is left out during a mock swim.
    /// </summary>
    UIElement StopPopover()
    {
        var stack = new StackPanel();

        stack.Children.Add(Heading("Workout", Theme.Ink).Faint());
        stack.Children.Add(Key("Finish workout", "■", Theme.Red,
            () => { stopPopup.IsOpen = false; sensors.StopWorkout(); }));
        // The free-mode label reads "Free run" only for Running. Every other mode says "Free
        // ride".
        if (sensors.Plan != null)
            stack.Children.Add(Key(sensors.Snapshot.WorkoutMode == WorkoutMode.Running ? "End plan · Free run" : "End plan · Free ride", "◍", Theme.Lime,
                () => { sensors.EndPlan(); stopPopup.IsOpen = false; }));

        // A null mode compares as the enum's default value here.
        if (sensors.Snapshot.WorkoutMode.GetValueOrDefault() != WorkoutMode.MockSwim)
        {
            stack.Children.Add(Divider());
            PlanSection(stack, sensors.Plan == null ? "Start a plan" : "Switch plan");
        }

        return stack;
    }

    /// <summary>
    /// Lists the FTP field, the built-in plans that fit, each plan file with optional edit and
    /// delete keys, an Open… key, and any plan error last.
    /// </summary>
    void PlanSection(StackPanel stack, string heading)
    {
        stack.Children.Add(Heading(heading, Theme.Ink).Faint());

        stack.Children.Add(FtpRow());

        // Only the built-in plans that fit the current workout.
        foreach (var plan in BuiltinPlans.Where(sensors.Fits))
            stack.Children.Add(Key(plan.Name(), "▲", Theme.Amber, () => StartPlan(plan)));

        if (planFiles.Length == 0)
        {
            stack.Children.Add(Note("No .json or .zwo files in " + PlanLibrary.Directory));
        }
        else
        {
            foreach (var path in planFiles)
            {
                var row = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
                row.Children.Add(Key(Path.GetFileNameWithoutExtension(path), "▦", Theme.Amber, () => StartPlan(path)));
                // Only .json plans can be edited, and edit and delete appear only with no workout
                // running. The section then sits in the Workout popover, which is why these keys
                // close workoutPopup.
                if (!PlanLibrary.IsZwo(path) && !sensors.Snapshot.WorkoutActive)
                {
                    var edit = new ChromeButton("✎", null, null, null,
                            () => { workoutPopup.IsOpen = false; WorkoutCreatorWindow.Show(this, sensors, path); })
                    { Margin = new Thickness(6, 0, 0, 8) };
                    edit.ToolTip = "Edit in the workout creator";
                    row.Children.Add(edit);
                }
                if (!sensors.Snapshot.WorkoutActive)
                {
                    var delete = new ChromeButton("✕", null, null, null, () => DeletePlanFile(path))
                    { Margin = new Thickness(6, 0, 0, 8) };
                    delete.ToolTip = "Delete";
                    row.Children.Add(delete);
                }
                stack.Children.Add(row);
            }
        }

        stack.Children.Add(Key("Open…", "▸", null, OpenPlanFile));

        if (planError.Length > 0)
            stack.Children.Add(Note(planError, Theme.Brush(Theme.Red)));
    }

    /// <summary>
    /// Ask returns the chosen button's index, and anything but 0 (Delete) cancels. After a recycle,
    /// successful or not, the list is re-read and the Workout popover reopens on the new state.
    /// </summary>
    void DeletePlanFile(string path)
    {
        workoutPopup.IsOpen = false;
        if (Dialogs.Ask(this,
            "Delete " + Path.GetFileNameWithoutExtension(path) + "?",
            "The plan moves to the Recycle Bin.", new[] { "Delete", "Cancel" }, new[] { Theme.Red }) != 0)
            return;
        try { PlanLibrary.Recycle(path); SessionLog.Shared.Info("plan", "Deleted " + path); }
        catch (Exception e) { SessionLog.Shared.Error("plan", "Cannot delete " + path + ": " + e.Message);
            Dialogs.Tell(this, "Cannot delete the plan", e.Message); }
        planFiles = PlanLibrary.List(true);
        planError = "";
        Open(workoutPopup);
    }

    /// <summary>The athlete's FTP above the plan list, used by .zwo plans. A test
    /// result or the account's FTP fills it in (see Refresh).</summary>
    UIElement FtpRow()
    {
        var row = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal,
                                   Margin = new Thickness(0, 0, 0, 8) };
        var label = Theme.Text("FTP", 9, Theme.InkFaint, FontWeights.Black);
        label.VerticalAlignment = System.Windows.VerticalAlignment.Center;
        label.Margin = new Thickness(0, 0, 8, 0);
        var saved = Settings.GetInt(PlanLibrary.FtpKey);
        var field = Forms.Field("Your FTP in watts, for Zwift .zwo plans",
            saved > 0 ? saved.ToString() : "", 10);
        field.Width = 60;
        // Saves whole watts from 1 to 2000 and clears the setting on an empty field. Any other
        // text, such as "abc" or "2500", leaves the saved value as it was.
        field.TextChanged += (_, _) =>
        {
            if (int.TryParse(field.Text.Trim(), out var watts) && watts > 0 && watts <= 2000)
                Settings.Set(PlanLibrary.FtpKey, watts);
            else if (field.Text.Trim().Length == 0)
                Settings.Remove(PlanLibrary.FtpKey);
        };
        var watt = Theme.Text("W", 9, Theme.InkFaint, FontWeights.Black);
        watt.VerticalAlignment = System.Windows.VerticalAlignment.Center;
        watt.Margin = new Thickness(6, 0, 0, 0);
        row.Children.Add(label);
        row.Children.Add(field);
        row.Children.Add(watt);
        return row;
    }

    /// <summary>Anchor popover currently in use, so errors refresh on screen.</summary>
    Popup PlanPopup => sensors.Snapshot.WorkoutActive ? stopPopup : workoutPopup;

    /// <summary>
    /// A plan for the other sport isn't started. A bike plan chosen during a run, for example, sets
    /// "That plan is for a ride" and rebuilds the open popover. On success the error clears and
    /// both plan popovers close.
    /// </summary>
    void StartPlan(WorkoutPlan plan)
    {
        if (!sensors.Fits(plan))
        {
            planError = "That plan is for a " + (plan.Sport() == PlanSport.Bike ? "ride" : "run");
            RefreshPopup(PlanPopup);
            return;
        }

        sensors.StartWorkout(plan);
        planError = "";
        workoutPopup.IsOpen = stopPopup.IsOpen = false;
    }

    /// <summary>
    /// Load failures of any kind become the plan error shown in the open popover, instead of
    /// propagating.
    /// </summary>
    void StartPlan(string path)
    {
        try { StartPlan(PlanLibrary.Load(path)); }
        catch (PlanException e) { planError = e.Message; RefreshPopup(PlanPopup); }
        catch (Exception e) { planError = e.Message; RefreshPopup(PlanPopup); }
    }

    void OpenPlanFile()
    {
        // The folder is created first so the dialog's initial directory exists.
        Directory.CreateDirectory(PlanLibrary.Directory);
        var dialog = new OpenFileDialog
        {
            Filter = "Workout plans (*.json, *.zwo)|*.json;*.zwo",
            InitialDirectory = PlanLibrary.Directory
        };

        // The popover is captured before it closes, so the same one reopens if the chosen file
        // fails to start.
        var popup = PlanPopup;
        popup.IsOpen = false;
        if (dialog.ShowDialog(this) != true)
            return;

        StartPlan(dialog.FileName);
        if (planError.Length > 0)
            Open(popup);
    }

    /// <summary>
    /// Rebuilds the device popover when the status text, the show-all setting, or any listed
    /// device's address, name or link changes.
    /// </summary>
    string DevicesSignature()
    {
        return sensors.Status + Settings.GetBool("showAllDevices") +
               string.Join(",", sensors.ListedDevices.Select(entry => $"{entry.Peripheral.Address}{entry.Peripheral.Name}{entry.Link}"));
    }

    /// <summary>
    /// A header with Scan and the show-all toggle, then the status pill, the device list and a note
    /// that depends on the toggle.
    /// </summary>
    UIElement DevicesPopover()
    {
        var showAll = Settings.GetBool("showAllDevices");
        var stack = new StackPanel();

        var top = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 0, 0, 10) };
        var title = Theme.Text("Connections", 10, Theme.Brush(Theme.Cyan), FontWeights.Black);
        title.VerticalAlignment = System.Windows.VerticalAlignment.Center;
        top.Children.Add(title);

        var scan = new ChromeButton("Scan", "◎", Theme.Cyan) { Margin = new Thickness(8, 0, 0, 0) };
        scan.Click += sensors.Scan;
        var toggle = new ChromeButton(showAll ? "All devices · On" : "All devices", "◇",
            showAll ? Theme.Violet : null);
        // The toggle flips the stored setting and rescans. The setting is part of
        // DevicesSignature, so the popover rebuilds with the new label.
        toggle.Click += () => { Settings.Set("showAllDevices", !showAll); sensors.Scan(); };
        DockPanel.SetDock(scan, Dock.Right);
        DockPanel.SetDock(toggle, Dock.Right);
        top.Children.Add(scan);
        top.Children.Add(toggle);
        stack.Children.Add(top);

        stack.Children.Add(StatusPill());
        // The popover closes after a connection is started. The list is 132 units tall.
        stack.Children.Add(DeviceList(sensors, () => devicesPopup.IsOpen = false, 132));
        stack.Children.Add(Note(showAll
            ? "Showing every named Bluetooth device. MisaVo reads standard fitness data " +
              "(heart rate, power, cadence, FTMS, footpods) from whatever you connect."
            : "Showing fitness equipment. Not listed? Turn on All devices.", size: 8));
        return stack;
    }

    /// <summary>
    /// The listed devices: clicking a connected one disconnects it, any other
    /// connects it and calls back. Connected rows show their detail.
    /// </summary>
    public static UIElement DeviceList(SensorStore sensors, Action connected, double height)
    {
        var stack = new StackPanel { Margin = new Thickness(8) };

        if (sensors.Peripherals.Count == 0)
            stack.Children.Add(Theme.Text(sensors.BluetoothReady
                ? "No devices found — press Scan"
                : "Looking for devices…", 10, Theme.InkFaint));

        foreach (var (peripheral, link) in sensors.ListedDevices)
            stack.Children.Add(new DeviceRow(peripheral.DisplayName, link,
                () =>
                {
                    // A device already linked as Mine is disconnected on click. Any other link
                    // state starts a connection and then runs the caller's callback.
                    if (link == DeviceLink.Mine)
                        sensors.Disconnect(peripheral);
                    else
                    {
                        sensors.Connect(peripheral, false);
                        connected?.Invoke();
                    }
                },
                link == DeviceLink.Mine ? sensors.DeviceDetail(peripheral) : null));

        // a big search turns up more devices than the popover is tall: scroll, never grow off-screen
        var scroll = new ScrollViewer { Content = stack, Height = height,
                                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        var box = Theme.PixelBox(scroll, Theme.Opacity(Theme.Black, 0.45), Theme.Cyan, 2, 4, new Thickness(0));
        box.Margin = new Thickness(0, 10, 0, 10);
        return box;
    }

    /// <summary>
    /// Matches the lower-cased status text in order: failure words first, then a "connected"
    /// prefix, then in-progress words, with cyan for anything else. "Scanning failed" is therefore
    /// red, not amber.
    /// </summary>
    System.Windows.Media.Color StatusColor()
    {
        var status = sensors.Status.ToLowerInvariant();
        if (status.Contains("unavailable") || status.Contains("failed"))
            return Theme.Red;
        if (status.StartsWith("connected"))
            return Theme.Lime;
        if (status.Contains("connecting") || status.Contains("scanning"))
            return Theme.Amber;
        return Theme.Cyan;
    }

    /// <summary>
    /// A coloured dot and the raw status text in a box bordered with the same colour.
    /// </summary>
    UIElement StatusPill()
    {
        var color = StatusColor();
        var row = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
        row.Children.Add(new Border
        {
            Width = 8, Height = 8, Background = Theme.Brush(color), Effect = Theme.Phosphor(color, 5), Margin = new Thickness(0, 0, 7, 0),
            VerticalAlignment = System.Windows.VerticalAlignment.Center
        });
        row.Children.Add(Theme.Text(sensors.Status, 10, Theme.InkBrush));
        return new Border
        {
            Background = Theme.Brush(Theme.Black, 0.45), BorderBrush = Theme.Brush(color), BorderThickness = new Thickness(2),
            Padding = new Thickness(10, 5, 10, 5), Child = row,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left
        };
    }

    /// <summary>
    /// Lists every offered extra panel. The "· On" suffix and violet tint mark the open ones, and a
    /// click toggles that panel and refreshes.
    /// </summary>
    UIElement ExtrasPopover()
    {
        var stack = new StackPanel();
        stack.Children.Add(Heading("Optional panels", Theme.Ink).Faint());
        stack.Children.Add(Note("Not tied to a sensor connection", size: 8));
        stack.Children.Add(Divider());
        foreach (var id in ExtraPanels.Offered)
        {
            var on = extras.Contains(id);
            stack.Children.Add(Key(
                on ? ExtraPanels.Title(id) + " · On" : ExtraPanels.Title(id),
                ExtraPanels.Glyph(id),
                on ? Theme.Violet : null,
                () => { extras.Toggle(id); Refresh(); }));
        }
        return stack;
    }

    /// <summary>
    /// Maps each extra panel to its usage category. Any id not listed reports as Other.
    /// </summary>
    static UsagePanel UsagePanelFor(ExtraPanelId id) => id switch
    {
        ExtraPanelId.Landscape => UsagePanel.Landscape,
        ExtraPanelId.Territory => UsagePanel.Territory,
        ExtraPanelId.WebPage => UsagePanel.WebPage,
        ExtraPanelId.Whiteboard => UsagePanel.Whiteboard,
        ExtraPanelId.Countdown => UsagePanel.Countdown,
        ExtraPanelId.Stopwatch => UsagePanel.Stopwatch,
        _ => UsagePanel.Other
    };

    /// <summary>
    /// One key per removed panel restores it. "Bring all back" appears only when more than one
    /// panel is removed. Refresh closes this popover once none remain.
    /// </summary>
    UIElement RemovedPopover()
    {
        var stack = new StackPanel();
        stack.Children.Add(Heading("Removed panels", Theme.Ink).Faint());
        stack.Children.Add(Note("Click one to bring it back", size: 8));
        stack.Children.Add(Divider());
        var removed = layout.Removed;
        foreach (var id in removed)
        {
            stack.Children.Add(Key(PanelContents.Name(id), PanelContents.Glyph(id),
                PanelContents.Tint(id), () => { layout.Restore(id); Refresh(); }));
        }
        if (removed.Length > 1)
            stack.Children.Add(Key("Bring all back", "↺", null, () => { layout.RestoreAll(); Refresh(); }));
        return stack;
    }

    /// <summary>
    /// Help keys close the popover before acting, except the usage toggle, which rebuilds in place
    /// because its signature is Usage.Enabled.
    /// </summary>
    UIElement HelpPopover()
    {
        var stack = new StackPanel();
        stack.Children.Add(Key("Setup & Safety…", "▶", null, () =>
        {
            helpPopup.IsOpen = false;
            // Resetting the onboarding version to 0 makes onboarding count as not done, for this
            // launch and the next.
            Settings.Set("onboardingVersion", 0);
            ShowOnboarding();
        }));
        stack.Children.Add(Key("Plans folder", "▸", null, () =>
        {
            helpPopup.IsOpen = false;
            Directory.CreateDirectory(PlanLibrary.Directory);
            Shell.Open(PlanLibrary.Directory);
        }));
        stack.Children.Add(Key(Usage.Enabled ? "Share usage data · On" : "Share usage data", "◇",
            Usage.Enabled ? Theme.Lime : (System.Windows.Media.Color?)null, () =>
        {
            Usage.SetEnabled(!Usage.Enabled);
            RefreshPopup(helpPopup);
        }));
        stack.Children.Add(Key("What's new", "↗", null, () =>
        {
            helpPopup.IsOpen = false;
            Shell.Open("https://product-site.example/changes/#v" + AppPaths.Version);
        }));
        stack.Children.Add(Key("Equipment reports…", "▤", null, () =>
        {
            helpPopup.IsOpen = false;
            EquipmentReportsWindow.Show(this, sensors, account);
        }));
        stack.Children.Add(Key("Email Support…", "✉", null, () =>
        {
            helpPopup.IsOpen = false;
            Shell.Open("mailto:support@product-site.example");
        }, bottom: 0));
        return stack;
    }

    /// <summary>Connect to Strava, or join the waitlist when the server reports Strava full.</summary>
    UIElement StravaKey(bool spaced = false)
    {
        if (account.StravaWaitlisted)
            return Note("On the Strava waitlist");
        if (!account.StravaFull)
            return new ConnectWithStravaButton(account.ConnectStrava)
            {
                Margin = new Thickness(0, 0, spaced ? 8 : 0, 8)
            };

        var key = Key("Join Strava waitlist", "⧗", Theme.Orange, account.JoinStravaWaitlist);
        return spaced ? key.Spaced() : key;
    }

    /// <summary>
    /// Covers every account value that AccountPopover reads, so sign-in, connecting, FTP changes
    /// and busy or status changes all rebuild it.
    /// </summary>
    string AccountSignature() =>
        $"{account.State}{account.Email}{account.StravaConnected}{account.StravaFull}" +
        $"{account.StravaWaitlisted}{account.User?.Strava.AthleteName}{account.User?.Ftp}{account.Status}{account.Busy}";

    /// <summary>Sign in, Strava, the FTP on file, and everything a signed-in
    /// account can do.</summary>
    UIElement AccountPopover()
    {
        var stack = new StackPanel();
        stack.Children.Add(Heading("MisaVo account", Theme.Lime, 10));
        switch (account.State)
        {
            case AccountState.NotConfigured:
                stack.Children.Add(Note("No MisaVo server configured — write " + AccountConfig.FilePath));
                break;
            case AccountState.SignedOut:
                stack.Children.Add(Note("Sign in with email or Google to upload workouts to Strava", Theme.InkMuted));
                stack.Children.Add(Key("Sign in", "⎆", Theme.Lime, account.SignIn));
                break;
            default:
                var who = new StackPanel();
                who.Children.Add(PushRow("Signed in", account.Email.Length == 0 ? "yes" : account.Email));
                who.Children.Add(PushRow("Strava", account.StravaConnected ? account.User?.Strava.AthleteName ?? "connected" : "not connected"));
                // The FTP row names a "ramp" test as such and labels every other test as the
                // 20-minute one.
                who.Children.Add(PushRow("FTP", account.User?.Ftp is { } ftp
                    ? $"{ftp.Watts} W · {(ftp.Test == "ramp" ? "ramp test" : "20-min test")}"
                    : "no test yet"));
                var whoBox = Theme.PixelBox(who, Theme.Opacity(Theme.Black, 0.45), Theme.Lime, 2, 4, null);
                whoBox.Margin = new Thickness(0, 0, 0, 10);
                stack.Children.Add(whoBox);

                stack.Children.Add(account.StravaConnected
                    ? Key("Disconnect Strava", "✕", null, account.DisconnectStrava)
                    : StravaKey());

                var actions = new WrapPanel();
                actions.Children.Add(Key("Subscription", "↗", null, account.OpenAccountPage).Spaced());
                actions.Children.Add(Key("Login settings", "⚙", null, account.OpenLoginSettings).Spaced());
                actions.Children.Add(Key("Delete account", "✕", Theme.Red, ConfirmDeleteAccount).Spaced());
                actions.Children.Add(Key("Sign out", "⎋", null, account.SignOut).Spaced());
                stack.Children.Add(actions);
                break;
        }

        if (account.Status.Length > 0)
            stack.Children.Add(Note(account.Status, Theme.InkMuted));

        return stack;
    }

    /// <summary>
    /// Only the first button, index 0, deletes. Cancel or dismissing the dialog does nothing.
    /// </summary>
    void ConfirmDeleteAccount()
    {
        accountPopup.IsOpen = false;
        switch (Dialogs.Ask(this,
            "Delete your MisaVo account?",
            "This disconnects Strava and deletes every workout MisaVo holds. " +
            "Activities already on Strava stay there. This can't be undone.",
            new[] { "Delete Account", "Cancel" }, new[] { Theme.Red }, null, Theme.Red))
        {
            case 0: account.DeleteAccount(); break;
        }
    }

    /// <summary>Two-column line for the account and the push preview: label in
    /// faint caps, value beside it, wrapping.</summary>
    static UIElement PushRow(string label, string value)
    {
        var row = new DockPanel { Margin = new Thickness(0, 0, 0, 4) };
        var key = Theme.Text(label, 9, Theme.InkFaint, FontWeights.Black);
        key.Width = 78;
        DockPanel.SetDock(key, Dock.Left);
        row.Children.Add(key);
        var text = Theme.Text(value, 10, Theme.InkBrush, FontWeights.Bold, false);
        text.TextWrapping = TextWrapping.Wrap;
        row.Children.Add(text);
        return row;
    }

    /// <summary>
    /// The pending recording's hash code identifies which workout is shown. Push status, account
    /// upload state, the job and each verdict are appended, so toggling a ✓ or ✕ rebuilds the
    /// popover.
    /// </summary>
    string PushSignature()
    {
        var job = account.Job;
        return
            $"{sensors.PendingPush?.GetHashCode()}{sensors.PushStatus}{account.State}" +
            $"{account.StravaConnected}{account.StravaFull}{account.StravaWaitlisted}{account.WebhookConfigured}" +
            $"{account.Status}{account.Busy}{job?.Status}{job?.WorkoutId}" +
            string.Join(",", equipmentVerdicts.Select(verdict => $"{verdict.Key}={verdict.Value}"));
    }

    /// <summary>Preview of what goes into Strava's upload form, then the action.</summary>
    UIElement PushPopover()
    {
        var stack = new StackPanel();
        var recording = sensors.PendingPush;
        if (recording == null)
            return stack;

        var payload = recording.Payload();

        stack.Children.Add(Heading(PushHeading, Theme.Orange, 10));

        var details = new StackPanel();
        // Factor 0.95, WindowSeconds 1200 and BestWatts 263.2, for example, read as "95% of best
        // 20-min power, 263 W".
        if (recording.FtpEstimate() is { } estimate)
            details.Children.Add(PushRow("FTP",
                $"{estimate.FtpWatts} W · {Math.Round(estimate.Factor * 100)}% of best {estimate.WindowSeconds / 60}-min power, {Math.Round(estimate.BestWatts)} W"));
        details.Children.Add(PushRow("Activity", payload.Name + " · " + payload.SportType));
        details.Children.Add(PushRow("Start", payload.StartDateLocal));
        details.Children.Add(PushRow("Elapsed", MisavoMethods.FormatClock(payload.ElapsedTime)));
        details.Children.Add(PushRow("Working", MisavoMethods.FormatClock(payload.MovingTime)));
        // Distance is in metres, so 5000 shows as "5.00 km" beside the miles figure.
        details.Children.Add(PushRow("Distance", $"{payload.Distance / 1000:0.00} km · {payload.Distance / Miles.MetersPerMile:0.00} mi"));
        var summary = payload.Summary;
        // Power, heart rate and cadence rows appear only when their average is above zero, so a
        // workout without that sensor hides the row.
        if (summary.AvgPowerWatts > 0) details.Children.Add(PushRow("Power", $"avg {(int)summary.AvgPowerWatts} W · max {(int)summary.MaxPowerWatts} W"));
        if (summary.AvgHeartRateBpm > 0) details.Children.Add(PushRow("Heart", $"avg {(int)summary.AvgHeartRateBpm} · max {(int)summary.MaxHeartRateBpm} bpm"));
        if (summary.AvgCadenceRpm > 0) details.Children.Add(PushRow("Cadence", $"avg {(int)summary.AvgCadenceRpm} rpm"));
        // Shows how many samples the payload carries against how many were recorded.
        details.Children.Add(PushRow("Samples", $"{payload.Samples.Length} sent of {summary.SampleCount} recorded"));

        var detailsBox = Theme.PixelBox(details, Theme.Opacity(Theme.Black, 0.45), Theme.Orange, 2, 4, null);
        detailsBox.Margin = new Thickness(0, 0, 0, 10);
        stack.Children.Add(detailsBox);

        // A note for the uploaded activity, kept per workout.
        var id = payload.WorkoutId;
        var note = Forms.Field("Note for the activity (optional)", pushNotes.GetValueOrDefault(id, ""), 10);
        note.MaxLength = 2000;
        note.AcceptsReturn = true;
        note.TextWrapping = TextWrapping.Wrap;
        note.MinHeight = BarDropHeight;
        note.Margin = new Thickness(0, 0, 0, 10);
        // Every keystroke clears the dictionary before storing, so only the current workout's note
        // is kept. The text also goes straight to the recording.
        note.TextChanged += (_, _) => { pushNotes.Clear(); pushNotes[id] = note.Text; recording.SetNote(note.Text); };
        stack.Children.Add(note);

        var actions = new WrapPanel();

        if (account.State == AccountState.SignedIn)
        {
            if (EquipmentSection() is { } equipmentSection)
                stack.Children.Add(equipmentSection);
            // A job counts only when it belongs to this payload's workout. A job left over from
            // another workout is treated as none.
            var job = account.Job?.WorkoutId == payload.WorkoutId ? account.Job : null;
            if (account.Status.Length > 0)
                stack.Children.Add(Note((job?.IsUploading == true || account.Busy ? "◌ " : "") + account.Status, Theme.InkMuted));
            // With no job, the push choice appears. A completed job with a link gets a view key.
            // Any other job status adds no key of its own here.
            switch (job?.Status)
            {
                case null:
                    // Without a service connection, a configured webhook still allows a plain
                    // Push, and otherwise the connect or waitlist key takes its place. Both push
                    // keys record the outcome and send the equipment report.
                    actions.Children.Add(!account.StravaConnected
                        ? account.WebhookConfigured
                            ? Key("Push", "⇪", Theme.Lime, () => { account.Push(recording); Usage.WorkoutOutcome(UsageOutcome.Pushed); SendEquipmentReport(); }).Spaced()
                            : StravaKey(spaced: true)
                        : Key("Push to Strava", "⇪", Theme.Lime, () => { account.Push(recording); Usage.WorkoutOutcome(UsageOutcome.Pushed); SendEquipmentReport(); }).Spaced());
                    break;
                case "complete":
                    if (job.StravaActivityUrl is { } link)
                        actions.Children.Add(Key("View on Strava", "↗", Theme.StravaOrange,
                            () => Shell.Open(link)).Spaced());
                    break;
            }
            // Never requires a round trip and works offline
            actions.Children.Add(Key("Save TCX…", "↓", null, () => SaveTcx(recording, payload)).Spaced());
            // Without a job the key reads Trash and also sends the equipment report and records
            // the trashed outcome. Both Trash and Done clear the verdicts and notes, forget the
            // job and discard the pending workout.
            actions.Children.Add(Key(job == null ? "Trash" : "Done", job == null ? "✕" : "✓",
                job == null ? Theme.Red : (System.Windows.Media.Color?)null, () =>
            {
                if (job == null) { SendEquipmentReport(); Usage.WorkoutOutcome(UsageOutcome.Trashed); }
                equipmentVerdicts.Clear();
                equipmentNotes.Clear();
                account.ForgetJob();
                sensors.DiscardPendingPush();
                pushPopup.IsOpen = false;
            }).Spaced());
        }
        else
        {
            // Anything other than signed in falls back to the webhook actions.
            WebhookActions(stack, actions, recording, payload);
        }

        stack.Children.Add(actions);
        return stack;
    }

    /// <summary>
    /// Shows the push status, a webhook push that records the outcome, TCX export, and a Trash that
    /// discards the pending workout and closes the popover.
    /// </summary>
    void WebhookActions(StackPanel stack, WrapPanel actions, WorkoutRecording recording, WorkoutPushPayload payload)
    {
        if (sensors.PushStatus.Length > 0)
            stack.Children.Add(Note(sensors.PushStatus, Theme.InkMuted));
        actions.Children.Add(Key("Push to webhook", "⇪", Theme.Lime, () => { sensors.PushPendingWorkout(); Usage.WorkoutOutcome(UsageOutcome.Pushed); }).Spaced());
        actions.Children.Add(Key("Save TCX…", "↓", null, () => SaveTcx(recording, payload)).Spaced());
        actions.Children.Add(Key("Trash", "✕", Theme.Red, () => { Usage.WorkoutOutcome(UsageOutcome.Trashed); sensors.DiscardPendingPush(); pushPopup.IsOpen = false; }).Spaced());
    }

    /// <summary>The workout's equipment, worked / didn't-work per device. Omitted
    /// when the workout used no devices.</summary>
    UIElement EquipmentSection()
    {
        var devices = sensors.Equipment.WorkoutDevices();
        if (devices.Length == 0)
            return null;

        var stack = new StackPanel();
        var headingRow = new DockPanel { Margin = new Thickness(0, 0, 0, 6) };
        var workedHeading = Theme.Text("WORKED?", 9, Theme.InkFaint, FontWeights.Black);
        DockPanel.SetDock(workedHeading, Dock.Right);
        headingRow.Children.Add(workedHeading);
        headingRow.Children.Add(Theme.Text("EQUIPMENT", 9, Theme.InkFaint, FontWeights.Black));
        stack.Children.Add(headingRow);

        foreach (var device in devices)
        {
            var id = device.Id;
            var row = new DockPanel { Margin = new Thickness(0, 0, 0, 4) };
            var verdicts = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal,
                                            VerticalAlignment = System.Windows.VerticalAlignment.Center };
            verdicts.Children.Add(VerdictKey("✓", id, true, Theme.Lime));
            verdicts.Children.Add(VerdictKey("✕", id, false, Theme.Red));
            DockPanel.SetDock(verdicts, Dock.Right);
            row.Children.Add(verdicts);

            var labels = new StackPanel();
            labels.Children.Add(Theme.Text(device.Name.Length == 0 ? "Unnamed device" : device.Name,
                10, Theme.InkBrush, FontWeights.Bold));
            labels.Children.Add(Theme.Text(RoleText(device.Roles), 8, Theme.InkMuted, FontWeights.Bold));
            row.Children.Add(labels);
            stack.Children.Add(row);

            // The note field shows only for an explicit ✕. No verdict or ✓ hides it, but a typed
            // note stays in equipmentNotes.
            if (equipmentVerdicts.TryGetValue(id, out var worked) && !worked)
            {
                var note = Forms.Field("What went wrong? (optional)",
                    equipmentNotes.GetValueOrDefault(id, ""), 10);
                note.MaxLength = 200;
                note.Margin = new Thickness(0, 0, 0, 6);
                note.TextChanged += (_, _) => equipmentNotes[id] = note.Text;
                stack.Children.Add(note);
            }
        }

        var share = new CheckBox { Content = Theme.Text("Share equipment reports with MisaVo",
                                       9, Theme.InkMuted, FontWeights.Bold, false),
                                   IsChecked = Settings.GetBool("shareEquipmentReports"),
                                   Margin = new Thickness(0, 4, 0, 0),
                                   ToolTip = "Sends which devices this workout used, their make and " +
                                             "firmware, how often they dropped, and your ✓ or ✕. " +
                                             "No workout data. Help → Equipment reports… shows what was sent." };
        // The checkbox writes the setting straight away on each change.
        share.Checked += (_, _) => Settings.Set("shareEquipmentReports", true);
        share.Unchecked += (_, _) => Settings.Set("shareEquipmentReports", false);
        stack.Children.Add(share);

        var box = Theme.PixelBox(stack, Theme.Opacity(Theme.Black, 0.35), Theme.Opacity(Theme.Ink, 0.3), 2, 4, null);
        box.Margin = new Thickness(0, 0, 0, 10);
        return box;
    }

    /// <summary>
    /// A key is lit when the stored verdict equals its own. Clicking a lit key clears the verdict,
    /// and clicking an unlit one sets it. With ✓ lit, for example, a click on ✕ stores false, and
    /// the rebuild shows the note field.
    /// </summary>
    Border VerdictKey(string glyph, string id, bool worked, System.Windows.Media.Color tint)
    {
        var lit = equipmentVerdicts.TryGetValue(id, out var current) && current == worked;
        var text = Theme.Text(glyph, 11, lit ? Theme.Brush(Theme.PanelDark) : Theme.Brush(tint),
                              FontWeights.Black);
        text.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        var key = new Border
        {
            Child = text,
            Width = 26, Height = 20, Margin = new Thickness(4, 0, 0, 0),
            Background = lit ? Theme.Brush(tint) : Theme.Brush(Theme.Panel),
            BorderBrush = Theme.Brush(tint, 0.6), BorderThickness = new Thickness(1),
            Cursor = Cursors.Hand,
        };
        key.MouseLeftButtonUp += (_, e) =>
        {
            e.Handled = true;
            if (lit) equipmentVerdicts.Remove(id); else equipmentVerdicts[id] = worked;
            RefreshPopup(pushPopup);
        };
        return key;
    }

    /// <summary>
    /// Joins the roles with " · ". HeartRate reads "heart rate" and Erg reads "ERG". Every other
    /// role is its enum name in lower case.
    /// </summary>
    public static string RoleText(EquipmentRole[] roles) =>
        string.Join(" · ", roles.Select(role => role switch
        {
            EquipmentRole.HeartRate => "heart rate",
            EquipmentRole.Erg => "ERG",
            _ => role.ToString().ToLowerInvariant(),
        }));

    /// Sends the per-device verdicts and notes when the store produces a report for them.
    void SendEquipmentReport()
    {
        var verdicts = sensors.Equipment.WorkoutDevices().Select(device => new EquipmentVerdict(
            device.Id,
            equipmentVerdicts.TryGetValue(device.Id, out var worked) ? worked : null,
            equipmentNotes.GetValueOrDefault(device.Id, ""))).ToArray();
        if (sensors.EquipmentReport(verdicts) is { } body)
            account.SendEquipmentReport(body);
    }

    /// <summary>
    /// Copies the session log to a user-chosen file, defaulting to the desktop and the log's own
    /// file name. A failure is logged and shown instead of thrown.
    /// </summary>
    void ExportLog()
    {
        var log = SessionLog.Shared;

        var dialog = new SaveFileDialog
        {
            FileName = Path.GetFileName(log.FilePath),
            Filter = "Log files (*.log)|*.log",
            InitialDirectory = AppPaths.Desktop
        };
        if (dialog.ShowDialog(this) != true)
            return;

        try
        {
            log.Export(dialog.FileName);
            log.Info("log", "Exported to " + dialog.FileName);
        }
        catch (Exception e)
        {
            log.Error("log", "Export to " + dialog.FileName + " failed: " + e.Message);
            Dialogs.Tell(this, "The log could not be saved", e.Message);
        }
    }

    /// <summary>Saves the workout as a TCX file where the user picks.</summary>
    void SaveTcx(WorkoutRecording recording, WorkoutPushPayload payload)
    {
        var log = SessionLog.Shared;

        var dialog = new SaveFileDialog
        {
            FileName = $"MisaVo {payload.StartDateLocal[..Math.Min(16, payload.StartDateLocal.Length)].Replace("T", " ").Replace(":", "")} {payload.Name}.tcx",
            Filter = "TCX files (*.tcx)|*.tcx",
            InitialDirectory = AppPaths.Downloads
        };
        pushPopup.IsOpen = false;
        if (dialog.ShowDialog(this) != true)
            return;

        try
        {
            File.WriteAllText(dialog.FileName, recording.Tcx());
            log.Info("workout", "Saved TCX to " + dialog.FileName);
        }
        catch (Exception e)
        {
            log.Error("workout", "Saving TCX to " + dialog.FileName + " failed: " + e.Message);
            Dialogs.Tell(this, "The TCX file could not be saved", e.Message);
        }
    }

    /// <summary>
    /// The single writer for the distance unit: field, setting, then a redraw.
    /// </summary>
    void SetKm(bool km)
    {
        distanceKm = km;
        Settings.Set("distanceUnitKm", km);
        Refresh();
    }

    /// <summary>
    /// Bundles ERG state and actions for the panel contents. The fourth argument is true when no
    /// plan runs, and the gear is null unless gearing is active.
    /// </summary>
    ErgReadout Erg() => new(sensors.ErgAvailable, sensors.ErgEngaged,
        sensors.ErgTargetWatts, sensors.Plan == null, sensors.ErgOffsetWatts,
        sensors.ToggleErgEngaged, sensors.AdjustErgTarget,
        sensors.GearingActive ? sensors.Gear : null, sensors.ShiftGear);

    /// <summary>
    /// Recomputes the whole window from the stores. Several branches call SetTransparent, which
    /// calls Refresh again, so edge flags are set before those calls to keep the nested pass from
    /// acting twice.
    /// </summary>
    void Refresh()
    {
        var snap = sensors.Snapshot;
        // Customizing is off in overlay mode even when the layout store's flag is on.
        var customizing = layout.Customizing && !transparent;

        workoutKey.Visibility = snap.WorkoutActive ? Visibility.Collapsed : Visibility.Visible;
        stopKey.Visibility = snap.WorkoutActive ? Visibility.Visible : Visibility.Collapsed;
        // Uses the first word of each connected device's name. With none connected and three
        // found, the key reads "Devices (3)". A connected "Chest Strap" makes it "Devices ·
        // Chest".
        var names = sensors.Peripherals.Where(p => sensors.ConnectedIds.Contains(p.Address))
            .Select(p => p.DisplayName.Split(' ')[0]).ToArray();
        devicesKey.Title = names.Length switch
        {
            0 => sensors.Peripherals.Count == 0 ? "Devices" : $"Devices ({sensors.Peripherals.Count})",
            _ => "Devices · " + string.Join(", ", names)
        };
        devicesKey.Tint = sensors.ConnectedIds.Count == 0 ? Theme.Cyan : Theme.Lime;
        customizeKey.Tint = layout.Customizing ? Theme.Magenta : (System.Windows.Media.Color?)null;
        resetKey.Visibility = layout.Customizing ? Visibility.Visible : Visibility.Collapsed;
        removedKey.Visibility = layout.Removed.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
        // Closes the Removed popover once its last panel has been restored.
        if (layout.Removed.Length == 0)
            removedPopup.IsOpen = false;

        pushKey.Visibility = sensors.PendingPush != null ? Visibility.Visible : Visibility.Collapsed;

        // A test result sets the FTP once per distinct number, so a manual edit
        // isn't overwritten on every refresh.
        if (snap.FtpResult is { } ftp && ftp.FtpWatts != copiedFtpResult)
        {
            copiedFtpResult = ftp.FtpWatts;
            Settings.Set(PlanLibrary.FtpKey, ftp.FtpWatts);
        }

        // No FTP set locally: take the account's.
        if (Settings.GetInt(PlanLibrary.FtpKey) == 0 && account.User?.Ftp is { } accountFtp)
            Settings.Set(PlanLibrary.FtpKey, accountFtp.Watts);

        // While the support ask shows, it hides the workout, device and layout keys
        // and brings the window out of overlay mode.
        var ask = AskingForSupport;
        customizeKey.Visibility = overlayKey.Visibility = devicesKey.Visibility =
            ask ? Visibility.Collapsed : Visibility.Visible;
        // This runs after the keys' own visibility is set, so the support ask overrides it.
        if (ask)
            workoutKey.Visibility = stopKey.Visibility = resetKey.Visibility = removedKey.Visibility =
                Visibility.Collapsed;
        extrasKey.Visibility = ask ? Visibility.Collapsed : Visibility.Visible;
        supportAsk.Visibility = ask ? Visibility.Visible : Visibility.Collapsed;
        // The nested Refresh that SetTransparent runs sees transparent already false, so this
        // branch doesn't repeat.
        if (ask && transparent)
            SetTransparent(false);

        extrasKey.Tint = extras.Any ? Theme.Violet : (System.Windows.Media.Color?)null;
        // The account key shows the part of the email before "@". An empty email leaves it at
        // "Account".
        var identity = account.Email.Split('@')[0];
        accountKey.Title = account.State == AccountState.SignedIn && identity.Length > 0
            ? "Account · " + identity : "Account";
        accountKey.Tint = account.State == AccountState.SignedIn ? Theme.Lime : (System.Windows.Media.Color?)null;

        // Overlay mode drops the canvas fill, grid, scanlines and border, so only the panels stay
        // visible. Customizing tints the grid and border magenta.
        canvasFill.Background = transparent ? null : Theme.Brush(Theme.Black, 0.55);
        canvasGrid.Background = transparent ? null : Theme.Grid(16, Theme.Opacity(layout.Customizing ? Theme.Magenta : Theme.Cyan, 0.14));
        canvasScanlines.Visibility = transparent ? Visibility.Hidden : Visibility.Visible;
        canvasBorder.BorderBrush = transparent ? null
            : layout.Customizing ? Theme.Brush(Theme.Magenta) : Theme.Brush(Theme.Ink, 0.22);

        var erg = Erg();
        var units = new DistanceUnits(distanceKm, SetKm);
        var sound = new StepSound(sensors.StepSound, () => sensors.StepSound = !sensors.StepSound);
        // Peeking only means something while a plan runs; clear it otherwise so a
        // stale press can't keep the clock revealed.
        if (!snap.PlanActive || snap.PlanFinished)
            peekingClock = false;
        // The peek callback acts only when the held state changes, and it queues the Refresh
        // instead of running it inside the panel's own event.
        var peek = new ClockPeek(peekingClock,
            held => { if (held != peekingClock) { peekingClock = held; Dispatcher.BeginInvoke(new Action(Refresh)); } });

        var minimized = new List<(PanelId Id, PanelContent Content)>();
        var anyContent = false;
        // Each sensor panel with content is either left out because it was removed, shown as a
        // chip because it is minimized, or created and updated as a panel. Panels without content
        // are taken off the canvas.
        foreach (var id in PanelIds.All)
        {
            var content = PanelContents.Content(id, snap, erg, units, sound, peek);
            if (content == null)
            {
                if (telemetry.Remove(id, out var gone))
                    panelLayer.Children.Remove(gone.Panel);
                continue;
            }

            // Removed and minimized panels count as content too, so removing every panel doesn't
            // bring back the "NO SIGNAL" text.
            anyContent = true;
            if (layout.IsRemoved(id))
            {
                if (telemetry.Remove(id, out var removed))
                    panelLayer.Children.Remove(removed.Panel);
            }
            else if (layout[id].Minimized)
            {
                // shown as a chip instead of a panel
                minimized.Add((id, content));
                if (telemetry.Remove(id, out var gone))
                    panelLayer.Children.Remove(gone.Panel);
            }
            else
            {
                var config = new PanelConfig(content.Title, PanelContents.Glyph(id), PanelContents.Tint(id))
                {
                    FixedSize = true, Minimizable = true, Removable = true,
                    Toggle = content.Toggle, Nudge = content.Nudge, Segments = content.Segments, Peek = content.Peek,
                    Sections = content.Sections
                };

                // Panels are created the first time they have content and are laid out at once
                // against the current canvas size. Their position callbacks write to the layout
                // store and refresh.
                if (!telemetry.TryGetValue(id, out var existing))
                {
                    var readout = new PanelReadout();
                    var panel = new MovablePanel(config, () => layout[id], v => { layout[id] = v; Refresh(); },
                        readout, null, () => { layout.Remove(id); Refresh(); });
                    existing = (panel, readout);
                    telemetry[id] = existing;
                    panelLayer.Children.Add(panel);
                    panel.Layout(new Size(panelLayer.ActualWidth, panelLayer.ActualHeight));
                }

                existing.Panel.Update(config, customizing);
                existing.Readout.Update(content, PanelContents.Tint(id));
            }
        }

        // don't reflow mid-drag: the cursor would end up off the chip
        if (chipGhost == null)
            BuildChips(minimized, customizing);

        // Each extra panel follows the extras set: it is closed and removed when toggled off, and
        // created lazily and refreshed while on. Any open extra also counts as content.
        foreach (var id in ExtraPanels.All)
        {
            if (!extras.Contains(id))
            {
                if (extraPanels.Remove(id, out var gone))
                {
                    gone.Close();   // retires a landscape's worker before its panel goes
                    panelLayer.Children.Remove(gone.Panel);
                }
            }
            else
            {
                anyContent = true;
                if (!extraPanels.TryGetValue(id, out var panel))
                {
                    // Each panel's close action toggles its id off and refreshes. Any id not
                    // matched above gets the Territory panel.
                    panel = id switch
                    {
                        ExtraPanelId.Whiteboard => new WhiteboardPanel(() => { extras.Toggle(id); Refresh(); }),
                        ExtraPanelId.Countdown => new RaceCountdownPanel(raceCountdown, () => { extras.Toggle(id); Refresh(); }),
                        ExtraPanelId.WebPage => new WebPagePanel(webPage, () => { extras.Toggle(id); Refresh(); }),
                        ExtraPanelId.Stopwatch => new StopwatchPanel(() => { extras.Toggle(id); Refresh(); }),
                        ExtraPanelId.Landscape => new LandscapePanel(sensors, () => distanceKm,
                            landscapeGeometry, () => { extras.Toggle(id); Refresh(); }),
                        _ => new TerritoryPanel(sensors, account, territoryGeometry,
                            () => { extras.Toggle(id); Refresh(); })
                    };
                    extraPanels[id] = panel;
                    panelLayer.Children.Add(panel.Panel);
                    panel.Panel.Layout(new Size(panelLayer.ActualWidth, panelLayer.ActualHeight));
                }
                panel.Refresh(customizing);
            }
        }

        // The empty-state text shows only outside overlay mode and only when no panel of either
        // kind has content.
        emptyState.Visibility = !transparent && !anyContent ? Visibility.Visible : Visibility.Collapsed;

        // A finished FTP test shows its result, out of overlay mode.
        var prompt = sensors.FtpPrompt;
        // The FTP result dialog opens once per prompt, after overlay is left, and is queued so it
        // opens after this Refresh returns. Setting the FTP ends an active workout. Any other
        // outcome dismisses the prompt.
        if (prompt != null && !ftpPromptOpen)
        {
            ftpPromptOpen = true;
            SetTransparent(false);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var setFtp = FtpResult.Show(this, prompt);
                ftpPromptOpen = false;
                if (setFtp && sensors.Snapshot.WorkoutActive)
                    sensors.StopWorkout();
                else
                    sensors.DismissFtpPrompt();
            }));
        }

        // A newly finished workout opens the push popover, out of overlay mode.
        var pushNeedsAttention = sensors.PendingPush != null;
        if (pushNeedsAttention && !hadPendingPush)
        {
            // Set first: SetTransparent below runs Refresh again, which must not see the edge too.
            hadPendingPush = true;
            // Signed in: save the workout's FTP estimate to the account.
            if (account.State == AccountState.SignedIn &&
                sensors.PendingPush?.FtpEstimate() is { } estimate)
                account.SaveFtp(estimate);

            SetTransparent(false);
            // The queued open checks again, so a workout discarded in the meantime opens nothing.
            Dispatcher.BeginInvoke(new Action(() => { if (sensors.PendingPush != null) Open(pushPopup); }));
        }
        if (!pushNeedsAttention && pushPopup.IsOpen)
            pushPopup.IsOpen = false;
        // Updated on every pass, so the next workout to finish is caught as a new edge.
        hadPendingPush = pushNeedsAttention;

        // Open popovers rebuild only if their signature changed since they were last built.
        foreach (var (popup, _, _) in popups)
            if (popup.IsOpen)
                RefreshPopup(popup);
    }

    /// <summary>
    /// Re-lays every MovablePanel in the panel layer against its current size, then re-centres each
    /// placed chip from its stored fractions. The drag ghost is skipped.
    /// </summary>
    void LayoutPanels()
    {
        var size = new Size(panelLayer.ActualWidth, panelLayer.ActualHeight);
        foreach (var panel in panelLayer.Children.OfType<MovablePanel>())
            panel.Layout(size);

        // chips placed on the canvas sit at their stored spot, and must track resizes
        foreach (var chip in chipLayer.Children.OfType<MinimizedChip>())
            if (!ReferenceEquals(chip, chipGhost) && layout[chip.Id] is { ChipX: { } x, ChipY: { } y })
                PlaceChip(chip, x, y);
    }

    /// <summary>
    /// Discards all chips and makes new ones: chips with a stored position go to the chip layer at
    /// that spot, and the rest go to the bar. Restoring clears Minimized, and removing takes the
    /// panel out of the layout.
    /// </summary>
    void BuildChips(List<(PanelId Id, PanelContent Content)> minimized, bool customizing)
    {
        minimizedBar.Children.Clear();
        chipLayer.Children.Clear();

        foreach (var (id, content) in minimized)
        {
            var chip = new MinimizedChip(id, content, customizing,
                () => { layout[id] = layout[id] with { Minimized = false }; Refresh(); },
                () => { layout.Remove(id); Refresh(); });

            if (layout[id] is { ChipX: { } chipX, ChipY: { } chipY })
            {
                chipLayer.Children.Add(chip);
                PlaceChip(chip, chipX, chipY);
            }
            else
            {
                minimizedBar.Children.Add(chip);
            }
        }
    }

    /// <summary>Fractions of the canvas (0-1), resolution independent.</summary>
    void PlaceChip(MinimizedChip chip, double x, double y) =>
        CenterChip(chip, new Point(x * canvasArea.ActualWidth, y * canvasArea.ActualHeight));

    /// <summary>
    /// Measuring with unbounded space gives the chip's natural size before it is arranged. A 120×30
    /// chip centred at (400, 100) gets left 340 and top 85.
    /// </summary>
    static void CenterChip(MinimizedChip chip, Point center)
    {
        chip.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        Canvas.SetLeft(chip, center.X - chip.DesiredSize.Width / 2);
        Canvas.SetTop(chip, center.Y - chip.DesiredSize.Height / 2);
    }

    /// <summary>The chip under the cursor, climbing from whatever sub-element the press hit.</summary>
    static MinimizedChip ChipAt(object source)
    {
        for (var item = source as DependencyObject; item != null; item = item is Visual
                 ? VisualTreeHelper.GetParent(item) : LogicalTreeHelper.GetParent(item))
            if (item is MinimizedChip chip)
                return chip;
        return null;
    }

    /// <summary>
    /// Records the press only while customizing outside overlay mode. The event isn't marked
    /// handled, so a click still reaches the chip's own controls.
    /// </summary>
    void OnChipPress(object sender, MouseButtonEventArgs e)
    {
        if (!layout.Customizing || transparent || ChipAt(e.OriginalSource) is not { } chip)
            return;
        chipPress = (chip.Id, chip.Content, e.GetPosition(canvasArea));
    }

    /// <summary>
    /// A press becomes a drag once it has moved ChipDragThreshold from its start. A move from (100,
    /// 100) to (102, 103) is about 3.6 and still a click, while (103, 103) is about 4.2 and starts
    /// a drag. The ghost ignores hit tests and the canvas captures the mouse, so moves keep
    /// arriving anywhere on screen.
    /// </summary>
    void OnChipDrag(object sender, MouseEventArgs e)
    {
        if (chipPress is not { } press || e.LeftButton != MouseButtonState.Pressed)
            return;

        var now = e.GetPosition(canvasArea);
        if (chipGhost == null)
        {
            if ((now - press.Press).Length < ChipDragThreshold)
                return;

            chipGhost = new MinimizedChip(press.Id, press.Content, false, () => { }, null) { IsHitTestVisible = false };
            chipLayer.Children.Add(chipGhost);

            // the spot it came from stays dimmed while dragging
            foreach (var chip in minimizedBar.Children.OfType<MinimizedChip>().Concat(chipLayer.Children.OfType<MinimizedChip>()))
                if (!ReferenceEquals(chip, chipGhost) && chip.Id == press.Id)
                    chip.Opacity = 0.35;

            canvasArea.CaptureMouse();
        }

        CenterChip(chipGhost, now);
    }

    /// <summary>
    /// A release with no drag under way only forgets the press. A real drop is marked handled and
    /// stores the new chip position.
    /// </summary>
    void OnChipDrop(object sender, MouseButtonEventArgs e)
    {
        if (chipGhost == null || chipPress is not { } press)
        {
            chipPress = null;
            return;
        }

        e.Handled = true;
        var now = e.GetPosition(canvasArea);
        // The drag ends before the layout changes, so chipGhost is already null when capture is
        // released and when the following Refresh rebuilds the chips.
        EndChipDrag();

        // On an 800×600 canvas, a drop below y 556 clears the stored position so the chip returns
        // to the bar. A drop at (790, 300) stores x 0.97 (0.9875 clamped) and y 0.5.
        layout[press.Id] = layout[press.Id] with
        {
            // Dropped near the bottom = back in the bar,
            // dropped anywhere else in the canvas = placed at that point.
            ChipX = now.Y > canvasArea.ActualHeight - BarDropHeight
                ? null : Math.Clamp(now.X / canvasArea.ActualWidth, 0.03, 0.97),
            ChipY = now.Y > canvasArea.ActualHeight - BarDropHeight
                ? null : Math.Clamp(now.Y / canvasArea.ActualHeight, 0.03, 0.97)
        };
        Refresh();
    }

    /// <summary>
    /// Clears the drag fields before releasing capture, so the LostMouseCapture handler finds no
    /// ghost and doesn't refresh a second time.
    /// </summary>
    void EndChipDrag()
    {
        var ghost = chipGhost;
        chipGhost = null;
        chipPress = null;
        if (ghost != null)
            chipLayer.Children.Remove(ghost);
        if (canvasArea.IsMouseCaptured)
            canvasArea.ReleaseMouseCapture();
    }

    /// <summary>
    /// Does nothing when the mode is already the requested one. Otherwise it closes all popovers,
    /// hides or shows the chrome, sets Topmost, swaps the window chrome, re-activates the window
    /// when leaving overlay mode, and refreshes.
    /// </summary>
    void SetTransparent(bool on)
    {
        if (transparent == on)
            return;

        transparent = on;

        // Popovers close whenever the mode changes.
        foreach (var (popup, _, _) in popups)
            popup.IsOpen = false;

        // Hidden, not Collapsed, keeps the rows' space reserved, so the canvas and its panels
        // don't move when overlay mode toggles.
        var v = on ? Visibility.Hidden : Visibility.Visible;
        titleRow.Visibility = v;
        controls.Visibility = v;
        backdrop.Visibility = v;
        opaqueButton.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
        Topmost = on;
        Usage.Overlay(on);

        // no caption or resize border in overlay mode
        WindowChrome.SetWindowChrome(this, Chrome(normal: !on));

        if (!on)
            Activate();

        SessionLog.Shared.Info("app", on ? "Overlay on" : "Overlay off");
        Refresh();
    }

    // ---------------- input ----------------

    void OnKeyDown(object sender, KeyEventArgs e)
    {
        var ctrl = Keyboard.Modifiers == ModifierKeys.Control;

        // Never overlay out from under the ask.
        if (ctrl && e.Key == InputKey.T && (transparent || !AskingForSupport))
        {
            SetTransparent(!transparent);
            e.Handled = true;
        }
        else if (e.Key == InputKey.Escape && transparent)
        {
            SetTransparent(false);
            e.Handled = true;
        }
        else if (ctrl && e.Key == InputKey.D && !transparent && !AskingForSupport)
        {
            Open(devicesPopup);
            e.Handled = true;
        }
        else if (ctrl && e.Key == InputKey.Q)
        {
            Close();
            e.Handled = true;
        }
        else if (Keyboard.Modifiers == ModifierKeys.None && !TypingHasFocus() && sensors.GearingActive &&
                 (e.Key is InputKey.OemPlus or InputKey.OemMinus or InputKey.Add or InputKey.Subtract))
        {
            sensors.ShiftGear(e.Key is InputKey.OemMinus or InputKey.Subtract ? -1 : 1);
            e.Handled = true;
        }
        else if (!TypingHasFocus() && (extraPanels.GetValueOrDefault(ExtraPanelId.Territory) as TerritoryPanel)
                     is { } territory && territory.HandleKey(e.Key, true))
            e.Handled = true;
    }

    /// <summary>
    /// Key releases go to the Territory panel with no focus check, so the panel always hears the
    /// release of a key it saw pressed.
    /// </summary>
    void OnKeyUp(object sender, KeyEventArgs e)
    {
        if ((extraPanels.GetValueOrDefault(ExtraPanelId.Territory) as TerritoryPanel)?.HandleKey(e.Key, false) == true)
            e.Handled = true;
    }

    /// <summary>Unified typing check: standard text inputs, DatePicker internals, and InkCanvas for whiteboard.</summary>
    static bool TypingHasFocus()
    {
        var focus = Keyboard.FocusedElement;
        return focus is TextBox or DatePicker or InkCanvas
            || (Keyboard.FocusedElement as DependencyObject)?.GetType().Name.Contains("DatePicker") == true;
    }

    /// <summary>A finished workout waits to be pushed and no upload job covers it.</summary>
    bool HasUnpushedWorkout()
    {
        var pending = sensors.PendingPush;
        if (pending == null)
            return false;
        if (account.State != AccountState.SignedIn)
            return true;
        return account.Job?.WorkoutId != pending.Payload().WorkoutId;
    }

    /// <summary>
    /// Returns whether closing may continue. "Stop &amp; Push…" or "Push…" stops a running workout,
    /// leaves overlay mode, queues the push popover and cancels the quit. "Quit Without Pushing"
    /// logs and allows it. Cancel or dismissing keeps the window open.
    /// </summary>
    bool ConfirmQuit()
    {
        var running = sensors.Snapshot.WorkoutActive;
        if (!running && !HasUnpushedWorkout())
            return true;

        switch (Dialogs.Ask(this,
            running ? "A workout is still running" : "This workout hasn't been pushed",
            running ? "Stop it and push it before quitting? Quitting now discards it."
                    : "Push it before quitting? Quitting now discards it.",
            new[] { running ? "Stop & Push…" : "Push…", "Quit Without Pushing", "Cancel" },
            new[] { Theme.Lime }, null, Theme.Amber))
        {
            case 0:
                if (running)
                    sensors.StopWorkout();
                // bring the push popover on screen
                SetTransparent(false);
                if (sensors.PendingPush != null)
                    Dispatcher.BeginInvoke(new Action(() => Open(pushPopup)));
                return false;
            case 1:
                SessionLog.Shared.Info("app", running
                    ? "Quit during a workout without pushing it"
                    : "Quit without pushing the finished workout");
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Every close is cancelled first so teardown can be awaited. After confirmation it tears the
    /// sensors down, closes the extra panels, sets teardownDone and shuts the application down.
    /// That shutdown closes the window again, and this time the early return lets it through.
    /// </summary>
    protected override async void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        base.OnClosing(e);
        if (teardownDone)
            return;

        e.Cancel = true;
        if (!quitConfirmed)
        {
            if (!ConfirmQuit())
                return;

            quitConfirmed = true;
        }

        // The sensor store decides between the awaited quit teardown and a plain shutdown.
        if (sensors.NeedsQuitTeardown)
            await sensors.QuitTeardown();
        else
            sensors.Shutdown();

        foreach (var panel in extraPanels.Values)
            panel.Close();

        teardownDone = true;
        System.Windows.Application.Current.Shutdown();
    }
}
