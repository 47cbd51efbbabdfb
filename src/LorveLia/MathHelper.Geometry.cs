#region

using System;
using System.Collections.Generic;
using System.Linq;
using LorveLia.Entities;

#endregion

namespace LorveLia
{
    public partial class MathHelper
    {
        /// <summary>
        /// Find the intersections between a Line and an Arc.
        /// If there is no intersection between the Line and the Arc, returns int Zero and the 2 Vector2 return parameters are set to NaN.
        /// </summary>
        /// <param name="line">Line</param>
        /// <param name="arc">Arc</param>
        /// <param name="intersection1">First intersection</param>
        /// <param name="intersection2">Second intersection</param>
        /// <returns>Return the number of intersections. Possible values: Zero, One, Two</returns>
        public static int FindLineArcIntersections(Line line, Arc arc, out Vector2 intersection1,
            out Vector2 intersection2)
        {
            var lineDeltaX = line.EndPoint.X - line.StartPoint.X;
            var lineDeltaY = line.EndPoint.Y - line.StartPoint.Y;
            var lineDeltaSquared = lineDeltaX * lineDeltaX + lineDeltaY * lineDeltaY;
            // The intersection is solved as a quadratic in t for P = Start + t·(End − Start): a =
            // lineDeltaSquared, b = lineDeltaProduct, c = |Start − Center|² − r². For example, a
            // line from (-2,0) to (2,0) against a unit circle at the origin gives a = 16, b = -16,
            // c = 3, discriminant 64, so t = 0.75 and 0.25, which are the points (1,0) and (-1,0).
            var lineDeltaProduct = 2.0 * (lineDeltaX * (line.StartPoint.X - arc.Center.X) +
                                          lineDeltaY * (line.StartPoint.Y - arc.Center.Y));
            var centerToStart = (line.StartPoint.X - arc.Center.X) * (line.StartPoint.X - arc.Center.X) +
                                (line.StartPoint.Y - arc.Center.Y) * (line.StartPoint.Y - arc.Center.Y);
            var linearIndependentTerm =
                centerToStart -
                arc.Radius * arc.Radius; //| P-C | ^ 2 - r ^ 2, P is the vector to a point of the line, C is the vector of the circle center

            // The discriminant is rounded to four decimals so that a nearly tangent line collapses
            // to exactly zero and takes the single-solution branch instead of giving two almost
            // identical points.
            var discriminant = Math.Round(lineDeltaProduct * lineDeltaProduct - 4.0 * lineDeltaSquared *
                linearIndependentTerm, 4);

            // A line whose squared length is at most 1e-7 has no usable direction, and a would be
            // close to zero in the divisions below, so it reports no intersection.
            if (lineDeltaSquared <= 0.0000001 || discriminant < 0.0)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }

            double numberPoints;
            if (discriminant == 0.0)
            {
                // One solution only
                numberPoints = -lineDeltaProduct / (2.0 * lineDeltaSquared);
                intersection1 = new Vector2(line.StartPoint.X + numberPoints * lineDeltaX,
                    line.StartPoint.Y + numberPoints * lineDeltaY);
                intersection2 = Vector2.NaN;
                // A non-zero PointOnArc2D result, after rounding to three decimals, means the
                // tangent point lies outside the arc's angular span, so it is dropped.
                if (Math.Round(
                        PointOnArc2D(intersection1.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle),
                        3) != 0.0)
                {
                    intersection1 = Vector2.NaN;
                    return 0;
                }

                return 1;
            }

            // two solutions
            numberPoints = (float)((-lineDeltaProduct + Math.Sqrt(discriminant)) / (2.0 * lineDeltaSquared));
            intersection1 = new Vector2(line.StartPoint.X + numberPoints * lineDeltaX,
                line.StartPoint.Y + numberPoints * lineDeltaY);
            numberPoints = (float)((-lineDeltaProduct - Math.Sqrt(discriminant)) / (2.0 * lineDeltaSquared));
            intersection2 = new Vector2(line.StartPoint.X + numberPoints * lineDeltaX,
                line.StartPoint.Y + numberPoints * lineDeltaY);

            if (Math.Round(
                    PointOnArc2D(intersection1.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle), 3) !=
                0.0)
                intersection1 = Vector2.NaN;
            if (Math.Round(
                    PointOnArc2D(intersection2.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle), 3) !=
                0.0)
                intersection2 = Vector2.NaN;
            // If neither point survives the arc test, the segment test below is skipped.
            if (double.IsNaN(intersection1.X) && double.IsNaN(intersection2.X)) return 0;

            // Points that lie on the circle but beyond the line's end points are dropped here,
            // with a tolerance of 0.001.
            if (!IsZero(PointOnLine2D(intersection1.ToVector3(), line.StartPoint, line.EndPoint), 0.001))
                intersection1 = Vector2.NaN;
            if (!IsZero(PointOnLine2D(intersection2.ToVector3(), line.StartPoint, line.EndPoint), 0.001))
                intersection2 = Vector2.NaN;
            if (!double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X)) return 2;
            if (double.IsNaN(intersection1.X) && double.IsNaN(intersection2.X)) return 0;

