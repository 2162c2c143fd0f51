//! Workout plans: the plan JSON the Workout Creator writes, .zwo workouts, the built-in plans and
//! the walk through a plan's steps; and what rides along with a plan: the ERG driver, the 3-second
//! power smoother and the ramp test's watch.

use crate::json::{self, Value};
use crate::*;
use std::collections::VecDeque;

const METERS_PER_MILE: f64 = 1609.344;

wire_enum!(PlanSport { Bike, Run });
wire_enum!(FtpTest { Ramp, TwentyMinute });

record!(PlanStep {
    name: Option<String>,
    // Seconds; an estimate for a step measured in distance.
    duration: f64,
    distance_meters: Option<f64>,
    in_meters: bool,
    // Metres from where the plan began.
    until_meters: Option<f64>,
    // Watts on a ride, speed in m/s on a run.
    start_value: f64,
    end_value: f64,
    erg: bool,
    // By feel: no target.
    open: bool,
    cumulative_start: f64,
});

record!(PlanCursor {
    step_index: u32,
    step_count: u32,
    step: PlanStep,
    elapsed_in_step: f64,
    remaining_in_step: f64,
    fraction_through_step: f64,
    target: f64,
    next_target: Option<f64>,
    remaining_meters: Option<f64>,
    remaining_in_plan: f64,
    fraction_through_plan: f64,
    finished: bool,
});

/// What the trainer should do next.
#[derive(Clone, Debug, PartialEq)]
pub enum ErgAction {
    NoChange,
    SetTarget { watts: i32 },
    Release { reason: String },
}

impl Wire for ErgAction {
    fn write(&self, w: &mut Vec<u8>) {
        match self {
            ErgAction::NoChange => 1i32.write(w),
            ErgAction::SetTarget { watts } => {
                2i32.write(w);
                watts.write(w);
            }
            ErgAction::Release { reason } => {
                3i32.write(w);
                reason.write(w);
            }
        }
    }
    fn read(r: &mut Reader) -> Self {
        match i32::read(r) {
            1 => ErgAction::NoChange,
            2 => ErgAction::SetTarget { watts: i32::read(r) },
            _ => ErgAction::Release { reason: String::read(r) },
        }
    }
}

/// PlanError::Invalid with its message, which the app shows as it is.
fn plan_error(message: String) -> Vec<u8> {
    error_buf(1, |w| message.write(w))
}

// ---------------------------------------------------------------------------------------------
// WorkoutPlan

pub struct WorkoutPlan {
    name: String,
    sport: PlanSport,
    hide_clock: bool,
    ftp_test: Option<FtpTest>,
    steps: Vec<PlanStep>,
    walk: Mutex<Walk>,
}

/// Where the walk through the steps is: the origin begin was given, the current step and the
/// engine seconds and metres at which it began. The default is begin(0, 0).
#[derive(Default)]
struct Walk {
    origin_meters: f64,
    index: usize,
    step_seconds: f64,
    step_meters: f64,
}

impl WorkoutPlan {
    fn new(name: String, sport: PlanSport, hide_clock: bool, ftp_test: Option<FtpTest>, mut steps: Vec<PlanStep>) -> Self {
        let mut start = 0.0;
        for step in &mut steps {
            step.cumulative_start = start;
            start += step.duration;
        }
        WorkoutPlan { name, sport, hide_clock, ftp_test, steps, walk: Mutex::new(Walk::default()) }
    }

    fn total_duration(&self) -> f64 {
        self.steps.last().map_or(0.0, |s| s.cumulative_start + s.duration)
    }

    fn uses_erg(&self) -> bool {
        self.sport == PlanSport::Bike && self.steps.iter().any(|s| s.erg && !s.open)
    }

    fn begin(&self, engine_seconds: f64, distance_meters: f64) {
        *self.walk.lock().unwrap() = Walk {
            origin_meters: distance_meters,
            index: 0,
            step_seconds: engine_seconds,
            step_meters: distance_meters,
        };
    }

