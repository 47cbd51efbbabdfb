using System;
using System.Collections.Generic;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>Linear (rotated) dimension: the distance between two points measured along the Rotation direction.
    /// DXF: 13/14 reference points, 10 the dimension line end at the second extension line, 50 rotation.</summary>
    public partial class LinearDimension : Dimension
    {
        private double rotation;

        /// <summary>
        /// The default measures from the origin to (1,0) with offset and rotation both 0.
        /// </summary>
        public LinearDimension() : this(Vector2.Zero, Vector2.UnitX, 0.0, 0.0, DimensionStyle.Default) { }

        public LinearDimension(Line referenceLine, double offset, double rotation)
            : this(referenceLine.StartPoint.ToVector2(), referenceLine.EndPoint.ToVector2(), offset, rotation, DimensionStyle.Default) { }

        public LinearDimension(Vector2 firstPoint, Vector2 secondPoint, double offset, double rotation)
            : this(firstPoint, secondPoint, offset, rotation, DimensionStyle.Default) { }

        public LinearDimension(Vector2 firstPoint, Vector2 secondPoint, double offset, double rotation, DimensionStyle style)
            : base(DimensionType.Linear)
        {
            FirstReferencePoint = firstPoint;
            SecondReferencePoint = secondPoint;
            Offset = offset;
            Rotation = rotation;
            Style = style;
        }

        public Vector2 FirstReferencePoint { get; set; }

        public Vector2 SecondReferencePoint { get; set; }

        /// <summary>Signed distance from the midpoint of the reference points to the dimension line, along the perpendicular of Rotation.</summary>
        public double Offset { get; set; }

        /// <summary>Direction of the measurement in degrees.</summary>
        public double Rotation { get { return rotation; } set { rotation = AnnotationMath.NormalizeDegrees(value); } }

        private Vector2 Dir { get { double a = rotation * MathHelper.DegToRad; return new Vector2(Math.Cos(a), Math.Sin(a)); } }

        private void DimensionLine(out Vector2 dim1, out Vector2 dim2)
        {
            // The dimension line runs along Dir through the midpoint shifted by Offset along the
            // perpendicular. Each end is its reference point moved along that perpendicular onto
            // this line.
            Vector2 n = Vector2.Perpendicular(Dir);
            Vector2 basePoint = Vector2.MidPoint(FirstReferencePoint, SecondReferencePoint) + n * Offset;
            dim1 = FirstReferencePoint + n * Vector2.DotProduct(basePoint - FirstReferencePoint, n);
            dim2 = SecondReferencePoint + n * Vector2.DotProduct(basePoint - SecondReferencePoint, n);
        }

        public override double Measurement
        {
            // Only the component along Dir is measured. For example, points (0,0) and (3,4) give 3
            // at rotation 0 and 4 at rotation 90.
            get { return Math.Abs(Vector2.DotProduct(SecondReferencePoint - FirstReferencePoint, Dir)); }
        }

        /// <summary>End of the dimension line at the second extension line; setting it (after the reference points and rotation) sets Offset.</summary>
        public override Vector3 DefinitionPoint
        {
            get { Vector2 d1, d2; DimensionLine(out d1, out d2); return new Vector3(d2.X, d2.Y, Elevation); }
            set
            {
                Vector2 n = Vector2.Perpendicular(Dir);
                // This inverts the getter. Any component of the value along Dir is discarded,
                // which is why the reference points and Rotation must already be set.
                Offset = Vector2.DotProduct(value.ToVector2() - Vector2.MidPoint(FirstReferencePoint, SecondReferencePoint), n);
            }
        }

        protected override void Build(List<EntityObject> entities)
        {
            Vector2 d1, d2;
            DimensionLine(out d1, out d2);
            AddLinearPicture(entities, FirstReferencePoint, SecondReferencePoint, d1, d2, Dir);
        }

        protected override void TransformPoints(Func<Vector2, Vector2> point, Func<Vector2, Vector2> vector)
        {
            // The definition point is captured before the reference points move, because the
            // getter derives it from them.
            Vector3 def = DefinitionPoint;
            Vector2 dir = vector(Dir);
            FirstReferencePoint = point(FirstReferencePoint);
            SecondReferencePoint = point(SecondReferencePoint);
            // If the matrix collapses the direction, the old rotation is kept.
            if (dir.Modulus() > 1e-12) Rotation = Vector2.Angle(dir) * MathHelper.RadToDeg;
            // This must come last: Offset is re-derived from the moved definition point against
            // the new reference points and rotation.
            DefinitionPoint = point(def.ToVector2()).ToVector3();
        }

        public override object Clone()
        {
            return CopyBase(new LinearDimension(FirstReferencePoint, SecondReferencePoint, Offset, rotation, Style));
        }
    }
}
