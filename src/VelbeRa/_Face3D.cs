using System.Drawing;

namespace VelbeRa
{
    /// <summary>
    /// Face colour replaces a Pen; EyeDistance is double while vertices are float.
    /// </summary>
    internal class _Face3D
    {
        public Color Color;
        public PointF FirstVertex;
        public PointF SecondVertex;
        public PointF ThirdVertex;
        public PointF FourthVertex;
        public double EyeDistance;
    }
}
