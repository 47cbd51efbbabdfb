/*
 * Trims a drawing entity at the boundary crossings around a picked point: the span the pick lies
 * on is removed and the rest is rebuilt as new entities. Trim collects crossing points between the
 * target and the boundaries, or every other document entity when no boundaries are given. It then
 * switches on the entity type. Lines, arcs, circles and bulge-free polylines or splines are
 * removed from m_DXFdoc and rebuilt through AddLine, AddArc and AddLightWeightPolyline.
 * OnBeforeDrawingChanged fires once crossings exist, and OnDrawingChanged fires only when the
 * result is true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel.Design;
using LorveLia;
using LorveLia.Entities;
using static System.Math;
using System.Linq;

namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        /// <summary>
        /// Position is the pick point, and the piece of Entity nearest it is the one cut away. The
        /// method returns true only when the document's geometry was changed.
        /// </summary>
        public bool Trim(List<EntityObject> Boundaries, EntityObject Entity, Vector2 Position)
        {
            // A null or empty boundary list both mean the same thing: every other entity in the
            // document acts as a boundary.
            bool usePicking = false;
            if (Boundaries == null)
            {
                usePicking = true;
            }
            else
            {
                if (Boundaries.Count == 0)
                {
                    usePicking = true;
                }
            }


            if (usePicking)
            {
                // Builds a new list and leaves the caller's collection untouched. Only the target
                // itself is left out.
                List<EntityObject> b = new List<EntityObject>();
                foreach (var x in m_DXFdoc.Entities)
                {
                    if (x != Entity)
                        b.Add(x);
                }
                Boundaries = b;
            }


            bool ret = false;

            EntityObject added = null;

            List<Vector2> iPts = new List<Vector2>();


            foreach (EntityObject b in Boundaries)
            {
                // The non-short-circuit & evaluates every operand, so each boundary's Layer is
                // read even when it is the target itself. Boundaries on frozen or hidden layers
                // contribute no crossings.
                if (Entity != b & b.Layer.IsFrozen == false & b.Layer.IsVisible)
                    foreach (Vector2 P in MathHelper.FindIntersections(Entity, b))
                    {
                        // Contains relies on Vector2 equality, so a point reported by several
                        // boundaries is kept once.
                        if (!iPts.Contains(P))
                            iPts.Add(P);
                    }
            }

            // With no crossings nothing is changed and no drawing event is raised.
            if (iPts.Count() == 0)
                return false;


            // From here on the before-change event has fired even in the branches below that later
            // return false without editing anything.
            if (!Global.StopBeforeDrawingChangedEvent)
                OnBeforeDrawingChanged();

            // idx1 and idx2 stay -1 until a span containing the pick is found, and the later
            // branches test them against this value.
            int idx1 = -1;
            int idx2 = -1;
            List<Vector2> results = new List<Vector2>();
            List<Vector2> pts = new List<Vector2>();
            Vector2 beforeP = new Vector2();
            Vector2 afterP = new Vector2();

            switch (Entity.Type)
            {

                //LINE
                case EntityType.Line:
                    var ln = (Line)Entity;

                    // The pick is projected onto the line's direction, so a click slightly off the
                    // line still selects a position along it.
                    var fp = MathHelper.FootPerpendicular(ln.StartPoint.ToVector2(), ln.EndPoint.ToVector2(), Position);

                    //remove line start/end points in intersections
                    iPts.Remove(ln.StartPoint.ToVector2());
                    // A boundary that only touches the line at its own start or end is not a cut
                    // point, so these are dropped.
                    iPts.Remove(ln.EndPoint.ToVector2());

                    // With one crossing, the end on the pick's side is pulled back to it. For a
                    // line from x=0 to x=10 with a crossing at 4 and a pick at 7, the foot lies in
                    // 4..10 and EndPoint becomes 4. PointInSegment returning 0 is treated as the
                    // foot lying within the segment.
                    if (iPts.Count == 1)
                    {
                        //change start/end points
                        if (MathHelper.PointInSegment(fp.ToVector3(), iPts[0].ToVector3(), ln.EndPoint) == 0)
                            ln.EndPoint = iPts[0].ToVector3();

                        // This check runs with EndPoint possibly already moved, so it compares
                        // against the updated line.
                        if (MathHelper.PointInSegment(fp.ToVector3(), ln.StartPoint, iPts[0].ToVector3()) == 0)
                            ln.StartPoint = iPts[0].ToVector3();

                        // A line cut down to zero length is removed instead of being kept as a
                        // point.
                        if (Vector2.Distance(ln.StartPoint.ToVector2(), ln.EndPoint.ToVector2()) == 0)
                            this.m_DXFdoc.RemoveEntity(ln);

                        ret = true;
                    }
                    if (iPts.Count > 1)
                    {
                        pts = new List<Vector2>();
                        pts.Add(ln.StartPoint.ToVector2());
                        foreach (var p in iPts)
                        {
                            if (!pts.Contains(p))
                                pts.Add(p);
                        }
                        pts.Add(ln.EndPoint.ToVector2());
                        // The span search below treats neighbouring entries of results as adjacent
                        // pieces of the line, so the points must come back in order along it.
                        results = MathHelper._OrderByDistance(pts);

                        // Every span is tested without breaking out, so if the foot lies on
                        // several spans the last one wins.
                        for (int i = 0; i < results.Count - 1; i++)
                        {
                            //check position vs intersections

                            if (MathHelper.PointInSegment(fp.ToVector3(), results[i].ToVector3(), results[i + 1].ToVector3()) == 0)
                            {
                                idx1 = i;
                                idx2 = i + 1;
                            }
                        }

                        // If no span held the foot, idx1 and idx2 are both -1 and the line is left
                        // as it was.
                        if (idx2 > idx1)
                        {
                            //remove line
                            this.m_DXFdoc.RemoveEntity(Entity);

                            // idx1 of 0 means the pick was in the first piece, so nothing is kept
                            // before the cut. The distance test avoids adding zero-length lines.
                            if (idx1 > 0)
                                if (Vector2.Distance(results[0], results[idx1]) > 0)
                                    added = AddLine(results[0].ToVector3(), results[idx1].ToVector3(), ln.Color.Index, ln.Layer.Name, ln.Linetype.Name);

                            // Likewise, idx2 at the last index means the pick was in the final
                            // piece and nothing is kept after it.
                            if (idx2 < results.Count() - 1)
                                if (Vector2.Distance(results[idx2], results[results.Count() - 1]) > 0)
                                    added = AddLine(results[idx2].ToVector3(), results[results.Count() - 1].ToVector3(), ln.Color.Index, ln.Layer.Name, ln.Linetype.Name);

                            ret = true;
                        }
                    }
                    break;

                //ARC
                case EntityType.Arc:
                    // Epsilon is a static shared by all MathHelper calls, so the looser 0.001
                    // tolerance applies to everything in this case. Both exits from the case
                    // restore 1e-6.
                    MathHelper.Epsilon = 0.001;

                    var arc = (Arc)Entity;

                    //remove arc start/end points in intersections
                    iPts.Remove(arc.StartPoint.ToVector2());
                    // Crossings at the arc's own endpoints are not cut points.
                    iPts.Remove(arc.EndPoint.ToVector2());

                    if (iPts.Count == 0)
                    {
                        MathHelper.Epsilon = 1e-6;
                        return false;
                    }

                    if (iPts.Count > 1)
                    {
                        ret = false;

                        // Intersecting the arc with a line from the centre through the pick gives
                        // the pick's radial projection onto the arc. That projection is stored in
                        // beforeP and used for the span search.
                        var nInt = MathHelper._FindLineArcIntersections(arc, new Line(arc.Center.ToVector2(), Position), out beforeP, out afterP, true, false);
                        // Of two hits, the one closer to the pick is kept in beforeP, so nInt
                        // always ends at 1 here.
                        if (nInt == 2)
                        {
                            if (Vector2.Distance(Position, beforeP) < Vector2.Distance(Position, afterP))
                                nInt = 1;
                            else
                            {
                                beforeP = afterP;
                                nInt = 1;
                            }
                        }
                        if (nInt == 1)
                        {
                            //check left of right
                            var left = new List<Vector2>();
                            var right = new List<Vector2>();
                            var outside = new List<Vector2>();

                            // Crossings are grouped by their direction angle relative to the
                            // centre. The groups are then concatenated between the start and end
                            // points, and the span search treats consecutive entries as
                            // neighbouring arc pieces.
                            if (arc.StartAngle < arc.EndAngle)
                            {
                                for (int i = 0; i < iPts.Count; i++)
                                {

                                    if (Vector2.Angle(iPts[i], arc.Center.ToVector2()) >= PI)
                                        left.Add(iPts[i]);
                                    else
                                        right.Add(iPts[i]);
                                }
                            }
                            else
                            {
                                for (int i = 0; i < iPts.Count; i++)
                                {

                                    // When StartAngle is not below EndAngle the arc passes through
                                    // 0°. Crossings whose angle is below EndAngle, converted from
                                    // degrees, go into left or right, and the rest go into
                                    // outside.
                                    if (Vector2.Angle(arc.Center.ToVector2(), iPts[i]) < arc.EndAngle * MathHelper.DegToRad)
                                    {
                                        if (Vector2.Angle(arc.Center.ToVector2(), iPts[i]) >= PI)
                                            right.Add(iPts[i]);
                                        else
                                            left.Add(iPts[i]);
                                    }
                                    else
                                        outside.Add(iPts[i]);
                                }
                            }

                            // results always begins with the arc's start point and ends with its
                            // end point, with the sorted crossings in between.
                            results.Add(arc.StartPoint.ToVector2());

                            results.AddRange(outside.OrderBy(w => Vector2.Angle(arc.Center.ToVector2(), w) * MathHelper.RadToDeg).ToList());
                            results.AddRange(left.OrderBy(w => Vector2.Angle(w, arc.Center.ToVector2()) * MathHelper.RadToDeg).ToList());
                            results.AddRange(right.OrderBy(w => Vector2.Angle(arc.Center.ToVector2(), w) * MathHelper.RadToDeg).ToList());

                            results.Add(arc.EndPoint.ToVector2());

                            // The span holding beforeP is found with a 0.01 tolerance on
                            // PointOnArc2D. A later match overrides an earlier one.
                            for (int i = 0; i < results.Count - 1; i++)
                            {
                                //check position vs intersections
                                if (MathHelper.IsZero(MathHelper.PointOnArc2D(beforeP, arc.Center.ToVector2(), arc.Radius, results[i], results[i + 1]), 0.01))
                                {

                                    idx1 = i;
                                    idx2 = i + 1;
                                }
                            }

                            // The arc is replaced only when a span held the pick. The two pieces
                            // outside the picked span are kept.
                            if (idx1 < idx2)
                            {
                                //remove arc
                                this.m_DXFdoc.RemoveEntity(Entity);
                                // The first kept arc runs from the start point to the crossing
                                // before the picked span. For results [S, A, B, E] with the pick
                                // between A and B, this gives S–A.
                                added = AddArc(arc.Center, arc.Radius, results[0].ToVector3(), results[idx1].ToVector3(), arc.Color.Index, arc.Layer.Name, arc.Linetype.Name);
                                // The second kept arc runs from the crossing after the picked span
                                // to the end point, giving B–E in the same example. added ends up
                                // referring to this arc.
                                added = AddArc(arc.Center, arc.Radius, results[idx2].ToVector3(), results[results.Count() - 1].ToVector3(), arc.Color.Index, arc.Layer.Name, arc.Linetype.Name);
                                ret = true;
                            }
                        }
                    }
                    else
                    {
                        //start end only one intersection found create a new arc

                        results.Add(arc.StartPoint.ToVector2());
                        // With a single crossing, results is [start, crossing, end], giving
                        // exactly two candidate spans.
                        results.Add(iPts[0]);
                        results.Add(arc.EndPoint.ToVector2());

                        ret = false;
                        // The projection of the pick onto the arc is found the same way as in the
                        // multi-crossing branch.
                        var nInt = MathHelper._FindLineArcIntersections(arc, new Line(arc.Center.ToVector2(), Position), out beforeP, out afterP, true, false);
                        if (nInt == 2)
                        {
                            if (Vector2.Distance(Position, beforeP) < Vector2.Distance(Position, afterP))
                                nInt = 1;
                            else
                            {
                                beforeP = afterP;
                                nInt = 1;
                            }
                        }
                        if (nInt == 1)
                        {

                            // idx1 ends at 0 when the pick is in the start-to-crossing span and at
                            // 1 when it is in the crossing-to-end span.
                            for (int i = 0; i < results.Count - 1; i++)
                            {
                                //check position vs intersections
                                if (MathHelper.IsZero(MathHelper.PointOnArc2D(beforeP, arc.Center.ToVector2(), arc.Radius, results[i], results[i + 1]), 0.01))
                                {

                                    idx1 = i;
                                    idx2 = i + 1;
                                }
                            }

                            //remove arc, unless the pick lies in neither span
                            if (idx1 >= 0)
                                this.m_DXFdoc.RemoveEntity(Entity);

                            // When the pick was in the first span, the part from the crossing to
                            // the end survives.
                            if (idx1 == 0)
                            {
                                added = AddArc(arc.Center, arc.Radius, results[1].ToVector3(), results[2].ToVector3(), arc.Color.Index, arc.Layer.Name, arc.Linetype.Name);
                            }
                            // idx2 of 2 means the pick was in the second span, so the part from
                            // the start to the crossing survives. Only one of these two branches
                            // can match.
                            if (idx2 == 2)
                            {
                                added = AddArc(arc.Center, arc.Radius, results[0].ToVector3(), results[1].ToVector3(), arc.Color.Index, arc.Layer.Name, arc.Linetype.Name);
                            }
                            // If neither span held the pick, the arc is untouched and the result
                            // is false.
                            ret = idx1 >= 0;
                        }
                    }
                    // Restores the tolerance that the arc case loosened.
                    MathHelper.Epsilon = 1e-6;

                    break;

                //CIRCLE
                case EntityType.Circle:

                    var circle = (Circle)Entity;

                    // Circle crossings are sorted by direction angle from the centre, so
                    // consecutive entries bound consecutive pieces of the circle.
                    pts.AddRange(iPts.OrderBy(w => Vector2.Angle(circle.Center.ToVector2(), w)).ToList());
                    results = pts;
                    {

                        // The pick is projected radially onto the circle, with the nearer of the
                        // two hits kept, as in the arc case.
                        var nInt = MathHelper._FindLineCircleIntersections(circle, new Line(circle.Center.ToVector2(), Position), out beforeP, out afterP);
                        if (nInt == 2)
                        {
                            if (Vector2.Distance(Position, beforeP) < Vector2.Distance(Position, afterP))
                                nInt = 1;
                            else
                            {
                                beforeP = afterP;
                                nInt = 1;
                            }
                        }
                        if (nInt == 1)
                        {

                            // The spans between neighbouring sorted crossings are tested first.
                            for (int i = 0; i < results.Count - 1; i++)
                            {
                                //check position vs intersections
                                if (MathHelper.IsZero(MathHelper.PointOnArc2D(beforeP, circle.Center.ToVector2(), circle.Radius, results[i], results[i + 1]), 0.01))
                                {

                                    idx1 = i;
                                    idx2 = i + 1;
                                }
                            }
                            // The wrap-around span from the last crossing back to the first is
                            // tested last, so a match here overrides any earlier one.
                            if (MathHelper.IsZero(MathHelper.PointOnArc2D(beforeP, circle.Center.ToVector2(), circle.Radius, results[results.Count() - 1], results[0]), 0.01))
                            {

                                idx1 = results.Count() - 1;
                                idx2 = 0;
                            }

                            // The new arc runs from results[idx2] round to results[idx1], covering
                            // everything except the picked span. With crossings at 0°, 90°, 180°
                            // and 270° and a pick near 45°, idx1 = 0 and idx2 = 1, so the arc runs
                            // from 90° to 0°. A circle with no span picked, as with a single
                            // crossing, is left whole.
                            if (idx2 >= 0 & idx1 >= 0)
                            {
                                //remove circle
                                this.m_DXFdoc.RemoveEntity(Entity);
                                added = AddArc(circle.Center, circle.Radius, results[idx2].ToVector3(), results[idx1].ToVector3(), circle.Color.Index, circle.Layer.Name, circle.Linetype.Name);
                                ret = true;
                            }
                        }
                    }
                    break;

                //ELLIPSE
                case EntityType.Ellipse:
                    // A partial ellipse has its endpoints added to the crossing list. Each point
                    // is then marked with a small red circle. No entity is changed and ret stays
                    // false, so OnDrawingChanged is not raised.
                    var ell = (Ellipse)Entity;

                    if (ell.IsFullEllipse == false)
                        if (ell.StartAngle != ell.EndAngle)
                        {
                            iPts.Add(ell.StartPoint.ToVector2());
                            iPts.Add(ell.EndPoint.ToVector2());
                        }
                    if (iPts.Count == 0)
                        return false;

                    for (int i = 0; i < iPts.Count; i++)
                    {
                        DrawCircle(new Pen(Color.Red, 0), iPts[i], 1, false, true);
                    }

                    break;

                //POLYLINE
                case EntityType.LightWeightPolyline:
                // These types are all turned into a straight-segment vertex list before trimming.
                case EntityType.Polyline:
                case EntityType.Spline:

                    //convert to light weight polyline
                    var lwPolyl = new LwPolyline();
                    if (Entity.Type == EntityType.LightWeightPolyline)
                        lwPolyl = (LwPolyline)Entity;

                    if (Entity.Type == EntityType.Polyline)
                    {
                        var polyl = (Polyline)Entity;
                        List<LwPolylineVertex> vals = new List<LwPolylineVertex>();
                        for (int i = 0; i < polyl.Vertexes.Count; i++)
                        {
                            // Only X and Y of each Polyline vertex are copied, so the copies carry
                            // zero bulge.
                            vals.Add(new LwPolylineVertex(polyl.Vertexes[i].Position.X, polyl.Vertexes[i].Position.Y));
                        }
                        lwPolyl = new LwPolyline(vals);
                        lwPolyl.IsClosed = polyl.IsClosed;

                    }

                    if (Entity.Type == EntityType.Ellipse)
                    {
                        lwPolyl = ((Ellipse)Entity).ToPolyline(360);
                        lwPolyl.IsClosed = ((Ellipse)Entity).IsFullEllipse;
                    }

                    if (Entity.Type == EntityType.Spline)
                    {
                        // The spline is approximated by a 1000-point polyline, and its vertices
                        // are copied into a lightweight polyline.
                        var polyl = ((Spline)Entity).ToPolyline(1000);
                        List<LwPolylineVertex> vals = new List<LwPolylineVertex>();
                        for (int i = 0; i < polyl.Vertexes.Count - 1; i++)
                        {
                            vals.Add(new LwPolylineVertex(polyl.Vertexes[i].Position.X, polyl.Vertexes[i].Position.Y));
                        }
                        lwPolyl = new LwPolyline(vals);
                        lwPolyl.IsClosed = ((Spline)Entity).IsClosed;
                    }

                    var pt = new List<Vector2>();
                    var bu = new List<double>();
                    bool isClosed = false;

                    isClosed = lwPolyl.IsClosed;

                    // Any bulged vertex ends the trim with false before the document is touched.
                    foreach (var v in lwPolyl.Vertexes)
                    {
                        pt.Add(v.ToVector2());
                        bu.Add(v.Bulge);

                        //trim polylines with bulges aro not supported
                        if (v.Bulge != 0)
                            return false;
                    }

                    // A closed polyline needs at least two crossings, since one cut cannot split a
                    // loop.
                    if (iPts.Count < 2 & isClosed)
                        return false;

                    //get intersections from polyline to polylines
                    List<Vector2> u = new List<Vector2>();
                    // u is the vertex chain with each crossing inserted after the vertex of the
                    // segment it lies on. buL holds the bulges, with 0 for crossings, and isInter
                    // flags the crossings. For vertices P0, P1, P2 with a crossing X on P0–P1, u =
                    // [P0, X, P1, P2] and isInter = [f, t, f, f].
                    List<double> buL = new List<double>();
                    List<bool> isInter = new List<bool>();
                    double dist = 1e20;
                    int idxf = 0;
                    int idxt = 0;

                    for (int i = 0; i < pt.Count - 1; i++)
                    {
                        u.Add(pt[i]);
                        buL.Add(bu[i]);
                        isInter.Add(false);
                        for (int j = 0; j < iPts.Count; j++)
                        {
                            if (MathHelper.PointOnLineSegment(pt[i], pt[i + 1], iPts[j]))
                            {
                                u.Add(iPts[j]);
                                buL.Add(0);
                                isInter.Add(true);
                            }
                        }
                    }

                    u.Add(pt[pt.Count - 1]);
                    buL.Add(bu[pt.Count - 1]);
                    isInter.Add(false);

                    // For a closed polyline, crossings on the closing segment from the last vertex
                    // back to the first are appended after the last vertex.
                    if (isClosed)
                    {
                        for (int j = 0; j < iPts.Count; j++)
                        {
                            if (MathHelper.PointOnLineSegment(pt[pt.Count - 1], pt[0], iPts[j]))
                            {
                                u.Add(iPts[j]);
                                buL.Add(0);
                                isInter.Add(true);
                            }
                        }
                    }

                    // The picked piece is the sub-segment of u whose perpendicular foot from the
                    // pick lies on it and is nearest. dist starts huge so the first valid segment
                    // is taken. If none qualifies, idxf and idxt stay 0.
                    for (int i = 0; i < u.Count - 1; i++)
                    {
                        var foot = MathHelper.FootPerpendicular(u[i], u[i + 1], Position);
                        if (MathHelper.PointOnLineSegment(u[i], u[i + 1], foot) == true)
                            if (Vector2.Distance(Position, foot) < dist)
                            {
                                dist = Vector2.Distance(Position, foot);
                                idxf = i;
                                idxt = i + 1;
                            }
                    }

                    // The closing piece of a closed polyline is tested too, and it can make the
                    // picked span wrap from the last entry to the first.
                    if (isClosed)
                    {
                        var foot = MathHelper.FootPerpendicular(u[u.Count - 1], u[0], Position);
                        if (MathHelper.PointOnLineSegment(u[u.Count - 1], u[0], foot) == true)
                            if (Vector2.Distance(Position, foot) < dist)
                            {
                                dist = Vector2.Distance(Position, foot);
                                idxf = u.Count - 1;
                                idxt = 0;
                            }
                    }

                    //create polyline
                    //first part
                    int ifrom = -1;
                    // ifrom and ito bound the removed stretch: the nearest crossings before and
                    // after the picked piece.
                    int ito = -1;

                    bool found = false;
                    // ifrom is the nearest crossing at or before the picked span. A closed polyline
                    // wraps round to the end to find it; otherwise it stays -1 when there is none.
                    for (int i = idxf; i >= 0; i--)
                    {
                        if (isInter[i] & !found)
                        {
                            ifrom = i;
                            found = true;
                        }
                    }
                    if (ifrom == -1 & isClosed)
                    {
                        for (int i = u.Count - 1; i > idxf; i--)
                        {
                            if (isInter[i] & !found)
                            {
                                ifrom = i;
                                found = true;
                            }
                        }
                    }
                    found = false;
                    // ito is the first crossing at or after the picked piece's end. A closed
                    // polyline wraps round to the start to find it.
                    for (int i = idxt; i < u.Count(); i++)
                    {
                        if (isInter[i] & !found)
                        {
                            ito = i;
                            found = true;
                        }
                    }
                    if (ito == -1 & isClosed)
                    {
                        for (int i = 0; i < idxt; i++)
                        {
                            if (isInter[i] & !found)
                            {
                                ito = i;
                                found = true;
                            }
                        }
                    }
                    if (ito == -1)
                    {
                        // An open polyline with no crossing after the pick gets ito of 0. The
                        // pieces from ito onward then fall away and only the start up to ifrom is
                        // kept.
                        ito = 0;
                    }

                    // The original is removed before the pieces are added. This happens even when
                    // the pieces built below turn out empty.
                    m_DXFdoc.RemoveEntity(Entity);

                    var newP1 = new List<Vector2>();
                    var newP2 = new List<Vector2>();
                    var newB1 = new List<double>();
                    var newB2 = new List<double>();
                    // For open u = [P0, X, P1, Y, P2] with the pick on X–P1, ifrom=1 and ito=3.
                    // That gives newP1 = [Y, P2] and newP2 = [P0, X]. A closed polyline instead
                    // joins its tail and head into one piece.
                    if (ito > ifrom)
                    {
                        for (int i = ito; i < u.Count; i++)
                        {
                            newP1.Add(u[i]);
                            newB1.Add(buL[i]);
                        }
                        if (isClosed)
                        {
                            for (int i = 0; i <= ifrom; i++)
                            {
                                newP1.Add(u[i]);
                                newB1.Add(buL[i]);
                            }
                        }
                        else
                        {
                            for (int i = 0; i <= ifrom; i++)
                            {
                                newP2.Add(u[i]);
                                newB2.Add(buL[i]);
                            }
                        }
                    }
                    else
                    {
                        // ito not after ifrom means the kept stretch runs from ito up to ifrom as
                        // a single piece.
                        for (int i = ito; i <= ifrom; i++)
                        {
                            newP1.Add(u[i]);
                            newB1.Add(buL[i]);
                        }
                    }

                    if (newP1.Count > 0)
                    {
                        var newV1 = new List<LwPolylineVertex>();
                        for (int i = 0; i < newP1.Count; i++)
                        {
                            newV1.Add(new LwPolylineVertex(newP1[i], newB1[i]));
                        }

                        // Each new piece is added as an open lightweight polyline with the
                        // original's color, layer and linetype.
                        added = AddLightWeightPolyline(newV1, false, 0, Entity.Color.Index, Entity.Layer.Name, Entity.Linetype.Name);
                        ret = true;
                    }

                    if (newP2.Count > 0)
                    {
                        var newV2 = new List<LwPolylineVertex>();
                        for (int i = 0; i < newP2.Count; i++)
                        {
                            newV2.Add(new LwPolylineVertex(newP2[i], newB2[i]));
                        }

                        // When two pieces are added, added refers to this second one.
                        added = AddLightWeightPolyline(newV2, false, 0, Entity.Color.Index, Entity.Layer.Name, Entity.Linetype.Name);
                        ret = true;
                    }


                    break;

                default:
                    //"unkown entity"
                    break;
            }

            // Only a successful trim updates EntityUnder, to the last created entity when there is
            // one, and raises OnDrawingChanged.
            if (ret)
            {
                if (added != null)
                    EntityUnder = added;
                OnDrawingChanged();
            }
            return ret;

        }
    }
}
