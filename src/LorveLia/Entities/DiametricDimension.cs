using System;
using System.Collections.Generic;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>Diameter of a circle or arc. DXF: 15 the point on the curve, 10 the opposite point; the text sits at Offset from the center.</summary>
    public partial class DiametricDimension : CircleDimension
    {
        public DiametricDimension() : this(Vector2.Zero, Vector2.UnitX, 0.5, DimensionStyle.Default) { }

        /// <summary>rotation: direction of the dimension line in degrees; offset: distance from the center to the text.</summary>
        public DiametricDimension(Circle circle, double rotation, double offset)
            : this(circle.Center.ToVector2(), AnnotationMath.Polar(circle.Center.ToVector2(), circle.Radius, rotation * MathHelper.DegToRad), offset, DimensionStyle.Default)
        {
            Normal = circle.Normal;
            Elevation = circle.Center.Z;
        }

        public DiametricDimension(Arc arc, double rotation, double offset)
            : this(arc.Center.ToVector2(), AnnotationMath.Polar(arc.Center.ToVector2(), arc.Radius, rotation * MathHelper.DegToRad), offset, DimensionStyle.Default)
        {
            Normal = arc.Normal;
            Elevation = arc.Center.Z;
        }

        public DiametricDimension(Vector2 centerPoint, Vector2 referencePoint, double offset)
            : this(centerPoint, referencePoint, offset, DimensionStyle.Default) { }

        public DiametricDimension(Vector2 centerPoint, Vector2 referencePoint, double offset, DimensionStyle style)
            : base(DimensionType.Diameter, centerPoint, referencePoint, offset, style) { }

        public override double Measurement { get { return 2 * Vector2.Distance(CenterPoint, ReferencePoint); } }

        /// <summary>DXF 10: the point of the circle opposite ReferencePoint; setting it (after ReferencePoint) moves the center between them.</summary>
        public override Vector3 DefinitionPoint
        {
            get { Vector2 p = CenterPoint * 2 - ReferencePoint; return new Vector3(p.X, p.Y, Elevation); }
            set { CenterPoint = Vector2.MidPoint(value.ToVector2(), ReferencePoint); }
        }

        protected override void Build(List<EntityObject> entities)
        {
            double r = Vector2.Distance(CenterPoint, ReferencePoint);
            AddRadialPicture(entities, CenterPoint, ReferencePoint, CenterPoint * 2 - ReferencePoint, Offset > 0 ? Offset : r / 2, LengthText(2 * r, "%%c"), true);
        }

        public override object Clone()
        {
            return CopyBase(new DiametricDimension(CenterPoint, ReferencePoint, Offset, Style));
        }
    }
}
