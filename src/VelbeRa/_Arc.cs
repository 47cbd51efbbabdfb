using System.Drawing;

namespace VelbeRa
{
    /// <summary>
    /// This class implements the pieces representing an arc definition.
    /// </summary>
    internal class _Arc
    {
        public Pen Pen;
        public PointF Center;
        public float Radius;
        /// <summary>
        /// Angles are floats, matching System.Drawing arc calls rather than DXF doubles.
        /// </summary>
        public float StartAngle;
        public float EndAngle;
    }
}
