/*
 * Exercises a workout recording and the distance helpers through the uniffi.misavo bindings. A
 * recording is built from appended samples and read back four ways: as a payload record, as that
 * payload's JSON, as a TCX document and as an FTP estimate. DistanceTracker and LandscapeTravel
 * are fed timed readings and checked for the meters they add up. The push client tests also use
 * Ride, so its fixed start, offset and values set their numbers too.
 */
using System.Text.Json;
using System.Xml.Linq;
using uniffi.misavo;
using Xunit;

namespace Misavo.Tests;

public class RecordingTests
{
    // 2026-01-01 10:00:00 UTC, five hours behind.
    const double StartedAt = 1767261600;

    /// <summary>
    /// Builds a biking recording with a UTC offset of -18000 s and one sample per watt value,
    /// sample i lying i seconds in and i * 8 m along; a null entry gives a sample without power.
    /// </summary>
    internal static WorkoutRecording Ride(params double?[] watts)
    {
        var recording = new WorkoutRecording(WorkoutMode.Biking, StartedAt, -18000, "3f2a");
        for (int i = 0; i < watts.Length; i++)
            recording.Append(new SampleInput(i, i, i * 8.0, 8, watts[i], 140, 90, null, true));
        return recording;
    }

    [Fact]
    public void PayloadSummarisesTheSamplesAndItsJsonCarriesThem()
    {
        var recording = Ride(100, 200, null);
        recording.SetNote("Legs & lungs");
        var payload = recording.Payload();

        // The local start is the UTC start moved by the offset: 10:00 minus 18000 s gives 05:00,
        // written with no zone suffix.
        Assert.Equal(("2026-01-01T05:00:00", "2026-01-01T10:00:00Z"), (payload.StartDateLocal, payload.StartDateUtc));
        // Samples at 0, 1 and 2 s span 2 s, and the last sample's 16 m (2 * 8) is the distance.
        Assert.Equal((2L, 2L, 16.0), (payload.ElapsedTime, payload.MovingTime, payload.Distance));
        // Power is averaged over present readings only, (100 + 200) / 2 = 150, yet the count still
        // includes the sample without power.
        Assert.Equal((150.0, 200.0, 3L), (payload.Summary.AvgPowerWatts, payload.Summary.MaxPowerWatts, payload.Summary.SampleCount));
        // The missing reading reaches C# as NaN, not null.
        Assert.True(double.IsNaN(payload.Samples[2].PowerWatts));

        using var json = JsonDocument.Parse(MisavoMethods.WorkoutPayloadJson(payload));
        var root = json.RootElement;
        Assert.Equal("3f2a", root.GetProperty("workoutId").GetString());
        Assert.Equal("Legs & lungs", root.GetProperty("description").GetString());
        Assert.Equal(150, root.GetProperty("summary").GetProperty("avgPowerWatts").GetDouble());
        // A missing reading is null, since JSON has no NaN.
        Assert.Equal(JsonValueKind.Null, root.GetProperty("samples")[2].GetProperty("powerWatts").ValueKind);
    }

    [Fact]
    public void TcxHoldsEachSampleAndTheNote()
    {
        var recording = Ride(100, 200);
        recording.SetNote("<hard>");
        // The note reads back unchanged after parsing, so its angle brackets must be escaped in
        // the TCX text.
        var tcx = XDocument.Parse(recording.Tcx());
        XNamespace ns = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2";
        XNamespace tpx = "http://www.garmin.com/xmlschemas/ActivityExtension/v2";

        var activity = tcx.Descendants(ns + "Activity").Single();
        Assert.Equal("Biking", activity.Attribute("Sport")!.Value);
        Assert.Equal("<hard>", activity.Element(ns + "Notes")!.Value);
        var points = activity.Descendants(ns + "Trackpoint").ToList();
        // Each trackpoint time is the UTC start plus the sample's first value in seconds.
        Assert.Equal(["2026-01-01T10:00:00Z", "2026-01-01T10:00:01Z"], points.Select(p => p.Element(ns + "Time")!.Value));
        Assert.Equal(["100", "200"], points.Select(p => p.Descendants(tpx + "Watts").Single().Value));
    }

