/*
 * Builds two floating panels, one showing a web page and one a stopwatch, plus the small stores
 * that keep panel choices and settings across sessions. Each panel creates a MovablePanel and
 * gives it a getter and setter for its geometry. It then exposes Refresh and Close for outside
 * code to call. ExtrasStore, GeometryStore and RaceCountdownStore read Settings once when
 * constructed and write back on every change, while WebPageStore goes to Settings on every access.
 * Feedback saves the session log to the Desktop and opens the user's mail composer through a
 * mailto link.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;
using Microsoft.Web.WebView2.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Misavo;

/// A web page in a movable panel, with its own address bar.
sealed class WebPagePanel : IExtraPanel
{
    /// <summary>
    /// Holds the saved URL and geometry; the URL is saved only when Go runs, not when links inside
    /// the page are followed.
    /// </summary>
    private readonly WebPageStore store;
    /// <summary>
    /// Start is called last because its event handlers and its failure path both call Panel.Update,
    /// so Panel must already be assigned.
    /// </summary>
    public WebPagePanel(WebPageStore store, Action onClose)
    {
        this.store = store;
        note.HorizontalAlignment = HorizontalAlignment.Center;
        note.VerticalAlignment = VerticalAlignment.Center;
        note.TextWrapping = TextWrapping.Wrap;
        placeholder.Child = note;
        web = new HostedWebView(placeholder);
        address = Forms.Field("URL or search", store.Url, 9);
        // Enter in the address field does the same as the Go button.
        address.KeyDown += (_, e) => { if (e.Key == Key.Enter) Go(); };
        var reload = new ChromeButton("Reload", "↺") { Margin = new Thickness(6, 0, 0, 0) };
        var go = new ChromeButton("Go", "→");
        // CoreWebView2 is null until the view has started, so the navigation buttons do nothing
        // before then.
        back.Click += () => { if (web.View.CoreWebView2?.CanGoBack ?? false) web.View.CoreWebView2.GoBack(); };
        forward.Click += () => { if (web.View.CoreWebView2?.CanGoForward ?? false) web.View.CoreWebView2.GoForward(); };
        reload.Click += () => web.View.CoreWebView2?.Reload();
        go.Click += Go;
        var bar = new DockPanel { Background = Theme.Brush(Theme.PanelDark), Margin = new Thickness(0) };
        var nav = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(8, 8, 6, 8) };
        nav.Children.Add(back);
        nav.Children.Add(forward);
        nav.Children.Add(reload);
        DockPanel.SetDock(nav, Dock.Left);
        go.Margin = new Thickness(6, 8, 8, 8);
        DockPanel.SetDock(go, Dock.Right);
        address.Margin = new Thickness(0, 8, 0, 8);
        address.VerticalContentAlignment = VerticalAlignment.Center;
        bar.Children.Add(nav);
        bar.Children.Add(go);
        bar.Children.Add(address);
        var stack = new StackPanel();
        stack.Children.Add(bar);
        stack.Children.Add(placeholder);
        // Any geometry the panel sets goes through GeometryStore's setter, which writes it to
        // Settings.
        Panel = new MovablePanel(Config(), () => store.Geometry.Geometry,
                                 v => store.Geometry.Geometry = v, stack, onClose);
        Start();
    }

    public MovablePanel Panel { get; }
    /// <summary>
    /// Shared by the placeholder and PanelConfig.BaseSize, so the panel's base size matches the
    /// browser area.
    /// </summary>
    private static readonly Size Size = new Size(480, 340);

    private readonly Border placeholder = new Border { Width = Size.Width, Height = Size.Height, Background = Theme.Brush(Theme.Void) };
    private readonly TextBlock note = Theme.Text("", 9, Theme.InkFaint);
    private readonly HostedWebView web;
    private readonly TextBox address;
    private readonly ChromeButton back = new ChromeButton("Back", "◀");
    private readonly ChromeButton forward = new ChromeButton("Fwd", "▶") { Margin = new Thickness(6, 0, 0, 0) };
    private string pageTitle = "";
    /// <summary>
    /// loading drives the title suffix, customizing keeps the last value given to Refresh so event
    /// handlers can pass it on, and failed stays set once the view could not start.
    /// </summary>
    private bool loading, customizing, failed;

    /// <summary>
    /// With page title "News" while loading, the title is "News …"; before any page title arrives
    /// it is "Web Page", whether loading or not.
    /// </summary>
    private PanelConfig Config() => new PanelConfig(
        pageTitle.Length == 0 ? "Web Page" : pageTitle + (loading ? " …" : ""),
        "⊞", Theme.Lime) { BaseSize = Size, Closable = true };

    /// <summary>
    /// Declared async void, so nothing awaits it; any failure from Ready must be caught here.
    /// </summary>
    private async void Start()
    {
        try
        {
            var core = await web.Ready();
            core.NavigationStarting += (_, _) => { loading = true; Panel.Update(Config(), customizing); };
            core.NavigationCompleted += (_, _) =>
            {
                loading = false;
                // Back and forward buttons are re-enabled from the view's history after each
                // completed navigation.
                back.IsEnabled = core.CanGoBack; forward.IsEnabled = core.CanGoForward;
                Panel.Update(Config(), customizing);
            };
            core.DocumentTitleChanged += (_, _) => { pageTitle = core.DocumentTitle; Panel.Update(Config(), customizing); };
            // Popups open in place: the panel is small and borderless.
            core.NewWindowRequested += (_, args) =>
            {
                args.Handled = true;
                core.Navigate(args.Uri);
            };
            // Restores the last saved URL once the view is ready; with nothing saved, no page
            // loads.
            if (store.Url.Length > 0) Load(store.Url);
        }
        catch (Exception e)
        {
            failed = true;
            // If no runtime version is found, the note asks for the runtime; otherwise it shows
            // the exception message in capitals.
            note.Text = WebViews.RuntimeVersion == null ? "NEEDS THE MICROSOFT EDGE WEBVIEW2 RUNTIME" : e.Message.ToUpperInvariant();
            SessionLog.Shared.Error("web", "Web page panel unavailable: " + e.Message);
            Refresh(customizing);
        }
        // Runs after both the success and the failure path, leaving both buttons off until a
        // NavigationCompleted sets them.
        back.IsEnabled = false; forward.IsEnabled = false;
    }

    /// <summary>
    /// Saves the raw text as typed, not the normalised address that Load builds.
    /// </summary>
    private void Go() { store.Url = address.Text; Load(address.Text); }

    private void Load(string text)
    {
        var trimmed = text.Trim();
        // Before the view exists, Load returns, but Start later loads whatever URL the store
        // holds.
        if (trimmed.Length == 0 || web.View.CoreWebView2 == null) return;
        // Text with a space, or with neither a dot nor a port, is a search rather than an address.
        var value = trimmed.Contains("://") ? trimmed
            : trimmed.Any(char.IsWhiteSpace) || !trimmed.Contains('.') && !trimmed.Contains(':')
                ? "https://www.bing.com/search?q=" + Uri.EscapeDataString(trimmed)
                : "https://" + trimmed;
        if (!Uri.TryCreate(value, UriKind.Absolute, out var uri)) return;
        // A URI that Navigate rejects with ArgumentException is ignored, and the current page
        // stays.
        try { web.View.CoreWebView2.Navigate(uri.ToString()); } catch (ArgumentException) { }
    }

    /// <summary>
    /// While customizing, the browser is not wanted and the placeholder shows a customizing note;
    /// after a failure the error note stays and the browser stays off.
    /// </summary>
    public void Refresh(bool customizing)
    {
        this.customizing = customizing;
        Panel.Update(Config(), customizing);
        web.Wanted = !customizing && !failed;
        if (!failed) note.Text = customizing ? "◎ CUSTOMIZING" : "";
    }

    public void Close() => web.Close();
}

/// Count UP — a stopwatch for timed sessions. Drag it where it belongs.
sealed class StopwatchPanel : IExtraPanel
{
    /// <summary>
    /// Geometry lives only in this instance and is not written to Settings, so the position starts
    /// centred each time.
    /// </summary>
    private PanelState geometry = new PanelState(0.5, 0.5, 1, 1, false);
    private TimeSpan accumulated = TimeSpan.Zero;
    /// <summary>
    /// A non-null value means the stopwatch is running; stopped time is kept in accumulated.
    /// </summary>
    private DateTime? runStart;
    private readonly PanelConfig config = new PanelConfig("Stopwatch", "◷", Theme.Cyan) { BaseSize = new Size(240, 150), Closable = true };
    private readonly TextBlock readout = Theme.Text("00:00.00", 30, Theme.Brush(Theme.Cyan), FontWeights.Black);
    private readonly ChromeButton toggle = new ChromeButton("Start", "▶", Theme.Lime);
    /// <summary>
    /// At about 30 ticks a second this only repaints the readout; the time itself comes from the
    /// clock, not from counting ticks.
    /// </summary>
    private readonly System.Windows.Threading.DispatcherTimer timer = new() { Interval = TimeSpan.FromSeconds(1.0 / 30.0) };

    public StopwatchPanel(Action onClose)
    {
        readout.Effect = Theme.Phosphor(Theme.Cyan, 8);
        toggle.Click += Toggle;
        var reset = new ChromeButton("Reset", "↺") { Margin = new Thickness(8, 0, 0, 0) };
        reset.Click += Reset;
        var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 12, 0, 0) };
        row.Children.Add(toggle);
        row.Children.Add(reset);
        var stack = new StackPanel { Margin = new Thickness(12) };
        stack.Children.Add(readout);
        stack.Children.Add(row);
        Panel = new MovablePanel(config, () => geometry, v => geometry = v, stack, onClose);
        timer.Tick += (_, _) => Show();
    }

    public MovablePanel Panel { get; }
    /// <summary>
    /// Example: 5 s accumulated plus a run started 2.5 s ago gives 7.5 s.
    /// </summary>
    private TimeSpan Elapsed => accumulated + (runStart is { } start ? DateTime.UtcNow - start : TimeSpan.Zero);

    public void Refresh(bool customizing) => Panel.Update(config, customizing);
    public void Close() => timer.Stop();

    private void Toggle()
    {
        // Stopping adds the running span to accumulated and clears runStart; starting records the
        // current UTC time.
        if (runStart is { } start) { accumulated += DateTime.UtcNow - start; runStart = null; timer.Stop(); }
        else { runStart = DateTime.UtcNow; timer.Start(); }
        toggle.Title = runStart == null ? "Start" : "Stop";
        toggle.Glyph = runStart == null ? "▶" : "■";
        toggle.Tint = runStart == null ? Theme.Lime : Theme.Amber;
        Show();
    }
    /// <summary>
    /// Stops first so the button returns to Start, then discards all accumulated time.
    /// </summary>
    private void Reset() { if (runStart != null) Toggle(); accumulated = TimeSpan.Zero; Show(); }
    private void Show() => readout.Text = Format(Elapsed);

    /// <summary>
    /// Negative spans clamp to zero and hundredths are truncated. Example: 3725.45 s gives hours 1,
    /// minutes 2 and seconds 5, so "1:02:05.45". Below an hour the hours field is dropped, so 75.5
    /// s gives "01:15.50".
    /// </summary>
    public static string Format(TimeSpan t)
    {
        var wholeSeconds = (int)Math.Max(t.TotalSeconds, 0);
        var hundredths = (int)((Math.Max(t.TotalSeconds, 0) - wholeSeconds) * 100);
        var hours = wholeSeconds / 3600;
        var minutes = wholeSeconds % 3600 / 60;
        var seconds = wholeSeconds % 60;
        return hours > 0 ? $"{hours}:{minutes:00}:{seconds:00}.{hundredths:00}" : $"{minutes:00}:{seconds:00}.{hundredths:00}";
    }
}

// Which panels exist
static class ExtraPanels
{
    /// <summary>
    /// This is the string stored in Settings: WebPage becomes "webPage" and the others use the
    /// lower-cased enum name, so Stopwatch becomes "stopwatch".
    /// </summary>
    public static string Key(this ExtraPanelId id) => id == ExtraPanelId.WebPage ? "webPage" : id.ToString().ToLowerInvariant();
    /// <summary>
    /// Any value not listed, Territory included, falls through to "Territory".
    /// </summary>
    public static string Title(this ExtraPanelId id) => id switch
    {
        ExtraPanelId.Whiteboard => "Whiteboard", ExtraPanelId.Countdown => "Countdown",
        ExtraPanelId.WebPage => "Web Page", ExtraPanelId.Stopwatch => "Stopwatch",
        ExtraPanelId.Landscape => "Landscape", _ => "Territory"
    };
    public static string Glyph(this ExtraPanelId id) => id switch
    {
        ExtraPanelId.Whiteboard => "✎", ExtraPanelId.Countdown => "⚑", ExtraPanelId.WebPage => "⊞",
        ExtraPanelId.Stopwatch => "◷", ExtraPanelId.Landscape => "⛰", _ => "◩"
    };
    public static readonly ExtraPanelId[] All = Enum.GetValues<ExtraPanelId>();
    /// <summary>
    /// Territory is left out, so ExtrasStore can never restore or toggle it.
    /// </summary>
    public static readonly ExtraPanelId[] Offered = All.Where(id => id != ExtraPanelId.Territory).ToArray();
}

sealed class ExtrasStore
{
    private const string Key = "extraPanels.v1";
    private readonly System.Collections.Generic.HashSet<ExtraPanelId> visible;
    public ExtrasStore()
    {
        // A missing setting gives an empty list; stored keys that match no offered id are dropped.
        var stored = Settings.Get<string[]>(Key) ?? Array.Empty<string>();
        visible = ExtraPanels.Offered.Where(id => stored.Contains(id.Key())).ToHashSet();
    }
    public bool Contains(ExtraPanelId id) => visible.Contains(id);
    public bool Any => visible.Count > 0;
    public void Toggle(ExtraPanelId id)
    {
        // Remove returns false when the id is absent, so one call flips it either way; the whole
        // set is saved again on each toggle.
        if (!visible.Remove(id)) visible.Add(id);
        Settings.Set(Key, visible.Select(item => item.Key()).ToArray());
    }
}

sealed class GeometryStore
{
    private readonly string key;
    private PanelState geometry;
    /// <summary>
    /// Uses the saved geometry if one exists, else the fallback; the setter writes every assignment
    /// through to Settings.
    /// </summary>
    public GeometryStore(string key, PanelState fallback) { this.key = key; geometry = Settings.Get<PanelState>(key) ?? fallback; }
    public PanelState Geometry { get => geometry; set { geometry = value; Settings.Set(key, value); } }
}

sealed class RaceCountdownStore
{
    private const string Key = "raceCountdown.v1";
    public string Name { get; private set; } = "";
    public DateTime? Date { get; private set; }
    public readonly GeometryStore Geometry = new GeometryStore("raceCountdown.geometry.v1",
                                             new PanelState(0.82, 0.32, 1, 1, false));
    public RaceCountdownStore()
    {
        var record = Settings.Get<Record>(Key);
        if (record != null) { Name = record.Name; Date = record.Date; }
    }
    /// <summary>
    /// Only the calendar day is kept, so the stored date is always at midnight.
    /// </summary>
    public void Set(string name, DateTime date)
    {
        Name = name; Date = date.Date;
        Settings.Set(Key, new Record(name, date.Date));
    }
    public void Clear()
    {
        Name = ""; Date = null;
        // Removing the key means a new store starts with an empty name and no date.
        Settings.Remove(Key);
    }
    private sealed record Record([property: JsonPropertyName("name")] string Name,
                                 [property: JsonPropertyName("date")] DateTime Date);
}

sealed class WebPageStore
{
    private const string Key = "webPage.v1";
    /// <summary>
    /// Not cached: each read goes to Settings and gives an empty string when nothing is saved.
    /// </summary>
    public string Url { get => Settings.GetString(Key, ""); set => Settings.Set(Key, value); }
    public readonly GeometryStore Geometry = new GeometryStore("webPage.geometry.v1",
                                             new PanelState(0.5, 0.5, 1, 1, false));
}

/// Getting help — compose a feedback email in the user's own mail app, with the
/// connected devices and the capture log filled in. The log also travels as a file on
/// the Desktop, because mail attachments are awkward through a mailto: link —
/// attach the file when sending. Nothing is ever transmitted from here: opening a
/// mail composer is something the user does.
static class Feedback
{
    public const string Address = "feedback@feedback-desk.example";
    /// <summary>
    /// A failed log export is logged, and the mail still opens, only without the attach line.
    /// </summary>
    public static void Compose(string[] devices)
    {
        var log = SessionLog.Shared;
        var subject = "MisaVo feedback";
        var body = "What happened, or what would you like to see?\n\n\n\n——\n" +
            $"MisaVo {AppPaths.Version} · {AppPaths.OsVersion}\n" +
            $"Connected: {(devices.Length == 0 ? "nothing" : string.Join(", ", devices))}";
        // The local timestamp is to the second, so two exports within one second share a file
        // name.
        var file = Path.Combine(AppPaths.Desktop, $"MisaVo log {DateTime.Now:yyyy-MM-dd HHmmss}.log");
        try
        {
            log.Export(file);
            Shell.Reveal(file);
            // Added only if both Export and Reveal succeed.
            body += $"\n\nPlease attach \"{Path.GetFileName(file)}\" from your Desktop.";
        }
        catch (Exception exception) { log.Error("feedback", "Saving the log to the Desktop failed: " + exception.Message); }
        // Subject and body are escaped, so spaces and newlines survive inside the mailto link.
        Shell.Open($"mailto:{Address}?subject={Uri.EscapeDataString(subject)}&body={Uri.EscapeDataString(body)}");
        log.Info("feedback", "Opened a feedback email; the log is on the Desktop");
    }
}
