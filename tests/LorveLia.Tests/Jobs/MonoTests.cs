/*
 * Checks on a live X display how the control draws text, hatches, OLE pictures and its scale, and
 * which pointer image the X server shows for each custom cursor. Rows is the shared probe: it maps
 * a world rectangle onto a snapshot and reports the first and last pixel row holding a pixel that
 * passes a colour test. The one test runs five checks in turn on a fresh control, and each zooms
 * to its own area so earlier entities stay out of the probed bands. The Xlib and XFixes imports
 * serve only the cursor check, which puts the pointer and the control's cursor back in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LorveLia.Entities;
using Xunit;
using Point = System.Drawing.Point;

namespace LorveLia.Tests.Jobs
{
    /// <summary>Jobs 1, 5, 7, 10 and 11 under Mono: what the control shows is what it shows on Windows.</summary>
    public class MonoTests
    {
        /// <summary>The rows of the control (top, bottom) between world x0 and x1, y0 and y1 that have a pixel of about that colour, or null.</summary>
        private static (int Top, int Bottom)? Rows(Bitmap bmp, LorveLiaControl c, double x0, double y0, double x1, double y1, Func<Color, bool> col)
        {
            // World y grows upward and pixel y downward, so (x0, y1) gives the top-left pixel and
            // (x1, y0) the bottom-right one.
            Point a = c.WorldToCoords(new Vector2(x0, y1)), b = c.WorldToCoords(new Vector2(x1, y0));
            // Both ranges are clamped to the bitmap, and a row is kept when any pixel across the
            // clamped columns passes col, so a band partly off screen is searched only where it
            // shows.
            var rows = Enumerable.Range(Math.Max(a.Y, 0), Math.Min(b.Y, bmp.Height - 1) - Math.Max(a.Y, 0) + 1)
                .Where(y => Enumerable.Range(Math.Max(a.X, 0), Math.Min(b.X, bmp.Width - 1) - Math.Max(a.X, 0) + 1).Any(x => col(bmp.GetPixel(x, y)))).ToList();
            // Only the outermost matching rows are returned, so Bottom minus Top is the ink's
            // height in pixels, with any blank rows between them counted in.
            return rows.Count == 0 ? ((int, int)?)null : (rows.First(), rows.Last());
        }

        /// <summary>
        /// Xlib calls for the cursor check: open and close a connection, find the root window, move
        /// and read the pointer in root coordinates, flush requests and free returned memory.
        /// </summary>
        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] private static extern int XWarpPointer(IntPtr display, IntPtr src, IntPtr dest, int srcX, int srcY, uint srcWidth, uint srcHeight, int destX, int destY);
        [DllImport("libX11.so.6")] private static extern bool XQueryPointer(IntPtr display, IntPtr window, out IntPtr root, out IntPtr child, out int rootX, out int rootY, out int x, out int y, out uint mask);
        [DllImport("libX11.so.6")] private static extern int XSync(IntPtr display, bool discard);
        [DllImport("libX11.so.6")] private static extern int XFree(IntPtr data);
        [DllImport("libXfixes.so.3")] private static extern IntPtr XFixesGetCursorImage(IntPtr display);

        /// <summary>
        /// Sequential layout matching the C struct's leading fields; serial and pixels are pointer
        /// sized, and each pixel is a native unsigned long, which is why pixel reads step by
        /// IntPtr.Size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct XFixesCursorImage { public short x, y; public ushort width, height, xhot, yhot; public IntPtr serial, pixels; }

        [Fact]
        public void Text_hatches_the_view_scale_OLE_pictures_and_the_cursor_are_as_on_Windows()
        {
            Host host = Host.Shared;
            LorveLiaControl c = AddTests.Fresh();
            // Loose channel bands let edge pixels blended with the background still count; red and
            // green match the colour numbers 1 and 3 passed to the dimension and the MTEXT.
            Func<Color, bool> red = k => k.R > 150 && k.G < 100 && k.B < 100, green = k => k.G > 150 && k.R < 100 && k.B < 100;

            // 1. the dimension text "80" (height 2.5) and a one-line MTEXT (height 5) each stay on one line
            c.AddLinearDimension(new Vector3(0, 0, 0), new Vector3(80, 0, 0), new Vector3(40, 20, 0), 0, "", 1);
            c.AddMText("Multi line text", new Vector3(0, -20, 0), 0, MTextAttachmentPoint.TopLeft, 5, 0, "", 3);
            c.ZoomWindow(new Vector2(-10, -40), new Vector2(82.3, 29.2));
            using (Bitmap bmp = host.Snapshot())
            {
                // Pixels per world unit in this view, used to turn the MTEXT's height in units
                // into a pixel range.
                double px = c.WorldToCoords(new Vector2(1, 0)).X - c.WorldToCoords(new Vector2(0, 0)).X;
                Assert.NotNull(Rows(bmp, c, 36, 20.5, 44, 24, red));
                // This band lies just under the dimension line at y 20 and between the extension
                // lines at x 0 and 80, so any red here would mean the text was drawn below the
                // line or broken onto a second line.
                Assert.Null(Rows(bmp, c, 36, 15, 44, 19.5, red));
                var mtext = Rows(bmp, c, 0, -35, 60, -15, green);
                Assert.NotNull(mtext);
                // One line of height 5 inks between 2 and 7 units tall; a second line would push
                // the span past 7 units.
                Assert.InRange(mtext.Value.Bottom - mtext.Value.Top, 2 * px, 7 * px);
            }

            // 2. an ANSI31 hatch with a round hole paints its lines inside its boundary and nowhere else
            var square = new LwPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(100, 0), new LwPolylineVertex(140, 0), new LwPolylineVertex(140, 40), new LwPolylineVertex(100, 40) }) { IsClosed = true };
            Assert.NotNull(c.AddHatch("ANSI31", new List<EntityObject> { square }, new List<EntityObject> { new Circle(new Vector3(120, 20, 0), 8) }, 0, 16, 6));
            c.ZoomWindow(new Vector2(90, -10), new Vector2(150, 50));
            using (Bitmap bmp = host.Snapshot())
            {
                Func<Color, bool> magenta = k => k.R > 150 && k.B > 150 && k.G < 100;
                Assert.NotNull(Rows(bmp, c, 101, 1, 139, 10, magenta));
                Assert.NotNull(Rows(bmp, c, 101, 30, 139, 39, magenta));
                // A 10 by 10 box around the hole's centre fits inside the radius-8 circle, since
                // its corners are about 7.07 away, so no hatch line may cross it.
                Assert.Null(Rows(bmp, c, 115, 15, 125, 25, magenta));
                Assert.Null(Rows(bmp, c, 90, -10, 99, 50, magenta));
                Assert.Null(Rows(bmp, c, 141, -10, 150, 50, magenta));
                Assert.Null(Rows(bmp, c, 90, 41, 150, 50, magenta));
            }

            // 3. a ZoomWindow of 1.6 x 1.2 on the 400 x 300 control keeps its 250 pixels a unit through repaints and spot zooms
            c.ZoomWindow(new Vector2(100, 0), new Vector2(101.6, 1.2));
            host.Snapshot().Dispose();
            c.Refresh();
            host.Snapshot().Dispose();
            // 1.6 units over 400 pixels and 1.2 units over 300 pixels both give 250 pixels a unit,
            // so the window fits the control exactly.
            Assert.Equal(250, c.WorldToCoords(new Vector2(101, 0)).X - c.WorldToCoords(new Vector2(100, 0)).X);
            Assert.Equal(1.0, c.PixelToWorld(250), 2);
            Point spot = c.WorldToCoords(new Vector2(100.5, 0.4));
            for (int i = 0; i < 10; i++) { c.ZoomSpotIn(new Vector2(100.5, 0.4)); host.Snapshot().Dispose(); }
            // After ten zooms about (100.5, 0.4), each followed by a snapshot, that point must
            // still sit within 2 pixels of where it was.
            Assert.InRange(c.WorldToCoords(new Vector2(100.5, 0.4)).X - spot.X, -2, 2);
            Assert.InRange(c.WorldToCoords(new Vector2(100.5, 0.4)).Y - spot.Y, -2, 2);
            // the middle button's release ends the zoom and pan, as for the mouse wheel
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Middle, 1, 0, 0, 0) });

            // 4. an OLE2FRAME's picture fills its frame (yellow top-left quarter, blue elsewhere), under the world transform
            var picture = new Bitmap(40, 20);
            // The 40 by 20 picture has a yellow top-left quarter of 20 by 10; the frame from (200,
            // 100) to (240, 120) is also 40 by 20, so it holds one picture pixel per world unit.
            using (Graphics g = Graphics.FromImage(picture)) { g.Clear(Color.Blue); g.FillRectangle(Brushes.Yellow, 0, 0, 20, 10); }
            Assert.NotNull(c.AddOle2Frame(picture, new Vector3(200, 100, 0), new Vector3(240, 120, 0)));
            c.ZoomWindow(new Vector2(190, 90), new Vector2(250, 130));
            using (Bitmap bmp = host.Snapshot())
            {
                Func<Color, bool> blue = k => k.B > 200 && k.R < 60 && k.G < 60, yellow = k => k.R > 200 && k.G > 200 && k.B < 60;
                // Image rows run downward and world y upward, so the yellow quarter lands at x 200
                // to 220, y 110 to 120, and this probe sits inside it.
                Assert.NotNull(Rows(bmp, c, 201, 116, 203, 119, yellow));
                Assert.NotNull(Rows(bmp, c, 237, 101, 239, 103, blue));
                Assert.Null(Rows(bmp, c, 237, 101, 239, 103, yellow));
                Assert.Null(Rows(bmp, c, 190, 90, 199, 130, k => blue(k) || yellow(k)));
                Assert.Null(Rows(bmp, c, 241, 90, 250, 130, k => blue(k) || yellow(k)));
            }

            // 5. each CustomCursor is the X pointer over the control: the cross hair's image with its hot spot at its centre (40, 40)
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            XQueryPointer(display, XDefaultRootWindow(display), out _, out _, out int x0, out int y0, out _, out _, out _);
            try
            {
                Point middle = c.PointToScreen(new Point(c.Width / 2, c.Height / 2));
                // With no source window the pointer moves to absolute root coordinates, here the
                // control's centre; XSync then makes the server apply the move before any cursor
                // image is read.
                XWarpPointer(display, IntPtr.Zero, XDefaultRootWindow(display), 0, 0, 0, 0, middle.X, middle.Y);
                XSync(display, false);
                foreach (CustomCursorType t in Enum.GetValues(typeof(CustomCursorType)))
                {
                    if (t == CustomCursorType.None) continue;
                    c.CustomCursor = t;
                    Application.DoEvents();
                    IntPtr shown = XFixesGetCursorImage(display);
                    var image = (XFixesCursorImage)Marshal.PtrToStructure(shown, typeof(XFixesCursorImage));
                    Assert.Equal(new[] { 40, 40 }, new int[] { image.xhot, image.yhot });
                    Assert.True(image.width >= 80 && image.height == 80, t + ": " + image.width + " x " + image.height);
                    // ARGB pixels: the horizontal arm of the cross at (70, 40) shows, the point (70, 70) below it is clear
                    Func<int, int, long> alpha = (x, y) => Marshal.ReadIntPtr(image.pixels, (y * image.width + x) * IntPtr.Size).ToInt64() >> 24 & 0xFF;
                    Assert.Equal(new long[] { 255, 0 }, new[] { alpha(70, 40), alpha(70, 70) });
                    XFree(shown);
                }
            }
            finally
            {
                // the pointer goes back where it was, off the control
                XWarpPointer(display, IntPtr.Zero, XDefaultRootWindow(display), 0, 0, 0, 0, x0, y0);
                // The pointer returns to the root position saved by XQueryPointer before the check
                // began.
                XSync(display, false);
                XCloseDisplay(display);
                c.CustomCursor = CustomCursorType.None;
                c.Cursor = Cursors.Default;
            }
        }
    }
}