    /// Moves past every step that is done, then tells where the plan is. Engine seconds only grow
    /// while the machine works, so a time step holds while it stops.
    fn cursor(&self, engine_seconds: f64, distance_meters: f64) -> PlanCursor {
        let (t, d) = (engine_seconds, distance_meters);
        let mut walk = self.walk.lock().unwrap();
        while let Some(step) = self.steps.get(walk.index) {
            // A time step hands its exact end to the next step; a distance step its exact mark.
            let (done, next_seconds, next_meters) = if let Some(until) = step.until_meters {
                let mark = walk.origin_meters + until;
                (d >= mark, t, mark)
            } else if let Some(distance) = step.distance_meters {
                let mark = walk.step_meters + distance;
                (d >= mark, t, mark)
            } else {
                let end = walk.step_seconds + step.duration;
                (t >= end, end, d)
            };
            if !done {
                break;
            }
            walk.index += 1;
            walk.step_seconds = next_seconds;
            walk.step_meters = next_meters;
        }

        let count = self.steps.len();
        let total = self.total_duration();
        let Some(step) = self.steps.get(walk.index) else {
            // Finished: the last step stays the current one, all of it done.
            let last = self.steps[count - 1].clone();
            return PlanCursor {
                step_index: count as u32 - 1,
                step_count: count as u32,
                elapsed_in_step: last.duration,
                remaining_in_step: 0.0,
                fraction_through_step: 1.0,
                target: last.end_value,
                next_target: None,
                remaining_meters: None,
                remaining_in_plan: 0.0,
                fraction_through_plan: 1.0,
                finished: true,
                step: last,
            };
        };

        let elapsed = (t - walk.step_seconds).max(0.0);
        let (fraction, remaining_meters) = if let Some(until) = step.until_meters {
            let mark = walk.origin_meters + until;
            ((d - walk.step_meters) / (mark - walk.step_meters), Some(mark - d))
        } else if let Some(distance) = step.distance_meters {
            ((d - walk.step_meters) / distance, Some(walk.step_meters + distance - d))
        } else {
            (elapsed / step.duration, None)
        };
        let fraction = fraction.clamp(0.0, 1.0);
        // A distance step's time left is its estimate, scaled by the distance left.
        let remaining_in_step = match remaining_meters {
            Some(_) => step.duration * (1.0 - fraction),
            None => (step.duration - elapsed).max(0.0),
        };
        let remaining_in_plan = remaining_in_step + total - (step.cumulative_start + step.duration);
        PlanCursor {
            step_index: walk.index as u32,
            step_count: count as u32,
            step: step.clone(),
            elapsed_in_step: elapsed,
            remaining_in_step,
            fraction_through_step: fraction,
            target: step.start_value + (step.end_value - step.start_value) * fraction,
            next_target: self.steps.get(walk.index + 1).map(|s| s.start_value),
            remaining_meters: remaining_meters.map(|m| m.max(0.0)),
            remaining_in_plan,
            fraction_through_plan: (1.0 - remaining_in_plan / total).clamp(0.0, 1.0),
            finished: false,
        }
    }
}

// ---------------------------------------------------------------------------------------------
// Plan JSON, as DraftPlan.Json writes it

/// A key that is there and not null.
fn field<'a>(v: &'a Value, key: &str) -> Option<&'a Value> {
    v.get(key).filter(|v| **v != Value::Null)
}

/// A plan name, or the file's name, or "Workout".
fn plan_name(name: Option<&str>, fallback_name: Option<String>) -> String {
    [name.map(str::to_string), fallback_name]
        .into_iter()
        .flatten()
        .map(|n| n.trim().to_string())
        .find(|n| !n.is_empty())
        .unwrap_or_else(|| "Workout".to_string())
}

/// A pace per mile, "9:30" (or "9", or "1:02:30"), as a speed in m/s.
fn parse_pace(text: &str) -> Option<f64> {
    let parts = text
        .trim()
        .split(':')
        .map(|p| if !p.is_empty() && p.bytes().all(|b| b.is_ascii_digit()) { p.parse::<f64>().ok() } else { None })
        .collect::<Option<Vec<f64>>>()?;
    let seconds = match parts[..] {
        [m] => m * 60.0,
        [m, s] if s < 60.0 => m * 60.0 + s,
        [h, m, s] if m < 60.0 && s < 60.0 => h * 3600.0 + m * 60.0 + s,
        _ => return None,
    };
    (seconds > 0.0).then(|| METERS_PER_MILE / seconds)
}

