/*
 * Measures closed outlines made of drawing entities and checks how their endpoints connect.
 * FindClosedAreaData drives the main path. It groups entities into loops with FindLoops and joins
 * multi-piece loops into closed LwPolylines. It then picks the outer boundary with
 * ExternalContour, confirms it with ClosedLoop, and sums area and length for that boundary and for
 * every other loop. Several methods read the drawing's precision (LUprec) from the shared
 * LorveLiaControl.myDXF document and set the shared MathHelper.Epsilon to 10^-LUprec, so calling
 * them changes the tolerance that other MathHelper code sees. Smaller helpers intersect segments,
 * project points onto arcs and circles, list degenerate entities and count polyline vertices.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LorveLia.Entities;

namespace LorveLia
{
    public partial class MathHelper
    {
        /// <summary>
        /// https://stackoverflow.com/questions/4543506/algorithm-for-intersection-of-2-lines
        /// </summary>
        public static Vector2 FindLineLineIntersection(Line Line1, Line Line2)
        {
            // Returns where two finite segments cross, or Vector2.NaN in four cases: both segments
            // are vertical, both are horizontal, the point falls outside either segment's bounds,
            // or it fails the line-equation check. The tolerance is read from the shared value, so
            // results depend on what earlier calls set it to.
            double eps = epsilon;

            // The first segment is P1-P2 and the second is P3-P4; only X and Y are read, so Z
            // plays no part.
            double p1x = Line1.StartPoint.X;
            double p1y = Line1.StartPoint.Y;
            double p2x = Line1.EndPoint.X;
            double p2y = Line1.EndPoint.Y;
            double p3x = Line2.StartPoint.X;
            double p3y = Line2.StartPoint.Y;
            double p4x = Line2.EndPoint.X;
            double p4y = Line2.EndPoint.Y;

            // It seems like are parallels

            if (Math.Abs(p1x - p2x) < eps && Math.Abs(p3x - p4x) < eps && Math.Abs(p1x - p3x) < eps)
            {
                // Both segments lie on the same vertical X, which is the collinear vertical case,
                // so there is no single crossing point.
                return Vector2.NaN;
            }
            // Both segments lie on the same horizontal Y, the collinear horizontal case, which
            // also has no single crossing point.
            if (Math.Abs(p1y - p2y) < eps && Math.Abs(p3y - p4y) < eps && Math.Abs(p1y - p3y) < eps)
            {
                return Vector2.NaN;
            }
            // Any two vertical segments are parallel and never cross; this test also covers the
            // same-X case above.
            if (Math.Abs(p1x - p2x) < eps && Math.Abs(p3x - p4x) < eps)
            {
                return Vector2.NaN;
            }
            // Any two horizontal segments are parallel; this test also covers the same-Y case
            // above.
            if (Math.Abs(p1y - p2y) < eps && Math.Abs(p3y - p4y) < eps)
            {
                return Vector2.NaN;
            }

            // First segment vertical
            if (Math.Abs(p1x - p2x) < eps)
            {
                // Only the first segment is vertical here, so the second has a finite slope
                // because the both-vertical case already returned. The crossing X is the first
                // segment's X, and Y comes from the second line's equation y = m*x + b.
                double line2Slope;
                double line2Yintercept;

                // Example: P3=(0,0) and P4=(2,2) give slope 1 and intercept 0; with P1x=1 the
                // candidate point is (1,1).
                line2Slope = (p4y - p3y) / (p4x - p3x);
                line2Yintercept = -line2Slope * p3x + p3y;

                double px;
                double py;

                px = p1x;
                py = line2Yintercept + line2Slope * p1x;

                // The crossing of the infinite lines may lie past an endpoint, so it is kept only
                // when it falls within both segments' rounded bounding boxes.
                if (IsInsideLine(Line1, px, py) && IsInsideLine(Line2, px, py))
                {
                    return new Vector2(px, py);
                }
                else
                {
                    return Vector2.NaN;
                }
            }
            else
            // Second segment vertical
            if (Math.Abs(p3x - p4x) < eps)
            {
                // This mirrors the branch above with the second segment vertical: X is P3's X and
                // Y comes from the first line's equation.
                double line1Slope;
                double line1Yintercept;

                line1Slope = (p2y - p1y) / (p2x - p1x);
                line1Yintercept = -line1Slope * p1x + p1y;

                double px;
                double py;

                px = p3x;
                py = line1Yintercept + line1Slope * p3x;

                if (IsInsideLine(Line1, px, py) && IsInsideLine(Line2, px, py))
                {
                    return new Vector2(px, py);
                }
                else
                {
                    return Vector2.NaN;
                }
            }
            else
            {
                // All lines except vertical

                double line1Slope;
                // Neither segment is vertical, so both slopes are finite, and the crossing solves
                // m1*x + b1 = m2*x + b2.
                double line1Yintercept;
                double line2Slope;
                double line2Yintercept;

                line1Slope = (p2y - p1y) / (p2x - p1x);
                line1Yintercept = -line1Slope * p1x + p1y;

                line2Slope = (p4y - p3y) / (p4x - p3x);
                line2Yintercept = -line2Slope * p3x + p3y;

                double px;
                double py;

                // x = (b1 - b2) / (m2 - m1). Example: y = x (m1=1, b1=0) and y = -x + 2 (m2=-1,
                // b2=2) give x = -2 / -2 = 1 and y = 1. Equal slopes divide by zero here, giving
                // an infinite or NaN x, and the check below then fails, so NaN is returned.
                px = (line1Yintercept - line2Yintercept) / (line2Slope - line1Slope);
                py = line2Yintercept + line2Slope * px;

                // The point is substituted back into both line equations; a residual at or above
                // epsilon means the computed point does not satisfy both lines, and NaN is
                // returned.
                if (Math.Abs(-line1Slope * px + py - line1Yintercept) < eps && Math.Abs(-line2Slope * px + py - line2Yintercept) < eps)
                {
                    if (IsInsideLine(Line1, px, py) && IsInsideLine(Line2, px, py))
                    {
                        return new Vector2(px, py);
                    }
                    else
                    {
                        return Vector2.NaN;
                    }
                }
                else
                {
                    return Vector2.NaN;
                }
            }
        }
        /// <summary>
        /// Tests whether (x, y) lies in the axis-aligned box spanned by the segment's endpoints.
        /// The point and the endpoints are first rounded to LUprec decimals, so values that differ
        /// only beyond the drawing precision compare equal. Distance to the segment itself is not
        /// measured, so the point must already be on the line. LUprec has to be within 0 to 15, or
        /// Math.Round throws.
        /// </summary>
        internal static bool IsInsideLine(Line line, double x, double y)
        {
            int LUprec = LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec;
            x = Math.Round(x, LUprec);
            y = Math.Round(y, LUprec);

            var x1 = Math.Round(line.StartPoint.X, LUprec);
            var y1 = Math.Round(line.StartPoint.Y, LUprec);
            var x2 = Math.Round(line.EndPoint.X, LUprec);
            var y2 = Math.Round(line.EndPoint.Y, LUprec);

            // Each axis accepts either endpoint order, so a segment drawn in either direction
            // works; for a vertical segment x1 equals x2 and the X test reduces to equality.
            return
                ((x >= x1 && x <= x2) || (x >= x2 && x <= x1)) &&
                ((y >= y1 && y <= y2) || (y >= y2 && y <= y1));
        }
        /// <summary>
        /// Reports the outer contour's length and area, plus the summed length and area and the
        /// count of all other loops. Returns false when no loops are found, when the outer contour
        /// is not closed, or when any step throws. The outputs start at zero, so on false they hold
        /// zero or whatever was summed before an exception.
        /// </summary>
        public static bool FindClosedAreaData(List<EntityObject> Entities, out double ExternalLenght, out double ExternalArea, out double InternalLenght, out double InternalArea, out int InternalCountoursNumber)
        {
            ExternalLenght = 0.0;
            ExternalArea = 0.0;
            InternalLenght = 0.0;
            InternalArea = 0.0;
            InternalCountoursNumber = 0;

            // The drawing precision is saved so it can be written back both at the normal end and
            // in the catch block.
            short precision = LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec;

            try
            {
                // The shared tolerance becomes one unit in the drawing's last decimal place; for
                // example, LUprec 4 gives 0.0001. Later calls such as ClosedLoop rely on this
                // value.
                MathHelper.Epsilon = Math.Pow(10, -LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec);

                var newEntities = new List<EntityObject>();

                // FindLoops groups the entities into connected loops; an empty result means there
                // is nothing closed to measure.
                var loops = MathHelper.FindLoops(Entities);
                if (loops.Count == 0)
                    return false;
                foreach (var loop in loops)
                {
                    // A one-entity loop, such as a single circle, is cloned as it is; a loop of
                    // several pieces is joined into one closed LwPolyline so it can be measured as
                    // a single outline.
                    if (loop.Count == 1)
                        newEntities.Add((EntityObject)loop[0].Clone());
                    else
                    {
                        var lw = new LwPolyline(loop, true, 18);
                        lw.IsClosed = true;
                        // A joined polyline that has no layer is put on layer "0" of the current
                        // drawing before it is cloned.
                        if (lw.Layer == null)
                            lw.Layer = LorveLiaControl.myDXF.DXF.Layers["0"];
                        newEntities.Add((EntityObject)lw.Clone());
                    }
                }

                // ExternalContour picks the outer boundary from the per-loop entities; every
                // entity not in it counts toward the inner totals below.
                var extCotour = ExternalContour(newEntities);

                // The outer contour must pass ClosedLoop before anything is measured; the
                // document's Modified flag is cleared before returning false.
                if (!ClosedLoop(extCotour))
                {
                    LorveLiaControl.myDXF.DXF.Modified = false;
                    return false;
                }

                // A single outer entity is measured by its own type, and any type outside these
                // five cases adds nothing. A spline is converted with ToPolyline(36), and the
                // conversion is done once for area and again for length.
                if (extCotour.Count == 1)
                {
                    var singleentity = extCotour[0];
                    switch (singleentity.Type)
                    {
                        case EntityType.Circle:
                            ExternalArea += ((Circle)singleentity).Area;
                            ExternalLenght += ((Circle)singleentity).Lenght;
                            break;
                        case EntityType.Ellipse:
                            ExternalArea += ((Ellipse)singleentity).Area;
                            ExternalLenght += ((Ellipse)singleentity).Lenght;
                            break;
                        case EntityType.LightWeightPolyline:
                            ExternalArea += ((LwPolyline)singleentity).Area;
                            ExternalLenght += ((LwPolyline)singleentity).Lenght;
                            break;
                        case EntityType.Polyline:
                            ExternalArea = ((Polyline)singleentity).Area;
                            ExternalLenght = ((Polyline)singleentity).Lenght;
                            break;
                        case EntityType.Spline:
                            ExternalArea += ((Spline)singleentity).ToPolyline(36).Area;
                            ExternalLenght += ((Spline)singleentity).ToPolyline(36).Lenght;
                            break;
                    }
                }
                else
                {
                    // Several outer pieces are joined into one LwPolyline and measured as a whole.
                    var polyline = new LwPolyline(extCotour, true, 36);
                    ExternalArea += polyline.Area;
                    ExternalLenght += polyline.Lenght;
                }

                // Skipping rests on the Contains test, so extCotour must hold the same entity
                // objects as newEntities for them to be left out of the inner totals.
                foreach (var entity in newEntities)
                {
                    if (!extCotour.Contains(entity))
                    {
                        switch (entity.Type)
                        {
                            case EntityType.Circle:
                                InternalArea += ((Circle)entity).Area;
                                InternalLenght += ((Circle)entity).Lenght;
                                break;
                            case EntityType.Ellipse:
                                InternalArea += ((Ellipse)entity).Area;
                                InternalLenght += ((Ellipse)entity).Lenght;
                                break;
                            case EntityType.LightWeightPolyline:
                                InternalArea += ((LwPolyline)entity).Area;
                                InternalLenght += ((LwPolyline)entity).Lenght;
                                break;
                            case EntityType.Polyline:
                                InternalArea += ((Polyline)entity).Area;
                                InternalLenght += ((Polyline)entity).Lenght;
                                break;
                            case EntityType.Spline:
                                InternalArea += ((Spline)entity).ToPolyline(36).Area;
                                InternalLenght += ((Spline)entity).ToPolyline(36).Lenght;
                                break;
                            // Any other entity type is wrapped alone in an LwPolyline so its area
                            // and length can still be taken.
                            default:
                                var polyline = new LwPolyline(new List<EntityObject>() { entity }, true, 36);
                                InternalArea += polyline.Area;
                                InternalLenght += polyline.Lenght;
                                break;
                        }
                    }
                }
                // One loop is taken as the outer contour, so three loops report 2 inner contours.
                InternalCountoursNumber = loops.Count - 1;

                LorveLiaControl.myDXF.DXF.Modified = false;
    
                // Restores the default tolerance of 1e-06 and the saved precision before reporting
                // success.
                Epsilon = 1e-06;
                LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec = precision;

                return true;
            }
            catch
            {
                // On any exception the saved precision is written back and false is returned; the
                // outputs keep whatever had been summed so far.
                LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec = precision;
                return false;
            }
        }
        /// <summary>
        /// Returns true when exactly one visible entity closes on itself (a circle, full ellipse,
        /// closed polyline, closed spline or closed MLine), whatever open pieces are also present.
        /// With no self-closed entity it returns true only when the open pieces' ends all pair up.
        /// Two or more self-closed entities, or empty input, give false.
        /// </summary>
        public static bool ClosedLoop(IEnumerable<EntityObject> Entities)
        {
            if (!Entities.Any())
                return false;

            var precision = LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec;
            // Endpoints are rounded to 4 decimals regardless of the drawing precision, so ends
            // that nearly touch become the same point.
            var round_precision = 4;

            // This sets the shared MathHelper.Epsilon, which is still 10^-LUprec after this method
            // returns.
            MathHelper.Epsilon = Math.Pow(10, -precision);

            var points = new List<Vector2>();
            var closedEntitiesCount = 0;

            foreach (var entity in Entities)
            {
                // Entities that isEntityVisible rejects are skipped. Each open piece adds its two
                // end positions, while closed pieces are only counted. Lines and arcs always add
                // their ends. A spline's ends are its first and last control points. An MLine adds
                // nothing unless it is closed.
                if (isEntityVisible(entity))
                    switch (entity.Type)
                    {
                        case EntityType.Circle:
                            closedEntitiesCount++;
                            break;
                        case EntityType.Ellipse:
                            if (!((Ellipse)entity).IsFullEllipse)
                            {
                                points.Add(Vector2.Round(((Ellipse)entity).StartPoint.ToVector2(), round_precision));
                                points.Add(Vector2.Round(((Ellipse)entity).EndPoint.ToVector2(), round_precision));
                            }
                            else
                                closedEntitiesCount++;
                            break;
                        case EntityType.Line:
                            points.Add(Vector2.Round(((Line)entity).StartPoint.ToVector2(), round_precision));
                            points.Add(Vector2.Round(((Line)entity).EndPoint.ToVector2(), round_precision));
                            break;
                        case EntityType.Arc:
                            points.Add(Vector2.Round(((Arc)entity).StartPoint.ToVector2(), round_precision));
                            points.Add(Vector2.Round(((Arc)entity).EndPoint.ToVector2(), round_precision));
                            break;
                        case EntityType.LightWeightPolyline:
                            if (!((LwPolyline)entity).IsClosed)
                            {
                                points.Add(Vector2.Round(((LwPolyline)entity).Vertexes[0].Position, round_precision));
                                points.Add(Vector2.Round(((LwPolyline)entity).Vertexes[((LwPolyline)entity).Vertexes.Count - 1].Position, round_precision));
                            }
                            else
                                closedEntitiesCount++;
                            break;
                        case EntityType.Polyline:
                            if (!((Polyline)entity).IsClosed)
                            {
                                points.Add(Vector2.Round(((Polyline)entity).Vertexes[0].Position.ToVector2(), round_precision));
                                points.Add(Vector2.Round(((Polyline)entity).Vertexes[((Polyline)entity).Vertexes.Count - 1].Position.ToVector2(), round_precision));
                            }
                            else
                                closedEntitiesCount++;
                            break;
                        case EntityType.Spline:
                            if (!((Spline)entity).IsClosed)
                            {
                                points.Add(Vector2.Round(((Spline)entity).ControlPoints[0].Position.ToVector2(), round_precision));
                                points.Add(Vector2.Round(((Spline)entity).ControlPoints[((Spline)entity).ControlPoints.Count - 1].Position.ToVector2(), round_precision));
                            }
                            else
                                closedEntitiesCount++;
                            break;
                        case EntityType.MLine:
                            var ml = (MLine)entity;
                            if (ml.IsClosed)
                                closedEntitiesCount++;
                            break;
                    }
            }
            // One closed entity on its own is a closed outline; two or more mean several outlines,
            // so the result is false.
            if (closedEntitiesCount == 1)
                return true;
            else if (closedEntitiesCount > 1)
                return false;

            // The value -1 means the count was not computed. With two or fewer end points, meaning
            // one open piece or none, it stays -1 and the method returns false.
            var openPointsCount = -1;
            if (points.Count > 2)
            {
                // CountPointMultiplicity gives how often each point occurs, and a point seen once
                // is a dangling end. Example: lines A-B, B-C and C-A give A, B and C twice each,
                // so there are no dangling ends and the outline is closed. Removing C-A leaves A
                // and C once each.
                var cpm = CountPointMultiplicity(points);
                var li = new List<Vector2>();

                foreach (var kvp in cpm)
                {
                    if (kvp.Value == 1)
                    {
                        foreach (var point in points)
                        {
                            // Each single-use key is matched back to an original point rounded
                            // with the drawing precision; at most one point per key goes into li,
                            // and only the count of li is used.
                            if (kvp.Key == Vector2.Round(point, precision))
                            {
                                li.Add(point);
                                break;
                            }
                        }
                    }
                }
                openPointsCount = li.Count();
            }
            // The outline is closed only when no dangling end was found.
            if (openPointsCount == 0)
                return true;

            return false;
        }
        /// <summary>
        /// Returns the entities whose measure falls below epsilon, which defaults to 10^-LUprec
        /// when not given. Each type is measured its own way: length, area, the extents diagonal,
        /// the dimension's measurement, or empty text. Entity types without a case are never
        /// returned.
        /// </summary>
        public static List<EntityObject> ZeroLenghtEntities(IEnumerable<EntityObject> Entities, double? epsilon = null)
        {
            var entities = new List<EntityObject>();

            if (epsilon == null) epsilon = Math.Pow(10, -LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec);

            foreach (var entity in Entities)
            {
                switch (entity.Type)
                {
                    case EntityType.Line:
                        var line = (Line)entity;
                        if (line.Lenght < epsilon) entities.Add(line);
                        break;
                    case EntityType.MLine:
                        var mline = (MLine)entity;
                        // An MLine is exploded into pieces, which are joined into an open
                        // LwPolyline, and that polyline's length is compared.
                        var poly = new LwPolyline(mline.Explode(), false, 100);
                        if (poly.Lenght < epsilon) entities.Add(mline);
                        break;
                    case EntityType.Arc:
                        var arc = (Arc)entity;
                        if (arc.Lenght < epsilon) entities.Add(arc);
                        // An arc is also listed when its start and end angles match within
                        // epsilon; an arc that meets both tests is added twice, so the list can
                        // contain the same arc twice.
                        if (Math.Abs(arc.StartAngle - arc.EndAngle) < epsilon) entities.Add(arc);
                        break;
                    case EntityType.Circle:
                        var circle = (Circle)entity;
                        if (circle.Lenght < epsilon) entities.Add(circle);
                        break;
                    case EntityType.Ellipse:
                        var ellipse = (Ellipse)entity;
                        if (ellipse.Lenght < epsilon) entities.Add(ellipse);
                        break;
                    case EntityType.LightWeightPolyline:
                        var lw = (LwPolyline)entity;
                        if (lw.Lenght < epsilon) entities.Add(lw);
                        break;
                    case EntityType.Polyline:
                        var pl = (Polyline)entity;
                        if (pl.Lenght < epsilon) entities.Add(pl);
                        break;
                    case EntityType.Spline:
                        var sp = (Spline)entity;
                        // A spline's length is taken from a polyline approximation of it.
                        if (sp.ToPolyline(100).Lenght < epsilon) entities.Add(sp);
                        break;
                    case EntityType.Solid:
                        var solid = (Solid)entity;
                        if (solid.Area < epsilon) entities.Add(solid);
                        break;
                    case EntityType.Ole2Frame:
                        var ole = (Ole2Frame)entity;
                        if (ole.Area < epsilon) entities.Add(ole);
                        break;
                    case EntityType.Trace:
                        var trace = (Trace)entity;
                        if (trace.Lenght < epsilon) entities.Add(trace);
                        break;
                    case EntityType.Image:
                        var image = (Image)entity;
                        if (image.Area < epsilon) entities.Add(image);
                        break;

                    case EntityType.Hatch:
                        var hatch = (Hatch)entity;
                        // Hatches, inserts and leaders are judged by the distance between their
                        // min and max extension corners, so they qualify only when their extents
                        // shrink to about one point.
                        if (Vector3.Distance(hatch.MinExtension, hatch.MaxExtension) < epsilon) entities.Add(hatch);
                        break;
                    case EntityType.Helix:
                        var helix = (Helix)entity;
                        if (helix.Lenght < epsilon) entities.Add(helix);
                        break;
                    case EntityType.Insert:
                        var insert = (Insert)entity;
                        if (Vector3.Distance(insert.MinExtension, insert.MaxExtension) < epsilon) entities.Add(insert);
                        break;
                    case EntityType.Leader:
                        var leader = (Leader)entity;
                        if (Vector3.Distance(leader.MinExtension, leader.MaxExtension) < epsilon) entities.Add(leader);
                        break;
                    case EntityType.Dimension:
                        var dimension = (Dimension)entity;
                        // A dimension counts as degenerate when its measured value is below
                        // epsilon.
                        if (dimension.Measurement < epsilon) entities.Add(dimension);
                        break;
                    case EntityType.Text:
                        var text = (Text)entity;
                        // Text and MText qualify when they have no characters or a height of
                        // exactly zero; epsilon is not used for them.
                        if (text.Value.Length == 0 || text.Height == 0.0) entities.Add(text);
                        break;
                    case EntityType.MText:
                        var mtext = (MText)entity;
                        if (mtext.Value.Length == 0 || mtext.Height == 0.0) entities.Add(mtext);
                        break;
                }
            }
            return entities;
        }
        /// <summary>
        /// Lists the visible entities that have an end at a point reported by NotConnectedPoints,
        /// each entity at most once. Returns an empty list at once when there are no such points.
        /// Circles, full ellipses, closed polylines and closed splines have no ends and are never
        /// listed.
        /// </summary>
        public static List<EntityObject> NotConnectedEntities(IEnumerable<EntityObject> Entities)
        {
            List<EntityObject> notConnectedEntities = new List<EntityObject>();
            var notConnectedPoints = MathHelper.NotConnectedPoints(Entities);            

            if (notConnectedPoints.Count == 0)
                return notConnectedEntities;

            // The tolerance is set to 10^-LUprec for the matching below and reset to 1e-06 before
            // the final return.
            MathHelper.Epsilon = Math.Pow(10, -LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec);

            foreach (var e in Entities)
            {
                if (isEntityVisible(e))
                {
                    switch (e.Type)
                    {
                        case EntityType.Ellipse:
                            var ellipse = (Ellipse)e;

                            // Ellipse ends are recomputed from the ellipse rather than read:
                            // point(t) = center + 0.5*(Major*cos t*cos r - Minor*sin t*sin r,
                            // Major*cos t*sin r + Minor*sin t*cos r). The 0.5 turns the full axis
                            // lengths into semi-axes. Rotation is converted from degrees;
                            // StartAngle and EndAngle go to Sin and Cos as they stand. Example:
                            // Major 4, Minor 2, r=0, t=0 gives center + (2, 0).
                            double rotation = ellipse.Rotation * DegToRad;
                            double sinRotation = Math.Sin(rotation);
                            double cosRotation = Math.Cos(rotation);

                            if (!ellipse.IsFullEllipse)
                            {
                                double sinStartAngle = Math.Sin(ellipse.StartAngle);
                                double cosStartAngle = Math.Cos(ellipse.StartAngle);

                                double x1 = 0.5 * (ellipse.MajorAxis * cosStartAngle * cosRotation -
                                            ellipse.MinorAxis * sinStartAngle * sinRotation);
                                double y1 = 0.5 * (ellipse.MajorAxis * cosStartAngle * sinRotation +
                                            ellipse.MinorAxis * sinStartAngle * cosRotation);
                                Vector2 pont1 = new Vector2(x1, y1) + ellipse.Center.ToVector2();

                                double sinEndAngle = Math.Sin(ellipse.EndAngle);
                                double cosEndAngle = Math.Cos(ellipse.EndAngle);

                                double x2 = 0.5 * (ellipse.MajorAxis * cosEndAngle * cosRotation -
                                            ellipse.MinorAxis * sinEndAngle * sinRotation);
                                double y2 = 0.5 * (ellipse.MajorAxis * cosEndAngle * sinRotation +
                                            ellipse.MinorAxis * sinEndAngle * cosRotation);
                                Vector2 pont2 = new Vector2(x2, y2) + ellipse.Center.ToVector2();

                                // When both computed ends coincide, the ellipse is treated as
                                // closed and is not checked.
                                if (pont1 != pont2)
                                {
                                    // The second condition stops an entity from being added twice
                                    // when both of its ends are loose; every type below uses the
                                    // same pattern.
                                    if (notConnectedPoints.Contains(pont1) && !notConnectedEntities.Contains(e))
                                    {
                                        notConnectedEntities.Add(e);
                                    }
                                    if (notConnectedPoints.Contains(pont2) && !notConnectedEntities.Contains(e))
                                    {
                                        notConnectedEntities.Add(e);
                                    }
                                }
                            }
                            break;
                        case EntityType.Line:
                            if (notConnectedPoints.Contains(((Line)e).StartPoint.ToVector2()) && !notConnectedEntities.Contains(e))
                            {
                                notConnectedEntities.Add(e);
                            }
                            if (notConnectedPoints.Contains(((Line)e).EndPoint.ToVector2()) && !notConnectedEntities.Contains(e))
                            {
                                notConnectedEntities.Add(e);
                            }
                            break;
                        case EntityType.Arc:
                            if (notConnectedPoints.Contains(((Arc)e).StartPoint.ToVector2()) && !notConnectedEntities.Contains(e))
                            {
                                notConnectedEntities.Add(e);
                            }
                            if (notConnectedPoints.Contains(((Arc)e).EndPoint.ToVector2()) && !notConnectedEntities.Contains(e))
                            {
                                notConnectedEntities.Add(e);
                            }
                            break;
                        case EntityType.LightWeightPolyline:
                            // Only open polylines have loose ends, and their first and last vertex
                            // positions are checked.
                            if (!((LwPolyline)e).IsClosed)
                            {
                                if (notConnectedPoints.Contains(((LwPolyline)e).Vertexes.First().Position) && !notConnectedEntities.Contains(e))
                                {
                                    notConnectedEntities.Add(e);
                                }
                                if (notConnectedPoints.Contains(((LwPolyline)e).Vertexes.Last().Position) && !notConnectedEntities.Contains(e))
                                {
                                    notConnectedEntities.Add(e);
                                }
                            }
                            break;
                        case EntityType.Polyline:
                            if (!((Polyline)e).IsClosed)
                            {
                                if (notConnectedPoints.Contains(((Polyline)e).Vertexes.First().Position.ToVector2()) && !notConnectedEntities.Contains(e))
                                {
                                    notConnectedEntities.Add(e);
                                }
                                if (notConnectedPoints.Contains(((Polyline)e).Vertexes.Last().Position.ToVector2()) && !notConnectedEntities.Contains(e))
                                {
                                    notConnectedEntities.Add(e);
                                }
                            }
                            break;
                        case EntityType.Spline:
                            // Open splines are checked at their first and last control points, the
                            // same ends ClosedLoop collects for splines.
                            if (!((Spline)e).IsClosed)
                            {
                                if (notConnectedPoints.Contains(((Spline)e).ControlPoints.First().Position.ToVector2()) && !notConnectedEntities.Contains(e))
                                {
                                    notConnectedEntities.Add(e);
                                }
                                if (notConnectedPoints.Contains(((Spline)e).ControlPoints.Last().Position.ToVector2()) && !notConnectedEntities.Contains(e))
                                {
                                    notConnectedEntities.Add(e);
                                }
                            }
                            break;
                    }
                }
            }
            MathHelper.Epsilon = 1e-06;
            return notConnectedEntities;
        }
        /// <summary>
        /// Projects the point onto the arc's whole circle: Atan2 gives the angle from center to
        /// point, stored in distance, and the point at that angle on the radius is returned. The
        /// arc's start and end angles are not consulted. Example: center (0,0), radius 2 and point
        /// (3,4) give (1.2, 1.6).
        /// </summary>
        public static Vector2 NearestPointToArc(Arc arc, Vector2 point)
        {
            var center = arc.Center.ToVector2();
            var radius = arc.Radius;

            double distance = Math.Atan2(point.Y - center.Y, point.X - center.X);

            // Координаты ближайшей точки к дуге окружности
            double x = center.X + radius * Math.Cos(distance);
            double y = center.Y + radius * Math.Sin(distance);

            // Координаты ближайшей точки к окружности
            return new Vector2(x, y);
        }
        /// <summary>
        /// Finds the nearest point on the circle by scaling the vector from center to point to the
        /// radius. Example: center (0,0), radius 5 and point (6,8) give length 10 and result (3,4).
        /// A point exactly at the center gives length 0 and a NaN result.
        /// </summary>
        public static Vector2 NearestPointToCircle(Circle circle, Vector2 point)
        {
            var center = circle.Center.ToVector2();
            var radius = circle.Radius;

            // Вычисляем векторы от центра окружности к точке и к центру окружности
            double dx = point.X - center.X;
            double dy = point.Y - center.Y;

            // Нормализуем векторы
            double length = Math.Sqrt(dx * dx + dy * dy);

            // Вычисляем координаты ближайшей точки на окружности
            double x = center.X + radius * dx / length;
            double y = center.Y + radius * dy / length;

            // Возвращаем координаты ближайшей точки на окружности
            return new Vector2(x, y);
        }

        /// <summary>
        /// Returns the vertex count of an LwPolyline or a Polyline, and 0 for any other entity
        /// type.
        /// </summary>
        public static int PolylineVertexesNUmber(EntityObject Polyline)
        {
            int VertexesNumber = 0;
            switch (Polyline.Type)
            {
                case EntityType.LightWeightPolyline:
                    VertexesNumber = ((LwPolyline)Polyline).Vertexes.Count;
                    break;
                case EntityType.Polyline:
                    VertexesNumber = ((Polyline)Polyline).Vertexes.Count;
                    break;
                default:
                    VertexesNumber = 0;
                    break;
            }
            return VertexesNumber;
        }
    }
}
