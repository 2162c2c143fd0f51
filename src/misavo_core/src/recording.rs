//! The workout recording: a sample about once a second, turned into the push payload (its JSON is
//! what api/workouts and the webhook receive), a TCX document, and the FTP estimate after a test.

use crate::plans::FtpTest;
use crate::*;

wire_enum!(WorkoutMode { Running, Biking, MockSwim });

record!(SampleInput {
    elapsed_seconds: f64,
    engine_seconds: f64,
    distance_meters: f64,
    speed_mps: Option<f64>,
    power_watts: Option<f64>,
    heart_rate_bpm: Option<f64>,
    cadence_rpm: Option<f64>,
    incline_percent: Option<f64>,
    engine_running: bool,
});

record!(FtpEstimate { test: FtpTest, ftp_watts: i32, best_watts: f64, window_seconds: u32, factor: f64 });

record!(WorkoutSummary {
    mode: String,
    elapsed_seconds: i64,
    engine_seconds: i64,
    distance_meters: f64,
    avg_speed_mps: f64,
    max_speed_mps: f64,
    avg_power_watts: f64,
    max_power_watts: f64,
    avg_heart_rate_bpm: f64,
    max_heart_rate_bpm: f64,
    avg_cadence_rpm: f64,
    avg_incline_percent: f64,
    sample_count: i64,
});

record!(
    /// A missing reading is NaN here, and null in the JSON.
    WorkoutSample {
        t: i64,
        speed_mps: f64,
        power_watts: f64,
        heart_rate_bpm: f64,
        cadence_rpm: f64,
        incline_percent: f64,
        engine: bool,
    }
);

record!(WorkoutPushPayload {
    workout_id: String,
    source: String,
    name: String,
    sport_type: String,
    start_date_local: String,
    start_date_utc: String,
    elapsed_time: i64,
    moving_time: i64,
    distance: f64,
    trainer: bool,
    description: String,
    summary: WorkoutSummary,
    samples: Vec<WorkoutSample>,
});

/// The most samples a payload sends; a longer workout sends every second or third one.
const MAX_SENT_SAMPLES: usize = 10_000;

impl WorkoutMode {
    /// The summary's and the usage data's name for the mode.
    pub fn key(self) -> &'static str {
        match self {
            WorkoutMode::Running => "running",
            WorkoutMode::Biking => "biking",
            WorkoutMode::MockSwim => "mockSwim",
        }
    }
}

pub struct WorkoutRecording {
    mode: WorkoutMode,
    started_at: f64,
    utc_offset_seconds: i32,
    workout_id: String,
    state: Mutex<Recorded>,
}

#[derive(Default)]
struct Recorded {
    samples: Vec<SampleInput>,
    note: String,
    ftp_test: Option<FtpTest>,
    /// The index of the first sample the test counts: samples from before it started don't.
    test_from: usize,
}

