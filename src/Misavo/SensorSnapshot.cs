/*
 * Holds one reading as a bag of public fields with no behaviour of its own; WorkoutMode,
 * FtpEstimate and PlanStep come from the uniffi.misavo bindings.
 */
using uniffi.misavo;

namespace Misavo;

/// One reading of everything the panels show: the machine's and sensors'
/// values, the workout's state and the plan's progress.
internal sealed class SensorSnapshot
{
    public double SpeedMps;
    public double DistanceMeters;
    public bool DistanceFromMachine;
    public double CadenceRpm;
    public double PowerWatts;
    public double PowerDisplayWatts;
    public double InclinePercent;
    public double HeartRateBpm;
    /// <summary>
    /// Each number starts at zero and each flag at false, and the nullable fields start null, so a
    /// fresh snapshot reads as empty until something fills it.
    /// </summary>
    public bool HasPace;
    public bool HasIncline;
    public bool HasPower;
    public bool HasCadence;
    public bool HasDistance;
    public bool HasHeartRate;
    public bool WorkoutActive;
    public WorkoutMode? WorkoutMode;
    public double WorkoutElapsed;
    public double WorkoutEngineElapsed;
    public DateTimeOffset? WorkoutStartedAt;
    public double WorkoutLandscapeMeters;
    public bool EngineRunning;
    public bool PlanActive;
    public int PlanStepIndex;
    public int PlanStepCount;
    public double PlanTarget;
    public double? PlanNextTarget;
    public double PlanRemaining;
    public double? PlanRemainingMeters;
    public double PlanStepFraction;
    public bool PlanFinished;
    public bool PlanHideClock;
    public double PlanRemainingOverall;
    public double PlanOverallFraction;
    public FtpEstimate? FtpResult;
    /// <summary>
    /// The strings and the step array start empty rather than null, so a reader can use them on a
    /// fresh snapshot without null checks.
    /// </summary>
    public string PlanName = "";
    public string PlanStepName = "";
    public PlanStep[] PlanSteps = Array.Empty<PlanStep>();
}
