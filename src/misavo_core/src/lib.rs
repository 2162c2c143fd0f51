//! misavo_core: the native core behind the uniffi bindings in `src/uniffi/misavo` (contract 30).
//!
//! This file holds the scaffolding every part shares: RustBuffer and the call status, the
//! big-endian wire format, object handles, the checksums the bindings check at start-up, the
//! LogSink callback, and `format_clock`.

use std::ffi::c_void;
use std::panic::{catch_unwind, AssertUnwindSafe};
use std::sync::atomic::{AtomicPtr, Ordering};
use std::sync::{Arc, Mutex};

mod equipment;
mod json;
mod link;
mod plans;
mod protocols;
mod recording;
mod travel;
mod usage;

// ---------------------------------------------------------------------------------------------
// RustBuffer, ForeignBytes and the call status

#[repr(C)]
pub struct RustBuffer {
    capacity: u64,
    len: u64,
    data: *mut u8,
}

impl RustBuffer {
    pub fn from_vec(v: Vec<u8>) -> Self {
        let mut v = std::mem::ManuallyDrop::new(v);
        RustBuffer { capacity: v.capacity() as u64, len: v.len() as u64, data: v.as_mut_ptr() }
    }

    /// Takes the buffer back; a zeroed buffer is empty.
    pub fn into_vec(self) -> Vec<u8> {
        if self.data.is_null() {
            return Vec::new();
        }
        unsafe { Vec::from_raw_parts(self.data, self.len as usize, self.capacity as usize) }
    }
}

#[repr(C)]
pub struct ForeignBytes {
    len: i32,
    data: *const u8,
}

#[repr(C)]
pub struct RustCallStatus {
    code: i8,
    error_buf: RustBuffer,
}

/// Runs one call: `Err` is a typed error (code 1, its serialized enum), a panic is code 2 with
/// its message. On failure the return value is the type's default, which the bindings ignore.
pub fn call<T: Default>(status: &mut RustCallStatus, f: impl FnOnce() -> Result<T, Vec<u8>>) -> T {
    match catch_unwind(AssertUnwindSafe(f)) {
        Ok(Ok(value)) => value,
        Ok(Err(error)) => {
            status.code = 1;
            status.error_buf = RustBuffer::from_vec(error);
            T::default()
        }
        Err(panic) => {
            let message = panic
                .downcast_ref::<&str>()
                .map(|s| s.to_string())
                .or_else(|| panic.downcast_ref::<String>().cloned())
                .unwrap_or_default();
            status.code = 2;
            status.error_buf = RustBuffer::from_vec(message.into_bytes());
            T::default()
        }
    }
}

impl Default for RustBuffer {
    fn default() -> Self {
        RustBuffer::from_vec(Vec::new())
    }
}

#[no_mangle]
pub extern "C" fn ffi_misavo_rustbuffer_alloc(size: u64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(RustBuffer::from_vec(vec![0u8; size as usize])))
}

#[no_mangle]
pub extern "C" fn ffi_misavo_rustbuffer_from_bytes(bytes: ForeignBytes, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || {
        if bytes.data.is_null() || bytes.len <= 0 {
            return Ok(RustBuffer::default());
        }
        let slice = unsafe { std::slice::from_raw_parts(bytes.data, bytes.len as usize) };
        Ok(RustBuffer::from_vec(slice.to_vec()))
    })
}

