/*
 * Wraps a native equipment-log handle behind IEquipmentLog so C# code can record connection
 * events, readings, control traffic and workout start and end, and then ask for devices or a JSON
 * report. Every public method runs through CallWithPointer, which raises a shared call counter,
 * hands a freshly cloned handle to a _UniFFILib function through _UniffiHelpers.RustCall, and
 * lowers the counter afterwards. The counter starts at 1 for the object itself. Destroy removes
 * that share once, and whichever decrement reaches zero frees the handle, so a call already
 * running keeps it alive. FfiConverterTypeEquipmentLog moves these objects across the boundary as
 * 8-byte handles.
 */
using System;
using System.Threading;

namespace uniffi.misavo {

internal interface IEquipmentLog {
    void ConnectFailed(string id);
    void Connected(string id, string name, double now);
    void Connecting(string id, string name, double now);
    void ControlResponse(string id, bool accepted, double now);
    void ControlSent(string id, EquipmentRole role, double now);
    EquipmentDevice? Device(string id);
    void DeviceInfo(string id, DeviceInfoField field, byte[] value);
    void Disconnected(string id, bool dropped, double now);
    void EndWorkout(double now);
    void Reading(string id, EquipmentRole role, double now);
    string? ReportJson(EquipmentVerdict[] verdicts, EquipmentContext context);
    void Services(string id, string[] uuids);
    void StartWorkout(string workoutId, WorkoutMode mode, double now);
    EquipmentDevice[] WorkoutDevices();
}

internal class EquipmentLog : IEquipmentLog, IDisposable {
    /// <summary>
    /// Native handle owned by this wrapper; it is set only by the constructor and is the value the
    /// free and clone calls act on.
    /// </summary>
    protected ulong pointer;
    /// <summary>
    /// Set to 1 by the first Destroy through compare-and-swap, so repeated Destroy or Dispose
    /// calls, including the one from the finalizer, drop the owner's share only once.
    /// </summary>
    private int _wasDestroyed = 0;
    /// <summary>
    /// Starts at 1 for this object's own share, and each running call adds one. Zero means the
    /// handle has been freed and any further call throws.
    /// </summary>
    private long _callCounter = 1;

    public EquipmentLog(ulong pointer)
    {
        this.pointer = pointer;
    }

    /// <summary>
    /// Runs when Dispose was never called; Destroy's flag makes it do nothing after an explicit
    /// Dispose.
    /// </summary>
    ~EquipmentLog()
    {
        Destroy();
    }

    /// <summary>
    /// Creates a new native log with the constructor function and takes ownership of the returned
    /// handle with a counter of 1.
    /// </summary>
    public EquipmentLog() : this( _UniffiHelpers.RustCall(_UniFFILib.uniffi_misavo_fn_constructor_equipmentlog_new) )
    {
    }

    protected void FreeRustArcPtr()
    {
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_free_equipmentlog(pointer, ref _status));
    }

