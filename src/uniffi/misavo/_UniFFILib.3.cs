namespace uniffi.misavo {
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

static partial class _UniFFILib {
    /// <summary>
    /// Each object crosses the boundary as an opaque 64-bit handle. Clone returns a second handle
    /// to the same Rust object, and every handle it returns must later go to the matching free
    /// exactly once.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial ulong uniffi_misavo_fn_clone_powersmoother(ulong @handle, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// Frees one handle. After this call that handle must not be passed to any other entry point,
    /// including clone.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_free_powersmoother(ulong @handle, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// Every entry point reports failure through the ref status rather than its return value. Check
    /// the status first, since on error the return value carries no meaning.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial ulong uniffi_misavo_fn_constructor_powersmoother_new(ref UniffiRustCallStatus _uniffi_out_err
    
    );
    



    /// <summary>
    /// The now argument is shared with watts, so both calls must use the same clock and units for
    /// the smoothing to be consistent.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_powersmoother_add(ulong ptr, double now, double watts, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_powersmoother_reset(ulong ptr, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// Returns a smoothed reading that depends on now, so the result can change between calls even
    /// when no samples are added.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial double uniffi_misavo_fn_method_powersmoother_watts(ulong ptr, double now, ref UniffiRustCallStatus _uniffi_out_err
    );
    




    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial ulong uniffi_misavo_fn_clone_territorygame(ulong @handle, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_free_territorygame(ulong @handle, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// Width and height are unsigned, so a negative size cannot reach Rust. Any other limit on them
    /// is enforced in Rust and reported through the status.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial ulong uniffi_misavo_fn_constructor_territorygame_new(uint width, uint height, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// Passing a RustBuffer by value hands its bytes to Rust, so the caller must not free or reuse
    /// that buffer afterwards. The snapshot must come from the serialized form that the Rust side
    /// expects.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_territorygame_load(ulong ptr, RustBuffer snapshot, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// The returned buffer is owned by the caller once it has been read. It can be fed back to load
    /// to restore the same game state.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_method_territorygame_snapshot(ulong ptr, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// Both directions move ownership: the input buffer passes to Rust, and the result buffer
    /// passes back to the caller.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_method_territorygame_step(ulong ptr, RustBuffer input, ref UniffiRustCallStatus _uniffi_out_err
    );
    






    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial ulong uniffi_misavo_fn_clone_usagelog(ulong @handle, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_free_usagelog(ulong @handle, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial ulong uniffi_misavo_fn_constructor_usagelog_new(ref UniffiRustCallStatus _uniffi_out_err
    
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_usagelog_clear(ulong ptr, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_usagelog_erg_written(ulong ptr, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_usagelog_gearing_written(ulong ptr, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// The three counts are unsigned 32-bit values for a single interval.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_usagelog_landscape_minute(ulong ptr, uint frames, uint over20ms, uint over33ms, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_usagelog_launched(ulong ptr, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// The JSON travels as a UTF-8 RustBuffer. Malformed input is reported through the call status,
    /// not by a return value.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_usagelog_merge_json(ulong ptr, RustBuffer json, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// Booleans are lowered to sbyte. Pass only 0 or 1, because other values make the Rust side
    /// report an error in the call status.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_usagelog_onboarding(ulong ptr, RustBuffer furthest, sbyte finished, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_usagelog_overlay(ulong ptr, sbyte on, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_usagelog_panel_open(ulong ptr, RustBuffer panel, double seconds, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// Returns a buffer owned by the caller. The context string is consumed by the call.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_method_usagelog_pending_json(ulong ptr, RustBuffer context, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_usagelog_problem(ulong ptr, RustBuffer target, sbyte error, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// The code and seconds buffers are both moved into Rust, even when ok is 0.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_usagelog_push_result(ulong ptr, sbyte ok, RustBuffer code, RustBuffer seconds, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_usagelog_updated(ulong ptr, RustBuffer from, RustBuffer to, sbyte ok, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// Plan and stepChime are booleans lowered to sbyte.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_usagelog_workout_ended(ulong ptr, RustBuffer mode, sbyte plan, sbyte stepChime, double seconds, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_usagelog_workout_outcome(ulong ptr, RustBuffer outcome, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial void uniffi_misavo_fn_method_usagelog_workout_started(ulong ptr, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// The raw characteristic bytes go to Rust, which returns the decoded reading as a serialized
    /// RustBuffer. That result must be lifted and then freed by the caller.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_func_decode_control_response(RustBuffer bytes, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_func_decode_cycling_cadence(RustBuffer bytes, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_func_decode_cycling_power(RustBuffer bytes, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_func_decode_heart_rate(RustBuffer bytes, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_func_decode_indoor_bike_data(RustBuffer bytes, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_func_decode_running_speed_cadence(RustBuffer bytes, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_func_decode_treadmill_data(RustBuffer bytes, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// Takes no input. The returned buffer holds the encoded command bytes, owned by the caller.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_func_encode_request_control(ref UniffiRustCallStatus _uniffi_out_err
    
    );
    



    /// <summary>
    /// The grade is sent as a double. Rounding or range limits are applied in Rust during encoding.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_func_encode_set_simulation(double gradePercent, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    /// <summary>
    /// Watts is a signed 32-bit value, so any range check happens in Rust.
    /// </summary>
    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_func_encode_set_target_power(int watts, ref UniffiRustCallStatus _uniffi_out_err
    );
    



    [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    public static partial RustBuffer uniffi_misavo_fn_func_encode_stop(ref UniffiRustCallStatus _uniffi_out_err
    
    );
    

}


}
