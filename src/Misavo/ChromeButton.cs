/*
 * Draws a clickable label as a bordered face over a dark shadow border, both stacked in one grid
 * cell. Mouse handlers track hover and press state and call Refresh, which moves the two borders
 * and recolors the face and its three text blocks. The title, glyph and hint setters fill those
 * text blocks, and the Tint setter feeds Refresh's color choice. Click is raised only when a left
 * press and its release both land on the button while it is enabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Misavo;

/// <summary>A chunky label on a bold-outlined panel with a hard offset
/// shadow that shrinks on hover, so the panel visibly presses down.</summary>
internal sealed class ChromeButton : Grid
{
  readonly Border shadow = new()
  {
    Background = Theme.Brush(Theme.Black, 0.65),
  };

  readonly Border face = new()
  {
    BorderThickness = new Thickness(2),
    Padding = new Thickness(11, 5, 11, 5),
  };

  readonly TextBlock glyphText = Theme.Text(
    "", 10, Theme.InkMuted, FontWeights.Black);

  readonly TextBlock titleText = Theme.Text(
    "", 11, Theme.InkMuted, FontWeights.Black);

  readonly TextBlock hintText = Theme.Text(
    "", 9, Theme.InkMuted, FontWeights.Bold);

  /// <summary>
  /// Null selects the dark panel look; a color fills the face with it and switches all text to dark
  /// ink.
  /// </summary>
  Color? tint;
  bool hovering;
  bool pressed;

  public event System.Action Click;

  public ChromeButton(
    string title, string glyph = null, Color? tint = null,
    string hint = null, System.Action action = null)
  {
    Cursor = Cursors.Hand;
    Focusable = false;
    HorizontalAlignment = HorizontalAlignment.Left;
    VerticalAlignment = VerticalAlignment.Center;
    SnapsToDevicePixels = true;

    var content = new StackPanel { Orientation = Orientation.Horizontal };
    glyphText.Margin = new Thickness(0, 0, 5, 0);
    hintText.Margin = new Thickness(5, 0, 0, 0);
    hintText.Opacity = 0.6;
    hintText.VerticalAlignment = VerticalAlignment.Center;
    glyphText.VerticalAlignment = VerticalAlignment.Center;
    titleText.VerticalAlignment = VerticalAlignment.Center;

    content.Children.Add(glyphText);
    content.Children.Add(titleText);
    content.Children.Add(hintText);
    face.Child = content;

    // The shadow is added first so the face draws on top of it.
    Children.Add(shadow);
    Children.Add(face);

    Title = title;
    Glyph = glyph;
    Hint = hint;
    this.tint = tint;

    if (action is not null) Click += action;

    MouseEnter += (_, _) => { hovering = true; Refresh(); };
    MouseLeave += (_, _) => { hovering = false; pressed = false; Refresh(); };
    // Marking the press handled stops it bubbling to parent elements.
    MouseLeftButtonDown += (_, e) => { pressed = true; e.Handled = true; };
    MouseLeftButtonUp += (_, e) =>
    {
      // A release with no matching press here, such as one dragged in from elsewhere, is ignored;
      // leaving the button also clears the press.
      if (!pressed || !IsEnabled) return;

      pressed = false;
      e.Handled = true;
      Click?.Invoke();
    };

    IsEnabledChanged += (_, _) => Opacity = IsEnabled ? 1.0 : 0.4;

    Refresh();
  }

  public string Title { set => titleText.Text = value.ToUpperInvariant(); }

  public string Glyph
  {
    set
    {
      glyphText.Text = value ?? "";
      // Collapsing an empty glyph also drops its right margin, so the title starts flush.
      glyphText.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
    }
  }

  public string Hint
  {
    set
    {
      hintText.Text = value ?? "";
      hintText.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
    }
  }

  /// <summary>Accent color; a tinted button fills its face with it.</summary>
  public Color? Tint { get => tint; set { tint = value; Refresh(); } }

  void Refresh()
  {
    // At rest the face takes margins 0,0,4,4 and the shadow 4,4,0,0, a four-pixel offset; on hover
    // both offsets become 2, so the face shifts two pixels down-right onto a shadow showing only
    // two pixels.
    int lift = hovering ? 2 : 0;
    int drop = hovering ? 2 : 4;

    face.Margin = new Thickness(lift, lift, 4 - lift, 4 - lift);
    shadow.Margin = new Thickness(drop, drop, 0, 0);

    if (tint is Color c)
    {
      face.Background = Theme.Brush(c, hovering ? 1.0 : 0.85);
      face.BorderBrush = Theme.Brush(Theme.Ink, 0.85);
      var ink = Theme.Brush(Theme.PanelDark);

      glyphText.Foreground = ink;
      titleText.Foreground = ink;
      hintText.Foreground = ink;

      return;
    }

    face.Background = Theme.Brush(hovering ? Theme.Panel : Theme.PanelDark);
    face.BorderBrush = hovering ? Theme.Brush(Theme.Cyan) : Theme.Brush(Theme.Ink, 0.3);

    var lit = hovering ? Theme.InkBrush : Theme.InkMuted;

    glyphText.Foreground = lit;
    titleText.Foreground = lit;
    hintText.Foreground = lit;
  }
}
