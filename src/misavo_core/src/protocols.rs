//! The Bluetooth protocol: the sensor decoders (heart rate, cycling power, CSC, RSC, FTMS bike and
//! treadmill data), the FTMS control point, the Zwift Ride controllers, virtual gearing and which
//! advertised devices the Devices list shows. Multi-byte GATT fields are little-endian.

use crate::*;
use std::sync::Mutex;

record!(HeartRate { flags: u8, bpm: f64 });
record!(CyclingPower { flags: u16, power_watts: f64 });
record!(CadenceData { flags: u8, cadence_rpm: Option<f64> });
record!(RunningSpeedCadence { flags: u8, speed_mps: f64, cadence_spm: f64, distance_meters: Option<f64> });
record!(IndoorBikeData {
    flags: u16,
    speed_mps: Option<f64>,
    cadence_rpm: Option<f64>,
    distance_meters: Option<f64>,
    power_watts: Option<f64>,
    heart_rate_bpm: Option<f64>,
});
record!(TreadmillData {
    flags: u16,
    speed_mps: Option<f64>,
    distance_meters: Option<f64>,
    incline_percent: Option<f64>,
    heart_rate_bpm: Option<f64>,
    power_watts: Option<f64>,
});
record!(RideControls { pressed: u32, left_paddle: i32, right_paddle: i32 });

/// The trainer's answer to a control point request.
#[derive(Clone, Debug, PartialEq)]
pub enum ControlResult {
    Success,
    NotSupported,
    InvalidParameter,
    OperationFailed,
    ControlNotPermitted,
    Unexpected { code: u8 },
}

impl Wire for ControlResult {
    fn write(&self, w: &mut Vec<u8>) {
        match self {
            ControlResult::Success => 1i32.write(w),
            ControlResult::NotSupported => 2i32.write(w),
            ControlResult::InvalidParameter => 3i32.write(w),
            ControlResult::OperationFailed => 4i32.write(w),
            ControlResult::ControlNotPermitted => 5i32.write(w),
            ControlResult::Unexpected { code } => {
                6i32.write(w);
                code.write(w);
            }
        }
    }
    fn read(r: &mut Reader) -> Self {
        match i32::read(r) {
            1 => ControlResult::Success,
            2 => ControlResult::NotSupported,
            3 => ControlResult::InvalidParameter,
            4 => ControlResult::OperationFailed,
            5 => ControlResult::ControlNotPermitted,
            _ => ControlResult::Unexpected { code: u8::read(r) },
        }
    }
}

/// DecodeError::Truncated, the decoders' one error: `needed` is the length that would have held
/// `field`, `len` the packet's.
fn truncated(field: &str, needed: usize, len: usize) -> Vec<u8> {
    error_buf(1, |w| {
        field.to_string().write(w);
        (needed as u32).write(w);
        (len as u32).write(w);
    })
}

/// A notification read field by field, in the order its flags announce them.
struct Packet<'a> {
    bytes: &'a [u8],
    pos: usize,
}

impl<'a> Packet<'a> {
    fn new(bytes: &'a [u8]) -> Self {
        Packet { bytes, pos: 0 }
    }

    fn take(&mut self, field: &str, size: usize) -> Result<&'a [u8], Vec<u8>> {
        let needed = self.pos + size;
        let Some(bytes) = self.bytes.get(self.pos..needed) else {
            return Err(truncated(field, needed, self.bytes.len()));
        };
        self.pos = needed;
        Ok(bytes)
    }

    fn skip(&mut self, field: &str, size: usize) -> Result<(), Vec<u8>> {
        self.take(field, size).map(|_| ())
    }

    fn u8(&mut self, field: &str) -> Result<u8, Vec<u8>> {
        Ok(self.take(field, 1)?[0])
    }

    fn u16(&mut self, field: &str) -> Result<u16, Vec<u8>> {
        let b = self.take(field, 2)?;
        Ok(u16::from_le_bytes([b[0], b[1]]))
    }

    fn i16(&mut self, field: &str) -> Result<i16, Vec<u8>> {
        Ok(self.u16(field)? as i16)
    }

    fn u24(&mut self, field: &str) -> Result<u32, Vec<u8>> {
        let b = self.take(field, 3)?;
        Ok(u32::from_le_bytes([b[0], b[1], b[2], 0]))
    }

    fn u32(&mut self, field: &str) -> Result<u32, Vec<u8>> {
        let b = self.take(field, 4)?;
        Ok(u32::from_le_bytes([b[0], b[1], b[2], b[3]]))
    }
}

