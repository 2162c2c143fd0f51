/*
 * Declares the raw native entry points of the misavo_core library as source-generated
 * LibraryImport stubs using the cdecl calling convention, so other managed code can call into the
 * core. Constructors return opaque 64-bit object handles. Those handles are then passed to the
 * methods of that type and finally to its clone and free. Free functions take and return
 * serialized RustBuffers, and every call with a ref UniffiRustCallStatus reports failure through
 * that struct. The checksum functions and the contract version let the managed side check that the
 * loaded library was built from the same interface as these declarations before it uses the rest.
 * The rust_future families poll, complete, cancel and free asynchronous results by handle, and the
 * callback vtable entry gives the core a way back into managed LogSink code.
 */
#pragma warning disable 8618
#pragma warning disable 8619
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace uniffi.misavo {
    internal static partial class _UniFFILib {
        /// <summary>
        /// Hands the core the address of a table of unmanaged function pointers, which it uses to
        /// call back into managed LogSink implementations. Only the address crosses, so the table
        /// has to stay allocated and unmoved for as long as the core may log. Registering it before
        /// uniffi_misavo_fn_func_set_log_sink lets the core reach the sink on its first message.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void uniffi_misavo_fn_init_callback_vtable_logsink(IntPtr vtable);

        /// <summary>
        /// Drives the future behind handle one step. When the future is ready or may have
        /// progressed, the native side invokes callback and passes callbackData back unchanged, so
        /// that value can identify the waiting managed continuation. The caller then either polls
        /// again or reads the result with ffi_misavo_rust_future_complete_u8.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_poll_u8(UInt64 handle, IntPtr callback, UInt64 callbackData);

        /// <summary>
        /// Requests cancellation of a u8 future. This does not release it, so the handle still has
        /// to reach the matching free afterwards.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_cancel_u8(UInt64 handle);

        /// <summary>
        /// Releases a u8 future together with any result it still holds. Poll, complete and cancel
        /// all have to happen before this, because the handle is dead afterwards.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_free_u8(UInt64 handle);

        /// <summary>
        /// The signed-byte counterpart of the u8 poll. Booleans also lower to sbyte in these
        /// signatures, so an async function returning a boolean would be driven through this i8
        /// family.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_poll_i8(UInt64 handle, IntPtr callback, UInt64 callbackData);

        /// <summary>
        /// Cancels an i8 future. The handle still needs ffi_misavo_rust_future_free_i8 afterwards.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_cancel_i8(UInt64 handle);

        /// <summary>
        /// Frees an i8 future. A handle goes to the free with the same suffix as the poll that
        /// drove it and not to any other family.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_free_i8(UInt64 handle);

        /// <summary>
        /// Polls a future whose result is an unsigned 16-bit value. The callback and callbackData
        /// contract is the same as in the u8 family.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_poll_u16(UInt64 handle, IntPtr callback, UInt64 callbackData);

        /// <summary>
        /// Cancels a u16 future without releasing it.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_cancel_u16(UInt64 handle);

        /// <summary>
        /// Releases a u16 future and is the last call allowed on that handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_free_u16(UInt64 handle);

        /// <summary>
        /// Polls a future with a signed 16-bit result and passes callbackData through to callback
        /// untouched.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_poll_i16(UInt64 handle, IntPtr callback, UInt64 callbackData);

        /// <summary>
        /// Cancels an i16 future. Pair it with the free from the same family.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_cancel_i16(UInt64 handle);

        /// <summary>
        /// Frees an i16 future and whatever result it still stores.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_free_i16(UInt64 handle);

        /// <summary>
        /// Polls a future whose result is an unsigned 32-bit value. callback is a raw IntPtr, so it
        /// has to be an unmanaged function pointer whose target stays alive until it has fired.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_poll_u32(UInt64 handle, IntPtr callback, UInt64 callbackData);

        /// <summary>
        /// Cancels a u32 future. The handle remains valid until the matching free.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_cancel_u32(UInt64 handle);

        /// <summary>
        /// Frees a u32 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_free_u32(UInt64 handle);

        /// <summary>
        /// Polls a future with a signed 32-bit result. A signal that the future may have progressed
        /// means poll again, and only a ready signal leads to ffi_misavo_rust_future_complete_i32.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_poll_i32(UInt64 handle, IntPtr callback, UInt64 callbackData);

        /// <summary>
        /// Cancels an i32 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_cancel_i32(UInt64 handle);

        /// <summary>
        /// Frees an i32 future. Read the int result with the matching complete before calling this.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_free_i32(UInt64 handle);

        /// <summary>
        /// Polls a future whose result is an unsigned 64-bit value. The handle is a UInt64 as well,
        /// so keep result values and future handles apart, since both are ulong.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_poll_u64(UInt64 handle, IntPtr callback, UInt64 callbackData);

        /// <summary>
        /// Cancels a u64 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_cancel_u64(UInt64 handle);

        /// <summary>
        /// Frees a u64 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_free_u64(UInt64 handle);

        /// <summary>
        /// Polls a future whose result is a signed 64-bit value.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_poll_i64(UInt64 handle, IntPtr callback, UInt64 callbackData);

        /// <summary>
        /// Cancels an i64 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_cancel_i64(UInt64 handle);

        /// <summary>
        /// Frees an i64 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_free_i64(UInt64 handle);

        /// <summary>
        /// Polls a future whose result is a single-precision float.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_poll_f32(UInt64 handle, IntPtr callback, UInt64 callbackData);

        /// <summary>
        /// Cancels an f32 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_cancel_f32(UInt64 handle);

        /// <summary>
        /// Frees an f32 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_free_f32(UInt64 handle);

        /// <summary>
        /// Polls a future whose result is a double.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_poll_f64(UInt64 handle, IntPtr callback, UInt64 callbackData);

        /// <summary>
        /// Cancels an f64 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_cancel_f64(UInt64 handle);

        /// <summary>
        /// Frees an f64 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_free_f64(UInt64 handle);

        /// <summary>
        /// RustBuffer-returning futures share one set of entry points for every structured or
        /// string result. The buffer obtained from the matching complete belongs to the caller and
        /// has to be released with ffi_misavo_rustbuffer_free once it is read.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_poll_rust_buffer(UInt64 handle, IntPtr callback, UInt64 callbackData);

        /// <summary>
        /// Cancels a buffer-returning future. The future handle still needs
        /// ffi_misavo_rust_future_free_rust_buffer afterwards.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_cancel_rust_buffer(UInt64 handle);

        /// <summary>
        /// Frees a buffer-returning future. This is separate from releasing its result: a
        /// RustBuffer already taken through complete has its own ffi_misavo_rustbuffer_free, so
        /// both are needed.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_free_rust_buffer(UInt64 handle);

        /// <summary>
        /// Polls a future that yields no value. Readiness is still signalled through callback, and
        /// the void complete then only fills in the call status.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_poll_void(UInt64 handle, IntPtr callback, UInt64 callbackData);

        /// <summary>
        /// Cancels a void future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_cancel_void(UInt64 handle);

        /// <summary>
        /// Frees a void future once its status has been read through the void complete.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial void ffi_misavo_rust_future_free_void(UInt64 handle);

        /// <summary>
        /// Each checksum function takes no arguments and returns a 16-bit value derived from one
        /// exported item's interface definition. The managed side can compare it with the value
        /// these declarations were generated against. A mismatch means the loaded misavo_core was
        /// built from a different interface, and the matching declaration below may marshal the
        /// wrong arguments.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_decode_control_response();

        /// <summary>
        /// Checksum paired with uniffi_misavo_fn_func_decode_cycling_cadence. Changing that
        /// function's parameters or return type changes this value.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_decode_cycling_cadence();

        /// <summary>
        /// Checksum paired with uniffi_misavo_fn_func_decode_cycling_power.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_decode_cycling_power();

        /// <summary>
        /// Checksum paired with uniffi_misavo_fn_func_decode_heart_rate.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_decode_heart_rate();

        /// <summary>
        /// Checksum paired with uniffi_misavo_fn_func_decode_indoor_bike_data.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_decode_indoor_bike_data();

        /// <summary>
        /// Checksum paired with uniffi_misavo_fn_func_decode_running_speed_cadence.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_decode_running_speed_cadence();

        /// <summary>
        /// Checksum paired with uniffi_misavo_fn_func_decode_treadmill_data.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_decode_treadmill_data();

        /// <summary>
        /// Checksum for encode_request_control, a function that takes no inputs but still has a
        /// return type this value covers.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_encode_request_control();

        /// <summary>
        /// Checksum for encode_set_simulation. A change of its double gradePercent parameter would
        /// show up here.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_encode_set_simulation();

        /// <summary>
        /// Checksum for encode_set_target_power and its signed 32-bit watts parameter.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_encode_set_target_power();

        /// <summary>
        /// Checksum for encode_stop.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_encode_stop();

        /// <summary>
        /// Checksum for device_accepted, whose two buffers and sbyte flag are all part of the
        /// checked signature.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_device_accepted();

        /// <summary>
        /// Checksum for equipment_public_name.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_equipment_public_name();

        /// <summary>
        /// Checksum for virtual_gear_count. Its byte return type is part of what is checked, so
        /// widening it to a larger integer changes this value.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_virtual_gear_count();

        /// <summary>
        /// Checksum for virtual_gear_default.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_virtual_gear_default();

        /// <summary>
        /// Checksum for virtual_gear_grade, which takes a byte gear and a double speed.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_virtual_gear_grade();

        /// <summary>
        /// Checksum for virtual_gear_ratio.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_virtual_gear_ratio();

        /// <summary>
        /// Checksum for virtual_speed_mps.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_virtual_speed_mps();

        /// <summary>
        /// Checksum for link_give_up_seconds.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_link_give_up_seconds();

        /// <summary>
        /// Checksum for set_log_sink, the function that hands the core a managed sink handle and a
        /// serialized maximum level.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_set_log_sink();

        /// <summary>
        /// Checksum for builtin_plans.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_builtin_plans();

        /// <summary>
        /// Checksum for format_clock and its signed 64-bit seconds argument.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_format_clock();

        /// <summary>
        /// Checksum for workout_payload_json.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_workout_payload_json();

        /// <summary>
        /// Checksum for decode_zwift_ride.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_decode_zwift_ride();

        /// <summary>
        /// Checksum for zwift_ride_autopilot_pressed, which compares two uint button masks.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_zwift_ride_autopilot_pressed();

        /// <summary>
        /// Checksum for zwift_ride_handshake.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_zwift_ride_handshake();

        /// <summary>
        /// Checksum for zwift_ride_shift. Its three parameters and sbyte result are all covered.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_zwift_ride_shift();

        /// <summary>
        /// Checksum for zwift_ride_steer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_func_zwift_ride_steer();

        /// <summary>
        /// Method checksums follow the pattern
        /// uniffi_misavo_checksum_method_&lt;type&gt;_&lt;method&gt;, with the type name in
        /// lower case and no separators. Renaming a native method changes both this name and the
        /// matching uniffi_misavo_fn_method_ entry.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_distancetracker_end_workout();

        /// <summary>
        /// Method checksum for the distance tracker's link_lost, whose sbyte parameter and double
        /// result are both part of the check.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_distancetracker_link_lost();

        /// <summary>
        /// Method checksum for the distance tracker's start_workout.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_distancetracker_start_workout();

        /// <summary>
        /// Method checksum for track. The mix of two doubles and one buffer is part of the checked
        /// signature.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_distancetracker_track();

        /// <summary>
        /// Method checksum for the equipment log's connect_failed.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_equipmentlog_connect_failed();

        /// <summary>
        /// Method checksum for connected. Reordering its id and name buffers on the native side
        /// changes this value, even though the managed call would still compile.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_equipmentlog_connected();

        /// <summary>
        /// Method checksum for connecting.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_equipmentlog_connecting();

        /// <summary>
        /// Method checksum for control_response.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_equipmentlog_control_response();

        /// <summary>
        /// Method checksum for control_sent.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_equipmentlog_control_sent();

        /// <summary>
        /// Method checksum for the equipment log's device lookup.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_equipmentlog_device();

        /// <summary>
        /// Method checksum for device_info and its three buffer arguments.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_equipmentlog_device_info();

        /// <summary>
        /// Method checksum for disconnected.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_equipmentlog_disconnected();

        /// <summary>
        /// Method checksum for the equipment log's end_workout. This is distinct from the distance
        /// tracker method of the same name, because the type name is part of the symbol.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_equipmentlog_end_workout();

        /// <summary>
        /// Method checksum for reading.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_equipmentlog_reading();

        /// <summary>
        /// Method checksum for report_json.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_equipmentlog_report_json();

        /// <summary>
        /// Method checksum for services.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_equipmentlog_services();

        /// <summary>
        /// Method checksum for the equipment log's start_workout, which takes arguments unlike the
        /// distance tracker method of the same name.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_equipmentlog_start_workout();

        /// <summary>
        /// Method checksum for workout_devices.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_equipmentlog_workout_devices();

        /// <summary>
        /// Method checksum for the landscape travel reset.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_landscapetravel_reset();

        /// <summary>
        /// Method checksum for the landscape travel update.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_landscapetravel_update();

        /// <summary>
        /// Method checksum for the link supervisor's cancel.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_linksupervisor_cancel();

        /// <summary>
        /// Method checksum for the link supervisor's connect_failed, which returns a buffer, unlike
        /// the equipment log method of the same name.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_linksupervisor_connect_failed();

        /// <summary>
        /// Method checksum for expired.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_linksupervisor_expired();

        /// <summary>
        /// Method checksum for is_waiting.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_linksupervisor_is_waiting();

        /// <summary>
        /// Method checksum for the link supervisor's link_lost, with its two adjacent sbyte flags.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_linksupervisor_link_lost();

        /// <summary>
        /// Method checksum for link_up.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_linksupervisor_link_up();

        /// <summary>
        /// Method checksum for take_resume_manual_erg.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_linksupervisor_take_resume_manual_erg();

        /// <summary>
        /// Method checksum for trainer_lost. Adding or reordering any of its four sbyte flags
        /// natively changes this value.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_linksupervisor_trainer_lost();

        /// <summary>
        /// Method checksum for workout_should_end.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_linksupervisor_workout_should_end();

        /// <summary>
        /// Method checksum for workout_stopped.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_linksupervisor_workout_stopped();

        /// <summary>
        /// Method checksum for the log sink's log. The core calls log through the vtable registered
        /// by uniffi_misavo_fn_init_callback_vtable_logsink, so a mismatch here means the managed
        /// callback's signature no longer fits.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_logsink_log();

        /// <summary>
        /// Method checksum for the plan ERG driver's action, the widest method signature in this
        /// class.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_planergdriver_action();

        /// <summary>
        /// Method checksum for adjust_offset.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_planergdriver_adjust_offset();

        /// <summary>
        /// Method checksum for is_holding.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_planergdriver_is_holding();

        /// <summary>
        /// Method checksum for offset.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_planergdriver_offset();

        /// <summary>
        /// Method checksum for release.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_planergdriver_release();

        /// <summary>
        /// Method checksum for reset_offset.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_planergdriver_reset_offset();

        /// <summary>
        /// Method checksum for the ramp test watch's update.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_ramptestwatch_update();

        /// <summary>
        /// Method checksum for the workout plan's begin.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutplan_begin();

        /// <summary>
        /// Method checksum for cursor.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutplan_cursor();

        /// <summary>
        /// Method checksum for the workout plan's ftp_test accessor.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutplan_ftp_test();

        /// <summary>
        /// Method checksum for hide_clock.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutplan_hide_clock();

        /// <summary>
        /// Method checksum for name.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutplan_name();

        /// <summary>
        /// Method checksum for sport.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutplan_sport();

        /// <summary>
        /// Method checksum for steps.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutplan_steps();

        /// <summary>
        /// Method checksum for total_duration.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutplan_total_duration();

        /// <summary>
        /// Method checksum for uses_erg.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutplan_uses_erg();

        /// <summary>
        /// Method checksum for the workout recording's append.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutrecording_append();

        /// <summary>
        /// Method checksum for ftp_estimate.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutrecording_ftp_estimate();

        /// <summary>
        /// Method checksum for is_empty.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutrecording_is_empty();

        /// <summary>
        /// Method checksum for the recording's mode accessor.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutrecording_mode();

        /// <summary>
        /// Method checksum for payload.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutrecording_payload();

        /// <summary>
        /// Method checksum for set_ftp_test.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutrecording_set_ftp_test();

        /// <summary>
        /// Method checksum for set_note.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutrecording_set_note();

        /// <summary>
        /// Method checksum for tcx.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_workoutrecording_tcx();

        /// <summary>
        /// Method checksum for the power smoother's add.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_powersmoother_add();

        /// <summary>
        /// Method checksum for the power smoother's reset.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_powersmoother_reset();

        /// <summary>
        /// Method checksum for the power smoother's watts.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_powersmoother_watts();

        /// <summary>
        /// Method checksum for the territory game's load. Together with the snapshot checksum, it
        /// guards the round trip of saved state.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_territorygame_load();

        /// <summary>
        /// Method checksum for snapshot.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_territorygame_snapshot();

        /// <summary>
        /// Method checksum for step.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_territorygame_step();

        /// <summary>
        /// Method checksum for the usage log's clear.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_clear();

        /// <summary>
        /// Method checksum for erg_written.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_erg_written();

        /// <summary>
        /// Method checksum for gearing_written.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_gearing_written();

        /// <summary>
        /// Method checksum for landscape_minute and its three uint counters.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_landscape_minute();

        /// <summary>
        /// Method checksum for launched.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_launched();

        /// <summary>
        /// Method checksum for merge_json.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_merge_json();

        /// <summary>
        /// Method checksum for onboarding.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_onboarding();

        /// <summary>
        /// Method checksum for overlay.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_overlay();

        /// <summary>
        /// Method checksum for panel_open.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_panel_open();

        /// <summary>
        /// Method checksum for pending_json.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_pending_json();

        /// <summary>
        /// Method checksum for problem.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_problem();

        /// <summary>
        /// Method checksum for push_result.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_push_result();

        /// <summary>
        /// Method checksum for updated.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_updated();

        /// <summary>
        /// Method checksum for workout_ended, whose sbyte flags sit between a buffer and a double.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_workout_ended();

        /// <summary>
        /// Method checksum for workout_outcome.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_workout_outcome();

        /// <summary>
        /// Method checksum for workout_started.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_method_usagelog_workout_started();

        /// <summary>
        /// Constructor checksums follow the method checksums. This one covers the argument-free
        /// distance tracker constructor.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_constructor_distancetracker_new();

        /// <summary>
        /// Constructor checksum for the equipment log.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_constructor_equipmentlog_new();

        /// <summary>
        /// Constructor checksum for landscape travel.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_constructor_landscapetravel_new();

        /// <summary>
        /// Constructor checksum for the link supervisor.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_constructor_linksupervisor_new();

        /// <summary>
        /// Constructor checksum for the plan ERG driver.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_constructor_planergdriver_new();

        /// <summary>
        /// Constructor checksum for the ramp test watch.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_constructor_ramptestwatch_new();

        /// <summary>
        /// Constructor checksum for the workout plan's JSON constructor, one of two named
        /// constructors for that type.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_constructor_workoutplan_from_json();

        /// <summary>
        /// Constructor checksum for the workout plan's from_zwo constructor, which takes three
        /// buffers.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_constructor_workoutplan_from_zwo();

        /// <summary>
        /// Constructor checksum for the workout recording, whose constructor takes four mixed-type
        /// arguments.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_constructor_workoutrecording_new();

        /// <summary>
        /// Constructor checksum for the power smoother.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_constructor_powersmoother_new();

        /// <summary>
        /// Constructor checksum for the territory game and its two uint dimensions.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_constructor_territorygame_new();

        /// <summary>
        /// Constructor checksum for the usage log.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial UInt16 uniffi_misavo_checksum_constructor_usagelog_new();

        /// <summary>
        /// Returns the contract version the native library was built for. If it differs from the
        /// version these declarations assume, the layouts of RustBuffer, call status and handles
        /// may differ, so no other entry point should be called.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        public static partial uint ffi_misavo_uniffi_contract_version();

        /// <summary>
        /// Object handles are opaque 64-bit values owned by the native side. Clone returns a second
        /// handle to the same object, and each handle obtained from clone or a constructor has to
        /// be passed to the matching free exactly once. Freeing twice, or calling a method after
        /// the last free, touches released memory.
        /// Each object handle is an opaque ulong owned by the native side. A clone returns a new handle
        /// that counts as a separate owner and must be freed on its own. Passing a handle after its
        /// free, or freeing it twice, is not guarded on this side.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_clone_distancetracker(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Free releases one handle. When an error is reported through _uniffi_out_err, the handle
        /// should still be treated as consumed.
        /// Frees one handle. It must be called exactly once for each handle returned by the constructor
        /// or by a clone.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_free_distancetracker(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Every call with a ref UniffiRustCallStatus parameter reports failure through that struct
        /// rather than by its return value. The status has to be checked after each call. On error
        /// the return value means nothing, and any error buffer inside the status belongs to the
        /// caller and must be freed.
        /// The ref status argument carries any native error or panic back to the caller. It has to be
        /// checked after every call, because the return value is not meaningful when the status reports
        /// a failure.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_constructor_distancetracker_new(
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// ptr carries the same 64-bit object handle that clone and free receive as handle. This
        /// method takes nothing else.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_distancetracker_end_workout(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// workoutActive is a boolean lowered to sbyte, with 1 for true and 0 for false. The double
        /// it returns is the call's only output.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial double uniffi_misavo_fn_method_distancetracker_link_lost(
            UInt64 ptr,
            sbyte workoutActive,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes only the object handle and returns nothing, so its effect shows only in later
        /// calls on the same tracker.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_distancetracker_start_workout(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// now and speedMps are plain doubles, while machineMeters travels as a serialized
        /// RustBuffer. That argument has to be written in the native serialized form and is
        /// consumed by the call. The returned buffer is lifted and then freed by the caller.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_distancetracker_track(
            UInt64 ptr,
            double now, double speedMps, RustBuffer machineMeters,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Duplicates an equipment log handle. The copy is a separate owner with its own free.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_clone_equipmentlog(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Frees one equipment log handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_free_equipmentlog(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Creates an equipment log from no inputs. The returned handle needs
        /// uniffi_misavo_fn_free_equipmentlog once it is no longer used.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_constructor_equipmentlog_new(
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// id arrives as a consumed RustBuffer, the same kind of identifier the other equipment log
        /// methods take first.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_equipmentlog_connect_failed(
            UInt64 ptr,
            RustBuffer id,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// id and name are both RustBuffers, so passing them in swapped order compiles and marshals
        /// without complaint. Only the native parameter order gives them meaning.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_equipmentlog_connected(
            UInt64 ptr,
            RustBuffer id, RustBuffer name, double now,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Same argument shape as connected: two consumed buffers followed by a double now.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_equipmentlog_connecting(
            UInt64 ptr,
            RustBuffer id, RustBuffer name, double now,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// accepted is an sbyte boolean placed between the id buffer and the double now.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_equipmentlog_control_response(
            UInt64 ptr,
            RustBuffer id, sbyte accepted, double now,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// role is a second RustBuffer after id. Both are consumed.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_equipmentlog_control_sent(
            UInt64 ptr,
            RustBuffer id, RustBuffer role, double now,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns a serialized buffer describing the given id. The caller lifts it and then frees
        /// it.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_equipmentlog_device(
            UInt64 ptr,
            RustBuffer id,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Three RustBuffers in a row, id then field then value. Each is consumed, and a wrong
        /// order is not caught by the compiler.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_equipmentlog_device_info(
            UInt64 ptr,
            RustBuffer id, RustBuffer field, RustBuffer value,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// dropped is an sbyte boolean.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_equipmentlog_disconnected(
            UInt64 ptr,
            RustBuffer id, sbyte dropped, double now,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes only a double now after the handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_equipmentlog_end_workout(
            UInt64 ptr,
            double now,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes the same shape as control_sent: id, role and now.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_equipmentlog_reading(
            UInt64 ptr,
            RustBuffer id, RustBuffer role, double now,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// verdicts and context are both consumed. The JSON result comes back in a buffer owned by
        /// the caller.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_equipmentlog_report_json(
            UInt64 ptr,
            RustBuffer verdicts, RustBuffer context,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// uuids carries a whole serialized collection in one buffer instead of separate arguments.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_equipmentlog_services(
            UInt64 ptr,
            RustBuffer id, RustBuffer uuids,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// workoutId and mode are consumed buffers, and now is a double.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_equipmentlog_start_workout(
            UInt64 ptr,
            RustBuffer workoutId, RustBuffer mode, double now,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns a serialized buffer that the caller lifts and frees.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_equipmentlog_workout_devices(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Duplicates a landscape travel handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_clone_landscapetravel(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Frees one landscape travel handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_free_landscapetravel(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Creates a landscape travel object with no arguments.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_constructor_landscapetravel_new(
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes only the handle and returns nothing.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_landscapetravel_reset(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// input is one serialized record, not separate primitives, so its layout has to match what
        /// the native reader expects. The result buffer belongs to the caller.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_landscapetravel_update(
            UInt64 ptr,
            RustBuffer input,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Duplicates a link supervisor handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_clone_linksupervisor(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Frees one link supervisor handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_free_linksupervisor(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Creates a link supervisor with no arguments.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_constructor_linksupervisor_new(
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// id is consumed, and nothing is returned besides the status.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_linksupervisor_cancel(
            UInt64 ptr,
            RustBuffer id,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns a serialized buffer, unlike the void connect_failed of the equipment log. The
        /// caller frees it after lifting.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_linksupervisor_connect_failed(
            UInt64 ptr,
            RustBuffer id, double now,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes only now and returns a caller-owned buffer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_linksupervisor_expired(
            UInt64 ptr,
            double now,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// The sbyte result is a boolean, with 1 for true and 0 for false.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial sbyte uniffi_misavo_fn_method_linksupervisor_is_waiting(
            UInt64 ptr,
            RustBuffer id,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// dropped and workoutActive are adjacent sbyte booleans, so swapping them compiles
        /// silently. The sbyte result is a boolean as well.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial sbyte uniffi_misavo_fn_method_linksupervisor_link_lost(
            UInt64 ptr,
            RustBuffer id, sbyte dropped, sbyte workoutActive, double now,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns a caller-owned serialized buffer for the given id and time.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_linksupervisor_link_up(
            UInt64 ptr,
            RustBuffer id, double now,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns an sbyte boolean and takes nothing but the handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial sbyte uniffi_misavo_fn_method_linksupervisor_take_resume_manual_erg(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Four adjacent sbyte booleans share one type, so arguments in the wrong order compile and
        /// marshal without any error. Only their position tells dropped, workoutActive, ergEngaged
        /// and planRunning apart.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_linksupervisor_trainer_lost(
            UInt64 ptr,
            sbyte dropped, sbyte workoutActive, sbyte ergEngaged, sbyte planRunning,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// liveLinks is an unsigned 32-bit count. A negative managed int cast to uint wraps, so -1
        /// arrives as 4294967295.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial sbyte uniffi_misavo_fn_method_linksupervisor_workout_should_end(
            UInt64 ptr,
            uint liveLinks,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes only the handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_linksupervisor_workout_stopped(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Duplicates a log sink handle. Each copy needs its own free.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_clone_logsink(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Frees one log sink handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_free_logsink(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// level, target and message are three consumed buffers in that order, and all three are of
        /// the same type.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_logsink_log(
            UInt64 ptr,
            RustBuffer level, RustBuffer target, RustBuffer message,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Duplicates a plan ERG driver handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_clone_planergdriver(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Frees one plan ERG driver handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_free_planergdriver(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Creates a plan ERG driver with no arguments.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_constructor_planergdriver_new(
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Mixes four buffers, one sbyte boolean and a double. cursor, sport and manualOverride are
        /// each consumed, and the serialized result belongs to the caller.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_planergdriver_action(
            UInt64 ptr,
            RustBuffer cursor, RustBuffer sport, sbyte engineRunning, RustBuffer manualOverride, double now,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// delta is signed, so one call covers adjustments in both directions. The resulting int
        /// comes back directly instead of in a buffer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial int uniffi_misavo_fn_method_planergdriver_adjust_offset(
            UInt64 ptr,
            int delta,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns an sbyte boolean.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial sbyte uniffi_misavo_fn_method_planergdriver_is_holding(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns the current offset as a plain int.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial int uniffi_misavo_fn_method_planergdriver_offset(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// reason is consumed, and the returned buffer is owned by the caller.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_planergdriver_release(
            UInt64 ptr,
            RustBuffer reason,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes only the handle and returns nothing.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_planergdriver_reset_offset(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Duplicates a ramp test watch handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_clone_ramptestwatch(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Frees one ramp test watch handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_free_ramptestwatch(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Creates a ramp test watch with no arguments.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_constructor_ramptestwatch_new(
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// powerWatts travels as a serialized buffer, unlike the double watts of powersmoother_add,
        /// so it has to be written with the serializer. The sbyte result is a boolean.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial sbyte uniffi_misavo_fn_method_ramptestwatch_update(
            UInt64 ptr,
            double now, RustBuffer cursor, RustBuffer powerWatts,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Duplicates a workout plan handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_clone_workoutplan(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Frees one workout plan handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_free_workoutplan(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Both the JSON text and fallbackName are consumed by the call, whether or not parsing
        /// succeeds. The handle is usable only after a successful status.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_constructor_workoutplan_from_json(
            RustBuffer json, RustBuffer fallbackName,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// ftpWatts is a serialized buffer, not an int, and all three arguments are consumed.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_constructor_workoutplan_from_zwo(
            RustBuffer xml, RustBuffer fallbackName, RustBuffer ftpWatts,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes two doubles, engineSeconds then distanceMeters. Both are the same type, so their
        /// order is not checked by the compiler.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_workoutplan_begin(
            UInt64 ptr,
            double engineSeconds, double distanceMeters,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes the same two doubles as begin and returns a serialized buffer that the caller
        /// lifts and frees.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_workoutplan_cursor(
            UInt64 ptr,
            double engineSeconds, double distanceMeters,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns a caller-owned serialized buffer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_workoutplan_ftp_test(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns an sbyte boolean.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial sbyte uniffi_misavo_fn_method_workoutplan_hide_clock(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns the name in a buffer that the caller frees after reading.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_workoutplan_name(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns a caller-owned buffer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_workoutplan_sport(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns a serialized buffer holding the steps as a whole. The caller frees it after
        /// lifting.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_workoutplan_steps(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns a plain double.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial double uniffi_misavo_fn_method_workoutplan_total_duration(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns an sbyte boolean.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial sbyte uniffi_misavo_fn_method_workoutplan_uses_erg(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Duplicates a workout recording handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_clone_workoutrecording(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Frees one workout recording handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_free_workoutrecording(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// utcOffsetSeconds is a signed int, so offsets on either side of zero fit. Two hours is
        /// 7200 and minus two hours is -7200. mode and workoutId are consumed buffers.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_constructor_workoutrecording_new(
            RustBuffer mode, double startedAt, int utcOffsetSeconds, RustBuffer workoutId,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// input is one serialized record and is consumed.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_workoutrecording_append(
            UInt64 ptr,
            RustBuffer input,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns a caller-owned serialized buffer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_workoutrecording_ftp_estimate(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns an sbyte boolean.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial sbyte uniffi_misavo_fn_method_workoutrecording_is_empty(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns a caller-owned buffer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_workoutrecording_mode(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns a caller-owned serialized buffer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_workoutrecording_payload(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// test is a consumed serialized buffer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_workoutrecording_set_ftp_test(
            UInt64 ptr,
            RustBuffer test,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// note is a consumed buffer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_workoutrecording_set_note(
            UInt64 ptr,
            RustBuffer note,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns the TCX output in a buffer that the caller frees.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_workoutrecording_tcx(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Duplicates a power smoother handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_clone_powersmoother(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Frees one power smoother handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_free_powersmoother(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Creates a power smoother with no arguments.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_constructor_powersmoother_new(
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// The now values passed to add and watts should rise on one clock, because the smoother
        /// relates samples to time.
        /// The now argument is shared with watts, so both calls must use the same clock and units for
        /// the smoothing to be consistent.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_powersmoother_add(
            UInt64 ptr,
            double now, double watts,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes only the handle and returns nothing.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_powersmoother_reset(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes now on the same clock as add and returns a plain double.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial double uniffi_misavo_fn_method_powersmoother_watts(
            UInt64 ptr,
            double now,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Duplicates a territory game handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_clone_territorygame(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Frees one territory game handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_free_territorygame(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// width and height are unsigned 32-bit. A negative managed value wraps to a very large
        /// value rather than being rejected here.
        /// Width and height are unsigned, so a negative size cannot reach Rust. Any other limit on them
        /// is enforced in Rust and reported through the status.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_constructor_territorygame_new(
            uint width, uint height,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Load consumes a serialized snapshot in the form that snapshot returns.
        /// Passing a RustBuffer by value hands its bytes to Rust, so the caller must not free or reuse
        /// that buffer afterwards. The snapshot must come from the serialized form that the Rust side
        /// expects.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_territorygame_load(
            UInt64 ptr,
            RustBuffer snapshot,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns state in a caller-owned buffer. Passing that same buffer to load hands its
        /// ownership over, so it must not also be freed.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_territorygame_snapshot(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// input is consumed, and the returned buffer belongs to the caller.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_territorygame_step(
            UInt64 ptr,
            RustBuffer input,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Duplicates a usage log handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_clone_usagelog(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Frees one usage log handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_free_usagelog(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Creates a usage log with no arguments.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial UInt64 uniffi_misavo_fn_constructor_usagelog_new(
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes only the handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_usagelog_clear(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes only the handle and returns nothing.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_usagelog_erg_written(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes only the handle and returns nothing.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_usagelog_gearing_written(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Three unsigned frame counters for one minute. over20ms and over33ms count frames slower
        /// than 20 ms and 33 ms.
        /// The three counts are unsigned 32-bit values for a single interval.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_usagelog_landscape_minute(
            UInt64 ptr,
            uint frames, uint over20ms, uint over33ms,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes only the handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_usagelog_launched(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// json is consumed, and nothing comes back except the status.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_usagelog_merge_json(
            UInt64 ptr,
            RustBuffer json,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// furthest is a consumed buffer and finished is an sbyte boolean.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_usagelog_onboarding(
            UInt64 ptr,
            RustBuffer furthest, sbyte finished,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// on is an sbyte boolean, with 1 for true and 0 for false.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_usagelog_overlay(
            UInt64 ptr,
            sbyte on,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// panel is consumed and seconds is a plain double.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_usagelog_panel_open(
            UInt64 ptr,
            RustBuffer panel, double seconds,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// context is consumed, and the returned buffer belongs to the caller.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_method_usagelog_pending_json(
            UInt64 ptr,
            RustBuffer context,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// target is consumed and error is an sbyte boolean.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_usagelog_problem(
            UInt64 ptr,
            RustBuffer target, sbyte error,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// code and seconds are serialized values, so either can be absent, and ok is an sbyte
        /// boolean.
        /// The code and seconds buffers are both moved into Rust, even when ok is 0.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_usagelog_push_result(
            UInt64 ptr,
            sbyte ok, RustBuffer code, RustBuffer seconds,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// from and to are two buffers of the same type, so swapping them is not caught. ok is an
        /// sbyte boolean.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_usagelog_updated(
            UInt64 ptr,
            RustBuffer from, RustBuffer to, sbyte ok,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// plan and stepChime are sbyte booleans that sit between a string and a double. Their
        /// order matters.
        /// Plan and stepChime are booleans lowered to sbyte.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_usagelog_workout_ended(
            UInt64 ptr,
            RustBuffer mode, sbyte plan, sbyte stepChime, double seconds,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// outcome is a consumed serialized buffer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_usagelog_workout_outcome(
            UInt64 ptr,
            RustBuffer outcome,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes only the handle.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_method_usagelog_workout_started(
            UInt64 ptr,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Each decoder takes the raw notification bytes wrapped in a RustBuffer that the call
        /// consumes. The decoded record comes back in a buffer owned by the caller. Malformed input
        /// is reported through the call status and not as an empty record.
        /// The raw characteristic bytes go to Rust, which returns the decoded reading as a serialized
        /// RustBuffer. That result must be lifted and then freed by the caller.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_decode_control_response(
            RustBuffer bytes,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Same contract as the control response decoder: the bytes are consumed and the decoded
        /// record comes back in a caller-owned buffer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_decode_cycling_cadence(
            RustBuffer bytes,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Decoder with the same bytes-in, buffer-out shape.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_decode_cycling_power(
            RustBuffer bytes,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Decoder with the same bytes-in, buffer-out shape.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_decode_heart_rate(
            RustBuffer bytes,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Decoder with the same bytes-in, buffer-out shape.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_decode_indoor_bike_data(
            RustBuffer bytes,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Decoder with the same bytes-in, buffer-out shape.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_decode_running_speed_cadence(
            RustBuffer bytes,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Decoder with the same bytes-in, buffer-out shape.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_decode_treadmill_data(
            RustBuffer bytes,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes no input and returns the encoded command bytes in a buffer that the caller frees
        /// after copying them.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_encode_request_control(
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// gradePercent is a double in percent, so 5.0 means 5 %.
        /// The grade is sent as a double. Rounding or range limits are applied in Rust during encoding.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_encode_set_simulation(
            double gradePercent,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// watts is a signed 32-bit value. Range limits, if any, live in the encoder.
        /// Watts is a signed 32-bit value, so any range check happens in Rust.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_encode_set_target_power(
            int watts,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes no input and returns the encoded bytes in a caller-owned buffer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_encode_stop(
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// showAll is an sbyte boolean. advertisedServices is a serialized sequence consumed by the
        /// call.
        /// Booleans cross the boundary as sbyte, not bool, because the native side passes a single
        /// signed byte; only that byte shape round-trips through these signatures.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial sbyte uniffi_misavo_fn_func_device_accepted(
            RustBuffer name, RustBuffer advertisedServices, sbyte showAll,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// name is consumed, and the result comes back in a caller-owned buffer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_equipment_public_name(
            RustBuffer name,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// The count comes back as an unsigned byte, so it is at most 255.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial byte uniffi_misavo_fn_func_virtual_gear_count(
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns a byte.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial byte uniffi_misavo_fn_func_virtual_gear_default(
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// gear is a byte, so a managed int above 255 has to be cast down and wraps under an
        /// unchecked cast, for example 256 becomes 0.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial double uniffi_misavo_fn_func_virtual_gear_grade(
            byte gear, double trainerSpeedMps,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// gear is a byte here as well, and the ratio comes back as a double.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial double uniffi_misavo_fn_func_virtual_gear_ratio(
            byte gear,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes a double powerWatts and returns a double.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial double uniffi_misavo_fn_func_virtual_speed_mps(
            double powerWatts,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes no input and returns a double.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial double uniffi_misavo_fn_func_link_give_up_seconds(
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// sink is a handle to a managed log sink object. maxLevel is a serialized LogLevel. The
        /// vtable has to be registered before this call so the native side can invoke the sink.
        /// The sink is passed as a ulong handle rather than a delegate, so whatever object it refers to
        /// on the managed side has to stay registered for as long as the core may log through it.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void uniffi_misavo_fn_func_set_log_sink(
            UInt64 sink, RustBuffer maxLevel,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes no input and returns a serialized buffer owned by the caller.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_builtin_plans(
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// seconds is a signed 64-bit value.
        /// Takes a signed 64-bit count, so negative second values reach the core unchanged.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_format_clock(
            long seconds,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// payload is consumed, and the JSON result belongs to the caller.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_workout_payload_json(
            RustBuffer payload,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// The bytes are consumed and the decoded record comes back in a caller-owned buffer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_decode_zwift_ride(
            RustBuffer bytes,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// previous and pressed are 32-bit button masks. Both are compared, so the caller must pass
        /// the mask from the earlier notification as previous.
        /// Both button states are passed as uint bit sets; comparing previous with pressed lets the
        /// core react to a press edge rather than to a held button.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial sbyte uniffi_misavo_fn_func_zwift_ride_autopilot_pressed(
            uint previous, uint pressed,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Takes no input and returns the handshake bytes in a caller-owned buffer.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer uniffi_misavo_fn_func_zwift_ride_handshake(
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// bothControllers is an sbyte boolean, and the sbyte result holds a signed value.
        /// Returns an sbyte rather than a boolean, so the result can carry a direction and not just yes
        /// or no.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial sbyte uniffi_misavo_fn_func_zwift_ride_shift(
            uint previous, uint pressed, sbyte bothControllers,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// controls is a consumed serialized buffer, and the result is a signed byte.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial sbyte uniffi_misavo_fn_func_zwift_ride_steer(
            RustBuffer controls,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Allocates a native buffer of the given size for the managed side to fill. It has to be
        /// handed to a call that consumes it or freed with ffi_misavo_rustbuffer_free.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer ffi_misavo_rustbuffer_alloc(
            ulong size,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Copies managed bytes into a new native buffer. The managed memory described by
        /// ForeignBytes only has to stay pinned for the duration of this call.
        /// Copies managed bytes into a native-owned buffer, so the ForeignBytes memory only has to stay
        /// pinned for the duration of this call.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer ffi_misavo_rustbuffer_from_bytes(
            ForeignBytes bytes,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Releases a buffer that the native side returned or allocated. Freeing a buffer that was
        /// already passed as an argument frees it a second time.
        /// Every RustBuffer handed back by a call is owned by the caller on the managed side and must
        /// be released here exactly once; passing a buffer as an argument instead transfers its
        /// ownership to the native call.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void ffi_misavo_rustbuffer_free(
            RustBuffer buf,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Grows a buffer by at least additional bytes. The returned buffer replaces the one passed
        /// in, and the old value must not be used afterwards.
        /// Returns a new buffer value; the one passed in is consumed and must not be used or freed
        /// afterwards.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer ffi_misavo_rustbuffer_reserve(
            RustBuffer buf, ulong additional,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Complete reads the result of a finished future of the matching type. It should only be
        /// called after poll has signalled readiness, and the handle still needs its free
        /// afterwards.
        /// The rust_future_complete family reads the result of a finished async call by handle; the
        /// suffix must match the declared return type of the call that produced the handle, or the bits
        /// are reinterpreted as the wrong type.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial byte ffi_misavo_rust_future_complete_u8(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Reads the sbyte result of an i8 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial sbyte ffi_misavo_rust_future_complete_i8(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Reads the ushort result of a u16 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial ushort ffi_misavo_rust_future_complete_u16(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Reads the short result of an i16 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial short ffi_misavo_rust_future_complete_i16(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Reads the uint result of a u32 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial uint ffi_misavo_rust_future_complete_u32(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Reads the int result of an i32 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial int ffi_misavo_rust_future_complete_i32(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Reads the ulong result of a u64 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial ulong ffi_misavo_rust_future_complete_u64(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Reads the long result of an i64 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial long ffi_misavo_rust_future_complete_i64(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Reads the float result of an f32 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial float ffi_misavo_rust_future_complete_f32(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Reads the double result of an f64 future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial double ffi_misavo_rust_future_complete_f64(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// As with synchronous calls, a buffer obtained from a completed future belongs to the caller
        /// and needs ffi_misavo_rustbuffer_free.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial RustBuffer ffi_misavo_rust_future_complete_rust_buffer(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
        /// <summary>
        /// Returns nothing, so the status filled in here is the only outcome of a void future.
        /// </summary>
        [LibraryImport("misavo_core"), UnmanagedCallConv(CallConvs = new[] { typeof(CallConvCdecl) })]
        internal static partial void ffi_misavo_rust_future_complete_void(
            UInt64 handle,
            ref UniffiRustCallStatus _uniffi_out_err
        );
    }
}