/// One listed step; `ordinal` counts the steps as the Workout Creator lists them.
fn json_step(v: &Value, ordinal: usize, sport: PlanSport, erg: bool) -> Result<PlanStep, String> {
    let at = |message: &str| format!("Step {ordinal}: {message}");
    if !matches!(v, Value::Object(_)) {
        return Err(at("is not a step"));
    }
    let number = |key: &str| match field(v, key) {
        None => Ok(None),
        Some(n) => n.as_f64().map(Some).ok_or_else(|| at(&format!("{key} must be a number"))),
    };

    let mut step = PlanStep { name: field(v, "name").and_then(Value::as_str).map(str::to_string), ..Default::default() };
    let length = if let Some(miles) = number("untilMiles")? {
        step.until_meters = Some(miles * METERS_PER_MILE);
        miles
    } else if let Some(meters) = number("meters")? {
        step.distance_meters = Some(meters);
        step.in_meters = true;
        meters
    } else if let Some(miles) = number("miles")? {
        step.distance_meters = Some(miles * METERS_PER_MILE);
        miles
    } else if let Some(seconds) = number("seconds")? {
        step.duration = seconds;
        seconds
    } else {
        return Err(at("needs a length: seconds, miles, meters or untilMiles"));
    };
    if length <= 0.0 {
        return Err(at("the length must be above 0"));
    }

    if sport == PlanSport::Bike {
        if step.duration == 0.0 {
            return Err(at("a bike step's length is a time, like 5:00"));
        }
        step.start_value = number("watts")?.ok_or_else(|| at("needs watts"))?;
        step.end_value = number("toWatts")?.unwrap_or(step.start_value);
        if step.start_value < 0.0 || step.end_value < 0.0 {
            return Err(at("watts can't be below 0"));
        }
        step.erg = field(v, "erg").and_then(Value::as_bool).unwrap_or(erg);
    } else {
        let pace = |key: &str| -> Result<Option<f64>, String> {
            match field(v, key) {
                None => Ok(None),
                Some(p) => {
                    let text = p.as_str().unwrap_or_default();
                    parse_pace(text).map(Some).ok_or_else(|| at(&format!("\"{text}\" is not a pace like 9:30")))
                }
            }
        };
        step.start_value = pace("pace")?.ok_or_else(|| at("needs a pace, like 9:30"))?;
        step.end_value = pace("toPace")?.unwrap_or(step.start_value);
        // A distance step's time is estimated at its mean speed.
        if let Some(distance) = step.distance_meters {
            step.duration = distance / ((step.start_value + step.end_value) / 2.0);
        }
    }
    Ok(step)
}

fn from_json(text: &str, fallback_name: Option<String>) -> Result<WorkoutPlan, String> {
    let root = json::parse(text).map_err(|e| format!("Not a plan: {e}"))?;
    if !matches!(root, Value::Object(_)) {
        return Err("Not a plan: the JSON is not an object".into());
    }
    if field(&root, "version").is_some_and(|v| v.as_f64() != Some(1.0)) {
        return Err("Only version 1 plans can be read".into());
    }
    let sport = match field(&root, "sport").and_then(Value::as_str) {
        None | Some("bike") => PlanSport::Bike,
        Some("run") => PlanSport::Run,
        Some(other) => return Err(format!("\"{other}\" is not a sport: bike or run")),
    };
    // A step without erg of its own takes the plan's, and erg is on when neither says.
    let erg = field(&root, "erg").and_then(Value::as_bool).unwrap_or(true);

    // Each step keeps its listed number, for the messages below.
    let mut steps: Vec<(usize, PlanStep)> = Vec::new();
    let mut ordinal = 0;
    for entry in field(&root, "steps").and_then(Value::as_array).into_iter().flatten() {
        // Only a repeat makes an entry a block; steps on an entry without one are not read.
        let Some(repeat) = field(entry, "repeat") else {
            ordinal += 1;
            steps.push((ordinal, json_step(entry, ordinal, sport, erg)?));
            continue;
        };
        let count = repeat
            .as_f64()
            .filter(|c| c.fract() == 0.0 && *c >= 1.0)
            .ok_or_else(|| format!("Step {}: repeat count must be a whole number above 0", ordinal + 1))?;
        let mut block = Vec::new();
        for inner in field(entry, "steps").and_then(Value::as_array).into_iter().flatten() {
            ordinal += 1;
            block.push((ordinal, json_step(inner, ordinal, sport, erg)?));
        }
        for _ in 0..count as usize {
            steps.extend(block.iter().cloned());
        }
    }
    if steps.is_empty() {
        return Err("The plan has no steps".into());
    }

    // A run's "to 9 mi" step covers what the steps before it leave, as far as their paces tell.
    let mut meters = 0.0;
    for (ordinal, step) in &mut steps {
        if let Some(until) = step.until_meters {
            let left = until - meters;
            if left <= 0.0 {
                return Err(format!("Step {ordinal}: the plan is already past {} mi here", until / METERS_PER_MILE));
            }
            step.distance_meters = Some(left);
            step.duration = left / ((step.start_value + step.end_value) / 2.0);
        }
        meters += step.distance_meters.unwrap_or(step.duration * (step.start_value + step.end_value) / 2.0);
    }

    Ok(WorkoutPlan::new(
        plan_name(field(&root, "name").and_then(Value::as_str), fallback_name),
        sport,
        field(&root, "hideClock").and_then(Value::as_bool).unwrap_or(false),
        None,
        steps.into_iter().map(|(_, step)| step).collect(),
    ))
}