impl WorkoutRecording {
    fn payload(&self) -> WorkoutPushPayload {
        let r = self.state.lock().unwrap();
        let last = r.samples.last().cloned().unwrap_or_default();
        let elapsed = last.elapsed_seconds.round() as i64;
        let engine = last.engine_seconds.round() as i64;

        let readings = |f: fn(&SampleInput) -> Option<f64>| r.samples.iter().filter_map(f).collect::<Vec<f64>>();
        let avg = |v: &[f64]| if v.is_empty() { 0.0 } else { v.iter().sum::<f64>() / v.len() as f64 };
        let max = |v: &[f64]| v.iter().cloned().fold(0.0, f64::max);
        let (speed, power, heart) = (readings(|s| s.speed_mps), readings(|s| s.power_watts), readings(|s| s.heart_rate_bpm));
        let summary = WorkoutSummary {
            mode: self.mode.key().into(),
            elapsed_seconds: elapsed,
            engine_seconds: engine,
            distance_meters: last.distance_meters,
            avg_speed_mps: avg(&speed),
            max_speed_mps: max(&speed),
            avg_power_watts: avg(&power),
            max_power_watts: max(&power),
            avg_heart_rate_bpm: avg(&heart),
            max_heart_rate_bpm: max(&heart),
            avg_cadence_rpm: avg(&readings(|s| s.cadence_rpm)),
            avg_incline_percent: avg(&readings(|s| s.incline_percent)),
            sample_count: r.samples.len() as i64,
        };

        let every = r.samples.len().div_ceil(MAX_SENT_SAMPLES).max(1);
        let samples = r
            .samples
            .iter()
            .step_by(every)
            .map(|s| WorkoutSample {
                t: s.elapsed_seconds.round() as i64,
                speed_mps: s.speed_mps.unwrap_or(f64::NAN),
                power_watts: s.power_watts.unwrap_or(f64::NAN),
                heart_rate_bpm: s.heart_rate_bpm.unwrap_or(f64::NAN),
                cadence_rpm: s.cadence_rpm.unwrap_or(f64::NAN),
                incline_percent: s.incline_percent.unwrap_or(f64::NAN),
                engine: s.engine_running,
            })
            .collect();

        let (name, sport_type) = match self.mode {
            WorkoutMode::Running => ("Indoor run", "Run"),
            WorkoutMode::Biking => ("Indoor ride", "Ride"),
            WorkoutMode::MockSwim => ("Mock swim", "Swim"),
        };
        WorkoutPushPayload {
            workout_id: self.workout_id.clone(),
            source: "misavo".into(),
            name: name.into(),
            sport_type: sport_type.into(),
            start_date_local: iso_time(self.started_at + self.utc_offset_seconds as f64),
            start_date_utc: iso_time(self.started_at) + "Z",
            elapsed_time: elapsed,
            moving_time: engine,
            distance: last.distance_meters,
            trainer: true,
            description: r.note.clone(),
            summary,
            samples,
        }
    }

    /// The best average power over the test's window, from one sample a second since the test
    /// started; None without a test or before a whole window is recorded.
    fn ftp_estimate(&self) -> Option<FtpEstimate> {
        let r = self.state.lock().unwrap();
        let test = r.ftp_test?;
        let (window, factor) = match test {
            FtpTest::Ramp => (60, 0.75),
            FtpTest::TwentyMinute => (1200, 0.95),
        };
        let watts: Vec<f64> = r.samples[r.test_from.min(r.samples.len())..].iter().map(|s| s.power_watts.unwrap_or(0.0)).collect();
        if watts.len() < window {
            return None;
        }
        let mut sum: f64 = watts[..window].iter().sum();
        let mut best = sum;
        for i in window..watts.len() {
            sum += watts[i] - watts[i - window];
            best = best.max(sum);
        }
        let best_watts = best / window as f64;
        Some(FtpEstimate {
            test,
            ftp_watts: (best_watts * factor).round() as i32,
            best_watts,
            window_seconds: window as u32,
            factor,
        })
    }