            // After filtering, a single remaining hit is always moved into intersection1, and
            // intersection2 is left as NaN.
            if (double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X))
            {
                intersection1 = intersection2;
                intersection2 = Vector2.NaN;
            }

            return 1;
        }

        /// <summary>
        /// Find the intersections between a Line and a Circle.
        /// If there is no intersection between the Line and the Circle, returns int Zero and the 2 Vector3 return parameters are set to NaN.
        /// </summary>
        /// <param name="line">Line</param>
        /// <param name="circle">Circle</param>
        /// <param name="intersection1">First intersection</param>
        /// <param name="intersection2">Second intersection</param>
        /// <returns>Return the number of intersections. Possible values: Zero, One, Two</returns>
        public static int FindLineCircleIntersections(Line line, Circle circle, out Vector2 intersection1,
            out Vector2 intersection2)
        {
            var deltaX = line.EndPoint.X - line.StartPoint.X;
            var deltaY = line.EndPoint.Y - line.StartPoint.Y;
            var deltaSquared = deltaX * deltaX + deltaY * deltaY;
            var linearTerm = 2.0 * (deltaX * (line.StartPoint.X - circle.Center.X) +
                                    deltaY * (line.StartPoint.Y - circle.Center.Y));
            var independentTerm = (line.StartPoint.X - circle.Center.X) * (line.StartPoint.X - circle.Center.X) +
                                  (line.StartPoint.Y - circle.Center.Y) * (line.StartPoint.Y - circle.Center.Y) -
                                  circle.Radius * circle.Radius;
            var discriminant = Math.Round(linearTerm * linearTerm - 4.0 * deltaSquared * independentTerm, 4);
            // A zero-length line returns before the division by deltaSquared.
            if (deltaSquared <= 0.0000001)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }

            if (discriminant < 0.0)
            {
                intersection1 = Vector2.NaN;
                intersection2 = Vector2.NaN;
                return 0;
            }

            double t;
            if (discriminant == 0.0)
            {
                t = -linearTerm / (2.0 * deltaSquared);
                intersection1 = new Vector2(line.StartPoint.X + t * deltaX, line.StartPoint.Y + t * deltaY);
                intersection2 = Vector2.NaN;
                // A zero from PointInSegment is treated as the point lying on the segment.
                return PointInSegment(intersection1.ToVector3(), line.StartPoint, line.EndPoint) != 0 ? 0 : 1;
            }

            t = (float)((-linearTerm + Math.Sqrt(discriminant)) / (2.0 * deltaSquared));
            intersection1 = new Vector2(line.StartPoint.X + t * deltaX, line.StartPoint.Y + t * deltaY);
            t = (float)((-linearTerm - Math.Sqrt(discriminant)) / (2.0 * deltaSquared));
            intersection2 = new Vector2(line.StartPoint.X + t * deltaX, line.StartPoint.Y + t * deltaY);
            var firstInSegment = false;
            var secondInSegment = false;
            if (PointInSegment(intersection1.ToVector3(), line.StartPoint, line.EndPoint) == 0) firstInSegment = true;
            if (PointInSegment(intersection2.ToVector3(), line.StartPoint, line.EndPoint) == 0) secondInSegment = true;
            if (!firstInSegment && !secondInSegment) return 0;

            // Unlike the arc version, a single hit here is copied into both outputs, so callers
            // get the same point twice and not a NaN.
            if (firstInSegment && !secondInSegment)
            {
                intersection2 = intersection1;
                return 1;
            }

            if (!firstInSegment && secondInSegment)
            {
                intersection1 = intersection2;
                return 1;
            }

            return 2;
        }

        /// <summary>
        /// Calculates the lenght of a polygon, the polygon can also be not closed.
        /// </summary>
        /// <param name="Vertexes">Polygon vertexes</param>
        /// <param name="Closed">Specifies if the polygon is open or closed</param>
        public static double PolygonLenght(List<Vector2> Vertexes, bool Closed = true)
        {
            // A single vertex also gives 0, since its closing side has zero length. For example,
            // the unit square gives 4 when closed and 3 when open.
            if (Vertexes.Count == 0) return 0.0;

            double Lenght = 0;
            for (var i = 1; i < Vertexes.Count; i++) Lenght += Vector2.Distance(Vertexes[i - 1], Vertexes[i]);

            //Add the last side
            if (Closed == true) Lenght += Vector2.Distance(Vertexes[Vertexes.Count - 1], Vertexes[0]);
            return Lenght;
        }

        /// <summary>
        /// Calculates the area of a polygon, the polygon must have all its sides closed.
        /// </summary>
        /// <param name="Vertexes">Polygon vertexes</param>
        /// <returns></returns>
        public static double PolygonArea(List<Vector2> Vertexes)
        {
            double Area = 0;

            var UpIndex = 0;

            // This is the shoelace sum, with the last vertex wrapping to the first. The absolute
            // value makes the result independent of orientation. For example, the unit square
            // gives 1. An empty or one-point list gives 0.
            for (var i = 0; i < Vertexes.Count; i++)
            {
                //Supposing that the Vertices are in Cartesian coordinates,
                //Drag a vertical line from each vertex to Y=Ymin-1, and consider the Polygon of
                //the resulting trapezoids.
                //Sum of those Polygons (clockwise) is the Area of the original Polygon

                if (i == Vertexes.Count - 1)
                    UpIndex = 0;
                else
                    UpIndex = i + 1;

                //Trapezoids totals are added together.
                Area += Vertexes[i].X * Vertexes[UpIndex].Y - Vertexes[UpIndex].X * Vertexes[i].Y;
            }

            //Approx. Area of a polygon.
            return Math.Abs(Area) / 2.0;
        }

        /// <param name="number">number to round</param>
        /// <returns>A rounded value.</returns>
        /// <remarks>Number of cutoff decimals is determined using cutoff tolerance</remarks>
        public static double Round(double number)
        {
            // The number of decimals is taken from Epsilon. For example, an Epsilon of 1e-6 keeps
            // 6 decimals. Math.Round accepts at most 15 digits, so Epsilon must be no smaller than
            // 1e-15.
            var decimalCount = (int)Math.Abs(Math.Log10(Epsilon));

            return Math.Round(number, decimalCount);
        }

        /// <summary>
        /// Calculates bulge parameters.
        /// </summary>
        /// <param name="u">First vertex</param>
        /// <param name="v">Second vertex</param>
        /// <param name="bulge">The degree of curvature</param>
        /// <param name="center">Circle center</param>
        /// <param name="radius">Circle radius</param>
        /// <param name="startAngle">Start angle</param>
        /// <param name="endAngle">End angle</param>
        /// <remarks>
        /// Bulge = tan(delta_angle/4), where delta_angle is the arc angle around to the center from the first point to the second. Bulge in AutoCAD is a tangens of 1/4 included angle.
        /// </remarks>
        public static void BulgeParam(Vector2 u, Vector2 v, double bulge, out Vector2 center, out double radius,
            out double startAngle, out double endAngle)
        {
            if (double.IsNaN(bulge))
            {
                center = Vector2.NaN;
                radius = double.NaN;
                startAngle = double.NaN;
                endAngle = double.NaN;
                return;
            }

            // theta is the included angle of the arc. The radius follows from half the chord over
            // sin(theta/2). For example, a chord of 2 with bulge 1 gives theta = π and radius 1. A
            // zero bulge would divide by zero here, so callers pass only non-zero bulges.
            var theta = 4.0 * Math.Atan(Math.Abs(bulge)); // Angle in AutoCAD is a tangens of 1/4 included angle.
            var distance = Vector2.Distance(u, v);
            radius = distance / 2 / Math.Sin(theta / 2);

            // h is the base angle of the isosceles triangle formed by u, v and the center. The
            // sign of the bulge picks which side of the chord the center lies on.
            var h = (Math.PI - theta) / 2.0;
            var beta = Vector2.Angle(u, v) + Math.Sign(bulge) * h;
            center = new Vector2(u.X + radius * Math.Cos(beta), u.Y + radius * Math.Sin(beta));
            // A positive bulge runs counterclockwise from u, so u is at the start angle. With a
            // negative bulge, u sits at the end angle and the start is found by going back theta
            // degrees. Both angles are in degrees.
            if (bulge > 0)
            {
                startAngle = (RadToDeg * Vector2.Angle(u - center));
                endAngle = startAngle + RadToDeg * theta;
            }
            else
            {
                endAngle = (RadToDeg * Vector2.Angle(u - center));
                startAngle = endAngle - RadToDeg * theta;
            }
        }

        /// <summary>
        /// Calculates the length of a bulge.
        /// </summary>
        /// <param name="u">First vertex</param>
        /// <param name="v">Second vertex</param>
        /// <param name="bulge">The degree of curvature</param>
        /// <returns></returns>
        public static double BulgeLenght(Vector2 u, Vector2 v, double bulge)
        {
            if (double.IsNaN(bulge)) return double.NaN;

            // A bulge within 0.01 of zero is measured as the straight chord. At bulge 0.01 the arc
            // is only about 0.007% longer than its chord.
            if (IsZero(bulge, 0.01)) return Vector2.Distance(u, v);

            double theta;
            // A bulge of ±1 pins theta to exactly ±π, which is a half circle. radius and theta
            // share the same sign, so the absolute values below give a positive length.
            if (bulge == -1.0)
                theta = -Math.PI;
            else if (bulge == 1.0)
                theta = Math.PI;
            else
                theta = 4.0 * Math.Atan(bulge);

            // For example, a chord of 2 with bulge 1 gives radius 1 and length π.
            var radius = Math.Sqrt((v.X - u.X) * (v.X - u.X) + (v.Y - u.Y) * (v.Y - u.Y)) / 2 / Math.Sin(theta / 2);
            return Math.Abs(radius) * Math.Abs(theta);
        }

        /// <summary>
        /// Calculates the area of a bulge.
        /// </summary>
        /// <param name="u">First vertex</param>
        /// <param name="v">Second vertex</param>
        /// <param name="bulge">The degree of curvature</param>
        /// <remarks>
        /// If bulge is positive arc is convex else it is concave.
        /// </remarks>
        public static double BulgeArea(Vector2 u, Vector2 v, double bulge)
        {
            if (double.IsNaN(bulge)) return double.NaN;

            double theta;
            if (bulge == -1.0)
                theta = -Math.PI;
            else if (bulge == 1.0)
                theta = Math.PI;
            else
                theta = 4.0 * Math.Atan(bulge);
            var radius = Math.Abs(Math.Sqrt((v.X - u.X) * (v.X - u.X) + (v.Y - u.Y) * (v.Y - u.Y)) / 2 /
                                  Math.Sin(theta / 2));
            // A vertical chord would divide by zero, so its direction is set directly to π/2.
            var alpha = v.X - u.X == 0.0 ? HalfPI : Math.Atan((v.Y - u.Y) / (v.X - u.X));
            // beta and gama are the directions from u and v toward the arc's center. Their
            // tangents give the slopes of the two lines whose crossing point is found below.
            var beta = alpha + HalfPI - theta / 2;
            var gama = alpha + HalfPI + theta / 2;

            beta = Math.Tan(beta);
            gama = Math.Tan(gama);
            // Tiny tangents are snapped to zero so that nearly horizontal lines take the branches
            // that do not divide by gama or beta.
            if (Math.Abs(beta) < 0.00001)
                beta = 0.0;
            if (Math.Abs(gama) < 0.00001)
                gama = 0.0;
            //Find the point that joins beta-line and the gama-line
            var inter = Vector2.Zero;

            // For a half circle the center is the midpoint of the chord, so no line crossing is
            // needed.
            if (Math.Abs(theta) != Math.PI)
            {
                if (gama != 0.0)
                {
                    inter.Y = (-beta / gama * v.Y + beta * v.X - beta * u.X + u.Y) / (1.0 - beta / gama);
                    inter.X = (inter.Y - v.Y) / gama + v.X;
                }
                else if (beta != 0.0)
                {
                    inter.Y = v.Y;
                    inter.X = (inter.Y - u.Y) / beta + u.X;
                }
                else
                {
                    inter.Y = u.Y;
                    if (u.X < v.X)
                        inter.X = u.X + radius;
                    else
                        inter.X = v.X + radius;
                }
            }
            else
            {
                inter.Y = (u.Y + v.Y) / 2.0;
                inter.X = (u.X + v.X) / 2.0;
            }

            //Calculate area
            var sArea = radius * Math.Abs(theta) * radius / 2;
            var tArea = TriangleArea(u, v, inter);
            if (double.IsNaN(tArea)) tArea = 0;

            // The result keeps the sign of the bulge, and a NaN triangle area counts as zero.
            var area = (sArea - tArea) * Math.Sign(bulge);
            if (Math.Abs(bulge) > 1) area = (sArea + tArea) * Math.Sign(bulge);
            return area;
        }

        /// <summary>
        /// If Abs(number-1) is less or equal to MathHelper.Epsilon than return true else false.
        /// </summary>
        /// <param name="number">Number to check</param>
        public static bool IsOne(double number)
        {
            return IsOne(number, Epsilon);
        }

        /// <summary>
        /// If Abs(number-1) is less or equal to threshold than return true else false.
        /// </summary>
        /// <param name="number">Number to check</param>
        /// <param name="threshold">Tolerance.</param>
        public static bool IsOne(double number, double threshold)
        {
            return IsZero(number - 1, threshold);
        }

        /// <summary>
        /// If Abs(number) is less or equal to MathHelper.Epsilon than return true else false.
        /// </summary>
        /// <param name="number">Number to check</param>
        public static bool IsZero(double number)
        {
            return IsZero(number, Epsilon);
        }

        /// <summary>
        /// If Abs(number) is less or equal to threshold than return true else false.
        /// </summary>
        /// <param name="number">Number to check</param>
        /// <param name="threshold">Tolerance</param>
        public static bool IsZero(double number, double threshold)
        {
            // Both bounds are inclusive, so a value exactly at the threshold counts as zero. NaN
            // fails both comparisons and returns false.
            return number >= -threshold && number <= threshold;
        }

        /// <summary>
        /// Comparison between two numbers.
        /// </summary>
        /// <param name="a">First number</param>
        /// <param name="b">Second number</param>
        /// <returns>If a == b then return true else false</returns>
        /// <remarks>Using an epsilon value equals to MathHelper.Epsilon</remarks>
        public static bool IsEqual(double a, double b)
        {
            return IsEqual(a, b, Epsilon);
        }

        /// <summary>
        /// Comparison between two numbers.
        /// </summary>
        /// <param name="a">First number</param>
        /// <param name="b">Second number</param>
        /// <param name="threshold">Tolerance</param>
        /// <returns>If a == b withing the specified limit then return true else false</returns>
        public static bool IsEqual(double a, double b, double threshold)
        {
            return IsZero(a - b, threshold);
        }

        /// <summary>
        /// Transforms a 2D point from one coordinate system to another.
        /// </summary>
        /// <param name="point">Point to be transformed.</param>
        /// <param name="rotation">Rotation value.</param>
        /// <param name="from">Origin coordinate system.</param>
        /// <param name="to">Destination coordinate system.</param>
        /// <returns>Transformed point.</returns>
        public static Vector2 Transform(Vector2 point, double rotation, CoordinateSystem from, CoordinateSystem to)
        {
            // rotation is in radians. World to Object rotates by −rotation, and Object to World
            // rotates by +rotation, so the two are inverses. For example, with π/2 the object
            // point (1,0) maps to world (0,1).
            if (IsZero(rotation)) return point;

            var sin = Math.Sin(rotation);
            var cos = Math.Cos(rotation);

            if (from == CoordinateSystem.World && to == CoordinateSystem.Object)
                return new Vector2(point.X * cos + point.Y * sin, -point.X * sin + point.Y * cos);

            if (from == CoordinateSystem.Object && to == CoordinateSystem.World)
                return new Vector2(point.X * cos - point.Y * sin, point.X * sin + point.Y * cos);

            // Any other pair of systems returns the point unchanged.
            return point;
        }

        /// <summary>
        /// Transforms a 2D collection of points from one coordinate system to another.
        /// </summary>
        /// <param name="points">Points to be transformed.</param>
        /// <param name="rotation">Rotation value.</param>
        /// <param name="from">Origin coordinate system.</param>
        /// <param name="to">Destination coordinate system.</param>
        /// <returns>Transformed points.</returns>
        public static IList<Vector2> Transform(IEnumerable<Vector2> points, double rotation, CoordinateSystem from,
            CoordinateSystem to)
        {
            if (points == null)
                LorveLiaControl.myDXF.OnError(new ErrorEventArgs(998, "Null exception - Parameter: points"));

            // Even with no rotation a new list is returned, so the caller can modify the result
            // without affecting the input.
            if (IsZero(rotation)) return new List<Vector2>(points);

            var sin = Math.Sin(rotation);
            var cos = Math.Cos(rotation);

            if (from == CoordinateSystem.World && to == CoordinateSystem.Object)
            {
                var tPoints = new List<Vector2>();
                foreach (var point in points)
                    tPoints.Add(new Vector2(point.X * cos + point.Y * sin, -point.X * sin + point.Y * cos));
                return tPoints;
            }

            if (from == CoordinateSystem.Object && to == CoordinateSystem.World)
            {
                var tPoints = new List<Vector2>();
                foreach (var point in points)
                    tPoints.Add(new Vector2(point.X * cos - point.Y * sin, point.X * sin + point.Y * cos));
                return tPoints;
            }

            return new List<Vector2>(points);
        }

        /// <summary>
        /// Transforms a 3D point from one coordinate system to another.
        /// </summary>
        /// <param name="point">Point to be transformed.</param>
        /// <param name="zAxis">The normal of the plane.</param>
        /// <param name="from">Origin coordinate system.</param>
        /// <param name="to">Destination coordinate system.</param>
        /// <returns>Transformed point.</returns>
        public static Vector3 Transform(Vector3 point, Vector3 zAxis, CoordinateSystem from, CoordinateSystem to)
        {
            if (zAxis.Equals(Vector3.UnitZ)) return point;

            var matrix = ArbitraryAxis(zAxis);

            if (from == CoordinateSystem.World && to == CoordinateSystem.Object)
            {
                // The matrix from ArbitraryAxis is built from orthonormal axes, so its transpose
                // is its inverse and maps World to Object.
                matrix = matrix.Transpose();
                return matrix * point;
            }

            if (from == CoordinateSystem.Object && to == CoordinateSystem.World) return matrix * point;

            return point;
        }

        /// <summary>
        /// Transforms a 3D collection of points from one coordinate system to another.
        /// </summary>
        /// <param name="points">Points to be transformed.</param>
        /// <param name="zAxis">The normal of the plane.</param>
        /// <param name="from">Origin coordinate system.</param>
        /// <param name="to">Destination coordinate system.</param>
        /// <returns>Transformed points.</returns>
        public static IList<Vector3> Transform(IEnumerable<Vector3> points, Vector3 zAxis, CoordinateSystem from,
            CoordinateSystem to)
        {
            if (points == null)
                LorveLiaControl.myDXF.OnError(new ErrorEventArgs(998, "Null exception - Parameter: points"));

            if (zAxis.Equals(Vector3.UnitZ)) return new List<Vector3>(points);

            var matrix = ArbitraryAxis(zAxis);

            if (from == CoordinateSystem.World && to == CoordinateSystem.Object)
            {
                var tpoints = new List<Vector3>();
                matrix = matrix.Transpose();
                foreach (var point in points)
                    tpoints.Add(matrix * point);
                return tpoints;
            }

            if (from == CoordinateSystem.Object && to == CoordinateSystem.World)
            {
                var tpoints = new List<Vector3>();
                foreach (var point in points)
                    tpoints.Add(matrix * point);
                return tpoints;
            }

            return new List<Vector3>(points);
        }

        /// <summary>
        /// Transforms 2D points to a new coordinate system defined by the normal any a point elevation.
        /// </summary>
        /// <param name="points">Points to be transformed.</param>
        /// <param name="zAxis">The normal of the plane.</param>
        /// <param name="elevation">The elevation point.</param>
        /// <returns>Transformed points.</returns>
        public static List<Vector3> Transform(IEnumerable<Vector2> points, Vector3 zAxis, double elevation)
        {
            if (points == null) throw new ArgumentNullException(nameof(points));

            var tpoints = new List<Vector3>();
            // elevation becomes the object Z of every point before mapping to world. Unlike the
            // other overloads, there is no shortcut for UnitZ here.
            var matrix = ArbitraryAxis(zAxis);
            foreach (var point in points)
                tpoints.Add(matrix * new Vector3(point.X, point.Y, elevation));
            return tpoints;
        }

        /// <summary>
        /// Given the Autocad Arbitrary Axis Algorithm to be used when declaring the normal of any geometric entity using object coordinate system.
        /// </summary>
        /// <param name="zAxis">Extrusion direction</param>
        public static Matrix ArbitraryAxis(Vector3 zAxis)
        {
            zAxis.Normalize();
            var wY = Vector3.UnitY;
            var wZ = Vector3.UnitZ;
            Vector3 xAxis;
            // This is the DXF arbitrary axis rule. When the normal lies within 1/64 of world Z on
            // both X and Y, world Y is crossed with it. Otherwise world Z is used. For example, a
            // normal of (0,0,1) gives X = (1,0,0), Y = (0,1,0), which is the identity.
            if (Math.Abs(zAxis.X) < 1.0 / 64.0 && Math.Abs(zAxis.Y) < 1.0 / 64.0)
                xAxis = Vector3.CrossProduct(wY, zAxis);
            else
                xAxis = Vector3.CrossProduct(wZ, zAxis);
            xAxis.Normalize();
            var yAxis = Vector3.CrossProduct(zAxis, xAxis);
            yAxis.Normalize();
            return new Matrix(xAxis.X, yAxis.X, zAxis.X, xAxis.Y, yAxis.Y, zAxis.Y, xAxis.Z, yAxis.Z, zAxis.Z);
        }

        /// <summary>
        /// Indicates if a given polygon is completely inside another given polygon.
        /// </summary>
        /// <param name="ExternalPolygon">External polygon</param>
        /// <param name="InternalPolygon">The internal polygon to test</param>
        public static bool PolygonInPolygon(Vector2[] ExternalPolygon, Vector2[] InternalPolygon)
        {
            //Iterate all internal polygon points and test if all of them are in the external one
            for (var i = 0; i < InternalPolygon.Length; i++)
                //If a single point of the internal polygon is not in the external one, then the internal one is not completely contained
                if (PointInPolygon(ExternalPolygon, InternalPolygon[i]) == false)
                    return false;

            //Return is contained
            return true;
        }

        /// <summary>
        /// Indicates if a given point is inside a polygon.
        /// </summary>
        /// <param name="Polygon">Polygon to test</param>
        /// <param name="Position">Position to tests if in the polygon.</param>
        public static bool PointInPolygon(Vector2[] Polygon, Vector2 Position)
        {
            var j = Polygon.Length - 1;
            var inside = false;
            for (var i = 0; i < Polygon.Length; j = i++)
            {
                // This is an even-odd ray cast toward +X. The Y comparisons joined by XOR keep
                // only edges that straddle Position.Y. Because && short-circuits, the division
                // runs only when the two Y values differ, so it never divides by zero.
                inside ^= Polygon[i].Y >= Position.Y ^ Polygon[j].Y >= Position.Y &&
                          Position.X <= (Polygon[j].X - Polygon[i].X) * (Position.Y - Polygon[i].Y) /
                          (Polygon[j].Y - Polygon[i].Y) +
                          Polygon[i].X;
            }

            // The ray cast can report points lying exactly on an edge as outside. A point that
            // fails it is therefore tested against every edge, including the closing one, and
            // boundary points count as inside.
            if (inside == false)
            {
                var MaxX = -1e+20;
                var MaxY = -1e+20;
                var MinX = 1e+20;
                var MinY = 1e+20;

                for (var i = 0; i < Polygon.Length; j = i++)
                {
                    if (Polygon[i].X >= MaxX)
                        MaxX = Polygon[i].X;
                    if (Polygon[i].Y >= MaxY)
                        MaxY = Polygon[i].Y;
                    if (Polygon[i].X <= MinX)
                        MinX = Polygon[i].X;
                    if (Polygon[i].Y <= MinY)
                        MinY = Polygon[i].Y;
                }

                //Optimization
                if (Position.X >= MinX && Position.X <= MaxX && Position.Y >= MinY && Position.Y <= MaxY)
                {
                    for (var i = 0; i < Polygon.Length - 1; i++)
                        if (PointOnLineSegment(Polygon[i], Polygon[i + 1], Position))
                            return true;
                    if (PointOnLineSegment(Polygon[Polygon.Length - 1], Polygon[0], Position))
                        return true;
                }
            }

            return inside;
        }

        /// <summary>
        /// Indicates if a given polygon is in clockwise.
        /// </summary>
        /// <param name="Polygon">Polygon to test</param>
        public static bool ClockwisePolygon(Vector2[] Polygon)
        {
            double sum = 0;

            // The edge from the last vertex back to the first is not summed, so the sign matches
            // the full test only when the first vertex is repeated at the end. For example,
            // (0,0),(0,1),(1,1),(1,0),(0,0) sums to 2, which counts as clockwise.
            for (var iv = 0; iv < Polygon.Length - 1; iv++)
                sum += (Polygon[iv + 1].X - Polygon[iv].X) * (Polygon[iv + 1].Y + Polygon[iv].Y);

            return sum > 0;
        }

        /// <summary>
        /// Obtains the polygon center.
        /// </summary>
        /// <remarks>
        /// https://en.wikipedia.org/wiki/Centroid#Centroid_of_polygon
        /// </remarks>
        public static Vector2 PolygonCenter(Vector2[] Polygon)
        {
            var CenterPoint = new Vector2(0, 0);
            double ar = 0;
            double Atmp = 0, Xtmp = 0, Ytmp = 0;

            int i = 0;

            for (i = 0; i < Polygon.Length - 1; i++)
            {
                Xtmp = Polygon[i].X;
                Ytmp = Polygon[i].Y;
                Atmp = Polygon[i + 1].X;
                var Btmp = Polygon[i + 1].Y;

                var temp = Xtmp * Btmp - Atmp * Ytmp;
                ar = ar + temp;
                CenterPoint.X = CenterPoint.X + (Xtmp + Atmp) * temp;
                CenterPoint.Y = CenterPoint.Y + (Ytmp + Btmp) * temp;
            }

            //Use the last value
            Xtmp = Polygon[i].X;
            Ytmp = Polygon[i].Y;
            Atmp = Polygon[0].X;
            var Btmp2 = Polygon[0].Y;
            var temp2 = Xtmp * Btmp2 - Atmp * Ytmp;
            ar = ar + temp2;
            CenterPoint.X = CenterPoint.X + (Xtmp + Atmp) * temp2;
            CenterPoint.Y = CenterPoint.Y + (Ytmp + Btmp2) * temp2;

            // ar is the signed area. Both sums flip sign with orientation, so the centroid works
            // either way. A zero area divides by zero. For example, the unit square gives (0.5,
            // 0.5).
            ar = ar * 0.5;

            CenterPoint.X = CenterPoint.X / (6 * ar);
            CenterPoint.Y = CenterPoint.Y / (6 * ar);

            return CenterPoint;
        }

        /// <summary>
        /// Converts a polyline to a closed polygon.
        /// </summary>
        public static List<Vector2> PolylineToPolygon(EntityObject Polyline, int Precision = 100)
        {
            //Divide every Arc segment in Precision segments for better detection
            var PtList = new List<Vector2>();

            switch (Polyline.Type)
            {
                case EntityType.LightWeightPolyline:
                    // The polyline is cloned because vertices are inserted during expansion, and
                    // this leaves the caller's entity unchanged.
                    var PL = (LwPolyline)Polyline.Clone();
                    for (var i = 0; i < PL.Vertexes.Count; i++)
                    {
                        var CurrentVertex = i;
                        var NextVertex = i + 1;
                        // The last vertex wraps to the first one, so a bulge on the last vertex is
                        // expanded toward vertex 0 whether or not the polyline is flagged as
                        // closed.
                        if (NextVertex >= PL.Vertexes.Count) NextVertex = 0;

                        if (PL.Vertexes[CurrentVertex].Bulge != 0.0)
                        {
                            //Converts to arc
                            BulgeParam(PL.Vertexes[CurrentVertex].ToVector2(), PL.Vertexes[NextVertex].ToVector2(),
                                PL.Vertexes[CurrentVertex].Bulge, out var center, out var radius, out var startAngle,
                                out var endAngle);
                            // The arc is split into Precision equal steps, and only the Precision
                            // − 1 interior points are inserted. For example, a half circle with
                            // Precision 100 gets 99 points spaced 1.8° apart.
                            var divider = (endAngle - startAngle) / Precision;

                            // With a positive bulge the current vertex sits at startAngle. With a
                            // negative bulge it sits at endAngle, so the walk goes backwards from
                            // there to keep the points in order from the current vertex toward the
                            // next.
                            if (PL.Vertexes[CurrentVertex].Bulge > 0)
                            {
                                for (var k = 1; k < Precision; k++)
                                {
                                    var Point = center + new Vector2(radius * Math.Cos((startAngle + divider * k) * DegToRad),
                                        (radius * Math.Sin((startAngle + divider * k) * DegToRad)));
                                    //Insert one point inside the Vertex Array
                                    PL.Vertexes.Insert(i + k, new LwPolylineVertex(Point.X, Point.Y));
                                }
                            }
                            else
                            {
                                //Reverse converting to arc
                                divider = -divider;
                                for (var k = 1; k < Precision; k++)
                                {
                                    var Point = center + new Vector2(radius * Math.Cos((endAngle + divider * k) * DegToRad),
                                        (radius * Math.Sin((endAngle + divider * k) * DegToRad)));
                                    //Insert one point inside the Vertex Array
                                    PL.Vertexes.Insert(i + k, new LwPolylineVertex(Point.X, Point.Y));
                                }
                            }

                            // The points are inserted after index i, so i still refers to the
                            // original vertex. Clearing its bulge records that the arc has already
                            // been expanded.
                            PL.Vertexes[i].Bulge = 0.0;
                        }
                    }

                    for (var i = 0; i < PL.Vertexes.Count; i++)
                        //Generate the Points
                        PtList.Add(PL.Vertexes[i].ToVector2());
                    break;
                case EntityType.Polyline:
                    //New vertex list to add new vertex in it
                    var LW = (LorveLia.Entities.Polyline)Polyline.Clone();

                    for (var i = 0; i < LW.Vertexes.Count; i++)
                    {
                        var CurrentVertex = i;
                        var NextVertex = i + 1;
                        if (NextVertex >= LW.Vertexes.Count) NextVertex = 0;

                        if (LW.Vertexes[CurrentVertex].Bulge != 0.0)
                        {
                            //Converts to arc
                            BulgeParam(LW.Vertexes[CurrentVertex].Position.ToVector2(),
                                LW.Vertexes[NextVertex].Position.ToVector2(),
                                LW.Vertexes[CurrentVertex].Bulge, out var center, out var radius, out var startAngle,
                                out var endAngle);
                            var divider = (endAngle - startAngle) / Precision;

                            if (LW.Vertexes[CurrentVertex].Bulge > 0)
                            {
                                for (var k = 1; k < Precision; k++)
                                {
                                    var Point = center + new Vector2(radius * Math.Cos((startAngle + divider * k) * DegToRad),
                                        radius * Math.Sin((startAngle + divider * k) * DegToRad));
                                    //Insert one point inside the Vertex Array
                                    LW.Vertexes.Insert(i + k,
                                        new PolylineVertex(Point.X, Point.Y, LW.Vertexes[CurrentVertex].Position.Z));
                                }
                            }
                            else
                            {
                                //Reverse converting to arc
                                divider = -divider;
                                for (var k = 1; k < Precision; k++)
                                {
                                    var Point = center + new Vector2(radius * Math.Cos((endAngle + divider * k) * DegToRad),
                                        radius * Math.Sin((endAngle + divider * k) * DegToRad));
                                    //Insert one point inside the Vertex Array
                                    LW.Vertexes.Insert(i + k,
                                        new PolylineVertex(Point.X, Point.Y, LW.Vertexes[CurrentVertex].Position.Z));
                                }
                            }

                            // The points were inserted after index i, so i still refers to the
                            // original vertex, whose bulge is cleared here.
                            LW.Vertexes[i].Bulge = 0.0;
                        }
                    }

                    for (var i = 0; i < LW.Vertexes.Count; i++)
                        //Generate the points
                        PtList.Add(LW.Vertexes[i].Position.ToVector2());
                    break;
            }

            // Entity types other than the two polyline kinds return an empty list.
            return PtList;
        }

        /// <summary>
        /// Converts a list of entities to a polygon.
        /// </summary>
        public static List<Vector2> EntitiesToPolygon(IEnumerable<EntityObject> Entities, int Precision = 100)
        {
            // Points closer than 10^-LUprec are merged; for example, LUprec 4 gives 0.0001. Arcs
            // are split with Precision / 2 using integer division, so the default gives 50.
            var MyEntities = SortLineArcEntities(ToLineArcEntities(Entities, Precision), true);
            var AllVertex = new HashSet<Vector2>();

            //Tolerance used to compare points, from the drawing's linear unit precision
            double Prec = Math.Pow(10, -LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec);

            foreach (var ent in MyEntities)
                switch (ent.Type)
                {
                    case EntityType.Arc:
                        //Arc is convert to polyline
                        var Pl = ((Arc)ent).ToPolyline(Precision / 2);
                        foreach (var ptpl in Pl.Vertexes)
                            //Add if not contained
                            if (IsPointContainedInList(AllVertex, ptpl.Position, Prec) == false)
                                AllVertex.Add(ptpl.Position);
                        break;
                    case EntityType.Line:
                        //Check if this Start point of the Line is in the list
                        if (IsPointContainedInList(AllVertex, ((Line)ent).StartPoint.ToVector2(), Prec) == false)
                            AllVertex.Add(((Line)ent).StartPoint.ToVector2());
                        //Check if this End point of the Line is in the list
                        if (IsPointContainedInList(AllVertex, ((Line)ent).EndPoint.ToVector2(), Prec) == false)
                            AllVertex.Add(((Line)ent).EndPoint.ToVector2());
                        break;
                }

            return AllVertex.ToList();
        }

        internal static List<Vector2> EntitiesToPolygonNotSorted(List<EntityObject> Entities, int Precision = 18)
        {
            // Same as EntitiesToPolygon but without sorting. The default Precision of 18 splits
            // arcs into 9 parts.
            var MyEntities = ToLineArcEntities(Entities, Precision);
            var AllVertex = new HashSet<Vector2>();

            //Tolerance used to compare points, from the drawing's linear unit precision
            double Prec = Math.Pow(10, -LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec);

            foreach (var ent in MyEntities)
                switch (ent.Type)
                {
                    case EntityType.Arc:
                        //Arc is convert to polyline
                        var Pl = ((Arc)ent).ToPolyline(Precision / 2);
                        foreach (var ptpl in Pl.Vertexes)
                            //Add if not contained
                            if (IsPointContainedInList(AllVertex, ptpl.Position, Prec) == false)
                                AllVertex.Add(ptpl.Position);
                        break;
                    case EntityType.Line:
                        //Check if this Start point of the Line is in the list
                        if (IsPointContainedInList(AllVertex, ((Line)ent).StartPoint.ToVector2(), Prec) == false)
                            AllVertex.Add(((Line)ent).StartPoint.ToVector2());
                        //Check if this End point of the Line is in the list
                        if (IsPointContainedInList(AllVertex, ((Line)ent).EndPoint.ToVector2(), Prec) == false)
                            AllVertex.Add(((Line)ent).EndPoint.ToVector2());
                        break;
                }

            return AllVertex.ToList();
        }

        private static List<Vector2> EntityToPolygon(EntityObject Entity, int Precision = 100)
        {
            //Divide every Arc segment in Precision segments for better detection
            var PtList = new List<Vector2>();

            if (Entity.Type == EntityType.Circle)
            {
                var C = (Circle)Entity;
                // A circle contributes only its four extreme points, in the order left, right,
                // bottom, top, which is not perimeter order.
                var Pt = C.Center.ToVector2() - new Vector2(C.Radius, 0);
                PtList.Add(Pt);
                Pt = C.Center.ToVector2() + new Vector2(C.Radius, 0);
                PtList.Add(Pt);
                Pt = C.Center.ToVector2() - new Vector2(0, C.Radius);
                PtList.Add(Pt);
                Pt = C.Center.ToVector2() + new Vector2(0, C.Radius);
                PtList.Add(Pt);
            }
            else
            {
                var MyEntities = ToLineArcEntities(Entity, Precision);

                Vector2 Pt;

                // Every entry is cast to Line, so this requires ToLineArcEntities to return only
                // lines for a single entity.
                foreach (var ent in MyEntities)
                {
                    //Add Start Line Point if not in list
                    Pt = ((Line)ent).StartPoint.ToVector2();
                    if (IsVertexContainedInList(Pt, PtList) == false)
                        PtList.Add(Pt);

                    //Add End Line Point if not in list
                    Pt = ((Line)ent).EndPoint.ToVector2();
                    if (IsVertexContainedInList(Pt, PtList) == false)
                        PtList.Add(Pt);
                }
            }

            return PtList;
        }

        /// <summary>
        /// Indicates if an entity is completely inside another given entity.
        /// </summary>
        /// <param name="ExternalEntity">External entity</param>
        /// <param name="InternalEntity">Internal entity to be tested.</param>
        public static bool EntityInsideEntity(EntityObject ExternalEntity, EntityObject InternalEntity)
        {
            // The outer entity is always approximated with 100 segments per arc, whatever
            // precision the inner test uses.
            var MyEntities = ToLineArcEntities(ExternalEntity, 100);
            var EntityVertex = new List<Vector2>();

            var Pt = Vector2.Zero;

            foreach (var ent in MyEntities)
            {
                //Add Start Line Point if not in list
                Pt = ((Line)ent).StartPoint.ToVector2();
                if (IsVertexContainedInList(Pt, EntityVertex) == false)
                    EntityVertex.Add(Pt);

                //Add End Line Point if not in list
                Pt = ((Line)ent).EndPoint.ToVector2();
                if (IsVertexContainedInList(Pt, EntityVertex) == false)
                    EntityVertex.Add(Pt);
            }

            return EntityInsidePolygon(EntityVertex, InternalEntity);
        }

        /// <summary>
        /// Indicates if a collection of entities are completely inside another given collection of entities.
        /// </summary>
        /// <param name="ExternalEntities">External entity collection</param>
        /// <param name="InternalEntities">Internal entity collection to be tested.</param>
        public static bool EntitiesInsideEntities(IEnumerable<EntityObject> ExternalEntities,
            IEnumerable<EntityObject> InternalEntities)
        {
            var ret = true;
            var PolygonVertex = EntitiesToPolygon(ExternalEntities, 100);
            foreach (var Entity in InternalEntities)
            {
                // Invisible inner entities are skipped and never make the result false. An empty
                // inner collection returns true.
                if (isEntityVisible(Entity))
                {
                    var applyPolygonCheck = true;
                    // When each collection holds exactly one circle, the exact circle test is used
                    // in place of the polygon approximation.
                    if (ExternalEntities.Count() == 1 && InternalEntities.Count() == 1 &&
                        ExternalEntities.First().Type == EntityType.Circle &&
                        InternalEntities.First().Type == EntityType.Circle)
                        applyPolygonCheck = false;

                    if (applyPolygonCheck)
                    {
                        if (EntityInsidePolygon(PolygonVertex, Entity) == false)
                        {
                            ret = false;
                            break;
                        }
                    }
                    else
                    {
                        ret = IsCircleInsideAnother((Circle)InternalEntities.First(), (Circle)ExternalEntities.First());
                    }
                }
            }

            return ret;
        }

        private static bool IsCircleInsideAnother(Circle innerCircle, Circle outerCircle)
        {
            var distanceBetweenCenters = Vector2.Distance(innerCircle.Center.ToVector2(), outerCircle.Center.ToVector2());
            // Touching counts as inside. For example, an outer radius of 5 at (0,0) contains an
            // inner radius of 2 at (3,0), since 3 + 2 ≤ 5.
            return distanceBetweenCenters + innerCircle.Radius <= outerCircle.Radius;
        }

        /// <summary>
        /// Indicates if an entity is completely inside another given collection of entities.
        /// </summary>
        /// <param name="ExternalEntities">External entity collection</param>
        /// <param name="InternalEntity">Internal entity to be tested.</param>
        public static bool EntityInsideEntities(IEnumerable<EntityObject> ExternalEntities,
            EntityObject InternalEntity)
        {
            return EntityInsidePolygon(EntitiesToPolygon(ExternalEntities), InternalEntity);
        }
    }
}