#[no_mangle]
pub extern "C" fn ffi_misavo_rustbuffer_free(buf: RustBuffer, status: &mut RustCallStatus) {
    call(status, || {
        drop(buf.into_vec());
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn ffi_misavo_rustbuffer_reserve(buf: RustBuffer, additional: u64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || {
        let mut v = buf.into_vec();
        v.reserve(additional as usize);
        Ok(RustBuffer::from_vec(v))
    })
}

#[no_mangle]
pub extern "C" fn ffi_misavo_uniffi_contract_version() -> u32 {
    30
}

// ---------------------------------------------------------------------------------------------
// The wire format inside a buffer: big-endian, positional.

pub struct Reader<'a> {
    buf: &'a [u8],
    pos: usize,
}

impl<'a> Reader<'a> {
    pub fn new(buf: &'a [u8]) -> Self {
        Reader { buf, pos: 0 }
    }

    fn take<const N: usize>(&mut self) -> [u8; N] {
        let bytes = self.buf.get(self.pos..self.pos + N).expect("buffer too short");
        self.pos += N;
        bytes.try_into().unwrap()
    }
}

pub trait Wire: Sized {
    fn write(&self, w: &mut Vec<u8>);
    fn read(r: &mut Reader) -> Self;
}

macro_rules! wire_number {
    ($($t:ty),*) => {$(
        impl Wire for $t {
            fn write(&self, w: &mut Vec<u8>) {
                w.extend_from_slice(&self.to_be_bytes());
            }
            fn read(r: &mut Reader) -> Self {
                <$t>::from_be_bytes(r.take())
            }
        }
    )*};
}
wire_number!(u8, i8, u16, i32, u32, i64, u64, f64);

impl Wire for bool {
    fn write(&self, w: &mut Vec<u8>) {
        w.push(*self as u8);
    }
    fn read(r: &mut Reader) -> Self {
        u8::read(r) != 0
    }
}

impl Wire for String {
    fn write(&self, w: &mut Vec<u8>) {
        (self.len() as i32).write(w);
        w.extend_from_slice(self.as_bytes());
    }
    fn read(r: &mut Reader) -> Self {
        let len = i32::read(r) as usize;
        let bytes = r.buf.get(r.pos..r.pos + len).expect("buffer too short");
        r.pos += len;
        String::from_utf8_lossy(bytes).into_owned()
    }
}

impl<T: Wire> Wire for Option<T> {
    fn write(&self, w: &mut Vec<u8>) {
        match self {
            None => w.push(0),
            Some(v) => {
                w.push(1);
                v.write(w);
            }
        }
    }
    fn read(r: &mut Reader) -> Self {
        if u8::read(r) == 0 { None } else { Some(T::read(r)) }
    }
}

/// A sequence; `Vec<u8>` is also the `bytes` form, a length then the raw bytes.
impl<T: Wire> Wire for Vec<T> {
    fn write(&self, w: &mut Vec<u8>) {
        (self.len() as i32).write(w);
        for item in self {
            item.write(w);
        }
    }
    fn read(r: &mut Reader) -> Self {
        let count = i32::read(r).max(0) as usize;
        (0..count).map(|_| T::read(r)).collect()
    }
}

/// A record: its fields in wire order.
#[macro_export]
macro_rules! record {
    ($(#[$meta:meta])* $name:ident { $($field:ident : $t:ty),* $(,)? }) => {
        $(#[$meta])*
        #[derive(Clone, Debug, Default, PartialEq)]
        pub struct $name { $(pub $field: $t),* }
        impl $crate::Wire for $name {
            fn write(&self, w: &mut Vec<u8>) { $($crate::Wire::write(&self.$field, w);)* }
            fn read(r: &mut $crate::Reader) -> Self { $name { $($field: $crate::Wire::read(r)),* } }
        }
    };
}

/// An enum without data: a 1-based i32 in declaration order.
#[macro_export]
macro_rules! wire_enum {
    ($(#[$meta:meta])* $name:ident { $first:ident $(, $variant:ident)* $(,)? }) => {
        $(#[$meta])*
        #[derive(Clone, Copy, Debug, Default, PartialEq, Eq, Hash)]
        pub enum $name { #[default] $first = 1 $(, $variant)* }
        impl $crate::Wire for $name {
            fn write(&self, w: &mut Vec<u8>) { $crate::Wire::write(&(*self as i32), w) }
            fn read(r: &mut $crate::Reader) -> Self {
                let code = <i32 as $crate::Wire>::read(r);
                [$name::$first $(, $name::$variant)*]
                    .into_iter()
                    .find(|v| *v as i32 == code)
                    .expect(concat!("bad ", stringify!($name)))
            }
        }
    };
}

/// An argument buffer read whole (consumed).
pub fn lift<T: Wire>(buf: RustBuffer) -> T {
    let bytes = buf.into_vec();
    T::read(&mut Reader::new(&bytes))
}

/// A top-level string argument: raw UTF-8, no length.
pub fn lift_str(buf: RustBuffer) -> String {
    String::from_utf8_lossy(&buf.into_vec()).into_owned()
}

pub fn lower<T: Wire>(value: &T) -> RustBuffer {
    let mut w = Vec::new();
    value.write(&mut w);
    RustBuffer::from_vec(w)
}

/// A top-level string return: raw UTF-8, no length.
pub fn lower_str(s: String) -> RustBuffer {
    RustBuffer::from_vec(s.into_bytes())
}

/// The serialized error for status code 1: the variant's 1-based index, then its fields.
pub fn error_buf(variant: i32, fields: impl FnOnce(&mut Vec<u8>)) -> Vec<u8> {
    let mut w = Vec::new();
    variant.write(&mut w);
    fields(&mut w);
    w
}

// ---------------------------------------------------------------------------------------------
// Object handles: an Arc's raw pointer. Each method consumes the handle it is given.

pub fn new_handle<T: Send + Sync>(value: T) -> u64 {
    Arc::into_raw(Arc::new(value)) as u64
}

/// Takes ownership of one reference; dropping it releases the handle.
///
/// # Safety
/// `handle` must come from `new_handle::<T>` or a clone of it, and is used up.
pub unsafe fn take<T>(handle: u64) -> Arc<T> {
    Arc::from_raw(handle as *const T)
}

/// The clone and free exports of one object type.
#[macro_export]
macro_rules! object {
    ($t:ty, $clone:ident, $free:ident) => {
        #[no_mangle]
        pub extern "C" fn $clone(handle: u64, status: &mut $crate::RustCallStatus) -> u64 {
            $crate::call(status, || {
                unsafe { std::sync::Arc::increment_strong_count(handle as *const $t) };
                Ok(handle)
            })
        }
        #[no_mangle]
        pub extern "C" fn $free(handle: u64, status: &mut $crate::RustCallStatus) {
            $crate::call(status, || {
                drop(unsafe { $crate::take::<$t>(handle) });
                Ok(())
            })
        }
    };
}

// ---------------------------------------------------------------------------------------------
// Checksums: the constants the bindings compare at start-up.

macro_rules! checksums {
    ($($name:ident = $value:expr,)*) => {
        mod checksums {
            $(
                #[no_mangle]
                pub extern "C" fn $name() -> u16 { $value }
            )*
        }
    };
}

checksums! {
    uniffi_misavo_checksum_func_decode_control_response = 31022,
    uniffi_misavo_checksum_func_decode_cycling_cadence = 6599,
    uniffi_misavo_checksum_func_decode_cycling_power = 10520,
    uniffi_misavo_checksum_func_decode_heart_rate = 31134,
    uniffi_misavo_checksum_func_decode_indoor_bike_data = 28317,
    uniffi_misavo_checksum_func_decode_running_speed_cadence = 59563,
    uniffi_misavo_checksum_func_decode_treadmill_data = 40345,
    uniffi_misavo_checksum_func_encode_request_control = 63620,
    uniffi_misavo_checksum_func_encode_set_simulation = 61423,
    uniffi_misavo_checksum_func_encode_set_target_power = 56708,
    uniffi_misavo_checksum_func_encode_stop = 56117,
    uniffi_misavo_checksum_func_device_accepted = 41079,
    uniffi_misavo_checksum_func_equipment_public_name = 55502,
    uniffi_misavo_checksum_func_virtual_gear_count = 56271,
    uniffi_misavo_checksum_func_virtual_gear_default = 33288,
    uniffi_misavo_checksum_func_virtual_gear_grade = 16727,
    uniffi_misavo_checksum_func_virtual_gear_ratio = 27907,
    uniffi_misavo_checksum_func_virtual_speed_mps = 8659,
    uniffi_misavo_checksum_func_link_give_up_seconds = 38086,
    uniffi_misavo_checksum_func_set_log_sink = 13166,
    uniffi_misavo_checksum_func_builtin_plans = 28103,
    uniffi_misavo_checksum_func_format_clock = 9248,
    uniffi_misavo_checksum_func_workout_payload_json = 23700,
    uniffi_misavo_checksum_func_decode_zwift_ride = 62634,
    uniffi_misavo_checksum_func_zwift_ride_autopilot_pressed = 6228,
    uniffi_misavo_checksum_func_zwift_ride_handshake = 40721,
    uniffi_misavo_checksum_func_zwift_ride_shift = 37341,
    uniffi_misavo_checksum_func_zwift_ride_steer = 19033,
    uniffi_misavo_checksum_method_distancetracker_end_workout = 44005,
    uniffi_misavo_checksum_method_distancetracker_link_lost = 60854,
    uniffi_misavo_checksum_method_distancetracker_start_workout = 34824,
    uniffi_misavo_checksum_method_distancetracker_track = 11340,
    uniffi_misavo_checksum_method_equipmentlog_connect_failed = 61379,
    uniffi_misavo_checksum_method_equipmentlog_connected = 61658,
    uniffi_misavo_checksum_method_equipmentlog_connecting = 56501,
    uniffi_misavo_checksum_method_equipmentlog_control_response = 11029,
    uniffi_misavo_checksum_method_equipmentlog_control_sent = 64599,
    uniffi_misavo_checksum_method_equipmentlog_device = 35129,
    uniffi_misavo_checksum_method_equipmentlog_device_info = 59853,
    uniffi_misavo_checksum_method_equipmentlog_disconnected = 44126,
    uniffi_misavo_checksum_method_equipmentlog_end_workout = 5337,
    uniffi_misavo_checksum_method_equipmentlog_reading = 33469,
    uniffi_misavo_checksum_method_equipmentlog_report_json = 62763,
    uniffi_misavo_checksum_method_equipmentlog_services = 9803,
    uniffi_misavo_checksum_method_equipmentlog_start_workout = 39430,
    uniffi_misavo_checksum_method_equipmentlog_workout_devices = 20345,
    uniffi_misavo_checksum_method_landscapetravel_reset = 61878,
    uniffi_misavo_checksum_method_landscapetravel_update = 39374,
    uniffi_misavo_checksum_method_linksupervisor_cancel = 47045,
    uniffi_misavo_checksum_method_linksupervisor_connect_failed = 11367,
    uniffi_misavo_checksum_method_linksupervisor_expired = 16061,
    uniffi_misavo_checksum_method_linksupervisor_is_waiting = 63471,
    uniffi_misavo_checksum_method_linksupervisor_link_lost = 19304,
    uniffi_misavo_checksum_method_linksupervisor_link_up = 63424,
    uniffi_misavo_checksum_method_linksupervisor_take_resume_manual_erg = 43255,
    uniffi_misavo_checksum_method_linksupervisor_trainer_lost = 15664,
    uniffi_misavo_checksum_method_linksupervisor_workout_should_end = 34499,
    uniffi_misavo_checksum_method_linksupervisor_workout_stopped = 62033,
    uniffi_misavo_checksum_method_logsink_log = 33217,
    uniffi_misavo_checksum_method_planergdriver_action = 13719,
    uniffi_misavo_checksum_method_planergdriver_adjust_offset = 4179,
    uniffi_misavo_checksum_method_planergdriver_is_holding = 61949,
    uniffi_misavo_checksum_method_planergdriver_offset = 36694,
    uniffi_misavo_checksum_method_planergdriver_release = 23832,
    uniffi_misavo_checksum_method_planergdriver_reset_offset = 57017,
    uniffi_misavo_checksum_method_ramptestwatch_update = 57067,
    uniffi_misavo_checksum_method_workoutplan_begin = 19538,
    uniffi_misavo_checksum_method_workoutplan_cursor = 11439,
    uniffi_misavo_checksum_method_workoutplan_ftp_test = 1295,
    uniffi_misavo_checksum_method_workoutplan_hide_clock = 57433,
    uniffi_misavo_checksum_method_workoutplan_name = 57256,
    uniffi_misavo_checksum_method_workoutplan_sport = 14634,
    uniffi_misavo_checksum_method_workoutplan_steps = 35689,
    uniffi_misavo_checksum_method_workoutplan_total_duration = 42924,
    uniffi_misavo_checksum_method_workoutplan_uses_erg = 9202,
    uniffi_misavo_checksum_method_workoutrecording_append = 17735,
    uniffi_misavo_checksum_method_workoutrecording_ftp_estimate = 32515,
    uniffi_misavo_checksum_method_workoutrecording_is_empty = 23567,
    uniffi_misavo_checksum_method_workoutrecording_mode = 51072,
    uniffi_misavo_checksum_method_workoutrecording_payload = 47101,
    uniffi_misavo_checksum_method_workoutrecording_set_ftp_test = 33246,
    uniffi_misavo_checksum_method_workoutrecording_set_note = 13577,
    uniffi_misavo_checksum_method_workoutrecording_tcx = 42656,
    uniffi_misavo_checksum_method_powersmoother_add = 45444,
    uniffi_misavo_checksum_method_powersmoother_reset = 34199,
    uniffi_misavo_checksum_method_powersmoother_watts = 28108,
    uniffi_misavo_checksum_method_territorygame_load = 38047,
    uniffi_misavo_checksum_method_territorygame_snapshot = 28438,
    uniffi_misavo_checksum_method_territorygame_step = 16723,
    uniffi_misavo_checksum_method_usagelog_clear = 31711,
    uniffi_misavo_checksum_method_usagelog_erg_written = 62690,
    uniffi_misavo_checksum_method_usagelog_gearing_written = 47657,
    uniffi_misavo_checksum_method_usagelog_landscape_minute = 12401,
    uniffi_misavo_checksum_method_usagelog_launched = 51328,
    uniffi_misavo_checksum_method_usagelog_merge_json = 30571,
    uniffi_misavo_checksum_method_usagelog_onboarding = 57419,
    uniffi_misavo_checksum_method_usagelog_overlay = 31384,
    uniffi_misavo_checksum_method_usagelog_panel_open = 62107,
    uniffi_misavo_checksum_method_usagelog_pending_json = 18156,
    uniffi_misavo_checksum_method_usagelog_problem = 35215,
    uniffi_misavo_checksum_method_usagelog_push_result = 12643,
    uniffi_misavo_checksum_method_usagelog_updated = 6585,
    uniffi_misavo_checksum_method_usagelog_workout_ended = 24194,
    uniffi_misavo_checksum_method_usagelog_workout_outcome = 38595,
    uniffi_misavo_checksum_method_usagelog_workout_started = 55662,
    uniffi_misavo_checksum_constructor_distancetracker_new = 54211,
    uniffi_misavo_checksum_constructor_equipmentlog_new = 13192,
    uniffi_misavo_checksum_constructor_landscapetravel_new = 20921,
    uniffi_misavo_checksum_constructor_linksupervisor_new = 43156,
    uniffi_misavo_checksum_constructor_planergdriver_new = 32612,
    uniffi_misavo_checksum_constructor_ramptestwatch_new = 20330,
    uniffi_misavo_checksum_constructor_workoutplan_from_json = 52462,
    uniffi_misavo_checksum_constructor_workoutplan_from_zwo = 32817,
    uniffi_misavo_checksum_constructor_workoutrecording_new = 24939,
    uniffi_misavo_checksum_constructor_powersmoother_new = 48908,
    uniffi_misavo_checksum_constructor_territorygame_new = 63963,
    uniffi_misavo_checksum_constructor_usagelog_new = 46447,
}

// ---------------------------------------------------------------------------------------------
// Logging through the app's LogSink callback.

wire_enum!(LogLevel { Error, Warn, Info, Debug, Trace });

#[repr(C)]
pub struct LogSinkVTable {
    free: extern "C" fn(u64),
    clone: extern "C" fn(u64) -> u64,
    log: extern "C" fn(u64, RustBuffer, RustBuffer, RustBuffer, *mut c_void, *mut RustCallStatus),
}

static LOG_VTABLE: AtomicPtr<LogSinkVTable> = AtomicPtr::new(std::ptr::null_mut());
static LOG_SINK: Mutex<Option<(u64, LogLevel)>> = Mutex::new(None);

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_init_callback_vtable_logsink(vtable: *const LogSinkVTable) {
    LOG_VTABLE.store(vtable as *mut _, Ordering::SeqCst);
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_set_log_sink(sink: u64, max_level: RustBuffer, status: &mut RustCallStatus) {
    call(status, || {
        let level: LogLevel = lift(max_level);
        let old = LOG_SINK.lock().unwrap().replace((sink, level));
        if let (Some((old, _)), Some(vtable)) = (old, unsafe { LOG_VTABLE.load(Ordering::SeqCst).as_ref() }) {
            (vtable.free)(old);
        }
        Ok(())
    })
}

/// Sends one line to the app's sink when its level is kept. No core lock is held while the
/// sink runs: the app's log calls back into the usage log.
pub fn log(level: LogLevel, target: &str, message: &str) {
    let Some(vtable) = (unsafe { LOG_VTABLE.load(Ordering::SeqCst).as_ref() }) else { return };
    let sink = match *LOG_SINK.lock().unwrap() {
        Some((sink, max)) if level as i32 <= max as i32 => (vtable.clone)(sink),
        _ => return,
    };
    let mut status = RustCallStatus { code: 0, error_buf: RustBuffer::default() };
    (vtable.log)(
        sink,
        lower(&level),
        lower_str(target.to_string()),
        lower_str(message.to_string()),
        std::ptr::null_mut(),
        &mut status,
    );
    drop(status.error_buf.into_vec());
    (vtable.free)(sink);
}

// ---------------------------------------------------------------------------------------------
// Small functions

/// "h:mm:ss" from an hour on, else "m:ss".
pub fn format_clock(seconds: i64) -> String {
    let sign = if seconds < 0 { "-" } else { "" };
    let s = seconds.unsigned_abs();
    let (h, m, s) = (s / 3600, s / 60 % 60, s % 60);
    if h > 0 { format!("{sign}{h}:{m:02}:{s:02}") } else { format!("{sign}{m}:{s:02}") }
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_format_clock(seconds: i64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower_str(format_clock(seconds))))
}
