using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Misavo;

/// <summary>
/// A minimized panel: a small tab with its glyph, title and value, in the
/// bar along the bottom of the canvas or at a spot on it. A click brings the
/// panel back; while customizing, its ✕ removes the panel.
/// </summary>
sealed class MinimizedChip : Border
{
    bool pressed;

    public PanelId Id { get; }
    public PanelContent Content { get; }

    public MinimizedChip(PanelId id, PanelContent content, bool customizing, Action restore, Action? remove)
    {
        Id = id;
        Content = content;
        var tint = id.Tint();

        Background = Theme.Brush(Theme.PanelDark, 0.92);
        BorderBrush = Theme.Brush(tint);
        BorderThickness = new Thickness(2);
        Padding = new Thickness(8, 4, 6, 4);
        Margin = new Thickness(0, 0, 8, 0);
        Cursor = customizing ? Cursors.SizeAll : Cursors.Hand;
        ToolTip = customizing ? "Click to restore, drag to place" : "Click to restore";

        var row = new StackPanel { Orientation = Orientation.Horizontal };
        var glyph = Theme.Text(id.Glyph(), 9, Theme.Brush(tint), FontWeights.Black);
        glyph.Margin = new Thickness(0, 0, 5, 0);
        glyph.VerticalAlignment = VerticalAlignment.Center;
        var title = Theme.Text(content.Title, 9, Theme.InkMuted, FontWeights.Black);
        title.VerticalAlignment = VerticalAlignment.Center;
        var value = Theme.Text(content.Value + (content.Unit.Length == 0 ? "" : " " + content.Unit), 10,
            Theme.InkBrush, FontWeights.Black);
        value.Margin = new Thickness(6, 0, 0, 0);
        value.VerticalAlignment = VerticalAlignment.Center;
        row.Children.Add(glyph);
        row.Children.Add(title);
        row.Children.Add(value);

        if (customizing && remove is not null)
        {
            var close = Theme.Text("✕", 9, Theme.Brush(Theme.PanelDark), FontWeights.Black);
            close.HorizontalAlignment = HorizontalAlignment.Center;
            close.VerticalAlignment = VerticalAlignment.Center;
            var removeKey = new Border
            {
                Width = 16, Height = 13, Margin = new Thickness(8, 0, 0, 0),
                Background = Theme.Brush(tint), Cursor = Cursors.Hand, Child = close,
                ToolTip = "Remove (bring it back from Removed ▾)",
            };
            // Handled, so the release doesn't also reach the chip and restore the panel.
            removeKey.MouseLeftButtonUp += (_, e) => { e.Handled = true; remove(); };
            row.Children.Add(removeKey);
        }
        Child = row;

        MouseEnter += (_, _) => Background = Theme.Brush(Theme.Panel);
        MouseLeave += (_, _) => { Background = Theme.Brush(Theme.PanelDark, 0.92); pressed = false; };
        // Restores on release, not on press: a press can start a drag, and the canvas marks the
        // release handled when it was one.
        MouseLeftButtonDown += (_, _) => pressed = true;
        MouseLeftButtonUp += (_, e) =>
        {
            if (!pressed) return;
            pressed = false;
            e.Handled = true;
            restore();
        };
    }
}
