/*
 * Declares project-wide usings and three helpers for sign-in and diagnostics. WebAuth opens a
 * throwaway WebView2 window for a sign-in page and resolves a task with the first misavo: link the
 * page reaches, or fails the task when the window closes first. CrashReporter writes fatal errors
 * to crash files. At the next launch it offers the newest file written since the previous check,
 * and sends it with the earlier session log as JSON only after the user agrees.
 * EquipmentReportsWindow is a single-instance window that holds the opt-in setting for equipment
 * reports and lists the reports already sent from the signed-in account.
 */
global using System;
global using System.Collections.Generic;
global using System.Diagnostics;
global using System.IO;
global using System.Linq;
global using System.Runtime.InteropServices;
global using System.Text;

namespace Misavo
{
    /// <summary>
    /// Sign-in pages: a small throwaway WebView2 window,
    /// closed again the moment the page hands back a misavo:// link.
    /// </summary>
    internal static class WebAuth
    {
        /// <summary>
        /// Opens a sign-in window and completes with the first misavo: link the page navigates
        /// or launches to. Throws AccountException with cancelled set when the user closes the
        /// window first, or with cancelled clear when WebView2 cannot start.
        /// </summary>
        public static async System.Threading.Tasks.Task<Uri> Start(System.Windows.Window owner, Uri url, string title)
        {
            // Completed once: either by Capture with the link or by the Closed handler with a
            // cancellation. The Try calls make whichever comes second do nothing.
            var finished = new System.Threading.Tasks.TaskCompletionSource<Uri>();
            var view = new Microsoft.Web.WebView2.Wpf.WebView2();
            // The owner is used only when it is visible; otherwise the window centers on the
            // screen. Topmost follows the owner.
            var window = new System.Windows.Window
            {
                Title = title,
                Width = 520,
                Height = 720,
                Owner = owner is { IsVisible: true } ? owner : null,
                WindowStartupLocation = owner is { IsVisible: true } ? System.Windows.WindowStartupLocation.CenterOwner : System.Windows.WindowStartupLocation.CenterScreen,
                Background = new System.Windows.Media.SolidColorBrush(Theme.Void),
                Content = view,
                Topmost = owner?.Topmost ?? false,
            };

            // A user closing the window fails the task as cancelled. If Capture has already set
            // the link, this attempt does nothing. The view is disposed in either case.
            window.Closed += (_, _) =>
            {
                finished.TrySetException(new AccountException("Cancelled", cancelled: true));
                view.Dispose();
            };
            window.Show();

            try
            {
                var core = await WebViews.Initialize(view);
                // A misavo: link may arrive as an ordinary navigation or as a launch of an
                // external scheme. Both events therefore go through Capture and are cancelled on a
                // match, so WebView2 neither loads the link nor hands it off.
                core.NavigationStarting += (_, args) =>
                {
                    if (Capture(args.Uri, finished, window))
                        args.Cancel = true;
                };
                core.LaunchingExternalUriScheme += (_, args) =>
                {
                    if (Capture(args.Uri, finished, window))
                        args.Cancel = true;
                };
                // Popups are loaded into this same view, so links reached from them still pass
                // through the handlers above.
                core.NewWindowRequested += (_, args) =>
                {
                    args.Handled = true;
                    core.Navigate(args.Uri);
                };
                core.Navigate(url.ToString());
            }
            catch (Exception ex)
            {
                // Closing also fires the Closed handler, but the caller sees the exception thrown
                // here, not the cancellation.
                window.Close();
                // A null runtime version is taken to mean the WebView2 runtime is absent, which
                // gives an install hint instead of the raw error.
                var missing = WebViews.RuntimeVersion is null;
                throw new AccountException(missing
                    ? "Sign-in needs the Microsoft Edge WebView2 Runtime: install it from microsoft.com/edge/webview2"
                    : "Could not open the sign-in window: " + ex.Message, cancelled: false);
            }

            // Waits until Capture or the Closed handler settles the task.
            return await finished.Task;
        }

