//! EquipmentLog: the machines met over the session (their names, identity and services), the
//! roles they played and how they held up in each workout, the devices of the latest workout,
//! and the report the user may share about them. The report says which devices a workout used,
//! their make, model and firmware, how they held up and the user's verdict: no workout data.

use crate::json::quote;
use crate::protocols::equipment_public_name;
use crate::recording::WorkoutMode;
use crate::*;
use std::sync::Mutex;

wire_enum!(EquipmentRole { Power, Cadence, Speed, Incline, Distance, HeartRate, Footpod, Erg, Gearing, Controls });
wire_enum!(DeviceInfoField { Manufacturer, Model, Firmware, Hardware, Software });

record!(EquipmentDevice {
    id: String,
    name: String,
    manufacturer: Option<String>,
    model: Option<String>,
    firmware: Option<String>,
    hardware: Option<String>,
    software: Option<String>,
    roles: Vec<EquipmentRole>,
});
record!(EquipmentVerdict { id: String, worked: Option<bool>, note: String });
record!(EquipmentContext { app_version: String, os: String, bluetooth_adapter: Option<String> });

/// The longest note a report carries, as the push popover's field allows.
const NOTE_CHARS: usize = 200;

/// A machine as met over the session.
#[derive(Default)]
struct Device {
    id: String,
    name: String,
    /// By DeviceInfoField, in its order.
    info: [Option<String>; 5],
    services: Vec<String>,
    roles: Vec<EquipmentRole>,
    /// Connecting or connected.
    linked: bool,
}

/// A machine in one workout.
struct WorkoutDevice {
    id: String,
    roles: Vec<EquipmentRole>,
    drops: u32,
    connect_failures: u32,
    control_rejections: u32,
}

struct Workout {
    id: String,
    mode: WorkoutMode,
    started_at: f64,
    ended_at: Option<f64>,
    /// In the order they joined: linked at the start, or linked, failed or used during it.
    devices: Vec<WorkoutDevice>,
}

#[derive(Default)]
struct State {
    devices: Vec<Device>,
    /// The running or the latest workout.
    workout: Option<Workout>,
    /// The latest time given, for a workout that hasn't ended.
    last_now: f64,
}

impl State {
    fn device(&mut self, id: &str) -> &mut Device {
        match self.devices.iter().position(|d| d.id == id) {
            Some(at) => &mut self.devices[at],
            None => {
                self.devices.push(Device { id: id.to_string(), ..Default::default() });
                self.devices.last_mut().unwrap()
            }
        }
    }

    /// The machine's entry in the running workout, joining it; None outside a workout.
    fn in_workout(&mut self, id: &str) -> Option<&mut WorkoutDevice> {
        let workout = self.workout.as_mut().filter(|w| w.ended_at.is_none())?;
        let at = match workout.devices.iter().position(|d| d.id == id) {
            Some(at) => at,
            None => {
                workout.devices.push(WorkoutDevice::new(id));
                workout.devices.len() - 1
            }
        };
        Some(&mut workout.devices[at])
    }

    fn linking(&mut self, id: &str, name: Option<String>, now: f64) {
        self.last_now = now;
        let device = self.device(id);
        if let Some(name) = name.filter(|n| !n.trim().is_empty()) {
            device.name = name;
        }
        device.linked = true;
        self.in_workout(id);
    }

    fn played(&mut self, id: &str, role: EquipmentRole, now: f64) {
        self.last_now = now;
        add_role(&mut self.device(id).roles, role);
        if let Some(entry) = self.in_workout(id) {
            add_role(&mut entry.roles, role);
        }
    }
}

impl WorkoutDevice {
    fn new(id: &str) -> Self {
        WorkoutDevice { id: id.to_string(), roles: Vec::new(), drops: 0, connect_failures: 0, control_rejections: 0 }
    }
}

/// Roles are kept once each, in the enum's order.
fn add_role(roles: &mut Vec<EquipmentRole>, role: EquipmentRole) {
    if !roles.contains(&role) {
        roles.push(role);
        roles.sort_by_key(|r| *r as i32);
    }
}

/// As the push popover shows them.
fn role_text(role: EquipmentRole) -> &'static str {
    match role {
        EquipmentRole::Power => "power",
        EquipmentRole::Cadence => "cadence",
        EquipmentRole::Speed => "speed",
        EquipmentRole::Incline => "incline",
        EquipmentRole::Distance => "distance",
        EquipmentRole::HeartRate => "heart rate",
        EquipmentRole::Footpod => "footpod",
        EquipmentRole::Erg => "ERG",
        EquipmentRole::Gearing => "gearing",
        EquipmentRole::Controls => "controls",
    }
}

/// As the session log names a workout.
fn mode_text(mode: WorkoutMode) -> &'static str {
    match mode {
        WorkoutMode::Running => "run",
        WorkoutMode::Biking => "ride",
        WorkoutMode::MockSwim => "mock swim",
    }
}

fn json_or_null(value: &Option<String>) -> String {
    value.as_deref().map(quote).unwrap_or_else(|| "null".to_string())
}

