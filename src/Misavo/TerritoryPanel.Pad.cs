namespace Misavo;

internal sealed partial class TerritoryPanel
{
    /// <summary>
    /// Loads the rider's saved board; without an account the session stands alone.
    /// </summary>
    async void Load()
    {
        // Without sign-in canSave stays false, so nothing from this session is ever stored.
        if (account.State != AccountState.SignedIn)
        {
            sync.Text = "SIGN IN TO KEEP YOUR GROUND";
            ready = true;
            return;
        }
        sync.Text = "LOADING YOUR BOARD…";
        try
        {
            var saved = await account.LoadTerritory();
            if (saved is not null)
                game.Load(saved);                 // the blob's own size decides the board
            // Set even when no save exists yet, so a first-time rider's board starts saving.
            canSave = true;
            sync.Text = "SAVED TO YOUR ACCOUNT";
        }
        catch (Exception error)
        {
            SessionLog.Shared.Error("territory", "Couldn't load the board: " + error.Message);
            // The flag canSave stays false after a failed load, so an empty board can never
            // overwrite the stored one.
            sync.Text = "OFFLINE · NOT SAVING";   // this session is its own
        }
        // Set on every path, success or not, so the game always starts ticking.
        ready = true;
    }

    /// <summary>
    /// Timed saves, so a crash loses at most the last stretch of ground.
    /// </summary>
    async void Save(bool force = false)
    {
        var current = frame;
        // The saving flag keeps at most one write in flight.
        if (!canSave || saving || current is null) return;
        double now = SensorStore.Now;
        if (!force && (current.Revision == savedRevision || now - savedAt < SaveEvery))
            return;
        // Two in flight would race into the latest write winning the store.
        ulong revision = current.Revision;
        byte[] blob = game.Snapshot();            // on this thread: the game is single-owner
        saving = true;
        // Set before the write, so a failure still waits a full interval before retrying.
        savedAt = now;
        sync.Text = "SAVING…";
        try
        {
            await account.SaveTerritory(blob);
            savedRevision = revision;
            sync.Text = "SAVED TO YOUR ACCOUNT";
        }
        catch (Exception error)
        {
            SessionLog.Shared.Error("territory", "Couldn't save the board: " + error.Message);
            sync.Text = "OFFLINE · NOT SAVING";
        }
        finally
        {
            saving = false;
        }
    }
}
