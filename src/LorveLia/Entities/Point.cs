using System;

namespace LorveLia.Entities
{
    /// <summary>POINT entity; the position is in world coordinates.</summary>
    public partial class Point : EntityObject
    {
        private Vector3 position;
        private double thickness;
        private double rotation;

        public Point() : this(Vector3.Zero) { }

        /// <summary>
        /// A 2D position is placed at Z = 0.
        /// </summary>
        public Point(Vector2 position) : this(new Vector3(position.X, position.Y, 0.0)) { }

        public Point(Vector3 position)
            : base(EntityType.Point, "POINT")
        {
            this.position = position;
        }

        public Vector3 Position { get { return position; } set { position = value; } }

        public double Thickness { get { return thickness; } set { thickness = value; } }

        /// <summary>Angle of the X axis of the point's display, in degrees (DXF code 50).</summary>
        public double Rotation { get { return rotation; } set { rotation = EntityGeometry.NormalizeDeg(value); } }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            // The position moves as a point, with translation. The normal is mapped as a direction
            // only. Thickness and rotation are not changed.
            position = transformation * position + translation;
            Normal = EntityGeometry.MapDirection(transformation, Normal);
        }

        public override object Clone()
        {
            Point e = new Point(position) { Thickness = thickness, Rotation = rotation };
            EntityGeometry.CopyCommon(this, e, true);
            return e;
        }
    }
}
