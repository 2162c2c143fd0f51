/*
 * Wraps five native objects in C# classes whose public methods forward to native functions, and
 * gives four of them converters that pass them across the boundary as 8-byte handles. Each wrapper
 * owns one ulong handle and a call counter that starts at 1 for the wrapper itself. Each forwarded
 * method runs inside CallWithPointer, which raises the counter, hands a freshly cloned handle to
 * the native call, and lowers the counter in a finally block. Destroy, reached through Dispose or
 * the finalizer, drops the wrapper's own count once. Whichever decrement reaches zero frees the
 * native object, so a call in flight keeps it alive past Destroy.
 */
namespace uniffi.misavo;

using System;
using System.Threading;

/// <summary>
/// Same reference counting as PlanErgDriver below: the wrapper's own reference is the initial 1,
/// and each call in progress adds one.
/// </summary>
internal class LinkSupervisor: ILinkSupervisor, IDisposable {
    /// <summary>
    /// Handle taken from the constructor; only the native free and clone functions receive it
    /// directly, while forwarded calls are given clones from CloneRustArcPtr.
    /// </summary>
    protected ulong pointer;

    /// <summary>
    /// Moves from 0 to 1 once, inside Destroy; it is an int because Interlocked.CompareExchange has
    /// no bool overload.
    /// </summary>
    private int _wasDestroyed = 0;
    /// <summary>
    /// Reaching 0 means the native object has been freed, and IncrementCallCounter then refuses
    /// every further call.
    /// </summary>
    private long _callCounter = 1;

    /// <summary>
    /// Takes ownership of a handle that already exists, as the parameterless constructor below does
    /// with the native constructor's result; the count starts at 1 for this wrapper.
    /// </summary>
    public LinkSupervisor(ulong pointer) {
        this.pointer = pointer;
    }

    /// <summary>
    /// Releases the wrapper's count when Dispose was never called; Dispose suppresses this path,
    /// and Destroy's flag would make a second pass a no-op anyway.
    /// </summary>
    ~LinkSupervisor() {
        Destroy();
    }

    /// <summary>
    /// Calls the native constructor inside RustCall and chains its returned handle into the pointer
    /// constructor.
    /// </summary>
    public LinkSupervisor(): this(_UniffiHelpers.RustCall((ref UniffiRustCallStatus status) => _UniFFILib.uniffi_misavo_fn_constructor_linksupervisor_new(ref status))) {
    }

