/*
 * Adds viewport navigation, coordinate conversion, color schemes and a line chamfer to the drawing
 * control. ZoomExtents, ZoomPrevious and ZoomNext all work the same way: they write height, center
 * and aspect ratio into the "*Active" viewport of m_DXFdoc and then request a repaint. ZoomExtents
 * takes its box from MinPoint/MaxPoint, or from Global when the control's box is unset; the other
 * two take it from the viste history at visteIndex. CoordsToWorld and WorldToCoords pass a single
 * point through TransformPoints on ctlGraphics. Chamfer changes the drawing under
 * Global.StopBeforeDrawingChangedEvent, so the before-change event is raised once for the whole
 * edit.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Color = System.Drawing.Color;
using FontStyle = System.Drawing.FontStyle;
using Image = System.Drawing.Image;
using Pen = System.Drawing.Pen;
using Point = System.Drawing.Point;
using SizeF = System.Drawing.SizeF;

namespace LorveLia
{
    public partial class LorveLiaControl : System.Windows.Forms.UserControl
    {
        #region "Public Methods"


        /// <summary>
        /// fits all to the current viewport.
        /// </summary>
        public void ZoomExtents()
        {
            // The pair (1E+20, 1E+20, 1E+20) / (-1E+20, -1E+20, -1E+20) marks an empty bounding
            // box. When the control's own box is empty, Global's box is copied in, but only if
            // Global's box is set.
            if (MinPoint == new Vector3(1E+20, 1E+20, 1E+20) && MaxPoint == new Vector3(-1E+20, -1E+20, -1E+20))
            {
                if (!(Global.MinPoint == new Vector3(1E+20, 1E+20, 1E+20) && Global.MaxPoint == new Vector3(-1E+20, -1E+20, -1E+20)))
                {
                    MinPoint = Global.MinPoint;
                    MaxPoint = Global.MaxPoint;
                }
            }
            // With both boxes still empty, nothing changes and no repaint is requested.
            if (!(MinPoint == new Vector3(1E+20, 1E+20, 1E+20) && MaxPoint == new Vector3(-1E+20, -1E+20, -1E+20)))
            {
                // This return comes after the Global fallback, so MinPoint/MaxPoint may already
                // have been replaced even when there is no document.
                if (m_DXFdoc == null) return;
                InitGraphics();
                xt = 0;
                yt = 0;

                // The margin is one fiftieth of each box extent, but only its Y part is added to
                // the height. Example: a box (0,0)-(100,50) gives margin (2,1), ViewHeight 51 and
                // center (50,25).
                Vector3 Margine = (MaxPoint - MinPoint) / 50;
                m_DXFdoc.VPorts["*Active"].ViewHeight = MaxPoint.Y - MinPoint.Y + Margine.Y;
                m_DXFdoc.VPorts["*Active"].ViewCenter = Vector3.MidPoint(MinPoint, MaxPoint).ToVector2();
                // Skips the ratio update for a zero-height box, which would otherwise divide by
                // zero.
                if (MaxPoint.Y - MinPoint.Y + Margine.Y != 0)
                {
                    // The aspect ratio is only ever widened. In the example, 102/51 = 2 replaces a
                    // current ratio of 1.5; a narrower box keeps the old ratio, so its height
                    // alone sets the fit.
                    if ((MaxPoint.X - MinPoint.X + Margine.X) / (MaxPoint.Y - MinPoint.Y + Margine.Y) >
                        m_DXFdoc.VPorts["*Active"].ViewAspectRatio)
                        if (MaxPoint.Y - MinPoint.Y != 0 && MaxPoint.Y - MinPoint.Y != 0)
                            m_DXFdoc.VPorts["*Active"].ViewAspectRatio = (MaxPoint.X - MinPoint.X + Margine.X) / (MaxPoint.Y - MinPoint.Y + Margine.Y);
                }
                // OnMemVista is raised before Invalidate queues the repaint.
                OnMemVista = true;
                Invalidate();
            }
        }

        /// <summary>
        /// fits to the previous camera position in the view.
        /// </summary>
        public void ZoomPrevious()
        {
            // Needs an earlier history entry: at index 0, or with no document, the view is left
            // unchanged.
            if (m_DXFdoc == null) return;
            if (visteIndex <= 0) return;
            visteIndex -= 1;
            // StartPoint and EndPoint are used as opposite corners. Example: P1 (0,0), P2 (40,20)
            // gives height 20, center (20,10) and ratio 2.
            Vector3 P1 = viste[visteIndex].StartPoint;
            Vector3 P2 = viste[visteIndex].EndPoint;
            m_DXFdoc.VPorts["*Active"].ViewHeight = P2.Y - P1.Y;
            m_DXFdoc.VPorts["*Active"].ViewCenter = Vector3.MidPoint(P1, P2).ToVector2();
            // A zero-height entry keeps the previous aspect ratio.
            if (P2.Y - P1.Y != 0)
            {
                m_DXFdoc.VPorts["*Active"].ViewAspectRatio = (P2.X - P1.X) / (P2.Y - P1.Y);
            }
            // ZoomFactor, xz and yz are reset so that the stored view is shown on its own, without
            // zoom state left over from before.
            ZoomFactor = 1;
            xz = 0;
            yz = 0;

            Invalidate();
        }

        /// <summary>
        /// fits to the next camera position in the view.
        /// </summary>
        public void ZoomNext()
        {
            if (m_DXFdoc == null) return;
            // Stops at the last entry. With an empty viste, Count - 1 is -1, so the method always
            // returns here.
            if (visteIndex >= viste.Count - 1) return;
            visteIndex += 1;
            // Reads the entry the same way as ZoomPrevious, so both directions give the same view
            // for the same index.
            Vector3 P1 = viste[visteIndex].StartPoint;
            Vector3 P2 = viste[visteIndex].EndPoint;
            m_DXFdoc.VPorts["*Active"].ViewHeight = P2.Y - P1.Y;
            m_DXFdoc.VPorts["*Active"].ViewCenter = Vector3.MidPoint(P1, P2).ToVector2();
            if (P2.Y - P1.Y != 0)
            {
                m_DXFdoc.VPorts["*Active"].ViewAspectRatio = (P2.X - P1.X) / (P2.Y - P1.Y);
            }
            ZoomFactor = 1;
            xz = 0;
            yz = 0;
            Invalidate();
        }

        /// <summary>
        /// Converte le coord di schermo in coord del modello
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        public Vector2 CoordsToWorld(int X, int Y)
        {
            // Returns Vector2.Zero when there is no document, no graphics, or the transform
            // throws, so such a result looks the same as a real origin.
            Vector2 Punto = Vector2.Zero;
            if (m_DXFdoc == null) return Punto;
            // TransformPoints converts the one-element array in place, and the result is read back
            // from ppf[0].
            System.Drawing.PointF[] ppf = new System.Drawing.PointF[] { new System.Drawing.PointF(X, Y) };
            if (ctlGraphics != null)
            {
                try
                {
                    TransformPoints(ctlGraphics, CoordinateSpace.World, CoordinateSpace.Device, ppf);
                    Punto.X = ppf[0].X;
                    Punto.Y = ppf[0].Y;
                }
                catch { }
            }
            return Punto;
        }

        /// <summary>
        /// Converte le coord del modello in coord di schermo
        /// </summary>
        /// <param name="Position"></param>
        public Point WorldToCoords(Vector2 Position)
        {
            // Returns (0,0) when there is no document or graphics object.
            Point CoordinateDiSchermo = new Point(0, 0);
            if (m_DXFdoc == null || ctlGraphics == null) return CoordinateDiSchermo;
            System.Drawing.PointF[] ppf = new System.Drawing.PointF[] { new System.Drawing.PointF((float)Position.X, (float)Position.Y) };
            // Only the integer conversion below is inside the try; this transform is not.
            TransformPoints(ctlGraphics, CoordinateSpace.Device, CoordinateSpace.World, ppf);
            try
            {
                // Convert.ToInt32 rounds to the nearest integer, with halves to even (10.5 gives
                // 10, 11.5 gives 12). If X is out of int range the exception is swallowed, and
                // both X and Y stay 0.
                CoordinateDiSchermo.X = Convert.ToInt32(ppf[0].X);
                CoordinateDiSchermo.Y = Convert.ToInt32(ppf[0].Y);
            }
            catch { }
            return CoordinateDiSchermo;
        }

        /// <summary>
        /// Set colors to default dark color scheme
        /// </summary>
        public void DefaultColorScheme()
        {
            // CustomCursorColor is copied from ForeColor after ForeColor is set, so these two
            // assignments must stay in this order.
            BackColor = Color.FromArgb(33, 40, 48);
            ForeColor = Color.White;
            HighlightMarkerColor = Color.FromArgb(255, 255, 0);
            HighlightMarkerColor2 = Color.FromArgb(255, 0, 255);
            HighlightColor = Color.FromArgb(255, 0, 0);
            AxisXColor = Color.FromArgb(72, 38, 43); //RED
            AxisYColor = Color.FromArgb(34, 102, 39); //GREEN
            AxisZColor = Color.FromArgb(32, 35, 175); 
            AxesColor = Color.FromArgb(255, 0, 0);
            GridColor = Color.FromArgb(38, 45, 55);
            CustomCursorColor = ForeColor;
            // Refresh repaints at once, so the new palette appears without waiting for a queued
            // paint.
            Refresh();
        }

        /// <summary>
        /// Set colors to Light color scheme
        /// </summary>
        public void LightColorScheme()
        {
            // Differs from the default scheme only in background, foreground and grid colors. The
            // highlight and axis colors are the same.
            BackColor = Color.White;
            ForeColor = Color.Black;
            HighlightMarkerColor = Color.FromArgb(255, 255, 0);//Highlight color
            HighlightMarkerColor2 = Color.FromArgb(255, 0, 255);//Highlight color
            HighlightColor = Color.FromArgb(255, 0, 0);
            AxisXColor = Color.FromArgb(72, 38, 43);
            AxisYColor = Color.FromArgb(34, 102, 39); 
            AxisZColor = Color.FromArgb(32, 35, 175); ;
            AxesColor = Color.FromArgb(255, 0, 0);
            GridColor = Color.FromArgb(170, 170, 170);
            CustomCursorColor = ForeColor;
            Refresh();
        }

        /// <summary>
        /// Chamfers a polyline with another polyline or a line.
        /// </summary>
        /// <param name="Entity1">First Line.</param>
        /// <param name="Entity2">second Line.</param>
        /// <param name="Distance1">Distance on the first line.</param>
        /// <param name="Distance2">Distance on the second line.</param>
        public bool Chamfer(LorveLia.Entities.EntityObject Entity1, LorveLia.Entities.EntityObject Entity2, double Distance1, double Distance2)
        {
            // Null entities return false before the event flag is touched.
            if (Entity1 == null || Entity2 == null)
            {
                return false;
            }
            // Raises the before-change event only if no outer operation has already set the flag.
            // The flag is then held for the rest of the edit and cleared again on every later
            // return.
            if (!Global.StopBeforeDrawingChangedEvent) OnBeforeDrawingChanged();
            Global.StopBeforeDrawingChangedEvent = true;
            // Only a line/line pair is handled; any other pair falls through to the final false.
            if (Entity1.Type == Entities.EntityType.Line && Entity2.Type == Entities.EntityType.Line)
            {
                Entities.Line L1 = (Entities.Line)Entity1;
                Entities.Line L2 = (Entities.Line)Entity2;
                // The connecting segment takes the color index of the first line.
                AciColor LayerColor = L1.Color;
                // Intersects the infinite lines through each start point along its direction. A
                // NaN X, as for parallel lines, skips straight to returning false.
                Vector2 LinesIntersection = MathHelper.FindIntersection(L1.StartPoint.ToVector2(), L1.Direction.ToVector2(), L2.StartPoint.ToVector2(), L2.Direction.ToVector2());
                if (!double.IsNaN(LinesIntersection.X))
                {
                    Vector2 p1 = Vector2.NaN;
                    Vector2 p2 = Vector2.NaN;
                    Vector2 ClosestP1 = Vector2.NaN;
                    Vector2 ClosestP2 = Vector2.NaN;
                    Vector2 PFin = Vector2.NaN;
                    Vector2 PIn = Vector2.NaN;

                    // Points on these circles lie exactly Distance1 or Distance2 from the corner.
                    // Each circle finds the chamfer point on its own line.
                    Entities.Circle CcP = new Entities.Circle(LinesIntersection.ToVector3(), Distance1);
                    Entities.Circle CcF = new Entities.Circle(LinesIntersection.ToVector3(), Distance2);
                    // trova il primo raccordo
                    // cerca se il circle e la line si intersano
                    if (MathHelper._FindLineCircleIntersections(CcP, L1, out p1, out p2) == 2)
                    {
                        // verifica se il punto appartenga alla line
                        if (MathHelper.PointInSegment(p1.ToVector3(), L1.StartPoint, L1.EndPoint) == 0)
                        {
                            // PointInSegment returning 0 is taken to mean the point lies on the
                            // segment. If both crossings qualify, p2 wins because it is assigned
                            // last.
                            ClosestP1 = p1;
                        }
                        if (MathHelper.PointInSegment(p2.ToVector3(), L1.StartPoint, L1.EndPoint) == 0)
                        {
                            ClosestP1 = p2;
                        }
                    }
                    // With no crossing on L1 itself, L1 is extended toward the corner and the
                    // crossing is taken as PFin; otherwise L1 is trimmed against the circle.
                    if (double.IsNaN(ClosestP1.X))
                    {
                        // trova il secondo raccordo se il primo non cè
                        Extend(CcP, L1, LinesIntersection, false);
                        // cerca se il circle e la line si intersano
                        if (MathHelper._FindLineCircleIntersections(CcP, L1, out p1, out p2) == 2)
                        {
                            // verifica se il punto appartenga alla line
                            if (MathHelper.PointInSegment(p1.ToVector3(), L1.StartPoint, L1.EndPoint) == 0)
                            {
                                PFin = p1;
                            }
                            if (MathHelper.PointInSegment(p2.ToVector3(), L1.StartPoint, L1.EndPoint) == 0)
                            {
                                PFin = p2;
                            }
                        }
                    }
                    else
                    {
                        Trim(CcP, L1, LinesIntersection);
                    }
                    // L2 gets the same test with the second circle, and its extended crossing
                    // becomes PIn.
                    if (MathHelper._FindLineCircleIntersections(CcF, L2, out p1, out p2) == 2)
                    {
                        if (MathHelper.PointInSegment(p1.ToVector3(), L2.StartPoint, L2.EndPoint) == 0)
                        {
                            ClosestP2 = p1;
                        }
                        if (MathHelper.PointInSegment(p2.ToVector3(), L2.StartPoint, L2.EndPoint) == 0)
                        {
                            ClosestP2 = p2;
                        }
                    }
                    if (double.IsNaN(ClosestP2.X))
                    {
                        Extend(CcF, L2, LinesIntersection, false);
                        if (MathHelper._FindLineCircleIntersections(CcF, L2, out p1, out p2) == 2)
                        {
                            if (MathHelper.PointInSegment(p1.ToVector3(), L2.StartPoint, L2.EndPoint) == 0)
                            {
                                PIn = p1;
                            }
                            if (MathHelper.PointInSegment(p2.ToVector3(), L2.StartPoint, L2.EndPoint) == 0)
                            {
                                PIn = p2;
                            }
                        }
                    }
                    else
                    {
                        Trim(CcF, L2, LinesIntersection);
                    }
                    // The direct chamfer segment PFin–PIn is added only when both lines took the
                    // extend branch, since PFin and PIn are set nowhere else.
                    if (!(double.IsNaN(PFin.X) || double.IsNaN(PIn.X)))
                    {
                        AddLine(PFin.ToVector3(), PIn.ToVector3(), LayerColor.Index, "", "");
                        Global.StopBeforeDrawingChangedEvent = false;
                        return true;
                    }
                    // Otherwise the lines are joined at their closest pair of endpoints, read
                    // after Trim/Extend have run. Example: L1 ending at (3,0) and L2 starting at
                    // (0,3) are 4.24 apart; if no other pair is closer, that pair is joined.
                    double MinDistance = 1E+20;
                    // DUE ESTREMI DI L1 E L2
                    if (Vector3.Distance(L1.StartPoint, L2.StartPoint) < MinDistance)
                    {
                        MinDistance = Vector3.Distance(L1.StartPoint, L2.StartPoint);
                        PFin = L1.StartPoint.ToVector2();
                        PIn = L2.StartPoint.ToVector2();
                    }
                    if (Vector3.Distance(L1.StartPoint, L2.EndPoint) < MinDistance)
                    {
                        MinDistance = Vector3.Distance(L1.StartPoint, L2.EndPoint);
                        PFin = L1.StartPoint.ToVector2();
                        PIn = L2.EndPoint.ToVector2();
                    }
                    if (Vector3.Distance(L1.EndPoint, L2.StartPoint) < MinDistance)
                    {
                        MinDistance = Vector3.Distance(L1.EndPoint, L2.StartPoint);
                        PFin = L1.EndPoint.ToVector2();
                        PIn = L2.StartPoint.ToVector2();
                    }
                    if (Vector3.Distance(L1.EndPoint, L2.EndPoint) < MinDistance)
                    {
                        MinDistance = Vector3.Distance(L1.EndPoint, L2.EndPoint);
                        PFin = L1.EndPoint.ToVector2();
                        PIn = L2.EndPoint.ToVector2();
                    }
                    // With ordinary coordinates this test passes, so the fallback adds a line and
                    // returns true.
                    if (!double.IsNaN(PFin.X) && !double.IsNaN(PIn.X))
                    {
                        AddLine(PFin.ToVector3(), PIn.ToVector3(), LayerColor.Index, "", "");
                        Global.StopBeforeDrawingChangedEvent = false;
                        return true;
                    }
                }
            }
            // Reached for non-line pairs or parallel lines. The flag is cleared here too, so a
            // failed chamfer does not block later events.
            Global.StopBeforeDrawingChangedEvent = false;
            return false;
        }
        #endregion

    }
}
