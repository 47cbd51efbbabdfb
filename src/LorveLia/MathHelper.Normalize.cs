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
        /// Returns the number of intersections; the out points are NaN when there are none. Tangent
        /// circles still return 2 with both points equal.
        /// </summary>
        internal static int _FindCircleCircleIntersections(Circle circle0, Circle circle1, out Vector2 intersection1, out Vector2 intersection2)
        {
            double d = System.Math.Sqrt(System.Math.Pow(circle0.Center.X - circle1.Center.X, 2.0) + System.Math.Pow(circle0.Center.Y - circle1.Center.Y, 2.0));
            if (d > circle0.Radius + circle1.Radius)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }

            // One circle lies strictly inside the other.
            if (d < System.Math.Abs(circle0.Radius - circle1.Radius))
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }

            // Identical circles share every point and are reported as having none.
            if (d == 0.0 && circle0.Radius == circle1.Radius)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }

            // Here d is always above zero: concentric circles with different radii return at the
            // containment check and equal ones at the identity check. Example: centers (0,0) and
            // (8,0), both radius 5, give num 4 and half-chord num2 3, so the points are (4,-3) and
            // (4,3).
            double num = (circle0.Radius * circle0.Radius - circle1.Radius * circle1.Radius + d * d) / (2.0 * d);
            double num2 = System.Math.Sqrt(circle0.Radius * circle0.Radius - num * num);
            double x = circle0.Center.X + num * (circle1.Center.X - circle0.Center.X) / d;
            double y = circle0.Center.Y + num * (circle1.Center.Y - circle0.Center.Y) / d;
            intersection1 = new Vector2(x + num2 * (circle1.Center.Y - circle0.Center.Y) / d, y - num2 * (circle1.Center.X - circle0.Center.X) / d);
            intersection2 = new Vector2(x - num2 * (circle1.Center.Y - circle0.Center.Y) / d, y + num2 * (circle1.Center.X - circle0.Center.X) / d);
            return 2;
        }

        /// <summary>
        /// The arcs are treated as full circles, and their start and end angles are never
        /// consulted. Coincident points count as one intersection.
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

            double num = (Arc0.Radius * Arc0.Radius - Arc1.Radius * Arc1.Radius + d * d) / (2.0 * d);
            // Only Arc0's radius is rounded to LUprec before the half-chord root.
            double a = System.Math.Round(Arc0.Radius, (int)myDXF.DXF.DrawingVariables.LUprec);
            double num2 = System.Math.Sqrt(System.Math.Max(0.0, a * a - num * num));
            double x = Arc0.Center.X + num * (Arc1.Center.X - Arc0.Center.X) / d;
            double y = Arc0.Center.Y + num * (Arc1.Center.Y - Arc0.Center.Y) / d;
            Intersection1 = new Vector2(x + num2 * (Arc1.Center.Y - Arc0.Center.Y) / d, y - num2 * (Arc1.Center.X - Arc0.Center.X) / d);
            Intersection2 = new Vector2(x - num2 * (Arc1.Center.Y - Arc0.Center.Y) / d, y + num2 * (Arc1.Center.X - Arc0.Center.X) / d);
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

        internal static int _FindArcCircleIntersections(Circle circle, Arc arc, out Vector2 intersection1, out Vector2 intersection2)
        {
            // There is no distance pre-check. Separated or nested circles show up as NaN from the
            // square root below, and both points then fail the NaN test.
            double d = arc.Center.X - circle.Center.X;
            double d2 = arc.Center.Y - circle.Center.Y;
            double num = System.Math.Sqrt(System.Math.Pow(d, 2.0) + System.Math.Pow(d2, 2.0));
            double num2 = (arc.Radius * arc.Radius - circle.Radius * circle.Radius + num * num) / (2.0 * num);
            // Rounding the chord offset and the radius to LUprec lets a near-tangent pair give
            // exactly zero under the root instead of a tiny negative value and NaN.
            num2 = System.Math.Round(num2, (int)myDXF.DXF.DrawingVariables.LUprec);
            double b = System.Math.Round(arc.Radius, (int)myDXF.DXF.DrawingVariables.LUprec);
            double num3 = System.Math.Sqrt(System.Math.Pow(b, 2.0) - System.Math.Pow(num2, 2.0));
            double x = arc.Center.X + num2 * (circle.Center.X - arc.Center.X) / num;
            double y = arc.Center.Y + num2 * (circle.Center.Y - arc.Center.Y) / num;
            intersection1 = new Vector2(x + num3 * (circle.Center.Y - arc.Center.Y) / num, y - num3 * (circle.Center.X - arc.Center.X) / num);
            intersection2 = new Vector2(x - num3 * (circle.Center.Y - arc.Center.Y) / num, y + num3 * (circle.Center.X - arc.Center.X) / num);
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
        /// Solves |S + t(E - S) - C|^2 = r^2 for t. Because t is not clamped to [0,1], points on
        /// the line's extension are returned too. Example: (0,0)-(10,0) against center (5,0),
        /// radius 3 gives t 0.8 and 0.2, so (8,0) and (2,0).
        /// </summary>
        internal static int _FindLineCircleIntersections(Circle circle, Line line, out Vector2 intersection1, out Vector2 intersection2)
        {
            double a = line.EndPoint.X - line.StartPoint.X;
            double num = line.EndPoint.Y - line.StartPoint.Y;
            double num2 = a * a + num * num;
            double num3 = 2.0 * (a * (line.StartPoint.X - circle.Center.X) + num * (line.StartPoint.Y - circle.Center.Y));
            double num4 = (line.StartPoint.X - circle.Center.X) * (line.StartPoint.X - circle.Center.X) + (line.StartPoint.Y - circle.Center.Y) * (line.StartPoint.Y - circle.Center.Y) - circle.Radius * circle.Radius;
            // The discriminant is rounded to 4 decimals so a line that grazes the circle within
            // that tolerance counts as a single tangent point.
            double num5 = System.Math.Round(num3 * num3 - 4.0 * num2 * num4, 4);
            // A start and end closer than about 3E-4 make a degenerate line. It reports no
            // intersection, which also keeps the division by 2*num2 below from dividing by zero.
            if (num2 <= 1E-07 || num5 < 0.0)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }

            if (num5 == 0.0)
            {
                double num6 = -num3 / (2.0 * num2);
                intersection1 = new Vector2(line.StartPoint.X + num6 * a, line.StartPoint.Y + num6 * num);
                intersection2 = Vector2.NaN;
                return 1;
            }

            // The parameter t passes through float, so returned points carry single-precision
            // rounding.
            double num7 = (float)((0.0 - num3 + System.Math.Sqrt(num5)) / (2.0 * num2));
            intersection1 = new Vector2(line.StartPoint.X + num7 * a, line.StartPoint.Y + num7 * num);
            num7 = (float)((0.0 - num3 - System.Math.Sqrt(num5)) / (2.0 * num2));
            intersection2 = new Vector2(line.StartPoint.X + num7 * a, line.StartPoint.Y + num7 * num);
            return 2;
        }

        internal static Vector2 _FindLineLineIntersection(Line Line1, Line Line2)
        {
            return MathHelper.FindIntersection(Line1.StartPoint.ToVector2(), Line1.Direction.ToVector2(), Line2.StartPoint.ToVector2(), Line2.Direction.ToVector2());
        }

        internal static int _FindLineEllipseIntersections(Ellipse ellipse, Line line, out Vector2 intersection1, out Vector2 intersection2, bool edgeLine = true, bool edgeArc = true)
        {
            double num = line.EndPoint.X - line.StartPoint.X;
            double num2 = line.EndPoint.Y - line.StartPoint.Y;
            double num3 = num * num + num2 * num2;
            double num4 = 2.0 * (num * (line.StartPoint.X - ellipse.Center.X) + num2 * (line.StartPoint.Y - ellipse.Center.Y));
            double num5 = (line.StartPoint.X - ellipse.Center.X) * (line.StartPoint.X - ellipse.Center.X) + (line.StartPoint.Y - ellipse.Center.Y) * (line.StartPoint.Y - ellipse.Center.Y) - ellipse.MajorAxis * ellipse.MajorAxis;
            double num6 = System.Math.Round(num4 * num4 - 4.0 * num3 * num5, 4);
            if (num3 <= 1E-07 || num6 < 0.0)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }

            if (num6 == 0.0)
            {
                double num7 = -num4 / (2.0 * num3);
                intersection1 = new Vector2(line.StartPoint.X + num7 * num, line.StartPoint.Y + num7 * num2);
                intersection2 = Vector2.NaN;
                return 1;
            }

            double num8 = (float)((0.0 - num4 + System.Math.Sqrt(num6)) / (2.0 * num3));
            intersection1 = new Vector2(line.StartPoint.X + num8 * num, line.StartPoint.Y + num8 * num2);
            num8 = (float)((0.0 - num4 - System.Math.Sqrt(num6)) / (2.0 * num3));
            intersection2 = new Vector2(line.StartPoint.X + num8 * num, line.StartPoint.Y + num8 * num2);
            return 2;
        }

        internal static int _FindLineArcIntersections(Arc arc, Line line, out Vector2 intersection1, out Vector2 intersection2, bool edgeLine = true, bool edgeArc = true)
        {
            double num = line.EndPoint.X - line.StartPoint.X;
            double num2 = line.EndPoint.Y - line.StartPoint.Y;
            double num3 = num * num + num2 * num2;
            double num4 = 2.0 * (num * (line.StartPoint.X - arc.Center.X) + num2 * (line.StartPoint.Y - arc.Center.Y));
            double num5 = (line.StartPoint.X - arc.Center.X) * (line.StartPoint.X - arc.Center.X) + (line.StartPoint.Y - arc.Center.Y) * (line.StartPoint.Y - arc.Center.Y) - arc.Radius * arc.Radius;
            double num6 = System.Math.Round(num4 * num4 - 4.0 * num3 * num5, 4);
            if (num3 <= 1E-07 || num6 < 0.0)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }

            if (num6 == 0.0)
            {
                double num7 = -num4 / (2.0 * num3);
                intersection1 = new Vector2(line.StartPoint.X + num7 * num, line.StartPoint.Y + num7 * num2);
                intersection2 = Vector2.NaN;
                return 1;
            }

            double num8 = (float)((0.0 - num4 + System.Math.Sqrt(num6)) / (2.0 * num3));
            intersection1 = new Vector2(line.StartPoint.X + num8 * num, line.StartPoint.Y + num8 * num2);
            num8 = (float)((0.0 - num4 - System.Math.Sqrt(num6)) / (2.0 * num3));
            intersection2 = new Vector2(line.StartPoint.X + num8 * num, line.StartPoint.Y + num8 * num2);
            if (double.IsNaN(intersection1.X) && double.IsNaN(intersection2.X))
            {
                return 0;
            }

            // The defaults keep every point on the full circle and the infinite line. Turning a
            // flag off drops points that the PointOnArc2D or PointOnLine2D test does not report as
            // zero within 0.001.
            if (!edgeArc)
            {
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

            if (!double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X))
            {
                return 2;
            }

            // After filtering, a lone surviving point is moved into intersection1.
            if (double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X))
            {
                intersection1 = intersection2;
                intersection2 = Vector2.NaN;
            }

            return double.IsNaN(intersection1.X) ? 0 : 1;
        }

        /// <summary>
        /// Grows a chain from Entity by joining visible entities whose endpoints meet its two free
        /// ends. Entity is always the first element of the result.
        /// </summary>
        internal static List<EntityObject> Contour(IEnumerable<EntityObject> Entities, EntityObject Entity)
        {
            List<EntityObject> list = new List<EntityObject>();
            if (Entity == null)
            {
                return list;
            }

            // A collection of exactly one returns that element without comparing it to Entity.
            if (Entities.Count() == 1)
            {
                list.Add(Entities.First());
                return list;
            }

            if (Entity == null)
            {
                return list;
            }

            int num = (int)myDXF.DXF.DrawingVariables.LUprec;
            // During the chain walk the shared Epsilon follows the drawing's linear-unit
            // precision, for example LUprec 4 gives 0.0001, and it is set back to 1E-06 once the
            // walk finishes.
            Epsilon = System.Math.Pow(10.0, -num);
            Vector3 vector3 = default(Vector3);
            Vector3 vector2 = default(Vector3);
            // vector3 and vector2 track the chain's two free ends. Closed or full shapes, circles
            // and MLines are complete on their own and return straight away, and unsupported types
            // return an empty list.
            switch (Entity.Type)
            {
                case EntityType.Line:
                {
                    vector3 = ((Line)Entity).StartPoint;
                    vector2 = ((Line)Entity).EndPoint;
                    list.Add(Entity);
                    break;
                }
                case EntityType.Arc:
                {
                    vector3 = ((Arc)Entity).StartPoint;
                    vector2 = ((Arc)Entity).EndPoint;
                    list.Add(Entity);
                    break;
                }
                case EntityType.Circle:
                    list.Add(Entity);
                    return list;
                case EntityType.Ellipse:
                    if (((Ellipse)Entity).IsFullEllipse)
                    {
                        list.Add(Entity);
                        return list;
                    }

                    vector3 = ((Ellipse)Entity).StartPoint;
                    vector2 = ((Ellipse)Entity).EndPoint;
                    list.Add(Entity);
                    break;
                case EntityType.LightWeightPolyline:
                    if (((LwPolyline)Entity).IsClosed)
                    {
                        list.Add(Entity);
                        return list;
                    }

                    list.Add(Entity);
                    vector3 = ((LwPolyline)Entity).Vertexes[0].Position.ToVector3();
                    vector2 = ((LwPolyline)Entity).Vertexes[^1].Position.ToVector3();
                    break;
                case EntityType.Polyline:
                    if (((Polyline)Entity).IsClosed)
                    {
                        list.Add(Entity);
                        return list;
                    }

                    list.Add(Entity);
                    vector3 = ((Polyline)Entity).Vertexes[0].Position;
                    vector2 = ((Polyline)Entity).Vertexes[^1].Position;
                    break;
                case EntityType.Spline:
                    if (((Spline)Entity).IsClosed)
                    {
                        list.Add(Entity);
                        return list;
                    }

                    list.Add(Entity);
                    vector3 = ((Spline)Entity).ControlPoints[0].Position;
                    vector2 = ((Spline)Entity).ControlPoints[^1].Position;
                    break;
                case EntityType.MLine:
                    list.Add(Entity);
                    return list;
                default:
                    return list;
            }

            // Free ends are rounded to LUprec decimals so endpoints that agree at drawing
            // precision compare equal with ==. With precision 2, 1.004 and 0.996 both become 1.00.
            vector3 = new Vector3(System.Math.Round(vector3.X, num), System.Math.Round(vector3.Y, num), System.Math.Round(vector3.Z, num));
            vector2 = new Vector3(System.Math.Round(vector2.X, num), System.Math.Round(vector2.Y, num), System.Math.Round(vector2.Z, num));
            List<EntityObject> list2 = new List<EntityObject>();
            foreach (EntityObject allEntity in Entities)
            {
                // Only visible entities can join the chain.
                if (isEntityVisible(allEntity))
                {
                    list2.Add(allEntity);
                }
            }

            int num2 = 0;
            // Sweeps repeat until ClosedLoop reports a closed chain or 1000 passes have run. A
            // pass that adds nothing does not end the loop, so an open chain always costs the full
            // 1000 passes.
            while (!ClosedLoop(list) && num2 < 1000)
            {
                num2++;
                foreach (EntityObject item in list2)
                {
                    Vector3? vector4 = null;
                    Vector3? vector5 = null;
                    switch (item.Type)
                    {
                        case EntityType.Line:
                        {
                            Line line = (Line)item;
                            vector4 = Vector3.Round(line.StartPoint, num);
                            vector5 = Vector3.Round(line.EndPoint, num);
                            break;
                        }
                        case EntityType.Arc:
                        {
                            Arc arc = (Arc)item;
                            vector4 = Vector3.Round(arc.StartPoint, num);
                            vector5 = Vector3.Round(arc.EndPoint, num);
                            break;
                        }
                        case EntityType.Ellipse:
                        {
                            Ellipse ellipse = (Ellipse)item;
                            if (!ellipse.IsFullEllipse)
                            {
                                vector4 = Vector3.Round(ellipse.StartPoint, num);
                                vector5 = Vector3.Round(ellipse.EndPoint, num);
                            }

                            break;
                        }
                        case EntityType.LightWeightPolyline:
                        {
                            LwPolyline lwPolyline = (LwPolyline)item;
                            if (!lwPolyline.IsClosed && lwPolyline.Vertexes.Count > 1)
                            {
                                vector4 = Vector3.Round(lwPolyline.Vertexes[0].Position.ToVector3(), num);
                                vector5 = Vector3.Round(lwPolyline.Vertexes.Last().Position.ToVector3(), num);
                            }

                            break;
                        }
                        case EntityType.Polyline:
                        {
                            Polyline polyline = (Polyline)item;
                            if (!polyline.IsClosed && polyline.Vertexes.Count > 1)
                            {
                                vector4 = Vector3.Round(polyline.Vertexes[0].Position, num);
                                vector5 = Vector3.Round(polyline.Vertexes.Last().Position, num);
                            }

                            break;
                        }
                        case EntityType.Spline:
                        {
                            Spline spline = (Spline)item;
                            if (!spline.IsClosed && spline.ControlPoints.Count > 1)
                            {
                                vector4 = Vector3.Round(spline.ControlPoints[0].Position, num);
                                vector5 = Vector3.Round(spline.ControlPoints.Last().Position, num);
                            }

                            break;
                        }
                    }

                    // Contains keeps the seed and already chained members from joining twice.
                    // Entities without two free ends, such as closed polylines, full ellipses,
                    // circles and MLines, never match.
                    if (vector4.HasValue && vector5.HasValue && !list.Contains(item))
                    {
                        // Only the first matching end is used. The matched free end moves to the
                        // candidate's far end, and the candidate is added in its own orientation,
                        // never reversed.
                        if (vector3 == vector4.Value)
                        {
                            vector3 = vector5.Value;
                            list.Add(item);
                        }
                        else if (vector3 == vector5.Value)
                        {
                            vector3 = vector4.Value;
                            list.Add(item);
                        }
                        else if (vector2 == vector4.Value)
                        {
                            vector2 = vector5.Value;
                            list.Add(item);
                        }
                        else if (vector2 == vector5.Value)
                        {
                            vector2 = vector4.Value;
                            list.Add(item);
                        }
                    }
                }
            }

            Epsilon = 1E-06;
            return list;
        }

        /// <summary>
        /// Returns null when the polyline cannot be read as a circle.
        /// </summary>
        public static Circle CirclePolyline2Circle(EntityObject Polyline)
        {
            // Radius comparisons use at most 2 decimals, so LUprec 4 is compared at 2.
            int num = (int)myDXF.DXF.DrawingVariables.LUprec;
            if (num > 2)
            {
                num = 2;
            }

            if (Polyline.Type == EntityType.LightWeightPolyline)
            {
                LwPolyline lwPolyline = (LwPolyline)Polyline;
                // Two vertices with bulge magnitude 1 form two half circles, so the chord between
                // them is a diameter. Example: (0,0) and (10,0) give center (5,0) and radius 5.
                // This result does not copy layer, color or thickness.
                if (lwPolyline.Vertexes.Count == 2 && System.Math.Abs(lwPolyline.Vertexes[0].Bulge) == 1.0 && System.Math.Abs(lwPolyline.Vertexes[1].Bulge) == 1.0)
                {
                    double radius = Vector2.Distance(lwPolyline.Vertexes[0].ToVector2(), lwPolyline.Vertexes[1].ToVector2()) / 2.0;
                    Vector2 vector = Vector2.MidPoint(lwPolyline.Vertexes[0].ToVector2(), lwPolyline.Vertexes[1].ToVector2());
                    return new Circle(vector.ToVector3(), radius);
                }

                // Only closed outlines with more than 12 vertices are tested vertex by vertex.
                // Counts from 3 to 12 fall through to null.
                if (lwPolyline.Vertexes.Count > 12)
                {
                    if (!lwPolyline.IsClosed)
                    {
                        return null;
                    }

                    Vector2[] array = new Vector2[lwPolyline.Vertexes.Count];
                    for (int i = 0; i < lwPolyline.Vertexes.Count; i++)
                    {
                        array[i] = lwPolyline.Vertexes[i].Position;
                    }

                    Vector2 vector2 = PolygonCenter(array);
                    double num2 = Vector2.Distance(vector2, lwPolyline.Vertexes[0].ToVector2());
                    for (int j = 0; j < lwPolyline.Vertexes.Count; j++)
                    {
                        // Every vertex must lie at the first vertex's distance from the polygon
                        // center, compared at num decimals.
                        if (System.Math.Round(Vector2.Distance(lwPolyline.Vertexes[j].ToVector2(), vector2), num) != System.Math.Round(num2, num))
                        {
                            return null;
                        }
                    }

                    return new Circle(vector2.ToVector3(), num2)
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
                    double radius2 = Vector2.Distance(polyline.Vertexes[0].Position.ToVector2(), polyline.Vertexes[1].Position.ToVector2()) / 2.0;
                    Vector2 vector3 = Vector2.MidPoint(polyline.Vertexes[0].Position.ToVector2(), polyline.Vertexes[1].Position.ToVector2());
                    return new Circle(vector3.ToVector3(), radius2);
                }

                if (polyline.Vertexes.Count > 12)
                {
                    if (!polyline.IsClosed)
                    {
                        return null;
                    }

                    Vector2[] array2 = new Vector2[polyline.Vertexes.Count];
                    for (int k = 0; k < polyline.Vertexes.Count; k++)
                    {
                        array2[k] = polyline.Vertexes[k].Position.ToVector2();
                    }

                    Vector2 vector4 = Vector2.Round(PolygonCenter(array2), num);
                    double value = Vector2.Distance(vector4, polyline.Vertexes[0].Position.ToVector2());
                    // Off-radius vertices are tolerated here as long as all their distance ratios
                    // to the first radius agree at num decimals. No mismatches at all also passes.
                    int num3 = 0;
                    double num4 = 1E+20;
                    double num5 = 1E-20;
                    for (int l = 0; l < polyline.Vertexes.Count; l++)
                    {
                        double num6 = Vector2.Distance(polyline.Vertexes[l].Position.ToVector2(), vector4);
                        if (System.Math.Round(num6, num) != System.Math.Round(value, num))
                        {
                            double num7 = System.Math.Round(num6, num) / System.Math.Round(value, num);
                            if (num7 < num4)
                            {
                                num4 = num7;
                            }

                            if (num7 > num5)
                            {
                                num5 = num7;
                            }

                            num3++;
                        }
                    }

                    if (System.Math.Round(num5 - num4, num) != 0.0 && num3 > 0)
                    {
                        return null;
                    }

                    return new Circle(vector4.ToVector3(), value)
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
        /// Gives the inverse of the two-vertex case above: the leftmost and rightmost points, each
        /// with bulge -1, so each segment is a clockwise half circle. Example: center (0,0), radius
        /// 3 gives (-3,0) and (3,0).
        /// </summary>
        public static LwPolyline Circle2CirclePolyline(Circle circle)
        {
            LwPolyline lwPolyline = new LwPolyline();
            List<LwPolylineVertex> list = new List<LwPolylineVertex>();
            lwPolyline.IsClosed = true;
            list.Add(new LwPolylineVertex(circle.Center.X - circle.Radius, circle.Center.Y, -1.0));
            list.Add(new LwPolylineVertex(circle.Center.X + circle.Radius, circle.Center.Y, -1.0));
            lwPolyline.Vertexes = list;
            return lwPolyline;
        }

        /// <summary>
        /// Needs more than 3 vertices, and PointsOnArc must accept them as lying on one arc. Layer
        /// and color are carried over.
        /// </summary>
        public static Arc ArcPolyline2Arc(EntityObject Polyline)
        {
            List<Vector2> list = new List<Vector2>();
            int item = 0;
            if (Polyline.Type == EntityType.LightWeightPolyline)
            {
                LwPolyline lwPolyline = (LwPolyline)Polyline;
                for (int i = 0; i < lwPolyline.Vertexes.Count; i++)
                {
                    list.Add(lwPolyline.Vertexes[i].Position);
                }

                item = list.Count;
            }

            if (Polyline.Type == EntityType.Polyline)
            {
                Polyline polyline = (Polyline)Polyline;
                for (int j = 0; j < polyline.Vertexes.Count; j++)
                {
                    list.Add(polyline.Vertexes[j].Position.ToVector2());
                }

                item = list.Count;
            }

            if (item > 3)
            {
                if (PointsOnArc(list, out var center, out var radius, out var startAngle, out var sweepAngle))
                {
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
        /// A polyline is rebuilt only when IsSelfIntersectingPolyline reports a crossing; otherwise
        /// the same object is returned. Other entity types give null.
        /// </summary>
        public static EntityObject NormalizePolyline(EntityObject Polyline)
        {
            if (Polyline == null)
            {
                return null;
            }

            if (Polyline.Type == EntityType.LightWeightPolyline)
            {
                List<Vector2> list = new List<Vector2>();
                LwPolyline lwPolyline = (LwPolyline)Polyline;
                for (int i = 0; i < lwPolyline.Vertexes.Count(); i++)
                {
                    list.Add(lwPolyline.Vertexes[i].Position);
                }

                if (IsSelfIntersectingPolyline(list))
                {
                    lwPolyline = NormalizeEntLwPolyline(lwPolyline);
                }

                return lwPolyline;
            }

            if (Polyline.Type == EntityType.Polyline)
            {
                Polyline polyline = (Polyline)Polyline;
                List<Vector2> list2 = new List<Vector2>();
                for (int j = 0; j < polyline.Vertexes.Count(); j++)
                {
                    list2.Add(polyline.Vertexes[j].Position.ToVector2());
                }

                if (IsSelfIntersectingPolyline(list2))
                {
                    polyline = NormalizeEntPolyline(polyline);
                }

                return polyline;
            }

            return null;
        }

        /// <summary>
        /// Changes the passed polyline in place when it has one or two vertices.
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

            // A single vertex is doubled so the polyline has two.
            if (lw.Vertexes.Count == 1)
            {
                lw.Vertexes.Add(lw.Vertexes[0]);
                return lw;
            }

            // A closed or coincident pair gets its first vertex appended; otherwise its second.
            if (lw.Vertexes.Count == 2)
            {
                if (lw.IsClosed)
                {
                    lw.Vertexes.Add(lw.Vertexes[0]);
                    return lw;
                }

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
                List<EntityObject> list = new List<EntityObject>();
                list = lw.Explode();
                // Handles are consecutive from a random start and written in hex, so the pieces
                // from one call all differ. A start of 10000 gives 2710, 2711 and so on.
                long num = new Random().Next(10000, 100000);
                foreach (EntityObject item in list)
                {
                    item.Handle = $"{num:X}";
                    num++;
                }

                // Coincident pieces are removed before the outline is rebuilt from the remaining
                // segments.
                foreach (EntityObject item2 in CoincidentEntities(list))
                {
                    list.Remove(item2);
                }

                lw = new LwPolyline(list, true, 100);
            }

            return lw;
        }
    }
}
