using System;

namespace LorveLia
{
    /// <summary>3x3 matrix of doubles; vectors are columns (M * v).</summary>
    public partial struct Matrix : IEquatable<Matrix>
    {
        private double m11, m12, m13, m21, m22, m23, m31, m32, m33;

        /// <summary>
        /// The arguments are row by row, so m12 is row 1, column 2.
        /// </summary>
        public Matrix(double m11, double m12, double m13, double m21, double m22, double m23, double m31, double m32, double m33)
        {
            this.m11 = m11; this.m12 = m12; this.m13 = m13;
            this.m21 = m21; this.m22 = m22; this.m23 = m23;
            this.m31 = m31; this.m32 = m32; this.m33 = m33;
        }

        public double M11 { get { return m11; } set { m11 = value; } }
        public double M12 { get { return m12; } set { m12 = value; } }
        public double M13 { get { return m13; } set { m13 = value; } }
        public double M21 { get { return m21; } set { m21 = value; } }
        public double M22 { get { return m22; } set { m22 = value; } }
        public double M23 { get { return m23; } set { m23 = value; } }
        public double M31 { get { return m31; } set { m31 = value; } }
        public double M32 { get { return m32; } set { m32 = value; } }
        public double M33 { get { return m33; } set { m33 = value; } }

        /// <summary>Element by zero-based row and column.</summary>
        public double this[int row, int column]
        {
            get
            {
                // The flat index is row * 3 + column. For example, [1, 2] gives 5, which is m23.
                switch (row * 3 + column)
                {
                    case 0: return m11; case 1: return m12; case 2: return m13;
                    case 3: return m21; case 4: return m22; case 5: return m23;
                    case 6: return m31; case 7: return m32; case 8: return m33;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
            set
            {
                switch (row * 3 + column)
                {
                    case 0: m11 = value; break; case 1: m12 = value; break; case 2: m13 = value; break;
                    case 3: m21 = value; break; case 4: m22 = value; break; case 5: m23 = value; break;
                    case 6: m31 = value; break; case 7: m32 = value; break; case 8: m33 = value; break;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }

        public static Matrix Identity { get { return new Matrix(1, 0, 0, 0, 1, 0, 0, 0, 1); } }
        public static Matrix Zero { get { return new Matrix(0, 0, 0, 0, 0, 0, 0, 0, 0); } }
        /// <summary>
        /// This uses the element tolerance MathHelper.Epsilon, not exact equality.
        /// </summary>
        public bool IsIdentity { get { return Equals(Identity); } }

        public double Determinant()
        {
            // This is cofactor expansion along the first row.
            return m11 * (m22 * m33 - m23 * m32) - m12 * (m21 * m33 - m23 * m31) + m13 * (m21 * m32 - m22 * m31);
        }

        public Matrix Transpose() { return new Matrix(m11, m21, m31, m12, m22, m32, m13, m23, m33); }

        public Matrix Inverse()
        {
            double det = Determinant();
            // Only a determinant smaller in magnitude than double.Epsilon throws. A tiny non-zero
            // determinant still inverts, giving very large elements.
            if (Math.Abs(det) < double.Epsilon) throw new ArithmeticException("The matrix is not invertible.");
            double d = 1.0 / det;
            // This is the adjugate (transposed cofactors) times 1/det.
            return new Matrix(
                (m22 * m33 - m23 * m32) * d, (m13 * m32 - m12 * m33) * d, (m12 * m23 - m13 * m22) * d,
                (m23 * m31 - m21 * m33) * d, (m11 * m33 - m13 * m31) * d, (m13 * m21 - m11 * m23) * d,
                (m21 * m32 - m22 * m31) * d, (m12 * m31 - m11 * m32) * d, (m11 * m22 - m12 * m21) * d);
        }

        /// <summary>Rotation about X by angle in radians.</summary>
        public static Matrix RotationX(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            // Rotations are right-handed with column vectors. RotationZ(pi/2) maps (1, 0, 0) to
            // (0, 1, 0), and RotationY(pi/2) maps (0, 0, 1) to (1, 0, 0).
            return new Matrix(1, 0, 0, 0, c, -s, 0, s, c);
        }

        /// <summary>Rotation about Y by angle in radians.</summary>
        public static Matrix RotationY(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return new Matrix(c, 0, s, 0, 1, 0, -s, 0, c);
        }

        /// <summary>Rotation about Z by angle in radians.</summary>
        public static Matrix RotationZ(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return new Matrix(c, -s, 0, s, c, 0, 0, 0, 1);
        }

        public static Matrix Scale(double value) { return Scale(value, value, value); }
        public static Matrix Scale(Vector3 value) { return Scale(value.X, value.Y, value.Z); }
        public static Matrix Scale(double x, double y, double z) { return new Matrix(x, 0, 0, 0, y, 0, 0, 0, z); }

        /// <summary>
        /// (a * b) * v equals a * (b * v), so b acts on the vector first.
        /// </summary>
        public static Matrix Multiply(Matrix a, Matrix b)
        {
            return new Matrix(
                a.m11 * b.m11 + a.m12 * b.m21 + a.m13 * b.m31, a.m11 * b.m12 + a.m12 * b.m22 + a.m13 * b.m32, a.m11 * b.m13 + a.m12 * b.m23 + a.m13 * b.m33,
                a.m21 * b.m11 + a.m22 * b.m21 + a.m23 * b.m31, a.m21 * b.m12 + a.m22 * b.m22 + a.m23 * b.m32, a.m21 * b.m13 + a.m22 * b.m23 + a.m23 * b.m33,
                a.m31 * b.m11 + a.m32 * b.m21 + a.m33 * b.m31, a.m31 * b.m12 + a.m32 * b.m22 + a.m33 * b.m32, a.m31 * b.m13 + a.m32 * b.m23 + a.m33 * b.m33);
        }

        public static Vector3 Multiply(Matrix a, Vector3 u)
        {
            return new Vector3(
                a.m11 * u.X + a.m12 * u.Y + a.m13 * u.Z,
                a.m21 * u.X + a.m22 * u.Y + a.m23 * u.Z,
                a.m31 * u.X + a.m32 * u.Y + a.m33 * u.Z);
        }

        public static Matrix Multiply(Matrix a, double s)
        {
            return new Matrix(a.m11 * s, a.m12 * s, a.m13 * s, a.m21 * s, a.m22 * s, a.m23 * s, a.m31 * s, a.m32 * s, a.m33 * s);
        }

        public static Matrix operator *(Matrix a, Matrix b) { return Multiply(a, b); }
        public static Vector3 operator *(Matrix a, Vector3 u) { return Multiply(a, u); }
        public static Matrix operator *(Matrix a, double s) { return Multiply(a, s); }
        public static Matrix operator +(Matrix a, Matrix b)
        {
            return new Matrix(a.m11 + b.m11, a.m12 + b.m12, a.m13 + b.m13, a.m21 + b.m21, a.m22 + b.m22, a.m23 + b.m23, a.m31 + b.m31, a.m32 + b.m32, a.m33 + b.m33);
        }
        public static bool operator ==(Matrix u, Matrix v) { return u.Equals(v); }
        public static bool operator !=(Matrix u, Matrix v) { return !u.Equals(v); }

        /// <summary>
        /// Each element may differ by up to MathHelper.Epsilon. == and != use this too, so equality
        /// is not transitive.
        /// </summary>
        public bool Equals(Matrix other) { return Equals(other, MathHelper.Epsilon); }
        public bool Equals(Matrix o, double threshold)
        {
            return Math.Abs(m11 - o.m11) <= threshold && Math.Abs(m12 - o.m12) <= threshold && Math.Abs(m13 - o.m13) <= threshold
                && Math.Abs(m21 - o.m21) <= threshold && Math.Abs(m22 - o.m22) <= threshold && Math.Abs(m23 - o.m23) <= threshold
                && Math.Abs(m31 - o.m31) <= threshold && Math.Abs(m32 - o.m32) <= threshold && Math.Abs(m33 - o.m33) <= threshold;
        }
        public override bool Equals(object obj) { return obj is Matrix m && Equals(m); }
        public override int GetHashCode()
        {
            return m11.GetHashCode() ^ m12.GetHashCode() * 3 ^ m13.GetHashCode() * 5 ^ m21.GetHashCode() * 7 ^ m22.GetHashCode() * 11
                ^ m23.GetHashCode() * 13 ^ m31.GetHashCode() * 17 ^ m32.GetHashCode() * 19 ^ m33.GetHashCode() * 23;
        }

        public override string ToString()
        {
            // {9} is the line break, giving one line per row.
            return string.Format("|{0} {1} {2}|{9}|{3} {4} {5}|{9}|{6} {7} {8}|", m11, m12, m13, m21, m22, m23, m31, m32, m33, Environment.NewLine);
        }
    }
}
