using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using uniffi.misavo;

namespace Misavo;

/// <summary>What the erg panel needs to show and do.</summary>
/// <param name="Available">Whether the trainer offers an erg mode at all.</param>
/// <param name="Gear">The virtual gear shown while erg mode is off; <c>null</c> when there is
/// none to show.</param>
/// <param name="OnShift">Steps the virtual gear.</param>
internal sealed record ErgReadout(
    bool Available, bool Engaged, int TargetWatts, bool Manual, int Offset,
    Action OnToggle, Action<int> OnAdjust, int? Gear = null, Action<int>? OnShift = null);

/// <summary>Whether distances are shown in kilometres or miles, and how to change that.</summary>
/// <param name="Km">Kilometres, else miles.</param>
internal sealed record DistanceUnits(bool Km, Action<bool> SetKm);

/// <summary>The "sound on workout step change" choice the plan panel toggles.</summary>
internal sealed record StepSound(bool On, Action Toggle);

/// <summary>Which panels exist, and the name, glyph, accent and numbers each one shows.</summary>
internal static class PanelContents
{
    /// <summary>The accent colour of each panel; the house blue when nothing else applies.</summary>
    public static Color Tint(this PanelId id) => id switch
    {
        PanelId.Pace => Theme.Cyan,
        PanelId.Mileage => Theme.Violet,
        PanelId.Incline => Theme.Amber,
        PanelId.Power => Theme.Hex(0xFF9B2E),
        PanelId.Cadence => Theme.Magenta,
        PanelId.HeartRate => Theme.Red,
        PanelId.Workout => Theme.Lime,
        PanelId.Engine => Theme.Hex(0x2FE0C8),
        PanelId.Plan => Theme.Amber,
        PanelId.Ftp => Theme.Lime,
        _ => Theme.Hex(0x5C6BFF),
    };

    /// <summary>The word on the tile.</summary>
    public static string Name(this PanelId id) => id switch
    {
        PanelId.Pace => "Pace",
        PanelId.Mileage => "Distance",
        PanelId.Incline => "Incline",
        PanelId.Power => "Power",
        PanelId.Cadence => "Cadence",
        PanelId.HeartRate => "Heart rate",
        PanelId.Workout => "Elapsed",
        PanelId.Engine => "Engine",
        PanelId.Plan => "Plan",
        PanelId.Erg => "Erg",
        _ => "FTP",
    };

    /// <summary>One glyph per panel, inline in the tile's label rather than a separate
    /// icon column.</summary>
    public static string Glyph(this PanelId id) => id switch
    {
        PanelId.Pace => "»",
        PanelId.Mileage => "▤",
        PanelId.Incline => "◤",
        PanelId.Power => "≡",
        PanelId.Cadence => "◍",
        PanelId.HeartRate => "♥",
        PanelId.Workout => "★",
        PanelId.Engine => "◷",
        PanelId.Plan => "▦",
        PanelId.Ftp => "▲",
        _ => "◈",
    };

    /// <summary>Speed in metres per second as pace per mile, mm:ss.</summary>
    public static string PacePerMile(double speedMps)
    {
        // Zero or negative speed would divide into an infinite or negative pace, so it shows a
        // dash instead.
        if (speedMps <= 0) return "—";
        // Seconds per mile is metres per mile over metres per second, rounded to whole seconds;
        // 3.0 m/s gives 1609.344 / 3.0 ≈ 536 s, shown as 08:56.
        var secondsPerMile = (int)Math.Round(Miles.MetersPerMile / speedMps);
        return $"{secondsPerMile / 60:00}:{secondsPerMile % 60:00}";
    }

    /// <summary>Workout time as 1:02:03 once it passes an hour; mm:ss below it.</summary>
    public static string Elapsed(double interval)
    {
        // Truncates toward zero, so 59.9 s shows as 00:59, not a rounded 01:00.
        var whole = (int)interval;
        var h = whole / 3600;
        var m = (whole % 3600) / 60;
        var s = whole % 60;
        // The hours field is not padded and is not capped, so 25 hours shows as 25:00:00.
        return h > 0 ? $"{h}:{m:00}:{s:00}" : $"{m:00}:{s:00}";
    }

