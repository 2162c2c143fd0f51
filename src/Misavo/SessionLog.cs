using System.Text;
using uniffi.misavo;

namespace Misavo;

/// The app's own diary of a run, kept as <c>session-*.log</c> flat files. The
/// core logs into it too, so its provider side and the C# side read in one file.
///
/// It lives in Logs/ as plain text, so it is a log the user can read and export.
sealed class SessionLog : LogSink
{
    /// <summary>
    /// The second-resolution timestamp in the name makes names sort in start order, which pruning
    /// and PreviousSession rely on; two starts in the same second would share one file.
    /// </summary>
    public readonly string FilePath = Path.Combine(AppPaths.Logs, $"session-{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.log");

    StreamWriter? writer;
    readonly object gate = new();

    /// How many session logs to keep. A few megabytes a run, and the one a
    /// problem turns up in is the previous run's — kept by this prune.
    const int Keep = 20;

    SessionLog() {}

    public static readonly SessionLog Shared = new();

    public void Start()
    {
        lock (gate)
        {
            try
            {
                Directory.CreateDirectory(AppPaths.Logs);
                // FileShare.ReadWrite lets Export and outside viewers open the file while it is
                // being written; AutoFlush keeps each line on disk even if the process dies.
                writer = new StreamWriter(
                    new FileStream(FilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite),
                    new UTF8Encoding(false)) { AutoFlush = true };
                // Runs after the new file exists, so the current session counts toward the 20 kept
                // and is never among those deleted.
                PruneOldSessions();
            }
            catch
            {
                // Without a writer every Write is a no-op, so the app keeps running with no log
                // rather than failing at startup.
                writer = null;
            }
        }
        // Logged outside the lock because Write takes the same lock.
        Info("app", "MisaVo " + AppPaths.Version + " on " + AppPaths.OsVersion);
        try
        {
            // A failure to register the sink leaves the C# side still logging; only the core's
            // lines are lost.
            MisavoMethods.SetLogSink(this, LogLevel.Info);
        }
        catch (Exception e)
        {
            Error("app", "Cannot reach the core: " + e.Message);
        }
    }

    public void Info(string target, string message) => Write(LogLevel.Info, target, message);
    public void Warn(string target, string message) => Write(LogLevel.Warn, target, message);
    public void Error(string target, string message) => Write(LogLevel.Error, target, message);

    public void Write(LogLevel level, string target, string message)
    {
        // Warnings and errors are counted before the lock, so they are counted even when the file
        // could not be opened.
        if (level is LogLevel.Error or LogLevel.Warn)
            Usage.Problem(target, level == LogLevel.Error);
        var line = $"{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:ss.fffzzz} {Label(level)} [{target}] {message}";
        lock (gate)
        {
            // A failed write is dropped: logging must never throw into the caller, including the
            // core's thread.
            try { writer?.WriteLine(line); }
            catch { }
        }
    }

    /// <summary>
    /// The entry the core calls through the LogSink interface.
    /// </summary>
    public void Log(LogLevel level, string target, string message) => Write(level, target, message);

    /// Copies the log to a chosen place, flushing the writer first so the
    /// last lines are in it.
    public void Export(string destination)
    {
        lock (gate)
        {
            writer?.Flush();
            // Opened with ReadWrite sharing because the writer still holds the file open for
            // writing.
            using var from = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using var to = new FileStream(destination, FileMode.Create, FileAccess.Write);
            from.CopyTo(to);
        }
    }

    static string Label(LogLevel level) => level switch
    {
        LogLevel.Error => "ERROR",
        LogLevel.Warn => "WARN ",
        LogLevel.Info => "INFO ",
        LogLevel.Debug => "DEBUG",
        _ => "TRACE",
    };

    /// Sortable by name — the timestamp is in it.
    static string[] Sessions() => Directory.Exists(AppPaths.Logs)
        ? Directory.GetFiles(AppPaths.Logs, "session-*.log")
            .OrderBy(Path.GetFileName, StringComparer.Ordinal).ToArray()
        : Array.Empty<string>();

    /// The session before this one, which is where a problem reported after
    /// the fact will be; null on the first run ever.
    public static string? PreviousSession()
    {
        var me = Path.GetFileName(Shared.FilePath);
        // Ordinal comparison on timestamped names picks the latest session that started before
        // this one.
        return Sessions().LastOrDefault(p => string.CompareOrdinal(Path.GetFileName(p), me) < 0);
    }

    static void PruneOldSessions()
    {
        var sessions = Sessions();
        // The current session is the newest name, so the ones left behind
        // are always the oldest.
        foreach (var old in sessions.Take(Math.Max(0, sessions.Length - Keep)))
        {
            try { File.Delete(old); }
            catch { }
        }
    }
}
