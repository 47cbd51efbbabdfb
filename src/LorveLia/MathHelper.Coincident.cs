/*
 * Finds the entities in a list that duplicate another entity. Each entity is compared with every
 * other entity of a matching kind, using a geometric test chosen by its type, and the ones judged
 * to overlap a partner are collected. Most tests round coordinates to the drawing's linear-unit
 * precision. The scan is quadratic, so lists over 3000 entities return empty straight away. While
 * it runs, the shared static Epsilon is set from that precision and then set back to 1e-06. The
 * private helpers below serve only the polyline tests: counting vertices, reducing vertex lists to
 * rounded 2D points, and comparing point groups without regard to order.
 */
using LorveLia.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorveLia
{
    public partial class MathHelper
    {
        /// <summary>
        /// Returns the entities that duplicate another entity in Entities. The candidate is added
        /// only if its matching partner is not already in the set and the two handles differ. As a
        /// result, of a group of identical copies every copy but the last is returned. Traced for
        /// three identical circles A, B, C in that order: A matches B, which is not yet in the set,
        /// so A is added. B skips A but matches C, so B is added. C finds both A and B in the set
        /// and stays out, so the result is A and B.
        /// </summary>
        public static List<EntityObject> CoincidentEntities(List<EntityObject> Entities)
        {
            // A HashSet is used because one entity can match several partners, or pass two tests
            // as in the ellipse branch, and must still appear only once in the returned list.
            HashSet<EntityObject> coincidentEntities = new HashSet<EntityObject>();
            // Every branch compares each entity with the whole list, so the work grows with the
            // square of the count. Above 3000 entities the method returns an empty list instead.
            if (Entities.Count > 3000)
            {
                // This early exit happens before Epsilon is touched, so on this path the shared
                // field keeps whatever value it had.
                return coincidentEntities.ToList();
            }
            // The drawing's linear-unit precision is the number of decimal places used by the
            // Math.Round and Vector.Round calls below. The spline test is the exception and always
            // rounds to 2.
            var precision = LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec;
            // Epsilon is a shared static field that holds 10 to the power of minus precision for
            // the duration of the scan. For example, LUprec 4 gives 0.0001. Anything that reads
            // Epsilon before the reset at the end sees this drawing value.
            Epsilon = Math.Pow(10, -precision);
            // The outer entity is the candidate for the result, and the inner loops search for any
            // partner that makes it a duplicate. Entity types without a case in the switch are
            // never reported.
            foreach (var entity in Entities)
            {
                switch (entity.Type)
                {
                    // Two construction lines coincide when they share an origin and their
                    // directions are parallel in either sense. Opposite directions therefore
                    // describe the same infinite line.
                    case EntityType.XLine:
                        XLine xLine = (XLine)entity;
                        foreach (var otherEntity in Entities)
                        {
                            if (otherEntity != entity && otherEntity.Type == EntityType.XLine)
                            {
                                XLine otherLine = (XLine)otherEntity;
                                // The absolute dot product, rounded to six places, must equal 1.
                                // For unit-length directions this holds at 0 or 180 degrees: for
                                // example, (1,0,0) against (-1,0,0) gives |-1| = 1.
                                if (xLine.Origin == otherLine.Origin && Math.Round(Math.Abs(Vector3.DotProduct(xLine.Direction, otherLine.Direction)), 6) == 1 && !coincidentEntities.Contains(otherLine) && xLine.Handle != otherLine.Handle)
                                {
                                    coincidentEntities.Add(xLine);
                                }
                            }
                        }
                        break;
                    // A ray is a half-line, so unlike the XLine test both origin and direction
                    // must be equal. A ray pointing the opposite way from the same origin is not a
                    // duplicate.
                    case EntityType.Ray:
                        Ray ray = (Ray)entity;
                        foreach (var otherEntity in Entities)
                        {
                            if (otherEntity != entity && otherEntity.Type == EntityType.Ray)
                            {
                                Ray otherRay = (Ray)otherEntity;
                                if (ray.Origin == otherRay.Origin && ray.Direction == otherRay.Direction && !coincidentEntities.Contains(otherRay) && ray.Handle != otherRay.Handle)
                                {
                                    coincidentEntities.Add(ray);
                                }
                            }
                        }
                        break;
                    // A line is a duplicate of another line with the same endpoints, or of one
                    // edge of a closed Polyline or LwPolyline. In the mixed cases only the line is
                    // ever added, never the polyline.
                    case EntityType.Line:
                        Line line = (Line)entity;
                        foreach (var otherEntity in Entities)
                        {
                            if (otherEntity != entity)
                            {
                                if (otherEntity.Type == EntityType.Line)
                                {
                                    Line otherLine = (Line)otherEntity;
                                    // Both orientations are accepted, so a line from A to B
                                    // matches a line from B to A. Points here are compared with
                                    // the vector equality operator, without rounding.
                                    if (line.StartPoint == otherLine.StartPoint && line.EndPoint == otherLine.EndPoint ||
                                        line.StartPoint == otherLine.EndPoint && line.EndPoint == otherLine.StartPoint)
                                    {
                                        if (!coincidentEntities.Contains(otherLine) && line.Handle != otherLine.Handle)
                                        {
                                            coincidentEntities.Add(line);
                                        }
                                    }
                                }
                                if (otherEntity.Type == EntityType.Polyline)
                                {
                                    Polyline otherPolyline = (Polyline)otherEntity;
                                    // Only closed polylines are searched here. An open polyline
                                    // that contains the same segment does not make the line a
                                    // duplicate.
                                    if (otherPolyline.IsClosed)
                                    {
                                        for (int i = 0; i < otherPolyline.Vertexes.Count; i++)
                                        {
                                            int i1 = i;
                                            int i2 = i + 1;
                                            // Edge indices wrap around. Every vertex except the
                                            // last pairs with the next vertex, and the last vertex
                                            // pairs with vertex 0 to form the closing edge. With
                                            // four vertices the edges are (0,1), (1,2), (2,3) and
                                            // (3,0).
                                            if (i == otherPolyline.Vertexes.Count - 1)
                                            {
                                                i1 = otherPolyline.Vertexes.Count - 1;
                                                i2 = 0;
                                            }
                                            // Points are flattened to 2D and rounded to the
                                            // drawing precision before comparison. Z is ignored,
                                            // and values that differ only below that precision
                                            // count as equal.
                                            Vector2 pt0 = Vector2.Round(line.StartPoint.ToVector2(), precision);
                                            Vector2 pt1 = Vector2.Round(line.EndPoint.ToVector2(), precision);
                                            Vector2 pt2 = Vector2.Round(otherPolyline.Vertexes[i1].Position.ToVector2(), precision);
                                            Vector2 pt3 = Vector2.Round(otherPolyline.Vertexes[i2].Position.ToVector2(), precision);
                                            if (pt0 == pt2 && pt1 == pt3 ||
                                                pt0 == pt3 && pt1 == pt2)
                                            {
                                                if (!coincidentEntities.Contains(otherPolyline) && line.Handle != otherPolyline.Handle)
                                                {
                                                    coincidentEntities.Add(line);
                                                }
                                            }
                                        }
                                    }
                                }
                                // Same edge walk as the Polyline test above.
                                if (otherEntity.Type == EntityType.LightWeightPolyline)
                                {
                                    LwPolyline otherPolyline = (LwPolyline)otherEntity;
                                    if (otherPolyline.IsClosed)
                                    {
                                        for (int i = 0; i < otherPolyline.Vertexes.Count; i++)
                                        {
                                            int i1 = i;
                                            int i2 = i + 1;
                                            if (i == otherPolyline.Vertexes.Count - 1)
                                            {
                                                i1 = otherPolyline.Vertexes.Count - 1;
                                                i2 = 0;
                                            }
                                            Vector2 pt0 = Vector2.Round(line.StartPoint.ToVector2(), precision);
                                            Vector2 pt1 = Vector2.Round(line.EndPoint.ToVector2(), precision);
                                            // LwPolyline vertex positions are already 2D, so these
                                            // need no ToVector2 call.
                                            Vector2 pt2 = Vector2.Round(otherPolyline.Vertexes[i1].Position, precision);
                                            Vector2 pt3 = Vector2.Round(otherPolyline.Vertexes[i2].Position, precision);
                                            if (pt0 == pt2 && pt1 == pt3 ||
                                                pt0 == pt3 && pt1 == pt2)
                                            {
                                                if (!coincidentEntities.Contains(otherPolyline) && line.Handle != otherPolyline.Handle)
                                                {
                                                    coincidentEntities.Add(line);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // An arc is a duplicate of another arc with the same points, center and
                    // radius, of a bulged polyline segment with the same ends and radius, or of a
                    // circle it lies on.
                    case EntityType.Arc:
                        Arc arc = (Arc)entity;
                        foreach (var otherEntity in Entities)
                        {
                            if (otherEntity != entity)
                            {
                                if (otherEntity.Type == EntityType.Arc)
                                {
                                    Arc otherArc = (Arc)otherEntity;
                                    // Start, end and middle points must match either in the same
                                    // order, or with start and end swapped while the middle point
                                    // stays equal.
                                    if (arc.StartPoint == otherArc.StartPoint && arc.EndPoint == otherArc.EndPoint && arc.MidPoint == otherArc.MidPoint ||
                                        arc.StartPoint == otherArc.EndPoint && arc.EndPoint == otherArc.StartPoint && arc.MidPoint == otherArc.MidPoint)
                                    {
                                        // Radius is compared after rounding to the drawing
                                        // precision, while the center is compared with the vector
                                        // equality operator.
                                        if (Math.Round(arc.Radius, precision) == Math.Round(otherArc.Radius, precision) &&
                                            arc.Center == otherArc.Center && !coincidentEntities.Contains(otherArc) && arc.Handle != otherArc.Handle)
                                        {
                                            coincidentEntities.Add(arc);
                                        }
                                    }
                                }
                                if (otherEntity.Type == EntityType.LightWeightPolyline)
                                {
                                    LwPolyline otherPolyline = (LwPolyline)otherEntity;
                                    // Unlike the line test, this walk does not check IsClosed, and
                                    // the last vertex still pairs with vertex 0.
                                    for (int i = 0; i < otherPolyline.Vertexes.Count; i++)
                                    {
                                        int i1 = i;
                                        int i2 = i + 1;
                                        if (i == otherPolyline.Vertexes.Count - 1)
                                        {
                                            i1 = otherPolyline.Vertexes.Count - 1;
                                            i2 = 0;
                                        }
                                        // The bulge stored on a segment's first vertex describes
                                        // that segment. A bulge of zero means a straight segment,
                                        // which can never match an arc, so it is skipped.
                                        if (otherPolyline.Vertexes[i1].Bulge != 0)
                                        {
                                            Vector2 pt0 = Vector2.Round(arc.StartPoint.ToVector2(), precision);
                                            Vector2 pt1 = Vector2.Round(arc.EndPoint.ToVector2(), precision);
                                            Vector2 pt2 = Vector2.Round(otherPolyline.Vertexes[i1].Position, precision);
                                            Vector2 pt3 = Vector2.Round(otherPolyline.Vertexes[i2].Position, precision);
                                            // BulgeParam receives the arc's own rounded endpoints
                                            // together with the polyline's bulge. The resulting r
                                            // is therefore the radius that a segment with this
                                            // bulge would have over the arc's chord. Only r is
                                            // read afterwards.
                                            BulgeParam(pt0, pt1, (double)otherPolyline.Vertexes[i1].Bulge, out Vector2 c, out double r, out double start, out double end);
                                            // The radius test rounds to precision - 1 digits, and
                                            // Math.Round throws when the digit count is negative.
                                            // With a precision of 0, no polyline segment is ever
                                            // matched to an arc.
                                            if (precision > 0)
                                            {
                                                // A positive bulge sweeps counterclockwise from its
                                                // first vertex, just as an arc runs from StartPoint
                                                // to EndPoint, so the points must match in order. A
                                                // negative bulge sweeps clockwise, so the arc's
                                                // points must match the segment's points reversed.
                                                if (pt0 == pt2 && pt1 == pt3 && otherPolyline.Vertexes[i1].Bulge > 0 ||
                                                    pt0 == pt3 && pt1 == pt2 && otherPolyline.Vertexes[i1].Bulge < 0)
                                                {
                                                    // This comparison is one digit looser than the other
                                                    // radius tests, because r is recomputed from rounded
                                                    // points. With precision 4, a radius of 5.00003 and
                                                    // an r of 5.00041 both round to 5.000 and match.
                                                    if (Math.Round(arc.Radius, precision - 1) == Math.Round(r, precision - 1) &&
                                                        !coincidentEntities.Contains(otherPolyline) && arc.Handle != otherPolyline.Handle)
                                                    {
                                                        coincidentEntities.Add(arc);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Same test as the LwPolyline branch. The only difference is that
                                // the 3D vertex positions are flattened with ToVector2.
                                if (otherEntity.Type == EntityType.Polyline)
                                {
                                    Polyline otherPolyline = (Polyline)otherEntity;
                                    for (int i = 0; i < otherPolyline.Vertexes.Count; i++)
                                    {
                                        int i1 = i;
                                        int i2 = i + 1;
                                        if (i == otherPolyline.Vertexes.Count - 1)
                                        {
                                            i1 = otherPolyline.Vertexes.Count - 1;
                                            i2 = 0;
                                        }
                                        if (otherPolyline.Vertexes[i1].Bulge != 0)
                                        {
                                            Vector2 pt0 = Vector2.Round(arc.StartPoint.ToVector2(), precision);
                                            Vector2 pt1 = Vector2.Round(arc.EndPoint.ToVector2(), precision);
                                            Vector2 pt2 = Vector2.Round(otherPolyline.Vertexes[i1].Position.ToVector2(), precision);
                                            Vector2 pt3 = Vector2.Round(otherPolyline.Vertexes[i2].Position.ToVector2(), precision);
                                            BulgeParam(pt0, pt1, (double)otherPolyline.Vertexes[i1].Bulge, out Vector2 c, out double r, out double start, out double end);
                                            if (precision > 0)
                                            {
                                                if (pt0 == pt2 && pt1 == pt3 && otherPolyline.Vertexes[i1].Bulge > 0 ||
                                                    pt0 == pt3 && pt1 == pt2 && otherPolyline.Vertexes[i1].Bulge < 0)
                                                {
                                                    if (Math.Round(arc.Radius, precision - 1) == Math.Round(r, precision - 1) &&
                                                        !coincidentEntities.Contains(otherPolyline) && arc.Handle != otherPolyline.Handle)
                                                    {
                                                        coincidentEntities.Add(arc);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // An arc with the same center and rounded radius as a circle lies
                                // on that circle, so the arc is added whatever its angles are. The
                                // circle itself is not added.
                                if (otherEntity.Type == EntityType.Circle)
                                {
                                    Circle otherCircle = (Circle)otherEntity;
                                    if (arc.Center == otherCircle.Center && Math.Round(arc.Radius, precision) == Math.Round(otherCircle.Radius, precision) &&
                                        !coincidentEntities.Contains(otherCircle) && arc.Handle != otherCircle.Handle)
                                    {
                                        coincidentEntities.Add(arc);
                                    }
                                }
                            }
                        }
                        break;
                    // Circles match other circles on center and rounded radius only. The
                    // arc-and-circle pair is handled in the arc branch, which adds the arc.
                    case EntityType.Circle:
                        Circle circle = (Circle)entity;
                        foreach (var otherEntity in Entities)
                        {
                            if (otherEntity != entity && otherEntity.Type == EntityType.Circle)
                            {
                                Circle otherCircle = (Circle)otherEntity;

                                if (circle.Center == otherCircle.Center && Math.Round(circle.Radius, precision) == Math.Round(otherCircle.Radius, precision) &&
                                    !coincidentEntities.Contains(otherCircle) && circle.Handle != otherCircle.Handle)
                                {
                                    coincidentEntities.Add(circle);
                                }
                            }
                        }
                        break;
                    // Two ellipses match when the center, both axes and both angles agree after
                    // rounding. In addition, any ellipse with the same center and axes as a full
                    // ellipse is added, whatever its angles are.
                    case EntityType.Ellipse:
                        Ellipse ellipse = (Ellipse)entity;
                        foreach (var otherEntity in Entities)
                        {
                            if (otherEntity != entity && otherEntity.Type == EntityType.Ellipse)
                            {
                                Ellipse otherEllipse = (Ellipse)otherEntity;

                                if (ellipse.Center == otherEllipse.Center && Math.Round(ellipse.MajorAxis, precision) == Math.Round(otherEllipse.MajorAxis, precision) &&
                                    Math.Round(ellipse.MinorAxis, precision) == Math.Round(otherEllipse.MinorAxis, precision) && Math.Round(ellipse.StartAngle, precision) == Math.Round(otherEllipse.StartAngle, precision) &&
                                    Math.Round(ellipse.EndAngle, precision) == Math.Round(otherEllipse.EndAngle, precision)
                                    && !coincidentEntities.Contains(otherEllipse) && ellipse.Handle != otherEllipse.Handle)
                                {
                                    coincidentEntities.Add(ellipse);
                                }
                                // If both tests pass for the same partner, the HashSet still keeps
                                // the ellipse only once.
                                if (otherEllipse.IsFullEllipse)
                                {
                                    if (ellipse.Center == otherEllipse.Center && Math.Round(ellipse.MajorAxis, precision) == Math.Round(otherEllipse.MajorAxis, precision) &&
                                        Math.Round(ellipse.MinorAxis, precision) == Math.Round(otherEllipse.MinorAxis, precision) &&
                                        !coincidentEntities.Contains(otherEllipse) && ellipse.Handle != otherEllipse.Handle)
                                    {
                                        coincidentEntities.Add(ellipse);
                                    }
                                }
                            }
                        }
                        break;
                    // Two polylines must have the same vertex count and the same closed flag
                    // before any vertex is compared. The tests below then try the same order, then
                    // the reversed order, and finally an order-free comparison.
                    case EntityType.LightWeightPolyline:
                        LwPolyline lwPolyline = (LwPolyline)entity;
                        foreach (var otherEntity in Entities)
                        {
                            if (otherEntity != entity && otherEntity.Type == EntityType.LightWeightPolyline)
                            {
                                LwPolyline otherPolyline = (LwPolyline)otherEntity;

                                if (lwPolyline.Vertexes.Count == otherPolyline.Vertexes.Count && lwPolyline.IsClosed == otherPolyline.IsClosed)
                                {
                                    bool b = true;
                                    List<LwPolylineVertex> combinedList = [.. lwPolyline.Vertexes];
                                    List<LwPolylineVertex> toAddList = [.. otherPolyline.Vertexes];
                                    combinedList.AddRange(toAddList);

                                    var countedList = CountVertexesMultiplicity(combinedList);

                                    foreach (var item in countedList)
                                    {
                                        if (item.Value != 2)
                                            b = false;
                                    }

                                    for (int i = 0; i < lwPolyline.Vertexes.Count; i++)
                                    {
                                        if (Vector2.Round(lwPolyline.Vertexes[i].Position, precision) != Vector2.Round(otherPolyline.Vertexes[i].Position, precision))
                                        {
                                            b = false;
                                            break;
                                        }
                                    }
                                    // Same-order test: vertex i must match vertex i of the other
                                    // polyline after rounding and carry the same bulge. The last
                                    // vertex of an open polyline starts no segment, so its bulge
                                    // is ignored.
                                    int count = 0;
                                    for (int i = 0; i < lwPolyline.Vertexes.Count; i++)
                                    {
                                        if (Vector2.Round(lwPolyline.Vertexes[i].Position, precision) == Vector2.Round(otherPolyline.Vertexes[i].Position, precision) &&
                                            (lwPolyline.Vertexes[i].Bulge == otherPolyline.Vertexes[i].Bulge || !lwPolyline.IsClosed && i == lwPolyline.Vertexes.Count - 1))
                                            count += 1;
                                    }

                                    // The same-order count alone sets b at this point. If it falls
                                    // short, the reversed order is tried.
                                    b = count == lwPolyline.Vertexes.Count;
                                    if (!b)
                                    {
                                        count = 0;
                                        // The bulge index (2n-2-i) % n equals n-2-i for every i up
                                        // to n-2. For the last vertex, n-2-i would be -1, and C#'s
                                        // remainder keeps the sign. Adding n keeps the operand
                                        // positive, so the result is n-1, the closing segment. For
                                        // n = 4, i = 0 gives 2 and i = 3 gives 3.
                                        for (int i = 0; i < lwPolyline.Vertexes.Count; i++)
                                        {
                                            // Reversed test: vertex i pairs with vertex n-1-i of
                                            // the other polyline. The segment leaving vertex i is
                                            // the other polyline's segment from n-2-i walked
                                            // backwards, so its bulge must be the negated bulge
                                            // stored on that vertex.
                                            if (Vector2.Round(lwPolyline.Vertexes[i].Position, precision) == Vector2.Round(otherPolyline.Vertexes[otherPolyline.Vertexes.Count - 1 - i].Position, precision) &&
                                                (lwPolyline.Vertexes[i].Bulge == -otherPolyline.Vertexes[(2 * otherPolyline.Vertexes.Count - 2 - i) % otherPolyline.Vertexes.Count].Bulge || !lwPolyline.IsClosed && i == lwPolyline.Vertexes.Count - 1))
                                                count += 1;
                                        }

                                        b = count == lwPolyline.Vertexes.Count;
                                    }
                                    if (b)
                                    {
                                        // This is the add rule shared by every branch: the
                                        // candidate is added unless its partner is already in the
                                        // set.
                                        if (!coincidentEntities.Contains(otherPolyline) && lwPolyline.Handle != otherPolyline.Handle)
                                        {
                                            coincidentEntities.Add(lwPolyline);
                                        }
                                    }
                                    else
                                    {
                                        // The fallback catches the same outline listed from
                                        // another start vertex. It needs equal rounded area and
                                        // length and the same rounded points, with the same bulges,
                                        // in any order.
                                        if (Math.Round(lwPolyline.Area, precision) == Math.Round(otherPolyline.Area, precision) &&
                                            Math.Round(lwPolyline.Lenght, precision) == Math.Round(otherPolyline.Lenght, precision) &&
                                            !coincidentEntities.Contains(otherPolyline) && lwPolyline.Handle != otherPolyline.Handle &&
                                            ArePointGroupsEqual(ConvertLwPolylineVertexListToVector2List(lwPolyline.Vertexes, precision),
                                            ConvertLwPolylineVertexListToVector2List(otherPolyline.Vertexes, precision)) &&
                                            lwPolyline.Vertexes.All(v => otherPolyline.Vertexes.Any(o => Vector2.Round(o.Position, precision) == Vector2.Round(v.Position, precision) && o.Bulge == v.Bulge)))
                                        {
                                            coincidentEntities.Add(lwPolyline);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Polylines are compared by 3D positions only, in the same order or reversed.
                    // Neither bulges nor the closed flag take part in these two tests.
                    case EntityType.Polyline:
                        Polyline polyline = (Polyline)entity;
                        foreach (var otherEntity in Entities)
                        {
                            if (otherEntity != entity && otherEntity.Type == EntityType.Polyline)
                            {
                                Polyline otherPolyline = (Polyline)otherEntity;

                                if (polyline.Vertexes.Count == otherPolyline.Vertexes.Count)
                                {
                                    bool b = true;
                                    int count = 0;
                                    for (int i = 0; i < polyline.Vertexes.Count; i++)
                                    {
                                        // Unlike the MLine test, a mismatch does not stop the
                                        // loop; count simply stays below the vertex count.
                                        if (Vector3.Round(polyline.Vertexes[i].Position, precision) == Vector3.Round(otherPolyline.Vertexes[i].Position, precision))
                                            count += 1;
                                    }

                                    b = count == polyline.Vertexes.Count;
                                    if (!b)
                                    {
                                        count = 0;
                                        for (int i = 0; i < polyline.Vertexes.Count; i++)
                                        {
                                            if (Vector3.Round(polyline.Vertexes[i].Position, precision) == Vector3.Round(otherPolyline.Vertexes[otherPolyline.Vertexes.Count - 1 - i].Position, precision))
                                                count += 1;
                                        }

                                        b = count == polyline.Vertexes.Count;
                                    }
                                    if (b)
                                    {
                                        if (!coincidentEntities.Contains(otherPolyline) && polyline.Handle != otherPolyline.Handle)
                                        {
                                            coincidentEntities.Add(polyline);
                                        }
                                    }
                                    else
                                    {
                                        // This fallback works like the LwPolyline fallback without
                                        // the bulge check. Its points come from flattened, rounded
                                        // positions, so Z is ignored here.
                                        if (Math.Round(polyline.Area, precision) == Math.Round(otherPolyline.Area, precision) &&
                                            Math.Round(polyline.Lenght, precision) == Math.Round(otherPolyline.Lenght, precision) &&
                                            !coincidentEntities.Contains(otherPolyline) && polyline.Handle != otherPolyline.Handle &&
                                            ArePointGroupsEqual(ConvertPolylineVertexListToVector2List(polyline.Vertexes, precision),
                                            ConvertPolylineVertexListToVector2List(otherPolyline.Vertexes, precision)))
                                        {
                                            coincidentEntities.Add(polyline);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Splines match on control point positions only. These are rounded to a fixed
                    // 2 decimal places rather than the drawing precision, and compared in the same
                    // or reversed order.
                    case EntityType.Spline:
                        Spline spline = (Spline)entity;
                        foreach (var otherEntity in Entities)
                        {
                            if (otherEntity != entity && otherEntity.Type == EntityType.Spline)
                            {
                                Spline otherSpline = (Spline)otherEntity;

                                if (spline.ControlPoints.Count == otherSpline.ControlPoints.Count)
                                {
                                    bool b = true;
                                    int count = 0;
                                    for (int i = 0; i < spline.ControlPoints.Count; i++)
                                    {
                                        // A rounding of 2 means points that differ by less than
                                        // about 0.005 in each coordinate can round to the same
                                        // value.
                                        if (Vector3.Round(spline.ControlPoints[i].Position, 2) == Vector3.Round(otherSpline.ControlPoints[i].Position, 2))
                                            count += 1;
                                    }

                                    b = count == spline.ControlPoints.Count;
                                    if (!b)
                                    {
                                        count = 0;
                                        for (int i = 0; i < spline.ControlPoints.Count; i++)
                                        {
                                            if (Vector3.Round(spline.ControlPoints[i].Position, 2) == Vector3.Round(otherSpline.ControlPoints[otherSpline.ControlPoints.Count - 1 - i].Position, 2))
                                                count += 1;
                                        }

                                        b = count == spline.ControlPoints.Count;
                                    }
                                    if (b)
                                    {
                                        if (!coincidentEntities.Contains(otherSpline) && spline.Handle != otherSpline.Handle)
                                        {
                                            coincidentEntities.Add(spline);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Text entities match only on exactly equal position and exactly equal string
                    // value.
                    case EntityType.Text:
                        Text text = (Text)entity;
                        foreach (var otherEntity in Entities)
                        {
                            if (otherEntity != entity && otherEntity.Type == EntityType.Text)
                            {
                                Text otherText = (Text)otherEntity;

                                if (text.Position == otherText.Position && text.Value == otherText.Value &&
                                    !coincidentEntities.Contains(otherText) && text.Handle != otherText.Handle)
                                {
                                    coincidentEntities.Add(text);
                                }
                            }
                        }
                        break;
                    // Same rule as Text: exactly equal position and value.
                    case EntityType.MText:
                        MText mText = (MText)entity;
                        foreach (var otherEntity in Entities)
                        {
                            if (otherEntity != entity && otherEntity.Type == EntityType.MText)
                            {
                                MText otherMText = (MText)otherEntity;

                                if (mText.Position == otherMText.Position && mText.Value == otherMText.Value &&
                                    !coincidentEntities.Contains(otherMText) && mText.Handle != otherMText.Handle)
                                {
                                    coincidentEntities.Add(mText);
                                }
                            }
                        }
                        break;
                    // Multilines match when they have the same vertex count and every vertex
                    // location agrees after rounding, in the same order only. Reversed order is
                    // not tried.
                    case EntityType.MLine:
                        MLine mline = (MLine)entity;
                        foreach (var otherEntity in Entities)
                        {
                            if (otherEntity != entity && otherEntity.Type == EntityType.MLine)
                            {
                                MLine otherMLine = (MLine)otherEntity;

                                if (mline.Vertexes.Count == otherMLine.Vertexes.Count)
                                {
                                    bool b = true;
                                    for (int i = 0; i < mline.Vertexes.Count; i++)
                                    {
                                        if (Vector2.Round(mline.Vertexes[i].Location, precision) != Vector2.Round(otherMLine.Vertexes[i].Location, precision))
                                        {
                                            b = false;
                                            break;
                                        }
                                    }
                                    if (b && !coincidentEntities.Contains(otherMLine) && mline.Handle != otherMLine.Handle)
                                    {
                                        coincidentEntities.Add(mline);
                                    }
                                }
                            }
                        }
                        break;
                    // Images match on insertion position and on the name of their image
                    // definition.
                    case EntityType.Image:
                        Image image = (Image)entity;
                        foreach (var otherEntity in Entities)
                        {
                            if (otherEntity != entity && otherEntity.Type == EntityType.Image)
                            {
                                Image otherImage = (Image)otherEntity;

                                if (image.Position == otherImage.Position && image.Definition.Name == otherImage.Definition.Name &&
                                    !coincidentEntities.Contains(otherImage) && image.Handle != otherImage.Handle)
                                {
                                    coincidentEntities.Add(image);
                                }
                            }
                        }
                        break;
                    case EntityType.Hatch:
                        Hatch hatch = (Hatch)entity;
                        // The candidate hatch's extents are computed once, before the inner loop,
                        // and reused for every partner.
                        EntitiesExtensions(new List<EntityObject> { hatch }, out Vector3 min, out Vector3 max);
                        foreach (var otherEntity in Entities)
                        {
                            if (otherEntity != entity && otherEntity.Type == EntityType.Hatch)
                            {
                                Hatch otherHatch = (Hatch)otherEntity;

                                // Boundary path counts must agree first, and the partner's extents
                                // are computed only when the edge counts agree as well.
                                if (hatch.BoundaryPaths.Count == otherHatch.BoundaryPaths.Count)
                                {
                                    // b stays false when either hatch has no boundary paths. That
                                    // check also keeps index 0 from being read on an empty list.
                                    bool b = false;
                                    // Hatches with as many edges in their first path are copies
                                    // when they also cover the same extents.
                                    if (hatch.BoundaryPaths.Count > 0 && otherHatch.BoundaryPaths.Count > 0 && hatch.BoundaryPaths[0].Edges.Count == otherHatch.BoundaryPaths[0].Edges.Count)
                                    {
                                        EntitiesExtensions(new List<EntityObject> { otherHatch }, out Vector3 otherMin, out Vector3 otherMax);
                                        // Extents are compared corner to corner, minimum to
                                        // minimum and maximum to maximum, with the vector equality
                                        // operator.
                                        b = min == otherMin && max == otherMax;
                                    }
                                    if (b && !coincidentEntities.Contains(otherHatch) && hatch.Handle != otherHatch.Handle)
                                    {
                                        coincidentEntities.Add(hatch);
                                    }
                                }
                            }
                        }
                        break;
                    // Solids must list all four corners in the same order. The same quad with its
                    // corners rotated or reversed is not a match.
                    case EntityType.Solid:
                        Solid solid = (Solid)entity;
                        foreach (var otherEntity in Entities)
                        {
                            if (otherEntity != entity && otherEntity.Type == EntityType.Solid)
                            {
                                Solid otherSolid = (Solid)otherEntity;

                                if (solid.FirstVertex == otherSolid.FirstVertex && solid.SecondVertex == otherSolid.SecondVertex &&
                                    solid.ThirdVertex == otherSolid.ThirdVertex && solid.FourthVertex == otherSolid.FourthVertex
                                    && !coincidentEntities.Contains(otherSolid) && solid.Handle != otherSolid.Handle)
                                {
                                    coincidentEntities.Add(solid);
                                }
                            }
                        }
                        break;
                }
            }
            // Puts the shared Epsilon back to 1e-06 once every entity has been scanned.
            Epsilon = 1e-06;
            // HashSet enumeration order is not guaranteed, so the returned list need not follow
            // the input order.
            return coincidentEntities.ToList();
        }
        /// <summary>
        /// Counts how many times each vertex occurs in points, using the dictionary's default
        /// equality for LwPolylineVertex. What counts as the same vertex therefore depends on that
        /// type's Equals and GetHashCode. For two identical three-vertex lists joined together,
        /// each of the three keys ends with a count of 2.
        /// </summary>
        private static Dictionary<LwPolylineVertex, int> CountVertexesMultiplicity(List<LwPolylineVertex> points)
        {
            Dictionary<LwPolylineVertex, int> pointCounts = new Dictionary<LwPolylineVertex, int>();

            foreach (var point in points)
            {
                if (pointCounts.ContainsKey(point))
                {
                    pointCounts[point]++;
                }
                else
                {
                    pointCounts[point] = 1;
                }
            }

            return pointCounts;
        }
        /// <summary>
        /// Converts vertices to 2D positions rounded to precision, keeping their order. Bulges are
        /// dropped, so the result describes positions only.
        /// </summary>
        private static List<Vector2> ConvertLwPolylineVertexListToVector2List(List<LwPolylineVertex> vertices, int precision)
        {
            List<Vector2> points = new List<Vector2>(vertices.Count);

            foreach (var vertex in vertices)
            {
                points.Add(Vector2.Round(vertex.Position, precision));
            }

            return points;
        }
        /// <summary>
        /// Same conversion for Polyline vertices, whose 3D positions are flattened with ToVector2
        /// before rounding, so Z is discarded.
        /// </summary>
        private static List<Vector2> ConvertPolylineVertexListToVector2List(List<PolylineVertex> vertices, int precision)
        {
            List<Vector2> points = new List<Vector2>(vertices.Count);

            foreach (var vertex in vertices)
            {
                points.Add(Vector2.Round(vertex.Position.ToVector2(), precision));
            }

            return points;
        }

        /// <summary>
        /// Tests whether two point lists hold the same points the same number of times, regardless
        /// of order. Example: [(1,0),(0,0),(1,0)] and [(1,0),(1,0),(0,0)] both sort to
        /// [(0,0),(1,0),(1,0)] and return true. By contrast, [(0,0),(1,0)] against [(0,0),(0,0)]
        /// fails at index 1.
        /// </summary>
        private static bool ArePointGroupsEqual(List<Vector2> group1, List<Vector2> group2)
        {
            // Lists of different sizes can never hold the same points. This check also stops the
            // loop below from indexing past the end of group2.
            if (group1.Count != group2.Count)
            {
                return false;
            }

            // Sorting by X and then Y brings both lists into one canonical order, so equal groups
            // line up position by position.
            var sortedGroup1 = group1.OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            var sortedGroup2 = group2.OrderBy(p => p.X).ThenBy(p => p.Y).ToList();

            for (int i = 0; i < sortedGroup1.Count; i++)
            {
                // Equals is used here; the callers pass points that are already rounded, so
                // matching coordinates compare equal.
                if (!sortedGroup1[i].Equals(sortedGroup2[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
