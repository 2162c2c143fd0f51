/*
 * Wraps a native usage-log object reached through UniFFI in a disposable C# class. Each public
 * method lowers its arguments with the matching FfiConverter and hands them, with a handle to the
 * object, to one native function through _UniffiHelpers.RustCall; PendingJson also lifts a
 * returned optional string. A call counter decides when the native handle is freed: it starts at
 * one for the owner and rises by one for each running call. This lets Destroy, Dispose or the
 * finalizer run while calls are in flight without freeing the handle under them.
 * FfiConverterTypeUsageLog moves instances across the boundary as 8-byte handles.
 */
using System;
using System.Threading;
using uniffi.misavo;

namespace uniffi.misavo;

internal class UsageLog : IUsageLog, IDisposable
{
    /// <summary>
    /// Handle to the native object owned by this wrapper. It is freed only when _callCounter
    /// reaches zero.
    /// </summary>
    protected ulong pointer;
    /// <summary>
    /// Switched from 0 to 1 by the first Destroy, so the owner's share of the counter is released
    /// once no matter how many of Destroy, Dispose and the finalizer run.
    /// </summary>
    private int _wasDestroyed;
    /// <summary>
    /// Holds 1 for the owner plus one for each CallWithPointer in progress. Zero means the handle
    /// has been freed and no new call may start.
    /// </summary>
    private long _callCounter = 1;

    /// <summary>
    /// Adopts the given handle without cloning it, so this wrapper now owns that reference.
    /// </summary>
    public UsageLog(ulong pointer)
    {
        this.pointer = pointer;
    }

    /// <summary>
    /// Covers wrappers that are never disposed; the _wasDestroyed guard keeps this from releasing
    /// twice after Dispose.
    /// </summary>
    ~UsageLog()
    {
        Destroy();
    }

    /// <summary>
    /// Creates a fresh native object and takes ownership of the handle returned by its constructor.
    /// </summary>
    public UsageLog() :
        this(_UniffiHelpers.RustCall(_UniFFILib.uniffi_misavo_fn_constructor_usagelog_new))
    {
    }

