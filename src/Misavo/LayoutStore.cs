using System.Text.Json.Serialization;

namespace Misavo;

static class PanelIds
{
    public static readonly PanelId[] All = Enum.GetValues<PanelId>();

    /// <summary>
    /// HeartRate is special-cased to camel case; every other id is its lowercased name, and these
    /// strings are the stored keys, so changing them loses saved layouts.
    /// </summary>
    public static string Key(this PanelId id) => id == PanelId.HeartRate ? "heartRate" : id.ToString().ToLowerInvariant();
}

/// Where a panel sits and how big it runs. The centre and size are fractions
/// of the overlay's client area, so a window resize keeps every panel in
/// proportion; the scales are user-chosen and capped. The chip fields,
/// meaningful only while minimized, are where the restore chip sits.
internal sealed record PanelState(
    [property: JsonPropertyName("x")] double X,
    [property: JsonPropertyName("y")] double Y,
    [property: JsonPropertyName("scaleX")] double ScaleX = 1,
    [property: JsonPropertyName("scaleY")] double ScaleY = 1,
    [property: JsonPropertyName("minimized")] bool Minimized = false,
    [property: JsonPropertyName("chipX"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] double? ChipX = null,
    [property: JsonPropertyName("chipY"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] double? ChipY = null)
{
    /// <summary>
    /// Scales run from half to triple size.
    /// </summary>
    public static double ClampScale(double value) => Math.Clamp(value, 0.5, 3);

    /// Kept off the very edges: a panel wider than the overlay and centred on
    /// the edge would otherwise have none of its face reachable to drag back.
    public static double Clamp01(double value) => Math.Clamp(value, 0.05, 0.95);
}

/// The panel arrangement, persisted. Keys are the panel's stable id. Unknown
/// keys are ignored and missing ones fall back to the default, so adding a
/// panel type is non-breaking. A removed panel keeps its position under its
/// own key, so restoring puts it back where it was.
internal sealed class LayoutStore
{
    /// <summary>
    /// The ".v1" suffix versions the stored shape; a new shape under a new key leaves old files
    /// ignored rather than misread.
    /// </summary>
    const string Key = "panelLayout.v1";
    const string RemovedKey = "panelRemoved.v1";

    /// Where a fresh MisaVo puts each panel, at its natural size.
    public static readonly Dictionary<PanelId, PanelState> Defaults = new()
    {
        [PanelId.Pace] = new(0.28, 0.22),
        [PanelId.Mileage] = new(0.72, 0.55),
        [PanelId.Incline] = new(0.72, 0.22),
        [PanelId.Power] = new(0.28, 0.72),
        [PanelId.Cadence] = new(0.72, 0.72),
        [PanelId.HeartRate] = new(0.50, 0.85),
        [PanelId.Workout] = new(0.50, 0.4),
        [PanelId.Engine] = new(0.28, 0.47),
        [PanelId.Plan] = new(0.50, 0.62),
        [PanelId.Erg] = new(0.9, 0.4),
        [PanelId.Ftp] = new(0.9, 0.22),
    };

    readonly Dictionary<PanelId, PanelState> panels;
    readonly HashSet<PanelId> removed = new();

    /// While the user is editing the overlay, a loaded-but-empty panel must
    /// still be visible to grab.
    public bool Customizing;

    public LayoutStore()
    {
        // Starts from the defaults so any panel absent from the stored layout still has a
        // position.
        panels = new Dictionary<PanelId, PanelState>(Defaults);

        // The removed set is stored under its own key rather than nulled in
        // panelLayout.v1, so restoring a panel puts it back exactly where it
        // was with its scale intact.
        var removedKeys = Settings.Get<string[]>(RemovedKey) ?? Array.Empty<string>();
        foreach (var id in PanelIds.All)
            if (removedKeys.Contains(id.Key()))
                removed.Add(id);

        var stored = Settings.Get<Dictionary<string, PanelState>>(Key);
        if (stored == null)
            return;
        foreach (var id in PanelIds.All)
            if (stored.TryGetValue(id.Key(), out var state) && state != null)
                panels[id] = state;
    }

    public PanelState this[PanelId id]
    {
        // Every id in Defaults is present, so this fallback only covers an id added without a
        // default.
        get => panels.TryGetValue(id, out var state) ? state : new PanelState(0.5, 0.5);
        set
        {
            panels[id] = value;
            // Each assignment persists the whole layout straight away.
            Save();
        }
    }

    /// Removed panels, in id order, for the restore menu.
    public PanelId[] Removed => PanelIds.All.Where(removed.Contains).ToArray();

    public bool IsRemoved(PanelId id) => removed.Contains(id);

    public void Remove(PanelId id)
    {
        if (removed.Add(id))
            SaveRemoved();
    }

    public void Restore(PanelId id)
    {
        if (removed.Remove(id))
            SaveRemoved();
    }

    public void RestoreAll()
    {
        removed.Clear();
        SaveRemoved();
    }

    public void Reset()
    {
        // Positions and scales go back to defaults and every removed panel returns.
        foreach (var (id, state) in Defaults)
            panels[id] = state;
        Save();
        RestoreAll();
    }

    /// <summary>
    /// Sorted so the stored list is the same for the same set, whatever the removal order.
    /// </summary>
    void SaveRemoved() => Settings.Set(RemovedKey, Removed.Select(id => id.Key()).OrderBy(key => key, StringComparer.Ordinal).ToArray());

    void Save() => Settings.Set(Key, panels.ToDictionary(pair => pair.Key.Key(), pair => pair.Value));
}
