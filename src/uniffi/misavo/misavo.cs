/*
 * Declares the managed side of a bridge to a native library. It holds the Cdecl delegate types and
 * the sequential structs that describe callback vtables and future completion results, a converter
 * that moves strings as UTF-8 bytes, and a class that owns a native tracker handle.
 * DistanceTracker keeps a handle from the native constructor and a call counter. Each method
 * raises the counter, hands a cloned handle to the native function through RustCall, and lowers
 * the counter afterwards, so the native object is freed only once Destroy has run and no call is
 * still in progress. FfiConverterTypeDistanceTracker passes trackers across the boundary as 8-byte
 * handles.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Text;
using System.IO;
using System.Buffers.Binary;


namespace uniffi.misavo {
// The static class with all the extern methods

internal static partial class _UniFFILib {
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong UniffiCallbackInterfaceClone(
        ulong handle);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiCallbackInterfaceFree(
        ulong handle);

    /// <summary>
    /// Signature for the log method of the log-sink vtable: level, target and message arrive as
    /// RustBuffer values, the return slot is a raw pointer, and failures are reported through the
    /// status passed by ref.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiCallbackInterfaceLogSinkMethod0(
        ulong uniffiHandle,
        RustBuffer level,
        RustBuffer target,
        RustBuffer message,
        IntPtr uniffiOutReturn,
        ref UniffiRustCallStatus _uniffi_out_err);
    /// <summary>
    /// C# structs are laid out sequentially by default, so the order free, clone, log must match
    /// the native vtable layout; each IntPtr is a pointer-sized slot.
    /// </summary>
    public struct UniffiVTableCallbackInterfaceLogSink
    {
        public IntPtr uniffiFree;
        public IntPtr uniffiClone;
        public IntPtr log;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiForeignFutureCompleteF32(
        ulong callbackData,
        UniffiForeignFutureResultF32 result);
    /// <summary>
    /// Every result struct below pairs a return value with the call status in that field order; the
    /// Void variant carries only the status.
    /// </summary>
    public struct UniffiForeignFutureResultF32
    {
        public float returnValue;
        public UniffiRustCallStatus callStatus;
    }


    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiForeignFutureCompleteF64(
        ulong callbackData,
        UniffiForeignFutureResultF64 result);
    public struct UniffiForeignFutureResultF64
    {
        public double returnValue;
        public UniffiRustCallStatus callStatus;
    }


    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiForeignFutureCompleteI16(
        ulong callbackData,
        UniffiForeignFutureResultI16 result);
    public struct UniffiForeignFutureResultI16
    {
        public short returnValue;
        public UniffiRustCallStatus callStatus;
    }


    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiForeignFutureCompleteI32(
        ulong callbackData,
        UniffiForeignFutureResultI32 result);
    public struct UniffiForeignFutureResultI32
    {
        public int returnValue;
        public UniffiRustCallStatus callStatus;
    }


    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiForeignFutureCompleteI64(
        ulong callbackData,
        UniffiForeignFutureResultI64 result);
    public struct UniffiForeignFutureResultI64
    {
        public long returnValue;
        public UniffiRustCallStatus callStatus;
    }


    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiForeignFutureCompleteI8(
        ulong callbackData,
        UniffiForeignFutureResultI8 result);
    public struct UniffiForeignFutureResultI8
    {
        public sbyte returnValue;
        public UniffiRustCallStatus callStatus;
    }


    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiForeignFutureCompleteRustBuffer(
        ulong callbackData,
        UniffiForeignFutureResultRustBuffer result);
    public struct UniffiForeignFutureResultRustBuffer
    {
        public RustBuffer returnValue;
        public UniffiRustCallStatus callStatus;
    }


    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiForeignFutureCompleteU16(
        ulong callbackData,
        UniffiForeignFutureResultU16 result);
    public struct UniffiForeignFutureResultU16
    {
        public ushort returnValue;
        public UniffiRustCallStatus callStatus;
    }


    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiForeignFutureCompleteU32(
        ulong callbackData,
        UniffiForeignFutureResultU32 result);
    public struct UniffiForeignFutureResultU32
    {
        public uint returnValue;
        public UniffiRustCallStatus callStatus;
    }


    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiForeignFutureCompleteU64(
        ulong callbackData,
        UniffiForeignFutureResultU64 result);
    public struct UniffiForeignFutureResultU64
    {
        public ulong returnValue;
        public UniffiRustCallStatus callStatus;
    }


    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiForeignFutureCompleteU8(
        ulong callbackData,
        UniffiForeignFutureResultU8 result);
    public struct UniffiForeignFutureResultU8
    {
        public byte returnValue;
        public UniffiRustCallStatus callStatus;
    }


    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiForeignFutureCompleteVoid(
        ulong callbackData,
        UniffiForeignFutureResultVoid result);
    public struct UniffiForeignFutureResultVoid
    {
        public UniffiRustCallStatus callStatus;
    }


    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiForeignFutureDroppedCallback(
        ulong handle);
    /// <summary>
    /// Pairs a handle with a pointer-sized free slot; the field order is part of the native layout.
    /// </summary>
    public struct UniffiForeignFutureDroppedCallbackStruct
    {
        public ulong handle;
        public IntPtr free;
    }


    /// <summary>
    /// The continuation receives the opaque data value it was registered with and an sbyte poll
    /// result.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UniffiRustFutureContinuationCallback(ulong data, sbyte pollResult);

}

internal class FfiConverterString: FfiConverter<String, RustBuffer> {
    public static FfiConverterString INSTANCE = new FfiConverterString();

    // Note: we don't inherit from FfiConverterRustBuffer, because we use a
    // special encoding when lowering/lifting.  We can use `RustBuffer.len` to
    // store our length and avoid writing it out to the buffer.
    public override String Lift(RustBuffer value) {
        try {
            // The checked cast throws OverflowException instead of wrapping to a negative count
            // when len exceeds int.MaxValue.
            byte[] utf8Bytes = value.AsStream().ReadBytes(checked((int)value.len));
            return Encoding.UTF8.GetString(utf8Bytes);
        } finally {
            // The buffer is freed even when reading or decoding throws, so a lifted buffer must
            // not be used again by the caller.
            RustBuffer.Free(value);
        }
    }

    public override String Read(BigEndianStream stream) {
        // Unlike Lift, the stream form carries a 4-byte length prefix; for "hé" (3 UTF-8 bytes) it
        // reads 3, then three bytes.
        int length = stream.ReadInt();
        byte[] utf8Bytes = stream.ReadBytes(length);
        return Encoding.UTF8.GetString(utf8Bytes);
    }

    public override RustBuffer Lower(String value) {
        // The buffer gets exactly the byte count and no prefix, because its len field carries the
        // length; an empty string allocates 0 bytes and writes nothing.
        byte[] utf8Bytes = Encoding.UTF8.GetBytes(value);
        RustBuffer buf = RustBuffer.Alloc(utf8Bytes.Length);
        buf.AsWriteableStream().WriteBytes(utf8Bytes);
        return buf;
    }

    public override int AllocationSize(String value) {
        int num_bytes = Encoding.UTF8.GetByteCount(value);
        // Matches Write: 4 bytes of prefix plus the payload, so "hé" needs 4 + 3 = 7.
        return sizeof(int) + num_bytes;
    }

    public override void Write(String value, BigEndianStream stream) {
        byte[] utf8Bytes = Encoding.UTF8.GetBytes(value);
        stream.WriteInt(utf8Bytes.Length);
        stream.WriteBytes(utf8Bytes);
    }
}

internal class DistanceTracker: IDistanceTracker, IDisposable {
    /// <summary>
    /// Native handle owned by this instance; it is never passed to methods directly, only clones of
    /// it are.
    /// </summary>
    protected ulong pointer;
    /// <summary>
    /// Set from 0 to 1 by the first Destroy call only.
    /// </summary>
    private int _wasDestroyed = 0;
    /// <summary>
    /// Starts at 1 for the owner's reference; each running call adds one, and whichever decrement
    /// reaches 0 frees the native object.
    /// </summary>
    private long _callCounter = 1;

    public DistanceTracker(ulong pointer) {
        this.pointer = pointer;
    }
    /// <summary>
    /// Lets an undisposed tracker still give up its reference when it is collected.
    /// </summary>
    ~DistanceTracker() {
        Destroy();
    }

    public DistanceTracker() : this(
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
    _UniFFILib.uniffi_misavo_fn_constructor_distancetracker_new(ref _status)))
    {
    }
    protected void FreeRustArcPtr() {
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => {
            _UniFFILib.uniffi_misavo_fn_free_distancetracker(this.pointer, ref _status);
        });
    }
    /// <summary>
    /// Produces a fresh handle from the native clone for each method call.
    /// </summary>
    protected ulong CloneRustArcPtr() {
        return _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) => {
            return _UniFFILib.uniffi_misavo_fn_clone_distancetracker(this.pointer, ref _status);
        });
    }

    /// <summary>
    /// Trace: on an idle tracker the counter goes 1 → 0 and frees at once; if a call is running the
    /// counter goes 2 → 1, and the call's own decrement frees the object when it finishes.
    /// </summary>
    public void Destroy() {
        // Only allow a single call to this method.
        if (System.Threading.Interlocked.CompareExchange(ref _wasDestroyed, 1, 0) == 0) {
            // This decrement always matches the initial count of 1 given at creation time.
            if (System.Threading.Interlocked.Decrement(ref _callCounter) == 0) {
                FreeRustArcPtr();
            }
        }
    }

    public void Dispose() {
        Destroy();
        // Destroy has already released the reference, so the finalizer has nothing left to do.
        GC.SuppressFinalize(this);
    }

    void IncrementCallCounter() {
        // Make sure we're still alive before incrementing
        long count;
        // Compare-and-swap loop: it refuses to step up from 0, so a freed object cannot be
        // revived, and it retries if another thread changed the counter between the read and the
        // swap.
        do {
            count = System.Threading.Interlocked.Read(ref _callCounter);
            if (count == 0) {
                throw new ObjectDisposedException($"'{GetType().Name}' object has already been destroyed");
            }
            // Stops count + 1 from wrapping to a negative value.
            if (count == long.MaxValue) {
                throw new OverflowException($"'{GetType().Name}' call counter would overflow");
            }
        } while (System.Threading.Interlocked.CompareExchange(ref _callCounter, count + 1, count) != count);
    }

    void DecrementCallCounter() {
        // This decrement always matches the increment we performed above.
        if (System.Threading.Interlocked.Decrement(ref _callCounter) == 0) {
            FreeRustArcPtr();
        }
    }

    /// <summary>
    /// The counter is raised before cloning, so a concurrent Destroy cannot free the object
    /// mid-call; the finally decrement runs even when the action throws.
    /// </summary>
    internal void CallWithPointer(Action<ulong> action) {
        IncrementCallCounter();
        try {
            action(CloneRustArcPtr());
        } finally {
            DecrementCallCounter();
        }
    }

    internal T CallWithPointer<T>(Func<ulong, T> func) {
        IncrementCallCounter();
        try {
            return func(CloneRustArcPtr());
        } finally {
            DecrementCallCounter();
        }
    }

    
    public void EndWorkout() {
        CallWithPointer(thisPtr =>
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
    _UniFFILib.uniffi_misavo_fn_method_distancetracker_end_workout(thisPtr, ref _status))
    );
    }
    
    /// <summary>
    /// The bool is lowered with FfiConverterBoolean and the native double result is lifted back
    /// through FfiConverterDouble.
    /// </summary>
    public double LinkLost(bool workoutActive) {
        return CallWithPointer(thisPtr =>
            FfiConverterDouble.INSTANCE.Lift(_UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
    _UniFFILib.uniffi_misavo_fn_method_distancetracker_link_lost(thisPtr, FfiConverterBoolean.INSTANCE.Lower(workoutActive), ref _status)))
    );
    }
    
    public void StartWorkout() {
        CallWithPointer(thisPtr =>
            _UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
    _UniFFILib.uniffi_misavo_fn_method_distancetracker_start_workout(thisPtr, ref _status))
    );
    }
    
    /// <summary>
    /// machineMeters may be null and is lowered through the optional-double converter; the native
    /// result is lifted into a DistanceReading.
    /// </summary>
    public DistanceReading Track(double now, double speedMps, double? machineMeters) {
        return CallWithPointer(thisPtr =>
            FfiConverterTypeDistanceReading.INSTANCE.Lift(_UniffiHelpers.RustCall((ref UniffiRustCallStatus _status) =>
    _UniFFILib.uniffi_misavo_fn_method_distancetracker_track(thisPtr, FfiConverterDouble.INSTANCE.Lower(now), FfiConverterDouble.INSTANCE.Lower(speedMps), FfiConverterOptionalDouble.INSTANCE.Lower(machineMeters), ref _status)))
    );
    }
    

}

internal class FfiConverterTypeDistanceTracker: FfiConverter<DistanceTracker, ulong> {
    public static FfiConverterTypeDistanceTracker INSTANCE = new FfiConverterTypeDistanceTracker();

    public override ulong Lower(DistanceTracker value) {
        // Yields a cloned handle, not the stored pointer, obtained under the same counter guard as
        // a method call, so it throws ObjectDisposedException on a destroyed tracker.
        return value.CallWithPointer(thisPtr => thisPtr);
    }

    public override DistanceTracker Lift(ulong value) {
        // The new wrapper takes ownership of the handle with its counter at 1.
        return new DistanceTracker(value);
    }

    public override DistanceTracker Read(BigEndianStream stream) {
        return Lift(stream.ReadULong());
    }

    public override int AllocationSize(DistanceTracker value) {
        // A handle is a ulong, so it always takes 8 bytes, matching WriteULong.
        return 8;
    }

    public override void Write(DistanceTracker value, BigEndianStream stream) {
        stream.WriteULong(Lower(value));
    }
}
}
