/*
 * Exercises the control's editing operations (Trim, Extend, Fillet, Chamfer, Offset, Join and
 * Contour) on lines, circles, arcs, ellipses, rays, xlines and light and heavy polylines, checking
 * the entities that end up in c.DXF. The constructor gives every test a new drawing on the shared
 * host, and L adds its line to that drawing, so boundaries and partners are part of what each edit
 * sees. Near, Seg and Arcs compare results to three decimals, accept either direction of a line,
 * and take arcs in order of start angle. Picks are world points that choose the side, span or end
 * to act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorveLia.Entities;
using Xunit;

namespace LorveLia.Tests.Jobs
{
    public class EditTests
    {
        private readonly LorveLiaControl c;
        /// <summary>
        /// xUnit makes a new instance for each test, so NewDrawing here empties the drawing before
        /// every one.
        /// </summary>
        public EditTests() { Host.Shared.NewDrawing(); c = Host.Shared.Control; }

        private static Vector3 P(double x, double y) => new Vector3(x, y, 0);
        private Line L(double x1, double y1, double x2, double y2) => (Line)c.AddLine(P(x1, y1), P(x2, y2));
        /// <summary>
        /// Three decimal places absorb rounding in the intersection maths.
        /// </summary>
        internal static void Near(double x, double y, Vector3 p) { Assert.Equal(x, p.X, 3); Assert.Equal(y, p.Y, 3); }
        internal static void Near(double x, double y, Vector2 p) { Assert.Equal(x, p.X, 3); Assert.Equal(y, p.Y, 3); }
        /// <summary>
        /// Orders lines by their smaller x, then their smaller y, so a result can be found
        /// whichever way each line runs.
        /// </summary>
        private List<Line> Lines() => c.DXF.Lines.OrderBy(l => Math.Min(l.StartPoint.X, l.EndPoint.X)).ThenBy(l => Math.Min(l.StartPoint.Y, l.EndPoint.Y)).ToList();
        private static void Seg(Line l, double x1, double y1, double x2, double y2)
        {
            // fwd is true when the start lies within 1e-3 (sum of x and y gaps) of (x1, y1). The
            // ends are then compared in that order, otherwise swapped, so Seg(l, 0, 0, 4, 0) also
            // passes for a line from (4, 0) to (0, 0).
            bool fwd = Math.Abs(l.StartPoint.X - x1) + Math.Abs(l.StartPoint.Y - y1) < 1e-3;
            Near(x1, y1, fwd ? l.StartPoint : l.EndPoint);
            Near(x2, y2, fwd ? l.EndPoint : l.StartPoint);
        }

        [Fact]
        public void Trim_by_picking_drops_the_span_between_the_nearest_crossings()
        {
            Line l = L(0, 0, 10, 0);
            L(3, -5, 3, 5); L(7, -5, 7, 5);
            // The crossings at x = 3 and x = 7 bound the pick at x = 5, so only the middle span
            // goes; the filter on y = 0 leaves out the two vertical lines.
            Assert.True(c.Trim(l, new Vector2(5, 0.5)));
            var pieces = c.DXF.Lines.Where(x => x.StartPoint.Y == 0 && x.EndPoint.Y == 0).OrderBy(x => x.StartPoint.X).ToList();
            Assert.Equal(2, pieces.Count);
            Seg(pieces[0], 0, 0, 3, 0);
            Seg(pieces[1], 7, 0, 10, 0);
        }

        [Fact]
        public void Trim_by_picking_removes_the_only_entity_of_the_drawing()
        {
            Line l = L(0, 0, 10, 0);
            // With no crossing, the whole line is the picked span and is removed.
            Assert.True(c.Trim(l, new Vector2(5, 0)));
            Assert.Empty(c.DXF.Entities);
        }

        [Fact]
        public void Trim_by_picking_keeps_the_arc_of_a_circle_outside_the_picked_span()
        {
            var circle = (Circle)c.AddCircle(P(0, 0), 10);
            L(0, -20, 0, 20);
            // The vertical line meets the circle at 90 and 270 degrees. The pick (-7, 7) lies at
            // 135, on the left half, so the arc left runs counter-clockwise from 270 through 0 to
            // 90.
            Assert.True(c.Trim(circle, new Vector2(-7, 7)));
            Assert.Empty(c.DXF.Circles);
            Arc a = Assert.Single(c.DXF.Arcs);
            Assert.Equal(270, a.StartAngle, 3);
            Assert.Equal(90, a.EndAngle, 3);
        }

        [Fact]
        public void Trim_by_picking_keeps_the_parts_of_an_ellipse_outside_the_picked_span()
        {
            var full = (Ellipse)c.AddEllipse(P(0, 0), 20, 10);
            L(-5, -10, -5, 10); L(5, -10, 5, 10);                         // they cross the ellipse at 60, 120, 240 and 300 degrees
            // The pick (1, 6) lies on the top between 60 and 120 degrees, so the ellipse left runs
            // from 120 round to 60; its angles are in radians, hence the conversion.
            Assert.True(c.Trim(full, new Vector2(1, 6)));
            Ellipse rest = Assert.Single(c.DXF.Ellipses);
            Assert.Equal(120, rest.StartAngle * 180 / Math.PI, 1);
            Assert.Equal(60, rest.EndAngle * 180 / Math.PI, 1);

            var half = (Ellipse)c.AddEllipse(P(50, 0), 20, 10, 0, 0, Math.PI);
            L(50, -10, 50, 10);
            // The half ellipse from 0 to 180 degrees is crossed at 90, and the pick (56, 3) lies
            // in the 0 to 90 part, which goes.
            Assert.True(c.Trim(half, new Vector2(56, 3)));
            Ellipse piece = Assert.Single(c.DXF.Ellipses, e => e != rest);
            Assert.Equal(90, piece.StartAngle * 180 / Math.PI, 1);
            Assert.Equal(180, piece.EndAngle * 180 / Math.PI, 1);
        }

        [Fact]
        public void Trim_by_picking_a_polyline_trims_the_picked_segment_and_keeps_the_others_as_pieces()
        {
            var pl = c.AddLightWeightPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(0, 0), new LwPolylineVertex(10, 0), new LwPolylineVertex(10, 10) }, false);
            L(5, -5, 5, 5);
            // The crossing at (5, 0) splits the first segment, and the pick at x = 7 drops its
            // right part. The polyline is expected to be replaced by the lines (0, 0)-(5, 0) and
            // (10, 0)-(10, 10).
            Assert.True(c.Trim(pl, new Vector2(7, 0.5)));
            Assert.Empty(c.DXF.LwPolylines);
            // Leaves out the boundary at x = 5 and orders the pieces by height.
            var pieces = c.DXF.Lines.Where(x => x.StartPoint.X != 5 || x.EndPoint.X != 5).OrderBy(x => x.StartPoint.Y + x.EndPoint.Y).ToList();
            Assert.Equal(2, pieces.Count);
            Seg(pieces[0], 0, 0, 5, 0);
            Seg(pieces[1], 10, 0, 10, 10);
        }

        [Fact]
        public void Trim_against_one_boundary_shortens_the_line_in_place_on_the_picked_side()
        {
            Line l = L(0, 0, 10, 0);
            Line b = L(4, -5, 4, 5);
            // The boundary comes first. The pick at x = 7 is past the crossing at x = 4, so that
            // side is cut and the same Line object keeps 0 to 4.
            Assert.True(c.Trim(b, l, new Vector2(7, 1)));
            Seg(l, 0, 0, 4, 0);
            Assert.False(c.Trim(b, L(0, 10, 10, 10), new Vector2(5, 10)));   // no crossing
        }

        [Fact]
        public void Trim_against_boundaries_cuts_a_line_between_two_crossings()
        {
            Line l = L(0, 0, 10, 0);
            var bs = new List<EntityObject> { L(3, -5, 3, 5), L(6, -5, 6, 5) };
            // The pick at x = 4 lies between the boundaries at 3 and 6, so the line is cut into
            // two pieces.
            Assert.True(c.Trim(bs, l, new Vector2(4, 1)));
            var pieces = c.DXF.Lines.Where(x => x.StartPoint.Y == 0 && x.EndPoint.Y == 0).OrderBy(x => x.StartPoint.X).ToList();
            Assert.Equal(2, pieces.Count);
            Seg(pieces[0], 0, 0, 3, 0);
            Seg(pieces[1], 6, 0, 10, 0);
        }

        [Fact]
        public void Trim_against_boundaries_turns_a_circle_into_the_arc_outside_the_picked_span()
        {
            var circle = (Circle)c.AddCircle(P(0, 0), 10);
            var bs = new List<EntityObject> { L(0, -20, 0, 20), L(-20, 0, 20, 0) };
            // The two lines cross the circle at 0, 90, 180 and 270 degrees. The pick at 45 takes
            // out 0 to 90 and leaves the arc from 90 to 360, and the modulo accepts an end of 0 or
            // 360.
            Assert.True(c.Trim(bs, circle, new Vector2(7, 7)));
            Assert.Empty(c.DXF.Circles);
            Arc a = Assert.Single(c.DXF.Arcs);
            Assert.Equal(10, a.Radius, 6);
            Assert.Equal(90, a.StartAngle, 3);
            Assert.Equal(0, a.EndAngle % 360, 3);

            // The line from (50, 0) up to (50, 20) meets this circle only at (50, 10).
            var whole = (Circle)c.AddCircle(P(50, 0), 10);
            Assert.False(c.Trim(new List<EntityObject> { L(50, 0, 50, 20) }, whole, new Vector2(38, 0)));   // one crossing bounds no span
            Assert.Same(whole, c.DXF.Circles.Single());
        }

        /// <summary>
        /// A 20-unit line from the origin at the given angle, long enough to cross the radius-10
        /// arcs.
        /// </summary>
        private Line Ray(double deg) => L(0, 0, 20 * Math.Cos(deg * Math.PI / 180), 20 * Math.Sin(deg * Math.PI / 180));
        private void Arcs(params double[] angles)
        {
            // Angles are taken two at a time as start and end and matched against the arcs in
            // order of start angle.
            var arcs = c.DXF.Arcs.OrderBy(a => a.StartAngle).ToList();
            Assert.Equal(angles.Length / 2, arcs.Count);
            for (int i = 0; i < arcs.Count; i++) { Assert.Equal(angles[2 * i], arcs[i].StartAngle, 3); Assert.Equal(angles[2 * i + 1], arcs[i].EndAngle, 3); }
        }

        [Fact]
        public void Trim_against_boundaries_cuts_an_arc_that_crosses_zero_degrees_between_the_crossings_round_the_arc()
        {
            var arc = (Arc)c.AddArc(P(0, 0), 10, 300, 60);
            // -0.7 radians is about 320 degrees, between the crossings at 310 and 330. That span
            // goes, leaving 300 to 310, and 330 round through 0 to 60.
            Assert.True(c.Trim(new List<EntityObject> { Ray(330), Ray(310), Ray(30) }, arc, new Vector2(12 * Math.Cos(-0.7), 12 * Math.Sin(-0.7))));
            Arcs(300, 310, 330, 60);
        }

        [Fact]
        public void Trim_against_boundaries_cuts_an_arc_across_180_degrees_between_the_crossings_round_the_arc()
        {
            var arc = (Arc)c.AddArc(P(0, 0), 10, 90, 270);
            // The pick (-12, 0) lies at 180 degrees, between the crossings at 135 and 225.
            Assert.True(c.Trim(new List<EntityObject> { Ray(135), Ray(225) }, arc, new Vector2(-12, 0)));
            Arcs(90, 135, 225, 270);
        }

        [Fact]
        public void Trim_against_boundaries_cuts_an_arc_at_its_single_crossing()
        {
            var arc = (Arc)c.AddArc(P(0, 0), 10, 0, 180);
            // The line meets the arc only at 90 degrees; with the pick at 45, the part from 0 to
            // 90 goes and 90 to 180 remains.
            Assert.True(c.Trim(new List<EntityObject> { L(0, 0, 0, 20) }, arc, new Vector2(8, 8)));
            Arc a = Assert.Single(c.DXF.Arcs);
            Assert.Equal(90, a.StartAngle, 3); Assert.Equal(180, a.EndAngle, 3);
        }

        [Fact]
        public void Trim_against_boundaries_splits_a_polyline_into_its_outer_pieces()
        {
            var pl = (LwPolyline)c.AddLightWeightPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(0, 0), new LwPolylineVertex(10, 0), new LwPolylineVertex(10, 10) }, false);
            var bs = new List<EntityObject> { L(5, -5, 5, 5), L(5, 5, 15, 5) };
            // The boundaries cross the polyline at (5, 0) and (10, 5), and the pick (10.5, 2) lies
            // between them. The piece up to (5, 0) and the piece from (10, 5) remain, each as a
            // light polyline.
            Assert.True(c.Trim(bs, pl, new Vector2(10.5, 2)));
            // Ordered by vertex count, then by first x, so the two two-vertex pieces come out in a
            // fixed order.
            var pieces = c.DXF.LwPolylines.OrderBy(p => p.Vertexes.Count).ThenBy(p => p.Vertexes[0].Position.X).ToList();
            Assert.Equal(2, pieces.Count);
            Assert.Equal(new[] { 0.0, 0, 5, 0 }, pieces[0].Vertexes.SelectMany(v => new[] { v.Position.X, v.Position.Y }));
            Assert.Equal(new[] { 10.0, 5, 10, 10 }, pieces[1].Vertexes.SelectMany(v => new[] { v.Position.X, v.Position.Y }));

            // a closed polyline picked before its first crossing loses the span round its seam
            var square = (LwPolyline)c.AddLightWeightPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(100, 0), new LwPolylineVertex(110, 0), new LwPolylineVertex(110, 10), new LwPolylineVertex(100, 10) }, true);
            // The line crosses the square at (105, 0) and (105, 10). The pick (102, 0.5) lies
            // between the first vertex and (105, 0), so the left half goes and the rest starts at
            // (105, 0).
            Assert.True(c.Trim(new List<EntityObject> { L(105, -5, 105, 15) }, square, new Vector2(102, 0.5)));
            // Filtering on x > 50 leaves out the pieces of the first polyline.
            LwPolyline rest = Assert.Single(c.DXF.LwPolylines, p => p.Vertexes[0].Position.X > 50);
            Assert.Equal(new[] { 105.0, 0, 110, 0, 110, 10, 105, 10 }, rest.Vertexes.SelectMany(v => new[] { v.Position.X, v.Position.Y }));
        }

        [Fact]
        public void Trim_Extend_and_Join_work_on_a_heavy_polyline_as_on_a_light_one()
        {
            var pl = c.AddPolyline(new List<PolylineVertex> { new PolylineVertex(0, 0, 0), new PolylineVertex(10, 0, 0), new PolylineVertex(10, 5, 0), new PolylineVertex(0, 5, 0) }, false);
            // The short boundary meets the last side at (5, 5), and the pick at x = 3 drops the
            // part towards (0, 5); the result is expected as a light polyline.
            Assert.True(c.Trim(new List<EntityObject> { L(5, 4, 5, 6) }, pl, new Vector2(3, 5.5)));
            LwPolyline piece = Assert.Single(c.DXF.LwPolylines);
            Assert.Equal(new[] { 0.0, 0, 10, 0, 10, 5, 5, 5 }, piece.Vertexes.SelectMany(v => new[] { v.Position.X, v.Position.Y }));

            var boundary = c.AddPolyline(new List<PolylineVertex> { new PolylineVertex(20, 0, 0), new PolylineVertex(30, 0, 0), new PolylineVertex(30, 5, 0), new PolylineVertex(20, 5, 0) }, false);
            Line l = L(23, 1, 23, 3);
            // The pick at y = 3.5 is nearer the end at y = 3, which reaches the top side y = 5 of
            // the heavy polyline.
            Assert.True(c.Extend(boundary, l, new Vector2(23, 3.5)));
            Seg(l, 23, 1, 23, 5);

            var open = (Polyline)c.AddPolyline(new List<PolylineVertex> { new PolylineVertex(0, 20, 0), new PolylineVertex(10, 20, 0) }, false);
            // The polyline end (10, 20) moves to the line end (11, 21) nearest the pick.
            Assert.True(c.Join(open, L(11, 21, 11, 30), new Vector2(11, 21.5)));
            Near(11, 21, open.Vertexes[1].Position);
        }

        [Fact]
        public void Extend_moves_the_nearer_end_of_a_line_to_the_boundary()
        {
            Line l = L(0, 0, 5, 0);
            Line b = L(10, -5, 10, 5);
            // The pick at x = 4 is nearer the end at x = 5, which moves to x = 10.
            Assert.True(c.Extend(b, l, new Vector2(4, 0)));
            Seg(l, 0, 0, 10, 0);
        }

        [Fact]
        public void Extend_reaches_a_short_boundary_only_with_Edge()
        {
            Line l = L(0, 0, 5, 0);
            Line b = L(10, 5, 10, 10);
            // The boundary spans y = 5 to 10, so y = 0 only meets its extension; the true flag
            // allows that.
            Assert.False(c.Extend(b, l, new Vector2(4, 0)));
            Seg(l, 0, 0, 5, 0);
            Assert.True(c.Extend(b, l, new Vector2(4, 0), true));
            Seg(l, 0, 0, 10, 0);
        }

        [Fact]
        public void Extend_to_a_parallel_line_reaches_its_nearest_end_only_when_collinear()
        {
            Line b = L(0, 0, 10, 0);
            Line l = L(15, 0, 20, 0);
            // Collinear: the end nearer the pick, (15, 0), moves to the boundary's nearer end (10,
            // 0), while the line at y = 3 never meets the boundary.
            Assert.True(c.Extend(b, l, new Vector2(16, 0)));
            Seg(l, 10, 0, 20, 0);
            Assert.False(c.Extend(b, L(15, 3, 20, 3), new Vector2(16, 3)));
        }

        [Fact]
        public void Extend_reaches_an_xline_and_a_ray_along_their_direction()
        {
            var xline = c.AddXLine(P(0, 0), P(1, 1));
            Line l = L(0, 20, 5, 20);
            // The xline through the origin along (1, 1) is y = x, which the line y = 20 meets at
            // (20, 20).
            Assert.True(c.Extend(xline, l, new Vector2(4, 20)));
            Seg(l, 0, 20, 20, 20);

            var ray = c.AddRay(P(50, 0), P(0, 1));
            l = L(60, 10, 70, 10);
            // The ray from (50, 0) up the y axis meets y = 10 at (50, 10), so the end at x = 60,
            // nearer the pick, moves there.
            Assert.True(c.Extend(ray, l, new Vector2(61, 10)));
            Seg(l, 50, 10, 70, 10);
        }

        [Fact]
        public void Extend_takes_a_line_to_a_circle_and_an_arc_to_a_line()
        {
            Line l = L(-10, 0, -5, 0);
            var circle = (Circle)c.AddCircle(P(0, 0), 2);
            // The nearer crossing with the radius-2 circle, (-2, 0), is used and not (2, 0).
            Assert.True(c.Extend(circle, l, new Vector2(-6, 0)));
            Seg(l, -10, 0, -2, 0);

            var arc = (Arc)c.AddArc(P(0, 20), 10, 0, 20);
            Assert.False(c.Extend(L(20, 25, 30, 25), arc, new Vector2(9, 23)));   // the boundary ends before the arc's circle
            Assert.Same(arc, c.DXF.Arcs.Single());
            // y = 25 meets the arc's circle at x = ±8.66, at 30 and 150 degrees. The pick, at
            // about 18 degrees, is nearer the end at 20, which moves on to 30.
            Assert.True(c.Extend(L(-20, 25, 20, 25), arc, new Vector2(9, 23)));
            Arc a = c.DXF.Arcs.Single();
            Assert.Equal(10, a.Radius, 6);
            Assert.Equal(0, a.StartAngle, 3);
            Assert.Equal(30, a.EndAngle, 3);

            var wrap = (Arc)c.AddArc(P(0, 0), 10, 200, 10);                // crosses 0 degrees
            // x = 5 meets the circle at 300 and 60 degrees. The pick is at about 301, 69 degrees
            // from the end at 10 and 101 from the start at 200, so the end moves past 10 to the
            // next crossing, 60; 300 already lies on the arc.
            Assert.True(c.Extend(L(5, -20, 5, 20), wrap, new Vector2(6, -10)));
            Arc w = c.DXF.Arcs.Single(x => x != a);
            Assert.Equal(200, w.StartAngle, 3);
            Assert.Equal(60, w.EndAngle, 3);
        }

        [Fact]
        public void Extend_takes_an_arc_to_an_arc_boundary_that_its_circle_crosses_once()
        {
            var boundary = c.AddArc(P(0, 0), 10, 180, 360);
            var arc = (Arc)c.AddArc(P(15, 0), 10, 240, 300);
            // The radius-10 circles about (0, 0) and (15, 0) meet at (7.5, ±6.61), and only the
            // lower point lies on the boundary's 180 to 360 half. Seen from (15, 0), that point is
            // at 180 + acos(0.75), about 221.4 degrees, so picking the start moves it back from
            // 240.
            Assert.True(c.Extend(boundary, arc, arc.StartPoint.ToVector2()));
            Arc a = c.DXF.Arcs.Single(x => x != boundary);
            Near(15, 0, a.Center);
            Assert.Equal(10, a.Radius, 6);
            Assert.Equal(180 + Math.Acos(0.75) * 180 / Math.PI, a.StartAngle, 3);   // the crossing (7.5, -6.61)
            Assert.Equal(300, a.EndAngle, 3);
        }

        [Fact]
        public void Fillet_joins_two_lines_with_a_tangent_arc_of_the_radius()
        {
            Line a = L(0, 0, 10, 0), b = L(0, 0, 0, 10);
            // Radius 2 in a right angle puts the tangent points 2 from the corner, at (2, 0) and
            // (0, 2), with the arc centre at (2, 2) and the arc running from 180 to 270.
            Assert.True(c.Fillet(a, b, 2));
            Seg(Lines().Single(x => x.StartPoint.Y == 0 && x.EndPoint.Y == 0), 2, 0, 10, 0);
            Seg(Lines().Single(x => x.StartPoint.X == 0 && x.EndPoint.X == 0), 0, 2, 0, 10);
            Arc arc = Assert.Single(c.DXF.Arcs);
            Near(2, 2, arc.Center);
            Assert.Equal(2, arc.Radius, 6);
            Assert.Equal(180, arc.StartAngle, 3);
            Assert.Equal(270, arc.EndAngle, 3);
        }

        [Fact]
        public void Fillet_refuses_null_parallel_lines_and_polylines_with_arcs_or_short_sides()
        {
            Assert.False(c.Fillet(null, null, 1));
            // Parallel lines have no corner, so the fillet gives false.
            Assert.False(c.Fillet(L(0, 0, 10, 0), L(0, 5, 10, 5), 1));
            // A bulge of 1 on the first vertex makes that side an arc.
            var bulged = c.AddLightWeightPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(0, 0, 1), new LwPolylineVertex(10, 0), new LwPolylineVertex(10, 10) }, false);
            Assert.False(c.Fillet(bulged, null, 1));
            var small = c.AddLightWeightPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(0, 0), new LwPolylineVertex(1, 0), new LwPolylineVertex(1, 10) }, false);
            // A right-angled corner needs 2 units of each side at radius 2, but the first side
            // here is 1 long.
            Assert.False(c.Fillet(small, null, 2));
        }

        [Fact]
        public void Fillet_rounds_every_corner_of_a_closed_polyline()
        {
            var sq = c.AddLightWeightPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(0, 0), new LwPolylineVertex(10, 0), new LwPolylineVertex(10, 10), new LwPolylineVertex(0, 10) }, true);
            Assert.True(c.Fillet(sq, null, 2));
            // A new polyline replaces the square. Each corner becomes two vertices joined by a
            // quarter arc with bulge tan(90 / 4 degrees) = tan(pi / 8), so there are 8 vertices, 4
            // with that bulge, one of them at (2, 0).
            LwPolyline p = Assert.Single(c.DXF.LwPolylines);
            Assert.NotSame(sq, p);
            Assert.Equal(8, p.Vertexes.Count);
            Assert.Equal(4, p.Vertexes.Count(v => Math.Abs(Math.Abs(v.Bulge) - Math.Tan(Math.PI / 8)) < 1e-6));
            Assert.Contains(p.Vertexes, v => Math.Abs(v.Position.X - 2) < 1e-6 && Math.Abs(v.Position.Y) < 1e-6);
        }

        [Fact]
        public void Fillet_rounds_a_line_to_arc_corner_with_an_arc_tangent_to_both()
        {
            Line l = L(10, 0, 20, 0);
            var arc = (Arc)c.AddArc(P(0, 0), 10, 0, 90);
            Assert.True(c.Fillet(l, arc, 2));
            // x = sqrt(140), about 11.83, solves x² + 2² = 12².
            double x = Math.Sqrt(12 * 12 - 2 * 2);
            Arc f = c.DXF.Arcs.Single(a => Math.Abs(a.Radius - 2) < 1e-9);
            Near(x, 2, f.Center);                                   // 2 above the line, 12 from the arc centre
            Seg(l, x, 0, 20, 0);                                    // the line now starts at the tangent point
            Arc rest = c.DXF.Arcs.Single(a => a != f);
            // The arc now starts where the line from (0, 0) to the fillet centre meets it:
            // atan2(2, x), about 9.6 degrees.
            Assert.Equal(Math.Atan2(2, x) * 180 / Math.PI, rest.StartAngle, 3);
            Assert.Equal(90, rest.EndAngle, 3);
        }

        [Fact]
        public void Edits_raise_BeforeDrawingChanged_once_and_leave_it_working_for_later_edits()
        {
            int before = 0;
            EventHandler h = (s, e) => before++;
            c.BeforeDrawingChanged += h;
            try
            {
                var sq = c.AddLightWeightPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(0, 0), new LwPolylineVertex(10, 0), new LwPolylineVertex(10, 10), new LwPolylineVertex(0, 10) }, true);
                Line a = L(0, 20, 5, 20), b = L(8, 22, 8, 30);
                // Adding the setup entities also raises the event, so the count is reset before
                // the edits.
                before = 0;
                Assert.True(c.Fillet(sq, null, 2));
                // Fillet replaces the square with a new polyline, yet the count rises by one only;
                // Join then adds one more.
                Assert.Equal(1, before);
                Assert.True(c.Join(a, b, new Vector2(6, 21)));
                Assert.Equal(2, before);
                before = 0;
                // A plain addition after the edits still raises it once, so the edits left the
                // handler working.
                L(0, 50, 1, 50);
                Assert.Equal(1, before);
            }
            finally { c.BeforeDrawingChanged -= h; }
        }

        [Fact]
        public void Chamfer_cuts_the_corner_at_the_two_distances()
        {
            Line a = L(0, 0, 10, 0), b = L(0, 0, 0, 10);
            // The cut runs 2 along a and 3 along b, from (2, 0) to (0, 3), and both lines are
            // shortened in place.
            Assert.True(c.Chamfer(a, b, 2, 3));
            Seg(a, 2, 0, 10, 0);
            Seg(b, 0, 3, 0, 10);
            Line ch = c.DXF.Lines.Single(x => x != a && x != b);
            Seg(ch, 2, 0, 0, 3);
            // Parallel lines and a null partner give false.
            Assert.False(c.Chamfer(L(0, 5, 10, 5), L(0, 8, 10, 8), 1, 1));
            Assert.False(c.Chamfer(a, null, 1, 1));
        }

        [Fact]
        public void Chamfer_extends_lines_that_stop_short_of_the_corner()
        {
            Line a = L(5, 0, 10, 0), b = L(0, 5, 0, 10);
            // The lines start 5 from the corner and are carried to the chamfer points just as if
            // they reached it.
            Assert.True(c.Chamfer(a, b, 2, 3));
            Seg(a, 2, 0, 10, 0);
            Seg(b, 0, 3, 0, 10);
            Seg(c.DXF.Lines.Single(x => x != a && x != b), 2, 0, 0, 3);
        }

        [Fact]
        public void Offset_moves_lines_circles_arcs_and_polylines_to_the_picked_side()
        {
            // The pick (5, -1) is below the line, so the copy sits at y = -2. The pick (1, 1)
            // inside the circle gives radius 8, and (20, 20) outside the arc gives 12 with the
            // same angles.
            var l = (Line)c.Offset(L(0, 0, 10, 0), 2, new Vector2(5, -1));
            Seg(l, 0, -2, 10, -2);
            var ci = (Circle)c.Offset(c.AddCircle(P(0, 0), 10), 2, new Vector2(1, 1));
            Assert.Equal(8, ci.Radius, 6);
            var ar = (Arc)c.Offset(c.AddArc(P(0, 0), 10, 0, 90), 2, new Vector2(20, 20));
            Assert.Equal(12, ar.Radius, 6); Assert.Equal(0, ar.StartAngle, 6); Assert.Equal(90, ar.EndAngle, 6);
            var sq = c.AddLightWeightPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(0, 0), new LwPolylineVertex(10, 0), new LwPolylineVertex(10, 10), new LwPolylineVertex(0, 10) }, true);
            var o = (LwPolyline)c.Offset(sq, 1, new Vector2(20, 5));
            Assert.True(o.IsClosed);
            Assert.Equal(4, o.Vertexes.Count);
            // Offset 1 outward puts every vertex of the copy 6 from (5, 5) in the larger of x and
            // y, that is on the square from -1 to 11.
            foreach (var v in o.Vertexes)
            { Assert.Equal(6, Math.Max(Math.Abs(v.Position.X - 5), Math.Abs(v.Position.Y - 5)), 6); }
            // A point gets no offset, so null comes back.
            Assert.Null(c.Offset(c.AddPoint(P(1, 1)), 1, new Vector2(0, 0)));
        }

        [Fact]
        public void Offset_of_an_open_polyline_moves_its_ends_square_and_meets_its_corners()
        {
            var pl = c.AddLightWeightPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(0, 0), new LwPolylineVertex(10, 0), new LwPolylineVertex(10, 10) }, false);
            // The pick (5, 1) is inside the corner, so the sides move to y = 1 and x = 9. The ends
            // move square to their sides, to (0, 1) and (9, 10), and the corner becomes the sides'
            // meeting point (9, 1).
            var o = (LwPolyline)c.Offset(pl, 1, new Vector2(5, 1));
            Assert.False(o.IsClosed);
            Assert.Equal(new[] { 0.0, 1, 9, 1, 9, 10 }, o.Vertexes.SelectMany(v => new[] { Math.Round(v.Position.X, 6), Math.Round(v.Position.Y, 6) }));
        }

        [Fact]
        public void Join_extends_two_lines_to_their_corner()
        {
            Line a = L(0, 0, 5, 0), b = L(8, 2, 8, 10);
            // a ends at x = 5 and b starts at y = 2; both reach their crossing (8, 0).
            Assert.True(c.Join(a, b, new Vector2(6, 1)));
            Seg(a, 0, 0, 8, 0);
            Seg(b, 8, 0, 8, 10);
            Assert.False(c.Join(a, null, new Vector2(0, 0)));
        }

        [Fact]
        public void Join_trims_or_extends_two_arcs_to_their_crossing_nearest_the_pick()
        {
            c.AddArc(P(0, 0), 10, 30, 90);
            c.AddArc(P(16, 0), 10, 150, 200);
            // The radius-10 circles about (0, 0) and (16, 0) meet at (8, ±6), and the pick (8, 5)
            // chooses (8, 6). That trims the first arc's start from 30 to about 36.9 and extends
            // the second's from 150 to about 143.1.
            Assert.True(c.Join(c.DXF.Arcs[0], c.DXF.Arcs[1], new Vector2(8, 5)));
            double a1 = Math.Atan2(6, 8) * 180 / Math.PI, a2 = Math.Atan2(6, -8) * 180 / Math.PI;
            Arcs(a1, 90, a2, 200);                                  // both now end at the crossing (8,6)
        }

        [Fact]
        public void Join_bridges_an_arc_and_a_line_or_snaps_them_together()
        {
            var arc = (Arc)c.AddArc(P(0, 0), 10, 0, 90);
            Line l = L(10, -5, 10, -20);
            // The arc ends at (10, 0) and the line at (10, -5). With no crossing between them, a
            // new line bridges the gap and l stays as it was.
            Assert.True(c.Join(arc, l, new Vector2(10, -2)));
            Seg(c.DXF.Lines.Single(x => x != l), 10, 0, 10, -5);
            // This line starts 1e-7 from the arc end (0, 10). It is snapped there and no bridge is
            // added, hence three lines in all.
            Line touching = L(0, 10.0000001, -10, 10);
            Assert.True(c.Join(touching, arc, new Vector2(0, 10)));
            Near(0, 10, touching.StartPoint);
            Assert.Equal(3, c.DXF.Lines.Count);
        }

        [Fact]
        public void Join_moves_the_nearer_polyline_end_to_the_picked_end_of_the_other_entity()
        {
            var pl = (LwPolyline)c.AddLightWeightPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(0, 0), new LwPolylineVertex(10, 0) }, false);
            Line l = L(11, 1, 11, 10);
            // The polyline end (10, 0) is the nearer one, so it moves to (11, 1), the line end
            // nearest the pick.
            Assert.True(c.Join(pl, l, new Vector2(11, 1.5)));
            Assert.Equal(new[] { 0.0, 0, 11, 1 }, pl.Vertexes.SelectMany(v => new[] { v.Position.X, v.Position.Y }));
            pl.IsClosed = true;
            // A closed polyline has no free end, so Join gives false.
            Assert.False(c.Join(pl, l, new Vector2(11, 1.5)));

            // a circle has no end to reach: an open polyline or spline is left as it is
            var ci = c.AddCircle(P(20, 20), 2);
            var lw = (LwPolyline)c.AddLightWeightPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(5, 5), new LwPolylineVertex(10, 5) }, false);
            Assert.False(c.Join(lw, ci, new Vector2(20, 22)));
            Assert.Equal(new[] { 5.0, 5, 10, 5 }, lw.Vertexes.SelectMany(v => new[] { v.Position.X, v.Position.Y }));
            var heavy = (Polyline)c.AddPolyline(new List<PolylineVertex> { new PolylineVertex(5, 5, 0), new PolylineVertex(10, 5, 0) }, false);
            Assert.False(c.Join(heavy, ci, new Vector2(20, 22)));
            Near(5, 5, heavy.Vertexes[0].Position);
            var sp = (Spline)c.AddSpline(new List<SplineVertex> { new SplineVertex(5, 5, 0), new SplineVertex(6, 8, 0), new SplineVertex(8, 8, 0), new SplineVertex(10, 5, 0) }, false);
            Assert.False(c.Join(sp, ci, new Vector2(20, 22)));
            Near(5, 5, sp.ControlPoints[0].Position);
        }

        [Fact]
        public void Contour_follows_the_closed_chain_from_the_entity()
        {
            var sq = new List<EntityObject> { L(0, 0, 10, 0), L(10, 0, 10, 10), L(10, 10, 0, 10), L(0, 10, 0, 0) };
            var all = sq.Concat(new[] { (EntityObject)L(20, 0, 30, 0) }).ToList();
            // Starting from the third side, the chain of four touching lines is found and the
            // separate line is left out; an entity with no closed chain in the list gives an empty
            // result.
            var contour = c.Contour(all, sq[2]);
            Assert.Equal(4, contour.Count);
            Assert.True(sq.All(contour.Contains));
            Assert.Empty(c.Contour(sq, all[4]));
        }
    }
}