        static bool Capture(string uri, System.Threading.Tasks.TaskCompletionSource<Uri> finished, System.Windows.Window window)
        {
            // Anything other than a misavo: link is left alone so the page keeps loading. The
            // match ignores case.
            if (!uri.StartsWith("misavo:", StringComparison.OrdinalIgnoreCase))
                return false;
            finished.TrySetResult(new Uri(uri));
            window.Close();
            return true;
        }
    }

    /// <summary>
    /// Crash capture: fatal errors land in %LocalAppData% Crashes; if the last session
    /// left one, ask before sending anything home, because the session log can name devices.
    /// </summary>
    internal static class CrashReporter
    {
        /// <summary>
        /// Settings key that holds the UTC time of the last launch check.
        /// </summary>
        const string CheckedKey = "crashReportsCheckedAt";

        public static void Record(Exception error, string source)
        {
            try
            {
                // Logged first, so the session log records the error even if writing the file
                // fails.
                SessionLog.Shared.Error("crash", $"{source}: {error}");
                Directory.CreateDirectory(AppPaths.Crashes);
                var report = new StringBuilder()
                    .AppendLine($"MisaVo {AppPaths.Version} on {AppPaths.OsVersion} ({(Environment.Is64BitProcess ? "x64" : "x86")})")
                    .AppendLine($"Time: {DateTimeOffset.Now:O}")
                    .AppendLine($"Source: {source}")
                    .AppendLine($"Session log: {Path.GetFileName(SessionLog.Shared.FilePath)}")
                    .AppendLine()
                    .AppendLine(error.ToString())
                    .ToString();
                // Named by local time to the second, which matches the Misavo-*.crash.txt pattern
                // that NewestReport searches.
                File.WriteAllText(Path.Combine(AppPaths.Crashes, $"Misavo-{DateTime.Now:yyyy-MM-dd-HHmmss}.crash.txt"), report);
            }
            catch
            {
                // Nothing may go wrong while reporting what went wrong.
            }
        }

        /// <summary>
        /// Byte caps passed to Tail for the report and the log.
        /// </summary>
        const int MaxReportBytes = 900_000;
        const int MaxLogBytes = 600_000;

