using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorveLia.Blocks;
using LorveLia.Entities;
using Xunit;
using Attribute = LorveLia.Entities.Attribute;

namespace LorveLia.Tests.Library
{
    public class AnnotationTests
    {
        private static void Near(Vector2 e, Vector2 a) => Assert.True(Vector2.Distance(e, a) <= 1e-9, $"expected {e}, got {a}");

        private static Vector3 V(double x, double y, double z) => new Vector3(x, y, z);


        private static void Near(Vector3 e, Vector3 a) => Assert.True(Vector3.Distance(e, a) <= 1e-9, $"expected {e}, got {a}");

        [Fact]
        public void Dimensions_MeasureTheirGeometry()
        {
            Vector2 p = new Vector2(1, 1), q = new Vector2(4, 5);
            // At 90 degrees only the y difference counts: 5 - 1 = 4. At 30 degrees it is the
            // projection of (3,4) onto that direction.
            Assert.Equal(4.0, new LinearDimension(p, q, 2.0, 90.0).Measurement, 12);
            Assert.Equal(3 * Math.Cos(Math.PI / 6) + 4 * Math.Sin(Math.PI / 6), new LinearDimension(p, q, 2.0, 30.0).Measurement, 12);
            // The aligned distance is the full 3-4-5 length.
            Assert.Equal(5.0, new AlignedDimension(p, q, 2.0).Measurement, 12);

            // two lines through (0,0): the angle between the ends far from the intersection
            Angular2LineDimension reflex = new Angular2LineDimension(new Vector2(0, 0), new Vector2(-10, 0), new Vector2(0, 0), new Vector2(0, 10), 3.0);
            Assert.Equal(90.0, reflex.Measurement, 9); // never more than 180
            Near(Vector2.Zero, reflex.CenterPoint);
            // The second line rises at 30 degrees from (1,1): dropping 1 in y takes sqrt(3) in x,
            // so it meets y = 0 at x = 1 - sqrt(3).
            Angular2LineDimension skew = new Angular2LineDimension(new Vector2(1, 0), new Vector2(3, 0), new Vector2(1, 1), new Vector2(1 + Math.Sqrt(3), 2), 3.0);
            Assert.Equal(30.0, skew.Measurement, 9);
            Near(new Vector2(1 - Math.Sqrt(3), 0), skew.CenterPoint);

            // three points: counter-clockwise from the start ray to the end ray, across 0 degrees
            Vector2 c = new Vector2(2, 2);
            // The start ray is at 300 degrees and the end ray at 30, so counterclockwise across 0
            // gives 90.
            Angular3PointDimension a3 = new Angular3PointDimension(c, c + new Vector2(Math.Cos(5.0 / 3 * Math.PI), Math.Sin(5.0 / 3 * Math.PI)) * 2, c + new Vector2(Math.Cos(Math.PI / 6), Math.Sin(Math.PI / 6)) * 3, 4.0);
            Assert.Equal(90.0, a3.Measurement, 9);
            // From 90 degrees counterclockwise round to 0 is 270.
            Assert.Equal(270.0, new Angular3PointDimension(c, c + new Vector2(0, 1), c + new Vector2(1, 0), 4.0).Measurement, 9);

            // Radius 2 from 350 to 80 degrees sweeps 90 across 0: 2 * pi / 2 = pi.
            Assert.Equal(Math.PI, new ArcLengthDimension(new Arc(new Vector2(1, 1), 2.0, 350.0, 80.0), 3.0).Measurement, 9);
            Assert.Equal(5.0, new RadialDimension(p, q, 0.0).Measurement, 12);
            Assert.Equal(10.0, new DiametricDimension(new Circle(new Vector2(1, 1), 5.0), 30.0, 0.0).Measurement, 9);
            // Measured from p to the second point: |-2 - 1| = 3 along X and 7 - 1 = 6 along Y. The
            // third point (-2,9) is not measured.
            Assert.Equal(3.0, new OrdinateDimension(p, new Vector2(-2, 7), new Vector2(-2, 9), OrdinateDimensionAxis.X).Measurement, 12);
            Assert.Equal(6.0, new OrdinateDimension(p, new Vector2(-2, 7), new Vector2(-2, 9), OrdinateDimensionAxis.Y).Measurement, 12);
        }

