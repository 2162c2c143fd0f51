/*
 * Holds the app's shared palette, fonts and pane size, plus factories that build frozen brushes
 * and styled WPF elements from them. Hex builds the colours, Brush applies an extra opacity on top
 * of a colour's own alpha and freezes the result, and the tiled Grid and Scanlines brushes stack
 * with a gradient into the non-interactive CrtBackground.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Misavo;

/// CRT Waveform — the shared colours, fonts and surfaces of the app's panes.
internal static class Theme
{
    public static readonly Color Void = Hex(0x08041A);
    public static readonly Color Deep = Hex(0x14082E);
    public static readonly Color Panel = Hex(0x1B0B3B);
    public static readonly Color PanelDark = Hex(0x0E0524);
    public static readonly Color Magenta = Hex(0xFF2E88);
    public static readonly Color Cyan = Hex(0x25E5FF);
    public static readonly Color Lime = Hex(0x7CFF3B);
    public static readonly Color Amber = Hex(0xFFC42E);
    public static readonly Color Violet = Hex(0xB06CFF);
    public static readonly Color Ink = Hex(0xF3EBFF);
    public static readonly Color Red = Hex(0xFF4B4B);
    public static readonly Color Orange = Hex(0xFF8A3D);
    public static readonly Color StravaOrange = Hex(0xFC5200);
    public static readonly Color Black = Colors.Black;

    /// <summary>
    /// The muted and faint inks are the same colour at lower alpha.
    /// </summary>
    public static readonly Brush InkBrush = Brush(Ink);
    public static readonly Brush InkMuted = Brush(Ink, 0.62);
    public static readonly Brush InkFaint = Brush(Ink, 0.36);

    /// <summary>
    /// WPF falls back through the comma-separated families in order when a font is missing.
    /// </summary>
    public static readonly FontFamily Pixel = new("Cascadia Mono, Consolas, Courier New");
    public static readonly FontFamily Body = new("Segoe UI");

    /// Every pane is this size.
    public static readonly Size PanelSize = new(216, 104);

    /// <summary>
    /// Takes 0xRRGGBB; bits above the low 24 are masked off, and the result is fully opaque.
    /// </summary>
    public static Color Hex(uint hex) => Color.FromRgb(
        (byte)((hex >> 16) & 0xFF),
        (byte)((hex >> 8) & 0xFF),
        (byte)(hex & 0xFF));

    /// <summary>
    /// Replaces the alpha outright rather than scaling it; opacity is clamped to 0..1, so 0.5 gives
    /// alpha 128.
    /// </summary>
    public static Color Opacity(this Color color, double opacity) => Color.FromArgb(
        (byte)Math.Round(Math.Clamp(opacity, 0, 1) * 255),
        color.R, color.G, color.B);

    public static SolidColorBrush Brush(Color color, double opacity = 1)
    {
        // Multiplies the requested opacity by the colour's own alpha, so a colour already at half
        // alpha drawn at 0.5 ends near a quarter. Freezing makes the brush immutable, so it can be
        // shared across elements and threads.
        var brush = new SolidColorBrush(color.Opacity(opacity * color.A / 255));
        brush.Freeze();
        return brush;
    }

    /// <summary>
    /// Text is upper-cased with invariant rules unless upper is false, is bold unless a weight is
    /// given, and ends in an ellipsis when it does not fit.
    /// </summary>
    public static TextBlock Text(string text, double size, Brush foreground, FontWeight? weight = null, bool upper = true, bool italic = false) => new()
    {
        Text = upper ? text.ToUpperInvariant() : text,
        FontFamily = Pixel,
        FontSize = size,
        FontWeight = weight ?? FontWeights.Bold,
        FontStyle = italic ? FontStyles.Italic : FontStyles.Normal,
        Foreground = foreground,
        TextTrimming = TextTrimming.CharacterEllipsis,
    };

    /// <summary>
    /// Line height is 1.4 times the size, so 18.2 for the default 13.
    /// </summary>
    public static TextBlock Paragraph(string text, double size = 13, Brush? foreground = null) => new()
    {
        Text = text, FontFamily = Body, FontSize = size,
        Foreground = foreground ?? InkMuted, TextWrapping = TextWrapping.Wrap, LineHeight = size * 1.4,
    };

    /// <summary>
    /// A shadow with zero depth spreads evenly round the element as a glow, and its blur is twice
    /// the radius given.
    /// </summary>
    public static Effect Phosphor(Color color, double radius = 6) =>
        new DropShadowEffect { Color = color, BlurRadius = radius * 2, ShadowDepth = 0, Opacity = 0.75 };

    /// A bordered box with a hard drop shadow.
    public static Grid PixelBox(UIElement content, Color fill, Color border,
        double borderWidth = 2, double shadowOffset = 4, Thickness? padding = null)
    {
        // Two layers share one cell: a translucent black border offset down and right as the
        // shadow, then the box inset by the same amount on its right and bottom, so the shadow
        // shows along those two edges.
        var grid = new Grid();
        grid.Children.Add(new Border
        {
            Background = Brush(Black, 0.65),
            Margin = new Thickness(shadowOffset, shadowOffset, 0, 0),
        });
        grid.Children.Add(new Border
        {
            Background = Brush(fill),
            BorderBrush = Brush(border),
            BorderThickness = new Thickness(borderWidth),
            Margin = new Thickness(0, 0, shadowOffset, shadowOffset),
            Padding = padding ?? new Thickness(10),
            Child = content,
        });
        return grid;
    }

    /// <summary>
    /// One tile holds a line one unit wide down its left edge and one unit high along its top,
    /// filled with no pen, and tiles repeat every step units to form a grid.
    /// </summary>
    public static Brush Grid(double step, Color color)
    {
        var cell = new GeometryGroup();
        cell.Children.Add(new RectangleGeometry(new Rect(0, 0, 1, step)));
        cell.Children.Add(new RectangleGeometry(new Rect(0, 0, step, 1)));
        var brush = new DrawingBrush(new GeometryDrawing(Brush(color), null, cell))
        {
            TileMode = System.Windows.Media.TileMode.Tile,
            Viewport = new Rect(0, 0, step, step),
            ViewportUnits = BrushMappingMode.Absolute,
            Viewbox = new Rect(0, 0, step, step),
            ViewboxUnits = BrushMappingMode.Absolute,
            Stretch = System.Windows.Media.Stretch.None,
        };
        brush.Freeze();
        return brush;
    }

    public static Brush Scanlines(double spacing = 3, double opacity = 0.2)
    {
        // Each tile is spacing units tall with a one-unit dark strip at its top, so with spacing
        // 3, one row in three is darkened.
        var brush = new DrawingBrush(new GeometryDrawing(
            Brush(Black, opacity), null, new RectangleGeometry(new Rect(0, 0, 1, 1))))
        {
            TileMode = System.Windows.Media.TileMode.Tile,
            Viewport = new Rect(0, 0, 1, spacing),
            ViewportUnits = BrushMappingMode.Absolute,
            Viewbox = new Rect(0, 0, 1, spacing),
            ViewboxUnits = BrushMappingMode.Absolute,
            Stretch = System.Windows.Media.Stretch.None,
        };
        brush.Freeze();
        return brush;
    }

    public static UIElement CrtBackground()
    {
        // Not hit-testable, so it never takes clicks meant for what sits above it; layers draw in
        // order: the vertical gradient, a faint 24-unit grid, then scanlines every 4 units.
        var root = new Grid { IsHitTestVisible = false };
        root.Children.Add(new Border
        {
            Background = new LinearGradientBrush(Deep, Void, 90),
        });
        root.Children.Add(new Border { Background = Grid(24, Magenta.Opacity(0.12)) });
        root.Children.Add(new Border { Background = Scanlines(4, 0.16) });
        return root;
    }
}
