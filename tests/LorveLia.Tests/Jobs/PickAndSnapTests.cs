using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LorveLia.Entities;
using Xunit;
using Point = System.Drawing.Point;

namespace LorveLia.Tests.Jobs
{
    /// <summary>
    /// xUnit disposes this class after each test, and every test here uses the one shared control,
    /// so the mode and hover flags a test sets must not carry over into the next.
    /// </summary>
    public class PickAndSnapTests : System.IDisposable
    {
        /// <summary>Puts the hover and snap settings back to their defaults, for the tests that share the host.</summary>
        public void Dispose()
        {
            var c = Host.Shared.Control;
            c.ObjectOsnapMode = ObjectOsnapTypeFlags.None;
            c.HighlightEntityOnHover = false;
            c.HighlightGrabPointsOnHover = false;
        }

        // A horizontal line (0,0)-(100,0), a vertical one crossing it at (80,0), a circle at (50,50) r 20,
        // a point at (20,30) and a text inserted at (0,60).
        internal static LorveLiaControl Open()
        {
            var host = Host.Shared;
            Assert.True(host.Read(Files.Dxf(
                0, "SECTION", 2, "ENTITIES",
                0, "LINE", 8, "0", 62, 7, 10, 0.0, 20, 0.0, 30, 0.0, 11, 100.0, 21, 0.0, 31, 0.0,
                0, "LINE", 8, "0", 62, 7, 10, 80.0, 20, -10.0, 30, 0.0, 11, 80.0, 21, 10.0, 31, 0.0,
                0, "CIRCLE", 8, "0", 62, 7, 10, 50.0, 20, 50.0, 30, 0.0, 40, 20.0,
                0, "POINT", 8, "0", 62, 7, 10, 20.0, 20, 30.0, 30, 0.0,
                0, "TEXT", 8, "0", 62, 7, 10, 0.0, 20, 60.0, 30, 0.0, 40, 5.0, 1, "ABC",
                0, "ENDSEC", 0, "EOF")));
            var c = host.Control;
            // The window is 200 x 150 units, and 400/200 and 300/150 both give 2, so both axes
            // have the same scale and half a unit is one pixel.
            c.ZoomWindow(new Vector2(-20, -40), new Vector2(180, 110));   // 2 pixels a unit on the 400 x 300 host
            // The snapshot only makes the drawing show once; its image is not used.
            host.Snapshot().Dispose();
            return c;
        }

        /// <summary>Raises a mouse event (OnMouseMove, OnMouseUp...) on the shared control at the pixel of a world point.</summary>
        internal static void Mouse(string name, Vector2 world, MouseButtons button = MouseButtons.None)
        {
            var c = Host.Shared.Control;
            Point p = c.WorldToCoords(world);
            // The On... handlers are protected members of Control, so they are found as
            // non-public. A pressed button counts as one click and no button counts as none.
            typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(c, new object[] { new MouseEventArgs(button, button == MouseButtons.None ? 0 : 1, p.X, p.Y, 0) });
        }

        /// <summary>Paints the control once, as the next repaint shows it (no pending paint is run first).</summary>
        internal static Bitmap Paint()
        {
            var c = Host.Shared.Control;
            var bmp = new Bitmap(c.Width, c.Height);
            c.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
            return bmp;
        }

        /// <summary>
        /// Counts the pixels whose R, G and B each differ from the colour's by at most 39, so
        /// blended edge pixels still count.
        /// </summary>
        internal static int Count(Bitmap bmp, Color col, Rectangle? area = null)
        {
            Rectangle r = area ?? new Rectangle(0, 0, bmp.Width, bmp.Height);
            // Clipping to the bitmap lets an area reach past its edge without GetPixel throwing
            // for an out-of-range pixel.
            r.Intersect(new Rectangle(0, 0, bmp.Width, bmp.Height));
            int n = 0;
            for (int x = r.Left; x < r.Right; x++)
                for (int y = r.Top; y < r.Bottom; y++)
                {
                    Color p = bmp.GetPixel(x, y);
                    if (System.Math.Abs(p.R - col.R) < 40 && System.Math.Abs(p.G - col.G) < 40 && System.Math.Abs(p.B - col.B) < 40) n++;
                }
            return n;
        }

        [Fact]
        public void GetEntity_picks_the_entity_under_the_point_within_the_cursor_tolerance()
        {
            var c = Open();
            // Each probe lies 0.5 to 0.7 units, or 1 to 1.4 pixels, off its entity. (20.5, 30.5)
            // is 0.707 from the point.
            Assert.Equal(EntityType.Line, c.GetEntity(new Vector2(30, 0.5))?.Type);
            Assert.Equal(EntityType.Circle, c.GetEntity(new Vector2(50, 70.5))?.Type);
            Assert.Equal(EntityType.Point, c.GetEntity(new Vector2(20.5, 30.5))?.Type);
            Assert.Equal(EntityType.Text, c.GetEntity(new Vector2(3, 62))?.Type);
            // (30, 15) is 15 from the line, 18 from the point and about 20.3 outside the circle,
            // so it picks nothing.
            Assert.Null(c.GetEntity(new Vector2(30, 15)));
            var lines = c.DXF.Entities.OfType<Line>().Cast<EntityObject>().ToList();
            // With a list given, only its entities are candidates. The circle under (50, 70.5) is
            // not in the list, so the next pick is null.
            Assert.Same(lines[1], c.GetEntity(lines, new Vector2(80.5, 5)));
            Assert.Null(c.GetEntity(lines, new Vector2(50, 70.5)));
        }

