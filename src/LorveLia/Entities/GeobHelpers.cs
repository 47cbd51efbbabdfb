using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>Shared helpers of the mesh, mline, image, hatch and modeler entities.</summary>
    internal static class GeobHelpers
    {
        /// <summary>Copies the common entity properties and the extended data from source to target.</summary>
        internal static T CopyCommon<T>(EntityObject source, T target) where T : EntityObject
        {
            EntityGeometry.CopyCommon(source, target, true);
            return target;
        }

        /// <summary>Copies only the display properties (layer, linetype, color...) used for exploded pieces.</summary>
        internal static T CopyLook<T>(EntityObject source, T target) where T : EntityObject
        {
            target.Layer = source.Layer;
            target.Linetype = source.Linetype;
            target.Color = (AciColor)source.Color.Clone();
            target.Lineweight = source.Lineweight;
            target.Transparency = (Transparency)source.Transparency.Clone();
            target.LinetypeScale = source.LinetypeScale;
            target.IsVisible = source.IsVisible;
            return target;
        }

        internal static Vector3 Apply(Matrix m, Vector3 t, Vector3 p) { return m * p + t; }

        /// <summary>Length of the image of a unit direction under m (used for scale factors).</summary>
        internal static double ScaleAlong(Matrix m, Vector3 dir)
        {
            dir.Normalize();
            return (m * dir).Modulus();
        }

        /// <summary>Transforms a direction and normalizes it; falls back to the old one when it collapses.</summary>
        internal static Vector3 TransformDirection(Matrix m, Vector3 dir)
        {
            Vector3 v = m * dir;
            if (v.Modulus() < 1e-12) return dir;
            v.Normalize();
            return v;
        }

        /// <summary>Points of a bulged segment from p1 to p2 (p1 included, p2 excluded).</summary>
        internal static List<Vector2> BulgePoints(Vector2 p1, Vector2 p2, double bulge, int segments)
        {
            List<Vector2> pts = new List<Vector2> { p1 };
            if (Math.Abs(bulge) < 1e-12 || segments < 2) return pts;
            double theta = 4.0 * Math.Atan(bulge);
            double chord = Vector2.Distance(p1, p2);
            if (chord < 1e-12) return pts;
            double r = chord / (2.0 * Math.Sin(Math.Abs(theta) / 2.0));
            Vector2 mid = Vector2.MidPoint(p1, p2);
            Vector2 dir = (p2 - p1) / chord;
            Vector2 perp = Vector2.Perpendicular(dir);
            double sagitta = Math.Abs(bulge) * chord / 2.0;
            // Center lies on the perpendicular bisector; left side for positive bulge (counterclockwise).
            double h = r - sagitta;
            Vector2 center = bulge > 0 ? mid + perp * h : mid - perp * h;
            double a1 = Math.Atan2(p1.Y - center.Y, p1.X - center.X);
            for (int i = 1; i < segments; i++)
            {
                double a = a1 + theta * i / segments;
                pts.Add(new Vector2(center.X + r * Math.Cos(a), center.Y + r * Math.Sin(a)));
            }
            return pts;
        }

        /// <summary>
        /// Principal axes of the ellipse c + u cos t + v sin t: major axis vector, minor/major ratio,
        /// the parameter t0 where the major axis lies and whether the new parametrization runs the
        /// same way (true) or reversed (false). A point with old parameter t has new parameter
        /// (t - t0) when same, (t0 - t) when reversed.
        /// </summary>
        internal static void EllipseAxes(Vector2 u, Vector2 v, out Vector2 major, out double ratio, out double t0, out bool same)
        {
            double uu = Vector2.DotProduct(u, u), vv = Vector2.DotProduct(v, v), uv = Vector2.DotProduct(u, v);
            t0 = 0.5 * Math.Atan2(2.0 * uv, uu - vv);
            major = u * Math.Cos(t0) + v * Math.Sin(t0);
            Vector2 minor = u * -Math.Sin(t0) + v * Math.Cos(t0);
            double lm = major.Modulus();
            ratio = lm < 1e-12 ? 1.0 : minor.Modulus() / lm;
            if (ratio > 1.0)
            {
                // should not happen with t0 at the maximum, kept for safety
                t0 += Math.PI / 2.0;
                Vector2 tmp = major; major = minor; minor = -tmp;
                ratio = 1.0 / ratio;
            }
            same = Vector2.CrossProduct(major, minor) >= 0;
        }
    }

    /// <summary>
    /// The map that a 3D transformation (p' = M p + t) induces on the points of an object coordinate
    /// system plane (normal, elevation): new OCS point = A (x, y) + B, new normal and elevation.
    /// The new normal is chosen so that the map keeps the orientation of the plane.
    /// </summary>
    internal struct OcsPlaneMap
    {
        public Vector3 Normal;
        public double Elevation;
        public double A11, A12, A21, A22, Bx, By;

        public static OcsPlaneMap Create(Matrix m, Vector3 t, Vector3 normal, double elevation)
        {
            Matrix oldAxes = MathHelper.ArbitraryAxis(normal);
            Vector3 ax = new Vector3(oldAxes.M11, oldAxes.M21, oldAxes.M31);
            Vector3 ay = new Vector3(oldAxes.M12, oldAxes.M22, oldAxes.M32);
            Vector3 az = new Vector3(oldAxes.M13, oldAxes.M23, oldAxes.M33);
            Vector3 max = m * ax, may = m * ay;
            Vector3 n = Vector3.CrossProduct(max, may);
            if (n.Modulus() < 1e-12) n = m * az;
            if (n.Modulus() < 1e-12) n = normal;
            n.Normalize();
            Matrix newAxesT = MathHelper.ArbitraryAxis(n).Transpose();
            Vector3 origin = m * (az * elevation) + t;
            Vector3 o = newAxesT * origin;
            Vector3 c1 = newAxesT * max, c2 = newAxesT * may;
            return new OcsPlaneMap
            {
                Normal = n,
                Elevation = o.Z,
                A11 = c1.X, A21 = c1.Y, A12 = c2.X, A22 = c2.Y,
                Bx = o.X, By = o.Y
            };
        }

        public Vector2 Apply(Vector2 p) { return new Vector2(A11 * p.X + A12 * p.Y + Bx, A21 * p.X + A22 * p.Y + By); }
        public Vector2 ApplyVector(Vector2 v) { return new Vector2(A11 * v.X + A12 * v.Y, A21 * v.X + A22 * v.Y); }

        public double Determinant { get { return A11 * A22 - A12 * A21; } }

        /// <summary>Linear scale factor (square root of the area factor).</summary>
        public double Scale { get { return Math.Sqrt(Math.Abs(Determinant)); } }

        /// <summary>Rotation of the X axis in radians.</summary>
        public double Rotation { get { return Math.Atan2(A21, A11); } }

        /// <summary>True when the map is a similarity (keeps circles as circles).</summary>
        public bool IsConformal
        {
            get
            {
                double s = Math.Max(Math.Abs(A11) + Math.Abs(A21), Math.Abs(A12) + Math.Abs(A22));
                if (s < 1e-12) return true;
                double tol = 1e-9 * s;
                return Math.Abs(A11 - A22) <= tol && Math.Abs(A12 + A21) <= tol;
            }
        }
    }
}
