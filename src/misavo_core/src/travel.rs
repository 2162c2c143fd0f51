//! Distance: the workout's metres from the machine's own count or from speed (DistanceTracker),
//! and the metres the Landscape panel walks (LandscapeTravel).

use crate::*;

record!(DistanceReading { meters: f64, from_machine: bool });
record!(TravelInput { now: f64, distance_meters: Option<f64>, speed_mps: Option<f64>, power_watts: Option<f64> });
record!(Travel { meters: f64, speed_mps: f64 });

/// The longest gap between readings that speed is carried across; a longer silence was a pause,
/// and only this much of it counts.
const MAX_GAP_SECONDS: f64 = 5.0;

fn gap(last: Option<f64>, now: f64) -> f64 {
    last.map_or(0.0, |last| (now - last).clamp(0.0, MAX_GAP_SECONDS))
}

// ---------------------------------------------------------------------------------------------
// DistanceTracker

#[derive(Default)]
struct Tracked {
    meters: f64,
    /// The machine's last count, which the next one is measured from; None until a count
    /// comes, and after a lost link or a new workout.
    machine: Option<f64>,
    last_now: Option<f64>,
}

/// Counts from zero at each workout's start and end. The machine's own count is followed by its
/// changes, so a machine that restarts its count (or a reconnect) loses nothing; where it has
/// none, speed is carried over the time between readings.
pub struct DistanceTracker {
    state: Mutex<Tracked>,
}

impl DistanceTracker {
    fn track(&self, now: f64, speed_mps: f64, machine_meters: Option<f64>) -> DistanceReading {
        let mut t = self.state.lock().unwrap();
        match machine_meters {
            Some(m) => {
                // A count that went down is a machine that started again: the next step is from it.
                if let Some(last) = t.machine.filter(|last| m >= *last) {
                    t.meters += m - last;
                }
                t.machine = Some(m);
            }
            // A machine that counts may split its data over packets: one without the count
            // leaves the count to the next one.
            None if t.machine.is_some() => {}
            None => t.meters += speed_mps.max(0.0) * gap(t.last_now, now),
        }
        t.last_now = Some(now);
        DistanceReading { meters: t.meters, from_machine: t.machine.is_some() }
    }

    fn restart(&self) {
        *self.state.lock().unwrap() = Tracked::default();
    }

    /// During a workout the metres so far survive and counting resumes from the next reading;
    /// outside one, the count starts again from zero.
    fn link_lost(&self, workout_active: bool) -> f64 {
        let mut t = self.state.lock().unwrap();
        t.machine = None;
        t.last_now = None;
        if !workout_active {
            t.meters = 0.0;
        }
        t.meters
    }
}

object!(DistanceTracker, uniffi_misavo_fn_clone_distancetracker, uniffi_misavo_fn_free_distancetracker);

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_constructor_distancetracker_new(status: &mut RustCallStatus) -> u64 {
    call(status, || Ok(new_handle(DistanceTracker { state: Mutex::new(Tracked::default()) })))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_distancetracker_start_workout(handle: u64, status: &mut RustCallStatus) {
    call(status, || {
        unsafe { take::<DistanceTracker>(handle) }.restart();
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_distancetracker_end_workout(handle: u64, status: &mut RustCallStatus) {
    call(status, || {
        unsafe { take::<DistanceTracker>(handle) }.restart();
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_distancetracker_track(
    handle: u64,
    now: f64,
    speed_mps: f64,
    machine_meters: RustBuffer,
    status: &mut RustCallStatus,
) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<DistanceTracker>(handle) };
        Ok(lower(&this.track(now, speed_mps, lift(machine_meters))))
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_distancetracker_link_lost(handle: u64, workout_active: i8, status: &mut RustCallStatus) -> f64 {
    call(status, || {
        let this = unsafe { take::<DistanceTracker>(handle) };
        Ok(this.link_lost(workout_active != 0))
    })
}

// ---------------------------------------------------------------------------------------------
// LandscapeTravel

#[derive(Default)]
struct Walked {
    meters: f64,
    distance: Option<f64>,
    last_now: Option<f64>,
}

/// Metres from reset: a distance's changes where there is one, else speed, else power as the
/// speed it would ride on the flat, each over the time since the last update.
pub struct LandscapeTravel {
    state: Mutex<Walked>,
}

impl LandscapeTravel {
    fn update(&self, input: TravelInput) -> Travel {
        let mut w = self.state.lock().unwrap();
        let dt = gap(w.last_now, input.now);
        let speed = input
            .speed_mps
            .or(input.power_watts.map(protocols::virtual_speed_mps))
            .unwrap_or(0.0)
            .max(0.0);
        match input.distance_meters {
            Some(d) => {
                // A distance that went down started again (a new workout): the walk goes on from it.
                if let Some(last) = w.distance.filter(|last| d >= *last) {
                    w.meters += d - last;
                }
            }
            None => w.meters += speed * dt,
        }
        w.distance = input.distance_meters;
        w.last_now = Some(input.now);
        Travel { meters: w.meters, speed_mps: speed }
    }
}

object!(LandscapeTravel, uniffi_misavo_fn_clone_landscapetravel, uniffi_misavo_fn_free_landscapetravel);

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_constructor_landscapetravel_new(status: &mut RustCallStatus) -> u64 {
    call(status, || Ok(new_handle(LandscapeTravel { state: Mutex::new(Walked::default()) })))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_landscapetravel_reset(handle: u64, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<LandscapeTravel>(handle) };
        *this.state.lock().unwrap() = Walked::default();
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_landscapetravel_update(handle: u64, input: RustBuffer, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<LandscapeTravel>(handle) };
        Ok(lower(&this.update(lift(input))))
    })
}
