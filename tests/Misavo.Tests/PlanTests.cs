/*
 * Checks WorkoutPlan as it is read from three sources: the creator's DraftPlan JSON, Zwift .zwo
 * XML, and the built-in plans. It also checks the helpers that act on a running plan. Begin fixes
 * the engine time and distance that the plan counts from, and Cursor(time, meters) then reports
 * the current step, how far into it the rider is, and the next target. PlanErgDriver turns those
 * cursors into ERG commands, RampTestWatch decides when a ramp test ends, and PowerSmoother
 * averages power samples. Plans and helpers are disposable, so each test releases them with using
 * or in a loop.
 */
using Misavo;
using uniffi.misavo;
using Xunit;

namespace Misavo.Tests;

public class PlanTests
{
    /// <summary>
    /// Each DraftEntry holds one step; the defaults of 150 W, a 9:30 pace and ERG on are what the
    /// tests below rely on when they leave them out.
    /// </summary>
    private static DraftEntry Step(string name, string duration, string watts = "150", string pace = "9:30", bool erg = true) =>
        new(new DraftStep { Name = name, Duration = duration, Watts = watts, Pace = pace, Erg = erg });

    /// <summary>
    /// Returns the message of the PlanException.Invalid thrown by FromJson; the tests compare it
    /// word for word.
    /// </summary>
    private static string Refusal(string json) =>
        Assert.Throws<PlanException.Invalid>(() => WorkoutPlan.FromJson(json, null)).Message;

    [Fact]
    public void ReadsBackTheJsonTheWorkoutCreatorWrites()
    {
        // The starter ride (a 120→180 W warmup, 200 W main, 110 W cooldown) with a block added.
        var draft = new DraftPlan { Name = "Over-unders", HideClock = true };
        // Index 2 puts the block between Main and Cooldown; with RepeatCount "2" it expands to two
        // Over/Under pairs.
        draft.Entries.Insert(2, new DraftEntry(
            new DraftStep { Name = "Over", Duration = "2:00", Watts = "260" },
            new DraftStep { Name = "Under", Duration = "1:00", Watts = "180", Erg = false })
        { IsBlock = true, RepeatCount = "2" });

        using var plan = WorkoutPlan.FromJson(draft.Json(), null);

        Assert.Equal("Over-unders", plan.Name());
        Assert.Equal(PlanSport.Bike, plan.Sport());
        Assert.True(plan.HideClock());
        // True because at least one step keeps ERG on, even though every Under turns it off.
        Assert.True(plan.UsesErg());
        var steps = plan.Steps();
        Assert.Equal(new[] { "Warmup", "Main", "Over", "Under", "Over", "Under", "Cooldown" }, steps.Select(s => s.Name));
        Assert.Equal((120.0, 180.0), (steps[0].StartValue, steps[0].EndValue));
        Assert.False(steps[3].Erg);
        // Warmup and Main take 1800 s, and one Over/Under pair adds 120 + 60 = 180 s, so the
        // second Over starts at 1980 s.
        Assert.Equal(1800 + 180, steps[4].CumulativeStart);
        // 1800 + 2 × 180 = 2160 s, so the 2460 s total leaves 300 s for the cooldown.
        Assert.Equal(2460, plan.TotalDuration());
    }

    [Fact]
    public void ReadsBackANameBeyondTheBasicPlaneThatTheCreatorEscapes()
    {
        // The creator's JSON escapes 🚴 as a surrogate pair, \uD83D\uDEB4.
        var draft = new DraftPlan { Name = "Hills 🚴" };
        // A new DraftPlan already holds the starter entries, so its first step can be renamed
        // directly.
        draft.Entries[0].Steps[0].Name = "Spin 🚴";

        using var plan = WorkoutPlan.FromJson(draft.Json(), null);

        Assert.Equal("Hills 🚴", plan.Name());
        Assert.Equal("Spin 🚴", plan.Steps()[0].Name);
    }

    [Fact]
    public void RefusesAnInvalidPlanWithAMessageForTheCreator()
    {
        var draft = new DraftPlan { Entries = [Step("Warmup", "5:00"), Step("Main", "20:00", watts: "-20")] };
        // Steps are numbered from 1 in the message, so the second entry is "Step 2".
        Assert.Equal("Step 2: watts can't be below 0", Refusal(draft.Json()));

        var run = new DraftPlan { Sport = PlanSport.Run, Entries = [Step("Main", "10:00", pace: "fast")] };
        Assert.Equal("Step 1: \"fast\" is not a pace like 9:30", Refusal(run.Json()));

        // 20 minutes at 9:30 a mile already runs past the 1-mile mark.
        run.Entries = [Step("Main", "20:00"), Step("Out", "to 1 mi")];
        // 20 minutes at 9:30 a mile covers about 20 / 9.5 ≈ 2.1 mi, so a "to 1 mi" mark after it
        // can't be reached.
        Assert.Equal("Step 2: the plan is already past 1 mi here", Refusal(run.Json()));

        Assert.Equal("The plan has no steps", Refusal("{\"version\":1,\"name\":\"T\",\"sport\":\"bike\",\"steps\":[]}"));
    }