    /// <summary>
    /// Runs only from a decrement that lands on 0; since a count of 0 is never raised again, this
    /// happens at most once per wrapper.
    /// </summary>
    protected void FreeRustArcPtr() {
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) =>
        {
            _UniFFILib.uniffi_misavo_fn_free_linksupervisor(this.pointer, ref status);
        });
    }

    /// <summary>
    /// Obtains another handle to the same native object for a single forwarded call, leaving the
    /// stored pointer untouched.
    /// </summary>
    protected ulong CloneRustArcPtr() {
        return _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) => _UniFFILib.uniffi_misavo_fn_clone_linksupervisor(this.pointer, ref status));
    }

    /// <summary>
    /// Example: with two calls in flight the counter is 3; Destroy drops it to 2, and the native
    /// object is freed when the second call to finish takes it from 1 to 0.
    /// </summary>
    public void Destroy() {
        // Only allow a single call to this method.
        if (Interlocked.CompareExchange(ref _wasDestroyed, 1, 0) == 0) {
            // This decrement always matches the initial count of 1 given at creation time.
            if (Interlocked.Decrement(ref _callCounter) == 0) {
                // No call is in progress, so the object is freed here; otherwise the last
                // DecrementCallCounter frees it.
                FreeRustArcPtr();
            }
        }
    }

    public void Dispose() {
        Destroy();
        // Calling Dispose twice, or Dispose and then the finalizer, is harmless because only the
        // first Destroy does anything.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only a count of 0 is rejected; _wasDestroyed is not consulted, so a call may still begin
    /// after Destroy while another call keeps the count above 0.
    /// </summary>
    void IncrementCallCounter() {
        // Increment and check the counter in a loop
        // This allows us to never go back to 0
        while (true) {
            long oldCount = Interlocked.Read(ref _callCounter);
            if (oldCount == 0) {
                // 0 means the handle is already freed, and throwing here keeps CloneRustArcPtr
                // from being given it.
                throw new ObjectDisposedException($"'{GetType().Name}' object has already been destroyed");
            }
            // Adding 1 to Int64.MaxValue would wrap to a negative count, so the increment is
            // refused instead.
            if (oldCount == Int64.MaxValue) {
                throw new OverflowException($"'{GetType().Name}' call counter would overflow");
            }
            // If the counter was not incremented in another thread, break this loop
            if (Interlocked.CompareExchange(ref _callCounter, oldCount + 1, oldCount) == oldCount) {
                break;
            }
        }
    }

    /// <summary>
    /// Matches each successful IncrementCallCounter; after Destroy, the call that brings the count
    /// to 0 is the one that frees the object.
    /// </summary>
    void DecrementCallCounter() {
        if (Interlocked.Decrement(ref _callCounter) == 0) {
            FreeRustArcPtr();
        }
    }

    /// <summary>
    /// IncrementCallCounter sits outside the try, so a refused increment is never followed by a
    /// decrement; the finally restores the count even when cloning or the action throws.
    /// </summary>
    internal void CallWithPointer(Action<ulong> action) {
        IncrementCallCounter();
        try {
            action(this.CloneRustArcPtr());
        }
        finally {
            DecrementCallCounter();
        }
    }

    /// <summary>
    /// The function's value is computed before the finally decrement, so any lifting done inside
    /// func happens while the object is still held.
    /// </summary>
    internal T CallWithPointer<T>(Func<ulong, T> func) {
        IncrementCallCounter();
        try {
            return func(this.CloneRustArcPtr());
        }
        finally {
            DecrementCallCounter();
        }
    }

    /// <summary>
    /// Lowers the id string and ignores any result; the call uses the cloned handle.
    /// </summary>
    public void Cancel(string @id) {
        CallWithPointer(thisPtr => {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_linksupervisor_cancel(
                thisPtr,
                FfiConverterString.INSTANCE.Lower(@id),
                ref _status));
        });
    }

    /// <summary>
    /// Lowers id then now, and lifts an optional double, so a native "no value" comes back as null.
    /// </summary>
    public double? ConnectFailed(string @id, double @now) {
        return CallWithPointer(thisPtr => FfiConverterOptionalDouble.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_linksupervisor_connect_failed(
                thisPtr,
                FfiConverterString.INSTANCE.Lower(@id),FfiConverterDouble.INSTANCE.Lower(@now),
                ref _status)
        )));
    }

    /// <summary>
    /// Lifts the native string sequence into an array through FfiConverterSequenceString.
    /// </summary>
    public string[] Expired(double @now) {
        return CallWithPointer(thisPtr => FfiConverterSequenceString.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_linksupervisor_expired(
                thisPtr,
                FfiConverterDouble.INSTANCE.Lower(@now),
                ref _status)
        )));
    }

    /// <summary>
    /// Lowers only the id and lifts the native boolean.
    /// </summary>
    public bool IsWaiting(string @id) {
        return CallWithPointer(thisPtr => FfiConverterBoolean.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_linksupervisor_is_waiting(
                thisPtr,
                FfiConverterString.INSTANCE.Lower(@id),
                ref _status)
        )));
    }

    /// <summary>
    /// Arguments are lowered positionally as id, dropped, workoutActive, now; the two bools share a
    /// type, so swapping them would still compile.
    /// </summary>
    public bool LinkLost(string @id, bool @dropped, bool @workoutActive, double @now) {
        return CallWithPointer(thisPtr => FfiConverterBoolean.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_linksupervisor_link_lost(
                thisPtr,
                FfiConverterString.INSTANCE.Lower(@id),FfiConverterBoolean.INSTANCE.Lower(@dropped),FfiConverterBoolean.INSTANCE.Lower(@workoutActive),FfiConverterDouble.INSTANCE.Lower(@now),
                ref _status)
        )));
    }

    /// <summary>
    /// Same argument and result handling as ConnectFailed: id and now in, nullable double out.
    /// </summary>
    public double? LinkUp(string @id, double @now) {
        return CallWithPointer(thisPtr => FfiConverterOptionalDouble.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_linksupervisor_link_up(
                thisPtr,
                FfiConverterString.INSTANCE.Lower(@id),FfiConverterDouble.INSTANCE.Lower(@now),
                ref _status)
        )));
    }

    /// <summary>
    /// Sends only the handle and returns the native boolean.
    /// </summary>
    public bool TakeResumeManualErg() {
        return CallWithPointer(thisPtr => FfiConverterBoolean.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_linksupervisor_take_resume_manual_erg(
                thisPtr,
                ref _status)
        )));
    }

    /// <summary>
    /// Four booleans are lowered in declaration order; any reordering at a call site would pass
    /// them into the wrong native slots without a compile error.
    /// </summary>
    public void TrainerLost(bool @dropped, bool @workoutActive, bool @ergEngaged, bool @planRunning) {
        CallWithPointer(thisPtr => {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_linksupervisor_trainer_lost(
                thisPtr,
                FfiConverterBoolean.INSTANCE.Lower(@dropped),FfiConverterBoolean.INSTANCE.Lower(@workoutActive),FfiConverterBoolean.INSTANCE.Lower(@ergEngaged),FfiConverterBoolean.INSTANCE.Lower(@planRunning),
                ref _status));
        });
    }

    /// <summary>
    /// The count is lowered through FfiConverterUInt32, so it must fit a uint.
    /// </summary>
    public bool WorkoutShouldEnd(uint @liveLinks) {
        return CallWithPointer(thisPtr => FfiConverterBoolean.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_linksupervisor_workout_should_end(
                thisPtr,
                FfiConverterUInt32.INSTANCE.Lower(@liveLinks),
                ref _status)
        )));
    }

    /// <summary>
    /// Sends only the handle; nothing is returned.
    /// </summary>
    public void WorkoutStopped() {
        CallWithPointer(thisPtr => {
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_linksupervisor_workout_stopped(
                thisPtr,
                ref _status));
        });
    }
}

