using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace uniffi.misavo;

/// <summary>
/// Layout must match the native RustBuffer: capacity, then len, then the data pointer, 24 bytes in
/// all. Buffers are allocated and freed by the native side only.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct RustBuffer {
    public ulong capacity;
    public ulong len;
    public IntPtr data;

    /// <summary>
    /// The native side returns len equal to size, which FfiConverterString.Lower relies on, since it
    /// writes the bytes without setting len.
    /// </summary>
    public static RustBuffer Alloc(int size) {
        return _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) => {
            return _UniFFILib.ffi_misavo_rustbuffer_alloc(Convert.ToUInt64(size), ref status);
        });
    }

    public static void Free(RustBuffer buffer) {
        _UniffiHelpers.RustCall((ref UniffiRustCallStatus status) => {
            _UniFFILib.ffi_misavo_rustbuffer_free(buffer, ref status);
        });
    }

    public BigEndianStream AsStream() {
        unsafe {
            return new BigEndianStream(new UnmanagedMemoryStream((byte*)data.ToPointer(), Convert.ToInt64(len)));
        }
    }

    /// <summary>
    /// Writes may use the whole capacity; the caller records how much was written in len.
    /// </summary>
    public BigEndianStream AsWriteableStream() {
        unsafe {
            return new BigEndianStream(new UnmanagedMemoryStream((byte*)data.ToPointer(), Convert.ToInt64(capacity), Convert.ToInt64(capacity), FileAccess.Write));
        }
    }
}

/// <summary>
/// Code 0 is success, 1 a declared error whose error_buf holds the serialized error, 2 an
/// unexpected error or panic whose error_buf holds the message as a plain UTF-8 string.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct UniffiRustCallStatus {
    public sbyte code;
    public RustBuffer error_buf;

    public bool IsSuccess() {
        return code == 0;
    }

    public bool IsError() {
        return code == 1;
    }

    public bool IsPanic() {
        return code == 2;
    }
}

internal class UniffiException: Exception {
    public UniffiException(): base() {}
    public UniffiException(string message): base(message) {}
}

internal class InternalException: UniffiException {
    public InternalException(string message): base(message) {}
}

internal class PanicException: UniffiException {
    public PanicException(string message): base(message) {}
}

internal class UniffiContractVersionException: UniffiException {
    public UniffiContractVersionException(string message): base(message) {}
}

internal class UniffiContractChecksumException: UniffiException {
    public UniffiContractChecksumException(string message): base(message) {}
}

/// <summary>
/// Used by the calls that declare no error: a code 1 there means the library and these bindings
/// disagree.
/// </summary>
internal class NullCallStatusErrorHandler: CallStatusErrorHandler<UniffiException> {
    public static NullCallStatusErrorHandler INSTANCE = new NullCallStatusErrorHandler();

    public UniffiException Lift(RustBuffer error_buf) {
        RustBuffer.Free(error_buf);
        return new InternalException("library has returned an error not declared in UNIFFI interface file");
    }
}

// Helpers for calling Rust
internal static class _UniffiHelpers {
    public delegate void RustCallAction(ref UniffiRustCallStatus status);
    public delegate U RustCallFunc<out U>(ref UniffiRustCallStatus status);

    // Call a rust function that returns a Result<>.  Pass in the Error class companion that corresponds to the Err
    public static U RustCallWithError<U, E>(CallStatusErrorHandler<E> errorHandler, RustCallFunc<U> callback)
        where E: UniffiException
    {
        var status = new UniffiRustCallStatus();
        var return_value = callback(ref status);
        if (status.IsSuccess()) {
            return return_value;
        } else if (status.IsError()) {
            throw errorHandler.Lift(status.error_buf);
        } else if (status.IsPanic()) {
            // When the panic message itself could not be built, the buffer comes back empty.
            if (status.error_buf.len > 0) {
                throw new PanicException(FfiConverterString.INSTANCE.Lift(status.error_buf));
            } else {
                throw new PanicException("Rust panic");
            }
        } else {
            throw new InternalException($"Unknown rust call status: {status.code}");
        }
    }

