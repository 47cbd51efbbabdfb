using System;
using System.Collections.Generic;
using LorveLia.Entities;

namespace LorveLia
{
    // Geometry helpers of the project's MathHelper that the first-commit files call but do not declare.
    public partial class MathHelper
    {
        /// <summary>Same as DegToRad.</summary>
        public const double DEG2RAD = 0.017453292519943295;

        /// <summary>Tolerance behind the Epsilon property.</summary>
        public static double epsilon = 1e-6;

        /// <summary>Running extents box filled by the extents helpers; reset to (1e20, -1e20) before use.</summary>
        public static Vector3 MinPointIns = new Vector3(1e20, 1e20, 1e20);
        public static Vector3 MaxPointIns = new Vector3(-1e20, -1e20, -1e20);

        public static void Swap<T>(ref T a, ref T b)
        {
            T t = a; a = b; b = t;
        }

        /// <summary>Rounds number to the nearest multiple of roundTo.</summary>
        public static double RoundToNearest(double number, double roundTo)
        {
            if (IsZero(roundTo)) return number;
            return Math.Round(number / roundTo) * roundTo;
        }

        /// <summary>Angle in degrees brought into [0, 360).</summary>
        public static double NormalizeAngle(double angle)
        {
            if (double.IsNaN(angle) || double.IsInfinity(angle)) return angle;
            double a = angle % 360.0;
            if (a < 0) a += 360.0;
            if (a >= 360.0 || IsEqual(a, 360.0, 1e-12)) a = 0.0;
            return a;
        }

        /// <summary>Rotates v about an axis through the origin by angle in radians (right-hand rule).</summary>
        public static Vector3 RotateAboutAxis(Vector3 v, Vector3 axis, double angle)
        {
            Vector3 k = Vector3.Normalize(axis);
            if (k.Modulus() < 1e-12) return v;
            double c = Math.Cos(angle), s = Math.Sin(angle);
            // Rodrigues: v cos + (k x v) sin + k (k . v)(1 - cos)
            return v * c + Vector3.CrossProduct(k, v) * s + k * (Vector3.DotProduct(k, v) * (1 - c));
        }

        /// <summary>Intersection of the line through point0 with direction dir0 and the line through point1 with direction dir1; Vector2.NaN when they are parallel or a direction is zero.</summary>
        public static Vector2 FindIntersection(Vector2 point0, Vector2 dir0, Vector2 point1, Vector2 dir1)
        {
            double cross = Vector2.CrossProduct(dir0, dir1);
            double m = dir0.Modulus() * dir1.Modulus();
            if (m < 1e-300 || Math.Abs(cross) <= 1e-12 * m) return Vector2.NaN;
            double t = Vector2.CrossProduct(point1 - point0, dir1) / cross;
            return point0 + dir0 * t;
        }

        /// <summary>Distance from p to the infinite line through origin with direction dir.</summary>
        public static double PointLineDistance(Vector2 p, Vector2 origin, Vector2 dir)
        {
            double len = dir.Modulus();
            if (len < 1e-300) return Vector2.Distance(p, origin);
            return Math.Abs(Vector2.CrossProduct(dir, p - origin)) / len;
        }

        /// <summary>Distance from p to the infinite line through origin with direction dir.</summary>
        public static double PointLineDistance(Vector3 p, Vector3 origin, Vector3 dir)
        {
            double len = dir.Modulus();
            if (len < 1e-300) return Vector3.Distance(p, origin);
            return Vector3.CrossProduct(dir, p - origin).Modulus() / len;
        }

        /// <summary>Classifies p by its projection on start->end: -1 before start, 1 at or beyond end, 0 between (distance from the line is ignored).</summary>
        public static int PointInSegment(Vector2 p, Vector2 start, Vector2 end)
        {
            if (p == start || p == end) return 0;
            Vector2 l1 = end - start, l2 = p - start;
            double result = Math.Round(Vector2.DotProduct(l1, l2), 3);
            if (result < 0) return -1;
            if (result >= Vector2.DotProduct(l1, l1)) return 1;
            return 0;
        }

