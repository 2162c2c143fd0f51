/*
 * Converts arrays of seven element types to and from a count-prefixed byte layout, one class per
 * element type, each handing per-element work to the matching single-value converter's INSTANCE.
 * Each class offers the same three operations: AllocationSize predicts the byte count, Write emits
 * a 4-byte count and then each element in index order, and Read takes the count and then that many
 * elements. Elements carry no separators, so Read and Write must agree on the count and the order,
 * and a null array is written like an empty one and reads back as an empty array.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
namespace uniffi.misavo;

/// <summary>
/// Has no instance fields, so the one static INSTANCE serves every call.
/// </summary>
internal class FfiConverterSequenceTypeWorkoutPlan: FfiConverterRustBuffer<WorkoutPlan[]> {
    public static FfiConverterSequenceTypeWorkoutPlan INSTANCE = new FfiConverterSequenceTypeWorkoutPlan();

    public override WorkoutPlan[] Read(BigEndianStream stream) {
        int length = stream.ReadInt();
        // A zero count returns a new empty array without calling the element converter. A negative
        // count reaches the array allocation below, which throws OverflowException.
        if (length == 0) {
            return new WorkoutPlan[0] {};
        }
        var result = new WorkoutPlan[length];
        Func<BigEndianStream, WorkoutPlan> readItem = FfiConverterTypeWorkoutPlan.INSTANCE.Read;
        for (int i = 0; i < length; i++) {
            result[i] = readItem(stream);
        }
        return result;
    }

    public override int AllocationSize(WorkoutPlan[] value) {
        // The count prefix costs 4 bytes, matching the single WriteInt in Write, even for a null
        // or empty array.
        var sizeForLength = 4;
        if (value == null) {
            return sizeForLength;
        }
        Func<WorkoutPlan, int> allocationSizeFn = FfiConverterTypeWorkoutPlan.INSTANCE.AllocationSize;
        // Example: three plans sized 10, 12 and 8 bytes give 4 + 30 = 34. Enumerable.Sum over int
        // is checked, so a total past int.MaxValue throws OverflowException instead of wrapping.
        var sizeForItems = value.Sum(item => allocationSizeFn(item));
        return sizeForLength + sizeForItems;
    }

    public override void Write(WorkoutPlan[] value, BigEndianStream stream) {
        // Null is encoded as count 0 with no elements, the same bytes as an empty array.
        if (value == null) {
            stream.WriteInt(0);
            return;
        }
        stream.WriteInt(value.Length);
        Action<WorkoutPlan, BigEndianStream> writeItem = FfiConverterTypeWorkoutPlan.INSTANCE.Write;
        // Array.ForEach visits indices from 0 upward, the same order in which Read fills its
        // result, so each element keeps its position across the round trip.
        Array.ForEach(value, item => writeItem(item, stream));
    }
}

/// <summary>
/// Uses the same layout as the workout plan sequence, with each EquipmentDevice encoded by
/// FfiConverterTypeEquipmentDevice.
/// </summary>
internal class FfiConverterSequenceTypeEquipmentDevice: FfiConverterRustBuffer<EquipmentDevice[]> {
    public static FfiConverterSequenceTypeEquipmentDevice INSTANCE = new FfiConverterSequenceTypeEquipmentDevice();

    public override EquipmentDevice[] Read(BigEndianStream stream) {
        int length = stream.ReadInt();
        if (length == 0) {
            return new EquipmentDevice[0] {};
        }
        // Elements are read one after another from the same stream. Each one starts where the
        // previous element's Read stopped.
        var result = new EquipmentDevice[length];
        Func<BigEndianStream, EquipmentDevice> readItem = FfiConverterTypeEquipmentDevice.INSTANCE.Read;
        for (int i = 0; i < length; i++) {
            result[i] = readItem(stream);
        }
        return result;
    }

    public override int AllocationSize(EquipmentDevice[] value) {
        var sizeForLength = 4;
        if (value == null) {
            return sizeForLength;
        }
        Func<EquipmentDevice, int> allocationSizeFn = FfiConverterTypeEquipmentDevice.INSTANCE.AllocationSize;
        // Each device is measured by its own AllocationSize, so elements of different sizes are
        // added up one by one rather than by a fixed stride.
        var sizeForItems = value.Sum(item => allocationSizeFn(item));
        return sizeForLength + sizeForItems;
    }

    public override void Write(EquipmentDevice[] value, BigEndianStream stream) {
        if (value == null) {
            stream.WriteInt(0);
            return;
        }
        stream.WriteInt(value.Length);
        Action<EquipmentDevice, BigEndianStream> writeItem = FfiConverterTypeEquipmentDevice.INSTANCE.Write;
        Array.ForEach(value, item => writeItem(item, stream));
    }
}

/// <summary>
/// Converts EquipmentVerdict arrays in the same way. Write takes the count from value.Length at the
/// time it is called, so its output matches AllocationSize only if the array is unchanged between
/// the two calls.
/// </summary>
internal class FfiConverterSequenceTypeEquipmentVerdict: FfiConverterRustBuffer<EquipmentVerdict[]> {
    public static FfiConverterSequenceTypeEquipmentVerdict INSTANCE = new FfiConverterSequenceTypeEquipmentVerdict();

    public override EquipmentVerdict[] Read(BigEndianStream stream) {
        int length = stream.ReadInt();
        if (length == 0) {
            return new EquipmentVerdict[0] {};
        }
        var result = new EquipmentVerdict[length];
        Func<BigEndianStream, EquipmentVerdict> readItem = FfiConverterTypeEquipmentVerdict.INSTANCE.Read;
        for (int i = 0; i < length; i++) {
            result[i] = readItem(stream);
        }
        return result;
    }

    public override int AllocationSize(EquipmentVerdict[] value) {
        var sizeForLength = 4;
        if (value == null) {
            return sizeForLength;
        }
        Func<EquipmentVerdict, int> allocationSizeFn = FfiConverterTypeEquipmentVerdict.INSTANCE.AllocationSize;
        var sizeForItems = value.Sum(item => allocationSizeFn(item));
        return sizeForLength + sizeForItems;
    }

    public override void Write(EquipmentVerdict[] value, BigEndianStream stream) {
        if (value == null) {
            stream.WriteInt(0);
            return;
        }
        // The count comes before any element so that Read can size its result array first.
        stream.WriteInt(value.Length);
        Action<EquipmentVerdict, BigEndianStream> writeItem = FfiConverterTypeEquipmentVerdict.INSTANCE.Write;
        Array.ForEach(value, item => writeItem(item, stream));
    }
}

/// <summary>
/// Converts PlanStep arrays with the same count-then-elements layout.
/// </summary>
internal class FfiConverterSequenceTypePlanStep: FfiConverterRustBuffer<PlanStep[]> {
    public static FfiConverterSequenceTypePlanStep INSTANCE = new FfiConverterSequenceTypePlanStep();

    public override PlanStep[] Read(BigEndianStream stream) {
        int length = stream.ReadInt();
        if (length == 0) {
            return new PlanStep[0] {};
        }
        // The result array is allocated at full length before any element is read. If readItem
        // throws partway, the partly filled array is dropped and the exception propagates.
        var result = new PlanStep[length];
        Func<BigEndianStream, PlanStep> readItem = FfiConverterTypePlanStep.INSTANCE.Read;
        for (int i = 0; i < length; i++) {
            result[i] = readItem(stream);
        }
        return result;
    }

    public override int AllocationSize(PlanStep[] value) {
        var sizeForLength = 4;
        if (value == null) {
            return sizeForLength;
        }
        Func<PlanStep, int> allocationSizeFn = FfiConverterTypePlanStep.INSTANCE.AllocationSize;
        var sizeForItems = value.Sum(item => allocationSizeFn(item));
        return sizeForLength + sizeForItems;
    }

    public override void Write(PlanStep[] value, BigEndianStream stream) {
        // A null step list writes only the zero count and returns, which moves the stream 4 bytes
        // forward.
        if (value == null) {
            stream.WriteInt(0);
            return;
        }
        stream.WriteInt(value.Length);
        Action<PlanStep, BigEndianStream> writeItem = FfiConverterTypePlanStep.INSTANCE.Write;
        Array.ForEach(value, item => writeItem(item, stream));
    }
}

/// <summary>
/// Converts TerritoryRider arrays. It differs from the other classes only in its element type and
/// element converter.
/// </summary>
internal class FfiConverterSequenceTypeTerritoryRider: FfiConverterRustBuffer<TerritoryRider[]> {
    public static FfiConverterSequenceTypeTerritoryRider INSTANCE = new FfiConverterSequenceTypeTerritoryRider();

    public override TerritoryRider[] Read(BigEndianStream stream) {
        int length = stream.ReadInt();
        if (length == 0) {
            return new TerritoryRider[0] {};
        }
        var result = new TerritoryRider[length];
        Func<BigEndianStream, TerritoryRider> readItem = FfiConverterTypeTerritoryRider.INSTANCE.Read;
        for (int i = 0; i < length; i++) {
            result[i] = readItem(stream);
        }
        return result;
    }

    public override int AllocationSize(TerritoryRider[] value) {
        var sizeForLength = 4;
        if (value == null) {
            return sizeForLength;
        }
        Func<TerritoryRider, int> allocationSizeFn = FfiConverterTypeTerritoryRider.INSTANCE.AllocationSize;
        // Example: an empty rider array sums to 0 and costs 4 bytes, the same as null.
        var sizeForItems = value.Sum(item => allocationSizeFn(item));
        return sizeForLength + sizeForItems;
    }

    public override void Write(TerritoryRider[] value, BigEndianStream stream) {
        if (value == null) {
            stream.WriteInt(0);
            return;
        }
        stream.WriteInt(value.Length);
        Action<TerritoryRider, BigEndianStream> writeItem = FfiConverterTypeTerritoryRider.INSTANCE.Write;
        Array.ForEach(value, item => writeItem(item, stream));
    }
}

/// <summary>
/// Converts WorkoutSample arrays using the same layout.
/// </summary>
internal class FfiConverterSequenceTypeWorkoutSample: FfiConverterRustBuffer<WorkoutSample[]> {
    public static FfiConverterSequenceTypeWorkoutSample INSTANCE = new FfiConverterSequenceTypeWorkoutSample();

    public override WorkoutSample[] Read(BigEndianStream stream) {
        int length = stream.ReadInt();
        if (length == 0) {
            return new WorkoutSample[0] {};
        }
        var result = new WorkoutSample[length];
        Func<BigEndianStream, WorkoutSample> readItem = FfiConverterTypeWorkoutSample.INSTANCE.Read;
        for (int i = 0; i < length; i++) {
            result[i] = readItem(stream);
        }
        return result;
    }

    public override int AllocationSize(WorkoutSample[] value) {
        var sizeForLength = 4;
        if (value == null) {
            return sizeForLength;
        }
        // The method group is bound to a delegate once here, not once per element inside the Sum
        // lambda.
        Func<WorkoutSample, int> allocationSizeFn = FfiConverterTypeWorkoutSample.INSTANCE.AllocationSize;
        var sizeForItems = value.Sum(item => allocationSizeFn(item));
        return sizeForLength + sizeForItems;
    }

    public override void Write(WorkoutSample[] value, BigEndianStream stream) {
        if (value == null) {
            stream.WriteInt(0);
            return;
        }
        // The count written here must match the number of elements written next, because Read
        // trusts it to know how many elements follow.
        stream.WriteInt(value.Length);
        Action<WorkoutSample, BigEndianStream> writeItem = FfiConverterTypeWorkoutSample.INSTANCE.Write;
        Array.ForEach(value, item => writeItem(item, stream));
    }
}

/// <summary>
/// Converts EquipmentRole arrays. The encoding and size of each role come from
/// FfiConverterTypeEquipmentRole.
/// </summary>
internal class FfiConverterSequenceTypeEquipmentRole: FfiConverterRustBuffer<EquipmentRole[]> {
    public static FfiConverterSequenceTypeEquipmentRole INSTANCE = new FfiConverterSequenceTypeEquipmentRole();

    public override EquipmentRole[] Read(BigEndianStream stream) {
        int length = stream.ReadInt();
        if (length == 0) {
            return new EquipmentRole[0] {};
        }
        var result = new EquipmentRole[length];
        Func<BigEndianStream, EquipmentRole> readItem = FfiConverterTypeEquipmentRole.INSTANCE.Read;
        for (int i = 0; i < length; i++) {
            result[i] = readItem(stream);
        }
        return result;
    }

    public override int AllocationSize(EquipmentRole[] value) {
        var sizeForLength = 4;
        if (value == null) {
            return sizeForLength;
        }
        Func<EquipmentRole, int> allocationSizeFn = FfiConverterTypeEquipmentRole.INSTANCE.AllocationSize;
        var sizeForItems = value.Sum(item => allocationSizeFn(item));
        return sizeForLength + sizeForItems;
    }

    public override void Write(EquipmentRole[] value, BigEndianStream stream) {
        if (value == null) {
            stream.WriteInt(0);
            return;
        }
        stream.WriteInt(value.Length);
        Action<EquipmentRole, BigEndianStream> writeItem = FfiConverterTypeEquipmentRole.INSTANCE.Write;
        // Roles are written in index order after the count, the order in which Read fills its
        // result.
        Array.ForEach(value, item => writeItem(item, stream));
    }
}
