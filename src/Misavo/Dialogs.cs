using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using uniffi.misavo;

namespace Misavo;

/// <summary>
/// Modal questions and messages over a window, in the app's own look: a
/// heading in the accent, the message, an optional note field, and a row of
/// keys.
/// </summary>
internal static class Dialogs
{
    /// <summary>
    /// Asks and returns the index of the key pressed, or -1 when the dialog is closed without
    /// one. The tints colour the leading keys in order; the rest stay plain. A field placeholder
    /// adds a note field, whose text this form drops.
    /// </summary>
    public static int Ask(Window owner, string title, string message, string[] buttons, Color[] tints,
        string? field = null, Color? accent = null) =>
        Show(owner, title, message, buttons, tints, field, accent, out _);

    /// <summary>Asks with a note field and hands back what was typed in it, empty when nothing.</summary>
    public static int Ask(Window owner, string title, string message, string[] buttons, out string note,
        Color[] tints, string field) =>
        Show(owner, title, message, buttons, tints, field, null, out note);

    /// <summary>Tells something went wrong, with a single OK.</summary>
    public static void Tell(Window owner, string title, string message) =>
        Show(owner, title, message, ["OK"], [], null, Theme.Red, out _);

    static int Show(Window owner, string title, string message, string[] buttons, Color[] tints,
        string? field, Color? accent, out string note)
    {
        var color = accent ?? Theme.Cyan;
        var answer = -1;
        var window = new Window
        {
            Title = title,
            Owner = owner,
            Icon = AppIcon.Image,
            Width = 440,
            SizeToContent = SizeToContent.Height,
            ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Background = Theme.Brush(Theme.Void),
        };

        var stack = new StackPanel { Margin = new Thickness(20) };
        var heading = Theme.Text(title, 12, Theme.Brush(color), FontWeights.Black);
        heading.TextWrapping = TextWrapping.Wrap;
        heading.TextTrimming = TextTrimming.None;
        heading.Effect = Theme.Phosphor(color, 6);
        heading.Margin = new Thickness(0, 0, 0, 12);
        stack.Children.Add(heading);
        var text = Theme.Paragraph(message, 13);
        text.Margin = new Thickness(0, 0, 0, 16);
        stack.Children.Add(text);

        TextBox? box = null;
        if (field is not null)
        {
            box = Forms.Field(field, "", 10);
            box.AcceptsReturn = true;
            box.TextWrapping = TextWrapping.Wrap;
            box.MinHeight = 60;
            box.Margin = new Thickness(0, 0, 0, 16);
            stack.Children.Add(box);
        }

        var keys = new WrapPanel { HorizontalAlignment = HorizontalAlignment.Right };
        for (var index = 0; index < buttons.Length; index++)
        {
            // Copied, so each key's handler keeps its own index rather than the loop's last.
            var chosen = index;
            var key = new ChromeButton(buttons[index], null, index < tints.Length ? tints[index] : null)
            {
                Margin = new Thickness(8, 0, 0, 0),
            };
            key.Click += () => { answer = chosen; window.Close(); };
            keys.Children.Add(key);
        }
        stack.Children.Add(keys);
        window.Content = stack;

        window.ShowDialog();
        note = box?.Text ?? "";
        return answer;
    }
}

/// <summary>The result of an FTP test, and whether to take it as the FTP.</summary>
internal static class FtpResult
{
    /// <summary>True when the rider chose to set it.</summary>
    public static bool Show(Window owner, FtpEstimate estimate) =>
        Dialogs.Ask(owner,
            $"{(estimate.Test == FtpTest.Ramp ? "Ramp test" : "20-min test")} · FTP {estimate.FtpWatts} W",
            $"{Math.Round(estimate.Factor * 100)}% of your best {estimate.WindowSeconds / 60}-min power, " +
            $"{Math.Round(estimate.BestWatts)} W. Set it as your FTP and finish the workout?",
            ["Set FTP", "Not now"], [Theme.Lime], null, Theme.Lime) == 0;
}
