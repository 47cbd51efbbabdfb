using System;
using System.Collections.Generic;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>Angle at a vertex from a start point counter-clockwise to an end point.
    /// DXF: 15 vertex, 13 start point, 14 end point, 10 a point on the dimension arc.</summary>
    public partial class Angular3PointDimension : Dimension
    {
        public Angular3PointDimension() : this(Vector2.Zero, Vector2.UnitX, Vector2.UnitY, 1.0, DimensionStyle.Default) { }

        /// <summary>Dimensions the angle of an arc; offset is the radius of the dimension arc.</summary>
        public Angular3PointDimension(Arc arc, double offset)
            : this(arc.Center.ToVector2(),
                   AnnotationMath.Polar(arc.Center.ToVector2(), arc.Radius, arc.StartAngle * MathHelper.DegToRad),
                   AnnotationMath.Polar(arc.Center.ToVector2(), arc.Radius, arc.EndAngle * MathHelper.DegToRad),
                   offset, DimensionStyle.Default)
        {
            Normal = arc.Normal;
            Elevation = arc.Center.Z;
        }

        public Angular3PointDimension(Vector2 centerPoint, Vector2 startPoint, Vector2 endPoint, double offset)
            : this(centerPoint, startPoint, endPoint, offset, DimensionStyle.Default) { }

        public Angular3PointDimension(Vector2 centerPoint, Vector2 startPoint, Vector2 endPoint, double offset, DimensionStyle style)
            : base(DimensionType.Angular3Point)
        {
            CenterPoint = centerPoint;
            StartPoint = startPoint;
            EndPoint = endPoint;
            Offset = offset;
            Style = style;
        }

        public Vector2 CenterPoint { get; set; }
        public Vector2 StartPoint { get; set; }
        public Vector2 EndPoint { get; set; }

        /// <summary>Radius of the dimension arc.</summary>
        public double Offset { get; set; }

        private double StartAngle { get { return Vector2.Angle(CenterPoint, StartPoint); } }

        /// <summary>
        /// The sweep runs counterclockwise from start to end and, unlike the two-line dimension, is
        /// not folded to the smaller angle.
        /// </summary>
        private double Sweep { get { return AnnotationMath.NormalizeRadians(Vector2.Angle(CenterPoint, EndPoint) - StartAngle); } }

        public override double Measurement { get { return Sweep * MathHelper.RadToDeg; } }

        /// <summary>DXF 10: the middle of the dimension arc; setting it (after the three points) sets Offset.</summary>
        public override Vector3 DefinitionPoint
        {
            get { Vector2 p = AnnotationMath.Polar(CenterPoint, Math.Abs(Offset), StartAngle + Sweep / 2); return new Vector3(p.X, p.Y, Elevation); }
            // Only the distance is used; the direction of the point is ignored. The three points
            // must be set first.
            set { Offset = Vector2.Distance(CenterPoint, value.ToVector2()); }
        }

        protected override void Build(List<EntityObject> entities)
        {
            double a = StartAngle, s = Sweep, r = Math.Abs(Offset);
            double d1 = Vector2.Distance(CenterPoint, StartPoint), d2 = Vector2.Distance(CenterPoint, EndPoint);
            // The start and end of the extension line are both the point's own distance, so it
            // reaches from that point to the arc.
            AddRadialExtLine(entities, CenterPoint, a, d1, d1, r, 1);
            AddRadialExtLine(entities, CenterPoint, a + s, d2, d2, r, 2);
            AddAngularPicture(entities, CenterPoint, r, a, s, AngleText(s * MathHelper.RadToDeg));
        }

        protected override void TransformPoints(Func<Vector2, Vector2> point, Func<Vector2, Vector2> vector)
        {
            // The arc point is read before the points move, because it depends on the old center
            // and angles.
            Vector3 def = DefinitionPoint;
            // A negative cross product of the mapped X and Y axes means the map mirrors. Start and
            // end are then swapped so that the counterclockwise sweep still covers the same angle.
            bool mirrored = Vector2.CrossProduct(vector(Vector2.UnitX), vector(Vector2.UnitY)) < 0;
            CenterPoint = point(CenterPoint);
            Vector2 s = point(StartPoint), e = point(EndPoint);
            StartPoint = mirrored ? e : s;
            EndPoint = mirrored ? s : e;
            // Offset is recomputed from the mapped center, so a scale changes the arc radius.
            DefinitionPoint = point(def.ToVector2()).ToVector3();
        }

        public override object Clone()
        {
            return CopyBase(new Angular3PointDimension(CenterPoint, StartPoint, EndPoint, Offset, Style));
        }
    }
}
