/*
 * Exercises reading, recovering and viewing DXF drawings on the one control of the shared Host,
 * judging each result both from the loaded model and from pixels of snapshots. Drawings come from
 * Files.Dxf, which takes group-code and value pairs and returns a file path, or from a DxfDocument
 * saved to a temporary file; they are loaded with Host.Read, ReadDXF or RecoverDXFFile. Near,
 * Scale and Close turn snapshot pixels into tolerant checks, and Mouse drives the protected mouse
 * handlers by reflection. Because the control is shared, each test loads its own drawing and
 * undoes its event handlers, colour schemes and view settings in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LorveLia.Entities;
using Point = System.Drawing.Point;
using Xunit;

namespace LorveLia.Tests.Jobs
{
    /// <summary>Jobs 1, 2 and 10: open a drawing, recover a damaged one, and navigate the view.</summary>
    public class OpenAndShowTests
    {
        /// <summary>
        /// A colour 1 line from (0, 0) to (100, 0) and a colour 3 circle of radius 20 at (50, 50),
        /// so the entities span x 0 to 100 and y 0 to 70, the extents several tests check.
        /// </summary>
        internal static string RedLineFile() => Files.Dxf(
            0, "SECTION", 2, "ENTITIES",
            0, "LINE", 8, "0", 62, 1, 10, 0.0, 20, 0.0, 30, 0.0, 11, 100.0, 21, 0.0, 31, 0.0,
            0, "CIRCLE", 8, "0", 62, 3, 10, 50.0, 20, 50.0, 30, 0.0, 40, 20.0,
            0, "ENDSEC", 0, "EOF");

        /// <summary>
        /// Full-strength references for Near; ACI colour 1 is expected to show as Red and colour 3
        /// as Green.
        /// </summary>
        private static readonly Color Red = Color.FromArgb(255, 0, 0), Green = Color.FromArgb(0, 255, 0);

        /// <summary>True when a pixel within 2 of where the world point is drawn has about that colour.</summary>
        private static bool Near(Bitmap bmp, LorveLiaControl c, double x, double y, Color col)
        {
            // Searches the 5 by 5 pixel square around the point's pixel, so thin lines still match
            // when rounding moves them a pixel or two.
            Point p = c.WorldToCoords(new Vector2(x, y));
            for (int dx = -2; dx <= 2; dx++)
                for (int dy = -2; dy <= 2; dy++)
                {
                    int px = p.X + dx, py = p.Y + dy;
                    if (px < 0 || py < 0 || px >= bmp.Width || py >= bmp.Height) continue;
                    Color k = bmp.GetPixel(px, py);
                    // The channel differences must sum to under 90: (230, 20, 20) against red
                    // gives 25 + 20 + 20 = 65 and matches, while (200, 30, 20) gives 55 + 30 + 20
                    // = 105 and does not.
                    if (Math.Abs(k.R - col.R) + Math.Abs(k.G - col.G) + Math.Abs(k.B - col.B) < 90) return true;
                }
            return false;
        }

        private static bool NearShown(Host host, double x, double y, Color col)
        {
            // Takes a fresh snapshot for a single check and disposes of it at once.
            using (Bitmap bmp = host.Snapshot()) return Near(bmp, host.Control, x, y, col);
        }

        /// <summary>Pixels per drawing unit, as now shown.</summary>
        private static double Scale(Host host)
        {
            // A snapshot is taken first, so the transform read afterwards belongs to the latest
            // painted view, which is what the zoom tests measure.
            host.Snapshot().Dispose();
            // The pixel span of 100 units, not of one, so callers divide by 100 or compare ratios,
            // as in Close(s0 * 1.25, Scale(host)).
            return host.Control.WorldToCoords(new Vector2(100, 0)).X - host.Control.WorldToCoords(new Vector2(0, 0)).X;
        }

        /// <summary>
        /// Allows 2 percent plus one pixel either way: an expected value of 500 accepts 489 to 511.
        /// </summary>
        private static void Close(double expected, double actual) => Assert.InRange(actual, expected * 0.98 - 1, expected * 1.02 + 1);

        /// <summary>
        /// Calls the protected OnMouseWheel or OnMouseUp of Control by reflection, with one click
        /// at p and delta carrying the wheel's turn.
        /// </summary>
        private static void Mouse(Control c, string method, MouseButtons b, Point p, int delta = 0) =>
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new MouseEventArgs(b, 1, p.X, p.Y, delta) });

        /// <summary>
        /// Reads the file and fails the test if reading fails, then fits the view to the extents
        /// and paints once, so the view is settled before anything is measured.
        /// </summary>
        private static Host Shown(string file)
        {
            Host host = Host.Shared;
            Assert.True(host.Read(file));
            host.Control.ZoomExtents();
            host.Snapshot().Dispose();
            return host;
        }

        [Fact]
        public void ReadDXF_reads_the_file_raises_its_events_and_paints_the_entities_in_their_colours()
        {
            var host = Host.Shared;
            var c = host.Control;
            var progress = new List<int>();
            // lastDraw keeps only the latest DrawingStatus progress and starts at -1, so the check
            // for 100 fails unless such an event arrives.
            int started = 0, ended = 0, drawStart = 0, drawEnd = 0, lastDraw = -1;
            EventHandler<StartReadEventArgs> sr = (s, e) => started++;
            EventHandler<EndReadEventArgs> er = (s, e) => ended++;
            EventHandler<ReadStatusEventArgs> rs = (s, e) => progress.Add(e.Progress);
            EventHandler<StartDrawingEventArgs> sd = (s, e) => drawStart++;
            EventHandler<DrawingStatusEventArgs> ds = (s, e) => lastDraw = e.Progress;
            EventHandler<EndDrawingEventArgs> ed = (s, e) => drawEnd++;
            c.StartRead += sr; c.EndRead += er; c.ReadStatus += rs;
            c.StartDrawing += sd; c.DrawingStatus += ds; c.EndDrawing += ed;
            try
            {
                string file = RedLineFile();
                Assert.True(host.Read(file));
                Assert.Equal(1, started);
                Assert.Equal(1, ended);
                // Read progress must end at 100 and never go back, which is why the list must
                // equal itself sorted.
                Assert.Equal(100, progress.Last());
                Assert.Equal(progress.OrderBy(p => p), progress);
                Assert.True(c.ReadTime >= TimeSpan.Zero);
                Assert.Equal(file, c.FileName);
                Line line = Assert.Single(c.DXF.Lines);
                Assert.Equal(100.0, line.EndPoint.X);
                Assert.Equal(20.0, Assert.Single(c.DXF.Circles).Radius);
                // the header has no $EXTMIN/$EXTMAX: the reader takes them from the entities
                Assert.Equal(0.0, c.DXF.DrawingVariables.ExtMin.Y, 6);
                Assert.Equal(70.0, c.DXF.DrawingVariables.ExtMax.Y, 6);

                c.ZoomExtents();
                using (Bitmap bmp = host.Snapshot())
                {
                    // (50, 0) lies on the line, and (50, 70) and (30, 50) lie on the circle; the
                    // centre (50, 50) must not be green, because the circle is drawn only as an
                    // outline.
                    Assert.True(Near(bmp, c, 50, 0, Red), "red line");
                    Assert.True(Near(bmp, c, 50, 70, Green) && Near(bmp, c, 30, 50, Green), "green circle");
                    Assert.False(Near(bmp, c, 50, 50, Green));
                    // fitted: the 100 wide drawing spans nearly the 400 pixel width
                    Point a = c.WorldToCoords(new Vector2(0, 0)), b = c.WorldToCoords(new Vector2(100, 70));
                    // Between 370 and 400 of the 400 pixel width cover the 100 units.
                    Assert.InRange(b.X - a.X, 370, 400);
                    Assert.True(a.X >= 0 && b.Y >= 0 && a.Y <= bmp.Height);
                }
                Assert.True(drawStart > 0 && drawEnd > 0);
                Assert.Equal(100, lastDraw);

                // the same TEXT, aligned TEXT and MTEXT at two scales a hundred times apart: the drawn length and extents scale by 100
                Func<double, (Text, Text, MText)> read = k =>
                {
                    // k scales heights and positions alike; group 72 with value 3 makes the second
                    // TEXT aligned between its two points, and \P starts a second MTEXT line.
                    Assert.True(host.Read(Files.Dxf(0, "SECTION", 2, "ENTITIES",
                        0, "TEXT", 8, "0", 10, 0.0, 20, 0.0, 30, 0.0, 40, 2.5 * k, 1, "Hello viewer",
                        0, "TEXT", 8, "0", 10, 0.0, 20, -10 * k, 30, 0.0, 40, 2.5 * k, 1, "Aligned", 72, 3, 11, 30 * k, 21, -10 * k, 31, 0.0,
                        0, "MTEXT", 8, "0", 10, 0.0, 20, 20 * k, 30, 0.0, 40, 3.5 * k, 71, 1, 1, "MTEXT line one\\Pline two",
                        0, "ENDSEC", 0, "EOF")));
                    // The view is fitted and painted before the lengths and extents are read.
                    c.ZoomExtents();
                    host.Snapshot().Dispose();
                    return (c.DXF.Texts[0], c.DXF.Texts[1], c.DXF.MTexts.Single());
                };
                // With k at 0.1 and then 10, the second drawing is exactly 100 times the first.
                var (text, aligned, mtext) = read(0.1);
                var (text100, aligned100, mtext100) = read(10);
                // The big value must lie within size / 50 of 100 times the small one: with a big
                // length of 250 the tolerance is 5, so the small length must be 2.45 to 2.55.
                Action<double, double, double> scaled = (small, big, size) => Assert.InRange(big, 100 * small - size / 50, 100 * small + size / 50);
                // Each tuple is (small, big, size); the extents take the big text's length as
                // their size, so they share its 2 percent tolerance.
                foreach (var (small, big, size) in new[] { (text.Lenght, text100.Lenght, text100.Lenght), (aligned.Lenght, aligned100.Lenght, aligned100.Lenght), (mtext.Lenght, mtext100.Lenght, mtext100.Lenght),
                    (text.MinExtension.X, text100.MinExtension.X, text100.Lenght), (text.MinExtension.Y, text100.MinExtension.Y, text100.Lenght),
                    (text.MaxExtension.X, text100.MaxExtension.X, text100.Lenght), (text.MaxExtension.Y, text100.MaxExtension.Y, text100.Lenght),
                    (mtext.MinExtension.X, mtext100.MinExtension.X, mtext100.Lenght), (mtext.MinExtension.Y, mtext100.MinExtension.Y, mtext100.Lenght),
                    (mtext.MaxExtension.X, mtext100.MaxExtension.X, mtext100.Lenght), (mtext.MaxExtension.Y, mtext100.MaxExtension.Y, mtext100.Lenght) })
                    scaled(small, big, size);

                // a drawing 0.25 wide: the view corners span the view as it is shown
                Assert.True(host.Read(Files.Dxf(0, "SECTION", 2, "ENTITIES",
                    0, "LINE", 8, "0", 10, 0.0, 20, 0.0, 30, 0.0, 11, 0.25, 21, 0.15, 31, 0.0, 0, "ENDSEC", 0, "EOF")));
                c.ZoomExtents();
                host.Snapshot().Dispose();
                // The control's bottom-left pixel is (0, Height) and its top-right pixel is
                // (Width, 0), because pixel y grows downward.
                Vector2 lowerLeft = c.CoordsToWorld(0, c.Height), upperRight = c.CoordsToWorld(c.Width, 0);
                double pixel = c.PixelToWorld(1) * 2;
                Assert.InRange(c.LowerLeftCorner.X, lowerLeft.X - pixel, lowerLeft.X + pixel);
                Assert.InRange(c.LowerLeftCorner.Y, lowerLeft.Y - pixel, lowerLeft.Y + pixel);
                Assert.InRange(c.UpperRightCorner.X, upperRight.X - pixel, upperRight.X + pixel);
                Assert.InRange(c.UpperRightCorner.Y, upperRight.Y - pixel, upperRight.Y + pixel);
            }
            finally
            {
                // Handlers are removed so later tests on the shared control do not add to these
                // counters.
                c.StartRead -= sr; c.EndRead -= er; c.ReadStatus -= rs;
                c.StartDrawing -= sd; c.DrawingStatus -= ds; c.EndDrawing -= ed;
            }
        }

        [Fact]
        public void ReadDXF_reads_a_binary_file()
        {
            var doc = new DxfDocument();
            doc.AddEntity(new Line(new Vector3(1, 2, 0), new Vector3(30, 40, 0)) { Layer = new Tables.Layer("Walls") { Color = AciColor.Blue } });
            string file = Files.Temp(".dxf");
            // The second argument saves the document in binary form, so the file starts with the
            // 18-byte binary DXF sentinel checked on the next line.
            Assert.True(doc.Save(file, true));
            Assert.Equal("AutoCAD Binary DXF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 18));

            Host host = Shown(file);
            Line line = Assert.Single(host.Control.DXF.Lines);
            Assert.Equal(new Vector3(30, 40, 0), line.EndPoint);
            Assert.Equal("Walls", line.Layer.Name);
            Assert.Equal(5, host.Control.DXF.Layers["Walls"].Color.Index);
            // (15.5, 21) is the line's midpoint; the line sets no colour of its own, so the blue
            // (ACI 5) comes from its layer.
            Assert.True(NearShown(host, 15.5, 21, Color.FromArgb(0, 0, 255)), "blue line of its layer");
            // With no argument the file is read again from the FileName the control keeps.
            Assert.True(Host.WithDialogs(() => host.Control.ReadDXF()));   // read again by the FileName it keeps
            Assert.Single(host.Control.DXF.Lines);
        }

        [Fact]
        public void ReadDXF_reports_a_missing_file_a_non_DXF_file_and_an_unreadable_one()
        {
            var c = Host.Shared.Control;
            var codes = new List<int>();
            EventHandler<ErrorEventArgs> h = (s, e) => codes.Add(e.ErrorCode);
            c.Error += h;
            try
            {
                Assert.False(c.ReadDXF(Files.Temp(".dxf")));
                Assert.False(c.ReadDXF("/no/such/folder/x.dxf"));
                string text = Files.Temp(".dxf");
                File.WriteAllText(text, "hello\nworld\n");
                Assert.False(c.ReadDXF(text));
                // The two reads that cannot open report OpenError and the plain text file reports
                // WrongFormat, one event each in call order.
                Assert.Equal(new[] { (int)ErrorType.OpenError, (int)ErrorType.OpenError, (int)ErrorType.WrongFormat }, codes);

                codes.Clear();
                // The file starts with group code 0 but names no section, so reading fails as
                // ReadError.
                string junk = Files.Dxf(0, "JUNK", 1, "x");
                Assert.False(Host.WithDialogs(() => c.ReadDXF(junk)));
                Assert.Equal(new[] { (int)ErrorType.ReadError }, codes);

                // a file named without its folder is looked for in the current one
                string red = RedLineFile(), cwd = Environment.CurrentDirectory;
                // The current directory moves to the file's folder and is restored in finally, so
                // other tests resolve paths as before.
                Environment.CurrentDirectory = Path.GetDirectoryName(red);
                try { Assert.True(Host.WithDialogs(() => c.ReadDXF(Path.GetFileName(red)))); }
                finally { Environment.CurrentDirectory = cwd; }
                Assert.Single(c.DXF.Lines);
            }
            finally { c.Error -= h; }
        }

        [Fact]
        public void ReadDXF_paints_each_entity_kind_in_its_place_and_colour()
        {
            // Each entity has its own place and ACI colour: a quarter arc of radius 10 at the
            // origin, a polyline from x 20 to 30, a solid square from x 40 to 50, an ellipse at
            // (65, 5) with a major half-axis of 5 and ratio 0.5, an insert of POST at x 80, a text
            // of height 8 at (0, 20), an xline through (58.5, 23.5) at 45 degrees and a ray from
            // (10, 40) along +x. The block's line has colour 0, BYBLOCK, so it should show in the
            // insert's colour 2.
            string file = Files.Dxf(
                0, "SECTION", 2, "BLOCKS",
                0, "BLOCK", 8, "0", 2, "POST", 70, 0, 10, 0.0, 20, 0.0, 30, 0.0, 3, "POST",
                0, "LINE", 8, "0", 62, 0, 10, 0.0, 20, 0.0, 30, 0.0, 11, 0.0, 21, 10.0, 31, 0.0,
                0, "ENDBLK", 8, "0",
                0, "ENDSEC",
                0, "SECTION", 2, "ENTITIES",
                0, "ARC", 8, "0", 62, 1, 10, 0.0, 20, 0.0, 30, 0.0, 40, 10.0, 50, 0.0, 51, 90.0,
                0, "LWPOLYLINE", 8, "0", 62, 3, 90, 3, 70, 0, 10, 20.0, 20, 0.0, 10, 30.0, 20, 0.0, 10, 30.0, 20, 10.0,
                0, "SOLID", 8, "0", 62, 5, 10, 40.0, 20, 0.0, 11, 50.0, 21, 0.0, 12, 40.0, 22, 10.0, 13, 50.0, 23, 10.0,
                0, "ELLIPSE", 8, "0", 62, 4, 10, 65.0, 20, 5.0, 30, 0.0, 11, 5.0, 21, 0.0, 31, 0.0, 40, 0.5, 41, 0.0, 42, 6.283185307179586,
                0, "INSERT", 8, "0", 62, 2, 2, "POST", 10, 80.0, 20, 0.0, 30, 0.0,
                0, "TEXT", 8, "0", 62, 6, 10, 0.0, 20, 20.0, 30, 0.0, 40, 8.0, 1, "HH",
                0, "XLINE", 8, "0", 62, 1, 10, 58.5, 20, 23.5, 30, 0.0, 11, 0.7071067811865476, 21, 0.7071067811865476, 31, 0.0,
                0, "RAY", 8, "0", 62, 3, 10, 10.0, 20, 40.0, 30, 0.0, 11, 1.0, 21, 0.0, 31, 0.0,
                0, "ENDSEC", 0, "EOF");
            Host host = Host.Shared;
            var c = host.Control;
            // the paint before shows a 0.5 x 0.5 window: the first paint below must not reuse its view
            c.ZoomWindow(new Vector2(0, 0), new Vector2(0.5, 0.5));
            host.Snapshot().Dispose();
            Assert.True(host.Read(file));
            c.ZoomExtents();
            using (Bitmap bmp = new Bitmap(c.Width, c.Height))
            {
                // DrawToBitmap paints into a fresh bitmap of the control's size rather than going
                // through the snapshot.
                c.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));   // the first paint
                // Both points satisfy y - x = -35, as (58.5, 23.5) does, so they lie on the 45
                // degree xline near both ends of the view.
                Assert.True(Near(bmp, c, 36, 1, Red) && Near(bmp, c, 81, 46, Red), "xline across the view");
                // (80, 40) is 70 units along the ray, well past its start.
                Assert.True(Near(bmp, c, 80, 40, Green), "ray to the view's edge");
                Assert.True(Near(bmp, c, 7.071, 7.071, Red), "arc");
                // 7.071 is 10 times the cosine of 45 degrees; the mirrored point lies in the third
                // quadrant, outside the arc from 0 to 90 degrees.
                Assert.False(Near(bmp, c, -7.071, -7.071, Red), "arc is only the first quadrant");
                Assert.True(Near(bmp, c, 30, 5, Green), "polyline");
                Assert.True(Near(bmp, c, 45, 5, Color.FromArgb(0, 0, 255)), "filled solid");
                // (70, 5) is the end of the major axis, 65 + 5, and (65, 7.5) is the end of the
                // minor one, 5 + 5 × 0.5.
                Assert.True(Near(bmp, c, 70, 5, Color.FromArgb(0, 255, 255)) && Near(bmp, c, 65, 7.5, Color.FromArgb(0, 255, 255)), "ellipse");
                // (80, 5) is halfway up the block's 10-unit line once the insert moves it to x 80.
                Assert.True(Near(bmp, c, 80, 5, Color.FromArgb(255, 255, 0)), "block line takes the insert's colour");
                int magenta = 0;
                // World (0, 28) is the top-left and (14, 20) the bottom-right of a box over the
                // start of the text; the magenta pixels inside it are counted.
                Point p0 = c.WorldToCoords(new Vector2(0, 28)), p1 = c.WorldToCoords(new Vector2(14, 20));
                for (int x = p0.X; x <= p1.X; x++)
                    for (int y = p0.Y; y <= p1.Y; y++)
                    { Color k = bmp.GetPixel(x, y); if (k.R > 150 && k.B > 150 && k.G < 100) magenta++; }
                Assert.True(magenta > 10, "text pixels: " + magenta);
            }
        }

        [Fact]
        public void Painting_one_block_through_inserts_of_two_colours_shows_each_in_its_colour()
        {
            Host host = Host.Shared;
            host.NewDrawing();
            var c = host.Control;
            // One block is drawn by two inserts of colours 1 and 3, so the line must show red at y
            // 0 and green at y 20; the block's own line must stay ByLayer, so the insert colour is
            // applied at draw time and not written into the block.
            c.AddBlock("B1", Vector3.Zero, new List<EntityObject> { new Line(new Vector3(0, 0, 0), new Vector3(10, 0, 0)) });
            c.AddInsert("B1", new Vector3(0, 0, 0), 0, new Vector3(1, 1, 1), 1);
            c.AddInsert("B1", new Vector3(0, 20, 0), 0, new Vector3(1, 1, 1), 3);
            c.ZoomExtents();
            Assert.True(NearShown(host, 5, 0, Red) && NearShown(host, 5, 20, Green), "each insert in its colour");
            Assert.True(c.DXF.Blocks["B1"].Entities[0].Color.IsByLayer);
        }

        [Fact]
        public void RecoverDXFFile_keeps_the_layers_and_entities_before_the_damage()
        {
            // Layer Walls has colour 5; before the ARC come a line on Walls with its own colour 1,
            // a circle, an open LWPOLYLINE, one whose flags 129 include the closed bit 1, and a
            // POLYLINE with flag 1 and three VERTEX records.
            string full = File.ReadAllText(Files.Dxf(
                0, "SECTION", 2, "TABLES", 0, "TABLE", 2, "LAYER", 70, 1,
                0, "LAYER", 2, "Walls", 70, 0, 62, 5, 6, "CONTINUOUS", 0, "ENDTAB", 0, "ENDSEC",
                0, "SECTION", 2, "ENTITIES",
                0, "LINE", 8, "Walls", 62, 1, 10, 0.0, 20, 0.0, 30, 0.0, 11, 100.0, 21, 0.0, 31, 0.0,
                0, "CIRCLE", 8, "0", 62, 3, 10, 50.0, 20, 50.0, 30, 0.0, 40, 20.0,
                0, "LWPOLYLINE", 8, "0", 90, 2, 70, 0, 10, 0.0, 20, 10.0, 10, 100.0, 20, 10.0,
                // closed with other flag bits set, and closed with flagged VERTEX records
                0, "LWPOLYLINE", 8, "0", 90, 3, 70, 129, 10, 0.0, 20, 40.0, 10, 10.0, 20, 40.0, 10, 10.0, 20, 50.0,
                0, "POLYLINE", 8, "0", 66, 1, 10, 0.0, 20, 0.0, 30, 0.0, 70, 1,
                0, "VERTEX", 8, "0", 10, 0.0, 20, 20.0, 30, 0.0, 70, 0, 0, "VERTEX", 8, "0", 10, 10.0, 20, 20.0, 30, 0.0, 70, 0,
                0, "VERTEX", 8, "0", 10, 10.0, 20, 30.0, 30, 0.0, 70, 0, 0, "SEQEND", 8, "0",
                0, "ARC", 8, "0", 10, 5.0, 20, 6.0, 30, 0.0, 40, 3.0, 50, 0.0, 51, 90.0,
                0, "ENDSEC", 0, "EOF"));
            string cut = Files.Temp(".dxf");
            // The text is kept up to just past the ARC name, whose first occurrence is that
            // entity, so the file ends inside the ARC with no ENDSEC or EOF.
            File.WriteAllText(cut, full.Substring(0, full.IndexOf("ARC", StringComparison.Ordinal) + 5));

            var host = Host.Shared;
            var c = host.Control;
            var codes = new List<int>();
            EventHandler<ErrorEventArgs> h = (s, e) => codes.Add(e.ErrorCode);
            c.Error += h;
            try
            {
                Assert.True(Host.WithDialogs(() => c.RecoverDXFFile(cut)));
                // The last error event of the recovery carries code 0.
                Assert.Equal(0, codes.Last());
                Assert.Equal(5, c.DXF.Layers["Walls"].Color.Index);
                Line line = Assert.Single(c.DXF.Lines);
                Assert.Equal("Walls", line.Layer.Name);
                Assert.Equal(new Vector3(100, 0, 0), line.EndPoint);
                Assert.Equal(new Vector3(50, 50, 0), Assert.Single(c.DXF.Circles).Center);
                Assert.Equal(2, c.DXF.LwPolylines.Count);
                // With no group 62, the first polyline is left ByLayer.
                Assert.True(c.DXF.LwPolylines[0].Color.IsByLayer);
                Assert.False(c.DXF.LwPolylines[0].IsClosed);
                Assert.True(c.DXF.LwPolylines[1].IsClosed);
                Assert.True(Assert.Single(c.DXF.Polylines).IsClosed);
                // The line on the blue layer Walls is drawn red, because its own colour 1 takes
                // precedence.
                Assert.True(NearShown(host, 50, 0, Red) && NearShown(host, 50, 70, Green));

                // a file without an ENTITIES section still gives its layers
                string tables = Files.Dxf(0, "SECTION", 2, "TABLES", 0, "TABLE", 2, "LAYER", 70, 1,
                    0, "LAYER", 2, "Roof", 70, 0, 62, 2, 6, "CONTINUOUS", 0, "ENDTAB", 0, "ENDSEC", 0, "EOF");
                // A file with only layers: the recovery succeeds with layer Roof and no entities.
                Assert.True(Host.WithDialogs(() => c.RecoverDXFFile(tables)));
                Assert.Equal(2, c.DXF.Layers["Roof"].Color.Index);
                Assert.Empty(c.DXF.Entities);

                codes.Clear();
                Assert.False(c.RecoverDXFFile(Files.Temp(".dxf")));
                string text = Files.Temp(".dxf");
                File.WriteAllText(text, "hello\n");
                Assert.False(c.RecoverDXFFile(text));
                string empty = Files.Temp(".dxf");
                File.WriteAllText(empty, "");
                Assert.False(c.RecoverDXFFile(empty));
                // One error per failed recovery, in call order; the text file and the empty file
                // report the same code.
                Assert.Equal(new[] { 10, 21, 21 }, codes);
            }
            finally { c.Error -= h; }
        }

        [Fact]
        public void ZoomIn_ZoomOut_ZoomWindow_ZoomPrevious_and_ZoomNext_change_the_scale()
        {
            Host host = Shown(RedLineFile());
            var c = host.Control;
            double s0 = Scale(host);
            c.ZoomIn();
            Close(s0 * 1.25, Scale(host));
            c.ZoomOut();
            // ZoomIn scales by 1.25 but ZoomOut by 0.75, not 1 / 1.25, so the pair leaves 0.9375
            // of the starting scale.
            Close(s0 * 1.25 * 0.75, Scale(host));

            c.ZoomExtents();
            double fit = Scale(host);
            // The corners are given top-right first; the window is still taken from the two of
            // them.
            c.ZoomWindow(new Vector2(20, 20), new Vector2(0, 0));
            host.Snapshot().Dispose();
            // a square window in a 400x300 view: its 20 units fill the 300 pixel height
            Assert.InRange(c.WorldToCoords(new Vector2(0, 0)).Y - c.WorldToCoords(new Vector2(0, 20)).Y, 294, 302);
            double window = Scale(host);
            c.ZoomPrevious();
            // ZoomPrevious returns to the fitted scale, and ZoomNext then returns to the window's.
            Close(fit, Scale(host));
            c.ZoomNext();
            Close(window, Scale(host));
        }

        [Fact]
        public void ZoomExtents_after_a_paint_keeps_a_hatch_beside_the_other_entities_in_view()
        {
            var doc = new DxfDocument();
            doc.AddEntity(new Line(new Vector3(0, 0, 0), new Vector3(100, 40, 0)) { Color = AciColor.Red });
            var square = new LwPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(200, 0), new LwPolylineVertex(240, 0), new LwPolylineVertex(240, 40), new LwPolylineVertex(200, 40) }) { IsClosed = true };
            // A solid hatch over the square at x 200 to 240, away from the line, saved as ASCII
            // DXF.
            doc.AddEntity(new Hatch(HatchPattern.Solid, new[] { new HatchBoundaryPath(new List<EntityObject> { square }) }, false) { Color = AciColor.Green });
            string file = Files.Temp(".dxf");
            Assert.True(doc.Save(file, false));

            Host host = Shown(file);
            Assert.True(NearShown(host, 220, 20, Green), "first ZoomExtents");
            host.Control.ZoomExtents();
            // The hatch's centre must still be green after a second ZoomExtents on a view that has
            // already been painted.
            Assert.True(NearShown(host, 220, 20, Green), "second ZoomExtents");
        }

        [Fact]
        public void SetLimits_ZoomLimits_ZoomCenter_and_DisplayView_show_their_areas()
        {
            string file = Files.Dxf(
                0, "SECTION", 2, "TABLES", 0, "TABLE", 2, "VIEW", 70, 1,
                0, "VIEW", 2, "DETAIL", 70, 0, 40, 20.0, 10, 50.0, 20, 50.0, 41, 40.0, 11, 0.0, 21, 0.0, 31, 1.0,
                0, "ENDTAB", 0, "ENDSEC",
                0, "SECTION", 2, "ENTITIES",
                0, "CIRCLE", 8, "0", 62, 3, 10, 50.0, 20, 50.0, 30, 0.0, 40, 20.0,
                0, "ENDSEC", 0, "EOF");
            Host host = Shown(file);
            var c = host.Control;
            c.SetLimits(new Vector2(0, 0), new Vector2(200, 100));
            Assert.Equal(new Vector2(200, 100), c.DXF.DrawingVariables.LimMax);
            c.ZoomLimits();
            // 200 units over 400 pixels is 2 pixels a unit; the 100 unit height then needs only
            // 200 of the 300 pixels.
            Assert.Equal(2.0, Scale(host) / 100, 1);   // 200 units across 400 pixels

            c.DisplayView("DETAIL");
            // 40 units over 400 pixels is 10 pixels a unit; the 20 unit height needs only 200
            // pixels, so the width governs.
            Assert.Equal(10.0, Scale(host) / 100, 1);  // 40 units across 400 pixels
            // The view's left edge, 50 - 20 = 30, lands at pixel 0.
            Assert.InRange(c.WorldToCoords(new Vector2(30, 0)).X, -1, 1);

            var codes = new List<int>();
            EventHandler<ErrorEventArgs> h = (s, e) => codes.Add(e.ErrorCode);
            c.Error += h;
            c.DisplayView("NONE");
            c.Error -= h;
            // An unknown view name raises exactly one error, code 200.
            Assert.Equal(new[] { 200 }, codes);

            c.ZoomCenter();
            using (Bitmap bmp = host.Snapshot())
            {
                Assert.True(Near(bmp, c, 50, 70, Green) && Near(bmp, c, 50, 30, Green));
                Point a = c.WorldToCoords(new Vector2(30, 30)), b = c.WorldToCoords(new Vector2(70, 70));
                // The circle's box from (30, 30) to (70, 70) must lie wholly inside the bitmap.
                Assert.True(a.X >= 0 && b.X < bmp.Width && b.Y >= 0 && a.Y < bmp.Height);
            }
        }

        [Fact]
        public void CoordsToWorld_WorldToCoords_and_PixelToWorld_agree()
        {
            Host host = Shown(RedLineFile());
            var c = host.Control;
            Point p = c.WorldToCoords(new Vector2(25, 10));
            Vector2 w = c.CoordsToWorld(p.X, p.Y);
            // World units per pixel.
            double unit = 100.0 / Scale(host);
            Assert.Equal(25, w.X, 0);
            Assert.Equal(10, w.Y, 0);
            Assert.Equal(unit * 40, c.PixelToWorld(40), 1);
            Vector2 up = c.CoordsToWorld(p.X, p.Y - 40);
            // Moving 40 pixels up the screen adds 40 pixel widths to world y, because pixel y
            // grows downward.
            Assert.Equal(10 + unit * 40, up.Y, 0);
        }

        [Fact]
        public void Mouse_wheel_zooms_about_the_cursor_and_Pan_moves_the_view()
        {
            Host host = Shown(RedLineFile());
            var c = host.Control;
            double s0 = Scale(host);
            Point under = c.WorldToCoords(new Vector2(50, 50));
            // A wheel delta of 120 zooms in by 1.25 about the pixel under the mouse, and the world
            // point there must stay within 4 pixels.
            Mouse(c, "OnMouseWheel", MouseButtons.None, under, 120);
            Close(s0 * 1.25, Scale(host));
            Point now = c.WorldToCoords(new Vector2(50, 50));
            Assert.InRange(now.X, under.X - 4, under.X + 4);
            Assert.InRange(now.Y, under.Y - 4, under.Y + 4);
            // A delta of -120 zooms out by 0.75.
            Mouse(c, "OnMouseWheel", MouseButtons.None, under, -120);
            Close(s0 * 1.25 * 0.75, Scale(host));

            // a middle-button drag: the host pans by the world points under the mouse, the release ends it
            double s1 = Scale(host);
            Point before = c.WorldToCoords(new Vector2(50, 50));
            c.Pan(new Vector2(0, 0), new Vector2(10, 5));
            host.Snapshot().Dispose();
            Point after = c.WorldToCoords(new Vector2(50, 50));
            // WorldToCoords gives whole pixels: the shift is the drag within one pixel
            Assert.InRange<double>(after.X - before.X, -10 * s1 / 100 - 1, -10 * s1 / 100 + 1);
            Assert.InRange<double>(after.Y - before.Y, 5 * s1 / 100 - 1, 5 * s1 / 100 + 1);
            Mouse(c, "OnMouseUp", MouseButtons.Middle, after);
            // The middle button's release ends the pan and leaves the scale unchanged.
            Close(s1, Scale(host));
        }

        [Fact]
        public void DisplayPredefinedView_Orbit_and_Rendering_project_the_drawing()
        {
            string file = Files.Dxf(
                0, "SECTION", 2, "ENTITIES",
                0, "3DFACE", 8, "0", 62, 1, 10, 0.0, 20, 0.0, 30, 0.0, 11, 40.0, 21, 0.0, 31, 0.0,
                12, 40.0, 22, 40.0, 32, 0.0, 13, 0.0, 23, 40.0, 33, 0.0,
                0, "CIRCLE", 8, "0", 62, 3, 10, 60.0, 20, 20.0, 30, 0.0, 40, 10.0,
                0, "ENDSEC", 0, "EOF");
            Host host = Shown(file);
            var c = host.Control;
            try
            {
                c.Rendering = RenderingType.Shaded;
                c.ZoomExtents();
                // (20, 20) is the centre of the 3DFACE, which is filled red only in shaded
                // rendering.
                Assert.True(NearShown(host, 20, 20, Red), "shaded face is filled");

                c.DisplayPredefinedView(PredefinedViewType.Front);
                Assert.Equal(-Vector3.UnitY, c.DXF.VPorts["*Active"].ViewDirection);
                using (Bitmap bmp = host.Snapshot())
                {
                    // seen from the front the circle in the XY plane is a flat line
                    var rows = new HashSet<int>();
                    for (int x = 0; x < bmp.Width; x++)
                        for (int y = 0; y < bmp.Height; y++)
                        { Color k = bmp.GetPixel(x, y); if (k.G > 200 && k.R < 80 && k.B < 80) rows.Add(y); }
                    // Green rows are counted over the whole image; seen edge-on, the circle covers
                    // only 1 to 3 rows.
                    Assert.InRange(rows.Count, 1, 3);
                }
                c.Orbit(new Vector2(0, 0), new Vector2(3, 1));
                // The view direction expected after orbiting with a drag from (0, 0) to (3, 1).
                Assert.Equal(new Vector3(3, 1, -2), c.DXF.VPorts["*Active"].ViewDirection);
            }
            finally
            {
                // Wireframe rendering and the top view are restored and painted, so later tests on
                // the shared control see the plan view.
                c.Rendering = RenderingType.WireFrame;
                c.DisplayPredefinedView(PredefinedViewType.Top);
                host.Snapshot().Dispose();
            }
        }

        [Fact]
        public void Regen_recomputes_the_header_extents()
        {
            Host host = Shown(RedLineFile());
            var c = host.Control;
            c.DXF.DrawingVariables.ExtMin = new Vector3(-500, -500, 0);
            // The wrong ExtMin must be replaced with values taken from the entities: x 0 and y 70.
            c.Regen();
            Assert.Equal(0.0, c.DXF.DrawingVariables.ExtMin.X, 3);
            Assert.Equal(70.0, c.DXF.DrawingVariables.ExtMax.Y, 3);
        }

        [Fact]
        public void Color_schemes_and_overlays_change_the_picture()
        {
            Host host = Shown(RedLineFile());
            var c = host.Control;
            try
            {
                c.LightColorScheme();
                Assert.Equal(Color.White.ToArgb(), c.BackColor.ToArgb());
                Assert.Equal(Color.Black.ToArgb(), c.ForeColor.ToArgb());
                c.DefaultColorScheme();
                Assert.Equal(Color.FromArgb(33, 40, 48).ToArgb(), c.BackColor.ToArgb());
                using (Bitmap bmp = host.Snapshot())
                {
                    var counts = new Dictionary<int, int>();
                    for (int x = 0; x < bmp.Width; x += 3)
                        for (int y = 0; y < bmp.Height; y += 3)
                        { int k = bmp.GetPixel(x, y).ToArgb(); counts[k] = counts.TryGetValue(k, out int n) ? n + 1 : 1; }
                    // Sampling every third pixel, the most frequent colour must be the background.
                    Assert.Equal(c.BackColor.ToArgb(), counts.OrderByDescending(kv => kv.Value).First().Key);
                }

                c.ZoomWindow(new Vector2(-20, -20), new Vector2(120, 90));
                // With axes and grid off, the plain snapshot is the baseline that each overlay is
                // compared against.
                c.ShowAxes = false;
                c.DXF.VPorts["*Active"].ShowGrid = false;
                Bitmap plain = host.Snapshot();
                // Turns one overlay on, counts the pixels of a new snapshot that differ from
                // plain, then turns it off again, so each overlay is measured on its own.
                Func<Action, Action, int> changed = (on, off) =>
                {
                    on();
                    int n = 0;
                    using (Bitmap bmp = host.Snapshot())
                        for (int x = 0; x < bmp.Width; x++)
                            for (int y = 0; y < bmp.Height; y++)
                                if (bmp.GetPixel(x, y) != plain.GetPixel(x, y)) n++;
                    off();
                    return n;
                };
                Assert.True(changed(() => c.ShowAxes = true, () => c.ShowAxes = false) > 50, "axes");
                Assert.True(changed(() => c.ShowBasePoint = true, () => c.ShowBasePoint = false) > 5, "base point");
                Assert.True(changed(() => c.ShowExtents = true, () => c.ShowExtents = false) > 50, "extents");
                Assert.True(changed(() => { c.SetLimits(new Vector2(-10, -10), new Vector2(110, 80)); c.ShowLimits = true; }, () => c.ShowLimits = false) > 50, "limits");
                // The grid is left on, and its snapshot becomes the new baseline for the
                // grid-display and ruler checks.
                Assert.True(changed(() => c.DXF.VPorts["*Active"].ShowGrid = true, () => { }) > 100, "grid");
                Bitmap grid = host.Snapshot();
                plain.Dispose();
                plain = grid;
                Assert.True(changed(() => c.GridDisplay = GridDisplayType.InsideDrawingLimits, () => c.GridDisplay = GridDisplayType.Normal) > 100, "grid inside the limits");
                Assert.True(changed(() => c.ShowGridRuler = true, () => c.ShowGridRuler = false) > 20, "ruler");
                plain.Dispose();
            }
            finally
            {
                // The scheme, axes, grid display and grid are restored so later tests on the
                // shared control start from them.
                c.DefaultColorScheme();
                c.ShowAxes = true;
                c.GridDisplay = GridDisplayType.Normal;
                c.DXF.VPorts["*Active"].ShowGrid = true;
            }
        }
    }
}