    public static void RustCallWithError<E>(CallStatusErrorHandler<E> errorHandler, RustCallAction callback)
        where E: UniffiException
    {
        RustCallWithError(errorHandler, (ref UniffiRustCallStatus status) => {
            callback(ref status);
            return 0;
        });
    }

    // Call a rust function that returns a plain value
    public static U RustCall<U>(RustCallFunc<U> callback) {
        return RustCallWithError(NullCallStatusErrorHandler.INSTANCE, callback);
    }

    public static void RustCall(RustCallAction callback) {
        RustCall((ref UniffiRustCallStatus status) => {
            callback(ref status);
            return 0;
        });
    }
}

/// <summary>
/// Everything inside a RustBuffer is big-endian. Reading past the end throws
/// InternalException rather than returning zeros.
/// </summary>
internal class BigEndianStream {
    Stream stream;

    public BigEndianStream(Stream stream) {
        this.stream = stream;
    }

    public bool HasRemaining() {
        return (stream.Length - stream.Position) > 0;
    }

    public long Position {
        get => stream.Position;
    }

    public void WriteBytes(byte[] value) {
        stream.Write(value, 0, value.Length);
    }

    public void WriteByte(byte value) {
        stream.WriteByte(value);
    }

    public void WriteUShort(ushort value) {
        stream.WriteByte((byte)(value >> 8));
        stream.WriteByte((byte)value);
    }

    public void WriteUInt(uint value) {
        stream.WriteByte((byte)(value >> 24));
        stream.WriteByte((byte)(value >> 16));
        stream.WriteByte((byte)(value >> 8));
        stream.WriteByte((byte)value);
    }

    public void WriteULong(ulong value) {
        WriteUInt((uint)(value >> 32));
        WriteUInt((uint)value);
    }

    public void WriteInt(int value) {
        WriteUInt((uint)value);
    }

    public void WriteLong(long value) {
        WriteULong((ulong)value);
    }

    public void WriteDouble(double value) {
        WriteLong(BitConverter.DoubleToInt64Bits(value));
    }

    public byte[] ReadBytes(int length) {
        CheckRemaining(length);
        byte[] result = new byte[length];
        stream.ReadExactly(result, 0, length);
        return result;
    }

    public byte ReadByte() {
        CheckRemaining(1);
        return Convert.ToByte(stream.ReadByte());
    }

    public ushort ReadUShort() {
        CheckRemaining(2);
        return (ushort)(stream.ReadByte() << 8 | stream.ReadByte());
    }

    public uint ReadUInt() {
        CheckRemaining(4);
        return (uint)(stream.ReadByte() << 24
            | stream.ReadByte() << 16
            | stream.ReadByte() << 8
            | stream.ReadByte());
    }

    public ulong ReadULong() {
        return (ulong)ReadUInt() << 32 | (ulong)ReadUInt();
    }

    public int ReadInt() {
        return (int)ReadUInt();
    }

    public long ReadLong() {
        return (long)ReadULong();
    }

    public double ReadDouble() {
        return BitConverter.Int64BitsToDouble(ReadLong());
    }

    private void CheckRemaining(int length) {
        if (stream.Length - stream.Position < length) {
            throw new InternalException($"buffer underflow: {length} bytes wanted, {stream.Length - stream.Position} left");
        }
    }
}

// The FfiConverter interface handles converter types to and from the FFI
internal abstract class FfiConverter<CsType, FfiType> {
    // Convert an FFI type to a C# type
    public abstract CsType Lift(FfiType value);

    // Convert C# type to an FFI type
    public abstract FfiType Lower(CsType value);

    // Read a C# type from a `ByteBuffer`
    public abstract CsType Read(BigEndianStream stream);