/// <summary>
/// Uses the same handle and counting scheme as LinkSupervisor, and FfiConverterTypePlanErgDriver
/// can also pass instances across the boundary.
/// </summary>
internal class PlanErgDriver: IPlanErgDriver, IDisposable {
    protected ulong pointer;
    
    private int _wasDestroyed = 0; 
    /// <summary>
    /// Starts at 1 for the wrapper; each CallWithPointer adds one while it runs.
    /// </summary>
    private long _callCounter = 1;

    /// <summary>
    /// Also used by FfiConverterTypePlanErgDriver.Lift to adopt a handle returned from native code.
    /// </summary>
    public PlanErgDriver(ulong pointer) {
        this.pointer = pointer;
    }

    ~PlanErgDriver() {
        Destroy();
    }

    /// <summary>
    /// Creates the native object and chains its handle into the pointer constructor.
    /// </summary>
    public PlanErgDriver(): this(_UniffiHelpers.RustCall((ref UniffiRustCallStatus status) => _UniFFILib.uniffi_misavo_fn_constructor_planergdriver_new(ref status))) {
    }
    
    protected void FreeRustArcPtr() {
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) =>
        {
            _UniFFILib.uniffi_misavo_fn_free_planergdriver(this.pointer, ref status);
        });
    }

    protected ulong CloneRustArcPtr() {
        return _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) => _UniFFILib.uniffi_misavo_fn_clone_planergdriver(this.pointer, ref status));
    }

    /// <summary>
    /// Drops only the wrapper's own count; freeing waits for any calls still running.
    /// </summary>
    public void Destroy() {
        // Only allow a single call to this method.
        if (Interlocked.CompareExchange(ref _wasDestroyed, 1, 0) == 0) {
            // This decrement always matches the initial count of 1 given at creation time.
            if (Interlocked.Decrement(ref _callCounter) == 0) {
                FreeRustArcPtr();
            }
        }
    }

    public void Dispose() {
        Destroy();
        GC.SuppressFinalize(this);
    }
    
    /// <summary>
    /// Compare-and-swap loop that refuses a count of 0 or Int64.MaxValue.
    /// </summary>
    void IncrementCallCounter() {
        // Increment and check the counter in a loop
        // This allows us to never go back to 0
        while (true) {
            long oldCount = Interlocked.Read(ref _callCounter);
            if (oldCount == 0) {
                throw new ObjectDisposedException($"'{GetType().Name}' object has already been destroyed");
            }
            if (oldCount == Int64.MaxValue) {
                throw new OverflowException($"'{GetType().Name}' call counter would overflow");
            }
            // If the counter was not incremented in another thread, break this loop
            if (Interlocked.CompareExchange(ref _callCounter, oldCount + 1, oldCount) == oldCount) {
                break;
            }
        }
    }

    /// <summary>
    /// Whichever decrement lands on 0 frees the native object.
    /// </summary>
    void DecrementCallCounter() {
        if (Interlocked.Decrement(ref _callCounter) == 0) {
            FreeRustArcPtr();
        }
    }

    /// <summary>
    /// Use a pointer to the native object.
    /// This will keep the pointer alive until this function is complete.
    /// </summary>
    internal void CallWithPointer(Action<ulong> action) {
        // Raised before the clone so the stored handle cannot be freed while it is being cloned.
        IncrementCallCounter();
        try {
            action(this.CloneRustArcPtr());
        }
        finally {
            DecrementCallCounter();
        }
    }

    internal T CallWithPointer<T>(Func<ulong, T> func) {
        IncrementCallCounter();
        try {
            return func(this.CloneRustArcPtr());
        }
        finally {
            DecrementCallCounter();
        }
    }
    

    /// <summary>
    /// Cursor and sport go through their type converters, manualOverride through the optional
    /// boolean converter so null passes as none, and the result is lifted as an ErgAction.
    /// </summary>
    public uniffi.misavo.ErgAction Action(uniffi.misavo.PlanCursor @cursor, uniffi.misavo.PlanSport @sport, bool @engineRunning, bool? @manualOverride, double @now) {
        return CallWithPointer(thisPtr => FfiConverterTypeErgAction.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_planergdriver_action(
                thisPtr,
                FfiConverterTypePlanCursor.INSTANCE.Lower(@cursor),FfiConverterTypePlanSport.INSTANCE.Lower(@sport),FfiConverterBoolean.INSTANCE.Lower(@engineRunning),FfiConverterOptionalBoolean.INSTANCE.Lower(@manualOverride),FfiConverterDouble.INSTANCE.Lower(@now),
                ref _status)
        )));
    }

    /// <summary>
    /// Returns the int the native call produces for this delta, without a separate Offset call.
    /// </summary>
    public int AdjustOffset(int @delta) {
        return CallWithPointer(thisPtr => FfiConverterInt32.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_planergdriver_adjust_offset(
                thisPtr,
                FfiConverterInt32.INSTANCE.Lower(@delta),
                ref _status)
        )));
    }

    /// <summary>
    /// Sends only the handle and lifts a boolean.
    /// </summary>
    public bool IsHolding() {
        return CallWithPointer(thisPtr => FfiConverterBoolean.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_planergdriver_is_holding(
                thisPtr,
                ref _status)
        )));
    }

    /// <summary>
    /// Reads the native int result through FfiConverterInt32.
    /// </summary>
    public int Offset() {
        return CallWithPointer(thisPtr => FfiConverterInt32.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_planergdriver_offset(
                thisPtr,
                ref _status)
        )));
    }

    /// <summary>
    /// Lowers the reason string and lifts the returned ErgAction.
    /// </summary>
    public uniffi.misavo.ErgAction Release(string @reason) {
        return CallWithPointer(thisPtr => FfiConverterTypeErgAction.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_planergdriver_release(
                thisPtr,
                FfiConverterString.INSTANCE.Lower(@reason),
                ref _status)
        )));
    }

    /// <summary>
    /// No arguments and no result beyond the native status.
    /// </summary>
    public void ResetOffset() {
        CallWithPointer(thisPtr => {
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
    {
    _UniFFILib.uniffi_misavo_fn_method_planergdriver_reset_offset(
        thisPtr,
        ref _status);
});
        });
    }
}

