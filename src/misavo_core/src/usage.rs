//! The opt-in usage counts: what the app saves to usage-pending.json, merges back at the next
//! start and sends to api/usage. Counts only, and no text beyond where a problem happened and a
//! push's result code.
//!
//! Called from any thread, from inside the core's own log callback too (a warning becomes a
//! problem count), so nothing here logs: a log line while the lock is held would come straight
//! back into it.

use crate::json::{self, Value};
use crate::recording::WorkoutMode;
use crate::*;
use std::collections::BTreeMap;

record!(UsageContext { install_id: String, app_version: String, os: String, cpu: String });
wire_enum!(UsageOutcome { Pushed, Trashed, Unpushed });
wire_enum!(UsagePanel { Landscape, Territory, WebPage, Whiteboard, Countdown, Stopwatch, Other });

impl UsagePanel {
    fn key(self) -> &'static str {
        match self {
            UsagePanel::Landscape => "landscape",
            UsagePanel::Territory => "territory",
            UsagePanel::WebPage => "webPage",
            UsagePanel::Whiteboard => "whiteboard",
            UsagePanel::Countdown => "countdown",
            UsagePanel::Stopwatch => "stopwatch",
            UsagePanel::Other => "other",
        }
    }
}

impl UsageOutcome {
    fn key(self) -> &'static str {
        match self {
            UsageOutcome::Pushed => "pushed",
            UsageOutcome::Trashed => "trashed",
            UsageOutcome::Unpushed => "unpushed",
        }
    }
}

/// One workout, from its end; what it used is gathered from its start.
#[derive(Clone, Default)]
struct Workout {
    mode: String,
    plan: bool,
    step_chime: bool,
    seconds: f64,
    erg: bool,
    gearing: bool,
    overlay: bool,
    outcome: Option<String>,
}

/// What is pending; merging adds another one's counts to these.
#[derive(Default)]
struct Pending {
    launches: u64,
    /// (from, to, ok) to how many times.
    updates: BTreeMap<(String, String, bool), u64>,
    onboarding: Option<(String, bool)>,
    overlay_on: u64,
    panel_seconds: BTreeMap<String, f64>,
    /// Where to (errors, warnings).
    problems: BTreeMap<String, (u64, u64)>,
    /// Result code to (count, ok, seconds summed over the timed ones).
    pushes: BTreeMap<String, (u64, u64, f64)>,
    /// Minutes, frames, over 20 ms, over 33 ms.
    landscape: [u64; 4],
    workouts: Vec<Workout>,
}

#[derive(Default)]
struct Usage {
    pending: Pending,
    /// The workout running now: not pending until it ends, and kept through a clear.
    current: Option<Workout>,
}

pub struct UsageLog {
    state: Mutex<Usage>,
}

impl Pending {
    fn is_empty(&self) -> bool {
        self.launches == 0
            && self.updates.is_empty()
            && self.onboarding.is_none()
            && self.overlay_on == 0
            && self.panel_seconds.is_empty()
            && self.problems.is_empty()
            && self.pushes.is_empty()
            && self.landscape[0] == 0
            && self.workouts.is_empty()
    }

    fn json(&self, context: &UsageContext) -> String {
        let q = |s: &str| json::quote(s);
        let updates: Vec<String> = self
            .updates
            .iter()
            .map(|((from, to, ok), count)| format!("{{\"from\":{},\"to\":{},\"ok\":{ok},\"count\":{count}}}", q(from), q(to)))
            .collect();
        let onboarding = match &self.onboarding {
            Some((furthest, finished)) => format!("{{\"furthest\":{},\"finished\":{finished}}}", q(furthest)),
            None => "null".into(),
        };
        let panels: Vec<String> = self.panel_seconds.iter().map(|(panel, seconds)| format!("{}:{seconds}", q(panel))).collect();
        let problems: Vec<String> = self
            .problems
            .iter()
            .map(|(target, (errors, warnings))| format!("{}:{{\"errors\":{errors},\"warnings\":{warnings}}}", q(target)))
            .collect();
        let pushes: Vec<String> = self
            .pushes
            .iter()
            .map(|(code, (count, ok, seconds))| format!("{}:{{\"count\":{count},\"ok\":{ok},\"seconds\":{seconds}}}", q(code)))
            .collect();
        let [minutes, frames, over20, over33] = self.landscape;
        let workouts: Vec<String> = self
            .workouts
            .iter()
            .map(|w| {
                format!(
                    "{{\"mode\":{},\"plan\":{},\"stepChime\":{},\"seconds\":{},\"erg\":{},\"gearing\":{},\"overlay\":{},\"outcome\":{}}}",
                    q(&w.mode),
                    w.plan,
                    w.step_chime,
                    w.seconds,
                    w.erg,
                    w.gearing,
                    w.overlay,
                    w.outcome.as_deref().map_or("null".into(), q),
                )
            })
            .collect();
        format!(
            "{{\"installId\":{},\"appVersion\":{},\"os\":{},\"cpu\":{},\"launches\":{},\"updates\":[{}],\"onboarding\":{},\
             \"overlayOn\":{},\"panelSeconds\":{{{}}},\"problems\":{{{}}},\"pushes\":{{{}}},\
             \"landscape\":{{\"minutes\":{minutes},\"frames\":{frames},\"over20ms\":{over20},\"over33ms\":{over33}}},\"workouts\":[{}]}}",
            q(&context.install_id),
            q(&context.app_version),
            q(&context.os),
            q(&context.cpu),
            self.launches,
            updates.join(","),
            onboarding,
            self.overlay_on,
            panels.join(","),
            problems.join(","),
            pushes.join(","),
            workouts.join(","),
        )
    }