    [Fact]
    public void AZeroHeartRateIsNoReading()
    {
        // A strap gone quiet is recorded as 0 bpm, as the app records it.
        var recording = new WorkoutRecording(WorkoutMode.Biking, StartedAt, 0, "3f2a");
        recording.Append(new SampleInput(0, 0, 0, 8, 200, 150, 90, null, true));
        recording.Append(new SampleInput(1, 1, 8, 8, 200, 0, 90, null, true));
        var payload = recording.Payload();

        // The 0 bpm sample is left out of both average and maximum, leaving only the 150 bpm
        // reading.
        Assert.Equal((150.0, 150.0), (payload.Summary.AvgHeartRateBpm, payload.Summary.MaxHeartRateBpm));
        Assert.True(double.IsNaN(payload.Samples[1].HeartRateBpm));
        XNamespace ns = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2";
        var points = XDocument.Parse(recording.Tcx()).Descendants(ns + "Trackpoint").ToList();
        // The second trackpoint has no HeartRateBpm element at all, hence the null.
        Assert.Equal(["150", null], points.Select(p => p.Element(ns + "HeartRateBpm")?.Value));
    }

    [Fact]
    public void FtpEstimateTakesTheBestMinuteSinceTheTestStarted()
    {
        // The 500 W before the test started don't count.
        var recording = Ride(Enumerable.Repeat<double?>(500, 30).ToArray());
        recording.SetFtpTest(FtpTest.Ramp);
        // No sample has arrived since the test was set, so there is nothing to estimate from.
        Assert.Null(recording.FtpEstimate());

        for (int i = 0; i < 120; i++)
            recording.Append(new SampleInput(30 + i, 30 + i, 0, null, i < 60 ? 200 : 300, null, null, null, true));
        var estimate = recording.FtpEstimate();
        Assert.NotNull(estimate);
        // The best 60 s window is the 300 W stretch, and 225 W is three quarters of it.
        Assert.Equal((FtpTest.Ramp, 225, 300.0, 60u), (estimate.Test, estimate.FtpWatts, estimate.BestWatts, estimate.WindowSeconds));
    }
}

public class TravelTests
{
    [Fact]
    public void DistanceFollowsTheMachinesCountThroughARestartAndALostLink()
    {
        using var distance = new DistanceTracker();
        distance.StartWorkout();
        // The first count only sets a baseline, so distance starts at 0; the flag is true while a
        // count is followed and false when distance comes from speed.
        Assert.Equal(new DistanceReading(0, true), distance.Track(0, 3, 1000));
        Assert.Equal(10, distance.Track(1, 3, 1010).Meters);
        // The machine started its count again: nothing is lost.
        Assert.Equal(10, distance.Track(2, 3, 5).Meters);
        // After the restart 5 is the baseline, so 20 adds 15 to the 10 already held.
        Assert.Equal(25, distance.Track(3, 3, 20).Meters);
        // A packet without the count, as a machine splits its data, leaves it to the next one.
        Assert.Equal(new DistanceReading(25, true), distance.Track(3.5, 3, null));
        Assert.Equal(35, distance.Track(4, 3, 30).Meters);

        Assert.Equal(35, distance.LinkLost(true));
        // After the lost link, 900 is taken as a new baseline rather than a jump of 870 m.
        Assert.Equal(35, distance.Track(10, 3, 900).Meters);
        Assert.Equal(0, distance.LinkLost(false));
    }

    [Fact]
    public void DistanceFromSpeedWhereTheMachineHasNoCount()
    {
        using var distance = new DistanceTracker();
        distance.StartWorkout();
        distance.Track(0, 2, null);
        // With no count, distance is speed times elapsed time: 2 m/s over 1.5 s is 3 m, and the
        // later call adds 2 * 5 = 10.
        Assert.Equal(new DistanceReading(3, false), distance.Track(1.5, 2, null));
        // A long silence counts for five seconds at most.
        Assert.Equal(13, distance.Track(100, 2, null).Meters);
    }

    [Fact]
    public void LandscapeWalksDistancePowerAndAWorkoutsFreshStart()
    {
        using var travel = new LandscapeTravel();
        travel.Update(new TravelInput(0, null, null, 200));
        // Power alone moves the distance at the binding's virtual speed for 200 W over 2 s,
        // compared to 6 decimal places.
        Assert.Equal(MisavoMethods.VirtualSpeedMps(200) * 2, travel.Update(new TravelInput(2, null, null, 200)).Meters, 6);

        travel.Reset();
        travel.Update(new TravelInput(0, 4200, null, null));
        Assert.Equal(30, travel.Update(new TravelInput(1, 4230, null, null)).Meters);
        // The workout's distance starting again from zero doesn't walk back.
        Assert.Equal(30, travel.Update(new TravelInput(2, 0, null, null)).Meters);
        // 0 became the new baseline, so 5 adds 5 m to the 30.
        Assert.Equal(35, travel.Update(new TravelInput(3, 5, null, null)).Meters);
    }
}