/// <summary>
/// Represents a driver as its 8-byte handle when it is passed to or returned from native code.
/// </summary>
internal class FfiConverterTypePlanErgDriver: FfiConverter<PlanErgDriver, ulong> {
    public static FfiConverterTypePlanErgDriver INSTANCE = new FfiConverterTypePlanErgDriver();

    /// <summary>
    /// Returns the clone made inside CallWithPointer, so the wrapper's count is back where it was
    /// while the receiver holds its own handle; it throws ObjectDisposedException once the count is
    /// 0.
    /// </summary>
    public override ulong Lower(PlanErgDriver value) {
        return value.CallWithPointer(thisPtr => thisPtr);
    }

    /// <summary>
    /// Each lift creates a fresh wrapper with count 1 that owns the handle and frees it on its own
    /// Destroy.
    /// </summary>
    public override PlanErgDriver Lift(ulong value) {
        return new PlanErgDriver(value);
    }

    /// <summary>
    /// Reads one big-endian ulong and adopts it as a new wrapper.
    /// </summary>
    public override PlanErgDriver Read(BigEndianStream stream) {
        return Lift(stream.ReadULong());
    }

    public override int AllocationSize(PlanErgDriver value) {
        // Every instance occupies 8 bytes, the size of the ulong handle.
        return 8;
    }