    protected void FreeRustArcPtr()
    {
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) =>
        {
            _UniFFILib.uniffi_misavo_fn_free_usagelog(pointer, ref status);
        }
        );
    }

    /// <summary>
    /// Returns a second handle to the same native object, so a callee gets its own reference while
    /// pointer stays with this wrapper.
    /// </summary>
    protected ulong CloneRustArcPtr()
    {
        return _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) =>
        {
            return _UniFFILib.uniffi_misavo_fn_clone_usagelog(pointer, ref status);
        }
        );
    }

    public void Destroy()
    {
        // Only the first caller gets past this check. Example: the counter is 2 because a call is
        // running; Destroy drops it to 1 and frees nothing, and the running call's
        // DecrementCallCounter later reaches 0 and frees.
        if (Interlocked.CompareExchange(ref _wasDestroyed, 1, 0) == 0)
        {
            var count = Interlocked.Decrement(ref _callCounter);
            if (count == 0)
            {
                FreeRustArcPtr();
            }
        }
    }

    public void Dispose()
    {
        Destroy();
        // Destroy has already released the owner's share, so the finalizer is not needed.
        GC.SuppressFinalize(this);
    }

    private void IncrementCallCounter()
    {
        long oldCount;
        do
        {
            // Compare-and-swap loop: it rereads and retries if another thread changed the counter
            // between the read and the swap. A zero read means the handle is already freed, so the
            // call is refused rather than revived.
            oldCount = Interlocked.Read(ref _callCounter);
            if (oldCount == 0)
            {
                throw new ObjectDisposedException($"'{GetType().Name}' object has already been destroyed");
            }
            // Refuses to wrap past long.MaxValue, which would turn the counter negative and break
            // the zero test.
            if (oldCount == long.MaxValue)
            {
                throw new OverflowException($"'{GetType().Name}' call counter would overflow");
            }
        } while (Interlocked.CompareExchange(ref _callCounter, oldCount + 1, oldCount) != oldCount);
    }

    private void DecrementCallCounter()
    {
        // Frees only if this call held the last share, meaning Destroy ran while the call was in
        // flight.
        if (Interlocked.Decrement(ref _callCounter) == 0)
        {
            FreeRustArcPtr();
        }
    }

    internal void CallWithPointer(Action<ulong> action)
    {
        IncrementCallCounter();
        try
        {
            // The callee receives a cloned handle, never the stored pointer itself.
            action(CloneRustArcPtr());
        }
        finally
        {
            // Runs even if the action throws, so a failed native call cannot keep the object alive
            // forever or skip a pending free.
            DecrementCallCounter();
        }
    }

    internal T CallWithPointer<T>(Func<ulong, T> func)
    {
        IncrementCallCounter();
        try
        {
            return func(CloneRustArcPtr());
        }
        finally
        {
            DecrementCallCounter();
        }
    }

    /// <summary>
    /// Like every method down to WorkoutStarted, this wraps a single native call in CallWithPointer
    /// so the handle cannot be freed during the call.
    /// </summary>
    public void Clear()
    {
        CallWithPointer((thisPtr) =>
        {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_clear(
                thisPtr, ref _status)
            );
        }
        );
    }

    public void ErgWritten()
    {
        CallWithPointer((thisPtr) =>
        {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_erg_written(
                thisPtr, ref _status)
            );
        }
        );
    }

    public void GearingWritten()
    {
        CallWithPointer((thisPtr) =>
        {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_gearing_written(
                thisPtr, ref _status)
            );
        }
        );
    }

    public void LandscapeMinute(uint frames, uint over20ms, uint over33ms)
    {
        CallWithPointer((thisPtr) =>
        {
            // Each of the three counts is lowered separately and passed in declaration order.
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_landscape_minute(
                thisPtr, FfiConverterUInt32.INSTANCE.Lower(frames), FfiConverterUInt32.INSTANCE.Lower(over20ms), FfiConverterUInt32.INSTANCE.Lower(over33ms), ref _status)
            );
        }
        );
    }

    public void Launched()
    {
        CallWithPointer((thisPtr) =>
        {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_launched(
                thisPtr, ref _status)
            );
        }
        );
    }

    /// <summary>
    /// The JSON text is lowered as a string and passed unchanged to the native merge.
    /// </summary>
    public void MergeJson(string json)
    {
        CallWithPointer((thisPtr) =>
        {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_merge_json(
                thisPtr, FfiConverterString.INSTANCE.Lower(json), ref _status)
            );
        }
        );
    }

    public void Onboarding(string furthest, bool finished)
    {
        CallWithPointer((thisPtr) =>
        {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_onboarding(
                thisPtr, FfiConverterString.INSTANCE.Lower(furthest), FfiConverterBoolean.INSTANCE.Lower(finished), ref _status)
            );
        }
        );
    }

    public void Overlay(bool on)
    {
        CallWithPointer((thisPtr) =>
        {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_overlay(
                thisPtr, FfiConverterBoolean.INSTANCE.Lower(on), ref _status)
            );
        }
        );
    }

    public void PanelOpen(UsagePanel panel, double seconds)
    {
        CallWithPointer((thisPtr) =>
        {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_panel_open(
                thisPtr, FfiConverterTypeUsagePanel.INSTANCE.Lower(panel), FfiConverterDouble.INSTANCE.Lower(seconds), ref _status)
            );
        }
        );
    }

    public string? PendingJson(UsageContext context)
    {
        // Returns null when the native side reports no pending data; otherwise returns the lifted
        // string.
        return CallWithPointer((thisPtr) =>
        {
            return FfiConverterOptionalString.INSTANCE.Lift(_UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_pending_json(
                thisPtr, FfiConverterTypeUsageContext.INSTANCE.Lower(context), ref _status)
            ));
        }
        );
    }

    public void Problem(string target, bool error)
    {
        CallWithPointer((thisPtr) =>
        {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_problem(
                thisPtr, FfiConverterString.INSTANCE.Lower(target), FfiConverterBoolean.INSTANCE.Lower(error), ref _status)
            );
        }
        );
    }

    public void PushResult(bool ok, string code, double? seconds)
    {
        CallWithPointer((thisPtr) =>
        {
            // seconds is optional; FfiConverterOptionalDouble encodes whether it is present along
            // with its value.
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_push_result(
                thisPtr, FfiConverterBoolean.INSTANCE.Lower(ok), FfiConverterString.INSTANCE.Lower(code), FfiConverterOptionalDouble.INSTANCE.Lower(seconds), ref _status)
            );
        }
        );
    }

    public void Updated(string from, string to, bool ok)
    {
        CallWithPointer((thisPtr) =>
        {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_updated(
                thisPtr, FfiConverterString.INSTANCE.Lower(from), FfiConverterString.INSTANCE.Lower(to), FfiConverterBoolean.INSTANCE.Lower(ok), ref _status)
            );
        }
        );
    }

    /// <summary>
    /// The enum and flags are each lowered by their own converter in parameter order.
    /// </summary>
    public void WorkoutEnded(WorkoutMode mode, bool plan, bool stepChime, double seconds)
    {
        CallWithPointer((thisPtr) =>
        {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_workout_ended(
                thisPtr, FfiConverterTypeWorkoutMode.INSTANCE.Lower(mode), FfiConverterBoolean.INSTANCE.Lower(plan), FfiConverterBoolean.INSTANCE.Lower(stepChime), FfiConverterDouble.INSTANCE.Lower(seconds), ref _status)
            );
        }
        );
    }

    public void WorkoutOutcome(UsageOutcome outcome)
    {
        CallWithPointer((thisPtr) =>
        {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_workout_outcome(
                thisPtr, FfiConverterTypeUsageOutcome.INSTANCE.Lower(outcome), ref _status)
            );
        }
        );
    }

    public void WorkoutStarted()
    {
        CallWithPointer((thisPtr) =>
        {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
            _UniFFILib.uniffi_misavo_fn_method_usagelog_workout_started(
                thisPtr, ref _status)
            );
        }
        );
    }
}

internal class FfiConverterTypeUsageLog : FfiConverter<UsageLog, ulong>
{
    public static FfiConverterTypeUsageLog INSTANCE = new FfiConverterTypeUsageLog();

    public override ulong Lower(UsageLog value)
    {
        // Yields the cloned handle that CallWithPointer produces, so the receiver gets its own
        // reference and value keeps its own.
        return value.CallWithPointer((thisPtr) =>
        {
            return thisPtr;
        }
        );
    }

    public override UsageLog Lift(ulong value)
    {
        // Wraps the incoming handle without cloning; the new wrapper owns and eventually frees it.
        return new UsageLog(value);
    }

    public override UsageLog Read(BigEndianStream stream)
    {
        return Lift(stream.ReadULong());
    }

    public override int AllocationSize(UsageLog value)
    {
        // Fixed size because the instance is serialized as one 64-bit handle by Write.
        return 8;
    }

    public override void Write(UsageLog value, BigEndianStream stream)
    {
        // Writes a cloned handle, so whoever reads it back through Read owns a separate reference.
        stream.WriteULong(Lower(value));
    }
}
