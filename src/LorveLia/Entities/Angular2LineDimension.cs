using System;
using System.Collections.Generic;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>Angle between two lines, measured between the rays from their intersection toward their far ends
    /// (the smaller of the two angles). DXF: 13/14 first line, 15/10 second line, 16 a point on the dimension arc.</summary>
    public partial class Angular2LineDimension : Dimension
    {
        /// <summary>
        /// The default measures the X and Y axes from the origin, which is 90 degrees.
        /// </summary>
        public Angular2LineDimension() : this(Vector2.Zero, Vector2.UnitX, Vector2.Zero, Vector2.UnitY, 1.0, DimensionStyle.Default) { }

        public Angular2LineDimension(Line firstLine, Line secondLine, double offset)
            : this(firstLine.StartPoint.ToVector2(), firstLine.EndPoint.ToVector2(), secondLine.StartPoint.ToVector2(), secondLine.EndPoint.ToVector2(), offset, DimensionStyle.Default)
        {
            // The normal comes from the first line only, and ToVector2 drops Z from all four
            // points.
            Normal = firstLine.Normal;
        }

        public Angular2LineDimension(Vector2 startFirstLine, Vector2 endFirstLine, Vector2 startSecondLine, Vector2 endSecondLine, double offset)
            : this(startFirstLine, endFirstLine, startSecondLine, endSecondLine, offset, DimensionStyle.Default) { }

        public Angular2LineDimension(Vector2 startFirstLine, Vector2 endFirstLine, Vector2 startSecondLine, Vector2 endSecondLine, double offset, DimensionStyle style)
            : base(DimensionType.Angular)
        {
            StartFirstLine = startFirstLine;
            EndFirstLine = endFirstLine;
            StartSecondLine = startSecondLine;
            EndSecondLine = endSecondLine;
            Offset = offset;
            Style = style;
        }

        public Vector2 StartFirstLine { get; set; }
        public Vector2 EndFirstLine { get; set; }
        public Vector2 StartSecondLine { get; set; }
        public Vector2 EndSecondLine { get; set; }

        /// <summary>Radius of the dimension arc about the intersection of the lines.</summary>
        public double Offset { get; set; }

        /// <summary>Intersection of the two lines (NaN when they are parallel).</summary>
        public Vector2 CenterPoint
        {
            get
            {
                Vector2 c; double a, s; bool first;
                return Geometry(out c, out a, out s, out first) ? c : Vector2.NaN;
            }
        }

        /// <summary>DXF 10: the end of the second line.</summary>
        public override Vector3 DefinitionPoint
        {
            get { return new Vector3(EndSecondLine.X, EndSecondLine.Y, Elevation); }
            set { EndSecondLine = value.ToVector2(); }
        }

        /// <summary>DXF 16: a point on the dimension arc (its middle); setting it (after the lines) sets Offset.</summary>
        public Vector2 ArcDefinitionPoint
        {
            get
            {
                Vector2 c; double a, s; bool first;
                if (!Geometry(out c, out a, out s, out first)) return EndSecondLine;
                // The point sits at |Offset| on the bisector of the measured angle. For parallel
                // lines the end of the second line is used instead.
                return AnnotationMath.Polar(c, Math.Abs(Offset), a + s / 2);
            }
            set
            {
                Vector2 c = CenterPoint;
                // For parallel lines Offset is left unchanged. Set the lines first, because the
                // center comes from them.
                if (!c.IsNaN) Offset = Vector2.Distance(c, value);
            }
        }

        public override double Measurement
        {
            get
            {
                Vector2 c; double a, s; bool first;
                return Geometry(out c, out a, out s, out first) ? s * MathHelper.RadToDeg : 0.0;
            }
        }

        /// <summary>
        /// On a tie the first point is picked.
        /// </summary>
        private static Vector2 Far(Vector2 c, Vector2 p, Vector2 q) { return Vector2.Distance(c, p) >= Vector2.Distance(c, q) ? p : q; }

        /// <summary>Intersection, start angle and ccw sweep (radians) of the measured angle; firstStarts tells which line's ray it starts on.</summary>
        private bool Geometry(out Vector2 center, out double start, out double sweep, out bool firstStarts)
        {
            center = Vector2.NaN; start = sweep = 0; firstStarts = true;
            Vector2 d1 = EndFirstLine - StartFirstLine, d2 = EndSecondLine - StartSecondLine;
            double cross = Vector2.CrossProduct(d1, d2);
            // Lines count as parallel when the sine of the angle between them is at most 1e-12. A
            // line of zero length also fails this test.
            if (Math.Abs(cross) <= 1e-12 * d1.Modulus() * d2.Modulus() || d1.Modulus() < 1e-12 || d2.Modulus() < 1e-12) return false;
            // center = P1 + d1 ((P2 - P1) x d2) / (d1 x d2). For lines (0,0)-(1,0) and
            // (2,-1)-(2,1) this gives 4 / 2 = 2, so the center is (2,0).
            center = StartFirstLine + d1 * (Vector2.CrossProduct(StartSecondLine - StartFirstLine, d2) / cross);
            double a1 = Vector2.Angle(Far(center, StartFirstLine, EndFirstLine) - center);
            double a2 = Vector2.Angle(Far(center, StartSecondLine, EndSecondLine) - center);
            sweep = AnnotationMath.NormalizeRadians(a2 - a1);
            start = a1;
            // The smaller angle is kept. Rays at 0 and 270 degrees give a start of 270 and a sweep
            // of 90, beginning on the second line's ray.
            if (sweep > Math.PI) { start = a2; sweep = MathHelper.TwoPI - sweep; firstStarts = false; }
            return true;
        }

        /// <summary>
        /// The two endpoints are projected onto the ray, giving the span the extension line has to
        /// reach along it.
        /// </summary>
        private static void Range(Vector2 c, double angle, Vector2 p, Vector2 q, out double tmin, out double tmax)
        {
            Vector2 u = new Vector2(Math.Cos(angle), Math.Sin(angle));
            double tp = Vector2.DotProduct(p - c, u), tq = Vector2.DotProduct(q - c, u);
            tmin = Math.Min(tp, tq);
            tmax = Math.Max(tp, tq);
        }

        protected override void Build(List<EntityObject> entities)
        {
            Vector2 c; double a, s; bool first;
            if (!Geometry(out c, out a, out s, out first)) return;
            double r = Math.Abs(Offset), tmin, tmax;
            Range(c, a, first ? StartFirstLine : StartSecondLine, first ? EndFirstLine : EndSecondLine, out tmin, out tmax);
            AddRadialExtLine(entities, c, a, tmin, tmax, r, 1);
            Range(c, a + s, first ? StartSecondLine : StartFirstLine, first ? EndSecondLine : EndFirstLine, out tmin, out tmax);
            AddRadialExtLine(entities, c, a + s, tmin, tmax, r, 2);
            AddAngularPicture(entities, c, r, a, s, AngleText(s * MathHelper.RadToDeg));
        }

        protected override void TransformPoints(Func<Vector2, Vector2> point, Func<Vector2, Vector2> vector)
        {
            // The arc point is read before the lines move, because it depends on the old
            // intersection. It is set afterwards so that Offset is measured from the new center.
            Vector2 arc = ArcDefinitionPoint;
            StartFirstLine = point(StartFirstLine);
            EndFirstLine = point(EndFirstLine);
            StartSecondLine = point(StartSecondLine);
            EndSecondLine = point(EndSecondLine);
            ArcDefinitionPoint = point(arc);
        }

        public override object Clone()
        {
            return CopyBase(new Angular2LineDimension(StartFirstLine, EndFirstLine, StartSecondLine, EndSecondLine, Offset, Style));
        }
    }
}