// ---------------------------------------------------------------------------------------------
// Sensor decoders

/// Heart Rate Measurement (0x2A37): bit 0 of the flags makes the value 16-bit.
pub fn decode_heart_rate(bytes: &[u8]) -> Result<HeartRate, Vec<u8>> {
    let mut p = Packet::new(bytes);
    let flags = p.u8("flags")?;
    let bpm = if flags & 0x01 != 0 { p.u16("heart_rate")? as f64 } else { p.u8("heart_rate")? as f64 };
    Ok(HeartRate { flags, bpm })
}

/// Cycling Power Measurement (0x2A63): the instantaneous power is signed and always present.
pub fn decode_cycling_power(bytes: &[u8]) -> Result<CyclingPower, Vec<u8>> {
    let mut p = Packet::new(bytes);
    let flags = p.u16("flags")?;
    let power_watts = p.i16("instantaneous_power")? as f64;
    Ok(CyclingPower { flags, power_watts })
}

/// Above this a crank sample is taken for a counter reset, not a cadence.
const MAX_CADENCE_RPM: f64 = 250.0;

/// The last crank sample, cumulative revolutions and event time in 1/1024 s. A CSC packet holds
/// counters, not a rate, so the cadence comes from the change since the previous notification.
static LAST_CRANK: Mutex<Option<(u16, u16)>> = Mutex::new(None);

/// CSC Measurement (0x2A5B): wheel data (bit 0) is skipped, crank data (bit 1) gives the cadence.
/// None without crank data, on the first sample, and while no new crank event has come.
pub fn decode_cycling_cadence(bytes: &[u8]) -> Result<CadenceData, Vec<u8>> {
    let mut p = Packet::new(bytes);
    let flags = p.u8("flags")?;
    if flags & 0x01 != 0 {
        p.skip("wheel_revolution_data", 6)?;
    }
    if flags & 0x02 == 0 {
        return Ok(CadenceData { flags, cadence_rpm: None });
    }
    let revolutions = p.u16("cumulative_crank_revolutions")?;
    let time = p.u16("last_crank_event_time")?;
    let previous = LAST_CRANK.lock().unwrap().replace((revolutions, time));
    let cadence_rpm = previous.and_then(|(last_revolutions, last_time)| {
        let ticks = time.wrapping_sub(last_time);
        if ticks == 0 {
            return None;
        }
        let rpm = revolutions.wrapping_sub(last_revolutions) as f64 * 60.0 * 1024.0 / ticks as f64;
        (rpm <= MAX_CADENCE_RPM).then_some(rpm)
    });
    Ok(CadenceData { flags, cadence_rpm })
}

/// RSC Measurement (0x2A53): speed in 1/256 m/s, cadence in steps a minute, the stride length
/// (bit 0) skipped, the total distance (bit 1) in decimetres.
pub fn decode_running_speed_cadence(bytes: &[u8]) -> Result<RunningSpeedCadence, Vec<u8>> {
    let mut p = Packet::new(bytes);
    let flags = p.u8("flags")?;
    let speed_mps = p.u16("instantaneous_speed")? as f64 / 256.0;
    let cadence_spm = p.u8("instantaneous_cadence")? as f64;
    if flags & 0x01 != 0 {
        p.skip("instantaneous_stride_length", 2)?;
    }
    let distance_meters = if flags & 0x02 != 0 { Some(p.u32("total_distance")? as f64 / 10.0) } else { None };
    Ok(RunningSpeedCadence { flags, speed_mps, cadence_spm, distance_meters })
}

