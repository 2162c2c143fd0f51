/*
 * Wraps two Rust-side objects behind C# classes that hold an opaque ulong handle and forward each
 * method across the FFI boundary, plus a small two-field record that is serialized into a byte
 * buffer. Every method goes through CallWithPointer, which raises a shared call counter, hands
 * Rust a cloned Arc pointer and lowers the counter afterward. Whichever of Destroy or the last
 * in-flight call brings the counter to zero frees the Rust value. Arguments are lowered and
 * results lifted by FfiConverter singletons, and the converter classes let these handles and the
 * record travel inside other FFI values as big-endian data.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Threading;
namespace uniffi.misavo;

using System.Runtime.CompilerServices;
/// <summary>
/// Contract implemented by WorkoutPlan, where every member is answered by the Rust object behind
/// the handle.
/// </summary>
internal interface IWorkoutPlan
{

    void Begin(double engineSeconds, double distanceMeters);

    PlanCursor Cursor(double engineSeconds, double distanceMeters);

    FtpTest? FtpTest();

    bool HideClock();

    string Name();

    PlanSport Sport();

    PlanStep[] Steps();

    double TotalDuration();

    bool UsesErg();
}

/// <summary>
/// Owns one Rust Arc reference through pointer; all state lives on the Rust side, and the C# object
/// only tracks lifetime through the counter and the destroyed flag.
/// </summary>
internal class WorkoutPlan: IWorkoutPlan, IDisposable
{
    /// <summary>
    /// Raw Arc::into_raw handle. It is never passed to method calls directly; each call receives a
    /// fresh clone from CloneRustArcPtr.
    /// </summary>
    protected ulong pointer;
    /// <summary>
    /// 0 until the first Destroy, then 1, so that the wrapper's own reference is released only
    /// once.
    /// </summary>
    private int _wasDestroyed = 0;
    /// <summary>
    /// Starts at 1 for the wrapper's own reference, and each in-flight call adds 1. For example, a
    /// call in progress makes it 2, Destroy drops it to 1 without freeing, and the call's finally
    /// block drops it to 0 and frees.
    /// </summary>
    private long _callCounter = 1;

    public WorkoutPlan(ulong pointer)
    {
        this.pointer = pointer;
    }

    /// <summary>
    /// Runs only if Dispose was not called, because Dispose suppresses finalization. It goes
    /// through the same once-only Destroy path.
    /// </summary>
    ~WorkoutPlan()
    {
        Destroy();
    }

    // Wraps a call to a Rust function that takes the Arc::into_raw() pointer as
    // its first argument.  Pass a delegate that takes this pointer as an argument.
    internal void CallWithPointer(Action<ulong> action)
    {
        IncrementCallCounter();
        try {
            action(CloneRustArcPtr());
        } finally {
            DecrementCallCounter();
        }
    }

    /// <summary>
    /// Value-returning twin of the Action overload, with the same counter bracket. The counter is
    /// lowered in finally, so an exception from func or from the clone still releases the call
    /// slot.
    /// </summary>
    internal T CallWithPointer<T>(Func<ulong, T> func)
    {
        IncrementCallCounter();
        try {
            return func(CloneRustArcPtr());
        } finally {
            DecrementCallCounter();
        }
    }

    // Drops the C# reference directly.
    //
    // Useful if you want to free the corresponding Rust value directly and don't want to bother
    // accessing the `Dispose` method.
    //
    // Performing any operations on the Rust value after running `Destroy` will cause an exception.
    public void Destroy()
    {
        // The CompareExchange lets only the first of several Destroy or Dispose calls, including
        // the finalizer, remove the initial reference. Repeated calls would otherwise drive the
        // counter below zero or free twice.
        if (Interlocked.CompareExchange(ref _wasDestroyed, 1, 0) == 0) {
            // If calls are still running, the counter stays above zero here, and the last of them
            // frees the Rust value in DecrementCallCounter instead.
            if (Interlocked.Decrement(ref _callCounter) == 0) {
                FreeRustArcPtr();
            }
        }
    }

    public void Dispose()
    {
        Destroy();
        // The Rust value is already released or scheduled for release, so the finalizer would only
        // repeat a no-op Destroy.
        GC.SuppressFinalize(this);
    }

    private void IncrementCallCounter()
    {
        // This is based on how **read-write** locks are implemented
        long oldCount;
        // Compare-and-swap loop: read the count, validate it, then publish count+1 only if no
        // other thread changed it meanwhile, otherwise retry with the new value.
        do {
            oldCount = Interlocked.Read(ref _callCounter);

            // Zero means the initial reference was removed and the Rust value freed, so no new
            // call may start.
            if (oldCount == 0) {
                throw new ObjectDisposedException($"'{GetType().Name}' object has already been destroyed");
            }
            // Refuses to wrap the counter past long.MaxValue, which would make it negative.
            if (oldCount == long.MaxValue) {
                throw new OverflowException($"'{GetType().Name}' call counter would overflow");
            }
        } while (Interlocked.CompareExchange(ref _callCounter, oldCount + 1, oldCount) != oldCount);
    }

    private void DecrementCallCounter()
    {
        // Reaching zero means Destroy already ran and this was the last outstanding call, so this
        // thread performs the free.
        if (Interlocked.Decrement(ref _callCounter) == 0) {
            FreeRustArcPtr();
        }
    }

    /// <summary>
    /// Releases the Arc reference owned by this wrapper. It is reached only when _callCounter hits
    /// zero.
    /// </summary>
    protected void FreeRustArcPtr() {
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) =>
        {
            _UniFFILib.uniffi_misavo_fn_free_workoutplan(this.pointer, ref status);
        });
    }

    /// <summary>
    /// Asks Rust for another strong reference to the same value, so the pointer handed to a method
    /// call is independent of this wrapper's own reference.
    /// </summary>
    protected ulong CloneRustArcPtr() {
        return _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) =>
        {
            return _UniFFILib.uniffi_misavo_fn_clone_workoutplan(this.pointer, ref status);
        });
    }

    /// <summary>
    /// Passes both doubles to the Rust method. No result comes back, and Rust errors go through
    /// plain RustCall, not a typed error converter.
    /// </summary>
    public void Begin(double engineSeconds, double distanceMeters) {
        CallWithPointer(thisPtr => {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            {
                _UniFFILib.uniffi_misavo_fn_method_workoutplan_begin(thisPtr,
                    FfiConverterDouble.INSTANCE.Lower(engineSeconds),
                    FfiConverterDouble.INSTANCE.Lower(distanceMeters), ref _status);
            });
        });
    }

    /// <summary>
    /// The Rust result is lifted into a PlanCursor before CallWithPointer returns, so conversion
    /// happens while the call slot is still held.
    /// </summary>
    public PlanCursor Cursor(double engineSeconds, double distanceMeters) {
        return CallWithPointer(thisPtr => {
            return FfiConverterTypePlanCursor.INSTANCE.Lift(
                _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
                {
                    return _UniFFILib.uniffi_misavo_fn_method_workoutplan_cursor(thisPtr,
                        FfiConverterDouble.INSTANCE.Lower(engineSeconds),
                        FfiConverterDouble.INSTANCE.Lower(distanceMeters), ref _status);
                }));
        });
    }

    /// <summary>
    /// Lifts through the optional converter, so an absent Rust value arrives as null.
    /// </summary>
    public FtpTest? FtpTest() {
        return CallWithPointer(thisPtr => {
            return FfiConverterOptionalTypeFtpTest.INSTANCE.Lift(
                _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
                {
                    return _UniFFILib.uniffi_misavo_fn_method_workoutplan_ftp_test(thisPtr, ref _status);
                }));
        });
    }

    public bool HideClock() {
        return CallWithPointer(thisPtr => {
            return FfiConverterBoolean.INSTANCE.Lift(
                _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
                {
                    return _UniFFILib.uniffi_misavo_fn_method_workoutplan_hide_clock(thisPtr, ref _status);
                }));
        });
    }

    public string Name() {
        return CallWithPointer(thisPtr => {
            return FfiConverterString.INSTANCE.Lift(
                _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
                {
                    return _UniFFILib.uniffi_misavo_fn_method_workoutplan_name(thisPtr, ref _status);
                }));
        });
    }

    public PlanSport Sport() {
        return CallWithPointer(thisPtr => {
            return FfiConverterTypePlanSport.INSTANCE.Lift(
                _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
                {
                    return _UniFFILib.uniffi_misavo_fn_method_workoutplan_sport(thisPtr, ref _status);
                }));
        });
    }

    /// <summary>
    /// The Rust return value is lifted by the sequence converter into a new C# array on each call.
    /// </summary>
    public PlanStep[] Steps() {
        return CallWithPointer(thisPtr => {
            return FfiConverterSequenceTypePlanStep.INSTANCE.Lift(
                _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
                {
                    return _UniFFILib.uniffi_misavo_fn_method_workoutplan_steps(thisPtr, ref _status);
                }));
        });
    }

    public double TotalDuration() {
        return CallWithPointer(thisPtr => {
            return FfiConverterDouble.INSTANCE.Lift(
                _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
                {
                    return _UniFFILib.uniffi_misavo_fn_method_workoutplan_total_duration(thisPtr, ref _status);
                }));
        });
    }

    public bool UsesErg() {
        return CallWithPointer(thisPtr => {
            return FfiConverterBoolean.INSTANCE.Lift(
                _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
                {
                    return _UniFFILib.uniffi_misavo_fn_method_workoutplan_uses_erg(thisPtr, ref _status);
                }));
        });
    }

    /// <summary>
    /// Static factory: the Rust constructor's returned handle becomes a new wrapper whose counter
    /// starts at 1. Unlike the instance methods, it uses RustCallWithError with the PlanError
    /// converter, so a failure reported by Rust surfaces as that typed error and no wrapper is
    /// created.
    /// </summary>
    public static WorkoutPlan FromJson(string json, string? fallbackName) {
        return new WorkoutPlan(_UniffiHelpers.RustCallWithError(FfiConverterTypePlanError.INSTANCE,
        (ref UniffiRustCallStatus _status) =>
        {
            return _UniFFILib.uniffi_misavo_fn_constructor_workoutplan_from_json(
                FfiConverterString.INSTANCE.Lower(json),
                FfiConverterOptionalString.INSTANCE.Lower(fallbackName), ref _status);
        }));
    }

    /// <summary>
    /// Same construction path as FromJson, with an extra optional double lowered as an optional, so
    /// null is encoded as absent.
    /// </summary>
    public static WorkoutPlan FromZwo(string xml, string? fallbackName, double? ftpWatts) {
        return new WorkoutPlan(_UniffiHelpers.RustCallWithError(FfiConverterTypePlanError.INSTANCE,
        (ref UniffiRustCallStatus _status) =>
        {
            return _UniFFILib.uniffi_misavo_fn_constructor_workoutplan_from_zwo(
                FfiConverterString.INSTANCE.Lower(xml),
                FfiConverterOptionalString.INSTANCE.Lower(fallbackName),
                FfiConverterOptionalDouble.INSTANCE.Lower(ftpWatts), ref _status);
        }));
    }


}

/// <summary>
/// Marshals a WorkoutPlan as its 8-byte handle, for use when a plan appears as an argument, result
/// or field of another FFI value.
/// </summary>
class FfiConverterTypeWorkoutPlan: FfiConverter<WorkoutPlan, ulong> {
    public FfiConverterTypeWorkoutPlan() {}
    public static FfiConverterTypeWorkoutPlan INSTANCE = new FfiConverterTypeWorkoutPlan();
    /// <summary>
    /// Returns a cloned Arc pointer obtained inside the counter bracket, so the value passed on
    /// carries its own reference and the C# wrapper keeps its own.
    /// </summary>
    public override ulong Lower(WorkoutPlan value) {
        return value.CallWithPointer(thisPtr => {
            return thisPtr;
        });
    }

    /// <summary>
    /// Takes ownership of the incoming pointer; the new wrapper frees it on Destroy or
    /// finalization.
    /// </summary>
    public override WorkoutPlan Lift(ulong value) {
        return new WorkoutPlan(value);
    }

    public override WorkoutPlan Read(BigEndianStream stream) {
        return Lift(stream.ReadULong());
    }

    /// <summary>
    /// Always 8, the size of the ulong handle written by Write.
    /// </summary>
    public override int AllocationSize(WorkoutPlan value) {
        return 8;
    }

    public override void Write(WorkoutPlan value, BigEndianStream stream) {
        stream.WriteULong(Lower(value));
    }
}



/// <summary>
/// Contract implemented by WorkoutRecording, where every member is answered by the Rust object
/// behind the handle.
/// </summary>
internal interface IWorkoutRecording
{

    void Append(SampleInput input);

    FtpEstimate? FtpEstimate();

    bool IsEmpty();

    WorkoutMode Mode();

    WorkoutPushPayload Payload();

    void SetFtpTest(FtpTest? test);

    void SetNote(string note);

    string Tcx();
}

/// <summary>
/// Same handle and counter scheme as WorkoutPlan, applied to the Rust recording object; its
/// mutating methods change Rust-side state only.
/// </summary>
internal class WorkoutRecording: IWorkoutRecording, IDisposable
{
    protected ulong pointer;
    private int _wasDestroyed = 0;
    /// <summary>
    /// Starts at 1 for the wrapper's own reference, and each in-flight call adds 1; reaching 0
    /// frees the Rust value.
    /// </summary>
    private long _callCounter = 1;

    public WorkoutRecording(ulong pointer)
    {
        this.pointer = pointer;
    }

    ~WorkoutRecording()
    {
        Destroy();
    }

    // Wraps a call to a Rust function that takes the Arc::into_raw() pointer as
    // its first argument.  Pass a delegate that takes this pointer as an argument.
    internal void CallWithPointer(Action<ulong> action)
    {
        IncrementCallCounter();
        try {
            action(CloneRustArcPtr());
        } finally {
            DecrementCallCounter();
        }
    }

    internal T CallWithPointer<T>(Func<ulong, T> func)
    {
        IncrementCallCounter();
        try {
            return func(CloneRustArcPtr());
        } finally {
            DecrementCallCounter();
        }
    }

    // Drops the C# reference directly.
    //
    // Useful if you want to free the corresponding Rust value directly and don't want to bother
    // accessing the `Dispose` method.
    //
    // Performing any operations on the Rust value after running `Destroy` will cause an exception.
    public void Destroy()
    {
        // The first Destroy wins the flag and removes the initial reference; later calls do
        // nothing.
        if (Interlocked.CompareExchange(ref _wasDestroyed, 1, 0) == 0) {
            if (Interlocked.Decrement(ref _callCounter) == 0) {
                FreeRustArcPtr();
            }
        }
    }

    public void Dispose()
    {
        Destroy();
        GC.SuppressFinalize(this);
    }

    private void IncrementCallCounter()
    {
        // This is based on how **read-write** locks are implemented
        long oldCount;
        do {
            // Same retry loop as in WorkoutPlan: zero means already freed, and long.MaxValue would
            // overflow.
            oldCount = Interlocked.Read(ref _callCounter);

            if (oldCount == 0) {
                throw new ObjectDisposedException($"'{GetType().Name}' object has already been destroyed");
            }
            if (oldCount == long.MaxValue) {
                throw new OverflowException($"'{GetType().Name}' call counter would overflow");
            }
        } while (Interlocked.CompareExchange(ref _callCounter, oldCount + 1, oldCount) != oldCount);
    }

    private void DecrementCallCounter()
    {
        if (Interlocked.Decrement(ref _callCounter) == 0) {
            FreeRustArcPtr();
        }
    }

    protected void FreeRustArcPtr() {
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) =>
        {
            _UniFFILib.uniffi_misavo_fn_free_workoutrecording(this.pointer, ref status);
        });
    }

    protected ulong CloneRustArcPtr() {
        return _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) =>
        {
            return _UniFFILib.uniffi_misavo_fn_clone_workoutrecording(this.pointer, ref status);
        });
    }

    /// <summary>
    /// SampleInput is lowered by its converter before crossing; nothing is returned.
    /// </summary>
    public void Append(SampleInput input) {
        CallWithPointer(thisPtr => {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            {
                _UniFFILib.uniffi_misavo_fn_method_workoutrecording_append(thisPtr,
                    FfiConverterTypeSampleInput.INSTANCE.Lower(input), ref _status);
            });
        });
    }

    public FtpEstimate? FtpEstimate() {
        return CallWithPointer(thisPtr => {
            return FfiConverterOptionalTypeFtpEstimate.INSTANCE.Lift(
                _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
                {
                    return _UniFFILib.uniffi_misavo_fn_method_workoutrecording_ftp_estimate(thisPtr, ref _status);
                }));
        });
    }

    public bool IsEmpty() {
        return CallWithPointer(thisPtr => {
            return FfiConverterBoolean.INSTANCE.Lift(
                _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
                {
                    return _UniFFILib.uniffi_misavo_fn_method_workoutrecording_is_empty(thisPtr, ref _status);
                }));
        });
    }

    public WorkoutMode Mode() {
        return CallWithPointer(thisPtr => {
            return FfiConverterTypeWorkoutMode.INSTANCE.Lift(
                _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
                {
                    return _UniFFILib.uniffi_misavo_fn_method_workoutrecording_mode(thisPtr, ref _status);
                }));
        });
    }

    public WorkoutPushPayload Payload() {
        return CallWithPointer(thisPtr => {
            return FfiConverterTypeWorkoutPushPayload.INSTANCE.Lift(
                _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
                {
                    return _UniFFILib.uniffi_misavo_fn_method_workoutrecording_payload(thisPtr, ref _status);
                }));
        });
    }

    /// <summary>
    /// Passing null lowers to an absent optional on the Rust side.
    /// </summary>
    public void SetFtpTest(FtpTest? test) {
        CallWithPointer(thisPtr => {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            {
                _UniFFILib.uniffi_misavo_fn_method_workoutrecording_set_ftp_test(thisPtr,
                    FfiConverterOptionalTypeFtpTest.INSTANCE.Lower(test), ref _status);
            });
        });
    }

    public void SetNote(string note) {
        CallWithPointer(thisPtr => {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            {
                _UniFFILib.uniffi_misavo_fn_method_workoutrecording_set_note(thisPtr,
                    FfiConverterString.INSTANCE.Lower(note), ref _status);
            });
        });
    }

    public string Tcx() {
        return CallWithPointer(thisPtr => {
            return FfiConverterString.INSTANCE.Lift(
                _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
                {
                    return _UniFFILib.uniffi_misavo_fn_method_workoutrecording_tcx(thisPtr, ref _status);
                }));
        });
    }

    /// <summary>
    /// Calls the Rust constructor first, then chains to the pointer constructor with the returned
    /// handle. This constructor has no typed error converter, unlike the plan factories.
    /// </summary>
    public WorkoutRecording(WorkoutMode mode, double startedAt, int utcOffsetSeconds, string workoutId): this(_UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        {
            return _UniFFILib.uniffi_misavo_fn_constructor_workoutrecording_new(
                FfiConverterTypeWorkoutMode.INSTANCE.Lower(mode),
                FfiConverterDouble.INSTANCE.Lower(startedAt),
                FfiConverterInt32.INSTANCE.Lower(utcOffsetSeconds),
                FfiConverterString.INSTANCE.Lower(workoutId), ref _status);
        })) {
    }


}

/// <summary>
/// Marshals a WorkoutRecording as an 8-byte handle, mirroring the plan converter: Lower hands out a
/// cloned pointer, and Lift wraps and owns the incoming one.
/// </summary>
class FfiConverterTypeWorkoutRecording: FfiConverter<WorkoutRecording, ulong> {
    public FfiConverterTypeWorkoutRecording() {}
    public static FfiConverterTypeWorkoutRecording INSTANCE = new FfiConverterTypeWorkoutRecording();
    public override ulong Lower(WorkoutRecording value) {
        return value.CallWithPointer(thisPtr => {
            return thisPtr;
        });
    }

    public override WorkoutRecording Lift(ulong value) {
        return new WorkoutRecording(value);
    }

    public override WorkoutRecording Read(BigEndianStream stream) {
        return Lift(stream.ReadULong());
    }

    public override int AllocationSize(WorkoutRecording value) {
        return 8;
    }

    public override void Write(WorkoutRecording value, BigEndianStream stream) {
        stream.WriteULong(Lower(value));
    }
}
/// <summary>
/// Value-equality record with a byte and an optional double; the members written out here give it
/// record semantics.
/// </summary>
internal record CadenceData: IEquatable<CadenceData>
{
    public CadenceData(byte Flags, double? CadenceRpm)
    {
        this.Flags = Flags;
        this.CadenceRpm = CadenceRpm;
    }

    /// <summary>
    /// Included in equality and hashing, so an instance of a derived record never equals a plain
    /// CadenceData with the same fields.
    /// </summary>
    protected virtual Type EqualityContract
    {
        get
        {
            return typeof(CadenceData);
        }
    }
    public byte Flags { get; init; }
    public double? CadenceRpm { get; init; }
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("CadenceData");
        sb.Append(" { ");
        // PrintMembers always returns true here, so the output has the form "CadenceData { Flags =
        // 3, CadenceRpm = 90 }".
        if (PrintMembers(sb))
        {
            sb.Append(" ");
        }

        sb.Append('}');
        return sb.ToString();
    }

    protected virtual bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException instead of overflowing the stack if printing
        // recurses too deeply.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("Flags = ");
        builder.Append(Flags.ToString());
        builder.Append(", CadenceRpm = ");
        // A null CadenceRpm prints as an empty string, giving "CadenceRpm = " with nothing after
        // it.
        builder.Append(CadenceRpm.ToString());
        return true;
    }
    public override int GetHashCode()
    {
        // Combines the type and both fields with the multiplier -1521134295, so records that are
        // equal under Equals get equal hashes.
        return ((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<byte>.Default.GetHashCode(Flags)) * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(CadenceRpm));
    }

    public virtual bool Equals(CadenceData? other)
    {
        // Equal when it is the same reference, or when the other is non-null, of the same
        // EqualityContract type, and has matching Flags and CadenceRpm; two null CadenceRpm values
        // count as equal.
        return ReferenceEquals(this, other) || (!(other is null)) && (EqualityContract == other.EqualityContract) && EqualityComparer<byte>.Default.Equals(Flags, other.Flags) && EqualityComparer<double?>.Default.Equals(CadenceRpm, other.CadenceRpm);
    }

    /// <summary>
    /// Copy constructor used by with-expressions.
    /// </summary>
    protected CadenceData(CadenceData original)
    {
        this.Flags = original.Flags;
        this.CadenceRpm = original.CadenceRpm;
    }

    public void Deconstruct(out byte Flags, out double? CadenceRpm)
    {
        Flags = this.Flags;
        CadenceRpm = this.CadenceRpm;
    }

}

/// <summary>
/// Serializes CadenceData into a RustBuffer as the byte followed by the optional double.
/// </summary>
class FfiConverterTypeCadenceData: FfiConverterRustBuffer<CadenceData> {
    public FfiConverterTypeCadenceData() {}
    public static FfiConverterTypeCadenceData INSTANCE = new FfiConverterTypeCadenceData();

    public override CadenceData Read(BigEndianStream stream) {
        // The read order must match Write: first the byte, then the optional double. Swapping
        // either side would misalign every later field in the buffer.
        return new CadenceData(FfiConverterUInt8.INSTANCE.Read(stream), FfiConverterOptionalDouble.INSTANCE.Read(stream));
    }

    public override int AllocationSize(CadenceData value) {
        // The byte for Flags plus whatever the optional converter reports for CadenceRpm, so the
        // size changes depending on whether the value is present.
        return FfiConverterUInt8.INSTANCE.AllocationSize(value.Flags) + FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.CadenceRpm);
    }

    public override void Write(CadenceData value, BigEndianStream stream) {
        FfiConverterUInt8.INSTANCE.Write(value.Flags, stream);
        FfiConverterOptionalDouble.INSTANCE.Write(value.CadenceRpm, stream);
    }
}