    public override void Write(PlanErgDriver value, BigEndianStream stream) {
        // Goes through Lower, so every write clones the handle.
        stream.WriteULong(Lower(value));
    }
}

/// <summary>
/// Same ownership scheme as the other wrappers, with a converter below.
/// </summary>
internal class PowerSmoother: IPowerSmoother, IDisposable {
    protected ulong pointer;
    
    private int _wasDestroyed = 0; 
    private long _callCounter = 1;

    public PowerSmoother(ulong pointer) {
        this.pointer = pointer;
    }

    ~PowerSmoother() {
        Destroy();
    }

    /// <summary>
    /// Native constructor result becomes the wrapper's handle with count 1.
    /// </summary>
    public PowerSmoother(): this(_UniffiHelpers.RustCall((ref UniffiRustCallStatus status) => _UniFFILib.uniffi_misavo_fn_constructor_powersmoother_new(ref status))) {
    }
    
    protected void FreeRustArcPtr() {
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) =>
        {
            _UniFFILib.uniffi_misavo_fn_free_powersmoother(this.pointer, ref status);
        });
    }

    protected ulong CloneRustArcPtr() {
        return _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) => _UniFFILib.uniffi_misavo_fn_clone_powersmoother(this.pointer, ref status));
    }

    /// <summary>
    /// Releases the wrapper's own count at most once.
    /// </summary>
    public void Destroy() {
        // Only allow a single call to this method.
        if (Interlocked.CompareExchange(ref _wasDestroyed, 1, 0) == 0) {
            // This decrement always matches the initial count of 1 given at creation time.
            if (Interlocked.Decrement(ref _callCounter) == 0) {
                FreeRustArcPtr();
            }
        }
    }

    public void Dispose() {
        Destroy();
        GC.SuppressFinalize(this);
    }
    
    /// <summary>
    /// Refuses to revive a count of 0 and to wrap past Int64.MaxValue.
    /// </summary>
    void IncrementCallCounter() {
        // Increment and check the counter in a loop
        // This allows us to never go back to 0
        while (true) {
            long oldCount = Interlocked.Read(ref _callCounter);
            if (oldCount == 0) {
                throw new ObjectDisposedException($"'{GetType().Name}' object has already been destroyed");
            }
            if (oldCount == Int64.MaxValue) {
                throw new OverflowException($"'{GetType().Name}' call counter would overflow");
            }
            // If the counter was not incremented in another thread, break this loop
            if (Interlocked.CompareExchange(ref _callCounter, oldCount + 1, oldCount) == oldCount) {
                break;
            }
        }
    }

    void DecrementCallCounter() {
        if (Interlocked.Decrement(ref _callCounter) == 0) {
            FreeRustArcPtr();
        }
    }

    /// <summary>
    /// Use a pointer to the native object.
    /// This will keep the pointer alive until this function is complete.
    /// </summary>
    internal void CallWithPointer(Action<ulong> action) {
        // The count is raised before cloning so the handle stays valid for the clone call.
        IncrementCallCounter();
        try {
            action(this.CloneRustArcPtr());
        }
        finally {
            DecrementCallCounter();
        }
    }

    internal T CallWithPointer<T>(Func<ulong, T> func) {
        IncrementCallCounter();
        try {
            return func(this.CloneRustArcPtr());
        }
        finally {
            DecrementCallCounter();
        }
    }
    

    /// <summary>
    /// Lowers now then watts, both as doubles; their order matters because both share a type.
    /// </summary>
    public void Add(double @now, double @watts) {
        CallWithPointer(thisPtr => {
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
    {
    _UniFFILib.uniffi_misavo_fn_method_powersmoother_add(
        thisPtr,
        FfiConverterDouble.INSTANCE.Lower(@now),FfiConverterDouble.INSTANCE.Lower(@watts),
        ref _status);
});
        });
    }

    /// <summary>
    /// Sends only the handle; nothing is returned.
    /// </summary>
    public void Reset() {
        CallWithPointer(thisPtr => {
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
    {
    _UniFFILib.uniffi_misavo_fn_method_powersmoother_reset(
        thisPtr,
        ref _status);
});
        });
    }

    /// <summary>
    /// Lowers now and lifts the double the native side returns.
    /// </summary>
    public double Watts(double @now) {
        return CallWithPointer(thisPtr => FfiConverterDouble.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_powersmoother_watts(
                thisPtr,
                FfiConverterDouble.INSTANCE.Lower(@now),
                ref _status)
        )));
    }
}