/// FTMS Indoor Bike Data (0x2AD2). Bit 0 ("more data") is clear when the speed is present; the
/// fields after the heart rate are not read.
pub fn decode_indoor_bike_data(bytes: &[u8]) -> Result<IndoorBikeData, Vec<u8>> {
    let mut p = Packet::new(bytes);
    let flags = p.u16("flags")?;
    let bit = |n: u16| flags & (1 << n) != 0;
    let mut data = IndoorBikeData { flags, ..Default::default() };
    if !bit(0) {
        data.speed_mps = Some(p.u16("instantaneous_speed")? as f64 / 360.0);
    }
    if bit(1) {
        p.skip("average_speed", 2)?;
    }
    if bit(2) {
        data.cadence_rpm = Some(p.u16("instantaneous_cadence")? as f64 / 2.0);
    }
    if bit(3) {
        p.skip("average_cadence", 2)?;
    }
    if bit(4) {
        data.distance_meters = Some(p.u24("total_distance")? as f64);
    }
    if bit(5) {
        p.skip("resistance_level", 2)?;
    }
    if bit(6) {
        data.power_watts = Some(p.i16("instantaneous_power")? as f64);
    }
    if bit(7) {
        p.skip("average_power", 2)?;
    }
    if bit(8) {
        p.skip("expended_energy", 5)?;
    }
    if bit(9) {
        data.heart_rate_bpm = Some(p.u8("heart_rate")? as f64);
    }
    Ok(data)
}

/// FTMS Treadmill Data (0x2ACD). Bit 0 as in the bike data; the inclination is in 0.1 %, and
/// the power follows the force on the belt (bit 12).
pub fn decode_treadmill_data(bytes: &[u8]) -> Result<TreadmillData, Vec<u8>> {
    let mut p = Packet::new(bytes);
    let flags = p.u16("flags")?;
    let bit = |n: u16| flags & (1 << n) != 0;
    let mut data = TreadmillData { flags, ..Default::default() };
    if !bit(0) {
        data.speed_mps = Some(p.u16("instantaneous_speed")? as f64 / 360.0);
    }
    if bit(1) {
        p.skip("average_speed", 2)?;
    }
    if bit(2) {
        data.distance_meters = Some(p.u24("total_distance")? as f64);
    }
    if bit(3) {
        data.incline_percent = Some(p.i16("inclination")? as f64 / 10.0);
        p.skip("ramp_angle_setting", 2)?;
    }
    if bit(4) {
        p.skip("elevation_gain", 4)?;
    }
    if bit(5) {
        p.skip("instantaneous_pace", 1)?;
    }
    if bit(6) {
        p.skip("average_pace", 1)?;
    }
    if bit(7) {
        p.skip("expended_energy", 5)?;
    }
    if bit(8) {
        data.heart_rate_bpm = Some(p.u8("heart_rate")? as f64);
    }
    if bit(9) {
        p.skip("metabolic_equivalent", 1)?;
    }
    if bit(10) {
        p.skip("elapsed_time", 2)?;
    }
    if bit(11) {
        p.skip("remaining_time", 2)?;
    }
    if bit(12) {
        p.skip("force_on_belt", 2)?;
        data.power_watts = Some(p.i16("power_output")? as f64);
    }
    Ok(data)
}

// ---------------------------------------------------------------------------------------------
// FTMS control point (0x2AD9)

const REQUEST_CONTROL: u8 = 0x00;
const SET_TARGET_POWER: u8 = 0x05;
const STOP_OR_PAUSE: u8 = 0x08;
const SET_INDOOR_BIKE_SIMULATION: u8 = 0x11;
const RESPONSE_CODE: u8 = 0x80;

/// Rolling resistance and wind resistance (ρ·Cd·A, kg/m) of the simulated rider, shared by the
/// simulation request and the virtual speed.
const CRR: f64 = 0.004;
const CW: f64 = 0.51;
const RIDER_KG: f64 = 83.0;
const GRAVITY: f64 = 9.81;

