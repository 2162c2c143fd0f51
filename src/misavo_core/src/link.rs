//! LinkSupervisor: whether a lost machine is reconnected, how long to wait between attempts, when
//! to give up on it, whether a workout ends with a loss, and whether a manual ERG target resumes
//! once the trainer is back.

use crate::protocols::link_give_up_seconds;
use crate::*;
use std::collections::BTreeMap;
use std::sync::Mutex;

/// The wait after a failed reconnect doubles from this, up to the longest.
const FIRST_RETRY_SECONDS: f64 = 2.0;
const LONGEST_RETRY_SECONDS: f64 = 30.0;

/// A dropped machine being waited for.
struct Wait {
    lost_at: f64,
    attempts: i32,
}

#[derive(Default)]
struct State {
    /// By id, exactly as the app passed it.
    waiting: BTreeMap<String, Wait>,
    /// As the app last reported it with a loss.
    workout_active: bool,
    resume_manual_erg: bool,
}

#[derive(Default)]
pub struct LinkSupervisor {
    state: Mutex<State>,
}

impl LinkSupervisor {
    /// A drop is reconnected, and waited for from its first loss; a deliberate disconnect (or a
    /// given-up one) ends the wait.
    pub fn link_lost(&self, id: String, dropped: bool, workout_active: bool, now: f64) -> bool {
        let mut state = self.state.lock().unwrap();
        state.workout_active = workout_active;
        if dropped {
            state.waiting.entry(id).or_insert(Wait { lost_at: now, attempts: 0 });
        } else {
            state.waiting.remove(&id);
        }
        dropped
    }

    /// How long the machine was gone, when it was being waited for.
    pub fn link_up(&self, id: String, now: f64) -> Option<f64> {
        let wait = self.state.lock().unwrap().waiting.remove(&id)?;
        Some((now - wait.lost_at).max(0.0))
    }

    /// The wait in seconds before the next attempt, or None: not waited for, or given up.
    pub fn connect_failed(&self, id: String, now: f64) -> Option<f64> {
        let give_up = link_give_up_seconds();
        let mut state = self.state.lock().unwrap();
        let wait = state.waiting.get_mut(&id)?;
        let waited = now - wait.lost_at;
        if waited >= give_up {
            state.waiting.remove(&id);
            drop(state);
            log(LogLevel::Info, "link", &format!("{id}: giving up after {waited:.0} s"));
            return None;
        }
        let delay = (FIRST_RETRY_SECONDS * 2f64.powi(wait.attempts)).min(LONGEST_RETRY_SECONDS).min(give_up - waited);
        wait.attempts += 1;
        drop(state);
        log(LogLevel::Info, "link", &format!("{id}: retrying in {delay:.0} s"));
        Some(delay)
    }

    pub fn is_waiting(&self, id: String) -> bool {
        self.state.lock().unwrap().waiting.contains_key(&id)
    }

    /// The user let the machine go: no more attempts.
    pub fn cancel(&self, id: String) {
        self.state.lock().unwrap().waiting.remove(&id);
    }

    /// The machines waited for the whole give-up time, each given once and no longer waited for.
    pub fn expired(&self, now: f64) -> Vec<String> {
        let give_up = link_give_up_seconds();
        let mut expired = Vec::new();
        self.state.lock().unwrap().waiting.retain(|id, wait| {
            let keep = now - wait.lost_at < give_up;
            if !keep {
                expired.push(id.clone());
            }
            keep
        });
        expired
    }

    /// A manual ERG target resumes only when the trainer dropped during a workout with ERG on
    /// and no plan driving it.
    pub fn trainer_lost(&self, dropped: bool, workout_active: bool, erg_engaged: bool, plan_running: bool) {
        self.state.lock().unwrap().resume_manual_erg = dropped && workout_active && erg_engaged && !plan_running;
    }

    /// Reading it also clears it.
    pub fn take_resume_manual_erg(&self) -> bool {
        std::mem::take(&mut self.state.lock().unwrap().resume_manual_erg)
    }

    /// A workout ends with its last machine, but not while a dropped one may still come back.
    pub fn workout_should_end(&self, live_links: u32) -> bool {
        let state = self.state.lock().unwrap();
        state.workout_active && live_links == 0 && state.waiting.is_empty()
    }

    pub fn workout_stopped(&self) {
        let mut state = self.state.lock().unwrap();
        state.workout_active = false;
        state.resume_manual_erg = false;
    }
}

// ---------------------------------------------------------------------------------------------
// Exports

object!(LinkSupervisor, uniffi_misavo_fn_clone_linksupervisor, uniffi_misavo_fn_free_linksupervisor);

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_constructor_linksupervisor_new(status: &mut RustCallStatus) -> u64 {
    call(status, || Ok(new_handle(LinkSupervisor::default())))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_linksupervisor_link_lost(
    handle: u64,
    id: RustBuffer,
    dropped: i8,
    workout_active: i8,
    now: f64,
    status: &mut RustCallStatus,
) -> i8 {
    call(status, || {
        let this = unsafe { take::<LinkSupervisor>(handle) };
        Ok(this.link_lost(lift_str(id), dropped != 0, workout_active != 0, now) as i8)
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_linksupervisor_link_up(handle: u64, id: RustBuffer, now: f64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<LinkSupervisor>(handle) };
        Ok(lower(&this.link_up(lift_str(id), now)))
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_linksupervisor_connect_failed(handle: u64, id: RustBuffer, now: f64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<LinkSupervisor>(handle) };
        Ok(lower(&this.connect_failed(lift_str(id), now)))
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_linksupervisor_is_waiting(handle: u64, id: RustBuffer, status: &mut RustCallStatus) -> i8 {
    call(status, || {
        let this = unsafe { take::<LinkSupervisor>(handle) };
        Ok(this.is_waiting(lift_str(id)) as i8)
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_linksupervisor_cancel(handle: u64, id: RustBuffer, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<LinkSupervisor>(handle) };
        this.cancel(lift_str(id));
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_linksupervisor_expired(handle: u64, now: f64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<LinkSupervisor>(handle) };
        Ok(lower(&this.expired(now)))
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_linksupervisor_trainer_lost(
    handle: u64,
    dropped: i8,
    workout_active: i8,
    erg_engaged: i8,
    plan_running: i8,
    status: &mut RustCallStatus,
) {
    call(status, || {
        let this = unsafe { take::<LinkSupervisor>(handle) };
        this.trainer_lost(dropped != 0, workout_active != 0, erg_engaged != 0, plan_running != 0);
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_linksupervisor_take_resume_manual_erg(handle: u64, status: &mut RustCallStatus) -> i8 {
    call(status, || {
        let this = unsafe { take::<LinkSupervisor>(handle) };
        Ok(this.take_resume_manual_erg() as i8)
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_linksupervisor_workout_should_end(handle: u64, live_links: u32, status: &mut RustCallStatus) -> i8 {
    call(status, || {
        let this = unsafe { take::<LinkSupervisor>(handle) };
        Ok(this.workout_should_end(live_links) as i8)
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_linksupervisor_workout_stopped(handle: u64, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<LinkSupervisor>(handle) };
        this.workout_stopped();
        Ok(())
    })
}
