using System;
using System.Collections.Generic;
using LorveLia.Blocks;

namespace LorveLia.Entities
{
    /// <summary>The standard arrowhead blocks, drawn for a unit arrow size with the tip at the origin pointing along +X
    /// (the body lies toward -X). Each property returns a new block named as CAD programs name it.</summary>
    public static class DimensionArrowhead
    {
        private static Block Make(string name, params EntityObject[] entities)
        {
            Block block = new Block(name);
            foreach (EntityObject e in entities)
            {
                // ByBlock lets each entity take the colour of the dimension that inserts the
                // block.
                e.Color = AciColor.ByBlock;
                block.Entities.Add(e);
            }
            return block;
        }

        private static Line L(double x1, double y1, double x2, double y2) { return new Line(new Vector2(x1, y1), new Vector2(x2, y2)); }

        /// <summary>
        /// SOLID corners go in zig-zag order: the third lies beside the first and the fourth beside
        /// the second. BoxFilled therefore lists its square as bottom-left, bottom-right, top-left,
        /// top-right, and a triangle repeats the third corner as the fourth.
        /// </summary>
        private static Solid S(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
        {
            return new Solid(new Vector3(x1, y1, 0), new Vector3(x2, y2, 0), new Vector3(x3, y3, 0), new Vector3(x4, y4, 0));
        }

        /// <summary>A disc of the given radius centred at (cx, 0): a closed wide polyline of two half circles.</summary>
        private static LwPolyline Disc(double cx, double radius)
        {
            // Two vertices half a radius either side of cx, each with bulge 1, make two half
            // circles of diameter `radius`. A width of `radius` then fills from the centre out to
            // `radius`. Example: Disc(0, 0.5) has vertices at ±0.25 and covers a disc of radius
            // 0.5.
            LwPolyline p = new LwPolyline(new List<LwPolylineVertex>
            {
                new LwPolylineVertex(cx - radius / 2, 0.0, 1.0),
                new LwPolylineVertex(cx + radius / 2, 0.0, 1.0)
            }, true);
            p.StartWidth = radius;
            p.EndWidth = radius;
            foreach (LwPolylineVertex v in p.Vertexes) { v.StartWidth = radius; v.EndWidth = radius; }
            return p;
        }

        /// <summary>
        /// Half-height of the triangular heads, so each triangle is 1 long and 1/3 wide at its
        /// base.
        /// </summary>
        private const double W = 1.0 / 6.0;

        /// <summary>Closed filled triangle (what an empty DIMBLK means).</summary>
        public static Block ClosedFilled { get { return Make("_CLOSEDFILLED", S(0, 0, -1, -W, -1, W, -1, W)); } }

        /// <summary>Closed blank triangle.</summary>
        public static Block ClosedBlank { get { return Make("_CLOSEDBLANK", L(0, 0, -1, -W), L(-1, -W, -1, W), L(-1, W, 0, 0)); } }

        /// <summary>Closed triangle with the dimension line running through it.</summary>
        public static Block Closed { get { return Make("_CLOSED", L(0, 0, -1, -W), L(-1, -W, -1, W), L(-1, W, 0, 0), L(0, 0, -1, 0)); } }

        /// <summary>
        /// The tail runs from the dot's edge at -0.5 to -1, where the dimension line meets the
        /// head.
        /// </summary>
        public static Block Dot { get { return Make("_DOT", Disc(0, 0.5), L(-0.5, 0, -1, 0)); } }

        public static Block DotSmall { get { return Make("_DOTSMALL", Disc(0, 1.0 / 16.0)); } }

        public static Block DotBlank { get { return Make("_DOTBLANK", new Circle(Vector2.Zero, 0.5), L(-0.5, 0, -1, 0)); } }

        /// <summary>Architectural tick: a thick oblique stroke.</summary>
        public static Block ArchitecturalTick
        {
            get
            {
                LwPolyline p = new LwPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(-0.5, -0.5), new LwPolylineVertex(0.5, 0.5) }, false);
                p.StartWidth = 0.15;
                p.EndWidth = 0.15;
                foreach (LwPolylineVertex v in p.Vertexes) { v.StartWidth = 0.15; v.EndWidth = 0.15; }
                return Make("_ARCHTICK", p);
            }
        }

