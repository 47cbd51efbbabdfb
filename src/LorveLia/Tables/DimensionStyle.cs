/*
 * Defines the dimension style table entry: per-variable settings with defaults for an imperial
 * "Standard" style, an "ISO-25" metric preset, and helpers that format lengths and angles. The
 * packed DXF values DIMPOST, DIMZIN and DIMAZIN are not stored. They are computed from separate
 * properties and split back into them, so both reading and writing go through those properties.
 * FormatLength and FormatAngle both feed FormatNumber, which rounds, prints a fixed number of
 * digits and suppresses zeros before the style's decimal separator is swapped in. Clone copies
 * every setting, deep-copying colors, linetypes and the text style but sharing the arrow blocks.
 */
using System;
using LorveLia.Blocks;
using LorveLia.Units;

namespace LorveLia.Tables
{
    /// <summary>DIMTAD: vertical text placement.</summary>
    public enum DimensionStyleTextVerticalPlacement
    {
        Centered = 0,
        Above = 1,
        Outside = 2,
        JIS = 3,
        Below = 4
    }

    /// <summary>DIMJUST: horizontal text placement.</summary>
    public enum DimensionStyleTextHorizontalPlacement
    {
        Centered = 0,
        AtExtLines1 = 1,
        AtExtLine2 = 2,
        OverExtLine1 = 3,
        OverExtLine2 = 4
    }

    /// <summary>DIMSTYLE table entry. Property comments give the DXF variable.</summary>
    public partial class DimensionStyle : TableObject
    {
        public const string DefaultName = "Standard";

        /// <summary>
        /// These seven reference-typed settings start at ByBlock or the default text style, and
        /// their setters turn null back into those defaults, so their getters never return null.
        /// TextFillColor and the three arrow blocks are plain auto-properties and may be null.
        /// </summary>
        private TextStyle textStyle = TextStyle.Default;
        private Linetype dimLineLinetype = Linetype.ByBlock;
        private Linetype extLine1Linetype = Linetype.ByBlock;
        private Linetype extLine2Linetype = Linetype.ByBlock;
        private AciColor dimLineColor = AciColor.ByBlock;
        private AciColor extLineColor = AciColor.ByBlock;
        private AciColor textColor = AciColor.ByBlock;

