/*
 * Runs WorkoutPushClient.Send against an HttpListener on a loopback port, checking the request it
 * makes and how it turns the answer into a result or an exception. Each test starts Answer before
 * calling Send, so the listener is already waiting when the post arrives, then awaits Answer to
 * read what was received.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Xunit;

namespace Misavo.Tests;

/// <summary>WorkoutPushClient against a loopback listener in the webhook's place.</summary>
public class WorkoutPushClientTests
{
    static (HttpListener, Uri) Webhook()
    {
        // Binding to port 0 has the system pick a free port, which is read back and released so
        // HttpListener can take it.
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        var endpoint = new Uri($"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/hook/");
        port.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(endpoint.ToString());
        listener.Start();
        return (listener, endpoint);
    }

    /// <summary>
    /// Serves exactly one request: keeps its Authorization header and body, replies with the given
    /// status and body, then closes the response.
    /// </summary>
    static async Task<(string? Authorization, string Body)> Answer(HttpListener listener, int status, string body)
    {
        var context = await listener.GetContextAsync();
        using var reader = new StreamReader(context.Request.InputStream);
        var received = (context.Request.Headers["Authorization"], await reader.ReadToEndAsync());
        context.Response.StatusCode = status;
        var bytes = Encoding.UTF8.GetBytes(body);
        await context.Response.OutputStream.WriteAsync(bytes);
        context.Response.Close();
        return received;
    }

    [Fact]
    public async Task PostsThePayloadsJsonWithTheBearerToken()
    {
        var (listener, endpoint) = Webhook();
        using var _ = listener;
        var payload = RecordingTests.Ride(150, 160).Payload();

        var answer = Answer(listener, 200, "{}");
        // On success Send reports the webhook's host.
        Assert.Equal("Sent to 127.0.0.1", await new WorkoutPushClient(new PushConfig(endpoint, "s3cret")).Send(payload));
        var (authorization, body) = await answer;

        Assert.Equal("Bearer s3cret", authorization);
        using var json = JsonDocument.Parse(body);
        Assert.Equal(payload.WorkoutId, json.RootElement.GetProperty("workoutId").GetString());
        Assert.Equal(2, json.RootElement.GetProperty("samples").GetArrayLength());
    }

    [Fact]
    public async Task ARefusalCarriesTheWebhooksMessage()
    {
        var (listener, endpoint) = Webhook();
        using var _ = listener;
        var answer = Answer(listener, 422, "{\"message\":\"no samples wanted\"}");

        var error = await Assert.ThrowsAsync<InvalidOperationException>(
            () => new WorkoutPushClient(new PushConfig(endpoint, "")).Send(RecordingTests.Ride(150).Payload()));
        // A non-success status raises InvalidOperationException, whose message joins the status
        // code with the message field of the returned JSON.
        Assert.Equal("Webhook refused it (422): no samples wanted", error.Message);
        // An empty token sends no Authorization header at all.
        Assert.Null((await answer).Authorization);
    }
}