    protected ulong CloneRustArcPtr()
    {
        return _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => _UniFFILib.uniffi_misavo_fn_clone_equipmentlog(pointer, ref _status));
    }

    /// <summary>
    /// Removes only the owner's share. Example: the counter is 1, a call starts (2), Destroy runs
    /// mid-call (1), and the call's own decrement then reaches 0 and frees. With no call running,
    /// Destroy takes the counter from 1 to 0 and frees at once.
    /// </summary>
    public void Destroy()
    {
        if (Interlocked.CompareExchange(ref _wasDestroyed, 1, 0) == 0)
        {
            if (Interlocked.Decrement(ref _callCounter) == 0)
            {
                FreeRustArcPtr();
            }
        }
    }

    public void Dispose()
    {
        Destroy();
        // Destroy has already freed the handle or left that to the last running call, so the
        // finalizer has nothing left to do.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Uses a compare-and-swap loop rather than Interlocked.Increment so the zero check and the
    /// increment happen as one step. A plain increment could raise a counter that another thread
    /// had just driven to 0 and freed.
    /// </summary>
    private void IncrementCallCounter()
    {
        long newCount;
        long oldCount;
        do
        {
            oldCount = Interlocked.Read(ref _callCounter);
            if (oldCount == 0)
            {
                // A count of zero means the handle was already freed, so the call is refused
                // before any native function runs.
                throw new ObjectDisposedException(String.Format("'{0}' object has already been destroyed", GetType().Name));
            }
            // Stops at long.MaxValue, because one more increment would wrap the counter to a
            // negative value.
            if (oldCount == long.MaxValue)
            {
                throw new OverflowException(String.Format("'{0}' call counter would overflow", GetType().Name));
            }
            newCount = oldCount + 1;
        }
        while (Interlocked.CompareExchange(ref _callCounter, newCount, oldCount) != oldCount);
    }

    private void DecrementCallCounter()
    {
        if (Interlocked.Decrement(ref _callCounter) == 0)
        {
            FreeRustArcPtr();
        }
    }

    /// <summary>
    /// Every void method goes through here. The finally lowers the counter even when the native
    /// call throws, so a failing call still gives back its share.
    /// </summary>
    internal void CallWithPointer(System.Action<ulong> action)
    {
        IncrementCallCounter();
        try
        {
            // The action receives a cloned handle, not the stored pointer field.
            action(CloneRustArcPtr());
        }
        finally
        {
            DecrementCallCounter();
        }
    }

    /// <summary>
    /// Value-returning form of the overload above, used by Device, ReportJson and WorkoutDevices
    /// and by the converter's Lower.
    /// </summary>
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

    public void ConnectFailed(string id) =>
        CallWithPointer(thisPtr =>
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_equipmentlog_connect_failed(
            thisPtr,
            FfiConverterString.INSTANCE.Lower(id), ref _status)
    ));

    /// <summary>
    /// id goes through the plain string converter but name through the optional-string converter;
    /// Connecting lowers its arguments the same way.
    /// </summary>
    public void Connected(string id, string name, double now) =>
        CallWithPointer(thisPtr =>
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_equipmentlog_connected(
            thisPtr,
            FfiConverterString.INSTANCE.Lower(id),
            FfiConverterOptionalString.INSTANCE.Lower(name),
            FfiConverterDouble.INSTANCE.Lower(now), ref _status)
    ));

    public void Connecting(string id, string name, double now) =>
        CallWithPointer(thisPtr =>
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_equipmentlog_connecting(
            thisPtr,
            FfiConverterString.INSTANCE.Lower(id),
            FfiConverterOptionalString.INSTANCE.Lower(name),
            FfiConverterDouble.INSTANCE.Lower(now), ref _status)
    ));

    public void ControlResponse(string id, bool accepted, double now) =>
        CallWithPointer(thisPtr =>
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_equipmentlog_control_response(
            thisPtr,
            FfiConverterString.INSTANCE.Lower(id),
            FfiConverterBoolean.INSTANCE.Lower(accepted),
            FfiConverterDouble.INSTANCE.Lower(now), ref _status)
    ));

    public void ControlSent(string id, EquipmentRole role, double now) =>
        CallWithPointer(thisPtr =>
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_equipmentlog_control_sent(
            thisPtr,
            FfiConverterString.INSTANCE.Lower(id),
            FfiConverterTypeEquipmentRole.INSTANCE.Lower(role),
            FfiConverterDouble.INSTANCE.Lower(now), ref _status)
    ));

    /// <summary>
    /// Lifts an optional device, so the result is null when the native side returns none for this
    /// id.
    /// </summary>
    public EquipmentDevice? Device(string id) =>
        CallWithPointer(thisPtr =>
            FfiConverterOptionalTypeEquipmentDevice.INSTANCE.Lift(_UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_equipmentlog_device(
            thisPtr,
            FfiConverterString.INSTANCE.Lower(id), ref _status)
    )));

    /// <summary>
    /// value is lowered as a byte array, next to the field enum that says which device-info field
    /// it belongs to.
    /// </summary>
    public void DeviceInfo(string id, DeviceInfoField field, byte[] value) =>
        CallWithPointer(thisPtr =>
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_equipmentlog_device_info(
            thisPtr,
            FfiConverterString.INSTANCE.Lower(id),
            FfiConverterTypeDeviceInfoField.INSTANCE.Lower(field),
            FfiConverterByteArray.INSTANCE.Lower(value), ref _status)
    ));

    public void Disconnected(string id, bool dropped, double now) =>
        CallWithPointer(thisPtr =>
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_equipmentlog_disconnected(
            thisPtr,
            FfiConverterString.INSTANCE.Lower(id),
            FfiConverterBoolean.INSTANCE.Lower(dropped),
            FfiConverterDouble.INSTANCE.Lower(now), ref _status)
    ));

    public void EndWorkout(double now) =>
        CallWithPointer(thisPtr =>
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_equipmentlog_end_workout(
            thisPtr,
            FfiConverterDouble.INSTANCE.Lower(now), ref _status)
    ));

    public void Reading(string id, EquipmentRole role, double now) =>
        CallWithPointer(thisPtr =>
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_equipmentlog_reading(
            thisPtr,
            FfiConverterString.INSTANCE.Lower(id),
            FfiConverterTypeEquipmentRole.INSTANCE.Lower(role),
            FfiConverterDouble.INSTANCE.Lower(now), ref _status)
    ));

    /// <summary>
    /// Lowers the verdict array and the context, and returns null when the native side yields no
    /// report.
    /// </summary>
    public string? ReportJson(EquipmentVerdict[] verdicts, EquipmentContext context) =>
        CallWithPointer(thisPtr =>
            FfiConverterOptionalString.INSTANCE.Lift(_UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_equipmentlog_report_json(
            thisPtr,
            FfiConverterSequenceTypeEquipmentVerdict.INSTANCE.Lower(verdicts),
            FfiConverterTypeEquipmentContext.INSTANCE.Lower(context), ref _status)
    )));

    public void Services(string id, string[] uuids) =>
        CallWithPointer(thisPtr =>
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_equipmentlog_services(
            thisPtr,
            FfiConverterString.INSTANCE.Lower(id),
            FfiConverterSequenceString.INSTANCE.Lower(uuids), ref _status)
    ));

    public void StartWorkout(string workoutId, WorkoutMode mode, double now) =>
        CallWithPointer(thisPtr =>
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_equipmentlog_start_workout(
            thisPtr,
            FfiConverterString.INSTANCE.Lower(workoutId),
            FfiConverterTypeWorkoutMode.INSTANCE.Lower(mode),
            FfiConverterDouble.INSTANCE.Lower(now), ref _status)
    ));

    /// <summary>
    /// Lifts a sequence into an array, which may be empty.
    /// </summary>
    public EquipmentDevice[] WorkoutDevices() =>
        CallWithPointer(thisPtr =>
            FfiConverterSequenceTypeEquipmentDevice.INSTANCE.Lift(_UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
        _UniFFILib.uniffi_misavo_fn_method_equipmentlog_workout_devices(
            thisPtr, ref _status)
    )));

}

