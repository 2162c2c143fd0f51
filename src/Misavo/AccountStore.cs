using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using uniffi.misavo;

namespace Misavo;

/// <summary>
/// The signed-in account: sign-in through Authgear and the same api/* the
/// website uses.
/// </summary>
internal sealed class AccountStore
{
    private static readonly HttpClient Http = new();
    /// <summary>
    /// Subscribers re-read the public properties when this fires; it is raised after most state
    /// changes, including each Status change.
    /// </summary>
    public event Action? Changed;

    public AccountState State { get; private set; }
    public string Email { get; private set; }
    public ApiUser? User { get; private set; }
    public bool Busy { get; private set; }
    public ApiJob? Job { get; private set; }

    private string status = "";
    /// <summary>
    /// The setter ignores a value equal to the current one, so it neither logs nor raises Changed
    /// again; an empty value raises Changed but is not logged.
    /// </summary>
    public string Status
    {
        get => status;
        set
        {
            if (status == value) return;
            status = value;
            // Logged once per change.
            if (value.Length > 0) SessionLog.Shared.Info("account", value);
            Changed?.Invoke();
        }
    }

    /// <summary>
    /// The last billing status read from api/me, with the time it was read. It is persisted under
    /// AccessCheckKey so TrialOverUnpaid can still be judged offline on a later launch.
    /// </summary>
    private AccessCheck? accessCheck;
    private DateTime? supportAskDismissedAt;
    private readonly DateTime firstLaunch;
    private readonly AccountConfig? config;
    /// <summary>
    /// Kept only in memory; after a restart the first Send gets a fresh one through the stored
    /// refresh token.
    /// </summary>
    private string? accessToken;
    private DateTime accessExpiry;
    /// <summary>
    /// Cancels the current Track loop; Track replaces it for each new job, and ForgetJob and
    /// ClearSession cancel it.
    /// </summary>
    private CancellationTokenSource? jobPoll;

    /// <summary>The window sign-in pages open over.</summary>
    public System.Windows.Window? Owner;

    /// <summary>
    /// State is inferred without checking any token: no config gives NotConfigured, config without
    /// a saved email gives SignedOut, and a saved email gives SignedIn. A missing refresh token
    /// only surfaces at the first Send, when ValidAccessToken clears the session.
    /// </summary>
    public AccountStore()
    {
        string? saved = Settings.Get<string>("accountEmail");
        Email = saved ?? "";
        config = AccountConfig.Load();
        State = config is null ? AccountState.NotConfigured
            : saved is null ? AccountState.SignedOut : AccountState.SignedIn;
        accessCheck = Settings.Get<AccessCheck>(AccessCheckKey);
        supportAskDismissedAt = Settings.Get<DateTime?>("supportAskDismissedAt");
        // The first launch is stamped once and persisted, so the 30-day local trial counts from
        // the first run rather than from each start.
        firstLaunch = Settings.Get<DateTime?>("firstLaunchAt") ?? RecordFirstLaunch();

        // Started on the UI thread, so Changed is raised there after each hourly wait.
        _ = CheckHourly();
    }

    private static DateTime RecordFirstLaunch()
    {
        var now = DateTime.UtcNow;
        Settings.Set("firstLaunchAt", now);
        return now;
    }

    /// <summary>
    /// These read from the last loaded User, and a null User reads as false.
    /// </summary>
    public bool StravaConnected => User?.Strava.Connected ?? false;
    public bool WebhookConfigured => User?.Webhook?.Configured ?? false;
    public bool StravaFull => User?.Strava.Full == true;
    public bool StravaWaitlisted => User?.Strava.Waitlisted == true;

    public static readonly TimeSpan LocalTrial = TimeSpan.FromDays(30);
    public static readonly TimeSpan AskAgainAfter = TimeSpan.FromDays(7);

    /// <summary>
    /// When signed out, the trial is counted locally: a first launch 31 days ago gives 31 ≥ 30, so
    /// true. When signed in, it is true only if the last recorded billing status is "expired"; no
    /// record reads as false.
    /// </summary>
    public bool TrialOverUnpaid => State switch
    {
        AccountState.NotConfigured => false,
        AccountState.SignedOut => DateTime.UtcNow - firstLaunch >= LocalTrial,
        _ => accessCheck?.Status == "expired",
    };

