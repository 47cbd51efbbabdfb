using System;
using System.Drawing;
using System.Globalization;

namespace LorveLia
{
    /// <summary>Mutable 2D vector/point of doubles.</summary>
    public partial struct Vector2 : IEquatable<Vector2>
    {
        private double x, y;

        public Vector2(double x, double y) { this.x = x; this.y = y; }
        public Vector2(double value) { x = value; y = value; }

        public double X { get { return x; } set { x = value; } }
        public double Y { get { return y; } set { y = value; } }

        public static Vector2 Zero { get { return new Vector2(0, 0); } }
        public static Vector2 UnitX { get { return new Vector2(1, 0); } }
        public static Vector2 UnitY { get { return new Vector2(0, 1); } }
        public static Vector2 NaN { get { return new Vector2(double.NaN, double.NaN); } }

        public bool IsNaN { get { return double.IsNaN(x) || double.IsNaN(y); } }

        public double Modulus() { return Math.Sqrt(x * x + y * y); }

        /// <summary>Normalizes this vector in place (zero vector stays zero).</summary>
        public void Normalize()
        {
            double m = Modulus();
            // A NaN modulus also fails the test, so NaN vectors are left as they are.
            if (m > 0) { x /= m; y /= m; }
        }

        /// <summary>Rotates this vector in place by angle in radians around the origin.</summary>
        public void Rotate(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            // nx holds the new x because y must still be computed from the old x.
            double nx = x * c - y * s;
            y = x * s + y * c;
            x = nx;
        }

        public Vector2 ToVector2() { return this; }
        public Vector3 ToVector3() { return new Vector3(x, y, 0); }
        public Vector3 ToVector3(double z) { return new Vector3(x, y, z); }
        /// <summary>
        /// Casting to float keeps about seven significant digits, so large coordinates lose
        /// precision.
        /// </summary>
        public PointF ToPointF() { return new PointF((float)x, (float)y); }
        public double[] ToArray() { return new[] { x, y }; }

        /// <summary>
        /// u is a copy of the caller's struct, so the static Normalize and Rotate return a new
        /// value and leave the argument unchanged.
        /// </summary>
        public static Vector2 Normalize(Vector2 u) { u.Normalize(); return u; }
        public static Vector2 Rotate(Vector2 u, double angle) { u.Rotate(angle); return u; }
        public static double DotProduct(Vector2 u, Vector2 v) { return u.x * v.x + u.y * v.y; }
        public static double CrossProduct(Vector2 u, Vector2 v) { return u.x * v.y - u.y * v.x; }
        public static Vector2 Perpendicular(Vector2 u) { return new Vector2(-u.y, u.x); }
        public static double Distance(Vector2 u, Vector2 v) { return Math.Sqrt(SquareDistance(u, v)); }
        public static double SquareDistance(Vector2 u, Vector2 v) { double dx = u.x - v.x, dy = u.y - v.y; return dx * dx + dy * dy; }
        public static Vector2 MidPoint(Vector2 u, Vector2 v) { return new Vector2((u.x + v.x) * 0.5, (u.y + v.y) * 0.5); }
        /// <summary>
        /// The angle is in radians, measured from the +X axis.
        /// </summary>
        public static Vector2 Polar(Vector2 u, double distance, double angle) { return new Vector2(u.x + distance * Math.Cos(angle), u.y + distance * Math.Sin(angle)); }
        /// <summary>
        /// Math.Round with no mode rounds ties to even: 2.5 with zero digits gives 2.
        /// </summary>
        public static Vector2 Round(Vector2 u, int numDigits) { return new Vector2(Math.Round(u.x, numDigits), Math.Round(u.y, numDigits)); }

        /// <summary>Angle of the vector in radians, in [0, 2PI).</summary>
        public static double Angle(Vector2 u)
        {
            double a = Math.Atan2(u.y, u.x);
            // Atan2 returns (-PI, PI], so negative results are shifted by 2PI. (0, -1) gives
            // -PI/2, returned as 3PI/2. The zero vector gives 0.
            return a < 0 ? a + 2 * Math.PI : a;
        }

        /// <summary>Angle in radians, in [0, 2PI), of the line going from u to v.</summary>
        public static double Angle(Vector2 u, Vector2 v) { return Angle(v - u); }

