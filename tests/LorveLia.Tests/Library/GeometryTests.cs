/*
 * Checks entity geometry: lengths, areas, exploding entities into lines, arcs and faces,
 * transforming ellipses, and the MathHelper routines for coincidence, ellipse fitting and extents.
 * The helpers compare points by Euclidean distance within a tolerance, and compare lines with
 * their ends in either order, because exploding may emit a segment reversed. Tests that call
 * MathHelper first reset the shared host's drawing with Host.Shared.NewDrawing, so entities from
 * earlier tests do not affect the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorveLia.Entities;
using LorveLia.Objects;
using Xunit;

namespace LorveLia.Tests.Library
{
    public class GeometryTests
    {
        /// <summary>
        /// Default distance tolerance for Near; it also matches the fixed 1e-9 that Joins uses for
        /// line ends.
        /// </summary>
        private const double Tol = 1e-9;

        private static Vector3 V(double x, double y, double z) => new Vector3(x, y, z);


        /// <summary>
        /// Passes when the distance between expected and actual is at most tol, so tol = 0 would
        /// demand exact equality.
        /// </summary>
        private static void Near(Vector3 e, Vector3 a, double tol = Tol) => Assert.True(Vector3.Distance(e, a) <= tol, $"expected {e}, got {a}");

        /// <summary>
        /// True when the line's ends match a and b in either order, each within 1e-9.
        /// </summary>
        private static bool Joins(Line l, Vector3 a, Vector3 b) =>
            (Vector3.Distance(a, l.StartPoint) < 1e-9 && Vector3.Distance(b, l.EndPoint) < 1e-9) || (Vector3.Distance(b, l.StartPoint) < 1e-9 && Vector3.Distance(a, l.EndPoint) < 1e-9);

        /// <summary>
        /// Assert.IsType throws first if e is not a Line, so a wrong entity type fails before the
        /// end points are checked.
        /// </summary>
        private static void SameLine(Vector3 a, Vector3 b, EntityObject e) => Assert.True(Joins(Assert.IsType<Line>(e), a, b), $"not a line {a} - {b}");

        [Fact]
        public void Arc_LengthCrossesZeroDegrees_AndCurveAreas()
        {
            // The arc runs from 350 through 0 to 10 degrees, a 20 degree sweep: length 2 × 20π/180
            // ≈ 0.698, and the mid angle 0 puts the midpoint at (1+2, 1) = (3, 1).
            Arc arc = new Arc(new Vector2(1, 1), 2.0, 350.0, 10.0);
            Assert.Equal(2.0 * 20.0 * Math.PI / 180.0, arc.Lenght, 12);
            Near(V(3, 1, 0), arc.MidPoint);

            Assert.Equal(Math.PI * 6.25, new Circle(Vector2.Zero, 2.5).Area, 12);
            // The area π·6 = π·3·2 shows that 6 and 4 are full axis lengths, with semi-axes 3 and
            // 2; the expected length is the perimeter of that ellipse, checked to 6 decimals.
            Ellipse e = new Ellipse(Vector2.Zero, 6.0, 4.0);
            Assert.Equal(Math.PI * 6.0, e.Area, 12);
            Assert.Equal(15.86543958929, e.Lenght, 6);
            // an elliptical arc: the region between the arc and its chord
            e.StartAngle = 0.0;
            e.EndAngle = Math.PI / 2;
            // A quarter arc with semi-axes 3 and 2: the sector area 3·2/2·π/2 less the triangle
            // 3·2/2 gives 3(π/2 − 1) ≈ 1.712.
            Assert.Equal(3.0 * 2.0 / 2.0 * (Math.PI / 2 - 1.0), e.Area, 12);
        }

        [Fact]
        public void LwPolyline_BulgesGiveArcLengthAreaAndExplodeIntoArcs()
        {
            // square 10x10 whose right side bulges outward as a half circle (bulge 1)
            LwPolyline pl = new LwPolyline(new[]
            {
                new LwPolylineVertex(0, 0), new LwPolylineVertex(10, 0, 1.0), new LwPolylineVertex(10, 10), new LwPolylineVertex(0, 10)
            }, true);
            // Bulge 1 on the 10-long chord from (10,0) to (10,10) is a half circle of radius 5:
            // three straight sides give 30, plus 5π for the arc.
            Assert.Equal(30.0 + 5.0 * Math.PI, pl.Lenght, 9);
            // The half disc adds π·25/2 = 12.5π to the square's 100.
            Assert.Equal(100.0 + 12.5 * Math.PI, pl.Area, 9);

            // The closed polyline explodes into one part per vertex, with the fourth closing the
            // loop; the bulged second vertex yields the arc.
            List<EntityObject> parts = pl.Explode();
            Assert.Equal(4, parts.Count);
            SameLine(V(0, 0, 0), V(10, 0, 0), parts[0]);
            Arc arc = Assert.IsType<Arc>(parts[1]);
            Near(V(10, 5, 0), arc.Center);
            Assert.Equal(5.0, arc.Radius, 9);
            // The arc is kept counter-clockwise: it starts at (10,0), which is 270 degrees from
            // the centre (10,5), and ends at (10,10) at 90 degrees, so it passes 0 degrees at x =
            // 15, outside the square.
            Assert.Equal(270.0, arc.StartAngle, 9);
            Assert.Equal(90.0, arc.EndAngle, 9);
            SameLine(V(0, 10, 0), V(0, 0, 0), parts[3]);

            // a negative bulge turns the arc inward: the half circle is cut out of the square
            pl.Vertexes[1].Bulge = -1.0;
            // The half disc area 12.5π is now subtracted, since the arc lies inside the square.
            Assert.Equal(100.0 - 12.5 * Math.PI, pl.Area, 9);
            arc = Assert.IsType<Arc>(pl.Explode()[1]);
            Near(V(10, 5, 0), arc.Center);
            // The arc stays counter-clockwise, so its start and end swap to 90 and 270 and it
            // passes 180 degrees at x = 5, inside the square.
            Assert.Equal(90.0, arc.StartAngle, 9);
            Assert.Equal(270.0, arc.EndAngle, 9);
        }

        [Fact]
        public void Spline_RationalQuadraticIsAQuarterCircle()
        {
            // A middle weight of cos 45° on a clamped degree-2 curve with knots 0,0,0,1,1,1 traces
            // an exact circular quarter from (1,0) to (0,1).
            double w = Math.Sqrt(0.5);
            Spline s = new Spline(new[]
            {
                new SplineVertex(V(1, 0, 0), 1.0), new SplineVertex(V(1, 1, 0), w), new SplineVertex(V(0, 1, 0), 1.0)
            }, new double[] { 0, 0, 0, 1, 1, 1 }, 2);
            // With 33 samples, index 16 is parameter 16/32 = 0.5, which the symmetric weights
            // place at 45 degrees, (w, w).
            List<Vector3> pts = s.PolygonalVertexes(33);
            foreach (Vector3 p in pts)
                Assert.Equal(1.0, p.Modulus(), 12);
            Near(V(1, 0, 0), pts[0], 1e-12);
            Near(V(w, w, 0), pts[16], 1e-12);
            Near(V(0, 1, 0), pts[32], 1e-12);
            // points come in order along the arc
            for (int i = 1; i < pts.Count; i++)
                Assert.True(Vector2.Angle(pts[i].ToVector2()) > Vector2.Angle(pts[i - 1].ToVector2()));
        }

        [Fact]
        public void Ellipse_TransformByMapsEveryPointOfTheArc()
        {
            // The first matrix turns and stretches unequally; the second mirrors x (determinant
            // −1) and then turns, so both the plain and the mirrored cases are covered.
            foreach (Matrix m in new[] { Matrix.RotationZ(0.5) * Matrix.Scale(V(2, 0.5, 1)), Matrix.Scale(V(-1, 1, 1)) * Matrix.RotationZ(0.3) })
            {
                Ellipse e = new Ellipse(new Vector2(1, 2), 4.0, 2.0) { Rotation = 30.0, StartAngle = 0.3, EndAngle = 2.0 };
                Vector3 t = V(5, -1, 0);
                // PolygonalVertexes gives points relative to the centre, so each point is moved
                // back by the centre, mapped by m and shifted by t to give where it must land.
                List<Vector3> before = e.PolygonalVertexes(7).Select(p => m * (p.ToVector3() + e.Center) + t).ToList();
                e.TransformBy(m, t);
                Near(Vector3.UnitZ, e.Normal);
                List<Vector2> after = e.PolygonalVertexes(7);
                // a mirroring map reverses the direction of the arc
                bool mirrored = m.Determinant() < 0;
                for (int i = 0; i < 7; i++)
                    Near(before[mirrored ? 6 - i : i], after[i].ToVector3() + e.Center, 1e-9);
                // The transformed axes are reordered so that the major axis is never shorter than
                // the minor one.
                Assert.True(e.MajorAxis >= e.MinorAxis);
            }
            // a full ellipse stays full and keeps its area times the determinant
            Ellipse full = new Ellipse(Vector2.Zero, 4.0, 2.0);
            // Scaling y by 3 turns the 4 × 2 ellipse into 4 along x and 6 along y, so the longer
            // axis lies along y: major 6, minor 4, rotation 90, and area π·3·2 = 3·(π·2·1).
            full.TransformBy(Matrix.Scale(V(1, 3, 1)), Vector3.Zero);
            Assert.True(full.IsFullEllipse);
            Assert.Equal(6.0, full.MajorAxis, 9);
            Assert.Equal(4.0, full.MinorAxis, 9);
            Assert.Equal(90.0, full.Rotation, 9);
        }

        [Fact]
        public void Polyline_ExplodeGivesWorldLinesAndOcsArcs()
        {
            // 2D polyline on the plane facing -Z at elevation 2: OCS x maps to world -x and z to -z
            Polyline p2 = new Polyline(new[] { new PolylineVertex(0, 0, 0), new PolylineVertex(4, 0, 0) { Bulge = 1.0 }, new PolylineVertex(4, 4, 0) })
            {
                // Vertices are in the plane's own coordinates: with normal −Z that plane sits at
                // world z = −2, and OCS x maps to world −x.
                Elevation = 2.0,
                Normal = V(0, 0, -1)
            };
            // The straight run gives 4 and the half circle on the 4-long chord (4,0)–(4,4) gives
            // π·2.
            Assert.Equal(4.0 + 2.0 * Math.PI, p2.Lenght, 9);
            List<EntityObject> parts = p2.Explode();
            Assert.Equal(2, parts.Count);
            // Lines come out in world coordinates: OCS (4, 0) at elevation 2 becomes world (−4, 0,
            // −2).
            SameLine(V(0, 0, -2), V(-4, 0, -2), parts[0]);
            Arc arc = Assert.IsType<Arc>(parts[1]);
            // The arc keeps OCS values instead: the chord midpoint (4, 2) with elevation 2 as z,
            // together with normal −Z.
            Near(V(4, 2, 2), arc.Center);
            Near(V(0, 0, -1), arc.Normal);
            Assert.Equal(2.0, arc.Radius, 9);
            Assert.Equal(270.0, arc.StartAngle, 9);
            Assert.Equal(90.0, arc.EndAngle, 9);

            // closed 3D polyline: straight segments between world points, the last one closing the loop
            Polyline p3 = new Polyline(new[] { new PolylineVertex(0, 0, 0), new PolylineVertex(1, 2, 3), new PolylineVertex(1, 2, 5) }, true)
            { Flags = PolylineTypeFlags.Polyline3D | PolylineTypeFlags.ClosedPolylineOrClosedPolygonMeshInM };
            // The segments are |(1,2,3)| = √14, then 2 along z, then the closing |(1,2,5)| = √30.
            Assert.Equal(Math.Sqrt(14) + 2.0 + Math.Sqrt(30), p3.Lenght, 9);
            parts = p3.Explode();
            Assert.Equal(3, parts.Count);
            // The closing segment comes last, after the two between consecutive vertices.
            SameLine(V(1, 2, 5), Vector3.Zero, parts[2]);
        }

        [Fact]
        public void MLine_ExplodeOffsetsTheElementsOfItsStyleAndAddsCaps()
        {
            // Element offsets 1, 0 and −2 are multiplied by the MLine scale of 2, giving 2, 0 and
            // −4 from the path.
            MLineStyle style = new MLineStyle("Three", new[] { new MLineStyleElement(1.0), new MLineStyleElement(0.0), new MLineStyleElement(-2.0) })
            {
                Flags = MLineStyleFlags.StartSquareCap | MLineStyleFlags.EndSquareCap
            };
            // The path turns left at (10,0), so positive offsets lie on the inner side of the
            // corner: element +1 mitres at (8,2) and element −2 at (14,−4).
            MLine ml = new MLine(new[] { new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 10) }, style, 2.0, false);
            List<EntityObject> lines = ml.Explode();
            // Three elements times two segments give six lines, plus one square cap at each end.
            Assert.Equal(8, lines.Count);
            Assert.All(lines, l => Assert.IsType<Line>(l));
            var expected = new[]
            {
                // element +1 (x2): 2 to the left of the path, mitred at the corner
                (V(0, 2, 0), V(8, 2, 0)), (V(8, 2, 0), V(8, 10, 0)),
                (V(0, 0, 0), V(10, 0, 0)), (V(10, 0, 0), V(10, 10, 0)),
                // element -2 (x2): 4 to the right
                (V(0, -4, 0), V(14, -4, 0)), (V(14, -4, 0), V(14, 10, 0)),
                // caps join the outermost elements at both ends
                (V(0, 2, 0), V(0, -4, 0)), (V(8, 10, 0), V(14, 10, 0))
            };
            foreach (var (a, b) in expected)
                Assert.True(lines.Cast<Line>().Any(l => Joins(l, a, b)), $"no line {a} - {b}");
            // The length is that of the path, 10 + 10, not a sum over the elements.
            Assert.Equal(20.0, ml.Lenght, 9);
        }

        [Fact]
        public void Mesh_ExplodeGivesFacesAndHidesInnerEdges()
        {
            List<Vector3> v = new List<Vector3>
            {
                V(0, 0, 0), V(2, 0, 0), V(3, 1, 0), V(1, 3, 0), V(-1, 1, 0), V(0, 0, 5)
            };
            // Indexes are zero-based; the first face is a pentagon and the second a triangle.
            Mesh mesh = new Mesh(v, new[] { new[] { 0, 1, 2, 3, 4 }, new[] { 0, 1, 5 } });
            List<Face3D> faces = mesh.Explode().Cast<Face3D>().ToList();
            // The pentagon fans into three triangles, (0,1,2), (0,2,3) and (0,3,4), and the
            // triangle stays as one face, giving four.
            Assert.Equal(4, faces.Count);
            // the pentagon as a fan of three triangles around vertex 0; the diagonals are invisible
            Near(v[0], faces[0].FirstVertex); Near(v[1], faces[0].SecondVertex); Near(v[2], faces[0].ThirdVertex);
            Near(v[3], faces[1].ThirdVertex); Near(v[4], faces[2].ThirdVertex);
            // A set flag marks a hidden edge: in (0,1,2) the third edge 2–0 is a diagonal, and the
            // fourth edge, from the repeated third vertex back to the first, repeats it.
            Assert.Equal(Face3DEdgeFlags.Third | Face3DEdgeFlags.Fourth, faces[0].EdgeFlags);
            // In (0,2,3) both 0–2 and 3–0 are diagonals, so first, third and fourth are hidden.
            Assert.Equal(Face3DEdgeFlags.First | Face3DEdgeFlags.Third | Face3DEdgeFlags.Fourth, faces[1].EdgeFlags);
            // In (0,3,4) only 0–3 is a diagonal, while 4–0 is a pentagon side, so its third and
            // fourth edges stay visible.
            Assert.Equal(Face3DEdgeFlags.First, faces[2].EdgeFlags);
            // a triangle repeats its third vertex
            Near(v[5], faces[3].ThirdVertex);
            Near(v[5], faces[3].FourthVertex);
            Assert.Equal(Face3DEdgeFlags.None, faces[3].EdgeFlags);
        }

        [Fact]
        public void CoincidentEntities_keeps_shapes_that_share_only_their_points()
        {
            Host.Shared.NewDrawing();
            Func<EntityObject, EntityObject, List<EntityObject>> coincident = (a, b) =>
            {
                // Each pair is added to the shared drawing before the check runs.
                Host.Shared.Control.DXF.AddEntity(a); Host.Shared.Control.DXF.AddEntity(b);
                return MathHelper.CoincidentEntities(new List<EntityObject> { a, b });
            };
            Func<double, bool, LwPolyline> bulged = (b, closed) => new LwPolyline(new[] { new LwPolylineVertex(0, 0, b), new LwPolylineVertex(10, 0) }, closed);
            // an arc below the chord (-1,0)-(1,0) and a polyline segment bulging above it
            Assert.Empty(coincident(new Arc(new Vector2(0, 1), Math.Sqrt(2), 225, 315), new LwPolyline(new[] { new LwPolylineVertex(-1, 0, -0.41421356), new LwPolylineVertex(1, 0) })));
            // Bulges of +0.5 and −0.5 on the same chord give mirrored arcs that share only their
            // end points.
            Assert.Empty(coincident(bulged(0.5, false), bulged(-0.5, false)));
            Func<bool, LwPolyline> square = closed => new LwPolyline(new[] { new LwPolylineVertex(0, 0), new LwPolylineVertex(10, 0), new LwPolylineVertex(10, 10), new LwPolylineVertex(0, 10) }, closed);
            // The open and closed squares share all four vertices and differ only in the closing
            // side.
            Assert.Empty(coincident(square(false), square(true)));
            // hatches with a rectangle each, in different places
            Func<double, Hatch> hatch = x => new Hatch(HatchPattern.Solid, new[] { new HatchBoundaryPath(new[] { new LwPolyline(new[] { new LwPolylineVertex(x, 0), new LwPolylineVertex(x + 10, 0), new LwPolylineVertex(x + 10, 5), new LwPolylineVertex(x, 5) }, true) }) }, true);
            Assert.Empty(coincident(hatch(0), hatch(50)));
            // Two identical hatches give exactly one entry.
            Assert.Single(coincident(hatch(0), hatch(0)));
        }

        [Fact]
        public void AcadTable_ExplodeKeepsTextAndTurnsAndScalesEllipseAxes()
        {
            var block = new Blocks.Block("T1", new EntityObject[] { new Text("Hi", V(1, 1, 0), 2), new MText("Note", V(2, 2, 0), 2),
                new Ellipse(V(0, 0, 0), 4, 2), new Ellipse(V(0, 0, 0), 4, 1) { Rotation = 30 }, new Arc(V(0, 0, 0), 2, 0, 90) });
            // an unequal scale builds new texts; Y scaled past the major axis makes the minor axis the major one
            List<EntityObject> parts = new AcadTable(block, V(10, 0, 0)) { Scale = V(1, 3, 1) }.Explode();
            Assert.Equal("Hi", parts.OfType<Text>().Single().Value);
            Assert.Equal("Note", parts.OfType<MText>().Single().Value);
            // The 4 × 2 ellipse with y scaled by 3 becomes 4 along x and 6 along y, so major 6,
            // minor 4 and rotation 90.
            Ellipse swapped = parts.OfType<Ellipse>().First();
            Assert.Equal(6, swapped.MajorAxis, 9); Assert.Equal(4, swapped.MinorAxis, 9); Assert.Equal(90, swapped.Rotation, 9);
            // so does an arc, whose ends stay where the scale takes them
            List<Vector2> ends = parts.OfType<Ellipse>().Last().PolygonalVertexes(2);
            // The start (2,0) is unchanged and the end (0,2) becomes (0,6) under the y scale of 3.
            Assert.Equal(2, ends[0].X, 9); Assert.Equal(0, ends[0].Y, 9); Assert.Equal(0, ends[1].X, 9); Assert.Equal(6, ends[1].Y, 9);
            // a turned table turns each ellipse on from its own rotation
            List<EntityObject> turnedParts = new AcadTable(block, V(0, 0, 0)) { Scale = V(2, 2, 2), Rotation = 45 }.Explode();
            Ellipse turned = turnedParts.OfType<Ellipse>().Last();
            // Uniform scale 2 doubles the 4 × 1 axes to 8 × 2, and the table's 45 degrees add to
            // the ellipse's own 30, giving 75.
            Assert.Equal(8, turned.MajorAxis, 9); Assert.Equal(2, turned.MinorAxis, 9); Assert.Equal(75, turned.Rotation, 9);
            // and its texts turn with it
            Assert.Equal(45, turnedParts.OfType<Text>().Single().Rotation, 9);
            Assert.Equal(45, turnedParts.OfType<MText>().Single().Rotation, 9);
        }

        [Fact]
        public void AcadTable_ExplodeMovesHatchEdgesAndEveryDimensionWithTheTable_AndCloneKeepsItsLayout()
        {
            var path = new HatchBoundaryPath(new EntityObject[] { new Line(V(0, 0, 0), V(2, 0, 0)), new Arc(new Vector2(1, 0), 1, 0, 180) });
            var hatch = new Hatch(HatchPattern.Line, new[] { path }, false);
            hatch.Pattern.Angle = 30;
            var block = new Blocks.Block("T2", new EntityObject[] { hatch, new AlignedDimension(new Vector2(0, 0), new Vector2(3, 0), 1),
                new RadialDimension(new Vector2(0, 0), new Vector2(2, 0), 1), new DiametricDimension(new Vector2(0, 0), new Vector2(2, 0), 1),
                new OrdinateDimension(new Vector2(0, 0), new Vector2(3, 0), new Vector2(3, 2), OrdinateDimensionAxis.X) }) { Origin = V(1, 0, 0) };
            // With origin (1,0,0), position (10,0,0) and a 90 degree turn, block points land at
            // the turned point plus (9,0).
            var table = new AcadTable(block, V(10, 0, 0)) { Rotation = 90, RowCount = 3, ColumnCount = 2, MaxExtension = V(4, 5, 0) };
            List<EntityObject> parts = table.Explode();

            // a block point p lands at p turned by 90 degrees, plus the position less the origin, (9, 0)
            Hatch h = parts.OfType<Hatch>().Single();
            // The pattern angle turns with the table: 30 + 90.
            Assert.Equal(120, h.Pattern.Angle, 9);
            var edge = (HatchBoundaryPath.Line)h.BoundaryPaths[0].Edges.Single(e => e.Type == HatchBoundaryPath.EdgeType.Line);
            // The edge (0,0)–(2,0) turns to (0,0)–(0,2) and moves to (9,0)–(9,2).
            Assert.Equal(9, edge.Start.X, 9); Assert.Equal(0, edge.Start.Y, 9); Assert.Equal(9, edge.End.X, 9); Assert.Equal(2, edge.End.Y, 9);
            var arc = (Arc)h.BoundaryPaths[0].Edges.Single(e => e.Type == HatchBoundaryPath.EdgeType.Arc).ConvertTo();
            Near(V(9, 1, 0), arc.Center);
            // The arc centre (1,0) turns to (0,1) and moves to (9,1); its angles 0–180 shift by 90
            // to 90–270.
            Assert.Equal(90, arc.StartAngle, 9); Assert.Equal(270, arc.EndAngle, 9);

            // dimensions are moved by the position less the origin
            var aligned = parts.OfType<AlignedDimension>().Single();
            // The 90 degree turn is not applied here: (3,0) lands at (12,0) rather than at a
            // turned point.
            Assert.Equal(new Vector2(9, 0), aligned.FirstReferencePoint); Assert.Equal(new Vector2(12, 0), aligned.SecondReferencePoint);
            var radial = parts.OfType<RadialDimension>().Single();
            // The radius, measured from the centre to (2,0), stays 2 after the move.
            Assert.Equal(new Vector2(9, 0), radial.CenterPoint); Assert.Equal(2, radial.Measurement, 9);
            var diametric = parts.OfType<DiametricDimension>().Single();
            Assert.Equal(new Vector2(9, 0), diametric.CenterPoint); Assert.Equal(new Vector2(11, 0), diametric.ReferencePoint);
            var ordinate = parts.OfType<OrdinateDimension>().Single();
            Assert.Equal(new Vector2(9, 0), ordinate.Origin); Assert.Equal(new Vector2(12, 0), ordinate.FeaturePoint); Assert.Equal(new Vector2(12, 2), ordinate.LeaderEndPoint);

            var copy = (AcadTable)table.Clone();
            // The clone must carry the row and column counts and the extension as well as the
            // geometry.
            Assert.Equal(3, copy.RowCount); Assert.Equal(2, copy.ColumnCount); Assert.Equal(V(4, 5, 0), copy.MaxExtension);
        }

        [Fact]
        public void EllipsePolyline2Ellipse_finds_the_rotated_ellipse_through_the_vertices()
        {
            Host.Shared.NewDrawing();
            double r = 30 * Math.PI / 180;
            // 24 points, 15 degrees apart, on an ellipse centred at (3,4) with semi-axes 10 and 5,
            // turned 30 degrees.
            List<Vector2> pts = Enumerable.Range(0, 24).Select(i => i * Math.PI / 12)
                .Select(t => new Vector2(3 + 10 * Math.Cos(t) * Math.Cos(r) - 5 * Math.Sin(t) * Math.Sin(r), 4 + 10 * Math.Cos(t) * Math.Sin(r) + 5 * Math.Sin(t) * Math.Cos(r))).ToList();
            // The same points are fitted both as a closed Polyline and as a closed LwPolyline.
            foreach (EntityObject pl in new EntityObject[] { new Polyline(pts.Select(p => new PolylineVertex(p)), true), new LwPolyline(pts.Select(p => new LwPolylineVertex(p)), true) })
            {
                Ellipse e = MathHelper.EllipsePolyline2Ellipse(pl);
                Assert.NotNull(e);
                Near(V(3, 4, 0), e.Center, 1e-4);
                // Axes are full lengths, twice the semi-axes 10 and 5.
                Assert.Equal(20, e.MajorAxis, 4);
                Assert.Equal(10, e.MinorAxis, 4);
                // A turn of 30 or 210 describes the same ellipse, so the rotation is compared
                // modulo 180.
                Assert.Equal(30, e.Rotation % 180, 4);
            }
        }

        [Fact]
        public void EntitiesExtensions_maps_each_polyline_with_its_own_normal()
        {
            Host.Shared.NewDrawing();
            // the first polyline faces -Z: OCS x maps to world -x, so its half circle reaches x = -25
            LwPolyline down = new LwPolyline(new[] { new LwPolylineVertex(10, 0), new LwPolylineVertex(20, 0, 1.0), new LwPolylineVertex(20, 10), new LwPolylineVertex(10, 10) }, true) { Normal = V(0, 0, -1) };
            LwPolyline up = new LwPolyline(new[] { new LwPolylineVertex(100, 100), new LwPolylineVertex(110, 100), new LwPolylineVertex(110, 110), new LwPolylineVertex(100, 110) }, true);
            MathHelper.EntitiesExtensions(new List<EntityObject> { down, up }, out Vector3 min, out Vector3 max);
            // Compared to one decimal place only.
            Assert.Equal(-25, min.X, 1);
            Assert.Equal(0, min.Y, 3);
            // The largest x comes from the second, +Z polyline, whose corners reach 110.
            Assert.Equal(110, max.X, 3);
        }

        [Fact]
        public void PolyfaceMesh_ExplodeUsesOneBasedIndexesAndNegativeOnesHideEdges()
        {
            Vector3[] v = { V(0, 0, 0), V(1, 0, 0), V(1, 1, 0), V(0, 1, 0), V(0, 0, 1) };
            // Indexes are one-based; a negative index marks the edge that starts at that vertex as
            // hidden, and a face with two indexes becomes a line.
            PolyfaceMesh pm = new PolyfaceMesh(v, new[] { new short[] { 1, 2, -3, 4 }, new short[] { 1, -2, 5 }, new short[] { 3, 5 } });
            List<EntityObject> parts = pm.Explode();
            Assert.Equal(3, parts.Count);
            Face3D quad = Assert.IsType<Face3D>(parts[0]);
            Near(v[0], quad.FirstVertex); Near(v[1], quad.SecondVertex); Near(v[2], quad.ThirdVertex); Near(v[3], quad.FourthVertex);
            // The −3 is in third place, so only the third edge, v[2]–v[3], is hidden.
            Assert.Equal(Face3DEdgeFlags.Third, quad.EdgeFlags);
            Face3D tri = Assert.IsType<Face3D>(parts[1]);
            Near(v[4], tri.ThirdVertex);
            // The triangle repeats v[4] as its fourth vertex, and −2 in second place hides its
            // second edge.
            Near(v[4], tri.FourthVertex);
            Assert.Equal(Face3DEdgeFlags.Second, tri.EdgeFlags);
            // The two-index face {3, 5} becomes a line from v[2] to v[4].
            SameLine(v[2], v[4], parts[2]);
        }
    }
}
