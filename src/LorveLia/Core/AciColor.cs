using System;
using System.Drawing;

namespace LorveLia
{
    /// <summary>AutoCAD Color Index colour (0 = ByBlock, 256 = ByLayer, 1-255 palette) with optional true colour.</summary>
    public partial class AciColor : ICloneable, IEquatable<AciColor>
    {
        public const short ByLayerColor = 256;
        public const short ByBlockColor = 0;

        private static readonly byte[,] table = BuildTable();

        private short index;
        private byte r, g, b;
        private bool useTrueColor;

        public AciColor() : this((short)7) { }

        public AciColor(short index)
        {
            if (index < 0 || index > 256) throw new ArgumentOutOfRangeException(nameof(index), index, "Color index must be 0..256.");
            Index = index;
        }

        /// <summary>True colour from RGB components; Index becomes the nearest palette entry.</summary>
        public AciColor(byte r, byte g, byte b)
        {
            this.r = r; this.g = g; this.b = b;
            useTrueColor = true;
            // Index is kept at the nearest palette entry, so code that reads only Index still gets
            // a close colour.
            index = RgbToAci(r, g, b);
        }

        /// <summary>True colour from 0-1 components.</summary>
        public AciColor(double r, double g, double b)
            : this((byte)Math.Round(Clamp01(r) * 255), (byte)Math.Round(Clamp01(g) * 255), (byte)Math.Round(Clamp01(b) * 255)) { }

        public AciColor(Color color) : this(color.R, color.G, color.B) { }

        public static AciColor ByLayer { get { return new AciColor(ByLayerColor); } }
        public static AciColor ByBlock { get { return new AciColor(ByBlockColor); } }
        public static AciColor Red { get { return new AciColor(1); } }
        public static AciColor Yellow { get { return new AciColor(2); } }
        public static AciColor Green { get { return new AciColor(3); } }
        public static AciColor Cyan { get { return new AciColor(4); } }
        public static AciColor Blue { get { return new AciColor(5); } }
        public static AciColor Magenta { get { return new AciColor(6); } }
        /// <summary>Index 7: white on dark backgrounds, black on light ones.</summary>
        public static AciColor Default { get { return new AciColor(7); } }
        public static AciColor DarkGray { get { return new AciColor(8); } }
        public static AciColor LightGray { get { return new AciColor(9); } }

        /// <summary>Palette index; setting it drops the true colour.</summary>
        public short Index
        {
            get { return index; }
            set
            {
                if (value < 0 || value > 256) throw new ArgumentOutOfRangeException(nameof(value), value, "Color index must be 0..256.");
                index = value;
                useTrueColor = false;
                // R, G and B always follow the index, so a palette colour still exports an RGB.
                // Rows 0 and 256 are black and white.
                r = table[value, 0]; g = table[value, 1]; b = table[value, 2];
            }
        }

        public byte R { get { return r; } }
        public byte G { get { return g; } }
        public byte B { get { return b; } }

        /// <summary>True when the colour is an RGB value (DXF group 420) rather than a palette index.</summary>
        public bool UseTrueColor
        {
            get { return useTrueColor; }
            // True colour can only be switched on while Index is a palette entry 1..255, so
            // ByBlock and ByLayer stay index-only. Switching it on keeps the RGB already stored,
            // which is the palette RGB unless a true-colour constructor set it.
            set { useTrueColor = value && index > 0 && index < 256; }
        }

        public bool IsByLayer
        {
            get { return index == ByLayerColor; }
            // Clearing the flag only acts on a ByLayer colour, which falls back to index 7. Any
            // other colour is left unchanged.
            set { if (value) Index = ByLayerColor; else if (index == ByLayerColor) Index = 7; }
        }

        public bool IsByBlock
        {
            get { return index == ByBlockColor; }
            set { if (value) Index = ByBlockColor; else if (index == ByBlockColor) Index = 7; }
        }

        public Color ToColor() { return Color.FromArgb(r, g, b); }

        /// <summary>Colour from a palette index (0..256).</summary>
        public static AciColor FromCadIndex(short index) { return new AciColor(index); }

        /// <summary>True colour from a 24/32-bit value (alpha ignored): 0xRRGGBB or Color.ToArgb().</summary>
        public static AciColor FromTrueColor(int argb)
        {
            // Only the low 24 bits are used. For example 0xFF8040 gives (255,128,64).
            return new AciColor((byte)((argb >> 16) & 0xFF), (byte)((argb >> 8) & 0xFF), (byte)(argb & 0xFF));
        }

        /// <summary>Palette colour nearest to a System.Drawing.Color (use FromTrueColor or the Color constructor to keep the exact RGB).</summary>
        public static AciColor FromColor(Color color)
        {
            return new AciColor(RgbToAci(color.R, color.G, color.B));
        }

        /// <summary>The 24-bit 0xRRGGBB value written to DXF group 420.</summary>
        public static int ToTrueColor(AciColor color)
        {
            if (color == null) throw new ArgumentNullException(nameof(color));
            // The stored RGB is used even for palette colours. For example (255,128,64) gives
            // 0xFF8040 = 16744512.
            return (color.r << 16) | (color.g << 8) | color.b;
        }

