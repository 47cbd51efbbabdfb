using System;
using System.Linq;
using LorveLia.Entities;
using LorveLia.Tables;
using Xunit;

namespace LorveLia.Tests.Jobs
{
    public class DimensionJobTests
    {
        /// <summary>A new drawing with a dimension style BIG (text height 5, one decimal) and layer WALLS.</summary>
        static LorveLiaControl Fresh()
        {
            LorveLiaControl c = AddTests.Fresh();
            c.DXF.DimensionStyles.Add(new DimensionStyle("BIG") { TextHeight = 5, LengthPrecision = 1, AngularPrecision = 1, ArrowSize = 2 });
            return c;
        }

        static Vector2 V(double x, double y) => new Vector2(x, y);
        static Vector3 V(double x, double y, double z) => new Vector3(x, y, z);

        /// <summary>The dimension is in the drawing, measures expected, and its block's text is built with the style.</summary>
        static T Check<T>(LorveLiaControl c, EntityObject e, double expected, string text, string style = "BIG") where T : Dimension
        {
            var d = Assert.IsType<T>(e);
            Assert.Contains(d, c.DXF.Entities);
            Assert.Equal(expected, d.Measurement, 6);
            Assert.Equal(style, d.Style.Name);
            Assert.Same(c.DXF.DimensionStyles[style], d.Style);
            Assert.NotNull(d.Block);
            Assert.Same(d.Block, c.DXF.Blocks[d.Block.Name]);
            MText label = d.Block.Entities.OfType<MText>().Single();
            Assert.Contains(text, label.Value);
            Assert.Equal(d.Style.TextHeight, label.Height, 6);
            Assert.Equal(3, d.Color.Index);
            Assert.Equal("WALLS", d.Layer.Name);
            return d;
        }

        [Fact]
        public void AddLinearDimension_measures_along_its_rotation_and_builds_its_block_with_the_named_style()
        {
            LorveLiaControl c = Fresh();
            var d = Check<LinearDimension>(c, c.AddLinearDimension(V(0, 0, 0), V(30, 40, 0), V(15, 50, 0), 0, "BIG", 3, "WALLS"), 30, "30.0");
            Assert.Equal(V(30, 50, 0), d.DefinitionPoint);
            Assert.Single(c.DXF.Dimensions);

            // rotated 90: the vertical distance, the dimension line through Position
            var v = Check<LinearDimension>(c, c.AddLinearDimension(V(0, 0, 0), V(30, 40, 0), V(-10, 0, 0), 90, "BIG", 3, "WALLS"), 40, "40.0");
            Assert.Equal(-10, v.DefinitionPoint.X, 6);
            var line = new Line(V(0, 0, 0), V(12.5, 5, 0));
            Check<LinearDimension>(c, c.AddLinearDimension(line, V(0, 10, 0), 0, "BIG", 3, "WALLS"), 12.5, "12.5");
            // An empty style name gives ISO-25, and the line's vertical rise of 5 is measured. The
            // offset 7 is kept as given.
            var o = Check<LinearDimension>(c, c.AddLinearDimension(line, 7.0, 90, "", 3, "WALLS"), 5, "5", "ISO-25");
            Assert.Equal(7, o.Offset, 6);
            // Each added dimension owns a block of its own, so the four dimensions so far have
            // four distinct block names.
            Assert.Equal(4, c.DXF.Dimensions.Select(x => x.Block.Name).Distinct().Count());

            // rotated 30: the dimension line still passes through Position
            var r = Check<LinearDimension>(c, c.AddLinearDimension(V(0, 0, 0), V(30, 40, 0), V(15, 50, 0), 30, "BIG", 3, "WALLS"), 15 * Math.Sqrt(3) + 20, "46.0");
            // A zero cross product means Position minus DefinitionPoint is parallel to the 30°
            // direction, so DefinitionPoint lies on the dimension line through Position.
            Assert.Equal(0, Vector2.CrossProduct(V(Math.Sqrt(3) / 2, 0.5), V(15, 50) - r.DefinitionPoint.ToVector2()), 6);
        }