// ---------------------------------------------------------------------------------------------
// .zwo workouts: just enough XML to read them

#[derive(Default)]
struct Element {
    name: String,
    attributes: Vec<(String, String)>,
    text: String,
    children: Vec<Element>,
}

impl Element {
    fn child(&self, name: &str) -> Option<&Element> {
        self.children.iter().find(|c| c.name.eq_ignore_ascii_case(name))
    }

    fn attribute(&self, name: &str) -> Option<&str> {
        self.attributes.iter().find(|(n, _)| n.eq_ignore_ascii_case(name)).map(|(_, v)| v.as_str())
    }
}

fn unescape(text: &str) -> String {
    text.replace("&lt;", "<").replace("&gt;", ">").replace("&quot;", "\"").replace("&apos;", "'").replace("&amp;", "&")
}

/// The document as a tree under a nameless root. Declarations and comments are skipped.
fn parse_xml(xml: &str) -> Result<Element, String> {
    let mut stack = vec![Element::default()];
    let mut rest = xml;
    while let Some(lt) = rest.find('<') {
        stack.last_mut().unwrap().text.push_str(&unescape(&rest[..lt]));
        rest = &rest[lt..];
        if rest.starts_with("<!--") {
            let end = rest.find("-->").ok_or("a comment is never closed")?;
            rest = &rest[end + 3..];
            continue;
        }
        // The tag ends at the first '>' outside quotes.
        let mut quote = None;
        let end = rest
            .char_indices()
            .find(|&(_, c)| match quote {
                Some(q) => {
                    if c == q {
                        quote = None;
                    }
                    false
                }
                None if c == '"' || c == '\'' => {
                    quote = Some(c);
                    false
                }
                None => c == '>',
            })
            .map(|(i, _)| i)
            .ok_or("a tag is never closed")?;
        let tag = &rest[1..end];
        rest = &rest[end + 1..];
        if tag.starts_with('?') || tag.starts_with('!') {
            continue;
        }
        if let Some(name) = tag.strip_prefix('/') {
            let element = stack.pop().unwrap();
            if stack.is_empty() || element.name != name.trim() {
                return Err(format!("</{}> closes <{}>", name.trim(), element.name));
            }
            stack.last_mut().unwrap().children.push(element);
            continue;
        }
        let (tag, empty) = match tag.strip_suffix('/') {
            Some(tag) => (tag, true),
            None => (tag, false),
        };
        let tag = tag.trim();
        let name_end = tag.find(char::is_whitespace).unwrap_or(tag.len());
        let mut element = Element { name: tag[..name_end].to_string(), ..Default::default() };
        let mut attributes = tag[name_end..].trim_start();
        while !attributes.is_empty() {
            let eq = attributes.find('=').ok_or_else(|| format!("<{}> has a broken attribute", element.name))?;
            let name = attributes[..eq].trim().to_string();
            let value = attributes[eq + 1..].trim_start();
            let quote = value.chars().next().filter(|&c| c == '"' || c == '\'');
            let close = quote.and_then(|q| value[1..].find(q)).ok_or_else(|| format!("<{}> has a broken attribute", element.name))?;
            element.attributes.push((name, unescape(&value[1..close + 1])));
            attributes = value[close + 2..].trim_start();
        }
        if empty {
            stack.last_mut().unwrap().children.push(element);
        } else {
            stack.push(element);
        }
    }
    if stack.len() > 1 {
        return Err(format!("<{}> is never closed", stack.last().unwrap().name));
    }
    Ok(stack.pop().unwrap())
}

