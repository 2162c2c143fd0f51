/*
 * Keeps a workout plan as editable text fields and turns it into plan JSON and back. DraftPlan
 * holds the name, sport, clock flag and a list of DraftEntry items, each either a single DraftStep
 * or a repeat block of steps. Json walks the entries in order, and StepJson parses each field
 * through Durations, Miles and Meters, throwing PlanException.Invalid at the first field that
 * fails. From does the reverse with System.Text.Json, turning numbers back into the strings the
 * editor shows. SwitchSport and DraftStep.ToggleMiles rewrite fields in place so a draft keeps its
 * meaning after a sport or unit change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using uniffi.misavo;

namespace Misavo;

/// Edits a structured workout as plain strings, so a field can be mid-typing. On save every
/// field is parsed; if any will not parse, nothing is saved.
internal sealed class DraftPlan
{
    public string Name = "New workout";
    public PlanSport Sport;
    /// Written to the plan as hideClock.
    public bool HideClock;
    /// <summary>
    /// Initial steps are the bike starters; Starting builds a new list of new steps on every call,
    /// so each draft owns its own step objects.
    /// </summary>
    public List<DraftEntry> Entries = Starting(PlanSport.Bike);

    /// <summary>
    /// Run gets two steps with a pace; any other sport gets the bike starters, whose warmup ramps
    /// from 120 to 180 watts.
    /// </summary>
    public static List<DraftEntry> Starting(PlanSport sport)
    {
        if (sport == PlanSport.Run)
            return new List<DraftEntry>
            {
                new(new DraftStep { Name = "Main", Duration = "25:00", Pace = "9:30" }),
                new(new DraftStep { Name = "Cooldown", Duration = "5:00", Pace = "11:30" }),
            };
        return new List<DraftEntry>
        {
            new(new DraftStep
            {
                Name = "Warmup", Duration = "10:00", Watts = "120", ToWatts = "180", Ramp = true,
            }),
            new(new DraftStep { Name = "Main", Duration = "20:00", Watts = "200" }),
            new(new DraftStep { Name = "Cooldown", Duration = "5:00", Watts = "110" }),
        };
    }

    public void SwitchSport(PlanSport next)
    {
        // Same sport: there is nothing to rewrite.
        if (next == Sport) return;

        // Content compares field text, not references, so steps that equal the current sport's
        // starters count as untouched even though they are different objects.
        if (Content(Entries) == Content(Starting(Sport)))
        {
            // Untouched starter steps are replaced by the new sport's starter steps.
            Entries = Starting(next);
            return;
        }

        // This covers ramped steps in blocks and in single entries alike; the filter reads only
        // Ramp, which the loop does not change.
        var ramps = Entries.SelectMany(e => e.Steps).Where(s => s.Ramp);
        foreach (var step in ramps)
        {
            // A ramp with no end for the new sport starts out ending where it begins.
            if (next == PlanSport.Run && step.ToPace.Trim().Length == 0) step.ToPace = step.Pace;
            if (next == PlanSport.Bike && step.ToWatts.Trim().Length == 0) step.ToWatts = step.Watts;
        }
        // Bike lengths are times, so each step whose length is in miles is turned back into a time
        // through its pace; switching to run leaves lengths as they are.
        if (next == PlanSport.Bike)
        {
            foreach (var step in Entries.SelectMany(e => e.Steps).Where(s => s.Miles))
                step.ToggleMiles();
        }
        Sport = next;
    }

    /// <summary>
    /// Fingerprint of all entries: a block's repeat count, or "-" for a single step, then each
    /// step's fields joined by commas, with steps split by ";" and entries by "|". Two lists match
    /// only when every field matches in order.
    /// </summary>
    private static string Content(List<DraftEntry> entries) => string.Join(
        "|", entries.Select(e =>
            $"{(e.IsBlock ? e.RepeatCount : "-")}:" +
            string.Join(";", e.Steps.Select(s =>
                $"{s.Name},{s.Duration},{s.Watts},{s.ToWatts},{s.Pace},{s.ToPace},{s.Ramp},{s.Erg},{s.Miles}"))));

    // -- JSON read and write --------------------------------------------------------------

    private sealed class RawStep
    {
        /// <summary>
        /// Every property is nullable, so a missing key reads as null rather than zero; a repeat
        /// block uses Repeat and Steps, a plain step uses the rest.
        /// </summary>
        [JsonPropertyName("name")] public string? Name { get; set; }
        [JsonPropertyName("seconds")] public double? Seconds { get; set; }
        [JsonPropertyName("miles")] public double? Miles { get; set; }
        [JsonPropertyName("meters")] public double? Meters { get; set; }
        [JsonPropertyName("untilMiles")] public double? UntilMiles { get; set; }
        [JsonPropertyName("watts")] public double? Watts { get; set; }
        [JsonPropertyName("toWatts")] public double? ToWatts { get; set; }
        [JsonPropertyName("pace")] public string? Pace { get; set; }
        [JsonPropertyName("toPace")] public string? ToPace { get; set; }
        [JsonPropertyName("erg")] public bool? Erg { get; set; }
        [JsonPropertyName("repeat")] public int? Repeat { get; set; }
        [JsonPropertyName("steps")] public List<RawStep>? Steps { get; set; }
    }

    private sealed class RawPlan
    {
        /// <summary>
        /// Steps defaults to an empty list, so a plan with no steps key gives a draft with no
        /// entries; Erg is the default for steps that leave erg out.
        /// </summary>
        [JsonPropertyName("name")] public string? Name { get; set; }
        [JsonPropertyName("sport")] public string? Sport { get; set; }
        [JsonPropertyName("erg")] public bool? Erg { get; set; }
        [JsonPropertyName("hideClock")] public bool? HideClock { get; set; }
        [JsonPropertyName("steps")] public List<RawStep> Steps { get; set; } = new();
    }

    /// Write the draft as plan JSON. Throws PlanException.Invalid for a field that will
    /// not parse.
    public string Json()
    {
        // The JSON is built by hand line by line, so key order and indentation are fixed; strings
        // go through Quoted for escaping.
        var lines = new List<string>
        {
            "{",
            "  \"version\": 1,",
            $"  \"name\": {Quoted(Name.Trim())},",
            $"  \"sport\": \"{(Sport == PlanSport.Bike ? "bike" : "run")}\",",
        };
        // hideClock is written only when set; From reads a missing key as false.
        if (HideClock) lines.Add("  \"hideClock\": true,");

        lines.Add("  \"steps\": [");
        // Counts steps across all entries, so errors name a step as the user sees it; a block of
        // two followed by a single step numbers them 1, 2 and 3.
        var ordinal = 0;
        for (var e = 0; e < Entries.Count; e++)
        {
            var entry = Entries[e];
            // No comma after the last entry, since JSON does not allow one there.
            var comma = e == Entries.Count - 1 ? "" : ",";
            if (entry.IsBlock)
            {
                // NumberStyles.None refuses signs, spaces inside and decimals, so "3" passes while
                // "+3", "2.5" and "" fail, as does 0. The message uses ordinal + 1 because the
                // block's own steps are not counted yet.
                if (!int.TryParse(entry.RepeatCount.Trim(), NumberStyles.None,
                        CultureInfo.InvariantCulture, out var count) || count <= 0)
                {
                    throw new PlanException.Invalid(
                        $"Step {ordinal + 1}: repeat count must be a whole number above 0");
                }
                // Doubled braces are literal braces in an interpolated string.
                lines.Add($"    {{ \"repeat\": {count}, \"steps\": [");
                for (var i = 0; i < entry.Steps.Count; i++)
                {
                    ordinal++;
                    lines.Add("      " + StepJson(entry.Steps[i], ordinal) +
                              (i == entry.Steps.Count - 1 ? "" : ","));
                }
                lines.Add("    ]}" + comma);
            }
            else if (entry.Steps.Count > 0)
            {
                // A non-block entry writes only its first step.
                ordinal++;
                lines.Add("    " + StepJson(entry.Steps[0], ordinal) + comma);
            }
        }

        lines.Add("  ]");
        lines.Add("}");
        lines.Add("");
        return string.Join("\n", lines);
    }

    /// <summary>
    /// The length is tried as "to N" miles, then metres, then a mile unit (or a bare number in
    /// miles mode), then a time; the first that parses wins, and distances are refused for bike.
    /// For a run, "400 m" gives "meters": 400, "1.5 mi" gives "miles": 1.5 and "25:00" gives
    /// "seconds": 1500.
    /// </summary>
    private string StepJson(DraftStep step, int ordinal)
    {
        string duration;
        if (Miles.ParseUntil(step.Duration) is { } distance)
        {
            if (Sport != PlanSport.Run)
                throw new PlanException.Invalid($"Step {ordinal}: a bike step's length is a time, like 5:00");
            duration = $"\"untilMiles\": {Miles.Format(distance)}";
        }
        else if (Meters.Parse(step.Duration) is { } metres)
        {
            if (Sport != PlanSport.Run)
                throw new PlanException.Invalid($"Step {ordinal}: a bike step's length is a time, like 5:00");
            duration = $"\"meters\": {Meters.Format(metres)}";
        }
        else if ((Miles.Parse(step.Duration) ?? (step.Miles ? Miles.ParseNumber(step.Duration) : null)) is { } fixedMiles)
        {
            if (Sport != PlanSport.Run)
                throw new PlanException.Invalid($"Step {ordinal}: a bike step's length is a time, like 5:00");
            duration = $"\"miles\": {Miles.Format(fixedMiles)}";
        }
        else if (!step.Miles && Durations.Parse(step.Duration) is { } seconds)
        {
            duration = $"\"seconds\": {seconds}";
        }
        else
        {
            // Miles while running, a time while cycling: say so, and say what fits the sport.
            if (step.Miles)
                throw new PlanException.Invalid(
                    $"Step {ordinal}: \"{step.Duration}\" is not a distance like 1.5 or 0.25");
            var form = Sport == PlanSport.Run ? "5:00, 1:30:00, 1.5 mi, 400 m or to 9 mi" : "5:00 or 1:30:00";
            throw new PlanException.Invalid(
                $"Step {ordinal}: \"{step.Duration}\" is not a length like {form}");
        }

        var parts = new List<string>();
        // An empty name is left out of the object rather than written as "".
        var name = step.Name.Trim();
        if (name.Length > 0) parts.Add($"\"name\": {Quoted(name)}");
        parts.Add(duration);

        if (Sport == PlanSport.Bike)
        {
            // AllowLeadingSign accepts "+200" or "-5", but no decimal point or thousands
            // separator.
            if (!int.TryParse(step.Watts.Trim(), NumberStyles.AllowLeadingSign,
                    CultureInfo.InvariantCulture, out var watts))
            {
                throw new PlanException.Invalid($"Step {ordinal}: \"{step.Watts}\" is not a number of watts");
            }
            parts.Add($"\"watts\": {watts}");
            // ToWatts is parsed only for a ramp, so a non-ramp step's end text is ignored even
            // when it would not parse.
            if (step.Ramp)
            {
                if (!int.TryParse(step.ToWatts.Trim(), NumberStyles.AllowLeadingSign,
                        CultureInfo.InvariantCulture, out var toWatts))
                {
                    throw new PlanException.Invalid($"Step {ordinal}: the ramp needs an end in watts");
                }
                parts.Add($"\"toWatts\": {toWatts}");
            }
            // erg is written only when off; Json never writes a plan-level erg, so From gives such
            // steps the default of true.
            if (!step.Erg) parts.Add("\"erg\": false");
        }
        else
        {
            // Pace text is written trimmed but its form is not checked; a ramp adds toPace the
            // same way.
            parts.Add($"\"pace\": {Quoted(step.Pace.Trim())}");
            if (step.Ramp) parts.Add($"\"toPace\": {Quoted(step.ToPace.Trim())}");
        }

        return "{ " + string.Join(", ", parts) + " }";
    }

    /// <summary>
    /// JsonSerializer adds the surrounding quotes and escapes quotes, backslashes and control
    /// characters.
    /// </summary>
    private static string Quoted(string text) => JsonSerializer.Serialize(text);

    /// Read a written plan back into the draft. Null for text that is not a plan.
    public static DraftPlan? From(string json)
    {
        RawPlan? raw;
        try
        {
            // Malformed JSON, or a value of the wrong type, throws JsonException and gives null
            // here instead of an exception.
            raw = JsonSerializer.Deserialize<RawPlan>(json);
        }
        catch (JsonException)
        {
            return null;
        }
        // Deserialize returns null for the JSON literal null.
        if (raw == null) return null;

        bool ergDefault = raw.Erg ?? true;

        // Length is read in the reverse of StepJson's order: untilMiles, meters, miles, then
        // seconds, with missing seconds read as 0:00. For example {"seconds": 1500} gives "25:00"
        // and {"untilMiles": 9} gives "to 9 mi".
        DraftStep Row(RawStep s)
        {
            string duration;
            if (s.UntilMiles is { } dist) duration = "to " + Miles.Format(dist) + " mi";
            else if (s.Meters is { } met) duration = Meters.Format(met) + " m";
            else if (s.Miles is { } mi) duration = Miles.Format(mi);
            else duration = Durations.Format((int)(s.Seconds ?? 0));
            // Miles mode is on only for a fixed-miles step; "to" and metre lengths stay in time
            // mode and are recognised by their text. Fields the JSON leaves out keep DraftStep's
            // defaults.
            var step = new DraftStep
            {
                Name = s.Name ?? "",
                Duration = duration,
                Miles = s.Miles != null,
            };
            // The cast truncates toward zero, so 199.9 watts becomes "199".
            if (s.Watts is { } watts) step.Watts = ((int)watts).ToString(CultureInfo.InvariantCulture);
            if (s.Pace is { } pace) step.Pace = pace;
            // Either ramp end turns Ramp on; with neither, the step has an empty end and no ramp.
            if (s.ToWatts is { } toWatts)
            {
                step.ToWatts = ((int)toWatts).ToString(CultureInfo.InvariantCulture);
                step.Ramp = true;
            }
            if (s.ToPace is { } toPace)
            {
                step.ToPace = toPace;
                step.Ramp = true;
            }
            step.Erg = s.Erg ?? ergDefault;
            return step;
        }

        // An object with a repeat key becomes a block of its inner steps, with a missing steps
        // list giving an empty block; any other object is a single-step entry.
        DraftEntry Group(RawStep entry)
        {
            if (entry.Repeat is not { } count)
                return new DraftEntry(Row(entry));
            return new DraftEntry((entry.Steps ?? new()).Select(Row).ToArray())
            {
                IsBlock = true,
                RepeatCount = count.ToString(CultureInfo.InvariantCulture),
            };
        }

        // Any sport other than exactly "run", including a missing one, reads as bike.
        return new DraftPlan
        {
            Name = raw.Name ?? "",
            Sport = raw.Sport == "run" ? PlanSport.Run : PlanSport.Bike,
            HideClock = raw.HideClock == true,
            Entries = raw.Steps.Select(Group).ToList(),
        };
    }
}

/// <summary>
/// One row of the plan: a single step, or, when IsBlock is set, a repeat block whose count stays
/// text until Json parses it.
/// </summary>
internal sealed class DraftEntry
{
    public bool IsBlock;
    public string RepeatCount = "3";
    public List<DraftStep> Steps;

    public DraftEntry(params DraftStep[] steps) => Steps = steps.ToList();

    /// <summary>
    /// Each step is cloned, so editing the copy leaves the original's steps alone.
    /// </summary>
    public DraftEntry Copy() => new(Steps.Select(s => s.Copy()).ToArray())
    {
        IsBlock = IsBlock,
        RepeatCount = RepeatCount,
    };
}

/// <summary>
/// Every length and target is text as typed; Watts and ToWatts are used for bike, Pace and ToPace
/// for run, and Miles marks a length in miles rather than a time.
/// </summary>
internal sealed class DraftStep
{
    public string Name = "";
    public string Duration = "5:00";
    public string Watts = "150";
    public string ToWatts = "";
    public string Pace = "9:30";
    public string ToPace = "";
    public bool Erg = true;
    public bool Ramp;
    public bool Miles;

    /// <summary>
    /// A memberwise clone copies everything here, since every field is a string or a bool.
    /// </summary>
    public DraftStep Copy() => (DraftStep)MemberwiseClone();

    /// Switch the length's unit, rewriting what is there so it means the same stretch.
    public void ToggleMiles()
    {
        // Conversion needs a positive pace in seconds per mile. With pace "9:30" (570 s), "25:00"
        // becomes 1500 / 570 = 2.63 miles, and "2.63" turns back into round(2.63 × 570) = 1499 s,
        // "24:59".
        if (Durations.Parse(Pace) is { } paceSeconds && paceSeconds > 0)
        {
            if (Miles)
            {
                // Misavo.Miles names the static class, since Miles alone is this step's flag.
                if ((Misavo.Miles.Parse(Duration) ?? Misavo.Miles.ParseNumber(Duration)) is { } miles)
                    Duration = Durations.Format((int)Math.Round(miles * paceSeconds));
            }
            else if (Durations.Parse(Duration) is { } secs)
            {
                Duration = Misavo.Miles.Format(Math.Round((double)secs / paceSeconds, 2));
            }
        }
        // The flag flips even when there is no usable pace or length and the text stays as it was.
        Miles = !Miles;
    }
}

internal static class Durations
{
    /// <summary>
    /// Accepts M, M:SS or H:MM:SS, digits only, with a single number read as minutes; seconds, and
    /// minutes in the three-part form, must be below 60. "1:30:00" and "90" both give 5400, while
    /// "1:75", "" and signed parts give null.
    /// </summary>
    public static int? Parse(string text)
    {
        var parts = text.Trim().Split(':').Select(p =>
            int.TryParse(p, NumberStyles.None, CultureInfo.InvariantCulture, out var v) ? (int?)v : null).ToList();
        if (parts.Any(p => p is null)) return null;
        var values = parts.Select(p => p!.Value).ToArray();
        return values.Length switch
        {
            1 => values[0] * 60,
            2 when values[1] < 60 => values[0] * 60 + values[1],
            3 when values[1] < 60 && values[2] < 60 => values[0] * 3600 + values[1] * 60 + values[2],
            _ => null,
        };
    }

    /// <summary>
    /// Hours appear only when nonzero, and minutes are then padded to two digits: 5400 gives
    /// "1:30:00", and 90 gives "1:30".
    /// </summary>
    public static string Format(int seconds)
    {
        var hours = seconds / 3600;
        var minutes = seconds % 3600 / 60;
        var secs = seconds % 60;
        return hours > 0
            ? $"{hours}:{minutes:00}:{secs:00}"
            : $"{minutes}:{secs:00}";
    }
}

internal static class Miles
{
    public const double MetersPerMile = 1609.344;

    /// "1.5 mi" read as 1.5 miles; anything without a mile unit is nothing.
    public static double? Parse(string text)
    {
        // The text before the unit goes to ParseNumber, which trims it, so "1.5mi" and "1.5 MI"
        // both read as 1.5.
        var lower = text.Trim().ToLowerInvariant();
        foreach (var unit in new[] { "miles", "mile", "mi" })
        {
            if (lower.EndsWith(unit))
                return ParseNumber(lower[..^unit.Length]);
        }
        return null;
    }

    /// <summary>
    /// The leading "to " needs its space; the rest may carry a mile unit or be a bare number, so
    /// "to 9" and "to 9 mi" both give 9.
    /// </summary>
    public static double? ParseUntil(string text)
    {
        var lower = text.Trim().ToLowerInvariant();
        if (!lower.StartsWith("to ")) return null;
        var rest = lower[3..];
        return Parse(rest) ?? ParseNumber(rest);
    }

    /// <summary>
    /// Only a sign and a decimal point are allowed, read with the invariant culture so the
    /// separator is a dot; NaN and infinities give null.
    /// </summary>
    public static double? ParseNumber(string text) =>
        double.TryParse(text.Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
            CultureInfo.InvariantCulture, out var v) && double.IsFinite(v) ? v : null;

    /// <summary>
    /// Up to three decimals, with trailing zeros dropped: 1.5 gives "1.5" and 2.0 gives "2".
    /// </summary>
    public static string Format(double miles) =>
        miles.ToString("0.###", CultureInfo.InvariantCulture);
}

internal static class Meters
{
    /// <summary>
    /// Uses the same trailing-unit approach as Miles.Parse, so "400m" and "400 metres" both give
    /// 400.
    /// </summary>
    public static double? Parse(string text)
    {
        var lower = text.Trim().ToLowerInvariant();
        foreach (var unit in new[] { "meters", "metres", "meter", "metre", "m" })
        {
            if (lower.EndsWith(unit))
                return Miles.ParseNumber(lower[..^unit.Length]);
        }
        return null;
    }

    /// <summary>
    /// At most one decimal: 400 gives "400" and 400.5 gives "400.5".
    /// </summary>
    public static string Format(double meters) =>
        meters.ToString("0.#", CultureInfo.InvariantCulture);
}
