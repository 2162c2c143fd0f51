/*
 * Converts the power, distance and equipment records below to and from a big-endian byte stream,
 * one field at a time. Each converter class pairs Read, AllocationSize and Write for one record,
 * and each delegates every field to a shared per-type converter through its static INSTANCE. The
 * stream carries no field names or tags, so Read has to take fields in exactly the order Write
 * emits them. AllocationSize adds up the sizes of those same fields.
 */
using System;

namespace uniffi.misavo {
/// <summary>
/// Serializes CyclingPower as its 16-bit Flags followed by the PowerWatts double.
/// </summary>
internal class FfiConverterTypeCyclingPower: FfiConverterRustBuffer<CyclingPower> {
    public static FfiConverterTypeCyclingPower INSTANCE = new FfiConverterTypeCyclingPower();

    /// <summary>
    /// Fields come off the stream in declaration order, Flags then PowerWatts. Swapping the two
    /// reads would misinterpret the bytes rather than fail.
    /// </summary>
    public override CyclingPower Read(BigEndianStream stream) {
        return new CyclingPower(
            Flags: FfiConverterUInt16.INSTANCE.Read(stream),
            PowerWatts: FfiConverterDouble.INSTANCE.Read(stream)
        );
    }

    /// <summary>
    /// Mirrors Write field for field. Any field added to Write must also be added here, or the
    /// reported size will not match what Write emits.
    /// </summary>
    public override int AllocationSize(CyclingPower value) {
        return FfiConverterUInt16.INSTANCE.AllocationSize(value.Flags) +
        FfiConverterDouble.INSTANCE.AllocationSize(value.PowerWatts);
    }

    public override void Write(CyclingPower value, BigEndianStream stream) {
        FfiConverterUInt16.INSTANCE.Write(value.Flags, stream);
        FfiConverterDouble.INSTANCE.Write(value.PowerWatts, stream);
    }
}
/// <summary>
/// Immutable value record, so two instances with equal Flags and PowerWatts compare equal.
/// </summary>
internal record CyclingPower (
    ushort Flags, 
    double PowerWatts
) {}

internal class FfiConverterTypeDistanceReading: FfiConverterRustBuffer<DistanceReading> {
    public static FfiConverterTypeDistanceReading INSTANCE = new FfiConverterTypeDistanceReading();

    /// <summary>
    /// Reads Meters before FromMachine. This matches Write below; changing either method alone
    /// breaks the round trip.
    /// </summary>
    public override DistanceReading Read(BigEndianStream stream) {
        return new DistanceReading(
            Meters: FfiConverterDouble.INSTANCE.Read(stream),
            FromMachine: FfiConverterBoolean.INSTANCE.Read(stream)
        );
    }

    public override int AllocationSize(DistanceReading value) {
        return FfiConverterDouble.INSTANCE.AllocationSize(value.Meters) +
        FfiConverterBoolean.INSTANCE.AllocationSize(value.FromMachine);
    }

    public override void Write(DistanceReading value, BigEndianStream stream) {
        FfiConverterDouble.INSTANCE.Write(value.Meters, stream);
        FfiConverterBoolean.INSTANCE.Write(value.FromMachine, stream);
    }
}
internal record DistanceReading (
    double Meters, 
    bool FromMachine
) {}

internal class FfiConverterTypeEquipmentContext: FfiConverterRustBuffer<EquipmentContext> {
    public static FfiConverterTypeEquipmentContext INSTANCE = new FfiConverterTypeEquipmentContext();

    /// <summary>
    /// AppVersion and Os always hold a string. BluetoothAdapter goes through the optional-string
    /// converter, so a null value makes the round trip as null rather than as text.
    /// </summary>
    public override EquipmentContext Read(BigEndianStream stream) {
        return new EquipmentContext(
            AppVersion: FfiConverterString.INSTANCE.Read(stream),
            Os: FfiConverterString.INSTANCE.Read(stream),
            BluetoothAdapter: FfiConverterOptionalString.INSTANCE.Read(stream)
        );
    }

    public override int AllocationSize(EquipmentContext value) {
        return FfiConverterString.INSTANCE.AllocationSize(value.AppVersion) +
        FfiConverterString.INSTANCE.AllocationSize(value.Os) +
        FfiConverterOptionalString.INSTANCE.AllocationSize(value.BluetoothAdapter);
    }

    public override void Write(EquipmentContext value, BigEndianStream stream) {
        FfiConverterString.INSTANCE.Write(value.AppVersion, stream);
        FfiConverterString.INSTANCE.Write(value.Os, stream);
        // Written last because Read takes it last. The optional converter handles both the null
        // and the non-null case.
        FfiConverterOptionalString.INSTANCE.Write(value.BluetoothAdapter, stream);
    }
}
internal record EquipmentContext (
    string AppVersion, 
    string Os, 
    string? BluetoothAdapter
) {}

internal class FfiConverterTypeEquipmentDevice: FfiConverterRustBuffer<EquipmentDevice> {
    public static FfiConverterTypeEquipmentDevice INSTANCE = new FfiConverterTypeEquipmentDevice();

