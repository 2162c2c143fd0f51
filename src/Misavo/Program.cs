using System.IO;
using System.Net.Http;
using System.Windows;
using uniffi.misavo;

namespace Misavo;

/// <summary>
/// Entry point: the updater's hooks, the --self-test bundle check, then the WPF app.
/// </summary>
internal static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        // Before anything: Velopack's install and update hooks run here.
        Velopack.VelopackApp.Build().Run();

        // --self-test: the bundle proof — the Rust core's native library loads and answers,
        // and the embedded resources are present. Runs before WPF and the session log exist.
        if (Array.IndexOf(args, "--self-test") >= 0)
        {
            // A failure that escapes SelfTest still leaves a report in the temp file.
            AppDomain.CurrentDomain.UnhandledException += (_, e) => WriteSelfTestFailure(e.ExceptionObject?.ToString() ?? "unknown");
            return SelfTest();
        }
        return Run();
    }

    /// <summary>
    /// NoInlining keeps Run as its own method, apart from the Velopack call and the self-test
    /// branch in Main.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static int Run()
    {
        SessionLog.Shared.Start();
        AppDomain.CurrentDomain.UnhandledException += (_, e) => { if (e.ExceptionObject is Exception ex) CrashReporter.Record(ex, "unhandled"); };
        System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (_, e) =>
        {
            SessionLog.Shared.Error("app", "Unobserved task failure: " + e.Exception.GetBaseException().Message);
            e.SetObserved();
        };
        // With explicit shutdown the app keeps running until shutdown is requested in code, not
        // when a window closes.
        var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
        app.DispatcherUnhandledException += (_, e) => CrashReporter.Record(e.Exception, "dispatcher");
        // WPF installs its context only once app.Run starts the loop; the window's constructor
        // needs it already, for the usage timer's first send and the account's hourly check.
        System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext());
        var window = new MainWindow();
        Updates.CheckInBackground();
        int exitCode = app.Run(window);
        // Usage and update-on-exit steps run only after the message loop returns.
        Usage.Quitting();
        Updates.ApplyOnExit();
        return exitCode;
    }

    private static int SelfTest()
    {
        try
        {
            // Each check has its own exit code (2, 3, 4; 1 for an exception) so a failing build
            // names the broken part. 3725 seconds is 1 hour, 2 minutes and 5 seconds.
            if (MisavoMethods.FormatClock(3725) != "1:02:05") return 2;

            // A single step of 60 seconds at 100 W must give a total duration of 60 seconds.
            using var plan = WorkoutPlan.FromJson("{\"version\":1,\"name\":\"T\",\"sport\":\"bike\",\"steps\":[{\"seconds\":60,\"watts\":100}]}", null);
            if (Math.Abs(plan.TotalDuration() - 60) > 0.001) return 3;

            // The icons and the embedded landscape page ship in the bundle; a broken
            // resource path should fail here.
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            foreach (var name in new[] { "Misavo.ico", "ConnectWithStrava.png", "landscape/index.html", "landscape/landscape-bridge.js" })
                if (assembly.GetManifestResourceStream(name) == null) return 4;

            return 0;
        }
        catch (Exception e)
        {
            WriteSelfTestFailure(e.ToString());
            return 1;
        }
    }

    private static void WriteSelfTestFailure(string text)
    {
        // Should the single-file deployment ever hide stderr from the build harness.
        try { File.WriteAllText(Path.Combine(Path.GetTempPath(), "misavo-self-test.txt"), text); } catch (Exception) { }
    }
}

/// <summary>
/// The app logo (the bundled .ico): its largest frame, cached and frozen.
/// </summary>
internal static class AppIcon
{
    private static System.Windows.Media.ImageSource? image;

    public static System.Windows.Media.ImageSource? Image
    {
        get
        {
            // The decoded icon is cached after the first successful load; a missing resource
            // returns null and is retried on later calls.
            if (image != null) return image;
            using var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Misavo.ico");
            if (stream is null) return null;
            // The largest frame stays sharp when scaled down on high-DPI displays; OnLoad
            // decodes everything before the stream is closed.
            var frames = new System.Windows.Media.Imaging.IconBitmapDecoder(
                stream,
                System.Windows.Media.Imaging.BitmapCreateOptions.None,
                System.Windows.Media.Imaging.BitmapCacheOption.OnLoad).Frames;
            image = frames.MaxBy(frame => frame.PixelWidth);
            // Freezing makes the shared image usable from any thread.
            image?.Freeze();
            return image;
        }
    }
}