    /// <summary>
    /// For example, with the trial over and a dismissal 8 days ago, this is true; with a dismissal
    /// 3 days ago, it is false until the seventh day.
    /// </summary>
    public bool ShouldAskForSupport =>
        TrialOverUnpaid && (supportAskDismissedAt is not { } dismissed
                            || DateTime.UtcNow - dismissed >= AskAgainAfter);

    /// <summary>Not now — asked again after a week ("later").</summary>
    public void DismissSupportAsk()
    {
        supportAskDismissedAt = DateTime.UtcNow;
        // The dismissal is persisted, so the one-week wait survives a restart.
        Settings.Set("supportAskDismissedAt", supportAskDismissedAt);
        Changed?.Invoke();
    }

    /// <summary>The ask's button: to the account page.</summary>
    public void SupportFromAsk()
    {
        // The page is opened and the ask is then dismissed like "later", so it returns after a
        // week if billing is still expired.
        OpenAccountPage();
        DismissSupportAsk();
    }

    /// <summary>
    /// This is async void, so callers can't await it; a failed load is swallowed and Changed is
    /// still raised.
    /// </summary>
    public async void RefreshSupport()
    {
        if (State != AccountState.SignedIn) return;
        try { await LoadUser(); } catch { /* offline is offline */ }
        Changed?.Invoke();
    }

    /// <summary>
    /// The loop never ends and never throws. Changed fires each hour even when signed out, so
    /// time-based values such as TrialOverUnpaid are re-read.
    /// </summary>
    private async Task CheckHourly()
    {
        // Checked hourly for as long as the app runs.
        while (true)
        {
            await Task.Delay(TimeSpan.FromHours(1));
            if (State == AccountState.SignedIn)
                try { await LoadUser(); } catch { /* offline is offline */ }
            Changed?.Invoke();
        }
    }

    private void RecordAccess(string status)
    {
        accessCheck = new AccessCheck(status, DateTime.UtcNow);
        Settings.Set(AccessCheckKey, accessCheck);
    }

    const string AccessCheckKey = "accessCheck";

    /// <summary>
    /// PKCE: 32 random bytes give a 43-character verifier, and the challenge is the base64url
    /// SHA-256 of it. The 16-byte state is checked on return to tie the answer to this request.
    /// </summary>
    public void SignIn()
    {
        if (config is not { } cfg) return;
        Run("Signing in…", async () =>
        {
            string verifier = RandomUrlSafe(32);
            string challenge = Base64Url(SHA256.HashData(Encoding.UTF8.GetBytes(verifier)));
            string state = RandomUrlSafe(16);
            string query = Form(new()
            {
                ["client_id"] = cfg.ClientId,
                ["redirect_uri"] = "misavo://oauth-callback",
                ["response_type"] = "code",
                ["scope"] = "openid offline_access https://authgear.com/scopes/full-access",
                ["code_challenge"] = challenge,
                ["code_challenge_method"] = "S256",
                ["state"] = state,
            });
            // The authorize URL opens in a sign-in window over Owner; the redirect back to the
            // callback URI carries code and state in its query.
            var answer = ParseQuery(await WebAuth.Start(Owner, new Uri(cfg.Authgear("oauth2/authorize") + "?" + query), "Sign in to MisaVo"));
            // A missing or different state rejects the answer before any code is exchanged.
            if (answer.GetValueOrDefault("state") != state)
                throw new AccountException("Sign-in answer did not match the request", false);
            string? code = answer.GetValueOrDefault("code");
            if (code is null)
                throw new AccountException(answer.GetValueOrDefault("error_description") ?? "Sign-in was not completed", false);

            // The code is exchanged together with the verifier; TokenRequest stores the tokens and
            // the email.
            await TokenRequest(new()
            {
                ["grant_type"] = "authorization_code",
                ["code"] = code,
                ["redirect_uri"] = "misavo://oauth-callback",
                ["client_id"] = cfg.ClientId,
                ["code_verifier"] = verifier,
            });
            // State becomes SignedIn before the user is loaded, so if LoadUser fails the session
            // stays signed in and Run shows the error.
            State = AccountState.SignedIn;
            await LoadUser();
            return "Signed in";
        });
    }

    public void SignOut()
    {
        // Revocation must come first: it reads the refresh token that ClearSession deletes.
        RevokeRefreshToken();
        ClearSession();
        Status = "Signed out";
    }

