/*
 * Resolves the per-user folders the app writes to and the version strings it reports. Config sits
 * under the roaming application-data folder, while Local and the Logs, Crashes and WebView2
 * folders beneath it sit under the machine-local one. Each property recomputes on every read and
 * creates no directory.
 */
using System.IO;
using System.Reflection;

namespace Misavo;

/// <summary>The app's disk footprint.</summary>
internal static class AppPaths
{
  public static string Config => Path.Combine(
    System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
    "Misavo");
  public static string Local => Path.Combine(
    System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
    "Misavo");
  public static string Logs => Path.Combine(Local, "Logs");
  public static string Crashes => Path.Combine(Local, "Crashes");
  public static string WebView => Path.Combine(Local, "WebView2");

  public static string Desktop => System.Environment.GetFolderPath(
    System.Environment.SpecialFolder.DesktopDirectory);
  public static string Downloads
  {
    get
    {
      string path = Path.Combine(
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile),
        "Downloads");

      // Downloads is assumed to sit directly under the user profile; when that folder is missing,
      // the desktop is used instead.
      return Directory.Exists(path) ? path : Desktop;
    }
  }

  /// <summary>Semver from the informational version, build metadata
  /// stripped. Falls to "0.0.0" in an unstamped dev build, which is
  /// semver-smaller than any release.</summary>
  public static string Version
  {
    get
    {
      string raw = Assembly.GetExecutingAssembly()
        .GetCustomAttribute<AssemblyInformationalVersionAttribute>()
        ?.InformationalVersion ?? "0.0.0";

      // Build metadata follows a plus sign, so 1.4.2+abc123 yields 1.4.2; a string without one is
      // returned whole.
      int plus = raw.IndexOf('+');

      return plus >= 0 ? raw[..plus] : raw;
    }
  }

  public static string OsVersion => $"Windows {System.Environment.OSVersion.Version}";
}
