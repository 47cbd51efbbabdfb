using System.Drawing;

namespace VelbeRa
{
    /// <summary>
    /// This class implements the pieces representing a cicle definition.
    /// </summary>
    internal class _Circle
    {
        public Pen Pen;
        public PointF Center;
        public float Radius;
        /// <summary>
        /// Defaults to false, so a circle is drawn as an outline unless set.
        /// </summary>
        public bool Filled = false;
    }
}
