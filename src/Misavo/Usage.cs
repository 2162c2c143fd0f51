using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using uniffi.misavo;
using JsonArray = System.Collections.Generic.IEnumerable<System.Text.Json.JsonElement>;
using Any = System.Object;

#nullable disable
namespace Misavo;

/// <summary>
/// Opt-in usage data, switched on and off in Settings. Switching it off clears what's waiting to be sent.
/// </summary>
internal static class Usage
{
    /// <summary>Off until the person says yes.</summary>
    public const string EnabledKey = "shareUsageData";

    /// <summary>Random, fresh every opt in.</summary>
    const string InstallIdKey = "usageInstallId", LastVersionKey = "usageLastVersion";
    static readonly UsageLog Log = new();
    static DispatcherTimer sendTimer;
    static string PendingFile => Path.Combine(AppPaths.Config, "usage-pending.json");

    /// <summary>
    /// The signed in account's store, which sends the data.
    /// Until it's set nothing is sent.
    /// </summary>
    public static AccountStore Account { get; set; }
    /// <summary>Whether the person has said yes.</summary>
    public static bool Enabled => Settings.GetBool(EnabledKey);

    /// <summary>Turn it on with a fresh random install id, or off clearing what's waiting to be sent.</summary>
    /// <param name="on">To turn it on or off.</param>
    public static void SetEnabled(bool on)
    {
        // Saved before branching, so Enabled already reads the new value for anything logged or
        // sent after this call.
        Settings.Set(EnabledKey, on);
        if (on)
        {
            // An existing install id is kept, so turning usage off and on again reuses it rather
            // than minting a new one.
            if (Settings.GetString(InstallIdKey).Length == 0) Settings.Set(InstallIdKey, Guid.NewGuid().ToString().ToLowerInvariant());
            SessionLog.Shared.Info("usage", "Usage data on");
        }
        else
        {
            // Both the in-memory queue and the file go, otherwise a later Start would merge the
            // old file back in.
            Log.Clear();
            try { File.Delete(PendingFile); } catch { }
            SessionLog.Shared.Info("usage", "Usage data off");
        }
    }

    /// <summary>Restore anything pending from the start, and send once an hour after.</summary>
    public static void Start()
    {
        // Read before overwriting, so an update is noticed on the first start of the new version
        // even when usage is off.
        string before = Settings.GetString(LastVersionKey);
        Settings.Set(LastVersionKey, AppPaths.Version);
        if (!Enabled) return;
        // A missing or unreadable file is ignored, and startup carries on with an empty queue.
        try { if (File.Exists(PendingFile)) Log.MergeJson(File.ReadAllText(PendingFile)); } catch { }
        Log.Launched();
        // Only a real change counts: an empty previous version is a first run, not an update.
        if (before.Length > 0 && before != AppPaths.Version) Log.Updated(before, AppPaths.Version, true);
        // Written straight away, so the launch is kept even if the app stops before the first
        // send.
        Save();
        sendTimer = new() { Interval = TimeSpan.FromHours(1) };
        sendTimer.Tick += (_, _) => Send();
        sendTimer.Start();
        // Once after start too, we might have closed before it could otherwise.
        Task.Delay(TimeSpan.FromMinutes(2)).ContinueWith(_ => Send(), TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>Remember anything waiting for the next start.</summary>
    public static void Quitting()
    {
        // Nothing is recorded or written while off, so no file comes back after SetEnabled(false)
        // deleted it.
        if (!Enabled) return;
        // A workout cut off by quitting is recorded as unpushed.
        Log.WorkoutOutcome(UsageOutcome.Unpushed);
        Save();
    }

    public static void PanelOpen(UsagePanel panel, double seconds) { if (Enabled) Log.PanelOpen(panel, seconds); }
    public static void WorkoutStarted() { if (Enabled) Log.WorkoutStarted(); }
    public static void Overlay(bool on) { if (Enabled) Log.Overlay(on); }
    public static void ErgWritten() { if (Enabled) Log.ErgWritten(); }
    public static void GearingWritten() { if (Enabled) Log.GearingWritten(); }
    public static void WorkoutEnded(WorkoutMode mode, bool plan, bool stepChime, double seconds) { if (Enabled) Log.WorkoutEnded(mode, plan, stepChime, seconds); }
    public static void WorkoutOutcome(UsageOutcome outcome) { if (Enabled) Log.WorkoutOutcome(outcome); }
    public static void PushResult(bool ok, string code, double? seconds) { if (Enabled) Log.PushResult(ok, code, seconds); }

    /// <summary>An update that failed to apply, worth knowing the count on.</summary>
    /// <param name="to">The version the update was going to.</param>
    public static void UpdateFailed(string to) { if (Enabled) Log.Updated(AppPaths.Version, to, false); }

    /// <summary>Count a problem by where it happened, leaving out usage's own.</summary>
    /// <param name="target">Where the problem happened, not a name, just where.</param>
    /// <param name="error">It was an error, otherwise it was just noticed.</param>
    public static void Problem(string target, bool error) { if (Enabled && target != "usage") Log.Problem(target, error); }

    /// <summary>One minute of frames and how many of them passed each mark.</summary>
    /// <param name="frames">How many frames the minute had.</param>
    /// <param name="over20">How many of them passed the 20 mark.</param>
    /// <param name="over33">How many of them passed the 33 mark.</param>
    public static void LandscapeMinute(uint frames, uint over20, uint over33)
    { if (Enabled && frames > 0) Log.LandscapeMinute(frames, over20, over33); }

    /// <summary>This is how the first setup went, kept to a step name and whether it finished.</summary>
    /// <param name="furthest">Name of the furthest step you were on.</param>
    /// <param name="finished">Whether setup finished.</param>
    public static void Onboarding(string furthest, bool finished) { if (Enabled) Log.Onboarding(furthest, finished); }

    /// <summary>Build the context at send time, the version is what's running now, not what the queue was built on.</summary>
    static UsageContext Context()
    {
        string id = Settings.GetString(InstallIdKey);
        // No install id means nothing is built or sent, and Save deletes the file.
        if (id.Length == 0) return null;
        // Any architecture other than Arm64 is reported as x86_64.
        string arch = RuntimeInformation.OSArchitecture == Architecture.Arm64 ? "arm64" : "x86_64";
        return new(id, AppPaths.Version, AppPaths.OsVersion, arch);
    }

    /// <summary>Keep what's pending across a restart, or nothing when there's none.</summary>
    static void Save()
    {
        try
        {
            UsageContext context = Context();
            string json = context == null ? null : Log.PendingJson(context);
            // Nothing pending deletes the file, so a stale queue isn't restored at the next start.
            if (json == null) File.Delete(PendingFile);
            else
            {
                Directory.CreateDirectory(AppPaths.Config);
                File.WriteAllText(PendingFile, json);
            }
        }
        catch { }
    }

    /// <summary>Try to send anything waiting, and only drop it once the account store has taken it.</summary>
    public static async void Send()
    {
        if (!Enabled) return;
        UsageContext context = Context();
        string json = context == null ? null : Log.PendingJson(context);
        // Without an account store the data stays queued for a later tick.
        if (json == null || Account == null) return;
        // Saved before the await, so what's pending survives if the app quits mid-send.
        Save();
        try
        {
            await Account.SendUsage(json);
            // Cleared only after SendUsage completes; anything logged during the await is cleared
            // with it.
            Log.Clear();
            Save();
        }
        catch (Exception ex)
        {
            // It's still pending, sends again next time rather than being lost.
            SessionLog.Shared.Info("usage", "Usage data not sent: " + ex.Message);
        }
    }
}
