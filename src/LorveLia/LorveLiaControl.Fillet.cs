/*
 * Rounds the corner between drawing entities with a tangent arc of the given radius, choosing a
 * branch by entity type: a polyline of either kind on its own, a line with an arc in either order,
 * two circles, two arcs, or two lines. The two-entity branches share one pattern: find the corner,
 * shift each entity by Radius toward the other, and intersect the shifted copies to get the fillet
 * centre. They then find where a circle of Radius there touches each original, trim or extend the
 * originals to those points (except circles), and add the arc through AddArc. The polyline branch
 * explodes the polyline into the document, calls Fillet on each adjacent pair of segments, and
 * rebuilds one LwPolyline from everything added. Global.StopBeforeDrawingChangedEvent is shared
 * state: OnBeforeDrawingChanged is raised only while it is false, and each return after the flag
 * is set clears it again.
 */
using LorveLia.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        /*
         * 相交线倒角
         * 线与相切圆弧倒角
         * 相切圆弧倒角
         */
        public bool Fillet(EntityObject Entity1, EntityObject Entity2, double Radius)
        {
            // A null first entity returns false before the flag or the event is touched.
            if (Entity1 == null)
            {
                return false;
            }
            // The event is raised once for the outer call; nested calls from the polyline branch
            // find the flag already true and skip it.
            if (!Global.StopBeforeDrawingChangedEvent)
            {
                this.OnBeforeDrawingChanged();
            }
            // Set before any branch is chosen; each return below resets it to false, so any new
            // exit path must clear it too.
            Global.StopBeforeDrawingChangedEvent = true;
            //判断是否是polyline之类的
            if ((Entity1.Type == EntityType.LightWeightPolyline||Entity1.Type == EntityType.Polyline)&&Entity2==null)
            {
                AciColor polycolor = Entity1.Color;
                string polylayer = Entity1.Layer.Name;
                //添加线条前的索引
                int modelcountbefore = m_DXFdoc.Entities.Count - 1;
                // modelcountbefore, taken just above, is the index of the last document entity
                // before the segments are added; the entities after it are later gathered as the
                // segments and fillet arcs this branch produces.
                List<EntityObject> entities = new List<EntityObject>();
                bool polyisclosed = false;
                // Both polyline kinds are exploded into separate segment entities; IsClosed
                // decides whether the corner between the last and first segment is also filleted.
                if (Entity1.Type == EntityType.LightWeightPolyline)
                {
                    entities = ((LwPolyline)Entity1).Explode();
                    polyisclosed = ((LwPolyline)Entity1).IsClosed;
                }
                else
                {
                    entities = ((Polyline)Entity1).Explode();
                    polyisclosed = ((Polyline)Entity1).IsClosed;
                }
                int linecount = 0;
                int arccount = 0;
                // Starts at 1e20 so the first line sets it; with no line segments it stays there
                // and the length check below passes.
                double linelength = 1e20;
                // Counts arc segments and tracks the shortest line segment; segments of other
                // types are passed over.
                foreach (EntityObject segment in entities)
                {
                    EntityType type = segment.Type;
                    if (type != EntityType.Line)
                    {
                        
                        if(type == EntityType.Arc)
                        {
                            arccount++;
                        }
                    }
                    else
                    {
                        Line line = (Line)segment;
                        if(line.Lenght < linelength)
                        {
                            linelength = line.Lenght;
                        }
                        
                        linecount++;
                    }
                }
                // A line segment shorter than Radius rejects the whole polyline before anything is
                // added. Example: segments of length 10 and 1.5 with Radius 2 give linelength 1.5,
                // so false is returned and the drawing is left as it was.
                if (linelength < Radius)
                {
                    Global.StopBeforeDrawingChangedEvent = false;
                    return false;
                }
                // Any arc segment also rejects the polyline, so only polylines made of straight
                // segments are filleted here.
                if (arccount != 0)
                {
                    Global.StopBeforeDrawingChangedEvent = false;
                    return false;
                }
                
                // The exploded segments go into the document first so that the nested calls trim,
                // extend and add arcs against document entities.
                m_DXFdoc.AddEntities(entities);
                // Each adjacent pair meets at one corner, so n segments give n - 1 calls; the flag
                // is set true before each because every nested call clears it on return. A nested
                // call that returns false leaves that corner without an arc and the loop goes on.
                for (int i = 0; i < entities.Count - 1; i++)
                {
                    Global.StopBeforeDrawingChangedEvent = true;
                    Fillet(entities[i], entities[i + 1], Radius);
                }
                // A closed polyline also gets the corner from the last segment back to the first.
                // Example: a closed rectangle explodes into 4 lines, giving 3 calls in the loop
                // and 1 here.
                if (polyisclosed)
                {
                    Global.StopBeforeDrawingChangedEvent = true;
                    Fillet(entities[entities.Count - 1], entities[0], Radius);
                }
                //获取生成完成线条后的索引
                int modelcountafter = m_DXFdoc.Entities.Count - 1;
                // Everything from modelcountbefore + 1 to modelcountafter, meaning the segments as
                // trimmed plus the new arcs, is gathered in index order.
                List<LorveLia.Entities.EntityObject> used = new List<LorveLia.Entities.EntityObject>();
                for (int i = modelcountbefore + 1; i <= modelcountafter; i++)
                {
                    used.Add(this.DXF.Entities[i]);
                }
                // The gathered pieces become one new LwPolyline, then the loose pieces and the
                // original polyline are removed, so the drawing ends with the rebuilt polyline in
                // place of the old one.
                LwPolyline Poly = new LwPolyline(used, true, 36);
                m_DXFdoc.AddEntity(Poly);
                m_DXFdoc.RemoveEntities(used);
                m_DXFdoc.RemoveEntity(Entity1);
                m_DXFdoc.Modified = true;
                Global.StopBeforeDrawingChangedEvent = false;
                return true;
            }

            //线与圆弧之间倒角
            if (Entity1.Type == EntityType.Line && Entity2.Type ==EntityType.Arc||
                Entity1.Type == EntityType.Arc && Entity2.Type ==EntityType.Line)
            {
                Line line;
                Arc arc;
                // The pair is normalised so line always holds the line and arc the arc, whatever order
                // they were passed in.
                if (Entity1.Type == EntityType.Line && Entity2.Type ==EntityType.Arc)
                {
                    line = (Line)Entity1;
                    arc = (Arc)Entity2;
                }
                else
                {
                    line = (Line)Entity2;
                    arc = (Arc)Entity1;
                }

                // Colour and layer come from Entity1 as passed, so they follow whichever entity
                // came first, not the normalised line.
                AciColor color = Entity1.Color;
                string layer = Entity1.Layer.Name;


                // Used below as the line's direction: adding or subtracting half of pi gives the
                // two perpendicular directions for the shift by Radius.
                double lineAngle = Vector2.Angle(line.StartPoint.ToVector2(), line.EndPoint.ToVector2());
                double offsetX = 0;
                double offsetY = 0;
                Line chord = new Line(arc.StartPoint, arc.EndPoint);


                // The arc's chord is intersected with the line to get a reference point chordCrossing.
                // Of the two line-arc intersections, the one nearer chordCrossing is taken as the
                // corner.
                Vector2 chordCrossing = MathHelper._FindLineLineIntersection(line, chord);

                Vector2 corner1;
                Vector2 corner2;
                MathHelper._FindLineArcIntersections(arc, line, out corner1, out corner2, true, true);

                Vector2 corner;
                if (Vector2.Distance(corner1, chordCrossing) < Vector2.Distance(corner2, chordCrossing))
                {
                    corner = corner1;
                }
                else
                {
                    corner = corner2;
                }
                // corner is also used later to pick centres, tangent points and the ends to move,
                // and its direction from the centre decides which sweep is drawn.
                Vector2 refPoint = corner;

                // tangent1 and tangent2 start as the arc and line endpoints that differ from
                // corner; both are overwritten once the fillet circle is found, and tangent1 keeps
                // the arc endpoint only when the circle misses the line.
                Vector2 tangent1 = arc.StartPoint.ToVector2();
                if (tangent1 == refPoint)
                {
                    tangent1 = arc.EndPoint.ToVector2();
                }

                Vector2 tangent2 = line.StartPoint.ToVector2();
                if (tangent2 == refPoint)
                {
                    tangent2 = line.EndPoint.ToVector2();
                }
                refPoint = Vector2.MidPoint(tangent1, tangent2);
                // The arc's midpoint is the side reference: the line is shifted by Radius toward
                // the side holding that midpoint. If the midpoint is NaN, the offset stays zero
                // and the shifted line equals the original.
                refPoint = arc.MidPoint.ToVector2();
                if (double.IsNaN(refPoint.X) == false)
                {
                    if (this.IsLeft(line.StartPoint.ToVector2(), line.EndPoint.ToVector2(), refPoint))
                    {
                        // Example: for a line at angle 0 this branch gives an offset of about (0,
                        // Radius) and the other branch about (0, -Radius).
                        offsetX = Radius * Math.Cos(lineAngle + 0.5 * Math.PI);
                        offsetY = Radius * Math.Sin(lineAngle + 0.5 * Math.PI);
                    }
                    else
                    {
                        offsetX = Radius * Math.Cos(lineAngle - 0.5 * Math.PI);
                        offsetY = Radius * Math.Sin(lineAngle - 0.5 * Math.PI);
                    }
                }
                Vector3 offset = new Vector3(offsetX, offsetY, 0);
                Line offsetLine = new Line(line.StartPoint + offset, line.EndPoint + offset);

                // The line's midpoint now decides how the arc is offset: inside the arc's circle
                // the radius shrinks by Radius; outside it, the side of the arc's chord picks
                // shrink or grow. Example: arc radius 10 with Radius 2 gives 8 or 12.
                refPoint = Vector2.MidPoint(line.StartPoint.ToVector2(), line.EndPoint.ToVector2());

                double offsetRadius = 0;
                if (Vector3.Distance(arc.Center, refPoint.ToVector3()) <= arc.Radius)
                {
                    offsetRadius = arc.Radius - Radius;
                }
                else
                {
                    if (this.IsLeft(arc.StartPoint.ToVector2(), arc.EndPoint.ToVector2(), refPoint))
                    {
                        offsetRadius = arc.Radius - Radius;
                    }
                    else
                    {
                        offsetRadius = arc.Radius + Radius;
                    }
                }

                Vector2 center1;
                Vector2 center2;
                // The centre is where the shifted line meets the offset arc. With two distinct
                // hits the one nearer corner is kept, and a NaN first hit falls back to the second.
                var centerCount = MathHelper._FindLineArcIntersections(new Arc(arc.Center, offsetRadius, arc.StartAngle, arc.EndAngle), offsetLine, out center1, out center2, true, true);

                // With fewer than two distinct hits, center1 is used as it came back.
                Vector2 center = center1;
                if (centerCount == 2 && center1 != center2)
                {
                    if (Vector2.Distance(center1, corner) < Vector2.Distance(center2, corner))
                    {
                        center = center1;
                    }
                    else
                    {
                        center = center2;
                    }
                }
                if (double.IsNaN(center.X))
                {
                    center = center2;
                }
                // If no centre was found, this block is skipped and the method ends by returning
                // false without changing either entity.
                if (double.IsNaN(center.X) == false)
                {
                    Circle cir = new Circle(center.ToVector3(), Radius);
                    Vector2 hit1, hit2;
                    // The tangent point on the line is the circle hit nearest the corner. With no
                    // hit, tangent1 keeps its earlier value.
                    var hitCount  = MathHelper._FindLineCircleIntersections(cir, line, out hit1, out hit2);
                    if (hitCount == 1)
                    {
                        tangent1 = hit1;
                    }
                    if (hitCount == 2)
                    {
                        if (hit1 == hit2)
                        {
                            tangent1 = hit1;
                        }
                        else if (Vector2.Distance(hit1, corner) < Vector2.Distance(hit2, corner))
                        {
                            tangent1 = hit1;
                        }
                        else
                        {
                            tangent1 = hit2;
                        }
                    }
                    // The hit count is not checked here: equal hits are taken as one tangency;
                    // otherwise the hit nearer corner becomes the tangent point on the arc.
                    MathHelper._FindArcCircleIntersections(cir, arc, out hit1, out hit2);
                    if (hit1 == hit2)
                    {
                        tangent2 = hit1;
                    }
                    else if (Vector2.Distance(hit1, corner) < Vector2.Distance(hit2, corner))
                    {
                        tangent2 = hit1;
                    }
                    else
                    {
                        tangent2 = hit2;
                    }
                    // The end of the line nearer corner is the one Trim or Extend moves to the
                    // circle.
                    Vector2 nearEnd;
                    if (Vector2.Distance(line.StartPoint.ToVector2(), corner) < Vector2.Distance(line.EndPoint.ToVector2(), corner))
                    {
                        nearEnd = line.StartPoint.ToVector2();
                    }
                    else
                    {
                        nearEnd = line.EndPoint.ToVector2();
                    }
                    // A PointOnLine2D result within 0.01 of zero is taken to mean the tangent
                    // point lies on the segment, so the line is trimmed back to the circle;
                    // otherwise it is extended to reach it.
                    if (MathHelper.IsZero(MathHelper.PointOnLine2D(tangent1.ToVector3(), line.StartPoint, line.EndPoint), 0.01))
                    {
                        this.Trim(cir, line, nearEnd);
                    }
                    else
                    {
                        this.Extend(cir, line, nearEnd, false);
                    }

                    // The same choice for the arc: its endpoint nearer corner is moved, trimmed
                    // when PointOnArc2D puts tangent2 on the arc within 0.01 and extended
                    // otherwise.
                    if (Vector2.Distance(arc.StartPoint.ToVector2(), corner) < Vector2.Distance(arc.EndPoint.ToVector2(), corner))
                    {
                        nearEnd = arc.StartPoint.ToVector2();
                    }
                    else
                    {
                        nearEnd = arc.EndPoint.ToVector2();
                    }
                    if (MathHelper.IsZero(MathHelper.PointOnArc2D(tangent2, arc.Center.ToVector2(), arc.Radius, arc.StartPoint.ToVector2(), arc.EndPoint.ToVector2(), 0), 0.01))
                    {
                        this.Trim(cir, arc, nearEnd);
                    }
                    else
                    {
                        this.Extend(cir, arc, nearEnd, false);
                    }
                    Vector2 filletCenter = center;
                    Vector2 filletStart = tangent1;
                    Vector2 filletEnd = tangent2;
                    // Angles from the centre to each tangent point and to corner are converted to
                    // degrees; a value above 360 is brought down once.
                    double startAngle = Vector2.Angle(filletCenter, filletStart) * MathHelper.RadToDeg;
                    double endAngle = Vector2.Angle(filletCenter, filletEnd) * MathHelper.RadToDeg;
                    //获取线段夹角
                    double cornerAngle = Vector2.Angle(filletCenter, corner) * MathHelper.RadToDeg;
                    if (endAngle > 360.0)
                    {
                        endAngle -= 360.0;
                    }
                    if (startAngle > 360.0)
                    {
                        startAngle -= 360.0;
                    }
                    //计算夹角是不是在图形内部
                    if (!MathHelper.IsAngleInsideArc(cornerAngle, startAngle, endAngle))
                    {
                        // The drawn sweep must contain the direction of corner; when
                        // IsAngleInsideArc says it does not, the ends are swapped so AddArc draws
                        // the other part of the circle between the same tangent points.
                        double swap = endAngle;
                        endAngle = startAngle;
                        startAngle = swap;
                    }
                    //添加生成的圆弧
                    this.AddArc(filletCenter.ToVector3(), Radius, startAngle, endAngle, color.Index, layer, string.Empty);
                    Global.StopBeforeDrawingChangedEvent = false;
                    return true;
                }
            }
            //两圆相切倒角
            else if (Entity1.Type == EntityType.Circle && Entity2.Type == EntityType.Circle)
            {
                // The circles themselves are not trimmed in this branch; it only adds the joining
                // arc.
                Circle c1 = (Circle)Entity1;
                Circle c2 = (Circle)Entity2;
                AciColor color = Entity1.Color;
                string layer = Entity1.Layer.Name;
                // l runs from c1's centre to c2's centre; p2 is the first hit of l on c1 and p3
                // the first hit on c2.
                Line l = new Line(c1.Center, c2.Center);
                Vector2 hit1, hit2;
                MathHelper.FindLineCircleIntersections(l, c1, out hit1, out hit2);



                Vector2 p2 = hit1;
                MathHelper.FindLineCircleIntersections(l, c2, out hit1, out hit2);
                Vector2 p3 = hit1;
                // Circles of Radius around p2 and p3 cut l at two points each, Radius to either
                // side of them.
                Circle CirThis = new Circle(p2.ToVector3(), Radius);
                Circle CirOther = new Circle(p3.ToVector3(), Radius);
                MathHelper.FindLineCircleIntersections(l, CirThis, out hit1, out hit2);
                Vector2 Tp1 = hit1;
                Vector2 Tp2 = hit2;
                MathHelper.FindLineCircleIntersections(l, CirOther, out hit1, out hit2);
                Vector2 Tp3 = hit1;
                Vector2 Tp4 = hit2;

                // Of the two points around p2, the one nearer p3 sets THISCIR, a circle about c1's
                // centre through it; likewise, around p3 the one nearer p2 sets OTHERCIR about
                // c2's centre. The fillet centre is taken from their crossings.
                double firstDistance = Vector2.Distance(p3, Tp1);
                Vector2 Tp = Tp1;
                if (Vector2.Distance(p3, Tp2) < firstDistance)
                {
                    Tp = Tp2;
                }

                Circle THISCIR = new Circle(c1.Center, Vector2.Distance(c1.Center.ToVector2(), Tp));

                firstDistance = Vector2.Distance(p2, Tp3);
                Vector2 Tp_O = Tp3;
                if (Vector2.Distance(p2, Tp4) < firstDistance)
                {
                    Tp_O = Tp4;
                }

                Circle OTHERCIR = new Circle(c2.Center, Vector2.Distance(c2.Center.ToVector2(), Tp_O));
                // Example, when the first hits are the facing points: c1 at (0,0) radius 5, c2 at
                // (12,0) radius 5 and Radius 2 give p2 (5,0), p3 (7,0), Tp (7,0) and Tp_O (5,0),
                // so both offset circles have radius 7 and cross at (6, about 3.61) and (6, about
                // -3.61).
                MathHelper.FindCircleCircleIntersections(THISCIR, OTHERCIR, out hit1, out hit2);
                Vector2 center1 = hit1;
                Vector2 center2 = hit2;


                // Of the two crossings, the one nearer m_CurrentWCSpointNoSnap is used, so that
                // stored point picks which side the fillet goes on.
                Vector2 cursor = m_CurrentWCSpointNoSnap;
                Vector2 center;
                firstDistance = Vector2.Distance(cursor, center1);
                center = center1;
                if (Vector2.Distance(cursor, center2) < firstDistance)
                {
                    center = center2;
                }
                Line THISNLINE = new Line(c1.Center.ToVector2(), center);
                Line OTHERLine = new Line(c2.Center.ToVector2(), center);
                // The tangent points are where the lines from each centre toward center meet the
                // original circles.
                MathHelper.FindLineCircleIntersections(THISNLINE, c1, out hit1, out hit2);
                Vector2 tangent1 = hit1;
                MathHelper.FindLineCircleIntersections(OTHERLine, c2, out hit1, out hit2);
                Vector2 tangent2 = hit1;
                // With a NaN tangent point no arc is added and the method ends by returning false.
                if (!double.IsNaN(tangent1.X) && !double.IsNaN(tangent2.X))
                {
                    double Start = Vector2.Angle(center, tangent1);
                    double End = Vector2.Angle(center, tangent2);

                    // Start and End are the angles from center to the two tangent points. The order of
                    // points handed to AddArc decides which of the two sweeps is drawn.
                    if (Start < End && End > 1.5 * Math.PI && Start > 0)
                    {
                        // Example: Start 0.2 and End 5.0 radians pass the test above and are
                        // recomputed as 5.0 and 0.2, so the Start > End branch hands tangent1 to
                        // AddArc first.
                        Start = Vector2.Angle(center, tangent2);
                        End = Vector2.Angle(center, tangent1);
                    }
                    // This AddArc call takes the tangent points themselves and c1's linetype,
                    // unlike the angle-based calls in the other branches.
                    if (Start > End)
                    {
                        this.AddArc(center.ToVector3(), Radius, tangent1.ToVector3(), tangent2.ToVector3(), c1.Color.Index, c1.Layer.Name, c1.Linetype.Name);
                    }
                    else
                    {
                        this.AddArc(center.ToVector3(), Radius, tangent2.ToVector3(), tangent1.ToVector3(), c1.Color.Index, c1.Layer.Name, c1.Linetype.Name);
                    }
                    Global.StopBeforeDrawingChangedEvent = false;
                    return true;
                }
            }
            else if (Entity1.Type == EntityType.Arc && Entity2.Type == EntityType.Arc)
            {
                Arc arc1 = (Arc)Entity1;
                Arc arc2 = (Arc)Entity2;
                AciColor color = Entity1.Color;
                string layer = Entity1.Layer.Name;
                double chordAngle = Vector2.Angle(arc1.StartPoint.ToVector2(), arc1.EndPoint.ToVector2());
                Line chord1 = new Line(arc1.StartPoint, arc1.EndPoint);
                Line chord2 = new Line(arc2.StartPoint, arc2.EndPoint);

                // The chords of both arcs are intersected to get a reference chordCrossing, and the
                // arc-arc intersection nearer chordCrossing becomes the corner.
                Vector2 chordCrossing = MathHelper._FindLineLineIntersection(chord1, chord2);
                Vector2 corner1;
                Vector2 corner2;
                MathHelper._FindArcArcIntersections(arc1, arc2, out corner1, out corner2);

                Vector2 corner;
                if (Vector2.Distance(corner1, chordCrossing) < Vector2.Distance(corner2, chordCrossing))
                {
                    corner = corner1;
                }
                else
                {
                    corner = corner2;
                }
                // The side to offset arc1 is decided by arc2's chord midpoint, and the side for arc2
                // by arc1's chord midpoint. Each offset arc keeps its original centre and angles.
                Vector2 refPoint = Vector2.MidPoint(arc2.StartPoint.ToVector2(), arc2.EndPoint.ToVector2());

                double offsetRadius1 = 0;
                // Example: for arc1 of radius 10 and Radius 2, arc2's chord midpoint inside arc1's
                // circle gives 8; outside it, IsLeft against arc1's chord picks 8 or 12.
                if (Vector3.Distance(arc1.Center, refPoint.ToVector3()) <= arc1.Radius)
                {
                    offsetRadius1 = arc1.Radius - Radius;
                }
                else
                {
                    if (this.IsLeft(arc1.StartPoint.ToVector2(), arc1.EndPoint.ToVector2(), refPoint))
                    {
                        offsetRadius1 = arc1.Radius - Radius;
                    }
                    else
                    {
                        offsetRadius1 = arc1.Radius + Radius;
                    }
                }

                Arc offsetArc1 = new Arc(arc1.Center, offsetRadius1, arc1.StartAngle, arc1.EndAngle);
                refPoint = Vector2.MidPoint(arc1.StartPoint.ToVector2(), arc1.EndPoint.ToVector2());

                double offsetRadius2 = 0;
                if (Vector3.Distance(arc2.Center, refPoint.ToVector3()) <= arc2.Radius)
                {
                    offsetRadius2 = arc2.Radius - Radius;
                }
                else
                {
                    if (this.IsLeft(arc2.StartPoint.ToVector2(), arc2.EndPoint.ToVector2(), refPoint))
                    {
                        offsetRadius2 = arc2.Radius - Radius;
                    }
                    else
                    {
                        offsetRadius2 = arc2.Radius + Radius;
                    }
                }

                Arc offsetArc2 = new Arc(arc2.Center, offsetRadius2, arc2.StartAngle, arc2.EndAngle);


                // The starting tangent points are arc endpoints compared against refPoint, which
                // now holds arc1's chord midpoint; each is replaced once the fillet circle is
                // found, tangent1 only when the circle meets arc1.
                Vector2 tangent1 = arc1.StartPoint.ToVector2();
                if (tangent1 == refPoint)
                {
                    tangent1 = arc1.EndPoint.ToVector2();
                }

                Vector2 tangent2 = arc2.StartPoint.ToVector2();
                if (tangent2 == refPoint)
                {
                    tangent2 = arc2.EndPoint.ToVector2();
                }
                Vector2 center1;
                Vector2 center2;
                // The centre is where the two offset arcs cross, taking the crossing nearer corner. A
                // NaN first result falls back to the second.
                int hitCount = MathHelper._FindArcArcIntersections(offsetArc1, offsetArc2, out center1, out center2);
                Vector2 center = center1;
                if (hitCount == 2 && center1 != center2)
                {
                    if (Vector2.Distance(center1, corner) < Vector2.Distance(center2, corner))
                    {
                        center = center1;
                    }
                    else
                    {
                        center = center2;
                    }
                }
                if (double.IsNaN(center.X))
                {
                    center = center2;
                }
                Vector2 hit1;
                Vector2 hit2;
                // A NaN centre here skips the block, and the method ends by returning false.
                if (double.IsNaN(center.X) == false)
                {
                    Circle cir = new Circle(center.ToVector3(), Radius);

                    // The hit on arc1 nearer corner is the first tangent point; for arc2 the count
                    // is not checked, and equal hits count as one.
                    hitCount = MathHelper._FindArcCircleIntersections(cir, arc1, out hit1, out hit2);
                    if (hitCount == 1)
                    {
                        tangent1 = hit1;
                    }
                    if (hitCount == 2)
                    {
                        if (hit1 == hit2)
                        {
                            tangent1 = hit1;
                        }
                        else if (Vector2.Distance(hit1, corner) < Vector2.Distance(hit2, corner))
                        {
                            tangent1 = hit1;
                        }
                        else
                        {
                            tangent1 = hit2;
                        }
                    }
                    MathHelper._FindArcCircleIntersections(cir, arc2, out hit1, out hit2);
                    if (hit1 == hit2)
                    {
                        tangent2 = hit1;
                    }
                    else if (Vector2.Distance(hit1, corner) < Vector2.Distance(hit2, corner))
                    {
                        tangent2 = hit1;
                    }
                    else
                    {
                        tangent2 = hit2;
                    }
                    // Each arc's endpoint nearer corner is moved: trimmed to the circle when
                    // PointOnArc2D puts the tangent point on the arc within 0.01, extended to it
                    // otherwise.
                    Vector2 nearEnd;
                    if (Vector2.Distance(arc1.StartPoint.ToVector2(), corner) < Vector2.Distance(arc1.EndPoint.ToVector2(), corner))
                    {
                        nearEnd = arc1.StartPoint.ToVector2();
                    }
                    else
                    {
                        nearEnd = arc1.EndPoint.ToVector2();
                    }
                    if (MathHelper.IsZero(MathHelper.PointOnArc2D(tangent1, arc1.Center.ToVector2(), arc1.Radius, arc1.StartPoint.ToVector2(), arc1.EndPoint.ToVector2(), 0), 0.01))
                    {
                        this.Trim(cir, arc1, nearEnd);
                    }
                    else
                    {
                        this.Extend(cir, arc1, nearEnd, false);
                    }

                    if (Vector2.Distance(arc2.StartPoint.ToVector2(), corner) < Vector2.Distance(arc2.EndPoint.ToVector2(), corner))
                    {
                        nearEnd = arc2.StartPoint.ToVector2();
                    }
                    else
                    {
                        nearEnd = arc2.EndPoint.ToVector2();
                    }
                    if (MathHelper.IsZero(MathHelper.PointOnArc2D(tangent2, arc2.Center.ToVector2(), arc2.Radius, arc2.StartPoint.ToVector2(), arc2.EndPoint.ToVector2(), 0), 0.01))
                    {
                        this.Trim(cir, arc2, nearEnd);
                    }
                    else
                    {
                        this.Extend(cir, arc2, nearEnd, false);
                    }
                    Vector2 filletCenter = center;
                    Vector2 filletStart = tangent1;
                    Vector2 filletEnd = tangent2;
                    // As in the line-arc case, the angles to the tangent points and to corner are
                    // in degrees and brought down once above 360, and a corner outside the sweep
                    // swaps the ends before the arc is added with Entity1's colour and layer.
                    double startAngle = Vector2.Angle(filletCenter, filletStart) * MathHelper.RadToDeg;
                    double endAngle = Vector2.Angle(filletCenter, filletEnd) * MathHelper.RadToDeg;
                    //获取线段夹角
                    double cornerAngle = Vector2.Angle(filletCenter, corner) * MathHelper.RadToDeg;
                    if (endAngle > 360.0)
                    {
                        endAngle -= 360.0;
                    }
                    if (startAngle > 360.0)
                    {
                        startAngle -= 360.0;
                    }
                    //计算夹角是不是在图形内部
                    if (!MathHelper.IsAngleInsideArc(cornerAngle, startAngle, endAngle))
                    {
                        double swap = endAngle;
                        endAngle = startAngle;
                        startAngle = swap;
                    }
                    //添加生成的圆弧
                    this.AddArc(filletCenter.ToVector3(), Radius, startAngle, endAngle, color.Index, layer, string.Empty);
                    Global.StopBeforeDrawingChangedEvent = false;
                    return true;
                }
            }
            //线段之间的倒角
            else if (Entity1.Type == EntityType.Line && Entity2.Type == EntityType.Line)
            {
                Line line1 = (Line)Entity1;
                Line line2 = (Line)Entity2;
                AciColor color = Entity1.Color;
                string layer = Entity1.Layer.Name;


                // lineAngle first holds line1's direction and is reused for line2 below.
                double lineAngle = Vector2.Angle(line1.StartPoint.ToVector2(), line1.EndPoint.ToVector2());


                double offset1X = 0;
                double offset1Y = 0;
                double offset2X = 0;
                double offset2Y = 0;


                // corner is where the two lines meet. Tangent points and the ends to move
                // are picked by their distance to it.
                Vector2 corner = MathHelper._FindLineLineIntersection(line1, line2);

                // These stay at default(Vector2) if the fillet circle misses a line.
                Vector2 tangent1 = default(Vector2);
                Vector2 tangent2 = default(Vector2);
                // insidePoint, the midpoint of the two segment midpoints, serves as a point inside
                // the corner, and each line is shifted by Radius toward it. Example: for
                // (0,0)-(10,0) and (0,0)-(0,10) with Radius 2, insidePoint is (2.5,2.5), the shifted
                // lines are y=2 and x=2, the centre is (2,2) and the tangent points are (2,0) and (0,2).
                Vector2 mid1 = Vector2.MidPoint(line1.StartPoint.ToVector2(), line1.EndPoint.ToVector2());
                Vector2 mid2 = Vector2.MidPoint(line2.StartPoint.ToVector2(), line2.EndPoint.ToVector2());

                Vector2 insidePoint = Vector2.MidPoint(mid1, mid2);

                // A NaN insidePoint leaves both offsets at zero, so the shifted lines equal the
                // originals.
                if (double.IsNaN(insidePoint.X) == false)
                {
                    if (this.IsLeft(line1.StartPoint.ToVector2(), line1.EndPoint.ToVector2(), insidePoint))
                    {
                        offset1X = Radius * Math.Cos(lineAngle + 0.5 * Math.PI);
                        offset1Y = Radius * Math.Sin(lineAngle + 0.5 * Math.PI);
                    }
                    else
                    {
                        offset1X = Radius * Math.Cos(lineAngle - 0.5 * Math.PI);
                        offset1Y = Radius * Math.Sin(lineAngle - 0.5 * Math.PI);
                    }
                }
                Vector3 offset1 = new Vector3(offset1X, offset1Y, 0);




                lineAngle = Vector2.Angle(line2.StartPoint.ToVector2(), line2.EndPoint.ToVector2());

                if (double.IsNaN(insidePoint.X) == false)
                {
                    if (this.IsLeft(line2.StartPoint.ToVector2(), line2.EndPoint.ToVector2(), insidePoint))
                    {
                        offset2X = Radius * Math.Cos(lineAngle + 0.5 * Math.PI);
                        offset2Y = Radius * Math.Sin(lineAngle + 0.5 * Math.PI);
                    }
                    else
                    {
                        offset2X = Radius * Math.Cos(lineAngle - 0.5 * Math.PI);
                        offset2Y = Radius * Math.Sin(lineAngle - 0.5 * Math.PI);
                    }
                }
                Vector3 offset2 = new Vector3(offset2X, offset2Y, 0);


                // Each line is shifted by its own perpendicular offset of length Radius, so the
                // crossing of the shifted lines is Radius from both original lines.
                Line offsetLine1 = new Line(line1.StartPoint + offset1, line1.EndPoint + offset1);
                Line offsetLine2 = new Line(line2.StartPoint + offset2, line2.EndPoint + offset2);
                Vector2 center;
                Vector2 hit1;
                Vector2 hit2;
                

                center = MathHelper._FindLineLineIntersection(offsetLine1, offsetLine2);


                // If the shifted lines give a NaN crossing, nothing is changed and the method
                // returns false at the end.
                if (double.IsNaN(center.X) == false)
                {
                    Circle cir = new Circle(center.ToVector3(), Radius);

                    // A tangent touch may come back as one hit or as two equal ones, and both give
                    // the same point; of two distinct hits, the one nearer corner is kept. In the
                    // example above, the lines touch at (2,0) and (0,2).
                    int hitCount = MathHelper._FindLineCircleIntersections(cir, line1, out hit1, out hit2);
                    if (hitCount == 1)
                    {
                        tangent1 = hit1;
                    }
                    if (hitCount == 2)
                    {
                        if (hit1 == hit2)
                        {
                            tangent1 = hit1;
                        }
                        else if (Vector2.Distance(hit1, corner) < Vector2.Distance(hit2, corner))
                        {
                            tangent1 = hit1;
                        }
                        else
                        {
                            tangent1 = hit2;
                        }
                    }

                    hitCount = MathHelper._FindLineCircleIntersections(cir, line2, out hit1, out hit2);
                    if (hitCount == 1)
                    {
                        tangent2 = hit1;
                    }
                    if (hitCount == 2)
                    {
                        if (hit1 == hit2)
                        {
                            tangent2 = hit1;
                        }
                        else if (Vector2.Distance(hit1, corner) < Vector2.Distance(hit2, corner))
                        {
                            tangent2 = hit1;
                        }
                        else
                        {
                            tangent2 = hit2;
                        }
                    }
                    Vector2 nearEnd;
                    // The endpoint of each line nearest corner is the end trimmed or extended to its
                    // tangent point.
                    if (Vector2.Distance(line1.StartPoint.ToVector2(), corner) < Vector2.Distance(line1.EndPoint.ToVector2(), corner))
                    {
                        nearEnd = line1.StartPoint.ToVector2();
                    }
                    else
                    {
                        nearEnd = line1.EndPoint.ToVector2();
                    }
                    // Trimmed when PointOnLine2D puts the tangent point on line1 within 0.01,
                    // since the line then runs past it; extended otherwise. In the example, (2,0)
                    // lies on (0,0)-(10,0), so the end at (0,0) is trimmed back to the circle.
                    if (MathHelper.IsZero(MathHelper.PointOnLine2D(tangent1.ToVector3(), line1.StartPoint, line1.EndPoint), 0.01))
                    {
                        this.Trim(cir, line1, nearEnd);
                    }
                    else
                    {
                        this.Extend(cir, line1, nearEnd, false);
                    }
                    if (Vector2.Distance(line2.StartPoint.ToVector2(), corner) < Vector2.Distance(line2.EndPoint.ToVector2(), corner))
                    {
                        nearEnd = line2.StartPoint.ToVector2();
                    }
                    else
                    {
                        nearEnd = line2.EndPoint.ToVector2();
                    }
                    if (MathHelper.IsZero(MathHelper.PointOnLine2D(tangent2.ToVector3(), line2.StartPoint, line2.EndPoint), 0.01))
                    {
                        this.Trim(cir, line2, nearEnd);
                    }
                    else
                    {
                        this.Extend(cir, line2, nearEnd, false);
                    }
                    Vector2 filletCenter = center;
                    Vector2 filletStart = tangent1;
                    Vector2 filletEnd = tangent2;
                    double startAngle = Vector2.Angle(filletCenter, filletStart) * MathHelper.RadToDeg;
                    double endAngle = Vector2.Angle(filletCenter, filletEnd) * MathHelper.RadToDeg;
                    //获取线段夹角
                    double cornerAngle = Vector2.Angle(filletCenter, corner) * MathHelper.RadToDeg;

                    if (endAngle > 360.0)
                    {
                        endAngle -= 360.0;
                    }
                    if (startAngle > 360.0)
                    {
                        startAngle -= 360.0;
                    }
                    //计算夹角是不是在图形内部
                    if (!MathHelper.IsAngleInsideArc(cornerAngle, startAngle, endAngle))
                    {
                        double swap = endAngle;
                        endAngle = startAngle;
                        startAngle = swap;
                    }
                    //添加生成的圆弧
                    this.AddArc(filletCenter.ToVector3(), Radius, startAngle, endAngle, color.Index, layer, string.Empty);
                    Global.StopBeforeDrawingChangedEvent = false;
                    return true;
                }
            }
            // Reached when no branch matched the entity types, or a branch found no centre or
            // tangent points; the flag is cleared and nothing is added.
            Global.StopBeforeDrawingChangedEvent = false;
            return false;
        }

    }
}
