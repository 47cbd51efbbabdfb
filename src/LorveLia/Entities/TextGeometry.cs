using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>Geometry shared by the annotation entities: OCS mapping under a transformation, text frames and boxes.</summary>
    internal static class AnnotationMath
    {
        /// <summary>Approximate advance of one character as a fraction of the text height.</summary>
        public const double CharWidthRatio = 0.7;

        public static Vector3 ToWcs(Vector3 ocs, Vector3 normal) { return MathHelper.ArbitraryAxis(normal) * ocs; }

        public static Vector3 ToOcs(Vector3 wcs, Vector3 normal) { return MathHelper.ArbitraryAxis(normal).Transpose() * wcs; }

        /// <summary>The normal after the linear part of a transformation (unchanged when it degenerates).</summary>
        public static Vector3 MapNormal(Matrix m, Vector3 normal)
        {
            Vector3 n = m * normal;
            if (n.Modulus() < 1e-12) return normal;
            n.Normalize();
            return n;
        }

        /// <summary>Maps a point given in the OCS of normal to the OCS of newNormal through p' = m*p + t (in world space).</summary>
        public static Vector3 MapPoint(Vector3 ocs, Vector3 normal, Matrix m, Vector3 t, Vector3 newNormal)
        {
            return ToOcs(m * ToWcs(ocs, normal) + t, newNormal);
        }

        /// <summary>Maps a 2D point at the given elevation; the new elevation is returned in z.</summary>
        public static Vector2 MapPoint(Vector2 ocs, double elevation, Vector3 normal, Matrix m, Vector3 t, Vector3 newNormal, out double z)
        {
            Vector3 r = MapPoint(new Vector3(ocs.X, ocs.Y, elevation), normal, m, t, newNormal);
            z = r.Z;
            return new Vector2(r.X, r.Y);
        }

        /// <summary>Maps an in-plane direction (no translation).</summary>
        public static Vector2 MapVector(Vector2 v, Vector3 normal, Matrix m, Vector3 newNormal)
        {
            Vector3 r = ToOcs(m * ToWcs(new Vector3(v.X, v.Y, 0.0), normal), newNormal);
            return new Vector2(r.X, r.Y);
        }

        /// <summary>New rotation (degrees) of a text frame and the scale its X and Y directions get.</summary>
        public static double MapRotation(double rotation, Vector3 normal, Matrix m, Vector3 newNormal, out double xScale, out double yScale)
        {
            double a = rotation * MathHelper.DegToRad;
            Vector2 x = MapVector(new Vector2(Math.Cos(a), Math.Sin(a)), normal, m, newNormal);
            Vector2 y = MapVector(new Vector2(-Math.Sin(a), Math.Cos(a)), normal, m, newNormal);
            xScale = x.Modulus();
            yScale = y.Modulus();
            if (xScale < 1e-12) return rotation;
            return Vector2.Angle(x) * MathHelper.RadToDeg;
        }

        public static double NormalizeDegrees(double angle)
        {
            angle %= 360.0;
            if (angle < 0) angle += 360.0;
            return MathHelper.IsEqual(angle, 360.0) ? 0.0 : angle;
        }

        public static double NormalizeRadians(double angle)
        {
            angle %= MathHelper.TwoPI;
            if (angle < 0) angle += MathHelper.TwoPI;
            return angle;
        }

        /// <summary>Turns an angle (radians) by half a turn when text along it would read upside down.</summary>
        public static double Readable(double angle)
        {
            angle = NormalizeRadians(angle);
            if (angle > MathHelper.HalfPI + 1e-9 && angle <= MathHelper.HalfPI * 3 + 1e-9) angle -= Math.PI;
            return NormalizeRadians(angle);
        }

        public static Vector2 Polar(Vector2 p, double distance, double angle)
        {
            return new Vector2(p.X + distance * Math.Cos(angle), p.Y + distance * Math.Sin(angle));
        }

        public static Vector2 Direction(Vector2 from, Vector2 to, Vector2 fallback)
        {
            Vector2 d = to - from;
            double l = d.Modulus();
            return l < 1e-12 ? fallback : d / l;
        }

        /// <summary>Estimated width of one line of text.</summary>
        public static double TextWidth(string line, double height, double widthFactor)
        {
            return (line ?? string.Empty).Length * height * CharWidthRatio * (widthFactor <= 0 ? 1.0 : widthFactor);
        }

        /// <summary>Bounding box of a rectangle [x0,x1]x[y0,y1] given in a frame rotated by angle (radians) about origin.</summary>
        public static void Box(Vector2 origin, double angle, double x0, double x1, double y0, double y1, out Vector2 min, out Vector2 max)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            min = new Vector2(double.MaxValue, double.MaxValue);
            max = new Vector2(double.MinValue, double.MinValue);
            foreach (Vector2 p in new[] { new Vector2(x0, y0), new Vector2(x1, y0), new Vector2(x1, y1), new Vector2(x0, y1) })
            {
                Vector2 w = new Vector2(origin.X + p.X * c - p.Y * s, origin.Y + p.X * s + p.Y * c);
                min = new Vector2(Math.Min(min.X, w.X), Math.Min(min.Y, w.Y));
                max = new Vector2(Math.Max(max.X, w.X), Math.Max(max.Y, w.Y));
            }
        }

        /// <summary>Bounding box of points (Zero when empty).</summary>
        public static void Bounds(IEnumerable<Vector2> points, out Vector2 min, out Vector2 max)
        {
            bool any = false;
            min = max = Vector2.Zero;
            foreach (Vector2 p in points)
            {
                if (!any) { min = max = p; any = true; continue; }
                min = new Vector2(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y));
                max = new Vector2(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y));
            }
        }
    }
}
