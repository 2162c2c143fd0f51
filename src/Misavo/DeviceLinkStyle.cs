using System.Windows.Media;

namespace Misavo;

/// <summary>Visual language for a scanned device's claim — lime means
/// you can take it, amber means you'd be stealing it, cyan means it's
/// you.</summary>
internal static class DeviceLinkStyle
{
  /// <summary>The link state's accent.</summary>
  public static Color Accent(this DeviceLink link) =>
    link switch
    {
      DeviceLink.Available => Theme.Lime,
      DeviceLink.HeldByOther => Theme.Amber,
      _ => Theme.Cyan,
    };

  /// <summary>The mark for the state.</summary>
  public static string Glyph(this DeviceLink link) =>
    link switch
    {
      DeviceLink.Available => "·",
      DeviceLink.HeldByOther => "◈",
      _ => "◆",
    };

  /// <summary>The button's words — says what pressing it will do.</summary>
  public static string Label(this DeviceLink link) =>
    link switch
    {
      DeviceLink.Available => "[ CONNECT ]",
      DeviceLink.HeldByOther => "[ IN USE · CONNECT ]",
      _ => "[ DISCONNECT ]",
    };
}
