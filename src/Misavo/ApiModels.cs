/*
 * Immutable records map JSON API payloads by explicit property names: a user with required Strava
 * data and optional sections that stay null when omitted, an upload job, and a timestamped access
 * check.
 */
using System;
using System.Text.Json.Serialization;

namespace Misavo;

internal sealed record ApiUser(
  [property: JsonPropertyName("id")]      string             Id,
  [property: JsonPropertyName("strava")]  ApiStrava          Strava,
  [property: JsonPropertyName("webhook")] ApiWebhook?        Webhook = null,
  [property: JsonPropertyName("ftp")]     ApiFtp?            Ftp     = null,
  [property: JsonPropertyName("billing")] ApiBilling?        Billing = null
);

internal sealed record ApiJob(
  [property: JsonPropertyName("id")]                string  Id,
  [property: JsonPropertyName("workoutId")]         string  WorkoutId,
  [property: JsonPropertyName("status")]            string  Status,
  [property: JsonPropertyName("error")]             string? Error,
  [property: JsonPropertyName("stravaActivityUrl")] string? StravaActivityUrl
) {
  /// <summary>
  /// Matching is exact and case-sensitive, so "Approved" or any other status string yields false.
  /// </summary>
  public bool IsUploading => Status is "approved" or "processing";
}

internal sealed record AccessCheck(string Status, DateTime CheckedAt);
