/*
 * Resolves where the account lives by layering environment variables over an optional account.json
 * over built-in constants, then builds absolute Authgear and API URIs from the result.
 * RefreshTokenStore keeps a refresh token in a local file encrypted with DPAPI for the current
 * Windows user. Reads and deletes swallow failures, while writes log them. AccountException
 * carries a message plus a cancellation flag.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Web.WebView2.Core;

namespace Misavo;

/// <summary>Where the account lives: account.json or environment variables override the
/// built-in deployment.</summary>
internal sealed record AccountConfig(Uri AuthgearEndpoint, string ClientId, Uri ApiBase)
{
    private const string BuiltInAuthgearEndpoint = "https://coach-app.authgear.example";
    private const string BuiltInClientId = "YOUR_AUTHGEAR_CLIENT_ID";
    private const string BuiltInApiUrl = "https://api.coach-service.example";
    public const string RedirectScheme = "misavo";
    public const string RedirectUri = "misavo://oauth-callback";
    public static string FilePath => Path.Combine(AppPaths.Config, "account.json");

    public static AccountConfig? Load()
    {
        // These stay null when the file is missing, unreadable, not JSON, lacks a key, or holds a
        // non-string value, because the empty catch swallows every such failure so the fallbacks
        // apply.
        string? authgearEndpoint = null, clientId = null, apiUrl = null;
        try
        {
            // Dispose the document: on a short-lived or buffer-unknown stream Parse rents a pool array.
            using var document = JsonDocument.Parse(File.ReadAllText(FilePath));
            var root = document.RootElement;
            if (root.TryGetProperty("authgearEndpoint", out var endpoint)) authgearEndpoint = endpoint.GetString();
            if (root.TryGetProperty("clientId", out var id)) clientId = id.GetString();
            if (root.TryGetProperty("apiUrl", out var api)) apiUrl = api.GetString();
        }
        catch { }
        // Each value resolves as environment variable, then file, then constant; with
        // MISAVO_API_URL unset and apiUrl in the file, the file's URL wins.
        var environment = System.Environment.GetEnvironmentVariables();
        string? Environment(string name) => environment[name] as string;
        // A chosen endpoint that is not an absolute URI makes Load return null rather than throw;
        // the client ID is never validated.
        if (!Uri.TryCreate(Environment("MISAVO_AUTHGEAR_ENDPOINT") ?? authgearEndpoint ?? BuiltInAuthgearEndpoint, UriKind.Absolute, out var endpointUri))
            return null;
        if (!Uri.TryCreate(Environment("MISAVO_API_URL") ?? apiUrl ?? BuiltInApiUrl, UriKind.Absolute, out var apiUri))
            return null;
        return new AccountConfig(
            endpointUri,
            Environment("MISAVO_AUTHGEAR_CLIENT_ID") ?? clientId ?? BuiltInClientId,
            apiUri);
    }

    public Uri Authgear(string path) => new(AuthgearEndpoint, path);
    public Uri Api(string path) => new(new Uri(ApiBase.ToString().TrimEnd('/') + "/"), path);
}

/// <summary>The refresh token survives restarts, protected by the Windows account (DPAPI).</summary>
internal static class RefreshTokenStore
{
    /// <summary>
    /// The same entropy bytes must reach both Protect and Unprotect, or decryption fails.
    /// </summary>
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("com.misavo.Misavo");
    private static string FilePath => Path.Combine(AppPaths.Local, "authgear-refresh-token.bin");

    public static string? Read()
    {
        try
        {
            if (!File.Exists(FilePath)) return null;
            // A corrupt file or one protected under another Windows user throws here and reads as
            // no token.
            var bytes = System.Security.Cryptography.ProtectedData.Unprotect(File.ReadAllBytes(FilePath), Entropy, System.Security.Cryptography.DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(bytes);
        }
        catch { return null; }
    }

    public static void Write(string token)
    {
        try
        {
            // WriteAllBytes does not create missing folders; any failure is logged, not thrown, so
            // the caller continues without a persisted token.
            Directory.CreateDirectory(AppPaths.Local);
            File.WriteAllBytes(FilePath, System.Security.Cryptography.ProtectedData.Protect(Encoding.UTF8.GetBytes(token), Entropy, System.Security.Cryptography.DataProtectionScope.CurrentUser));
        }
        catch (Exception e) { SessionLog.Shared.Error("account", $"Saving the sign-in failed: {e.Message}"); }
    }

    public static void Delete() { try { File.Delete(FilePath); } catch { } }
}

internal sealed class AccountException : Exception
{
    public AccountException(string message, bool cancelled = false) : base(message) { Cancelled = cancelled; }
    public bool Cancelled { get; }
}