        [Fact]
        public void GetEntities_returns_the_entities_wholly_inside_the_window()
        {
            var c = Open();
            // The entity order is line, line, circle, point, text. A window x -1..101, y -11..11
            // holds both lines wholly.
            Assert.Equal(c.DXF.Entities.Take(2), c.GetEntities(new Vector2(-1, -11), new Vector2(101, 11)));
            // The corners come in either order. This window is x 15..75, y 25..75, so it holds the
            // circle (30..70) and the point (20, 30) but not the text at (0, 60).
            Assert.Equal(c.DXF.Entities.Skip(2).Take(2), c.GetEntities(new Vector2(75, 75), new Vector2(15, 25)));
        }

        [Fact]
        public void Entities_on_a_locked_layer_are_picked_only_by_GetEntity_at_a_point()
        {
            var c = Open();
            var line = c.DXF.Entities[0];
            // All five entities are on layer "0", so this locks the layer of every entity, not
            // just the line's.
            line.Layer.IsLocked = true;
            Assert.Same(line, c.GetEntity(new Vector2(30, 0.5)));
            Assert.Null(c.GetEntity(new List<EntityObject> { line }, new Vector2(30, 0.5)));
            Assert.Empty(c.GetEntities(new Vector2(-1, -11), new Vector2(101, 11)));
        }

        /// <summary>
        /// A square of 2 * half + 1 pixels centred on the pixel of a world point; half 2 gives 5 x
        /// 5.
        /// </summary>
        static Rectangle Around(Vector2 world, int half)
        {
            Point p = Host.Shared.Control.WorldToCoords(world);
            return new Rectangle(p.X - half, p.Y - half, 2 * half + 1, 2 * half + 1);
        }

        [Fact]
        public void HighLight_paints_the_entities_in_the_highlight_colour_on_the_next_repaint()
        {
            var c = Open();
            // At 2 pixels a unit this band runs 125 pixels along the line from x 10 to 70. It
            // stays clear of the crossing line at 80, so more than 100 matches means the line
            // itself is highlighted.
            Rectangle strip = Rectangle.Union(Around(new Vector2(10, 0), 2), Around(new Vector2(70, 0), 2));
            using (var before = Paint()) Assert.Equal(0, Count(before, c.HighlightColor, strip));
            c.HighLight(c.DXF.Entities[0]);
            using (var bmp = Paint()) Assert.True(Count(bmp, c.HighlightColor, strip) > 100);
            // The highlight lasts one repaint: the paint after it shows the line in its own colour
            // again.
            using (var after = Paint()) Assert.Equal(0, Count(after, c.HighlightColor, strip));
            // The band covers only the first line, so this checks that the list overload includes
            // it.
            c.HighLight(c.DXF.Entities.Take(2).ToList());
            using (var bmp = Paint()) Assert.True(Count(bmp, c.HighlightColor, strip) > 100);
        }

        [Fact]
        public void HighlightEntityOnHover_paints_the_entity_under_the_mouse_in_the_highlight_colour()
        {
            var c = Open();
            Rectangle strip = Rectangle.Union(Around(new Vector2(10, 0), 2), Around(new Vector2(70, 0), 2));
            c.HighlightEntityOnHover = true;
            Mouse("OnMouseMove", new Vector2(30, 0.5));
            using (var bmp = Paint()) Assert.True(Count(bmp, c.HighlightColor, strip) > 100);
            // A spot that picks nothing clears the hover highlight.
            Mouse("OnMouseMove", new Vector2(30, 15));
            using (var bmp = Paint()) Assert.Equal(0, Count(bmp, c.HighlightColor, strip));
        }

        [Fact]
        public void A_grab_point_is_marked_when_HighlightGrabPointsOnHover_is_on_and_the_click_snaps_to_it_either_way()
        {
            var c = Open();
            int raised = 0;
            System.EventHandler<GrabPointFoundEventArgs> handler = (s, e) => raised++;
            c.GrabPointFound += handler;
            try
            {
                c.ObjectSnap = true;
                c.ObjectOsnapMode = ObjectOsnapTypeFlags.Endpoint;
                c.HighlightGrabPointsOnHover = true;
                // The mouse is 2 units, or 4 pixels, left of the end point (100, 0) and 1 unit
                // above it. The 13 x 13 pixel square around the end point holds the marker.
                Mouse("OnMouseMove", new Vector2(98, 1));
                using (var bmp = Paint()) Assert.True(Count(bmp, c.HighlightGrabPointsOnHoverColor, Around(new Vector2(100, 0), 6)) > 10);
                // The marker, like the highlight, shows on one repaint only.
                using (var bmp = Paint()) Assert.Equal(0, Count(bmp, c.HighlightGrabPointsOnHoverColor, Around(new Vector2(100, 0), 6)));

                c.HighlightGrabPointsOnHover = false;
                Mouse("OnMouseMove", new Vector2(98, 1));
                using (var bmp = Paint()) Assert.Equal(0, Count(bmp, c.HighlightGrabPointsOnHoverColor, Around(new Vector2(100, 0), 6)));
                // Both moves together raise GrabPointFound once.
                Assert.Equal(1, raised);
                // The click still snaps to the end point with marking off.
                Mouse("OnMouseUp", new Vector2(98, 1), MouseButtons.Left);
                Assert.Equal(new Vector2(100, 0), c.CurrentWCSpoint);
            }
            finally { c.GrabPointFound -= handler; }
        }