internal class FfiConverterTypePowerSmoother: FfiConverter<PowerSmoother, ulong> {
    public static FfiConverterTypePowerSmoother INSTANCE = new FfiConverterTypePowerSmoother();

    public override ulong Lower(PowerSmoother value) {
        // Hands out a cloned handle and leaves the wrapper's count unchanged after returning.
        return value.CallWithPointer(thisPtr => thisPtr);
    }

    public override PowerSmoother Lift(ulong value) {
        // The new wrapper owns the incoming handle with count 1.
        return new PowerSmoother(value);
    }

    public override PowerSmoother Read(BigEndianStream stream) {
        return Lift(stream.ReadULong());
    }

    public override int AllocationSize(PowerSmoother value) {
        // Fixed 8-byte size of the handle.
        return 8;
    }

    public override void Write(PowerSmoother value, BigEndianStream stream) {
        stream.WriteULong(Lower(value));
    }
}

/// <summary>
/// Same ownership scheme; Update is its only forwarded method.
/// </summary>
internal class RampTestWatch: IRampTestWatch, IDisposable {
    protected ulong pointer;
    
    private int _wasDestroyed = 0; 
    private long _callCounter = 1;

    public RampTestWatch(ulong pointer) {
        this.pointer = pointer;
    }

    ~RampTestWatch() {
        Destroy();
    }

    /// <summary>
    /// Native constructor result becomes the handle with count 1.
    /// </summary>
    public RampTestWatch(): this(_UniffiHelpers.RustCall((ref UniffiRustCallStatus status) => _UniFFILib.uniffi_misavo_fn_constructor_ramptestwatch_new(ref status))) {
    }
    
