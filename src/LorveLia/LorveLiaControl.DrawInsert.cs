/*
 * Renders three kinds of drawing entity onto the control's `ctlGraphics`: point markers, circles
 * and block inserts. Most vertices go through the same sequence. The untransformed world point is
 * passed to `_FindDrawingExtensionHeader`. `_PointTransform` then maps it to screen coordinates,
 * the screen point is passed to `_FindDrawingExtensionFromPoint`, and it is drawn with `myPen`.
 * `DrawInsert` keeps its running transform in shared fields (`BlockPos`, `BlockTrans`,
 * `BlockNormal`, `BlockScale`, `BlockRotation`) and leaves them set while `_DrawEntity` draws each
 * block member. After each array cell it puts them back to their `*Init` values.
 */
using LorveLia;
using LorveLia.Blocks;
using LorveLia.Entities;
using Microsoft.VisualBasic;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Printing;
using System.Resources;
using System.Windows.Forms;

namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        /// <summary>
        /// Draws one point marker in the shape selected by the document's `PdMode`. `pointsize` is
        /// added to world coordinates before `_PointTransform`, so it is a drawing-unit offset.
        /// `psize` is passed straight to `FillRectangle` after the transform, so it is a screen
        /// size. Composite shapes draw an outline (circle, square or both) and then one inner mark
        /// picked by separate `PdMode` checks.
        /// </summary>
        private void DrawPoint(LorveLia.Entities.Point point)
        {
            // `Empty` returns before any extension call, so such points draw nothing and do not
            // feed the extension methods.
            if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.Empty) { return; }
            // The brush takes the pen's current color, so filled dots match the stroked parts of
            // the marker.
            var myBrush = new SolidBrush(myPen.Color);
            // Shared by the two circle branches, which both use 360 / 8 = 45 degrees per vertex.
            double angle;
            switch (m_DXFdoc.DrawingVariables.PdMode)
            {
                // `Dot`: a `psize` square whose top-left corner is the transformed position, so
                // the dot extends right of and below the exact screen point.
                case Header.PointShape.Dot:
                    Vector3 orig1 = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                    // The raw point goes to the header extension method before the transform. The
                    // transformed point goes to `_FindDrawingExtensionFromPoint` with `false`
                    // after it. The same order is repeated for each vertex below.
                    _FindDrawingExtensionHeader(orig1);
                    orig1 = _PointTransform(orig1, Vector3.UnitZ);
                    ctlGraphics.FillRectangle(myBrush, (float)orig1.X, (float)orig1.Y, psize, psize);
                    _FindDrawingExtensionFromPoint(orig1, false);
                    break;
                case Header.PointShape.Cross:
                    {
                        Vector3 c11a = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                        // `Cross`: two diagonals reaching `pointsize / 2` each way. With position
                        // (10,10) and `pointsize` 2, the corners are (9,9), (11,11), (9,11) and
                        // (11,9).
                        Vector3 c11b = new Vector3(c11a.X - (pointsize / 2), c11a.Y - (pointsize / 2), c11a.Z);
                        Vector3 c11c = new Vector3(c11a.X + (pointsize / 2), c11a.Y + (pointsize / 2), c11a.Z);
                        Vector3 c11d = new Vector3(c11a.X - (pointsize / 2), c11a.Y + (pointsize / 2), c11a.Z);
                        Vector3 c11e = new Vector3(c11a.X + (pointsize / 2), c11a.Y - (pointsize / 2), c11a.Z);
                        _FindDrawingExtensionHeader(c11b);
                        _FindDrawingExtensionHeader(c11c);
                        _FindDrawingExtensionHeader(c11d);
                        _FindDrawingExtensionHeader(c11e);
                        c11b = _PointTransform(c11b, Vector3.UnitZ);
                        c11c = _PointTransform(c11c, Vector3.UnitZ);
                        c11d = _PointTransform(c11d, Vector3.UnitZ);
                        c11e = _PointTransform(c11e, Vector3.UnitZ);
                        _FindDrawingExtensionFromPoint(c11b, false);
                        _FindDrawingExtensionFromPoint(c11c, false);
                        _FindDrawingExtensionFromPoint(c11d, false);
                        _FindDrawingExtensionFromPoint(c11e, false);
                        // The first stroke joins lower-left to upper-right in world space. The
                        // second joins upper-left to lower-right.
                        ctlGraphics.DrawLine(myPen, (float)c11b.X, (float)c11b.Y, (float)c11c.X, (float)c11c.Y);
                        ctlGraphics.DrawLine(myPen, (float)c11d.X, (float)c11d.Y, (float)c11e.X, (float)c11e.Y);
                    }
                    break;
                case Header.PointShape.Plus:
                    {
                        Vector3 c11 = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                        // `Plus` arms reach a full `pointsize` each way, so with `pointsize` 2 the
                        // vertical bar runs from y-2 to y+2. That makes it twice the reach of the
                        // cross arms.
                        Vector3 c12 = new Vector3(c11.X, c11.Y - pointsize, c11.Z);
                        Vector3 c13 = new Vector3(c11.X, c11.Y + pointsize, c11.Z);
                        _FindDrawingExtensionHeader(c12);
                        _FindDrawingExtensionHeader(c13);
                        c12 = _PointTransform(c12, Vector3.UnitZ);
                        c13 = _PointTransform(c13, Vector3.UnitZ);
                        _FindDrawingExtensionFromPoint(c12, false);
                        _FindDrawingExtensionFromPoint(c13, false);
                        ctlGraphics.DrawLine(myPen, (float)c12.X, (float)c12.Y, (float)c13.X, (float)c13.Y);
                        // The horizontal bar is built and reported like the vertical one: each end
                        // is passed to the header method, transformed, then passed to the
                        // screen-point method.
                        Vector3 c14 = new Vector3(c11.X - pointsize, c11.Y, c11.Z);
                        Vector3 c15 = new Vector3(c11.X + pointsize, c11.Y, c11.Z);
                        _FindDrawingExtensionHeader(c14);
                        _FindDrawingExtensionHeader(c15);
                        c14 = _PointTransform(c14, Vector3.UnitZ);
                        c15 = _PointTransform(c15, Vector3.UnitZ);
                        _FindDrawingExtensionFromPoint(c14, false);
                        _FindDrawingExtensionFromPoint(c15, false);
                        ctlGraphics.DrawLine(myPen, (float)c14.X, (float)c14.Y, (float)c15.X, (float)c15.Y);
                    }
                    break;
                case Header.PointShape.Line:
                    {
                        Vector3 c23 = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                        // `Line`: a vertical tick from the point itself upward. Here it is
                        // `pointsize / 2` long; in the circle and square variants it is a full
                        // `pointsize`, reaching the outline.
                        Vector3 c24 = c23;
                        Vector3 c25 = new Vector3(c23.X, c23.Y + (pointsize / 2), c23.Z);
                        _FindDrawingExtensionHeader(c24);
                        _FindDrawingExtensionHeader(c25);
                        c24 = _PointTransform(c24, Vector3.UnitZ);
                        c25 = _PointTransform(c25, Vector3.UnitZ);
                        _FindDrawingExtensionFromPoint(c24, false);
                        _FindDrawingExtensionFromPoint(c25, false);
                        ctlGraphics.DrawLine(myPen, (float)c24.X, (float)c24.Y, (float)c25.X, (float)c25.Y);
                    }
                    break;
                case Header.PointShape.CircleDot:
                case Header.PointShape.CircleEmpty:
                case Header.PointShape.CirclePlus:
                case Header.PointShape.CircleCross:
                case Header.PointShape.CircleLine:
                    {
                        // The circle is approximated by 8 vertices of radius `pointsize` around
                        // the point, and the closed ring is handed to `DrawClosedCurve`.
                        PointF[] pointlist = new PointF[8];
                        // Integer division: 360 / 8 gives exactly 45, so the vertices sit at 0,
                        // 45, ..., 315 degrees.
                        angle = 360 / pointlist.Length;
                        for (int i = 0; i < pointlist.Length; i++)
                        {
                            Vector3 c2 = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                            // Vertex i sits at 45*i degrees, converted to radians. For example, i
                            // = 2 is 90 degrees and gives (x, y + pointsize).
                            var offsetPoints = new Vector3(c2.X + (pointsize * System.Math.Cos(angle * i * System.Math.PI / 180.0f)), c2.Y + (pointsize * System.Math.Sin(angle * i * System.Math.PI / 180.0f)), c2.Z);
                            _FindDrawingExtensionHeader(offsetPoints);
                            offsetPoints = _PointTransform(offsetPoints, Vector3.UnitZ);
                            _FindDrawingExtensionFromPoint(offsetPoints, false);
                            // `ToPointF` keeps only the screen X and Y of the transformed vertex.
                            pointlist[i] = offsetPoints.ToPointF();
                        }
                        DrawClosedCurve(ctlGraphics, myPen, pointlist);
                        // The inner mark is chosen by separate equality checks on `PdMode`.
                        // `CircleEmpty` matches none of them and keeps only the ring.
                        if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CircleDot)
                        {
                            Vector3 c1 = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                            _FindDrawingExtensionHeader(c1);
                            c1 = _PointTransform(c1, Vector3.UnitZ);
                            _FindDrawingExtensionFromPoint(c1, false);
                            // Same `psize` fill as the plain dot, anchored at the transformed
                            // centre's top-left.
                            ctlGraphics.FillRectangle(myBrush, (float)c1.X, (float)c1.Y, psize, psize);
                        }
                        if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CirclePlus)
                        {
                            // Same geometry as the plain `Plus`: full-`pointsize` arms, so their
                            // ends touch the ring's 0, 90, 180 and 270 degree vertices.
                            Vector3 c11 = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                            Vector3 c12 = new Vector3(c11.X, c11.Y - pointsize, c11.Z);
                            Vector3 c13 = new Vector3(c11.X, c11.Y + pointsize, c11.Z);
                            _FindDrawingExtensionHeader(c12);
                            _FindDrawingExtensionHeader(c13);
                            c12 = _PointTransform(c12, Vector3.UnitZ);
                            c13 = _PointTransform(c13, Vector3.UnitZ);
                            _FindDrawingExtensionFromPoint(c12, false);
                            _FindDrawingExtensionFromPoint(c13, false);
                            ctlGraphics.DrawLine(myPen, (float)c12.X, (float)c12.Y, (float)c13.X, (float)c13.Y);
                            Vector3 c14 = new Vector3(c11.X - pointsize, c11.Y, c11.Z);
                            Vector3 c15 = new Vector3(c11.X + pointsize, c11.Y, c11.Z);
                            _FindDrawingExtensionHeader(c14);
                            _FindDrawingExtensionHeader(c15);
                            c14 = _PointTransform(c14, Vector3.UnitZ);
                            c15 = _PointTransform(c15, Vector3.UnitZ);
                            _FindDrawingExtensionFromPoint(c14, false);
                            _FindDrawingExtensionFromPoint(c15, false);
                            ctlGraphics.DrawLine(myPen, (float)c14.X, (float)c14.Y, (float)c15.X, (float)c15.Y);
                        }
                        if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CircleCross)
                        {
                            // Same half-`pointsize` diagonals as the plain `Cross`, so the cross
                            // stays inside the ring.
                            Vector3 c11a = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                            Vector3 c11b = new Vector3(c11a.X - (pointsize / 2), c11a.Y - (pointsize / 2), c11a.Z);
                            Vector3 c11c = new Vector3(c11a.X + (pointsize / 2), c11a.Y + (pointsize / 2), c11a.Z);
                            Vector3 c11d = new Vector3(c11a.X - (pointsize / 2), c11a.Y + (pointsize / 2), c11a.Z);
                            Vector3 c11e = new Vector3(c11a.X + (pointsize / 2), c11a.Y - (pointsize / 2), c11a.Z);
                            _FindDrawingExtensionHeader(c11b);
                            _FindDrawingExtensionHeader(c11c);
                            _FindDrawingExtensionHeader(c11d);
                            _FindDrawingExtensionHeader(c11e);
                            c11b = _PointTransform(c11b, Vector3.UnitZ);
                            c11c = _PointTransform(c11c, Vector3.UnitZ);
                            c11d = _PointTransform(c11d, Vector3.UnitZ);
                            c11e = _PointTransform(c11e, Vector3.UnitZ);
                            _FindDrawingExtensionFromPoint(c11b, false);
                            _FindDrawingExtensionFromPoint(c11c, false);
                            _FindDrawingExtensionFromPoint(c11d, false);
                            _FindDrawingExtensionFromPoint(c11e, false);
                            ctlGraphics.DrawLine(myPen, (float)c11b.X, (float)c11b.Y, (float)c11c.X, (float)c11c.Y);
                            ctlGraphics.DrawLine(myPen, (float)c11d.X, (float)c11d.Y, (float)c11e.X, (float)c11e.Y);
                        }
                        if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CircleLine)
                        {
                            Vector3 c23 = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                            Vector3 c24 = c23;
                            // Full-`pointsize` tick from the centre up to the ring's top vertex.
                            Vector3 c25 = new Vector3(c23.X, c23.Y + pointsize, c23.Z);
                            _FindDrawingExtensionHeader(c24);
                            _FindDrawingExtensionHeader(c25);
                            c24 = _PointTransform(c24, Vector3.UnitZ);
                            c25 = _PointTransform(c25, Vector3.UnitZ);
                            _FindDrawingExtensionFromPoint(c24, false);
                            _FindDrawingExtensionFromPoint(c25, false);
                            ctlGraphics.DrawLine(myPen, (float)c24.X, (float)c24.Y, (float)c25.X, (float)c25.Y);
                        }
                    }
                    break;
                case Header.PointShape.SquareDot:
                case Header.PointShape.SquareEmpty:
                case Header.PointShape.SquarePlus:
                case Header.PointShape.SquareCross:
                case Header.PointShape.SquareLine:
                    {
                        // Square outline with corners at ±`pointsize`, so its side is 2 *
                        // `pointsize`. With `pointsize` 2 around (0,0), the corners are (-2,-2),
                        // (2,-2), (2,2) and (-2,2).
                        Vector3 b1 = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                        Vector3 b2 = new Vector3(b1.X - pointsize, b1.Y - pointsize, b1.Z);
                        Vector3 b3 = new Vector3(b1.X + pointsize, b1.Y - pointsize, b1.Z);
                        Vector3 b4 = new Vector3(b1.X + pointsize, b1.Y + pointsize, b1.Z);
                        Vector3 b5 = new Vector3(b1.X - pointsize, b1.Y + pointsize, b1.Z);
                        _FindDrawingExtensionHeader(b2);
                        _FindDrawingExtensionHeader(b3);
                        _FindDrawingExtensionHeader(b4);
                        _FindDrawingExtensionHeader(b5);
                        b2 = _PointTransform(b2, Vector3.UnitZ);
                        b3 = _PointTransform(b3, Vector3.UnitZ);
                        b4 = _PointTransform(b4, Vector3.UnitZ);
                        b5 = _PointTransform(b5, Vector3.UnitZ);
                        _FindDrawingExtensionFromPoint(b2, false);
                        _FindDrawingExtensionFromPoint(b3, false);
                        _FindDrawingExtensionFromPoint(b4, false);
                        _FindDrawingExtensionFromPoint(b5, false);
                        // The edges run b2→b3→b4→b5 and back to b2, closing the outline.
                        ctlGraphics.DrawLine(myPen, (float)b2.X, (float)b2.Y, (float)b3.X, (float)b3.Y);
                        ctlGraphics.DrawLine(myPen, (float)b3.X, (float)b3.Y, (float)b4.X, (float)b4.Y);
                        ctlGraphics.DrawLine(myPen, (float)b4.X, (float)b4.Y, (float)b5.X, (float)b5.Y);
                        ctlGraphics.DrawLine(myPen, (float)b5.X, (float)b5.Y, (float)b2.X, (float)b2.Y);
                        if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.SquareDot)
                        {
                            // The centre dot is only transformed and filled; it is not passed to
                            // either extension method.
                            Vector3 b1b = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                            b1b = _PointTransform(b1b, Vector3.UnitZ);
                            ctlGraphics.FillRectangle(myBrush, (float)b1b.X, (float)b1b.Y, psize, psize);
                        }
                        if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.SquarePlus)
                        {
                            Vector3 c11 = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                            // Plus arms of length `pointsize` end on the midpoints of the square's
                            // sides.
                            Vector3 c12 = new Vector3(c11.X, c11.Y - pointsize, c11.Z);
                            Vector3 c13 = new Vector3(c11.X, c11.Y + pointsize, c11.Z);
                            _FindDrawingExtensionHeader(c12);
                            _FindDrawingExtensionHeader(c13);
                            c12 = _PointTransform(c12, Vector3.UnitZ);
                            c13 = _PointTransform(c13, Vector3.UnitZ);
                            _FindDrawingExtensionFromPoint(c12, false);
                            _FindDrawingExtensionFromPoint(c13, false);
                            ctlGraphics.DrawLine(myPen, (float)c12.X, (float)c12.Y, (float)c13.X, (float)c13.Y);
                            Vector3 c14 = new Vector3(c11.X - pointsize, c11.Y, c11.Z);
                            Vector3 c15 = new Vector3(c11.X + pointsize, c11.Y, c11.Z);
                            _FindDrawingExtensionHeader(c14);
                            _FindDrawingExtensionHeader(c15);
                            c14 = _PointTransform(c14, Vector3.UnitZ);
                            c15 = _PointTransform(c15, Vector3.UnitZ);
                            _FindDrawingExtensionFromPoint(c14, false);
                            _FindDrawingExtensionFromPoint(c15, false);
                            ctlGraphics.DrawLine(myPen, (float)c14.X, (float)c14.Y, (float)c15.X, (float)c15.Y);
                        }
                        if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.SquareCross)
                        {
                            Vector3 c11a = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                            // Half-`pointsize` diagonals keep the cross well inside the square.
                            Vector3 c11b = new Vector3(c11a.X - (pointsize / 2), c11a.Y - (pointsize / 2), c11a.Z);
                            Vector3 c11c = new Vector3(c11a.X + (pointsize / 2), c11a.Y + (pointsize / 2), c11a.Z);
                            Vector3 c11d = new Vector3(c11a.X - (pointsize / 2), c11a.Y + (pointsize / 2), c11a.Z);
                            Vector3 c11e = new Vector3(c11a.X + (pointsize / 2), c11a.Y - (pointsize / 2), c11a.Z);
                            _FindDrawingExtensionHeader(c11b);
                            _FindDrawingExtensionHeader(c11c);
                            _FindDrawingExtensionHeader(c11d);
                            _FindDrawingExtensionHeader(c11e);
                            c11b = _PointTransform(c11b, Vector3.UnitZ);
                            c11c = _PointTransform(c11c, Vector3.UnitZ);
                            c11d = _PointTransform(c11d, Vector3.UnitZ);
                            c11e = _PointTransform(c11e, Vector3.UnitZ);
                            _FindDrawingExtensionFromPoint(c11b, false);
                            _FindDrawingExtensionFromPoint(c11c, false);
                            _FindDrawingExtensionFromPoint(c11d, false);
                            _FindDrawingExtensionFromPoint(c11e, false);
                            ctlGraphics.DrawLine(myPen, (float)c11b.X, (float)c11b.Y, (float)c11c.X, (float)c11c.Y);
                            ctlGraphics.DrawLine(myPen, (float)c11d.X, (float)c11d.Y, (float)c11e.X, (float)c11e.Y);
                        }
                        if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.SquareLine)
                        {
                            Vector3 c23 = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                            Vector3 c24 = c23;
                            // Full-`pointsize` tick from the centre to the middle of the square's
                            // top edge.
                            Vector3 c25 = new Vector3(c23.X, c23.Y + pointsize, c23.Z);
                            _FindDrawingExtensionHeader(c24);
                            _FindDrawingExtensionHeader(c25);
                            c24 = _PointTransform(c24, Vector3.UnitZ);
                            c25 = _PointTransform(c25, Vector3.UnitZ);
                            _FindDrawingExtensionFromPoint(c24, false);
                            _FindDrawingExtensionFromPoint(c25, false);
                            ctlGraphics.DrawLine(myPen, (float)c24.X, (float)c24.Y, (float)c25.X, (float)c25.Y);
                        }
                    }
                    break;
                case Header.PointShape.CircleSquareDot:
                case Header.PointShape.CircleSquareEmpty:
                case Header.PointShape.CircleSquarePlus:
                case Header.PointShape.CircleSquareCross:
                case Header.PointShape.CircleSquareLine:
                    {
                        // Circle of radius `pointsize` inside the square of half-side `pointsize`,
                        // so the circle touches each side at its midpoint.
                        PointF[] pointlist = new PointF[8];
                        angle = 360 / pointlist.Length;
                        for (int i = 0; i < pointlist.Length; i++)
                        {
                            Vector3 c2 = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                            var offsetPoints = new Vector3(c2.X + (pointsize * System.Math.Cos(angle * i * System.Math.PI / 180.0f)), c2.Y + (pointsize * System.Math.Sin(angle * i * System.Math.PI / 180.0f)), c2.Z);
                            // These circle vertices are only transformed, with no extension calls;
                            // the square corners that follow are the points reported to the
                            // extension methods.
                            offsetPoints = _PointTransform(offsetPoints, Vector3.UnitZ);
                            pointlist[i] = offsetPoints.ToPointF();
                        }
                        DrawClosedCurve(ctlGraphics, myPen, pointlist);
                        // Same square as the `Square*` modes, drawn over the circle.
                        Vector3 b1 = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                        Vector3 b2 = new Vector3(b1.X - pointsize, b1.Y - pointsize, b1.Z);
                        Vector3 b3 = new Vector3(b1.X + pointsize, b1.Y - pointsize, b1.Z);
                        Vector3 b4 = new Vector3(b1.X + pointsize, b1.Y + pointsize, b1.Z);
                        Vector3 b5 = new Vector3(b1.X - pointsize, b1.Y + pointsize, b1.Z);
                        _FindDrawingExtensionHeader(b2);
                        _FindDrawingExtensionHeader(b3);
                        _FindDrawingExtensionHeader(b4);
                        _FindDrawingExtensionHeader(b5);
                        b2 = _PointTransform(b2, Vector3.UnitZ);
                        b3 = _PointTransform(b3, Vector3.UnitZ);
                        b4 = _PointTransform(b4, Vector3.UnitZ);
                        b5 = _PointTransform(b5, Vector3.UnitZ);
                        _FindDrawingExtensionFromPoint(b2, false);
                        _FindDrawingExtensionFromPoint(b3, false);
                        _FindDrawingExtensionFromPoint(b4, false);
                        _FindDrawingExtensionFromPoint(b5, false);
                        ctlGraphics.DrawLine(myPen, (float)b2.X, (float)b2.Y, (float)b3.X, (float)b3.Y);
                        ctlGraphics.DrawLine(myPen, (float)b3.X, (float)b3.Y, (float)b4.X, (float)b4.Y);
                        ctlGraphics.DrawLine(myPen, (float)b4.X, (float)b4.Y, (float)b5.X, (float)b5.Y);
                        ctlGraphics.DrawLine(myPen, (float)b5.X, (float)b5.Y, (float)b2.X, (float)b2.Y);
                        if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CircleSquareDot)
                        {
                            // The dot is filled at the transformed centre without extension calls,
                            // as in `SquareDot`.
                            Vector3 a = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                            a = _PointTransform(a, Vector3.UnitZ);
                            ctlGraphics.FillRectangle(myBrush, (float)a.X, (float)a.Y, psize, psize);
                        }
                        if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CircleSquarePlus)
                        {
                            Vector3 c11 = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                            Vector3 c12 = new Vector3(c11.X, c11.Y - pointsize, c11.Z);
                            Vector3 c13 = new Vector3(c11.X, c11.Y + pointsize, c11.Z);
                            _FindDrawingExtensionHeader(c12);
                            _FindDrawingExtensionHeader(c13);
                            c12 = _PointTransform(c12, Vector3.UnitZ);
                            c13 = _PointTransform(c13, Vector3.UnitZ);
                            _FindDrawingExtensionFromPoint(c12, false);
                            _FindDrawingExtensionFromPoint(c13, false);
                            ctlGraphics.DrawLine(myPen, (float)c12.X, (float)c12.Y, (float)c13.X, (float)c13.Y);
                            Vector3 c14 = new Vector3(c11.X - pointsize, c11.Y, c11.Z);
                            Vector3 c15 = new Vector3(c11.X + pointsize, c11.Y, c11.Z);
                            _FindDrawingExtensionHeader(c14);
                            _FindDrawingExtensionHeader(c15);
                            c14 = _PointTransform(c14, Vector3.UnitZ);
                            c15 = _PointTransform(c15, Vector3.UnitZ);
                            _FindDrawingExtensionFromPoint(c14, false);
                            _FindDrawingExtensionFromPoint(c15, false);
                            ctlGraphics.DrawLine(myPen, (float)c14.X, (float)c14.Y, (float)c15.X, (float)c15.Y);
                        }
                        if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CircleSquareCross)
                        {
                            Vector3 c11a = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                            Vector3 c11b = new Vector3(c11a.X - (pointsize / 2), c11a.Y - (pointsize / 2), c11a.Z);
                            Vector3 c11c = new Vector3(c11a.X + (pointsize / 2), c11a.Y + (pointsize / 2), c11a.Z);
                            Vector3 c11d = new Vector3(c11a.X - (pointsize / 2), c11a.Y + (pointsize / 2), c11a.Z);
                            Vector3 c11e = new Vector3(c11a.X + (pointsize / 2), c11a.Y - (pointsize / 2), c11a.Z);
                            _FindDrawingExtensionHeader(c11b);
                            _FindDrawingExtensionHeader(c11c);
                            _FindDrawingExtensionHeader(c11d);
                            _FindDrawingExtensionHeader(c11e);
                            c11b = _PointTransform(c11b, Vector3.UnitZ);
                            c11c = _PointTransform(c11c, Vector3.UnitZ);
                            c11d = _PointTransform(c11d, Vector3.UnitZ);
                            c11e = _PointTransform(c11e, Vector3.UnitZ);
                            _FindDrawingExtensionFromPoint(c11b, false);
                            _FindDrawingExtensionFromPoint(c11c, false);
                            _FindDrawingExtensionFromPoint(c11d, false);
                            _FindDrawingExtensionFromPoint(c11e, false);
                            ctlGraphics.DrawLine(myPen, (float)c11b.X, (float)c11b.Y, (float)c11c.X, (float)c11c.Y);
                            ctlGraphics.DrawLine(myPen, (float)c11d.X, (float)c11d.Y, (float)c11e.X, (float)c11e.Y);
                        }
                        if (m_DXFdoc.DrawingVariables.PdMode == Header.PointShape.CircleSquareLine)
                        {
                            // Full-`pointsize` tick up to the top of the circle and the square's
                            // top edge.
                            Vector3 cc23 = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                            Vector3 cc24 = cc23;
                            Vector3 cc25 = new Vector3(cc23.X, cc23.Y + pointsize, cc23.Z);
                            _FindDrawingExtensionHeader(cc24);
                            _FindDrawingExtensionHeader(cc25);
                            cc24 = _PointTransform(cc24, Vector3.UnitZ);
                            cc25 = _PointTransform(cc25, Vector3.UnitZ);
                            _FindDrawingExtensionFromPoint(cc24, false);
                            _FindDrawingExtensionFromPoint(cc25, false);
                            ctlGraphics.DrawLine(myPen, (float)cc24.X, (float)cc24.Y, (float)cc25.X, (float)cc25.Y);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Draws a circle as a closed polygon of screen points. If it has thickness, it also draws
        /// a second ring lifted along local Z and joins the two rings with edges and, when not
        /// wireframe, with shaded side quads.
        /// </summary>
        private void DrawCircle(Circle circle)
        {
            // A zero radius returns before any drawing or extension tracking.
            if (MathHelper.IsZero(circle.Radius))  return;
            int segmentCount = 36;
            // The segment count scales with the radius's share of the visible width: radius /
            // width * 3600. For example, radius 5 and width 1000 give 18; radius 1 gives 3.6,
            // which truncates to 3. The initial 36 is always replaced here.
            segmentCount = (int)((circle.Radius / (double)VisibleClipBoundsWidth) * 360 * 10);
            // The count is clamped to 3..36, so tiny circles still form a triangle and large ones
            // never exceed 36 vertices.
            if (segmentCount < 3) segmentCount = 3;
            if (segmentCount > 36) segmentCount = 36;
            // Integer division gives the step in degrees: 36 segments give 10 degrees, and 18
            // segments give 20.
            double angle = 360 / segmentCount;
            // `l` and `l2` hold the screen points of the base and top rings for curve drawing.
            // `p3` and `p4` keep the same points as `Vector3` for the rendered side faces.
            PointF[] l = new PointF[segmentCount];
            PointF[] l2 = new PointF[segmentCount];
            Vector3[] p3 = new Vector3[segmentCount];
            Vector3[] p4 = new Vector3[segmentCount];

            for (int i = 0; i < l.Length; i++)
            {
                // Each vertex is laid out around the centre in the circle's own plane at the
                // centre's Z. It is then mapped to screen space through the circle's `Normal`.
                var offsetPoint = new Vector3(circle.Center.X + circle.Radius * System.Math.Cos(angle * i * System.Math.PI / 180.0f), circle.Center.Y + circle.Radius * System.Math.Sin(angle * i * System.Math.PI / 180.0f), circle.Center.Z);
                Vector3 p2c = _PointTransform(offsetPoint, circle.Normal);
                l[i].X = (float)p2c.X;
                l[i].Y = (float)p2c.Y;
                p3[i] = p2c;
                // With 36 segments, indices 0, 9, 18 and 27 are 0, 90, 180 and 270 degrees. Those
                // quadrant points use the `false` form of the screen-point call, and every other
                // vertex uses the one-argument form.
                if ((i == 0) || (i == 9) || (i == 18) || (i == 27))
                {
                    // With fewer than 36 segments those indices are not quadrant points, so they
                    // take the one-argument call like the rest.
                    if (segmentCount == 36)
                    {
                        _FindDrawingExtensionHeader(offsetPoint);
                        _FindDrawingExtensionFromPoint(p2c, false);
                    }
                    else
                    {
                        _FindDrawingExtensionHeader(offsetPoint);
                        _FindDrawingExtensionFromPoint(p2c);
                    }
                }
                else
                {
                    _FindDrawingExtensionHeader(offsetPoint);
                    _FindDrawingExtensionFromPoint(p2c);
                }
                // Thickness lifts each vertex along local Z before the same normal transform. For
                // example, thickness 2 adds (0,0,2).
                if (circle.Thickness != 0.0f)
                {
                    Vector3 point2 = offsetPoint + new Vector3(0.0, 0.0, circle.Thickness);
                    Vector3 p3c = _PointTransform(point2, circle.Normal);
                    l2[i].X = (float)p3c.X;
                    l2[i].Y = (float)p3c.Y;
                    p4[i] = p3c;
                    // The same quadrant indices are used for the top ring, but here `false` is
                    // passed without checking `segmentCount`.
                    if ((i == 0) || (i == 9) || (i == 18) || (i == 27))
                    {
                        _FindDrawingExtensionHeader(point2);
                        _FindDrawingExtensionFromPoint(p3c, false);
                    }
                    else
                    {
                        _FindDrawingExtensionHeader(point2);
                        _FindDrawingExtensionFromPoint(p3c);
                    }
                    // The vertical edge joining base and top vertex is stroked except in `Shaded`
                    // rendering, where the side faces below stand in for it.
                    if (m_Rendering != RenderingType.Shaded)
                        ctlGraphics.DrawLine(myPen, l[i].X, l[i].Y, l2[i].X, l2[i].Y);
                }
            }
            // An exception from drawing the base ring is swallowed, so the top ring, highlight and
            // faces still draw. The top ring's call has no such guard.
            try { DrawClosedCurve(ctlGraphics, myPen, l); } catch { }
            if (circle.Thickness != 0.0f) { DrawClosedCurve(ctlGraphics, myPen, l2); }
            // In highlight mode a grip square marks the transformed centre.
            if (OnHighLight || m_HighlightSquares)
            {
                Vector3 p2 = _PointTransform(circle.Center, circle.Normal);
                _AddSmallSquare((float)p2.X, (float)p2.Y, true);
            }
            // Side faces are quads between consecutive base and top vertices. The final quad wraps
            // from the last index back to 0 to close the band.
            if (circle.Thickness != 0.0f && m_Rendering != RenderingType.WireFrame)
            {
                for (int i = 0; i < l.Length - 1; i++)
                    DrawRenderedPolygon(p3[i], p3[i + 1], p4[i + 1], p4[i]);
                DrawRenderedPolygon(p3[l.Length - 1], p3[0], p4[0], p4[l.Length - 1]);
            }
        }
        /// <summary>
        /// Draws a block reference, repeated over a `ColumnCount` × `RowCount` grid. For each cell
        /// it composes the insert's offset, transform, normal, rotation and scale into the shared
        /// `Block*` fields. It then draws the block's entities and owned attribute definitions
        /// through `_DrawEntity`, draws the insert's attribute values as text paths, and restores
        /// the shared fields.
        /// </summary>
        private void DrawInsert(Insert insert)
        {
            // Each early return happens before any shared field changes. The guards are: a missing
            // block reference, a name that finds no block, an empty block, or a zero X scale (only
            // X is checked).
            if (insert.Block == null) return;
            // The block is looked up by name in the document's block table rather than used
            // directly from the insert.
            Block block = m_DXFdoc.Blocks[insert.Block.Name];
            if (block == null) return;
            if (block.Entities.Count == 0) return;
            if (insert.Scale.X == 0) return;
            
            // The extension bounds start at ±1e20 so the first recorded point replaces both. They
            // are reset once per insert, not per grid cell.
            this.MinPointIns = new Vector3(1e+20, 1e+20, 1e+20);
            this.MaxPointIns =new Vector3(-1e+20, -1e+20, -1e+20);
            // Columns form the outer loop and rows the inner. A zero count on either axis draws
            // nothing, but `forceColor` is still cleared at the end.
            for (int nCol = 0; nCol < insert.ColumnCount; nCol++)
            {
                for (int nRow = 0; nRow < insert.RowCount; nRow++)
                {
                    // The insertion point minus the block origin as mapped by `GetTransformation`
                    // places the block's origin on the insert position.
                    var pos = insert.Position - GetTransformation(block, insert) * block.Origin;
                    // The grid offset is added after origin correction, in the insert's
                    // coordinates before `BlockTrans`. For example, column 2 with spacing 10 adds
                    // 20 to X.
                    pos.X += nCol * insert.ColumnSpacing;
                    pos.Y += nRow * insert.RowSpacing;
                    // For every cell but the first, `BlockPos` starts from zero rather than the
                    // value restored at the end of the previous cell.
                    if (nCol > 0 || nRow > 0) { BlockPos = Vector3.Zero; }
                    // The offset is mapped through the transform accumulated so far. This is how
                    // an insert nested in another block lands inside its parent's frame.
                    BlockPos = BlockPos + (BlockTrans * pos);
                    // `BlockTrans` is extended only after it has placed `pos`, so the insert's own
                    // transform is not applied to its own insertion point.
                    BlockTrans = BlockTrans * GetTransformation(block, insert);
                    // The insert's normal contributes its arbitrary-axis matrix, which is composed
                    // into `BlockTrans` once rotation and scale are updated.
                    BlockNormal = BlockNormal * MathHelper.ArbitraryAxis(insert.Normal);
                    // Rotation accumulates only when this insert is not itself being drawn as a
                    // block member, so a nested insert adds no rotation here.
                    if (!isBlockEntity) {BlockRotation += insert.Rotation; }
                    // Scale accumulates per axis. For example, an outer scale of 2 with an inner X
                    // scale of 3 gives 6.
                    BlockScale.X *= insert.Scale.X;
                    BlockScale.Y *= insert.Scale.Y;
                    BlockScale.Z *= insert.Scale.Z;
                    BlockTrans = BlockTrans * BlockNormal;
                    // In highlight mode a grip square marks the block's accumulated base point.
                    if (OnHighLight || m_HighlightSquares) _AddSmallSquare((float)BlockPos.X, (float)BlockPos.Y, true);
                    foreach (EntityObject ent in block.Entities)
                    {
                        // The flag is raised for each member and cleared after it, so a nested
                        // insert reached through `_DrawEntity` sees it set.
                        isBlockEntity = true;
                        // `trans` is saved and restored around each member. Text and MText get the
                        // insert normal's arbitrary-axis matrix composed in only while they draw.
                        Matrix oldTr = trans;
                        if (ent.Type == EntityType.Text || ent.Type == EntityType.MText)
                            trans = trans * MathHelper.ArbitraryAxis(insert.Normal);
                        // A ByLayer member is drawn with `RootBlockColor`, or with its own layer's
                        // color if that layer differs from the block's. The original color is put
                        // back afterwards, so the shared block definition is left unchanged.
                        if (ent.Color.IsByLayer)
                        {
                            var oldColor = ent.Color;
                            ent.Color = RootBlockColor;
                            if (ent.Layer.Name != block.Layer.Name) ent.Color = ent.Layer.Color;
                            this._DrawEntity(ent);
                            ent.Color = oldColor;
                        }
                        else { this._DrawEntity(ent); }

                        trans = oldTr;
                        isBlockEntity = false;
                    }
                    // This is an equality test on `Flags`, so a block whose flags combine that
                    // value with others still draws its definitions.
                    if (block.Flags != BlockTypeFlags.NonConstantAttributeDefinitions)
                    {
                        // Every attribute definition in the document is scanned for each grid
                        // cell, keeping those whose owner is this block.
                        foreach (var entity in DXF.AttributeDefinitions)
                        {
                            if (entity.Owner == block)
                            {
                                isBlockEntity = true;
                                Matrix oldTr = trans;
                                if (entity.Type == EntityType.Text || entity.Type == EntityType.MText)
                                    trans = trans * MathHelper.ArbitraryAxis(insert.Normal);
                                // Same temporary ByLayer color substitution and restore as for the
                                // block members above.
                                if (entity.Color.IsByLayer)
                                {
                                    var oldDefColor = entity.Color;
                                    entity.Color = RootBlockColor;
                                    if (entity.Layer.Name != block.Layer.Name) entity.Color = entity.Layer.Color;
                                    this._DrawEntity(entity);
                                    entity.Color = oldDefColor;
                                }
                                else { this._DrawEntity(entity); }
                                trans = oldTr;
                                isBlockEntity = false;
                            }
                        }
                    }
                    // Because the bounds are not reset per cell, what the insert holds after the
                    // last cell spans whatever was recorded across all cells.
                    insert.MinExtension = this.MinPointIns;
                    insert.MaxExtension= this.MaxPointIns;
                    if (insert.Attributes.Count > 0)
                    {
                        foreach (LorveLia.Entities.Attribute attr in insert.Attributes)
                        {
                            // Only attributes on unfrozen, visible layers with `NoFlag` are drawn;
                            // any set flag skips the attribute.
                            if (!attr.Layer.IsFrozen && attr.Layer.IsVisible && attr.Flags == AttributeFlags.NoFlag)
                            {
                                // Empty or whitespace-only values produce no text path.
                                string parsedValue = attr.Value.ToString().Trim();
                                if (parsedValue != "")
                                {
                                    // This sets `WidthFactor` on the attribute object itself, so
                                    // the value 1 persists after drawing.
                                    attr.WidthFactor = 1;
                                    GraphicsPath ss = _TextPath(parsedValue, attr.Position, attr.Style, attr.Alignment, attr.Height, attr.Rotation, attr.Normal, attr.Position, attr.WidthFactor);
                                    if (ss != null)
                                    {
                                        Color pp = Color.Empty;
                                        if(OnHighLight)
                                        {
                                            pp = m_HighlightColor;
                                        }
                                        pp = attr.Color.ToColor();
                                        // The color used comes from this branch: the layer's color
                                        // for ByLayer, otherwise the attribute's own.
                                        if (attr.Color.IsByLayer)
                                        {
                                            pp = attr.Layer.Color.ToColor();
                                        }
                                        else
                                        {
                                            pp = attr.Color.ToColor();
                                        }


                                        // When printing, `Monochrome` forces black. `GrayScale`
                                        // converts through `_GetGrayValue`, and `Color` leaves
                                        // colors as they are. In both of those modes opaque white
                                        // (`Color.Name` "ffffffff" for an ARGB-built color)
                                        // becomes black so it shows on paper.
                                        if (OnPrinting)
                                        {
                                            switch (m_PlotRendering)
                                            {
                                                case PlotRenderingType.Monochrome: pp = Color.Black; break;
                                                case PlotRenderingType.GrayScale:
                                                    if (pp.Name == "ffffffff") { pp = Color.Black; break; }
                                                    else { pp = _GetGrayValue(pp); break; }
                                                case PlotRenderingType.Color:
                                                    if (pp.Name == "ffffffff") { pp = Color.Black; break; }
                                                    break;
                                            }
                                        }
                                        // Attribute text is drawn only when the accumulated
                                        // `BlockScale` equals (1,1,1), so scaled inserts show no
                                        // attribute text.
                                        if (BlockScale == new Vector3(1.0, 1.0, 1.0))
                                        {
                                            // A zero-width pen in GDI+ strokes the thinnest line
                                            // the device can draw. The path is then filled in the
                                            // same color so glyphs appear solid.
                                            Pen pp1 = new Pen(pp);
                                            pp1.Width = (float)0.0;
                                            ctlGraphics.DrawPath(pp1, ss);
                                            SolidBrush blueBrush = new SolidBrush(pp1.Color);
                                            ctlGraphics.FillPath(blueBrush, ss);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Each cell ends by restoring the shared block state to its initial values, so
                    // the next cell and later inserts start from the same base. `RootLayerLocked`
                    // is also cleared.
                    BlockNormal = Matrix.Identity;
                    BlockScale = BlockScaleInit;
                    BlockRotation = BlockRotationInit;
                    BlockTrans = BlockTransInit;
                    BlockPos = BlockPosInit;
                    RootLayerLocked = false;
                }
            }
            // Cleared once after the whole grid, including when the grid drew no cells.
            forceColor = false;
        }
    }
}