        public static async void CheckAtLaunch(System.Windows.Window owner, AccountStore account)
        {
            // The check time is stored before anything else, so a report is offered at most once,
            // even if the prompt is never answered. On the first launch there is no earlier time,
            // so nothing is offered.
            var since = Settings.Get<DateTime?>(CheckedKey);
            Settings.Set(CheckedKey, DateTime.UtcNow);
            if (since is not { } lastCheck || NewestReport(lastCheck) is not { } report)
                return;
            SessionLog.Shared.Warn("crash", "Found a crash report from the last session: " + Path.GetFileName(report));

            // Index 0 is Send Report; any other result counts as a refusal and nothing is sent.
            // The optional text the user typed comes back in note.
            if (Dialogs.Ask(owner, "MisaVo quit unexpectedly last time",
                    "Send the crash report and that session's log to help fix it? They include your Windows version, the devices you connected and what the app was doing. See app-site.example/privacy.",
                    ["Send Report", "Don't Send"], out var note,
                    [Theme.Lime], "What were you doing? (optional)") != 0)
            {
                SessionLog.Shared.Info("crash", "Crash report not sent");
                return;
            }

            try
            {
                // A failed send is only logged, and the user is not told.
                await account.SendCrashReport(Payload(report, note));
                SessionLog.Shared.Info("crash", "Crash report sent");
            }
            catch (Exception ex)
            {
                SessionLog.Shared.Error("crash", "Sending the crash report failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the path of the newest crash file written after since, or null when the folder
        /// is missing or no file is newer.
        /// </summary>
        static string? NewestReport(DateTime since)
        {
            if (!Directory.Exists(AppPaths.Crashes))
                return null;
            var files = new DirectoryInfo(AppPaths.Crashes).GetFiles("Misavo-*.crash.txt");
            return files.Where(file => file.LastWriteTimeUtc > since).OrderByDescending(file => file.LastWriteTimeUtc).FirstOrDefault()?.FullName;
        }

        /// <summary>
        /// Serializes a flat string map. The version fills both app_version and build, the report
        /// and log are tails of their files, a note longer than 1000 characters is cut, and a tail
        /// that cannot be read becomes an empty string.
        /// </summary>
        static string Payload(string report, string note)
        {
            var fields = new Dictionary<string, string>
            {
                ["app_version"] = AppPaths.Version,
                ["build"] = AppPaths.Version,
                ["macos"] = AppPaths.OsVersion,
                ["report_name"] = Path.GetFileName(report),
                ["report"] = Tail(report, MaxReportBytes) ?? "",
                ["note"] = note.Length > 1000 ? note[..1000] : note,
            };
            // The log field is added only when a previous session log exists.
            if (SessionLog.PreviousSession() is { } log)
                fields["log"] = Tail(log, MaxLogBytes) ?? "";
            return System.Text.Json.JsonSerializer.Serialize(fields);
        }

        /// <summary>The last lines of a file are what matter, and a multi-megabyte session log would blow past the endpoint's payload cap.</summary>
        static string? Tail(string path, int bytes)
        {
            try
            {
                // ReadWrite sharing lets the file be read even while it is open for writing
                // elsewhere.
                using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // Reading starts that many bytes before the end. A 2,000,000-byte log capped at
                // 600,000 is read from byte 1,400,000, and a shorter file is read whole. The cut
                // can land in the middle of a line.
                var start = Math.Max(0, stream.Length - bytes);
                stream.Seek(start, SeekOrigin.Begin);
                using var reader = new StreamReader(stream, Encoding.UTF8);
                return reader.ReadToEnd();
            }
            catch
            {
                // Any read failure yields null, which Payload turns into an empty field.
                return null;
            }
        }
    }

    sealed class EquipmentReportsWindow : System.Windows.Window
    {
        /// <summary>
        /// The single open instance. Show reactivates it instead of creating a second one, and
        /// Closed clears it.
        /// </summary>
        static EquipmentReportsWindow? open;

        public static void Show(System.Windows.Window owner, SensorStore sensors, AccountStore account)
        {
            if (open is not null) { open.Activate(); return; }
            open = new EquipmentReportsWindow(account) { Owner = owner };
            open.Closed += (_, _) => open = null;
            open.Show();
        }

        readonly System.Windows.Controls.StackPanel list = new();

        EquipmentReportsWindow(AccountStore account)
        {
            Title = "Equipment Reports";
            Icon = AppIcon.Image;
            Width = 580; Height = 540;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            Background = Theme.Brush(Theme.Void);
            var root = new System.Windows.Controls.DockPanel { Margin = new System.Windows.Thickness(20) };
            var header = new System.Windows.Controls.StackPanel();
            header.Children.Add(Theme.Text("EQUIPMENT REPORTS", 11, Theme.Brush(Theme.Cyan), System.Windows.FontWeights.Black));
            var intro = Theme.Paragraph(
                "When a workout ends, the push popover can send which devices it used, their make, model and firmware, how often they dropped and whether you marked them ✓ or ✕. They build the supported hardware list. No workout data is sent.",
                13);
            intro.Margin = new System.Windows.Thickness(0, 10, 0, 10);
            header.Children.Add(intro);
            var opt = new System.Windows.Controls.CheckBox { Margin = new System.Windows.Thickness(0, 0, 0, 12) };
            opt.Content = Theme.Text("Share equipment reports with MisaVo", 10, Theme.InkBrush, System.Windows.FontWeights.Bold, upper: false);
            // The opt-in defaults to off and is saved as soon as it toggles; this window only
            // records the choice.
            opt.IsChecked = Settings.GetBool("shareEquipmentReports", false);
            opt.Checked += (_, _) => Settings.Set("shareEquipmentReports", true);
            opt.Unchecked += (_, _) => Settings.Set("shareEquipmentReports", false);
            header.Children.Add(opt);
            System.Windows.Controls.DockPanel.SetDock(header, System.Windows.Controls.Dock.Top);
            root.Children.Add(header);
            var scroll = new System.Windows.Controls.ScrollViewer { Content = list, VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto };
            // Added last with no dock set, so the list fills the space below the header.
            root.Children.Add(scroll);
            Content = root;
            Load(account);
        }

        /// <summary>
        /// Fills the list. Signed-out users get a sign-in prompt; otherwise a placeholder is
        /// replaced by the fetched reports, each shown as a header line followed by one line per
        /// device.
        /// </summary>
        async void Load(AccountStore account)
        {
            if (account.State != AccountState.SignedIn)
            {
                list.Children.Add(Theme.Text("Sign in to see the reports sent from your account", 9, Theme.InkFaint));
                return;
            }
            list.Children.Add(Theme.Text("Loading…", 9, Theme.InkFaint));
            try
            {
                var reports = await account.EquipmentReports();
                // Clearing after the await removes the Loading placeholder.
                list.Children.Clear();
                if (reports.Length == 0) list.Children.Add(Theme.Text("None sent yet", 9, Theme.InkFaint));
                foreach (var report in reports)
                {
                    var stamp = Text(report, "createdAt");
                    // The stamp is cut to its first ten characters, and workoutSeconds becomes
                    // whole minutes: 1800 gives 30 MIN, and a missing value shows 0.
                    var head = Theme.Text($"{(stamp.Length >= 10 ? stamp[..10] : stamp)} · {Text(report, "workoutKind").ToUpperInvariant()} · {(report.TryGetProperty("workoutSeconds", out var s) ? s.GetDouble() / 60 : 0):0} MIN · {Text(report, "appVersion")} · {Text(report, "os")}", 9, Theme.InkFaint, System.Windows.FontWeights.Black);
                    head.Margin = new System.Windows.Thickness(0, 8, 0, 2);
                    list.Children.Add(head);
                    // A report without a devices array throws here. The catch then replaces
                    // everything shown with the error message.
                    foreach (var device in report.GetProperty("devices").EnumerateArray())
                    {
                        var line = Theme.Text(Line(device), 10, Theme.InkBrush, System.Windows.FontWeights.Bold, upper: false);
                        line.TextWrapping = System.Windows.TextWrapping.Wrap;
                        line.TextTrimming = System.Windows.TextTrimming.None;
                        list.Children.Add(line);
                    }
                }
            }
            catch (Exception ex)
            {
                list.Children.Clear();
                list.Children.Add(Theme.Text(ex.Message, 9, Theme.InkFaint));
            }
        }

        /// <summary>
        /// Returns the named string property, or an empty string when it is missing or not a
        /// string.
        /// </summary>
        static string Text(System.Text.Json.JsonElement element, string name) =>
            element.TryGetProperty(name, out var value) && value.ValueKind == System.Text.Json.JsonValueKind.String ? value.GetString()! : "";

        /// <summary>
        /// Builds one device line: a mark, then the non-empty parts joined by middle dots. For
        /// example, worked true, name HRM, no manufacturer, firmware 2.1 and drops 2 gives "✓ HRM ·
        /// fw 2.1 · 2 drops".
        /// </summary>
        static string Line(System.Text.Json.JsonElement device)
        {
            // ✓ or ✕ appears only for a JSON boolean; a missing or other value gives a dash.
            var mark = device.TryGetProperty("worked", out var worked) && worked.ValueKind is System.Text.Json.JsonValueKind.True or System.Text.Json.JsonValueKind.False
                ? worked.GetBoolean() ? "✓" : "✕" : "–";
            var fields = new[] { Text(device, "name"), Text(device, "manufacturer"), Text(device, "firmware") is { Length: > 0 } fw ? "fw " + fw : "" }.Where(p => p.Length > 0).ToList();
            if (device.TryGetProperty("roles", out var roles))
                fields.Add(string.Join(", ", roles.EnumerateArray().Select(r => r.GetString())));
            // Zero or missing drops add nothing, and the singular form is used only for exactly
            // one drop.
            if (device.TryGetProperty("drops", out var drops) && drops.GetDouble() > 0)
                fields.Add($"{drops.GetDouble():0} drop{(drops.GetDouble() == 1 ? "" : "s")}");
            if (Text(device, "note") is { Length: > 0 } note)
                fields.Add("“" + note + "”");
            return mark + " " + string.Join(" · ", fields);
        }
    }
}
