using System;

namespace LorveLia.Entities
{
    /// <summary>Vertex of a light-weight polyline: OCS position, bulge of the segment to the next vertex, and widths.</summary>
    public partial class LwPolylineVertex : ICloneable
    {
        private Vector2 position;
        private double bulge;
        private double startWidth;
        private double endWidth;

        public LwPolylineVertex() : this(Vector2.Zero, 0.0) { }

        public LwPolylineVertex(double x, double y) : this(new Vector2(x, y), 0.0) { }

        public LwPolylineVertex(double x, double y, double bulge) : this(new Vector2(x, y), bulge) { }

        public LwPolylineVertex(Vector2 position) : this(position, 0.0) { }

        public LwPolylineVertex(Vector2 position, double bulge)
        {
            this.position = position;
            this.bulge = bulge;
        }

        public Vector2 Position { get { return position; } set { position = value; } }

        /// <summary>tan(included angle / 4) of the segment that starts here; positive is counter-clockwise.</summary>
        public double Bulge { get { return bulge; } set { bulge = value; } }

        /// <summary>Width at this vertex (DXF code 40).</summary>
        public double StartWidth { get { return startWidth; } set { startWidth = value; } }

        /// <summary>Width at the next vertex (DXF code 41).</summary>
        public double EndWidth { get { return endWidth; } set { endWidth = value; } }

        public Vector2 ToVector2() { return position; }

        public object Clone()
        {
            return new LwPolylineVertex(position, bulge) { StartWidth = startWidth, EndWidth = endWidth };
        }

        public override string ToString() { return string.Format("{0}: ({1})", "LwPolylineVertex", position); }
    }
}
