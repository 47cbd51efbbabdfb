using System.Collections.Generic;
using System.Linq;
using LorveLia.Entities;
using Xunit;

namespace LorveLia.Tests.Jobs
{
    public class HatchJobTests
    {
        static Vector2 V(double x, double y) => new Vector2(x, y);
        static Vector3 V(double x, double y, double z) => new Vector3(x, y, z);

        /// <summary>
        /// Closed four-vertex square from (x0, y0) to (x0 + size, y0 + size); Square(50, 0, 5)
        /// spans 50..55 by 0..5.
        /// </summary>
        static LwPolyline Square(double x0, double y0, double size) => new LwPolyline(new List<LwPolylineVertex>
            { new LwPolylineVertex(x0, y0), new LwPolylineVertex(x0 + size, y0), new LwPolylineVertex(x0 + size, y0 + size), new LwPolylineVertex(x0, y0 + size) }) { IsClosed = true };

        /// <summary>Corners (min x, min y, max x, max y) of the edges of a boundary path.</summary>
        static double[] Box(HatchBoundaryPath path)
        {
            var pts = new List<Vector2>();
            // Edges are turned back into entities so each kind is measured by its own geometry;
            // kinds not listed below add no points.
            foreach (EntityObject e in path.Edges.Select(x => x.ConvertTo()))
            {
                if (e is LwPolyline p) pts.AddRange(p.Vertexes.Select(v => v.Position));
                else if (e is Circle c) { pts.Add(V(c.Center.X - c.Radius, c.Center.Y - c.Radius)); pts.Add(V(c.Center.X + c.Radius, c.Center.Y + c.Radius)); }
                else if (e is Arc a) { pts.Add(V(a.Center.X - a.Radius, a.Center.Y - a.Radius)); pts.Add(V(a.Center.X + a.Radius, a.Center.Y + a.Radius)); } // full circles only
                else if (e is Line l) { pts.Add(l.StartPoint.ToVector2()); pts.Add(l.EndPoint.ToVector2()); }
            }
            // Rounding to six places lets float noise from the edge conversion still match the
            // exact expected arrays. A path with no recognised edges leaves pts empty, and Min
            // then throws.
            return new[] { pts.Min(p => p.X), pts.Min(p => p.Y), pts.Max(p => p.X), pts.Max(p => p.Y) }.Select(d => System.Math.Round(d, 6)).ToArray();
        }

        [Fact]
        public void AddHatch_by_pattern_name_fills_the_boundary_with_the_pattern_at_the_given_angle_and_scale()
        {
            LorveLiaControl c = AddTests.Fresh();
            var hatch = Assert.IsType<Hatch>(c.AddHatch("ansi31", new List<EntityObject> { Square(0, 0, 10) }, null, 45, 2, 3, "WALLS", "DASHED"));
            AddTests.Placed(c, hatch);
            // The lower-case name given is stored upper-case.
            Assert.Equal("ANSI31", hatch.PatternName);
            Assert.Equal(45, hatch.Pattern.Angle, 6);
            Assert.Equal(2, hatch.Pattern.Scale, 6);
            var path = Assert.Single(hatch.BoundaryPaths);
            Assert.True(path.PathType.HasFlag(HatchBoundaryPathTypeFlags.External));
            Assert.Equal(new double[] { 0, 0, 10, 10 }, Box(path));
            Assert.Single(c.DXF.Hatches);

            // Each of these is refused with null: an unknown pattern name, a scale of 0 and an
            // empty boundary list. The count after them shows none of them added a hatch.
            Assert.Null(c.AddHatch("NO_SUCH_PATTERN", new List<EntityObject> { Square(0, 0, 1) }));
            Assert.Null(c.AddHatch("SOLID", new List<EntityObject> { Square(0, 0, 1) }, null, 0, 0));
            Assert.Null(c.AddHatch(HatchPattern.HatchPatternFromName("SOLID"), new List<EntityObject>()));
            Assert.Single(c.DXF.Hatches);
        }

        [Fact]
        public void AddHatch_by_pattern_joins_open_edges_into_one_path_and_adds_the_holes_as_outermost_paths()
        {
            LorveLiaControl c = AddTests.Fresh();
            var edges = new List<EntityObject> { new Line(V(0, 0, 0), V(20, 0, 0)), new Line(V(20, 0, 0), V(20, 20, 0)), new Line(V(20, 20, 0), V(0, 20, 0)), new Line(V(0, 20, 0), V(0, 0, 0)) };
            var hole = new Circle(V(10, 10, 0), 3);
            var hatch = (Hatch)c.AddHatch(HatchPattern.HatchPatternFromName("SOLID"), edges, new List<EntityObject> { hole }, 0, 1, 3, "WALLS", "DASHED");
            AddTests.Placed(c, hatch);
            Assert.Equal(2, hatch.BoundaryPaths.Count);
            Assert.Equal(new double[] { 0, 0, 20, 20 }, Box(hatch.BoundaryPaths[0]));
            Assert.True(hatch.BoundaryPaths[0].PathType.HasFlag(HatchBoundaryPathTypeFlags.External));
            // The hole circle at (10, 10) with radius 3 spans 7 to 13 on both axes.
            Assert.Equal(new double[] { 7, 7, 13, 13 }, Box(hatch.BoundaryPaths[1]));
            Assert.True(hatch.BoundaryPaths[1].PathType.HasFlag(HatchBoundaryPathTypeFlags.Outermost));
        }