    /// <summary>Builds what a tile shows from the current sensor picture — or <c>null</c>, which
    /// leaves the tile empty rather than inventing a number, when there is nothing to show.
    /// </summary>
    public static PanelContent? Content(
        PanelId id, SensorSnapshot s, ErgReadout erg, DistanceUnits units, StepSound sound,
        ClockPeek peek)
    {
        // The plan clock is hidden only while a plan that asks for it is still running and the
        // peek is not held; a finished plan or a held peek always shows it.
        var hidden = s.PlanActive && s.PlanHideClock && !s.PlanFinished && !peek.Held;
        switch (id)
        {
            case PanelId.Pace:
                if (!s.HasPace) return null;
                return new PanelContent("Pace", PacePerMile(s.SpeedMps)) { Unit = "/mi" };
            case PanelId.Mileage:
                // A running workout keeps the distance tile even before any distance reading
                // arrives, so it can show a value calculated from pace.
                if (!s.HasDistance && !(s.WorkoutActive && s.WorkoutMode == WorkoutMode.Running)) return null;
                {
                    // Metres per kilometre or per mile; 5000 m shows as 5.00 km or 3.11 mi.
                    var value = s.DistanceMeters / (units.Km ? 1000.0 : Miles.MetersPerMile);
                    // The segments switch the spelling between miles and kilometres.
                    return new PanelContent("Distance", value.ToString("0.00"))
                    {
                        Unit = units.Km ? "km" : "mi",
                        Detail = s.DistanceFromMachine ? "from treadmill" : "calculated from pace",
                        Segments = new PanelSegments(new[] { "MI", "KM" }, units.Km ? 1 : 0,
                            index => units.SetKm(index == 1)),
                    };
                }
            case PanelId.Incline:
                if (!s.HasIncline) return null;
                return new PanelContent("Incline", s.InclinePercent.ToString("0.0")) { Unit = "%" };
            case PanelId.Power:
                if (!s.HasPower) return null;
                return new PanelContent("Power · 3s", s.PowerDisplayWatts.ToString("0")) { Unit = "W" };
            case PanelId.Cadence:
                if (!s.HasCadence) return null;
                return new PanelContent("Cadence", s.CadenceRpm.ToString("0")) { Unit = "rpm" };
            case PanelId.HeartRate:
                if (!s.HasHeartRate) return null;
                return new PanelContent("Heart rate", s.HeartRateBpm.ToString("0")) { Unit = "bpm" };
            case PanelId.Workout:
                if (!s.WorkoutActive) return null;
                {
                    var workoutClock = Elapsed(s.WorkoutElapsed);
                    if (!s.PlanActive)
                        return new PanelContent("Elapsed", workoutClock)
                        {
                            Detail = Elapsed(s.WorkoutEngineElapsed) + " working",
                        };
                    // Where in the plan, not only how long overall.
                    var position = $"{s.PlanStepIndex + 1}/{s.PlanStepCount}";
                    if (s.PlanFinished)
                        return new PanelContent("Elapsed", workoutClock) { Detail = $"plan done · {position}", Progress = 1 };
                    // With the clock hidden, the overall remaining time and progress are left out
                    // too, so neither gives the step timing away.
                    if (hidden)
                        return new PanelContent("Elapsed", workoutClock) { Detail = $"step {position} · clock hidden" };
                    return new PanelContent("Elapsed", workoutClock)
                    {
                        Detail = $"step {position} · {Elapsed(s.PlanRemainingOverall)} left overall",
                        Progress = s.PlanOverallFraction,
                        Clock = PlanStepClock(s),
                    };
                }
            case PanelId.Engine:
                // Unlike the other tiles this one has no Has flag to check; it shows whenever a
                // workout runs, and the unit tells whether the engine is live or holding.
                return s.WorkoutActive ? new PanelContent("Engine", Elapsed(s.WorkoutEngineElapsed)) { Unit = s.EngineRunning ? "live" : "hold" } : null;
            case PanelId.Plan:
            {
                // The current step, its target and what comes next; nothing without a plan
                // running in a mode the plan can steer.
                if (!s.WorkoutActive || !s.PlanActive
                    || s.WorkoutMode is not { } mode || mode == WorkoutMode.MockSwim)
                    return null;
                var position = $"{s.PlanStepIndex + 1}/{s.PlanStepCount}";
                static string Target(double value, WorkoutMode mode) => mode == WorkoutMode.Biking
                    ? $"{Math.Round(value)} W"
                    : PacePerMile(value) + " /mi";
                // Guards against a step index past the end of the step list, such as the step
                // after the last, which counts as not open.
                bool OpenStep(int index) => index < s.PlanSteps.Length && s.PlanSteps[index].Open;
                var queue = PlanStepsSection(s, mode);
                // Selected index -1 leaves the single SOUND segment unselected while sound is off.
                var sounds = new PanelSegments(new[] { "SOUND" }, sound.On ? 0 : -1, _ => sound.Toggle());

                if (s.PlanFinished)
                    return new PanelContent("Plan · done", "DONE")
                    {
                        Detail = s.PlanName,
                        Progress = 1,
                        Segments = sounds,
                        Sections = queue,
                    };

                var stepName = s.PlanStepName.Length == 0 ? "Step" : s.PlanStepName;
                var open = OpenStep(s.PlanStepIndex);
                // An open next step wins over a known next target; with neither, the current step
                // is treated as the last.
                var next = OpenStep(s.PlanStepIndex + 1) ? "next by feel"
                    : s.PlanNextTarget is { } after ? "next " + Target(after, mode)
                    : "last step";
                return new PanelContent(stepName + " · " + position,
                    open ? "FEEL" : mode == WorkoutMode.Biking ? s.PlanTarget.ToString("0") : PacePerMile(s.PlanTarget))
                {
                    Unit = open ? "" : mode == WorkoutMode.Biking ? "W" : "/mi",
                    Detail = next,
                    Progress = hidden ? null : s.PlanStepFraction,
                    Clock = hidden ? null : PlanStepClock(s),
                    Segments = sounds,
                    Peek = s.PlanHideClock ? peek : null,
                    Sections = queue,
                };
            }
            case PanelId.Ftp:
                if (s.FtpResult is not { } ftp) return null;
                // Windows of a minute or more show whole minutes, truncated, so 90 s reads as 1
                // min; shorter windows show seconds.
                var window = ftp.WindowSeconds >= 60 ? $"{ftp.WindowSeconds / 60} min" : $"{ftp.WindowSeconds} s";
                // The factor is shown as a whole percentage; 0.95 becomes 95%.
                return new PanelContent("FTP", ftp.FtpWatts.ToString()) { Unit = "W", Detail = $"{Math.Round(ftp.Factor * 100)}% of {Math.Round(ftp.BestWatts)} W best {window}" };
            default: // Erg panel
                if (!erg.Available) return null;
                // During a workout the erg panel only belongs to a ride.
                if (s.WorkoutActive && s.WorkoutMode.GetValueOrDefault() != WorkoutMode.Biking) return null;
                // The gear tile only appears when erg is off and a gear is given; otherwise the
                // plain erg tile follows, which needs a running workout.
                if (!erg.Engaged && erg.Gear is { } shown)
                {
                    // Erg off shows the virtual gear instead.
                    return new PanelContent("Erg off · gear", shown.ToString())
                    {
                        Unit = $"of {MisavoMethods.VirtualGearCount()}",
                        Detail = "− / = or ride shifters",
                        // The on/off switch is only offered while a workout runs.
                        Toggle = s.WorkoutActive ? new PanelToggle(false, erg.OnToggle) : null,
                        Nudge = new PanelNudge(() => erg.OnShift(-1), () => erg.OnShift(1)),
                    };
                }
                if (!s.WorkoutActive) return null;
                return new PanelContent("Erg", erg.Engaged ? erg.TargetWatts.ToString() : "OFF")
                {
                    Unit = erg.Engaged ? "W" : "",
                    Detail = erg.Engaged && !erg.Manual
                        ? (erg.Offset == 0 ? "plan" : $"plan {erg.Offset:+0;-0} W")
                        : "",
                    Toggle = new PanelToggle(erg.Engaged, erg.OnToggle),
                    Nudge = erg.Engaged ? new PanelNudge(() => erg.OnAdjust(-5), () => erg.OnAdjust(5)) : null,
                };
        }
    }