    private void RevokeRefreshToken()
    {
        if (config is not { } cfg || RefreshTokenStore.Read() is not { } token) return;
        var body = new StringContent(Form(new()
        {
            ["token"] = token,
            ["client_id"] = cfg.ClientId,
        }), Encoding.UTF8, "application/x-www-form-urlencoded");
        // Fire and forget: a revocation that can't be reached shouldn't also
        // be a crash.
        _ = Http.PostAsync(cfg.Authgear("oauth2/revoke"), body)
            .ContinueWith(_ => { });
    }

    public void DeleteAccount()
    {
        // If the DELETE fails, the exception reaches Run before the session is touched, so the
        // user stays signed in.
        Run("Deleting account…", async () =>
        {
            await Send(HttpMethod.Delete, "api/me", null);
            RevokeRefreshToken();
            ClearSession();
            return "Account deleted. Signing in again starts a new, empty one";
        });
    }

    public void OpenAccountPage()
        => Shell.Open("https://site.example/account/");

    public void OpenLoginSettings()
    {
        // Nothing happens when there is no config.
        if (config is { } cfg)
            Shell.Open(cfg.Authgear("settings").ToString());
    }

    public void JoinStravaWaitlist()
    {
        Run("Joining the waitlist…", async () =>
        {
            await Send(HttpMethod.Post, "api/strava/waitlist",
                JsonSerializer.Serialize(new { email = Email }));
            // The user is reloaded so StravaWaitlisted reflects the join.
            await LoadUser();
            return "You're on the Strava waitlist; we'll email you when a spot opens";
        });
    }

    public void ConnectStrava()
    {
        Run("Opening Strava…", async () =>
        {
            // Strava's page returns to the callback with only the outcome;
            // api/me is then asked afresh for the rest.
            string body;
            // The connect request is sent with the bearer token; its answer must hold a "url" to
            // open.
            try { body = await Send(HttpMethod.Post, "api/strava/connect", null); }
            catch
            {
                // The failed request may still have changed the plan: reload
                // it before reporting the failure.
                try { await LoadUser(); } catch { /* offline is offline */ }
                // The original failure is rethrown, so Run shows it rather than any reload error.
                throw;
            }
            // A missing "url" property throws from GetProperty, and Run shows that message.
            using var connect = JsonDocument.Parse(body);
            if (!Uri.TryCreate(connect.RootElement.GetProperty("url").GetString(),
                               UriKind.Absolute, out var url))
                throw new AccountException("Bad connect URL", false);

            var returned = await WebAuth.Start(Owner, url!, "Connect Strava");
            // A callback without a status counts as "error" and falls to the last, generic
            // message.
            string outcome = ParseQuery(returned).GetValueOrDefault("status") ?? "error";
            await LoadUser();
            return outcome switch
            {
                "connected" => "Strava connected",
                "denied" => "Strava access was declined",
                "missing_scope" => "Allow \"upload activities\" on Strava's page to connect",
                "athlete_in_use" => "That Strava account is linked to another MisaVo account",
                "expired" => "The Strava page timed out; try again",
                _ => "Strava could not be connected",
            };
        });
    }

    public void DisconnectStrava()
    {
        Run("Disconnecting Strava…", async () =>
        {
            await Send(HttpMethod.Delete, "api/strava", null);
            await LoadUser();
            return "Strava disconnected";
        });
    }

    /// <summary>
    /// Saves the estimate's FTP to the account (PUT api/me/ftp).
    /// </summary>
    public void SaveFtp(FtpEstimate estimate)
    {
        // Any test other than Ramp is sent as "twentyMinute".
        string test = estimate.Test == FtpTest.Ramp ? "ramp" : "twentyMinute";
        // A null working text leaves Status unchanged while saving; only Busy shows the work.
        Run(null, async () =>
        {
            string body = await Send(HttpMethod.Put, "api/me/ftp",
                JsonSerializer.Serialize(new { ftpWatts = estimate.FtpWatts, test }));
            using var doc = JsonDocument.Parse(body);
            // The user comes from the PUT's answer, so no second GET is made; the access check is
            // not re-recorded here.
            User = JsonSerializer.Deserialize<ApiUser>(doc.RootElement.GetProperty("user"));
            return $"FTP {estimate.FtpWatts} W saved to your account";
        });
    }

