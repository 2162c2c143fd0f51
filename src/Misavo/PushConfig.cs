using System.IO;
using System.Text.Json;

namespace Misavo;

/// <summary>Where and how to push — hand-edited <c>config/push.json</c> (<c>endpoint</c>,
/// <c>token</c>), or an endpoint from the environment. Nothing is sent without one:
/// a missing or malformed file is simply no push.</summary>
internal sealed record PushConfig(Uri Endpoint, string Token)
{
    public static string FilePath => Path.Combine(AppPaths.Config, "push.json");

    public static PushConfig? Load()
    {
        // The environment endpoint wins over the file, and an unparseable value falls through to
        // the file rather than disabling push.
        var env = Environment.GetEnvironmentVariable("MISAVO_PUSH_ENDPOINT");
        if (env is not null && Uri.TryCreate(env, UriKind.Absolute, out var envEndpoint))
            return new PushConfig(envEndpoint, Environment.GetEnvironmentVariable("MISAVO_PUSH_TOKEN") ?? "");

        try
        {
            // A missing file, bad JSON or a missing or non-string endpoint all throw here and end
            // as null.
            using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
            var root = doc.RootElement;
            if (Uri.TryCreate(root.GetProperty("endpoint").GetString(), UriKind.Absolute, out var endpoint))
                return new PushConfig(endpoint,
                    (root.TryGetProperty("token", out var token) ? token.GetString() : null) ?? "");
        }
        catch { } // absent or malformed = not configured
        return null;
    }
}