/// One .zwo interval's numbers; `ordinal` counts the intervals.
struct Interval<'a> {
    element: &'a Element,
    ordinal: usize,
    ftp: Option<f64>,
}

impl Interval<'_> {
    fn number(&self, key: &str) -> Result<f64, String> {
        self.element
            .attribute(key)
            .and_then(|v| v.trim().parse::<f64>().ok())
            .ok_or_else(|| format!("Step {}: <{}> needs a {key} number", self.ordinal, self.element.name))
    }

    fn seconds(&self, key: &str) -> Result<f64, String> {
        let seconds = self.number(key)?;
        if seconds <= 0.0 {
            return Err(format!("Step {}: {key} must be above 0", self.ordinal));
        }
        Ok(seconds)
    }

    /// Watts from a share of the FTP: one power, else a low and a high one.
    fn power(&self, single: &str, low: &str, high: &str) -> Result<(f64, f64), String> {
        let ftp = self.ftp.ok_or("Set your FTP first: a .zwo workout's power is a share of it")?;
        if self.element.attribute(single).is_some() {
            let watts = self.number(single)? * ftp;
            return Ok((watts, watts));
        }
        Ok((self.number(low)? * ftp, self.number(high)? * ftp))
    }
}

fn target_step(duration: f64, (start_value, end_value): (f64, f64)) -> PlanStep {
    PlanStep { duration, start_value, end_value, erg: true, ..Default::default() }
}

fn from_zwo(xml: &str, fallback_name: Option<String>, ftp_watts: Option<f64>) -> Result<WorkoutPlan, String> {
    let document = parse_xml(xml).map_err(|e| format!("Not a .zwo workout: {e}"))?;
    let root = document.child("workout_file").ok_or("Not a .zwo workout: no <workout_file>")?;
    let sport = root.child("sportType").map_or("", |s| s.text.trim());
    if !sport.is_empty() && !sport.eq_ignore_ascii_case("bike") {
        return Err(format!("Only bike .zwo workouts can be read, not {sport}"));
    }
    let ftp = root
        .child("ftpOverride")
        .and_then(|f| f.text.trim().parse::<f64>().ok())
        .or(ftp_watts)
        .filter(|f| *f > 0.0);
    let workout = root.child("workout").ok_or("Not a .zwo workout: no <workout>")?;

    let mut steps = Vec::new();
    for (i, element) in workout.children.iter().enumerate() {
        let interval = Interval { element, ordinal: i + 1, ftp };
        match element.name.to_ascii_lowercase().as_str() {
            "steadystate" | "warmup" | "cooldown" | "ramp" => {
                steps.push(target_step(interval.seconds("Duration")?, interval.power("Power", "PowerLow", "PowerHigh")?));
            }
            "intervalst" => {
                let repeat = interval.number("Repeat")?;
                let on = target_step(interval.seconds("OnDuration")?, interval.power("OnPower", "PowerOnLow", "PowerOnHigh")?);
                let off = target_step(interval.seconds("OffDuration")?, interval.power("OffPower", "PowerOffLow", "PowerOffHigh")?);
                for _ in 0..repeat.max(1.0) as usize {
                    steps.push(on.clone());
                    steps.push(off.clone());
                }
            }
            // Ridden by feel, with the trainer left free.
            "freeride" | "maxeffort" => {
                steps.push(PlanStep { duration: interval.seconds("Duration")?, open: true, ..Default::default() });
            }
            // Text events and anything else carry no step.
            _ => {}
        }
    }
    if steps.is_empty() {
        return Err("The workout has no steps".into());
    }
    let name = plan_name(root.child("name").map(|n| n.text.as_str()), fallback_name);
    log(LogLevel::Info, "plan", &format!("Read .zwo \"{name}\": {} steps at {} W FTP", steps.len(), ftp.unwrap_or(0.0)));
    Ok(WorkoutPlan::new(name, PlanSport::Bike, false, None, steps))
}

