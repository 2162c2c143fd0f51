/*
 * Converts the binding's enums, tagged records, error types, optionals and string arrays to and
 * from the byte layout carried in a RustBuffer, through a BigEndianStream. Each converter
 * subclasses FfiConverterRustBuffer, exposes a shared static INSTANCE and has three methods that
 * must agree: Read decodes, AllocationSize reports the bytes Write will need, and Write encodes.
 * Enum-like values lead with a 4-byte integer tag counted from 1, and any payload follows in
 * declared order. Optional converters prefix one presence byte and the sequence converter prefixes
 * an item count, then both delegate to another converter's INSTANCE.
 */
using System;
using System.Linq;

namespace uniffi.misavo {
/// <summary>
/// The C# members take the default values 0 to 4, but the wire uses 1 to 5, so the value is never
/// cast across the boundary; the converter's switch statements do the mapping in both directions.
/// </summary>
public enum DeviceInfoField {
    Manufacturer,
    Model,
    Firmware,
    Hardware,
    Software
}

/// <summary>
/// Maps DeviceInfoField to and from a single integer tag; Read and Write hold mirror-image tables,
/// so changing a code in one switch needs the same change in the other.
/// </summary>
class FfiConverterTypeDeviceInfoField: FfiConverterRustBuffer<DeviceInfoField> {
    /// <summary>
    /// Shared instance that other converters and calls reach this mapping through, in the same way
    /// the ErgAction converter below calls FfiConverterInt32.INSTANCE.
    /// </summary>
    public static FfiConverterTypeDeviceInfoField INSTANCE = new FfiConverterTypeDeviceInfoField();

    /// <summary>
    /// Reads one integer and picks the member by its code; for example a tag of 3 yields Firmware,
    /// whose own C# value is 2.
    /// </summary>
    public override DeviceInfoField Read(BigEndianStream stream) {
        var value = stream.ReadInt();
        switch (value) {
            case 1: return DeviceInfoField.Manufacturer;
            case 2: return DeviceInfoField.Model;
            case 3: return DeviceInfoField.Firmware;
            case 4: return DeviceInfoField.Hardware;
            case 5: return DeviceInfoField.Software;
            // Any code outside 1 to 5, including 0, stops decoding with an InternalException
            // instead of yielding an undefined enum value.
            default: throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeDeviceInfoField.Read()");
        }
    }

    /// <summary>
    /// Every member encodes as the bare tag, so the size does not depend on which member is passed.
    /// </summary>
    public override int AllocationSize(DeviceInfoField value) {
        return 4;
    }

    /// <summary>
    /// Writes the 1-based tag for the member, the reverse of Read's table.
    /// </summary>
    public override void Write(DeviceInfoField value, BigEndianStream stream) {
        switch (value) {
            case DeviceInfoField.Manufacturer:
                stream.WriteInt(1);
                break;
            case DeviceInfoField.Model:
                stream.WriteInt(2);
                break;
            case DeviceInfoField.Firmware:
                stream.WriteInt(3);
                break;
            case DeviceInfoField.Hardware:
                stream.WriteInt(4);
                break;
            case DeviceInfoField.Software:
                stream.WriteInt(5);
                break;
            // Reached only by an integer cast to DeviceInfoField that matches no declared member,
            // such as (DeviceInfoField)9, which throws rather than writing a code Read would
            // reject.
            default:
                throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeDeviceInfoField.Write()");
        }
    }
}




/// <summary>
/// Declared members hold C# values 0 to 9, while the converter below puts 1 to 10 on the wire.
/// </summary>
public enum EquipmentRole {
    Power,
    Cadence,
    Speed,
    Incline,
    Distance,
    HeartRate,
    Footpod,
    Erg,
    Gearing,
    Controls
}

class FfiConverterTypeEquipmentRole: FfiConverterRustBuffer<EquipmentRole> {
    public static FfiConverterTypeEquipmentRole INSTANCE = new FfiConverterTypeEquipmentRole();

