using uniffi.misavo;
using Xunit;

namespace Misavo.Tests;

public class ProtocolTests
{
    private const string HeartRateService = "0000180d-0000-1000-8000-00805f9b34fb";

    private static (string Field, uint Needed, uint Len) Truncated(Func<byte[], object> decode, params byte[] bytes)
    {
        var error = Assert.Throws<DecodeException.Truncated>(() => decode(bytes));
        return (error.@field, error.needed, error.len);
    }

    [Fact]
    public void DecodesEachSensorNotification()
    {
        Assert.Equal(new HeartRate(0x00, 72), MisavoMethods.DecodeHeartRate([0x00, 72]));
        Assert.Equal(new HeartRate(0x01, 300), MisavoMethods.DecodeHeartRate([0x01, 0x2C, 0x01]));
        Assert.Equal(new CyclingPower(0x0000, 250), MisavoMethods.DecodeCyclingPower([0x00, 0x00, 0xFA, 0x00]));

        // Wheel and crank counters: the cadence is 3 revolutions in 2048/1024 s, across both
        // counters wrapping. The first sample has nothing to compare with.
        Assert.Null(MisavoMethods.DecodeCyclingCadence([0x03, 0x10, 0, 0, 0, 0x00, 0x04, 0xFF, 0xFF, 0x00, 0xFC]).CadenceRpm);
        Assert.Equal(90, MisavoMethods.DecodeCyclingCadence([0x03, 0x14, 0, 0, 0, 0x00, 0x0C, 0x02, 0x00, 0x00, 0x04]).CadenceRpm);

        // 3 m/s, 170 steps a minute, 1000.0 m.
        Assert.Equal(new RunningSpeedCadence(0x02, 3, 170, 1000),
            MisavoMethods.DecodeRunningSpeedCadence([0x02, 0x00, 0x03, 170, 0x10, 0x27, 0x00, 0x00]));

        // Speed 60.00 km/h, cadence 90, power 150 W, heart rate 140.
        Assert.Equal(new IndoorBikeData(0x0244, 6000 / 360.0, 90, null, 150, 140),
            MisavoMethods.DecodeIndoorBikeData([0x44, 0x02, 0x70, 0x17, 0xB4, 0x00, 0x96, 0x00, 140]));

        // Speed 10.00 km/h, 2500 m, 2.0 % incline (then the ramp angle), the force on the belt, 200 W.
        Assert.Equal(new TreadmillData(0x100C, 1000 / 360.0, 2500, 2.0, null, 200),
            MisavoMethods.DecodeTreadmillData([0x0C, 0x10, 0xE8, 0x03, 0xC4, 0x09, 0x00, 0x14, 0x00, 0x00, 0x00, 0x00, 0x00, 0xC8, 0x00]));
    }

    [Fact]
    public void ShortPacketsAreTruncatedErrors()
    {
        Assert.Equal(("flags", 1u, 0u), Truncated(b => MisavoMethods.DecodeHeartRate(b)));
        Assert.Equal(("heart_rate", 3u, 2u), Truncated(b => MisavoMethods.DecodeHeartRate(b), 0x01, 0x2C));
        Assert.Equal(("instantaneous_power", 4u, 3u), Truncated(b => MisavoMethods.DecodeCyclingPower(b), 0x00, 0x00, 0xFA));
        Assert.Equal(("last_crank_event_time", 5u, 4u), Truncated(b => MisavoMethods.DecodeCyclingCadence(b), 0x02, 0x0A, 0x00, 0x00));
        Assert.Equal(("total_distance", 8u, 4u), Truncated(b => MisavoMethods.DecodeRunningSpeedCadence(b), 0x02, 0x00, 0x03, 170));
        Assert.Equal(("heart_rate", 9u, 8u),
            Truncated(b => MisavoMethods.DecodeIndoorBikeData(b), 0x44, 0x02, 0x70, 0x17, 0xB4, 0x00, 0x96, 0x00));
        Assert.Equal(("power_output", 8u, 6u), Truncated(b => MisavoMethods.DecodeTreadmillData(b), 0x00, 0x10, 0xE8, 0x03, 0x00, 0x00));
    }

    [Fact]
    public void ControlPointRequestsAndResponses()
    {
        Assert.Equal([0x00], MisavoMethods.EncodeRequestControl());
        Assert.Equal([0x05, 0xFA, 0x00], MisavoMethods.EncodeSetTargetPower(250));
        // A target below zero is no target.
        Assert.Equal([0x05, 0x00, 0x00], MisavoMethods.EncodeSetTargetPower(-20));
        // -2.5 % in 0.01 %, no wind, rolling 0.004 and wind 0.51 kg/m.
        Assert.Equal([0x11, 0x00, 0x00, 0x06, 0xFF, 0x28, 0x33], MisavoMethods.EncodeSetSimulation(-2.5));
        Assert.Equal([0x08, 0x01], MisavoMethods.EncodeStop());

        Assert.Equal(new ControlResult.Success(), MisavoMethods.DecodeControlResponse([0x80, 0x05, 0x01]));
        Assert.Equal(new ControlResult.ControlNotPermitted(), MisavoMethods.DecodeControlResponse([0x80, 0x05, 0x05]));
        Assert.Equal(new ControlResult.Unexpected(0x09), MisavoMethods.DecodeControlResponse([0x80, 0x11, 0x09]));
        // Not a response at all: no exception reaches the caller.
        Assert.Equal(new ControlResult.Unexpected(0x12), MisavoMethods.DecodeControlResponse([0x12]));
    }