// ---------------------------------------------------------------------------------------------
// Built-in plans: the FTP tests, which the Workout Creator can't write. Absolute watts, since the
// rider's FTP is what they find out.

fn builtin_plans() -> Vec<WorkoutPlan> {
    let step = |name: &str, duration: f64, from: f64, to: f64| PlanStep {
        name: Some(name.to_string()),
        ..target_step(duration, (from, to))
    };

    // A minute a step, 20 W higher each, until the rider can't hold it.
    let mut ramp = vec![step("Warmup", 300.0, 100.0, 100.0)];
    ramp.extend((0..30).map(|k| {
        let watts = 120.0 + 20.0 * k as f64;
        step("Ramp", 60.0, watts, watts)
    }));
    ramp.push(step("Cooldown", 300.0, 100.0, 100.0));

    let twenty = vec![
        step("Warmup", 600.0, 100.0, 180.0),
        step("Easy", 300.0, 120.0, 120.0),
        PlanStep { name: Some("20-minute effort".to_string()), duration: 1200.0, open: true, ..Default::default() },
        step("Cooldown", 600.0, 100.0, 100.0),
    ];

    vec![
        WorkoutPlan::new("Ramp test".to_string(), PlanSport::Bike, false, Some(FtpTest::Ramp), ramp),
        WorkoutPlan::new("20-minute test".to_string(), PlanSport::Bike, false, Some(FtpTest::TwentyMinute), twenty),
    ]
}

// ---------------------------------------------------------------------------------------------
// PlanErgDriver: the plan's target to the trainer

pub struct PlanErgDriver {
    state: Mutex<ErgDriver>,
}

#[derive(Default)]
struct ErgDriver {
    offset: i32,
    /// The watts last sent, while the trainer holds them.
    holding: Option<i32>,
    /// The plan's last target, for a manual ERG on a step ridden by feel.
    last_target: f64,
}

impl PlanErgDriver {
    fn action(&self, cursor: &PlanCursor, sport: PlanSport, engine_running: bool, manual_override: Option<bool>) -> ErgAction {
        let mut d = self.state.lock().unwrap();
        if !cursor.step.open {
            d.last_target = cursor.target;
        }
        let base = match manual_override {
            _ if sport == PlanSport::Run => Err("ERG is for rides"),
            Some(false) => Err("ERG off"),
            Some(true) => Ok(d.last_target),
            None if cursor.finished => Err("Plan done — ERG released"),
            None if cursor.step.open => Err("By feel — ERG released"),
            None if !cursor.step.erg => Err("ERG off for this step"),
            // The plan's ERG starts once the rider pedals, not against a standing crank.
            None if d.holding.is_none() && !engine_running => return ErgAction::NoChange,
            None => Ok(cursor.target),
        };
        match base {
            Ok(base) => {
                let watts = (base.round() as i32 + d.offset).max(0);
                // Sent again whenever it isn't what the trainer holds, after a release too.
                if d.holding == Some(watts) {
                    return ErgAction::NoChange;
                }
                d.holding = Some(watts);
                ErgAction::SetTarget { watts }
            }
            Err(reason) => Self::let_go(&mut d, reason),
        }
    }

    fn let_go(d: &mut ErgDriver, reason: &str) -> ErgAction {
        match d.holding.take() {
            Some(_) => ErgAction::Release { reason: reason.to_string() },
            None => ErgAction::NoChange,
        }
    }
}

// ---------------------------------------------------------------------------------------------
// PowerSmoother: "Power · 3s"

/// The average is over this many seconds.
const SMOOTH_SECONDS: f64 = 3.0;
/// A sample counts until the next one, or this long at most; past it the power counts as 0, so
/// the average falls to 0 after the packets stop.
const SAMPLE_HOLD_SECONDS: f64 = 2.0;

pub struct PowerSmoother {
    samples: Mutex<VecDeque<(f64, f64)>>,
}

impl PowerSmoother {
    fn add(&self, now: f64, watts: f64) {
        let mut samples = self.samples.lock().unwrap();
        samples.push_back((now, watts));
        while samples.front().is_some_and(|&(t, _)| t < now - SMOOTH_SECONDS - SAMPLE_HOLD_SECONDS) {
            samples.pop_front();
        }
    }

