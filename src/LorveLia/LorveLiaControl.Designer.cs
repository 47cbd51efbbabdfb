using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LorveLia
{
    /// <summary>
    /// DXF Reader Control
    /// </summary>
    public partial class LorveLiaControl : UserControl
    {
        #region Private Fuctions
        internal enum ShowRubberBandTypeEnum
        {
            None = 0,
            Line = 1,
            Arc = 2,
            Box = 3,
            Circle = 4,
            Polygon = 5,
            Entities = 6
        }

        private void LorveLiaControl_MouseDown(object sender, MouseEventArgs e)
        {
            // keepLine is cleared on every mouse press, whichever button, before the rubber-band
            // check.
            keepLine = false;
            // A right click only cancels when a rubber band is active; otherwise it leaves the
            // image as it is.
            if (e.Button == MouseButtons.Right && ShowRubberBandType != ShowRubberBandTypeEnum.None)
            {
                // Showing a fresh copy of myBitmap wipes the rubber band off the screen and leaves
                // myBitmap itself unchanged for later restores.
                BackgroundImage = new Bitmap(myBitmap);
                ShowRubberBandType = ShowRubberBandTypeEnum.None;
            }
        }

        private void LorveLiaControl_KeyDown(object sender, KeyEventArgs e)
        {
            // ESC
            if (e.KeyCode == Keys.Escape && ShowRubberBandType != ShowRubberBandTypeEnum.None)
            {
                // Escape cancels exactly like a right click: restore a copy of myBitmap, then
                // reset the type to None.
                BackgroundImage = new Bitmap(myBitmap);
                ShowRubberBandType = LorveLiaControl.ShowRubberBandTypeEnum.None;
            }
        }

        /// <summary>
        /// Both lists start empty, never null, so callers can add points without checking.
        /// </summary>
        internal class osnapSymbols
        {
            public List<Vector2> linesPoints = new List<Vector2>();
            public List<Vector2> polygonPoints = new List<Vector2>();
        }

        internal enum PointShapeEnum
        {
            None = 0,
            Square = 1,
            Circle = 2,
            Triangle = 3,
            Cross = 4,
            Quadrant = 5,
            Center = 6,
            Insertion = 7,
            Node = 8,
            GeometricCenter = 9,
            Nearest = 10,
            Perpendicular = 11,
            Tangent = 12
        }
        #endregion

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // LorveLiaControl
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "LorveLiaControl";
            Size = new Size(800, 450);

            KeyDown += LorveLiaControl_KeyDown;
            MouseClick += LorveLiaControl_MouseClick;
            MouseDown += LorveLiaControl_MouseDown;
            MouseHover += LorveLiaControl_MouseHover;
            MouseMove += LorveLia_MouseMove;
            MouseUp += LorveLia_MouseUp;
            MouseWheel += LorveLia_MouseWheel;
            ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
