using uniffi.misavo;
using Xunit;

namespace Misavo.Tests;

public class LinkSupervisorTests
{
    private const string Trainer = "D1A2B3C4E5F6";
    private static readonly double GiveUp = MisavoMethods.LinkGiveUpSeconds();

    [Fact]
    public void DroppedMachineIsReconnectedThenGivenUpOn()
    {
        using var links = new LinkSupervisor();

        // A drop mid-workout is reconnected, and the workout waits for it.
        Assert.True(links.LinkLost(Trainer, dropped: true, workoutActive: true, now: 100));
        Assert.False(links.WorkoutShouldEnd(0));
        // Each failed attempt waits longer before the next.
        var first = links.ConnectFailed(Trainer, 101);
        var second = links.ConnectFailed(Trainer, 104);
        Assert.True(first > 0 && second > first);
        Assert.True(links.IsWaiting(Trainer));
        Assert.Equal(20, links.LinkUp(Trainer, 120));
        Assert.Null(links.LinkUp(Trainer, 130));

        // Dropped again, it never comes back: given once, then the app clears the link.
        Assert.True(links.LinkLost(Trainer, true, true, 200));
        Assert.Empty(links.Expired(200 + GiveUp - 1));
        Assert.Equal([Trainer], links.Expired(200 + GiveUp));
        Assert.Empty(links.Expired(200 + GiveUp + 1));
        Assert.False(links.LinkLost(Trainer, false, true, 200 + GiveUp));
        Assert.True(links.WorkoutShouldEnd(0));

        // No workout ends outside one.
        links.WorkoutStopped();
        Assert.False(links.WorkoutShouldEnd(0));
    }

    [Fact]
    public void FailedConnectIsRetriedOnlyAfterADropAndUntilTheGiveUpTime()
    {
        using var links = new LinkSupervisor();
        Assert.Null(links.ConnectFailed(Trainer, 5));

        links.LinkLost(Trainer, true, true, 10);
        // The last wait ends at the give-up time, and past it there is no further attempt.
        Assert.Equal(1, links.ConnectFailed(Trainer, 10 + GiveUp - 1));
        Assert.Null(links.ConnectFailed(Trainer, 10 + GiveUp));
        Assert.False(links.IsWaiting(Trainer));
    }

    [Fact]
    public void ManualErgResumesOnceAfterTheTrainerDrops()
    {
        using var links = new LinkSupervisor();
        links.TrainerLost(dropped: true, workoutActive: true, ergEngaged: true, planRunning: false);
        Assert.True(links.TakeResumeManualErg());
        Assert.False(links.TakeResumeManualErg());

        // A plan drives its own ERG, and a stopped workout resumes nothing.
        links.TrainerLost(true, true, true, planRunning: true);
        Assert.False(links.TakeResumeManualErg());
        links.TrainerLost(true, true, true, false);
        links.WorkoutStopped();
        Assert.False(links.TakeResumeManualErg());
    }
}
