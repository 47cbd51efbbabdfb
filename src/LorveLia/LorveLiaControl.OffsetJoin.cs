/*
 * Creates offset copies of drawing entities and joins pairs of entities on this user control.
 * Offset switches on the entity type. Arcs and circles get a new radius, ellipses get scaled axes,
 * and lines, xlines and rays are shifted by a perpendicular vector. Polylines go through a staged
 * rebuild: drop duplicate vertices, pick a side, offset each vertex, turn each segment into a
 * helper line or circle, intersect neighbouring helpers, then recompute bulges. Splines become
 * polylines and reuse that path. Join sets the geometric tolerance, raises the before-change event
 * under a shared global flag, tries type-specific joining in a fixed order and marks the document
 * modified when a join happens.
 */
#region + Using + 
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;

using LorveLia.Entities;
using LorveLia.Tables;
using LorveLia.Objects;
using LorveLia.Blocks;
#endregion

namespace LorveLia
{
    #region + My usercontrol  + +

    public partial class LorveLiaControl: System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Builds one offset copy of Entity at distance Offset, using Position to choose the side,
        /// and returns the entity created by the matching Add helper. The result stays null for any
        /// type the switch does not handle. In the polyline path it is also null when two
        /// neighbouring helper segments fail to intersect, and no entity is added in that case.
        /// </summary>
        public EntityObject Offset(EntityObject Entity, double Offset, Vector2 Position)
        {
            EntityObject entityOffset = null;
            double offset;
            double angle;
            double X;
            double Y;
            Vector3 offsetPoint;
            // Starts empty and is only filled in the ellipse case, where it becomes the sampled
            // outline used for the inside test.
            Vector2[] polygon = new Vector2[0];
            double majAxis;
            double minAxis;

            // Entities
            switch (Entity.Type)
            {
                // The radius shrinks when Position is no farther from the centre than the radius,
                // or when IsLeft returns true for the chord from start point to end point;
                // otherwise it grows. For example, with radius 10, Offset 2 and a click 5 units
                // from the centre, the new radius is 8. A click 15 units away with IsLeft false
                // gives 12.
                case EntityType.Arc:
                    LorveLia.Entities.Arc arc = (LorveLia.Entities.Arc)Entity.Clone();

                    // Offset Radius
                    if (Vector3.Distance(arc.Center, Position.ToVector3()) <= arc.Radius)
                    {
                        offset = arc.Radius - Offset;
                    }
                    else if (IsLeft(arc.StartPoint.ToVector2(), arc.EndPoint.ToVector2(), Position))
                    {
                        // A click outside the arc's circle can still shrink the radius when it
                        // falls on the side of the chord that IsLeft reports.
                        offset = arc.Radius - Offset;
                    }
                    else
                    {
                        offset = arc.Radius + Offset;
                    }

                    // Add a new entity
                    entityOffset = AddArc(arc.Center, offset, arc.StartAngle, arc.EndAngle, arc.Color.Index, arc.Layer.Name, arc.Linetype.Name);
                    break;

                // A point exactly on the circle counts as inside. With radius 10 and Offset 3, an
                // inside click gives radius 7 and an outside click gives 13.
                case EntityType.Circle:
                    LorveLia.Entities.Circle circle = (LorveLia.Entities.Circle)Entity.Clone();

                    // Offset radius
                    if (Vector3.Distance(circle.Center, Position.ToVector3()) <= circle.Radius)
                    {
                        offset = circle.Radius - Offset;
                    }
                    else 
                    {
                        offset = circle.Radius + Offset;
                    }

                    // Add a new entity
                    entityOffset = AddCircle(circle.Center, offset, circle.Color.Index, circle.Layer.Name, circle.Linetype.Name);
                    break;

                // The ellipse is sampled through ToPolyline(10) so that MathHelper.PointInPolygon
                // can decide whether Position is inside. Centre, rotation and the start and end
                // angles are reused unchanged.
                case EntityType.Ellipse:
                    LorveLia.Entities.Ellipse ellipse = (LorveLia.Entities.Ellipse)Entity.Clone();

                    // Get points poligon
                    List<LorveLia.Entities.LwPolylineVertex> vrt = ellipse.ToPolyline(10).Vertexes;
                    // PointInPolygon takes a Vector2 array, so each sampled vertex position is
                    // copied into one.
                    polygon = new Vector2[vrt.Count];
                    for (int i = 0; i < vrt.Count; i++)
                    {
                        polygon[i] = new Vector2(vrt[i].Position.X, vrt[i].Position.Y);
                    }

                    majAxis = ellipse.MajorAxis;
                    minAxis = ellipse.MinorAxis;

                    // Offset Elipse
                    if (MathHelper.PointInPolygon(polygon, Position))
                    { 
                        // Both axes change by twice Offset. For example, axes 20 and 10 with
                        // Offset 1 and an inside click become 18 and 8; an outside click gives 22
                        // and 12.
                        majAxis = majAxis - Offset*2;
                        minAxis = minAxis - Offset*2;
                    }
                    else
                    {
                        majAxis = majAxis + Offset*2;
                        minAxis = minAxis + Offset*2;
                    }

                    // Add a new entity
                    entityOffset = AddEllipse(ellipse.Center, majAxis, minAxis, ellipse.Rotation, ellipse.StartAngle, ellipse.EndAngle, ellipse.Color.Index, ellipse.Layer.Name, ellipse.Linetype.Name);
                    break;

                case EntityType.Line:
                    LorveLia.Entities.Line line1 = (LorveLia.Entities.Line)Entity.Clone();

                    // The angle from start to end is rotated by plus or minus a quarter turn below
                    // to get a vector perpendicular to the line.
                    angle = Vector2.Angle(line1.StartPoint.ToVector2(), line1.EndPoint.ToVector2());

                    // Offset point to left or right
                    if (IsLeft(line1.StartPoint.ToVector2(), line1.EndPoint.ToVector2(), Position))
                    {
                        // For a horizontal line (angle 0) with Offset 5, the left branch gives (0,
                        // 5) and the other branch gives (0, -5).
                        X = Offset * Math.Cos(angle + (Math.PI / 2));
                        Y = Offset * Math.Sin(angle + (Math.PI / 2));
                    }
                    else
                    {
                        X = Offset * Math.Cos(angle - (Math.PI / 2));
                        Y = Offset * Math.Sin(angle - (Math.PI / 2));
                    }

                    // Both endpoints get the same shift and its Z is 0, so the copy keeps the
                    // length, direction and Z values of the original.
                    offsetPoint = new Vector3(X, Y, 0);

                    // New offset entity
                    entityOffset = AddLine(line1.StartPoint + offsetPoint, line1.EndPoint + offsetPoint, line1.Color.Index, line1.Layer.Name, line1.Linetype.Name);
                    break;

                case EntityType.XLine:
                    LorveLia.Entities.XLine xline = (LorveLia.Entities.XLine)Entity.Clone();

                    // The angle comes from Vector3.AngleBetween of the origin and the point one
                    // direction step beyond it, and feeds the same quarter-turn perpendicular used
                    // for lines.
                    angle = Vector3.AngleBetween(xline.Origin, xline.Origin + xline.Direction);

                    // Offset point to left or right
                    if (IsLeft(xline.Origin.ToVector2(), (xline.Origin + xline.Direction).ToVector2(), Position))
                    {
                        X = Offset * Math.Cos(angle + (Math.PI / 2));
                        Y = Offset * Math.Sin(angle + (Math.PI / 2));
                    }
                    else
                    {
                        X = Offset * Math.Cos(angle - (Math.PI / 2));
                        Y = Offset * Math.Sin(angle - (Math.PI / 2));
                    }
                    offsetPoint = new Vector3(X, Y, 0);
                    // Only the origin moves; the direction is passed through unchanged.
                    entityOffset = AddXLine(xline.Origin + offsetPoint, xline.Direction, xline.Color.Index, xline.Layer.Name, xline.Linetype.Name);
                    break;

                case EntityType.Ray:
                    LorveLia.Entities.Ray ray = (LorveLia.Entities.Ray)Entity.Clone();

                    // Handled the same way as the xline case: the angle is built from the origin
                    // and origin plus direction, and the side comes from IsLeft.
                    angle = Vector3.AngleBetween(ray.Origin, ray.Origin + ray.Direction);

                    // Offset point to left or right
                    if (IsLeft(ray.Origin.ToVector2(), (ray.Origin + ray.Direction).ToVector2(), Position))
                    {
                        X = Offset * Math.Cos(angle + (Math.PI / 2));
                        Y = Offset * Math.Sin(angle + (Math.PI / 2));
                    }
                    else
                    {
                        X = Offset * Math.Cos(angle - (Math.PI / 2));
                        Y = Offset * Math.Sin(angle - (Math.PI / 2));
                    }
                    offsetPoint = new Vector3(X, Y, 0);
                    // The shifted origin is paired with the original direction, so the new ray
                    // stays parallel to the old one.
                    entityOffset = AddRay(ray.Origin + offsetPoint, ray.Direction, ray.Color.Index, ray.Layer.Name, ray.Linetype.Name);
                    break;

                // Both polyline kinds are processed as a lightweight polyline so that the rest of
                // the case only has to deal with one vertex type.
                case EntityType.LightWeightPolyline:
                case EntityType.Polyline:
                    // Get offset polylines and line, arc interval
                    LorveLia.Entities.LwPolyline lpolyline = new LorveLia.Entities.LwPolyline();

                    if (Entity.Type == EntityType.LightWeightPolyline)
                    {
                        // A lightweight polyline is cloned directly, replacing the empty
                        // placeholder created above.
                        lpolyline = (LorveLia.Entities.LwPolyline)Entity.Clone();
                    }
                    if (Entity.Type == EntityType.Polyline)
                    {
                        // From polyline to lwpolyline.
                        Entities.Polyline p = (LorveLia.Entities.Polyline)Entity.Clone();
                        List<LwPolylineVertex> vs = new List<LwPolylineVertex>();
                        foreach (PolylineVertex v in p.Vertexes)
                        {
                            LwPolylineVertex vv = new LwPolylineVertex();
                            vv.Bulge = v.Bulge;
                            vv.Position = v.Position.ToVector2();
                            vs.Add(vv);
                        }
                        lpolyline.Vertexes = vs;
                        lpolyline.IsClosed = p.IsClosed;
                        lpolyline.StartWidth = p.StartWidth;
                        lpolyline.EndWidth = p.EndWidth;
                        lpolyline.Color = p.Color;
                        lpolyline.Layer = p.Layer;
                        lpolyline.Linetype = p.Linetype;
                    }

                    // Remove duplicate nodes
                    List<LwPolylineVertex> listVertDup = new List<LwPolylineVertex>();
                    for (int i = 0; i < lpolyline.Vertexes.Count() - 1; i++)
                    {
                        if (lpolyline.Vertexes[i].Position != lpolyline.Vertexes[i + 1].Position)
                        {
                            listVertDup.Add(lpolyline.Vertexes[i]);
                        }
                    }

                    // With no vertices, Count() - 1 is -1 and this index throws
                    // ArgumentOutOfRangeException.
                    if (lpolyline.Vertexes[lpolyline.Vertexes.Count() - 1].Position != lpolyline.Vertexes[0].Position)
                    {
                        listVertDup.Add(lpolyline.Vertexes[lpolyline.Vertexes.Count() - 1]);
                    }
                    // The vertex list is replaced only when at least one duplicate was removed.
                    if (listVertDup.Count() != lpolyline.Vertexes.Count())
                    {
                        lpolyline.Vertexes = listVertDup;
                    }

                    // Explode to Lines and Arcs
                    List<EntityObject> segments = lpolyline.Explode();

                    // List to offsetContour
                    List<LwPolylineVertex> lVertex = new List<LwPolylineVertex>();

                    // Create points list on lpolyline to use MathHelper.ClockwisePolygon
                    List<Vector2> listPointA = new List<Vector2>();

                    foreach (EntityObject entity in segments)
                    {
                        switch (entity.Type)
                        {
                            case EntityType.Arc:
                                LorveLia.Entities.Arc arcSegment = (LorveLia.Entities.Arc)entity;

                                // Offset arc
                                List<LwPolylineVertex> arcPoints = arcSegment.ToPolyline(9).Vertexes;

                                for (int i = 0; i < arcPoints.Count; i++)
                                {
                                    // Points already in the list are skipped, so a vertex shared
                                    // by two segments appears only once.
                                    if (!listPointA.Contains(arcPoints[i].ToVector2()))
                                    {
                                        listPointA.Add(arcPoints[i].ToVector2());
                                    }
                                }
                                break;

                            case EntityType.Line:
                                LorveLia.Entities.Line line = (LorveLia.Entities.Line)entity;

                                if (!listPointA.Contains(line.StartPoint.ToVector2()))
                                {
                                    listPointA.Add(line.StartPoint.ToVector2());
                                }

                                if (!listPointA.Contains(line.EndPoint.ToVector2()))
                                {
                                    listPointA.Add(line.EndPoint.ToVector2());
                                }

                                break;
                        }
                    }

                    // Together, the winding and whether Position lies outside the sampled outline
                    // decide which normal direction every vertex and arc radius uses below.
                    bool clockwise = MathHelper.ClockwisePolygon(listPointA.ToArray());
                    bool isPointOutside = !MathHelper.PointInPolygon(listPointA.ToArray(), Position);

                    // Node counter
                    int pointPrevN = 0;
                    int pointCurrN = 0;
                    int pointNextN = 0;
                    int nodeCounter = 0;

                    // Polyline

                    // Find nodes offset
                    for (int i = 0; i < lpolyline.Vertexes.Count; i++)
                    {
                        // First
                        if (i == 0)
                        {
                            // A closed polyline wraps to its last vertex as the predecessor of
                            // vertex 0; an open one uses vertex 0 itself, so the previous segment
                            // has zero length.
                            if (lpolyline.IsClosed)
                            {
                                pointPrevN = lpolyline.Vertexes.Count - 1;
                            }
                            else
                            {
                                pointPrevN = 0;
                            }
                            pointCurrN = i;
                            pointNextN = i + 1;
                        }

                        // Middle
                        if (i > 0 && i < lpolyline.Vertexes.Count - 1)
                        {
                            pointPrevN = i - 1;
                            pointCurrN = i;
                            pointNextN = i + 1;
                        }

                        // Last
                        if (i == lpolyline.Vertexes.Count - 1)
                        {
                            pointPrevN = i - 1;
                            pointCurrN = i;
                            if (lpolyline.IsClosed)
                            {
                                pointNextN = 0;
                            }
                            else
                            {
                                pointNextN = lpolyline.Vertexes.Count - 1;
                            }
                        }

                        // Calculate offset point
                        Vector2 normalPrev;
                        Vector2 normalNext;
                        normalPrev = new Vector2();
                        normalNext = new Vector2();

                        // The directions of the segments entering and leaving the current vertex;
                        // each one is turned a quarter turn below to get that segment's offset
                        // vector.
                        double angleFIN1 = Vector2.Angle(lpolyline.Vertexes[pointPrevN].Position, lpolyline.Vertexes[pointCurrN].Position);
                        double angleFIN2 = Vector2.Angle(lpolyline.Vertexes[pointCurrN].Position, lpolyline.Vertexes[pointNextN].Position);

                        // The plus-quarter-turn normal is used for a clockwise outline with
                        // Position outside, or a counterclockwise outline with Position inside.
                        // Every other combination uses the minus-quarter-turn normal.
                        if (((clockwise == true) && (isPointOutside == true)) || ((clockwise == false) && (isPointOutside == false)))
                        {
                            // -------------------------------------------------------
                            normalPrev.X = Offset * Math.Cos(angleFIN1 + Math.PI / 2);
                            normalPrev.Y = Offset * Math.Sin(angleFIN1 + Math.PI / 2);

                            normalNext.X = Offset * Math.Cos(angleFIN2 + Math.PI / 2);
                            normalNext.Y = Offset * Math.Sin(angleFIN2 + Math.PI / 2);
                            // -------------------------------------------------------
                        }
                        else
                        {
                            // -------------------------------------------------------
                            normalPrev.X = Offset * Math.Cos(angleFIN1 - Math.PI / 2);
                            normalPrev.Y = Offset * Math.Sin(angleFIN1 - Math.PI / 2);

                            normalNext.X = Offset * Math.Cos(angleFIN2 - Math.PI / 2);
                            normalNext.Y = Offset * Math.Sin(angleFIN2 - Math.PI / 2);
                            // -------------------------------------------------------
                        }

                        // Each neighbouring segment is shifted by its own normal, and the offset
                        // vertex is where the two shifted lines cross. For example, for the corner
                        // (0,0)-(10,0)-(10,10) with Offset 1 and the plus branch, the normals are
                        // (0,1) and (-1,0). The shifted lines y=1 and x=9 then meet at (9,1).
                        Vector2 ss1a = lpolyline.Vertexes[pointPrevN].Position + normalPrev;
                        Vector2 ss1b = lpolyline.Vertexes[pointCurrN].Position + normalPrev;

                        Vector2 ss2a = lpolyline.Vertexes[pointCurrN].Position + normalNext;
                        Vector2 ss2b = lpolyline.Vertexes[pointNextN].Position + normalNext;
                        Vector2 normL1 = ss1b - ss1a;
                        Vector2 normL2 = ss2b - ss2a;
                        Vector2 intersect_point = MathHelper.FindIntersection(ss1a, normL1, ss2a, normL2);
                        nodeCounter++;

                        // When FindIntersection yields NaN in X, vertex 0 falls back to the start
                        // of the shifted next segment and every other vertex to the end of the
                        // shifted previous segment.
                        if (double.IsNaN(intersect_point.X))
                        {
                            if (i == 0)
                            {
                                intersect_point = ss2a;
                            }
                            else
                            {
                                intersect_point = ss1b;
                            }
                        }
                        lVertex.Add(new LwPolylineVertex(intersect_point));
                    }

                    // Offset segments as lines and circles
                    List<LwPolylineVertex> listVertexOffsetEntity = new List<LwPolylineVertex>();
                    List<EntityObject> listEntityOffset = new List<EntityObject>();

                    // Builds one helper entity per segment from the offset vertices, wrapping the
                    // last vertex back to vertex 0. This means a closing segment is produced even
                    // for an open polyline. Because lVertex has one entry per original vertex, the
                    // same index addresses both lists.
                    for (int i = 0; i < lVertex.Count; i++)
                    {
                        pointPrevN = i;
                        pointCurrN = i + 1;
                        if (pointCurrN == lpolyline.Vertexes.Count)
                        {
                            pointPrevN = lpolyline.Vertexes.Count - 1;
                            pointCurrN = 0;
                        }

                        // if Bugle = 0 add new line
                        double bugl = Math.Round(lpolyline.Vertexes[pointPrevN].Bulge, 6); // Round with 7 decimals, make problem on draw

                        if (bugl == 0)
                        {
                            lVertex[pointPrevN].Bulge = 0;
                            listVertexOffsetEntity.Add(lVertex[pointPrevN]);

                            // Create line
                            double angleLine = Vector2.Angle(lVertex[pointPrevN].Position, lVertex[pointCurrN].Position);
                            // The helper line is extended by a quarter of its length at both ends
                            // so that neighbouring helpers still cross after the corners move. For
                            // example, offset vertices (0,0) and (8,0) give a line from (-2,0) to
                            // (10,0).
                            double dist = Vector2.Distance(lVertex[pointPrevN].Position, lVertex[pointCurrN].Position) / 4;

                            // Extend the line on both sides
                            double x1 = lVertex[pointPrevN].Position.X - Math.Cos(angleLine) * dist;
                            double y1 = lVertex[pointPrevN].Position.Y - Math.Sin(angleLine) * dist;
                            double x2 = lVertex[pointCurrN].Position.X + Math.Cos(angleLine) * dist;
                            double y2 = lVertex[pointCurrN].Position.Y + Math.Sin(angleLine) * dist;

                            LorveLia.Entities.Line lineCenter = new LorveLia.Entities.Line(new Vector2(x1, y1), new Vector2(x2, y2));
                            listEntityOffset.Add(lineCenter);
                        }
                        else
                        {
                            // if Bulge != 0 add circle
                            Vector2 centerBulge;
                            double r = 0;
                            double a1 = 0;
                            double a2 = 0;
                            // The arc centre and radius come from the original, un-offset vertices
                            // and bulge, so the offset arc stays concentric with the original.
                            MathHelper.BulgeParam(lpolyline.Vertexes[pointPrevN].Position, lpolyline.Vertexes[pointCurrN].Position, bugl, out centerBulge, out r, out a1, out a2);

                            // Get signal operator
                            double bi = Math.Sign(bugl);

                            // Invert sign
                            if (clockwise == isPointOutside)
                            {
                                bi = -bi;
                            }

                            // Offset radius
                            double RadiusCompensated = r + (bi * Offset);

                            LorveLia.Entities.Circle circleBugle = new LorveLia.Entities.Circle() { Center = centerBulge.ToVector3(), Radius = RadiusCompensated };
                            listEntityOffset.Add(circleBugle);
                        }
                    }

                    // Find intersections
                    List<LwPolylineVertex> lIntersect = new List<LwPolylineVertex>();
                    // Intersects each helper with the next one, wrapping the last helper back to
                    // the first, to find the vertices of the offset outline. The bulge stored with
                    // each point is a marker: 1e6 means the segment that follows it is an arc, and
                    // 0 means it is straight.
                    for (int i = 0; i < listEntityOffset.Count; i++)
                    {
                        pointPrevN = i;
                        pointCurrN = i + 1;

                        if (pointCurrN == listEntityOffset.Count)
                        {
                            pointPrevN = listEntityOffset.Count - 1;
                            pointCurrN = 0;
                        }

                        Vector2 interL = Vector2.NaN;

                        // Two lines that give no intersection, for example parallel neighbours,
                        // simply add no vertex, so the offset outline has one fewer vertex than
                        // the original.
                        if ((listEntityOffset[pointPrevN].Type == EntityType.Line) && (listEntityOffset[pointCurrN].Type == EntityType.Line))
                        {
                            interL = _FindLineLineIntersection((LorveLia.Entities.Line)listEntityOffset[pointPrevN],
                                                               (LorveLia.Entities.Line)listEntityOffset[pointCurrN], true);

                            if (!double.IsNaN(interL.X))
                            {
                                lIntersect.Add(new LwPolylineVertex(interL, 0));
                            }
                        }

                        // A line followed by a circle gets the arc marker because the segment
                        // after this point is the circle's arc.
                        if ((listEntityOffset[pointPrevN].Type == EntityType.Line) && (listEntityOffset[pointCurrN].Type == EntityType.Circle))
                        {
                            Vector2 p1 = Vector2.NaN;
                            Vector2 p2 = Vector2.NaN;
                            int count = MathHelper.FindLineCircleIntersections((LorveLia.Entities.Line)listEntityOffset[pointPrevN], (LorveLia.Entities.Circle)listEntityOffset[pointCurrN],
                                                                               out p1, out p2);
                            // A line that misses the circle aborts the whole offset, and the
                            // method returns null without adding an entity.
                            if (count == 0)
                            {
                                return null;
                            }
                            if (count == 1)
                            {
                                if (!double.IsNaN(p1.X))
                                {
                                    lIntersect.Add(new LwPolylineVertex(p1, 1e6)); // Create bulge to ponits on Arcs.
                                }
                                else if (!double.IsNaN(p2.X))
                                {
                                    lIntersect.Add(new LwPolylineVertex(p2, 1e6)); // Create bulge to ponits on Arcs.
                                }
                            }
                            // Of two crossings, the one nearer the original vertex at this
                            // junction is kept. For example, crossings 0.5 and 7 units from that
                            // vertex keep the first.
                            if (count == 2)
                            {
                                interL = p1;
                                if (Vector2.Distance(p2, lpolyline.Vertexes[pointCurrN].Position) < Vector2.Distance(p1, lpolyline.Vertexes[pointCurrN].Position))
                                {
                                    interL = p2;
                                }
                                lIntersect.Add(new LwPolylineVertex(interL, 1e6)); // Create bulge to ponits on Arcs.
                            }
                        }

                        // A circle followed by a line gets bulge 0 because the segment after this
                        // point is straight.
                        if ((listEntityOffset[pointPrevN].Type == EntityType.Circle) && (listEntityOffset[pointCurrN].Type == EntityType.Line))
                        {
                            Vector2 p1 = Vector2.NaN;
                            Vector2 p2 = Vector2.NaN;
                            int count = MathHelper.FindLineCircleIntersections((LorveLia.Entities.Line)listEntityOffset[pointCurrN],
                                                                               (LorveLia.Entities.Circle)listEntityOffset[pointPrevN], out p1, out p2);
                            if (count == 0)
                            {
                                return null;
                            }
                            if (count == 1)
                            {
                                if (!double.IsNaN(p1.X))
                                {
                                    lIntersect.Add(new LwPolylineVertex(p1, 0));
                                }
                                else if (!double.IsNaN(p2.X))
                                {
                                    lIntersect.Add(new LwPolylineVertex(p2, 0));
                                }
                            }
                            if (count == 2)
                            {
                                interL = p1;
                                if (Vector2.Distance(p2, lpolyline.Vertexes[pointCurrN].Position) < Vector2.Distance(p1, lpolyline.Vertexes[pointCurrN].Position))
                                {
                                    interL = p2;
                                }
                                lIntersect.Add(new LwPolylineVertex(interL, 0));
                            }
                        }

                        // Circle-to-circle junctions follow the same rules: no crossing aborts the
                        // offset, and the crossing nearer the original vertex is kept, marked as
                        // the start of an arc.
                        if ((listEntityOffset[pointPrevN].Type == EntityType.Circle) && (listEntityOffset[pointCurrN].Type == EntityType.Circle))
                        {
                            Vector2 p1 = Vector2.NaN;
                            Vector2 p2 = Vector2.NaN;
                            int count = MathHelper.FindCircleCircleIntersections((LorveLia.Entities.Circle)listEntityOffset[pointPrevN],
                                                                                 (LorveLia.Entities.Circle)listEntityOffset[pointCurrN], out p1, out p2);
                            if (count == 0)
                            {
                                 return null;
                            }
                            if (count == 1)
                            {
                                if (!double.IsNaN(p1.X))
                                {
                                    lIntersect.Add(new LwPolylineVertex(p1, 1e6)); // Create bulge to ponits on Arcs.
                                }
                                else if (!double.IsNaN(p2.X))
                                {
                                    lIntersect.Add(new LwPolylineVertex(p2, 1e6)); // Create bulge to ponits on Arcs.
                                }
                            }
                            if (count == 2)
                            {
                                interL = p1;
                                if (Vector2.Distance(p2,lpolyline.Vertexes[pointCurrN].Position) < Vector2.Distance(p1, lpolyline.Vertexes[pointCurrN].Position))
                                {
                                    interL = p2;
                                }
                                lIntersect.Add(new LwPolylineVertex(interL, 1e6)); // Create bulge to ponits on Arcs.
                            }
                        }
                    }

                    // LWpolyline
                    for (int k = 0; k < lIntersect.Count; k++)
                    {
                        pointPrevN = k;
                        pointCurrN = k + 1;
                        pointNextN = k + 2;

                        if (pointCurrN == lIntersect.Count)
                        {
                            pointPrevN = lIntersect.Count - 1;
                            pointCurrN = 0;
                            pointNextN = 1;
                        }

                        if (pointNextN == lIntersect.Count)
                        {
                            pointNextN = 0;
                        }

                        if (lIntersect[pointPrevN].Bulge == 1e6)
                        {
                            // Get center of bulge to calcule new bugle
                            Vector2 pA = lIntersect[pointPrevN].Position;
                            Vector2 pB = lIntersect[pointCurrN].Position;

                            // Get Center Arc
                            Vector2 center;
                            double r = 0;
                            double a1 = 0;
                            double a2 = 0;
                            // Intersection k lies near original vertex k+1, so the arc that starts
                            // at point k is rebuilt from the original segment that starts at
                            // vertex k+1.
                            MathHelper.BulgeParam(lpolyline.Vertexes[pointCurrN].Position, lpolyline.Vertexes[pointNextN].Position, lpolyline.Vertexes[pointCurrN].Bulge,
                                                                                                                                         out center, out r, out a1, out a2);

                            double angA = Vector2.Angle(center, pA) * (180 / Math.PI);
                            double angB = Vector2.Angle(center, pB) * (180 / Math.PI);

                            // The angle between the two points, seen from the arc centre, is
                            // folded into the range -180 to 180 degrees; for example, 200 becomes
                            // 160 and -200 becomes 160.
                            double a = angA - angB;
                            if (a < -180)
                            {
                                a = a + 360;
                            }
                            if (a > 180)
                            {
                                a = 360 - a;
                            }

                            double e = Math.Abs(a) * (Math.PI / 180);
                            int v = Math.Sign(lpolyline.Vertexes[pointCurrN].Bulge);
                            // The bulge is the tangent of a quarter of the included angle,
                            // carrying the sign of the original bulge. For example, 90 degrees
                            // gives tan(pi/8), about 0.414.
                            lIntersect[pointPrevN].Bulge = Math.Tan(e / 4) * v; // For guarantee new arc. 
                        }
                    }

                    // Reorganiza lwPolyline
                    List<LwPolylineVertex> sortVer = new List<LwPolylineVertex>();
                    // Moves the last intersection to the front so that point k lines up with
                    // original vertex k again. For example, [P1,P2,P0] becomes [P0,P1,P2]. When no
                    // intersections were found, index -1 throws ArgumentOutOfRangeException.
                    sortVer.Add(lIntersect[lIntersect.Count - 1]);
                    for (int k = 0; k < lIntersect.Count - 1; k++)
                    {
                        sortVer.Add(lIntersect[k]);
                    }
                    lIntersect = sortVer;

                    // Modify width
                    double widthMed = (lpolyline.StartWidth + lpolyline.EndWidth) / 2;
                    entityOffset = AddLightWeightPolyline(lIntersect, lpolyline.IsClosed, widthMed, lpolyline.Color.Index,
                                                                                                        lpolyline.Layer.Name, lpolyline.Linetype.Name);
                    break;

                case EntityType.Spline:

                    LorveLia.Entities.Spline spline = (LorveLia.Entities.Spline)Entity.Clone();

                    // The spline is sampled with ToPolyline(100) and offset through the polyline
                    // case, so the result is a lightweight polyline, not a spline.
                    LorveLia.Entities.Polyline polylineSpline = spline.ToPolyline(100);
                    entityOffset = this.Offset(polylineSpline, Offset, Position);   // Offset for Polyline/LightWeightPolyline
                    break;
            }
            return entityOffset;
        }

