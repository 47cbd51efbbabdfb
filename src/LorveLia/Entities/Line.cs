using System;

namespace LorveLia.Entities
{
    /// <summary>LINE entity; points are in world coordinates.</summary>
    public partial class Line : EntityObject
    {
        private Vector3 startPoint;
        private Vector3 endPoint;
        private double thickness;

        /// <summary>
        /// The default is a zero-length line at the origin.
        /// </summary>
        public Line() : this(Vector3.Zero, Vector3.Zero) { }

        /// <summary>
        /// The 2D overload places both points at z = 0.
        /// </summary>
        public Line(Vector2 startPoint, Vector2 endPoint)
            : this(new Vector3(startPoint.X, startPoint.Y, 0.0), new Vector3(endPoint.X, endPoint.Y, 0.0)) { }

        public Line(Vector3 startPoint, Vector3 endPoint)
            : base(EntityType.Line, "LINE")
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
        }

        public Vector3 StartPoint { get { return startPoint; } set { startPoint = value; } }

        public Vector3 EndPoint { get { return endPoint; } set { endPoint = value; } }

        /// <summary>Vector from the start point to the end point.</summary>
        public Vector3 Direction { get { return endPoint - startPoint; } }

        public double Thickness { get { return thickness; } set { thickness = value; } }

        public double Lenght { get { return Vector3.Distance(startPoint, endPoint); } }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            // The translation is added after the matrix, so the matrix acts about the world
            // origin.
            startPoint = transformation * startPoint + translation;
            endPoint = transformation * endPoint + translation;
            // Normal is mapped as a direction and is never translated.
            Normal = EntityGeometry.MapDirection(transformation, Normal);
        }

        public override object Clone()
        {
            // Thickness is not a constructor argument, so it is copied explicitly.
            Line e = new Line(startPoint, endPoint) { Thickness = thickness };
            EntityGeometry.CopyCommon(this, e, true);
            return e;
        }
    }
}