    /// Adds what an earlier pending_json holds; the context in it is dropped, as the one at send
    /// time replaces it. The onboarding recorded since stays over the merged one.
    fn merge(&mut self, v: &Value) {
        let count = |v: Option<&Value>| v.and_then(Value::as_f64).unwrap_or(0.0) as u64;
        let text = |v: Option<&Value>| v.and_then(Value::as_str).unwrap_or("").to_string();
        let flag = |v: Option<&Value>| v.and_then(Value::as_bool).unwrap_or(false);
        let entries = |key: &str| match v.get(key) {
            Some(Value::Object(map)) => map.clone(),
            _ => BTreeMap::new(),
        };

        self.launches += count(v.get("launches"));
        for u in v.get("updates").and_then(Value::as_array).into_iter().flatten() {
            *self.updates.entry((text(u.get("from")), text(u.get("to")), flag(u.get("ok")))).or_default() += count(u.get("count"));
        }
        if self.onboarding.is_none() {
            if let Some(o) = v.get("onboarding").filter(|o| **o != Value::Null) {
                self.onboarding = Some((text(o.get("furthest")), flag(o.get("finished"))));
            }
        }
        self.overlay_on += count(v.get("overlayOn"));
        for (panel, seconds) in entries("panelSeconds") {
            *self.panel_seconds.entry(panel).or_default() += seconds.as_f64().unwrap_or(0.0);
        }
        for (target, p) in entries("problems") {
            let sum = self.problems.entry(target).or_default();
            sum.0 += count(p.get("errors"));
            sum.1 += count(p.get("warnings"));
        }
        for (code, p) in entries("pushes") {
            let sum = self.pushes.entry(code).or_default();
            sum.0 += count(p.get("count"));
            sum.1 += count(p.get("ok"));
            sum.2 += p.get("seconds").and_then(Value::as_f64).unwrap_or(0.0);
        }
        if let Some(l) = v.get("landscape") {
            for (sum, key) in self.landscape.iter_mut().zip(["minutes", "frames", "over20ms", "over33ms"]) {
                *sum += count(l.get(key));
            }
        }
        // The merged workouts came before any recorded since this start.
        let earlier = v.get("workouts").and_then(Value::as_array).into_iter().flatten().map(|w| Workout {
            mode: text(w.get("mode")),
            plan: flag(w.get("plan")),
            step_chime: flag(w.get("stepChime")),
            seconds: w.get("seconds").and_then(Value::as_f64).unwrap_or(0.0),
            erg: flag(w.get("erg")),
            gearing: flag(w.get("gearing")),
            overlay: flag(w.get("overlay")),
            outcome: w.get("outcome").and_then(Value::as_str).map(str::to_string),
        });
        self.workouts.splice(0..0, earlier);
    }
}

impl UsageLog {
    fn with(&self, f: impl FnOnce(&mut Usage)) {
        f(&mut self.state.lock().unwrap());
    }

    fn workout_ended(&self, mode: WorkoutMode, plan: bool, step_chime: bool, seconds: f64) {
        self.with(|u| {
            let used = u.current.take().unwrap_or_default();
            u.pending.workouts.push(Workout { mode: mode.key().into(), plan, step_chime, seconds, outcome: None, ..used });
        })
    }

    /// The outcome of the last ended workout that has none yet; the first one given stands, and
    /// one with no such workout (a quit with nothing ended) counts for nothing.
    fn workout_outcome(&self, outcome: UsageOutcome) {
        self.with(|u| {
            if let Some(w) = u.pending.workouts.iter_mut().rev().find(|w| w.outcome.is_none()) {
                w.outcome = Some(outcome.key().into());
            }
        })
    }