    // Calculate bytes to allocate when creating a `RustBuffer`
    public abstract int AllocationSize(CsType value);

    // Write a C# type to a `ByteBuffer`
    public abstract void Write(CsType value, BigEndianStream stream);

    /// <summary>
    /// Sets len to the bytes actually written, and frees the buffer if writing throws.
    /// </summary>
    public RustBuffer LowerIntoRustBuffer(CsType value) {
        var rbuf = RustBuffer.Alloc(AllocationSize(value));
        try {
            var stream = rbuf.AsWriteableStream();
            Write(value, stream);
            rbuf.len = Convert.ToUInt64(stream.Position);
            return rbuf;
        } catch {
            RustBuffer.Free(rbuf);
            throw;
        }
    }

    /// <summary>
    /// The buffer is freed whatever happens, and bytes left over after the value mean the two
    /// sides disagree on the layout.
    /// </summary>
    protected CsType LiftFromRustBuffer(RustBuffer rbuf) {
        var stream = rbuf.AsStream();
        try {
            var item = Read(stream);
            if (stream.HasRemaining()) {
                throw new InternalException("junk remaining in buffer after lifting, something is very wrong!!");
            }
            return item;
        } finally {
            RustBuffer.Free(rbuf);
        }
    }
}

// FfiConverter that uses `RustBuffer` as the FfiType
internal abstract class FfiConverterRustBuffer<CsType>: FfiConverter<CsType, RustBuffer> {
    public override CsType Lift(RustBuffer value) {
        return LiftFromRustBuffer(value);
    }

    public override RustBuffer Lower(CsType value) {
        return LowerIntoRustBuffer(value);
    }
}

/// <summary>
/// A boolean crosses the boundary as an sbyte, 0 or 1; any nonzero value reads as true.
/// </summary>
internal class FfiConverterBoolean: FfiConverter<bool, sbyte> {
    public static FfiConverterBoolean INSTANCE = new FfiConverterBoolean();

    public override bool Lift(sbyte value) {
        return value != 0;
    }

    public override bool Read(BigEndianStream stream) {
        return Lift((sbyte)stream.ReadByte());
    }

    public override sbyte Lower(bool value) {
        return value ? (sbyte)1 : (sbyte)0;
    }

    public override int AllocationSize(bool value) {
        return 1;
    }

    public override void Write(bool value, BigEndianStream stream) {
        stream.WriteByte((byte)Lower(value));
    }
}

internal class FfiConverterInt8: FfiConverter<sbyte, sbyte> {
    public static FfiConverterInt8 INSTANCE = new FfiConverterInt8();

    public override sbyte Lift(sbyte value) {
        return value;
    }

    public override sbyte Read(BigEndianStream stream) {
        return (sbyte)stream.ReadByte();
    }

    public override sbyte Lower(sbyte value) {
        return value;
    }

    public override int AllocationSize(sbyte value) {
        return 1;
    }

    public override void Write(sbyte value, BigEndianStream stream) {
        stream.WriteByte((byte)value);
    }
}

internal class FfiConverterUInt8: FfiConverter<byte, byte> {
    public static FfiConverterUInt8 INSTANCE = new FfiConverterUInt8();

    public override byte Lift(byte value) {
        return value;
    }

    public override byte Read(BigEndianStream stream) {
        return stream.ReadByte();
    }

    public override byte Lower(byte value) {
        return value;
    }

    public override int AllocationSize(byte value) {
        return 1;
    }

    public override void Write(byte value, BigEndianStream stream) {
        stream.WriteByte(value);
    }
}

internal class FfiConverterUInt16: FfiConverter<ushort, ushort> {
    public static FfiConverterUInt16 INSTANCE = new FfiConverterUInt16();

    public override ushort Lift(ushort value) {
        return value;
    }

    public override ushort Read(BigEndianStream stream) {
        return stream.ReadUShort();
    }

