using System;
using System.Drawing;
using Xunit;

namespace LorveLia.Tests.Library
{
    public class ValueTypeTests
    {
        private const double Tol = 1e-9;

        private static Vector3 V(double x, double y, double z) => new Vector3(x, y, z);


        /// <summary>
        /// Compares by Euclidean distance, so a single tolerance covers all three components.
        /// </summary>
        private static void Near(Vector3 e, Vector3 a, double tol = Tol) => Assert.True(Vector3.Distance(e, a) <= tol, $"expected {e}, got {a}");

        [Fact]
        public void Vector2_NormalizeRotateAndAngles()
        {
            Vector2 u = Vector2.Normalize(new Vector2(3, 4));
            Assert.Equal(0.6, u.X, 12);
            Assert.Equal(0.8, u.Y, 12);
            // A zero vector normalizes to length 0 rather than to NaN from a division by zero.
            Vector2 zero = Vector2.Normalize(Vector2.Zero);
            Assert.Equal(0.0, zero.Modulus(), 12);

            // Angle is in [0, 2PI): a downward vector is 3PI/2, not -PI/2
            Assert.Equal(1.5 * Math.PI, Vector2.Angle(new Vector2(0, -2)), 12);
            // With two points, the angle is that of the direction from the first point to the
            // second: (3,7) − (5,5) = (−2,2), which is 135°.
            Assert.Equal(0.75 * Math.PI, Vector2.Angle(new Vector2(5, 5), new Vector2(3, 7)), 12);
            Assert.Equal(0.75 * Math.PI, Vector2.AngleBetween(new Vector2(1, 0), new Vector2(-1, 1)), 12);
            // nearly parallel vectors must not give NaN from an acos argument above 1
            Assert.Equal(0.0, Vector2.AngleBetween(new Vector2(1e8, 1), new Vector2(1e8, 1)), 6);

            // Positive angles rotate counterclockwise: (2,0) turned by π/2 becomes (0,2).
            Vector2 r = Vector2.Rotate(new Vector2(2, 0), Math.PI / 2);
            Assert.Equal(0.0, r.X, 12);
            Assert.Equal(2.0, r.Y, 12);
        }

        [Fact]
        public void Vector3_NormalizeCrossAndAngle()
        {
            Vector3 n = Vector3.Normalize(V(2, -3, 6));
            Assert.Equal(1.0, n.Modulus(), 12);
            // |(2,−3,6)| = √(4 + 9 + 36) = 7.
            Near(V(2 / 7.0, -3 / 7.0, 6 / 7.0), n);
            Assert.Equal(0.0, Vector3.Normalize(Vector3.Zero).Modulus(), 12);

            Near(Vector3.UnitZ, Vector3.CrossProduct(Vector3.UnitX, Vector3.UnitY));
            // The cross product is order-dependent: Z × Y = −X, while Y × Z = X.
            Near(-Vector3.UnitX, Vector3.CrossProduct(Vector3.UnitZ, Vector3.UnitY));
            Assert.Equal(Math.PI / 3, Vector3.AngleBetween(V(1, 0, 0), new Vector3(2, Math.Sqrt(3), 4)), 12);
            Assert.Equal(1.5 * Math.PI, Vector3.AngleBetween(V(0, 2, 0), V(0, -5, 0)), 12);
        }

        [Fact]
        public void Matrix_RotationsFollowTheRightHandRule()
        {
            double q = Math.PI / 2;
            // Positive angles turn counterclockwise when seen from the positive axis, so the axes
            // map cyclically: X→Y under Z, Y→Z under X, Z→X under Y.
            Near(Vector3.UnitY, Matrix.RotationZ(q) * Vector3.UnitX);
            Near(Vector3.UnitZ, Matrix.RotationX(q) * Vector3.UnitY);
            Near(Vector3.UnitX, Matrix.RotationY(q) * Vector3.UnitZ);
            // (2,0,0) turned by 135° is (−√2, √2, 0), which equals (−1,1,0) · √0.5 · 2.
            Near(V(-1, 1, 0) * Math.Sqrt(0.5) * 2, Matrix.RotationZ(0.75 * Math.PI) * V(2, 0, 0));
            // The determinant of a scale matrix is the product of its factors: 2 · 3 · 4 = 24.
            Assert.Equal(24.0, Matrix.Scale(V(2, 3, 4)).Determinant(), 12);
        }

        [Fact]
        public void Matrix_ProductsComposeAndInverseUndoes()
        {
            Matrix a = Matrix.RotationZ(0.4), b = Matrix.RotationZ(0.7);
            // Rotations about the same axis add: 0.4 + 0.7 = 1.1.
            Assert.True((a * b).Equals(Matrix.RotationZ(1.1), 1e-12));

            Matrix m = new Matrix(2, 1, 0, -1, 3, 2, 0.5, 0, 1);
            Matrix s = Matrix.Scale(V(1, 2, 3)) * Matrix.RotationX(0.5);
            Vector3 v = V(1, -2, 0.5);
            // (M*S)v = M(Sv): the product applies the right matrix first
            Near(m * (s * v), (m * s) * v, 1e-12);
            // The matrix product does not commute.
            Assert.False((m * s).Equals(s * m, 1e-6));
            // det(M·S) = det M · det S.
            Assert.Equal(m.Determinant() * s.Determinant(), (m * s).Determinant(), 10);

            // Expanding along the first three constructor arguments: 2·(3·1 − 2·0) − 1·(−1·1 −
            // 2·0.5) = 6 + 2 = 8.
            Assert.Equal(8.0, m.Determinant(), 12);
            Assert.True((m * m.Inverse()).Equals(Matrix.Identity, 1e-12));
            // a rotation's inverse is its transpose
            Matrix r = Matrix.RotationY(0.9) * Matrix.RotationZ(-0.3);
            Assert.True(r.Inverse().Equals(r.Transpose(), 1e-12));
            // The second row is twice the first, so the determinant is 0. ThrowsAny also accepts
            // exception types derived from ArithmeticException.
            Assert.ThrowsAny<ArithmeticException>(() => new Matrix(1, 2, 3, 2, 4, 6, 0, 1, 1).Inverse());
        }