        [Fact]
        public void BuildBlock_HoldsExtensionAndDimensionLinesArrowsAndText()
        {
            LinearDimension dim = new LinearDimension(new Vector2(0, 0), new Vector2(10, 0), 5.0, 0.0);
            Block block = dim.BuildBlock("*D7");
            List<EntityObject> items = block.Entities.ToList();
            Assert.True((block.Flags & BlockTypeFlags.AnonymousBlock) != 0);

            List<Line> lines = items.OfType<Line>().ToList();
            // extension lines go up from the measured points past the dimension line (y = 5)
            Assert.Contains(lines, l => Math.Abs(l.StartPoint.X) < 1e-9 && Math.Abs(l.EndPoint.X) < 1e-9 && l.StartPoint.Y < 0.5 && l.EndPoint.Y > 5.0);
            Assert.Contains(lines, l => Math.Abs(l.StartPoint.X - 10) < 1e-9 && Math.Abs(l.EndPoint.X - 10) < 1e-9 && l.StartPoint.Y < 0.5 && l.EndPoint.Y > 5.0);
            // the dimension line runs at y = 5 from x = 0 to x = 10 (split around the text)
            List<Line> dimLines = lines.Where(l => Math.Abs(l.StartPoint.Y - 5) < 1e-9 && Math.Abs(l.EndPoint.Y - 5) < 1e-9).ToList();
            Assert.NotEmpty(dimLines);
            Assert.Equal(0.0, dimLines.Min(l => Math.Min(l.StartPoint.X, l.EndPoint.X)), 9);
            Assert.Equal(10.0, dimLines.Max(l => Math.Max(l.StartPoint.X, l.EndPoint.X)), 9);
            // two arrowheads whose tips are the ends of the dimension line
            List<Solid> arrows = items.OfType<Solid>().ToList();
            Assert.Equal(2, arrows.Count);
            Assert.Contains(arrows, s => Vector3.Distance(s.FirstVertex, V(0, 5, 0)) < 1e-9);
            Assert.Contains(arrows, s => Vector3.Distance(s.FirstVertex, V(10, 5, 0)) < 1e-9);
            MText text = Assert.Single(items.OfType<MText>());
            // With the default precision the value has four decimals.
            Assert.Equal("10.0000", text.Value);

            // the user text wraps the measured value; the style's precision sets the digits
            dim.UserText = "L=<> mm";
            dim.Style.LengthPrecision = 1;
            // The <> in the user text is replaced by the measured value.
            Assert.Equal("L=10.0 mm", dim.BuildBlock("*D8").Entities.OfType<MText>().Single().Value);

            // radial text carries the R prefix; angular text is in degrees with an arc between the rays
            Assert.Equal("R5.0000", new RadialDimension(Vector2.Zero, new Vector2(3, 4), 2.0).BuildBlock("*D9").Entities.OfType<MText>().Single().Value);
            Block ang = new Angular3PointDimension(Vector2.Zero, new Vector2(5, 0), new Vector2(0, 5), 4.0).BuildBlock("*D10");
            Assert.Equal("90°", ang.Entities.OfType<MText>().Single().Value);
            Assert.Contains(ang.Entities.OfType<Arc>(), a => Math.Abs(a.Radius - 4.0) < 1e-9 && a.Center.ToVector2().Modulus() < 1e-9);
        }

        [Fact]
        public void HatchPattern_ReadsLineDefinitionsFromAPatFile()
        {
            // A unique name keeps runs from sharing a file.
            string file = Path.Combine(Path.GetTempPath(), "lv-" + Guid.NewGuid().ToString("N") + ".pat");
            File.WriteAllText(file,
                "; test patterns\n" +
                "*MYBRICK, My brick ; with a comment\n" +
                "0, 0,0, 0,.25\n" +
                "90, 0.5,-1, 0,.5, .25,-.25\n" +
                "\n" +
                "*DOTDASH\n" +
                "45, 1,2, .5,.5, .125,-.0625, 0,-.0625\n");
            try
            {
                Assert.Equal(new[] { "MYBRICK", "DOTDASH" }, HatchPattern.FromFile(file).Select(x => x.Name));
                // Lookup by name ignores case.
                HatchPattern brick = HatchPattern.FromFile(file, "mybrick");
                // The description is cut at the ; and trimmed.
                Assert.Equal("My brick", brick.Description);
                Assert.Equal(2, brick.LineDefinitions.Count);
                HatchPatternLineDefinition d = brick.LineDefinitions[1];
                Assert.Equal(90.0, d.Angle, 12);
                Near(new Vector2(0.5, -1), d.Origin);
                Near(new Vector2(0, 0.5), d.Delta);
                Assert.Equal(new[] { 0.25, -0.25 }, d.DashPattern);
                // A line with only angle, origin and delta has no dashes.
                Assert.Empty(brick.LineDefinitions[0].DashPattern);

                HatchPattern dd = HatchPattern.FromFile(file, "DotDash");
                // No description gives an empty string, not null.
                Assert.Equal(string.Empty, dd.Description);
                Assert.Equal(new[] { 0.125, -0.0625, 0.0, -0.0625 }, dd.LineDefinitions.Single().DashPattern);
                Assert.Null(HatchPattern.FromFile(file, "NONE"));
            }
            finally { File.Delete(file); }
            // Once the file is gone, reading it gives an empty list.
            Assert.Empty(HatchPattern.FromFile(file));
        }