    public override ushort Lower(ushort value) {
        return value;
    }

    public override int AllocationSize(ushort value) {
        return 2;
    }

    public override void Write(ushort value, BigEndianStream stream) {
        stream.WriteUShort(value);
    }
}

internal class FfiConverterInt32: FfiConverter<int, int> {
    public static FfiConverterInt32 INSTANCE = new FfiConverterInt32();

    public override int Lift(int value) {
        return value;
    }

    public override int Read(BigEndianStream stream) {
        return stream.ReadInt();
    }

    public override int Lower(int value) {
        return value;
    }

    public override int AllocationSize(int value) {
        return 4;
    }

    public override void Write(int value, BigEndianStream stream) {
        stream.WriteInt(value);
    }
}

internal class FfiConverterUInt32: FfiConverter<uint, uint> {
    public static FfiConverterUInt32 INSTANCE = new FfiConverterUInt32();

    public override uint Lift(uint value) {
        return value;
    }

    public override uint Read(BigEndianStream stream) {
        return stream.ReadUInt();
    }

    public override uint Lower(uint value) {
        return value;
    }

    public override int AllocationSize(uint value) {
        return 4;
    }

    public override void Write(uint value, BigEndianStream stream) {
        stream.WriteUInt(value);
    }
}

internal class FfiConverterInt64: FfiConverter<long, long> {
    public static FfiConverterInt64 INSTANCE = new FfiConverterInt64();

    public override long Lift(long value) {
        return value;
    }

    public override long Read(BigEndianStream stream) {
        return stream.ReadLong();
    }

    public override long Lower(long value) {
        return value;
    }

    public override int AllocationSize(long value) {
        return 8;
    }

    public override void Write(long value, BigEndianStream stream) {
        stream.WriteLong(value);
    }
}

internal class FfiConverterUInt64: FfiConverter<ulong, ulong> {
    public static FfiConverterUInt64 INSTANCE = new FfiConverterUInt64();

    public override ulong Lift(ulong value) {
        return value;
    }

    public override ulong Read(BigEndianStream stream) {
        return stream.ReadULong();
    }

    public override ulong Lower(ulong value) {
        return value;
    }

    public override int AllocationSize(ulong value) {
        return 8;
    }

    public override void Write(ulong value, BigEndianStream stream) {
        stream.WriteULong(value);
    }
}

internal class FfiConverterDouble: FfiConverter<double, double> {
    public static FfiConverterDouble INSTANCE = new FfiConverterDouble();

    public override double Lift(double value) {
        return value;
    }

    public override double Read(BigEndianStream stream) {
        return stream.ReadDouble();
    }

    public override double Lower(double value) {
        return value;
    }

    public override int AllocationSize(double value) {
        return 8;
    }

    public override void Write(double value, BigEndianStream stream) {
        stream.WriteDouble(value);
    }
}

/// <summary>
/// Bytes carry their own 4-byte length, at top level too, unlike a top-level string.
/// </summary>
internal class FfiConverterByteArray: FfiConverterRustBuffer<byte[]> {
    public static FfiConverterByteArray INSTANCE = new FfiConverterByteArray();

    public override byte[] Read(BigEndianStream stream) {
        var length = stream.ReadInt();
        return stream.ReadBytes(length);
    }

    public override int AllocationSize(byte[] value) {
        return 4 + value.Length;
    }

    public override void Write(byte[] value, BigEndianStream stream) {
        stream.WriteInt(value.Length);
        stream.WriteBytes(value);
    }
}

/// <summary>
/// Hands out a ulong for each object it is given, so the native side can keep a reference to a
/// managed object without a pointer to it.
/// </summary>
internal class ConcurrentHandleMap<T> where T: notnull {
    Dictionary<ulong, T> map = new Dictionary<ulong, T>();
    Object lock_ = new Object();
    ulong currentHandle = 0;