        [Fact]
        public void AciColor_IndexMapsToThePaletteRgb()
        {
            (short index, int r, int g, int b)[] palette =
            {
                (1, 255, 0, 0), (4, 0, 255, 255), (6, 255, 0, 255), (7, 255, 255, 255),
                (10, 255, 0, 0), (11, 255, 127, 127), (12, 204, 0, 0), (19, 76, 38, 38), (20, 255, 63, 0), (30, 255, 127, 0),
                (40, 255, 191, 0), (50, 255, 255, 0), (90, 0, 255, 0), (130, 0, 255, 255), (170, 0, 0, 255), (210, 255, 0, 255),
                (250, 51, 51, 51), (255, 255, 255, 255)
            };
            // Spot checks cover the standard colours 1–7, the hue ramp in steps of 10 from index
            // 10, and the greys from 250.
            foreach (var p in palette)
            {
                AciColor c = AciColor.FromCadIndex(p.index);
                Assert.True(c.R == p.r && c.G == p.g && c.B == p.b, $"ACI {p.index}: expected {p.r},{p.g},{p.b}, got {c.R},{c.G},{c.B}");
                Assert.False(c.UseTrueColor);
                // ToTrueColor packs the colour as 0xRRGGBB; for example, index 20 (255,63,0)
                // becomes 0xFF3F00.
                Assert.Equal((p.r << 16) | (p.g << 8) | p.b, AciColor.ToTrueColor(c));
            }
            // every palette colour maps back to an index of exactly that colour
            for (short i = 1; i < 256; i++)
            {
                Color c = AciColor.IndexToColor(i);
                Color back = AciColor.IndexToColor(AciColor.RgbToAci(c.R, c.G, c.B));
                Assert.Equal(c.ToArgb(), back.ToArgb());
            }
        }

        [Fact]
        public void AciColor_TrueColorKeepsRgbAndFindsNearestIndex()
        {
            AciColor c = AciColor.FromTrueColor(0x0A14FA); // (10, 20, 250): nearest palette entry is blue
            Assert.True(c.UseTrueColor);
            Assert.Equal(10, c.R);
            Assert.Equal(20, c.G);
            Assert.Equal(250, c.B);
            Assert.Equal(5, c.Index);
            Assert.Equal(0x0A14FA, AciColor.ToTrueColor(c));
            // the alpha byte of Color.ToArgb() is ignored
            Assert.Equal(0x0A14FA, AciColor.ToTrueColor(AciColor.FromTrueColor(Color.FromArgb(255, 10, 20, 250).ToArgb())));

            // 0x05F005 is (5,240,5), whose nearest index is 3.
            Assert.Equal(3, AciColor.FromTrueColor(0x05F005).Index);
            Assert.Equal(8, AciColor.RgbToAci(130, 126, 129));

            // FromColor gives the nearest palette colour; the Color constructor keeps the exact RGB
            AciColor near = AciColor.FromColor(Color.FromArgb(250, 240, 10));
            Assert.False(near.UseTrueColor);
            Assert.Equal(2, near.Index);
            Assert.Equal(Color.Yellow.ToArgb(), near.ToColor().ToArgb());
            AciColor other = new AciColor(Color.FromArgb(12, 34, 56));
            Assert.True(other.UseTrueColor);
            Assert.Equal(Color.FromArgb(12, 34, 56).ToArgb(), other.ToColor().ToArgb());

            // setting an index drops the true colour
            other.Index = 1;
            Assert.False(other.UseTrueColor);
            Assert.Equal(Color.Red.ToArgb(), other.ToColor().ToArgb());
        }

        [Fact]
        public void Transparency_AlphaValueRoundTrips()
        {
            // Values carry a 0x02000000 flag plus an alpha byte. 0% gives alpha 255, and 50% gives
            // 127 (255 × 0.5 with the fraction dropped). ByBlock is 0x01000000 with alpha 0.
            Assert.Equal(0x020000FF, Transparency.ToAlphaValue(new Transparency(0)));
            Assert.Equal(0x0200007F, Transparency.ToAlphaValue(new Transparency(50)));
            Assert.Equal(0x01000000, Transparency.ToAlphaValue(Transparency.ByBlock));
            Assert.True(Transparency.FromAlphaValue(0x01000000).IsByBlock);
            // Every value from 0 to 90 must come back exactly, so rounding in the alpha conversion
            // must never move a value by one step.
            for (short v = 0; v <= 90; v++)
                Assert.Equal(v, Transparency.FromAlphaValue(Transparency.ToAlphaValue(new Transparency(v))).Value);
        }
    }
}