        [Fact]
        public void AddAlignedDimension_measures_the_true_length_in_each_of_its_forms()
        {
            LorveLiaControl c = Fresh();
            var line = new Line(V(0, 0, 0), V(30, 40, 0));
            var a = Check<AlignedDimension>(c, c.AddAlignedDimension(line, 5.0, "BIG", 3, "WALLS"), 50, "50.0");
            Assert.Equal(5, a.Offset, 6);
            // Start to end runs along (0.6, 0.8); (-8,6) is 10 × (-0.8, 0.6), a distance of 10
            // along the left normal, so the offset's size is 10.
            var p = Check<AlignedDimension>(c, c.AddAlignedDimension(line, V(-8, 6, 0), "BIG", 3, "WALLS"), 50, "50.0");
            Assert.Equal(10, Math.Abs(p.Offset), 6);
            // a Position on the right of start to end puts the dimension line there
            var q = Check<AlignedDimension>(c, c.AddAlignedDimension(line, V(8, -6, 0), "BIG", 3, "WALLS"), 50, "50.0");
            Assert.Equal(-10, q.Offset, 6);
            Check<AlignedDimension>(c, c.AddAlignedDimension(V(1, 1, 0), V(4, 5, 0), 2.0, "BIG", 3, "WALLS"), 5, "5.0");
            Check<AlignedDimension>(c, c.AddAlignedDimension(V(1, 1, 0), V(4, 5, 0), V(0, 10, 0), "BIG", 3, "WALLS"), 5, "5.0");
            // Coincident points give no direction to measure along, and null is returned instead
            // of a dimension.
            Assert.Null(c.AddAlignedDimension(V(1, 1, 0), V(1, 1, 0), 2.0));
        }

        [Fact]
        public void AddAngularDimension_measures_the_angle_between_lines_of_an_arc_and_of_three_points()
        {
            LorveLiaControl c = Fresh();
            var l1 = new Line(V(0, 0, 0), V(10, 0, 0));
            var l2 = new Line(V(0, 0, 0), V(10, 10, 0));
            var a = Check<Angular2LineDimension>(c, c.AddAngularDimension(l1, l2, 6.0, "BIG", 3, "WALLS"), 45, "45");
            Assert.Equal(6, a.Offset, 6);
            // The offset is the distance from the shared vertex to (3,4): √(9 + 16) = 5.
            var b = Check<Angular2LineDimension>(c, c.AddAngularDimension(l1, l2, V(3, 4, 0), "BIG", 3, "WALLS"), 45, "45");
            Assert.Equal(5, b.Offset, 6);

            var arc = new Arc(V(0, 0, 0), 10, 30, 150);
            var d = Check<Angular3PointDimension>(c, c.AddAngularDimension(arc, 12.0, "BIG", 3, "WALLS"), 120, "120");
            Assert.Equal(12, d.Offset, 6);
            var e = Check<Angular3PointDimension>(c, c.AddAngularDimension(arc, V(0, 15, 0), "BIG", 3, "WALLS"), 120, "120");
            Assert.Equal(15, e.Offset, 6);
            Check<Angular3PointDimension>(c, c.AddAngularDimension(V(0, 0, 0), V(10, 0, 0), V(0, 10, 0), 8.0, "BIG", 3, "WALLS"), 90, "90");
            // (6,8) is 10 from the vertex at the origin, hence the offset of 10.
            var f = Check<Angular3PointDimension>(c, c.AddAngularDimension(V(0, 0, 0), V(10, 0, 0), V(0, 10, 0), V(6, 8, 0), "BIG", 3, "WALLS"), 90, "90");
            Assert.Equal(10, f.Offset, 6);
            Assert.Equal("DASHED", c.AddAngularDimension(l1, l2, 5.0, "", 256, "", "DASHED").Linetype.Name);
        }