/// A response indication is [0x80, request op code, result]; anything else is unexpected.
pub fn decode_control_response(bytes: &[u8]) -> ControlResult {
    match bytes {
        [RESPONSE_CODE, _, result, ..] => match *result {
            1 => ControlResult::Success,
            2 => ControlResult::NotSupported,
            3 => ControlResult::InvalidParameter,
            4 => ControlResult::OperationFailed,
            5 => ControlResult::ControlNotPermitted,
            code => ControlResult::Unexpected { code },
        },
        _ => ControlResult::Unexpected { code: bytes.first().copied().unwrap_or(0) },
    }
}

pub fn encode_request_control() -> Vec<u8> {
    vec![REQUEST_CONTROL]
}

/// The target in whole watts, held to what the request's signed 16-bit field carries.
pub fn encode_set_target_power(watts: i32) -> Vec<u8> {
    let watts = watts.clamp(0, i16::MAX as i32) as i16;
    let [lo, hi] = watts.to_le_bytes();
    vec![SET_TARGET_POWER, lo, hi]
}

/// No wind, the grade in 0.01 % (held to ±40 %), then the rolling and wind resistance.
pub fn encode_set_simulation(grade_percent: f64) -> Vec<u8> {
    let grade = (grade_percent.clamp(-40.0, 40.0) * 100.0).round() as i16;
    let [lo, hi] = grade.to_le_bytes();
    vec![SET_INDOOR_BIKE_SIMULATION, 0, 0, lo, hi, (CRR * 10000.0).round() as u8, (CW * 100.0).round() as u8]
}

/// Stop (not pause): the trainer drops the last target.
pub fn encode_stop() -> Vec<u8> {
    vec![STOP_OR_PAUSE, 0x01]
}

// ---------------------------------------------------------------------------------------------
// Zwift Ride controllers: unencrypted, both sides' keys come through the left unit's link.

/// A key-state notification: this byte, then a RideKeyPadStatus protobuf message.
const RIDE_KEY_PAD_STATUS: u8 = 0x23;

const LEFT: u32 = 0x00001;
const RIGHT: u32 = 0x00004;
const SHIFT_UP_LEFT: u32 = 0x00100;
const SHIFT_DOWN_LEFT: u32 = 0x00200;
const POWER_UP_LEFT: u32 = 0x00400;
const SHIFT_UP_RIGHT: u32 = 0x01000;
const SHIFT_DOWN_RIGHT: u32 = 0x02000;
const POWER_UP_RIGHT: u32 = 0x04000;
/// Every button of both units.
const ALL_BUTTONS: u32 = 0x0FFFF;

/// A paddle pulled this far (of ±100) steers.
const STEER_THRESHOLD: u32 = 25;

pub fn zwift_ride_handshake() -> Vec<u8> {
    b"RideOn".to_vec()
}

/// One protobuf field's value, as far as the Ride's messages need it.
enum Proto<'a> {
    Varint(u64),
    Bytes(&'a [u8]),
    Fixed,
}

fn varint(bytes: &mut &[u8]) -> Option<u64> {
    let mut value = 0u64;
    for shift in (0..64).step_by(7) {
        let (&b, rest) = bytes.split_first()?;
        *bytes = rest;
        value |= ((b & 0x7f) as u64) << shift;
        if b & 0x80 == 0 {
            return Some(value);
        }
    }
    None
}

fn split<'a>(bytes: &mut &'a [u8], len: usize) -> Option<&'a [u8]> {
    if bytes.len() < len {
        return None;
    }
    let (head, rest) = bytes.split_at(len);
    *bytes = rest;
    Some(head)
}