        // Join entities
        public bool Join(EntityObject Entity1, EntityObject Entity2, Vector2 Position)
        {
            // Sets the shared tolerance from the drawing's linear-unit precision; for example,
            // LUprec 4 gives 1e-4. This happens before the null check, so it takes effect even
            // when the call returns false.
            MathHelper.Epsilon = Math.Pow(10, -DXF.DrawingVariables.LUprec);
            if ((Entity1 == null) || (Entity2 == null))
            {
                return false;
            }
            bool join = false;

            // The before-change event is raised only when the shared flag is clear. The flag then
            // stays set until a return, and every return from here on clears it.
            if (!Global.StopBeforeDrawingChangedEvent)
            {
                OnBeforeDrawingChanged();
            }
            Global.StopBeforeDrawingChangedEvent = true;

            // Two lines are joined only when each can be extended to the other. && short-circuits,
            // so the second Extend runs only if the first succeeded; otherwise control falls
            // through to the later checks.
            if ((Entity1.Type == EntityType.Line) && (Entity2.Type == EntityType.Line) && (Extend(Entity1, Entity2, Position, true) && (Extend(Entity2, Entity1, Position, true))))
            {
                Global.StopBeforeDrawingChangedEvent = false;
                return true;
            }
            if ((Entity1.Type == EntityType.Arc) && (Entity2.Type == EntityType.Arc) && (JoinArcs((Arc)Entity1, (Arc)Entity2, Position)))
            {
                Global.StopBeforeDrawingChangedEvent = false;
                return true;
            }
            // Only the line-first order is tried here; an ellipse passed as Entity1 with a line as
            // Entity2 does not match and falls through.
            if ((Entity1.Type == EntityType.Line) && (Entity2.Type == EntityType.Ellipse) && (Extend(Entity1, Entity2, Position, true) && (Extend(Entity2, Entity1, Position, true))))
            {
                Global.StopBeforeDrawingChangedEvent = false;
                return true;
            }
            // Reached only when the earlier JoinArcs call returned false. After a second JoinArcs
            // attempt, the second arc is extended toward the first.
            if ((Entity1.Type == EntityType.Arc) && (Entity2.Type == EntityType.Arc))
            {
                if (JoinArcs((Arc)Entity1, (Arc)Entity2, Position))
                {
                    Global.StopBeforeDrawingChangedEvent = false;
                    return true;
                }

                if (Extend(Entity2, Entity1, Position, true))
                {
                    Global.StopBeforeDrawingChangedEvent = false;
                    return true;
                }
            }
            // Two ellipses are never joined.
            if ((Entity1.Type == EntityType.Ellipse) && (Entity2.Type == EntityType.Ellipse))
            {
                Global.StopBeforeDrawingChangedEvent = false;
                return false;
            }

            // Still false at this point, so the remaining checks run for every pair not handled
            // above.
            if (!join)
            {
                if ((Entity1.Type == EntityType.Arc) && (Entity2.Type == EntityType.Line))
                {
                    Vector3 sp1 = new Vector3();
                    Vector3 ep1 = new Vector3();
                    Vector3 sp2 = new Vector3();
                    Vector3 ep2 = new Vector3();

                    Vector3 s = new Vector3();
                    Vector3 e = new Vector3();

                    sp1 = ((Arc)Entity1).StartPoint;
                    ep1 = ((Arc)Entity1).EndPoint;
                    sp2 = ((Line)Entity2).StartPoint;
                    ep2 = ((Line)Entity2).EndPoint;

                    bool b1 = false;
                    bool b2 = false;

                    // Starting at 1e20 means the first endpoint pair is always taken. Later pairs
                    // replace it only when strictly closer, so on ties the earlier pair wins.
                    double dist = 1e20;

                    if (Vector3.Distance(sp1, sp2) < dist)
                    {
                        dist = Vector3.Distance(sp1, sp2);
                        s = sp1;
                        e = sp2;
                        // b1 records that the line's start point was chosen and b2 that its end
                        // point was; only one of them is true after the search.
                        b1 = true;
                        b2 = false;
                    }

                    if (Vector3.Distance(sp1, ep2) < dist)
                    {
                        dist = Vector3.Distance(sp1, ep2);
                        s = sp1;
                        e = ep2;
                        b2 = true;
                        b1 = false;
                    }

                    if (Vector3.Distance(ep1, sp2) < dist)
                    {
                        dist = Vector3.Distance(ep1, sp2);
                        s = ep1;
                        e = sp2;
                        b1 = true;
                        b2 = false;
                    }

                    if (Vector3.Distance(ep1, ep2) < dist)
                    {
                        dist = Vector3.Distance(ep1, ep2);
                        s = ep1;
                        e = ep2;
                        b2 = true;
                        b1 = false;
                    }
                    // When the nearest endpoints coincide after MathHelper.Round, the line's
                    // chosen end is moved onto the arc's endpoint. Otherwise a bridging line is
                    // added from the arc end to the line end, using the arc's colour, layer and
                    // linetype.
                    if (MathHelper.Round(dist) == 0)
                    {
                        if (b1)
                        {
                            ((Line)Entity2).StartPoint = s;
                            join = true;
                        }
                        if (b2)
                        {
                            ((Line)Entity2).EndPoint = s;
                            join = true;
                        }
                    } 
                    else
                    {
                        AddLine(s, e, Entity1.Color.Index, Entity1.Layer.Name, Entity1.Linetype.Name);
                        join = true;
                    }
                }

                // Mirror of the arc-and-line case with the line first: b1 again marks the line's
                // start point. On coincident ends the line is snapped to the arc endpoint;
                // otherwise a bridging line with the line's colour, layer and linetype is added.
                if ((Entity1.Type == EntityType.Line) && (Entity2.Type == EntityType.Arc))
                {
                    Vector3 sp1 = new Vector3();
                    Vector3 ep1 = new Vector3();
                    Vector3 sp2 = new Vector3();
                    Vector3 ep2 = new Vector3();
                    
                    Vector3 a1 = new Vector3();
                    Vector3 a2 = new Vector3();

                    sp1 = ((Line)Entity1).StartPoint;
                    ep1 = ((Line)Entity1).EndPoint;
                    sp2 = ((Arc)Entity2).StartPoint;
                    ep2 = ((Arc)Entity2).EndPoint;

                    bool b1 = false;
                    bool b2 = false;

                    double dist = 1e20;

                    if (Vector3.Distance(sp1, sp2) < dist)
                    {
                        dist = Vector3.Distance(sp1, sp2);
                        a1 = sp1;
                        a2 = sp2;
                        b1 = true;
                        b2 = false;
                    }

                    if (Vector3.Distance(sp1, ep2) < dist)
                    {
                        dist = Vector3.Distance(sp1, ep2);
                        a1 = sp1;
                        a2 = ep2;
                        b1 = true;
                        b2 = false;
                    }

                    if (Vector3.Distance(ep1, sp2) < dist)
                    {
                        dist = Vector3.Distance(ep1, sp2);
                        a1 = ep1;
                        a2 = sp2;
                        b2 = true;
                        b1 = false;
                    }

                    if (Vector3.Distance(ep1, ep2) < dist)
                    {
                        dist = Vector3.Distance(ep1, ep2);
                        a1 = ep1;
                        a2 = ep2;
                        b2 = true;
                        b1 = false;
                    }

                    if (MathHelper.Round(dist) == 0)
                    {
                        if (b1)
                        {
                            ((Line)Entity1).StartPoint = a2;
                            join = true;
                        }
                        if (b2)
                        {
                            ((Line)Entity1).EndPoint = a2;
                            join = true;
                        }
                    }
                    else
                    {
                        AddLine(a1, a2, Entity1.Color.Index, Entity1.Layer.Name, Entity1.Linetype.Name);
                        join = true;
                    }
                }

                // When both entities are polylines, both calls run and the second result decides
                // join. These type blocks are independent ifs, so a later block can overwrite an
                // earlier result, for example for a polyline-and-spline pair.
                if ((Entity1.Type == EntityType.Polyline) || (Entity2.Type == EntityType.Polyline))
                {
                    if (Entity1.Type == EntityType.Polyline)
                    {
                        join = JoinPolylineEntity((Polyline)Entity1, Entity2, Position);
                    }
                    if (Entity2.Type == EntityType.Polyline)
                    {
                        join = JoinPolylineEntity((Polyline)Entity2, Entity1, Position);
                    }
                }

                if ((Entity1.Type == EntityType.LightWeightPolyline) || (Entity2.Type == EntityType.LightWeightPolyline))
                {
                    if (Entity1.Type == EntityType.LightWeightPolyline)
                    {
                        join = JoinLwPolylineEntity((LwPolyline)Entity1, Entity2, Position);
                    }
                    if (Entity2.Type == EntityType.LightWeightPolyline)
                    {
                        join = JoinLwPolylineEntity((LwPolyline)Entity2, Entity1, Position);
                    }
                }
                if ((Entity1.Type == EntityType.Spline) || (Entity2.Type == EntityType.Spline))
                {
                    if (Entity1.Type == EntityType.Spline)
                    {
                        join = JoinSplineEntity((Spline)Entity1, Entity2, Position);
                    }
                    if (Entity2.Type == EntityType.Spline)
                    {
                        join = JoinSplineEntity((Spline)Entity2, Entity1, Position);
                    }
                }
            }
            // The early returns above skip this step, so Modified is set only by joins that reach
            // the end of the method.
            if (join)
            {
                m_DXFdoc.Modified = true;
            }
            Global.StopBeforeDrawingChangedEvent = false;
            return join;
        }

        #region + Public methods +
        // ---------------------------------------------------------------------------
        // ----------------------------- PUBLIC METHODS ------------------------------
        // ---------------------------------------------------------------------------

        public void SetLimits(Vector2 StartPoint, Vector2 EndPoint)
        {
            // Does nothing when no document is loaded. The two points are stored as given, without
            // reordering; for example, (10,10) and (0,0) are kept in that order.
            if (m_DXFdoc != null)
            {
                m_DXFdoc.DrawingVariables.LimMin = StartPoint;
                m_DXFdoc.DrawingVariables.LimMax = EndPoint;
                m_DXFdoc.Modified = true;
            }
        }

        public void About()
        {
            // ShowDialog opens the box modally, so About returns only after the user closes it.
            AboutBox boxAbout = new AboutBox();
            boxAbout.ShowDialog();
        }

        # endregion - Public methods
    }

    # endregion - My usercontrol  - 
}
