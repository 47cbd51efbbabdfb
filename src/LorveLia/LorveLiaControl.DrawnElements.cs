/*
 * Paints the control's own in-memory entity lists (points, lines, circles, arcs, polygons and
 * texts) onto ctlGraphics, mapping each model coordinate to the device through _PointTransform.
 * The lists are drawn in a fixed order, so later kinds paint over earlier ones. The drawing reads
 * shared control state: the graphics surface, the printing flag and plot settings, the point
 * sizes, the view direction and the trans matrix. Printing settings change only the pens used for
 * arcs. Regen redraws the loaded document with the before-drawing-changed event switched off for
 * that call, and WriteSVG exports the loaded DXF as SVG text.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LorveLia.Entities;

namespace LorveLia;

public partial class LorveLiaControl : UserControl
{



    #region DXF object lists

    #endregion DXF object lists

    #region Drawing variables

    #endregion Drawing Variables


    /// <summary>
    /// Returns at once when all six lists are empty. Otherwise it walks them in turn, using each
    /// entity's own Pen or a brush of that pen's colour. Any exception thrown inside the try ends
    /// the pass at the failing entity and is not passed to the caller, so entities already painted
    /// stay on screen.
    /// </summary>
    private void DrawNoDXF()
    {
        // This sub draws the entities of the drawing lists
        if (DrawPoints.Count + DrawLines.Count + DrawCircles.Count + DrawArcs.Count + DrawPolygons.Count +
            DrawTexts.Count == 0) return;

        // Pen used for arcs when printing
        Pen myPenToPlot = new( Color.Black, 0 );

        // Starts as a black pen of width 0, which GDI+ draws as a single-pixel line. It is
        // replaced with each entity's own pen before anything is drawn, so this initial value is
        // only used if a list is reached with no reassignment.
        Pen MyLayerPen = new Pen( Color.Black, 0 );

        // Picks the plot pen width: Pwidth by default, replaced by m_PlotPenWidth only when that
        // is positive. For example, Pwidth 1 and m_PlotPenWidth 0.5 give 0.5, while m_PlotPenWidth
        // 0 keeps 1.
        if (OnPrinting)
        {
            float width = Pwidth;
            if (m_PlotPenWidth > 0)
                width = m_PlotPenWidth;

            // All three modes build the same black pen of the chosen width. They differ only later
            // in the arc loop, where Grayscale and Color swap in a pen of the arc's own (mapped)
            // colour at this width.
            switch (m_PlotRendering)
            {
                case PlotRenderingType.Monochrome:
                {
                    // In Monochrome all object colors are mapped to black.
                    myPenToPlot = new Pen(Color.Black, width);
                    break;
                }
                case PlotRenderingType.GrayScale:
                {
                    // In Grayscale the color is mapped to gray, white is plotted black.
                    // The colour is taken from each arc's own pen below.
                    myPenToPlot = new Pen(Color.Black, width);
                    break;
                }
                case PlotRenderingType.Color:
                {
                    // White is plotted black. The colour is taken from each arc's own pen below.
                    myPenToPlot = new Pen(Color.Black, width);
                    break;
                }
            }
        }

        // Each section below transforms model coordinates with _PointTransform before drawing, so
        // the mapping must already be set up by the caller when this runs.
        try
        {
            // *************************************************************
            // Point entities
            // *************************************************************
            foreach (var pt in DrawPoints)
            {
                // Every point uses its own pen for outlines. The brush built from that pen's
                // colour fills the dot marks.
                MyLayerPen = pt.Pen;

                SolidBrush hatch = new (MyLayerPen.Color);

                // The mark geometry is chosen by the point's own Shape. Mark sizes are in model
                // units (pointsize) and pass through the transform, except the dot square, whose
                // psize is applied in device units after the transform.
                switch (pt.Shape)
                {
                        case Header.PointShape.Dot:
                            {
                                // FillRectangle puts the rectangle's top-left corner on the
                                // transformed point, so the dot extends psize to the right and
                                // down from the position rather than being centred on it.
                                var p = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                p = _PointTransform(p, Vector3.UnitZ);
                                ctlGraphics.FillRectangle(hatch, (float)p.X, (float)p.Y, psize, psize);
                                break;
                            }
                        case Header.PointShape.Cross:
                            {
                                var c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                // The cross diagonals reach half of pointsize along each axis.
                                // With pointsize 2 at (5,5), the strokes run (4,4)-(6,6) and
                                // (4,6)-(6,4).
                                var p1 = new Vector3(c.X - pointsize / 2, c.Y - pointsize / 2, c.Z);
                                var p2 = new Vector3(c.X + pointsize / 2, c.Y + pointsize / 2, c.Z);
                                var p3 = new Vector3(c.X - pointsize / 2, c.Y + pointsize / 2, c.Z);
                                var p4 = new Vector3(c.X + pointsize / 2, c.Y - pointsize / 2, c.Z);

                                p1 = _PointTransform(p1, Vector3.UnitZ);
                                p2 = _PointTransform(p2, Vector3.UnitZ);
                                p3 = _PointTransform(p3, Vector3.UnitZ);
                                p4 = _PointTransform(p4, Vector3.UnitZ);

                                // Each transformed end point is also handed to
                                // _FindDrawingExtensionFromPoint before the strokes are drawn.
                                _FindDrawingExtensionFromPoint(p1, false);
                                _FindDrawingExtensionFromPoint(p2, false);
                                _FindDrawingExtensionFromPoint(p3, false);
                                _FindDrawingExtensionFromPoint(p4, false);
                                ctlGraphics.DrawLine(MyLayerPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                                ctlGraphics.DrawLine(MyLayerPen, (float)p3.X, (float)p3.Y, (float)p4.X, (float)p4.Y);
                                break;
                            }
                        case Header.PointShape.Plus:
                            {
                                var c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                // The plus arms reach the full pointsize on each side. With
                                // pointsize 2 at (5,5), the strokes are (5,3)-(5,7) and then
                                // (3,5)-(7,5), so each stroke is twice as long as a cross
                                // diagonal's axis span.
                                var p1 = new Vector3(c.X, c.Y - pointsize, c.Z);
                                var p2 = new Vector3(c.X, c.Y + pointsize, c.Z);
                                p1 = _PointTransform(p1, Vector3.UnitZ);
                                p2 = _PointTransform(p2, Vector3.UnitZ);
                                _FindDrawingExtensionFromPoint(p1, false);
                                _FindDrawingExtensionFromPoint(p2, false);
                                ctlGraphics.DrawLine(MyLayerPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);

                                // The same p1 and p2 variables are reused for the horizontal
                                // stroke, so the vertical stroke must be drawn before they are
                                // overwritten.
                                p1 = new Vector3(c.X - pointsize, c.Y, c.Z);
                                p2 = new Vector3(c.X + pointsize, c.Y, c.Z);
                                p1 = _PointTransform(p1, Vector3.UnitZ);
                                p2 = _PointTransform(p2, Vector3.UnitZ);
                                _FindDrawingExtensionFromPoint(p1, false);
                                _FindDrawingExtensionFromPoint(p2, false);
                                ctlGraphics.DrawLine(MyLayerPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                                break;
                            }
                        case Header.PointShape.Line:
                            {
                                // Draws a single vertical tick from the centre upward by half of
                                // pointsize, in model Y.
                                var c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                var p1 = c;
                                var p2 = new Vector3(c.X, c.Y + pointsize / 2, c.Z);
                                p1 = _PointTransform(p1, Vector3.UnitZ);
                                p2 = _PointTransform(p2, Vector3.UnitZ);
                                _FindDrawingExtensionFromPoint(p1, false);
                                _FindDrawingExtensionFromPoint(p2, false);
                                ctlGraphics.DrawLine(MyLayerPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                                break;
                            }
                        case Header.PointShape.CircleDot:
                        case Header.PointShape.CircleEmpty:
                        case Header.PointShape.CirclePlus:
                        case Header.PointShape.CircleCross:
                        case Header.PointShape.CircleLine:
                            {
                                // Approximates the circle with 8 samples. 360 / 8 is integer
                                // division and gives exactly 45, so the samples sit at 0°, 45° and
                                // so on up to 315°, each at radius pointsize.
                                var P = new PointF[8];
                                double sng = 360 / P.Length;
                                for (var i = 0; i <= P.Length - 1; i++)
                                {
                                    var c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                    var p = new Vector3(c.X + pointsize * System.Math.Cos(sng * i * MathHelper.DegToRad),
                                        c.Y + pointsize * System.Math.Sin(sng * i * MathHelper.DegToRad), c.Z);
                                    // The untransformed sample goes to _FindDrawingExtensionHeader
                                    // and the transformed one to _FindDrawingExtensionFromPoint,
                                    // so the order of these calls around _PointTransform matters.
                                    _FindDrawingExtensionHeader(p);
                                    p = _PointTransform(p, Vector3.UnitZ);
                                    _FindDrawingExtensionFromPoint(p, false);
                                    P[i] = p.ToPointF();
                                }

                                // DrawClosedCurve joins the last sample back to the first, so the
                                // 315° sample connects to 0° and no ninth point is needed.
                                DrawClosedCurve(ctlGraphics, MyLayerPen, P);
                                // The inner decoration of the circle shapes is selected by the
                                // document's PdMode value, not by pt.Shape. Each of these tests
                                // matches at most one mode, so at most one decoration is added.
                                if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CircleDot)
                                {
                                    var c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                    var p = new Vector3(c.X, c.Y, 0);
                                    p = _PointTransform(p, Vector3.UnitZ);
                                    ctlGraphics.FillRectangle(hatch, (float)p.X, (float)p.Y, psize, psize);
                                }

                                if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CirclePlus)
                                {
                                    var c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                    var p1 = new Vector3(c.X, c.Y - pointsize, c.Z);
                                    var p2 = new Vector3(c.X, c.Y + pointsize, c.Z);
                                    p1 = _PointTransform(p1, Vector3.UnitZ);
                                    p2 = _PointTransform(p2, Vector3.UnitZ);
                                    _FindDrawingExtensionFromPoint(p1, false);
                                    _FindDrawingExtensionFromPoint(p2, false);
                                    ctlGraphics.DrawLine(MyLayerPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);

                                    p1 = new Vector3(c.X - pointsize, c.Y, c.Z);
                                    p2 = new Vector3(c.X + pointsize, c.Y, c.Z);
                                    p1 = _PointTransform(p1, Vector3.UnitZ);
                                    p2 = _PointTransform(p2, Vector3.UnitZ);
                                    _FindDrawingExtensionFromPoint(p1, false);
                                    _FindDrawingExtensionFromPoint(p2, false);
                                    ctlGraphics.DrawLine(MyLayerPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                                }

                                if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CircleCross)
                                {
                                    var c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                    var p1 = new Vector3(c.X - pointsize / 2, c.Y - pointsize / 2, c.Z);
                                    var p2 = new Vector3(c.X + pointsize / 2, c.Y + pointsize / 2, c.Z);
                                    var p3 = new Vector3(c.X - pointsize / 2, c.Y + pointsize / 2, c.Z);
                                    var p4 = new Vector3(c.X + pointsize / 2, c.Y - pointsize / 2, c.Z);

                                    p1 = _PointTransform(p1, Vector3.UnitZ);
                                    p2 = _PointTransform(p2, Vector3.UnitZ);
                                    p3 = _PointTransform(p3, Vector3.UnitZ);
                                    p4 = _PointTransform(p4, Vector3.UnitZ);

                                    _FindDrawingExtensionFromPoint(p1, false);
                                    _FindDrawingExtensionFromPoint(p2, false);
                                    _FindDrawingExtensionFromPoint(p3, false);
                                    _FindDrawingExtensionFromPoint(p4, false);
                                    ctlGraphics.DrawLine(MyLayerPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                                    ctlGraphics.DrawLine(MyLayerPen, (float)p3.X, (float)p3.Y, (float)p4.X, (float)p4.Y);
                                }

                                if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CircleLine)
                                {
                                    var c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                    var p1 = c;
                                    // The tick reaches the full pointsize above the centre, which
                                    // is the circle's radius, so it touches the top of the
                                    // outline.
                                    var p2 = new Vector3(c.X, c.Y + pointsize, c.Z);
                                    p1 = _PointTransform(p1, Vector3.UnitZ);
                                    p2 = _PointTransform(p2, Vector3.UnitZ);
                                    _FindDrawingExtensionFromPoint(p1, false);
                                    _FindDrawingExtensionFromPoint(p2, false);
                                    ctlGraphics.DrawLine(MyLayerPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                                }

                                break;
                            }
                        case Header.PointShape.SquareDot:
                        case Header.PointShape.SquareEmpty:
                        case Header.PointShape.SquarePlus:
                        case Header.PointShape.SquareCross:
                        case Header.PointShape.SquareLine:
                            {
                                var c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                // The corners are ±pointsize around the centre, listed
                                // counter-clockwise in model space, giving a square of side 2 ×
                                // pointsize. With pointsize 1 at (0,0), the corners are (-1,-1),
                                // (1,-1), (1,1) and (-1,1).
                                var p1 = new Vector3(c.X - pointsize, c.Y - pointsize, c.Z);
                                var p2 = new Vector3(c.X + pointsize, c.Y - pointsize, c.Z);
                                var p3 = new Vector3(c.X + pointsize, c.Y + pointsize, c.Z);
                                var p4 = new Vector3(c.X - pointsize, c.Y + pointsize, c.Z);

                                p1 = _PointTransform(p1, Vector3.UnitZ);
                                p2 = _PointTransform(p2, Vector3.UnitZ);
                                p3 = _PointTransform(p3, Vector3.UnitZ);
                                p4 = _PointTransform(p4, Vector3.UnitZ);

                                _FindDrawingExtensionFromPoint(p1, false);
                                _FindDrawingExtensionFromPoint(p2, false);
                                _FindDrawingExtensionFromPoint(p3, false);
                                _FindDrawingExtensionFromPoint(p4, false);
                                // The four strokes p1-p2, p2-p3, p3-p4 and p4-p1 close the
                                // outline.
                                ctlGraphics.DrawLine(MyLayerPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                                ctlGraphics.DrawLine(MyLayerPen, (float)p2.X, (float)p2.Y, (float)p3.X, (float)p3.Y);
                                ctlGraphics.DrawLine(MyLayerPen, (float)p3.X, (float)p3.Y, (float)p4.X, (float)p4.Y);
                                ctlGraphics.DrawLine(MyLayerPen, (float)p4.X, (float)p4.Y, (float)p1.X, (float)p1.Y);

                                if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.SquareDot)
                                {
                                    // c is the block-level variable declared for this case, so it
                                    // is reassigned here instead of being redeclared.
                                    c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                    var p = new Vector3(c.X, c.Y, 0);
                                    p = _PointTransform(p, Vector3.UnitZ);
                                    ctlGraphics.FillRectangle(hatch, (float)p.X, (float)p.Y, psize, psize);
                                }

                                if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.SquarePlus)
                                {
                                    c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                    var p1_ = new Vector3(c.X, c.Y - pointsize, c.Z);
                                    var p2_ = new Vector3(c.X, c.Y + pointsize, c.Z);
                                    p1_ = _PointTransform(p1_, Vector3.UnitZ);
                                    p2_ = _PointTransform(p2_, Vector3.UnitZ);
                                    _FindDrawingExtensionFromPoint(p1_, false);
                                    _FindDrawingExtensionFromPoint(p2_, false);
                                    ctlGraphics.DrawLine(MyLayerPen, (float)p1_.X, (float)p1_.Y, (float)p2_.X,
                                        (float)p2_.Y);

                                    var p3_ = new Vector3(c.X - pointsize, c.Y, c.Z);
                                    var p4_ = new Vector3(c.X + pointsize, c.Y, c.Z);
                                    p3_ = _PointTransform(p3_, Vector3.UnitZ);
                                    p4_ = _PointTransform(p4_, Vector3.UnitZ);
                                    _FindDrawingExtensionFromPoint(p3_, false);
                                    _FindDrawingExtensionFromPoint(p4_, false);
                                    ctlGraphics.DrawLine(MyLayerPen, (float)p3_.X, (float)p3_.Y, (float)p4_.X,
                                        (float)p4_.Y);
                                }

                                if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.SquareCross)
                                {
                                    c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                    var p1_ = new Vector3(c.X - pointsize / 2, c.Y - pointsize / 2, c.Z);
                                    var p2_ = new Vector3(c.X + pointsize / 2, c.Y + pointsize / 2, c.Z);
                                    var p3_ = new Vector3(c.X - pointsize / 2, c.Y + pointsize / 2, c.Z);
                                    var p4_ = new Vector3(c.X + pointsize / 2, c.Y - pointsize / 2, c.Z);

                                    p1_ = _PointTransform(p1_, Vector3.UnitZ);
                                    p2_ = _PointTransform(p2_, Vector3.UnitZ);
                                    p3_ = _PointTransform(p3_, Vector3.UnitZ);
                                    p4_ = _PointTransform(p4_, Vector3.UnitZ);

                                    _FindDrawingExtensionFromPoint(p1_, false);
                                    _FindDrawingExtensionFromPoint(p2_, false);
                                    _FindDrawingExtensionFromPoint(p3_, false);
                                    _FindDrawingExtensionFromPoint(p4_, false);
                                    ctlGraphics.DrawLine(MyLayerPen, (float)p1_.X, (float)p1_.Y, (float)p2_.X,
                                        (float)p2_.Y);
                                    ctlGraphics.DrawLine(MyLayerPen, (float)p3_.X, (float)p3_.Y, (float)p4_.X,
                                        (float)p4_.Y);
                                }

                                if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.SquareLine)
                                {
                                    c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                    var p1_ = c;
                                    var p2_ = new Vector3(c.X, c.Y + pointsize, c.Z);
                                    p1_ = _PointTransform(p1_, Vector3.UnitZ);
                                    p2_ = _PointTransform(p2_, Vector3.UnitZ);
                                    _FindDrawingExtensionFromPoint(p1_, false);
                                    _FindDrawingExtensionFromPoint(p2_, false);
                                    ctlGraphics.DrawLine(MyLayerPen, (float)p1_.X, (float)p1_.Y, (float)p2_.X,
                                        (float)p2_.Y);
                                }

                                break;
                            }
                        case Header.PointShape.CircleSquareDot:
                        case Header.PointShape.CircleSquareEmpty:
                        case Header.PointShape.CircleSquarePlus:
                        case Header.PointShape.CircleSquareCross:
                        case Header.PointShape.CircleSquareLine:
                            {
                                // Same 8-sample, 45° circle as the circle shapes. Here only the
                                // transformed samples are collected. The extension helpers get
                                // just the square corners below, and those corners already enclose
                                // a circle of radius pointsize.
                                var P2 = new PointF[8];
                                double sng = 360 / P2.Length;
                                for (var i = 0; i <= P2.Length - 1; i++)
                                {
                                    var c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                    var p = new Vector3(c.X + pointsize * System.Math.Cos(sng * i * MathHelper.DegToRad),
                                        c.Y + pointsize * System.Math.Sin(sng * i * MathHelper.DegToRad), c.Z);
                                    p = _PointTransform(p, Vector3.UnitZ);
                                    P2[i] = p.ToPointF();
                                }

                                DrawClosedCurve(ctlGraphics, MyLayerPen, P2);

                                // The square of half-side pointsize circumscribes the circle,
                                // touching it at 0°, 90°, 180° and 270°.
                                var a = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                var p1 = new Vector3(a.X - pointsize, a.Y - pointsize, a.Z);
                                var p2 = new Vector3(a.X + pointsize, a.Y - pointsize, a.Z);
                                var p3 = new Vector3(a.X + pointsize, a.Y + pointsize, a.Z);
                                var p4 = new Vector3(a.X - pointsize, a.Y + pointsize, a.Z);

                                p1 = _PointTransform(p1, Vector3.UnitZ);
                                p2 = _PointTransform(p2, Vector3.UnitZ);
                                p3 = _PointTransform(p3, Vector3.UnitZ);
                                p4 = _PointTransform(p4, Vector3.UnitZ);

                                _FindDrawingExtensionFromPoint(p1, false);
                                _FindDrawingExtensionFromPoint(p2, false);
                                _FindDrawingExtensionFromPoint(p3, false);
                                _FindDrawingExtensionFromPoint(p4, false);
                                ctlGraphics.DrawLine(MyLayerPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                                ctlGraphics.DrawLine(MyLayerPen, (float)p2.X, (float)p2.Y, (float)p3.X, (float)p3.Y);
                                ctlGraphics.DrawLine(MyLayerPen, (float)p3.X, (float)p3.Y, (float)p4.X, (float)p4.Y);
                                ctlGraphics.DrawLine(MyLayerPen, (float)p4.X, (float)p4.Y, (float)p1.X, (float)p1.Y);

                                // As with the other groups, the inner decoration is picked from
                                // the document's PdMode value.
                                if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CircleSquareDot)
                                {
                                    var c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                    c = _PointTransform(c, Vector3.UnitZ);
                                    ctlGraphics.FillRectangle(hatch, (float)c.X, (float)c.Y, psize, psize);
                                }

                                if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CircleSquarePlus)
                                {
                                    var c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                    var p1_ = new Vector3(c.X, c.Y - pointsize, c.Z);
                                    var p2_ = new Vector3(c.X, c.Y + pointsize, c.Z);
                                    p1_ = _PointTransform(p1_, Vector3.UnitZ);
                                    p2_ = _PointTransform(p2_, Vector3.UnitZ);
                                    _FindDrawingExtensionFromPoint(p1_, false);
                                    _FindDrawingExtensionFromPoint(p2_, false);
                                    ctlGraphics.DrawLine(MyLayerPen, (float)p1_.X, (float)p1_.Y, (float)p2_.X,
                                        (float)p2_.Y);

                                    p1_ = new Vector3(c.X - pointsize, c.Y, c.Z);
                                    p2_ = new Vector3(c.X + pointsize, c.Y, c.Z);
                                    p1_ = _PointTransform(p1_, Vector3.UnitZ);
                                    p2_ = _PointTransform(p2_, Vector3.UnitZ);
                                    _FindDrawingExtensionFromPoint(p1_, false);
                                    _FindDrawingExtensionFromPoint(p2_, false);
                                    ctlGraphics.DrawLine(MyLayerPen, (float)p1_.X, (float)p1_.Y, (float)p2_.X,
                                        (float)p2_.Y);
                                }

                                if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CircleSquareCross)
                                {
                                    var c = new Vector3(pt.Position.X, pt.Position.Y, 0);

                                    var p1_ = new Vector3(c.X - pointsize / 2, c.Y - pointsize / 2, c.Z);
                                    var p2_ = new Vector3(c.X + pointsize / 2, c.Y + pointsize / 2, c.Z);
                                    var p3_ = new Vector3(c.X - pointsize / 2, c.Y + pointsize / 2, c.Z);
                                    var p4_ = new Vector3(c.X + pointsize / 2, c.Y - pointsize / 2, c.Z);

                                    p1_ = _PointTransform(p1_, Vector3.UnitZ);
                                    p2_ = _PointTransform(p2_, Vector3.UnitZ);
                                    p3_ = _PointTransform(p3_, Vector3.UnitZ);
                                    p4_ = _PointTransform(p4_, Vector3.UnitZ);

                                    _FindDrawingExtensionFromPoint(p1_, false);
                                    _FindDrawingExtensionFromPoint(p2_, false);
                                    _FindDrawingExtensionFromPoint(p3_, false);
                                    _FindDrawingExtensionFromPoint(p4_, false);
                                    ctlGraphics.DrawLine(MyLayerPen, (float)p1_.X, (float)p1_.Y, (float)p2_.X,
                                        (float)p2_.Y);
                                    ctlGraphics.DrawLine(MyLayerPen, (float)p3_.X, (float)p3_.Y, (float)p4_.X,
                                        (float)p4_.Y);
                                }

                                if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CircleSquareLine)
                                {
                                    var c = new Vector3(pt.Position.X, pt.Position.Y, 0);
                                    var p1_ = c;
                                    var p2_ = new Vector3(c.X, c.Y + pointsize, c.Z);
                                    p1_ = _PointTransform(p1_, Vector3.UnitZ);
                                    p2_ = _PointTransform(p2_, Vector3.UnitZ);
                                    _FindDrawingExtensionFromPoint(p1_, false);
                                    _FindDrawingExtensionFromPoint(p2_, false);
                                    ctlGraphics.DrawLine(MyLayerPen, (float)p1_.X, (float)p1_.Y, (float)p2_.X,
                                        (float)p2_.Y);
                                }

                                break;
                            }
                    }
            }

            // ********************************************************
            // lines
            // ********************************************************
            foreach (var ln in DrawLines)
            {
                 // Only X and Y are read; both ends are placed at Z = 0 before transforming.
                 var  p1 = new Vector3(ln.StartPoint.X, ln.StartPoint.Y, 0);
                 var p2 = new Vector3(ln.EndPoint.X, ln.EndPoint.Y, 0);
                
                p1 = _PointTransform(p1, Vector3.UnitZ);
                p2 = _PointTransform(p2, Vector3.UnitZ);
                MyLayerPen = ln.Pen;
                 // Lines go through neither extension helper; they are drawn directly with their
                 // own pen.
                 ctlGraphics.DrawLine(MyLayerPen, p1.ToPointF(), p2.ToPointF());
            }

            // ********************************************************
            // Circles
            // ********************************************************
            foreach (var cr in DrawCircles)
            {
                MyLayerPen = cr.Pen;

                // Uses 36 samples at 10° steps. i runs from 0 to 35, covering 0° through 350°, and
                // the closed curve or fill supplies the last 10° back to 0°.
                var V = new PointF[36];
                for (var i = 0; i <= V.Length - 1; i++)
                {
                    var p = new Vector3(cr.Center.X + cr.Radius * System.Math.Cos(10 * i * MathHelper.DegToRad),
                        cr.Center.Y + cr.Radius * System.Math.Sin(10 * i * MathHelper.DegToRad), 0);
                    var pTrans = _PointTransform(p, Vector3.UnitZ);
                    V[i].X = (float)pTrans.X;
                    V[i].Y = (float)pTrans.Y;
                }

                // A filled circle uses a brush of the pen's colour and paints no separate outline.
                // An unfilled circle draws only the outline.
                if (cr.Filled)
                {
                    var hatch = new SolidBrush(MyLayerPen.Color);
                    ctlGraphics.FillClosedCurve(hatch, V);
                }
                else
                    DrawClosedCurve(ctlGraphics, MyLayerPen, V);
            }

            // ********************************************************
            // Arcs
            // ********************************************************
            foreach (var arc in DrawArcs)
            {
                MyLayerPen = arc.Pen;
                // Angles are in degrees; they are converted with DegToRad when sampling.
                var StartAngle = arc.StartAngle;
                var EndAngle = arc.EndAngle;

                // Both angles being zero is read as a full circle, from 0° to 360°.
                if (StartAngle == 0 && EndAngle == 0)
                {
                    StartAngle = 0;
                    EndAngle = 360;
                }

                // Any other pair of equal angles has no sweep, so the arc is skipped.
                if (StartAngle == EndAngle) continue;
                // Keeps the sweep counter-clockwise through 0°. For example, start 350 and end 10
                // become 350 to 370, a 20° sweep.
                if (EndAngle < StartAngle)
                    EndAngle += 360;

                var V = new PointF[36];
                // Uses 36 samples including both end points, so there are 35 intervals. For
                // example, 0° to 70° gives a step of 2°.
                var sng = (EndAngle - StartAngle) / (V.Length - 1);
                for (var i = 0; i <= V.Length - 1; i++)
                {
                    // At i = 35 the angle equals EndAngle, so the last sample lands exactly on the
                    // arc's end.
                    var ang = i * sng + StartAngle;
                    var p = new Vector3(arc.Center.X + arc.Radius * System.Math.Cos(ang * MathHelper.DegToRad),
                        arc.Center.Y + arc.Radius * System.Math.Sin(ang * MathHelper.DegToRad), 0);
                    p = _PointTransform(p, Vector3.UnitZ);
                    V[i].X = (float)p.X;
                    V[i].Y = (float)p.Y;
                }

                // Only when printing are the arc pens replaced. In Monochrome the black plot pen
                // is used as is.
                if (OnPrinting)
                {
                    MyLayerPen = myPenToPlot;
                    if (m_PlotRendering == PlotRenderingType.GrayScale || m_PlotRendering == PlotRenderingType.Color)
                    {
                        var plotColor = arc.Pen.Color;
                        // Color.Name yields a known name such as "White" or an ARGB hex string
                        // such as "ffffffff", so both spellings are tested in lower case. White
                        // maps to black so it shows on paper, and other colours are grayed only in
                        // Grayscale mode.
                        if (plotColor.Name.ToLower() == "ffffffff" || plotColor.Name.ToLower() == "white")
                            plotColor = Color.Black;
                        else if (m_PlotRendering == PlotRenderingType.GrayScale)
                            plotColor = _GetGrayValue(plotColor);
                        // Builds a pen in the chosen plot colour at the plot width.
                        MyLayerPen = new Pen(plotColor, myPenToPlot.Width);
                    }
                }
                else
                    MyLayerPen = arc.Pen;

                // DrawCurve leaves the shape open, so the arc's two ends are not joined.
                DrawCurve(ctlGraphics, MyLayerPen, V);
            }

            // ********************************************************
            // Polygons
            // ********************************************************
            foreach (var pl in DrawPolygons)
            {
                MyLayerPen = pl.Pen;
                // When viewing straight down Z, the stored vertexes are drawn as they are, with no
                // _PointTransform. Any other view direction sends every vertex through the
                // transform at Z = 0.
                if (ViewDirection == Vector3.UnitZ)
                {
                    if (pl.Filled)
                    {
                        SolidBrush hatch = new (MyLayerPen.Color);
                        ctlGraphics.FillPolygon(hatch, pl.Vertexes);
                    }
                    else
                    {
                        ctlGraphics.DrawPolygon(MyLayerPen, pl.Vertexes);
                    }
                }
                else
                {
                    // The output array has one entry per vertex and matches pl.Vertexes index for
                    // index.
                    var V = new PointF[pl.Vertexes.Length];
                    for (var i = 0; i <= pl.Vertexes.Length - 1; i++)
                    {
                        var p = new Vector3(pl.Vertexes[i].X, pl.Vertexes[i].Y, 0);
                        p = _PointTransform(p, Vector3.UnitZ);
                        V[i].X = (float)p.X;
                        V[i].Y = (float)p.Y;
                    }

                    if (pl.Filled)
                    {
                         SolidBrush hatch = new (MyLayerPen.Color);
                        ctlGraphics.FillPolygon(hatch, V);
                    }
                    else
                        ctlGraphics.DrawPolygon(MyLayerPen, V);
                }
            }

            // ********************************************************
            // Texts
            // ********************************************************
            foreach (var txt in DrawTexts)
            {
                // Only the horizontal alignment is derived from the text's alignment: the centre
                // variants and Middle give Center, the right variants give Far, and every other
                // value gives Near.
                StringFormat strFormat = StringFormat.GenericTypographic;
                switch (txt.TextAlignment)
                {
                    case TextAlignment.TopCenter:
                    case TextAlignment.MiddleCenter:
                    case TextAlignment.BottomCenter:
                    case TextAlignment.BaselineCenter:
                    case TextAlignment.Middle:
                        strFormat.Alignment = StringAlignment.Center;
                        break;
                    case TextAlignment.TopRight:
                    case TextAlignment.MiddleRight:
                    case TextAlignment.BottomRight:
                    case TextAlignment.BaselineRight:
                        strFormat.Alignment = StringAlignment.Far;
                        break;
                    default:
                        strFormat.Alignment = StringAlignment.Near;
                        break;
                }

                var P = txt.Position;

                // The matrix mirrors Y. Because Translate prepends, points are shifted first and
                // then mirrored, giving y' = size + 2·P.Y − y. With P.Y = 10 and size 5, y = 10
                // maps to 15 and y = 15 maps to 10, so the text is turned over within its own band
                // [P.Y, P.Y + size].
                var pm = new System.Drawing.Drawing2D.Matrix(1, 0, 0, -1, 0, 0);
                float size = txt.TextHeight;
                pm.Translate(0, -size - (float)P.Y * 2f);


                // RotateAt also prepends, so the rotation about P is applied to the path before
                // the mirror. The mirror reverses the turning direction, which is why the angle is
                // negated here.
                if (txt.Rotation != 0)
                    pm.RotateAt(-txt.Rotation, P);

                // Add the text to the path
                var gp = new GraphicsPath();

                // The font family always comes from the control's own Font name; only the style
                // and height come from the text entity.
                FontFamily ft = null;
                ft = new FontFamily(this.Font.Name);

                // The style enum is passed to AddString as its integer value.
                var fontStyle = (int)txt.Style;

                // The glyph outlines are built at P with height size in model units. Then pm
                // rotates and mirrors them, all before the view transform.
                AddString(gp, txt.Text, ft, fontStyle, size, P, strFormat);
                gp.Transform(pm);

                // transform the graphics path according to graphic dimensions
                if (trans != Matrix.Identity)
                {
                    // offset is where the model origin lands after _PointTransform.
                    Vector3 offset = Vector3.Zero;
                    offset = _PointTransform(offset, Vector3.UnitZ);
                    // Only the 2×2 part of trans combined with the arbitrary-axis matrix for Z is
                    // used, with M21 and M12 placed in swapped GDI+ slots, and offset goes in as
                    // the translation.
                    var arbitraryMatrix = trans * MathHelper.ArbitraryAxis(Vector3.UnitZ);
                    // create a new transform for the current arbitrary axis
                    var tgp = new System.Drawing.Drawing2D.Matrix((float)arbitraryMatrix.M11, (float)arbitraryMatrix.M21,
                        (float)arbitraryMatrix.M12, (float)arbitraryMatrix.M22,
                        (float)offset.X, (float)offset.Y);
                    // The prepended translate shifts points by −offset first. So a point p becomes
                    // (p − offset)·L + offset, meaning the linear part acts around the transformed
                    // origin.
                    tgp.Translate(-(float)offset.X, -(float)offset.Y);
                    gp.Transform(tgp);
                }

                // Glyphs are filled with the text pen's colour rather than stroked.
                var hatch = new SolidBrush(txt.Pen.Color);
                ctlGraphics.FillPath(hatch, gp);


            }
        }
        catch
        {
                
        }

    }

    /// <summary>
    /// Refreshes the current drawing
    /// </summary>
    public void Regen()
    {
        // The flag is raised before DrawDXF and cleared after it, so the before-drawing-changed
        // event is held off only for the duration of this redraw.
        Global.StopBeforeDrawingChangedEvent = true;  //Disable Before drawing change event
        DrawDXF();
        Global.StopBeforeDrawingChangedEvent = false; //re Enable Before drawing change event
    }

    /// <summary>
    /// Generates the SVG code for the current drawing.
    /// </summary>
    /// <param name="SVGFileName">Path and name of the resulting SVG file</param>
    /// <param name="Units">Requested units of SVG file</param>
    public bool WriteSVG(string SVGFileName, SVGUnits Units = SVGUnits.Pixel)
    {
        // Writes the full SVG text returned by ToSVG, replacing any existing file at that path.
        // Errors from File.WriteAllText propagate to the caller, so whenever the method returns,
        // it returns true.
        File.WriteAllText(SVGFileName, myDXF.DXF.ToSVG(Units));
        return true;
    }
}
