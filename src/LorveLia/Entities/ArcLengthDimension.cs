using System;
using System.Collections.Generic;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>Length of an arc, shown on a concentric dimension arc (ARC_DIMENSION).
    /// DXF: 15 center, 13/14 the arc ends, 10 a point on the dimension arc.</summary>
    public partial class ArcLengthDimension : Dimension
    {
        public ArcLengthDimension() : this(Vector2.Zero, 1.0, 0.0, 90.0, 1.5, DimensionStyle.Default) { }

        /// <summary>Dimensions an arc; offset is the radius of the dimension arc.</summary>
        public ArcLengthDimension(Arc arc, double offset)
            : this(arc.Center.ToVector2(), arc.Radius, arc.StartAngle, arc.EndAngle, offset, DimensionStyle.Default)
        {
            Normal = arc.Normal;
            Elevation = arc.Center.Z;
        }

        public ArcLengthDimension(Vector2 center, double radius, double startAngle, double endAngle, double offset)
            : this(center, radius, startAngle, endAngle, offset, DimensionStyle.Default) { }

        public ArcLengthDimension(Vector2 center, double radius, double startAngle, double endAngle, double offset, DimensionStyle style)
            : base(DimensionType.ArcLength)
        {
            CenterPoint = center;
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
            Offset = offset;
            Style = style;
        }

        public Vector2 CenterPoint { get; set; }

        public double Radius { get; set; }

        /// <summary>Start angle of the measured arc in degrees.</summary>
        public double StartAngle { get; set; }

        /// <summary>End angle of the measured arc in degrees (counter-clockwise from the start).</summary>
        public double EndAngle { get; set; }

        /// <summary>Radius of the dimension arc.</summary>
        public double Offset { get; set; }

        /// <summary>DXF 13: start of the measured arc.</summary>
        public Vector2 StartPoint { get { return AnnotationMath.Polar(CenterPoint, Radius, StartAngle * MathHelper.DegToRad); } }

        /// <summary>DXF 14: end of the measured arc.</summary>
        public Vector2 EndPoint { get { return AnnotationMath.Polar(CenterPoint, Radius, EndAngle * MathHelper.DegToRad); } }

        private double Sweep { get { return AnnotationMath.NormalizeRadians((EndAngle - StartAngle) * MathHelper.DegToRad); } }

        public override double Measurement { get { return Math.Abs(Radius) * Sweep; } }

        /// <summary>DXF 10: the middle of the dimension arc; setting it (after center and angles) sets Offset.</summary>
        public override Vector3 DefinitionPoint
        {
            get { Vector2 p = AnnotationMath.Polar(CenterPoint, Math.Abs(Offset), StartAngle * MathHelper.DegToRad + Sweep / 2); return new Vector3(p.X, p.Y, Elevation); }
            set { Offset = Vector2.Distance(CenterPoint, value.ToVector2()); }
        }

        protected override void Build(List<EntityObject> entities)
        {
            double a = StartAngle * MathHelper.DegToRad, s = Sweep, r = Math.Abs(Offset), rr = Math.Abs(Radius);
            AddRadialExtLine(entities, CenterPoint, a, rr, rr, r, 1);
            AddRadialExtLine(entities, CenterPoint, a + s, rr, rr, r, 2);
            AddAngularPicture(entities, CenterPoint, r, a, s, LengthText(Measurement, "\\U+2312"));
        }

        protected override void TransformPoints(Func<Vector2, Vector2> point, Func<Vector2, Vector2> vector)
        {
            Vector3 def = DefinitionPoint;
            bool mirrored = Vector2.CrossProduct(vector(Vector2.UnitX), vector(Vector2.UnitY)) < 0;
            Vector2 c = point(CenterPoint), s = point(StartPoint), e = point(EndPoint);
            CenterPoint = c;
            Radius = Vector2.Distance(c, s);
            double sa = Vector2.Angle(c, s) * MathHelper.RadToDeg, ea = Vector2.Angle(c, e) * MathHelper.RadToDeg;
            StartAngle = mirrored ? ea : sa;
            EndAngle = mirrored ? sa : ea;
            DefinitionPoint = point(def.ToVector2()).ToVector3();
        }

        public override object Clone()
        {
            return CopyBase(new ArcLengthDimension(CenterPoint, Radius, StartAngle, EndAngle, Offset, Style));
        }
    }
}
