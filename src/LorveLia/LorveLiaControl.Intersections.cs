using VelbeRa;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;

namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        /// <summary>
        /// Intersects the full circle of the arc with the circle, then optionally trims the points
        /// to the arc's sweep; the circle itself is never trimmed. Returns 0, 1 or 2, with NaN for
        /// each missing point.
        /// </summary>
        private int _FindArcCircleIntersections(Entities.Arc arc, Entities.Circle circle, out Vector2 intersection1, out Vector2 intersection2, bool checkArc = true)
        {
            double d = Math.Sqrt((arc.Center.X - circle.Center.X) * (arc.Center.X - circle.Center.X) + (arc.Center.Y - circle.Center.Y) * (arc.Center.Y - circle.Center.Y));

            // Centres farther apart than the sum of the radii give no points.
            if (d > arc.Radius + circle.Radius)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }
            // One circle lies inside the other. Equal centres with different radii are caught
            // here, and equal centres with equal radii in the next test, so d is never zero past
            // these checks.
            if (d < Math.Abs(arc.Radius - circle.Radius))
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }
            if (d == 0.0 && arc.Radius == circle.Radius)// circle e arco concentrici
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }
            // A is the distance from the arc centre to the chord midpoint along the centre line,
            // and H is half the chord. Example: centres (0,0) and (6,0) with radii 5 and 5 give A
            // 3 and H 4. The midpoint is (3,0) and the points are (3,-4) and (3,4).
            double A = (arc.Radius * arc.Radius - circle.Radius * circle.Radius + d * d) / (2.0 * d);
            double H = Math.Sqrt(arc.Radius * arc.Radius - A * A);

            double x = arc.Center.X + (A * (circle.Center.X - arc.Center.X)) / d;
            double y = arc.Center.Y + (A * (circle.Center.Y - arc.Center.Y)) / d;

            // Exactly tangent circles give H 0 and two equal points, which this method counts as
            // 2.
            intersection1 = new Vector2(x + (H * (circle.Center.Y - arc.Center.Y)) / d, y - (H * (circle.Center.X - arc.Center.X)) / d);
            intersection2 = new Vector2(x - (H * (circle.Center.Y - arc.Center.Y)) / d, y + (H * (circle.Center.X - arc.Center.X)) / d);

            if (checkArc)
            {
                // PointOnArc2D within 0.001 of zero keeps the point; anything else is outside the
                // arc's angular range.
                if (!MathHelper.IsZero(MathHelper.PointOnArc2D(intersection1.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle, 0.0), 0.001))
                    intersection1 = Vector2.NaN;
                if (!MathHelper.IsZero(MathHelper.PointOnArc2D(intersection2.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle, 0.0), 0.001))
                    intersection2 = Vector2.NaN;

            }
            if (double.IsNaN(intersection1.X) && double.IsNaN(intersection2.X))
                return 0;

            if (!double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X))
                return 2;

            if (double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X))
            {
                intersection1 = intersection2;
                intersection2 = Vector2.NaN;
            }

            return 1;
        }
        /// <summary>
        /// With edge true the result is the intersection of the two infinite lines. Otherwise the
        /// point is returned only when PointInSegment gives 0 for both segments or when it equals
        /// one of the four compared vectors; in every other case it is NaN.
        /// </summary>
        private static Vector2 _FindLineLineIntersection(Entities.Line Line1, Entities.Line Line2, bool edge = false)
        {
            Vector2 point = MathHelper.FindIntersection(Line1.StartPoint.ToVector2(), Line1.Direction.ToVector2(), Line2.StartPoint.ToVector2(), Line2.Direction.ToVector2());
            if (!edge)
                return (point == Line1.StartPoint.ToVector2() || point == Line1.Direction.ToVector2() || point == Line2.StartPoint.ToVector2() || point == Line2.Direction.ToVector2() || (MathHelper.PointInSegment(point, Line1.StartPoint.ToVector2(), Line1.EndPoint.ToVector2()) == 0 && MathHelper.PointInSegment(point, Line2.StartPoint.ToVector2(), Line2.EndPoint.ToVector2()) == 0) ? point : Vector2.NaN);
            return point;
        }
        /// <summary>
        /// Each ellipse is approximated by 360 chords, so results are only as accurate as that
        /// polyline. All 360 x 360 = 129,600 chord pairs are tested. Duplicates are dropped by
        /// exact Vector2 equality only, and if either polyline explodes to nothing the list comes
        /// back empty.
        /// </summary>
        private List<Vector2> _FindEllipseEllipseIntersections(Entities.Ellipse e1, Entities.Ellipse e2)
        {
            List<Vector2> pointIntersections = new List<Vector2>();
            int nsegments = 360;
            List<Entities.EntityObject> segemntsE1 = e1.ToPolyline(nsegments).Explode();
            List<Entities.EntityObject> segemntsE2 = e2.ToPolyline(nsegments).Explode();

            if (segemntsE1.Count > 0 && segemntsE2.Count > 0)
            {
                foreach (Entities.EntityObject item1 in segemntsE1)
                {
                    foreach (Entities.EntityObject item2 in segemntsE2)
                    {
                        foreach (Vector2 pointIntersection in MathHelper.FindIntersections(item1, item2))
                        {
                            if (!pointIntersections.Contains(pointIntersection))
                                pointIntersections.Add(pointIntersection);
                        }
                    }
                }
            }

            return pointIntersections;
        }
        /// <summary>
        /// Walks each segment from vertex i to i+1. A zero bulge means a straight segment; any
        /// other bulge means an arc rebuilt by BulgeParam. The line is passed as start point plus
        /// direction, and the hit is tested only against the polyline segment. Hits are not
        /// deduplicated, and fewer than two vertices give no open segments.
        /// </summary>
        private void _FindLwPolylineLineIntersections(Entities.LwPolyline lw, Entities.Line l, out List<Vector2> intersections)
        {
            intersections = new List<Vector2>();

            for (int i = 0; i < lw.Vertexes.Count - 1; i++)
            {
                if (lw.Vertexes[i].Bulge == 0.0)
                {
                    Vector2 pt = MathHelper.FindIntersection(l.StartPoint.ToVector2(), l.Direction.ToVector2(), lw.Vertexes[i].Position, lw.Vertexes[i + 1].Position - lw.Vertexes[i].Position);
                    if (!double.IsNaN(pt.X))
                    {
                        if (MathHelper.PointInSegment(pt.ToVector3(), lw.Vertexes[i].Position.ToVector3(), lw.Vertexes[i + 1].Position.ToVector3()) == 0)
                            intersections.Add(pt);
                    }
                }
                else
                {
                    double startAngle;
                    double endAngle;
                    double radius;
                    Vector2 center;
                    MathHelper.BulgeParam(lw.Vertexes[i].Position, lw.Vertexes[i + 1].Position, lw.Vertexes[i].Bulge, out center, out radius, out startAngle, out endAngle);
                    Entities.Arc arc = new Entities.Arc(center, radius, startAngle, endAngle);
                    _FindLineArcIntersections(l, arc, out Vector2 p1, out Vector2 p2);
                    if (!double.IsNaN(p1.X))
                        intersections.Add(p1);
                    if (!double.IsNaN(p2.X))
                        intersections.Add(p2);
                }
            }

            // The closing segment runs between the last vertex and the first, and its bulge is
            // taken from the last vertex.
            if (lw.IsClosed)
            {
                if (lw.Vertexes[lw.Vertexes.Count - 1].Bulge == 0.0)
                {
                    Vector2 pt = MathHelper.FindIntersection(l.StartPoint.ToVector2(), l.Direction.ToVector2(), lw.Vertexes[0].Position, lw.Vertexes[lw.Vertexes.Count - 1].Position - lw.Vertexes[0].Position);
                    if (!double.IsNaN(pt.X))
                    {
                        if (MathHelper.PointInSegment(pt.ToVector3(), lw.Vertexes[0].Position.ToVector3(), lw.Vertexes[lw.Vertexes.Count - 1].Position.ToVector3()) == 0)
                            intersections.Add(pt);
                    }
                }
                else
                {
                    double startAngle;
                    double endAngle;
                    double radius;
                    Vector2 center;
                    MathHelper.BulgeParam(lw.Vertexes[lw.Vertexes.Count - 1].Position, lw.Vertexes[0].Position, lw.Vertexes[lw.Vertexes.Count - 1].Bulge, out center, out radius, out startAngle, out endAngle);
                    Entities.Arc arc = new Entities.Arc(center, radius, startAngle, endAngle);
                    _FindLineArcIntersections(l, arc, out Vector2 p1, out Vector2 p2);
                    if (!double.IsNaN(p1.X))
                        intersections.Add(p1);
                    if (!double.IsNaN(p2.X))
                        intersections.Add(p2);
                }
            }
        }
        /// <summary>
        /// Solves |S + t(E - S) - C|² = r² as a t² + b t + c = 0, with a = |E - S|², b = 2 (E -
        /// S)·(S - C) and c = |S - C|² - r². t is not limited to 0..1, so the line acts as infinite
        /// and only the arc trims the result. Example: S (-10,0), E (10,0), centre (0,0) and r 5
        /// give a 400, b -400, c 75 and det 40000. That makes t 0.75 and 0.25, so the points are
        /// (5,0) and (-5,0).
        /// </summary>
        private static int _FindLineArcIntersections(Entities.Line line, Entities.Arc arc, out Vector2 intersection1, out Vector2 intersection2)
        {
            double dx = line.EndPoint.X - line.StartPoint.X;
            double dy = line.EndPoint.Y - line.StartPoint.Y;
            double a = dx * dx + dy * dy;
            double b = 2.0 * (dx * (line.StartPoint.X - arc.Center.X) + dy * (line.StartPoint.Y - arc.Center.Y));
            double c = (line.StartPoint.X - arc.Center.X) * (line.StartPoint.X - arc.Center.X) + (line.StartPoint.Y - arc.Center.Y) * (line.StartPoint.Y - arc.Center.Y) - arc.Radius * arc.Radius;
            // Rounding det to four decimals turns a near-tangent line into exactly zero, so it
            // yields one point instead of two almost equal ones. An a at or below 1e-7 means start
            // and end coincide, leaving no direction to solve along.
            double det = Math.Round(b * b - 4.0 * a * c, 4);
            if (a <= .0000001 || det < 0.0)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }
            if (det == 0.0)
            {
                double t = -b / (2.0 * a);
                intersection1 = new Vector2(line.StartPoint.X + t * dx, line.StartPoint.Y + t * dy);
                intersection2 = Vector2.NaN;
                if (Math.Round(MathHelper.PointOnArc2D(intersection1.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle, 0.0), 3) != 0.0)
                {
                    intersection1 = Vector2.NaN;
                    return 0;
                }
                return 1;
            }

            // t1 and t2 pass through float, so these points carry single precision only.
            double t1 = (float)((-b + Math.Sqrt(det)) / (2.0 * a));
            intersection1 = new Vector2(line.StartPoint.X + t1 * dx, line.StartPoint.Y + t1 * dy);
            double t2 = (float)((-b - Math.Sqrt(det)) / (2.0 * a));
            intersection2 = new Vector2(line.StartPoint.X + t2 * dx, line.StartPoint.Y + t2 * dy);

            // A point is kept only when PointOnArc2D, rounded to three decimals, is zero.
            if (Math.Round(MathHelper.PointOnArc2D(intersection1.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle, 0.0), 3) != 0.0)
                intersection1 = Vector2.NaN;
            if (Math.Round(MathHelper.PointOnArc2D(intersection2.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle, 0.0), 3) != 0.0)
                intersection2 = Vector2.NaN;

            // Missing points are Vector2.NaN, and a single hit always ends up in intersection1.
            if (double.IsNaN(intersection1.X) && double.IsNaN(intersection2.X))
                return 0;

            if (!double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X))
                return 2;

            if (double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X))
            {
                intersection1 = intersection2;
                intersection2 = Vector2.NaN;
            }
            return 1;
        }
        /// <summary>
        /// Each segment is tested against the full circle of a, so the start and end angles of a
        /// play no part. Results are appended without removing duplicates.
        /// </summary>
        private void _FindLwPolylineArcIntersections(Entities.LwPolyline lw, Entities.Arc a, out List<Vector2> intersections)
        {
            intersections = new List<Vector2>();

            for (int i = 0; i < lw.Vertexes.Count - 1; i++)
            {
                if (lw.Vertexes[i].Bulge == 0.0)
                {
                    Entities.Line l = new Entities.Line(lw.Vertexes[i].Position, lw.Vertexes[i + 1].Position);
                    Entities.Circle c = new Entities.Circle(a.Center, a.Radius);
                    intersections.AddRange(MathHelper.FindIntersections(l, c));
                }
                else
                {
                    double startAngle;
                    double endAngle;
                    double radius;
                    Vector2 center;
                    MathHelper.BulgeParam(lw.Vertexes[i].Position, lw.Vertexes[i + 1].Position, lw.Vertexes[i].Bulge, out center, out radius, out startAngle, out endAngle);
                    Entities.Arc arc = new Entities.Arc(center, radius, startAngle, endAngle);
                    Entities.Circle c = new Entities.Circle(a.Center, a.Radius);
                    intersections.AddRange(MathHelper.FindIntersections(arc, c));
                }
            }

            if (lw.IsClosed)
            {
                if (lw.Vertexes[lw.Vertexes.Count - 1].Bulge == 0.0)
                {
                    Entities.Line l = new Entities.Line(lw.Vertexes[lw.Vertexes.Count - 1].Position, lw.Vertexes[0].Position);
                    Entities.Circle c = new Entities.Circle(a.Center, a.Radius);
                    intersections.AddRange(MathHelper.FindIntersections(l, c));
                }
                else
                {
                    double startAngle;
                    double endAngle;
                    double radius;
                    Vector2 center;
                    MathHelper.BulgeParam(lw.Vertexes[lw.Vertexes.Count - 1].Position, lw.Vertexes[0].Position, lw.Vertexes[lw.Vertexes.Count - 1].Bulge, out center, out radius, out startAngle, out endAngle);
                    Entities.Arc arc = new Entities.Arc(center, radius, startAngle, endAngle);
                    Entities.Circle c = new Entities.Circle(a.Center, a.Radius);
                    intersections.AddRange(MathHelper.FindIntersections(arc, c));
                }
            }
        }


        /// <summary>
        /// Same construction as _FindArcCircleIntersections, but the centre offset and the distance
        /// are first rounded to LUprec decimals. Circles that touch at the drawing's linear
        /// precision are therefore treated as touching. Only the sweep of arc is tested, so arc1
        /// behaves as a full circle, and with edge true no sweep test is done at all.
        /// </summary>
        private int _FindArcArcIntersections(Entities.Arc arc, Entities.Arc arc1, out Vector2 intersection1, out Vector2 intersection2, bool edge = false)
        {
            short LUprec = myDXF.DXF.DrawingVariables.LUprec;
            double x = Math.Round(arc.Center.X - arc1.Center.X, LUprec);
            double y = Math.Round(arc.Center.Y - arc1.Center.Y, LUprec);
            double d = Math.Sqrt(x * x + y * y);
            d = Math.Round(d, LUprec);
            if (d > arc.Radius + arc1.Radius)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }
            if (d < Math.Abs(arc.Radius - arc1.Radius))
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }
            if (d == 0.0 && arc.Radius == arc1.Radius)// circle e arco concentrici
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }
            double A = (arc.Radius * arc.Radius - arc1.Radius * arc1.Radius + d * d) / (2.0 * d);
            double H = Math.Sqrt(arc.Radius * arc.Radius - A * A);

            double xm = arc.Center.X + (A * (arc1.Center.X - arc.Center.X)) / d;
            double ym = arc.Center.Y + (A * (arc1.Center.Y - arc.Center.Y)) / d;
            intersection1 = new Vector2(xm + (H * (arc1.Center.Y - arc.Center.Y)) / d, ym - (H * (arc1.Center.X - arc.Center.X)) / d);
            intersection2 = new Vector2(xm - (H * (arc1.Center.Y - arc.Center.Y)) / d, ym + (H * (arc1.Center.X - arc.Center.X)) / d);
            if (!edge)
            {
                if (!MathHelper.IsZero(MathHelper.PointOnArc2D(intersection1.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle, 0.0), 0.001))
                    intersection1 = Vector2.NaN;
                if (!MathHelper.IsZero(MathHelper.PointOnArc2D(intersection2.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle, 0.0), 0.001))
                    intersection2 = Vector2.NaN;
            }
            // Equal points, as in the tangent case, count as one here, unlike in the arc-circle
            // method.
            if (intersection1 == intersection2)
                return 1;
            if (!double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X))
                return 2;
            if (double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X))
            {
                intersection1 = intersection2;
                intersection2 = Vector2.NaN;
                return 1;
            }

            return double.IsNaN(intersection1.X) ? 0 : 1;
        }
        private void _ControlloNumeroEsecuzioni()
        {
            int totalEsecuzioni = 10;
            Random random = new Random();
            // Next(1, 10) yields 1 to 9, so the dialog appears on about one call in nine.
            int RandomValue = random.Next(1, totalEsecuzioni);
            if (RandomValue == totalEsecuzioni / 2)
            {
                AboutBox aboutBox = new AboutBox();
                DialogResult result = aboutBox.ShowDialog();
                if (result == DialogResult.Cancel)
                    myDXF.RegisterComponent();
            }
        }
        /// <summary>
        /// The bitmap is 180 by 80, with the hotspot at (40,40), which is the crosshair centre. The
        /// extra 100 pixels on the right leave room for the question mark. A pen width of 0 makes
        /// GDI+ draw lines one pixel wide.
        /// </summary>
        private Cursor _CrossCursor()
        {
            Pen pen = new Pen(m_CustomCursorColor, 0.0f);
            pen.Width = 0.0f;
            int dim = 80;
            int dim2 = dim;
            int sel = m_CursorSelectionSize;
            Bitmap cursorBitmap = new Bitmap(dim + 100, dim2);
            Graphics g = Graphics.FromImage(cursorBitmap);
            switch (m_CustomCursor)
            {
                case CustomCursorType.CrossHair:
                case CustomCursorType.CrossHairQuestionMark:
                    {
                        GraphicsPath gp = new GraphicsPath();
                        GraphicsPath gp1 = new GraphicsPath();
                        gp.AddLine(0, dim2 / 2, dim, dim2 / 2);
                        gp1.AddLine(dim / 2, 0, dim / 2, dim2);
                        if (m_CustomCursor == CustomCursorType.CrossHairQuestionMark)
                        {
                            FontFamily fp = new FontFamily("Arial");
                            int emSize = 1;
                            int nSize = 20;
                            Point point = new Point(dim / 2, dim2 / 2 - 22);
                            StringFormat stringFormat = StringFormat.GenericDefault;
                            // The third argument of AddString is the font style, so 1 selects
                            // bold; 20 is the em size.
                            gp.AddString("?", fp, emSize, nSize, point, stringFormat);
                        }

                        g.DrawPath(pen, gp);
                        g.DrawPath(pen, gp1);
                        break;
                    }
                case CustomCursorType.CrossHairCircle:
                case CustomCursorType.CrossHairCircleQuestionMark:
                    {
                        GraphicsPath gp = new GraphicsPath();
                        GraphicsPath gp1 = new GraphicsPath();
                        GraphicsPath gp2 = new GraphicsPath();
                        GraphicsPath gp3 = new GraphicsPath();

                        gp.AddLine(0, dim2 / 2, dim / 2 - sel, dim2 / 2);
                        gp2.AddLine(dim / 2 + sel, dim2 / 2, dim, dim2 / 2);
                        gp1.AddLine(dim / 2, 0, dim / 2, dim2 / 2 - sel);
                        gp3.AddLine(dim / 2, dim2 / 2 + sel, dim / 2, dim2 - sel);

                        g.DrawPath(pen, gp);
                        g.DrawPath(pen, gp1);
                        g.DrawPath(pen, gp2);
                        g.DrawPath(pen, gp3);

                        GraphicsPath gp4 = new GraphicsPath();
                        gp4.AddEllipse(dim / 2 - sel, dim2 / 2 - sel, sel * 2, sel * 2);
                        if (m_CustomCursor == CustomCursorType.CrossHairCircleQuestionMark)
                        {
                            FontFamily fp = new FontFamily("Arial");
                            int emSize = 1;
                            int nSize = 20;
                            Point point = new Point(dim / 2 + m_CursorSelectionSize, dim2 / 2 - 20 - m_CursorSelectionSize / 2);
                            StringFormat stringFormat = StringFormat.GenericDefault;
                            gp4.AddString("?", fp, emSize, nSize, point, stringFormat);
                        }

                        g.DrawPath(pen, gp4);

                        break;
                    }
                case CustomCursorType.CrossHairSquare:
                case CustomCursorType.CrossHairSquareQuestionMark:
                case CustomCursorType.CrossHairObjectSnap:
                case CustomCursorType.CrossHairObjectSnapQuestionMark:
                    {
                        GraphicsPath gp = new GraphicsPath();
                        GraphicsPath gp1 = new GraphicsPath();
                        GraphicsPath gp2 = new GraphicsPath();
                        GraphicsPath gp3 = new GraphicsPath();

                        gp.AddLine(0, dim2 / 2, dim / 2 - sel, dim2 / 2);
                        gp2.AddLine(dim / 2 + sel, dim2 / 2, dim, dim2 / 2);
                        gp1.AddLine(dim / 2, 0, dim / 2, dim2 / 2 - sel);
                        gp3.AddLine(dim / 2, dim2 / 2 + sel, dim / 2, dim2);

                        g.DrawPath(pen, gp);
                        g.DrawPath(pen, gp1);
                        g.DrawPath(pen, gp2);
                        g.DrawPath(pen, gp3);

                        GraphicsPath gp4 = new GraphicsPath();
                        RectangleF rs = new RectangleF(dim / 2 - sel, dim2 / 2 - sel, sel * 2, sel * 2);

                        gp4.AddRectangle(rs);
                        if (m_CustomCursor == CustomCursorType.CrossHairSquareQuestionMark || m_CustomCursor == CustomCursorType.CrossHairObjectSnapQuestionMark)
                        {
                            FontFamily fp = new FontFamily("Arial");
                            int emSize = 1;
                            int nSize = 20;
                            Point point = new Point(dim / 2 + m_CursorSelectionSize / 2, dim2 / 2 - 20 - m_CursorSelectionSize / 2);
                            StringFormat stringFormat = StringFormat.GenericDefault;
                            gp4.AddString("?", fp, emSize, nSize, point, stringFormat);
                        }

                        // The pen is replaced only after the four arms are drawn, so the arms keep
                        // the cursor colour and only the square takes the highlight colour.
                        if (m_CustomCursor == CustomCursorType.CrossHairObjectSnap || m_CustomCursor == CustomCursorType.CrossHairObjectSnapQuestionMark)
                        {
                            pen = new Pen(m_HighlightGrabPointsOnHoverColor, 0.0f);
                            pen.Width = 0.0f;
                        }

                        g.DrawPath(pen, gp4);

                        break;
                    }
            }
            
            CustomCursor customCursor = new CustomCursor();
            return customCursor.CreateCursor(cursorBitmap, dim / 2, dim / 2);
        }
        /// <summary>
        /// The steps do not commute, so their order matters. First object to world through Normal,
        /// then the block transform and insertion point, then rotations about X, Y and Z in that
        /// order around RotCenter, and last world into the view's system. Skipping the subtract and
        /// add when RotCenter is zero gives the same result.
        /// </summary>
        private Vector3 _PointTransform(Vector3 Point, Vector3 Normal)
        {
            Vector3 pointTransform;
            if (Normal != Vector3.UnitZ)
                pointTransform = MathHelper.Transform(Point, Normal, CoordinateSystem.Object, CoordinateSystem.World);
            else
                pointTransform = Point;
            if (isBlockEntity || isBlockDimensionEntity)
            {
                pointTransform = Matrix.Multiply(BlockTrans, pointTransform);
                pointTransform += BlockPos;
            }

            if (RotX != 0.0)
            {
                if (RotCenter != Vector3.Zero)
                    pointTransform -= RotCenter;
                pointTransform = Matrix.RotationX(RotX) * pointTransform;
                if (RotCenter != Vector3.Zero)
                    pointTransform += RotCenter;
            }
            if (RotY != 0.0)
            {
                if (RotCenter != Vector3.Zero)
                    pointTransform -= RotCenter;
                pointTransform = Matrix.RotationY(RotY) * pointTransform;
                if (RotCenter != Vector3.Zero)
                    pointTransform += RotCenter;
            }
            if (RotZ != 0.0)
            {
                if (RotCenter != Vector3.Zero)
                    pointTransform -= RotCenter;
                pointTransform = Matrix.RotationZ(RotZ) * pointTransform;
                if (RotCenter != Vector3.Zero)
                    pointTransform += RotCenter;
            }
            if (ViewDirection != Vector3.UnitZ)
                pointTransform = MathHelper.Transform(pointTransform, ViewDirection, CoordinateSystem.World, CoordinateSystem.Object);

            return pointTransform;
        }
        /// <summary>
        /// Grid points get only the view transform; block placement and the X, Y and Z rotations
        /// are not applied.
        /// </summary>
        private Vector3 _PointTransformGrid(Vector3 Point)
        {
            Vector3 pointTransform = Point;

            if (ViewDirection != Vector3.UnitZ)
                pointTransform = MathHelper.Transform(pointTransform, ViewDirection, CoordinateSystem.World, CoordinateSystem.Object);

            return pointTransform;
        }
        /// <summary>
        /// The drawing routines write to ctlGraphics, so it points at the printer page for the
        /// duration of the call. Anti-aliasing is switched off while printing and the earlier
        /// setting is restored afterwards.
        /// </summary>
        internal void _Doc_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            OnPrinting = true;
            ctlGraphics = e.Graphics;
            bool aa = m_AntiAlias;
            m_AntiAlias = false;
            InitGraphicsPrinter(e);
            DrawNoDXFImages();
            DrawDXF();
            DrawNoDXF();
            ctlGraphics = null;
            OnPrinting = false;
            m_AntiAlias = aa;
        }
        private Color _GetGrayValue(Color color)
        {
            // The weights sum to 1.0, so the result stays within 0 to 255; pure red (255,0,0)
            // gives 76. Alpha is dropped and the grey is opaque.
            int rgb = (int)(color.R * 0.3 + color.G * 0.59 + color.B * 0.11);

            return Color.FromArgb(rgb, rgb, rgb);
        }
        private string _AcadChars(string s)
        {
            // DXF text control codes. Replace is case-sensitive, so both cases are listed, and ^M
            // becomes a space rather than a line break.
            s = s.Replace("%%c", "Ø");
            s = s.Replace("%%d", "°");
            s = s.Replace("%%p", "±");
            s = s.Replace("%%%", "%");
            s = s.Replace("%%C", "Ø");
            s = s.Replace("%%D", "°");
            s = s.Replace("%%P", "±");
            s = s.Replace("%%%", "%");
            s = s.Replace("^J", Environment.NewLine);
            s = s.Replace("^I", "\t");
            s = s.Replace("^M", " ");
            return s;
        }

        /// <summary>
        /// Each queue is cleared after drawing, so every queued marker is drawn once per call.
        /// </summary>
        private void _DrawSmallSquares(bool evidenza = false)
        {
            if (!evidenza)
            {
                foreach (var item in Squares)
                    _DrawSmallSquare(item.X, item.Y);
                Squares.Clear();
            }
            else
            {
                foreach (var item in SquaresHighLight)
                    _DrawSmallSquare(item.X, item.Y, true);
                SquaresHighLight.Clear();
            }
        }

        private void _DrawSmallSquare(float x, float y, bool evidenza = false, bool cancella = false)
        {
            Color color = m_HighlightMarkerColor;
            if (evidenza)
                color = m_HighlightMarkerColor2;
            if (cancella)
                color = BackColor;

            Pen p1 = new Pen(color, 0.0f);
            p1.Width = 0.0f;
            SolidBrush solidBrush = new SolidBrush(p1.Color);

            // The marker is 6 pixels wide, expressed in world units; below 0.001 it falls back to
            // 16 pixels. With cancella the background colour is used, which erases the marker.
            float siz = _PixelToWorld(6);
            if (siz < .001)
                siz = _PixelToWorld(16);

            GraphicsPath gp1 = new GraphicsPath();
            RectangleF rs = new RectangleF(x - siz / 2, y - siz / 2, siz, siz);

            gp1.AddRectangle(rs);
            ctlGraphics.FillPath(solidBrush, gp1);
        }

        /// <summary>
        /// Both box pairs only ever widen, so resetting them before a new pass is up to the caller.
        /// </summary>
        private void _FindDrawingExtensionFromPoint(Vector3 p, bool noHighLight = false)
        {
            if (p.X > MaxPoint.X)
                MaxPoint.X = p.X;
            if (p.Y > MaxPoint.Y)
                MaxPoint.Y = p.Y;
            if (p.Z > MaxPoint.Z)
                MaxPoint.Z = p.Z;

            if (p.X < MinPoint.X)
                MinPoint.X = p.X;
            if (p.Y < MinPoint.Y)
                MinPoint.Y = p.Y;
            if (p.Z < MinPoint.Z)
                MinPoint.Z = p.Z;


            if (p.X > MaxPointIns.X)
                MaxPointIns.X = p.X;
            if (p.Y > MaxPointIns.Y)
                MaxPointIns.Y = p.Y;
            if (p.Z > MaxPointIns.Z)
                MaxPointIns.Z = p.Z;

            if (p.X < MinPointIns.X)
                MinPointIns.X = p.X;
            if (p.Y < MinPointIns.Y)
                MinPointIns.Y = p.Y;
            if (p.Z < MinPointIns.Z)
                MinPointIns.Z = p.Z;

            if (OnHighLight || m_HighlightSquares)
            {
                if (!noHighLight)
                    _AddSmallSquare((float)p.X, (float)p.Y, false);
            }
        }
        /// <summary>
        /// The normal and the block placement are applied before the extents are updated; the view
        /// rotations are not.
        /// </summary>
        private void _FindDrawingExtensionHeader(Vector3 p)
        {
            if (globalNormal != Vector3.UnitZ)
                p = MathHelper.Transform(p, globalNormal, CoordinateSystem.Object, CoordinateSystem.World);

            if (isBlockEntity)
            {
                p = Matrix.Multiply(BlockTrans, p);
                p += BlockPos;
            }
            if (p.X > MaxExtPoint.X)
                MaxExtPoint.X = p.X;
            if (p.Y > MaxExtPoint.Y)
                MaxExtPoint.Y = p.Y;
            if (p.Z > MaxExtPoint.Z)
                MaxExtPoint.Z = p.Z;

            if (p.X < MinExtPoint.X)
                MinExtPoint.X = p.X;
            if (p.Y < MinExtPoint.Y)
                MinExtPoint.Y = p.Y;
            if (p.Z < MinExtPoint.Z)
                MinExtPoint.Z = p.Z;
        }
        private void _StoreView()
        {
            RectangleF visible = VisibleClipBounds(ctlGraphics);
            Vector3 start = Vector3.Zero;
            start.X = visible.Left;
            start.Y = visible.Top;
            start.Z = 0;
            Vector3 end = Vector3.Zero;
            end.X = visible.Left + visible.Width;
            end.Y = visible.Top + visible.Height;
            end.Z = 0;

            // A view is stored only when both its start and its end differ from the last stored
            // view, so a view that shares either corner is skipped. visteIndex points to the last
            // entry whether or not one was added.
            if (viste.Count > 0)
            {
                if (start != (viste[viste.Count - 1]).StartPoint && end != (viste[viste.Count - 1]).EndPoint)
                    viste.Add(new _Views() { StartPoint = start, EndPoint = end });
            }
            else
            {
                viste.Add(new _Views() { StartPoint = start, EndPoint = end });
            }

            visteIndex = viste.Count - 1;
        }

        /// <summary>
        /// ratio is pixels per world unit. Width 800 and myWidth 200 give a ratio of 4, so 6 pixels
        /// become 1.5 units. A zero myWidth leaves the ratio at 1 and returns pixel unchanged.
        /// </summary>
        private float _PixelToWorld(int pixel)
        {
            float _width = myWidth;
            float ratio = 1f;
            if (_width != 0)
                ratio = Width / _width;
            if (ratio != 0)
                return pixel / ratio;
            else
                return 0f;
        }


        /// <summary>
        /// Get the value expressed in AutoCad World unit.
        /// </summary>
        /// <param name="pixel">Pixel values are expressed in an integer value.</param>
        /// <returns receives="float">Float value.</returns>
        public float PixelToWorld(int pixel)
        {
            // Same conversion as _PixelToWorld.
            float _width = myWidth;
            float ratio = 1f;
            if (_width != 0)
                ratio = Width / _width;
            if (ratio != 0)
                return pixel / ratio;
            else
                return 0f;
        }

    }

}