        [Fact]
        public void Insert_TakesPlacedAttributesFromTheBlockDefinitions()
        {
            Block block = new Block("Tag") { Origin = V(1, 1, 0) };
            block.AttributeDefinitions.Add(new AttributeDefinition("NUMBER") { Position = V(3, 1, 0), Value = "12", Height = 0.5, Rotation = 10 });
            block.AttributeDefinitions.Add(new AttributeDefinition("FIXED") { Flags = AttributeFlags.Constant, Value = "C" });
            Insert ins = new Insert(block, new Vector2(10, 0)) { Rotation = 90, Scale = V(2, 2, 2) };

            // constant definitions give no attribute
            Attribute a = Assert.Single(ins.Attributes);
            Assert.Equal("NUMBER", a.Tag);
            Assert.Equal("12", a.Value);
            // block point (3,1) minus origin (1,1), scaled by 2, turned by 90 degrees, moved to (10,0)
            Near(V(10, 4, 0), a.Position);
            // Rotations add, 10 + 90 = 100, and the height takes the scale, 0.5 * 2 = 1.
            Assert.Equal(100.0, a.Rotation, 9);
            Assert.Equal(1.0, a.Height, 9);

            // moving the insert carries its attributes; Sync keeps the values that were typed in
            a.Value = "99";
            // The offset (3,1) - (1,1) = (2,0), scaled to (4,0) and turned to (0,4), now sits at
            // (0,5) + (0,4) = (0,9).
            ins.Position = V(0, 5, 0);
            Near(V(0, 9, 0), ins.Attributes.Single().Position);
            ins.Sync();
            Assert.Equal("99", ins.Attributes.Single().Value);
            Near(V(0, 9, 0), ins.Attributes.Single().Position);
        }

        [Fact]
        public void Text_AlignmentPointAnchorsTheTextBox()
        {
            // "ABCD" at height 2 is estimated 4 * 2 * 0.7 = 5.6 wide
            Text t = new Text("ABCD", V(1, 1, 0), 2.0);
            // The default anchor is the left baseline, so the box runs from (1,1) to (1 + 5.6, 1 +
            // 2).
            Near(new Vector2(1, 1), t.MinExtension);
            Near(new Vector2(6.6, 3), t.MaxExtension);

            t.Alignment = TextAlignment.MiddleCenter;
            t.AlignmentPoint = V(10, 10, 0);
            // Centred on (10,10): x is 10 ± 2.8 and y is 10 ± 1.
            Near(new Vector2(7.2, 9), t.MinExtension);
            Near(new Vector2(12.8, 11), t.MaxExtension);

            t.Alignment = TextAlignment.TopRight;
            // The box ends at the alignment point: 10 - 5.6 = 4.4 and 10 - 2 = 8.
            Near(new Vector2(4.4, 8), t.MinExtension);
            Near(new Vector2(10, 10), t.MaxExtension);

            t.Alignment = TextAlignment.BottomCenter;
            Near(new Vector2(7.2, 10), t.MinExtension);

            // a turned text turns its box about the alignment point
            t.Alignment = TextAlignment.MiddleLeft;
            t.Rotation = 90;
            // Turned 90 about (10,10), the width runs up to 10 + 5.6 and the height spans x from 9
            // to 11.
            Near(new Vector2(9, 10), t.MinExtension);
            Near(new Vector2(11, 15.6), t.MaxExtension);

            // aligned text runs from Position to AlignmentPoint
            t.Alignment = TextAlignment.Aligned;
            t.Position = V(0, 0, 0);
            t.AlignmentPoint = V(3, 4, 0);
            Assert.Equal(5.0, t.Lenght, 9);

            // transforming moves both points
            t.TransformBy(Matrix.RotationZ(Math.PI / 2), V(1, 0, 0));
            // (0,0) turned and moved by (1,0) gives (1,0). (3,4) turned 90 gives (-4,3), and moved
            // gives (-3,3).
            Near(V(1, 0, 0), t.Position);
            Near(V(-3, 3, 0), t.AlignmentPoint);
        }
    }
}