        [Fact]
        public void AddHatch_and_AddGradientHatch_from_a_point_fill_the_smallest_closed_area_around_it()
        {
            LorveLiaControl c = AddTests.Fresh();
            c.AddRectangle(V(0, 0), V(40, 40));
            c.AddRectangle(V(10, 10), V(20, 20));
            c.ZoomExtents();

            // inside the small square: only it
            var inner = (Hatch)c.AddHatch("SOLID", V(15, 15), 0, 1, 3, "WALLS", "DASHED");
            AddTests.Placed(c, inner);
            Assert.Equal(new double[] { 10, 10, 20, 20 }, Box(Assert.Single(inner.BoundaryPaths)));

            // between the squares: the big one with the small one as a hole
            var ring = (Hatch)c.AddGradientHatch(HatchGradientPatternType.Spherical, V(30, 30), 1, 5, 0, true, "WALLS");
            Assert.Equal(2, ring.BoundaryPaths.Count);
            Assert.Equal(new double[] { 0, 0, 40, 40 }, Box(ring.BoundaryPaths[0]));
            Assert.Equal(new double[] { 10, 10, 20, 20 }, Box(ring.BoundaryPaths[1]));
            Assert.Equal(HatchGradientPatternType.Spherical, ((HatchGradientPattern)ring.Pattern).GradientType);

            // outside every closed area: nothing
            Assert.Null(c.AddHatch("SOLID", V(100, 100)));
            // The pick outside every area added no hatch, so only the inner and ring hatches
            // count.
            Assert.Equal(2, c.DXF.Hatches.Count);
        }

        [Fact]
        public void AddGradientHatch_and_AddImageHatch_make_a_two_colour_gradient_fill()
        {
            LorveLiaControl c = AddTests.Fresh();
            var boundary = new List<EntityObject> { new Circle(V(0, 0, 0), 5) };
            foreach (Hatch h in new[] { c.AddGradientHatch(HatchGradientPatternType.Cylinder, boundary, null, 1, 5, 30, false, "WALLS"),
                                         c.AddImageHatch(HatchGradientPatternType.InvCurved, boundary, null, 2, 4, 60, true, "WALLS") })
            {
                Assert.Contains(h, c.DXF.Entities);
                Assert.Equal("WALLS", h.Layer.Name);
                Assert.Equal("SOLID", h.PatternName);
                Assert.IsType<HatchGradientPattern>(h.Pattern);
                Assert.Single(h.BoundaryPaths);
            }
            // Hatches keeps the order of adding, so index 0 is the gradient hatch and index 1 the
            // image hatch.
            var g = (HatchGradientPattern)c.DXF.Hatches[0].Pattern;
            // The values are compared as boxed objects, so each expected literal must have the
            // exact type of its property: (short)1 equals a boxed short index, while a plain int 1
            // would not.
            Assert.Equal(new object[] { HatchGradientPatternType.Cylinder, (short)1, (short)5, 30.0, false }, new object[] { g.GradientType, g.Color1.Index, g.Color2.Index, g.Angle, g.Centered });
            var i = (HatchGradientPattern)c.DXF.Hatches[1].Pattern;
            Assert.Equal(new object[] { HatchGradientPatternType.InvCurved, (short)2, (short)4, 60.0, true }, new object[] { i.GradientType, i.Color1.Index, i.Color2.Index, i.Angle, i.Centered });
            // The cast picks the overload taking an edge list; a null list gives null.
            Assert.Null(c.AddGradientHatch(HatchGradientPatternType.Linear, (List<EntityObject>)null));
        }

        [Fact]
        public void ShowFilledAreas_fills_the_outer_contour_around_the_inner_loops_with_a_gradient_or_a_solid_colour()
        {
            LorveLiaControl c = AddTests.Fresh();
            var shapes = new List<EntityObject> { Square(0, 0, 30), new Circle(V(15, 15, 0), 4), new Line(V(1, 1, 0), V(1, 1, 0)) };
            Assert.True(c.ShowFilledAreas(shapes, 40, 140, 180));
            Assert.Equal(2, shapes.Count); // the zero-length line is dropped from the caller's list
            var gradient = c.DXF.Hatches.Last();
            Assert.Equal(40, gradient.Transparency.Value);
            var g = (HatchGradientPattern)gradient.Pattern;
            Assert.Equal(HatchGradientPatternType.Cylinder, g.GradientType);
            Assert.Equal((short)180, g.Color2.Index);
            Assert.Equal(2, gradient.BoundaryPaths.Count);
            Assert.Equal(new double[] { 0, 0, 30, 30 }, Box(gradient.BoundaryPaths[0]));

            // With both colour indexes equal (7 and 7) the fill is a plain SOLID pattern, not a
            // gradient, as the checks below expect.
            Assert.True(c.ShowFilledAreas(new List<EntityObject> { Square(50, 0, 5) }, 10, 7, 7));
            var solid = c.DXF.Hatches.Last();
            Assert.Equal("SOLID", solid.PatternName);
            Assert.False(solid.Pattern is HatchGradientPattern);
            Assert.Equal(7, solid.Color.Index);
            Assert.Equal(10, solid.Transparency.Value);

            // An empty list fills nothing and returns false, leaving the count at two.
            Assert.False(c.ShowFilledAreas(new List<EntityObject>()));
            Assert.Equal(2, c.DXF.Hatches.Count);
        }
    }
}
