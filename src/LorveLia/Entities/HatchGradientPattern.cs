/*
 * Gradient hatch fills: an enum of gradient kinds, and a pattern that always carries the SOLID
 * name with two colors, or one color plus a tint. When SingleColor is on, Color2 is worked out
 * from Color1 and Tint each time it is read, so the stored second color is kept but unused. Two
 * static helpers convert between the enum and the DXF code 470 names, and Clone copies the colors,
 * flags and tint.
 */
using System;

namespace LorveLia.Entities
{
    /// <summary>Gradient kind (DXF code 470 names).</summary>
    public enum HatchGradientPatternType
    {
        Linear = 0,
        Cylinder = 1,
        InvCylinder = 2,
        Spherical = 3,
        InvSpherical = 4,
        Hemispherical = 5,
        InvHemispherical = 6,
        Curved = 7,
        InvCurved = 8
    }

    /// <summary>
    /// Gradient fill: a SOLID hatch with gradient data (DXF codes 450 to 470). Two colors, or one color
    /// and a tint when SingleColor; Angle (degrees) turns the gradient; Centered (code 452 shift 0) keeps it centered.
    /// </summary>
    public partial class HatchGradientPattern : HatchPattern
    {
        private AciColor color1;
        private AciColor color2;
        private double tint;

        public HatchGradientPattern() : this(HatchGradientPatternType.Linear) { }

        public HatchGradientPattern(HatchGradientPatternType type) : this(AciColor.Blue, AciColor.Yellow, type) { }

        public HatchGradientPattern(AciColor color1, AciColor color2, HatchGradientPatternType type) : base("SOLID", "Gradient")
        {
            // Null colors fall back to blue and yellow, so color1 and color2 are never null after
            // construction.
            this.color1 = color1 ?? AciColor.Blue;
            this.color2 = color2 ?? AciColor.Yellow;
            GradientType = type;
            Centered = true;
            SingleColor = false;
            tint = 1.0;
            Fill = HatchFillType.SolidFill;
            Type = HatchType.Predefined;
        }

        /// <summary>
        /// The chained call stores the yellow default in color2. Color2 ignores it while
        /// SingleColor is true, but it comes back if SingleColor is later set to false.
        /// </summary>
        public HatchGradientPattern(AciColor color, double tint, HatchGradientPatternType type) : this(color, null, type)
        {
            SingleColor = true;
            Tint = tint;
        }

        public HatchGradientPatternType GradientType { get; set; }

        public AciColor Color1
        {
            get { return color1; }
            set { color1 = value ?? AciColor.Blue; }
        }

        /// <summary>Second color; with SingleColor it is derived from Color1 and Tint.</summary>
        public AciColor Color2
        {
            // Reading Color2 in single color mode builds a new AciColor from the current Color1
            // and Tint on every call.
            get { return SingleColor ? TintedColor() : color2; }
            // Assigning a second color turns single color mode off, so the assigned value is the
            // one read back.
            set { color2 = value ?? AciColor.Yellow; SingleColor = false; }
        }

        public bool SingleColor { get; set; }

        /// <summary>Tint of a one color gradient, 0 (dark) to 1 (light) (DXF code 462).</summary>
        public double Tint
        {
            get { return tint; }
            // Out of range values are clamped, so -0.3 is stored as 0 and 1.7 as 1.
            set { tint = value < 0 ? 0 : (value > 1 ? 1 : value); }
        }

        public bool Centered { get; set; }

        private AciColor TintedColor()
        {
            System.Drawing.Color c = color1.ToColor();
            // tint 0.5 is the color itself; lower goes to black, higher to white
            double t = tint;
            // Below 0.5 each channel is scaled towards 0; above 0.5 it moves towards 255. For
            // example, tint 0.25 turns R=200 into 200*0.25*2 = 100. Tint 0.75 turns R=100 into 100
            // + 155*0.5 = 177.5, which Math.Round makes 178 (ties go to the even value).
            Func<byte, byte> f = v => t <= 0.5 ? (byte)Math.Round(v * t * 2.0) : (byte)Math.Round(v + (255 - v) * (t - 0.5) * 2.0);
            return new AciColor(f(c.R), f(c.G), f(c.B));
        }

        /// <summary>DXF name of a gradient type (code 470).</summary>
        internal static string GradientName(HatchGradientPatternType type)
        {
            switch (type)
            {
                case HatchGradientPatternType.Cylinder: return "CYLINDER";
                case HatchGradientPatternType.InvCylinder: return "INVCYLINDER";
                case HatchGradientPatternType.Spherical: return "SPHERICAL";
                case HatchGradientPatternType.InvSpherical: return "INVSPHERICAL";
                case HatchGradientPatternType.Hemispherical: return "HEMISPHERICAL";
                case HatchGradientPatternType.InvHemispherical: return "INVHEMISPHERICAL";
                case HatchGradientPatternType.Curved: return "CURVED";
                case HatchGradientPatternType.InvCurved: return "INVCURVED";
                // Linear and any value outside the listed cases both give LINEAR.
                default: return "LINEAR";
            }
        }

        /// <summary>Gradient type of a DXF name (code 470); unknown names give Linear.</summary>
        internal static HatchGradientPatternType ParseGradientName(string name)
        {
            // Null becomes an empty string, and surrounding spaces and letter case are ignored. So
            // " spherical " parses as Spherical, while null, empty or "LINEAR" fall to Linear.
            switch ((name ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "CYLINDER": return HatchGradientPatternType.Cylinder;
                case "INVCYLINDER": return HatchGradientPatternType.InvCylinder;
                case "SPHERICAL": return HatchGradientPatternType.Spherical;
                case "INVSPHERICAL": return HatchGradientPatternType.InvSpherical;
                case "HEMISPHERICAL": return HatchGradientPatternType.Hemispherical;
                case "INVHEMISPHERICAL": return HatchGradientPatternType.InvHemispherical;
                case "CURVED": return HatchGradientPatternType.Curved;
                case "INVCURVED": return HatchGradientPatternType.InvCurved;
                default: return HatchGradientPatternType.Linear;
            }
        }

        public override object Clone()
        {
            // The stored color2 is cloned, not the Color2 getter's tinted result. The tint field
            // is set directly, bypassing the clamp, since its value is already in range.
            HatchGradientPattern copy = new HatchGradientPattern((AciColor)color1.Clone(), (AciColor)color2.Clone(), GradientType)
            {
                SingleColor = SingleColor,
                tint = tint,
                Centered = Centered
            };
            CopyTo(copy);
            return copy;
        }
    }
}
