/*
 * Defines three immutable value records and, for each, a converter that reads, sizes and writes
 * its fields in one fixed order through a BigEndianStream. WorkoutPushPayload holds a
 * WorkoutSummary and an array of WorkoutSample, and its converter hands these to their own
 * converters, so one payload is encoded as a flat run of nested fields. Each record compares by
 * value, supports `with` copies through its protected copy constructor and init accessors,
 * deconstructs into a tuple, and prints its members in ToString. The only shared state is each
 * converter's static INSTANCE. For any one type, Read, AllocationSize and Write must list exactly
 * the same fields in exactly the same order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using uniffi.misavo;

namespace uniffi.misavo;

/// <summary>
/// Four strings compared field by field, so two contexts built from equal strings are equal and
/// hash alike even when they are different objects.
/// </summary>
record UsageContext : IEquatable<UsageContext> {
    private readonly string installId;
    private readonly string appVersion;
    private readonly string os;
    private readonly string cpu;
    /// <summary>
    /// No argument is null-checked, so a null string is stored as is; the default string comparer
    /// used by Equals and GetHashCode accepts null and hashes it as 0.
    /// </summary>
    public UsageContext(string InstallId, string AppVersion, string Os, string Cpu
    ) {
        installId = InstallId;
        appVersion = AppVersion;
        os = Os;
        cpu = Cpu;
    }

    /// <summary>
    /// Equals requires both sides to return the same Type here, so an instance of a subclass never
    /// equals a plain UsageContext even when all four strings match.
    /// </summary>
    protected virtual Type EqualityContract {
        get {
            return typeof(UsageContext);
        }
    }

    public string InstallId {
        get {
            return this.installId;
        }
        // Init-only, so the value can change only during construction or in a `with` expression,
        // which first copies through the protected constructor and then runs these setters.
        init {
            installId = value;
        }
    }
    public string AppVersion {
        get {
            return this.appVersion;
        }
        init {
            appVersion = value;
        }
    }
    public string Os {
        get {
            return this.os;
        }
        init {
            os = value;
        }
    }
    public string Cpu {
        get {
            return this.cpu;
        }
        init {
            cpu = value;
        }
    }

    /// <summary>
    /// Output has the form "UsageContext { InstallId = a, AppVersion = b, Os = c, Cpu = d }". The
    /// space before the closing brace is added only because PrintMembers returns true.
    /// </summary>
    public override string ToString() {
        StringBuilder builder = new StringBuilder();
        builder.Append("UsageContext");
        builder.Append(" { ");
        if (PrintMembers(builder)) {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    protected virtual bool PrintMembers(StringBuilder builder) {
            // Throws InsufficientExecutionStackException instead of overflowing the stack when
            // member printing recurses too deeply through nested objects.
            RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("InstallId = ");
        // A string appended through the object overload prints as nothing when it is null, so a
        // null field shows as "InstallId = ," and does not throw.
        builder.Append((object)InstallId);
        builder.Append(", AppVersion = ");
        builder.Append((object)AppVersion);
        builder.Append(", Os = ");
        builder.Append((object)Os);
        builder.Append(", Cpu = ");
        builder.Append((object)Cpu);
        return true;
    }
    public override int GetHashCode() {
        // Starts from the hash of EqualityContract, then for each field in declaration order
        // multiplies the running value by the constant and adds that field's hash. Order matters,
        // so swapping two unequal strings between fields usually changes the result. Equal records
        // always produce equal hashes, because both sides use the same comparers as Equals.
        return (((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(installId)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(appVersion)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(os)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(cpu);
    }

    public virtual bool Equals(UsageContext? other) {
        // Returns true at once for the same reference, false for null, and otherwise requires
        // equal types and ordinal-equal strings in all four fields, stopping at the first
        // mismatch.
        return this == (object?)other || ((other is not null) && (EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(installId, other.installId) && EqualityComparer<string>.Default.Equals(appVersion, other.appVersion) && EqualityComparer<string>.Default.Equals(os, other.os) && EqualityComparer<string>.Default.Equals(cpu, other.cpu)));
    }
    /// <summary>
    /// Copy constructor used by `with` expressions. Strings are immutable, so sharing their
    /// references is enough.
    /// </summary>
    protected UsageContext(UsageContext original) {
        installId = original.installId;
        appVersion = original.appVersion;
        os = original.os;
        cpu = original.cpu;
    }
    /// <summary>
    /// Lets callers write `var (id, version, os, cpu) = context;`, which yields the values in
    /// constructor order.
    /// </summary>
    public void Deconstruct(out string InstallId, out string AppVersion, out string Os, out string Cpu) {
        InstallId = this.InstallId;
        AppVersion = this.AppVersion;
        Os = this.Os;
        Cpu = this.Cpu;
    }
}


/// <summary>
/// @nodoc
/// </summary>
class FfiConverterTypeUsageContext: FfiConverterRustBuffer<UsageContext> {
    /// <summary>
    /// One shared converter for every UsageContext. It holds no per-call state, so the same
    /// instance serves every call.
    /// </summary>
    public static FfiConverterTypeUsageContext INSTANCE = new FfiConverterTypeUsageContext();

    public override UsageContext Read(BigEndianStream stream) {
        // Named arguments are evaluated in the order they are written, so the stream is consumed
        // InstallId, AppVersion, Os, Cpu. That matches Write, and reordering these lines alone
        // would put each value into the wrong field.
        return new UsageContext(
            InstallId: FfiConverterString.INSTANCE.Read(stream),
            AppVersion: FfiConverterString.INSTANCE.Read(stream),
            Os: FfiConverterString.INSTANCE.Read(stream),
            Cpu: FfiConverterString.INSTANCE.Read(stream)
        );
    }

    /// <summary>
    /// The total is the sum of each string's own size, so it grows with the text lengths. A field
    /// added to Write and not counted here makes the two disagree.
    /// </summary>
    public override int AllocationSize(UsageContext value) {

        return FfiConverterString.INSTANCE.AllocationSize(value.InstallId) + FfiConverterString.INSTANCE.AllocationSize(value.AppVersion) + FfiConverterString.INSTANCE.AllocationSize(value.Os) + FfiConverterString.INSTANCE.AllocationSize(value.Cpu);
    }

    /// <summary>
    /// Emits the fields in the same order that Read consumes them. Nothing marks where one field
    /// ends and the next begins except what the string converter writes.
    /// </summary>
    public override void Write(UsageContext value, BigEndianStream stream) {
            FfiConverterString.INSTANCE.Write(value.InstallId, stream);
            FfiConverterString.INSTANCE.Write(value.AppVersion, stream);
            FfiConverterString.INSTANCE.Write(value.Os, stream);
            FfiConverterString.INSTANCE.Write(value.Cpu, stream);
    }
}


/// <summary>
/// Equality covers all thirteen fields, but Summary is compared with WorkoutSummary's own Equals,
/// and Samples is compared as an array reference. Two payloads holding distinct arrays with equal
/// samples are therefore unequal and usually hash differently.
/// </summary>
record WorkoutPushPayload : IEquatable<WorkoutPushPayload> {
    private readonly string workoutId;
    private readonly string source;
    private readonly string name;
    private readonly string sportType;
    private readonly string startDateLocal;
    private readonly string startDateUtc;
    /// <summary>
    /// Both times are plain integers with no range check here; any long value survives a Write and
    /// Read round trip.
    /// </summary>
    private readonly long elapsedTime;
    private readonly long movingTime;
    /// <summary>
    /// Compared through double.Equals, so a NaN distance equals another NaN distance, unlike the ==
    /// operator.
    /// </summary>
    private readonly double distance;
    private readonly bool trainer;
    private readonly string description;
    private readonly WorkoutSummary summary;
    /// <summary>
    /// The array is stored by reference: changing an element of the array the caller passed in
    /// changes this payload's Samples as well.
    /// </summary>
    private readonly WorkoutSample[] samples;
    /// <summary>
    /// Takes every field positionally in declaration order, which is also the order Read supplies
    /// them and Write emits them.
    /// </summary>
    public WorkoutPushPayload(string WorkoutId, string Source, string Name, string SportType, string StartDateLocal, string StartDateUtc, long ElapsedTime, long MovingTime, double Distance, bool Trainer, string Description, WorkoutSummary Summary, WorkoutSample[] Samples
    ) {
        workoutId = WorkoutId;
        source = Source;
        name = Name;
        sportType = SportType;
        startDateLocal = StartDateLocal;
        startDateUtc = StartDateUtc;
        elapsedTime = ElapsedTime;
        movingTime = MovingTime;
        distance = Distance;
        trainer = Trainer;
        description = Description;
        summary = Summary;
        samples = Samples;
    }

    /// <summary>
    /// Matching types are required by Equals, so a subclass instance is never equal to a base
    /// WorkoutPushPayload with the same fields.
    /// </summary>
    protected virtual Type EqualityContract {
        get {
            return typeof(WorkoutPushPayload);
        }
    }

    public string WorkoutId {
        get {
            return this.workoutId;
        }
        init {
            workoutId = value;
        }
    }
    public string Source {
        get {
            return this.source;
        }
        init {
            source = value;
        }
    }
    public string Name {
        get {
            return this.name;
        }
        init {
            name = value;
        }
    }
    public string SportType {
        get {
            return this.sportType;
        }
        init {
            sportType = value;
        }
    }
    public string StartDateLocal {
        get {
            return this.startDateLocal;
        }
        init {
            startDateLocal = value;
        }
    }
    public string StartDateUtc {
        get {
            return this.startDateUtc;
        }
        init {
            startDateUtc = value;
        }
    }
    public long ElapsedTime {
        get {
            return this.elapsedTime;
        }
        init {
            elapsedTime = value;
        }
    }
    public long MovingTime {
        get {
            return this.movingTime;
        }
        init {
            movingTime = value;
        }
    }
    public double Distance {
        get {
            return this.distance;
        }
        init {
            distance = value;
        }
    }
    public bool Trainer {
        get {
            return this.trainer;
        }
        init {
            trainer = value;
        }
    }
    public string Description {
        get {
            return this.description;
        }
        init {
            description = value;
        }
    }
    public WorkoutSummary Summary {
        get {
            return this.summary;
        }
        init {
            summary = value;
        }
    }
    /// <summary>
    /// Returns the stored array itself, so callers can change its elements even though the property
    /// has no setter.
    /// </summary>
    public WorkoutSample[] Samples {
        get {
            return this.samples;
        }
        init {
            samples = value;
        }
    }

    /// <summary>
    /// Prints "WorkoutPushPayload { ... }", with the members filled in by PrintMembers. The
    /// trailing space before '}' depends on PrintMembers returning true.
    /// </summary>
    public override string ToString() {
        StringBuilder builder = new StringBuilder();
        builder.Append("WorkoutPushPayload");
        builder.Append(" { ");
        if (PrintMembers(builder)) {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    protected virtual bool PrintMembers(StringBuilder builder) {
            // Guards against deep recursion, since Summary's ToString is called from inside this
            // method.
            RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("WorkoutId = ");
        builder.Append((object)WorkoutId);
        builder.Append(", Source = ");
        builder.Append((object)Source);
        builder.Append(", Name = ");
        builder.Append((object)Name);
        builder.Append(", SportType = ");
        builder.Append((object)SportType);
        builder.Append(", StartDateLocal = ");
        builder.Append((object)StartDateLocal);
        builder.Append(", StartDateUtc = ");
        builder.Append((object)StartDateUtc);
        builder.Append(", ElapsedTime = ");
        // The numeric fields use their ToString() with no format argument, so their text follows
        // the current culture; for example, a Distance of 1.5 can print as "1,5".
        builder.Append(ElapsedTime.ToString());
        builder.Append(", MovingTime = ");
        builder.Append(MovingTime.ToString());
        builder.Append(", Distance = ");
        builder.Append(Distance.ToString());
        builder.Append(", Trainer = ");
        builder.Append(Trainer.ToString());
        builder.Append(", Description = ");
        builder.Append((object)Description);
        builder.Append(", Summary = ");
        // Appending Summary as an object calls WorkoutSummary's own ToString, so its text appears
        // nested inside this one.
        builder.Append((object)Summary);
        builder.Append(", Samples = ");
        // Arrays do not override ToString, so this prints the array's type name and not its
        // samples.
        builder.Append((object)Samples);
        return true;
    }
    public override int GetHashCode() {
        // Mixes the type hash and then each of the thirteen field hashes in declaration order. The
        // last term hashes the array reference, so rebuilding the same samples in a new array
        // gives a different hash.
        return ((((((((((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(workoutId)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(source)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(name)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(sportType)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(startDateLocal)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(startDateUtc)) * -1521134295 + EqualityComparer<long>.Default.GetHashCode(elapsedTime)) * -1521134295 + EqualityComparer<long>.Default.GetHashCode(movingTime)) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(distance)) * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(trainer)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(description)) * -1521134295 + EqualityComparer<WorkoutSummary>.Default.GetHashCode(summary)) * -1521134295 + EqualityComparer<WorkoutSample[]>.Default.GetHashCode(samples);
    }

    public virtual bool Equals(WorkoutPushPayload? other) {
        // Short-circuits on reference equality, then rejects null and differing types, then checks
        // the fields left to right and stops at the first one that differs. The Samples check is
        // true only when both payloads hold the very same array.
        return this == (object?)other || ((other is not null) && (EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(workoutId, other.workoutId) && EqualityComparer<string>.Default.Equals(source, other.source) && EqualityComparer<string>.Default.Equals(name, other.name) && EqualityComparer<string>.Default.Equals(sportType, other.sportType) && EqualityComparer<string>.Default.Equals(startDateLocal, other.startDateLocal) && EqualityComparer<string>.Default.Equals(startDateUtc, other.startDateUtc) && EqualityComparer<long>.Default.Equals(elapsedTime, other.elapsedTime) && EqualityComparer<long>.Default.Equals(movingTime, other.movingTime) && EqualityComparer<double>.Default.Equals(distance, other.distance) && EqualityComparer<bool>.Default.Equals(trainer, other.trainer) && EqualityComparer<string>.Default.Equals(description, other.description) && EqualityComparer<WorkoutSummary>.Default.Equals(summary, other.summary) && EqualityComparer<WorkoutSample[]>.Default.Equals(samples, other.samples)));
    }
    /// <summary>
    /// Shallow copy for `with` expressions: the copy and the original share the same Summary object
    /// and the same Samples array.
    /// </summary>
    protected WorkoutPushPayload(WorkoutPushPayload original) {
        workoutId = original.workoutId;
        source = original.source;
        name = original.name;
        sportType = original.sportType;
        startDateLocal = original.startDateLocal;
        startDateUtc = original.startDateUtc;
        elapsedTime = original.elapsedTime;
        movingTime = original.movingTime;
        distance = original.distance;
        trainer = original.trainer;
        description = original.description;
        summary = original.summary;
        samples = original.samples;
    }
    /// <summary>
    /// Outputs follow constructor order, so a thirteen-element tuple pattern must list the fields
    /// in that same order.
    /// </summary>
    public void Deconstruct(out string WorkoutId, out string Source, out string Name, out string SportType, out string StartDateLocal, out string StartDateUtc, out long ElapsedTime, out long MovingTime, out double Distance, out bool Trainer, out string Description, out WorkoutSummary Summary, out WorkoutSample[] Samples) {
        WorkoutId = this.WorkoutId;
        Source = this.Source;
        Name = this.Name;
        SportType = this.SportType;
        StartDateLocal = this.StartDateLocal;
        StartDateUtc = this.StartDateUtc;
        ElapsedTime = this.ElapsedTime;
        MovingTime = this.MovingTime;
        Distance = this.Distance;
        Trainer = this.Trainer;
        Description = this.Description;
        Summary = this.Summary;
        Samples = this.Samples;
    }
}


/// <summary>
/// @nodoc
/// </summary>
class FfiConverterTypeWorkoutPushPayload: FfiConverterRustBuffer<WorkoutPushPayload> {
    /// <summary>
    /// Shared stateless converter for payloads. Nested values are handled by the WorkoutSummary and
    /// WorkoutSample sequence converters.
    /// </summary>
    public static FfiConverterTypeWorkoutPushPayload INSTANCE = new FfiConverterTypeWorkoutPushPayload();

    public override WorkoutPushPayload Read(BigEndianStream stream) {
        // The arguments are evaluated top to bottom, so the stream is read as six strings, two
        // 64-bit integers, a double, a boolean, a string, the summary and then the sample
        // sequence. This sequence must match Write line for line.
        return new WorkoutPushPayload(
            WorkoutId: FfiConverterString.INSTANCE.Read(stream),
            Source: FfiConverterString.INSTANCE.Read(stream),
            Name: FfiConverterString.INSTANCE.Read(stream),
            SportType: FfiConverterString.INSTANCE.Read(stream),
            StartDateLocal: FfiConverterString.INSTANCE.Read(stream),
            StartDateUtc: FfiConverterString.INSTANCE.Read(stream),
            ElapsedTime: FfiConverterInt64.INSTANCE.Read(stream),
            MovingTime: FfiConverterInt64.INSTANCE.Read(stream),
            Distance: FfiConverterDouble.INSTANCE.Read(stream),
            Trainer: FfiConverterBoolean.INSTANCE.Read(stream),
            Description: FfiConverterString.INSTANCE.Read(stream),
            Summary: FfiConverterTypeWorkoutSummary.INSTANCE.Read(stream),
            Samples: FfiConverterSequenceTypeWorkoutSample.INSTANCE.Read(stream)
        );
    }

    /// <summary>
    /// The total includes the nested summary and the whole sample sequence, so the size grows with
    /// the number of samples. Each term here must have a matching Write call.
    /// </summary>
    public override int AllocationSize(WorkoutPushPayload value) {

        return FfiConverterString.INSTANCE.AllocationSize(value.WorkoutId) + FfiConverterString.INSTANCE.AllocationSize(value.Source) + FfiConverterString.INSTANCE.AllocationSize(value.Name) + FfiConverterString.INSTANCE.AllocationSize(value.SportType) + FfiConverterString.INSTANCE.AllocationSize(value.StartDateLocal) + FfiConverterString.INSTANCE.AllocationSize(value.StartDateUtc) + FfiConverterInt64.INSTANCE.AllocationSize(value.ElapsedTime) + FfiConverterInt64.INSTANCE.AllocationSize(value.MovingTime) + FfiConverterDouble.INSTANCE.AllocationSize(value.Distance) + FfiConverterBoolean.INSTANCE.AllocationSize(value.Trainer) + FfiConverterString.INSTANCE.AllocationSize(value.Description) + FfiConverterTypeWorkoutSummary.INSTANCE.AllocationSize(value.Summary) + FfiConverterSequenceTypeWorkoutSample.INSTANCE.AllocationSize(value.Samples);
    }

    /// <summary>
    /// Writes fields in the order Read expects. The summary is written before the samples, and both
    /// follow the last scalar field.
    /// </summary>
    public override void Write(WorkoutPushPayload value, BigEndianStream stream) {
            FfiConverterString.INSTANCE.Write(value.WorkoutId, stream);
            FfiConverterString.INSTANCE.Write(value.Source, stream);
            FfiConverterString.INSTANCE.Write(value.Name, stream);
            FfiConverterString.INSTANCE.Write(value.SportType, stream);
            FfiConverterString.INSTANCE.Write(value.StartDateLocal, stream);
            FfiConverterString.INSTANCE.Write(value.StartDateUtc, stream);
            FfiConverterInt64.INSTANCE.Write(value.ElapsedTime, stream);
            FfiConverterInt64.INSTANCE.Write(value.MovingTime, stream);
            FfiConverterDouble.INSTANCE.Write(value.Distance, stream);
            FfiConverterBoolean.INSTANCE.Write(value.Trainer, stream);
            FfiConverterString.INSTANCE.Write(value.Description, stream);
            FfiConverterTypeWorkoutSummary.INSTANCE.Write(value.Summary, stream);
            // The sample array goes last. Its converter decides how the element count is written
            // ahead of the elements.
            FfiConverterSequenceTypeWorkoutSample.INSTANCE.Write(value.Samples, stream);
    }
}


/// <summary>
/// Seven value-typed fields, so equality and hashing compare contents directly; doubles compare
/// with double.Equals, which counts NaN as equal to NaN.
/// </summary>
record WorkoutSample : IEquatable<WorkoutSample> {
    private readonly long t;
    private readonly double speedMps;
    private readonly double powerWatts;
    private readonly double heartRateBpm;
    private readonly double cadenceRpm;
    private readonly double inclinePercent;
    private readonly bool engine;
    /// <summary>
    /// Takes the long first, then five doubles, then the boolean, which is also the order in the
    /// stream.
    /// </summary>
    public WorkoutSample(long T, double SpeedMps, double PowerWatts, double HeartRateBpm, double CadenceRpm, double InclinePercent, bool Engine
    ) {
        t = T;
        speedMps = SpeedMps;
        powerWatts = PowerWatts;
        heartRateBpm = HeartRateBpm;
        cadenceRpm = CadenceRpm;
        inclinePercent = InclinePercent;
        engine = Engine;
    }

    /// <summary>
    /// Equals requires the same Type from both sides, so a subclass sample is never equal to a base
    /// sample.
    /// </summary>
    protected virtual Type EqualityContract {
        get {
            return typeof(WorkoutSample);
        }
    }

    public long T {
        get {
            return this.t;
        }
        init {
            t = value;
        }
    }
    public double SpeedMps {
        get {
            return this.speedMps;
        }
        init {
            speedMps = value;
        }
    }
    public double PowerWatts {
        get {
            return this.powerWatts;
        }
        init {
            powerWatts = value;
        }
    }
    public double HeartRateBpm {
        get {
            return this.heartRateBpm;
        }
        init {
            heartRateBpm = value;
        }
    }
    public double CadenceRpm {
        get {
            return this.cadenceRpm;
        }
        init {
            cadenceRpm = value;
        }
    }
    public double InclinePercent {
        get {
            return this.inclinePercent;
        }
        init {
            inclinePercent = value;
        }
    }
    public bool Engine {
        get {
            return this.engine;
        }
        init {
            engine = value;
        }
    }

    public override string ToString() {
        StringBuilder builder = new StringBuilder();
        builder.Append("WorkoutSample");
        builder.Append(" { ");
        if (PrintMembers(builder)) {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    /// <summary>
    /// Prints each field with its parameterless ToString, so the doubles are formatted for the
    /// current culture. No member here can recurse, but the stack check is still made first.
    /// </summary>
    protected virtual bool PrintMembers(StringBuilder builder) {
            RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("T = ");
        builder.Append(T.ToString());
        builder.Append(", SpeedMps = ");
        builder.Append(SpeedMps.ToString());
        builder.Append(", PowerWatts = ");
        builder.Append(PowerWatts.ToString());
        builder.Append(", HeartRateBpm = ");
        builder.Append(HeartRateBpm.ToString());
        builder.Append(", CadenceRpm = ");
        builder.Append(CadenceRpm.ToString());
        builder.Append(", InclinePercent = ");
        builder.Append(InclinePercent.ToString());
        builder.Append(", Engine = ");
        builder.Append(Engine.ToString());
        return true;
    }
    public override int GetHashCode() {
        // Combines the type hash with the seven field hashes in order, using the same comparers as
        // Equals, so equal samples always hash alike.
        return ((((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<long>.Default.GetHashCode(t)) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(speedMps)) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(powerWatts)) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(heartRateBpm)) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(cadenceRpm)) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(inclinePercent)) * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(engine);
    }

    public virtual bool Equals(WorkoutSample? other) {
        // Compares T first, then the doubles, then Engine, and returns false at the first
        // difference.
        return this == (object?)other || ((other is not null) && (EqualityContract == other.EqualityContract && EqualityComparer<long>.Default.Equals(t, other.t) && EqualityComparer<double>.Default.Equals(speedMps, other.speedMps) && EqualityComparer<double>.Default.Equals(powerWatts, other.powerWatts) && EqualityComparer<double>.Default.Equals(heartRateBpm, other.heartRateBpm) && EqualityComparer<double>.Default.Equals(cadenceRpm, other.cadenceRpm) && EqualityComparer<double>.Default.Equals(inclinePercent, other.inclinePercent) && EqualityComparer<bool>.Default.Equals(engine, other.engine)));
    }
    /// <summary>
    /// Copy constructor used by `with`; every field is a value type, so the copy shares nothing
    /// with the original.
    /// </summary>
    protected WorkoutSample(WorkoutSample original) {
        t = original.t;
        speedMps = original.speedMps;
        powerWatts = original.powerWatts;
        heartRateBpm = original.heartRateBpm;
        cadenceRpm = original.cadenceRpm;
        inclinePercent = original.inclinePercent;
        engine = original.engine;
    }
    /// <summary>
    /// Yields the seven values in constructor order, for example `var (t, speed, power, hr,
    /// cadence, incline, engine) = sample;`.
    /// </summary>
    public void Deconstruct(out long T, out double SpeedMps, out double PowerWatts, out double HeartRateBpm, out double CadenceRpm, out double InclinePercent, out bool Engine) {
        T = this.T;
        SpeedMps = this.SpeedMps;
        PowerWatts = this.PowerWatts;
        HeartRateBpm = this.HeartRateBpm;
        CadenceRpm = this.CadenceRpm;
        InclinePercent = this.InclinePercent;
        Engine = this.Engine;
    }
}


/// <summary>
/// @nodoc
/// </summary>
class FfiConverterTypeWorkoutSample: FfiConverterRustBuffer<WorkoutSample> {
    /// <summary>
    /// Shared stateless converter for a single sample. The sequence converter uses it when it
    /// handles WorkoutPushPayload.Samples.
    /// </summary>
    public static FfiConverterTypeWorkoutSample INSTANCE = new FfiConverterTypeWorkoutSample();

    public override WorkoutSample Read(BigEndianStream stream) {
        // The arguments are evaluated in the order written: one Int64, five doubles and one
        // boolean, matching Write.
        return new WorkoutSample(
            T: FfiConverterInt64.INSTANCE.Read(stream),
            SpeedMps: FfiConverterDouble.INSTANCE.Read(stream),
            PowerWatts: FfiConverterDouble.INSTANCE.Read(stream),
            HeartRateBpm: FfiConverterDouble.INSTANCE.Read(stream),
            CadenceRpm: FfiConverterDouble.INSTANCE.Read(stream),
            InclinePercent: FfiConverterDouble.INSTANCE.Read(stream),
            Engine: FfiConverterBoolean.INSTANCE.Read(stream)
        );
    }

    public override int AllocationSize(WorkoutSample value) {

        // Every field has a fixed width, so the result is the same for each sample, and a
        // sequence's size grows in step with its length.
        return FfiConverterInt64.INSTANCE.AllocationSize(value.T) + FfiConverterDouble.INSTANCE.AllocationSize(value.SpeedMps) + FfiConverterDouble.INSTANCE.AllocationSize(value.PowerWatts) + FfiConverterDouble.INSTANCE.AllocationSize(value.HeartRateBpm) + FfiConverterDouble.INSTANCE.AllocationSize(value.CadenceRpm) + FfiConverterDouble.INSTANCE.AllocationSize(value.InclinePercent) + FfiConverterBoolean.INSTANCE.AllocationSize(value.Engine);
    }

    /// <summary>
    /// Emits T, the five doubles and Engine in the same order that Read rebuilds them.
    /// </summary>
    public override void Write(WorkoutSample value, BigEndianStream stream) {
            FfiConverterInt64.INSTANCE.Write(value.T, stream);
            FfiConverterDouble.INSTANCE.Write(value.SpeedMps, stream);
            FfiConverterDouble.INSTANCE.Write(value.PowerWatts, stream);
            FfiConverterDouble.INSTANCE.Write(value.HeartRateBpm, stream);
            FfiConverterDouble.INSTANCE.Write(value.CadenceRpm, stream);
            FfiConverterDouble.INSTANCE.Write(value.InclinePercent, stream);
            FfiConverterBoolean.INSTANCE.Write(value.Engine, stream);
    }
}
