using LorveLia.Entities;
using System.Drawing;

namespace VelbeRa
{
    /// <summary>
    /// This class implements the pieces representing a text definition.
    /// </summary>
    internal class _Text
    {
        public Pen Pen;
        public string Text;
        public PointF Position;
        public float TextHeight;
        /// <summary>
        /// Alignment uses the LorveLia enum, not a System.Drawing type.
        /// </summary>
        public TextAlignment TextAlignment;
        public float Rotation;
        /// <summary>
        /// Style is a System.Drawing FontStyle, applied together with Rotation and TextHeight.
        /// </summary>
        public FontStyle Style;
    }
}