        /// <summary>RGB of a palette index.</summary>
        public static Color IndexToColor(short index)
        {
            // The index must be 0..256, because the table has 257 rows.
            return Color.FromArgb(table[index, 0], table[index, 1], table[index, 2]);
        }

        /// <summary>Nearest palette entry (1..255) to an RGB value.</summary>
        public static short RgbToAci(byte r, byte g, byte b)
        {
            // The first pass always replaces the start value 7, because the largest possible
            // distance is 3*255^2 = 195075. Only 1..255 are searched, so ByBlock and ByLayer are
            // never returned.
            int best = 7, bestDist = int.MaxValue;
            for (int i = 1; i < 256; i++)
            {
                int dr = table[i, 0] - r, dg = table[i, 1] - g, db = table[i, 2] - b;
                int d = dr * dr + dg * dg + db * db;
                // Strict < keeps the lowest index on ties. An exact match stops the search.
                if (d < bestDist) { bestDist = d; best = i; if (d == 0) break; }
            }
            return (short)best;
        }

        public object Clone()
        {
            // Fields are copied directly, since going through the Index setter would drop the true
            // colour.
            return new AciColor { index = index, r = r, g = g, b = b, useTrueColor = useTrueColor };
        }

        public bool Equals(AciColor other)
        {
            if (other == null) return false;
            // If either side is a true colour, only the flag and the RGB are compared, so a true
            // colour never equals a palette colour with the same RGB. Two palette colours compare
            // by index alone.
            if (useTrueColor || other.useTrueColor)
                return useTrueColor == other.useTrueColor && r == other.r && g == other.g && b == other.b;
            return index == other.index;
        }

        public override bool Equals(object obj) { return Equals(obj as AciColor); }
        /// <summary>
        /// Bit 24 is set for true colours, keeping their hashes apart from the index values 0..256.
        /// This agrees with Equals, which compares RGB for true colours and the index otherwise.
        /// </summary>
        public override int GetHashCode() { return useTrueColor ? (1 << 24) | (r << 16) | (g << 8) | b : index; }

        public override string ToString()
        {
            if (index == ByLayerColor) return "ByLayer";
            if (index == ByBlockColor) return "ByBlock";
            if (useTrueColor) return string.Format("{0},{1},{2}", r, g, b);
            return index.ToString();
        }

        private static double Clamp01(double v) { return v < 0 ? 0 : (v > 1 ? 1 : v); }

        // Standard ACI palette: 1-9 named colours; 10-249 = 24 hues every 15 degrees, each with
        // 5 values (255, 204, 153, 127, 76) at full (even index) and half (odd index) saturation;
        // 250-255 = grey ramp. 0 (ByBlock) and 256 (ByLayer) map to black and white.
        private static byte[,] BuildTable()
        {
            byte[,] t = new byte[257, 3];
            int[,] basic =
            {
                { 0, 0, 0 }, { 255, 0, 0 }, { 255, 255, 0 }, { 0, 255, 0 }, { 0, 255, 255 },
                { 0, 0, 255 }, { 255, 0, 255 }, { 255, 255, 255 }, { 128, 128, 128 }, { 192, 192, 192 }
            };
            for (int i = 0; i < 10; i++)
                for (int c = 0; c < 3; c++) t[i, c] = (byte)basic[i, c];
            int[] values = { 255, 204, 153, 127, 76 };
            for (int i = 10; i < 250; i++)
            {
                // Every 10 indices advance the hue by 15 degrees. For example 21 gives hue 15, k
                // 1, value 255 at saturation 0.5, and 249 gives hue 345.
                int hue = (i - 10) / 10 * 15;
                int k = (i - 10) % 10;
                double v = values[k / 2];
                double s = k % 2 == 0 ? 1.0 : 0.5;
                HsvToRgb(hue, s, v, out t[i, 0], out t[i, 1], out t[i, 2]);
            }
            int[] greys = { 51, 91, 132, 173, 214, 255 };
            for (int i = 0; i < 6; i++) t[250 + i, 0] = t[250 + i, 1] = t[250 + i, 2] = (byte)greys[i];
            // Row 0 is left all zero by the array allocation.
            t[256, 0] = t[256, 1] = t[256, 2] = 255;
            return t;
        }

        private static void HsvToRgb(int hue, double s, double v, out byte r, out byte g, out byte b)
        {
            double max = v, min = v * (1 - s);
            int sector = hue / 60;
            double f = (hue % 60) / 60.0;
            // For hue 15, s 1 and v 255: sector 0, f 0.25, min 0, up 63.75.
            double up = min + (max - min) * f, down = max - (max - min) * f;
            double rr, gg, bb;
            switch (sector)
            {
                case 0: rr = max; gg = up; bb = min; break;
                case 1: rr = down; gg = max; bb = min; break;
                case 2: rr = min; gg = max; bb = up; break;
                case 3: rr = min; gg = down; bb = max; break;
                case 4: rr = up; gg = min; bb = max; break;
                default: rr = max; gg = min; bb = down; break;
            }
            // The casts truncate rather than round, so 63.75 becomes 63. Components stay within
            // 0..v, so they fit a byte.
            r = (byte)rr; g = (byte)gg; b = (byte)bb;
        }
    }
}