    /// <summary>
    /// Reads two required strings, then five optional strings, then the Roles sequence, in the same
    /// order Write uses.
    /// </summary>
    public override EquipmentDevice Read(BigEndianStream stream) {
        return new EquipmentDevice(
            Id: FfiConverterString.INSTANCE.Read(stream),
            Name: FfiConverterString.INSTANCE.Read(stream),
            Manufacturer: FfiConverterOptionalString.INSTANCE.Read(stream),
            Model: FfiConverterOptionalString.INSTANCE.Read(stream),
            Firmware: FfiConverterOptionalString.INSTANCE.Read(stream),
            Hardware: FfiConverterOptionalString.INSTANCE.Read(stream),
            Software: FfiConverterOptionalString.INSTANCE.Read(stream),
            Roles: FfiConverterSequenceTypeEquipmentRole.INSTANCE.Read(stream)
        );
    }

    /// <summary>
    /// Every optional field is sized through the optional converter, so a null field is still
    /// counted with whatever that converter writes for null.
    /// </summary>
    public override int AllocationSize(EquipmentDevice value) {
        return FfiConverterString.INSTANCE.AllocationSize(value.Id) +
        FfiConverterString.INSTANCE.AllocationSize(value.Name) +
        FfiConverterOptionalString.INSTANCE.AllocationSize(value.Manufacturer) +
        FfiConverterOptionalString.INSTANCE.AllocationSize(value.Model) +
        FfiConverterOptionalString.INSTANCE.AllocationSize(value.Firmware) +
        FfiConverterOptionalString.INSTANCE.AllocationSize(value.Hardware) +
        FfiConverterOptionalString.INSTANCE.AllocationSize(value.Software) +
        FfiConverterSequenceTypeEquipmentRole.INSTANCE.AllocationSize(value.Roles);
    }

    public override void Write(EquipmentDevice value, BigEndianStream stream) {
        FfiConverterString.INSTANCE.Write(value.Id, stream);
        FfiConverterString.INSTANCE.Write(value.Name, stream);
        FfiConverterOptionalString.INSTANCE.Write(value.Manufacturer, stream);
        FfiConverterOptionalString.INSTANCE.Write(value.Model, stream);
        FfiConverterOptionalString.INSTANCE.Write(value.Firmware, stream);
        FfiConverterOptionalString.INSTANCE.Write(value.Hardware, stream);
        FfiConverterOptionalString.INSTANCE.Write(value.Software, stream);
        // Roles is written as a sequence through the EquipmentRole sequence converter, after all
        // the scalar fields.
        FfiConverterSequenceTypeEquipmentRole.INSTANCE.Write(value.Roles, stream);
    }
}
/// <summary>
/// Only Id and Name are non-nullable strings. The five descriptive fields may each be null
/// independently.
/// </summary>
internal record EquipmentDevice (
    string Id, 
    string Name, 
    string? Manufacturer, 
    string? Model, 
    string? Firmware, 
    string? Hardware, 
    string? Software, 
    EquipmentRole[] Roles
) {}

internal class FfiConverterTypeEquipmentVerdict: FfiConverterRustBuffer<EquipmentVerdict> {
    public static FfiConverterTypeEquipmentVerdict INSTANCE = new FfiConverterTypeEquipmentVerdict();

    public override EquipmentVerdict Read(BigEndianStream stream) {
        // Worked is a nullable bool, so it can hold three states: true, false or null. It goes
        // through the optional-boolean converter, and null is kept distinct from false.
        return new EquipmentVerdict(
            Id: FfiConverterString.INSTANCE.Read(stream),
            Worked: FfiConverterOptionalBoolean.INSTANCE.Read(stream),
            Note: FfiConverterString.INSTANCE.Read(stream)
        );
    }

    public override int AllocationSize(EquipmentVerdict value) {
        return FfiConverterString.INSTANCE.AllocationSize(value.Id) +
        FfiConverterOptionalBoolean.INSTANCE.AllocationSize(value.Worked) +
        FfiConverterString.INSTANCE.AllocationSize(value.Note);
    }

    public override void Write(EquipmentVerdict value, BigEndianStream stream) {
        FfiConverterString.INSTANCE.Write(value.Id, stream);
        FfiConverterOptionalBoolean.INSTANCE.Write(value.Worked, stream);
        FfiConverterString.INSTANCE.Write(value.Note, stream);
    }
}
/// <summary>
/// Note is a required string, unlike Worked.
/// </summary>
internal record EquipmentVerdict (
    string Id, 
    bool? Worked, 
    string Note
) {}

/// <summary>
/// FtpEstimate has no converter here, so nothing in this code moves it across the stream. If one is
/// added, it needs matching Read, AllocationSize and Write over Test, FtpWatts, BestWatts,
/// WindowSeconds and Factor.
/// </summary>
internal record FtpEstimate (
    FtpTest Test, 
    int FtpWatts, 
    double BestWatts, 
    uint WindowSeconds, 
    double Factor
) {}
}