        [Fact]
        public void AddArcLengthDimension_AddRadialDimension_and_AddDiametricDimension_measure_the_curve()
        {
            LorveLiaControl c = Fresh();
            var arc = new Arc(V(0, 0, 0), 10, 0, 90);
            // A quarter of a radius-10 circle is 2π·10/4 = 5π ≈ 15.708, which shows as "15.7".
            double quarter = Math.PI * 5;
            Check<ArcLengthDimension>(c, c.AddArcLengthDimension(arc, 12.0, "BIG", 3, "WALLS"), quarter, "15.7");
            Check<ArcLengthDimension>(c, c.AddArcLengthDimension(arc, V(0, 14, 0), "BIG", 3, "WALLS"), quarter, "15.7");

            var circle = new Circle(V(5, 5, 0), 4);
            // At rotation 90 the reference point is the centre plus the radius straight up: (5, 5
            // + 4) = (5, 9).
            var r = Check<RadialDimension>(c, c.AddRadialDimension(circle, 2.0, 90, "BIG", 3, "WALLS"), 4, "4.0");
            Assert.Equal(V(5, 9), r.ReferencePoint);
            // With a Position, the reference point is where the ray from the centre towards (5,0)
            // meets the circle: (5, 5 - 4).
            var rp = Check<RadialDimension>(c, c.AddRadialDimension(circle, V(5, 0, 0), "BIG", 3, "WALLS"), 4, "4.0");
            Assert.Equal(V(5, 1), rp.ReferencePoint);
            Check<RadialDimension>(c, c.AddRadialDimension(arc, 3.0, 45, "BIG", 3, "WALLS"), 10, "10.0");
            Check<RadialDimension>(c, c.AddRadialDimension(arc, V(0, 20, 0), "BIG", 3, "WALLS"), 10, "10.0");
            Assert.Equal("DASHED", c.AddRadialDimension(new Circle(V(50, 50, 0), 5), 3, 0, "", 256, "", "DASHED").Linetype.Name);

            // At angle 0 the reference point is the centre plus the radius along x, (9,5), and the
            // measurement is the diameter, 2 × 4.
            var dd = Check<DiametricDimension>(c, c.AddDiametricDimension(circle, 1.0, 0, "BIG", 3, "WALLS"), 8, "8.0");
            Assert.Equal(V(9, 5), dd.ReferencePoint);
            Check<DiametricDimension>(c, c.AddDiametricDimension(circle, V(5, 20, 0), "BIG", 3, "WALLS"), 8, "8.0");
            Check<DiametricDimension>(c, c.AddDiametricDimension(arc, 1.0, 45, "BIG", 3, "WALLS"), 20, "20.0");
            Check<DiametricDimension>(c, c.AddDiametricDimension(arc, V(20, 0, 0), "BIG", 3, "WALLS"), 20, "20.0");
        }

        [Fact]
        public void The_dimension_adders_return_null_on_a_control_with_no_drawing()
        {
            Fresh();                                                // the shared host comes first
            using (var bare = new LorveLiaControl())
            {
                var l1 = new Line(V(0, 0, 0), V(10, 0, 0));
                var l2 = new Line(V(0, 0, 0), V(10, 10, 0));
                Assert.Null(bare.AddAngularDimension(l1, l2, 6.0));
                Assert.Null(bare.AddAngularDimension(l1, l2, V(3, 4, 0)));
                Assert.Null(bare.AddRadialDimension(new Circle(V(5, 5, 0), 4), 2.0));
            }
        }

        [Fact]
        public void A_dimension_not_added_to_the_drawing_gets_the_temporary_block_D_TMP_which_the_next_call_replaces()
        {
            LorveLiaControl c = Fresh();
            // The last argument false keeps the dimension out of the drawing. Its block is still
            // registered, under D_TMP.
            var first = (Dimension)c.AddLinearDimension(V(0, 0, 0), V(10, 0, 0), 5.0, 0, "BIG", 3, "WALLS", "", false);
            Assert.DoesNotContain(first, c.DXF.Entities);
            Assert.Equal("D_TMP", first.Block.Name);
            Assert.Same(first.Block, c.DXF.Blocks["D_TMP"]);
            Assert.Contains(first, c.DXF.Blocks.References["D_TMP"]);

            var second = (Dimension)c.AddAlignedDimension(V(0, 0, 0), V(0, 7, 0), 2.0, "BIG", 3, "WALLS", "", false);
            // The second temporary dimension reuses the D_TMP block name, and the block now holds
            // its own label "7.0".
            Assert.Same(second.Block, c.DXF.Blocks["D_TMP"]);
            Assert.Contains("7.0", second.Block.Entities.OfType<MText>().Single().Value);
            Assert.Empty(c.DXF.Dimensions);
        }
    }
}
