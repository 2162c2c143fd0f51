/*
 * Converts three records between their C# form and the flat big-endian byte layout that crosses to
 * native code, with one converter per record. Each converter's Read, AllocationSize and Write
 * visit the record's fields in one fixed order, and each field goes to a primitive or nested
 * converter. The caller sizes a buffer with AllocationSize and fills it with Write, and the other
 * side decodes it with Read. The layout carries no field names or tags between fields, so all
 * three methods of a converter must list the fields in exactly the same order with the same
 * converters. Each converter is reached through its static INSTANCE.
 */
namespace uniffi.misavo;

/// <summary>
/// Reads and writes SampleInput as three required doubles, then five optional doubles, then a
/// trailing boolean.
/// </summary>
internal class FfiConverterTypeSampleInput : FfiConverterRustBuffer<SampleInput> {
    public static FfiConverterTypeSampleInput INSTANCE = new FfiConverterTypeSampleInput();

    /// <summary>
    /// C# evaluates arguments left to right, so each Read call takes the next field from the
    /// stream. The sequence must match Write below and SampleInput's positional constructor
    /// parameters, or values land in the wrong fields with no error raised.
    /// </summary>
    public override SampleInput Read(BigEndianStream stream) {
        return new SampleInput(
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterOptionalDouble.INSTANCE.Read(stream),
            FfiConverterOptionalDouble.INSTANCE.Read(stream),
            FfiConverterOptionalDouble.INSTANCE.Read(stream),
            FfiConverterOptionalDouble.INSTANCE.Read(stream),
            FfiConverterOptionalDouble.INSTANCE.Read(stream),
            FfiConverterBoolean.INSTANCE.Read(stream));
    }

    /// <summary>
    /// Sums each field's encoded size so the buffer can be allocated before Write runs. An optional
    /// field takes less space when absent than when present, so the total changes with how many of
    /// the five optionals are set.
    /// </summary>
    public override int AllocationSize(SampleInput value) {
        return (
            FfiConverterDouble.INSTANCE.AllocationSize(value.ElapsedSeconds) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.EngineSeconds) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.DistanceMeters) +
            FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.SpeedMps) +
            FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.PowerWatts) +
            FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.HeartRateBpm) +
            FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.CadenceRpm) +
            FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.InclinePercent) +
            FfiConverterBoolean.INSTANCE.AllocationSize(value.EngineRunning)
        );
    }

    /// <summary>
    /// Emits the fields in the same order that Read consumes them and AllocationSize counts them. A
    /// new field has to go in at the same position in all three methods.
    /// </summary>
    public override void Write(SampleInput value, BigEndianStream stream) {
            FfiConverterDouble.INSTANCE.Write(value.ElapsedSeconds, stream);
            FfiConverterDouble.INSTANCE.Write(value.EngineSeconds, stream);
            FfiConverterDouble.INSTANCE.Write(value.DistanceMeters, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.SpeedMps, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.PowerWatts, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.HeartRateBpm, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.CadenceRpm, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.InclinePercent, stream);
            FfiConverterBoolean.INSTANCE.Write(value.EngineRunning, stream);
    }
}

/// <summary>
/// Record equality compares Cells and Riders by array reference, not by contents. Two frames
/// holding different array instances with equal contents therefore compare unequal.
/// </summary>
internal record TerritoryFrame(
    uint Width,
    uint Height,
    int ViewX,
    int ViewY,
    uint ViewWidth,
    uint ViewHeight,
    byte[] Cells,
    double X,
    double Y,
    double Heading,
    double SpeedMps,
    double PowerWatts,
    double OwnedFraction,
    uint OwnedCells,
    uint Rank,
    uint Captures,
    uint LastCaptureCells,
    uint TrailCuts,
    TerritoryRider[] Riders,
    ulong Revision
);

