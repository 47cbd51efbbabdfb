using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LorveLia.Tests.Jobs
{
    /// <summary>
    /// Every test reuses the shared host; Drawing starts a new drawing and sets every plot setting
    /// the expected rectangles depend on.
    /// </summary>
    public class PrintTests
    {
        /// <summary>A host's drawing: a line (0,0)-(100,50) in the given colour, shown once so that its extents are known.</summary>
        static Host Drawing(short color = 1)
        {
            var host = Host.Shared;
            host.NewDrawing();
            var c = host.Control;
            // Colour 1 prints red, which is what the ink filters below look for.
            c.AddLine(new Vector3(0, 0, 0), new Vector3(100, 50, 0), color);
            c.PlotRendering = PlotRenderingType.Color;
            c.PlotMode = PlotModeType.Extents;
            c.PlotUnits = PlotUnitsType.Millimeters;
            c.PlotOrientation = PlotOrientationType.Portrait;
            // The expected rectangles assume scale 1, no offset and no margins unless a test
            // changes them.
            c.PlotScale = 1; c.PlotAspectRatio = 1; c.PlotOffset = Vector2.Zero;
            c.PlotMarginLeft = c.PlotMarginTop = c.PlotMarginRight = c.PlotMarginBottom = 0;
            c.ZoomExtents();
            host.Snapshot().Dispose();
            return host;
        }

        /// <summary>PlotPreview into a PrintPreviewControl, whose document is rendered as the preview renders it; returns the page's pixels (1/100 inch each).</summary>
        static int[,] Page(Host host, out PrintDocument document)
        {
            using (var ppc = new PrintPreviewControl())
            {
                host.Control.PlotPreview(ppc);
                document = ppc.Document;
                // PreviewPrintController renders the pages to images instead of sending them to a
                // printer.
                var pc = new PreviewPrintController();
                document.PrintController = pc;
                document.Print();
                using (var bmp = new Bitmap(pc.GetPreviewPageInfo()[0].Image)) return Pixels(bmp);
            }
        }

        /// <summary>
        /// Returns the pixels as [x, y] ARGB values, so GetLength(0) is the width.
        /// </summary>
        static int[,] Pixels(Bitmap bmp)
        {
            // In 32 bits a pixel the stride is exactly width * 4 bytes, so the rows can be copied
            // as one run of width * height ints.
            BitmapData d = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var raw = new int[bmp.Width * bmp.Height];
            System.Runtime.InteropServices.Marshal.Copy(d.Scan0, raw, 0, raw.Length);
            bmp.UnlockBits(d);
            var px = new int[bmp.Width, bmp.Height];
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++) px[x, y] = raw[y * bmp.Width + x];
            return px;
        }

        static int[,] Page(Host host) => Page(host, out _);

        /// <summary>Bounding box of the pixels that are not white.</summary>
        static Rectangle Ink(int[,] px, Func<Color, bool> match = null)
        {
            // The default match is any non-transparent pixel with a channel below 200.
            match = match ?? (c => c.A > 0 && (c.R < 200 || c.G < 200 || c.B < 200));
            int x0 = int.MaxValue, y0 = int.MaxValue, x1 = -1, y1 = -1;
            for (int x = 0; x < px.GetLength(0); x++)
                for (int y = 0; y < px.GetLength(1); y++)
                    if (match(Color.FromArgb(px[x, y])))
                    { x0 = Math.Min(x0, x); y0 = Math.Min(y0, y); x1 = Math.Max(x1, x); y1 = Math.Max(y1, y); }
            // When nothing matches, x1 stays -1 and the result is Rectangle.Empty. Right and
            // Bottom are exclusive, hence the + 1.
            return x1 < 0 ? Rectangle.Empty : Rectangle.FromLTRB(x0, y0, x1 + 1, y1 + 1);
        }

        /// <summary>
        /// Every edge must lie within the tolerance, which is 4 pixels by default.
        /// </summary>
        static void Near(Rectangle expected, Rectangle actual, int tolerance = 4)
        {
            Assert.True(Math.Abs(expected.Left - actual.Left) <= tolerance && Math.Abs(expected.Top - actual.Top) <= tolerance
                && Math.Abs(expected.Right - actual.Right) <= tolerance && Math.Abs(expected.Bottom - actual.Bottom) <= tolerance,
                "expected " + expected + ", printed " + actual);
        }

        [Fact]
        public void PlotPreview_prints_the_drawing_fitted_to_the_page_and_raises_the_plot_events()
        {
            var host = Drawing();
            var events = new List<string>();
            EventHandler<StartPlotEventArgs> start = (s, e) => events.Add("start");
            EventHandler<PlotStatusEventArgs> status = (s, e) => events.Add("status " + e.Progress);
            EventHandler<EndPlotEventArgs> end = (s, e) => events.Add("end");
            host.Control.StartPlot += start; host.Control.PlotStatus += status; host.Control.EndPlot += end;
            try
            {
                int[,] page = Page(host);
                // 8.27 x 11.69 inches gives 827 x 1169 pixels.
                Assert.Equal(827, page.GetLength(0)); // A4 portrait, 1/100 inch
                Assert.Equal(1169, page.GetLength(1));
                // Extents: width 100/0.99 drawing units fill the 827 wide page, so the scale is 8.19 a unit
                Near(new Rectangle(1, 0, 819, 410), Ink(page, c => c.R > 150 && c.G < 100 && c.B < 100));
            }
            finally { host.Control.StartPlot -= start; host.Control.PlotStatus -= status; host.Control.EndPlot -= end; }
            // Start comes first, a 100 % status is reported, and end comes last and only once.
            Assert.Equal("start", events[0]);
            Assert.Contains("status 100", events);
            Assert.Equal("end", events[events.Count - 1]);
            Assert.Single(events, "end"); // once a page
        }

        /// <summary>The newest complete PDF that cups-pdf wrote since the given time (its Out folder, see /etc/cups/cups-pdf.conf), waiting up to 9 s.</summary>
        static string PrintedPdf(DateTime since)
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), conf = "/etc/cups/cups-pdf.conf";
            string output = System.IO.File.Exists(conf) ? System.IO.File.ReadAllLines(conf).Select(l => l.Trim()).Where(l => l.StartsWith("Out ")).Select(l => l.Substring(4).Trim()).FirstOrDefault() : null;
            // The Out value may hold ${HOME} and ${USER}, which are expanded here. The two other
            // folders are also searched.
            var folders = new[] { (output ?? "${HOME}/PDF").Replace("${HOME}", home).Replace("${USER}", Environment.UserName), home + "/PDF", "/var/spool/cups-pdf/ANONYMOUS" };
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 9000)
            {
                var pdf = folders.Where(System.IO.Directory.Exists).SelectMany(d => new System.IO.DirectoryInfo(d).GetFiles("*.pdf"))
                    .Where(f => f.LastWriteTimeUtc >= since).OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault();
                // A PDF ends with %%EOF, so a newer file still being written is polled again after
                // 100 ms.
                if (pdf != null && System.IO.File.ReadAllText(pdf.FullName).TrimEnd().EndsWith("%%EOF")) return pdf.FullName;
                System.Threading.Thread.Sleep(100);
            }
            throw new TimeoutException("no PDF from the cups-pdf printer in " + string.Join(", ", folders));
        }

        [Fact]
        public void Plot_prints_the_drawing_on_the_default_printer_where_the_settings_put_it()
        {
            var host = Drawing();
            var c = host.Control;
            c.PlotMarginLeft = c.PlotMarginTop = c.PlotMarginRight = c.PlotMarginBottom = 25.4f;
            var events = new List<string>();
            EventHandler<StartPlotEventArgs> start = (s, e) => events.Add("start");
            EventHandler<PlotStatusEventArgs> status = (s, e) => events.Add("status " + e.Progress);
            EventHandler<EndPlotEventArgs> end = (s, e) => events.Add("end");
            EventHandler<ErrorEventArgs> error = (s, e) => events.Add("error " + e.ErrorCode);
            c.StartPlot += start; c.PlotStatus += status; c.EndPlot += end; c.Error += error;
            // Files stamped up to a second before the plot still count.
            DateTime since = DateTime.UtcNow.AddSeconds(-1);
            TimeSpan drawTime = c.DrawTime;
            try
            {
                c.Plot();
                Assert.Equal(drawTime, c.DrawTime); // printing is timed by PlotTime, not DrawTime
                // This marker splits the events of the two plots in the list.
                events.Add("wrong printer");
                // An unknown printer name raises Error 888 and does not end a page.
                c.Plot("NoSuchPrinter");
            }
            finally { c.StartPlot -= start; c.PlotStatus -= status; c.EndPlot -= end; c.Error -= error; }
            Assert.Equal("start", events[0]);
            Assert.Contains("status 100", events);
            Assert.Equal(new[] { "end", "error 0", "wrong printer", "error 888" }, events.Skip(events.Count - 4)); // printed: Error 0 "Ok"; a wrong name: 888 "Plot error"
            Assert.Single(events, "error 0");
            Assert.Single(events, "end"); // once a page

            // With -singlefile, pdftoppm appends ".png" to the given root. At 100 dpi a pixel is
            // 1/100 inch, as in the preview.
            string png = Files.Temp(""), pdf = PrintedPdf(since);
            using (var p = System.Diagnostics.Process.Start("pdftoppm", "-png -r 100 -singlefile \"" + pdf + "\" \"" + png + "\""))
                Assert.True(p.WaitForExit(5000) && p.ExitCode == 0);
            System.IO.File.Delete(pdf);
            using (var bmp = new Bitmap(png + ".png"))
            {
                Assert.Equal(new Size(827, 1169), bmp.Size); // A4 portrait at 100 dpi: a pixel is 1/100 inch, as in the preview
                // The 627 pixels inside the margins times 0.99 give 621 wide; 50 units at 6.21 a
                // unit give 311 high.
                Near(new Rectangle(101, 100, 621, 311), Ink(Pixels(bmp), k => k.R > 150 && k.G < 100 && k.B < 100)); // inside the 1 inch margins
            }
            System.IO.File.Delete(png + ".png");
        }

        [Fact]
        public void Plot_prints_curves_at_their_size_as_the_lines_around_them()
        {
            var host = Drawing();
            var c = host.Control;
            c.AddRectangle(new Vector2(0, 0), new Vector2(100, 100), 0, 1); // red square around the red line
            c.AddCircle(new Vector3(50, 50, 0), 25, 5); // blue circle inside it, half its width
            // The extents grow to the 100 x 100 square, so they are taken again and shown once.
            c.ZoomExtents();
            host.Snapshot().Dispose();
            c.PlotMarginLeft = c.PlotMarginTop = c.PlotMarginRight = c.PlotMarginBottom = 25.4f;
            DateTime since = DateTime.UtcNow.AddSeconds(-1);
            c.Plot();

            string png = Files.Temp(""), pdf = PrintedPdf(since);
            using (var p = System.Diagnostics.Process.Start("pdftoppm", "-png -r 100 -singlefile \"" + pdf + "\" \"" + png + "\""))
                Assert.True(p.WaitForExit(5000) && p.ExitCode == 0);
            System.IO.File.Delete(pdf);
            using (var bmp = new Bitmap(png + ".png"))
            {
                int[,] page = Pixels(bmp);
                Rectangle square = Ink(page, k => k.R > 150 && k.G < 100 && k.B < 100), circle = Ink(page, k => k.B > 150 && k.R < 100 && k.G < 100);
                Assert.True(square.Width > 600, "square " + square);
                // The circle's diameter of 50 is half the square's 100, so its box is the square's
                // box inset by a quarter on each side.
                Near(Rectangle.FromLTRB(square.Left + square.Width / 4, square.Top + square.Height / 4, square.Right - square.Width / 4, square.Bottom - square.Height / 4), circle);
            }
            System.IO.File.Delete(png + ".png");
        }

        [Fact]
        public void PlotRendering_prints_monochrome_in_black_grayscale_in_grey_and_white_in_black()
        {
            var host = Drawing();
            host.Control.PlotRendering = PlotRenderingType.Monochrome;
            // More than 800 pixels wide means the whole 819 pixel line prints black.
            Rectangle black = Ink(Page(host), c => c.R < 60 && c.G < 60 && c.B < 60);
            Assert.True(black.Width > 800, "black " + black);
            host.Control.PlotRendering = PlotRenderingType.GrayScale;
            int[,] grey = Page(host);
            Assert.Equal(Rectangle.Empty, Ink(grey, c => c.R > 150 && c.G < 100));
            Assert.True(Ink(grey, c => c.R == c.G && c.G == c.B && c.R > 50 && c.R < 120).Width > 800); // red 255 -> 76

            // Colour 7 prints black even with colour rendering.
            host = Drawing(7); // white
            Assert.True(Ink(Page(host), c => c.R < 60 && c.G < 60 && c.B < 60).Width > 800);
        }

        [Fact]
        public void Plot_margins_offset_and_scale_place_the_drawing_in_millimetres_or_inches()
        {
            var host = Drawing();
            var c = host.Control;
            c.PlotMarginLeft = c.PlotMarginTop = c.PlotMarginRight = c.PlotMarginBottom = 25.4f; // 1 inch
            // the area inside the margins is 627 wide: scale 6.21 a unit, top left at (100, 100)
            Rectangle mm = Ink(Page(host));
            Near(new Rectangle(101, 100, 621, 311), mm);
            // 1 inch equals 25.4 mm, so the page must stay the same within a pixel.
            c.PlotUnits = PlotUnitsType.Inchs;
            c.PlotMarginLeft = c.PlotMarginTop = c.PlotMarginRight = c.PlotMarginBottom = 1f;
            Near(mm, Ink(Page(host)), 1);
            // The offset of 1 inch is 100 pixels. Half of 621 x 311 is 311 x 156.
            c.PlotOffset = new Vector2(1, 0.5);
            c.PlotScale = 0.5f;
            Near(new Rectangle(200, 634, 311, 156), Ink(Page(host))); // the scale is taken about the page origin, not the top margin
        }

        [Fact]
        public void PlotMode_takes_the_limits_the_plot_window_or_the_extents()
        {
            var host = Drawing();
            var c = host.Control;
            c.PlotMode = PlotModeType.Limits; // LimMin (0,0) .. LimMax (500,300) of a new drawing: 1.654 a unit
            // The 500 units of the limits across 827 pixels give 1.654 a unit, so the line is 165
            // x 83. The 300 units of height take 496 pixels, which puts the line's top at 496 - 83
            // = 413.
            Near(new Rectangle(0, 413, 165, 83), Ink(Page(host)));
            c.DXF.DrawingVariables.PLimMin = new Vector2(0, 0);
            c.DXF.DrawingVariables.PLimMax = new Vector2(200, 100); // 4.135 a unit
            c.PlotMode = PlotModeType.Window;
            // Window takes PLimMin..PLimMax: 827/200 = 4.135 a unit, so the line is 413 x 207, and
            // its top is 413 - 207, about 207.
            Near(new Rectangle(0, 207, 413, 207), Ink(Page(host)));
        }

        [Fact]
        public void PlotOrientation_sets_the_page_of_the_preview_document()
        {
            var host = Drawing();
            // The document is the one made by the portrait preview.
            Page(host, out PrintDocument portrait);
            Assert.False(portrait.DefaultPageSettings.Landscape);
            host.Control.PlotOrientation = PlotOrientationType.Landscape;
            using (var ppc = new PrintPreviewControl())
            {
                host.Control.PlotPreview(ppc);
                Assert.True(ppc.Document.DefaultPageSettings.Landscape);
            }
            int[,] page = Page(host);
            Assert.Equal(1169, page.GetLength(0)); // A4 landscape, 1/100 inch
            Assert.Equal(827, page.GetLength(1));
            // the whole line, fitted to the 1169 wide page: 11.57 a unit
            Near(new Rectangle(1, 0, 1157, 579), Ink(page));
        }
    }
}
