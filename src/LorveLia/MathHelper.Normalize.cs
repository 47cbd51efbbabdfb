/*
 * Computes where lines, circles, arcs and ellipses meet, chains entities that touch end to end
 * into a contour, and converts between circles or arcs and polylines that trace them. The helpers
 * that return an int give a count of 0, 1 or 2 and pass the points in out parameters, with
 * Vector2.NaN marking points that are missing. Several steps round values to the drawing's LUprec
 * decimals, read from myDXF.DXF.DrawingVariables, so values that differ only past that precision
 * compare equal. Contour also changes the static Epsilon while it searches. NormalizePolyline
 * passes a polyline that IsSelfIntersectingPolyline flags to a rebuild helper; the lightweight one
 * is defined at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorveLia.Entities;
using static LorveLia.LorveLiaControl;

namespace LorveLia
{
    public partial class MathHelper
    {
        /// <summary>
        /// Treats both as full circles and returns 0 for circles too far apart, one inside the
        /// other, or identical; otherwise it returns 2. At tangency, for example radius 5 and 5
        /// with d = 10, halfChord is 0, so both outs hold the same point and the count is still 2.
        /// </summary>
        internal static int _FindCircleCircleIntersections(Circle circle0, Circle circle1, out Vector2 intersection1, out Vector2 intersection2)
        {
            // d is the distance between the centers and sets which of the three rejection cases
            // below applies.
            double d = System.Math.Sqrt(System.Math.Pow(circle0.Center.X - circle1.Center.X, 2.0) + System.Math.Pow(circle0.Center.Y - circle1.Center.Y, 2.0));
            if (d > circle0.Radius + circle1.Radius)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }

            if (d < System.Math.Abs(circle0.Radius - circle1.Radius))
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }

            // This is reached only when d lies within the two limits above; d = 0 with equal radii
            // means the two circles coincide, so no finite set of points exists.
            if (d == 0.0 && circle0.Radius == circle1.Radius)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }

            // Here d is always above zero: concentric circles with different radii return at the
            // containment check and equal ones at the identity check. Example: centers (0,0) and
            // (8,0), both radius 5, give centerToChord 4 and halfChord 3, so the points are (4,-3) and
            // (4,3).
            double centerToChord = (circle0.Radius * circle0.Radius - circle1.Radius * circle1.Radius + d * d) / (2.0 * d);
            double halfChord = System.Math.Sqrt(circle0.Radius * circle0.Radius - centerToChord * centerToChord);
            // (x, y) is the foot of the chord on the line joining the centers; the two points step
            // halfChord from it along the unit perpendicular, once in each direction.
            double x = circle0.Center.X + centerToChord * (circle1.Center.X - circle0.Center.X) / d;
            double y = circle0.Center.Y + centerToChord * (circle1.Center.Y - circle0.Center.Y) / d;
            intersection1 = new Vector2(x + halfChord * (circle1.Center.Y - circle0.Center.Y) / d, y - halfChord * (circle1.Center.X - circle0.Center.X) / d);
            intersection2 = new Vector2(x - halfChord * (circle1.Center.Y - circle0.Center.Y) / d, y + halfChord * (circle1.Center.X - circle0.Center.X) / d);
            return 2;
        }

        /// <summary>
        /// Same geometry as the circle version, applied to the arcs' full circles: StartAngle and
        /// EndAngle are not read, so points outside either arc's span are still returned. A count
        /// of 1 means both points came out equal, and 2 means both are numbers.
        /// </summary>
        internal static int _FindArcArcIntersections(Arc Arc0, Arc Arc1, out Vector2 Intersection1, out Vector2 Intersection2)
        {
            double d = System.Math.Sqrt(System.Math.Pow(Arc0.Center.X - Arc1.Center.X, 2.0) + System.Math.Pow(Arc0.Center.Y - Arc1.Center.Y, 2.0));
            if (d > Arc0.Radius + Arc1.Radius)
            {
                Intersection1 = Vector2.NaN;
                Intersection2 = Vector2.NaN;
                return 0;
            }

            if (d < System.Math.Abs(Arc0.Radius - Arc1.Radius))
            {
                Intersection1 = Vector2.NaN;
                Intersection2 = Vector2.NaN;
                return 0;
            }

            if (d == 0.0 && Arc0.Radius == Arc1.Radius)
            {
                Intersection1 = Vector2.NaN;
                Intersection2 = Vector2.NaN;
                return 0;
            }

            double centerToChord = (Arc0.Radius * Arc0.Radius - Arc1.Radius * Arc1.Radius + d * d) / (2.0 * d);
            // Rounding Arc0's radius to LUprec decimals, together with the clamp at 0, turns a
            // near-tangent case into an exact one. With LUprec 4, a radius of 5.00003 and a
            // centerToChord of 5.00001 round to 5.0, the negative difference clamps to 0,
            // halfChord is 0 and the count becomes 1. Math.Round throws if LUprec is outside 0 to
            // 15.
            double roundedRadius = System.Math.Round(Arc0.Radius, (int)myDXF.DXF.DrawingVariables.LUprec);
            double halfChord = System.Math.Sqrt(System.Math.Max(0.0, roundedRadius * roundedRadius - centerToChord * centerToChord));
            double x = Arc0.Center.X + centerToChord * (Arc1.Center.X - Arc0.Center.X) / d;
            double y = Arc0.Center.Y + centerToChord * (Arc1.Center.Y - Arc0.Center.Y) / d;
            Intersection1 = new Vector2(x + halfChord * (Arc1.Center.Y - Arc0.Center.Y) / d, y - halfChord * (Arc1.Center.X - Arc0.Center.X) / d);
            Intersection2 = new Vector2(x - halfChord * (Arc1.Center.Y - Arc0.Center.Y) / d, y + halfChord * (Arc1.Center.X - Arc0.Center.X) / d);
            // A halfChord of 0 makes both formulas give the same point, so it is reported once.
            if (Intersection1 == Intersection2)
            {
                return 1;
            }

            if (!double.IsNaN(Intersection1.X) && !double.IsNaN(Intersection2.X))
            {
                return 2;
            }

            if (double.IsNaN(Intersection1.X) && !double.IsNaN(Intersection2.X))
            {
                Intersection1 = Intersection2;
                Intersection2 = Vector2.NaN;
            }

            return 0;
        }

        /// <summary>
        /// Uses the arc's circle as the first circle and has no distance checks; instead, the
        /// no-intersection cases come out as NaN. Concentric centers divide by d = 0 and give
        /// infinite or NaN terms, while circles too far apart or nested give a negative value under
        /// the root, which Math.Sqrt turns into NaN. Both points are then NaN and 0 is returned.
        /// </summary>
        internal static int _FindArcCircleIntersections(Circle circle, Arc arc, out Vector2 intersection1, out Vector2 intersection2)
        {
            double dx = arc.Center.X - circle.Center.X;
            double dy = arc.Center.Y - circle.Center.Y;
            double d = System.Math.Sqrt(System.Math.Pow(dx, 2.0) + System.Math.Pow(dy, 2.0));
            double centerToChord = (arc.Radius * arc.Radius - circle.Radius * circle.Radius + d * d) / (2.0 * d);
            // Rounding both centerToChord and the radius to LUprec decimals lets near-tangent
            // pairs meet exactly. With LUprec 3, 4.0002 and 4.0001 both become 4.0, halfChord is
            // 0, and two equal points return 2.
            centerToChord = System.Math.Round(centerToChord, (int)myDXF.DXF.DrawingVariables.LUprec);
            double roundedRadius = System.Math.Round(arc.Radius, (int)myDXF.DXF.DrawingVariables.LUprec);
            double halfChord = System.Math.Sqrt(System.Math.Pow(roundedRadius, 2.0) - System.Math.Pow(centerToChord, 2.0));
            double x = arc.Center.X + centerToChord * (circle.Center.X - arc.Center.X) / d;
            double y = arc.Center.Y + centerToChord * (circle.Center.Y - arc.Center.Y) / d;
            intersection1 = new Vector2(x + halfChord * (circle.Center.Y - arc.Center.Y) / d, y - halfChord * (circle.Center.X - arc.Center.X) / d);
            intersection2 = new Vector2(x - halfChord * (circle.Center.Y - arc.Center.Y) / d, y + halfChord * (circle.Center.X - arc.Center.X) / d);
            if (double.IsNaN(intersection1.X) && double.IsNaN(intersection2.X))
            {
                return 0;
            }

            if (!double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X))
            {
                return 2;
            }

            if (double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X))
            {
                intersection1 = intersection2;
                intersection2 = Vector2.NaN;
            }

            return 1;
        }

        /// <summary>
        /// Writes the line as Start + t*(End - Start) and solves |P - Center|² = r², that is a*t² +
        /// b*t + c = 0. t is not limited to 0..1, so the line counts as infinite. Example: a line
        /// from (-10,0) to (10,0) and a circle at the origin with radius 5 give a = 400, b = -400,
        /// c = 75 and discriminant 40000. Then t is 0.75 and 0.25, so intersection1 is (5,0) and
        /// intersection2 is (-5,0).
        /// </summary>
        internal static int _FindLineCircleIntersections(Circle circle, Line line, out Vector2 intersection1, out Vector2 intersection2)
        {
            double dx = line.EndPoint.X - line.StartPoint.X;
            double dy = line.EndPoint.Y - line.StartPoint.Y;
            double a = dx * dx + dy * dy;
            double b = 2.0 * (dx * (line.StartPoint.X - circle.Center.X) + dy * (line.StartPoint.Y - circle.Center.Y));
            double c = (line.StartPoint.X - circle.Center.X) * (line.StartPoint.X - circle.Center.X) + (line.StartPoint.Y - circle.Center.Y) * (line.StartPoint.Y - circle.Center.Y) - circle.Radius * circle.Radius;
            // Rounding to 4 decimals makes any discriminant within 5E-5 of zero count as a
            // tangent, so tiny negatives from rounding error give a touch point instead of a miss.
            double discriminant = System.Math.Round(b * b - 4.0 * a * c, 4);
            // A start and end closer than about 3E-4 make a degenerate line. It reports no
            // intersection, which also keeps the division by 2*a below from dividing by zero.
            if (a <= 1E-07 || discriminant < 0.0)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }

            if (discriminant == 0.0)
            {
                // The double root is at t = -b / (2a), the point on the line nearest the center.
                double tangentT = -b / (2.0 * a);
                intersection1 = new Vector2(line.StartPoint.X + tangentT * dx, line.StartPoint.Y + tangentT * dy);
                intersection2 = Vector2.NaN;
                return 1;
            }

            // The root is cast to float, so t keeps only about seven significant digits before it
            // scales dx and dy. intersection1 takes the larger root, the point further along
            // toward EndPoint.
            double t = (float)((0.0 - b + System.Math.Sqrt(discriminant)) / (2.0 * a));
            intersection1 = new Vector2(line.StartPoint.X + t * dx, line.StartPoint.Y + t * dy);
            t = (float)((0.0 - b - System.Math.Sqrt(discriminant)) / (2.0 * a));
            intersection2 = new Vector2(line.StartPoint.X + t * dx, line.StartPoint.Y + t * dy);
            return 2;
        }

        /// <summary>
        /// Passes each line to FindIntersection as its start point and its Direction, both reduced
        /// to 2D with ToVector2. FindIntersection decides the result, including what parallel lines
        /// give.
        /// </summary>
        internal static Vector2 _FindLineLineIntersection(Line Line1, Line Line2)
        {
            return MathHelper.FindIntersection(Line1.StartPoint.ToVector2(), Line1.Direction.ToVector2(), Line2.StartPoint.ToVector2(), Line2.Direction.ToVector2());
        }

        /// <summary>
        /// Solves the same quadratic as the circle version after mapping the line into a space
        /// where the ellipse is a circle of radius MajorAxis / 2. Example: center at the origin,
        /// Rotation 0, MajorAxis 10, MinorAxis 4, and a line from (0,-10) to (0,10). These give
        /// scale 2.5, a = 2500, b = -2500, c = 600 and discriminant 250000. Then t is 0.6 and 0.4,
        /// so the points are (0,2) and (0,-2).
        /// </summary>
        internal static int _FindLineEllipseIntersections(Ellipse ellipse, Line line, out Vector2 intersection1, out Vector2 intersection2, bool edgeLine = true, bool edgeArc = true)
        {
            double dx = line.EndPoint.X - line.StartPoint.X;
            double dy = line.EndPoint.Y - line.StartPoint.Y;
            // The line is taken into the ellipse's axes, scaled so that the ellipse becomes a circle
            // of half the major axis. The parameter t along the line is the same in both.
            double cos = Math.Cos(ellipse.Rotation * DegToRad), sin = Math.Sin(ellipse.Rotation * DegToRad), scale = ellipse.MajorAxis / ellipse.MinorAxis;
            double sx = line.StartPoint.X - ellipse.Center.X, sy = line.StartPoint.Y - ellipse.Center.Y;
            // Each vector is rotated by the negative angle, as (x cos + y sin, y cos - x sin), so
            // the axis at Rotation lands on x. Only the y part, across that axis, is stretched.
            // ex, ey carries the start offset from the center, while ldx, ldy carries the
            // direction with no translation.
            double ex = sx * cos + sy * sin, ey = (sy * cos - sx * sin) * scale, ldx = dx * cos + dy * sin, ldy = (dy * cos - dx * sin) * scale;
            double a = ldx * ldx + ldy * ldy;
            double b = 2.0 * (ldx * ex + ldy * ey);
            // MajorAxis is used as a full length, so MajorAxis²/4 is the squared radius of the
            // stretched circle.
            double c = ex * ex + ey * ey - ellipse.MajorAxis * ellipse.MajorAxis / 4.0;
            double discriminant = System.Math.Round(b * b - 4.0 * a * c, 4);
            // The 1E-07 cutoff is tested on the stretched direction, so it depends on the axis
            // ratio as well as on the line's length.
            if (a <= 1E-07 || discriminant < 0.0)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }

            if (discriminant == 0.0)
            {
                double tangentT = -b / (2.0 * a);
                intersection1 = new Vector2(line.StartPoint.X + tangentT * dx, line.StartPoint.Y + tangentT * dy);
                intersection2 = Vector2.NaN;
                return 1;
            }

            double t = (float)((0.0 - b + System.Math.Sqrt(discriminant)) / (2.0 * a));
            intersection1 = new Vector2(line.StartPoint.X + t * dx, line.StartPoint.Y + t * dy);
            t = (float)((0.0 - b - System.Math.Sqrt(discriminant)) / (2.0 * a));
            intersection2 = new Vector2(line.StartPoint.X + t * dx, line.StartPoint.Y + t * dy);
            return 2;
        }

        /// <summary>
        /// Solves the line-circle quadratic on the arc's full circle. If asked, it then drops
        /// points off the arc (edgeArc false) or off the segment (edgeLine false), judged by
        /// whether PointOnArc2D or PointOnLine2D is zero within 0.001 for that point. With both
        /// flags at their default true, no point is dropped.
        /// </summary>
        internal static int _FindLineArcIntersections(Arc arc, Line line, out Vector2 intersection1, out Vector2 intersection2, bool edgeLine = true, bool edgeArc = true)
        {
            double dx = line.EndPoint.X - line.StartPoint.X;
            double dy = line.EndPoint.Y - line.StartPoint.Y;
            double a = dx * dx + dy * dy;
            double b = 2.0 * (dx * (line.StartPoint.X - arc.Center.X) + dy * (line.StartPoint.Y - arc.Center.Y));
            double c = (line.StartPoint.X - arc.Center.X) * (line.StartPoint.X - arc.Center.X) + (line.StartPoint.Y - arc.Center.Y) * (line.StartPoint.Y - arc.Center.Y) - arc.Radius * arc.Radius;
            double discriminant = System.Math.Round(b * b - 4.0 * a * c, 4);
            if (a <= 1E-07 || discriminant < 0.0)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }

            if (discriminant == 0.0)
            {
                // The tangent case returns here, so the edgeArc and edgeLine filters below see
                // only two-point results.
                double tangentT = -b / (2.0 * a);
                intersection1 = new Vector2(line.StartPoint.X + tangentT * dx, line.StartPoint.Y + tangentT * dy);
                intersection2 = Vector2.NaN;
                return 1;
            }

            double t = (float)((0.0 - b + System.Math.Sqrt(discriminant)) / (2.0 * a));
            intersection1 = new Vector2(line.StartPoint.X + t * dx, line.StartPoint.Y + t * dy);
            t = (float)((0.0 - b - System.Math.Sqrt(discriminant)) / (2.0 * a));
            intersection2 = new Vector2(line.StartPoint.X + t * dx, line.StartPoint.Y + t * dy);
            if (double.IsNaN(intersection1.X) && double.IsNaN(intersection2.X))
            {
                return 0;
            }

            if (!edgeArc)
            {
                // The point is lifted to 3D with ToVector3 for the test, and the final argument
                // 0.0 is passed unchanged.
                if (!IsZero(PointOnArc2D(intersection1.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle, 0.0), 0.001))
                {
                    intersection1 = Vector2.NaN;
                }

                if (!IsZero(PointOnArc2D(intersection2.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle, 0.0), 0.001))
                {
                    intersection2 = Vector2.NaN;
                }
            }

            if (!edgeLine)
            {
                if (!IsZero(PointOnLine2D(intersection1.ToVector3(), line.StartPoint, line.EndPoint), 0.001))
                {
                    intersection1 = Vector2.NaN;
                }

                if (!IsZero(PointOnLine2D(intersection2.ToVector3(), line.StartPoint, line.EndPoint), 0.001))
                {
                    intersection2 = Vector2.NaN;
                }
            }

            // After filtering, a lone surviving point is moved into intersection1, so a count of 1
            // always refers to the first out.
            if (!double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X))
            {
                return 2;
            }

            if (double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X))
            {
                intersection1 = intersection2;
                intersection2 = Vector2.NaN;
            }

            return double.IsNaN(intersection1.X) ? 0 : 1;
        }

        /// <summary>
        /// Starts from Entity and scans the visible members of Entities over and over. On each scan
        /// it appends any open entity whose rounded start or end point equals one of the chain's
        /// two free ends. It stops once ClosedLoop reports the chain closed or after 1000 passes,
        /// so a chain that never closes runs all 1000 passes. A null Entity gives an empty list.
        /// </summary>
        internal static List<EntityObject> Contour(IEnumerable<EntityObject> Entities, EntityObject Entity)
        {
            List<EntityObject> chain = new List<EntityObject>();
            if (Entity == null)
            {
                return chain;
            }

            // This runs before any rounding or search and returns the collection's only element,
            // even when that element is not Entity.
            if (Entities.Count() == 1)
            {
                chain.Add(Entities.First());
                return chain;
            }

            if (Entity == null)
            {
                return chain;
            }

            // LUprec sets the decimals for rounding endpoints. The static Epsilon becomes one unit
            // in that decimal place, for example 1E-4 for LUprec 4, and the end of the search sets
            // it back to 1E-06.
            int precision = (int)myDXF.DXF.DrawingVariables.LUprec;
            Epsilon = System.Math.Pow(10.0, -precision);
            Vector3 chainStart = default(Vector3);
            Vector3 chainEnd = default(Vector3);
            // chainStart and chainEnd track the chain's two free ends. Closed or full shapes, circles
            // and MLines are complete on their own and return straight away, and unsupported types
            // return an empty list.
            switch (Entity.Type)
            {
                case EntityType.Line:
                {
                    chainStart = ((Line)Entity).StartPoint;
                    chainEnd = ((Line)Entity).EndPoint;
                    chain.Add(Entity);
                    break;
                }
                case EntityType.Arc:
                {
                    chainStart = ((Arc)Entity).StartPoint;
                    chainEnd = ((Arc)Entity).EndPoint;
                    chain.Add(Entity);
                    break;
                }
                case EntityType.Circle:
                    chain.Add(Entity);
                    return chain;
                case EntityType.Ellipse:
                    if (((Ellipse)Entity).IsFullEllipse)
                    {
                        chain.Add(Entity);
                        return chain;
                    }

                    chainStart = ((Ellipse)Entity).StartPoint;
                    chainEnd = ((Ellipse)Entity).EndPoint;
                    chain.Add(Entity);
                    break;
                case EntityType.LightWeightPolyline:
                    if (((LwPolyline)Entity).IsClosed)
                    {
                        chain.Add(Entity);
                        return chain;
                    }

                    chain.Add(Entity);
                    // Lightweight polyline positions are 2D; ToVector3 lifts them so they can be
                    // compared with the 3D ends of other types.
                    chainStart = ((LwPolyline)Entity).Vertexes[0].Position.ToVector3();
                    chainEnd = ((LwPolyline)Entity).Vertexes[^1].Position.ToVector3();
                    break;
                case EntityType.Polyline:
                    if (((Polyline)Entity).IsClosed)
                    {
                        chain.Add(Entity);
                        return chain;
                    }

                    chain.Add(Entity);
                    chainStart = ((Polyline)Entity).Vertexes[0].Position;
                    chainEnd = ((Polyline)Entity).Vertexes[^1].Position;
                    break;
                case EntityType.Spline:
                    if (((Spline)Entity).IsClosed)
                    {
                        chain.Add(Entity);
                        return chain;
                    }

                    chain.Add(Entity);
                    // A spline's ends are taken as its first and last control points, both here
                    // and in the scan below.
                    chainStart = ((Spline)Entity).ControlPoints[0].Position;
                    chainEnd = ((Spline)Entity).ControlPoints[^1].Position;
                    break;
                case EntityType.MLine:
                    chain.Add(Entity);
                    return chain;
                default:
                    return chain;
            }

            // Rounding lets ends that agree to precision places match by exact equality below.
            // With precision 3, 2.0004 and 1.9996 both become 2.0.
            chainStart = new Vector3(System.Math.Round(chainStart.X, precision), System.Math.Round(chainStart.Y, precision), System.Math.Round(chainStart.Z, precision));
            chainEnd = new Vector3(System.Math.Round(chainEnd.X, precision), System.Math.Round(chainEnd.Y, precision), System.Math.Round(chainEnd.Z, precision));
            List<EntityObject> visibleEntities = new List<EntityObject>();
            foreach (EntityObject allEntity in Entities)
            {
                // Hidden entities are never joined; the starting Entity is already in the chain
                // whether it is visible or not.
                if (isEntityVisible(allEntity))
                {
                    visibleEntities.Add(allEntity);
                }
            }

            int passes = 0;
            while (!ClosedLoop(chain) && passes < 1000)
            {
                passes++;
                foreach (EntityObject candidate in visibleEntities)
                {
                    // Both ends stay null for circles, full ellipses, closed polylines and
                    // splines, those with fewer than two vertexes or control points, and any type
                    // not listed, so all of these are skipped.
                    Vector3? candidateStart = null;
                    Vector3? candidateEnd = null;
                    switch (candidate.Type)
                    {
                        case EntityType.Line:
                        {
                            Line line = (Line)candidate;
                            candidateStart = Vector3.Round(line.StartPoint, precision);
                            candidateEnd = Vector3.Round(line.EndPoint, precision);
                            break;
                        }
                        case EntityType.Arc:
                        {
                            Arc arc = (Arc)candidate;
                            candidateStart = Vector3.Round(arc.StartPoint, precision);
                            candidateEnd = Vector3.Round(arc.EndPoint, precision);
                            break;
                        }
                        case EntityType.Ellipse:
                        {
                            Ellipse ellipse = (Ellipse)candidate;
                            if (!ellipse.IsFullEllipse)
                            {
                                candidateStart = Vector3.Round(ellipse.StartPoint, precision);
                                candidateEnd = Vector3.Round(ellipse.EndPoint, precision);
                            }

                            break;
                        }
                        case EntityType.LightWeightPolyline:
                        {
                            LwPolyline lwPolyline = (LwPolyline)candidate;
                            if (!lwPolyline.IsClosed && lwPolyline.Vertexes.Count > 1)
                            {
                                candidateStart = Vector3.Round(lwPolyline.Vertexes[0].Position.ToVector3(), precision);
                                candidateEnd = Vector3.Round(lwPolyline.Vertexes.Last().Position.ToVector3(), precision);
                            }

                            break;
                        }
                        case EntityType.Polyline:
                        {
                            Polyline polyline = (Polyline)candidate;
                            if (!polyline.IsClosed && polyline.Vertexes.Count > 1)
                            {
                                candidateStart = Vector3.Round(polyline.Vertexes[0].Position, precision);
                                candidateEnd = Vector3.Round(polyline.Vertexes.Last().Position, precision);
                            }

                            break;
                        }
                        case EntityType.Spline:
                        {
                            Spline spline = (Spline)candidate;
                            if (!spline.IsClosed && spline.ControlPoints.Count > 1)
                            {
                                candidateStart = Vector3.Round(spline.ControlPoints[0].Position, precision);
                                candidateEnd = Vector3.Round(spline.ControlPoints.Last().Position, precision);
                            }

                            break;
                        }
                    }

                    // chain.Contains stops any entity, including the starting one, from being
                    // added twice.
                    if (candidateStart.HasValue && candidateEnd.HasValue && !chain.Contains(candidate))
                    {
                        // The free start is tried before the free end, and a match replaces that
                        // end with the candidate's other end. Example: a chain from A to B that
                        // meets a line from C to A gets C as its new start, so the next piece must
                        // touch C or B.
                        if (chainStart == candidateStart.Value)
                        {
                            chainStart = candidateEnd.Value;
                            chain.Add(candidate);
                        }
                        else if (chainStart == candidateEnd.Value)
                        {
                            chainStart = candidateStart.Value;
                            chain.Add(candidate);
                        }
                        else if (chainEnd == candidateStart.Value)
                        {
                            chainEnd = candidateEnd.Value;
                            chain.Add(candidate);
                        }
                        else if (chainEnd == candidateEnd.Value)
                        {
                            chainEnd = candidateStart.Value;
                            chain.Add(candidate);
                        }
                    }
                }
            }

            Epsilon = 1E-06;
            return chain;
        }

        /// <summary>
        /// Returns a Circle when the polyline traces one, otherwise null. Two vertexes with bulges
        /// of ±1 are two half circles, so the center is their midpoint and the radius is half their
        /// distance; for example, (0,0) and (10,0) give center (5,0) and radius 5. More than 12
        /// vertexes must form a closed polyline around PolygonCenter. Vertex counts from 3 to 12,
        /// and any other entity type, give null.
        /// </summary>
        public static Circle CirclePolyline2Circle(EntityObject Polyline)
        {
            // Comparisons use at most 2 decimals, or fewer if LUprec is lower, so a vertex at
            // 5.004 still matches radius 5.
            int precision = (int)myDXF.DXF.DrawingVariables.LUprec;
            if (precision > 2)
            {
                precision = 2;
            }

            if (Polyline.Type == EntityType.LightWeightPolyline)
            {
                LwPolyline lwPolyline = (LwPolyline)Polyline;
                if (lwPolyline.Vertexes.Count == 2 && System.Math.Abs(lwPolyline.Vertexes[0].Bulge) == 1.0 && System.Math.Abs(lwPolyline.Vertexes[1].Bulge) == 1.0)
                {
                    double radius = Vector2.Distance(lwPolyline.Vertexes[0].ToVector2(), lwPolyline.Vertexes[1].ToVector2()) / 2.0;
                    Vector2 center = Vector2.MidPoint(lwPolyline.Vertexes[0].ToVector2(), lwPolyline.Vertexes[1].ToVector2());
                    // Unlike the many-vertex result below, this Circle does not take Layer, Color
                    // or Thickness from the polyline.
                    return new Circle(center.ToVector3(), radius);
                }

                if (lwPolyline.Vertexes.Count > 12)
                {
                    if (!lwPolyline.IsClosed)
                    {
                        return null;
                    }

                    Vector2[] points = new Vector2[lwPolyline.Vertexes.Count];
                    for (int i = 0; i < lwPolyline.Vertexes.Count; i++)
                    {
                        points[i] = lwPolyline.Vertexes[i].Position;
                    }

                    // Unlike the Polyline branch, this center is not rounded, and any vertex off
                    // the radius rejects the shape.
                    Vector2 center = PolygonCenter(points);
                    double radius = Vector2.Distance(center, lwPolyline.Vertexes[0].ToVector2());
                    for (int j = 0; j < lwPolyline.Vertexes.Count; j++)
                    {
                        // Every vertex must lie at the first vertex's distance from the polygon
                        // center, compared at precision decimals.
                        if (System.Math.Round(Vector2.Distance(lwPolyline.Vertexes[j].ToVector2(), center), precision) != System.Math.Round(radius, precision))
                        {
                            return null;
                        }
                    }

                    return new Circle(center.ToVector3(), radius)
                    {
                        Layer = lwPolyline.Layer,
                        Color = lwPolyline.Color,
                        Thickness = lwPolyline.Thickness
                    };
                }
            }

            if (Polyline.Type == EntityType.Polyline)
            {
                Polyline polyline = (Polyline)Polyline;
                if (polyline.Vertexes.Count == 2 && System.Math.Abs(polyline.Vertexes[0].Bulge) == 1.0 && System.Math.Abs(polyline.Vertexes[1].Bulge) == 1.0)
                {
                    double radius = Vector2.Distance(polyline.Vertexes[0].Position.ToVector2(), polyline.Vertexes[1].Position.ToVector2()) / 2.0;
                    Vector2 center = Vector2.MidPoint(polyline.Vertexes[0].Position.ToVector2(), polyline.Vertexes[1].Position.ToVector2());
                    return new Circle(center.ToVector3(), radius);
                }

                if (polyline.Vertexes.Count > 12)
                {
                    if (!polyline.IsClosed)
                    {
                        return null;
                    }

                    Vector2[] points = new Vector2[polyline.Vertexes.Count];
                    for (int k = 0; k < polyline.Vertexes.Count; k++)
                    {
                        points[k] = polyline.Vertexes[k].Position.ToVector2();
                    }

                    // The center is rounded to precision decimals before the radius is measured
                    // from it to the first vertex.
                    Vector2 center = Vector2.Round(PolygonCenter(points), precision);
                    double radius = Vector2.Distance(center, polyline.Vertexes[0].Position.ToVector2());
                    // Off-radius vertices are tolerated here as long as all their distance ratios
                    // to the first radius agree at precision decimals. No mismatches at all also passes.
                    int mismatchCount = 0;
                    // Example with precision 2 and radius 5.00: vertexes at 5.10 and 5.10 both
                    // give ratio 1.02, the spread rounds to 0, and the circle is kept. Vertexes at
                    // 5.10 and 4.90 give 1.02 and 0.98, a spread of 0.04, so the result is null. A
                    // single mismatched vertex always passes, because its ratio is both the
                    // minimum and the maximum.
                    double minRatio = 1E+20;
                    double maxRatio = 1E-20;
                    for (int l = 0; l < polyline.Vertexes.Count; l++)
                    {
                        double distance = Vector2.Distance(polyline.Vertexes[l].Position.ToVector2(), center);
                        if (System.Math.Round(distance, precision) != System.Math.Round(radius, precision))
                        {
                            double ratio = System.Math.Round(distance, precision) / System.Math.Round(radius, precision);
                            if (ratio < minRatio)
                            {
                                minRatio = ratio;
                            }

                            if (ratio > maxRatio)
                            {
                                maxRatio = ratio;
                            }

                            mismatchCount++;
                        }
                    }

                    if (System.Math.Round(maxRatio - minRatio, precision) != 0.0 && mismatchCount > 0)
                    {
                        return null;
                    }

                    return new Circle(center.ToVector3(), radius)
                    {
                        Layer = polyline.Layer,
                        Color = polyline.Color,
                        Thickness = polyline.Thickness
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a closed two-vertex polyline on the horizontal diameter, and bulge -1 makes each
        /// segment a clockwise half circle. For example, center (5,0) with radius 5 gives vertexes
        /// (0,0) and (10,0), which the two-vertex case of CirclePolyline2Circle reads back as the
        /// same center and radius. Only the center's X and Y are used, and layer and color are not
        /// copied.
        /// </summary>
        public static LwPolyline Circle2CirclePolyline(Circle circle)
        {
            LwPolyline lwPolyline = new LwPolyline();
            List<LwPolylineVertex> vertexes = new List<LwPolylineVertex>();
            lwPolyline.IsClosed = true;
            vertexes.Add(new LwPolylineVertex(circle.Center.X - circle.Radius, circle.Center.Y, -1.0));
            vertexes.Add(new LwPolylineVertex(circle.Center.X + circle.Radius, circle.Center.Y, -1.0));
            lwPolyline.Vertexes = vertexes;
            return lwPolyline;
        }

        /// <summary>
        /// Collects only vertex positions, ignoring bulges, from either polyline kind and asks
        /// PointsOnArc to fit an arc through them. It needs more than 3 vertexes; a failed fit, a
        /// shorter polyline, or any other entity type gives null.
        /// </summary>
        public static Arc ArcPolyline2Arc(EntityObject Polyline)
        {
            List<Vector2> points = new List<Vector2>();
            int vertexCount = 0;
            if (Polyline.Type == EntityType.LightWeightPolyline)
            {
                LwPolyline lwPolyline = (LwPolyline)Polyline;
                for (int i = 0; i < lwPolyline.Vertexes.Count; i++)
                {
                    points.Add(lwPolyline.Vertexes[i].Position);
                }

                vertexCount = points.Count;
            }

            if (Polyline.Type == EntityType.Polyline)
            {
                Polyline polyline = (Polyline)Polyline;
                for (int j = 0; j < polyline.Vertexes.Count; j++)
                {
                    points.Add(polyline.Vertexes[j].Position.ToVector2());
                }

                vertexCount = points.Count;
            }

            if (vertexCount > 3)
            {
                if (PointsOnArc(points, out var center, out var radius, out var startAngle, out var sweepAngle))
                {
                    // The value PointsOnArc returns as sweepAngle goes to the Arc constructor's
                    // fourth argument.
                    return new Arc(center.ToVector3(), radius, startAngle, sweepAngle)
                    {
                        Layer = Polyline.Layer,
                        Color = Polyline.Color
                    };
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Returns the same instance unless IsSelfIntersectingPolyline returns true for its 2D
        /// vertex positions; in that case it returns the result of the matching rebuild helper. A
        /// null input or any other entity type gives null.
        /// </summary>
        public static EntityObject NormalizePolyline(EntityObject Polyline)
        {
            if (Polyline == null)
            {
                return null;
            }

            if (Polyline.Type == EntityType.LightWeightPolyline)
            {
                List<Vector2> points = new List<Vector2>();
                LwPolyline lwPolyline = (LwPolyline)Polyline;
                for (int i = 0; i < lwPolyline.Vertexes.Count(); i++)
                {
                    points.Add(lwPolyline.Vertexes[i].Position);
                }

                if (IsSelfIntersectingPolyline(points))
                {
                    lwPolyline = NormalizeEntLwPolyline(lwPolyline);
                }

                return lwPolyline;
            }

            if (Polyline.Type == EntityType.Polyline)
            {
                Polyline polyline = (Polyline)Polyline;
                List<Vector2> points = new List<Vector2>();
                for (int j = 0; j < polyline.Vertexes.Count(); j++)
                {
                    // Only X and Y of each 3D vertex take part in the self-intersection test.
                    points.Add(polyline.Vertexes[j].Position.ToVector2());
                }

                if (IsSelfIntersectingPolyline(points))
                {
                    polyline = NormalizeEntPolyline(polyline);
                }

                return polyline;
            }

            return null;
        }

        /// <summary>
        /// A polyline with fewer than three vertexes is padded in place by adding an existing
        /// vertex again, and the same instance is returned. One with three or more is exploded into
        /// pieces and rebuilt as a new LwPolyline.
        /// </summary>
        private static LwPolyline NormalizeEntLwPolyline(LwPolyline lw)
        {
            if (lw == null)
            {
                return null;
            }

            if (lw.Vertexes.Count == 0)
            {
                return lw;
            }

            // A single vertex becomes two vertexes at the same position.
            if (lw.Vertexes.Count == 1)
            {
                lw.Vertexes.Add(lw.Vertexes[0]);
                return lw;
            }

            if (lw.Vertexes.Count == 2)
            {
                if (lw.IsClosed)
                {
                    // A closed two-vertex polyline gains its first vertex again at the end.
                    lw.Vertexes.Add(lw.Vertexes[0]);
                    return lw;
                }

                // For an open pair, a zero-length pair repeats the first vertex; otherwise the
                // second vertex is repeated, so the path ends on it twice.
                if (lw.Vertexes[0].Position == lw.Vertexes[1].Position)
                {
                    lw.Vertexes.Add(lw.Vertexes[0]);
                    return lw;
                }

                lw.Vertexes.Add(lw.Vertexes[1]);
                return lw;
            }

            if (lw.Vertexes.Count > 2)
            {
                List<EntityObject> pieces = new List<EntityObject>();
                pieces = lw.Explode();
                // Each piece gets a hex Handle counting up from a random start in 10000..99999,
                // since Next excludes its upper bound. For example, a start of 10000 gives "2710",
                // then "2711".
                long handle = new Random().Next(10000, 100000);
                foreach (EntityObject piece in pieces)
                {
                    piece.Handle = $"{handle:X}";
                    handle++;
                }

                // Pieces that CoincidentEntities reports are removed before the rest are joined
                // back together.
                foreach (EntityObject coincident in CoincidentEntities(pieces))
                {
                    pieces.Remove(coincident);
                }

                // lw now refers to a new polyline built from the remaining pieces, and that new
                // object is what the method returns.
                lw = new LwPolyline(pieces, true, 100);
            }

            return lw;
        }
    }
}
