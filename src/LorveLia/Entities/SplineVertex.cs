using System;

namespace LorveLia.Entities
{
    /// <summary>Control point of a spline: world position and rational weight.</summary>
    public partial class SplineVertex : ICloneable
    {
        private Vector3 position;
        private double weight;

        public SplineVertex() : this(Vector3.Zero, 1.0) { }

        public SplineVertex(double x, double y, double z) : this(new Vector3(x, y, z), 1.0) { }

        public SplineVertex(Vector2 position) : this(new Vector3(position.X, position.Y, 0.0), 1.0) { }

        public SplineVertex(Vector3 position) : this(position, 1.0) { }

        public SplineVertex(Vector3 position, double weight)
        {
            this.position = position;
            this.weight = weight;
        }

        public Vector3 Position { get { return position; } set { position = value; } }

        /// <summary>Weight of the control point (DXF code 41); must be positive, 1 for a non-rational spline.</summary>
        public double Weight { get { return weight; } set { weight = value > 0.0 ? value : 1.0; } }

        public object Clone() { return new SplineVertex(position, weight); }

        public override string ToString() { return string.Format("{0} w={1}", position, weight); }
    }
}