    fn merge_json(&self, text: &str) -> Result<(), String> {
        let v = json::parse(text)?;
        if !matches!(v, Value::Object(_)) {
            return Err("usage data is not an object".into());
        }
        self.with(|u| u.pending.merge(&v));
        Ok(())
    }

    fn pending_json(&self, context: &UsageContext) -> Option<String> {
        let u = self.state.lock().unwrap();
        (!u.pending.is_empty()).then(|| u.pending.json(context))
    }
}

object!(UsageLog, uniffi_misavo_fn_clone_usagelog, uniffi_misavo_fn_free_usagelog);

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_constructor_usagelog_new(status: &mut RustCallStatus) -> u64 {
    call(status, || Ok(new_handle(UsageLog { state: Mutex::new(Usage::default()) })))
}

/// One method that changes the log under its lock.
macro_rules! usage_method {
    ($name:ident ($($arg:ident : $t:ty),*) |$u:ident| $body:expr) => {
        #[no_mangle]
        pub extern "C" fn $name(handle: u64, $($arg: $t,)* status: &mut RustCallStatus) {
            call(status, || {
                let this = unsafe { take::<UsageLog>(handle) };
                this.with(|$u| $body);
                Ok(())
            })
        }
    };
}

usage_method!(uniffi_misavo_fn_method_usagelog_clear() |u| u.pending = Pending::default());
usage_method!(uniffi_misavo_fn_method_usagelog_launched() |u| u.pending.launches += 1);
usage_method!(uniffi_misavo_fn_method_usagelog_workout_started() |u| u.current = Some(Workout::default()));
usage_method!(uniffi_misavo_fn_method_usagelog_erg_written() |u| if let Some(w) = &mut u.current { w.erg = true });
usage_method!(uniffi_misavo_fn_method_usagelog_gearing_written() |u| if let Some(w) = &mut u.current { w.gearing = true });
usage_method!(uniffi_misavo_fn_method_usagelog_overlay(on: i8) |u| if on != 0 {
    u.pending.overlay_on += 1;
    if let Some(w) = &mut u.current { w.overlay = true }
});
usage_method!(uniffi_misavo_fn_method_usagelog_landscape_minute(frames: u32, over20ms: u32, over33ms: u32) |u| {
    for (sum, n) in u.pending.landscape.iter_mut().zip([1, frames, over20ms, over33ms]) {
        *sum += n as u64;
    }
});
usage_method!(uniffi_misavo_fn_method_usagelog_panel_open(panel: RustBuffer, seconds: f64) |u| {
    *u.pending.panel_seconds.entry(lift::<UsagePanel>(panel).key().into()).or_default() += seconds
});
usage_method!(uniffi_misavo_fn_method_usagelog_problem(target: RustBuffer, error: i8) |u| {
    let sum = u.pending.problems.entry(lift_str(target)).or_default();
    if error != 0 { sum.0 += 1 } else { sum.1 += 1 }
});
usage_method!(uniffi_misavo_fn_method_usagelog_push_result(ok: i8, code: RustBuffer, seconds: RustBuffer) |u| {
    let sum = u.pending.pushes.entry(lift_str(code)).or_default();
    sum.0 += 1;
    sum.1 += (ok != 0) as u64;
    sum.2 += lift::<Option<f64>>(seconds).unwrap_or(0.0);
});
usage_method!(uniffi_misavo_fn_method_usagelog_updated(from: RustBuffer, to: RustBuffer, ok: i8) |u| {
    *u.pending.updates.entry((lift_str(from), lift_str(to), ok != 0)).or_default() += 1
});
usage_method!(uniffi_misavo_fn_method_usagelog_onboarding(furthest: RustBuffer, finished: i8) |u| {
    u.pending.onboarding = Some((lift_str(furthest), finished != 0))
});

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_usagelog_workout_ended(
    handle: u64,
    mode: RustBuffer,
    plan: i8,
    step_chime: i8,
    seconds: f64,
    status: &mut RustCallStatus,
) {
    call(status, || {
        let this = unsafe { take::<UsageLog>(handle) };
        this.workout_ended(lift(mode), plan != 0, step_chime != 0, seconds);
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_usagelog_workout_outcome(handle: u64, outcome: RustBuffer, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<UsageLog>(handle) };
        this.workout_outcome(lift(outcome));
        Ok(())
    })
}

/// Malformed JSON is refused through the call status, and nothing of it is merged.
#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_usagelog_merge_json(handle: u64, json: RustBuffer, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<UsageLog>(handle) };
        if let Err(e) = this.merge_json(&lift_str(json)) {
            panic!("usage data not merged: {e}");
        }
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_usagelog_pending_json(handle: u64, context: RustBuffer, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<UsageLog>(handle) };
        Ok(lower(&this.pending_json(&lift(context))))
    })
}
