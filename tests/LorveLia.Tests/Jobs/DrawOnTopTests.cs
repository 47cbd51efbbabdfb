/*
 * Checks the control's extra drawing calls and what becomes of them. Stored elements are drawn
 * again on every repaint until ClearDrawnElements removes their kind. Unstored lines and
 * DrawEntity results vanish at the next repaint, and rubber bands show a preview over the drawing.
 * Each test starts from Blank, which empties the shared host's drawing and sets a fixed zoom, then
 * draws in one colour and compares counts of that colour inside rectangles that Box builds from
 * world coordinates. Shown counts on a new Snapshot, OnScreen on what the screen holds now, and
 * c.Image on the control's current picture, so a repainted result can be told from a direct draw.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorveLia.Entities;
using Xunit;
using static LorveLia.Tests.Jobs.PickAndSnapTests;
using Point = System.Drawing.Point;

namespace LorveLia.Tests.Jobs
{
    public class DrawOnTopTests
    {
        /// <summary>
        /// Every element under test is drawn in this colour and the counts look only for it, so the
        /// checks on empty boxes need the blank drawing to contain none of it.
        /// </summary>
        static readonly Color Orange = Color.FromArgb(255, 128, 0);

        static LorveLiaControl Blank()
        {
            // The host and its control are shared by all tests, so each test begins by emptying
            // the drawing and setting the same view.
            var host = Host.Shared;
            host.NewDrawing();
            host.Control.ZoomWindow(new Vector2(-20, -40), new Vector2(180, 110));   // 2 pixels a unit on the 400 x 300 host
            host.Snapshot().Dispose();
            return host.Control;
        }

        static Rectangle Box(double x0, double y0, double x1, double y1)
        {
            Point a = Host.Shared.Control.WorldToCoords(new Vector2(x0, y0)), b = Host.Shared.Control.WorldToCoords(new Vector2(x1, y1));
            // World corners go through WorldToCoords, and Min and Max put them in order whichever
            // way screen y runs against world y. The +1 makes FromLTRB, whose right and bottom
            // edges are exclusive, include the last pixel, so at 2 pixels a unit Box(10, 9, 50,
            // 11) is about 81 by 5 pixels.
            return Rectangle.FromLTRB(System.Math.Min(a.X, b.X), System.Math.Min(a.Y, b.Y), System.Math.Max(a.X, b.X) + 1, System.Math.Max(a.Y, b.Y) + 1);
        }

        static int Shown(Color col, Rectangle area)
        {
            // The snapshot is disposed after counting, and each call takes a new one, so two calls
            // in a row compare two separate snapshots.
            using (Bitmap bmp = Host.Shared.Snapshot()) return Count(bmp, col, area);
        }

        static int OnScreen(Color col, Rectangle area)
        {
            var c = Host.Shared.Control;
            // CopyFromScreen reads the control's area of the screen as it is at this moment, which
            // is how a DrawEntity result is seen before a repaint.
            using (var bmp = new Bitmap(c.Width, c.Height))
            {
                using (var g = Graphics.FromImage(bmp))
                    g.CopyFromScreen(c.PointToScreen(Point.Empty), Point.Empty, bmp.Size);
                return Count(bmp, col, area);
            }
        }

        static Bitmap Solid(Color col)
        {
            // An 8 by 8 bitmap of one colour: the at boxes fill the inside of each placed image,
            // so the image must be stretched to its given size with every pixel in that colour.
            var bmp = new Bitmap(8, 8);
            using (var g = Graphics.FromImage(bmp)) g.Clear(col);
            return bmp;
        }

        /// <summary>
        /// The four lines run round the rectangle in order, each starting where the previous one
        /// ended, and the last closes at (x0, y0).
        /// </summary>
        static List<EntityObject> Square(double x0, double y0, double x1, double y1) => new List<EntityObject> {
            new Line(new Vector2(x0, y0), new Vector2(x1, y0)), new Line(new Vector2(x1, y0), new Vector2(x1, y1)),
            new Line(new Vector2(x1, y1), new Vector2(x0, y1)), new Line(new Vector2(x0, y1), new Vector2(x0, y0)) };

        [Theory]
        [InlineData(DrawElementsType.Lines)]
        [InlineData(DrawElementsType.Circles)]
        [InlineData(DrawElementsType.Arcs)]
        [InlineData(DrawElementsType.Points)]
        [InlineData(DrawElementsType.Polygons)]
        [InlineData(DrawElementsType.Texts)]
        [InlineData(DrawElementsType.Images)]
        public void Stored_elements_are_drawn_on_every_repaint_until_ClearDrawnElements_clears_their_kind(DrawElementsType kind)
        {
            var c = Blank();
            var pen = new Pen(Orange, 0);
            // empty is a box that must hold no orange: by default a spot right of and below every
            // shape, replaced for shapes whose inside or far side must stay clear.
            Rectangle at, at2 = Rectangle.Empty, empty = Box(70, -30, 90, -20);
            switch (kind)
            {
                case DrawElementsType.Lines: c.DrawLine(pen, new Vector2(0, 10), new Vector2(60, 10), true); at = Box(10, 9, 50, 11); break;
                // The circle about (120, 60) with radius 15 is not filled: at straddles its
                // rightmost point (135, 60) and empty sits round the centre.
                case DrawElementsType.Circles: c.DrawCircle(pen, new Vector2(120, 60), 15, false, true); at = Box(133, 58, 137, 62); empty = Box(118, 58, 122, 62); break;
                // The arc from 0 to 90 degrees about (120, 60) lies in the upper right quadrant,
                // so the lower left quadrant must stay empty.
                case DrawElementsType.Arcs: c.DrawArc(pen, new Vector2(120, 60), 15, 0, 90, true); at = Box(120, 60, 136, 76); empty = Box(104, 44, 119, 59); break;
                case DrawElementsType.Points: c.DrawPoint(pen, new Vector2(20, 30), true); at = Box(19, 29, 21, 31); break;
                // at (30..38, 3..6) lies inside the triangle, under the slanted side y = x / 2,
                // which is 15 at x = 30, so the inside must be drawn; empty (2..10, 10..18) lies
                // above that side.
                case DrawElementsType.Polygons: c.DrawPolygon(pen, new List<Vector2> { new Vector2(0, 0), new Vector2(40, 0), new Vector2(40, 20) }, true, true); at = Box(30, 3, 38, 6); empty = Box(2, 10, 10, 18); break;
                case DrawElementsType.Texts:
                    c.DrawText(pen, "HHH", new Vector2(0, 60), 10, 0, FontStyle.Regular, StringAlignment.Near, true);
                    // Near alignment runs the text right of (0, 60) and BaselineRight runs it left
                    // of (100, 60), so each text gets its own at box above the baseline y = 60 and
                    // nothing falls below it.
                    c.DrawText(pen, "HHH", new Vector2(100, 60), 10, 0, FontStyle.Regular, TextAlignment.BaselineRight, true);
                    at = Box(0, 60, 40, 70); at2 = Box(60, 60, 100, 70); empty = Box(0, 40, 100, 58); break;
                default:
                    // The boxes stay 2 units inside each image, so pixels at the image edges do
                    // not decide the count.
                    c.DrawImage(Solid(Orange), new Vector2(100, 0), 20, 20, 0, 0, true);
                    c.DrawImage(Solid(Orange), Square(100, 40, 140, 80), null, 0, true);
                    at = Box(102, 2, 118, 18); at2 = Box(102, 42, 138, 78); break;
            }
            int n = Shown(Orange, at);
            Assert.True(n > 0 && (at2.IsEmpty || Shown(Orange, at2) > 0), kind + " pixels: " + n);
            Assert.Equal(n, Shown(Orange, at));          // kept across repaints
            Assert.Equal(0, Shown(Orange, empty));
            // Clearing another kind, Circles for the Lines case and Lines otherwise, must leave
            // this kind's pixels unchanged.
            c.ClearDrawnElements(kind == DrawElementsType.Lines ? DrawElementsType.Circles : DrawElementsType.Lines);
            Assert.Equal(n, Shown(Orange, at));
            c.ClearDrawnElements(kind);
            Assert.Equal(0, Shown(Orange, at));
        }

        [Fact]
        public void DrawImage_turns_the_image_about_its_position_as_the_view_shows_it()
        {
            var c = Blank();
            try
            {
                // seen from below, x runs the other way: the image turned half round about (40, 10) lies right of and below it
                c.DisplayPredefinedView(PredefinedViewType.Bottom);
                // The zoom is set again after the view change; 200 by 150 units keeps 2 pixels a
                // unit, so the 20 by 10 image covers about 40 by 20 pixels.
                c.ZoomWindow(new Vector2(-100, -75), new Vector2(100, 75));
                Host.Shared.Snapshot().Dispose();
                Point p = c.WorldToCoords(new Vector2(-40, 10));
                // The two 15 by 5 pixel boxes lie on opposite sides of p: turned lies right of and
                // below it, unturned left of and above it, so only the half-turned image puts
                // orange in turned.
                Rectangle turned = new Rectangle(p.X + 2, p.Y + 2, 15, 5), unturned = new Rectangle(p.X - 18, p.Y - 8, 15, 5);
                c.DrawImage(Solid(Orange), new Vector2(40, 10), 20, 10, 180, 0);
                // c.Image is read without a repaint, so this checks the direct draw; the next call
                // stores the image, and Shown checks it after a repaint.
                Assert.True(Count(c.Image, Orange, turned) > 0 && Count(c.Image, Orange, unturned) == 0, "drawn");
                c.DrawImage(Solid(Orange), new Vector2(40, 10), 20, 10, 180, 0, true);
                Assert.True(Shown(Orange, turned) > 0 && Shown(Orange, unturned) == 0, "stored and repainted");
            }
            finally
            {
                // The host is shared, so the stored image is cleared and the top view restored
                // even when an assertion fails.
                c.ClearDrawnElements(DrawElementsType.All);
                c.DisplayPredefinedView(PredefinedViewType.Top);
            }
        }

        [Fact]
        public void Elements_drawn_without_Store_and_DrawEntity_go_on_the_current_picture_until_the_next_repaint()
        {
            var c = Blank();
            c.DrawLine(new Pen(Orange, 0), new Vector2(0, 10), new Vector2(60, 10));
            c.DrawEntity(new Line(new Vector2(0, 30), new Vector2(60, 30)) { Color = AciColor.FromColor(Orange) });
            // Both of these checks come before any repaint: c.Image holds the unstored line, and
            // the screen shows the DrawEntity line.
            Assert.True(Count(c.Image, Orange, Box(10, 9, 50, 11)) > 0);
            Assert.True(OnScreen(Orange, Box(10, 29, 50, 31)) > 0);
            // One Shown repaint must then find neither line in a box that covers both y = 10 and y
            // = 30.
            Assert.Equal(0, Shown(Orange, Box(0, 0, 60, 40)));
        }

        [Theory]
        [InlineData("Line")]
        [InlineData("Box")]
        [InlineData("Polygon")]
        [InlineData("OpenPolygon")]
        [InlineData("Circle")]
        [InlineData("Arc")]
        [InlineData("Entities")]
        [InlineData("AlignedDimension")]
        [InlineData("LinearDimension")]
        public void Each_rubber_band_shows_its_shape_over_the_drawing(string shape)
        {
            var c = Blank();
            Color col = Orange;
            // Each case must put more than 10 pixels of the preview colour in at and none in
            // empty.
            Rectangle at, empty = Box(70, -30, 90, -20);
            try
            {
                switch (shape)
                {
                    case "Line": c.ShowRubberBandLine(new Vector2(0, 10), new Vector2(60, 10), col); at = Box(0, 9, 60, 11); break;
                    // at covers the top edge y = 30 and empty covers the inside, so the box is
                    // drawn only as an outline.
                    case "Box": c.ShowRubberBandBox(new Vector2(0, 0), new Vector2(60, 30), col); at = Box(0, 29, 60, 31); empty = Box(10, 5, 50, 25); break;
                    // Closed: at is the right side x = 60. Empty (40..55, 2..8) lies inside the
                    // triangle, whose top side y = x / 2 is at least 20 there, so the inside is
                    // not filled.
                    case "Polygon": c.ShowRubberBandPolygon(new List<Vector2> { new Vector2(0, 0), new Vector2(60, 0), new Vector2(60, 30) }, true, col); at = Box(59, 2, 61, 28); empty = Box(40, 2, 55, 8); break;
                    // Open: a closing side from (60, 30) to (0, 0) would cross empty at y = 10 to
                    // 20 for x = 20 to 40, so empty stays clear only if that side is left out.
                    case "OpenPolygon": c.ShowRubberBandPolygon(new List<Vector2> { new Vector2(0, 0), new Vector2(60, 0), new Vector2(60, 30) }, false, col); at = Box(59, 2, 61, 28); empty = Box(20, 8, 40, 22); break;
                    case "Circle": c.ShowRubberBandCircle(new Vector2(120, 60), 15, col); at = Box(133, 50, 137, 70); empty = Box(115, 55, 125, 65); break;
                    case "Arc": c.ShowRubberBandArc(new Vector2(120, 60), 15, 0, 90, col); at = Box(120, 60, 136, 76); empty = Box(104, 44, 119, 59); break;
                    case "Entities":
                        // The line at y = 10 is shown moved by (0, 20), so at covers y = 30 and
                        // the line's own place at y = 10 must be empty.
                        c.ShowRubberBandEntities(new List<EntityObject> { new Line(new Vector2(0, 10), new Vector2(60, 10)) { Color = AciColor.FromColor(col), Linetype = new Tables.Linetype("EntityColor") } }, new Vector2(0, 20));
                        at = Box(0, 29, 60, 31); empty = Box(0, 9, 60, 11); break;
                    case "AlignedDimension":   // dimension lines of the preview are drawn white (ByBlock to colour 7)
                        // The third point puts the dimension line at y = 20, parallel to the
                        // measured points, and empty lies between that line and the points.
                        col = Color.White; c.ShowRubberBandAlignedDimension(new Vector2(0, 0), new Vector2(60, 0), new Vector2(30, 20)); at = Box(10, 19, 50, 21); empty = Box(10, 5, 50, 15); break;
                    default:
                        // Points (0, 0) and (60, 10) with (30, 30) give a horizontal dimension
                        // line at y = 30, and empty lies below it.
                        col = Color.White; c.ShowRubberBandLinearDimension(new Vector2(0, 0), new Vector2(60, 10), new Vector2(30, 30)); at = Box(10, 29, 50, 31); empty = Box(10, 15, 50, 25); break;
                }
                Assert.True(Shown(col, at) > 10, shape);
                Assert.Equal(0, Shown(col, empty));
            }
            finally { Mouse("OnMouseDown", new Vector2(0, 0), MouseButtons.Right); }   // a right click ends the rubber band
        }
    }
}
