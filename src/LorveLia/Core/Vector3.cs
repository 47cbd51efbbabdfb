using System;
using System.Drawing;
using System.Globalization;

namespace LorveLia
{
    /// <summary>Mutable 3D vector/point of doubles.</summary>
    public partial struct Vector3 : IEquatable<Vector3>
    {
        private double x, y, z;

        public Vector3(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(double value) { x = value; y = value; z = value; }
        /// <summary>
        /// X and Y come from the 2D vector, and z is added.
        /// </summary>
        public Vector3(Vector2 xy, double z) { x = xy.X; y = xy.Y; this.z = z; }

        public double X { get { return x; } set { x = value; } }
        public double Y { get { return y; } set { y = value; } }
        public double Z { get { return z; } set { z = value; } }

        public static Vector3 Zero { get { return new Vector3(0, 0, 0); } }
        /// <summary>(1, 1, 1).</summary>
        public static Vector3 Unit { get { return new Vector3(1, 1, 1); } }
        public static Vector3 UnitX { get { return new Vector3(1, 0, 0); } }
        public static Vector3 UnitY { get { return new Vector3(0, 1, 0); } }
        public static Vector3 UnitZ { get { return new Vector3(0, 0, 1); } }
        public static Vector3 NaN { get { return new Vector3(double.NaN, double.NaN, double.NaN); } }

        /// <summary>
        /// True when any one component is NaN.
        /// </summary>
        public bool IsNaN { get { return double.IsNaN(x) || double.IsNaN(y) || double.IsNaN(z); } }

        public double Modulus() { return Math.Sqrt(x * x + y * y + z * z); }

        /// <summary>Normalizes this vector in place (zero vector stays zero).</summary>
        public void Normalize()
        {
            double m = Modulus();
            // As in Vector2, zero and NaN vectors are left unchanged.
            if (m > 0) { x /= m; y /= m; z /= m; }
        }

        /// <summary>
        /// Z is dropped.
        /// </summary>
        public Vector2 ToVector2() { return new Vector2(x, y); }
        /// <summary>
        /// Z is dropped, and X and Y are narrowed to float.
        /// </summary>
        public PointF ToPointF() { return new PointF((float)x, (float)y); }
        public double[] ToArray() { return new[] { x, y, z }; }

        /// <summary>
        /// This works on the copy passed in, so the caller's vector is unchanged.
        /// </summary>
        public static Vector3 Normalize(Vector3 u) { u.Normalize(); return u; }
        public static double DotProduct(Vector3 u, Vector3 v) { return u.x * v.x + u.y * v.y + u.z * v.z; }
        public static Vector3 CrossProduct(Vector3 u, Vector3 v)
        {
            // The product is right-handed: UnitX crossed with UnitY gives UnitZ, and swapping the
            // arguments negates the result.
            return new Vector3(u.y * v.z - u.z * v.y, u.z * v.x - u.x * v.z, u.x * v.y - u.y * v.x);
        }
        public static double Distance(Vector3 u, Vector3 v) { return Math.Sqrt(SquareDistance(u, v)); }
        public static double SquareDistance(Vector3 u, Vector3 v) { double dx = u.x - v.x, dy = u.y - v.y, dz = u.z - v.z; return dx * dx + dy * dy + dz * dz; }
        public static Vector3 MidPoint(Vector3 u, Vector3 v) { return new Vector3((u.x + v.x) * 0.5, (u.y + v.y) * 0.5, (u.z + v.z) * 0.5); }
        public static Vector3 Round(Vector3 u, int numDigits) { return new Vector3(Math.Round(u.x, numDigits), Math.Round(u.y, numDigits), Math.Round(u.z, numDigits)); }

        /// <summary>Angle in radians, in [0, 2PI), of the direction from u to v in the XY plane.</summary>
        public static double AngleBetween(Vector3 u, Vector3 v) { return Vector2.Angle(u.ToVector2(), v.ToVector2()); }

        public static bool AreParallel(Vector3 u, Vector3 v) { return AreParallel(u, v, MathHelper.Epsilon); }
        public static bool AreParallel(Vector3 u, Vector3 v, double threshold)
        {
            // With unit inputs, no cross component can exceed the sine of the angle, so the
            // threshold does not depend on length. A zero vector gives a zero cross product and
            // counts as parallel to anything.
            Vector3 c = CrossProduct(Normalize(u), Normalize(v));
            return Math.Abs(c.x) <= threshold && Math.Abs(c.y) <= threshold && Math.Abs(c.z) <= threshold;
        }

        public static bool Equals(Vector3 a, Vector3 b, double threshold) { return a.Equals(b, threshold); }
        public bool Equals(Vector3 other, double threshold)
        {
            // The tolerance applies per component, so the accepted region is a cube whose
            // half-side is threshold.
            return Math.Abs(other.x - x) <= threshold && Math.Abs(other.y - y) <= threshold && Math.Abs(other.z - z) <= threshold;
        }
        /// <summary>
        /// == and != use this overload, so they compare within MathHelper.Epsilon, not exactly.
        /// </summary>
        public bool Equals(Vector3 other) { return Equals(other, MathHelper.Epsilon); }
        public override bool Equals(object obj) { return obj is Vector3 v && Equals(v); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() * 397) ^ (z.GetHashCode() * 7919); }

        public static bool operator ==(Vector3 u, Vector3 v) { return u.Equals(v); }
        public static bool operator !=(Vector3 u, Vector3 v) { return !u.Equals(v); }
        public static Vector3 operator +(Vector3 u, Vector3 v) { return new Vector3(u.x + v.x, u.y + v.y, u.z + v.z); }
        public static Vector3 operator -(Vector3 u, Vector3 v) { return new Vector3(u.x - v.x, u.y - v.y, u.z - v.z); }
        public static Vector3 operator -(Vector3 u) { return new Vector3(-u.x, -u.y, -u.z); }
        public static Vector3 operator *(Vector3 u, double a) { return new Vector3(u.x * a, u.y * a, u.z * a); }
        public static Vector3 operator *(double a, Vector3 u) { return new Vector3(u.x * a, u.y * a, u.z * a); }
        /// <summary>Component-wise product.</summary>
        public static Vector3 operator *(Vector3 u, Vector3 v) { return new Vector3(u.x * v.x, u.y * v.y, u.z * v.z); }
        /// <summary>
        /// Division by zero gives infinite or NaN components, with no exception.
        /// </summary>
        public static Vector3 operator /(Vector3 u, double a) { return new Vector3(u.x / a, u.y / a, u.z / a); }

        public override string ToString() { return ToString(CultureInfo.CurrentCulture); }
        public string ToString(IFormatProvider provider)
        {
            // The same separator rule as Vector2 applies, and {3} is repeated between each pair of
            // coordinates.
            string sep = provider is CultureInfo ci ? ci.TextInfo.ListSeparator : ";";
            return string.Format(provider, "{0}{3} {1}{3} {2}", x, y, z, sep);
        }
    }
}