/// <summary>
/// Converts TerritoryFrame, whose layout mixes fixed-width numbers with two variable-length parts:
/// the Cells bytes and the Riders sequence.
/// </summary>
internal class FfiConverterTypeTerritoryFrame : FfiConverterRustBuffer<TerritoryFrame> {
    public static FfiConverterTypeTerritoryFrame INSTANCE = new FfiConverterTypeTerritoryFrame();

    /// <summary>
    /// Values are passed in TerritoryFrame's parameter order. That is six size and view integers,
    /// then Cells, then six doubles, then five counters, then Riders, with Revision last.
    /// </summary>
    public override TerritoryFrame Read(BigEndianStream stream) {
        return new TerritoryFrame(
            FfiConverterUInt32.INSTANCE.Read(stream),
            FfiConverterUInt32.INSTANCE.Read(stream),
            FfiConverterInt32.INSTANCE.Read(stream),
            FfiConverterInt32.INSTANCE.Read(stream),
            FfiConverterUInt32.INSTANCE.Read(stream),
            FfiConverterUInt32.INSTANCE.Read(stream),
            FfiConverterByteArray.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterUInt32.INSTANCE.Read(stream),
            FfiConverterUInt32.INSTANCE.Read(stream),
            FfiConverterUInt32.INSTANCE.Read(stream),
            FfiConverterUInt32.INSTANCE.Read(stream),
            FfiConverterUInt32.INSTANCE.Read(stream),
            FfiConverterSequenceTypeTerritoryRider.INSTANCE.Read(stream),
            FfiConverterUInt64.INSTANCE.Read(stream));
    }

    /// <summary>
    /// Only Cells and Riders make this size depend on the value. The other eighteen fields have
    /// fixed widths, so their share of the total never changes.
    /// </summary>
    public override int AllocationSize(TerritoryFrame value) {
        return (
            FfiConverterUInt32.INSTANCE.AllocationSize(value.Width) +
            FfiConverterUInt32.INSTANCE.AllocationSize(value.Height) +
            FfiConverterInt32.INSTANCE.AllocationSize(value.ViewX) +
            FfiConverterInt32.INSTANCE.AllocationSize(value.ViewY) +
            FfiConverterUInt32.INSTANCE.AllocationSize(value.ViewWidth) +
            FfiConverterUInt32.INSTANCE.AllocationSize(value.ViewHeight) +
            FfiConverterByteArray.INSTANCE.AllocationSize(value.Cells) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.X) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.Y) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.Heading) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.SpeedMps) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.PowerWatts) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.OwnedFraction) +
            FfiConverterUInt32.INSTANCE.AllocationSize(value.OwnedCells) +
            FfiConverterUInt32.INSTANCE.AllocationSize(value.Rank) +
            FfiConverterUInt32.INSTANCE.AllocationSize(value.Captures) +
            FfiConverterUInt32.INSTANCE.AllocationSize(value.LastCaptureCells) +
            FfiConverterUInt32.INSTANCE.AllocationSize(value.TrailCuts) +
            FfiConverterSequenceTypeTerritoryRider.INSTANCE.AllocationSize(value.Riders) +
            FfiConverterUInt64.INSTANCE.AllocationSize(value.Revision)
        );
    }

    /// <summary>
    /// Must mirror Read field by field. ViewX and ViewY go through the signed 32-bit converter
    /// while the other size and view integers are unsigned, and swapping converters would change
    /// how their bits are read on the other side.
    /// </summary>
    public override void Write(TerritoryFrame value, BigEndianStream stream) {
            FfiConverterUInt32.INSTANCE.Write(value.Width, stream);
            FfiConverterUInt32.INSTANCE.Write(value.Height, stream);
            FfiConverterInt32.INSTANCE.Write(value.ViewX, stream);
            FfiConverterInt32.INSTANCE.Write(value.ViewY, stream);
            FfiConverterUInt32.INSTANCE.Write(value.ViewWidth, stream);
            FfiConverterUInt32.INSTANCE.Write(value.ViewHeight, stream);
            // Cells has variable length, so the reader depends on the byte-array converter's own
            // framing to find where Cells ends and X begins.
            FfiConverterByteArray.INSTANCE.Write(value.Cells, stream);
            FfiConverterDouble.INSTANCE.Write(value.X, stream);
            FfiConverterDouble.INSTANCE.Write(value.Y, stream);
            FfiConverterDouble.INSTANCE.Write(value.Heading, stream);
            FfiConverterDouble.INSTANCE.Write(value.SpeedMps, stream);
            FfiConverterDouble.INSTANCE.Write(value.PowerWatts, stream);
            FfiConverterDouble.INSTANCE.Write(value.OwnedFraction, stream);
            FfiConverterUInt32.INSTANCE.Write(value.OwnedCells, stream);
            FfiConverterUInt32.INSTANCE.Write(value.Rank, stream);
            FfiConverterUInt32.INSTANCE.Write(value.Captures, stream);
            FfiConverterUInt32.INSTANCE.Write(value.LastCaptureCells, stream);
            FfiConverterUInt32.INSTANCE.Write(value.TrailCuts, stream);
            // Riders is written as a sequence through its own converter, with each element laid
            // out by that converter, ahead of the final Revision value.
            FfiConverterSequenceTypeTerritoryRider.INSTANCE.Write(value.Riders, stream);
            FfiConverterUInt64.INSTANCE.Write(value.Revision, stream);
    }
}

