using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Misavo;

/// <summary>
/// Strava's own "Connect with Strava" button art (the bundled
/// ConnectWithStrava.png), as its brand rules ask, shown at its 48 px height.
/// </summary>
sealed class ConnectWithStravaButton : Image
{
    static ImageSource? art;

    bool pressed;

    public ConnectWithStravaButton(Action click)
    {
        Source = Art;
        Height = 48;
        Stretch = Stretch.Uniform;
        HorizontalAlignment = HorizontalAlignment.Left;
        Cursor = Cursors.Hand;
        ToolTip = "Connect with Strava";

        MouseEnter += (_, _) => Opacity = 0.85;
        // Leaving clears pressed, so a press dragged out and released elsewhere never clicks.
        MouseLeave += (_, _) => { Opacity = 1; pressed = false; };
        MouseLeftButtonDown += (_, e) => { pressed = true; e.Handled = true; };
        MouseLeftButtonUp += (_, e) =>
        {
            if (!pressed) return;
            pressed = false;
            e.Handled = true;
            click();
        };
    }

    /// <summary>Decoded once and frozen, so every account popover shares it.</summary>
    static ImageSource? Art
    {
        get
        {
            if (art != null) return art;
            using var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ConnectWithStrava.png");
            if (stream is null) return null;
            art = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            art.Freeze();
            return art;
        }
    }
}