/// <summary>
/// Moves an EquipmentLog across the boundary as a bare ulong handle, either directly or written
/// into a big-endian stream.
/// </summary>
internal class FfiConverterTypeEquipmentLog: FfiConverter<EquipmentLog, ulong> {
    public static FfiConverterTypeEquipmentLog INSTANCE = new FfiConverterTypeEquipmentLog();

    public override ulong Lower(EquipmentLog value)
    {
        // Goes through CallWithPointer, so the value handed out is a fresh clone. It throws
        // ObjectDisposedException once this object's counter has reached 0.
        return value.CallWithPointer(thisPtr => thisPtr);
    }

    public override EquipmentLog Lift(ulong value)
    {
        // The new wrapper takes ownership of the handle with its own counter of 1 and frees it
        // when destroyed or finalized.
        return new EquipmentLog(value);
    }

    public override EquipmentLog Read(BigEndianStream stream)
    {
        return Lift(stream.ReadULong());
    }

    public override int AllocationSize(EquipmentLog value)
    {
        // A handle is a ulong, which takes 8 bytes on the stream.
        return 8;
    }

    public override void Write(EquipmentLog value, BigEndianStream stream)
    {
        // Write lowers first, so each write produces a separate cloned handle.
        stream.WriteULong(Lower(value));
    }
}
}