#[derive(Default)]
pub struct EquipmentLog {
    state: Mutex<State>,
}

impl EquipmentLog {
    pub fn connecting(&self, id: String, name: Option<String>, now: f64) {
        self.state.lock().unwrap().linking(&id, name, now);
    }

    pub fn connected(&self, id: String, name: Option<String>, now: f64) {
        self.state.lock().unwrap().linking(&id, name, now);
    }

    pub fn services(&self, id: String, uuids: Vec<String>) {
        self.state.lock().unwrap().device(&id).services = uuids;
    }

    /// A Device Information string, trimmed of padding; an empty one is no value.
    pub fn device_info(&self, id: String, field: DeviceInfoField, value: Vec<u8>) {
        let text = String::from_utf8_lossy(&value).trim_matches(|c: char| c == '\0' || c.is_whitespace()).to_string();
        self.state.lock().unwrap().device(&id).info[field as usize - 1] = (!text.is_empty()).then_some(text);
    }

    pub fn connect_failed(&self, id: String) {
        let mut state = self.state.lock().unwrap();
        state.device(&id).linked = false;
        if let Some(entry) = state.in_workout(&id) {
            entry.connect_failures += 1;
        }
    }

    /// Any link removed; `dropped` tells a lost link from a deliberate disconnect.
    pub fn disconnected(&self, id: String, dropped: bool, now: f64) {
        let mut state = self.state.lock().unwrap();
        state.last_now = now;
        state.device(&id).linked = false;
        if dropped {
            if let Some(entry) = state.in_workout(&id) {
                entry.drops += 1;
            }
        }
    }

    /// Called for every packet that gave a value.
    pub fn reading(&self, id: String, role: EquipmentRole, now: f64) {
        self.state.lock().unwrap().played(&id, role, now);
    }

    /// A command written to the trainer: it plays ERG or gearing.
    pub fn control_sent(&self, id: String, role: EquipmentRole, now: f64) {
        self.state.lock().unwrap().played(&id, role, now);
    }

    pub fn control_response(&self, id: String, accepted: bool, now: f64) {
        let mut state = self.state.lock().unwrap();
        state.last_now = now;
        if !accepted {
            if let Some(entry) = state.in_workout(&id) {
                entry.control_rejections += 1;
            }
        }
    }

    /// A new workout, joined by every machine linked now.
    pub fn start_workout(&self, workout_id: String, mode: WorkoutMode, now: f64) {
        let mut state = self.state.lock().unwrap();
        state.last_now = now;
        let devices = state.devices.iter().filter(|d| d.linked).map(|d| WorkoutDevice::new(&d.id)).collect();
        state.workout = Some(Workout { id: workout_id, mode, started_at: now, ended_at: None, devices });
    }

    pub fn end_workout(&self, now: f64) {
        let mut state = self.state.lock().unwrap();
        state.last_now = now;
        if let Some(workout) = state.workout.as_mut().filter(|w| w.ended_at.is_none()) {
            workout.ended_at = Some(now);
        }
    }

    /// What the session knows of the machine, with every role it played; None if never met.
    pub fn device(&self, id: String) -> Option<EquipmentDevice> {
        let state = self.state.lock().unwrap();
        let device = state.devices.iter().find(|d| d.id == id)?;
        Some(Self::describe(device, device.roles.clone()))
    }

    /// The latest workout's machines, with the roles they played in it; still there once it
    /// has ended, until the next one starts.
    pub fn workout_devices(&self) -> Vec<EquipmentDevice> {
        let state = self.state.lock().unwrap();
        let Some(workout) = &state.workout else { return Vec::new() };
        workout
            .devices
            .iter()
            .filter_map(|entry| {
                let device = state.devices.iter().find(|d| d.id == entry.id)?;
                Some(Self::describe(device, entry.roles.clone()))
            })
            .collect()
    }

