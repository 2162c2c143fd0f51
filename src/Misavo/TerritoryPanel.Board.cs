/*
 * Renders one territory frame as a scrolling top-down board with the rider fixed at the centre.
 * Show stores the frame and the two flash strengths, then invalidates the element; OnRender draws
 * in layers. The layers are board and grid, owned ground and trails decoded from the frame's cell
 * bytes, nearby bots with labels, the rider, and the readouts stacked below and above it. Static
 * brush and pen tables are indexed by owner id, so a cell's low nibble or a rider's Id picks its
 * colour directly.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Misavo;

internal sealed partial class TerritoryPanel
{
    /// <summary>Draws the view the game returns; it decides nothing.</summary>
    sealed class Board : FrameworkElement
    {
        /// <summary>
        /// Owner 1 is the rider; bots cycle through the five bot colours, so owner 2 and owner 7
        /// both get Amber ((7 - 2) % 5 = 0).
        /// </summary>
        static Color OwnerColor(int owner) =>
            owner == 1 ? Theme.Cyan : BotColors[(owner - 2) % BotColors.Length];

        /// <summary>
        /// Builds a lookup by owner id for every value a 4-bit owner nibble can hold (0 to 15).
        /// Slot 0 stays null and make is never called with 0, which keeps OwnerColor off its
        /// negative index.
        /// </summary>
        static Brush[] Brushes(Func<int, Brush> make)
        {
            var all = new Brush[16];
            for (int owner = 1; owner < all.Length; owner++)
                all[owner] = make(owner);
            return all;
        }

        /// <summary>
        /// Cell size comes from this and the width alone: 360 px / 48 = 7.5 px per cell.
        /// </summary>
        const double ViewCells = 48;            // ground on screen, in cells across

        /// <summary>The view the game computes. Rows scale with width so cells stay square.</summary>
        public const uint ViewWidth = 50;
        /// <summary>
        /// With the 360×300 panel: ceil(48 × 300 / 360) = 40, plus 2 gives 42 rows. ViewWidth's 50
        /// is likewise two more than the 48 columns on screen.
        /// </summary>
        public static readonly uint ViewHeight =
            (uint)Math.Ceiling(ViewCells * Size.Height / Size.Width) + 2;

        /// <summary>
        /// Grid lines fall on board coordinates that are multiples of 8, so they stay fixed to the
        /// ground as the view scrolls.
        /// </summary>
        const double GridSpacing = 8;           // one grid line per N cells
        static readonly Brush PlateBrush = Theme.Brush(Theme.Void, 0.7);
        static readonly Brush BarTrack = Theme.Brush(Theme.Ink, 0.15);
        /// <summary>
        /// The gradient uses the default relative mapping, so it stretches across whatever width
        /// the speed bar's fill rectangle has, not across the full track.
        /// </summary>
        static readonly LinearGradientBrush BarFill = new(
            new GradientStopCollection
            {
                new(Theme.Cyan, 0), new(Theme.Lime, 0.5), new(Theme.Amber, 1),
            },
            new Point(0, 0), new Point(1, 0));
        static readonly Brush VoidBrush = Theme.Brush(Theme.Void);
        static readonly Brush BoardBrush = Theme.Brush(Theme.PanelDark);
        static readonly Pen GridPen = new(Theme.Brush(Theme.Ink, 0.07), 1);
        static readonly Pen RiderPen = new(Theme.Brush(Theme.Magenta), 1.5);
        static readonly Pen BotPen = new(VoidBrush, 1.5);
        static readonly Color[] BotColors =
        {
            Theme.Amber, Theme.Violet, Theme.Orange, Theme.Red, Theme.Hex(0x3BFFB0)
        };
        // Indexed by owner id; slot 0 is unowned and never drawn.
        static readonly Brush[] Ground = Brushes(owner =>
            Theme.Brush(OwnerColor(owner), owner == 1 ? 0.35 : 0.28));
        /// <summary>
        /// The rider's own trail is magenta rather than its cyan ground colour.
        /// </summary>
        static readonly Brush[] Trails = Brushes(owner => owner == 1
            ? Theme.Brush(Theme.Magenta, 0.85) : Theme.Brush(OwnerColor(owner), 0.8));

        /// <summary>A rider's colour, for the standings.</summary>
        public static Brush RiderBrush(int owner) => Riders[owner];
        static readonly Brush[] Riders = Brushes(owner => Theme.Brush(OwnerColor(owner)));
        /// <summary>
        /// Streak pens: the rider's are ink-coloured, each bot's are its own colour, all at 45%
        /// opacity with round caps.
        /// </summary>
        static readonly Pen[] Streaks = Array.ConvertAll(Brushes(owner =>
            Theme.Brush(owner == 1 ? Theme.Ink : OwnerColor(owner), 0.45)),
            brush => new Pen(brush, 1.2) { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round });

        uniffi.misavo.TerritoryFrame? frame;
        double highlight, cutFlash;

        public void Show(uniffi.misavo.TerritoryFrame next, double glow, double cut)
        {
            // Only stores state; InvalidateVisual schedules OnRender, which does the drawing.
            frame = next; highlight = glow; cutFlash = cut;
            InvalidateVisual();
        }

        /// <summary>
        /// Centres the text horizontally on top.X with top.Y as its top edge, over a translucent
        /// plate padded 3 px at the sides and 1 px above and below.
        /// </summary>
        double Label(DrawingContext context, string text, double size, Brush brush, Point top)
        {
            var line = new FormattedText(text, CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight, new Typeface(Theme.Pixel, FontStyles.Normal,
                    FontWeights.Bold, FontStretches.Normal), size, brush,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);
            context.DrawRectangle(PlateBrush, null,
                new Rect(top.X - line.Width / 2 - 3, top.Y - 1, line.Width + 6, line.Height + 2));
            context.DrawText(line, new Point(top.X - line.Width / 2, top.Y));
            return line.Height;
        }

        protected override void OnRender(DrawingContext context)
        {
            var size = new Size(ActualWidth, ActualHeight);
            context.DrawRectangle(VoidBrush, null, new Rect(size));
            // Copied to a local so the whole pass draws from one frame even if Show replaces the
            // field.
            var frame = this.frame;
            if (frame is null) return;

            double cell = size.Width / ViewCells;        // square cells, always
            var center = new Point(size.Width / 2, size.Height / 2);
            // Places the board so the rider's board position (frame.X, frame.Y) lands on the
            // screen centre. A rider at (1000, 1000) with 7.5 px cells gives origin (180 − 7500,
            // 150 − 7500).
            var origin = new Point(center.X - frame.X * cell, center.Y - frame.Y * cell);
            var board = new Rect(origin.X, origin.Y, frame.Width * cell, frame.Height * cell);
            context.DrawRectangle(BoardBrush, null, board);
            // Starts at the first multiple of 8 at or after the view's left edge. ViewX 975 gives
            // ceil(121.875) × 8 = 976, and lines continue through 1025. Each line is clamped to
            // both the board rectangle and the screen.
            for (double x = Math.Ceiling(frame.ViewX / GridSpacing) * GridSpacing;
                x <= frame.ViewX + frame.ViewWidth; x += GridSpacing)
            {
                double screen = origin.X + x * cell;
                context.DrawLine(GridPen, new Point(screen, Math.Max(0, board.Top)),
                    new Point(screen, Math.Min(size.Height, board.Bottom)));
            }
            for (double gridY = Math.Ceiling(frame.ViewY / GridSpacing) * GridSpacing;
                gridY <= frame.ViewY + frame.ViewHeight; gridY += GridSpacing)
            {
                double screen = origin.Y + gridY * cell;
                context.DrawLine(GridPen, new Point(Math.Max(0, board.Left), screen),
                    new Point(Math.Min(size.Width, board.Right), screen));
            }

            // Cells is row-major, ViewWidth × ViewHeight bytes. The low nibble is the owner, bit
            // 0x10 marks a living trail, and bit 0x20 marks just-captured ground.
            int columns = (int)frame.ViewWidth, rows = (int)frame.ViewHeight;
            // The capture colour brightens with the glow, from 0.35 opacity at 0 up to 0.95 at
            // full highlight.
            var capture = Theme.Brush(Theme.Lime, 0.35 + 0.6 * highlight);
            var cells = frame.Cells;
            for (int row = 0; row < rows; row++)
            {
                // Merge runs: the board is 50×42 draw calls otherwise.
                int column = 0;
                while (column < columns)
                {
                    byte value = cells[row * columns + column];
                    // Whole bytes are compared, so a run breaks on any change of owner or flag.
                    // Bytes 3,3,3,0 make one three-cell rectangle and then a skipped unowned cell.
                    int run = column + 1;
                    while (run < columns && cells[row * columns + run] == value) run++;
                    int owner = value & 0xF;
                    if (owner != 0)
                    {
                        bool flash = (value & 0x20) != 0 && highlight > 0;   // just captured
                        // A trail outranks a capture flash, which outranks plain ground.
                        Brush fill =
                            (value & 0x10) != 0 ? Trails[owner] :            // a living trail
                            flash ? capture : Ground[owner];
                        context.DrawRectangle(fill, null,
                            new Rect(origin.X + (frame.ViewX + column) * cell,
                                origin.Y + (frame.ViewY + row) * cell,
                                (run - column) * cell + 0.5, cell + 0.5));   // seams, not gaps
                    }
                    column = run;
                }
            }

            // Bots near the view, each labelled with its name and ground.
            foreach (var bot in frame.Riders)
            {
                var at = new Point(origin.X + bot.X * cell, origin.Y + bot.Y * cell);
                // Bots more than four cells off any screen edge are skipped along with their
                // labels.
                if (at.X < -cell * 4 || at.X > size.Width + cell * 4
                    || at.Y < -cell * 4 || at.Y > size.Height + cell * 4)
                    continue;
                DrawRider(context, at, bot.Heading, bot.SpeedMps, cell * 1.1,
                    Riders[(int)bot.Id], BotPen, Streaks[(int)bot.Id], cell);
                Label(context, bot.Name.ToUpperInvariant() + " " + Count(bot.OwnedCells),
                    7, Riders[(int)bot.Id], new Point(at.X, at.Y + cell * 1.1 + 3));
            }
            // The rider stays at the centre, with ground, speed and power beneath.
            DrawRider(context, center, frame.Heading, frame.SpeedMps, cell * 1.4,
                Theme.InkBrush, RiderPen, Streaks[1], cell);
            // Below the arrowhead (radius 1.4 cells) plus 4 px. The readouts then step down by
            // fixed amounts rather than by Label's returned height.
            double labelOffset = cell * 1.4 + 4;
            double y = center.Y + labelOffset;
            Label(context, Count(frame.OwnedCells), 12, Theme.Brush(Theme.Lime), new Point(center.X, y));
            y += 16;
            // Metres per second to km/h. At 30 km/h the bar fills 30 of its 60 px, and from 60
            // km/h upwards it stays full.
            double kmh = frame.SpeedMps * 3.6;
            Label(context, kmh.ToString("0", CultureInfo.InvariantCulture) + " KM/H · "
                + frame.PowerWatts.ToString("0", CultureInfo.InvariantCulture) + " W",
                8, Theme.InkBrush, new Point(center.X, y));
            y += 13;                                       // road speed: a rainbow under the ground
            context.DrawRectangle(BarTrack, null, new Rect(center.X - 30, y, 60, 3));
            context.DrawRectangle(BarFill, null,
                new Rect(center.X - 30, y, 60 * Math.Min(1, kmh / TopSpeedKmh), 3));
            // The capture message sits nearest the rider. When both show, the trail-cut message
            // moves 13 px higher.
            double feed = center.Y - labelOffset - 12;            // messages stack above the rider
            if (highlight > 0)
            {
                Label(context, $"+{frame.LastCaptureCells} CAPTURED", 8,
                    Theme.Brush(Theme.Amber, highlight), new Point(center.X, feed));
                feed -= 13;
            }
            if (cutFlash > 0)
                Label(context, "TRAIL CUT", 8, Theme.Brush(Theme.Magenta, cutFlash),
                    new Point(center.X, feed));
        }

        /// <summary>An arrowhead along the heading, with speed streaks behind it.</summary>
        static void DrawRider(DrawingContext context, Point at, double heading,
            double speedMps, double r, Brush fill, Pen stroke, Pen streakPen, double cell)
        {
            var turn = new TransformGroup();
            // The heading is in radians, converted to the degrees RotateTransform takes. Rotating
            // first and translating second spins the shape about its own centre, with the nose
            // drawn along +X.
            turn.Children.Add(new RotateTransform(heading * 180 / Math.PI));
            turn.Children.Add(new TranslateTransform(at.X, at.Y));
            // Streak length in pixels grows with speed. At 8 m/s with 7.5 px cells it is 22.8 px;
            // a still rider gets none because of the 0.5 px cutoff.
            double streak = speedMps * cell * 0.38;
            if (streak > 0.5)
            {
                // Pushed only around the streak lines and popped before the arrow, which carries
                // the same transform itself.
                context.PushTransform(turn);
                foreach (double spread in new[] { -0.45, 0, 0.45 })
                {
                    // The centre streak is full length and the two side ones, ±0.45 r off the
                    // axis, are 70%. All start 0.6 r behind the centre.
                    double length = streak * (spread == 0 ? 1 : 0.7);
                    context.DrawLine(streakPen, new Point(-r * 0.6, r * spread),
                        new Point(-r * 0.6 - length, r * spread));
                }
                context.Pop();
            }
            var arrow = new StreamGeometry();
            using (var sink = arrow.Open())
            {
                // A closed, filled figure: nose at (r, 0), wings at (−0.7 r, ±0.65 r) and a notch
                // at (−0.35 r, 0) between them.
                sink.BeginFigure(new Point(r, 0), true, true);
                sink.LineTo(new Point(-r * 0.7, r * 0.65), true, false);
                sink.LineTo(new Point(-r * 0.35, 0), true, false);
                sink.LineTo(new Point(-r * 0.7, -r * 0.65), true, false);
            }
            arrow.Transform = turn;
            context.DrawGeometry(fill, stroke, arrow);
        }
    }
}
