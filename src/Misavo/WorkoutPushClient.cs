using System.Net.Http;
using System.Text;
using System.Text.Json;
using uniffi.misavo;

namespace Misavo;

/// <summary>Posts the pushable workout to the configured webhook — one POST per call.</summary>
internal sealed class WorkoutPushClient(PushConfig config)
{
    // One HttpClient for the process — creating one per Send opens a socket each time and leaks
    // them, which is the recommended-against pattern.
    private static readonly HttpClient Http = new();

    /// <summary>What to say when there's no usable push config — the exact thing to fix it, not
    /// just that it's broken.</summary>
    public static string NotConfiguredMessage => $"No push config — write {PushConfig.FilePath}";

    public async Task<string> Send(WorkoutPushPayload payload)
    {
        // JSON is built once, in Rust. Bearer only when configured.
        using var request = new HttpRequestMessage(HttpMethod.Post, config.Endpoint)
        {
            Content = new StringContent(MisavoMethods.WorkoutPayloadJson(payload), Encoding.UTF8, "application/json"),
        };
        // An empty token, which is what an absent one becomes, sends no Authorization header at
        // all.
        if (config.Token.Length > 0)
            request.Headers.Authorization = new("Bearer", config.Token);

        // Network failures and timeouts propagate to the caller as exceptions; only a non-success
        // status is turned into a message here.
        using var response = await Http.SendAsync(request);
        if (!response.IsSuccessStatusCode)
        {
            // The webhook says why, in its message — so it's the error's text, not a bare status code.
            var body = await response.Content.ReadAsStringAsync();
            string? reason = null;
            // A body that isn't JSON, or lacks a string message, leaves reason null, so the error
            // says "no message".
            try { using var doc = JsonDocument.Parse(body); reason = doc.RootElement.GetProperty("message").GetString(); }
            catch { }
            throw new InvalidOperationException($"Webhook refused it ({(int)response.StatusCode}): {reason ?? "no message"}");
        }
        // Only the host is reported, so any path or query in the endpoint stays out of the status
        // text.
        return "Sent to " + config.Endpoint.Host;
    }
}
