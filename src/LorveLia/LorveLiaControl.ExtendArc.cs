/*
 * Extends or trims an arc so that one of its ends lands on a line or arc boundary, choosing the
 * end from where the click Position lies in the arc's sweep. The method first reduces the boundary
 * intersections to a single point, using the click to pick between two. It then replaces the arc
 * in m_DXFdoc, either through AddArc or a modified clone, and sets the document's Modified flag.
 * When an arc boundary lies on the same circle and no intersection is found, both arcs are
 * replaced by one circle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Linq;
using LorveLia.Entities;
using LorveLia.Tables;
using paragraph = System.ValueTuple<string, System.Drawing.Font, System.Drawing.Brush>;
using stextBox = System.ValueTuple<string, System.Drawing.RectangleF, System.Drawing.Drawing2D.Matrix>;

namespace LorveLia
{
    /// <summary>
    /// Control for displaying and working with DXF files.
    /// </summary>
    public partial class LorveLiaControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Extends or trims the arc to the boundary and returns true only when the drawing was
        /// changed. Edge decides whether the boundary counts as extended; the arc always does.
        /// Boundaries other than a line or an arc return false.
        /// </summary>
        private bool ExtendArc(Arc arc, EntityObject boundary, Vector2 Position, bool Edge = false)
        {
            switch (boundary.Type)
            {
                case EntityType.Line:
                    Line l = (Line)boundary;
                    Vector2 interseP1 = Vector2.NaN;
                    Vector2 interseP2 = Vector2.NaN;
                    // intersectionCount is the number of intersections found. inters defaults to the
                    // first one, so it is NaN when none is found.
                    int intersectionCount = MathHelper._FindLineArcIntersections(arc, l, out interseP1, out interseP2, Edge, true);
                    Vector2 inters = interseP1;
                    if (intersectionCount == 2)
                    {
                        // An intersection for which PointOnArc2D returns within 0.01 of zero is
                        // dropped, and the other one is kept. If both are dropped, intersectionCount
                        // reaches 0 and nothing changes.
                        if (MathHelper.IsZero(MathHelper.PointOnArc2D(interseP1, arc.Center.ToVector2(), arc.Radius, arc.StartPoint.ToVector2(), arc.EndPoint.ToVector2(), 0), 0.01))
                        {
                            interseP1 = Vector2.NaN;
                            inters = interseP2;
                            intersectionCount--;
                        }
                        if (MathHelper.IsZero(MathHelper.PointOnArc2D(interseP2, arc.Center.ToVector2(), arc.Radius, arc.StartPoint.ToVector2(), arc.EndPoint.ToVector2(), 0), 0.01))
                        {
                            interseP2 = Vector2.NaN;
                            inters = interseP1;
                            intersectionCount--;
                        }
                        // Both intersections survived the filter, so the one nearer the click
                        // Position wins and the count is cut to 1. The first point stays in inters
                        // unless the second is closer or equally close.
                        if (intersectionCount == 2)
                        {
                            if (Vector2.Distance(Position, interseP1) < Vector2.Distance(Position, interseP2))
                            {
                                intersectionCount = 1;
                            }
                            else
                            {
                                inters = interseP2;
                                intersectionCount = 1;
                            }
                        }
                    }
                    if (intersectionCount == 1)
                    {
                        // ap is the intersection's angle in degrees from the centre; it is only
                        // used by the angle-based AddArc calls at the end of this block.
                        double ap = Vector2.Angle(arc.Center.ToVector2(), inters) * MathHelper.RadToDeg;
                        double spA = arc.StartAngle;
                        double epA = arc.EndAngle;

                        double Angle = Vector2.Angle(arc.Center.ToVector2(), Position) * MathHelper.RadToDeg;
                        // mid is the angular middle of a non-wrapping sweep, for example spA = 30
                        // and epA = 150 give mid = 90. When the angles are equal, mid equals spA.
                        double mid = spA + Math.Abs(epA - spA) / 2;
                        // An intersection already at either end within 0.01 would leave the arc
                        // unchanged, so the method stops and the arc is kept.
                        if (Vector2.Equals(arc.StartPoint.ToVector2(), inters, 0.01))
                        {
                            return false;
                        }
                        if (Vector2.Equals(arc.EndPoint.ToVector2(), inters, 0.01))
                        {
                            return false;
                        }
                        // A click in the start half moves the start to the intersection, and a
                        // click in the end half moves the end. With 30..150, a click at 60 keeps
                        // inters..EndPoint and a click at 120 keeps StartPoint..inters.
                        if (epA > spA)
                        {
                            if (Angle > spA && Angle <= mid)
                            {
                                AddArc(arc.Center, arc.Radius, inters.ToVector3(), arc.EndPoint, arc.Color.Index, arc.Layer.Name, arc.Linetype.Name);
                            }
                            if (Angle > mid && Angle < epA)
                            {
                                AddArc(arc.Center, arc.Radius, arc.StartPoint, inters.ToVector3(), arc.Color.Index, arc.Layer.Name, arc.Linetype.Name);
                            }
                            // The replacement arc was added above, so the original is removed
                            // afterwards.
                            m_DXFdoc.RemoveEntity(arc);
                            m_DXFdoc.Modified = true;
                            return true;
                        }
                        if (epA < spA)
                        {
                            // For a wrapping arc, the click is measured as an offset from the start
                            // angle, and the sweep runs through 360.
                            double wOff = Angle - spA;
                            if (wOff < 0)
                            {
                                wOff += 360;
                            }
                            // wHalf is half the wrapped sweep. For spA = 300 and epA = 60 the
                            // sweep is 120 and wHalf = 60. A click at 320 gives wOff = 20, so the
                            // start moves. A click at 10 gives wOff = -290 + 360 = 70, so the end
                            // moves.
                            double wHalf = (360 - spA + epA) / 2;
                            if (wOff > 0 && wOff <= wHalf)
                            {
                                AddArc(arc.Center, arc.Radius, inters.ToVector3(), arc.EndPoint, arc.Color.Index, arc.Layer.Name, arc.Linetype.Name);
                            }
                            if (wOff > wHalf && wOff < 2 * wHalf)
                            {
                                AddArc(arc.Center, arc.Radius, arc.StartPoint, inters.ToVector3(), arc.Color.Index, arc.Layer.Name, arc.Linetype.Name);
                            }
                            m_DXFdoc.RemoveEntity(arc);
                            m_DXFdoc.Modified = true;
                            return true;
                        }
                        // Reached only when the start and end angles are equal. Here the new arc
                        // is built from angles, running from the start angle to ap or from ap to
                        // the end angle.
                        if (Angle < mid)
                        {
                            AddArc(arc.Center, arc.Radius, arc.StartAngle, ap, arc.Color.Index, arc.Layer.Name, arc.Linetype.Name);
                        }
                        else
                        {
                            AddArc(arc.Center, arc.Radius, ap, arc.EndAngle, arc.Color.Index, arc.Layer.Name, arc.Linetype.Name);
                        }
                        m_DXFdoc.RemoveEntity(arc);
                        m_DXFdoc.Modified = true;
                        return true;
                    }
                    break;
                case EntityType.Arc:
                    Arc a = (Arc)boundary;
                    // arcto2 is the same object as arc, not a copy, so removing either removes the
                    // arc being edited.
                    Arc arcto2 = arc;
                    interseP1 = Vector2.NaN;
                    interseP2 = Vector2.NaN;
                    int value = _FindArcArcIntersections(a, arcto2, out interseP1, out interseP2, Edge);
                    // No crossing between two arcs with equal centre and radius means they lie on
                    // one circle. Both are removed and a full circle takes their place, using the
                    // edited arc's colour, layer and linetype.
                    if (value == 0 && a.Radius == arcto2.Radius && a.Center == arcto2.Center)
                    {
                        m_DXFdoc.RemoveEntity(boundary);
                        m_DXFdoc.RemoveEntity(arc);
                        AddCircle(a.Center, a.Radius, arcto2.Color.Index, arcto2.Layer.Name, arcto2.Linetype.Name);
                        m_DXFdoc.Modified = true;
                        return true;
                    }
                    else if (value == 1)
                    {
                        // With one intersection, its distances to the arc's two ends decide the
                        // order of the three points passed to AddArc.
                        double len1 = Vector3.Distance(interseP1.ToVector3(), arcto2.StartPoint);
                        double len2 = Vector3.Distance(interseP1.ToVector3(), arcto2.EndPoint);
                        Vector3 ss = new Vector3();
                        Vector3 ss2 = new Vector3();
                        Vector3 ss3 = new Vector3();
                        // len1 > len2 means the intersection is nearer the end point, so it is
                        // passed last after StartPoint and EndPoint. Otherwise it is passed first,
                        // followed by StartPoint and EndPoint.
                        if (len1 > len2)
                        {
                            ss3 = interseP1.ToVector3();
                            ss2 = arcto2.EndPoint;
                            ss = arcto2.StartPoint;

                        }
                        else
                        {
                            ss = interseP1.ToVector3();
                            ss2 = arcto2.StartPoint;
                            ss3 = arcto2.EndPoint;
                        }
                        m_DXFdoc.RemoveEntity(arc);
                        AddArc(ss, ss2, ss3, arcto2.Color.Index, arcto2.Layer.Name, arcto2.Linetype.Name);
                        m_DXFdoc.Modified = true;
                        return true;
                    }
                    else if (value == 2)
                    {
                        // The clone is edited and swapped in at the end, so the arc in the
                        // document stays untouched on the early return below.
                        Arc b = (Arc)arcto2.Clone();
                        double aspp = b.StartAngle;
                        double aepp = b.EndAngle;
                        // Start and end angles both 0 are read as a full 0..360 sweep, so the
                        // equal-angle check that follows does not reject them.
                        if (aspp == 0 && aepp == 0)
                        {
                            aspp = 0;
                            aepp = 360;
                        }
                        if (aspp == aepp)
                        {
                            return false;
                        }
                        double Angle = Vector2.Angle(arcto2.Center.ToVector2(), Position) * MathHelper.RadToDeg;
                        // angm is the sweep in degrees, taken through 360 when the end angle is
                        // below the start. For example, 300..60 gives 120.
                        double angm = Math.Abs(aspp - aepp);
                        if (aepp < aspp)
                        {
                            angm = Math.Abs(360 - aspp + aepp);
                        }
                        // adm is the click's offset past the start angle, and angm2 is what
                        // remains of the sweep beyond the click. A click 100 degrees into a 120
                        // degree sweep gives angm2 = 20, which is below adm, so the end is moved.
                        double adm = Angle - aspp;
                        adm = MathHelper.Angle_1to360(adm);
                        double angm2 = angm - adm;
                        // ta11 and ta12 are each intersection's angular offset past the start
                        // angle, and ta21 and ta22 are the offsets past the end angle. Each one is
                        // lifted by 360 when negative, so it falls in 0..360 for angles under 360.
                        double ta11 = (Vector2.Angle(arcto2.Center.ToVector2(), interseP1) * MathHelper.RadToDeg - arcto2.StartAngle);
                        double ta12 = (Vector2.Angle(arcto2.Center.ToVector2(), interseP2) * MathHelper.RadToDeg - arcto2.StartAngle);
                        double ta21 = (Vector2.Angle(arcto2.Center.ToVector2(), interseP1) * MathHelper.RadToDeg - arcto2.EndAngle);
                        double ta22 = (Vector2.Angle(arcto2.Center.ToVector2(), interseP2) * MathHelper.RadToDeg - arcto2.EndAngle);
                        if (ta21 < 0)
                        {
                            ta21 += 360;
                        }
                        if (ta22 < 0)
                        {
                            ta22 += 360;
                        }
                        if (ta11 < 0)
                        {
                            ta11 += 360;
                        }
                        if (ta12 < 0)
                        {
                            ta12 += 360;
                        }
                        // After this shift aspp is below aepp whenever both angles are under 360,
                        // because equal angles already returned. So the start offsets are negated,
                        // and the comparison at the start branch then picks the intersection with
                        // the larger offset past the start.
                        if (aspp > aepp)
                        {
                            aepp += 360;
                        }
                        if (aspp < aepp)
                        {
                            ta11 = -ta11;
                            ta12 = -ta12;
                        }
                        Vector2 vt = new Vector2();
                        bool update = false;
                        // The click lies closer to the end than to the start, so the end point
                        // moves to the intersection reached first past the end angle.
                        if (angm2 < adm)
                        {
                            if (ta21 < ta22)
                            {
                                vt = interseP1;
                                update = true;
                            }
                            else
                            {
                                vt = interseP2;
                                update = true;
                            }
                            if (update == true)
                            {
                                // Setting EndPoint on the clone keeps its centre and radius from
                                // the original arc.
                                b.EndPoint = vt.ToVector3();
                            }
                        }
                        else
                        {
                            // Otherwise the start side is edited: the start point moves to the
                            // intersection chosen by the negated start offsets.
                            if (ta11 < ta12)
                            {
                                vt = interseP1;
                                update = true;
                            }
                            else
                            {
                                vt = interseP2;
                                update = true;
                            }
                            if (update == true)
                            {
                                b.StartPoint = vt.ToVector3();
                            }
                        }
                        // Removing arcto2 before adding b keeps a single copy of the arc in the
                        // document. Then the drawing-changed notification is raised.
                        if (update == true)
                        {
                            m_DXFdoc.RemoveEntity(arcto2);
                            m_DXFdoc.AddEntity(b);
                            m_DXFdoc.Modified = true;
                            OnDrawingChanged();
                            return true;
                        }
                        m_DXFdoc.Modified = false;
                        return false;
                    }
                    // Any other intersection count from the arc-arc search leaves the drawing
                    // unchanged.
                    return false;
            }
            return false;
        }
    }
}