        public static Block Oblique { get { return Make("_OBLIQUE", L(-0.5, -0.5, 0.5, 0.5)); } }

        public static Block Open { get { return Make("_OPEN", L(-1, -W, 0, 0), L(0, 0, -1, W), L(0, 0, -1, 0)); } }

        public static Block Open30
        {
            // A half-angle of 15 degrees gives the 30-degree opening; t is about 0.268.
            get { double t = Math.Tan(15 * MathHelper.DegToRad); return Make("_OPEN30", L(-1, -t, 0, 0), L(0, 0, -1, t), L(0, 0, -1, 0)); }
        }

        public static Block Open90 { get { return Make("_OPEN90", L(-0.5, -0.5, 0, 0), L(0, 0, -0.5, 0.5), L(0, 0, -1, 0)); } }

        public static Block Origin { get { return Make("_ORIGIN", new Circle(Vector2.Zero, 0.5), L(0, 0, -1, 0)); } }

        public static Block Origin2 { get { return Make("_ORIGIN2", new Circle(Vector2.Zero, 0.5), new Circle(Vector2.Zero, 0.25), L(-0.5, 0, -1, 0)); } }

        public static Block Small { get { return Make("_SMALL", new Circle(Vector2.Zero, 0.25)); } }

        public static Block BoxFilled { get { return Make("_BOXFILLED", S(-0.5, -0.5, 0.5, -0.5, -0.5, 0.5, 0.5, 0.5), L(-0.5, 0, -1, 0)); } }

        public static Block BoxBlank
        {
            get { return Make("_BOXBLANK", L(-0.5, -0.5, 0.5, -0.5), L(0.5, -0.5, 0.5, 0.5), L(0.5, 0.5, -0.5, 0.5), L(-0.5, 0.5, -0.5, -0.5), L(-0.5, 0, -1, 0)); }
        }

        public static Block DatumFilled { get { return Make("_DATUMFILLED", S(0, 0.5, -1, 0, 0, -0.5, 0, -0.5)); } }

        public static Block DatumBlank { get { return Make("_DATUMBLANK", L(0, 0.5, -1, 0), L(-1, 0, 0, -0.5), L(0, -0.5, 0, 0.5)); } }

        /// <summary>Integral sign: two quarter arcs.</summary>
        public static Block Integral
        {
            // The second arc is the first turned 180 degrees about the origin: its centre is
            // negated and both angles are 180 more.
            get { return Make("_INTEGRAL", new Arc(new Vector2(0.4449, -0.0913), 0.4512, 101.7, 180.0), new Arc(new Vector2(-0.4449, 0.0913), 0.4512, 281.7, 360.0)); }
        }

        /// <summary>No arrowhead.</summary>
        public static Block None { get { return Make("_NONE"); } }

        /// <summary>The arrowhead block with a standard name ("_OBLIQUE", "OBLIQUE", ...), or null when the name is empty or unknown.</summary>
        public static Block FromName(string name)
        {
            // An empty name gives null here, not ClosedFilled; callers apply that default
            // themselves.
            if (string.IsNullOrEmpty(name)) return null;
            // Every leading underscore is dropped and case is ignored, so "_open", "OPEN" and
            // "__Open" match alike. Each call builds a new block, and "NONE" gives an empty block
            // rather than null.
            switch (name.TrimStart('_').ToUpperInvariant())
            {
                case "CLOSEDFILLED": return ClosedFilled;
                case "CLOSEDBLANK": return ClosedBlank;
                case "CLOSED": return Closed;
                case "DOT": return Dot;
                case "DOTSMALL": return DotSmall;
                case "DOTBLANK": return DotBlank;
                case "ARCHTICK": return ArchitecturalTick;
                case "OBLIQUE": return Oblique;
                case "OPEN": return Open;
                case "OPEN30": return Open30;
                case "OPEN90": return Open90;
                case "ORIGIN": return Origin;
                case "ORIGIN2": return Origin2;
                case "SMALL": return Small;
                case "BOXFILLED": return BoxFilled;
                case "BOXBLANK": return BoxBlank;
                case "DATUMFILLED": return DatumFilled;
                case "DATUMBLANK": return DatumBlank;
                case "INTEGRAL": return Integral;
                case "NONE": return None;
                default: return null;
            }
        }
    }
}
