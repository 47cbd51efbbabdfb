using System;
using System.Collections.Generic;
using System.Text;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>Geometric characteristic of a feature control frame.</summary>
    public enum ToleranceGeometricSymbol
    {
        None = 0,
        Position = 1,
        Concentricity = 2,
        Symmetry = 3,
        Parallelism = 4,
        Perpendicularity = 5,
        Angularity = 6,
        Cylindricity = 7,
        Flatness = 8,
        Circularity = 9,
        Straightness = 10,
        ProfileSurface = 11,
        ProfileLine = 12,
        CircularRunout = 13,
        TotalRunOut = 14
    }

    /// <summary>Material condition modifier.</summary>
    public enum ToleranceMaterialCondition
    {
        None = 0,
        Maximum = 1,
        Least = 2,
        Regardless = 3
    }

    /// <summary>A tolerance value of a frame row, e.g. "Ø0.1 (M)".</summary>
    public partial class ToleranceValue : ICloneable
    {
        private string value;

        public ToleranceValue() : this(false, string.Empty, ToleranceMaterialCondition.None) { }

        public ToleranceValue(bool showDiameterSymbol, string value, ToleranceMaterialCondition materialCondition)
        {
            ShowDiameterSymbol = showDiameterSymbol;
            this.value = value ?? string.Empty;
            MaterialCondition = materialCondition;
        }

        public bool ShowDiameterSymbol { get; set; }

        public string Value { get { return value; } set { this.value = value ?? string.Empty; } }

        public ToleranceMaterialCondition MaterialCondition { get; set; }

        public object Clone() { return new ToleranceValue(ShowDiameterSymbol, value, MaterialCondition); }
    }

    /// <summary>A datum reference of a frame row, e.g. "A (M)".</summary>
    public partial class DatumReferenceValue : ICloneable
    {
        private string value;

        public DatumReferenceValue() : this(string.Empty, ToleranceMaterialCondition.None) { }

        public DatumReferenceValue(string value, ToleranceMaterialCondition materialCondition)
        {
            this.value = value ?? string.Empty;
            MaterialCondition = materialCondition;
        }

        public string Value { get { return value; } set { this.value = value ?? string.Empty; } }

        public ToleranceMaterialCondition MaterialCondition { get; set; }

        public object Clone() { return new DatumReferenceValue(value, MaterialCondition); }
    }

    /// <summary>One row of a feature control frame: symbol, two tolerances and three datums (each may be null).</summary>
    public partial class ToleranceEntry : ICloneable
    {
        public ToleranceGeometricSymbol GeometricSymbol { get; set; }
        public ToleranceValue Tolerance1 { get; set; }
        public ToleranceValue Tolerance2 { get; set; }
        public DatumReferenceValue Datum1 { get; set; }
        public DatumReferenceValue Datum2 { get; set; }
        public DatumReferenceValue Datum3 { get; set; }

        public object Clone()
        {
            return new ToleranceEntry
            {
                GeometricSymbol = GeometricSymbol,
                Tolerance1 = (ToleranceValue)Tolerance1?.Clone(),
                Tolerance2 = (ToleranceValue)Tolerance2?.Clone(),
                Datum1 = (DatumReferenceValue)Datum1?.Clone(),
                Datum2 = (DatumReferenceValue)Datum2?.Clone(),
                Datum3 = (DatumReferenceValue)Datum3?.Clone()
            };
        }
    }

    /// <summary>TOLERANCE: a feature control frame. Position (DXF 10) is its upper-left insertion point; Rotation in degrees.</summary>
    public partial class Tolerance : EntityObject
    {
        private DimensionStyle style;
        /// <summary>
        /// Empty rather than null, so the string builders and the parser can test and concatenate
        /// without null checks.
        /// </summary>
        private string datumIdentifier = string.Empty;
        private string projectedValue = string.Empty;
        private Vector3? minExtension;
        private Vector3? maxExtension;

        public Tolerance() : this(null, Vector3.Zero) { }

        public Tolerance(ToleranceEntry entry) : this(entry, Vector3.Zero) { }

        public Tolerance(ToleranceEntry entry, Vector2 position) : this(entry, new Vector3(position.X, position.Y, 0.0)) { }

        public Tolerance(ToleranceEntry entry, Vector3 position) : base(EntityType.Tolerance, "TOLERANCE")
        {
            Entry1 = entry;
            Position = position;
            // The style has to be set first because Height is taken from its TextHeight.
            style = DimensionStyle.Default;
            Height = style.TextHeight;
        }

        public ToleranceEntry Entry1 { get; set; }

        public ToleranceEntry Entry2 { get; set; }

        /// <summary>Text height of the frame (the style's TextHeight by default).</summary>
        public double Height { get; set; }

        public bool ShowProjectedToleranceZoneSymbol { get; set; }

        public string ProjectedToleranceZoneValue { get { return projectedValue; } set { projectedValue = value ?? string.Empty; } }

        /// <summary>Datum identifier label (e.g. "A"); empty when none.</summary>
        public string DatumIdentifier { get { return datumIdentifier; } set { datumIdentifier = value ?? string.Empty; } }

        public DimensionStyle Style { get { return style; } set { style = value ?? DimensionStyle.Default; } }

        public Vector3 Position { get; set; }

        /// <summary>Rotation in degrees (stored in DXF as the X-axis direction, code 11).</summary>
        public double Rotation { get; set; }

        /// <summary>Box of the drawn frame (stored by the control; estimated until then).</summary>
        public Vector3 MinExtension
        {
            // The estimate is planar, so the corner takes Position.Z.
            get { if (minExtension.HasValue) return minExtension.Value; Vector2 min, max; Estimate(out min, out max); return new Vector3(min.X, min.Y, Position.Z); }
            set { minExtension = value; }
        }

        public Vector3 MaxExtension
        {
            get { if (maxExtension.HasValue) return maxExtension.Value; Vector2 min, max; Estimate(out min, out max); return new Vector3(max.X, max.Y, Position.Z); }
            set { maxExtension = value; }
        }

        private void Estimate(out Vector2 min, out Vector2 max)
        {
            // Rows are 2h tall below the position; each filled cell is about (characters + 1) h wide.
            double h = Height > 0 ? Height : style.TextHeight;
            // Splits on the same "^J" row separator that ToStringRepresentation joins with, giving
            // one row per entry or label.
            string[] lines = ToStringRepresentation().Split(new[] { "^J" }, StringSplitOptions.None);
            double width = 0;
            foreach (string line in lines)
            {
                double w = 0;
                foreach (string cell in line.Split(new[] { "%%v" }, StringSplitOptions.None))
                {
                    string plain = MText.StripFormatting(cell);
                    // Empty cells add no width. At h=2.5, cells of 1, 4 and 1 characters give
                    // (2+5+2)*2.5 = 22.5.
                    if (plain.Length > 0) w += (plain.Length + 1) * h;
                }
                width = Math.Max(width, w);
            }
            // The box runs from h above Position down to -(2n-1)h for n rows: two rows span -3h to
            // h.
            AnnotationMath.Box(Position.ToVector2(), Rotation * MathHelper.DegToRad, 0, width, -2 * h * lines.Length + h, h, out min, out max);
        }

        /// <summary>
        /// Indexed by the numeric value of ToleranceGeometricSymbol, with "" for None; order must
        /// follow the enum.
        /// </summary>
        private static readonly string[] symbolChars = { "", "j", "r", "i", "f", "b", "a", "g", "c", "e", "u", "d", "k", "h", "t" };
        /// <summary>
        /// Indexed by ToleranceMaterialCondition the same way; index 0 is None and is never
        /// written.
        /// </summary>
        private static readonly string[] materialChars = { "", "m", "l", "s" };

        /// <summary>
        /// Wraps a glyph letter in a gdt font switch; Cell undoes exactly this form.
        /// </summary>
        private static string Gdt(string c) { return "{\\Fgdt;" + c + "}"; }

        private static string ValueToString(ToleranceValue v)
        {
            if (v == null) return string.Empty;
            StringBuilder sb = new StringBuilder();
            if (v.ShowDiameterSymbol) sb.Append(Gdt("n"));
            sb.Append(v.Value);
            // The enum value is used directly as an index, so it must be within the table.
            if (v.MaterialCondition != ToleranceMaterialCondition.None) sb.Append(Gdt(materialChars[(int)v.MaterialCondition]));
            return sb.ToString();
        }

        private static string DatumToString(DatumReferenceValue d)
        {
            if (d == null) return string.Empty;
            return d.MaterialCondition == ToleranceMaterialCondition.None ? d.Value : d.Value + Gdt(materialChars[(int)d.MaterialCondition]);
        }

        private static string EntryToString(ToleranceEntry e)
        {
            // A row always has six cells and five "%%v" separators, even when empty, so ParseEntry
            // can read each slot by position.
            string symbol = e.GeometricSymbol == ToleranceGeometricSymbol.None ? string.Empty : Gdt(symbolChars[(int)e.GeometricSymbol]);
            return symbol + "%%v" + ValueToString(e.Tolerance1) + "%%v" + ValueToString(e.Tolerance2) + "%%v" +
                   DatumToString(e.Datum1) + "%%v" + DatumToString(e.Datum2) + "%%v" + DatumToString(e.Datum3);
        }

        /// <summary>The DXF code 1 string: rows separated by ^J, cells by %%v, GD&amp;T glyphs as {\Fgdt;c}.</summary>
        internal string ToStringRepresentation()
        {
            List<string> lines = new List<string>();
            if (Entry1 != null) lines.Add(EntryToString(Entry1));
            if (Entry2 != null) lines.Add(EntryToString(Entry2));
            // The projected-zone row is written when it has a value, the symbol, or both.
            if (!string.IsNullOrEmpty(projectedValue) || ShowProjectedToleranceZoneSymbol)
                lines.Add(projectedValue + (ShowProjectedToleranceZoneSymbol ? Gdt("p") : string.Empty));
            if (!string.IsNullOrEmpty(datumIdentifier)) lines.Add(datumIdentifier);
            // With no entries and no labels the result is an empty string.
            return string.Join("^J", lines);
        }

        private static string Cell(string cell, out string glyphs)
        {
            // Splits a cell into its plain text and the gdt glyph letters it carries.
            StringBuilder text = new StringBuilder(), g = new StringBuilder();
            int i = 0;
            while (i < cell.Length)
            {
                // The font switch is found regardless of case, matching the lower-casing of the
                // glyphs below.
                int start = cell.IndexOf("{\\Fgdt;", i, StringComparison.OrdinalIgnoreCase);
                if (start < 0) { text.Append(cell.Substring(i)); break; }
                text.Append(cell.Substring(i, start - i));
                int end = cell.IndexOf('}', start);
                // An unterminated switch runs to the end of the cell.
                if (end < 0) end = cell.Length - 1;
                // 7 is the length of "{\Fgdt;"; Math.Max keeps the length from going negative.
                g.Append(cell.Substring(start + 7, Math.Max(0, end - start - 7)));
                i = end + 1;
            }
            // Lower-cased so the letters compare against the lower-case tables.
            glyphs = g.ToString().ToLowerInvariant();
            return text.ToString();
        }

        private static ToleranceMaterialCondition Material(string glyphs)
        {
            // Starts at 1 because the None entry is "" and Contains("") is always true; the first
            // table match wins.
            for (int i = 1; i < materialChars.Length; i++)
                if (glyphs.Contains(materialChars[i])) return (ToleranceMaterialCondition)i;
            return ToleranceMaterialCondition.None;
        }

        private static ToleranceEntry ParseEntry(string line)
        {
            string[] cells = line.Split(new[] { "%%v" }, StringSplitOptions.None);
            ToleranceEntry entry = new ToleranceEntry();
            string g;
            Cell(cells[0], out g);
            // Only the first glyph letter of the first cell is read; an unknown letter gives -1
            // and becomes None.
            int sym = Array.IndexOf(symbolChars, g.Length > 0 ? g.Substring(0, 1) : "");
            entry.GeometricSymbol = sym > 0 ? (ToleranceGeometricSymbol)sym : ToleranceGeometricSymbol.None;
            // Cells 1-2 are tolerances and 3-5 datums; anything after the sixth cell is ignored.
            for (int k = 1; k < cells.Length && k <= 5; k++)
            {
                string text = Cell(cells[k], out g).Trim();
                // A cell with neither text nor glyphs leaves its slot null, as EntryToString
                // writes null slots.
                if (text.Length == 0 && g.Length == 0) continue;
                if (k <= 2)
                {
                    // The diameter glyph is read as its own flag and taken out before the material
                    // lookup.
                    ToleranceValue v = new ToleranceValue(g.Contains("n"), text, Material(g.Replace("n", "")));
                    if (k == 1) entry.Tolerance1 = v; else entry.Tolerance2 = v;
                }
                else
                {
                    DatumReferenceValue d = new DatumReferenceValue(text, Material(g));
                    if (k == 3) entry.Datum1 = d; else if (k == 4) entry.Datum2 = d; else entry.Datum3 = d;
                }
            }
            return entry;
        }

        /// <summary>Fills the entries, projected zone and datum identifier from a DXF code 1 string.</summary>
        internal void ParseStringRepresentation(string representation)
        {
            // Everything is reset first, so nothing from an earlier state survives a partial
            // string.
            Entry1 = Entry2 = null;
            projectedValue = datumIdentifier = string.Empty;
            ShowProjectedToleranceZoneSymbol = false;
            if (string.IsNullOrEmpty(representation)) return;
            foreach (string line in representation.Split(new[] { "^J" }, StringSplitOptions.None))
            {
                // Separators are matched in either case and then made lower case, since ParseEntry
                // splits only on "%%v".
                if (line.Contains("%%v") || line.Contains("%%V"))
                {
                    ToleranceEntry e = ParseEntry(line.Replace("%%V", "%%v"));
                    // Only the first two rows are kept; further rows are dropped.
                    if (Entry1 == null) Entry1 = e; else if (Entry2 == null) Entry2 = e;
                }
                else
                {
                    string g;
                    string text = Cell(line, out g).Trim();
                    // A line carrying the projected glyph sets the projected zone; any other
                    // non-empty line becomes the datum identifier, the last one winning.
                    if (g.Contains("p")) { ShowProjectedToleranceZoneSymbol = true; projectedValue = text; }
                    else if (text.Length > 0) datumIdentifier = text;
                }
            }
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            Vector3 newNormal = AnnotationMath.MapNormal(transformation, Normal);
            Position = AnnotationMath.MapPoint(Position, Normal, transformation, translation, newNormal);
            double sx, sy;
            Rotation = AnnotationMath.MapRotation(Rotation, Normal, transformation, newNormal, out sx, out sy);
            // The frame has no width factor, so only the scale across the text changes its height.
            if (sy > 1e-12) Height *= sy;
            Normal = newNormal;
            minExtension = maxExtension = null;
        }

        public override object Clone()
        {
            // Entries are cloned deeply, while the dimension style is shared by reference.
            Tolerance entity = new Tolerance((ToleranceEntry)Entry1?.Clone(), Position)
            {
                Entry2 = (ToleranceEntry)Entry2?.Clone(),
                Height = this.Height,
                ShowProjectedToleranceZoneSymbol = this.ShowProjectedToleranceZoneSymbol,
                ProjectedToleranceZoneValue = this.projectedValue,
                DatumIdentifier = this.datumIdentifier,
                Style = this.style,
                Rotation = this.Rotation
            };
            EntityGeometry.CopyCommon(this, entity, true);
            return entity;
        }
    }
}
