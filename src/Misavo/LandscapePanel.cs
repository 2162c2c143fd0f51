/*
 * Shows a browser-rendered landscape scene in a movable panel. The page and bridge script are
 * unpacked from embedded resources into a local folder and served through a WebView2 virtual host.
 * After each successful navigation the bridge is injected and the panel is marked ready. A
 * half-second timer then pushes a distance in metres, a run/ride/none mode and a unit length into
 * the page. During an active workout that distance is the workout's landscape metres; otherwise it
 * comes from a travel tracker fed by live readings and offset by where the last workout ended.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Web.WebView2.Core;
using uniffi.misavo;

namespace Misavo;

/// <summary>Hosts the procedural WebView2 landscape scene in a movable panel.</summary>
internal sealed class LandscapePanel : IExtraPanel
{
    /// <summary>
    /// Host name that Start maps onto Folder; Restart navigates to index.html under it, so the
    /// page's files resolve from the unpacked folder.
    /// </summary>
    private const string Host = "landscape.misavo";
    /// <summary>
    /// Shared by the placeholder and the panel's BaseSize.
    /// </summary>
    private static readonly Size Size = new(520, 200);

    /// <summary>Served from the folder the bundled page is unpacked to, where the reviewed JS sits beside its licence note.</summary>
    private static string Folder => Path.Combine(AppPaths.Local, "landscape");

    private readonly SensorStore sensors;
    /// <summary>
    /// Queried on every Send, so a unit change applies on the next tick without reloading the
    /// scene.
    /// </summary>
    private readonly Func<bool> km;
    private readonly GeometryStore geometry;
    private readonly PanelConfig config;
    private readonly Border placeholder;
    private readonly TextBlock note;
    private readonly HostedWebView web;
    private readonly DispatcherTimer tick = new() { Interval = TimeSpan.FromSeconds(0.5) };
    private readonly DispatcherTimer frameMinute = new() { Interval = TimeSpan.FromMinutes(1) };
    private readonly LandscapeTravel travel = new();
    /// <summary>
    /// Metres added to the tracker's result outside workouts; set to a finished workout's distance
    /// and zeroed by Restart.
    /// </summary>
    private double travelOffset;
    /// <summary>
    /// Non-null while an active workout was seen on an earlier Update and its hand-off to the live
    /// walk is still pending.
    /// </summary>
    private double? workoutMeters;
    /// <summary>
    /// Null until the first Restart, so the first seed always navigates.
    /// </summary>
    private string currentSeed;
    private DateTimeOffset? lastWorkoutStart;
    /// <summary>
    /// Bridge script text from Unpack, run again after every successful navigation because each new
    /// document starts without it.
    /// </summary>
    private string bridge = "";
    /// <summary>
    /// False between a navigation and a successful bridge injection; Send and ReportFrames do
    /// nothing meanwhile.
    /// </summary>
    private bool ready;
    private bool reportedBridgeError;
    /// <summary>
    /// Once set, Refresh leaves the error note and the web view's state alone.
    /// </summary>
    private bool failed;

    public LandscapePanel(SensorStore sensors, Func<bool> km, GeometryStore geometry, Action onClose)
    {
        this.sensors = sensors;
        this.km = km;
        this.geometry = geometry;
        config = new PanelConfig("Landscape", "⛰", Theme.Amber) { BaseSize = Size, Closable = true };

        placeholder = new Border { Width = Size.Width, Height = Size.Height, Background = Theme.Brush(Theme.Void) };
        note = Theme.Text("", 9, Theme.InkFaint);
        note.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        note.VerticalAlignment = VerticalAlignment.Center;
        placeholder.Child = note;

        web = new HostedWebView(placeholder);
        Panel = new MovablePanel(config, () => geometry.Geometry, value => geometry.Geometry = value,
                                 placeholder, onClose);

        tick.Tick += (_, _) => Update();
        frameMinute.Tick += (_, _) => ReportFrames();
        frameMinute.Start();
        // Start is async void, so the constructor returns before the view is ready; tick is only
        // started inside Start.
        Start();
    }

    public MovablePanel Panel { get; }

    private async void Start()
    {
        try
        {
            bridge = Unpack();
            var core = await web.Ready();
            // Deny keeps documents from other origins from loading files under this host.
            core.SetVirtualHostNameToFolderMapping(Host, Folder, CoreWebView2HostResourceAccessKind.Deny);
            // Subscribed before Restart so the first navigation is also handled.
            core.NavigationCompleted += async (_, args) =>
            {
                if (!args.IsSuccess)
                {
                    SessionLog.Shared.Warn("landscape", $"Scene failed to load: {args.WebErrorStatus}");
                    return;
                }

                try
                {
                    await core.ExecuteScriptAsync(bridge);
                    // ready only turns true after the bridge ran; clearing reportedBridgeError
                    // lets the new scene log one failure of its own.
                    ready = true;
                    reportedBridgeError = false;
                    SessionLog.Shared.Info("landscape", "Scene loaded");
                    // Pushes the position at once rather than waiting up to half a second for the
                    // timer.
                    Update();
                }
                catch (Exception e)
                {
                    SessionLog.Shared.Error("landscape", "Bridge failed: " + e.Message);
                }
            };
            Restart(Seed());
            tick.Start();
        }
        catch (Exception e)
        {
            failed = true;
            // A missing runtime gets a specific message; any other failure shows its exception
            // text.
            note.Text = WebViews.RuntimeVersion == null ? "NEEDS THE MICROSOFT EDGE WEBVIEW2 RUNTIME"
                                                        : e.Message.ToUpperInvariant();
            SessionLog.Shared.Error("landscape", "Landscape unavailable: " + e.Message);
            web.Wanted = false;
        }
    }

    /// <summary>
    /// Rewrites all three resources on each start and returns only the bridge script, decoded as
    /// UTF-8; a missing resource throws, and Start turns that into the failed state.
    /// </summary>
    private static string Unpack()
    {
        Directory.CreateDirectory(Folder);
        var assembly = System.Reflection.Assembly.GetExecutingAssembly();
        var script = "";
        foreach (var file in new[] { "index.html", "LICENSE", "landscape-bridge.js" })
        {
            using var stream = assembly.GetManifestResourceStream("landscape/" + file)
                ?? throw new InvalidOperationException($"landscape/{file} missing from the app");
            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            var bytes = memory.ToArray();
            File.WriteAllBytes(Path.Combine(Folder, file), bytes);
            if (file == "landscape-bridge.js")
                script = Encoding.UTF8.GetString(bytes);
        }
        return script;
    }

    /// <summary>
    /// Workout start in Unix seconds, e.g. a start at 1700000000 s gives seed "1700000000"; with no
    /// workout the current time is used.
    /// </summary>
    private string Seed()
        => (sensors.Snapshot.WorkoutStartedAt ?? DateTimeOffset.Now).ToUnixTimeSeconds()
            .ToString(CultureInfo.InvariantCulture);

    /// <summary>Reseed the scene, reloading only for a new seed.</summary>
    private void Restart(string seed)
    {
        // If the core is not created yet, currentSeed is left unchanged, so a later call with the
        // same seed still navigates.
        if (seed == currentSeed || web.View.CoreWebView2 is not { } core) return;
        currentSeed = seed;
        ready = false;
        travel.Reset();
        travelOffset = 0;
        workoutMeters = null;
        core.Navigate("https://" + Host + "/index.html?seed=" + Uri.EscapeDataString(seed));
        SessionLog.Shared.Info("landscape", "New scene, seed " + seed);
    }

    /// <summary>Drive the walk, seed a new scene from each workout, and hand completed metres to the next one.</summary>
    private void Update()
    {
        var snap = sensors.Snapshot;
        // When a workout ends its start time becomes null: lastWorkoutStart follows it, but no
        // reload happens, so the scene stays.
        if (snap.WorkoutStartedAt != lastWorkoutStart)
        {
            lastWorkoutStart = snap.WorkoutStartedAt;
            if (snap.WorkoutStartedAt != null) Restart(Seed());
        }
        if (snap.WorkoutActive)
        {
            // Metre-for-metre while you work out — faster or slower alike.
            workoutMeters = snap.WorkoutLandscapeMeters;
            Send(snap.WorkoutLandscapeMeters, Mode(snap));
            return;
        }
        // E.g. a workout ending at 3200 m gives travelOffset 3200 and a reset tracker, so the next
        // Send is 3200 plus the new travel.
        if (workoutMeters is { } finished)
        {
            // Continue from where the workout left off, then ease into the live walk.
            workoutMeters = null;
            travel.Reset();
            travelOffset = finished;
        }

        // Readings whose Has flag is false go in as null rather than as their raw values.
        var travelled = travel.Update(new TravelInput(
            SensorStore.Now,
            snap.HasDistance ? snap.DistanceMeters : null,
            snap.HasPace ? snap.SpeedMps : null,
            snap.HasPower ? snap.PowerWatts : null));
        Send(travelOffset + travelled.Meters, Mode(snap));
    }

    /// <summary>Which mode the scene shows — running or riding, or neither.</summary>
    private static string Mode(SensorSnapshot snap)
        => snap.WorkoutMode switch
        {
            WorkoutMode.Running => "run",
            WorkoutMode.Biking => "ride",
            _ when !snap.WorkoutActive && snap.HasDistance => "run",
            _ when !snap.WorkoutActive && snap.HasPower => "ride",
            _ => "none"
        };

    /// <summary>Report and clear the scene's per-minute frame stats once a minute, while usage counting is on.</summary>
    private async void ReportFrames()
    {
        if (!ready || !Usage.Enabled || web.View.CoreWebView2 is not { } core) return;
        try
        {
            // Expects a quoted "frames,over20,over33" string: the minute's frames and how many took
            // over 20 and over 33 ms. Anything else is silently dropped.
            var parts = (await core.ExecuteScriptAsync("misavoLandscape.takeFrameStats()")).Trim('"').Split(',');
            // E.g. "120,4,1" reports 120 frames, 4 over 20 ms and 1 over 33 ms.
            if (parts.Length == 3 && uint.TryParse(parts[0], out var frames)
                 && uint.TryParse(parts[1], out var over20) && uint.TryParse(parts[2], out var over33))
                Usage.LandscapeMinute(frames, over20, over33);
        }
        catch { }
    }

    private async void Send(double meters, string mode)
    {
        if (!ready || web.View.CoreWebView2 is not { } core) return;
        var kmUnits = km();
        // Invariant formatting keeps a '.' decimal point, so metres never introduce a comma that
        // would split the JS arguments; e.g. 1500 m in km gives misavoLandscape.update(1500,
        // 'run', 1000, 'km').
        var script = string.Format(CultureInfo.InvariantCulture,
            "misavoLandscape.update({0}, '{1}', {2}, '{3}')",
            meters, mode, kmUnits ? 1000.0 : Miles.MetersPerMile, kmUnits ? "km" : "mi");
        try { await core.ExecuteScriptAsync(script); }
        catch (Exception e)
        {
            // Only one failed update is worth a line; the rest would bury the log.
            if (reportedBridgeError) return;
            reportedBridgeError = true;
            SessionLog.Shared.Error("landscape", "Bridge call failed: " + e.Message);
        }
    }

    public void Refresh(bool customizing)
    {
        // Runs before the failed check, so the panel follows the customizing state even when the
        // scene is unavailable.
        Panel.Update(config, customizing);
        if (failed) return;
        web.Wanted = !customizing;
        note.Text = customizing ? "◎ CUSTOMIZING" : "";
    }

    public void Close()
    {
        // Timers stop first so no further Update or frame report is queued against the closing
        // view.
        tick.Stop();
        frameMinute.Stop();
        web.Close();
    }
}
