using System;
using System.Collections.Generic;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>Aligned dimension: the true distance between two points, the dimension line parallel to them.
    /// DXF: 13/14 reference points, 10 the dimension line end at the second extension line.</summary>
    public partial class AlignedDimension : Dimension
    {
        public AlignedDimension() : this(Vector2.Zero, Vector2.UnitX, 0.0, DimensionStyle.Default) { }

        public AlignedDimension(Line referenceLine, double offset)
            : this(referenceLine.StartPoint.ToVector2(), referenceLine.EndPoint.ToVector2(), offset, DimensionStyle.Default) { }

        public AlignedDimension(Vector2 firstPoint, Vector2 secondPoint, double offset)
            : this(firstPoint, secondPoint, offset, DimensionStyle.Default) { }

        public AlignedDimension(Vector2 firstPoint, Vector2 secondPoint, double offset, DimensionStyle style)
            : base(DimensionType.Aligned)
        {
            FirstReferencePoint = firstPoint;
            SecondReferencePoint = secondPoint;
            Offset = offset;
            Style = style;
        }

        public Vector2 FirstReferencePoint { get; set; }

        public Vector2 SecondReferencePoint { get; set; }

        /// <summary>Signed distance of the dimension line from the reference points (positive to the left of first->second).</summary>
        public double Offset { get; set; }

        private Vector2 Normal2 { get { return Vector2.Perpendicular(AnnotationMath.Direction(FirstReferencePoint, SecondReferencePoint, Vector2.UnitX)); } }

        public override double Measurement { get { return Vector2.Distance(FirstReferencePoint, SecondReferencePoint); } }

        /// <summary>End of the dimension line at the second extension line; setting it (after the reference points) sets Offset.</summary>
        public override Vector3 DefinitionPoint
        {
            get { Vector2 p = SecondReferencePoint + Normal2 * Offset; return new Vector3(p.X, p.Y, Elevation); }
            set { Offset = Vector2.DotProduct(value.ToVector2() - SecondReferencePoint, Normal2); }
        }

        protected override void Build(List<EntityObject> entities)
        {
            Vector2 n = Normal2;
            AddLinearPicture(entities, FirstReferencePoint, SecondReferencePoint, FirstReferencePoint + n * Offset, SecondReferencePoint + n * Offset,
                AnnotationMath.Direction(FirstReferencePoint, SecondReferencePoint, Vector2.UnitX));
        }

        protected override void TransformPoints(Func<Vector2, Vector2> point, Func<Vector2, Vector2> vector)
        {
            Vector3 def = DefinitionPoint;
            FirstReferencePoint = point(FirstReferencePoint);
            SecondReferencePoint = point(SecondReferencePoint);
            DefinitionPoint = point(def.ToVector2()).ToVector3();
        }

        public override object Clone()
        {
            return CopyBase(new AlignedDimension(FirstReferencePoint, SecondReferencePoint, Offset, Style));
        }
    }
}