    /// <summary>
    /// Example: a tag of 6 decodes to HeartRate, and a tag of 11 or 0 falls through to the
    /// exception.
    /// </summary>
    public override EquipmentRole Read(BigEndianStream stream) {
        var value = stream.ReadInt();
        switch (value) {
            case 1: return EquipmentRole.Power;
            case 2: return EquipmentRole.Cadence;
            case 3: return EquipmentRole.Speed;
            case 4: return EquipmentRole.Incline;
            case 5: return EquipmentRole.Distance;
            case 6: return EquipmentRole.HeartRate;
            case 7: return EquipmentRole.Footpod;
            case 8: return EquipmentRole.Erg;
            case 9: return EquipmentRole.Gearing;
            case 10: return EquipmentRole.Controls;
            default: throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeEquipmentRole.Read()");
        }
    }

    public override int AllocationSize(EquipmentRole value) {
        return 4;
    }

    /// <summary>
    /// Each case writes exactly one integer, which is why AllocationSize can return a constant 4.
    /// </summary>
    public override void Write(EquipmentRole value, BigEndianStream stream) {
        switch (value) {
            case EquipmentRole.Power:
                stream.WriteInt(1);
                break;
            case EquipmentRole.Cadence:
                stream.WriteInt(2);
                break;
            case EquipmentRole.Speed:
                stream.WriteInt(3);
                break;
            case EquipmentRole.Incline:
                stream.WriteInt(4);
                break;
            case EquipmentRole.Distance:
                stream.WriteInt(5);
                break;
            case EquipmentRole.HeartRate:
                stream.WriteInt(6);
                break;
            case EquipmentRole.Footpod:
                stream.WriteInt(7);
                break;
            case EquipmentRole.Erg:
                stream.WriteInt(8);
                break;
            case EquipmentRole.Gearing:
                stream.WriteInt(9);
                break;
            case EquipmentRole.Controls:
                stream.WriteInt(10);
                break;
            default:
                throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeEquipmentRole.Write()");
        }
    }
}


/// <summary>
/// Closed set of three variants modelled as nested records deriving from one base record; two of
/// them carry a payload, so unlike the plain enums the encoded size varies with the variant.
/// </summary>
internal record ErgAction {
    public record NoChange() : ErgAction {
    }
    
    public record SetTarget(int Watts) : ErgAction {
    }
    
    public record Release(string Reason) : ErgAction {
    }
}

/// <summary>
/// Encodes an ErgAction as a variant tag followed by that variant's fields, using the Int32 and
/// String converters for the payloads.
/// </summary>
class FfiConverterTypeErgAction : FfiConverterRustBuffer<ErgAction> {
    public static FfiConverterRustBuffer<ErgAction> INSTANCE = new FfiConverterTypeErgAction();

    /// <summary>
    /// Reads the tag first and only then the payload for that variant, so the fields must come in
    /// the same order Write emits them.
    /// </summary>
    public override ErgAction Read(BigEndianStream stream) {
        var value = stream.ReadInt();
        switch (value) {
            case 1: return new ErgAction.NoChange();
            // Tag 2 is followed by one 32-bit integer, which becomes the Watts value.
            case 2: return new ErgAction.SetTarget(
                    FfiConverterInt32.INSTANCE.Read(stream)
                    );
            // Tag 3 is followed by an encoded string, which becomes the Reason.
            case 3: return new ErgAction.Release(
                    FfiConverterString.INSTANCE.Read(stream)
                    );
            default: throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeErgAction.Read()");
        }
    }

