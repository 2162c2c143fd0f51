/*
 * Exercises EquipmentLog, which records connection, service, device-info, reading and control
 * events, each stamped with a caller-supplied time in seconds. The log then answers with the
 * workout's devices and a JSON report. The first test plays a whole workout: it starts at 10 and
 * ends at 1210, and the trainer drops once at 300 and reconnects. The second test shows that the
 * log reports nothing when there is no workout, or when a workout has no devices. Both tests share
 * the Context, whose version and OS strings the report echoes back.
 */
using System.Text;
using System.Text.Json;
using uniffi.misavo;
using Xunit;

namespace Misavo.Tests;

public class EquipmentLogTests
{
    private const string Trainer = "C0FFEE123456", Strap = "A1B2C3D4E5F6";
    /// <summary>
    /// The report copies the first two values into appVersion and os, which the first test checks.
    /// </summary>
    private static readonly EquipmentContext Context = new("1.4.2", "Windows 10.0.22631.0", null);

    [Fact]
    public void ReportDescribesTheWorkoutsEquipmentAsTheReportsWindowReadsIt()
    {
        using var log = new EquipmentLog();
        log.Connecting(Trainer, "KICKR CORE 5A3F", 1);
        log.Connected(Trainer, "KICKR CORE 5A3F", 2);
        log.Services(Trainer, ["00001826-0000-1000-8000-00805f9b34fb"]);
        // This raw value ends in a NUL, and the firmware below is padded with spaces; the check on
        // devices[0] expects both trimmed away.
        log.DeviceInfo(Trainer, DeviceInfoField.Manufacturer, Encoding.UTF8.GetBytes("Wahoo Fitness\0"));
        log.DeviceInfo(Trainer, DeviceInfoField.Firmware, Encoding.UTF8.GetBytes(" 4.2.1 "));

        // The workout ends at 1210, so it lasts 1210 − 10 = 1200 s, which is the expected
        // workoutSeconds; Biking comes out in the report as "ride".
        log.StartWorkout("0f8fad5b-d9cb-469f-a165-70867728950e", WorkoutMode.Biking, 10);
        log.Reading(Trainer, EquipmentRole.Power, 11);
        log.ControlSent(Trainer, EquipmentRole.Erg, 12);
        log.Reading(Trainer, EquipmentRole.Cadence, 13);
        log.Disconnected(Trainer, dropped: true, 300);
        log.Connecting(Trainer, "KICKR CORE 5A3F", 301);
        log.Connected(Trainer, "KICKR CORE 5A3F", 303);
        // The strap connects without a Connecting call first, and it still joins the workout's
        // devices.
        log.Connected(Strap, "TICKR 6E4F", 400);
        log.Reading(Strap, EquipmentRole.HeartRate, 401);
        log.EndWorkout(1210);

        var devices = log.WorkoutDevices();
        Assert.Equal([Trainer, Strap], devices.Select(d => d.Id));
        // Erg is expected after Cadence, although ControlSent came before the cadence reading.
        Assert.Equal([EquipmentRole.Power, EquipmentRole.Cadence, EquipmentRole.Erg], devices[0].Roles);
        // No model was ever sent, so Model stays null.
        Assert.Equal(("Wahoo Fitness", null, "4.2.1"), (devices[0].Manufacturer, devices[0].Model, devices[0].Firmware));

        // The trainer's note is padded, and the report is expected to trim it; the strap's worked
        // flag is null and its note is empty.
        var json = log.ReportJson([new(Trainer, false, "  Dropped once  "), new(Strap, null, "")], Context);
        using var report = JsonDocument.Parse(json!);
        var root = report.RootElement;
        Assert.Equal("ride", root.GetProperty("workoutKind").GetString());
        Assert.Equal(1200, root.GetProperty("workoutSeconds").GetDouble());
        Assert.Equal(("1.4.2", "Windows 10.0.22631.0"), (root.GetProperty("appVersion").GetString(), root.GetProperty("os").GetString()));
        var trainer = root.GetProperty("devices")[0];
        // The serial in the advertised name stays home.
        Assert.Equal("KICKR CORE", trainer.GetProperty("name").GetString());
        Assert.Equal(("Wahoo Fitness", "4.2.1"), (trainer.GetProperty("manufacturer").GetString(), trainer.GetProperty("firmware").GetString()));
        Assert.Equal(["power", "cadence", "ERG"], trainer.GetProperty("roles").EnumerateArray().Select(r => r.GetString()));
        // This one drop is the Disconnected event at 300 with dropped set.
        Assert.Equal(1, trainer.GetProperty("drops").GetDouble());
        Assert.Equal((JsonValueKind.False, "Dropped once"), (trainer.GetProperty("worked").ValueKind, trainer.GetProperty("note").GetString()));
        var strap = root.GetProperty("devices")[1];
        // A null worked flag is written as a JSON null, not left out.
        Assert.Equal(("TICKR", JsonValueKind.Null), (strap.GetProperty("name").GetString(), strap.GetProperty("worked").ValueKind));
    }

    [Fact]
    public void NothingToReportWithoutAWorkoutOrItsDevices()
    {
        using var log = new EquipmentLog();
        // Before any event, Device is null, the device list is empty and ReportJson returns null.
        Assert.Null(log.Device(Strap));
        Assert.Empty(log.WorkoutDevices());
        Assert.Null(log.ReportJson([], Context));

        // A strap that dropped before the start takes no part in the workout.
        log.Connected(Strap, "TICKR 6E4F", 1);
        log.Disconnected(Strap, true, 2);
        log.StartWorkout("7c9e6679-7425-40de-944b-e07fc1f90ae7", WorkoutMode.Running, 3);
        log.EndWorkout(60);
        // The strap stays known by its full advertised name even though it is left out of the
        // workout.
        Assert.Equal("TICKR 6E4F", log.Device(Strap)!.Name);
        Assert.Empty(log.WorkoutDevices());
        Assert.Null(log.ReportJson([], Context));
    }
}