    protected void FreeRustArcPtr() {
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) =>
        {
            _UniFFILib.uniffi_misavo_fn_free_ramptestwatch(this.pointer, ref status);
        });
    }

    protected ulong CloneRustArcPtr() {
        return _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) => _UniFFILib.uniffi_misavo_fn_clone_ramptestwatch(this.pointer, ref status));
    }

    public void Destroy() {
        // Only allow a single call to this method.
        if (Interlocked.CompareExchange(ref _wasDestroyed, 1, 0) == 0) {
            // This decrement always matches the initial count of 1 given at creation time.
            if (Interlocked.Decrement(ref _callCounter) == 0) {
                FreeRustArcPtr();
            }
        }
    }

    public void Dispose() {
        Destroy();
        GC.SuppressFinalize(this);
    }
    
    /// <summary>
    /// Increments by compare-and-swap so a count of 0 stays 0.
    /// </summary>
    void IncrementCallCounter() {
        // Increment and check the counter in a loop
        // This allows us to never go back to 0
        while (true) {
            long oldCount = Interlocked.Read(ref _callCounter);
            if (oldCount == 0) {
                throw new ObjectDisposedException($"'{GetType().Name}' object has already been destroyed");
            }
            if (oldCount == Int64.MaxValue) {
                throw new OverflowException($"'{GetType().Name}' call counter would overflow");
            }
            // If the counter was not incremented in another thread, break this loop
            if (Interlocked.CompareExchange(ref _callCounter, oldCount + 1, oldCount) == oldCount) {
                break;
            }
        }
    }

    void DecrementCallCounter() {
        if (Interlocked.Decrement(ref _callCounter) == 0) {
            FreeRustArcPtr();
        }
    }

    /// <summary>
    /// Use a pointer to the native object.
    /// This will keep the pointer alive until this function is complete.
    /// </summary>
    internal void CallWithPointer(Action<ulong> action) {
        IncrementCallCounter();
        try {
            action(this.CloneRustArcPtr());
        }
        finally {
            DecrementCallCounter();
        }
    }

    internal T CallWithPointer<T>(Func<ulong, T> func) {
        IncrementCallCounter();
        try {
            return func(this.CloneRustArcPtr());
        }
        finally {
            DecrementCallCounter();
        }
    }
    

    /// <summary>
    /// Lowers now, the cursor through its type converter, and powerWatts as an optional double so
    /// null passes as none; lifts a boolean.
    /// </summary>
    public bool Update(double @now, uniffi.misavo.PlanCursor @cursor, double? @powerWatts) {
        return CallWithPointer(thisPtr => FfiConverterBoolean.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_ramptestwatch_update(
                thisPtr,
                FfiConverterDouble.INSTANCE.Lower(@now),FfiConverterTypePlanCursor.INSTANCE.Lower(@cursor),FfiConverterOptionalDouble.INSTANCE.Lower(@powerWatts),
                ref _status)
        )));
    }
}

internal class FfiConverterTypeRampTestWatch: FfiConverter<RampTestWatch, ulong> {
    public static FfiConverterTypeRampTestWatch INSTANCE = new FfiConverterTypeRampTestWatch();

    public override ulong Lower(RampTestWatch value) {
        // Clones the handle through CallWithPointer.
        return value.CallWithPointer(thisPtr => thisPtr);
    }

    public override RampTestWatch Lift(ulong value) {
        // Adopts the handle in a new wrapper with count 1.
        return new RampTestWatch(value);
    }

    public override RampTestWatch Read(BigEndianStream stream) {
        return Lift(stream.ReadULong());
    }

    public override int AllocationSize(RampTestWatch value) {
        // Fixed 8-byte size of the handle.
        return 8;
    }

    public override void Write(RampTestWatch value, BigEndianStream stream) {
        stream.WriteULong(Lower(value));
    }
}

/// <summary>
/// Same ownership scheme; Load is its only method that maps native errors to a typed exception.
/// </summary>
internal class TerritoryGame: ITerritoryGame, IDisposable {
    protected ulong pointer;
    
    private int _wasDestroyed = 0; 
    private long _callCounter = 1;

    public TerritoryGame(ulong pointer) {
        this.pointer = pointer;
    }

    ~TerritoryGame() {
        Destroy();
    }

    /// <summary>
    /// Width and height are lowered as uint and passed to the native constructor, whose handle
    /// starts this wrapper at count 1.
    /// </summary>
    public TerritoryGame(uint @width, uint @height): this(_UniffiHelpers.RustCall((ref UniffiRustCallStatus status) => _UniFFILib.uniffi_misavo_fn_constructor_territorygame_new(FfiConverterUInt32.INSTANCE.Lower(@width), FfiConverterUInt32.INSTANCE.Lower(@height), ref status))) {
    }

