/*
 * Keeps every preference in one JsonObject, read once when the class is first used and rewritten
 * whole after each change; Gate serializes Get, Set and Remove.
 */
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Misavo;

/// The app's own preferences, kept in one JSON file in the config folder.
static class Settings
{
    static readonly string FilePath = Path.Combine(AppPaths.Config, "settings.json");
    static readonly object Gate = new();
    /// <summary>
    /// Load runs from the static initializer; a missing or unreadable file yields an empty object,
    /// so every getter falls back.
    /// </summary>
    static readonly JsonObject Values = Load();

    static JsonObject Load()
    {
        try
        {
            if (File.Exists(FilePath)
                && JsonNode.Parse(File.ReadAllText(FilePath)) is JsonObject o)
                return o;
        }
        catch (Exception e) { SessionLog.Shared.Warn("app", "Cannot read " + FilePath + ": " + e.Message); }
        return new JsonObject();
    }

    static void Save()
    {
        try
        {
            Directory.CreateDirectory(AppPaths.Config);
            // Writing a temp file and then moving it over the real one keeps a crash mid-write
            // from leaving half a file.
            var tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, Values.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, FilePath, overwrite: true);
        }
        catch (Exception e)
        {
            SessionLog.Shared.Warn("app", "Cannot write " + FilePath + ": " + e.Message);
        }
    }

    public static T? Get<T>(string key)
    {
        lock (Gate)
        {
            try
            {
                var node = Values[key];
                // A missing key, a JSON null or a failed conversion to T all return default, so
                // the typed getters' fallbacks apply.
                return node == null ? default : node.Deserialize<T>();
            }
            catch { return default; }
        }
    }

    public static bool GetBool(string key, bool fallback = false) => Get<bool?>(key) ?? fallback;

    public static int GetInt(string key, int fallback = 0) => Get<int?>(key) ?? fallback;

    public static string GetString(string key, string fallback = "") => Get<string>(key) ?? fallback;

    public static void Set<T>(string key, T value)
    {
        lock (Gate)
        {
            // Null stores a JSON null rather than deleting the key; Get still returns default for
            // it.
            Values[key] = value == null ? null : JsonSerializer.SerializeToNode(value);
            Save();
        }
    }

    public static void Remove(string key)
    {
        lock (Gate)
            if (Values.Remove(key))
                Save();
    }
}
