using System.Drawing;

namespace VelbeRa
{
    /// <summary>
    /// This class implements the pieces representing a line definition.
    /// </summary>
    internal class _Line
    {
        /// <summary>
        /// Pen is shared by reference; disposing it elsewhere invalidates this line.
        /// </summary>
        public Pen Pen;
        public PointF StartPoint;
        public PointF EndPoint;
    }
}
