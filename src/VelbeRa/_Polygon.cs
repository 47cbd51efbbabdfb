using System.Drawing;

namespace VelbeRa
{
    /// <summary>
    /// This class implements the pieces representing a polygon definition.
    /// </summary>
    internal class _Polygon
    {
        public Pen Pen;
        /// <summary>
        /// Vertex order defines the outline; the array is referenced, not copied.
        /// </summary>
        public PointF[] Vertexes;
        public bool Filled;
    }
}
