/*
 * Defines four immutable data records and, for each, a converter that turns it into a flat byte
 * stream and back through the shared FfiConverterRustBuffer base. Each converter handles its
 * fields one at a time through the per-type converters for bytes, strings, doubles, optional
 * doubles and unsigned integers. Read, Write and AllocationSize must all take the fields in the
 * same order. If one of them is reordered or misses a field, later fields are decoded from the
 * wrong bytes.
 */
using System;
using System.Timers;
using System.Text.Json.Serialization;
using System.Runtime.CompilerServices;

namespace uniffi.misavo {
    /// <summary>
    /// Positional record, so its constructor parameter order is the order its converter reads
    /// fields from the stream. Id is a byte and so holds only 0 through 255.
    /// </summary>
    internal record TerritoryRider(
        byte Id, 
        string Name, 
        double X, 
        double Y, 
        double Heading, 
        double SpeedMps, 
        double PowerWatts, 
        double OwnedFraction, 
        uint OwnedCells) {
    }

    /// <summary>
    /// The field order here is Id, Name, the six doubles, then OwnedCells, and it must match the
    /// record's parameter order.
    /// </summary>
    internal class FfiConverterTypeTerritoryRider: FfiConverterRustBuffer<TerritoryRider> {
        /// <summary>
        /// The converter keeps no fields of its own, so this one instance can serve every read and
        /// write.
        /// </summary>
        public static FfiConverterTypeTerritoryRider INSTANCE = new FfiConverterTypeTerritoryRider();

        /// <summary>
        /// C# evaluates constructor arguments left to right, so each Read call consumes the next
        /// field from the stream in declaration order.
        /// </summary>
        public override TerritoryRider Read(BigEndianStream stream) {
            return new TerritoryRider(
                FfiConverterUInt8.INSTANCE.Read(stream),
                FfiConverterString.INSTANCE.Read(stream),
                FfiConverterDouble.INSTANCE.Read(stream),
                FfiConverterDouble.INSTANCE.Read(stream),
                FfiConverterDouble.INSTANCE.Read(stream),
                FfiConverterDouble.INSTANCE.Read(stream),
                FfiConverterDouble.INSTANCE.Read(stream),
                FfiConverterDouble.INSTANCE.Read(stream),
                FfiConverterUInt32.INSTANCE.Read(stream)
            );
        }

        /// <summary>
        /// The total size is the sum of each field's own size. The string's size depends on Name,
        /// so the result varies per value rather than being fixed.
        /// </summary>
        public override int AllocationSize(TerritoryRider value) {
            return 
                FfiConverterUInt8.INSTANCE.AllocationSize(value.Id) +
                FfiConverterString.INSTANCE.AllocationSize(value.Name) +
                FfiConverterDouble.INSTANCE.AllocationSize(value.X) +
                FfiConverterDouble.INSTANCE.AllocationSize(value.Y) +
                FfiConverterDouble.INSTANCE.AllocationSize(value.Heading) +
                FfiConverterDouble.INSTANCE.AllocationSize(value.SpeedMps) +
                FfiConverterDouble.INSTANCE.AllocationSize(value.PowerWatts) +
                FfiConverterDouble.INSTANCE.AllocationSize(value.OwnedFraction) +
                FfiConverterUInt32.INSTANCE.AllocationSize(value.OwnedCells);
        }

        /// <summary>
        /// Must mirror Read exactly. Swapping any two double writes would still encode without
        /// error, but it would silently exchange those values on decode.
        /// </summary>
        public override void Write(TerritoryRider value, BigEndianStream stream) {
            FfiConverterUInt8.INSTANCE.Write(value.Id, stream);
            FfiConverterString.INSTANCE.Write(value.Name, stream);
            FfiConverterDouble.INSTANCE.Write(value.X, stream);
            FfiConverterDouble.INSTANCE.Write(value.Y, stream);
            FfiConverterDouble.INSTANCE.Write(value.Heading, stream);
            FfiConverterDouble.INSTANCE.Write(value.SpeedMps, stream);
            FfiConverterDouble.INSTANCE.Write(value.PowerWatts, stream);
            FfiConverterDouble.INSTANCE.Write(value.OwnedFraction, stream);
            FfiConverterUInt32.INSTANCE.Write(value.OwnedCells, stream);
        }
    }




    /// <summary>
    /// Positional record of two doubles, so reading and writing go in the order Meters then
    /// SpeedMps.
    /// </summary>
    internal record Travel(
        double Meters, 
        double SpeedMps) {
    }

    /// <summary>
    /// Since both fields are doubles, AllocationSize for any Travel is twice the double converter's
    /// size, whatever the values.
    /// </summary>
    internal class FfiConverterTypeTravel: FfiConverterRustBuffer<Travel> {
        public static FfiConverterTypeTravel INSTANCE = new FfiConverterTypeTravel();