/// A message's fields in order, or None when it is cut short or malformed.
fn proto_fields(mut bytes: &[u8]) -> Option<Vec<(u64, Proto<'_>)>> {
    let mut fields = Vec::new();
    while !bytes.is_empty() {
        let key = varint(&mut bytes)?;
        let value = match key & 7 {
            0 => Proto::Varint(varint(&mut bytes)?),
            1 => split(&mut bytes, 8).map(|_| Proto::Fixed)?,
            2 => {
                let len = varint(&mut bytes)? as usize;
                Proto::Bytes(split(&mut bytes, len)?)
            }
            5 => split(&mut bytes, 4).map(|_| Proto::Fixed)?,
            _ => return None,
        };
        fields.push((key >> 3, value));
    }
    Some(fields)
}

/// The buttons held and the analog paddles of a key-state notification; None for any other
/// message (idle, battery, replies) and for garbled ones. The button map sets a bit for each
/// button released, so `pressed` is its complement. The paddles are field 2, a group of
/// {location (0 left, 1 right), zigzag value}.
pub fn decode_zwift_ride(bytes: &[u8]) -> Option<RideControls> {
    let (&kind, message) = bytes.split_first()?;
    if kind != RIDE_KEY_PAD_STATUS {
        return None;
    }
    let mut controls = RideControls::default();
    let mut button_map = None;
    for (field, value) in proto_fields(message)? {
        match (field, value) {
            (1, Proto::Varint(map)) => button_map = Some(map as u32),
            (2, Proto::Bytes(group)) => {
                for (_, press) in proto_fields(group)? {
                    let Proto::Bytes(press) = press else { continue };
                    let (mut location, mut value) = (0, 0);
                    for (field, v) in proto_fields(press)? {
                        match (field, v) {
                            (1, Proto::Varint(v)) => location = v,
                            (2, Proto::Varint(v)) => value = ((v >> 1) as i64 ^ -((v & 1) as i64)) as i32,
                            _ => {}
                        }
                    }
                    match location {
                        0 => controls.left_paddle = value,
                        1 => controls.right_paddle = value,
                        _ => {}
                    }
                }
            }
            _ => {}
        }
    }
    controls.pressed = !button_map? & ALL_BUTTONS;
    Some(controls)
}

/// Either unit's power-up button, on the press only.
pub fn zwift_ride_autopilot_pressed(previous: u32, pressed: u32) -> bool {
    pressed & !previous & (POWER_UP_LEFT | POWER_UP_RIGHT) != 0
}

/// The gear change for newly pressed shifters: +1, -1 or 0. Gear numbers count up as the grade
/// eases, so a harder gear is -1. Through one link either unit's up shifter gears harder and its
/// down shifter easier; with a controller linked for each hand, the right gears harder and the
/// left easier, whichever of its shifters.
pub fn zwift_ride_shift(previous: u32, pressed: u32, both_controllers: bool) -> i8 {
    let new = pressed & !previous;
    let (harder, easier) = if both_controllers {
        (SHIFT_UP_RIGHT | SHIFT_DOWN_RIGHT, SHIFT_UP_LEFT | SHIFT_DOWN_LEFT)
    } else {
        (SHIFT_UP_LEFT | SHIFT_UP_RIGHT, SHIFT_DOWN_LEFT | SHIFT_DOWN_RIGHT)
    };
    (new & easier != 0) as i8 - (new & harder != 0) as i8
}

/// -1 left, +1 right, 0 straight (or both): a paddle pulled past the threshold, or the pad's
/// left or right button held.
pub fn zwift_ride_steer(controls: &RideControls) -> i8 {
    let left = controls.left_paddle.unsigned_abs() >= STEER_THRESHOLD || controls.pressed & LEFT != 0;
    let right = controls.right_paddle.unsigned_abs() >= STEER_THRESHOLD || controls.pressed & RIGHT != 0;
    right as i8 - left as i8
}

// ---------------------------------------------------------------------------------------------
// Virtual gearing: with ERG off, the gear's grade goes to the trainer as a simulation.

const GEAR_COUNT: u8 = 24;
const DEFAULT_GEAR: u8 = 10;

