using System.Collections.Generic;
using System;
using System.Windows.Forms;
using System.Drawing;


namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        /// <summary>
        /// Outlines each point from NotConnectedPoints with a square 8 pixels wide in world units,
        /// centred on the point. Example: if PixelToWorld(8) is 2, the square spans the point ±1.
        /// </summary>
        private void CheckNotConnectedPoints()
        {
            List<Vector2> pnts = MathHelper.NotConnectedPoints(m_DXFdoc.Entities);
            float mthRatio = PixelToWorld(8);
            PointF[] poly = new PointF[4];

            Pen aPen = new Pen(m_UnconnectedPointsColor);
            // Width 0 draws one-pixel lines.
            aPen.Width = 0.0F;
            for (int i = 0; i < pnts.Count; i++)
            {
                poly[0] = new Vector2(pnts[i].X - mthRatio / 2, pnts[i].Y - mthRatio / 2).ToPointF();
                poly[1] = new Vector2(pnts[i].X - mthRatio / 2 + mthRatio, pnts[i].Y - mthRatio / 2).ToPointF();
                poly[2] = new Vector2(pnts[i].X - mthRatio / 2 + mthRatio, pnts[i].Y - mthRatio / 2 + mthRatio).ToPointF();
                poly[3] = new Vector2(pnts[i].X - mthRatio / 2, pnts[i].Y - mthRatio / 2 + mthRatio).ToPointF();
                ctlGraphics.DrawPolygon(aPen, poly);
            }
        }
        private void LorveLiaControl_Load(object sender, EventArgs e)
        {

        }
    }
}
