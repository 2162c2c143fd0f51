/*
 * Declares the shapes through which the app reaches the uniffi-bound objects: an error handler
 * that turns a returned error buffer into a typed exception, a byte-count-plus-pointer struct, and
 * interfaces for distance tracking, link supervision, plan-driven erg actions, power smoothing,
 * ramp-test checks, the territory game, usage logging and log output. Only method signatures are
 * declared here, so callers depend on these shapes rather than on any one implementation.
 */
namespace uniffi.misavo;

/// <summary>
/// Each error type gets its own handler, so Lift can return that exact exception type built from
/// the error buffer.
/// </summary>
internal interface CallStatusErrorHandler<E> where E : Exception
{
    E Lift(RustBuffer error_buf);
}

/// <summary>
/// Pairs a count of bytes with a native pointer to them.
/// </summary>
internal struct ForeignBytes
{
    public int length;
    public nint data;
}

internal interface IDistanceTracker
{
    void EndWorkout();
    double LinkLost(bool workoutActive);
    void StartWorkout();
    DistanceReading Track(double now, double speedMps, double? machineMeters);
}

internal interface ILinkSupervisor
{
    void Cancel(string id);
    double? ConnectFailed(string id, double now);
    string[] Expired(double now);
    bool IsWaiting(string id);
    bool LinkLost(string id, bool dropped, bool workoutActive, double now);
    double? LinkUp(string id, double now);
    bool TakeResumeManualErg();
    void TrainerLost(bool dropped, bool workoutActive, bool ergEngaged, bool planRunning);
    bool WorkoutShouldEnd(uint liveLinks);
    void WorkoutStopped();
}

internal interface IPlanErgDriver
{
    ErgAction Action(PlanCursor cursor, PlanSport sport, bool engineRunning, bool? manualOverride, double now);
    int AdjustOffset(int delta);
    bool IsHolding();
    int Offset();
    ErgAction Release(string reason);
    void ResetOffset();
}

internal interface IPowerSmoother
{
    void Add(double now, double watts);
    void Reset();
    double Watts(double now);
}

internal interface IRampTestWatch
{
    bool Update(double now, PlanCursor cursor, double? powerWatts);
}

internal interface ITerritoryGame
{
    /// <summary>
    /// Load takes a byte array, the same type Snapshot returns.
    /// </summary>
    void Load(byte[] snapshot);
    byte[] Snapshot();
    TerritoryFrame Step(TerritoryInput input);
}

internal interface IUsageLog
{
    void Clear();
    void ErgWritten();
    void GearingWritten();
    void LandscapeMinute(uint frames, uint over20ms, uint over33ms);
    void Launched();
    void MergeJson(string json);
    void Onboarding(string furthest, bool finished);
    void Overlay(bool on);
    void PanelOpen(UsagePanel panel, double seconds);
    string? PendingJson(UsageContext context);
    void Problem(string target, bool error);
    void PushResult(bool ok, string code, double? seconds);
    void Updated(string from, string to, bool ok);
    void WorkoutEnded(WorkoutMode mode, bool plan, bool stepChime, double seconds);
    void WorkoutOutcome(UsageOutcome outcome);
    void WorkoutStarted();
}

internal interface LogSink
{
    void Log(LogLevel level, string target, string message);
}