/// Chainring-over-cog ratios, easiest first. Gear 1 is the hardest: each gear up eases.
const RATIOS: [f64; GEAR_COUNT as usize] = [
    0.75, 0.87, 0.99, 1.11, 1.23, 1.38, 1.53, 1.68, 1.86, 2.04, 2.22, 2.40, 2.61, 2.82, 3.03, 3.24, 3.49, 3.74,
    3.99, 4.24, 4.54, 4.84, 5.14, 5.49,
];

/// The simulated grade is held to what a trainer can sensibly resist.
const MIN_GRADE: f64 = -10.0;
const MAX_GRADE: f64 = 20.0;

/// A gear outside 1..=count is taken as the nearest one.
pub fn virtual_gear_ratio(gear: u8) -> f64 {
    RATIOS[(GEAR_COUNT - gear.clamp(1, GEAR_COUNT)) as usize]
}

/// The grade that makes the trainer, at its own speed, resist as riding this gear on the flat
/// would against the default gear: the gear moves the wheel k times as fast, so rolling
/// resistance grows k-fold and air resistance k³-fold. The default gear gives 0 %.
pub fn virtual_gear_grade(gear: u8, trainer_speed_mps: f64) -> f64 {
    let v = if trainer_speed_mps > 0.0 { trainer_speed_mps } else { 0.0 };
    let k = virtual_gear_ratio(gear) / virtual_gear_ratio(DEFAULT_GEAR);
    let grade = CRR * (k - 1.0) + CW * (k.powi(3) - 1.0) * v * v / (2.0 * RIDER_KG * GRAVITY);
    (grade * 100.0).clamp(MIN_GRADE, MAX_GRADE)
}

/// The steady speed on the flat for this power, for a trainer that reports none: the root of
/// ½·Cw·v³ + Crr·m·g·v = P, by Newton's method from above.
pub fn virtual_speed_mps(power_watts: f64) -> f64 {
    if !(power_watts > 0.0 && power_watts.is_finite()) {
        return 0.0;
    }
    let rolling = CRR * RIDER_KG * GRAVITY;
    let mut v = (2.0 * power_watts / CW).cbrt();
    for _ in 0..20 {
        let f = 0.5 * CW * v.powi(3) + rolling * v - power_watts;
        v -= f / (1.5 * CW * v * v + rolling);
    }
    v
}

/// How long a dropped machine is waited for before the app gives up on it.
pub fn link_give_up_seconds() -> f64 {
    180.0
}

// ---------------------------------------------------------------------------------------------
// Discovery

/// The services the app reads, as `Guid.ToString()` writes them (BleUuid.Wanted in Bluetooth.cs,
/// the Device Information service aside).
const USABLE_SERVICES: [&str; 7] = [
    "00001826-0000-1000-8000-00805f9b34fb", // fitness machine
    "00001814-0000-1000-8000-00805f9b34fb", // running speed and cadence
    "00001818-0000-1000-8000-00805f9b34fb", // cycling power
    "00001816-0000-1000-8000-00805f9b34fb", // cycling speed and cadence
    "0000180d-0000-1000-8000-00805f9b34fb", // heart rate
    "0000fc82-0000-1000-8000-00805f9b34fb", // Zwift Ride
    "00000001-19ca-4651-86e5-fa29dcdd09d1", // Zwift controllers
];

/// A device advertising a service the app reads is listed; with "All devices" on, so is any
/// device that has told its name.
pub fn device_accepted(name: Option<&str>, advertised_services: &[String], show_all: bool) -> bool {
    (show_all && name.is_some())
        || advertised_services.iter().any(|uuid| USABLE_SERVICES.contains(&uuid.to_ascii_lowercase().as_str()))
}

/// A device name fit to share: without an owner's "Anna's " and without a trailing serial
/// ("KICKR CORE 5A3F" gives "KICKR CORE", while "Edge 1040" and "Neo 2T" stay whole).
pub fn equipment_public_name(name: &str) -> String {
    let mut name = name.trim();
    if let Some(at) = name.find("'s ") {
        name = name[at + 3..].trim_start();
    }
    if let Some(at) = name.rfind([' ', ':', '-', '_', '#']) {
        let tail = &name[at + 1..];
        let hex = tail.len() >= 4
            && tail.chars().all(|c| c.is_ascii_hexdigit())
            && tail.chars().any(|c| c.is_ascii_digit())
            && tail.chars().any(|c| c.is_ascii_alphabetic());
        let digits = tail.len() >= 5 && tail.chars().all(|c| c.is_ascii_digit());
        if hex || digits {
            name = name[..at].trim_end();
        }
    }
    name.to_string()
}

