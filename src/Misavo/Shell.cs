using System.Diagnostics;

namespace Misavo;

/// Handing a thing to the system: a file or folder to whatever the user
/// uses for it, or the browser for a link. C# process launching, in one
/// place.
static class Shell
{
    /// Failure is logged, not shown: a misclicked button shouldn't put a
    /// modal on the ride panel.
    public static void Open(string target)
    {
        try { Process.Start(new ProcessStartInfo(target) { UseShellExecute = true }); }
        catch (Exception e) { SessionLog.Shared.Warn("app", "Cannot open " + target + ": " + e.Message); }
    }

    public static void Reveal(string path)
    {
        // The quotes keep a path with spaces or commas as one argument to /select.
        try { Process.Start(new ProcessStartInfo("explorer.exe", $"/select,\"{path}\"") { UseShellExecute = true }); }
        catch (Exception e) { SessionLog.Shared.Warn("app", "Cannot show " + path + ": " + e.Message); }
    }
}