    /// <summary>
    /// Sums the 4-byte tag and the size of the variant's payload, as reported by the payload's own
    /// converter.
    /// </summary>
    public override int AllocationSize(ErgAction value) {
        switch (value) {
            // NoChange has no fields, so only the tag is counted.
            case ErgAction.NoChange: {
                return 4;
            }
            // The positional pattern deconstructs the record to reach its Watts value; for
            // SetTarget(250) the size is 4 plus whatever the Int32 converter reports for 250.
            case ErgAction.SetTarget(var _watts): {
                return
                    4
                    + FfiConverterInt32.INSTANCE.AllocationSize(_watts)
                    ;
            }
            // The string's size depends on its contents, so the Release total varies from value to
            // value.
            case ErgAction.Release(var _reason): {
                return
                    4
                    + FfiConverterString.INSTANCE.AllocationSize(_reason)
                    ;
            }
            // A null ErgAction matches none of the type patterns and ends here, throwing instead
            // of returning a size.
            default: throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeErgAction.AllocationSize()");
        }
    }

    /// <summary>
    /// Emits the tag and then the payload, matching the order Read consumes them in.
    /// </summary>
    public override void Write(ErgAction value, BigEndianStream stream) {
        switch (value) {
            case ErgAction.NoChange: {
                stream.WriteInt(1);
                break;
            }
            // For SetTarget(250) this writes the tag 2 and then 250 through the Int32 converter.
            case ErgAction.SetTarget(var _watts): {
                stream.WriteInt(2);
                FfiConverterInt32.INSTANCE.Write(_watts, stream);
                break;
            }
            case ErgAction.Release(var _reason): {
                stream.WriteInt(3);
                FfiConverterString.INSTANCE.Write(_reason, stream);
                break;
            }
            default: throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeErgAction.Write()");
        }
    }
}



/// <summary>
/// Ramp is C# value 0 and TwentyMinute 1, but the wire codes are 1 and 2.
/// </summary>
public enum FtpTest {
    Ramp,
    TwentyMinute
}

class FfiConverterTypeFtpTest: FfiConverterRustBuffer<FtpTest> {
    public static FfiConverterTypeFtpTest INSTANCE = new FfiConverterTypeFtpTest();

    /// <summary>
    /// A tag of 1 becomes Ramp and 2 becomes TwentyMinute; any other tag throws.
    /// </summary>
    public override FtpTest Read(BigEndianStream stream) {
        var value = stream.ReadInt();
        switch (value) {
            case 1: return FtpTest.Ramp;
            case 2: return FtpTest.TwentyMinute;
            default: throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeFtpTest.Read()");
        }
    }

    public override int AllocationSize(FtpTest value) {
        return 4;
    }

    public override void Write(FtpTest value, BigEndianStream stream) {
        switch (value) {
            case FtpTest.Ramp:
                stream.WriteInt(1);
                break;
            case FtpTest.TwentyMinute:
                stream.WriteInt(2);
                break;
            default:
                throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeFtpTest.Write()");
        }
    }
}



/// <summary>
/// The wire codes run from Error = 1 to Trace = 5, in the order declared here. The native side must
/// use the same numbering.
/// Ordered from most to least severe, so a lower value is more serious.
/// </summary>
public enum LogLevel {
    Error,
    Warn,
    Info,
    Debug,
    Trace
}

class FfiConverterTypeLogLevel: FfiConverterRustBuffer<LogLevel> {
    public static FfiConverterTypeLogLevel INSTANCE = new FfiConverterTypeLogLevel();

    /// <summary>
    /// A code outside 1 to 5 throws instead of being clamped to the nearest level, so a native side
    /// with extra levels would break decoding.
    /// </summary>
    public override LogLevel Read(BigEndianStream stream) {
        var value = stream.ReadInt();
        switch (value) {
            case 1: return LogLevel.Error;
            case 2: return LogLevel.Warn;
            case 3: return LogLevel.Info;
            case 4: return LogLevel.Debug;
            case 5: return LogLevel.Trace;
            default: throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeLogLevel.Read()");
        }
    }

    public override int AllocationSize(LogLevel value) {
        return 4;
    }