    [Fact]
    public void CursorWalksTimeAndDistanceStepsFromWhereThePlanBegan()
    {
        var draft = new DraftPlan
        {
            Sport = PlanSport.Run,
            Entries = [Step("Easy", "1:00", pace: "10:00"), Step("Fast", "400 m", pace: "8:00"), Step("Out", "to 1 mi", pace: "9:00")],
        };
        using var plan = WorkoutPlan.FromJson(draft.Json(), null);
        // Begun mid-workout: 100 engine seconds and 50 m in.
        plan.Begin(100, 50);

        var easy = plan.Cursor(130, 130);
        Assert.Equal((0u, 30.0, 30.0), (easy.StepIndex, easy.ElapsedInStep, easy.RemainingInStep));
        Assert.Null(easy.RemainingMeters);
        // A time step has no RemainingMeters. The next step's pace is 8:00 a mile, which is
        // 1609.344 m in 480 s, and that speed is given as a target in m/s.
        Assert.Equal(1609.344 / 480, easy.NextTarget);

        // The time step ends at 160 s; the 400 m count from the distance there.
        Assert.Equal(1u, plan.Cursor(160, 200).StepIndex);
        var fast = plan.Cursor(170, 400);
        // At 400 m, half of the 400 m step is done and 200 m are left.
        Assert.Equal((1u, 200.0, 0.5), (fast.StepIndex, fast.RemainingMeters, fast.FractionThroughStep));

        // The mark is a mile from where the plan began, and it is the last step.
        var last = plan.Cursor(400, 600);
        Assert.Equal(2u, last.StepIndex);
        // The mark is at 50 + 1609.344 = 1659.344 m; at 600 m, 1059.344 m remain.
        Assert.Equal(1059.344, last.RemainingMeters!.Value, 6);
        Assert.Null(last.NextTarget);

        // 1659.4 m is just past the mark, so the plan is finished while StepIndex stays on the
        // last step.
        var done = plan.Cursor(500, 1659.4);
        Assert.True(done.Finished);
        Assert.Equal((2u, 3u, 1.0), (done.StepIndex, done.StepCount, done.FractionThroughPlan));

        // Begin starts the plan over.
        plan.Begin(0, 0);
        Assert.Equal((0u, false), (plan.Cursor(0, 0).StepIndex, plan.Cursor(0, 0).Finished));
    }

    [Fact]
    public void ReadsAZwoWorkoutAsSharesOfTheFtp()
    {
        const string zwo = """
            <workout_file>
              <name>Sweet spot</name>
              <sportType>bike</sportType>
              <workout>
                <Warmup Duration="300" PowerLow="0.5" PowerHigh="0.75"/>
                <IntervalsT Repeat="2" OnDuration="60" OffDuration="30" OnPower="1.1" OffPower=".5">
                  <textevent timeoffset="0" message="Go &amp; hold"/>
                </IntervalsT>
                <FreeRide Duration="120" FlatRoad="1"/>
              </workout>
            </workout_file>
            """;
        // With an FTP of 200, each share becomes watts: warmup 0.5–0.75 gives 100→150, 1.1 gives
        // 220 and ".5" gives 100.
        using var plan = WorkoutPlan.FromZwo(zwo, "sweet-spot", 200);

        Assert.Equal("Sweet spot", plan.Name());
        Assert.Equal(
            new (double, double, bool)[] { (100, 150, false), (220, 220, false), (100, 100, false), (220, 220, false), (100, 100, false), (0, 0, true) },
            plan.Steps().Select(s => (Math.Round(s.StartValue, 6), Math.Round(s.EndValue, 6), s.Open)));
        // 300 + 2 × (60 + 30) + 120 = 600 s; the textevent adds no step, and the FreeRide is an
        // open step with no watts.
        Assert.Equal(600, plan.TotalDuration());

        // ftpOverride stands in for a missing FTP; with neither there are no watts.
        using var fixedFtp = WorkoutPlan.FromZwo(zwo.Replace("<workout>", "<ftpOverride>300</ftpOverride><workout>"), null, null);
        // The override stands in for the missing FTP: 1.1 × 300 = 330 W.
        Assert.Equal(330, fixedFtp.Steps()[1].StartValue, 6);
        var refusal = Assert.Throws<PlanException.Invalid>(() => WorkoutPlan.FromZwo(zwo, null, null));
        Assert.Equal("Set your FTP first: a .zwo workout's power is a share of it", refusal.Message);
    }