    /// The time-weighted average over the last 3 s, or since the first sample when that is later.
    fn watts(&self, now: f64) -> f64 {
        let samples = self.samples.lock().unwrap();
        let Some(&(first, _)) = samples.front() else { return 0.0 };
        let from = (now - SMOOTH_SECONDS).max(first);
        if now <= from {
            return samples.back().unwrap().1;
        }
        let mut energy = 0.0;
        for (i, &(t, watts)) in samples.iter().enumerate() {
            let next = samples.get(i + 1).map_or(f64::INFINITY, |s| s.0);
            let span = next.min(t + SAMPLE_HOLD_SECONDS).min(now) - t.max(from);
            if span > 0.0 {
                energy += watts * span;
            }
        }
        energy / (now - from)
    }
}

// ---------------------------------------------------------------------------------------------
// RampTestWatch

/// The rider can't hold the target once the power stays under this share of it...
const RAMP_HOLD_SHARE: f64 = 0.8;
/// ...for this many seconds.
const RAMP_FAIL_SECONDS: f64 = 10.0;

pub struct RampTestWatch {
    state: Mutex<RampWatch>,
}

#[derive(Default)]
struct RampWatch {
    /// The highest target so far.
    peak: Option<f64>,
    /// Set once a target rises past an earlier one: the warmup is over.
    climbing: bool,
    below_since: Option<f64>,
    over: bool,
}

impl RampTestWatch {
    /// True once, when the test ends: the rider can't hold the climb's target, or the climb is
    /// past (the plan steps down or finishes).
    fn update(&self, now: f64, cursor: &PlanCursor, power_watts: Option<f64>) -> bool {
        let mut w = self.state.lock().unwrap();
        if w.over {
            return false;
        }
        let target = cursor.target;
        if cursor.finished || (w.climbing && w.peak.is_some_and(|p| target < p)) {
            w.over = true;
            return true;
        }
        if !cursor.step.erg || cursor.step.open {
            return false;
        }
        if w.peak.is_some_and(|p| target > p) {
            w.climbing = true;
        }
        w.peak = Some(w.peak.map_or(target, |p| p.max(target)));
        if !w.climbing {
            return false;
        }
        if power_watts.is_some_and(|p| p >= target * RAMP_HOLD_SHARE) {
            w.below_since = None;
            return false;
        }
        let since = *w.below_since.get_or_insert(now);
        w.over = now - since >= RAMP_FAIL_SECONDS;
        w.over
    }
}

// ---------------------------------------------------------------------------------------------
// Exports

