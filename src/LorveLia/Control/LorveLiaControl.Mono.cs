using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        /// <summary>
        /// Graphics.TransformPoints between World and Device, done with the world transform: libgdiplus (Mono)
        /// leaves GdipTransformPoints unimplemented and returns the points unchanged. The page transform is the
        /// identity here (pixel unit, scale 1), so the world transform alone maps world to device.
        /// </summary>
        private static void TransformPoints(Graphics g, CoordinateSpace dest, CoordinateSpace src, PointF[] points)
        {
            if (dest == src) return;
            using (System.Drawing.Drawing2D.Matrix m = g.Transform)
            {
                if (dest == CoordinateSpace.World) m.Invert();
                m.TransformPoints(points);
            }
        }
    }
}
