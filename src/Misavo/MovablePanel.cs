/*
 * Draws one card on a parent canvas and keeps its on-screen placement in step with a geometry
 * record held by the caller. Placement is read through getGeometry and written through
 * setGeometry, with X and Y stored as fractions of the canvas size and the scale applied as a
 * render transform about the card's centre. Update pushes new config and the customizing flag, and
 * rebuilds the title-bar chips and dropdown sections only when their text signatures change.
 * Layout must supply a non-zero canvas size before Arrange places anything. Drags and handle
 * resizes show a live transform while the mouse is captured and commit to geometry on release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Misavo;

/// <summary>
/// One movable panel: a Canvas sized to `layoutWidth` holding the boxed
/// card (title bar with a glyph + accessories on top, the card's content
/// below) and a dashed outline, with resize handles and an accessories
/// chip row that appear only while customizing.
/// </summary>
sealed class MovablePanel : Canvas
{
    /// <summary>
    /// Leading maps to the left side and Trailing to the right: the handles for them use
    /// HorizontalAlignment.Left and Right.
    /// </summary>
    enum Edge { Top, Bottom, Leading, Trailing, TopLeading, TopTrailing, BottomLeading, BottomTrailing }

    /// <summary>
    /// Geometry is owned by the caller and re-read on every arrange, so an outside change shows up
    /// at the next Arrange.
    /// </summary>
    readonly Func<PanelState> getGeometry;
    readonly Action<PanelState> setGeometry;
    readonly Action? onClose;
    readonly Action? onRemove;

    /// <summary>
    /// Not readonly: Update replaces it. Chip actions read this field when they fire, so they
    /// always act on the latest config even when the chips are not rebuilt.
    /// </summary>
    PanelConfig config;
    readonly Grid box = new();          // the boxed card
    readonly Border titleBackground = new() { IsHitTestVisible = false };
    readonly TextBlock glyphText = Theme.Text("", 9, Theme.Brush(Theme.PanelDark), FontWeights.Black);
    readonly TextBlock titleText = Theme.Text("", 9, Theme.Brush(Theme.PanelDark), FontWeights.Black);
    readonly StackPanel accessories = new() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
    readonly Border cardBackground = new();
    readonly Rectangle border = new() { IsHitTestVisible = false };
    readonly Rectangle dashed = new()
    {
        IsHitTestVisible = false,
        Stroke = Theme.InkBrush,
        StrokeThickness = 1,
        StrokeDashArray = new DoubleCollection { 3, 3 }
    };
    /// <summary>
    /// Transparent hit areas for resizing plus the small corner markers, filled once by
    /// BuildHandles.
    /// </summary>
    readonly Grid handles = new();
    readonly StackPanel dropdown = new();
    readonly Border dropdownFrame = new();
    /// <summary>
    /// Row 1 of the card; the hosted view passed to the constructor is shown here.
    /// </summary>
    readonly ContentControl contentHost = new() { Focusable = false, IsTabStop = false };

    // Visual transforms, kept on the Canvas so geometry is easy to express.
    readonly ScaleTransform scale = new();
    /// <summary>
    /// Holds the in-flight drag offset in parent pixels; it is reset to zero when the drag is
    /// committed to geometry.
    /// </summary>
    readonly TranslateTransform drag = new();

    /// <summary>
    /// Ids of the dropdown sections the user has expanded. This set survives config updates, so a
    /// section stays open across ticks.
    /// </summary>
    readonly HashSet<string> openSections = new();

    /// <summary>
    /// Text fingerprints of the last built chips and sections; a matching fingerprint skips the
    /// rebuild.
    /// </summary>
    string accessorySignature = "";
    string sectionSignature = "";
    bool customizing;

    // Layout state.
    Size canvas;                        // the Canvas's own size
    /// <summary>
    /// Pointer position in the parent's coordinates at mouse-down; null when no move is in
    /// progress.
    /// </summary>
    Point? dragStart;
    /// <summary>
    /// The handle being dragged, or null; each handle ignores mouse moves unless it is the one
    /// recorded here.
    /// </summary>
    Edge? resizing;
    Point resizeStart;
    /// <summary>
    /// Uncommitted scale and centre offset added on top of the stored geometry while a resize
    /// handle is held.
    /// </summary>
    Vector liveScale;
    Vector liveCenter;

    public MovablePanel(
        PanelConfig config,
        Func<PanelState> getGeometry,
        Action<PanelState> setGeometry,
        UIElement content,
        Action? onClose = null,
        Action? onRemove = null)
    {
        this.config = config;
        this.getGeometry = getGeometry;
        this.setGeometry = setGeometry;
        this.onClose = onClose;
        this.onRemove = onRemove;

        contentHost.Content = content;

        // Scale goes first and translate second, so the drag offset is not itself scaled and
        // matches the pointer's movement in parent pixels.
        var group = new TransformGroup();
        group.Children.Add(scale);
        group.Children.Add(drag);
        RenderTransform = group;

        // --- the card ----------------------------------------------------
        box.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        // Row 0 sizes to the title bar; row 1 takes the remaining height for the content.
        box.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

        // Drop shadow offset 5 px down and right, drawn behind the card background.
        var shadow = new Border
        {
            Background = Theme.Brush(Theme.Black, 0.7),
            Margin = new Thickness(5, 5, -5, -5),
            IsHitTestVisible = false
        };
        Grid.SetRowSpan(shadow, 2);
        Grid.SetRowSpan(cardBackground, 2);
        // Children are added back to front: shadow, background, title tint, content, scanlines,
        // outlines, handles, then the title bar on top.
        box.Children.Add(shadow);
        box.Children.Add(cardBackground);

        box.Children.Add(titleBackground);
        Grid.SetRow(contentHost, 1);
        box.Children.Add(contentHost);

        // Not hit-testable, so the overlay covers the content without blocking clicks on it.
        var scanlines = new Border { Background = Theme.Scanlines(3, 0.20), IsHitTestVisible = false };
        Grid.SetRowSpan(scanlines, 2);
        box.Children.Add(scanlines);

        Grid.SetRowSpan(border, 2);
        Grid.SetRowSpan(dashed, 2);
        box.Children.Add(border);
        box.Children.Add(dashed);

        Grid.SetRowSpan(handles, 2);
        box.Children.Add(handles);

        var titleBar = new DockPanel { Margin = new Thickness(7, 3, 4, 3), LastChildFill = true };
        glyphText.IsHitTestVisible = false;
        titleText.IsHitTestVisible = false;
        glyphText.Margin = new Thickness(0, 0, 4, 0);
        DockPanel.SetDock(glyphText, Dock.Left);
        DockPanel.SetDock(accessories, Dock.Right);
        titleBar.Children.Add(glyphText);
        titleBar.Children.Add(accessories);
        titleBar.Children.Add(titleText);
        box.Children.Add(titleBar);

        dropdownFrame.Child = dropdown;

        // The dropdown sits inside this Canvas rather than the grid, so it moves and scales
        // together with the card.
        Children.Add(box);
        Children.Add(dropdownFrame);

        // Grabbing the card moves the panel; the accessories chips and drag
        // handles mark their own events handled so they keep their jobs.
        box.MouseLeftButtonDown += BeginMove;
        // These handlers are plain (not handledEventsToo) registrations, so events that chips,
        // section headers or handles mark handled never start a move.
        box.MouseMove += (_, e) => Move(e);
        box.MouseLeftButtonUp += (_, e) => EndMove(e);

        // Ctrl+scroll resizes the panel while customizing.
        box.MouseWheel += (_, e) =>
        {
            // Wheel resizing needs customizing mode, a resizable panel and Ctrl held with no other
            // modifier.
            if (!customizing || !config.Resizable || Keyboard.Modifiers != ModifierKeys.Control)
            {
                return;
            }
            e.Handled = true;
            // Each notch multiplies both axes by 1.06 or divides by it, so one notch up then one
            // down returns to the start before clamping; for example 1.0 becomes about 1.06.
            var factor = e.Delta > 0 ? 1.06 : 1.0 / 1.06;
            var g = getGeometry();
            // The wheel writes geometry at once instead of using the live fields, and Arrange then
            // applies it.
            setGeometry(g with
            {
                ScaleX = PanelState.ClampScale(g.ScaleX * factor),
                ScaleY = PanelState.ClampScale(g.ScaleY * factor)
            });
            Arrange();
        };

        // Re-center when the card's rendered height changes (sections opening/closing).
        box.SizeChanged += (_, _) => Arrange();

        BuildHandles();
        Update(config, false);
    }

    /// <summary>The hosted content view.</summary>
    public UIElement? Content => (UIElement?)contentHost.Content;

    /// <summary>Apply fresh config (clock face ticks, route progress, settings
    /// changes) and the customizing state.</summary>
    public void Update(PanelConfig newConfig, bool customizing)
    {
        // The old flag is kept so that entering or leaving customizing forces the chips to
        // rebuild.
        config = newConfig;
        var wasCustomizing = this.customizing;
        this.customizing = customizing;

        glyphText.Text = config.Glyph;
        titleText.Text = config.Title.ToUpperInvariant();
        titleBackground.Background = Theme.Brush(config.Tint);
        // Width always follows BaseSize; height is fixed only for FixedSize panels, otherwise it
        // is cleared so the card grows with its content.
        box.Width = config.BaseSize.Width;
        if (config.FixedSize)
        {
            box.Height = config.BaseSize.Height;
        }
        else
        {
            box.ClearValue(FrameworkElement.HeightProperty);
        }

        cardBackground.Background = new LinearGradientBrush(Theme.Panel, Theme.PanelDark, 90);
        cardBackground.Child = new Border { Background = Theme.Brush(config.Tint, 0.10) };
        border.Stroke = Theme.Brush(config.Tint);
        border.StrokeThickness = customizing ? 3 : 2;
        dashed.Visibility = customizing ? Visibility.Visible : Visibility.Collapsed;
        // Resize handles appear only while customizing and only for resizable panels; the wheel
        // handler checks the same two flags.
        handles.Visibility = customizing && config.Resizable ? Visibility.Visible : Visibility.Collapsed;
        box.Cursor = customizing ? Cursors.SizeAll : null;

        RebuildAccessories(force: wasCustomizing != customizing);
        RebuildSections();
        Arrange();
    }

    public void Layout(Size size)
    {
        // Stores the parent's size, which Arrange needs to turn the fractional X and Y into
        // pixels.
        canvas = size;
        Arrange();
    }

    void Arrange()
    {
        // Without a canvas size the fractional position cannot be turned into pixels, so nothing
        // is placed until Layout has run.
        if (canvas.Width <= 0 || canvas.Height <= 0)
        {
            return;
        }

        var g = getGeometry();
        var w = config.BaseSize.Width;
        // For a non-fixed card the rendered height is used, floored at 1 so it is never zero
        // before the first layout pass.
        var h = config.FixedSize ? config.BaseSize.Height : Math.Max(box.ActualHeight, 1);

        // Centre in pixels is fraction × canvas plus any live resize offset; for example X 0.5 on
        // an 800-wide canvas with a 200-wide card gives centre 400 and left 300.
        var cx = g.X * canvas.Width + liveCenter.X;
        var cy = g.Y * canvas.Height + liveCenter.Y;
        Canvas.SetLeft(this, cx - w / 2);
        Canvas.SetTop(this, cy - h / 2);
        // The dropdown hangs just under the card's unscaled height inside this Canvas.
        Canvas.SetTop(dropdownFrame, h);

        // Scaling about the card's centre keeps the centre where the geometry says, so a resize
        // grows the card equally on both sides unless liveCenter shifts it.
        scale.CenterX = w / 2;
        scale.CenterY = h / 2;
        scale.ScaleX = PanelState.ClampScale(g.ScaleX + liveScale.X);
        scale.ScaleY = PanelState.ClampScale(g.ScaleY + liveScale.Y);
    }

    // --- accessories (title-bar chips; tap handlers mark events handled so
    // the card's drag gesture stays out of them) ------------------------

    void RebuildAccessories(bool force)
    {
        // The fingerprint covers only the chip set and the visible state of each chip, such as the
        // selected segment and the toggle's on or off state. Live values that the chips read when
        // clicked are left out.
        var signature = string.Join("|",
            config.Nudge is not null,
            config.Segments is null ? "" : string.Join(",", config.Segments.Labels) + config.Segments.Selected,
            config.Peek is not null,
            config.Toggle?.IsOn.ToString() ?? "",
            config.Closable,
            config.Minimizable && customizing,
            config.Removable && customizing);
        // Skipping the rebuild keeps the existing chips alive across frequent updates, including a
        // held peek chip and its mouse capture.
        if (!force && signature == accessorySignature)
        {
            return;
        }
        accessorySignature = signature;

        accessories.Children.Clear();
        if (config.Nudge is not null)
        {
            accessories.Children.Add(Chip("−", lit: false, () => config.Nudge?.Decrement()));
            accessories.Children.Add(Chip("+", lit: false, () => config.Nudge?.Increment()));
        }

        if (config.Segments is { } segments)
        {
            for (var i = 0; i < segments.Labels.Length; i++)
            {
                // Copy the loop index so that each lambda captures its own segment number rather
                // than the shared loop variable.
                var chosen = i;
                accessories.Children.Add(Chip(segments.Labels[i], i == segments.Selected,
                    () => config.Segments?.Select(chosen)));
            }
        }

        if (config.Peek is not null)
        {
            accessories.Children.Add(PeekChip());
        }

        if (config.Toggle is { } toggle)
        {
            accessories.Children.Add(Chip(toggle.IsOn ? "◉ ON" : "○ OFF", lit: toggle.IsOn,
                () => config.Toggle?.Action()));
        }

        // A closable panel shows only the close control; minimize and remove appear only for
        // non-closable panels while customizing.
        if (config.Closable)
        {
            accessories.Children.Add(CornerControl("✕", () => onClose?.Invoke()));
        }
        else if (customizing)
        {
            if (config.Minimizable)
            {
                var minimize = CornerControl("▁", () =>
                {
                    var g = getGeometry();
                    // Only the stored flag changes here; this class does not read Minimized
                    // itself.
                    setGeometry(g with { Minimized = true });
                });
                minimize.ToolTip = "Minimize";
                accessories.Children.Add(minimize);
            }
            if (config.Removable)
            {
                var remove = CornerControl("✕", () => onRemove?.Invoke());
                remove.ToolTip = "Remove (bring it back from Removed ▾)";
                accessories.Children.Add(remove);
            }
        }
    }

    /// <summary>
    /// Single-character labels get no horizontal padding and rely on MinWidth 14; longer labels get
    /// 4 px on each side.
    /// </summary>
    Border Chip(string label, bool lit, Action action)
    {
        var chip = new Border
        {
            Background = lit ? Theme.Brush(Theme.Lime) : Theme.Brush(Theme.Black, 0.35),
            BorderBrush = Theme.Brush(Theme.PanelDark, 0.55),
            BorderThickness = new Thickness(1),
            Padding = new Thickness(label.Length > 1 ? 4 : 0, 1, label.Length > 1 ? 4 : 0, 1),
            MinWidth = 14,
            Margin = new Thickness(2, 0, 0, 0),
            Cursor = Cursors.Hand,
            Child = new TextBlock
            {
                Text = label,
                FontFamily = Theme.Pixel,
                FontSize = 8,
                FontWeight = FontWeights.Black,
                Foreground = lit ? Theme.Brush(Theme.PanelDark) : Theme.InkBrush,
                HorizontalAlignment = HorizontalAlignment.Center
            }
        };
        // Marking the press handled keeps the card from starting a move when a chip is clicked.
        chip.MouseLeftButtonDown += (_, e) =>
        {
            e.Handled = true;
            action();
        };
        return chip;
    }

    Border PeekChip()
    {
        // Assigned below; the local function and lambdas refer to it before the assignment
        // completes, so null! silences the nullable warning.
        Border chip = null!;

        // Repaints the chip as held or released and forwards the state to Peek.Hold.
        void SetHeld(bool held)
        {
            var text = (TextBlock)chip.Child!;
            text.Text = held ? "◉ SHOW" : "○ SHOW";
            text.Foreground = held ? Theme.Brush(Theme.PanelDark) : Theme.InkBrush;
            chip.Background = held ? Theme.Brush(Theme.Lime) : Theme.Brush(Theme.Black, 0.35);
            config.Peek?.Hold(held);
        }

        // Pressing captures the mouse and shows the held state; Chip's handler has already marked
        // the press handled.
        chip = Chip("○ SHOW", lit: false, () =>
        {
            chip.CaptureMouse();
            SetHeld(true);
        });
        chip.ToolTip = "Hold to show the time and distance left";
        // Releasing the button drops capture, and the capture-lost handler then turns the peek
        // off.
        chip.MouseLeftButtonUp += (_, e) =>
        {
            e.Handled = true;
            chip.ReleaseMouseCapture();
        };
        // Capture loss, whether from release or from capture being taken elsewhere, always ends
        // the hold.
        chip.LostMouseCapture += (_, _) => SetHeld(false);
        return chip;
    }

    Border CornerControl(string glyph, Action action)
    {
        var chip = new Border
        {
            Width = 16,
            Height = 13,
            Margin = new Thickness(4, 0, 0, 0),
            Background = Theme.Brush(config.Tint),
            BorderBrush = Theme.Brush(Theme.PanelDark, 0.55),
            BorderThickness = new Thickness(1),
            Cursor = Cursors.Hand,
            Child = new TextBlock
            {
                Text = glyph,
                FontFamily = Theme.Pixel,
                FontSize = 9,
                FontWeight = FontWeights.Black,
                Foreground = Theme.Brush(Theme.PanelDark),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            }
        };
        // Same handled-then-act pattern as Chip, so corner controls never start a drag.
        chip.MouseLeftButtonDown += (_, e) =>
        {
            e.Handled = true;
            action();
        };
        return chip;
    }

    // --- sections (dropdown) -------------------------------------------

    void RebuildSections()
    {
        // One entry per section, covering id, summary, open state and every row's label, value and
        // state, so any visible change or an open or close toggle forces a rebuild.
        var signature = string.Join(";",
            config.Sections.Select(section =>
                $"{section.Id}:{section.Summary}:{openSections.Contains(section.Id)}:" +
                string.Join(",", section.Rows.Select(row => $"{row.Label}{row.Value}{row.State}"))));
        if (signature == sectionSignature)
        {
            return;
        }
        sectionSignature = signature;

        dropdown.Children.Clear();
        // An empty section list hides the whole dropdown frame and stops before any styling is
        // applied.
        dropdownFrame.Visibility = config.Sections.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
        if (config.Sections.Length == 0)
        {
            return;
        }

        // The frame matches the card's base width; the shared Canvas scale stretches both
        // together.
        dropdownFrame.Width = config.BaseSize.Width;
        dropdownFrame.Background = Theme.Brush(Theme.PanelDark);
        dropdownFrame.BorderBrush = Theme.Brush(config.Tint);
        dropdownFrame.BorderThickness = new Thickness(2);
        foreach (var section in config.Sections)
        {
            dropdown.Children.Add(SectionView(section));
        }
    }

    UIElement SectionView(PanelSection section)
    {
        var open = openSections.Contains(section.Id);
        var stack = new StackPanel();

        // Header row: chevron + title + summary.
        var header = new DockPanel
        {
            Background = Brushes.Transparent,
            Margin = new Thickness(8, 4, 8, 4),
            Cursor = Cursors.Hand
        };
        // Chevron points down when the section is open and right when it is closed.
        var chevron = Theme.Text(open ? "▾" : "▸", 9, Theme.Brush(config.Tint), FontWeights.Black);
        chevron.Margin = new Thickness(0, 0, 5, 0);
        DockPanel.SetDock(chevron, Dock.Left);
        header.Children.Add(chevron);
        // The summary docks right and is added only when it is non-empty; the title, added last,
        // fills the space between chevron and summary.
        if (section.Summary.Length > 0)
        {
            var summary = Theme.Text(section.Summary, 9, Theme.InkMuted);
            DockPanel.SetDock(summary, Dock.Right);
            header.Children.Add(summary);
        }
        header.Children.Add(Theme.Text(section.Title, 9, Theme.InkBrush, FontWeights.Black));
        header.MouseLeftButtonDown += (_, e) =>
        {
            e.Handled = true;
            // Remove returns false when the id was absent, so one click toggles the open state.
            // The rebuild then sees a changed signature because the open flag is part of it.
            if (!openSections.Remove(section.Id))
            {
                openSections.Add(section.Id);
            }
            RebuildSections();
        };
        stack.Children.Add(header);

        // A closed section shows only its header row.
        if (!open)
        {
            return stack;
        }

        // The rows, in a scroller that centers the current one on open.
        var rows = new StackPanel();
        FrameworkElement? current = null;
        foreach (var row in section.Rows)
        {
            // The current row gets a tint background and dark ink, done rows get faint ink, and
            // other rows get normal ink.
            var isCurrent = row.State == SectionRowState.Current;
            var ink = isCurrent
                ? Theme.Brush(Theme.PanelDark)
                : row.State == SectionRowState.Done ? Theme.InkFaint : Theme.InkBrush;
            // Each row is exactly 17 px tall; the scroller height and the scroll-to-current
            // arithmetic depend on that figure.
            var rowPanel = new DockPanel
            {
                Height = 17,
                Background = isCurrent ? Theme.Brush(config.Tint) : Brushes.Transparent
            };
            var mark = Theme.Text(row.State == SectionRowState.Done ? "✓" : (isCurrent ? "▶" : "·"), 9, ink);
            mark.Width = 15;
            mark.Margin = new Thickness(8, 0, 0, 0);
            mark.VerticalAlignment = VerticalAlignment.Center;
            DockPanel.SetDock(mark, Dock.Left);
            rowPanel.Children.Add(mark);

            var value = Theme.Text(row.Value, 9, ink);
            value.Margin = new Thickness(4, 0, 8, 0);
            value.VerticalAlignment = VerticalAlignment.Center;
            DockPanel.SetDock(value, Dock.Right);
            rowPanel.Children.Add(value);

            var label = Theme.Text(row.Label, 9, ink);
            label.VerticalAlignment = VerticalAlignment.Center;
            rowPanel.Children.Add(label);

            rows.Children.Add(rowPanel);
            if (isCurrent)
            {
                current = rowPanel;
            }
        }

        // Height shows at most 8 rows plus 4 px: 3 rows give 55 px, and 12 rows give 140 px with a
        // scrollbar.
        var scroller = new ScrollViewer
        {
            Content = rows,
            Height = Math.Min(section.Rows.Length, 8) * 17 + 4,
            VerticalScrollBarVisibility = section.Rows.Length > 8
                ? ScrollBarVisibility.Auto
                : ScrollBarVisibility.Disabled,
            BorderBrush = Theme.Brush(config.Tint, 0.5),
            BorderThickness = new Thickness(0, 1, 0, 0)
        };
        // Runs once the scroller is in the tree. It scrolls so the current row sits near the
        // middle: for index 10 in a 140 px scroller the offset is 170 − 70 + 17 = 117, floored at
        // 0.
        scroller.Loaded += (_, _) =>
        {
            if (current is null)
            {
                return;
            }
            var index = rows.Children.IndexOf(current);
            scroller.ScrollToVerticalOffset(Math.Max(0, index * 17 - scroller.Height / 2 + 17));
        };
        stack.Children.Add(scroller);

        return stack;
    }

    // --- dragging and resizing -----------------------------------------

    void BeginMove(object sender, MouseButtonEventArgs e)
    {
        // Moves happen only while customizing. Positions are read in the parent's coordinates
        // because this Canvas itself moves during the drag.
        if (!customizing || e.Handled || Parent is not IInputElement parent)
        {
            return;
        }
        // Stored so Move can compute the offset from the press point and EndMove can commit it.
        dragStart = e.GetPosition(parent);
        // Capture keeps the grab alive even when the cursor leaves the card.
        box.CaptureMouse();
        e.Handled = true;
    }

    void Move(MouseEventArgs e)
    {
        // Only active between BeginMove and EndMove; without a recorded start, moves are ignored.
        if (dragStart is not { } start || Parent is not IInputElement parent)
        {
            return;
        }
        var position = e.GetPosition(parent);
        // Only the transform moves during the drag; the stored geometry changes at release.
        drag.X = position.X - start.X;
        drag.Y = position.Y - start.Y;
    }

    void EndMove(MouseButtonEventArgs e)
    {
        if (dragStart is not { } start || Parent is not IInputElement parent)
        {
            return;
        }
        var position = e.GetPosition(parent);
        // State is cleared and the transform is zeroed before committing, so Arrange does not add
        // the offset twice.
        dragStart = null;
        box.ReleaseMouseCapture();
        drag.X = 0;
        drag.Y = 0;

        var g = getGeometry();
        if (canvas.Width > 0 && canvas.Height > 0)
        {
            // Offset converts back to a fraction: X 0.5 on an 800 px canvas moved 80 px right
            // becomes (400 + 80) / 800 = 0.6, clamped to 0–1.
            setGeometry(g with
            {
                X = PanelState.Clamp01((g.X * canvas.Width + position.X - start.X) / canvas.Width),
                Y = PanelState.Clamp01((g.Y * canvas.Height + position.Y - start.Y) / canvas.Height)
            });
        }
        Arrange();
        e.Handled = true;
    }

    /// <summary>
    /// Sides get 12 px strips and corners 20 px squares. Corners are added after the sides so they
    /// lie on top where they overlap.
    /// </summary>
    void BuildHandles()
    {
        // Sides resize one axis; corners resize both.
        AddHandle(Edge.Top, HorizontalAlignment.Stretch, VerticalAlignment.Top, double.NaN, 12, Cursors.SizeNS);
        AddHandle(Edge.Bottom, HorizontalAlignment.Stretch, VerticalAlignment.Bottom, double.NaN, 12, Cursors.SizeNS);
        AddHandle(Edge.Leading, HorizontalAlignment.Left, VerticalAlignment.Stretch, 12, double.NaN, Cursors.SizeWE);
        AddHandle(Edge.Trailing, HorizontalAlignment.Right, VerticalAlignment.Stretch, 12, double.NaN, Cursors.SizeWE);
        AddHandle(Edge.TopLeading, HorizontalAlignment.Left, VerticalAlignment.Top, 20, 20, Cursors.SizeNWSE);
        AddHandle(Edge.TopTrailing, HorizontalAlignment.Right, VerticalAlignment.Top, 20, 20, Cursors.SizeNESW);
        AddHandle(Edge.BottomLeading, HorizontalAlignment.Left, VerticalAlignment.Bottom, 20, 20, Cursors.SizeNESW);
        AddHandle(Edge.BottomTrailing, HorizontalAlignment.Right, VerticalAlignment.Bottom, 20, 20, Cursors.SizeNWSE);
        // A second top-corner pair sits 20 px below the first, extending the corner grab areas
        // downward.
        AddHandle(Edge.TopLeading, HorizontalAlignment.Left, VerticalAlignment.Top, 20, 20, Cursors.SizeNWSE, new Thickness(0, 20, 0, 0));
        AddHandle(Edge.TopTrailing, HorizontalAlignment.Right, VerticalAlignment.Top, 20, 20, Cursors.SizeNESW, new Thickness(0, 20, 0, 0));

        foreach (var (h, v) in new[]
                 {
                     (HorizontalAlignment.Left, VerticalAlignment.Top),
                     (HorizontalAlignment.Right, VerticalAlignment.Top),
                     (HorizontalAlignment.Left, VerticalAlignment.Bottom),
                     (HorizontalAlignment.Right, VerticalAlignment.Bottom)
                 })
        {
            // Visible 8 px corner markers, inset 4 px (26 px from the top); they are not
            // hit-testable, so the transparent handles beneath still receive the mouse.
            handles.Children.Add(new Rectangle
            {
                Width = 8,
                Height = 8,
                Fill = Theme.InkBrush,
                Stroke = Theme.Brush(Theme.PanelDark),
                StrokeThickness = 1,
                HorizontalAlignment = h,
                VerticalAlignment = v,
                Margin = new Thickness(4, 26, 4, 4),
                IsHitTestVisible = false
            });
        }
    }

    /// <summary>The live scale and center offset of a handle drag (leading
    /// and top edges grow against the drag direction). The center offset
    /// follows the clamped scale.</summary>
    (Vector Scale, Vector Center) Live(Edge edge, Vector translation)
    {
        // Both bases are floored at 1 so the divisions below never divide by zero.
        var baseWidth = Math.Max(config.BaseSize.Width, 1);
        var baseHeight = Math.Max(
            config.FixedSize ? config.BaseSize.Height : box.ActualHeight, 1);

        // The x and y factors are −1, 0 or +1. Dragging a left or top edge outward (negative
        // translation) therefore grows the card, and sides leave the other axis at 0.
        var mirroredX = edge is Edge.Leading or Edge.TopLeading or Edge.BottomLeading;
        var x = mirroredX ? -1.0 : edge is Edge.Trailing or Edge.TopTrailing or Edge.BottomTrailing ? 1 : 0;
        var y = edge is Edge.Top or Edge.TopLeading or Edge.TopTrailing
            ? -1.0
            : edge is Edge.Bottom or Edge.BottomLeading or Edge.BottomTrailing ? 1 : 0;

        var g = getGeometry();
        // Scale grows by drag distance over the unscaled size: dragging the right edge 50 px on a
        // 200 px card adds 0.25.
        var rawScaleX = x * translation.X / baseWidth;
        var rawScaleY = y * translation.Y / baseHeight;
        // The centre shift uses the clamped change, so at the scale limit the card stops moving
        // instead of sliding away from its anchored edge.
        var scaleX = PanelState.ClampScale(g.ScaleX + rawScaleX) - g.ScaleX;
        var scaleY = PanelState.ClampScale(g.ScaleY + rawScaleY) - g.ScaleY;

        // The centre moves half the size change toward the dragged edge. In the example, +0.25 ×
        // 200 / 2 = 25 px right, which keeps the left edge still while the width grows by 50.
        return (new Vector(rawScaleX, rawScaleY),
            new Vector(x * scaleX * baseWidth / 2, y * scaleY * baseHeight / 2));
    }

    void AddHandle(
        Edge which,
        HorizontalAlignment h,
        VerticalAlignment v,
        double width,
        double height,
        Cursor cursor,
        Thickness margin = default)
    {
        var handle = new Rectangle
        {
            Fill = Brushes.Transparent,
            HorizontalAlignment = h,
            VerticalAlignment = v,
            Cursor = cursor,
            Margin = margin
        };
        // NaN means no fixed size along that axis, so the stretch alignment fills the side.
        if (!double.IsNaN(width))
        {
            handle.Width = width;
        }
        if (!double.IsNaN(height))
        {
            handle.Height = height;
        }

        handle.MouseLeftButtonDown += (_, e) =>
        {
            // The press point is recorded in parent coordinates, matching the positions that
            // MouseMove and MouseLeftButtonUp read.
            if (Parent is not IInputElement parent)
            {
                return;
            }
            resizing = which;
            resizeStart = e.GetPosition(parent);
            // Capture keeps the resize going after the pointer leaves the thin handle.
            handle.CaptureMouse();
            e.Handled = true;
        };
        handle.MouseMove += (_, e) =>
        {
            if (resizing != which || Parent is not IInputElement parent)
            {
                return;
            }
            // The translation is the total since the press, not an increment, so each move
            // recomputes the live values from scratch.
            var live = Live(which, e.GetPosition(parent) - resizeStart);
            liveScale = live.Scale;
            liveCenter = live.Center;
            Arrange();
        };
        handle.MouseLeftButtonUp += (_, e) =>
        {
            if (resizing != which || Parent is not IInputElement parent)
            {
                return;
            }
            // Computed before the live fields are cleared; those fields are reset so the next
            // Arrange shows only the committed geometry.
            var live = Live(which, e.GetPosition(parent) - resizeStart);
            resizing = null;
            liveScale = default;
            liveCenter = default;
            handle.ReleaseMouseCapture();

            var g = getGeometry();
            if (canvas.Width > 0 && canvas.Height > 0)
            {
                // Commits the centre shift as a new fraction and the scale change clamped. For
                // example, a 25 px shift on an 800 px canvas from X 0.5 gives 0.53125.
                setGeometry(g with
                {
                    X = PanelState.Clamp01((g.X * canvas.Width + live.Center.X) / canvas.Width),
                    Y = PanelState.Clamp01((g.Y * canvas.Height + live.Center.Y) / canvas.Height),
                    ScaleX = PanelState.ClampScale(g.ScaleX + live.Scale.X),
                    ScaleY = PanelState.ClampScale(g.ScaleY + live.Scale.Y)
                });
            }
            Arrange();
            e.Handled = true;
        };
        handles.Children.Add(handle);
    }
}