    public void Push(uniffi.misavo.WorkoutRecording recording)
    {
        var payload = recording.Payload();
        // Stamped before sending, so Track can report how many seconds the whole push took.
        pushStartedAt = DateTime.UtcNow;
        Run($"Sending {payload.Samples.Length} samples…", async () =>
        {
            string body;
            try
            {
                body = await Send(HttpMethod.Post, "api/workouts",
                    MisavoMethods.WorkoutPayloadJson(payload));
            }
            catch (Exception ex)
            {
                // Counted as a failed push before the error is shown.
                Usage.PushResult(false,
                    ex is HttpRequestException ? "unreachable" : "rejected", null);
                throw;
            }
            var job = ReadJob(body);
            // Track is async void and returns at its first await, so Run shows the status below
            // while polling goes on.
            Track(job);
            return job.IsUploading ? "Uploading to Strava…" : "Sent";
        });
    }

    private DateTime? pushStartedAt;

    /// <summary>
    /// Usage's best-effort POST to api/usage, sent without the sign-in.
    /// </summary>
    public Task SendUsage(string json)
        => Send(HttpMethod.Post, "api/usage", json, authorized: false);

    /// <summary>api/device-reports: sends the equipment report for the
    /// signed-in account; a failure is only logged.</summary>
    public async void SendEquipmentReport(string json)
    {
        try
        {
            await Send(HttpMethod.Post, "api/device-reports", json);
            SessionLog.Shared.Info("equipment", "Sent the equipment report");
        }
        catch (Exception ex)
        {
            SessionLog.Shared.Warn("equipment", "Couldn't send the equipment report: " + ex.Message);
        }
    }

    /// <summary>api/device-reports: every report for the signed-in user.</summary>
    public async Task<JsonElement[]> EquipmentReports()
    {
        // Each element is cloned because the document, and with it the original elements, is
        // disposed on return.
        using var doc = JsonDocument.Parse(await Send(HttpMethod.Get, "api/device-reports", null));
        return doc.RootElement.GetProperty("reports").EnumerateArray()
            .Select(report => report.Clone()).ToArray();
    }

    /// <summary>api/territory: this athlete's own board, or null before the
    /// first save.</summary>
    public async Task<byte[]?> LoadTerritory()
    {
        using var doc = JsonDocument.Parse(await Send(HttpMethod.Get, "api/territory", null));
        var board = doc.RootElement.GetProperty("board");
        // A board that is not a string, such as JSON null, gives null.
        return board.ValueKind == JsonValueKind.String ? Convert.FromBase64String(board.GetString()!) : null;
    }

    /// <summary>api/territory: push this athlete's board.</summary>
    public Task SaveTerritory(byte[] board)
        => Send(HttpMethod.Put, "api/territory",
            JsonSerializer.Serialize(new { board = Convert.ToBase64String(board) }));

    /// <summary>api/crash-reports: sent with the sign-in when signed in,
    /// without it otherwise.</summary>
    public Task SendCrashReport(string body)
        => Send(HttpMethod.Post, "api/crash-reports", body,
                authorized: State == AccountState.SignedIn);

    /// <summary>Stops watching the last upload and clears it.</summary>
    public void ForgetJob()
    {
        // The poll is cancelled before clearing, so a look already in flight is discarded by
        // Track's cancellation check.
        jobPoll?.Cancel();
        Job = null;
        Changed?.Invoke();
    }

    /// <summary>Shows the job, then, while it is uploading, asks
    /// api/workouts/:id every three seconds until Strava's answer lands or
    /// the tries run out.</summary>
    private async void Track(ApiJob job)
    {
        Job = job;
        // Any earlier poll is cancelled first, so only one job is watched at a time.
        jobPoll?.Cancel();
        Changed?.Invoke();
        if (!job.IsUploading) return;

        var cancel = jobPoll = new CancellationTokenSource();
        // 60 tries at 3 seconds apart give about three minutes at most, plus request time. If the
        // tries run out, Job stays uploading and no usage result is sent.
        for (int attempt = 0; attempt < 60; attempt++)
        {
            try { await Task.Delay(TimeSpan.FromSeconds(3), cancel.Token); }
            catch (TaskCanceledException) { break; }
            ApiJob latest;
            try { latest = ReadJob(await Send(HttpMethod.Get, "api/workouts/" + job.Id, null)); }
            catch { continue; }   // one failed look; the next look may land
            // ForgetJob, sign-out or a newer Track may have cancelled while the request was out;
            // its answer is then dropped.
            if (cancel.IsCancellationRequested) return;

            Job = latest;
            switch (latest.Status)
            {
                case "complete": Status = "On Strava"; break;
                case "failed": Status = "Strava refused it: " + latest.Error; break;
            }
            Changed?.Invoke();
            // The push result is reported once, only when the job reaches a final status.
            if (latest.Status is "complete" or "failed")
            {
                bool ok = latest.Status == "complete";
                double? seconds = pushStartedAt is { } started
                    ? (DateTime.UtcNow - started).TotalSeconds : null;
                Usage.PushResult(ok, latest.Status, seconds);
                return;
            }
        }
    }