    public override void Write(LogLevel value, BigEndianStream stream) {
        switch (value) {
            case LogLevel.Error:
                stream.WriteInt(1);
                break;
            case LogLevel.Warn:
                stream.WriteInt(2);
                break;
            case LogLevel.Info:
                stream.WriteInt(3);
                break;
            case LogLevel.Debug:
                stream.WriteInt(4);
                break;
            case LogLevel.Trace:
                stream.WriteInt(5);
                break;
            default:
                throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeLogLevel.Write()");
        }
    }
}




/// <summary>
/// Error type whose private constructor lets only its nested variant classes be created, so each
/// instance is one of the declared variants.
/// </summary>
internal class PlanException: UniffiException {
    /// <summary>
    /// Passes the message to UniffiException, which is what AllocationSize later reads back through
    /// Message.
    /// </summary>
    private PlanException(string message): base(message) {}
    // Each variant is a nested class
    // Flat enums carries a string error message, so no special implementation is necessary.
    
    public class Invalid : PlanException {
        /// <summary>
        /// The sole variant; its message text is the whole payload decoded from the native side.
        /// </summary>
        public Invalid(string message): base(message) {}
    }
    
}

/// <summary>
/// Besides the usual read, size and write methods, this converter also implements
/// CallStatusErrorHandler for PlanException.
/// </summary>
class FfiConverterTypePlanError : FfiConverterRustBuffer<PlanException>, CallStatusErrorHandler<PlanException> {
    public static FfiConverterTypePlanError INSTANCE = new FfiConverterTypePlanError();

    /// <summary>
    /// Tag 1 is followed by a string that becomes the Invalid message; any other tag is treated as
    /// malformed.
    /// </summary>
    public override PlanException Read(BigEndianStream stream) {
        var value = stream.ReadInt();
        switch (value) {
            case 1: return new PlanException.Invalid(FfiConverterString.INSTANCE.Read(stream));
            default: throw new InternalException($"invalid error value '{value}' in FfiConverterTypePlanError.Read()");
        }
    }

    /// <summary>
    /// Counts the 4-byte tag plus the encoded size of the exception's Message string.
    /// </summary>
    public override int AllocationSize(PlanException value) {
        return
            4
            + FfiConverterString.INSTANCE.AllocationSize(value.Message)
            ;
    }

    /// <summary>
    /// Writes the tag 1 for Invalid; anything else, including a null exception, reaches the default
    /// branch and throws.
    /// </summary>
    public override void Write(PlanException value, BigEndianStream stream) {
        switch (value) {
            case PlanException.Invalid:
                stream.WriteInt(1);
                break;
            default:
                throw new InternalException($"invalid error value '{value}' in FfiConverterTypePlanError.Write()");
        }
    }
}



/// <summary>
/// Bike and Run are 0 and 1 in C#, but the converter writes 1 and 2.
/// </summary>
public enum PlanSport {
    Bike,
    Run
}

class FfiConverterTypePlanSport: FfiConverterRustBuffer<PlanSport> {
    public static FfiConverterTypePlanSport INSTANCE = new FfiConverterTypePlanSport();

    public override PlanSport Read(BigEndianStream stream) {
        var value = stream.ReadInt();
        switch (value) {
            case 1: return PlanSport.Bike;
            case 2: return PlanSport.Run;
            default: throw new InternalException($"invalid enum value '{value}' in FfiConverterTypePlanSport.Read()");
        }
    }

    public override int AllocationSize(PlanSport value) {
        return 4;
    }

    public override void Write(PlanSport value, BigEndianStream stream) {
        switch (value) {
            case PlanSport.Bike:
                stream.WriteInt(1);
                break;
            case PlanSport.Run:
                stream.WriteInt(2);
                break;
            default:
                throw new InternalException($"invalid enum value '{value}' in FfiConverterTypePlanSport.Write()");
        }
    }
}




/// <summary>
/// Same shape as PlanException: a private base constructor with a single nested Invalid variant
/// carrying a message.
/// </summary>
internal class TerritoryException: UniffiException {
    private TerritoryException(string message): base(message) {}
    // Each variant is a nested class
    // Flat enums carries a string error message, so no special implementation is necessary.
    
