using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace uniffi.misavo;

internal static partial class _UniFFILib {
    /// <summary>
    /// Runs once, before any member of this class is first used, so every native call below happens
    /// after these checks. The order matters: the contract version is confirmed before the
    /// checksums, and both run before the log callback is handed to the library. If either check
    /// throws, the type initializer fails and no native entry point can be reached.
    /// </summary>
    static _UniFFILib() {
        uniffiCheckContractApiVersion();
        uniffiCheckApiChecksums();
        // Registers the log sink only after the checks pass, so the native side is never given a
        // callback vtable from a binding whose layout does not match.
        UniffiCallbackInterfaceLogSink.Register();
    }

    /// <summary>
    /// Each object handle is an opaque ulong owned by the native side. A clone returns a new handle
    /// that counts as a separate owner and must be freed on its own. Passing a handle after its
    /// free, or freeing it twice, is not guarded on this side.
    /// </summary>
    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial ulong uniffi_misavo_fn_clone_distancetracker(ulong handle, ref UniffiRustCallStatus _uniffi_out_err);

    /// <summary>
    /// Frees one handle. It must be called exactly once for each handle returned by the constructor
    /// or by a clone.
    /// </summary>
    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_free_distancetracker(ulong handle, ref UniffiRustCallStatus _uniffi_out_err);

    /// <summary>
    /// The ref status argument carries any native error or panic back to the caller. It has to be
    /// checked after every call, because the return value is not meaningful when the status reports
    /// a failure.
    /// </summary>
    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial ulong uniffi_misavo_fn_constructor_distancetracker_new(ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_distancetracker_end_workout(ulong ptr, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial double uniffi_misavo_fn_method_distancetracker_link_lost(ulong ptr, sbyte workoutActive, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_distancetracker_start_workout(ulong ptr, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_method_distancetracker_track(ulong ptr, double now, double speedMps, RustBuffer machineMeters, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial ulong uniffi_misavo_fn_clone_equipmentlog(ulong handle, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_free_equipmentlog(ulong handle, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial ulong uniffi_misavo_fn_constructor_equipmentlog_new(ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_equipmentlog_connect_failed(ulong ptr, RustBuffer id, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_equipmentlog_connected(ulong ptr, RustBuffer id, RustBuffer name, double now, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_equipmentlog_connecting(ulong ptr, RustBuffer id, RustBuffer name, double now, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_equipmentlog_control_response(ulong ptr, RustBuffer id, sbyte accepted, double now, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_equipmentlog_control_sent(ulong ptr, RustBuffer id, RustBuffer role, double now, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_method_equipmentlog_device(ulong ptr, RustBuffer id, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_equipmentlog_device_info(ulong ptr, RustBuffer id, RustBuffer @field, RustBuffer value, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_equipmentlog_disconnected(ulong ptr, RustBuffer id, sbyte dropped, double now, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_equipmentlog_end_workout(ulong ptr, double now, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_equipmentlog_reading(ulong ptr, RustBuffer id, RustBuffer role, double now, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_method_equipmentlog_report_json(ulong ptr, RustBuffer verdicts, RustBuffer context, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_equipmentlog_services(ulong ptr, RustBuffer id, RustBuffer uuids, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_equipmentlog_start_workout(ulong ptr, RustBuffer workoutId, RustBuffer mode, double now, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_method_equipmentlog_workout_devices(ulong ptr, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial ulong uniffi_misavo_fn_clone_landscapetravel(ulong handle, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_free_landscapetravel(ulong handle, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial ulong uniffi_misavo_fn_constructor_landscapetravel_new(ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_landscapetravel_reset(ulong ptr, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_method_landscapetravel_update(ulong ptr, RustBuffer input, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial ulong uniffi_misavo_fn_clone_linksupervisor(ulong handle, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_free_linksupervisor(ulong handle, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial ulong uniffi_misavo_fn_constructor_linksupervisor_new(ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_linksupervisor_cancel(ulong ptr, RustBuffer id, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_method_linksupervisor_connect_failed(ulong ptr, RustBuffer id, double now, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_method_linksupervisor_expired(ulong ptr, double now, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial sbyte uniffi_misavo_fn_method_linksupervisor_is_waiting(ulong ptr, RustBuffer id, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial sbyte uniffi_misavo_fn_method_linksupervisor_link_lost(ulong ptr, RustBuffer id, sbyte dropped, sbyte workoutActive, double now, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_method_linksupervisor_link_up(ulong ptr, RustBuffer id, double now, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial sbyte uniffi_misavo_fn_method_linksupervisor_take_resume_manual_erg(ulong ptr, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_linksupervisor_trainer_lost(ulong ptr, sbyte dropped, sbyte workoutActive, sbyte ergEngaged, sbyte planRunning, ref UniffiRustCallStatus _uniffi_out_err);

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial sbyte uniffi_misavo_fn_method_linksupervisor_workout_should_end(ulong ptr, uint liveLinks, ref UniffiRustCallStatus _uniffi_out_err);
}