        public override Travel Read(BigEndianStream stream) {
            return new Travel(
                FfiConverterDouble.INSTANCE.Read(stream),
                FfiConverterDouble.INSTANCE.Read(stream)
            );
        }

        public override int AllocationSize(Travel value) {
            return 
                FfiConverterDouble.INSTANCE.AllocationSize(value.Meters) +
                FfiConverterDouble.INSTANCE.AllocationSize(value.SpeedMps);
        }

        /// <summary>
        /// Writes Meters before SpeedMps, the same order Read passes them to the constructor.
        /// </summary>
        public override void Write(Travel value, BigEndianStream stream) {
            FfiConverterDouble.INSTANCE.Write(value.Meters, stream);
            FfiConverterDouble.INSTANCE.Write(value.SpeedMps, stream);
        }
    }




    /// <summary>
    /// Now is always present. The three nullable fields go through the optional converter, so null
    /// and a stored value are encoded differently and each survives a round trip.
    /// </summary>
    internal record TravelInput(
        double Now, 
        double? DistanceMeters, 
        double? SpeedMps, 
        double? PowerWatts) {
    }

    internal class FfiConverterTypeTravelInput: FfiConverterRustBuffer<TravelInput> {
        public static FfiConverterTypeTravelInput INSTANCE = new FfiConverterTypeTravelInput();

        /// <summary>
        /// The first field uses the plain double converter and the next three use the optional one,
        /// matching the record's nullable and non-nullable parameters.
        /// </summary>
        public override TravelInput Read(BigEndianStream stream) {
            return new TravelInput(
                FfiConverterDouble.INSTANCE.Read(stream),
                FfiConverterOptionalDouble.INSTANCE.Read(stream),
                FfiConverterOptionalDouble.INSTANCE.Read(stream),
                FfiConverterOptionalDouble.INSTANCE.Read(stream)
            );
        }

        /// <summary>
        /// The size of each optional field depends on whether it holds a value, so two inputs with
        /// the same Now can need different buffer sizes.
        /// </summary>
        public override int AllocationSize(TravelInput value) {
            return 
                FfiConverterDouble.INSTANCE.AllocationSize(value.Now) +
                FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.DistanceMeters) +
                FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.SpeedMps) +
                FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.PowerWatts);
        }

        /// <summary>
        /// Writes Now before the three optional fields, which is the sequence Read expects.
        /// </summary>
        public override void Write(TravelInput value, BigEndianStream stream) {
            FfiConverterDouble.INSTANCE.Write(value.Now, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.DistanceMeters, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.SpeedMps, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.PowerWatts, stream);
        }
    }




    /// <summary>
    /// Flags is a ushort and so holds 0 through 65535. The five nullable doubles are each encoded
    /// with the optional converter, so any of them can be absent on its own.
    /// </summary>
    internal record TreadmillData(
        ushort Flags, 
        double? SpeedMps, 
        double? DistanceMeters, 
        double? InclinePercent, 
        double? HeartRateBpm, 
        double? PowerWatts) {
    }

    internal class FfiConverterTypeTreadmillData: FfiConverterRustBuffer<TreadmillData> {
        public static FfiConverterTypeTreadmillData INSTANCE = new FfiConverterTypeTreadmillData();

        /// <summary>
        /// Reads the UInt16 flags first and then five optional doubles, in parameter order.
        /// </summary>
        public override TreadmillData Read(BigEndianStream stream) {
            return new TreadmillData(
                FfiConverterUInt16.INSTANCE.Read(stream),
                FfiConverterOptionalDouble.INSTANCE.Read(stream),
                FfiConverterOptionalDouble.INSTANCE.Read(stream),
                FfiConverterOptionalDouble.INSTANCE.Read(stream),
                FfiConverterOptionalDouble.INSTANCE.Read(stream),
                FfiConverterOptionalDouble.INSTANCE.Read(stream)
            );
        }

        /// <summary>
        /// The flags add a fixed amount, while each optional double adds an amount that depends on
        /// whether it has a value.
        /// </summary>
        public override int AllocationSize(TreadmillData value) {
            return 
                FfiConverterUInt16.INSTANCE.AllocationSize(value.Flags) +
                FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.SpeedMps) +
                FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.DistanceMeters) +
                FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.InclinePercent) +
                FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.HeartRateBpm) +
                FfiConverterOptionalDouble.INSTANCE.AllocationSize(value.PowerWatts);
        }

        /// <summary>
        /// The order here (flags, speed, distance, incline, heart rate, power) must stay identical
        /// to Read and AllocationSize.
        /// </summary>
        public override void Write(TreadmillData value, BigEndianStream stream) {
            FfiConverterUInt16.INSTANCE.Write(value.Flags, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.SpeedMps, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.DistanceMeters, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.InclinePercent, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.HeartRateBpm, stream);
            FfiConverterOptionalDouble.INSTANCE.Write(value.PowerWatts, stream);
        }
    }




}