        public DimensionStyle(string name) : base(name, "DIMSTYLE")
        {
            // Only a style named "Standard" in any letter case is marked reserved. The "ISO-25"
            // preset is not reserved.
            this.IsReserved = string.Equals(name, DefaultName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A new "Standard" style (imperial drawing defaults).</summary>
        public static DimensionStyle Default => new DimensionStyle(DefaultName);

        /// <summary>A new "ISO-25" style (metric defaults).</summary>
        public static DimensionStyle Iso25 => new DimensionStyle("ISO-25")
        {
            ArrowSize = 2.5,
            ExtLineOffset = 0.625,
            ExtLineExtend = 1.25,
            DimBaselineSpacing = 3.75,
            TextHeight = 2.5,
            TextOffset = 0.625,
            CenterMarkSize = 2.5,
            LengthPrecision = 2,
            DecimalSeparator = ',',
            TextVerticalPlacement = DimensionStyleTextVerticalPlacement.Above,
            TextInsideAlign = false,
            TextOutsideAlign = false,
            FitDimLineForce = true,
            SuppressLinearTrailingZeros = true
        };

        // ---- lines and arrows ----
        /// <summary>DIMCLRD.</summary>
        public AciColor DimLineColor { get { return this.dimLineColor; } set { this.dimLineColor = value ?? AciColor.ByBlock; } }
        /// <summary>DIMLTYPE.</summary>
        public Linetype DimLineLinetype { get { return this.dimLineLinetype; } set { this.dimLineLinetype = value ?? Linetype.ByBlock; } }
        /// <summary>DIMLWD.</summary>
        public Lineweight DimLineLineweight { get; set; } = Lineweight.ByBlock;
        /// <summary>DIMSD1.</summary>
        public bool DimLine1Off { get; set; }
        /// <summary>DIMSD2.</summary>
        public bool DimLine2Off { get; set; }
        /// <summary>DIMDLE: dimension line extension past the extension lines (used with ticks).</summary>
        public double DimLineExtend { get; set; }
        /// <summary>DIMDLI: baseline dimension spacing.</summary>
        public double DimBaselineSpacing { get; set; } = 0.38;

        /// <summary>DIMCLRE.</summary>
        public AciColor ExtLineColor { get { return this.extLineColor; } set { this.extLineColor = value ?? AciColor.ByBlock; } }
        /// <summary>DIMLTEX1.</summary>
        public Linetype ExtLine1Linetype { get { return this.extLine1Linetype; } set { this.extLine1Linetype = value ?? Linetype.ByBlock; } }
        /// <summary>DIMLTEX2.</summary>
        public Linetype ExtLine2Linetype { get { return this.extLine2Linetype; } set { this.extLine2Linetype = value ?? Linetype.ByBlock; } }
        /// <summary>DIMLWE.</summary>
        public Lineweight ExtLineLineweight { get; set; } = Lineweight.ByBlock;
        /// <summary>DIMSE1.</summary>
        public bool ExtLine1Off { get; set; }
        /// <summary>DIMSE2.</summary>
        public bool ExtLine2Off { get; set; }
        /// <summary>DIMEXO.</summary>
        public double ExtLineOffset { get; set; } = 0.0625;
        /// <summary>DIMEXE.</summary>
        public double ExtLineExtend { get; set; } = 0.18;
        /// <summary>DIMFXLON: fixed-length extension lines.</summary>
        public bool ExtLineFixed { get; set; }
        /// <summary>DIMFXL.</summary>
        public double ExtLineFixedLength { get; set; } = 1.0;

        /// <summary>DIMASZ.</summary>
        public double ArrowSize { get; set; } = 0.18;
        /// <summary>DIMTSZ: tick size; when positive ticks replace the arrowheads.</summary>
        public double TickSize { get; set; }
        /// <summary>DIMCEN: center mark size; negative draws center lines too, 0 none.</summary>
        public double CenterMarkSize { get; set; } = 0.09;
        /// <summary>DIMBLK1 (null = closed filled arrow).</summary>
        public Block DimArrow1 { get; set; }
        /// <summary>DIMBLK2 (null = closed filled arrow).</summary>
        public Block DimArrow2 { get; set; }
        /// <summary>DIMLDRBLK (null = closed filled arrow).</summary>
        public Block LeaderArrow { get; set; }

        // ---- text ----
        /// <summary>DIMTXSTY.</summary>
        public TextStyle TextStyle { get { return this.textStyle; } set { this.textStyle = value ?? TextStyle.Default; } }
        /// <summary>DIMCLRT.</summary>
        public AciColor TextColor { get { return this.textColor; } set { this.textColor = value ?? AciColor.ByBlock; } }
        /// <summary>DIMTFILL/DIMTFILLCLR: text background fill color, null = none.</summary>
        public AciColor TextFillColor { get; set; }
        /// <summary>DIMTXT.</summary>
        public double TextHeight { get; set; } = 0.18;
        /// <summary>DIMGAP: gap between text and dimension line.</summary>
        public double TextOffset { get; set; } = 0.09;
        /// <summary>DIMTAD.</summary>
        public DimensionStyleTextVerticalPlacement TextVerticalPlacement { get; set; } = DimensionStyleTextVerticalPlacement.Centered;
        /// <summary>DIMJUST.</summary>
        public DimensionStyleTextHorizontalPlacement TextHorizontalPlacement { get; set; } = DimensionStyleTextHorizontalPlacement.Centered;
        /// <summary>DIMTIH: text inside extension lines is horizontal.</summary>
        public bool TextInsideAlign { get; set; } = true;
        /// <summary>DIMTOH: text outside extension lines is horizontal.</summary>
        public bool TextOutsideAlign { get; set; } = true;
        /// <summary>DIMTIX: always place text between the extension lines.</summary>
        public bool FitTextInside { get; set; }
        /// <summary>DIMTOFL: draw the dimension line between the extension lines even when text is outside.</summary>
        public bool FitDimLineForce { get; set; }
        /// <summary>DIMSOXD: suppress dimension lines outside the extension lines.</summary>
        public bool FitDimLineInside { get; set; }
        /// <summary>DIMATFIT (0 both out, 1 arrows first, 2 text first, 3 best fit).</summary>
        public short FitOptions { get; set; } = 3;
        /// <summary>DIMTMOVE.</summary>
        public short TextMovement { get; set; }
        /// <summary>DIMTFAC: scale of fraction/tolerance text.</summary>
        public double TextFractionHeightScale { get; set; } = 1.0;

        // ---- units and format ----
        /// <summary>DIMSCALE.</summary>
        public double DimScaleOverall { get; set; } = 1.0;
        /// <summary>DIMLFAC: factor applied to measured lengths.</summary>
        public double DimScaleLinear { get; set; } = 1.0;
        /// <summary>DIMLUNIT.</summary>
        public LinearUnitType DimLengthUnits { get; set; } = LinearUnitType.Decimal;
        /// <summary>DIMAUNIT.</summary>
        public AngleUnitType DimAngularUnits { get; set; } = AngleUnitType.DecimalDegrees;
        /// <summary>DIMDEC.</summary>
        public short LengthPrecision { get; set; } = 4;
        /// <summary>DIMADEC.</summary>
        public short AngularPrecision { get; set; }
        /// <summary>DIMDSEP.</summary>
        public char DecimalSeparator { get; set; } = '.';
        /// <summary>DIMFRAC (0 horizontal, 1 diagonal, 2 not stacked).</summary>
        public short FractionType { get; set; }
        /// <summary>DIMRND: round measured lengths to this value (0 = none).</summary>
        public double DimRoundoff { get; set; }
        /// <summary>Text before the measurement (DIMPOST, part before "&lt;&gt;").</summary>
        public string DimPrefix { get; set; } = string.Empty;
        /// <summary>Text after the measurement (DIMPOST, part after "&lt;&gt;").</summary>
        public string DimSuffix { get; set; } = string.Empty;
        /// <summary>DIMAPOST suffix for angular dimensions.</summary>
        public string AngularSuffix { get; set; } = string.Empty;

        /// <summary>DIMZIN bit 4.</summary>
        public bool SuppressLinearLeadingZeros { get; set; }
        /// <summary>DIMZIN bit 8.</summary>
        public bool SuppressLinearTrailingZeros { get; set; }
        /// <summary>DIMZIN feet/inches zeros (DIMZIN values 0-3 part: true = suppress zero feet).</summary>
        public bool SuppressZeroFeet { get; set; } = true;
        /// <summary>DIMZIN: true = suppress zero inches.</summary>
        public bool SuppressZeroInches { get; set; } = true;
        /// <summary>DIMAZIN bit 1.</summary>
        public bool SuppressAngularLeadingZeros { get; set; }
        /// <summary>DIMAZIN bit 2.</summary>
        public bool SuppressAngularTrailingZeros { get; set; }

        /// <summary>DIMPOST as stored: prefix + "&lt;&gt;" + suffix, or empty.</summary>
        public string DimPost
        {
            // Returns empty only when both parts are empty. Otherwise the marker is always
            // inserted: prefix "" and suffix " mm" give "<> mm".
            get
            {
                if (string.IsNullOrEmpty(this.DimPrefix) && string.IsNullOrEmpty(this.DimSuffix)) return string.Empty;
                return this.DimPrefix + "<>" + this.DimSuffix;
            }
            // Splits at the first "<>". Without a marker the whole text becomes the suffix, so
            // setting "mm" reads back as "<>mm". Null clears both parts. "R<> TYP" gives prefix
            // "R" and suffix " TYP".
            set
            {
                string v = value ?? string.Empty;
                int i = v.IndexOf("<>", StringComparison.Ordinal);
                if (i < 0) { this.DimPrefix = string.Empty; this.DimSuffix = v; }
                else { this.DimPrefix = v.Substring(0, i); this.DimSuffix = v.Substring(i + 2); }
            }
        }

        /// <summary>DIMZIN as stored.</summary>
        public short DimZin
        {
            // The low two bits encode the feet/inches pair: 0 suppresses both zeros, 1 suppresses
            // neither, 2 keeps zero feet but suppresses zero inches, and 3 suppresses zero feet
            // but keeps zero inches. Bits 4 and 8 add leading and trailing suppression. The
            // defaults plus trailing suppression give 0 | 8 = 8.
            get
            {
                short v;
                if (this.SuppressZeroFeet && this.SuppressZeroInches) v = 0;
                else if (!this.SuppressZeroFeet && !this.SuppressZeroInches) v = 1;
                else if (!this.SuppressZeroFeet) v = 2;
                else v = 3;
                if (this.SuppressLinearLeadingZeros) v |= 4;
                if (this.SuppressLinearTrailingZeros) v |= 8;
                return v;
            }
            // Decodes the same layout. For 11 the low bits are 3 (suppress zero feet only), bit 4
            // is clear and bit 8 is set. Bits above 8 are dropped, so only 0-15 survive a round
            // trip.
            set
            {
                int low = value & 3;
                this.SuppressZeroFeet = low == 0 || low == 3;
                this.SuppressZeroInches = low == 0 || low == 2;
                this.SuppressLinearLeadingZeros = (value & 4) != 0;
                this.SuppressLinearTrailingZeros = (value & 8) != 0;
            }
        }

        /// <summary>DIMAZIN as stored.</summary>
        public short DimAzin
        {
            // Bit 1 is leading suppression and bit 2 is trailing suppression, so both on gives 3.
            get { return (short)((this.SuppressAngularLeadingZeros ? 1 : 0) | (this.SuppressAngularTrailingZeros ? 2 : 0)); }
            // Any other bits of the incoming value are ignored.
            set { this.SuppressAngularLeadingZeros = (value & 1) != 0; this.SuppressAngularTrailingZeros = (value & 2) != 0; }
        }

        /// <summary>DIMSAH: separate arrow blocks.</summary>
        public bool SeparateArrows => !ReferenceEquals(this.DimArrow1, this.DimArrow2) &&
            !string.Equals(this.DimArrow1?.Name ?? string.Empty, this.DimArrow2?.Name ?? string.Empty, StringComparison.OrdinalIgnoreCase);

        /// <summary>Formats a length (already multiplied by DimScaleLinear when wanted) with the
        /// decimal precision, separator, rounding and zero suppression of this style.</summary>
        public string FormatLength(double value)
        {
            // Rounds to the nearest multiple of DimRoundoff before precision applies: 1.23 with
            // 0.25 gives 4.92, which rounds to 5 and then 1.25. Math.Round uses midpoint-to-even
            // by default, so 0.125 with 0.25 (exactly 0.5 steps) goes to 0. A zero or negative
            // roundoff skips this step.
            if (this.DimRoundoff > 0.0) value = Math.Round(value / this.DimRoundoff) * this.DimRoundoff;
            string text = FormatNumber(value, this.LengthPrecision, this.SuppressLinearLeadingZeros, this.SuppressLinearTrailingZeros);
            // FormatNumber always emits '.' because it uses the invariant culture, so replacing it
            // yields the style's separator. With the ISO-25 preset, 12.5 at precision 2 prints
            // "12.50", is trimmed to "12.5", then becomes "12,5".
            return text.Replace('.', this.DecimalSeparator);
        }

        /// <summary>Formats an angle given in degrees with the angular precision and zero suppression.</summary>
        public string FormatAngle(double degrees)
        {
            // Uses AngularPrecision (default 0, so 45.6 prints as "46") and the angular zero
            // flags. Unlike lengths there is no roundoff step, and only "°" is appended.
            string text = FormatNumber(degrees, this.AngularPrecision, this.SuppressAngularLeadingZeros, this.SuppressAngularTrailingZeros);
            return text.Replace('.', this.DecimalSeparator) + "°";
        }

        private static string FormatNumber(double value, short precision, bool noLeading, bool noTrailing)
        {
            // Clamps precision to 0..8 digits, so -1 behaves as 0 and 12 behaves as 8.
            int digits = Math.Max(0, Math.Min(8, (int)precision));
            // Rounds first, then prints exactly that many decimals with a '.' separator regardless
            // of the current culture.
            string text = Math.Round(value, digits).ToString("F" + digits, System.Globalization.CultureInfo.InvariantCulture);
            // Trims only when a decimal point exists, so integers such as "100" keep their zeros.
            // "2.500" becomes "2.5" and "3.000" becomes "3".
            if (noTrailing && text.IndexOf('.') >= 0) text = text.TrimEnd('0').TrimEnd('.');
            if (noLeading)
            {
                // Drops the zero before the point: "0.5" becomes ".5" and "-0.25" becomes "-.25".
                // A bare "0" left after trimming has no point and is kept.
                if (text.StartsWith("0.")) text = text.Substring(1);
                else if (text.StartsWith("-0.")) text = "-" + text.Substring(2);
            }
            // Turns a "-0" left after trimming into "0", and turns an empty result into "0".
            if (text == "-0" || text.Length == 0) text = "0";
            return text;
        }

        /// <summary>
        /// Copies under the same name, then restores the source's IsReserved, because the
        /// constructor derives it from the name alone.
        /// </summary>
        public override object Clone() => this.KeepReserved(this.Clone(this.Name));

        public DimensionStyle Clone(string newName)
        {
            // The constructor sets IsReserved from newName. Colors, linetypes and the text style
            // are cloned, so changes to the copy don't reach this style, while the arrow blocks
            // are shared references. TextFillColor stays null when unset. DIMPOST, DIMZIN and
            // DIMAZIN follow from the copied parts.
            DimensionStyle copy = new DimensionStyle(newName)
            {
                DimLineColor = (AciColor)this.DimLineColor.Clone(),
                DimLineLinetype = (Linetype)this.DimLineLinetype.Clone(),
                DimLineLineweight = this.DimLineLineweight,
                DimLine1Off = this.DimLine1Off,
                DimLine2Off = this.DimLine2Off,
                DimLineExtend = this.DimLineExtend,
                DimBaselineSpacing = this.DimBaselineSpacing,
                ExtLineColor = (AciColor)this.ExtLineColor.Clone(),
                ExtLine1Linetype = (Linetype)this.ExtLine1Linetype.Clone(),
                ExtLine2Linetype = (Linetype)this.ExtLine2Linetype.Clone(),
                ExtLineLineweight = this.ExtLineLineweight,
                ExtLine1Off = this.ExtLine1Off,
                ExtLine2Off = this.ExtLine2Off,
                ExtLineOffset = this.ExtLineOffset,
                ExtLineExtend = this.ExtLineExtend,
                ExtLineFixed = this.ExtLineFixed,
                ExtLineFixedLength = this.ExtLineFixedLength,
                ArrowSize = this.ArrowSize,
                TickSize = this.TickSize,
                CenterMarkSize = this.CenterMarkSize,
                DimArrow1 = this.DimArrow1,
                DimArrow2 = this.DimArrow2,
                LeaderArrow = this.LeaderArrow,
                TextStyle = (TextStyle)this.TextStyle.Clone(),
                TextColor = (AciColor)this.TextColor.Clone(),
                TextFillColor = (AciColor)this.TextFillColor?.Clone(),
                TextHeight = this.TextHeight,
                TextOffset = this.TextOffset,
                TextVerticalPlacement = this.TextVerticalPlacement,
                TextHorizontalPlacement = this.TextHorizontalPlacement,
                TextInsideAlign = this.TextInsideAlign,
                TextOutsideAlign = this.TextOutsideAlign,
                FitTextInside = this.FitTextInside,
                FitDimLineForce = this.FitDimLineForce,
                FitDimLineInside = this.FitDimLineInside,
                FitOptions = this.FitOptions,
                TextMovement = this.TextMovement,
                TextFractionHeightScale = this.TextFractionHeightScale,
                DimScaleOverall = this.DimScaleOverall,
                DimScaleLinear = this.DimScaleLinear,
                DimLengthUnits = this.DimLengthUnits,
                DimAngularUnits = this.DimAngularUnits,
                LengthPrecision = this.LengthPrecision,
                AngularPrecision = this.AngularPrecision,
                DecimalSeparator = this.DecimalSeparator,
                FractionType = this.FractionType,
                DimRoundoff = this.DimRoundoff,
                DimPrefix = this.DimPrefix,
                DimSuffix = this.DimSuffix,
                AngularSuffix = this.AngularSuffix,
                SuppressLinearLeadingZeros = this.SuppressLinearLeadingZeros,
                SuppressLinearTrailingZeros = this.SuppressLinearTrailingZeros,
                SuppressZeroFeet = this.SuppressZeroFeet,
                SuppressZeroInches = this.SuppressZeroInches,
                SuppressAngularLeadingZeros = this.SuppressAngularLeadingZeros,
                SuppressAngularTrailingZeros = this.SuppressAngularTrailingZeros
            };
            // Extended data entries are cloned one by one, so the copy's XData does not share
            // entry instances with this style.
            foreach (XData data in this.XData.Values) copy.XData.Add((XData)data.Clone());
            return copy;
        }
    }
}