    /// The latest workout's equipment report, with the user's verdicts (verdicts for other
    /// devices are left out); None when no workout has had a device.
    pub fn report_json(&self, verdicts: Vec<EquipmentVerdict>, context: EquipmentContext) -> Option<String> {
        let state = self.state.lock().unwrap();
        let workout = state.workout.as_ref().filter(|w| !w.devices.is_empty())?;
        let seconds = (workout.ended_at.unwrap_or(state.last_now) - workout.started_at).max(0.0);
        let devices: Vec<String> = workout
            .devices
            .iter()
            .filter_map(|entry| {
                let device = state.devices.iter().find(|d| d.id == entry.id)?;
                let verdict = verdicts.iter().find(|v| v.id == entry.id);
                let worked = match verdict.and_then(|v| v.worked) {
                    Some(worked) => worked.to_string(),
                    None => "null".to_string(),
                };
                let note: String = verdict.map(|v| v.note.trim().chars().take(NOTE_CHARS).collect()).unwrap_or_default();
                let roles: Vec<String> = entry.roles.iter().map(|r| quote(role_text(*r))).collect();
                let services: Vec<String> = device.services.iter().map(|s| quote(s)).collect();
                let [manufacturer, model, firmware, hardware, software] = &device.info;
                Some(format!(
                    "{{\"name\":{},\"manufacturer\":{},\"model\":{},\"firmware\":{},\"hardware\":{},\"software\":{},\
                     \"services\":[{}],\"roles\":[{}],\"drops\":{},\"connectFailures\":{},\"controlRejections\":{},\
                     \"worked\":{},\"note\":{}}}",
                    quote(&equipment_public_name(&device.name)),
                    json_or_null(manufacturer),
                    json_or_null(model),
                    json_or_null(firmware),
                    json_or_null(hardware),
                    json_or_null(software),
                    services.join(","),
                    roles.join(","),
                    entry.drops,
                    entry.connect_failures,
                    entry.control_rejections,
                    worked,
                    quote(&note),
                ))
            })
            .collect();
        Some(format!(
            "{{\"workoutId\":{},\"workoutKind\":{},\"workoutSeconds\":{:.0},\"appVersion\":{},\"os\":{},\
             \"bluetoothAdapter\":{},\"devices\":[{}]}}",
            quote(&workout.id),
            quote(mode_text(workout.mode)),
            seconds,
            quote(&context.app_version),
            quote(&context.os),
            json_or_null(&context.bluetooth_adapter),
            devices.join(","),
        ))
    }

    fn describe(device: &Device, roles: Vec<EquipmentRole>) -> EquipmentDevice {
        let [manufacturer, model, firmware, hardware, software] = device.info.clone();
        EquipmentDevice {
            id: device.id.clone(),
            name: device.name.clone(),
            manufacturer,
            model,
            firmware,
            hardware,
            software,
            roles,
        }
    }
}

// ---------------------------------------------------------------------------------------------
// Exports

object!(EquipmentLog, uniffi_misavo_fn_clone_equipmentlog, uniffi_misavo_fn_free_equipmentlog);

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_constructor_equipmentlog_new(status: &mut RustCallStatus) -> u64 {
    call(status, || Ok(new_handle(EquipmentLog::default())))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_equipmentlog_connecting(handle: u64, id: RustBuffer, name: RustBuffer, now: f64, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<EquipmentLog>(handle) };
        this.connecting(lift_str(id), lift(name), now);
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_equipmentlog_connected(handle: u64, id: RustBuffer, name: RustBuffer, now: f64, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<EquipmentLog>(handle) };
        this.connected(lift_str(id), lift(name), now);
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_equipmentlog_services(handle: u64, id: RustBuffer, uuids: RustBuffer, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<EquipmentLog>(handle) };
        this.services(lift_str(id), lift(uuids));
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_equipmentlog_device_info(
    handle: u64,
    id: RustBuffer,
    field: RustBuffer,
    value: RustBuffer,
    status: &mut RustCallStatus,
) {
    call(status, || {
        let this = unsafe { take::<EquipmentLog>(handle) };
        this.device_info(lift_str(id), lift(field), lift(value));
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_equipmentlog_connect_failed(handle: u64, id: RustBuffer, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<EquipmentLog>(handle) };
        this.connect_failed(lift_str(id));
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_equipmentlog_disconnected(handle: u64, id: RustBuffer, dropped: i8, now: f64, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<EquipmentLog>(handle) };
        this.disconnected(lift_str(id), dropped != 0, now);
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_equipmentlog_reading(handle: u64, id: RustBuffer, role: RustBuffer, now: f64, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<EquipmentLog>(handle) };
        this.reading(lift_str(id), lift(role), now);
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_equipmentlog_control_sent(handle: u64, id: RustBuffer, role: RustBuffer, now: f64, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<EquipmentLog>(handle) };
        this.control_sent(lift_str(id), lift(role), now);
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_equipmentlog_control_response(handle: u64, id: RustBuffer, accepted: i8, now: f64, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<EquipmentLog>(handle) };
        this.control_response(lift_str(id), accepted != 0, now);
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_equipmentlog_start_workout(
    handle: u64,
    workout_id: RustBuffer,
    mode: RustBuffer,
    now: f64,
    status: &mut RustCallStatus,
) {
    call(status, || {
        let this = unsafe { take::<EquipmentLog>(handle) };
        this.start_workout(lift_str(workout_id), lift(mode), now);
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_equipmentlog_end_workout(handle: u64, now: f64, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<EquipmentLog>(handle) };
        this.end_workout(now);
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_equipmentlog_device(handle: u64, id: RustBuffer, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<EquipmentLog>(handle) };
        Ok(lower(&this.device(lift_str(id))))
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_equipmentlog_workout_devices(handle: u64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<EquipmentLog>(handle) };
        Ok(lower(&this.workout_devices()))
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_equipmentlog_report_json(
    handle: u64,
    verdicts: RustBuffer,
    context: RustBuffer,
    status: &mut RustCallStatus,
) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<EquipmentLog>(handle) };
        Ok(lower(&this.report_json(lift(verdicts), lift(context))))
    })
}
