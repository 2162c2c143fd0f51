/*
 * Checks that usage counts gathered in one UsageLog come out as pending JSON that a fresh log can
 * merge, with the counts adding to its own. Clear, or a malformed merge, leaves that log with no
 * pending JSON.
 */
using System.Text.Json;
using uniffi.misavo;
using Xunit;

namespace Misavo.Tests;

public class UsageLogTests
{
    static readonly UsageContext Context = new("5b1e", "1.4.0", "Windows 11", "x86_64");

    [Fact]
    public void PendingSurvivesARestartThroughMergeAndAClearEmptiesIt()
    {
        using var log = new UsageLog();
        // A quit's outcome with no ended workout, and a workout still running, leave nothing to send.
        log.WorkoutOutcome(UsageOutcome.Unpushed);
        log.WorkoutStarted();
        Assert.Null(log.PendingJson(Context));

        log.ErgWritten();
        log.WorkoutEnded(WorkoutMode.Biking, true, false, 1800);
        log.WorkoutOutcome(UsageOutcome.Pushed);
        // The later Unpushed doesn't replace the first outcome; the JSON below still reads pushed.
        log.WorkoutOutcome(UsageOutcome.Unpushed);
        log.Launched();
        log.Problem("ble", true);

        using var next = new UsageLog();
        next.MergeJson(log.PendingJson(Context)!);
        next.Launched();
        next.Problem("ble", true);
        using (var json = JsonDocument.Parse(next.PendingJson(Context)!))
        {
            var root = json.RootElement;
            Assert.Equal("5b1e", root.GetProperty("installId").GetString());
            // One launch came from each log, so merged counts add up, and problem errors add the
            // same way.
            Assert.Equal(2, root.GetProperty("launches").GetInt32());
            Assert.Equal(2, root.GetProperty("problems").GetProperty("ble").GetProperty("errors").GetInt32());
            var workout = root.GetProperty("workouts").EnumerateArray().Single();
            Assert.Equal(("biking", "pushed", true), (workout.GetProperty("mode").GetString(), workout.GetProperty("outcome").GetString(), workout.GetProperty("erg").GetBoolean()));
        }

        next.Clear();
        Assert.Null(next.PendingJson(Context));
    }

    [Fact]
    public void MalformedJsonIsRefusedAndMergesNothing()
    {
        using var log = new UsageLog();
        // The JSON stops before its closing brace.
        Assert.ThrowsAny<Exception>(() => log.MergeJson("{\"launches\": 3"));
        Assert.Null(log.PendingJson(Context));
    }
}