        /// <summary>True when point lies on the segment (within Epsilon), ends included.</summary>
        public static bool PointOnLineSegment(Vector2 segStart, Vector2 segEnd, Vector2 point)
        {
            double tol = Epsilon;
            Vector2 d = segEnd - segStart;
            double len = d.Modulus();
            if (len <= tol) return Vector2.Distance(point, segStart) <= tol;
            if (Math.Abs(Vector2.CrossProduct(d, point - segStart)) / len > tol) return false;
            double t = Vector2.DotProduct(point - segStart, d) / len;
            return t >= -tol && t <= len + tol;
        }

        /// <summary>True when point is inside the axis-aligned rectangle of the two corners (edges included).</summary>
        public static bool PointInRectangle(Vector2 point, Vector2 corner1, Vector2 corner2)
        {
            double minX = Math.Min(corner1.X, corner2.X), maxX = Math.Max(corner1.X, corner2.X);
            double minY = Math.Min(corner1.Y, corner2.Y), maxY = Math.Max(corner1.Y, corner2.Y);
            return point.X >= minX && point.X <= maxX && point.Y >= minY && point.Y <= maxY;
        }

        /// <summary>Foot of the perpendicular from point to the infinite line through lineStart and lineEnd.</summary>
        public static Vector2 FootPerpendicular(Vector2 lineStart, Vector2 lineEnd, Vector2 point)
        {
            Vector2 d = lineEnd - lineStart;
            double len2 = Vector2.DotProduct(d, d);
            if (len2 < 1e-300) return lineStart;
            double t = Vector2.DotProduct(point - lineStart, d) / len2;
            return lineStart + d * t;
        }

        /// <summary>Angle in degrees, in [0, 360), of the direction from p0 to p1 in the XY plane.</summary>
        public static double Angle2Points(Vector3 p0, Vector3 p1)
        {
            return NormalizeAngle(Vector2.Angle(p0.ToVector2(), p1.ToVector2()) * RadToDeg);
        }

        /// <summary>Centre of the circle through three points; Vector2.NaN when they are collinear.</summary>
        public static Vector2 CircleCenterFrom3Points(Vector2 p1, Vector2 p2, Vector2 p3)
        {
            double ax = p2.X - p1.X, ay = p2.Y - p1.Y, bx = p3.X - p1.X, by = p3.Y - p1.Y;
            double d = 2.0 * (ax * by - ay * bx);
            double scale = Math.Max(ax * ax + ay * ay, bx * bx + by * by);
            if (Math.Abs(d) <= 1e-12 * scale || scale < 1e-300) return Vector2.NaN;
            double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by;
            return new Vector2(p1.X + (by * a2 - ay * b2) / d, p1.Y + (ax * b2 - bx * a2) / d);
        }

        /// <summary>Start and end angles in degrees ([0, 360)) of the counter-clockwise arc that passes through start, mid and end.</summary>
        public static void ArcAnglesFrom3Points(Vector2 start, Vector2 mid, Vector2 end, out double startAngle, out double endAngle)
        {
            Vector2 center = CircleCenterFrom3Points(start, mid, end);
            if (center.IsNaN)
            {
                startAngle = double.NaN;
                endAngle = double.NaN;
                return;
            }
            double a1 = NormalizeAngle(Vector2.Angle(center, start) * RadToDeg);
            double a3 = NormalizeAngle(Vector2.Angle(center, end) * RadToDeg);
            // The points run counter-clockwise when start->mid->end turns left.
            bool ccw = Vector2.CrossProduct(mid - start, end - mid) > 0;
            startAngle = ccw ? a1 : a3;
            endAngle = ccw ? a3 : a1;
        }

