/*
 * Defines a workout summary record, a six-variant control result and a decode error exception,
 * each paired with a converter that reads, sizes and writes it over a BigEndianStream. Each Write
 * emits fields in declaration order, AllocationSize adds up the same fields so a buffer can be
 * sized before writing, and Read consumes them in that same order. Adding, removing or reordering
 * a field therefore means changing all three methods together. Variants are encoded as a 4-byte
 * integer tag starting at 1, followed by any payload, and unknown tags or unmatched values raise
 * InternalException.
 */
#pragma warning disable 105
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32.SafeHandles;
#pragma warning restore 105

namespace uniffi.misavo;

/// <summary>
/// Positional record with thirteen fields and value equality; the parameter order here is the wire
/// order that FfiConverterTypeWorkoutSummary reads and writes, so reordering parameters changes the
/// encoding.
/// </summary>
internal record WorkoutSummary(
    String Mode
    , long ElapsedSeconds
    , long EngineSeconds
    , double DistanceMeters
    , double AvgSpeedMps
    , double MaxSpeedMps
    , double AvgPowerWatts
    , double MaxPowerWatts
    , double AvgHeartRateBpm
    , double MaxHeartRateBpm
    , double AvgCadenceRpm
    , double AvgInclinePercent
    , long SampleCount
) {
}

internal class FfiConverterTypeWorkoutSummary: FfiConverterRustBuffer<WorkoutSummary> {
    /// <summary>
    /// Shared instance that the Read, Write and AllocationSize paths call instead of creating new
    /// converters.
    /// </summary>
    public static FfiConverterTypeWorkoutSummary INSTANCE = new FfiConverterTypeWorkoutSummary();

    
    /// <summary>
    /// Each argument reads one field, and C# evaluates arguments left to right, so the stream must
    /// hold a string, two int64 values, nine doubles and a final int64, in exactly that sequence.
    /// </summary>
    public override WorkoutSummary Read(BigEndianStream stream) {
        return new WorkoutSummary(
            FfiConverterString.INSTANCE.Read(stream),
            FfiConverterInt64.INSTANCE.Read(stream),
            FfiConverterInt64.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterInt64.INSTANCE.Read(stream)
        );
    }

    /// <summary>
    /// Must count every field that Write emits, or the buffer sized from this total will not match
    /// the bytes Write produces.
    /// </summary>
    public override int AllocationSize(WorkoutSummary value) {
        return
            FfiConverterString.INSTANCE.AllocationSize(value.Mode) +
            FfiConverterInt64.INSTANCE.AllocationSize(value.ElapsedSeconds) +
            FfiConverterInt64.INSTANCE.AllocationSize(value.EngineSeconds) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.DistanceMeters) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.AvgSpeedMps) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.MaxSpeedMps) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.AvgPowerWatts) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.MaxPowerWatts) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.AvgHeartRateBpm) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.MaxHeartRateBpm) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.AvgCadenceRpm) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.AvgInclinePercent) +
            FfiConverterInt64.INSTANCE.AllocationSize(value.SampleCount);
    }

    /// <summary>
    /// Same field order as Read: Mode first, then the two second counts, the nine doubles from
    /// DistanceMeters to AvgInclinePercent, and SampleCount last.
    /// </summary>
    public override void Write(WorkoutSummary value, BigEndianStream stream) {
        FfiConverterString.INSTANCE.Write(value.Mode, stream);
        FfiConverterInt64.INSTANCE.Write(value.ElapsedSeconds, stream);
        FfiConverterInt64.INSTANCE.Write(value.EngineSeconds, stream);
        FfiConverterDouble.INSTANCE.Write(value.DistanceMeters, stream);
        FfiConverterDouble.INSTANCE.Write(value.AvgSpeedMps, stream);
        FfiConverterDouble.INSTANCE.Write(value.MaxSpeedMps, stream);
        FfiConverterDouble.INSTANCE.Write(value.AvgPowerWatts, stream);
        FfiConverterDouble.INSTANCE.Write(value.MaxPowerWatts, stream);
        FfiConverterDouble.INSTANCE.Write(value.AvgHeartRateBpm, stream);
        FfiConverterDouble.INSTANCE.Write(value.MaxHeartRateBpm, stream);
        FfiConverterDouble.INSTANCE.Write(value.AvgCadenceRpm, stream);
        FfiConverterDouble.INSTANCE.Write(value.AvgInclinePercent, stream);
        FfiConverterInt64.INSTANCE.Write(value.SampleCount, stream);
    }
}


/// <summary>
/// Closed set of outcomes modeled as nested records; only Unexpected carries data, a single byte
/// Code, so the others compare equal to any instance of the same variant.
/// </summary>
internal record ControlResult {
    public record Success(): ControlResult();

    public record NotSupported(): ControlResult();

    public record InvalidParameter(): ControlResult();

    public record OperationFailed(): ControlResult();

    public record ControlNotPermitted(): ControlResult();

    public record Unexpected(
        byte Code
    ): ControlResult();
}

internal class FfiConverterTypeControlResult : FfiConverterRustBuffer<ControlResult> {
    /// <summary>
    /// Typed as the base converter, so callers use it only through the Read, AllocationSize and
    /// Write overrides.
    /// </summary>
    public static FfiConverterRustBuffer<ControlResult> INSTANCE = new FfiConverterTypeControlResult();

