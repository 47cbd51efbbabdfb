using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace LorveLia
{
    /// <summary>Reads the Windows product key (used only as a hashed machine identity by the licence code).</summary>
    internal static class KeyDecoder
    {
        private const string Digits = "BCDFGHJKMPQRTVWXY2346789";

        /// <summary>The product key decoded from DigitalProductId, or "" when the registry has none (e.g. under Mono).</summary>
        internal static string GetWindowsProductKeyFromRegistry()
        {
            try
            {
                if (Environment.OSVersion.Platform != PlatformID.Win32NT) return "";
                var id = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "DigitalProductId", null) as byte[];
                if (id == null || id.Length < 67) return "";
                return Decode(id);
            }
            catch
            {
                return "";
            }
        }

        // The key is a base-24 number stored little-endian in bytes 52..66; newer keys carry an 'N' marker.
        private static string Decode(byte[] id)
        {
            var key = new byte[15];
            Array.Copy(id, 52, key, 0, 15);
            bool hasN = ((key[14] / 6) & 1) != 0;
            key[14] = (byte)(key[14] & 0xF7);
            var chars = new char[25];
            int last = 0;
            for (int i = 24; i >= 0; i--)
            {
                int cur = 0;
                for (int j = 14; j >= 0; j--)
                {
                    cur = cur * 256 + key[j];
                    key[j] = (byte)(cur / 24);
                    cur %= 24;
                }
                chars[i] = Digits[cur];
                last = cur;
            }
            string s = new string(chars);
            if (hasN) s = s.Substring(1, last) + "N" + s.Substring(last + 1);
            var sb = new StringBuilder();
            for (int i = 0; i < 25; i++)
            {
                if (i > 0 && i % 5 == 0) sb.Append('-');
                sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }

    /// <summary>Builds a cursor from a bitmap.</summary>
    internal class CustomCursor
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct IconInfo
        {
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        [DllImport("user32.dll")] private static extern bool GetIconInfo(IntPtr hIcon, ref IconInfo info);
        [DllImport("user32.dll")] private static extern IntPtr CreateIconIndirect(ref IconInfo info);
        [DllImport("user32.dll")] private static extern bool DestroyIcon(IntPtr hIcon);
        [DllImport("gdi32.dll")] private static extern bool DeleteObject(IntPtr handle);

        /// <summary>A cursor showing the bitmap with its hot spot at (xHotSpot, yHotSpot); Cursors.Cross if the platform can't make one.</summary>
        public Cursor CreateCursor(Bitmap bmp, int xHotSpot, int yHotSpot)
        {
            if (bmp == null) return Cursors.Cross;
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    IntPtr hIcon = bmp.GetHicon();
                    var info = new IconInfo();
                    GetIconInfo(hIcon, ref info);
                    info.xHotspot = xHotSpot;
                    info.yHotspot = yHotSpot;
                    info.fIcon = false;
                    IntPtr hCursor = CreateIconIndirect(ref info);
                    DestroyIcon(hIcon);
                    if (info.hbmMask != IntPtr.Zero) DeleteObject(info.hbmMask);
                    if (info.hbmColor != IntPtr.Zero) DeleteObject(info.hbmColor);
                    return hCursor != IntPtr.Zero ? new Cursor(hCursor) : Cursors.Cross;
                }
                // Mono makes X cursors from .cur images; a handle from GetHicon is none.
                return new Cursor(new MemoryStream(CursorFile(bmp, xHotSpot, yHotSpot)));
            }
            catch
            {
                return Cursors.Cross;
            }
        }

        // A .cur file of one 32-bit image with its hot spot: the colour rows bottom-up, then the AND mask (set where
        // transparent). Mono's X11 cursors pack each row into whole bytes, so the width is padded to a multiple of 8.
        private static byte[] CursorFile(Bitmap bmp, int xHotSpot, int yHotSpot)
        {
            int w = (bmp.Width + 7) / 8 * 8, h = bmp.Height, maskStride = (w + 31) / 32 * 4;
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            bw.Write((short)0); bw.Write((short)2); bw.Write((short)1);
            bw.Write((byte)w); bw.Write((byte)h); bw.Write((byte)0); bw.Write((byte)0);
            bw.Write((short)xHotSpot); bw.Write((short)yHotSpot); bw.Write(40 + (w * 4 + maskStride) * h); bw.Write(22);
            bw.Write(40); bw.Write(w); bw.Write(h * 2); bw.Write((short)1); bw.Write((short)32);
            bw.Write(0); bw.Write((w * 4 + maskStride) * h); bw.Write(0); bw.Write(0); bw.Write(0); bw.Write(0);
            for (int y = h - 1; y >= 0; y--)
                for (int x = 0; x < w; x++)
                    bw.Write(x < bmp.Width ? bmp.GetPixel(x, y).ToArgb() : 0);
            for (int y = h - 1; y >= 0; y--)
            {
                var row = new byte[maskStride];
                for (int x = 0; x < w; x++)
                    if (x >= bmp.Width || bmp.GetPixel(x, y).A == 0) row[x / 8] |= (byte)(0x80 >> (x % 8));
                bw.Write(row);
            }
            return ms.ToArray();
        }
    }

    /// <summary>Renders a page of a PDF file to a PNG image with poppler's pdftoppm.</summary>
    internal static class Pdf2Image
    {
        /// <summary>Writes the given page (1 = first) to imageFile (PNG) at 72 dpi, so that its pixels are the page's size in
        /// PDF points; false when pdftoppm is missing or fails.</summary>
        internal static bool Convert(string pdfFile, string imageFile, int page)
        {
            try
            {
                if (string.IsNullOrEmpty(pdfFile) || !File.Exists(pdfFile) || string.IsNullOrEmpty(imageFile)) return false;
                string dir = Path.GetDirectoryName(Path.GetFullPath(imageFile));
                string root = Path.Combine(dir, Path.GetFileNameWithoutExtension(imageFile));
                var psi = new ProcessStartInfo
                {
                    FileName = "pdftoppm",
                    Arguments = string.Format("-png -r 72 -f {0} -singlefile \"{1}\" \"{2}\"", Math.Max(1, page), pdfFile, root),
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                };
                using (var p = Process.Start(psi))
                {
                    p.StandardOutput.ReadToEnd();
                    p.StandardError.ReadToEnd();
                    if (!p.WaitForExit(60000)) { try { p.Kill(); } catch { } return false; }
                    if (p.ExitCode != 0) return false;
                }
                string produced = root + ".png";
                if (!string.Equals(Path.GetFullPath(produced), Path.GetFullPath(imageFile), StringComparison.OrdinalIgnoreCase))
                {
                    if (File.Exists(imageFile)) File.Delete(imageFile);
                    File.Move(produced, imageFile);
                }
                return File.Exists(imageFile);
            }
            catch
            {
                return false;
            }
        }
    }
}