        /// <summary>Distance from point to an arc (angles in degrees, counter-clockwise from start to end): to the curve when the point's angle falls inside the arc, else to the nearer end point.</summary>
        public static double DistanceFromArc(Vector2 point, Vector2 center, double radius, double startAngle, double endAngle)
        {
            double s = NormalizeAngle(startAngle), e = NormalizeAngle(endAngle);
            double a = NormalizeAngle(Vector2.Angle(center, point) * RadToDeg);
            double sweep = NormalizeAngle(e - s);
            if (IsZero(sweep)) sweep = 360.0;
            double rel = NormalizeAngle(a - s);
            if (rel <= sweep) return Math.Abs(Vector2.Distance(point, center) - radius);
            Vector2 ps = new Vector2(center.X + radius * Math.Cos(s * DegToRad), center.Y + radius * Math.Sin(s * DegToRad));
            Vector2 pe = new Vector2(center.X + radius * Math.Cos(e * DegToRad), center.Y + radius * Math.Sin(e * DegToRad));
            return Math.Min(Vector2.Distance(point, ps), Vector2.Distance(point, pe));
        }

        /// <summary>Area (unsigned) of the triangle a, b, c.</summary>
        public static double TriangleArea(Vector2 a, Vector2 b, Vector2 c)
        {
            return Math.Abs(Vector2.CrossProduct(b - a, c - a)) / 2.0;
        }

        /// <summary>Intersections (XY) of entity with every other visible entity of the collection.</summary>
        public static IEnumerable<Vector2> IntersectionPoints(IEnumerable<EntityObject> entities, EntityObject entity)
        {
            if (entities == null || entity == null) yield break;
            foreach (EntityObject other in new List<EntityObject>(entities))
            {
                if (other == null || ReferenceEquals(other, entity) || !other.IsVisible) continue;
                if (other.Layer != null && (!other.Layer.IsVisible || other.Layer.IsFrozen)) continue;
                foreach (Vector2 p in FindIntersections(entity, other))
                    if (!p.IsNaN) yield return p;
            }
        }

        /// <summary>Copy of the polyline with the straight runs reduced by Douglas-Peucker within tolerance; vertexes that start or end a bulge are kept.</summary>
        public static EntityObject SimplifyPolyline(Polyline polyline, double tolerance)
        {
            if (polyline == null) throw new ArgumentNullException(nameof(polyline));
            int n = polyline.Vertexes.Count;
            bool[] keep = new bool[n];
            if (n > 0) { keep[0] = true; keep[n - 1] = true; }
            for (int i = 0; i < n; i++)
                if (!IsZero(polyline.Vertexes[i].Bulge))
                {
                    keep[i] = true;
                    if (i + 1 < n) keep[i + 1] = true;
                }
            if (tolerance > 0)
            {
                int from = 0;
                for (int i = 1; i < n; i++)
                {
                    if (!keep[i]) continue;
                    DouglasPeucker(polyline, from, i, tolerance, keep);
                    from = i;
                }
            }
            else
                for (int i = 0; i < n; i++) keep[i] = true;

            List<PolylineVertex> vertexes = new List<PolylineVertex>();
            for (int i = 0; i < n; i++)
                if (keep[i]) vertexes.Add((PolylineVertex)polyline.Vertexes[i].Clone());
            Polyline result = new Polyline(vertexes) { IsClosed = polyline.IsClosed };
            EntityGeometry.CopyCommon(polyline, result, false);
            return result;
        }

        private static void DouglasPeucker(Polyline pl, int first, int last, double tolerance, bool[] keep)
        {
            if (last - first < 2) return;
            Vector3 a = pl.Vertexes[first].Position, b = pl.Vertexes[last].Position;
            Vector3 dir = b - a;
            double maxDist = -1;
            int index = -1;
            for (int i = first + 1; i < last; i++)
            {
                Vector3 p = pl.Vertexes[i].Position;
                double d = dir.Modulus() < 1e-300 ? Vector3.Distance(p, a) : PointLineDistance(p, a, dir);
                if (d > maxDist) { maxDist = d; index = i; }
            }
            if (maxDist > tolerance)
            {
                keep[index] = true;
                DouglasPeucker(pl, first, index, tolerance, keep);
                DouglasPeucker(pl, index, last, tolerance, keep);
            }
        }

