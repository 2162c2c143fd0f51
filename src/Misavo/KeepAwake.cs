namespace Misavo;

/// <summary>
/// Keeps the PC from sleeping while a workout runs, and the display on too
/// while the window is in front. Both are set from the UI thread, which
/// matters: Windows holds the request per thread.
/// </summary>
internal static class KeepAwake
{
    const uint EsContinuous = 0x80000000, EsSystemRequired = 0x00000001, EsDisplayRequired = 0x00000002;
    static bool inFront, workoutRunning;

    /// <summary>The main window is the active one.</summary>
    public static bool InFront { set { inFront = value; Apply(); } }

    /// <summary>A workout is recording.</summary>
    public static bool WorkoutRunning { set { workoutRunning = value; Apply(); } }

    static void Apply()
    {
        // Continuous alone clears an earlier request, so the PC may sleep again once the
        // workout ends.
        var state = EsContinuous;
        if (workoutRunning)
            state |= EsSystemRequired | (inFront ? EsDisplayRequired : 0);
        SetThreadExecutionState(state);
    }

    [DllImport("kernel32.dll")]
    static extern uint SetThreadExecutionState(uint state);
}