// ---------------------------------------------------------------------------------------------
// Exports

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_decode_heart_rate(bytes: RustBuffer, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&decode_heart_rate(&lift::<Vec<u8>>(bytes))?)))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_decode_cycling_power(bytes: RustBuffer, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&decode_cycling_power(&lift::<Vec<u8>>(bytes))?)))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_decode_cycling_cadence(bytes: RustBuffer, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&decode_cycling_cadence(&lift::<Vec<u8>>(bytes))?)))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_decode_running_speed_cadence(bytes: RustBuffer, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&decode_running_speed_cadence(&lift::<Vec<u8>>(bytes))?)))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_decode_indoor_bike_data(bytes: RustBuffer, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&decode_indoor_bike_data(&lift::<Vec<u8>>(bytes))?)))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_decode_treadmill_data(bytes: RustBuffer, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&decode_treadmill_data(&lift::<Vec<u8>>(bytes))?)))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_decode_control_response(bytes: RustBuffer, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&decode_control_response(&lift::<Vec<u8>>(bytes)))))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_encode_request_control(status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&encode_request_control())))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_encode_set_target_power(watts: i32, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&encode_set_target_power(watts))))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_encode_set_simulation(grade_percent: f64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&encode_set_simulation(grade_percent))))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_encode_stop(status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&encode_stop())))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_zwift_ride_handshake(status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&zwift_ride_handshake())))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_decode_zwift_ride(bytes: RustBuffer, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&decode_zwift_ride(&lift::<Vec<u8>>(bytes)))))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_zwift_ride_autopilot_pressed(previous: u32, pressed: u32, status: &mut RustCallStatus) -> i8 {
    call(status, || Ok(zwift_ride_autopilot_pressed(previous, pressed) as i8))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_zwift_ride_shift(previous: u32, pressed: u32, both_controllers: i8, status: &mut RustCallStatus) -> i8 {
    call(status, || Ok(zwift_ride_shift(previous, pressed, both_controllers != 0)))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_zwift_ride_steer(controls: RustBuffer, status: &mut RustCallStatus) -> i8 {
    call(status, || Ok(zwift_ride_steer(&lift(controls))))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_virtual_gear_count(status: &mut RustCallStatus) -> u8 {
    call(status, || Ok(GEAR_COUNT))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_virtual_gear_default(status: &mut RustCallStatus) -> u8 {
    call(status, || Ok(DEFAULT_GEAR))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_virtual_gear_ratio(gear: u8, status: &mut RustCallStatus) -> f64 {
    call(status, || Ok(virtual_gear_ratio(gear)))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_virtual_gear_grade(gear: u8, trainer_speed_mps: f64, status: &mut RustCallStatus) -> f64 {
    call(status, || Ok(virtual_gear_grade(gear, trainer_speed_mps)))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_virtual_speed_mps(power_watts: f64, status: &mut RustCallStatus) -> f64 {
    call(status, || Ok(virtual_speed_mps(power_watts)))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_link_give_up_seconds(status: &mut RustCallStatus) -> f64 {
    call(status, || Ok(link_give_up_seconds()))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_device_accepted(
    name: RustBuffer,
    advertised_services: RustBuffer,
    show_all: i8,
    status: &mut RustCallStatus,
) -> i8 {
    call(status, || {
        let name: Option<String> = lift(name);
        let services: Vec<String> = lift(advertised_services);
        Ok(device_accepted(name.as_deref(), &services, show_all != 0) as i8)
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_equipment_public_name(name: RustBuffer, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower_str(equipment_public_name(&lift_str(name)))))
}
