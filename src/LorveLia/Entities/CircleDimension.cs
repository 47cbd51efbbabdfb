using System;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>The radial and diametric dimensions: a center, a point on the circle and the text at Offset from the center.</summary>
    public abstract partial class CircleDimension : Dimension
    {
        protected CircleDimension(DimensionType type, Vector2 centerPoint, Vector2 referencePoint, double offset, DimensionStyle style)
            : base(type)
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

        protected override void TransformPoints(Func<Vector2, Vector2> point, Func<Vector2, Vector2> vector)
        {
            Vector2 c = point(CenterPoint), p = point(ReferencePoint);
            double r = Vector2.Distance(CenterPoint, ReferencePoint);
            if (r > 1e-12) Offset *= Vector2.Distance(c, p) / r;
            CenterPoint = c;
            ReferencePoint = p;
        }
    }
}
