/*
 * Immutable records that System.Text.Json fills by JsonPropertyName from camelCase fields for
 * Strava, webhook, FTP and billing status. Full and Waitlisted default to null, so a response
 * without them yields null rather than false.
 */
using System.Text.Json.Serialization;

namespace Misavo;

internal sealed record ApiStrava(
    [property: JsonPropertyName("connected")] bool Connected,
    [property: JsonPropertyName("athleteName")] string? AthleteName,
    [property: JsonPropertyName("full")] bool? Full = null,
    [property: JsonPropertyName("waitlisted")] bool? Waitlisted = null);

internal sealed record ApiWebhook([property: JsonPropertyName("configured")] bool Configured);
internal sealed record ApiFtp(
    [property: JsonPropertyName("watts")] int Watts,
    [property: JsonPropertyName("test")] string? Test);
internal sealed record ApiBilling([property: JsonPropertyName("status")] string? Status);
