/*
 * Extends a line or arc in the control's DXF document up to a boundary entity. It does this either
 * by moving one of its end points in place, or by adding a replacement through AddLine/AddArc and
 * removing the original. Extend dispatches first on the boundary type and then on the entity type.
 * XLine and Ray boundaries are turned into a temporary finite Line and handled by a recursive
 * call. Line, Circle and Arc boundaries are intersected directly with MathHelper routines.
 * Ellipse, Polyline and Spline boundaries are first approximated as one LwPolyline and intersected
 * segment by segment. MathHelper.Epsilon is a static tolerance, and it is reset from the drawing's
 * LUprec on every call before any geometry test runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LorveLia.Entities;
using LorveLia.Tables;

namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        #region Extend2Boundary

        /// <summary>
        /// Verlängert einen Strahl, möglicherweise bis zur Begrenzungskante.
        /// </summary>
        /// <param name="Boundary">Die Begrenzungsentity, bis zu der der Strahl verlängert werden soll.</param>
        /// <param name="Entity">Der zu verlängernde Strahl</param>
        /// <param name="Position">Ein Punkt des Strahls, der nach der Verlängerung übrig bleibt (nur für Line, Bogen, Kreis, Ellipse)</param>
        /// <param name="Edge">Gibt an, ob bis zum Schnitt mit der verlängerten Begrenzungskante verlängert wird (true) oder nur bis zur Begrenzungskante selbst (false, Standard).</param>
        /// <returns>Gibt an, ob eine Verlängerung durchgeführt wurde.</returns>
        public bool Extend(EntityObject Boundary, EntityObject Entity, Vector2 Position, bool Edge = false)
        {
            // Vector2.Angle returns radians, and multiplying by this factor gives degrees, which
            // are compared with StartAngle, EndAngle and the 180 and 360 thresholds in the arc
            // branches; for example π/2 * rad2Deg = 90.
            const double rad2Deg = 180.0 / Math.PI;

            // LUprec is taken as a count of decimal places: LUprec 4 gives Epsilon = 10^-4 =
            // 0.0001. The value is static, so it also governs every MathHelper call made later,
            // inside or outside this method, including AreParallel below.
            MathHelper.Epsilon = Math.Pow(10, -DXF.DrawingVariables.LUprec);

            // A null boundary returns before the before-change event is raised and before anything
            // else is touched.
            if (Boundary is null)
                return false;

            // The event is raised before the outcome is known, so listeners may see it even when
            // the method later returns false. For XLine and Ray boundaries the recursive call
            // raises it again.
            if (Global.StopBeforeDrawingChangedEvent == false)
                OnBeforeDrawingChanged();

            // 1e20 serves as a "nothing found yet" distance for the nearest-point searches: the
            // parallel-line test and the polyline-line search both start from it.
            double minDistance = 1e20;

            switch (Boundary.Type)
            {
                // An XLine is unbounded in both directions, so it is replaced by a Line through
                // Origin whose ends lie diagVideo away on either side. Each end point uses the
                // angle that Vector3.AngleBetween returns for Origin and Origin + Direction, plus
                // π for the second end, and Z is set to 0.
                case EntityType.XLine:
                    Line tempXLine = new Line();

                    var windowAngleXLine = Vector3.AngleBetween(
                        ((XLine)Boundary).Origin,
                        ((XLine)Boundary).Origin + ((XLine)Boundary).Direction);

                    tempXLine.StartPoint = new Vector3(
                        (((XLine)Boundary).Origin.X + diagVideo * Math.Cos(windowAngleXLine)),
                        (((XLine)Boundary).Origin.Y + diagVideo * Math.Sin(windowAngleXLine)), 0);

                    tempXLine.EndPoint = new Vector3(
                        (((XLine)Boundary).Origin.X + diagVideo * Math.Cos(windowAngleXLine + Math.PI)),
                        (((XLine)Boundary).Origin.Y + diagVideo * Math.Sin(windowAngleXLine + Math.PI)), 0);

                    // The temporary line is never added to the document; it only serves as a Line
                    // boundary, so the Line case below does the actual work with the same Entity,
                    // Position and Edge.
                    return Extend(tempXLine, Entity, Position, Edge);

                // A Ray is unbounded on one side only, so the temporary line starts exactly at
                // Origin and reaches diagVideo along the computed angle.
                case EntityType.Ray:
                    Line tempRay = new Line();

                    var windowAngleRay = Vector3.AngleBetween(
                        ((Ray)Boundary).Origin,
                        ((Ray)Boundary).Origin + ((Ray)Boundary).Direction);

                    tempRay.StartPoint = ((Ray)Boundary).Origin;

                    tempRay.EndPoint = new Vector3(
                        (((Ray)Boundary).Origin.X + diagVideo * Math.Cos(windowAngleRay)),
                        (((Ray)Boundary).Origin.Y + diagVideo * Math.Sin(windowAngleRay)), 0);

                    // The result of the recursive Line-boundary call is returned as is.
                    return Extend(tempRay, Entity, Position, Edge);

                // Only Ellipse, Line and Arc entities are handled against a line boundary; any
                // other entity type breaks out and ends with false.
                case EntityType.Line:
                    switch (Entity.Type)
                    {
                        // An ellipse entity is never modified here: after the intersections are
                        // computed, this case returns false whatever their count.
                        case EntityType.Ellipse:
                            {
                                var entity = (Ellipse)Entity;
                                var boundary = (Line)Boundary;

                                Vector2 e1, e2;
                                var intersections = MathHelper._FindLineEllipseIntersections(entity, boundary, out e1, out e2, Edge, Edge);
                                if (intersections == 2)
                                {
                                    if (Vector2.Distance(Position, e1) >= Vector2.Distance(Position, e2))
                                        e1 = e2;
                                }

                                return false;
                            }

                        case EntityType.Line:
                            Line bl = (Line)Boundary;
                            Line le = (Line)Entity;

                            // The two segments are intersected as infinite lines through their
                            // start points along their directions. A NaN X coordinate in the
                            // result is treated as "no intersection" further down.
                            Vector2 point1 = MathHelper.FindIntersection(bl.StartPoint.ToVector2(), bl.Direction.ToVector2(), le.StartPoint.ToVector2(), le.Direction.ToVector2());

                            #region Hilfsroutine: Parallele Linien

                            // For parallel lines the ordinary intersection cannot be used. If all
                            // four end points are collinear, point1 becomes the boundary end point
                            // of the closest boundary/entity end-point pair. Example: boundary
                            // (0,0)-(5,0) and entity (8,0)-(12,0) give distances 8, 12, 3 and 7,
                            // so point1 = (5,0).
                            if (Vector2.AreParallel(bl.Direction.ToVector2(), le.Direction.ToVector2(), MathHelper.Epsilon) == true)
                            {
                                // Zwei Streckenenden auswählen, deren Entfernung am geringsten ist
                                List<Vector2> list = new List<Vector2>();
                                list.Add(bl.StartPoint.ToVector2());
                                list.Add(bl.EndPoint.ToVector2());
                                list.Add(le.StartPoint.ToVector2());
                                list.Add(le.EndPoint.ToVector2());

                                // Parallel but offset lines skip this block and keep whatever
                                // FindIntersection returned for them.
                                if (MathHelper.PointsOnLine(list) == true)
                                {
                                    double distance;
                                    distance = Vector2.Distance(bl.StartPoint.ToVector2(), le.StartPoint.ToVector2());
                                    // Each comparison is strict, so on equal distances the pair
                                    // checked first keeps its end point.
                                    if (distance < minDistance)
                                    {
                                        point1 = bl.StartPoint.ToVector2();
                                        minDistance = distance;
                                    }

                                    distance = Vector2.Distance(bl.StartPoint.ToVector2(), le.EndPoint.ToVector2());
                                    if (distance < minDistance)
                                    {
                                        point1 = bl.StartPoint.ToVector2();
                                        minDistance = distance;
                                    }

                                    distance = Vector2.Distance(bl.EndPoint.ToVector2(), le.StartPoint.ToVector2());
                                    if (distance < minDistance)
                                    {
                                        point1 = bl.EndPoint.ToVector2();
                                        minDistance = distance;
                                    }

                                    distance = Vector2.Distance(bl.EndPoint.ToVector2(), le.EndPoint.ToVector2());
                                    if (distance < minDistance)
                                    {
                                        point1 = bl.EndPoint.ToVector2();
                                        minDistance = distance;
                                    }
                                }
                            }

                            #endregion

                            // Every branch below needs a real intersection point; with NaN the
                            // case falls through to break and the method returns false.
                            if (double.IsNaN(point1.X) == false)
                            {
                                // With Edge the boundary counts as infinite, so any intersection
                                // of the two carrier lines is accepted.
                                if (Edge == true)
                                {
                                    // The entity end point nearer to point1 is moved onto it, and
                                    // on a tie the start point moves. Example: entity (0,0)-(3,0)
                                    // and point1 (5,0) give distances 5 and 2, so EndPoint becomes
                                    // (5,0). The nearer end moves even when point1 lies between
                                    // the ends.
                                    if (Vector2.Distance(le.StartPoint.ToVector2(), point1) <= Vector2.Distance(le.EndPoint.ToVector2(), point1))
                                        le.StartPoint = point1.ToVector3(); // Move the start point closer
                                    else
                                        le.EndPoint = point1.ToVector3(); // Move the end point closer
                                    // The line is edited in place, so only the Modified flag has
                                    // to be set; no entity is added or removed.
                                    m_DXFdoc.Modified = true;
                                    return true;
                                }
                                else
                                {
                                    // Without Edge the end point is moved only when
                                    // PointInSegment, testing point1 against the boundary's own
                                    // start and end, returns 0.
                                    if (MathHelper.PointInSegment(point1.ToVector3(), bl.StartPoint, bl.EndPoint) == 0)
                                    {
                                        if (Vector2.Distance(le.StartPoint.ToVector2(), point1) <= Vector2.Distance(le.EndPoint.ToVector2(), point1))
                                            le.StartPoint = point1.ToVector3(); // Move the start point closer
                                        else
                                            le.EndPoint = point1.ToVector3(); // Move the end point closer
                                        m_DXFdoc.Modified = true;
                                        return true;
                                    }
                                }
                            }

                            // This break leads to the outer break and then to the final return
                            // false.
                            break;

                        case EntityType.Arc:
                            // Arc entities against a line boundary are handled entirely by
                            // ExtendArc, which receives the same Position and Edge.
                            return ExtendArc((Arc)Entity, Boundary, Position, Edge);
                    }

                    break;

                // Circle boundaries handle Line and Arc entities; other entity types end with
                // false.
                case EntityType.Circle:

                    switch (Entity.Type)
                    {
                        case EntityType.Line:
                            {
                                Circle bc = (Circle)Boundary;
                                Line le = (Line)Entity;
                                Vector2 i1 = Vector2.NaN, i2 = Vector2.NaN;
                                // The returned count selects the branch: 1 uses i1 only, 2 uses i1
                                // and i2, and any other count falls through to break.
                                int ret = MathHelper._FindLineCircleIntersections(bc, le, out i1, out i2);

                                // With a single intersection, the line end nearer to it is moved
                                // onto it; if both distances are equal, the start moves.
                                if (ret == 1)
                                {
                                    // Schnittpunkt wird dem nähesten Linienende zugewiesen
                                    double d1 = Vector3.Distance(i1.ToVector3(), le.StartPoint);
                                    double d2 = Vector3.Distance(i1.ToVector3(), le.EndPoint);

                                    if (d1 > d2)
                                        le.EndPoint = i1.ToVector3();
                                    else
                                        le.StartPoint = i1.ToVector3();

                                    m_DXFdoc.Modified = true;
                                    return true;
                                }
                                else if (ret == 2)
                                {
                                    // If either line end already lies within 0.01 of either
                                    // intersection, the line becomes the full chord i1-i2.
                                    // Example: circle at (0,0) with radius 5 and line
                                    // (-5,0)-(2,0): the start matches (-5,0), so the line becomes
                                    // (-5,0)-(5,0), in the order the helper returned the points.
                                    if (Vector2.Equals(le.StartPoint.ToVector2(), i1, 0.01) || Vector2.Equals(le.EndPoint.ToVector2(), i1, 0.01) || Vector2.Equals(le.StartPoint.ToVector2(), i2, 0.01) || Vector2.Equals(le.EndPoint.ToVector2(), i2, 0.01))
                                    {
                                        le.StartPoint = i1.ToVector3();
                                        le.EndPoint = i2.ToVector3();

                                        m_DXFdoc.Modified = true;
                                        return true;
                                    }

                                    // Both ends inside or on the circle. The selected point is
                                    // projected onto the line as Pm, and five points (both
                                    // intersections, both ends, the midpoint) are sorted by
                                    // _OrderByDistance. Pm in either of the first two gaps keeps
                                    // ordered[0]-ordered[3]; Pm in either of the last two keeps
                                    // ordered[1]-ordered[4].
                                    if (Vector3.Distance(le.StartPoint, bc.Center) <= bc.Radius && Vector3.Distance(le.EndPoint, bc.Center) <= bc.Radius)
                                    {
                                        // Linie starts and ends inside the circle, one part of the line gets out while another remains around, we must find where the line gets out
                                        Vector2 Pm = MathHelper.FootPerpendicular(le.StartPoint.ToVector2(), le.EndPoint.ToVector2(), Position); // calculates the foot of the perpendicular, so we know where the selected point of the line is

                                        // The list always has exactly five entries, so indices 0
                                        // to 4 of the sorted result are always valid.
                                        List<Vector2> order = new List<Vector2>()
                                        {
                                            i1,
                                            le.StartPoint.ToVector2(),
                                            le.EndPoint.ToVector2(),
                                            Vector3.MidPoint(le.StartPoint, le.EndPoint).ToVector2(),
                                            i2
                                        };

                                        List<Vector2> ordered = new List<Vector2>();
                                        ordered = MathHelper._OrderByDistance(order);

                                        if (MathHelper.PointInSegment(Pm.ToVector3(), ordered[1].ToVector3(), ordered[2].ToVector3()) == 0 || MathHelper.PointInSegment(Pm.ToVector3(), ordered[0].ToVector3(), ordered[1].ToVector3()) == 0)
                                        {
                                            // The replacement line copies the color index, layer
                                            // name and linetype name of the original, which is
                                            // then removed from the document.
                                            AddLine(ordered[0].ToVector3(), ordered[3].ToVector3(), le.Color.Index, le.Layer.Name, le.Linetype.Name);
                                            m_DXFdoc.RemoveEntity(Entity);
                                            m_DXFdoc.Modified = true;
                                            return true;
                                        }
                                        else if (MathHelper.PointInSegment(Pm.ToVector3(), ordered[2].ToVector3(), ordered[3].ToVector3()) == 0 || MathHelper.PointInSegment(Pm.ToVector3(), ordered[3].ToVector3(), ordered[4].ToVector3()) == 0)
                                        {
                                            AddLine(ordered[1].ToVector3(), ordered[4].ToVector3(), le.Color.Index, le.Layer.Name, le.Linetype.Name);
                                            m_DXFdoc.RemoveEntity(Entity);
                                            m_DXFdoc.Modified = true;
                                            return true;
                                        }
                                    }

                                    // Both ends outside. Whichever end i1 is nearer to is moved,
                                    // onto whichever of i1/i2 is closer to that end. Example: if
                                    // the helper returns i1=(5,0) and i2=(-5,0) for line
                                    // (6,0)-(10,0), then d1=1 and d2=5, so the start is tested:
                                    // d3=11 is not below 1, and StartPoint becomes (5,0).
                                    if (Vector3.Distance(le.StartPoint, bc.Center) > bc.Radius && Vector3.Distance(le.EndPoint, bc.Center) > bc.Radius)
                                    {
                                        // Linie starts and ends outside the circle, line fully out, we must not consider if the point to "cut" the line is in the middle of it, always the nearest to that point
                                        double d1 = Vector3.Distance(i1.ToVector3(), le.StartPoint);
                                        double d2 = Vector3.Distance(i1.ToVector3(), le.EndPoint);
                                        double d3 = Vector3.Distance(i2.ToVector3(), le.StartPoint);
                                        double d4 = Vector3.Distance(i2.ToVector3(), le.EndPoint);

                                        Vector2 Pm = MathHelper.FootPerpendicular(le.StartPoint.ToVector2(), le.EndPoint.ToVector2(), Position);

                                        if (d1 > d2)
                                        {
                                            if (d4 < d2)
                                                le.EndPoint = i2.ToVector3();
                                            else
                                                le.EndPoint = i1.ToVector3();
                                        }
                                        else
                                        {
                                            if (d3 < d1)
                                                le.StartPoint = i2.ToVector3();
                                            else
                                                le.StartPoint = i1.ToVector3();
                                        }

                                        m_DXFdoc.Modified = true;
                                        return true;
                                    }

                                    // The tests here and below use strict comparisons, so an end
                                    // lying exactly on the radius matches neither of these two
                                    // mixed cases.
                                    if (Vector3.Distance(le.StartPoint, bc.Center) > bc.Radius && Vector3.Distance(le.EndPoint, bc.Center) < bc.Radius)
                                    {
                                        // Line start is outside the circle, line end inside
                                        if (MathHelper.PointInSegment(i1.ToVector3(), le.StartPoint, le.EndPoint) == 0)
                                        {
                                            // When i1 passes the PointInSegment test, the inner
                                            // end is set to the other intersection, i2; otherwise
                                            // i2 is tested the same way and the end goes to i1.
                                            le.EndPoint = i2.ToVector3();
                                            m_DXFdoc.Modified = true;
                                            return true;
                                        }
                                        else if (MathHelper.PointInSegment(i2.ToVector3(), le.StartPoint, le.EndPoint) == 0)
                                        {
                                            le.EndPoint = i1.ToVector3();
                                            m_DXFdoc.Modified = true;
                                            return true;
                                        }
                                    }

                                    // Mirror of the previous case: here the start is the inner end
                                    // and is the one that moves.
                                    if (Vector3.Distance(le.StartPoint, bc.Center) < bc.Radius && Vector3.Distance(le.EndPoint, bc.Center) > bc.Radius)
                                    {
                                        // Line start is inside the circle, line end outside
                                        if (MathHelper.PointInSegment(i1.ToVector3(), le.StartPoint, le.EndPoint) == 0)
                                        {
                                            le.StartPoint = i2.ToVector3();
                                            m_DXFdoc.Modified = true;
                                            return true;
                                        }
                                        else if (MathHelper.PointInSegment(i2.ToVector3(), le.StartPoint, le.EndPoint) == 0)
                                        {
                                            le.StartPoint = i1.ToVector3();
                                            m_DXFdoc.Modified = true;
                                            return true;
                                        }
                                    }

                                    // Both ends strictly inside also satisfy the test above, so
                                    // this point is reached only when Pm lay in none of the four
                                    // gaps. The same nearest-end rule as in the outside case then
                                    // decides which end moves and to which intersection.
                                    if (Vector3.Distance(le.StartPoint, bc.Center) < bc.Radius && Vector3.Distance(le.EndPoint, bc.Center) < bc.Radius)
                                    {
                                        // Line starts and ends inside the circle, one part of the line gets out while another remains around, we must find wich part of the lines goes out
                                        Vector2 Pm = MathHelper.FootPerpendicular(le.StartPoint.ToVector2(), le.EndPoint.ToVector2(), Position);
                                        double d1 = Vector3.Distance(i1.ToVector3(), Pm.ToVector3());
                                        double d2 = Vector3.Distance(i2.ToVector3(), Pm.ToVector3());

                                        d1 = Vector3.Distance(i1.ToVector3(), le.StartPoint);
                                        double d2_ = Vector3.Distance(i1.ToVector3(), le.EndPoint);
                                        double d3 = Vector3.Distance(i2.ToVector3(), le.StartPoint);
                                        double d4 = Vector3.Distance(i2.ToVector3(), le.EndPoint);

                                        if (d1 > d2_)
                                        {
                                            if (d4 < d2_)
                                                le.EndPoint = i2.ToVector3();
                                            else
                                                le.EndPoint = i1.ToVector3();
                                        }
                                        else
                                        {
                                            if (d3 < d1)
                                                le.StartPoint = i2.ToVector3();
                                            else
                                                le.StartPoint = i1.ToVector3();
                                        }

                                        m_DXFdoc.Modified = true;
                                        return true;
                                    }
                                }
                            }

                            // Zero intersections, or two that matched none of the cases, end here
                            // and lead to false.
                            break;

                        // An arc entity against a circle boundary is rebuilt with AddArc rather
                        // than edited, keeping its center, radius, color, layer and linetype.
                        case EntityType.Arc:
                            Arc entityArc = (Arc)Entity;
                            Circle boundaryCircle = (Circle)Boundary;
                            Vector2 intersection1 = Vector2.NaN, intersection2 = Vector2.NaN;
                            int ret2 = MathHelper._FindArcCircleIntersections(boundaryCircle, entityArc, out intersection1, out intersection2);

                            if (ret2 == 1)
                            {
                                // All angles are those of the points seen from the arc center,
                                // converted to degrees.
                                double angleIntercept = Vector2.Angle(entityArc.Center.ToVector2(), intersection1) * rad2Deg;
                                double angleMouse = Vector2.Angle(entityArc.Center.ToVector2(), Position) * rad2Deg;
                                double angleStart = Vector2.Angle(entityArc.Center.ToVector2(), entityArc.StartPoint.ToVector2()) * rad2Deg;
                                double angleEnd = Vector2.Angle(entityArc.Center.ToVector2(), entityArc.EndPoint.ToVector2()) * rad2Deg;
                                // When the start angle is above 180 and the end lies between 0 and
                                // 180, the arc crosses 0°, so 360 is added to the end and to the
                                // selected point's angle. Example: start 300 and end 60 give end
                                // 420 and halfAngle 360; a selection at 30 becomes 390 and falls
                                // in the end half.
                                if (angleStart > 180 && angleEnd > 0 && angleEnd < 180) angleEnd = angleEnd + 360;
                                if (angleStart > 180 && angleMouse > 0 && angleMouse < 180) angleMouse = angleMouse + 360;
                                // halfAngle splits the arc into a start half and an end half. A
                                // selection in the start half replaces the start angle with the
                                // intercept; a selection in the end half replaces the end angle.
                                double halfAngle = angleStart + ((angleEnd - angleStart) / 2);

                                if (angleMouse >= angleStart && angleMouse < halfAngle)
                                {
                                    double DI1S = Vector3.Distance(intersection1.ToVector3(), entityArc.StartPoint);
                                    double minD = 1e20;
                                    double r = angleIntercept - entityArc.StartAngle;
                                    if (r < 0) r = r + 360;

                                    if (DI1S < minD)
                                    {
                                        // The rebuild happens only when PointOnArc2D for the
                                        // intersection against the original arc returns at least
                                        // 1e-5; otherwise the branch does nothing and continues.
                                        if (MathHelper.PointOnArc2D(intersection1.ToVector3(), entityArc.Center, entityArc.Radius, entityArc.StartAngle, entityArc.EndAngle) >= 1e-5)
                                        {
                                            // The new arc runs from the intercept to angleEnd,
                                            // which may exceed 360 after the wrap adjustment, and
                                            // the old arc is removed.
                                            AddArc(entityArc.Center, entityArc.Radius, angleIntercept, angleEnd, entityArc.Color.Index, entityArc.Layer.Name, entityArc.Linetype.Name);
                                            m_DXFdoc.RemoveEntity(Entity);
                                            m_DXFdoc.Modified = true;
                                            return true;
                                        }
                                    }
                                }
                                // A selection exactly at halfAngle belongs to this end half. A
                                // selection outside both ranges leaves the arc unchanged.
                                if (angleMouse >= halfAngle && angleMouse < angleEnd)
                                {
                                    double s = angleIntercept - entityArc.EndAngle;
                                    if (s < 0) s = s + 360;
                                    double e = 1e20;
                                    if (s < e)
                                    {
                                        if (MathHelper.PointOnArc2D(intersection1.ToVector3(), entityArc.Center, entityArc.Radius, entityArc.StartAngle, entityArc.EndAngle) >= 1e-5)
                                        {
                                            // The new arc keeps angleStart and ends at the
                                            // intercept.
                                            AddArc(entityArc.Center, entityArc.Radius, angleStart, angleIntercept, entityArc.Color.Index, entityArc.Layer.Name, entityArc.Linetype.Name);
                                            m_DXFdoc.RemoveEntity(Entity);
                                            m_DXFdoc.Modified = true;
                                            return true;
                                        }
                                    }
                                }
                            }
                            // With two intersections, the start half picks the intersection with
                            // the smaller straight-line distance to the arc's StartPoint; a tie
                            // picks intersection2.
                            if (ret2 == 2)
                            {
                                double angleIntercept1 = Vector2.Angle(entityArc.Center.ToVector2(), intersection1) * rad2Deg;
                                double angleIntercept2 = Vector2.Angle(entityArc.Center.ToVector2(), intersection2) * rad2Deg;
                                double angleMouse = Vector2.Angle(entityArc.Center.ToVector2(), Position) * rad2Deg;
                                double angleStart = Vector2.Angle(entityArc.Center.ToVector2(), entityArc.StartPoint.ToVector2()) * rad2Deg;
                                double angleEnd = Vector2.Angle(entityArc.Center.ToVector2(), entityArc.EndPoint.ToVector2()) * rad2Deg;
                                if (angleStart > 180 && angleEnd > 0 && angleEnd < 180) angleEnd = angleEnd + 360;
                                if (angleStart > 180 && angleMouse > 0 && angleMouse < 180) angleMouse = angleMouse + 360;
                                double halfAngle = angleStart + ((angleEnd - angleStart) / 2);

                                if (angleMouse >= angleStart && angleMouse < halfAngle)
                                {
                                    double DI1S = Vector3.Distance(intersection1.ToVector3(), entityArc.StartPoint);
                                    double DI2S = Vector3.Distance(intersection2.ToVector3(), entityArc.StartPoint);
                                    double s1 = angleIntercept1 - entityArc.StartAngle;
                                    if (s1 < 0) s1 = s1 + 360;
                                    double s2 = angleIntercept2 - entityArc.StartAngle;
                                    if (s2 < 0) s2 = s2 + 360;

                                    if (DI1S < DI2S)
                                    {
                                        if (MathHelper.PointOnArc2D(intersection1.ToVector3(), entityArc.Center, entityArc.Radius, entityArc.StartAngle, entityArc.EndAngle) >= 1e-5)
                                        {
                                            AddArc(entityArc.Center, entityArc.Radius, angleIntercept1, angleEnd, entityArc.Color.Index, entityArc.Layer.Name, entityArc.Linetype.Name);
                                            m_DXFdoc.RemoveEntity(Entity);
                                            m_DXFdoc.Modified = true;
                                            return true;
                                        }
                                    }
                                    else
                                    {
                                        if (MathHelper.PointOnArc2D(intersection2.ToVector3(), entityArc.Center, entityArc.Radius, entityArc.StartAngle, entityArc.EndAngle) >= 1e-5)
                                        {
                                            AddArc(entityArc.Center, entityArc.Radius, angleIntercept2, angleEnd, entityArc.Color.Index, entityArc.Layer.Name, entityArc.Linetype.Name);
                                            m_DXFdoc.RemoveEntity(Entity);
                                            m_DXFdoc.Modified = true;
                                            return true;
                                        }
                                    }
                                }
                                // The end half picks the intersection with the smaller angle past
                                // EndAngle, normalized to 0..360. Example: EndAngle 90 and
                                // intercepts at 120 and 250 give 30 and 160, so intersection1 is
                                // used.
                                if (angleMouse >= halfAngle && angleMouse < angleEnd)
                                {
                                    double s1_ = angleIntercept1 - entityArc.EndAngle;
                                    if (s1_ < 0) s1_ = s1_ + 360;
                                    double s2_ = angleIntercept2 - entityArc.EndAngle;
                                    if (s2_ < 0) s2_ = s2_ + 360;

                                    if (s1_ < s2_)
                                    {
                                        if (MathHelper.PointOnArc2D(intersection1.ToVector3(), entityArc.Center, entityArc.Radius, entityArc.StartAngle, entityArc.EndAngle) >= 1e-5)
                                        {
                                            AddArc(entityArc.Center, entityArc.Radius, angleStart, angleIntercept1, entityArc.Color.Index, entityArc.Layer.Name, entityArc.Linetype.Name);
                                            m_DXFdoc.RemoveEntity(Entity);
                                            m_DXFdoc.Modified = true;
                                            return true;
                                        }
                                    }
                                    else
                                    {
                                        if (MathHelper.PointOnArc2D(intersection2.ToVector3(), entityArc.Center, entityArc.Radius, entityArc.StartAngle, entityArc.EndAngle) >= 1e-5)
                                        {
                                            AddArc(entityArc.Center, entityArc.Radius, angleStart, angleIntercept2, entityArc.Color.Index, entityArc.Layer.Name, entityArc.Linetype.Name);
                                            m_DXFdoc.RemoveEntity(Entity);
                                            m_DXFdoc.Modified = true;
                                            return true;
                                        }
                                    }
                                }
                            }

                            break;
                    }

                    break;

                // Arc boundaries handle Line and Arc entities; other types end with false.
                case EntityType.Arc:
                    switch (Entity.Type)
                    {
                        case EntityType.Line:
                            Arc ab = (Arc)Boundary;
                            Line le = (Line)Entity;
                            Vector2 i1 = Vector2.NaN, i2 = Vector2.NaN;
                            // Edge is passed for both extension flags of the helper. Only a result
                            // of exactly two intersections is processed below.
                            int ri = MathHelper._FindLineArcIntersections(ab, le, out i1, out i2, Edge, Edge);

                            if (ri == 2)
                            {
                                // fp is the selected point projected onto the line; it decides
                                // which end of the sorted points is kept.
                                Vector2 fp = MathHelper.FootPerpendicular(le.StartPoint.ToVector2(), le.EndPoint.ToVector2(), Position);
                                List<Vector2> li = new List<Vector2>();

                                // Prüfen, ob beide Schnittpunkte auch auf Linie liegen
                                if (MathHelper.PointInSegment(i1.ToVector3(), le.StartPoint, le.EndPoint) == 0)
                                    ri--;
                                else
                                    li.Add(i1);

                                if (MathHelper.PointInSegment(i2.ToVector3(), le.StartPoint, le.EndPoint) == 0)
                                    ri--;
                                else
                                    li.Add(i2);

                                li.Add(le.StartPoint.ToVector2());
                                li.Add(le.EndPoint.ToVector2());

                                List<Vector2> listOrdered = new List<Vector2>();
                                listOrdered = MathHelper._OrderByDistance(li);

                                // If fp is nearer the first sorted point, the kept range starts at
                                // index 0, otherwise it ends at the last index. With ri 2 and four
                                // points, that gives [0]-[2] or [1]-[3].
                                if (Vector2.Distance(fp, listOrdered[0]) < Vector2.Distance(fp, listOrdered[listOrdered.Count - 1]))
                                {
                                    if (ri == 1)
                                    {
                                        // With one intersection kept, the new line spans the whole
                                        // sorted range, whichever side fp is on.
                                        AddLine(listOrdered[0].ToVector3(), listOrdered[listOrdered.Count - 1].ToVector3(), le.Color.Index, le.Layer.Name, le.Linetype.Name);
                                        m_DXFdoc.RemoveEntity(Entity);
                                        m_DXFdoc.Modified = true;
                                        return true;
                                    }
                                    else if (ri == 2)
                                    {
                                        AddLine(listOrdered[0].ToVector3(), listOrdered[listOrdered.Count - 2].ToVector3(), le.Color.Index, le.Layer.Name, le.Linetype.Name);
                                        m_DXFdoc.RemoveEntity(Entity);
                                        m_DXFdoc.Modified = true;
                                        return true;
                                    }
                                }
                                else
                                {
                                    if (ri == 1)
                                    {
                                        AddLine(listOrdered[0].ToVector3(), listOrdered[listOrdered.Count - 1].ToVector3(), le.Color.Index, le.Layer.Name, le.Linetype.Name);
                                        m_DXFdoc.RemoveEntity(Entity);
                                        m_DXFdoc.Modified = true;
                                        return true;
                                    }
                                    else if (ri == 2)
                                    {
                                        AddLine(listOrdered[1].ToVector3(), listOrdered[listOrdered.Count - 1].ToVector3(), le.Color.Index, le.Layer.Name, le.Linetype.Name);
                                        m_DXFdoc.RemoveEntity(Entity);
                                        m_DXFdoc.Modified = true;
                                        return true;
                                    }
                                }

                                // When both intersections were left out, ri is 0, no branch above
                                // matches, and this returns true without changing the line.
                                return true;
                            }

                            break;

                        case EntityType.Arc:
                            // Arc entities against an arc boundary are handled by ExtendArc, as
                            // for line boundaries.
                            return ExtendArc((Arc)Entity, Boundary, Position, Edge);
                    }

                    break;

                // These four boundary types are reduced to one LwPolyline, bp, so the same segment
                // intersection routines serve all of them. The empty initial value is replaced in
                // each of the four branches.
                case EntityType.Ellipse:
                case EntityType.LightWeightPolyline:
                case EntityType.Polyline:
                case EntityType.Spline:
                    LwPolyline bp = new LwPolyline();

                    // A lightweight polyline is used directly as the boundary.
                    if (Boundary.Type == EntityType.LightWeightPolyline)
                        bp = (LwPolyline)Boundary;

                    if (Boundary.Type == EntityType.Polyline)
                    {
                        // Only the X and Y of each vertex are copied, and the closed flag is
                        // carried over so the closing segment is included.
                        Polyline pl1 = (Polyline)Boundary;

                        List<LwPolylineVertex> list = new List<LwPolylineVertex>();
                        for (int i = 0; i < pl1.Vertexes.Count; i++)
                            list.Add(new LwPolylineVertex(pl1.Vertexes[i].Position.X, pl1.Vertexes[i].Position.Y));

                        bp = new LwPolyline(list);
                        bp.IsClosed = pl1.IsClosed;
                    }

                    if (Boundary.Type == EntityType.Ellipse)
                    {
                        // The ellipse is approximated with 360 as the ToPolyline argument. Only a
                        // full ellipse produces a closed boundary.
                        bp = ((Ellipse)Boundary).ToPolyline(360);
                        bp.IsClosed = ((Ellipse)Boundary).IsFullEllipse;
                    }

                    if (Boundary.Type == EntityType.Spline)
                    {
                        // The spline is approximated with 1000 as the argument. The copy loop
                        // stops at Count - 1, so every vertex except the last is taken, and the
                        // spline's own closed flag is applied.
                        Polyline approxSpline = ((Spline)Boundary).ToPolyline(1000);

                        List<LwPolylineVertex> list = new List<LwPolylineVertex>();
                        for (int i = 0; i < approxSpline.Vertexes.Count - 1; i++)
                            list.Add(new LwPolylineVertex(approxSpline.Vertexes[i].Position.X, approxSpline.Vertexes[i].Position.Y));

                        bp = new LwPolyline(list);
                        bp.IsClosed = ((Spline)Boundary).IsClosed;
                    }

                    // Only Line and Arc entities are handled against these boundaries; others end
                    // with false.
                    switch (Entity.Type)
                    {
                        case EntityType.Line:
                            Line le = (Line)Entity;

                            List<Vector2> li = new List<Vector2>();
                            // All intersections of the approximated boundary with the line are
                            // gathered first, and the one nearest to Position is chosen below.
                            _FindLwPolylineLineIntersections(bp, le, out li);

                            Vector2 landedPoint2 = Vector2.NaN;
                            // minDistance is still 1e20 here, because the parallel-line search
                            // runs only in the Line-boundary case. Candidates whose PointInSegment
                            // result against the line is 0 are skipped, and on equal distances the
                            // earlier point wins.
                            foreach (Vector2 p in li)
                            {
                                if (Vector2.Distance(Position, p) < minDistance)
                                {
                                    if (MathHelper.PointInSegment(p.ToVector3(), le.StartPoint, le.EndPoint) == 0)
                                        continue;

                                    landedPoint2 = p;
                                    minDistance = Vector2.Distance(Position, p);
                                }
                            }

                            if (double.IsNaN(landedPoint2.X) == false)
                            {
                                // The nearer line end moves onto the chosen point, and on a tie
                                // the start moves.
                                if (Vector2.Distance(le.StartPoint.ToVector2(), landedPoint2) <= Vector2.Distance(le.EndPoint.ToVector2(), landedPoint2))
                                    le.StartPoint = landedPoint2.ToVector3(); // Move the start point closer
                                else
                                    le.EndPoint = landedPoint2.ToVector3(); // Move the end point closer
                                m_DXFdoc.Modified = true;
                                return true;
                            }

                            break;

                        case EntityType.Arc:
                            Arc ar = (Arc)Entity;

                            List<Vector2> li2 = new List<Vector2>();
                            _FindLwPolylineArcIntersections(bp, ar, out li2);

                            // The search distance is reset so the arc search below starts from the
                            // same 1e20 sentinel.
                            minDistance = 1e20;
                            Vector2 landedPoint = Vector2.NaN;
                            foreach (Vector2 p in li2)
                            {
                                if (Vector2.Distance(Position, p) < minDistance)
                                {
                                    // Candidates whose PointOnArc2D result against the arc is zero
                                    // within 0.01 are skipped.
                                    if (MathHelper.IsZero(MathHelper.PointOnArc2D(p, ar.Center.ToVector2(), ar.Radius, ar.StartPoint.ToVector2(), ar.EndPoint.ToVector2()), 0.01))
                                        continue;

                                    landedPoint = p;
                                    minDistance = Vector2.Distance(Position, p);
                                }
                            }

                            if (double.IsNaN(landedPoint.X) == false)
                            {
                                // The arc's StartPoint or EndPoint, whichever is nearer the chosen
                                // point, is set to it in place; on a tie StartPoint moves.
                                if (Vector2.Distance(ar.StartPoint.ToVector2(), landedPoint) <= Vector2.Distance(ar.EndPoint.ToVector2(), landedPoint))
                                    ar.StartPoint = landedPoint.ToVector3(); // Move the start point closer
                                else
                                    ar.EndPoint = landedPoint.ToVector3(); // Move the end point closer
                                m_DXFdoc.Modified = true;
                                return true;
                            }

                            break;
                    }

                    break;
            }

            // Reached when the boundary type is not handled, or when a case breaks out without
            // making a change.
            return false;
        }

        #endregion
    }
}