    [Fact]
    public void BuiltInPlansHoldBothFtpTests()
    {
        // The plans are disposed in the finally block, so they are released even when an assertion
        // fails.
        var plans = MisavoMethods.BuiltinPlans();
        try
        {
            Assert.Contains(plans, p => p.FtpTest() == FtpTest.Ramp && p.Sport() == PlanSport.Bike && p.UsesErg());
            // The 20-minute test is recognised by an open step of 1200 s.
            Assert.Contains(plans, p => p.FtpTest() == FtpTest.TwentyMinute && p.Steps().Any(s => s.Open && s.Duration == 1200));
        }
        finally
        {
            foreach (var plan in plans) plan.Dispose();
        }
    }

    [Fact]
    public void ErgDriverFollowsThePlanWithTheRidersOffset()
    {
        var draft = new DraftPlan { Entries = [Step("Work", "1:00", watts: "200"), Step("Spin", "1:00", erg: false)] };
        using var plan = WorkoutPlan.FromJson(draft.Json(), null);
        plan.Begin(0, 0);
        using var driver = new PlanErgDriver();
        // Each call builds a cursor at distance 0 with t used as both time and the driver's clock;
        // manual is passed through as it is, null by default.
        ErgAction Act(double t, bool engine = true, bool? manual = null) =>
            driver.Action(plan.Cursor(t, 0), PlanSport.Bike, engine, manual, t);

        // Not against a standing crank.
        Assert.Equal(new ErgAction.NoChange(), Act(0, engine: false));
        // The first target is sent, and the same target a second later is not sent again.
        Assert.Equal(new ErgAction.SetTarget(200), Act(1));
        Assert.Equal(new ErgAction.NoChange(), Act(2));
        // AdjustOffset returns the offset now in force, which is added to the plan's watts.
        Assert.Equal(5, driver.AdjustOffset(5));
        Assert.Equal(new ErgAction.SetTarget(205), Act(3));
        // After a release the same target is sent again.
        Assert.Equal(new ErgAction.Release("Trainer dropped"), driver.Release("Trainer dropped"));
        // A second release in a row gives NoChange.
        Assert.Equal(new ErgAction.NoChange(), driver.Release("Trainer dropped"));
        Assert.Equal(new ErgAction.SetTarget(205), Act(4));
        // A step without ERG lets go, unless the rider turns it on.
        Assert.Equal(new ErgAction.Release("ERG off for this step"), Act(61));
        // Spin's default 150 W plus the rider's 5 W offset gives 155.
        Assert.Equal(new ErgAction.SetTarget(155), Act(62, manual: true));
    }

    [Fact]
    public void RampWatchEndsTheTestOnceWhenTheRiderCantHoldTheTarget()
    {
        var plans = MisavoMethods.BuiltinPlans();
        var ramp = plans.First(p => p.FtpTest() == FtpTest.Ramp);
        ramp.Begin(0, 0);
        using var watch = new RampTestWatch();
        var ends = new List<int>();
        for (var t = 0; t < 900; t++)
        {
            var cursor = ramp.Cursor(t, 0);
            // No power through the warmup, every target held for 3 minutes of the climb, then half.
            double? power = t < 300 ? null : t < 480 ? cursor.Target : cursor.Target / 2;
            if (watch.Update(t, cursor, power)) ends.Add(t);
        }
        // The watch fires once at 490 s, ten seconds after power halves, and not again before 900
        // s.
        Assert.Equal(new[] { 490 }, ends);
        // These plans are disposed only when the assertion above passes.
        foreach (var plan in plans) plan.Dispose();
    }

    [Fact]
    public void SmoothedPowerFadesToZeroAfterThePacketsStop()
    {
        using var smoother = new PowerSmoother();
        // One 200 W sample each second from 0 to 10 s.
        for (var t = 0; t <= 10; t++) smoother.Add(t, 200);

        Assert.Equal(200, smoother.Watts(10.5));
        // Three seconds after the last sample, the result has fallen to two thirds of 200 W.
        Assert.Equal(400.0 / 3, smoother.Watts(13), 6);
        Assert.Equal(0, smoother.Watts(15));
        smoother.Add(20, 300);
        // Reset drops the 300 W sample added at 20 s, so Watts(20) is 0.
        smoother.Reset();
        Assert.Equal(0, smoother.Watts(20));
    }
}