    private static ApiJob ReadJob(string body)
    {
        using var doc = JsonDocument.Parse(body);
        // A JSON null "job" deserialises to null and becomes an AccountException.
        return JsonSerializer.Deserialize<ApiJob>(doc.RootElement.GetProperty("job"))
            ?? throw new AccountException("MisaVo answered without a job", false);
    }

    // Plumbing

    private async Task Reload()
    {
        // Unlike LoadUser, this never throws: a failure is shown in Status.
        try { await LoadUser(); }
        catch (Exception ex) { Status = ex.Message; }
    }

    private async Task LoadUser()
    {
        using var doc = JsonDocument.Parse(await Send(HttpMethod.Get, "api/me", null));
        User = JsonSerializer.Deserialize<ApiUser>(doc.RootElement.GetProperty("user"));
        // A missing billing status is recorded as "unknown", which TrialOverUnpaid treats as not
        // expired.
        RecordAccess(User?.Billing?.Status ?? "unknown");
        Changed?.Invoke();
    }

    /// <summary>
    /// Run is async void: each outcome becomes Status. A cancelled AccountException clears it
    /// silently; other errors are shown and logged. Busy is reset and Changed raised even on
    /// failure.
    /// </summary>
    private async void Run(string? working, Func<Task<string>> action)
    {
        if (working is not null) Status = working;
        Busy = true;
        Changed?.Invoke();
        try { Status = await action(); }
        catch (AccountException ex) when (ex.Cancelled) { Status = ""; }
        catch (Exception ex) { Status = ex.Message; SessionLog.Shared.Error("account", ex.Message); }
        finally { Busy = false; Changed?.Invoke(); }
    }

    /// <summary>
    /// Removes every trace of the session, including the stored email, access check and watched
    /// job, so the next launch starts signed out.
    /// </summary>
    private void ClearSession()
    {
        RefreshTokenStore.Delete();
        Settings.Remove("accountEmail");
        accessToken = null;
        accessExpiry = DateTime.MinValue;
        User = null;
        Email = "";
        accessCheck = null;
        Settings.Remove(AccessCheckKey);
        jobPoll?.Cancel();
        Job = null;
        // State falls back to SignedOut, or NotConfigured when there is no config.
        State = config is null ? AccountState.NotConfigured : AccountState.SignedOut;
        Changed?.Invoke();
    }

    /// <summary>
    /// Any answer other than 200 throws AccountException, which ValidAccessToken treats as a
    /// refusal; a network failure throws something else and passes through.
    /// </summary>
    private async Task TokenRequest(Dictionary<string, string> fields)
    {
        if (config is not { } cfg) throw new AccountException("Not configured", false);
        using var response = await Http.PostAsync(cfg.Authgear("oauth2/token"),
            new StringContent(Form(fields), Encoding.UTF8, "application/x-www-form-urlencoded"));
        string body = await response.Content.ReadAsStringAsync();
        if (response.StatusCode != HttpStatusCode.OK)
            throw new AccountException("Authgear refused the sign-in", false);

        using var doc = JsonDocument.Parse(body);
        var root = doc.RootElement;
        accessToken = root.GetProperty("access_token").GetString();
        // The expiry is set one minute early: expires_in 3600 gives 59 minutes, so a token is
        // refreshed before the server rejects it.
        accessExpiry = DateTime.UtcNow.AddSeconds(
            root.GetProperty("expires_in").GetDouble() - 60);
        // The stored refresh token is only replaced when a new one is returned; otherwise the old
        // one stays.
        if (root.TryGetProperty("refresh_token", out var refresh) && refresh.GetString() is { } token)
            RefreshTokenStore.Write(token);
        // The id token carries the email.
        if (root.TryGetProperty("id_token", out var id) && id.GetString() is { } jwt
            && Claim("email", jwt) is { } address)
        {
            Email = address;
            Settings.Set("accountEmail", address);
        }
    }

