using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Misavo;

/// <summary>
/// One device in the Devices list: its link mark and name, the detail under
/// the name when there is one, and on the right the words for what a click
/// does, all in the link's accent.
/// </summary>
sealed class DeviceRow : Border
{
    public DeviceRow(string name, DeviceLink link, Action click, string? detail)
    {
        var accent = link.Accent();
        Padding = new Thickness(6, 4, 6, 4);
        Margin = new Thickness(0, 0, 0, 2);
        Background = Brushes.Transparent;
        Cursor = Cursors.Hand;

        var row = new DockPanel();
        var mark = Theme.Text(link.Glyph(), 11, Theme.Brush(accent), FontWeights.Black);
        mark.Width = 16;
        mark.VerticalAlignment = VerticalAlignment.Center;
        DockPanel.SetDock(mark, Dock.Left);
        row.Children.Add(mark);

        var action = Theme.Text(link.Label(), 9, Theme.Brush(accent), FontWeights.Black);
        action.Margin = new Thickness(8, 0, 0, 0);
        action.VerticalAlignment = VerticalAlignment.Center;
        DockPanel.SetDock(action, Dock.Right);
        row.Children.Add(action);

        var names = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        names.Children.Add(Theme.Text(name, 10, Theme.InkBrush, FontWeights.Bold, upper: false));
        if (detail is not null)
            names.Children.Add(Theme.Text(detail, 8, Theme.InkMuted, FontWeights.Bold, upper: false));
        row.Children.Add(names);
        Child = row;

        MouseEnter += (_, _) => Background = Theme.Brush(accent, 0.14);
        MouseLeave += (_, _) => Background = Brushes.Transparent;
        MouseLeftButtonUp += (_, e) => { e.Handled = true; click(); };
    }
}
