using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Misavo;

/// <summary>Form controls in the theme's colours and font.</summary>
internal static class Forms
{
    /// <summary>
    /// A text box that shows its placeholder, faint, while it is empty. The placeholder is also
    /// its tooltip, since a narrow box cuts it short.
    /// </summary>
    public static TextBox Field(string placeholder, string text, double size = 10)
    {
        var field = new TextBox
        {
            Text = text,
            FontFamily = Theme.Pixel,
            FontSize = size,
            FontWeight = FontWeights.Bold,
            Foreground = Theme.InkBrush,
            CaretBrush = Theme.Brush(Theme.Cyan),
            SelectionBrush = Theme.Brush(Theme.Cyan),
            BorderBrush = Theme.Brush(Theme.Ink, 0.3),
            BorderThickness = new Thickness(1),
            Padding = new Thickness(4, 3, 4, 3),
            ToolTip = placeholder,
        };

        // The empty look is the box's own fill with the placeholder drawn on it where typing
        // starts, sized to the box so the brush neither stretches nor shifts the text.
        var hint = Theme.Text(placeholder, size, Theme.InkFaint, FontWeights.Bold, upper: false);
        hint.Margin = new Thickness(7, 4, 7, 0);
        var face = new Grid { Background = Theme.Brush(Theme.PanelDark), Children = { hint } };
        face.SetBinding(FrameworkElement.WidthProperty, new Binding(nameof(FrameworkElement.ActualWidth)) { Source = field });
        face.SetBinding(FrameworkElement.HeightProperty, new Binding(nameof(FrameworkElement.ActualHeight)) { Source = field });
        var empty = new VisualBrush(face) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top };
        var filled = Theme.Brush(Theme.PanelDark);

        void Show() => field.Background = field.Text.Length == 0 ? empty : filled;
        field.TextChanged += (_, _) => Show();
        Show();
        return field;
    }
}