    private async Task<string> ValidAccessToken()
    {
        // A cached token is reused until its early expiry.
        if (accessToken is not null && accessExpiry > DateTime.UtcNow) return accessToken;
        // Without config or a refresh token, there is no way back in, so the session is cleared.
        if (config is not { } cfg || RefreshTokenStore.Read() is not { } refresh)
        {
            ClearSession();
            throw new AccountException("Sign in to MisaVo", false);
        }
        try
        {
            await TokenRequest(new()
            {
                ["grant_type"] = "refresh_token",
                ["refresh_token"] = refresh,
                ["client_id"] = cfg.ClientId,
            });
        }
        // Only a refusal signs out; a network error leaves the session for the next try.
        catch (AccountException)
        {
            ClearSession();
            throw new AccountException("Your sign-in expired; sign in again", false);
        }
        // TokenRequest has just set accessToken from the answer.
        return accessToken!;
    }

    private async Task<string> Send(HttpMethod method, string path, string? json,
                                    bool authorized = true, bool retried = false)
    {
        if (config is not { } cfg)
            throw new AccountException("Not configured", false);
        using var request = new HttpRequestMessage(method, cfg.Api(path));
        // Unauthorized calls (usage, crash reports when signed out) skip the token, so they never
        // refresh or clear the session.
        if (authorized)
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await ValidAccessToken());
        if (json is not null)
            request.Content = new StringContent(json, Encoding.UTF8, "application/json");
        using var response = await Http.SendAsync(request);
        string body = await response.Content.ReadAsStringAsync();
        // On a 401 the cached token is dropped and the call is repeated once, which makes
        // ValidAccessToken refresh. The retried flag stops a second 401 from looping; it falls
        // through to the error below.
        if (response.StatusCode == HttpStatusCode.Unauthorized && authorized && !retried)
        {
            accessToken = null;
            return await Send(method, path, json, authorized, retried: true);
        }
        if (!response.IsSuccessStatusCode)
        {
            string? message = null;
            // The server's "message" is used when the body is JSON with one; otherwise the status
            // code is shown, e.g. "MisaVo answered 503".
            try { using var doc = JsonDocument.Parse(body); message = doc.RootElement.GetProperty("message").GetString(); }
            catch { /* not every answer is JSON */ }
            throw new AccountException(message ?? $"MisaVo answered {(int)response.StatusCode}", false);
        }
        return body;
    }

    // Encoding helpers

    private static string Form(Dictionary<string, string> fields)
        => string.Join("&", fields.Select(pair =>
            Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value)));

    /// <summary>
    /// Only the first value of a repeated key is kept, and a part without "=" maps to an empty
    /// string. '+' becomes a space before unescaping, so "?code=a%2Bb" still yields "a+b".
    /// </summary>
    private static Dictionary<string, string> ParseQuery(Uri uri)
        => uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(part => part.Split('=', 2))
            .GroupBy(part => Uri.UnescapeDataString(part[0]))
            .ToDictionary(group => group.Key, group =>
                Uri.UnescapeDataString((group.First().ElementAtOrDefault(1) ?? "").Replace('+', ' ')));

    private static string RandomUrlSafe(int bytes)
        => Base64Url(RandomNumberGenerator.GetBytes(bytes));

    /// <summary>
    /// Base64url without padding: '+' and '/' become '-' and '_', and trailing '=' is dropped.
    /// </summary>
    private static string Base64Url(byte[] data)
        => Convert.ToBase64String(data).Replace('+', '-').Replace('/', '_').TrimEnd('=');

    /// <summary>Reads a claim from a JWT's payload without verifying it.</summary>
    private static string? Claim(string name, string jwt)
    {
        // The payload is the middle of the three dot-separated parts; any other count gives null.
        string[] parts = jwt.Split('.');
        if (parts.Length != 3) return null;
        string padded = parts[1].Replace('-', '+').Replace('_', '/');
        // Padding is restored to a multiple of four: a 22-character payload gets (4 − 2) % 4 = 2
        // '=', and a 24-character one gets none.
        padded += new string('=', (4 - padded.Length % 4) % 4);
        try
        {
            using var doc = JsonDocument.Parse(Convert.FromBase64String(padded));
            // A claim that isn't a string makes GetString throw, and the catch returns null, as it
            // does for bad base64 or JSON.
            return doc.RootElement.TryGetProperty(name, out var value) ? value.GetString() : null;
        }
        catch { return null; }
    }
}
