/*
 * Sets up the GDI+ surface and the world-to-device matrix for screen or printer output, then draws
 * hatch patterns, rays, construction lines, leaders and lines onto it. InitGraphics picks an
 * off-screen bitmap or the live control surface and maps the active viewport to it with Y flipped.
 * It then applies any pending pan and zoom, draws the grid, limits, base point and axes, and
 * writes the visible size back into the active viewport. InitGraphicsPrinter builds a similar
 * Y-flipped matrix from the printable area, margins, offset and plot mode. The drawing methods
 * share ctlGraphics, myPen, trans, ViewDirection and the extents fields, and draw through the
 * transform these methods set.
 */
using System.Collections.Generic;
using System.Net;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Objects;
using LorveLia.Tables;

namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        #region "Graphics Initialization"

        private void InitGraphics()
        {
            // Extents start inverted at plus and minus 1E+20, so the first point measured replaces
            // both bounds.
            MinExtPoint = new Vector3(1E+20, 1E+20, 1E+20);
            MaxExtPoint = new Vector3(-1E+20, -1E+20, -1E+20);
            Face3Ds.Clear();

            // With no document the extents and Face3Ds are still reset, but no surface or
            // transform is set up, so ctlGraphics keeps its previous object.
            if (m_DXFdoc == null) return;
            if (m_DXFdoc.VPorts.Count > 0)
                ViewDirection = m_DXFdoc.VPorts["*Active"].ViewDirection;

            // A normal redraw gets a fresh bitmap the size of the control, cleared to the back
            // color. In highlight or add-entity mode it draws straight onto the control instead,
            // so marks land on top of the image already shown.
            if ((!OnHighLight) & (!OnAddEntity))
            {
                myBitmap = new Bitmap(Width, Height);

                ctlGraphics = Graphics.FromImage(myBitmap);

                ctlGraphics.Clear(BackColor);
            }
            else if (IsDisposed == false)
            {
                // If the control is disposed, neither branch runs and ctlGraphics keeps whatever
                // object it held before.
                ctlGraphics = CreateGraphics();
            }



            if (m_AntiAlias)
            {
                ctlGraphics.SmoothingMode = SmoothingMode.HighQuality;
            }
            else
            {
                ctlGraphics.SmoothingMode = SmoothingMode.Default;
            }

            ctlGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            ctlGraphics.CompositingQuality = CompositingQuality.HighQuality;
            ctlGraphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            // Text is drawn without antialiasing, even when shape smoothing is on.
            ctlGraphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;


            DoubleBuffered = true;


            // The Mode is GDI, the begin is "Top-Left" and the end is "Bottom_Right"
            float width = (float)Math.Round((float)(m_DXFdoc.VPorts["*Active"].ViewHeight * m_DXFdoc.VPorts["*Active"].ViewAspectRatio), 4);
            // The view size in drawing units is ViewHeight by ViewHeight times ViewAspectRatio,
            // rounded to 4 decimals; the device size comes from the clip bounds of the new
            // surface.
            float height = (float)Math.Round((float)m_DXFdoc.VPorts["*Active"].ViewHeight, 4);
            float width_ctlGraphics = (float)Math.Round(ctlGraphics.VisibleClipBounds.Width, 4);
            float height_ctlGraphics = (float)Math.Round(ctlGraphics.VisibleClipBounds.Height, 4);

            float scaleX = 1.0f, scaleY = 1.0f;
            float scaleXY = 1.0f;
            float px = 1.0f;
            float py = 1.0f;

            // px is the left edge and py the top edge of the view in drawing units. Example:
            // ViewCenter (50,30), ViewHeight 40, aspect 1.5 gives width 60, px = 50 - 30 = 20 and
            // py = 40 + (30 - 20) = 50.
            px = (float)Math.Round(m_DXFdoc.VPorts["*Active"].ViewCenter.X - width / 2, 4);
            py = (float)Math.Round(height + (m_DXFdoc.VPorts["*Active"].ViewCenter.Y - m_DXFdoc.VPorts["*Active"].ViewHeight / 2.0), 4);

            // A zero view size leaves that axis scale at 1 rather than dividing by zero.
            if (width != 0)
                scaleX = width_ctlGraphics / width;
            if (height != 0)
                scaleY = height_ctlGraphics / height;
            // The smaller scale is used for both axes, so the whole view fits and keeps its
            // proportions. Example: a 600x400 surface and a 60x20 view give scaleX 10 and scaleY
            // 20, so 10 is used.
            scaleXY = scaleY;
            if (scaleY > scaleX)
                scaleXY = scaleX;

            // In GDI+ the Y Axis is inverted: 1,-1
            System.Drawing.Drawing2D.Matrix viewMatrix = new System.Drawing.Drawing2D.Matrix(1.0f, 0, 0, -1.0f, 0, 0);

            // Matrix.Translate and Scale prepend by default, so points pass through these steps in
            // the reverse order of the calls: last translate, then scale, then this translate,
            // then the flip.
            viewMatrix.Translate(0, -height_ctlGraphics);

            viewMatrix.Scale(scaleXY, scaleXY);

            // Taken together, x' = s(x - px + xt) and y' = H - s(y - bottom + yt), with bottom =
            // py - height. Example: bottom 10, s 10, H 400 maps y = 10 to 400 (bottom of the
            // surface) and y = 50 to 0 (top).
            viewMatrix.Translate(-px + xt, height - py + yt);

            // Because the calls prepend, points are scaled by ZoomFactor about (xz, yz) in drawing
            // units before the view mapping. ZoomFactor and the pan are then reset so the zoom is
            // applied once; the zoomed view is kept through the viewport write-back at the end.
            if (ZoomFactor != 1)
            {
                viewMatrix.Translate(xz, yz);
                viewMatrix.Scale(ZoomFactor, ZoomFactor);
                viewMatrix.Translate(-xz, -yz);
                ZoomFactor = 1;
                xt = 0;
                yt = 0;
            }

            ctlGraphics.Transform = viewMatrix;
            // The pan offsets are consumed on every call, zoom or not, so the next redraw starts
            // without them.
            xt = 0;
            yt = 0;


            if ((ctlGraphics != null))
            {
                if ((DXF.VPorts["*Active"].ShowGrid))
                {
                    _DrawGrid();
                }

                if ((m_ShowLimits))
                {
                    _DrawLimits();
                }

                if ((m_ShowBasePoint))
                {
                    _DrawBasePoint();
                }

                if ((m_ShowAxes))
                {
                    _DrawAxes();
                }

                // The store-view request is a one-shot flag, cleared before _StoreView runs, so
                // one request stores the view once.
                if (OnMemVista)
                {
                    OnMemVista = false;
                    _StoreView();
                }

            }

            // psize is the visible width divided by the control's pixel width.
            RectangleF visible = VisibleClipBounds(ctlGraphics);
            psize = (visible.Width) / Width;
            // The default point size is 1.25% of the visible height. A positive PdSize sets it to
            // half of PdSize. A negative PdSize uses |diagonal of ExtMin-ExtMax * PdSize / 10000|;
            // for example, a diagonal of 200 with PdSize -5 gives 0.1. Zero keeps the default.
            pointsize = visible.Height * 0.0125f;
            if (m_DXFdoc.DrawingVariables.PdSize > 0)
            {
                pointsize = m_DXFdoc.DrawingVariables.PdSize / 2.0;
            }

            if (m_DXFdoc.DrawingVariables.PdSize < 0)
            {
                pointsize = Math.Abs((Vector3.Distance(m_DXFdoc.DrawingVariables.ExtMin, m_DXFdoc.DrawingVariables.ExtMax)) * m_DXFdoc.DrawingVariables.PdSize / 10000.0);
            }


            // trans is the transpose of the arbitrary-axis matrix for the view direction.
            // DrawHatchPattern applies it to hatch paths when the view is not along +Z.
            trans = MathHelper.ArbitraryAxis(ViewDirection).Transpose();

            // While printing, diagVideo keeps the screen diagonal, so the hatch size test in
            // DrawHatchPattern still compares against the screen.
            if (OnPrinting == false)
            {
                diagVideo = Math.Sqrt(visible.Width * visible.Width + visible.Height * visible.Height);
            }

            // The visible rectangle is written back into the active viewport. The center is
            // replaced only when it has moved more than 0.5% of the visible width; for w = 60, a
            // distance of 0.2 (0.0033) leaves it unchanged and 0.5 (0.0083) replaces it. Height
            // and aspect are overwritten whenever both sizes are positive.
            if (m_DXFdoc.VPorts.Count > 0)
            {
                float w = (float)Math.Round(visible.Width, 4);
                float h = (float)Math.Round(visible.Height, 4);

                if (w > 0 & h > 0)
                {
                    Vector2 tmpvCenter = new Vector2(visible.Left + w / 2f, visible.Top + h / 2f);

                    double d = Math.Round(Vector2.Distance(m_DXFdoc.VPorts["*Active"].ViewCenter, tmpvCenter), 4);
                    if (w != 0 & d / w > 0.005)
                    {
                        m_DXFdoc.VPorts["*Active"].ViewCenter = tmpvCenter;
                    }

                    m_DXFdoc.VPorts["*Active"].ViewAspectRatio = w / h;
                    m_DXFdoc.VPorts["*Active"].ViewHeight = h;
                }
            }


            VisibleClipBoundsWidth = visible.Width;

        }



        /// <summary>
        /// Configures ctlGraphics, not e.Graphics, for a printed page; e is used only to get the
        /// printable area. The resulting matrix puts the left-top corner (dx1, dy1) of the chosen
        /// region at the top-left margin plus the plot offset.
        /// </summary>
        private void InitGraphicsPrinter(System.Drawing.Printing.PrintPageEventArgs e)
        {

            // In GDI+ the Y Axis is inverted
            System.Drawing.Drawing2D.Matrix mTrans = new System.Drawing.Drawing2D.Matrix(1.0f, 0, 0, -1.0f, 0, 0);
            RectangleF area = PrintableArea(e);
            float Width = area.Width;
            float Height = area.Height;

            // In landscape the two sizes are swapped if needed, so the width is never less than
            // the height.
            if (m_PlotOrientation == PlotOrientationType.Landscape)
            {
                if (Width < Height)
                {
                    float D = Width;
                    Width = Height;
                    Height = D;
                }
            }

            float scaleX = 1.0f, scaleY = 1.0f;
            float dx = 1.0f, dy = 1.0f, dx1 = 1.0f, dy1 = 1.0f;

            // Each mode sets dx and dy to the region's size in drawing units, dx1 to its left x
            // and dy1 to its top y (bottom y plus dy).
            switch (m_PlotMode)
            {

                // P1 and P2 repeat PLimMin and PLimMax, so the box spans just those two corners,
                // in either order. Example: PLimMin (10,20) and PLimMax (0,5) give dx 10, dy 15,
                // dx1 0 and dy1 20.
                case PlotModeType.Window:
                    {
                        Vector3 min = new Vector3(10000000, 10000000, 0);
                        Vector3 max = new Vector3(-10000000, -10000000, 0);

                        Vector3 PLimMin = new Vector3(m_DXFdoc.DrawingVariables.PLimMin.X, m_DXFdoc.DrawingVariables.PLimMin.Y, 0);
                        Vector3 P1 = new Vector3(m_DXFdoc.DrawingVariables.PLimMin.X, m_DXFdoc.DrawingVariables.PLimMin.Y, 0);
                        Vector3 P2 = new Vector3(m_DXFdoc.DrawingVariables.PLimMax.X, m_DXFdoc.DrawingVariables.PLimMax.Y, 0);
                        Vector3 PLimMax = new Vector3(m_DXFdoc.DrawingVariables.PLimMax.X, m_DXFdoc.DrawingVariables.PLimMax.Y, 0);

                        if (PLimMin.X > max.X) max.X = PLimMin.X;
                        if (PLimMin.Y > max.Y) max.Y = PLimMin.Y;
                        if (P1.X > max.X) max.X = P1.X;
                        if (P1.Y > max.Y) max.Y = P1.Y;
                        if (P2.X > max.X) max.X = P2.X;
                        if (P2.Y > max.Y) max.Y = P2.Y;
                        if (PLimMax.X > max.X) max.X = PLimMax.X;
                        if (PLimMax.Y > max.Y) max.Y = PLimMax.Y;

                        if (PLimMin.X < min.X) min.X = PLimMin.X;
                        if (PLimMin.Y < min.Y) min.Y = PLimMin.Y;
                        if (P1.X < min.X) min.X = P1.X;
                        if (P1.Y < min.Y) min.Y = P1.Y;
                        if (P2.X < min.X) min.X = P2.X;
                        if (P2.Y < min.Y) min.Y = P2.Y;
                        if (PLimMax.X < min.X) min.X = PLimMax.X;
                        if (PLimMax.Y < min.Y) min.Y = PLimMax.Y;

                        dx = (float)Math.Abs(max.X - min.X);
                        dy = (float)Math.Abs(max.Y - min.Y);
                        dx1 = (float)min.X;
                        dy1 = (float)(dy + min.Y);

                        break;
                    }

                // Same as the Window case, using the four corners of the LimMin-LimMax rectangle,
                // so the order of the two limit points does not matter.
                case PlotModeType.Limits:
                    {
                        Vector3 min = new Vector3(10000000, 10000000, 0);
                        Vector3 max = new Vector3(-10000000, -10000000, 0);
                        Vector3 P1 = new Vector3(m_DXFdoc.DrawingVariables.LimMin.X, m_DXFdoc.DrawingVariables.LimMin.Y, 0);
                        Vector3 P2 = new Vector3(m_DXFdoc.DrawingVariables.LimMin.X, m_DXFdoc.DrawingVariables.LimMax.Y, 0);
                        Vector3 P3 = new Vector3(m_DXFdoc.DrawingVariables.LimMax.X, m_DXFdoc.DrawingVariables.LimMax.Y, 0);
                        Vector3 P4 = new Vector3(m_DXFdoc.DrawingVariables.LimMax.X, m_DXFdoc.DrawingVariables.LimMin.Y, 0);

                        if (P1.X > max.X) max.X = P1.X;
                        if (P1.Y > max.Y) max.Y = P1.Y;
                        if (P2.X > max.X) max.X = P2.X;
                        if (P2.Y > max.Y) max.Y = P2.Y;
                        if (P3.X > max.X) max.X = P3.X;
                        if (P3.Y > max.Y) max.Y = P3.Y;
                        if (P4.X > max.X) max.X = P4.X;
                        if (P4.Y > max.Y) max.Y = P4.Y;

                        if (P1.X < min.X) min.X = P1.X;
                        if (P1.Y < min.Y) min.Y = P1.Y;
                        if (P2.X < min.X) min.X = P2.X;
                        if (P2.Y < min.Y) min.Y = P2.Y;
                        if (P3.X < min.X) min.X = P3.X;
                        if (P3.Y < min.Y) min.Y = P3.Y;
                        if (P4.X < min.X) min.X = P4.X;
                        if (P4.Y < min.Y) min.Y = P4.Y;

                        dx = (float)Math.Abs(max.X - min.X);
                        dy = (float)Math.Abs(max.Y - min.Y);
                        dx1 = (float)min.X;
                        dy1 = (float)(dy + min.Y);

                        break;
                    }

                // The size comes from the active viewport, but the corner comes from the drawing's
                // ExtMin, not from the viewport center.
                case PlotModeType.Display:
                    dx = (float)(m_DXFdoc.VPorts["*Active"].ViewHeight * m_DXFdoc.VPorts["*Active"].ViewAspectRatio);
                    dy = (float)m_DXFdoc.VPorts["*Active"].ViewHeight;

                    dx1 = (float)m_DXFdoc.DrawingVariables.ExtMin.X;
                    dy1 = (float)(dy + m_DXFdoc.DrawingVariables.ExtMin.Y);

                    break;
                // Dividing by 0.99 widens the region by about 1%, and the corner moves left by
                // dx/1000 and up by dy/1000 as a small margin. Example: an extents width of 99
                // gives dx 100 and dx1 = MinPoint.X - 0.1.
                case PlotModeType.Extents:
                    dx = (float)(Math.Abs(MaxPoint.X - MinPoint.X) / 0.99);
                    dy = (float)Math.Abs((MaxPoint.Y - MinPoint.Y));
                    dx1 = (float)(MinPoint.X);
                    dy1 = (float)(dy + MinPoint.Y);
                    dx1 = dx1 - dx / 1000.0f;
                    dy1 = dy1 + dy / 1000.0f;
                    break;

                // These values match Extents; Centered differs only in the dy1 change after the
                // scale is set.
                case PlotModeType.Centered:
                    dx = (float)(Math.Abs(MaxPoint.X - MinPoint.X) / 0.99);
                    dy = (float)Math.Abs((MaxPoint.Y - MinPoint.Y));
                    dx1 = (float)(MinPoint.X);
                    dy1 = (float)(dy + MinPoint.Y);
                    dx1 = dx1 - dx / 1000.0f;
                    dy1 = dy1 + dy / 1000.0f;
                    break;

            }

            // The left and top margins place the drawing. The right and bottom margins, held in
            // px_logical and py_logical, only shrink the area. pw and ph are the plot offset.
            float px_paper = 0.0f;
            float py_paper = 0.0f;
            float px_logical = 0.0f;
            float py_logical = 0.0f;
            float pw = 0.0f;
            float ph = 0.0f;

            // Values are in 100s of an inch ('hundreths')
            switch (m_PlotUnits)
            {
                // Millimetres become hundredths of an inch through 0.03937 inch per millimetre
                // times 100; for example, 10 mm gives 39.37.
                case PlotUnitsType.Millimeters:
                    px_paper = m_PlotMarginLeft * 0.03937f * 100;
                    py_paper = m_PlotMarginTop * 0.03937f * 100;
                    px_logical = m_PlotMarginRight * 0.03937f * 100;
                    py_logical = m_PlotMarginBottom * 0.03937f * 100;
                    pw = ((float)m_PlotOffset.X) * 0.03937f * 100;
                    ph = ((float)m_PlotOffset.Y) * 0.03937f * 100;
                    break;

                case PlotUnitsType.Inchs:
                    px_paper = m_PlotMarginLeft * 100;
                    py_paper = m_PlotMarginTop * 100;
                    px_logical = m_PlotMarginRight * 100;
                    py_logical = m_PlotMarginBottom * 100;
                    pw = (float)m_PlotOffset.X * 100;
                    ph = (float)m_PlotOffset.Y * 100;
                    break;

            }

            // These locals shadow the control's Width and Height, so from here on both names mean
            // the page area left inside the margins.
            Width = Width - px_paper - px_logical;
            Height = Height - py_paper - py_logical;

            if (dx != 0)
                scaleX = Width / dx;
            if (dy != 0)
                scaleY = Height / dy;

            // The clip starts at the left and top margins and is 1% taller than the area.
            RectangleF rectLogical = new RectangleF(px_paper, py_paper, Width, Height * 1.01f);

            ctlGraphics.SetClip(rectLogical);


            // The smaller scale keeps the region's proportions on paper.
            float z = scaleY;

            if (scaleY > scaleX)
                z = scaleX;

            // Offset the drawing with the selected plot offset
            mTrans.Translate(px_paper + pw, -Height - py_paper - ph);
            // m_PlotScale scales both axes and m_PlotAspectRatio stretches only Y. With both at 1
            // the matrix gives x' = left + pw + z(x - dx1) and y' = top + ph + z(dy1 - y), so the
            // region's top-left lands at the margin plus the offset.
            mTrans.Scale(z * m_PlotScale, z * m_PlotScale * m_PlotAspectRatio);


            // In Centered mode on a page taller than it is wide, the top coordinate is raised by
            // dy1 / scaleY before the final shift.
            if (m_PlotMode == PlotModeType.Centered)
            {
                if (Height > Width)
                {
                    dy1 = dy1 + dy1 / scaleY;
                }
            }

            float j = 0.0f;
            if (z != 0)
                mTrans.Translate(-dx1, Height / z - dy1 - j);

            ctlGraphics.Transform = mTrans;
        }

        #endregion

        #region "Private Functions for Drawing"

        /// <summary>
        /// Fills a clipped region with the pattern's line families: each definition's base line is
        /// scaled, rotated and repeated at its delta offsets on both sides of its origin. Every
        /// return path resets the clip, so the clip never leaks into later drawing.
        /// </summary>
        private void DrawHatchPattern(Entities.HatchPattern pattern, System.Drawing.Region region)
        {
            // In Hatch with more than 2000 Definitions nothing is drawn
            int MaxDef = 2000;
            // Patterns with more than 2000 line definitions are skipped entirely.
            if (pattern.LineDefinitions.Count > MaxDef)
            {
                ctlGraphics.ResetClip();
                return;
            }


            float Width = 0;
            float Height = 0;
            // The size comes from the minX2/maxX2/minY2/maxY2 fields, which must hold this hatch's
            // bounds before the call.
            Width = maxX2 - minX2;
            Height = maxY2 - minY2;


            double Diagonal = Math.Sqrt(Width * Width + Height * Height);

            // Hatches whose diagonal is under 1% of diagVideo are not drawn. Example: diagVideo
            // 1000 and diagonal 8 gives 0.008, so the hatch is skipped.
            if (diagVideo > 0 && Diagonal / diagVideo < 0.01)
            {
                ctlGraphics.ResetClip();
                return;
            }
            // Lines are drawn long and left to the clip, so only the parts inside the region
            // appear.
            ctlGraphics.IntersectClip(region);


            // The lowest x and y among the scaled and rotated origins are used to shift the whole
            // pattern in midPoint.
            double minx2 = 1000000;
            double miny2 = 1000000;

            // OCS
            double rotation = pattern.Angle + BlockRotation;

            for (int i = 0; i <= pattern.LineDefinitions.Count - 1; i++)
            {
                // rotate each point of all HatchDefinitions
                var vec = new Vector3(pattern.LineDefinitions[i].Origin.X, pattern.LineDefinitions[i].Origin.Y, 0.0);

                // The scale is applied before the rotation; the rotation is in degrees and is
                // converted to radians.
                vec = Matrix.Scale(pattern.Scale) * vec;
                vec = Matrix.RotationZ((rotation * Math.PI) / 180) * vec;

                // For find the min x,y
                if (vec.X < minx2)
                    minx2 = vec.X;
                if (vec.Y < miny2)
                    miny2 = vec.Y;

            }



            // midPoint is the center of the hatch bounds, moved back by the lowest rotated origin.
            var midPoint = new Vector3(minX2 + Width / 2f - minx2, minY2 + Height / 2f - miny2, 0.0);

            for (int i = 0; i <= pattern.LineDefinitions.Count - 1; i++)
            {
                double len = 0.0;

                // Some Dash
                if (pattern.LineDefinitions[i].DashPattern.Count > 0)
                {
                    myPen.DashPattern = DashSegmentsHatch(pattern.LineDefinitions[i].DashPattern, pattern.Scale);
                    if (pattern.LineDefinitions[i].DashPattern[0] < 0)
                    {
                        // take the value of the dash minus sign

                        len = -pattern.LineDefinitions[i].DashPattern[0] * pattern.Scale;
                    }


                }


                var l = new Vector3(pattern.LineDefinitions[i].Origin.X, pattern.LineDefinitions[i].Origin.Y, 0.0);
                l = Matrix.Scale(pattern.Scale) * l;


                // l_len is one dash period: the sum of the absolute dash and gap lengths.
                double l_len = 0;
                for (int ii = 0; ii < pattern.LineDefinitions[i].DashPattern.Count; ii++)
                    l_len += Math.Abs(pattern.LineDefinitions[i].DashPattern[ii]);



                int numberOfLines = 100;
                // The number of lines covers the hatch diagonal at the line spacing, plus one.
                // Example: diagonal 100, Delta.Y 2.5 and scale 2 give 20 + 1 = 21.
                numberOfLines = (int)Math.Abs(Diagonal / pattern.LineDefinitions[i].Delta.Y / pattern.Scale);
                numberOfLines++;

                int count = pattern.LineDefinitions.Count;
                if (count == 0)
                {
                    count = 1;
                }

                // The line budget is 12000 / count in integer division; with 4 definitions each
                // may have at most 3000 lines, and a definition over that draws nothing.
                if (numberOfLines <= 400 * 30 / count)
                {

                    // Solid Dash (no dash)
                    if (l_len == 0)
                    {
                        l_len = Diagonal / 2.0;
                    }
                    else
                    {
                        l_len = l_len * (pattern.Scale * numberOfLines);
                    }


                    double deltax = 0;
                    double deltay = 0;
                    // Each pass draws two copies of the base line, shifted by +delta and -delta,
                    // so the family spreads to both sides of the origin; on the first pass the two
                    // copies coincide.
                    for (int ca = 0; ca < numberOfLines; ca++)
                    {

                        // The base line is horizontal through the scaled origin, from l.X + len -
                        // l_len to l.X + l_len, before any rotation.
                        var p1 = new Vector3(l.X + len - l_len, l.Y, 0.0);
                        var p2 = new Vector3(l.X + l_len, l.Y, 0.0);


                        var gl_p1 = new System.Drawing.Drawing2D.GraphicsPath();
                        gl_p1.AddLine((float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);

                        var m1 = new System.Drawing.Drawing2D.Matrix(1.0f, 0, 0, 1.0f, 0, 0);
                        // Translate prepends, so the delta shift is applied before the rotation
                        // about the origin, which means the offset is measured along the line's
                        // own rotated axes.
                        m1.RotateAt((float)pattern.LineDefinitions[i].Angle, new PointF((float)l.X, (float)l.Y));
                        m1.Translate((float)deltax, (float)deltay);
                        gl_p1.Transform(m1);

                        // Accumulate the translation of the pattern: midPoint
                        var gl_p2 = new System.Drawing.Drawing2D.GraphicsPath();
                        gl_p2.AddPath(gl_p1, true);
                        gl_p1.Dispose();

                        // Here the rotation about (0,0) by the hatch angle plus block rotation
                        // happens first, then the move by midPoint.
                        var m2 = new System.Drawing.Drawing2D.Matrix(1.0f, 0, 0, 1.0f, 0, 0);
                        m2.Translate((float)midPoint.X, (float)midPoint.Y);
                        m2.RotateAt((float)rotation, new PointF(0, 0));

                        gl_p2.Transform(m2);



                        // For a non-top view, the 2x2 part of trans is applied about midPoint. The
                        // constructor gets M11, M21, M12, M22 in that order; the prepended
                        // translate moves the center to the origin before the linear part and the
                        // constructor's offset moves it back.
                        if (ViewDirection != Vector3.UnitZ && trans != Matrix.Identity)
                        {
                            var center = new PointF((float)midPoint.X, (float)midPoint.Y);

                            // Applicate the matrix trans direclty
                            var xfmat = new System.Drawing.Drawing2D.Matrix((float)trans.M11, (float)trans.M21, (float)trans.M12, (float)trans.M22, center.X, center.Y);
                            xfmat.Translate(-center.X, -center.Y);

                            gl_p2.Transform(xfmat);
                        }


                        // Any exception from DrawPath is ignored, so one failed path does not stop
                        // the other lines.
                        try
                        {
                            ctlGraphics.DrawPath(myPen, gl_p2);
                        }
                        catch
                        {
                        }

                        gl_p2.Dispose();
                        m1.Dispose();
                        m2.Dispose();


                        // The mirrored copy repeats the same steps with the delta negated.
                        gl_p1 = new System.Drawing.Drawing2D.GraphicsPath();
                        gl_p1.AddLine((float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                        m1 = new System.Drawing.Drawing2D.Matrix(1.0f, 0, 0, 1.0f, 0, 0);
                        m1.RotateAt((float)pattern.LineDefinitions[i].Angle, new PointF((float)l.X, (float)l.Y));
                        m1.Translate((float)(-deltax), (float)(-deltay));
                        gl_p1.Transform(m1);

                        // Accumulate the translation of the pattern: midPoint
                        gl_p2 = new System.Drawing.Drawing2D.GraphicsPath();
                        gl_p2.AddPath(gl_p1, true);
                        gl_p1.Dispose();

                        m2 = new System.Drawing.Drawing2D.Matrix(1.0f, 0, 0, 1.0f, 0, 0);
                        m2.Translate((float)midPoint.X, (float)midPoint.Y);
                        m2.RotateAt((float)rotation, new PointF(0, 0));

                        gl_p2.Transform(m2);

                        // Advance to the next line offset
                        deltax = deltax + pattern.LineDefinitions[i].Delta.X * pattern.Scale;
                        deltay = deltay + pattern.LineDefinitions[i].Delta.Y * pattern.Scale;


                        if (ViewDirection != Vector3.UnitZ && trans != Matrix.Identity)
                        {
                            var center = new PointF((float)midPoint.X, (float)midPoint.Y);

                            // Applicate the matrix trans direclty
                            var xfmat = new System.Drawing.Drawing2D.Matrix((float)trans.M11, (float)trans.M21, (float)trans.M12, (float)trans.M22, center.X, center.Y);
                            xfmat.Translate(-center.X, -center.Y);

                            gl_p2.Transform(xfmat);
                        }


                        try
                        {
                            ctlGraphics.DrawPath(myPen, gl_p2);
                        }
                        catch
                        {
                        }

                        gl_p2.Dispose();
                        m1.Dispose();
                        m2.Dispose();
                    }


                }
            }

            ctlGraphics.ResetClip();

        }


        /// <summary>
        /// Draws a ray as a long line starting from its origin
        /// </summary>
        /// <param name="ray">Ray to draw</param>
        private void DrawRay(Entities.Ray ray)
        {

            // Angle is used as radians in Cos and Sin to aim the ray.
            double Angle = Vector3.AngleBetween(ray.Origin, (ray.Origin + ray.Direction));

            // %% Find Lenght
            double len = Vector2.Distance(LowerLeftCorner, UpperRightCorner) * 20.0;

            Vector3 PMaxExt = new Vector3((float)(ray.Origin.X + len * Math.Cos(Angle)), (float)(ray.Origin.Y + len * Math.Sin(Angle)), 0);
            Vector3 P0 = _PointTransform(ray.Origin, Vector3.UnitZ);
            Vector3 P1 = _PointTransform(PMaxExt, Vector3.UnitZ);

            ctlGraphics.DrawLine(myPen, (float)P0.X, (float)P0.Y, (float)P1.X, (float)P1.Y);

            // The highlight square marks the ray's untransformed origin.
            if (OnHighLight | m_HighlightSquares)
                _AddSmallSquare((float)ray.Origin.X, (float)ray.Origin.Y, false);

        }


        /// <summary>
        /// Draws an infinite construction line as one segment running 20 view diagonals each way
        /// from its origin, with the second end found by adding pi to the angle.
        /// </summary>
        private void DrawXLine(Entities.XLine xline)
        {


            // %% Find Angle
            double Angle = Vector3.AngleBetween(xline.Origin, (xline.Origin + xline.Direction));

            // %% Find Lenght
            double len = Vector2.Distance(LowerLeftCorner, UpperRightCorner) * 20.0;

            Vector3 PMaxExt = new Vector3((float)(xline.Origin.X + len * Math.Cos(Angle)), (float)(xline.Origin.Y + len * Math.Sin(Angle)), 0);
            Vector3 PMinExt = new Vector3((float)(xline.Origin.X + len * Math.Cos(Angle + Math.PI)), (float)(xline.Origin.Y + len * Math.Sin(Angle + Math.PI)), 0);

            // draw by point extension
            Vector3 P0 = _PointTransform(PMaxExt, Vector3.UnitZ);
            Vector3 P1 = _PointTransform(PMinExt, Vector3.UnitZ);

            ctlGraphics.DrawLine(myPen, (float)P0.X, (float)P0.Y, (float)P1.X, (float)P1.Y);

            if (OnHighLight | m_HighlightSquares)
                _AddSmallSquare((float)xline.Origin.X, (float)xline.Origin.Y, false);


        }

        /// <summary>
        /// Draws the leader's segments, its arrowhead (built in or from a block) and its hook line
        /// with a pen in the dimension-line color. It gathers the extents of these points into
        /// MinPointIns/MaxPointIns and stores them on the leader.
        /// </summary>
        private void DrawLeader(Entities.Leader leader)
        {
            // Create initial boundaries for text measurement
            MinPointIns = new Vector3(1E+20, 1E+20, 1E+20);
            MaxPointIns = new Vector3(-1E+20, -1E+20, -1E+20);

            Pen old_pen;
            AciColor old_color;

            // old_pen keeps the caller's pen object so it can be put back at the end; the pens
            // below are new objects.
            old_pen = myPen;
            myPen.Width = 0;
            old_color = leader.Color;

            // ByLayer takes the layer color. ByBlock takes BlockColor inside a block and
            // BlockDimensionColor outside one. Any other setting takes the style's color.
            // old_color is what ByBlock entities of an arrow block get.
            if (leader.Style.DimLineColor.IsByLayer)
            {
                myPen = new Pen(leader.Layer.Color.ToColor(), Pwidth);
                old_color = leader.Layer.Color;
            }
            else if (leader.Style.DimLineColor.IsByBlock)
            {
                if (isBlockEntity == true)
                    myPen = new Pen(BlockColor, Pwidth);
                else
                    myPen = new Pen(BlockDimensionColor, Pwidth);
            }
            else
            {
                myPen = new Pen(leader.Style.DimLineColor.ToColor(), Pwidth);
                old_color = leader.Style.DimLineColor;
            }

            myPen.Width = Pwidth;

            double ang = 0.0;
            // With fewer than two vertices nothing is drawn, but the reset extents are still
            // stored on the leader.
            if (leader.Vertexes.Count >= 2)
            {
                for (int j = 0; j <= leader.Vertexes.Count - 2; j++)
                {
                    Vector3 p0 = new Vector3(leader.Vertexes[j].X, leader.Vertexes[j].Y, 0.0);
                    // As in DrawLine, each point goes to _FindDrawingExtensionHeader before it is
                    // transformed and to _FindDrawingExtensionFromPoint after.
                    _FindDrawingExtensionHeader(p0);
                    p0 = _PointTransform(p0, leader.Normal);

                    Vector3 p1 = new Vector3(leader.Vertexes[j + 1].X, leader.Vertexes[j + 1].Y, 0.0);
                    _FindDrawingExtensionHeader(p1);
                    p1 = _PointTransform(p1, leader.Normal);

                    _FindDrawingExtensionFromPoint(p0, false);
                    _FindDrawingExtensionFromPoint(p1, false);

                    ctlGraphics.DrawLine(myPen, (float)p0.X, (float)p0.Y, (float)p1.X, (float)p1.Y);
                }


                // Draw ArrowHead
                if (leader.ShowArrowhead)
                {
                    Vector3 p0 = new Vector3(leader.Vertexes[0].X, leader.Vertexes[0].Y, 0.0);
                    Vector3 p1 = new Vector3(leader.Vertexes[1].X, leader.Vertexes[1].Y, 0.0);

                    // Rotation of the arrow head blocks
                    double Angle = MathHelper.Angle2Points(p0, p1);
                    ang = Angle + 180.0;

                    Angle = Angle * (Math.PI / 180.0);
                    // The built-in arrow is a filled triangle with its tip at vertex 0. Its base
                    // lies ArrowSize along the first segment with half-width ArrowSize/6; for
                    // ArrowSize 3, the base is 3 units out and its corners are 0.5 units to each
                    // side.
                    if (leader.Style.LeaderArrow == null)
                    {
                        var gl = new System.Drawing.Drawing2D.GraphicsPath();
                        var points = new PointF[4];
                        Vector3 VecPoint;

                        VecPoint = _PointTransform(p0, leader.Normal);
                        points[0].X = (float)VecPoint.X;
                        points[0].Y = (float)VecPoint.Y;

                        // Line shape
                        double u = 1.0;
                        double v = 6.0;
                        p1 = new Vector3
                        ((float)(leader.Vertexes[0].X + leader.Style.ArrowSize * u * Math.Cos(Angle) + leader.Style.ArrowSize * u / v * Math.Cos(Angle + Math.PI / 2.0)),
                        (float)(leader.Vertexes[0].Y + leader.Style.ArrowSize * u * Math.Sin(Angle) + leader.Style.ArrowSize * u / v * Math.Sin(Angle + Math.PI / 2.0)), 0.0);

                        VecPoint = _PointTransform(p1, leader.Normal);


                        points[1].X = (float)VecPoint.X;
                        points[1].Y = (float)VecPoint.Y;

                        // Point 2
                        Vector3 p2 = new Vector3
                        ((float)(leader.Vertexes[0].X + leader.Style.ArrowSize * u * Math.Cos(Angle) - leader.Style.ArrowSize * u / v * Math.Cos(Angle + Math.PI / 2.0)),
                        (float)(leader.Vertexes[0].Y + leader.Style.ArrowSize * u * Math.Sin(Angle) - leader.Style.ArrowSize * u / v * Math.Sin(Angle + Math.PI / 2.0)), 0.0);

                        VecPoint = _PointTransform(p2, leader.Normal);


                        points[2].X = (float)VecPoint.X;
                        points[2].Y = (float)VecPoint.Y;


                        // Close the polygon P0 P1 P2... P0
                        points[3].X = points[2].X;
                        points[3].Y = points[2].Y;


                        gl.AddPolygon(points);
                        var sb1 = new SolidBrush(myPen.Color);
                        ctlGraphics.FillPath(sb1, gl);
                        ctlGraphics.DrawPath(myPen, gl);
                    }

                    // Draw Line Hook
                    if (leader.HasHookline)
                    {
                        Vector3 H0 = leader.Hook.ToVector3();
                        _FindDrawingExtensionHeader(H0);
                        H0 = _PointTransform(H0, leader.Normal);

                        Vector3 H1;
                        double a4 = MathHelper.Angle2Points(p1, p0);
                        a4 = a4 * (Math.PI / 180.0);
                        // The hook runs (ArrowSize + ExtLineExtend) * TextHeight along +X when the
                        // angle from p1 to p0 lies in [90, 270) degrees, and along -X otherwise.
                        if (a4 >= Math.PI / 2.0 && a4 < 3.0 * Math.PI / 2.0)
                        {
                            H1 = leader.Hook.ToVector3() + new Vector3((leader.Style.ArrowSize + leader.Style.ExtLineExtend) * leader.Style.TextHeight, 0.0, 0.0);
                            _FindDrawingExtensionHeader(H1);
                            H1 = _PointTransform(H1, leader.Normal);
                        }
                        else
                        {
                            H1 = leader.Hook.ToVector3() - new Vector3((leader.Style.ArrowSize + leader.Style.ExtLineExtend) * leader.Style.TextHeight, 0.0, 0.0);
                            _FindDrawingExtensionHeader(H1);
                            H1 = _PointTransform(H1, leader.Normal);
                        }

                        _FindDrawingExtensionFromPoint(H0, false);
                        _FindDrawingExtensionFromPoint(H1, false);

                        ctlGraphics.DrawLine(myPen, (float)H0.X, (float)H0.Y, (float)H1.X, (float)H1.Y);
                    }

                    // Block arrow as LeaderArrow
                    if (leader.Style.LeaderArrow != null)
                    {
                        Block blk = leader.Style.LeaderArrow;

                        var ents = new List<EntityObject>();
                        foreach (EntityObject ent in blk.Entities)
                        {
                            ents.Add((EntityObject)ent.Clone());

                            // To avoid BYBLOCK situation
                            if (ent.Color.Index == 0)
                                ents[ents.Count - 1].Color = old_color;
                        }

                        // Transform the entities of the block to the position

                        m_DXFdoc.ModifyEntities(ents, blk.Origin.ToVector2(), p0.ToVector2() - blk.Origin.ToVector2(), 1, ang, null, "", "");

                        foreach (EntityObject ent in ents)
                        {
                            _DrawEntity(ent, null);
                        }

                    }


                }


            }
            // The extents gathered from the vertexes, hook and any arrow block become the leader's
            // stored extension.
            leader.MinExtension = MinPointIns;
            leader.MaxExtension = MaxPointIns;

            myPen = old_pen;
        }

        /// <summary>
        /// 3D Line
        /// </summary>
        /// <param name="line"></param>
        private void DrawLine(Line line)
        {
            // get the points in world coordinates
            Vector3 P0 = line.StartPoint;
            Vector3 P1 = line.EndPoint;
            Vector3 P2 = new Vector3();
            Vector3 P3 = new Vector3();

            _FindDrawingExtensionHeader(P0);
            _FindDrawingExtensionHeader(P1);

            P0 = _PointTransform(P0, Vector3.UnitZ);
            P1 = _PointTransform(P1, Vector3.UnitZ);

            _FindDrawingExtensionFromPoint(P0, false);
            _FindDrawingExtensionFromPoint(P1, false);

            // A line with zero thickness is a single segment. Otherwise P2 and P3 raise the end
            // and start by the thickness along world Z, and P0, P1, P2, P3 form the outline of the
            // extruded face for DrawRenderedPolygon.
            if (line.Thickness == 0.0)
            {
                // draw the line
                ctlGraphics.DrawLine(myPen, (float)P0.X, (float)P0.Y, (float)P1.X, (float)P1.Y);
            }
            else
            {
                P2 = line.EndPoint + new Vector3(0, 0, line.Thickness);
                _FindDrawingExtensionHeader(P2);
                P2 = _PointTransform(P2, Vector3.UnitZ);

                P3 = line.StartPoint + new Vector3(0, 0, line.Thickness);
                _FindDrawingExtensionHeader(P3);
                P3 = _PointTransform(P3, Vector3.UnitZ);

                _FindDrawingExtensionFromPoint(P2, false);
                _FindDrawingExtensionFromPoint(P3, false);
                DrawRenderedPolygon(P0, P1, P2, P3);
            }
        }

        #endregion
    }
}
