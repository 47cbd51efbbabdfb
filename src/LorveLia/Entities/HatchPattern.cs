/*
 * Holds a hatch fill pattern as families of parallel lines in pattern-local units, plus its angle,
 * scale, origin, style and fill. Patterns are built from the embedded standard text through
 * Predefined, which parses it once into a static list and hands out clones, or from .pat files
 * through FromFile; both paths feed Parse and ParseLine. ToDxfLineDefinitions and
 * FromDxfLineDefinition convert between the stored lines and the DXF form using the current Angle
 * and Scale, so those must be set before lines read from a DXF are converted back.
 * HatchPatternLineDefinition carries one line family with its dash list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace LorveLia.Entities
{
    /// <summary>Hatch pattern type (DXF code 76).</summary>
    public enum HatchType
    {
        UserDefined = 0,
        Predefined = 1,
        Custom = 2
    }

    /// <summary>Hatch style (DXF code 75).</summary>
    public enum HatchStyle
    {
        Normal = 0,
        Outer = 1,
        Ignore = 2
    }

    /// <summary>Solid fill flag (DXF code 70).</summary>
    public enum HatchFillType
    {
        PatternFill = 0,
        SolidFill = 1
    }

    /// <summary>
    /// Hatch pattern. LineDefinitions hold the pattern lines as a .pat file gives them (angle in
    /// degrees, origin, offset to the next line in the line's own axes, dashes), before the pattern
    /// Angle (degrees) and Scale are applied.
    /// </summary>
    public partial class HatchPattern : ICloneable
    {
        /// <summary>
        /// Exposed directly through LineDefinitions, so callers edit this list in place; Clone and
        /// CopyTo deep-copy each entry.
        /// </summary>
        private readonly List<HatchPatternLineDefinition> lineDefinitions = new List<HatchPatternLineDefinition>();
        private string name;
        private double scale = 1.0;
        private double angle;

        /// <summary>
        /// Creates a pattern with no line definitions and an empty description.
        /// </summary>
        public HatchPattern(string name) : this(name, null, string.Empty) { }

        public HatchPattern(string name, string description) : this(name, null, description) { }

        public HatchPattern(string name, IEnumerable<HatchPatternLineDefinition> lineDefinitions, string description)
        {
            // A null or empty name is stored as an empty string.
            this.name = string.IsNullOrEmpty(name) ? string.Empty : name;
            Description = description ?? string.Empty;
            Style = HatchStyle.Normal;
            // The fill follows the name: "SOLID" in any letter case gives SolidFill, and every
            // other name gives PatternFill.
            Fill = string.Equals(this.name, "SOLID", StringComparison.OrdinalIgnoreCase) ? HatchFillType.SolidFill : HatchFillType.PatternFill;
            Type = HatchType.UserDefined;
            Origin = Vector2.Zero;
            if (lineDefinitions != null) this.lineDefinitions.AddRange(lineDefinitions);
        }

        public string Name
        {
            get { return name; }
            internal set
            {
                name = value ?? string.Empty;
                // Setting the name to "SOLID" switches the fill to SolidFill, but any other name
                // leaves the current fill unchanged.
                if (string.Equals(name, "SOLID", StringComparison.OrdinalIgnoreCase)) Fill = HatchFillType.SolidFill;
            }
        }

        public string Description { get; set; }
        public HatchStyle Style { get; set; }
        public HatchFillType Fill { get; set; }
        public HatchType Type { get; set; }

        /// <summary>Pattern origin in the hatch's object coordinate system.</summary>
        public Vector2 Origin { get; set; }

        /// <summary>Rotation of the pattern in degrees.</summary>
        public double Angle
        {
            get { return angle; }
            // The value is stored after MathHelper.NormalizeAngle, so a read may not return
            // exactly what was written.
            set { angle = MathHelper.NormalizeAngle(value); }
        }

        /// <summary>Scale (or spacing of a user defined pattern); must be positive.</summary>
        public double Scale
        {
            get { return scale; }
            // Zero, negative and NaN values fail the test and are ignored, so the scale stays
            // positive from its initial 1.0.
            set { if (value > 0) scale = value; }
        }

        /// <summary>User defined patterns: crossed lines (DXF code 77).</summary>
        public bool IsDouble { get; set; }

        public List<HatchPatternLineDefinition> LineDefinitions { get { return lineDefinitions; } }

        #region predefined patterns

        /// <summary>
        /// Each access returns a fresh clone, so changing the result never alters the cached
        /// standard pattern.
        /// </summary>
        public static HatchPattern Solid { get { return Predefined("SOLID"); } }
        public static HatchPattern Line { get { return Predefined("LINE"); } }
        public static HatchPattern Net { get { return Predefined("NET"); } }
        public static HatchPattern Dots { get { return Predefined("DOTS"); } }

        // Standard patterns in the .pat format (angle, x, y, delta-x, delta-y [, dashes]).
        private const string BuiltIn = @"
*SOLID, Solid fill
*LINE, Parallel horizontal lines
0, 0,0, 0,.125
*NET, Horizontal / vertical grid
0, 0,0, 0,.125
90, 0,0, 0,.125
*NET3, Network pattern 0-60-120
0, 0,0, 0,.125
60, 0,0, 0,.125
120, 0,0, 0,.125
*DOTS, A series of dots
0, 0,0, .03125,.0625, 0,-.0625
*DASH, Dashed lines
0, 0,0, .125,.125, .125,-.125
*SQUARE, Small aligned squares
0, 0,0, 0,.125, .125,-.125
90, 0,0, 0,.125, .125,-.125
*CROSS, A series of crosses
0, 0,0, .25,.25, .125,-.375
90, .0625,-.0625, .25,.25, .125,-.375
*ANGLE, Angle steel
0, 0,0, 0,.275, .2,-.075
90, 0,0, 0,.275, .2,-.075
*BRICK, Brick or masonry-type surface
0, 0,0, 0,.25
90, 0,0, 0,.5, .25,-.25
90, .25,0, 0,.5, -.25,.25
*ZIGZAG, Staircase effect
0, 0,0, .125,.125, .125,-.125
90, .125,0, .125,.125, .125,-.125
*HONEY, Honeycomb pattern
0, 0,0, .1875,.108253175, .125,-.25
120, 0,0, .1875,.108253175, .125,-.25
60, .125,0, .1875,.108253175, .125,-.25
*ANSI31, ANSI Iron, Brick, Stone masonry
45, 0,0, 0,.125
*ANSI32, ANSI Steel
45, 0,0, 0,.375
45, .176776695,0, 0,.375
*ANSI33, ANSI Bronze, Brass, Copper
45, 0,0, 0,.25
45, .176776695,0, 0,.25, .125,-.0625
*ANSI34, ANSI Plastic, Rubber
45, 0,0, 0,.75
45, .176776695,0, 0,.75
45, .353553391,0, 0,.75
45, .530330086,0, 0,.75
*ANSI35, ANSI Fire brick, Refractory material
45, 0,0, 0,.25
45, .176776695,0, 0,.25, .3125,-.0625,0,-.0625
*ANSI36, ANSI Marble, Slate, Glass
45, 0,0, .21875,.125, .3125,-.0625,0,-.0625
*ANSI37, ANSI Lead, Zinc, Magnesium, Sound/Heat/Elec Insulation
45, 0,0, 0,.125
135, 0,0, 0,.125
*ANSI38, ANSI Aluminum
45, 0,0, 0,.125
135, 0,0, .25,.125, .3125,-.1875
";

        /// <summary>
        /// Stays null until the first Predefined call parses the embedded text.
        /// </summary>
        private static List<HatchPattern> builtIn;

        private static HatchPattern Predefined(string name)
        {
            // The embedded patterns are tagged Predefined, unlike .pat file patterns, which are
            // tagged Custom.
            if (builtIn == null)
                using (StringReader reader = new StringReader(BuiltIn))
                    builtIn = Parse(reader, HatchType.Predefined);
            // The name match ignores case and the first match wins.
            foreach (HatchPattern p in builtIn)
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                    return (HatchPattern)p.Clone();
            // An unknown name gives null rather than an exception.
            return null;
        }

        /// <summary>A standard pattern by name (SOLID, LINE, NET, NET3, DOTS, DASH, SQUARE, CROSS, ANGLE, BRICK, ZIGZAG, HONEY, ANSI31-ANSI38), or null.</summary>
        public static HatchPattern HatchPatternFromName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Surrounding spaces are trimmed, so " ansi31 " finds ANSI31.
            return Predefined(name.Trim());
        }

        #endregion

        #region .pat files

        /// <summary>All the patterns of a .pat file (empty when the file is missing or unreadable).</summary>
        public static List<HatchPattern> FromFile(string file)
        {
            // A missing file or a null or empty path gives an empty list instead of throwing.
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return new List<HatchPattern>();
            try
            {
                // The true argument lets the reader pick the encoding from a byte order mark.
                using (StreamReader reader = new StreamReader(file, true))
                    return Parse(reader, HatchType.Custom);
            }
            catch (IOException) { return new List<HatchPattern>(); }
            catch (UnauthorizedAccessException) { return new List<HatchPattern>(); }
        }

        /// <summary>The pattern of the given name from a .pat file, or null.</summary>
        public static HatchPattern FromFile(string file, string patternName)
        {
            // The whole file is parsed on every call; the match comes from a fresh parse and is
            // returned without cloning.
            foreach (HatchPattern p in FromFile(file))
                if (string.Equals(p.Name, patternName, StringComparison.OrdinalIgnoreCase)) return p;
            return null;
        }

        private static List<HatchPattern> Parse(TextReader reader, HatchType type)
        {
            List<HatchPattern> patterns = new List<HatchPattern>();
            HatchPattern current = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // A semicolon starts a comment that runs to the end of the line.
                int comment = line.IndexOf(';');
                if (comment >= 0) line = line.Substring(0, comment);
                line = line.Trim();
                if (line.Length == 0) continue;
                // A header splits at its first comma only: "*ANSI31, ANSI Iron, Brick, Stone
                // masonry" gives the name "ANSI31" and the description "ANSI Iron, Brick, Stone
                // masonry".
                if (line[0] == '*')
                {
                    string header = line.Substring(1);
                    int comma = header.IndexOf(',');
                    string name = (comma < 0 ? header : header.Substring(0, comma)).Trim();
                    string description = comma < 0 ? string.Empty : header.Substring(comma + 1).Trim();
                    current = new HatchPattern(name, description) { Type = type };
                    patterns.Add(current);
                    continue;
                }
                // Data lines that come before any header have no pattern to join and are dropped.
                if (current == null) continue;
                HatchPatternLineDefinition def = ParseLine(line);
                // Lines that ParseLine rejects are skipped without error.
                if (def != null) current.lineDefinitions.Add(def);
            }
            return patterns;
        }

        private static HatchPatternLineDefinition ParseLine(string line)
        {
            // Example: "45, .176776695,0, 0,.25, .125,-.0625" gives angle 45, origin (.176776695,
            // 0), delta (0, .25) and dashes [.125, -.0625]. Empty parts are skipped, so stray
            // commas do no harm.
            string[] parts = line.Split(',');
            List<double> values = new List<double>();
            foreach (string part in parts)
            {
                string s = part.Trim();
                if (s.Length == 0) continue;
                double v;
                // Invariant culture keeps '.' as the decimal mark under every locale, and a single
                // non-numeric part rejects the whole line.
                if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return null;
                values.Add(v);
            }
            // Angle, origin x and y, and delta x and y are required; anything beyond them is a
            // dash.
            if (values.Count < 5) return null;
            HatchPatternLineDefinition def = new HatchPatternLineDefinition
            {
                Angle = values[0],
                Origin = new Vector2(values[1], values[2]),
                Delta = new Vector2(values[3], values[4])
            };
            for (int i = 5; i < values.Count; i++) def.DashPattern.Add(values[i]);
            return def;
        }

        #endregion

        #region DXF form of the line definitions

        /// <summary>
        /// The line definitions as DXF HATCH stores them (codes 53, 43/44, 45/46, 49): angle plus the
        /// pattern angle, base point rotated and scaled, offset rotated by the full line angle and
        /// scaled (world direction), dashes scaled.
        /// </summary>
        internal List<HatchPatternLineDefinition> ToDxfLineDefinitions()
        {
            List<HatchPatternLineDefinition> list = new List<HatchPatternLineDefinition>();
            // The base point turns only by the pattern angle, while the offset turns by the full
            // line angle, so the offset becomes a world direction. Example: a 45° line with
            // pattern angle 0, scale 2 and delta (0, .125) scales to (0, .25) and rotates to about
            // (-0.1768, 0.1768).
            double pa = angle * MathHelper.DegToRad;
            foreach (HatchPatternLineDefinition d in lineDefinitions)
            {
                double la = (d.Angle + angle) * MathHelper.DegToRad;
                HatchPatternLineDefinition x = new HatchPatternLineDefinition
                {
                    Angle = MathHelper.NormalizeAngle(d.Angle + angle),
                    Origin = Rotate(d.Origin * scale, pa),
                    Delta = Rotate(d.Delta * scale, la)
                };
                // Dashes are only scaled, so a negative gap stays negative and a 0 dot stays 0.
                foreach (double dash in d.DashPattern) x.DashPattern.Add(dash * scale);
                list.Add(x);
            }
            return list;
        }

        /// <summary>Inverse of ToDxfLineDefinitions for one line read from a DXF HATCH with this pattern's Angle and Scale.</summary>
        internal HatchPatternLineDefinition FromDxfLineDefinition(double dxfAngle, Vector2 basePoint, Vector2 offset, IEnumerable<double> dashes)
        {
            // Falls back to 1 so the divisions below cannot divide by zero.
            double s = scale > 0 ? scale : 1.0;
            HatchPatternLineDefinition d = new HatchPatternLineDefinition
            {
                Angle = MathHelper.NormalizeAngle(dxfAngle - angle),
                Origin = Rotate(basePoint, -angle * MathHelper.DegToRad) / s,
                Delta = Rotate(offset, -dxfAngle * MathHelper.DegToRad) / s
            };
            if (dashes != null) foreach (double dash in dashes) d.DashPattern.Add(dash / s);
            return d;
        }

        /// <summary>
        /// Rotates counterclockwise by a radians.
        /// </summary>
        private static Vector2 Rotate(Vector2 v, double a)
        {
            double c = Math.Cos(a), s = Math.Sin(a);
            return new Vector2(v.X * c - v.Y * s, v.X * s + v.Y * c);
        }

        #endregion

        /// <summary>Turns and scales the pattern as a transformation of its hatch does.</summary>
        internal void TransformBy(OcsPlaneMap map)
        {
            Origin = map.Apply(Origin);
            // Adds the map's rotation in degrees, passing through the Angle setter's
            // normalization.
            Angle = angle + map.Rotation * MathHelper.RadToDeg;
            double s = map.Scale;
            // The scale is multiplied only when the map's scale is positive, which keeps the
            // pattern scale positive.
            if (s > 0) scale *= s;
        }

        protected void CopyTo(HatchPattern copy)
        {
            // Fields are written directly, so the Name, Angle and Scale setters and their side
            // effects are bypassed.
            copy.name = name;
            copy.Description = Description;
            copy.Style = Style;
            copy.Fill = Fill;
            copy.Type = Type;
            copy.Origin = Origin;
            copy.angle = angle;
            copy.scale = scale;
            copy.IsDouble = IsDouble;
            // Each line definition is cloned, so the copy and the source do not share dash lists.
            foreach (HatchPatternLineDefinition d in lineDefinitions) copy.lineDefinitions.Add((HatchPatternLineDefinition)d.Clone());
        }

        public virtual object Clone()
        {
            // The constructor derives Fill from the name, but CopyTo then overwrites it with the
            // source's Fill.
            HatchPattern copy = new HatchPattern(name);
            CopyTo(copy);
            return copy;
        }

        public override string ToString() { return name; }
    }

    /// <summary>One family of parallel pattern lines: angle (degrees), origin, offset between lines (along, across) and dash lengths (negative = gap, 0 = dot).</summary>
    public partial class HatchPatternLineDefinition : ICloneable
    {
        /// <summary>
        /// Exposed live through DashPattern: negative entries are gaps, 0 is a dot and positive
        /// entries are dashes.
        /// </summary>
        private readonly List<double> dashPattern = new List<double>();

        public HatchPatternLineDefinition()
        {
            Angle = 0.0;
            Origin = Vector2.Zero;
            Delta = Vector2.Zero;
        }

        public double Angle { get; set; }
        public Vector2 Origin { get; set; }
        public Vector2 Delta { get; set; }
        public List<double> DashPattern { get { return dashPattern; } }

        public object Clone()
        {
            HatchPatternLineDefinition copy = new HatchPatternLineDefinition { Angle = Angle, Origin = Origin, Delta = Delta };
            // The dash values are copied into the clone's own list, so later edits to either list
            // stay separate.
            copy.dashPattern.AddRange(dashPattern);
            return copy;
        }
    }
}