        /// <summary>Unsigned angle in radians between two vectors, in [0, PI].</summary>
        public static double AngleBetween(Vector2 u, Vector2 v)
        {
            double m = u.Modulus() * v.Modulus();
            // A zero-length vector returns 0 instead of dividing by zero.
            if (m <= 0) return 0;
            double c = DotProduct(u, v) / m;
            // Rounding can push the cosine just past 1 or -1, where Acos returns NaN. The clamp
            // keeps the result in [0, PI].
            return Math.Acos(c > 1 ? 1 : (c < -1 ? -1 : c));
        }

        public static bool AreParallel(Vector2 u, Vector2 v) { return AreParallel(u, v, MathHelper.Epsilon); }
        public static bool AreParallel(Vector2 u, Vector2 v, double threshold)
        {
            // For unit vectors the cross product is the sine of the angle between them, so the
            // threshold does not depend on length. A zero vector stays zero and so counts as
            // parallel to any vector.
            Vector2 a = Normalize(u), b = Normalize(v);
            return Math.Abs(CrossProduct(a, b)) <= threshold;
        }

        public static bool ArePerpendicular(Vector2 u, Vector2 v, double threshold)
        {
            Vector2 a = Normalize(u), b = Normalize(v);
            // The dot product of unit vectors is the cosine. A zero vector gives 0 and so counts
            // as perpendicular to any vector.
            return Math.Abs(DotProduct(a, b)) <= threshold;
        }

        /// <summary>Signed distance from point p to the (infinite) line through lineStart and lineEnd, positive on the left of lineStart to lineEnd.</summary>
        public static double PointDistance(Vector2 p, Vector2 lineStart, Vector2 lineEnd)
        {
            Vector2 d = lineEnd - lineStart;
            double len = d.Modulus();
            // A zero-length line falls back to the unsigned distance to lineStart.
            if (len <= 0) return Distance(p, lineStart);
            // Example: a line from (0,0) to (1,0) and p = (0,2) give a cross product of (1,0) and
            // (0,2) equal to 2. Divided by length 1, that is +2, on the left.
            return CrossProduct(d, p - lineStart) / len;
        }

        public static bool Equals(Vector2 a, Vector2 b, double threshold) { return a.Equals(b, threshold); }
        /// <summary>
        /// Each component is tested on its own, so the accepted region is a square, not a circle.
        /// </summary>
        public bool Equals(Vector2 other, double threshold) { return Math.Abs(other.x - x) <= threshold && Math.Abs(other.y - y) <= threshold; }
        /// <summary>
        /// The == and != operators and Equals(object) go through here, so equality means within
        /// MathHelper.Epsilon per component. That relation is not transitive.
        /// </summary>
        public bool Equals(Vector2 other) { return Equals(other, MathHelper.Epsilon); }
        public override bool Equals(object obj) { return obj is Vector2 v && Equals(v); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() * 397); }

        public static bool operator ==(Vector2 u, Vector2 v) { return u.Equals(v); }
        public static bool operator !=(Vector2 u, Vector2 v) { return !u.Equals(v); }
        public static Vector2 operator +(Vector2 u, Vector2 v) { return new Vector2(u.x + v.x, u.y + v.y); }
        public static Vector2 operator +(Vector2 v, double d) { return new Vector2(v.x + d, v.y + d); }
        public static Vector2 operator -(Vector2 u, Vector2 v) { return new Vector2(u.x - v.x, u.y - v.y); }
        public static Vector2 operator -(Vector2 v, double d) { return new Vector2(v.x - d, v.y - d); }
        public static Vector2 operator -(Vector2 u) { return new Vector2(-u.x, -u.y); }
        public static Vector2 operator *(Vector2 u, double a) { return new Vector2(u.x * a, u.y * a); }
        public static Vector2 operator *(double a, Vector2 u) { return new Vector2(u.x * a, u.y * a); }
        /// <summary>
        /// Dividing by zero gives infinite or NaN components. Double arithmetic does not throw.
        /// </summary>
        public static Vector2 operator /(Vector2 u, double a) { return new Vector2(u.x / a, u.y / a); }

        public override string ToString() { return ToString(CultureInfo.CurrentCulture); }
        public string ToString(IFormatProvider provider)
        {
            // The separator is the culture's list separator, and any other provider gets ";". With
            // a culture whose separator is ",", (1, 2) prints as "1, 2".
            string sep = provider is CultureInfo ci ? ci.TextInfo.ListSeparator : ";";
            return string.Format(provider, "{0}{2} {1}", x, y, sep);
        }
    }
}