/// <summary>
/// Input record passed across the boundary. Every field has a fixed width, so its encoded size
/// never depends on the values it holds.
/// </summary>
internal record TerritoryInput(
    double Now,
    double PowerWatts,
    sbyte Steer,
    bool Autopilot,
    uint ViewWidth,
    uint ViewHeight
);

/// <summary>
/// AllocationSize is the same for every value: 8 + 8 for the two doubles, 1 for Steer, 1 for
/// Autopilot and 4 + 4 for the view size, which is 26 bytes in all.
/// </summary>
internal class FfiConverterTypeTerritoryInput : FfiConverterRustBuffer<TerritoryInput> {
    public static FfiConverterTypeTerritoryInput INSTANCE = new FfiConverterTypeTerritoryInput();

    /// <summary>
    /// Reads Now, PowerWatts, Steer, Autopilot, ViewWidth and ViewHeight in that order, matching
    /// the record's parameter order and the order Write uses.
    /// </summary>
    public override TerritoryInput Read(BigEndianStream stream) {
        return new TerritoryInput(
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterDouble.INSTANCE.Read(stream),
            FfiConverterInt8.INSTANCE.Read(stream),
            FfiConverterBoolean.INSTANCE.Read(stream),
            FfiConverterUInt32.INSTANCE.Read(stream),
            FfiConverterUInt32.INSTANCE.Read(stream));
    }

    public override int AllocationSize(TerritoryInput value) {
        return (
            FfiConverterDouble.INSTANCE.AllocationSize(value.Now) +
            FfiConverterDouble.INSTANCE.AllocationSize(value.PowerWatts) +
            FfiConverterInt8.INSTANCE.AllocationSize(value.Steer) +
            FfiConverterBoolean.INSTANCE.AllocationSize(value.Autopilot) +
            FfiConverterUInt32.INSTANCE.AllocationSize(value.ViewWidth) +
            FfiConverterUInt32.INSTANCE.AllocationSize(value.ViewHeight)
        );
    }

    /// <summary>
    /// Uses the same field order as Read. Steer goes through the signed 8-bit converter, so it can
    /// carry only -128 to 127.
    /// </summary>
    public override void Write(TerritoryInput value, BigEndianStream stream) {
            FfiConverterDouble.INSTANCE.Write(value.Now, stream);
            FfiConverterDouble.INSTANCE.Write(value.PowerWatts, stream);
            FfiConverterInt8.INSTANCE.Write(value.Steer, stream);
            FfiConverterBoolean.INSTANCE.Write(value.Autopilot, stream);
            FfiConverterUInt32.INSTANCE.Write(value.ViewWidth, stream);
            FfiConverterUInt32.INSTANCE.Write(value.ViewHeight, stream);
    }
}