    /// <summary>
    /// Reads a 4-byte tag first; tags 1 to 5 produce payload-free variants, while tag 6 consumes
    /// one more value through the UInt8 converter, e.g. tag 6 followed by byte 9 yields
    /// Unexpected(9).
    /// </summary>
    public override ControlResult Read(BigEndianStream stream) {
        var value = stream.ReadInt();
        switch (value) {
            case 1:
                return new ControlResult.Success();
            case 2:
                return new ControlResult.NotSupported();
            case 3:
                return new ControlResult.InvalidParameter();
            case 4:
                return new ControlResult.OperationFailed();
            case 5:
                return new ControlResult.ControlNotPermitted();
            case 6:
                return new ControlResult.Unexpected(
                    FfiConverterUInt8.INSTANCE.Read(stream)
                    );
            // Any tag outside 1 to 6, such as 0 or 7, stops decoding with an exception rather than
            // returning a guessed variant.
            default:
                throw new InternalException(String.Format("invalid enum value '{0}' in FfiConverterTypeControlResult.Read()", value));
        }
    }

    /// <summary>
    /// Every variant costs the 4-byte tag; only Unexpected adds its byte payload's size on top.
    /// </summary>
    public override int AllocationSize(ControlResult value) {
        switch (value) {
            case ControlResult.Success:
                return 4;
            case ControlResult.NotSupported:
                return 4;
            case ControlResult.InvalidParameter:
                return 4;
            case ControlResult.OperationFailed:
                return 4;
            case ControlResult.ControlNotPermitted:
                return 4;
            case ControlResult.Unexpected(var Code):
                return 4
                      + FfiConverterUInt8.INSTANCE.AllocationSize(Code);
            // Type patterns never match null, so a null value lands here and throws, as does any
            // other ControlResult subclass not listed above.
            default:
                throw new InternalException(String.Format("invalid enum value '{0}' in FfiConverterTypeControlResult.AllocationSize()", value));
        }
    }

    /// <summary>
    /// The tag numbers written here must stay identical to the ones Read switches on, or a round
    /// trip would decode a different variant.
    /// </summary>
    public override void Write(ControlResult value, BigEndianStream stream) {
        switch (value) {
            case ControlResult.Success:
                stream.WriteInt(1);
                break;
            case ControlResult.NotSupported:
                stream.WriteInt(2);
                break;
            case ControlResult.InvalidParameter:
                stream.WriteInt(3);
                break;
            case ControlResult.OperationFailed:
                stream.WriteInt(4);
                break;
            case ControlResult.ControlNotPermitted:
                stream.WriteInt(5);
                break;
            case ControlResult.Unexpected(var Code):
                stream.WriteInt(6);
                FfiConverterUInt8.INSTANCE.Write(Code, stream);
                break;
            default:
                throw new InternalException(String.Format("invalid enum value '{0}' in FfiConverterTypeControlResult.Write()", value));
        }
    }
}



/// <summary>
/// Constructors are private, so instances come only from the nested variant classes, which pass a
/// message up to UniffiException.
/// </summary>
internal class DecodeException: UniffiException {
    private DecodeException() : base() {}

    private DecodeException(string message) : base(message) { }

    // Each variant is a nested class

    public class Truncated(String @field, uint needed, uint len) : DecodeException(
            "@field=" + @field + ", " +
            "@needed=" + needed + ", " +
            "@len=" + len
    ) {
        public String @field = @field;
        public uint needed = needed;
        public uint len = len;
    }
    
}

/// <summary>
/// Acts both as the byte converter for DecodeException and as its CallStatusErrorHandler, through
/// the single shared INSTANCE.
/// </summary>
internal class FfiConverterTypeDecodeError : FfiConverterRustBuffer<DecodeException>, CallStatusErrorHandler<DecodeException> {
    public static FfiConverterTypeDecodeError INSTANCE = new FfiConverterTypeDecodeError();

    /// <summary>
    /// Tag 1 is the only known variant; its payload is a string followed by two uint32 values, read
    /// in the order the Truncated constructor takes them: field, needed, len.
    /// </summary>
    public override DecodeException Read(BigEndianStream stream) {
        int value = stream.ReadInt();
        switch (value) {
            case 1:
                return new DecodeException.Truncated(
                    FfiConverterString.INSTANCE.Read(stream)
                , 
                    FfiConverterUInt32.INSTANCE.Read(stream)
                , 
                    FfiConverterUInt32.INSTANCE.Read(stream)
                );
            default:
                throw new InternalException(String.Format("invalid error value '{0}' in FfiConverterTypeDecodeError.Read()", value));
        }
    }

    /// <summary>
    /// For Truncated the total is the 4-byte tag plus the string's size plus the two uint32 sizes;
    /// any other DecodeException subtype, or null, throws.
    /// </summary>
    public override int AllocationSize(DecodeException value) {
        switch (value) {
            case DecodeException.Truncated truncated:
                return 4
                    + FfiConverterString.INSTANCE.AllocationSize(truncated.@field)
                    + FfiConverterUInt32.INSTANCE.AllocationSize(truncated.needed)
                    + FfiConverterUInt32.INSTANCE.AllocationSize(truncated.len);
            default:
                throw new InternalException(String.Format("invalid error value '{0}' in FfiConverterTypeDecodeError.AllocationSize()", value));
        }
    }

    /// <summary>
    /// Writes the tag 1, then field, needed and len in the same order Read expects; other subtypes
    /// throw instead of writing a partial record.
    /// </summary>
    public override void Write(DecodeException value, BigEndianStream stream) {
        switch (value) {
            case DecodeException.Truncated truncated:
                stream.WriteInt(1);
                FfiConverterString.INSTANCE.Write(truncated.@field, stream);
                FfiConverterUInt32.INSTANCE.Write(truncated.needed, stream);
                FfiConverterUInt32.INSTANCE.Write(truncated.len, stream);
                break;
            default:
                throw new InternalException(String.Format("invalid error value '{0}' in FfiConverterTypeDecodeError.Write()", value));
        }
    }

}
