using System;

namespace LorveLia.Entities
{
    /// <summary>RAY entity: a half-infinite line from Origin along Direction (world coordinates).</summary>
    public partial class Ray : EntityObject
    {
        private Vector3 origin;
        private Vector3 direction;

        public Ray() : this(Vector3.Zero, Vector3.UnitX) { }

        public Ray(Vector2 origin, Vector2 direction)
            : this(new Vector3(origin.X, origin.Y, 0.0), new Vector3(direction.X, direction.Y, 0.0)) { }

        public Ray(Vector3 origin, Vector3 direction)
            : base(EntityType.Ray, "RAY")
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 Origin { get { return origin; } set { origin = value; } }

        /// <summary>Direction of the line; kept as given (the writer normalizes it).</summary>
        public Vector3 Direction { get { return direction; } set { direction = value; } }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            // Only the origin takes the translation.
            origin = transformation * origin + translation;
            // The direction is mapped as a direction and is not normalized here, so its length can
            // change.
            direction = EntityGeometry.MapDirection(transformation, direction);
            Normal = EntityGeometry.MapDirection(transformation, Normal);
        }

        public override object Clone()
        {
            Ray e = new Ray(origin, direction);
            EntityGeometry.CopyCommon(this, e, true);
            return e;
        }
    }
}