    fn tcx(&self) -> String {
        let p = self.payload();
        let r = self.state.lock().unwrap();
        let sport = match self.mode {
            WorkoutMode::Running => "Running",
            WorkoutMode::Biking => "Biking",
            WorkoutMode::MockSwim => "Other",
        };
        let start = &p.start_date_utc;
        let mut x = String::from("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
        x += "<TrainingCenterDatabase xmlns=\"http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2\" \
              xmlns:ns3=\"http://www.garmin.com/xmlschemas/ActivityExtension/v2\">\n";
        x += &format!("  <Activities>\n    <Activity Sport=\"{sport}\">\n      <Id>{start}</Id>\n");
        x += &format!("      <Lap StartTime=\"{start}\">\n");
        x += &format!("        <TotalTimeSeconds>{}</TotalTimeSeconds>\n", p.elapsed_time);
        x += &format!("        <DistanceMeters>{:.1}</DistanceMeters>\n", p.distance);
        x += &format!("        <MaximumSpeed>{:.2}</MaximumSpeed>\n", p.summary.max_speed_mps);
        x += "        <Calories>0</Calories>\n";
        if p.summary.avg_heart_rate_bpm > 0.0 {
            x += &format!("        <AverageHeartRateBpm><Value>{}</Value></AverageHeartRateBpm>\n", p.summary.avg_heart_rate_bpm.round());
            x += &format!("        <MaximumHeartRateBpm><Value>{}</Value></MaximumHeartRateBpm>\n", p.summary.max_heart_rate_bpm.round());
        }
        x += "        <Intensity>Active</Intensity>\n        <TriggerMethod>Manual</TriggerMethod>\n        <Track>\n";
        for s in &r.samples {
            x += &format!("          <Trackpoint>\n            <Time>{}Z</Time>\n", iso_time(self.started_at + s.elapsed_seconds));
            x += &format!("            <DistanceMeters>{:.1}</DistanceMeters>\n", s.distance_meters);
            if let Some(bpm) = s.heart_rate_bpm {
                x += &format!("            <HeartRateBpm><Value>{}</Value></HeartRateBpm>\n", bpm.round());
            }
            // Cadence is the bike's element; a run's steps go in the extension.
            if let (Some(rpm), WorkoutMode::Biking) = (s.cadence_rpm, self.mode) {
                x += &format!("            <Cadence>{}</Cadence>\n", rpm.round());
            }
            x += "            <Extensions><ns3:TPX>";
            if let Some(v) = s.speed_mps {
                x += &format!("<ns3:Speed>{v:.2}</ns3:Speed>");
            }
            if let (Some(spm), WorkoutMode::Running) = (s.cadence_rpm, self.mode) {
                x += &format!("<ns3:RunCadence>{}</ns3:RunCadence>", spm.round());
            }
            if let Some(w) = s.power_watts {
                x += &format!("<ns3:Watts>{}</ns3:Watts>", w.round());
            }
            x += "</ns3:TPX></Extensions>\n          </Trackpoint>\n";
        }
        x += "        </Track>\n      </Lap>\n";
        if !r.note.is_empty() {
            x += &format!("      <Notes>{}</Notes>\n", xml_escape(&r.note));
        }
        x += "    </Activity>\n  </Activities>\n</TrainingCenterDatabase>\n";
        x
    }
}

/// "YYYY-MM-DDTHH:MM:SS" for seconds since the Unix epoch, to the whole second.
fn iso_time(seconds: f64) -> String {
    let s = seconds.floor() as i64;
    // Days to a civil date, after Howard Hinnant's days_from_civil inverse.
    let z = s.div_euclid(86_400) + 719_468;
    let (era, doe) = (z.div_euclid(146_097), z.rem_euclid(146_097));
    let yoe = (doe - doe / 1460 + doe / 36_524 - doe / 146_096) / 365;
    let doy = doe - (365 * yoe + yoe / 4 - yoe / 100);
    let mp = (5 * doy + 2) / 153;
    let day = doy - (153 * mp + 2) / 5 + 1;
    let month = if mp < 10 { mp + 3 } else { mp - 9 };
    let year = yoe + era * 400 + (month <= 2) as i64;
    let t = s.rem_euclid(86_400);
    format!("{year:04}-{month:02}-{day:02}T{:02}:{:02}:{:02}", t / 3600, t / 60 % 60, t % 60)
}

fn xml_escape(s: &str) -> String {
    s.replace('&', "&amp;").replace('<', "&lt;").replace('>', "&gt;")
}

/// A number, or null for NaN (a missing reading) since JSON has no NaN.
fn number(v: f64) -> String {
    if v.is_finite() { format!("{v}") } else { "null".into() }
}

/// The payload's JSON, camelCase like the server's own: what api/workouts and the webhook get.
pub fn workout_payload_json(p: &WorkoutPushPayload) -> String {
    let s = &p.summary;
    let summary = format!(
        "{{\"mode\":{},\"elapsedSeconds\":{},\"engineSeconds\":{},\"distanceMeters\":{},\"avgSpeedMps\":{},\"maxSpeedMps\":{},\
         \"avgPowerWatts\":{},\"maxPowerWatts\":{},\"avgHeartRateBpm\":{},\"maxHeartRateBpm\":{},\"avgCadenceRpm\":{},\
         \"avgInclinePercent\":{},\"sampleCount\":{}}}",
        json::quote(&s.mode),
        s.elapsed_seconds,
        s.engine_seconds,
        number(s.distance_meters),
        number(s.avg_speed_mps),
        number(s.max_speed_mps),
        number(s.avg_power_watts),
        number(s.max_power_watts),
        number(s.avg_heart_rate_bpm),
        number(s.max_heart_rate_bpm),
        number(s.avg_cadence_rpm),
        number(s.avg_incline_percent),
        s.sample_count,
    );
    let samples: Vec<String> = p
        .samples
        .iter()
        .map(|s| {
            format!(
                "{{\"t\":{},\"speedMps\":{},\"powerWatts\":{},\"heartRateBpm\":{},\"cadenceRpm\":{},\"inclinePercent\":{},\"engine\":{}}}",
                s.t,
                number(s.speed_mps),
                number(s.power_watts),
                number(s.heart_rate_bpm),
                number(s.cadence_rpm),
                number(s.incline_percent),
                s.engine,
            )
        })
        .collect();
    format!(
        "{{\"workoutId\":{},\"source\":{},\"name\":{},\"sportType\":{},\"startDateLocal\":{},\"startDateUtc\":{},\
         \"elapsedTime\":{},\"movingTime\":{},\"distance\":{},\"trainer\":{},\"description\":{},\"summary\":{},\"samples\":[{}]}}",
        json::quote(&p.workout_id),
        json::quote(&p.source),
        json::quote(&p.name),
        json::quote(&p.sport_type),
        json::quote(&p.start_date_local),
        json::quote(&p.start_date_utc),
        p.elapsed_time,
        p.moving_time,
        number(p.distance),
        p.trainer,
        json::quote(&p.description),
        summary,
        samples.join(","),
    )
}

object!(WorkoutRecording, uniffi_misavo_fn_clone_workoutrecording, uniffi_misavo_fn_free_workoutrecording);

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_constructor_workoutrecording_new(
    mode: RustBuffer,
    started_at: f64,
    utc_offset_seconds: i32,
    workout_id: RustBuffer,
    status: &mut RustCallStatus,
) -> u64 {
    call(status, || {
        Ok(new_handle(WorkoutRecording {
            mode: lift(mode),
            started_at,
            utc_offset_seconds,
            workout_id: lift_str(workout_id),
            state: Mutex::new(Recorded::default()),
        }))
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutrecording_append(handle: u64, input: RustBuffer, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<WorkoutRecording>(handle) };
        let mut sample: SampleInput = lift(input);
        // A heart rate of 0 is no reading: a quiet strap, not a stopped heart.
        sample.heart_rate_bpm = sample.heart_rate_bpm.filter(|&bpm| bpm > 0.0);
        this.state.lock().unwrap().samples.push(sample);
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutrecording_ftp_estimate(handle: u64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<WorkoutRecording>(handle) };
        Ok(lower(&this.ftp_estimate()))
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutrecording_is_empty(handle: u64, status: &mut RustCallStatus) -> i8 {
    call(status, || {
        let this = unsafe { take::<WorkoutRecording>(handle) };
        let empty = this.state.lock().unwrap().samples.is_empty();
        Ok(empty as i8)
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutrecording_mode(handle: u64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<WorkoutRecording>(handle) };
        Ok(lower(&this.mode))
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutrecording_payload(handle: u64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<WorkoutRecording>(handle) };
        Ok(lower(&this.payload()))
    })
}

/// A test counts from the samples after this call; None stops the estimate.
#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutrecording_set_ftp_test(handle: u64, test: RustBuffer, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<WorkoutRecording>(handle) };
        let mut r = this.state.lock().unwrap();
        r.ftp_test = lift(test);
        r.test_from = r.samples.len();
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutrecording_set_note(handle: u64, note: RustBuffer, status: &mut RustCallStatus) {
    call(status, || {
        let this = unsafe { take::<WorkoutRecording>(handle) };
        this.state.lock().unwrap().note = lift_str(note);
        Ok(())
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_method_workoutrecording_tcx(handle: u64, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || {
        let this = unsafe { take::<WorkoutRecording>(handle) };
        Ok(lower_str(this.tcx()))
    })
}

#[no_mangle]
pub extern "C" fn uniffi_misavo_fn_func_workout_payload_json(payload: RustBuffer, status: &mut RustCallStatus) -> RustBuffer {
    call(status, || Ok(lower_str(workout_payload_json(&lift(payload)))))
}