    public class Invalid : TerritoryException {
        public Invalid(string message): base(message) {}
    }
    
}

/// <summary>
/// Error converter for TerritoryException that also implements CallStatusErrorHandler, laid out the
/// same as the PlanError converter with its own tag table.
/// </summary>
class FfiConverterTypeTerritoryError : FfiConverterRustBuffer<TerritoryException>, CallStatusErrorHandler<TerritoryException> {
    public static FfiConverterTypeTerritoryError INSTANCE = new FfiConverterTypeTerritoryError();

    /// <summary>
    /// Tag 1 decodes into TerritoryException.Invalid with the message read from the following
    /// string; other tags throw.
    /// </summary>
    public override TerritoryException Read(BigEndianStream stream) {
        var value = stream.ReadInt();
        switch (value) {
            case 1: return new TerritoryException.Invalid(FfiConverterString.INSTANCE.Read(stream));
            default: throw new InternalException($"invalid error value '{value}' in FfiConverterTypeTerritoryError.Read()");
        }
    }

    /// <summary>
    /// Size is the tag plus the encoded Message string.
    /// </summary>
    public override int AllocationSize(TerritoryException value) {
        return
            4
            + FfiConverterString.INSTANCE.AllocationSize(value.Message)
            ;
    }

    public override void Write(TerritoryException value, BigEndianStream stream) {
        switch (value) {
            case TerritoryException.Invalid:
                stream.WriteInt(1);
                break;
            default:
                throw new InternalException($"invalid error value '{value}' in FfiConverterTypeTerritoryError.Write()");
        }
    }
}



/// <summary>
/// C# values 0 to 2 correspond to wire codes 1 to 3 through the converter's switches.
/// </summary>
public enum UsageOutcome {
    Pushed,
    Trashed,
    Unpushed
}

class FfiConverterTypeUsageOutcome: FfiConverterRustBuffer<UsageOutcome> {
    public static FfiConverterTypeUsageOutcome INSTANCE = new FfiConverterTypeUsageOutcome();

    public override UsageOutcome Read(BigEndianStream stream) {
        var value = stream.ReadInt();
        switch (value) {
            case 1: return UsageOutcome.Pushed;
            case 2: return UsageOutcome.Trashed;
            case 3: return UsageOutcome.Unpushed;
            default: throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeUsageOutcome.Read()");
        }
    }

    public override int AllocationSize(UsageOutcome value) {
        return 4;
    }

    public override void Write(UsageOutcome value, BigEndianStream stream) {
        switch (value) {
            case UsageOutcome.Pushed:
                stream.WriteInt(1);
                break;
            case UsageOutcome.Trashed:
                stream.WriteInt(2);
                break;
            case UsageOutcome.Unpushed:
                stream.WriteInt(3);
                break;
            default:
                throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeUsageOutcome.Write()");
        }
    }
}



/// <summary>
/// Seven members with C# values 0 to 6, sent over the wire as 1 to 7.
/// </summary>
public enum UsagePanel {
    Landscape,
    Territory,
    WebPage,
    Whiteboard,
    Countdown,
    Stopwatch,
    Other
}

class FfiConverterTypeUsagePanel: FfiConverterRustBuffer<UsagePanel> {
    public static FfiConverterTypeUsagePanel INSTANCE = new FfiConverterTypeUsagePanel();

    /// <summary>
    /// Example: a tag of 7 decodes to Other, and 8 or 0 throws.
    /// </summary>
    public override UsagePanel Read(BigEndianStream stream) {
        var value = stream.ReadInt();
        switch (value) {
            case 1: return UsagePanel.Landscape;
            case 2: return UsagePanel.Territory;
            case 3: return UsagePanel.WebPage;
            case 4: return UsagePanel.Whiteboard;
            case 5: return UsagePanel.Countdown;
            case 6: return UsagePanel.Stopwatch;
            case 7: return UsagePanel.Other;
            default: throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeUsagePanel.Read()");
        }
    }

    public override int AllocationSize(UsagePanel value) {
        return 4;
    }

