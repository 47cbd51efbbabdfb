/*
 * Exercises the control's drawing-processing jobs: merging and converting entities, normalizing
 * tilted ones, flattening, splitting into parts, arraying and turning contours into polylines.
 * Each test works on the control's current drawing, which the constructor replaces with a new one,
 * so checks with Single or Empty see only what that test added. Entities are put into the drawing
 * through the Add methods or AddEntity before a job runs, because the jobs change the drawing and
 * return a count, and the assertions inspect c.DXF afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorveLia.Entities;
using Xunit;

namespace LorveLia.Tests.Jobs
{
    public class ProcessTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a new drawing and
        /// no counts carry over between tests.
        /// </summary>
        private readonly LorveLiaControl c;
        public ProcessTests() { Host.Shared.NewDrawing(); c = Host.Shared.Control; }

        private static Vector3 P(double x, double y, double z = 0) => new Vector3(x, y, z);
        /// <summary>
        /// Adds four lines to the drawing that run end to end counterclockwise round a square with
        /// its lower-left corner at (x, y) and side s, so the last line ends where the first
        /// begins.
        /// </summary>
        private List<EntityObject> Square(double x, double y, double s) => new List<EntityObject>
        { c.AddLine(P(x, y), P(x + s, y)), c.AddLine(P(x + s, y), P(x + s, y + s)), c.AddLine(P(x + s, y + s), P(x, y + s)), c.AddLine(P(x, y + s), P(x, y)) };
        private static LwPolylineVertex V(double x, double y) => new LwPolylineVertex(x, y);

        [Fact]
        public void OptimizeEntities_converts_degenerate_entities_and_chains_loops_into_polylines()
        {
            // A polyline of only two vertices is one straight segment, so the job replaces it with
            // a Line from (0,20) to (5,25).
            var two = c.AddLightWeightPolyline(new List<LwPolylineVertex> { V(0, 20), V(5, 25) }, false);
            // A circle of radius zero is a single point and is replaced by a Point at its centre.
            var dot = new Circle(P(40, 40), 0);
            c.DXF.AddEntity(dot);
            var ents = Square(0, 0, 10).Concat(new[] { two, dot }).ToList();
            // The result counts removed entities, not new ones: 4 square lines, the two-vertex
            // polyline and the zero circle make 6, replaced by one closed polyline, one line and
            // one point.
            int removed = c.OptimizeEntities(ents);
            Assert.Equal(6, removed);
            Line l = c.DXF.Lines.Single();
            EditTests.Near(0, 20, l.StartPoint); EditTests.Near(5, 25, l.EndPoint);
            EditTests.Near(40, 40, c.DXF.Points.Single().Position);
            LwPolyline loop = c.DXF.LwPolylines.Single();
            Assert.True(loop.IsClosed);
            Assert.Equal(4, loop.Vertexes.Count);
            Assert.Empty(c.DXF.Circles);
        }

        [Fact]
        public void OptimizeEntities_keeps_the_entities_it_does_not_convert_and_turns_a_full_arc_into_a_circle()
        {
            var ci = c.AddCircle(P(50, 0), 3);
            var tri = c.AddLightWeightPolyline(new List<LwPolylineVertex> { V(20, 0), V(30, 0), V(25, 5) }, true);
            // Only the 4 square lines count; the circle and closed triangle stay as the same
            // objects, and the square's new polyline joins the triangle for 2 polylines.
            Assert.Equal(4, c.OptimizeEntities(Square(0, 0, 10).Concat(new[] { ci, tri }).ToList()));
            Assert.Same(ci, c.DXF.Circles.Single());
            Assert.Contains(tri, c.DXF.LwPolylines);
            Assert.Equal(2, c.DXF.LwPolylines.Count);
            Assert.Empty(c.DXF.Lines);

            // An arc from 0 to 360 degrees is a whole circle, so it is swapped for a Circle with
            // the same centre and radius.
            var full = new Arc(P(80, 0), 4, 0, 360);
            c.DXF.AddEntity(full);
            Assert.Equal(1, c.OptimizeEntities(new List<EntityObject> { full }));
            Assert.Empty(c.DXF.Arcs);
            Circle round = c.DXF.Circles.Single(x => x != ci);
            EditTests.Near(80, 0, round.Center);
            Assert.Equal(4, round.Radius);

            // a polyline facing -Z is brought into world coordinates first, and its replacement becomes the line
            var tilted = c.AddLightWeightPolyline(new List<LwPolylineVertex> { V(1, 2), V(6, 2) }, false);
            tilted.Normal = new Vector3(0, 0, -1);
            // Facing -Z mirrors X, so (1,2) and (6,2) become (-1,2) and (-6,2); the tilted
            // polyline is removed, leaving the two from above.
            Assert.Equal(1, c.OptimizeEntities(new List<EntityObject> { tilted }));
            Line l = c.DXF.Lines.Single();
            EditTests.Near(-1, 2, l.StartPoint); EditTests.Near(-6, 2, l.EndPoint);
            Assert.Empty(c.DXF.Polylines);
            Assert.Equal(2, c.DXF.LwPolylines.Count);
        }

        [Fact]
        public void NormalizeEntities_brings_entities_with_a_tilted_normal_into_world_coordinates()
        {
            var ci = c.AddCircle(P(5, 0, 0), 2);
            ci.Normal = new Vector3(0, 0, -1);
            var line = c.AddLine(P(0, 0), P(1, 1));
            line.Normal = new Vector3(0, 0, -1);
            var flat = c.AddLine(P(0, 0), P(2, 2));
            // The flat line already faces +Z and is not counted; the circle is replaced by a new
            // object with (5,0) mirrored to (-5,0), while the tilted line keeps its object and
            // only its normal changes.
            Assert.Equal(2, c.NormalizeEntities(new List<EntityObject> { ci, line, flat }));
            Circle n = c.DXF.Circles.Single();
            Assert.NotSame(ci, n);
            EditTests.Near(-5, 0, n.Center);
            Assert.Equal(2, n.Radius, 6);
            Assert.Equal(Vector3.UnitZ, line.Normal);

            var el = c.AddEllipse(P(10, 0), 6, 2, 30);
            el.Normal = new Vector3(0, 0, -1);
            Assert.Equal(1, c.NormalizeEntities(new List<EntityObject> { el }));
            Ellipse m = c.DXF.Ellipses.Single();
            EditTests.Near(-10, 0, m.Center);
            Assert.Equal(6, m.MajorAxis, 6);
            Assert.Equal(2, m.MinorAxis, 6);
            // A rotation of 30 mirrored in X is 180 - 30 = 150, and rotations half a turn apart
            // give the same ellipse, so only the value modulo 180 is compared.
            Assert.Equal(150, m.Rotation % 180, 6);

            // an upright circle, seen from above, is a line and not a flat circle
            var upright = c.AddCircle(P(0, 0), 3);
            upright.Normal = Vector3.UnitX;
            // A normal along X stands the circle in the YZ plane, so its outline on the XY plane
            // lies at X = 0; it becomes a polyline and the earlier circle stays the only one.
            Assert.Equal(1, c.NormalizeEntities(new List<EntityObject> { upright }));
            Assert.Same(n, c.DXF.Circles.Single());
            Assert.All(c.DXF.LwPolylines.Single().Vertexes, v => Assert.Equal(0, v.Position.X, 6));
        }

        [Fact]
        public void FlattenEntities_sets_Z_to_zero_on_entities_facing_up()
        {
            var line = (Line)c.AddLine(P(0, 0, 5), P(1, 1, 7));
            var ci = (Circle)c.AddCircle(P(0, 0, 3), 1);
            var tilted = (Circle)c.AddCircle(P(0, 0, 3), 1);
            tilted.Normal = Vector3.UnitX;
            // Only the line and the circle facing up count and move to Z = 0; the circle with
            // normal X keeps Z = 3.
            Assert.Equal(2, c.FlattenEntities(new List<EntityObject> { line, ci, tilted }));
            Assert.Equal(0, line.StartPoint.Z); Assert.Equal(0, line.EndPoint.Z);
            Assert.Equal(0, ci.Center.Z);
            Assert.Equal(3, tilted.Center.Z);
        }

        [Fact]
        public void SplitIntoParts_gives_one_document_for_each_separate_shape()
        {
            var a = Square(0, 0, 10);
            var b = Square(50, 0, 5);
            // The squares span x 0..10 and 50..55 and share no points, so each becomes its own
            // document with its 4 lines.
            var parts = c.SplitIntoParts(a.Concat(b).ToList());
            Assert.Equal(2, parts.Count);
            Assert.All(parts, d => Assert.Equal(4, d.Lines.Count));
            // An empty list gives null rather than an empty list of parts.
            Assert.Null(c.SplitIntoParts(new List<EntityObject>()));
        }

        [Fact]
        public void PolarArrayOfEntities_rotates_copies_evenly_about_the_centre()
        {
            var line = c.AddLine(P(10, 0), P(20, 0));
            // Copies sit at 90-degree steps about the origin, the first at 0 degrees where the
            // line already lies; (10,0)-(20,0) maps to (0,10)-(0,20), then ends at (-20,0), then
            // starts at (0,-10).
            var copies = c.PolarArrayOfEntities(new[] { line }, new Vector2(0, 0), 4).Cast<Line>().ToList();
            Assert.Equal(4, copies.Count);
            EditTests.Near(10, 0, copies[0].StartPoint);
            EditTests.Near(0, 10, copies[1].StartPoint); EditTests.Near(0, 20, copies[1].EndPoint);
            EditTests.Near(-20, 0, copies[2].EndPoint);
            EditTests.Near(0, -10, copies[3].StartPoint);
        }

        [Fact]
        public void ArrayOfEntities_steps_copies_by_displacement_minus_base_point()
        {
            var ci = c.AddCircle(P(1, 1), 1);
            // The step is (10,5) - (0,0) over 3 columns and 2 rows, filled row by row, so centre
            // (1,1) moves to x = 1, 11, 21 before y becomes 6.
            var grid = c.ArrayOfEntities(new[] { ci }, new Vector2(0, 0), new Vector2(10, 5), 3, 2).Cast<Circle>().Select(x => x.Center).ToList();
            Assert.Equal(6, grid.Count);
            var expect = new[] { (1, 1), (11, 1), (21, 1), (1, 6), (11, 6), (21, 6) };
            for (int i = 0; i < 6; i++) EditTests.Near(expect[i].Item1, expect[i].Item2, grid[i]);
            // Here the step is (2,3,5) - (1,1,1) = (1,2,4) for 2 x 2 x 2 = 8 copies; the last
            // moves centre (1,1,0) one step on each axis to (2,3,4).
            var cube = c.ArrayOfEntities(new[] { ci }, new Vector3(1, 1, 1), new Vector3(2, 3, 5), 2, 2, 2).Cast<Circle>().Select(x => x.Center).ToList();
            Assert.Equal(8, cube.Count);
            Assert.Equal(new Vector3(2, 3, 4), cube[7]);
        }

        [Fact]
        public void EntitiesToLwPolylines_gives_a_polyline_for_each_contour()
        {
            var sq = Square(0, 0, 10);
            var ci = c.AddCircle(P(50, 50), 5);
            // The second argument is the vertex count for a circle: the square becomes one closed
            // four-vertex polyline and the circle 12 vertices all at radius 5 from (50,50).
            var res = c.EntitiesToLwPolylines(sq.Concat(new[] { ci }).ToList(), 12);
            Assert.Equal(2, res.Count);
            LwPolyline box = res.Single(p => p.Vertexes.Count == 4);
            Assert.True(box.IsClosed);
            Assert.Contains(box.Vertexes, v => v.Position.X == 10 && v.Position.Y == 10);
            LwPolyline round = res.Single(p => p != box);
            Assert.Equal(12, round.Vertexes.Count);
            Assert.All(round.Vertexes, v => Assert.Equal(5, Vector2.Distance(v.Position, new Vector2(50, 50)), 6));

            var chain = new List<EntityObject> { c.AddLine(P(0, 20), P(10, 20)), c.AddLine(P(10, 20), P(10, 30)), c.AddLine(P(10, 30), P(20, 30)) };
            // Three lines joined end to end that do not return to the start give one open polyline
            // of length 10 + 10 + 10 = 30.
            LwPolyline open = c.EntitiesToLwPolylines(chain, 12).Single();
            Assert.False(open.IsClosed);
            Assert.Equal(30, open.Lenght, 6);
        }
    }
}
