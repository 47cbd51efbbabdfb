using System.Drawing;
using Xunit;

namespace LorveLia.Tests.Jobs
{
    public class OpenAndShowTests
    {
        internal static string RedLineFile() => Files.Dxf(
            0, "SECTION", 2, "ENTITIES",
            0, "LINE", 8, "0", 62, 1, 10, 0.0, 20, 0.0, 30, 0.0, 11, 100.0, 21, 0.0, 31, 0.0,
            0, "CIRCLE", 8, "0", 62, 3, 10, 50.0, 20, 50.0, 30, 0.0, 40, 20.0,
            0, "ENDSEC", 0, "EOF");

        [Fact]
        public void ReadDXF_reads_the_file_raises_its_events_and_paints_the_entities_in_their_colours()
        {
            var host = Host.Shared;
            int started = 0, ended = 0;
            host.Control.StartRead += (s, e) => started++;
            host.Control.EndRead += (s, e) => ended++;

            Assert.True(host.Read(RedLineFile()));
            Assert.Equal(1, started);
            Assert.Equal(1, ended);
            Assert.Single(host.Control.DXF.Lines);
            Assert.Single(host.Control.DXF.Circles);

            host.Control.ZoomExtents();
            using (Bitmap bmp = host.Snapshot())
            { bmp.Save("/tmp/snap.png"); }
            using (Bitmap bmp = host.Snapshot())
            {
                int red = 0, green = 0;
                for (int x = 0; x < bmp.Width; x++)
                    for (int y = 0; y < bmp.Height; y++)
                    {
                        Color c = bmp.GetPixel(x, y);
                        if (c.R > 200 && c.G < 80 && c.B < 80) red++;
                        if (c.G > 200 && c.R < 80 && c.B < 80) green++;
                    }
                Assert.True(red > 50, "red line pixels: " + red);
                Assert.True(green > 50, "green circle pixels: " + green);
            }
        }
    }
}