        /// <summary>Orders lines and arcs into a chain, each piece starting where the previous one ends (nearest end point first); lines are reversed as needed (on copies) and the chain is reversed to run clockwise or counter-clockwise. Other entity types are appended unchanged.</summary>
        public static List<EntityObject> SortLineArcEntities(List<EntityObject> entities, bool clockwise)
        {
            List<EntityObject> result = new List<EntityObject>();
            if (entities == null || entities.Count == 0) return result;
            List<EntityObject> pool = new List<EntityObject>();
            List<EntityObject> others = new List<EntityObject>();
            foreach (EntityObject e in entities)
            {
                if (e == null) continue;
                if (e.Type == EntityType.Line || e.Type == EntityType.Arc) pool.Add(e);
                else others.Add(e);
            }
            if (pool.Count == 0) { result.AddRange(others); return result; }

            // Direction of each chained piece: true = walked from its end to its start.
            List<bool> reversed = new List<bool>();
            result.Add(pool[0]);
            reversed.Add(false);
            pool.RemoveAt(0);
            while (pool.Count > 0)
            {
                Vector2 current = ChainEnd(result[result.Count - 1], reversed[reversed.Count - 1]);
                int best = -1;
                bool bestReversed = false;
                double bestDist = double.MaxValue;
                for (int i = 0; i < pool.Count; i++)
                {
                    double ds = Vector2.Distance(current, ChainStart(pool[i], false));
                    double de = Vector2.Distance(current, ChainStart(pool[i], true));
                    if (ds < bestDist) { bestDist = ds; best = i; bestReversed = false; }
                    if (de < bestDist) { bestDist = de; best = i; bestReversed = true; }
                }
                result.Add(pool[best]);
                reversed.Add(bestReversed);
                pool.RemoveAt(best);
            }

            // Orientation from the signed area of the chain's vertexes (arcs add their mid point).
            List<Vector2> poly = new List<Vector2>();
            for (int i = 0; i < result.Count; i++)
            {
                poly.Add(ChainStart(result[i], reversed[i]));
                if (result[i].Type == EntityType.Arc) poly.Add(((Arc)result[i]).MidPoint.ToVector2());
            }
            double area2 = 0;
            for (int i = 0; i < poly.Count; i++)
            {
                Vector2 p = poly[i], q = poly[(i + 1) % poly.Count];
                area2 += p.X * q.Y - q.X * p.Y;
            }
            bool isClockwise = area2 < 0;
            if (poly.Count > 2 && isClockwise != clockwise)
            {
                result.Reverse();
                reversed.Reverse();
                for (int i = 0; i < reversed.Count; i++) reversed[i] = !reversed[i];
            }

            for (int i = 0; i < result.Count; i++)
            {
                if (!reversed[i] || result[i].Type != EntityType.Line) continue;
                Line line = (Line)((Line)result[i]).Clone();
                Vector3 s = line.StartPoint;
                line.StartPoint = line.EndPoint;
                line.EndPoint = s;
                result[i] = line;
            }
            result.AddRange(others);
            return result;
        }

        private static Vector2 ChainStart(EntityObject e, bool reversed)
        {
            if (e.Type == EntityType.Line) return reversed ? ((Line)e).EndPoint.ToVector2() : ((Line)e).StartPoint.ToVector2();
            return reversed ? ((Arc)e).EndPoint.ToVector2() : ((Arc)e).StartPoint.ToVector2();
        }

        private static Vector2 ChainEnd(EntityObject e, bool reversed) { return ChainStart(e, !reversed); }
    }
}