object!(WorkoutPlan, uniffi_misavo_fn_clone_workoutplan, uniffi_misavo_fn_free_workoutplan);
object!(PlanErgDriver, uniffi_misavo_fn_clone_planergdriver, uniffi_misavo_fn_free_planergdriver);
object!(PowerSmoother, uniffi_misavo_fn_clone_powersmoother, uniffi_misavo_fn_free_powersmoother);
object!(RampTestWatch, uniffi_misavo_fn_clone_ramptestwatch, uniffi_misavo_fn_free_ramptestwatch);

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_constructor_workoutplan_from_json(json: RustBuffer, fallback_name: RustBuffer, status: &mut RustCallStatus) -> u64 {
    call(status, || {
        let fallback_name: Option<String> = lift(fallback_name);
        from_json(&lift_str(json), fallback_name).map(new_handle).map_err(plan_error)
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_constructor_workoutplan_from_zwo(
    xml: RustBuffer,
    fallback_name: RustBuffer,
    ftp_watts: RustBuffer,
    status: &mut RustCallStatus,
) -> u64 {
    call(status, || {
        let fallback_name: Option<String> = lift(fallback_name);
        from_zwo(&lift_str(xml), fallback_name, lift(ftp_watts)).map(new_handle).map_err(plan_error)
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutplan_begin(handle: u64, engine_seconds: f64, distance_meters: f64, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<WorkoutPlan>(handle) };
        this.begin(engine_seconds, distance_meters);
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutplan_cursor(handle: u64, engine_seconds: f64, distance_meters: f64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<WorkoutPlan>(handle) };
        Ok(lower(&this.cursor(engine_seconds, distance_meters)))
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutplan_ftp_test(handle: u64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&unsafe { take::<WorkoutPlan>(handle) }.ftp_test)))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutplan_hide_clock(handle: u64, status: &mut RustCallStatus) -> i8 {
    call(status, || Ok(unsafe { take::<WorkoutPlan>(handle) }.hide_clock as i8))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutplan_name(handle: u64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower_str(unsafe { take::<WorkoutPlan>(handle) }.name.clone())))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutplan_sport(handle: u64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&unsafe { take::<WorkoutPlan>(handle) }.sport)))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutplan_steps(handle: u64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&unsafe { take::<WorkoutPlan>(handle) }.steps)))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutplan_total_duration(handle: u64, status: &mut RustCallStatus) -> f64 {
    call(status, || Ok(unsafe { take::<WorkoutPlan>(handle) }.total_duration()))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutplan_uses_erg(handle: u64, status: &mut RustCallStatus) -> i8 {
    call(status, || Ok(unsafe { take::<WorkoutPlan>(handle) }.uses_erg() as i8))
}

/// Each plan a fresh handle, owned by the caller.
#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_builtin_plans(status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower(&builtin_plans().into_iter().map(new_handle).collect::<Vec<u64>>())))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_constructor_planergdriver_new(status: &mut RustCallStatus) -> u64 {
    call(status, || Ok(new_handle(PlanErgDriver { state: Mutex::new(ErgDriver::default()) })))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_planergdriver_action(
    handle: u64,
    cursor: RustBuffer,
    sport: RustBuffer,
    engine_running: i8,
    manual_override: RustBuffer,
    _now: f64,
    status: &mut RustCallStatus,
) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<PlanErgDriver>(handle) };
        let action = this.action(&lift(cursor), lift(sport), engine_running != 0, lift(manual_override));
        if let ErgAction::Release { reason } = &action {
            log(LogLevel::Info, "erg", reason);
        }
        Ok(lower(&action))
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_planergdriver_adjust_offset(handle: u64, delta: i32, status: &mut RustCallStatus) -> i32 {
    call(status, || {
        let this = unsafe { take::<PlanErgDriver>(handle) };
        let mut d = this.state.lock().unwrap();
        d.offset = d.offset.saturating_add(delta);
        Ok(d.offset)
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_planergdriver_is_holding(handle: u64, status: &mut RustCallStatus) -> i8 {
    call(status, || Ok(unsafe { take::<PlanErgDriver>(handle) }.state.lock().unwrap().holding.is_some() as i8))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_planergdriver_offset(handle: u64, status: &mut RustCallStatus) -> i32 {
    call(status, || Ok(unsafe { take::<PlanErgDriver>(handle) }.state.lock().unwrap().offset))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_planergdriver_release(handle: u64, reason: RustBuffer, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<PlanErgDriver>(handle) };
        let action = PlanErgDriver::let_go(&mut this.state.lock().unwrap(), &lift_str(reason));
        Ok(lower(&action))
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_planergdriver_reset_offset(handle: u64, status: &mut RustCallStatus) {
    call(status, || {
        unsafe { take::<PlanErgDriver>(handle) }.state.lock().unwrap().offset = 0;
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_constructor_powersmoother_new(status: &mut RustCallStatus) -> u64 {
    call(status, || Ok(new_handle(PowerSmoother { samples: Mutex::new(VecDeque::new()) })))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_powersmoother_add(handle: u64, now: f64, watts: f64, status: &mut RustCallStatus) {
    call(status, || {
        unsafe { take::<PowerSmoother>(handle) }.add(now, watts);
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_powersmoother_reset(handle: u64, status: &mut RustCallStatus) {
    call(status, || {
        unsafe { take::<PowerSmoother>(handle) }.samples.lock().unwrap().clear();
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_powersmoother_watts(handle: u64, now: f64, status: &mut RustCallStatus) -> f64 {
    call(status, || Ok(unsafe { take::<PowerSmoother>(handle) }.watts(now)))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_constructor_ramptestwatch_new(status: &mut RustCallStatus) -> u64 {
    call(status, || Ok(new_handle(RampTestWatch { state: Mutex::new(RampWatch::default()) })))
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_ramptestwatch_update(
    handle: u64,
    now: f64,
    cursor: RustBuffer,
    power_watts: RustBuffer,
    status: &mut RustCallStatus,
) -> i8 {
    call(status, || {
        let this = unsafe { take::<RampTestWatch>(handle) };
        Ok(this.update(now, &lift(cursor), lift(power_watts)) as i8)
    })
}
