using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace uniffi.misavo;

internal static partial class _UniFFILib {
    /// <summary>
    /// Booleans cross the boundary as sbyte, not bool, because the native side passes a single
    /// signed byte; only that byte shape round-trips through these signatures.
    /// </summary>
    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial sbyte uniffi_misavo_fn_func_device_accepted(
        RustBuffer @name,
        RustBuffer @advertisedServices,
        sbyte @showAll,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    /// <summary>
    /// Every function takes a trailing status by ref; the caller must inspect it after each call,
    /// because errors and panics are reported there instead of through the return value.
    /// </summary>
    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial RustBuffer uniffi_misavo_fn_func_equipment_public_name(
        RustBuffer @name,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial byte uniffi_misavo_fn_func_virtual_gear_count(
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial byte uniffi_misavo_fn_func_virtual_gear_default(
        ref UniffiRustCallStatus _uniffi_out_err
    );

    /// <summary>
    /// Gear is a byte; valid values are bounded by what virtual_gear_count reports, and the speed
    /// argument is in metres per second.
    /// </summary>
    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial double uniffi_misavo_fn_func_virtual_gear_grade(
        byte @gear,
        double @trainerSpeedMps,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial double uniffi_misavo_fn_func_virtual_gear_ratio(
        byte @gear,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial double uniffi_misavo_fn_func_virtual_speed_mps(
        double @powerWatts,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial double uniffi_misavo_fn_func_link_give_up_seconds(
        ref UniffiRustCallStatus _uniffi_out_err
    );

    /// <summary>
    /// The sink is passed as a ulong handle rather than a delegate, so whatever object it refers to
    /// on the managed side has to stay registered for as long as the core may log through it.
    /// </summary>
    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial void uniffi_misavo_fn_func_set_log_sink(
        ulong @sink,
        RustBuffer @maxLevel,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial RustBuffer uniffi_misavo_fn_func_builtin_plans(
        ref UniffiRustCallStatus _uniffi_out_err
    );

    /// <summary>
    /// Takes a signed 64-bit count, so negative second values reach the core unchanged.
    /// </summary>
    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial RustBuffer uniffi_misavo_fn_func_format_clock(
        long @seconds,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial RustBuffer uniffi_misavo_fn_func_workout_payload_json(
        RustBuffer @payload,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial RustBuffer uniffi_misavo_fn_func_decode_zwift_ride(
        RustBuffer @bytes,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    /// <summary>
    /// Both button states are passed as uint bit sets; comparing previous with pressed lets the
    /// core react to a press edge rather than to a held button.
    /// </summary>
    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial sbyte uniffi_misavo_fn_func_zwift_ride_autopilot_pressed(
        uint @previous,
        uint @pressed,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial RustBuffer uniffi_misavo_fn_func_zwift_ride_handshake(
        ref UniffiRustCallStatus _uniffi_out_err
    );

    /// <summary>
    /// Returns an sbyte rather than a boolean, so the result can carry a direction and not just yes
    /// or no.
    /// </summary>
    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial sbyte uniffi_misavo_fn_func_zwift_ride_shift(
        uint @previous,
        uint @pressed,
        sbyte @bothControllers,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial sbyte uniffi_misavo_fn_func_zwift_ride_steer(
        RustBuffer @controls,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial RustBuffer ffi_misavo_rustbuffer_alloc(
        ulong @size,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    /// <summary>
    /// Copies managed bytes into a native-owned buffer, so the ForeignBytes memory only has to stay
    /// pinned for the duration of this call.
    /// </summary>
    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial RustBuffer ffi_misavo_rustbuffer_from_bytes(
        ForeignBytes @bytes,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    /// <summary>
    /// Every RustBuffer handed back by a call is owned by the caller on the managed side and must
    /// be released here exactly once; passing a buffer as an argument instead transfers its
    /// ownership to the native call.
    /// </summary>
    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial void ffi_misavo_rustbuffer_free(
        RustBuffer @buf,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    /// <summary>
    /// Returns a new buffer value; the one passed in is consumed and must not be used or freed
    /// afterwards.
    /// </summary>
    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial RustBuffer ffi_misavo_rustbuffer_reserve(
        RustBuffer @buf,
        ulong @additional,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    /// <summary>
    /// The rust_future_complete family reads the result of a finished async call by handle; the
    /// suffix must match the declared return type of the call that produced the handle, or the bits
    /// are reinterpreted as the wrong type.
    /// </summary>
    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial byte ffi_misavo_rust_future_complete_u8(
        ulong @handle,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial sbyte ffi_misavo_rust_future_complete_i8(
        ulong @handle,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial ushort ffi_misavo_rust_future_complete_u16(
        ulong @handle,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial short ffi_misavo_rust_future_complete_i16(
        ulong @handle,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial uint ffi_misavo_rust_future_complete_u32(
        ulong @handle,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial int ffi_misavo_rust_future_complete_i32(
        ulong @handle,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial ulong ffi_misavo_rust_future_complete_u64(
        ulong @handle,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial long ffi_misavo_rust_future_complete_i64(
        ulong @handle,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial float ffi_misavo_rust_future_complete_f32(
        ulong @handle,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial double ffi_misavo_rust_future_complete_f64(
        ulong @handle,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    /// <summary>
    /// As with synchronous calls, a buffer obtained from a completed future belongs to the caller
    /// and needs ffi_misavo_rustbuffer_free.
    /// </summary>
    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial RustBuffer ffi_misavo_rust_future_complete_rust_buffer(
        ulong @handle,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    [LibraryImport("misavo_core")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static unsafe partial void ffi_misavo_rust_future_complete_void(
        ulong @handle,
        ref UniffiRustCallStatus _uniffi_out_err
    );

    /// <summary>
    /// Runs before the bindings are used: the generated glue and the native library must share
    /// contract version 30, otherwise argument layouts and status handling could disagree and calls
    /// would corrupt memory instead of failing cleanly.
    /// </summary>
    static void uniffiCheckContractApiVersion() {
        var scaffoldingContractVersion = ffi_misavo_uniffi_contract_version();
        // Any mismatch, higher or lower, throws; there is no range of accepted versions.
        if (30 != scaffoldingContractVersion) {
            throw new UniffiContractVersionException($"uniffi.misavo: uniffi bindings expected version `30`, library returned `{scaffoldingContractVersion}`");
        }
    }
}