    [Fact]
    public void RideShiftersChangeGearOnEachPress()
    {
        byte[] released = [0x23, 0x08, 0xFF, 0xFF, 0xFF, 0xFF, 0x0F];
        byte[] rightShiftUp = [0x23, 0x08, 0xFF, 0xDF, 0xFF, 0xFF, 0x0F];
        byte[] rightShiftUpAndLeftShiftDown = [0x23, 0x08, 0xFF, 0xDB, 0xFF, 0xFF, 0x0F];

        // As SensorStore feeds them: only a change of buttons asks for a shift, and only the
        // newly pressed shifter counts.
        uint previous = 0;
        var shifts = new List<sbyte>();
        foreach (var packet in new[] { released, rightShiftUp, rightShiftUp, rightShiftUpAndLeftShiftDown, released })
        {
            var controls = MisavoMethods.DecodeZwiftRide(packet)!;
            if (controls.Pressed == previous) continue;
            shifts.Add(MisavoMethods.ZwiftRideShift(previous, controls.Pressed, false));
            previous = controls.Pressed;
        }
        // Harder is a gear down, since each gear up eases the grade.
        Assert.Equal(new sbyte[] { -1, 1, 0 }, shifts);

        // With a controller linked for each hand, the right one gears harder whichever shifter.
        Assert.Equal(1, MisavoMethods.ZwiftRideShift(0, 0x2000, false));
        Assert.Equal(-1, MisavoMethods.ZwiftRideShift(0, 0x2000, true));
    }

    [Fact]
    public void RidePaddlesSteerAndPowerUpTogglesAutopilot()
    {
        // Released buttons and the right paddle pulled full (location 1, zigzag 100).
        var controls = MisavoMethods.DecodeZwiftRide(
            [0x23, 0x08, 0xFF, 0xFF, 0xFF, 0xFF, 0x0F, 0x12, 0x07, 0x0A, 0x05, 0x08, 0x01, 0x10, 0xC8, 0x01]);
        Assert.Equal(new RideControls(0, 0, 100), controls);
        Assert.Equal(1, MisavoMethods.ZwiftRideSteer(controls!));

        var powerUp = MisavoMethods.DecodeZwiftRide([0x23, 0x08, 0xFF, 0xF7, 0xFF, 0xFF, 0x0F])!.Pressed;
        Assert.True(MisavoMethods.ZwiftRideAutopilotPressed(0, powerUp));
        Assert.False(MisavoMethods.ZwiftRideAutopilotPressed(powerUp, powerUp));

        // An idle message and a cut-off key message carry no controls.
        Assert.Null(MisavoMethods.DecodeZwiftRide([0x19, 0x10, 0x01]));
        Assert.Null(MisavoMethods.DecodeZwiftRide([0x23, 0x08, 0xFF]));
    }

    [Fact]
    public void DefaultGearIsFlatAndEachGearUpEases()
    {
        var gear = MisavoMethods.VirtualGearDefault();
        Assert.InRange(gear, 1, MisavoMethods.VirtualGearCount());
        Assert.Equal(0, MisavoMethods.VirtualGearGrade(gear, 8), 9);
        Assert.True(MisavoMethods.VirtualGearGrade((byte)(gear + 1), 8) < 0);
        Assert.True(MisavoMethods.VirtualGearGrade((byte)(gear - 1), 8) > 0);

        // A trainer that reports no speed rides at the speed its power gives on the flat.
        Assert.InRange(MisavoMethods.VirtualSpeedMps(200), 8, 9.5);
        Assert.Equal(0, MisavoMethods.VirtualSpeedMps(0));
    }

    [Fact]
    public void DevicesListShowsUsableServicesAndWithAllDevicesAnyNamedOne()
    {
        string[] unknown = ["0000fe9f-0000-1000-8000-00805f9b34fb"];
        Assert.True(MisavoMethods.DeviceAccepted(null, [HeartRateService], false));
        Assert.False(MisavoMethods.DeviceAccepted("Pixel 9", unknown, false));
        Assert.True(MisavoMethods.DeviceAccepted("Pixel 9", unknown, true));
        Assert.False(MisavoMethods.DeviceAccepted(null, unknown, true));
    }
}
