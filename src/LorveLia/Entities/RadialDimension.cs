using System;
using System.Collections.Generic;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>Radius of a circle or arc. DXF: 10 center, 15 the point on the curve; the text sits at Offset from the center.</summary>
    public partial class RadialDimension : Dimension
    {
        public RadialDimension() : this(Vector2.Zero, Vector2.UnitX, 0.5, DimensionStyle.Default) { }

        /// <summary>rotation: direction of the dimension line in degrees; offset: distance from the center to the text.</summary>
        public RadialDimension(Circle circle, double rotation, double offset)
            : this(circle.Center.ToVector2(), AnnotationMath.Polar(circle.Center.ToVector2(), circle.Radius, rotation * MathHelper.DegToRad), offset, DimensionStyle.Default)
        {
            Normal = circle.Normal;
            Elevation = circle.Center.Z;
        }

        public RadialDimension(Arc arc, double rotation, double offset)
            : this(arc.Center.ToVector2(), AnnotationMath.Polar(arc.Center.ToVector2(), arc.Radius, rotation * MathHelper.DegToRad), offset, DimensionStyle.Default)
        {
            Normal = arc.Normal;
            Elevation = arc.Center.Z;
        }

        public RadialDimension(Vector2 centerPoint, Vector2 referencePoint, double offset)
            : this(centerPoint, referencePoint, offset, DimensionStyle.Default) { }

        public RadialDimension(Vector2 centerPoint, Vector2 referencePoint, double offset, DimensionStyle style)
            : base(DimensionType.Radius)
        {
            CenterPoint = centerPoint;
            ReferencePoint = referencePoint;
            Offset = offset;
            Style = style;
        }

        public Vector2 CenterPoint { get; set; }

        /// <summary>Point on the circle where the dimension line ends.</summary>
        public Vector2 ReferencePoint { get; set; }

        /// <summary>Distance from the center to the text (inside the circle when smaller than the radius).</summary>
        public double Offset { get; set; }

        /// <summary>Direction of the dimension line in degrees.</summary>
        public double Rotation
        {
            get { return Vector2.Angle(CenterPoint, ReferencePoint) * MathHelper.RadToDeg; }
            set { ReferencePoint = AnnotationMath.Polar(CenterPoint, Vector2.Distance(CenterPoint, ReferencePoint), value * MathHelper.DegToRad); }
        }

        public override double Measurement { get { return Vector2.Distance(CenterPoint, ReferencePoint); } }

        /// <summary>DXF 10: the center.</summary>
        public override Vector3 DefinitionPoint
        {
            get { return new Vector3(CenterPoint.X, CenterPoint.Y, Elevation); }
            set { CenterPoint = value.ToVector2(); }
        }

        protected override void Build(List<EntityObject> entities)
        {
            double r = Measurement;
            AddRadialPicture(entities, CenterPoint, ReferencePoint, CenterPoint, Offset > 0 ? Offset : r / 2, LengthText(r, "R"), false);
        }

        protected override void TransformPoints(Func<Vector2, Vector2> point, Func<Vector2, Vector2> vector)
        {
            Vector2 c = point(CenterPoint), p = point(ReferencePoint);
            double r = Vector2.Distance(CenterPoint, ReferencePoint);
            if (r > 1e-12) Offset *= Vector2.Distance(c, p) / r;
            CenterPoint = c;
            ReferencePoint = p;
        }

        public override object Clone()
        {
            return CopyBase(new RadialDimension(CenterPoint, ReferencePoint, Offset, Style));
        }
    }
}