    public override void Write(UsagePanel value, BigEndianStream stream) {
        switch (value) {
            case UsagePanel.Landscape:
                stream.WriteInt(1);
                break;
            case UsagePanel.Territory:
                stream.WriteInt(2);
                break;
            case UsagePanel.WebPage:
                stream.WriteInt(3);
                break;
            case UsagePanel.Whiteboard:
                stream.WriteInt(4);
                break;
            case UsagePanel.Countdown:
                stream.WriteInt(5);
                break;
            case UsagePanel.Stopwatch:
                stream.WriteInt(6);
                break;
            case UsagePanel.Other:
                stream.WriteInt(7);
                break;
            default:
                throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeUsagePanel.Write()");
        }
    }
}



/// <summary>
/// The wire codes run from Running = 1 to MockSwim = 3.
/// The order of each enum here must match the native definition, as values cross the boundary by
/// position.
/// </summary>
public enum WorkoutMode {
    Running,
    Biking,
    MockSwim
}

class FfiConverterTypeWorkoutMode: FfiConverterRustBuffer<WorkoutMode> {
    public static FfiConverterTypeWorkoutMode INSTANCE = new FfiConverterTypeWorkoutMode();

    /// <summary>
    /// Tags 1, 2 and 3 map to Running, Biking and MockSwim; any other value throws.
    /// </summary>
    public override WorkoutMode Read(BigEndianStream stream) {
        var value = stream.ReadInt();
        switch (value) {
            case 1: return WorkoutMode.Running;
            case 2: return WorkoutMode.Biking;
            case 3: return WorkoutMode.MockSwim;
            default: throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeWorkoutMode.Read()");
        }
    }

    public override int AllocationSize(WorkoutMode value) {
        return 4;
    }

    public override void Write(WorkoutMode value, BigEndianStream stream) {
        switch (value) {
            case WorkoutMode.Running:
                stream.WriteInt(1);
                break;
            case WorkoutMode.Biking:
                stream.WriteInt(2);
                break;
            case WorkoutMode.MockSwim:
                stream.WriteInt(3);
                break;
            default:
                throw new InternalException($"invalid enum value '{value}' in FfiConverterTypeWorkoutMode.Write()");
        }
    }
}

}

namespace uniffi.misavo {
/// <summary>
/// Encodes a nullable double as one presence byte, followed by the double only when it is present.
/// </summary>
class FfiConverterOptionalDouble: FfiConverterRustBuffer<double?> {
    public static FfiConverterOptionalDouble INSTANCE = new FfiConverterOptionalDouble();

    /// <summary>
    /// Any nonzero presence byte counts as present, though Write only ever produces 0 or 1.
    /// </summary>
    public override double? Read(BigEndianStream stream) {
        if (stream.ReadByte() == 0) {
            return null;
        }
        return FfiConverterDouble.INSTANCE.Read(stream);
    }

    /// <summary>
    /// A null costs just the presence byte; otherwise the double converter's size is added to it.
    /// </summary>
    public override int AllocationSize(double? value) {
        if (value == null) {
            return 1;
        } else {
            return 1 + FfiConverterDouble.INSTANCE.AllocationSize((double)value);
        }
    }

    /// <summary>
    /// The presence byte must come before the value, because Read checks it first to decide whether
    /// anything follows.
    /// </summary>
    public override void Write(double? value, BigEndianStream stream) {
        if (value == null) {
            stream.WriteByte(0);
        } else {
            stream.WriteByte(1);
            FfiConverterDouble.INSTANCE.Write((double)value, stream);
        }
    }
}



/// <summary>
/// Same presence-byte scheme as the optional double, delegating the inner value to the Boolean
/// converter.
/// </summary>
class FfiConverterOptionalBoolean: FfiConverterRustBuffer<bool?> {
    public static FfiConverterOptionalBoolean INSTANCE = new FfiConverterOptionalBoolean();

    public override bool? Read(BigEndianStream stream) {
        if (stream.ReadByte() == 0) {
            return null;
        }
        return FfiConverterBoolean.INSTANCE.Read(stream);
    }