    /// <summary>What is left of the current step: metres or miles when the remaining distance is
    /// known, else the remaining time. The label says whether the engine holds.</summary>
    private static PanelClock PlanStepClock(SensorSnapshot s)
    {
        // A current index outside the step list falls back to miles rather than metres.
        var inMeters = s.PlanStepIndex < s.PlanSteps.Length && s.PlanSteps[s.PlanStepIndex].InMeters;
        var label = s.EngineRunning ? "step left" : "step · hold";
        // Remaining distance, when known, beats remaining time; invariant culture keeps the
        // decimal point fixed regardless of the system locale.
        var reading = s.PlanRemainingMeters is { } meters
            ? inMeters
                ? meters.ToString("0", CultureInfo.InvariantCulture) + " m"
                : (meters / Miles.MetersPerMile).ToString("0.00", CultureInfo.InvariantCulture) + " mi"
            : Elapsed(s.PlanRemaining);
        return new PanelClock(label, reading);
    }

    /// <summary>Every step of the plan, with how far or how long it runs and its target,
    /// marked done, active or still ahead. Empty for a plan without steps.</summary>
    private static PanelSection[] PlanStepsSection(SensorSnapshot s, WorkoutMode mode)
    {
        // An empty step list gives no section at all, rather than a section with no rows.
        if (s.PlanSteps.Length == 0) return Array.Empty<PanelSection>();
        var unit = mode == WorkoutMode.Biking ? "W" : "/mi";
        static string Value(double value, WorkoutMode mode) => mode == WorkoutMode.Biking
            ? Math.Round(value).ToString("0")
            : PacePerMile(value);
        static string Run(PlanStep step)
        {
            // An until-distance step shows the absolute mark to reach, always in miles; a plain
            // distance step honours its own metres flag.
            if (step.UntilMeters is { } until)
                return "to " + Miles.Format(until / Miles.MetersPerMile) + " mi";
            if (step.DistanceMeters is { } distance)
                return step.InMeters
                    ? Meters.Format(distance) + " m"
                    : Miles.Format(distance / Miles.MetersPerMile) + " mi";
            return Elapsed(step.Duration);
        }
        var rows = s.PlanSteps.Select((step, index) =>
        {
            var target = step.Open
                ? "by feel"
                : step.StartValue == step.EndValue
                    ? Value(step.StartValue, mode) + " " + unit
                    : $"{Value(step.StartValue, mode)}→{Value(step.EndValue, mode)} {unit}";
            return new PanelSectionRow(index,
                step.Name ?? $"Step {index + 1}",
                Run(step) + " · " + target,
                s.PlanFinished || index < s.PlanStepIndex ? SectionRowState.Done
                : index == s.PlanStepIndex ? SectionRowState.Current
                : SectionRowState.Plain);
        }).ToArray();
        var position = s.PlanFinished ? "done" : $"{s.PlanStepIndex + 1}/{s.PlanStepCount}";
        return new[] { new PanelSection("steps", "Steps", position, rows) };
    }
}