        [Fact]
        public void CurrentWCSpoint_follows_the_mouse_and_the_grid_snap()
        {
            var c = Open();
            // 12.5 and 7 fall on whole pixels at 2 pixels a unit, so the round trip through pixels
            // gives them back exactly.
            Mouse("OnMouseMove", new Vector2(12.5, 7));
            Assert.Equal(new Vector2(12.5, 7), c.CurrentWCSpoint);
            c.DXF.VPorts["*Active"].SnapMode = true;
            c.DXF.VPorts["*Active"].SnapSpacing = new Vector2(5, 5);
            // With a spacing of 5, 12 rounds to 10 and 8 rounds to 10.
            Mouse("OnMouseMove", new Vector2(12, 8));
            Assert.Equal(new Vector2(10, 10), c.CurrentWCSpoint);
        }

        [Fact]
        public void CustomCursor_sets_a_cursor_of_each_type()
        {
            var c = Host.Shared.Control;
            // Every cursor type except None replaces the default cursor; None leaves it.
            foreach (CustomCursorType t in System.Enum.GetValues(typeof(CustomCursorType)))
            {
                c.Cursor = Cursors.Default;
                c.CustomCursor = t;
                Assert.Equal(t == CustomCursorType.None, c.Cursor == Cursors.Default);
            }
            // The control is shared, so its cursor is put back.
            c.CustomCursor = CustomCursorType.None;
            c.Cursor = Cursors.Default;
        }

        /// <summary>
        /// The arguments are the mode, the mouse point, the expected snap point, and optionally the
        /// last point clicked. For Tangent, (90, 50) is 40 from the centre and acos(20/40) = 60
        /// degrees, which gives (50 + 10, 50 + 17.32). For Nearest, the line from (30, -15) through
        /// (40, 0.5) meets y = 0 at 30 + 10 * 15/15.5 = 39.677.
        /// </summary>
        [Theory]
        [InlineData(ObjectOsnapTypeFlags.Endpoint, 99.5, 0.5, 100, 0)]
        [InlineData(ObjectOsnapTypeFlags.Midpoint, 48, 0.5, 50, 0)]
        [InlineData(ObjectOsnapTypeFlags.Center, 69.5, 51, 50, 50)]
        [InlineData(ObjectOsnapTypeFlags.Quadrant, 69.5, 51, 70, 50)]
        [InlineData(ObjectOsnapTypeFlags.Intersection, 80.5, 1, 80, 0)]
        [InlineData(ObjectOsnapTypeFlags.Node, 20.5, 30.5, 20, 30)]
        [InlineData(ObjectOsnapTypeFlags.Insertion, 3, 62, 0, 60)]
        [InlineData(ObjectOsnapTypeFlags.Perpendicular, 31, 0.5, 30, 0, 30, -15)]
        [InlineData(ObjectOsnapTypeFlags.Tangent, 60.5, 67, 60, 67.320508, 90, 50)]
        [InlineData(ObjectOsnapTypeFlags.Nearest, 40, 0.5, 39.677419, 0, 30, -15)]
        public void Moving_over_an_entity_raises_GrabPointFound_with_the_snap_point_and_type(ObjectOsnapTypeFlags mode, double x, double y, double sx, double sy, double lastX = double.NaN, double lastY = 0)
        {
            var c = Open();
            var found = new List<GrabPointFoundEventArgs>();
            System.EventHandler<GrabPointFoundEventArgs> handler = (s, e) => found.Add(e);
            c.GrabPointFound += handler;
            try
            {
                c.ObjectSnap = true;
                c.HighlightGrabPointsOnHover = true;
                c.ObjectOsnapMode = mode;
                if (!double.IsNaN(lastX))
                {   // a click on an empty spot gives the last point that perpendicular, tangent and nearest start from
                    Mouse("OnMouseMove", new Vector2(lastX, lastY));
                    Mouse("OnMouseUp", new Vector2(lastX, lastY), MouseButtons.Left);
                }
                Mouse("OnMouseMove", new Vector2(x, y));
            }
            finally { c.GrabPointFound -= handler; }
            // The click on the empty spot raises no event, so only the final move is recorded.
            var f = Assert.Single(found);
            Assert.Equal(mode, f.GrabPointType);
            Assert.Equal(sx, f.GrabPoint.X, 3);
            Assert.Equal(sy, f.GrabPoint.Y, 3);
        }
    }
}