    public override int AllocationSize(bool? value) {
        if (value == null) {
            return 1;
        } else {
            return 1 + FfiConverterBoolean.INSTANCE.AllocationSize((bool)value);
        }
    }

    public override void Write(bool? value, BigEndianStream stream) {
        if (value == null) {
            stream.WriteByte(0);
        } else {
            stream.WriteByte(1);
            FfiConverterBoolean.INSTANCE.Write((bool)value, stream);
        }
    }
}



/// <summary>
/// Applies the presence-byte scheme to strings, so null and an empty string stay distinct: null is
/// a single 0 byte, while an empty string is 1 followed by an encoded string.
/// </summary>
class FfiConverterOptionalString: FfiConverterRustBuffer<string?> {
    public static FfiConverterOptionalString INSTANCE = new FfiConverterOptionalString();

    public override string? Read(BigEndianStream stream) {
        if (stream.ReadByte() == 0) {
            return null;
        }
        return FfiConverterString.INSTANCE.Read(stream);
    }

    public override int AllocationSize(string? value) {
        if (value == null) {
            return 1;
        } else {
            return 1 + FfiConverterString.INSTANCE.AllocationSize((string)value);
        }
    }

    public override void Write(string? value, BigEndianStream stream) {
        if (value == null) {
            stream.WriteByte(0);
        } else {
            stream.WriteByte(1);
            FfiConverterString.INSTANCE.Write((string)value, stream);
        }
    }
}



/// <summary>
/// Wraps the EquipmentDevice converter with the presence byte; the cast after the null check passes
/// a non-nullable value to that converter.
/// </summary>
class FfiConverterOptionalTypeEquipmentDevice: FfiConverterRustBuffer<EquipmentDevice?> {
    public static FfiConverterOptionalTypeEquipmentDevice INSTANCE = new FfiConverterOptionalTypeEquipmentDevice();

    public override EquipmentDevice? Read(BigEndianStream stream) {
        if (stream.ReadByte() == 0) {
            return null;
        }
        return FfiConverterTypeEquipmentDevice.INSTANCE.Read(stream);
    }

    public override int AllocationSize(EquipmentDevice? value) {
        if (value == null) {
            return 1;
        } else {
            return 1 + FfiConverterTypeEquipmentDevice.INSTANCE.AllocationSize((EquipmentDevice)value);
        }
    }

    public override void Write(EquipmentDevice? value, BigEndianStream stream) {
        if (value == null) {
            stream.WriteByte(0);
        } else {
            stream.WriteByte(1);
            FfiConverterTypeEquipmentDevice.INSTANCE.Write((EquipmentDevice)value, stream);
        }
    }
}



/// <summary>
/// Wraps the FtpEstimate converter with the presence byte.
/// </summary>
class FfiConverterOptionalTypeFtpEstimate: FfiConverterRustBuffer<FtpEstimate?> {
    public static FfiConverterOptionalTypeFtpEstimate INSTANCE = new FfiConverterOptionalTypeFtpEstimate();

    public override FtpEstimate? Read(BigEndianStream stream) {
        if (stream.ReadByte() == 0) {
            return null;
        }
        return FfiConverterTypeFtpEstimate.INSTANCE.Read(stream);
    }

    public override int AllocationSize(FtpEstimate? value) {
        if (value == null) {
            return 1;
        } else {
            return 1 + FfiConverterTypeFtpEstimate.INSTANCE.AllocationSize((FtpEstimate)value);
        }
    }

    public override void Write(FtpEstimate? value, BigEndianStream stream) {
        if (value == null) {
            stream.WriteByte(0);
        } else {
            stream.WriteByte(1);
            FfiConverterTypeFtpEstimate.INSTANCE.Write((FtpEstimate)value, stream);
        }
    }
}



/// <summary>
/// Wraps the RideControls converter with the presence byte.
/// </summary>
class FfiConverterOptionalTypeRideControls: FfiConverterRustBuffer<RideControls?> {
    public static FfiConverterOptionalTypeRideControls INSTANCE = new FfiConverterOptionalTypeRideControls();