    protected void FreeRustArcPtr() {
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) =>
        {
            _UniFFILib.uniffi_misavo_fn_free_territorygame(this.pointer, ref status);
        });
    }

    protected ulong CloneRustArcPtr() {
        return _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) => _UniFFILib.uniffi_misavo_fn_clone_territorygame(this.pointer, ref status));
    }

    /// <summary>
    /// Releases the wrapper's own count at most once.
    /// </summary>
    public void Destroy() {
        // Only allow a single call to this method.
        if (Interlocked.CompareExchange(ref _wasDestroyed, 1, 0) == 0) {
            // This decrement always matches the initial count of 1 given at creation time.
            if (Interlocked.Decrement(ref _callCounter) == 0) {
                FreeRustArcPtr();
            }
        }
    }

    public void Dispose() {
        Destroy();
        GC.SuppressFinalize(this);
    }
    
    /// <summary>
    /// Compare-and-swap loop refusing 0 and Int64.MaxValue.
    /// </summary>
    void IncrementCallCounter() {
        // Increment and check the counter in a loop
        // This allows us to never go back to 0
        while (true) {
            long oldCount = Interlocked.Read(ref _callCounter);
            if (oldCount == 0) {
                throw new ObjectDisposedException($"'{GetType().Name}' object has already been destroyed");
            }
            if (oldCount == Int64.MaxValue) {
                throw new OverflowException($"'{GetType().Name}' call counter would overflow");
            }
            // If the counter was not incremented in another thread, break this loop
            if (Interlocked.CompareExchange(ref _callCounter, oldCount + 1, oldCount) == oldCount) {
                break;
            }
        }
    }

    void DecrementCallCounter() {
        if (Interlocked.Decrement(ref _callCounter) == 0) {
            FreeRustArcPtr();
        }
    }

    /// <summary>
    /// Use a pointer to the native object.
    /// This will keep the pointer alive until this function is complete.
    /// </summary>
    internal void CallWithPointer(Action<ulong> action) {
        IncrementCallCounter();
        try {
            action(this.CloneRustArcPtr());
        }
        finally {
            DecrementCallCounter();
        }
    }

    internal T CallWithPointer<T>(Func<ulong, T> func) {
        IncrementCallCounter();
        try {
            return func(this.CloneRustArcPtr());
        }
        finally {
            DecrementCallCounter();
        }
    }
    

    /// <summary>
    /// Uses RustCallWithError with FfiConverterTypeTerritoryError, so a native error is lifted into
    /// a TerritoryException; the bytes are lowered through FfiConverterByteArray.
    /// </summary>
    public void Load(byte[] @snapshot) {
        CallWithPointer(thisPtr => {
        _UniffiHelpers.RustCallWithError<TerritoryException>(FfiConverterTypeTerritoryError.INSTANCE,(ref UniffiRustCallStatus _status) =>
    {
    _UniFFILib.uniffi_misavo_fn_method_territorygame_load(
        thisPtr,
        FfiConverterByteArray.INSTANCE.Lower(@snapshot),
        ref _status);
});
        });
    }

    /// <summary>
    /// Plain RustCall with no typed error; the bytes are lifted through FfiConverterByteArray, the
    /// same converter Load lowers with.
    /// </summary>
    public byte[] Snapshot() {
        return CallWithPointer(thisPtr => FfiConverterByteArray.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_territorygame_snapshot(
                thisPtr,
                ref _status)
        )));
    }

    /// <summary>
    /// Lowers the input through its type converter and lifts the returned frame.
    /// </summary>
    public uniffi.misavo.TerritoryFrame Step(uniffi.misavo.TerritoryInput @input) {
        return CallWithPointer(thisPtr => FfiConverterTypeTerritoryFrame.INSTANCE.Lift(
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_method_territorygame_step(
                thisPtr,
                FfiConverterTypeTerritoryInput.INSTANCE.Lower(@input),
                ref _status)
        )));
    }
}

internal class FfiConverterTypeTerritoryGame: FfiConverter<TerritoryGame, ulong> {
    public static FfiConverterTypeTerritoryGame INSTANCE = new FfiConverterTypeTerritoryGame();

    public override ulong Lower(TerritoryGame value) {
        // Clones the handle through CallWithPointer.
        return value.CallWithPointer(thisPtr => thisPtr);
    }

    public override TerritoryGame Lift(ulong value) {
        // Adopts the handle in a new wrapper with count 1.
        return new TerritoryGame(value);
    }

    public override TerritoryGame Read(BigEndianStream stream) {
        return Lift(stream.ReadULong());
    }

    public override int AllocationSize(TerritoryGame value) {
        return 8;
    }

    public override void Write(TerritoryGame value, BigEndianStream stream) {
        // Writes the cloned handle as a big-endian ulong.
        stream.WriteULong(Lower(value));
    }
}
