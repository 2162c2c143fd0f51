using Velopack;

namespace Misavo;

/// <summary>
/// Auto-update for the direct download, through Velopack.
/// </summary>
internal static class Updates
{
    /// <summary>The Velopack feed the website serves.</summary>
    public const string FeedUrl = "https://updates.example/downloads/windows";

    private static UpdateManager? manager;
    /// <summary>
    /// Set only after a full download, so ApplyOnExit never applies a partial update.
    /// </summary>
    private static VelopackAsset? ready;

    /// <summary>Fire-and-forget: the app is already on screen, so a half-
    /// downloaded update must never hold it up or tell the rider it failed.</summary>
    public static async void CheckInBackground()
    {
        string? found = null;
        try
        {
            var mgr = new UpdateManager(FeedUrl);
            // With no Velopack install present, manager stays null and ApplyOnExit does nothing.
            if (!mgr.IsInstalled) return;          // `dotnet run` has no install to replace
            manager = mgr;
            var update = await mgr.CheckForUpdatesAsync();
            if (update is null) return;
            // Recorded before downloading, so a failed download is reported with the version it
            // tried.
            found = update.TargetFullRelease.Version.ToString();
            SessionLog.Shared.Info("update", $"Downloading MisaVo {update.TargetFullRelease.Version}");
            await mgr.DownloadUpdatesAsync(update);
            ready = update.TargetFullRelease;
            SessionLog.Shared.Info("update", $"MisaVo {ready.Version} installs when you quit");
        }
        catch (Exception error)
        {
            SessionLog.Shared.Warn("update", "Update check failed: " + error.Message);
            // A failed check with nothing found is only logged; usage is reported only for a known
            // version.
            if (found is not null) Usage.UpdateFailed(found);
        }
    }

    /// <summary>On exit: hand the new version to Velopack, which swaps it in
    /// after this process is gone. No prompt and no relaunch — a rider is
    /// exiting either way, and the next start is the new app.</summary>
    public static void ApplyOnExit()
    {
        if (manager is null || ready is null) return;
        // It waits for this process to exit, then applies the update silently with no relaunch.
        try { manager.WaitExitThenApplyUpdates(ready, silent: true, restart: false); }
        catch (Exception error)
        {
            SessionLog.Shared.Warn("update", "Couldn't apply the update: " + error.Message);
            Usage.UpdateFailed(ready.Version.ToString());
        }
    }
}