    public override RideControls? Read(BigEndianStream stream) {
        if (stream.ReadByte() == 0) {
            return null;
        }
        return FfiConverterTypeRideControls.INSTANCE.Read(stream);
    }

    public override int AllocationSize(RideControls? value) {
        if (value == null) {
            return 1;
        } else {
            return 1 + FfiConverterTypeRideControls.INSTANCE.AllocationSize((RideControls)value);
        }
    }

    public override void Write(RideControls? value, BigEndianStream stream) {
        if (value == null) {
            stream.WriteByte(0);
        } else {
            stream.WriteByte(1);
            FfiConverterTypeRideControls.INSTANCE.Write((RideControls)value, stream);
        }
    }
}



/// <summary>
/// Nullable enum: null writes a single 0, and FtpTest.Ramp writes 1 and then tag 1, for 1 + 4 = 5
/// bytes.
/// </summary>
class FfiConverterOptionalTypeFtpTest: FfiConverterRustBuffer<FtpTest?> {
    public static FfiConverterOptionalTypeFtpTest INSTANCE = new FfiConverterOptionalTypeFtpTest();

    public override FtpTest? Read(BigEndianStream stream) {
        if (stream.ReadByte() == 0) {
            return null;
        }
        return FfiConverterTypeFtpTest.INSTANCE.Read(stream);
    }

    public override int AllocationSize(FtpTest? value) {
        if (value == null) {
            return 1;
        } else {
            return 1 + FfiConverterTypeFtpTest.INSTANCE.AllocationSize((FtpTest)value);
        }
    }

    public override void Write(FtpTest? value, BigEndianStream stream) {
        if (value == null) {
            stream.WriteByte(0);
        } else {
            stream.WriteByte(1);
            FfiConverterTypeFtpTest.INSTANCE.Write((FtpTest)value, stream);
        }
    }
}



/// <summary>
/// Encodes a string array as a 4-byte item count followed by each element through the String
/// converter, in array order.
/// </summary>
class FfiConverterSequenceString: FfiConverterRustBuffer<string[]> {
    public static FfiConverterSequenceString INSTANCE = new FfiConverterSequenceString();

    /// <summary>
    /// Reads the count, then exactly that many strings, so the count and the element data must
    /// agree or later reads lose alignment.
    /// </summary>
    public override string[] Read(BigEndianStream stream) {
        var length = stream.ReadInt();
        // A count of 0 returns a new empty array without reading any element.
        if (length == 0) {
            return [];
        }
        var result = new string[length];
        // The converter method is bound once as a delegate and then called for each element.
        Func<BigEndianStream, string> readItem = FfiConverterString.INSTANCE.Read;
        for (int i = 0; i < length; i++) {
            result[i] = readItem(stream);
        }
        return result;
    }

    /// <summary>
    /// Example: ["a", "bc"] takes 4 for the count plus the String converter's sizes for "a" and
    /// "bc".
    /// </summary>
    public override int AllocationSize(string[] value) {
        var sizeForLength = 4;
        // A null array is sized as the count alone, matching Write, which emits only a 0 for it.
        if (value == null) {
            return sizeForLength;
        }
        Func<string, int> allocationSizeFn = FfiConverterString.INSTANCE.AllocationSize;
        // Each element is sized by the String converter and the results are added up.
        var sizeForItems = value.Sum(item => allocationSizeFn(item));

        return sizeForLength + sizeForItems;
    }

    /// <summary>
    /// Writes the element count and then each string in turn, mirroring Read.
    /// </summary>
    public override void Write(string[] value, BigEndianStream stream) {
        // Null is encoded as an empty array, so it reads back as an empty array rather than null.
        if (value == null) {
            stream.WriteInt(0);
            return;
        }
        stream.WriteInt(value.Length);
        Action<string, BigEndianStream> writerFn = FfiConverterString.INSTANCE.Write;
        Array.ForEach(value, item => writerFn(item, stream));
    }
}

}
