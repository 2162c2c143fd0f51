/*
 * Defines immutable records for workout plan steps, ride controls, running speed and cadence, and
 * sample input. It also gives three of them converters that move a value through a big-endian
 * stream one field at a time. Each converter's Read, AllocationSize and Write walk the same fields
 * in the same order. Changing the order or a field's type in one place without the others puts
 * every later field out of step.
 */
using System;
using System.Runtime.CompilerServices;

namespace uniffi.misavo {
/// <summary>
/// Nullable members travel through optional converters, so a null is written as a null and not as
/// zero.
/// </summary>
internal record PlanStep (
    string? Name,
    double Duration,
    double? DistanceMeters,
    bool InMeters,
    double? UntilMeters,
    double StartValue,
    double EndValue,
    bool Erg,
    bool Open,
    double CumulativeStart
) {}
/// <summary>
/// Read builds the record from the stream in constructor-argument order, so the stream order must
/// match the record's positional parameters.
/// </summary>
internal class FfiConverterTypePlanStep: FfiConverterRustBuffer<PlanStep> {
    /// <summary>
    /// A single shared instance that holds no state, so all callers can reuse it.
    /// </summary>
    public static FfiConverterTypePlanStep INSTANCE = new FfiConverterTypePlanStep();

    /// <summary>
    /// Each nested Read consumes its field's bytes and moves the stream forward, so the arguments
    /// must stay in this exact order.
    /// </summary>
    public override PlanStep Read(BigEndianStream stream) {
        return new PlanStep(
            FfiConverterOptionalString.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterOptionalDouble.INSTANCE.Read(stream),
            FfiConverterBoolean.INSTANCE.Read(stream),
            FfiConverterOptionalDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterBoolean.INSTANCE.Read(stream),
            FfiConverterBoolean.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream)
        );
    }

    /// <summary>
    /// Adds up each field's own size, and the optional fields report their size depending on
    /// whether the value is null. The total must equal the bytes Write puts out, or the buffer will
    /// be too small or too large.
    /// </summary>
    public override int AllocationSize(PlanStep value) {
        return
            FfiConverterOptionalString.INSTANCE.AllocationSize(value.Name) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.Duration) +
            FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.DistanceMeters) +
            FfiConverterBoolean.INSTANCE.AllocationSize(value.InMeters) +
            FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.UntilMeters) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.StartValue) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.EndValue) +
            FfiConverterBoolean.INSTANCE.AllocationSize(value.Erg) +
            FfiConverterBoolean.INSTANCE.AllocationSize(value.Open) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.CumulativeStart);
    }

    /// <summary>
    /// Writes the fields in the same order that Read expects, ending with CumulativeStart.
    /// </summary>
    public override void Write(PlanStep value, BigEndianStream stream) {
            FfiConverterOptionalString.INSTANCE.Write(value.Name, stream);
            FfiConverterDouble.INSTANCE.Write(value.Duration, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.DistanceMeters, stream);
            FfiConverterBoolean.INSTANCE.Write(value.InMeters, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.UntilMeters, stream);
            FfiConverterDouble.INSTANCE.Write(value.StartValue, stream);
            FfiConverterDouble.INSTANCE.Write(value.EndValue, stream);
            FfiConverterBoolean.INSTANCE.Write(value.Erg, stream);
            FfiConverterBoolean.INSTANCE.Write(value.Open, stream);
            FfiConverterDouble.INSTANCE.Write(value.CumulativeStart, stream);
    }
}
/// <summary>
/// Holds one unsigned 32-bit value and two signed 32-bit values.
/// </summary>
internal record RideControls (
    uint Pressed,
    int LeftPaddle,
    int RightPaddle
) {}
/// <summary>
/// Has no optional fields, so every value has the same size: 4 + 4 + 4 = 12 bytes if each 32-bit
/// field takes four.
/// </summary>
internal class FfiConverterTypeRideControls: FfiConverterRustBuffer<RideControls> {
    public static FfiConverterTypeRideControls INSTANCE = new FfiConverterTypeRideControls();

    public override RideControls Read(BigEndianStream stream) {
        return new RideControls(
            FfiConverterUInt32.INSTANCE.Read(stream),
            FfiConverterInt32.INSTANCE.Read(stream),
            FfiConverterInt32.INSTANCE.Read(stream)
        );
    }

    public override int AllocationSize(RideControls value) {
        return
            FfiConverterUInt32.INSTANCE.AllocationSize(value.Pressed) +
            FfiConverterInt32.INSTANCE.AllocationSize(value.LeftPaddle) +
            FfiConverterInt32.INSTANCE.AllocationSize(value.RightPaddle);
    }

    /// <summary>
    /// Keeps Pressed first and then the two paddles, matching the order of both Read and
    /// AllocationSize.
    /// </summary>
    public override void Write(RideControls value, BigEndianStream stream) {
            FfiConverterUInt32.INSTANCE.Write(value.Pressed, stream);
            FfiConverterInt32.INSTANCE.Write(value.LeftPaddle, stream);
            FfiConverterInt32.INSTANCE.Write(value.RightPaddle, stream);
    }
}
/// <summary>
/// Flags is a single byte, and DistanceMeters may be null.
/// </summary>
internal record RunningSpeedCadence (
    byte Flags,
    double SpeedMps,
    double CadenceSpm,
    double? DistanceMeters
) {}
internal class FfiConverterTypeRunningSpeedCadence: FfiConverterRustBuffer<RunningSpeedCadence> {
    public static FfiConverterTypeRunningSpeedCadence INSTANCE = new FfiConverterTypeRunningSpeedCadence();

    public override RunningSpeedCadence Read(BigEndianStream stream) {
        return new RunningSpeedCadence(
            FfiConverterUInt8.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterOptionalDouble.INSTANCE.Read(stream)
        );
    }

    /// <summary>
    /// Only DistanceMeters changes the total, because whether it is null changes what the optional
    /// converter writes.
    /// </summary>
    public override int AllocationSize(RunningSpeedCadence value) {
        return
            FfiConverterUInt8.INSTANCE.AllocationSize(value.Flags) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.SpeedMps) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.CadenceSpm) +
            FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.DistanceMeters);
    }

    public override void Write(RunningSpeedCadence value, BigEndianStream stream) {
            FfiConverterUInt8.INSTANCE.Write(value.Flags, stream);
            FfiConverterDouble.INSTANCE.Write(value.SpeedMps, stream);
            FfiConverterDouble.INSTANCE.Write(value.CadenceSpm, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.DistanceMeters, stream);
    }
}
/// <summary>
/// Nine positional members, of which five measurements may be null while the two time values, the
/// distance and EngineRunning are always set.
/// </summary>
internal record SampleInput (
    double ElapsedSeconds,
    double EngineSeconds,
    double DistanceMeters,
    double? SpeedMps,
    double? PowerWatts,
    double? HeartRateBpm,
    double? CadenceRpm,
    double? InclinePercent,
    bool EngineRunning
) {}
}
