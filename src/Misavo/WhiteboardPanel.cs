/*
 * Provides a freehand drawing board: an ink canvas above a toolbar of pencil, eraser and clear
 * buttons, wrapped in a closable movable panel. The pencil and eraser buttons go through Choose,
 * which switches the canvas editing mode and keeps the button tints and the cursor in step with
 * it. Strokes live only in the canvas, and the panel's placement is kept in a field of this
 * instance. Refresh turns off hit testing on the canvas while customizing, so the panel itself can
 * be dragged.
 */
namespace Misavo
{
    /// <summary>A drawing surface - pen and eraser over a blank board.</summary>
    sealed class WhiteboardPanel : IExtraPanel
    {
        /// <summary>
        /// The panel's base size. The canvas takes its width from it but uses a fixed height of
        /// 220, leaving the rest of the 300 for the toolbar.
        /// </summary>
        static readonly System.Windows.Size Size = new(420, 300);

        readonly System.Windows.Controls.InkCanvas ink;
        readonly ChromeButton pencil, eraser;
        readonly PanelConfig config;
        /// <summary>
        /// Held only by this instance, so each new board starts from this placement.
        /// </summary>
        PanelState geometry = new(0.5, 0.55, 1.0, 1.0, false);

        public MovablePanel Panel { get; }

        public WhiteboardPanel(Action onClose)
        {
            ink = new System.Windows.Controls.InkCanvas
            {
                Width = Size.Width,
                Height = 220,
                Background = Theme.Brush(Theme.Void),
                EraserShape = new System.Windows.Ink.EllipseStylusShape(26, 26),
                Cursor = System.Windows.Input.Cursors.Pen,
            };
            // Default strokes are 3-unit cyan ellipse tips, smoothed into curves.
            ink.DefaultDrawingAttributes = new System.Windows.Ink.DrawingAttributes
            {
                Color = Theme.Cyan,
                Width = 3,
                Height = 3,
                FitToCurve = true,
                StylusTip = System.Windows.Ink.StylusTip.Ellipse,
            };

            // The pencil starts tinted because the canvas starts in ink mode, matching what Choose
            // would set.
            pencil = new ChromeButton("Pencil", "✎", Theme.Violet);
            eraser = new ChromeButton("Eraser", "▭") { Margin = new System.Windows.Thickness(8, 0, 0, 0) };
            pencil.Click += () => Choose(System.Windows.Controls.InkCanvasEditingMode.Ink);
            // EraseByStroke removes each whole stroke the 26-unit eraser touches rather than
            // cutting it.
            eraser.Click += () => Choose(System.Windows.Controls.InkCanvasEditingMode.EraseByStroke);
            var clear = new ChromeButton("Clear", "↺") { HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
            // Clear empties the strokes but leaves the current tool selected.
            clear.Click += () => ink.Strokes.Clear();

            // With LastChildFill off, the clear button docks at the right edge instead of
            // stretching over the leftover space.
            var tools = new System.Windows.Controls.DockPanel
            {
                Background = Theme.Brush(Theme.PanelDark),
                LastChildFill = false,
            };
            var left = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new System.Windows.Thickness(8) };
            left.Children.Add(pencil);
            left.Children.Add(eraser);
            System.Windows.Controls.DockPanel.SetDock(left, System.Windows.Controls.Dock.Left);
            System.Windows.Controls.DockPanel.SetDock(clear, System.Windows.Controls.Dock.Right);
            clear.Margin = new System.Windows.Thickness(8);
            tools.Children.Add(left);
            tools.Children.Add(clear);

            var body = new System.Windows.Controls.StackPanel();
            body.Children.Add(new System.Windows.Controls.Border
            {
                Child = ink,
                BorderBrush = Theme.Brush(Theme.Ink, 0.3),
                BorderThickness = new System.Windows.Thickness(1),
            });
            body.Children.Add(tools);

            config = new PanelConfig("Whiteboard", "✎", Theme.Violet) { BaseSize = Size, Closable = true };
            Panel = new MovablePanel(config, () => geometry, value => geometry = value, body, onClose);
        }

        /// <summary>
        /// Sets the canvas mode and highlights the matching button. A null tint drops the
        /// highlight, so only one of the two buttons is tinted in ink or stroke-erase mode. The
        /// cross cursor marks erasing.
        /// </summary>
        void Choose(System.Windows.Controls.InkCanvasEditingMode mode)
        {
            ink.EditingMode = mode;
            pencil.Tint = mode == System.Windows.Controls.InkCanvasEditingMode.Ink ? Theme.Violet : null;
            eraser.Tint = mode == System.Windows.Controls.InkCanvasEditingMode.EraseByStroke ? Theme.Violet : null;
            ink.Cursor = mode == System.Windows.Controls.InkCanvasEditingMode.Ink ? System.Windows.Input.Cursors.Pen : System.Windows.Input.Cursors.Cross;
        }

        public void Refresh(bool customizing)
        {
            Panel.Update(config, customizing);
            // While customizing, the board must not eat the drag.
            ink.IsHitTestVisible = !customizing;
        }

        public void Close()
        {
        }
    }
}
