using System;

namespace LorveLia.Entities
{
    /// <summary>XLINE entity: an infinite line through Origin along Direction (world coordinates).</summary>
    public partial class XLine : EntityObject
    {
        private Vector3 origin;
        private Vector3 direction;

        public XLine() : this(Vector3.Zero, Vector3.UnitX) { }

        public XLine(Vector2 origin, Vector2 direction)
            : this(new Vector3(origin.X, origin.Y, 0.0), new Vector3(direction.X, direction.Y, 0.0)) { }

        public XLine(Vector3 origin, Vector3 direction)
            : base(EntityType.XLine, "XLINE")
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 Origin { get { return origin; } set { origin = value; } }

        /// <summary>Direction of the line; kept as given (the writer normalizes it).</summary>
        public Vector3 Direction { get { return direction; } set { direction = value; } }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            // The origin is a point, so it takes the translation.
            origin = transformation * origin + translation;
            // A direction is not translated, only mapped.
            direction = EntityGeometry.MapDirection(transformation, direction);
            // Normal is mapped as a direction, not a point.
            Normal = EntityGeometry.MapDirection(transformation, Normal);
        }

        public override object Clone()
        {
            XLine e = new XLine(origin, direction);
            EntityGeometry.CopyCommon(this, e, true);
            return e;
        }
    }
}