    public ulong Insert(T obj) {
        lock (lock_) {
            currentHandle += 1;
            map[currentHandle] = obj;
            return currentHandle;
        }
    }

    public bool TryGet(ulong handle, out T result) {
        lock (lock_) {
            #pragma warning disable 8601 // Possible null reference assignment
            return map.TryGetValue(handle, out result);
            #pragma warning restore 8601
        }
    }

    public void Remove(ulong handle) {
        lock (lock_) {
            map.Remove(handle);
        }
    }
}

/// <summary>
/// A LogSink crosses the boundary as a handle into this map. The native side owns each handle it
/// is given and gives it back through the vtable's free.
/// </summary>
internal class FfiConverterTypeLogSink: FfiConverter<LogSink, ulong> {
    public static FfiConverterTypeLogSink INSTANCE = new FfiConverterTypeLogSink();

    public ConcurrentHandleMap<LogSink> handleMap = new ConcurrentHandleMap<LogSink>();

    public override ulong Lower(LogSink value) {
        return handleMap.Insert(value);
    }

    public override LogSink Lift(ulong value) {
        if (handleMap.TryGet(value, out var uniffiCallback)) {
            return uniffiCallback;
        } else {
            throw new InternalException($"No callback in handlemap '{value}'");
        }
    }

    public override LogSink Read(BigEndianStream stream) {
        return Lift(stream.ReadULong());
    }

    public override int AllocationSize(LogSink value) {
        return 8;
    }

    public override void Write(LogSink value, BigEndianStream stream) {
        stream.WriteULong(Lower(value));
    }
}

/// <summary>
/// The vtable the native side calls a LogSink through. The delegates and the pinned table are held
/// in static fields, since the native side keeps the table's address for the life of the process.
/// </summary>
internal static class UniffiCallbackInterfaceLogSink {
    static _UniFFILib.UniffiCallbackInterfaceLogSinkMethod0 _log = Log;
    static _UniFFILib.UniffiCallbackInterfaceFree _free = UniffiFree;
    static _UniFFILib.UniffiCallbackInterfaceClone _clone = UniffiClone;
    static GCHandle _vtable;

    /// <summary>
    /// level arrives as a serialized LogLevel, target and message as plain UTF-8 strings; the lifts
    /// free all three buffers. An exception from the sink goes back as code 2 with its message.
    /// </summary>
    static void Log(ulong uniffiHandle, RustBuffer level, RustBuffer target, RustBuffer message, IntPtr uniffiOutReturn, ref UniffiRustCallStatus _uniffi_out_err) {
        try {
            var sink = FfiConverterTypeLogSink.INSTANCE.Lift(uniffiHandle);
            sink.Log(FfiConverterTypeLogLevel.INSTANCE.Lift(level), FfiConverterString.INSTANCE.Lift(target), FfiConverterString.INSTANCE.Lift(message));
        } catch (Exception e) {
            _uniffi_out_err.code = 2;
            _uniffi_out_err.error_buf = FfiConverterString.INSTANCE.Lower(e.ToString());
        }
    }

    static void UniffiFree(ulong handle) {
        FfiConverterTypeLogSink.INSTANCE.handleMap.Remove(handle);
    }

    static ulong UniffiClone(ulong handle) {
        return FfiConverterTypeLogSink.INSTANCE.handleMap.Insert(FfiConverterTypeLogSink.INSTANCE.Lift(handle));
    }

    public static void Register() {
        _vtable = GCHandle.Alloc(new _UniFFILib.UniffiVTableCallbackInterfaceLogSink {
            uniffiFree = Marshal.GetFunctionPointerForDelegate(_free),
            uniffiClone = Marshal.GetFunctionPointerForDelegate(_clone),
            log = Marshal.GetFunctionPointerForDelegate(_log),
        }, GCHandleType.Pinned);
        _UniFFILib.uniffi_misavo_fn_init_callback_vtable_logsink(_vtable.AddrOfPinnedObject());
    }
}
