using System;
using System.Collections.Generic;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>Radius of a circle or arc. DXF: 10 center, 15 the point on the curve; the text sits at Offset from the center.</summary>
    public partial class RadialDimension : CircleDimension
    {
        public RadialDimension() : this(Vector2.Zero, Vector2.UnitX, 0.5, DimensionStyle.Default) { }

        /// <summary>rotation: direction of the dimension line in degrees; offset: distance from the center to the text.</summary>
        public RadialDimension(Circle circle, double rotation, double offset)
            : this(circle.Center.ToVector2(), AnnotationMath.Polar(circle.Center.ToVector2(), circle.Radius, rotation * MathHelper.DegToRad), offset, DimensionStyle.Default)
        {
            Normal = circle.Normal;
            // The dimension takes the circle's normal, and the center's Z becomes the elevation.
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
            : base(DimensionType.Radius, centerPoint, referencePoint, offset, style) { }

        /// <summary>
        /// Taken from the two points, not from any stored radius. For example, center (1,1) and
        /// reference (4,5) give 5.
        /// </summary>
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
            // When Offset is zero or negative, the text sits halfway along the radius. For
            // example, r = 5 puts it 2.5 from the center, labelled with the prefix "R".
            AddRadialPicture(entities, CenterPoint, ReferencePoint, CenterPoint, Offset > 0 ? Offset : r / 2, LengthText(r, "R"), false);
        }

        public override object Clone()
        {
            return CopyBase(new RadialDimension(CenterPoint, ReferencePoint, Offset, Style));
        }
    }
}
