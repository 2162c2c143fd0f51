using System.IO;
using System.Runtime.InteropServices;
using uniffi.misavo;

namespace Misavo;

/// <summary>
/// The user's workout library: a "workouts" folder in the config directory. Two formats — the
/// native .json plans and .zwo (Zwift's ERG format, so a plan authored elsewhere is one file-drop
/// away; conversion is the Rust core's job).
/// </summary>
internal static class PlanLibrary
{
    public static string Directory => Path.Combine(AppPaths.Config, "workouts");

    public static bool IsZwo(string path) => Path.GetExtension(path).Equals(".zwo", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Plan files, by name. JSON always; ZWO only on request (the browser opts in, since ZWO
    /// watts are ftp fractions that convert with the configured FTP).
    /// </summary>
    public static string[] List(bool zwo = false)
    {
        try
        {
            // A missing folder reads as an empty library, and any listing failure below also
            // yields an empty array rather than an exception.
            if (!System.IO.Directory.Exists(Directory)) return Array.Empty<string>();
            // Ordinal ordering by file name keeps the picker order stable regardless of culture;
            // names starting with a dot are skipped.
            return System.IO.Directory.GetFiles(Directory)
                .Where(path =>
                    Path.GetExtension(path).Equals(".json", StringComparison.OrdinalIgnoreCase) ||
                    (zwo && IsZwo(path)))
                .Where(path => !Path.GetFileName(path).StartsWith('.')) // hidden files such as .DS_Store
                .OrderBy(Path.GetFileName, StringComparer.Ordinal)
                .ToArray();
        }
        catch
        {
            return Array.Empty<string>();
        }
    }

    /// <summary>
    /// Parse a plan file (native .json or Zwift .zwo). Throws
    /// <see cref="PlanException.Invalid"/> on bad JSON or an invalid plan, so the caller shows one
    /// error page.
    /// </summary>
    public static WorkoutPlan Load(string path)
    {
        string text;
        try { text = File.ReadAllText(path); }
        catch
        {
            SessionLog.Shared.Warn("plan", $"Cannot read {path}");
            throw new PlanException.Invalid($"Cannot read {Path.GetFileName(path)}");
        }

        // The file name without extension is handed on as the plan's name in case the file itself
        // carries none.
        string fallbackName = Path.GetFileNameWithoutExtension(path);
        if (IsZwo(path))
        {
            // An FTP of zero or below, including an unset setting, is passed as null so the
            // importer does not convert against a zero wattage.
            int ftpWatts = Settings.GetInt(FtpKey, 0);
            return WorkoutPlan.FromZwo(xml: text, fallbackName: fallbackName, ftpWatts: ftpWatts > 0 ? ftpWatts : null);
        }
        return WorkoutPlan.FromJson(json: text, fallbackName: fallbackName);
    }

    /// <summary>Settings key for the bike FTP the ZWO importer converts against.</summary>
    public const string FtpKey = "ftpWatts";

    /// <summary>
    /// Move a plan out of the picker into the Recycle Bin (Windows's undo) rather than gone.
    /// Throws IOException when the shell could not move it.
    /// </summary>
    public static void Recycle(string path)
    {
        // SHFileOperation is used instead of File.Delete so the file lands in the Recycle Bin and
        // can be restored.
        var op = new ShellFileOperation
        {
            Func = 3, // FO_DELETE
            // The source path list is double-null-terminated, which the struct can't marshal.
            From = Path.GetFullPath(path) + "\0\0",
            Flags = 0x0004 | 0x0010 | 0x0040 | 0x0400, // FOF_SILENT | FOF_NOCONFIRMATION | FOF_ALLOWUNDO | FOF_NOERRORUI
        };
        int result = SHFileOperation(ref op);
        // A zero return alone is not trusted: an aborted operation or a file still on disk also
        // counts as failure.
        if (result != 0 || op.AnyOperationsAborted || File.Exists(path))
            throw new IOException($"Cannot move {Path.GetFileName(path)} to the Recycle Bin (shell error {result}).");
    }

    /// <summary>
    /// Field order and Unicode strings must match the native SHFILEOPSTRUCTW layout; reordering or
    /// retyping a field breaks the call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct ShellFileOperation
    {
        public nint Window;
        public uint Func;
        public string From;
        public string To;
        public ushort Flags;
        [MarshalAs(UnmanagedType.Bool)] public bool AnyOperationsAborted;
        public nint NameMappings;
        public string ProgressTitle;
    }

    [DllImport("shell32.dll", EntryPoint = "SHFileOperationW", CharSet = CharSet.Unicode)]
    private static extern int SHFileOperation(ref ShellFileOperation operation);
}
