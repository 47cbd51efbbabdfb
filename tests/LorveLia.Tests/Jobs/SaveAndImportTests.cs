/*
 * Checks how the shared control writes its drawing as DXF and SVG and reads NC1, GEO, OBJ and
 * hatch pattern files. Drawing starts a new drawing with a known set of entities, so written files
 * can be read back and compared, and Write puts given lines into a temporary file with a given
 * extension to feed the readers. After a DXF, NC1 or GEO read, c.DXF holds only the read content,
 * while ReadOBJ adds to the drawing in use. Event handlers hooked by a test are unhooked in a
 * finally block, so later tests on the shared control do not see them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LorveLia.Entities;
using LorveLia.Header;
using LorveLia.Units;
using Xunit;

namespace LorveLia.Tests.Jobs
{
    public class SaveAndImportTests
    {
        /// <summary>A new drawing with a red line, a green circle and an insert of a two-entity block.</summary>
        private static LorveLiaControl Drawing()
        {
            Host.Shared.NewDrawing();
            LorveLiaControl c = Host.Shared.Control;
            c.AddLine(new Vector3(0, 0, 0), new Vector3(100, 0, 0), 1);
            c.AddCircle(new Vector3(50, 50, 0), 20, 3);
            c.AddBlock("Mark", Vector3.Zero, new List<EntityObject> { new Line(new Vector2(0, 0), new Vector2(5, 5)), new Circle(Vector2.Zero, 2) });
            c.AddInsert("Mark", new Vector3(10, 10, 0));
            return c;
        }

        /// <summary>
        /// Writes each argument as one line of a new temporary file and returns its path; with no
        /// arguments the file is empty.
        /// </summary>
        private static string Write(string ext, params string[] lines)
        {
            string file = Files.Temp(ext);
            File.WriteAllLines(file, lines);
            return file;
        }

        [Fact]
        public void WriteDXF_saves_each_version_text_and_binary_raises_its_events_and_reads_back()
        {
            LorveLiaControl c = Drawing();
            var events = new List<string>();
            EventHandler<StartWriteEventArgs> s = (o, e) => events.Add("start");
            EventHandler<WriteStatusEventArgs> w = (o, e) => events.Add("status " + e.Progress);
            EventHandler<EndWriteEventArgs> en = (o, e) => events.Add("end " + e.WriteOk);
            c.StartWrite += s; c.WriteStatus += w; c.EndWrite += en;
            var files = new List<Tuple<string, DxfVersion, bool>>();
            try
            {
                // Six versions, each written as text and then binary, make the 12 writes whose
                // events are checked below; each successful write also sets FileName to its path.
                foreach (DxfVersion v in new[] { DxfVersion.AutoCad2000, DxfVersion.AutoCad2004, DxfVersion.AutoCad2007, DxfVersion.AutoCad2010, DxfVersion.AutoCad2013, DxfVersion.AutoCad2018 })
                    foreach (bool binary in new[] { false, true })
                    {
                        string file = Files.Temp(".dxf");
                        Assert.True(c.WriteDXF(file, v, binary));
                        Assert.Equal(file, c.FileName);
                        files.Add(Tuple.Create(file, v, binary));
                    }
                // Each write must raise start, progress at 50 and at 100, and a successful end, in
                // that order, with nothing else between writes.
                Assert.Equal(Enumerable.Repeat(new[] { "start", "status 50", "status 100", "end True" }, 12).SelectMany(x => x), events);
                Assert.True(c.WriteTime > TimeSpan.Zero);
            }
            finally { c.StartWrite -= s; c.WriteStatus -= w; c.EndWrite -= en; }

            foreach (var f in files)
            {
                // A binary DXF opens with a 22-byte sentinel: the text AutoCAD Binary DXF, CR LF,
                // Ctrl-Z and a zero byte; text files must not start with it.
                Assert.Equal(f.Item3, File.ReadAllBytes(f.Item1).Take(22).SequenceEqual(System.Text.Encoding.ASCII.GetBytes("AutoCAD Binary DXF\r\n\u001a\0")));
                Assert.True(Host.Shared.Read(f.Item1));
                Assert.Equal(f.Item2, c.DXF.DrawingVariables.AcadVer);
                Assert.Equal(new Vector3(100, 0, 0), c.DXF.Lines.Single().EndPoint);
                Assert.Equal(1, c.DXF.Lines.Single().Color.Index);
                Assert.Equal(20, c.DXF.Circles.Single().Radius);
                Assert.Equal(new Vector3(10, 10, 0), c.DXF.Inserts.Single().Position);
                Assert.Equal(2, c.DXF.Inserts.Single().Block.Entities.Count);
            }

            // the word ReadFileName writes to the file that was read
            string read = files.Last().Item1;
            c.AddCircle(new Vector3(0, 0, 0), 7, 3);
            // The file last read is the binary 2018 one, so this write adds the radius 7 circle to
            // it and reading it again gives 2 circles.
            Assert.True(c.WriteDXF("ReadFileName"));
            Assert.Equal(read, c.FileName);
            Assert.True(Host.Shared.Read(read));
            Assert.Equal(2, c.DXF.Circles.Count());
        }

        [Fact]
        public void WriteDXF_with_a_block_name_saves_the_block_entities_as_the_drawing()
        {
            LorveLiaControl c = Drawing();
            string file = Files.Temp(".dxf");
            // With a block name the file holds only that block's entities, so the read-back has
            // the line ending at (5,5), the radius 2 circle and no insert.
            Assert.True(c.WriteDXF(file, DxfVersion.AutoCad2013, false, "Mark"));
            Assert.Equal(2, c.DXF.Blocks["Mark"].Entities.Count);   // the drawing keeps its block

            Assert.True(Host.Shared.Read(file));
            Assert.Equal(DxfVersion.AutoCad2013, c.DXF.DrawingVariables.AcadVer);
            Assert.Equal(new Vector3(5, 5, 0), c.DXF.Lines.Single().EndPoint);
            Assert.Equal(2, c.DXF.Circles.Single().Radius);
            Assert.Empty(c.DXF.Inserts);
        }

        [Fact]
        public void WriteDXF_returns_false_and_reports_a_failed_write()
        {
            LorveLiaControl c = Drawing();
            bool? ok = null;
            EventHandler<EndWriteEventArgs> en = (o, e) => ok = e.WriteOk;
            c.EndWrite += en;
            try
            {
                // This write fails: WriteDXF returns false rather than throwing, EndWrite still
                // fires with WriteOk false, and FileName stays null because nothing was saved.
                Assert.False(c.WriteDXF(Path.Combine(Files.Temp(""), "missing", "x.dxf")));
                Assert.False(ok);
                Assert.Null(c.FileName);
            }
            finally { c.EndWrite -= en; }
        }

        [Fact]
        public void WriteSVG_holds_the_entities_in_the_units_asked_for()
        {
            LorveLiaControl c = Drawing();
            // The drawing is in millimetres, so the millimetre file keeps the drawn numbers and
            // the inch file divides them by 25.4.
            c.DXF.DrawingVariables.InsUnits = DrawingUnits.Millimeters;
            string mm = Files.Temp(".svg"), inch = Files.Temp(".svg");
            Assert.True(c.WriteSVG(mm, SVGUnits.Millimeter));
            Assert.True(c.WriteSVG(inch, SVGUnits.Inch));

            XElement svg = XDocument.Load(mm).Root;
            XNamespace ns = svg.Name.Namespace;
            // extents 0..100 x 0..70 (+1% margin): 102 x 72 mm, 102/25.4 in wide
            Assert.Equal("102mm", (string)svg.Attribute("width"));
            Assert.Equal("72mm", (string)svg.Attribute("height"));
            // 102 / 25.4 = 4.015748..., so only the leading digits are compared.
            Assert.StartsWith("4.01574", (string)XDocument.Load(inch).Root.Attribute("width"));
            // Colour index 1 is written as the red stroke, and each line becomes a polyline
            // element listing its two points.
            Assert.Contains(svg.Descendants(ns + "polyline"), e => (string)e.Attribute("points") == "0,0 100,0" && (string)e.Attribute("stroke") == "#FF0000");
            // SVG y grows downward, so the circle centred at (50,50) is written with cy = -50.
            Assert.Contains(svg.Descendants(ns + "circle"), e => (string)e.Attribute("cx") == "50" && (string)e.Attribute("cy") == "-50" && (string)e.Attribute("r") == "20");
            Assert.Equal(2, svg.Descendants(ns + "circle").Count());   // the block's circle through the insert

            // an xline and a ray are drawn across the extents, which they do not widen
            c.AddXLine(new Vector3(50, 20, 0), new Vector3(1, 1, 0));
            c.AddRay(new Vector3(50, 0, 0), new Vector3(0, 1, 0));
            Assert.True(c.WriteSVG(mm, SVGUnits.Millimeter));
            svg = XDocument.Load(mm).Root;
            // Width and height are unchanged, so the extents still come only from the line, circle
            // and insert.
            Assert.Equal("102mm", (string)svg.Attribute("width"));
            Assert.Equal("72mm", (string)svg.Attribute("height"));
            // Each points attribute is split on spaces and commas into x1, y1, x2, y2 so the
            // segments can be checked by number.
            var lines = svg.Descendants(ns + "polyline").Select(e => ((string)e.Attribute("points")).Split(' ', ',')
                .Select(n => double.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToList();
            // The xline must pass the margin on both sides and rise as far as it runs; with y
            // negated, the fall in SVG y equals the gain in x.
            Assert.Contains(lines, p => p[0] <= -1 && p[2] >= 101 && Math.Abs((p[1] - p[3]) - (p[2] - p[0])) < 1e-6);   // through (50,20) at 45 degrees
            // The ray stays at x = 50 from y = 0 up to at least -71, which is the top of the
            // extents at 70 plus the margin of 1, negated.
            Assert.Contains(lines, p => p[0] == 50 && p[1] == 0 && p[2] == 50 && p[3] <= -71);   // up from (50,0)
        }

        internal static string Nc1File() => Write(".nc1",
            "ST", "order", "drawing", "PART1", "2", "IYB",
            "B", "200", "100", "0", "0", "10", "0", "0", "22",
            "AK", "v 0 0 0", "  200 0 50", "  200 100 0", "  0 100 0", "  0 0 0",
            "IK", "v 50 25 0", "  150 25 0", "  150 75 0", "  50 75 0",
            "BO", "v 20 20 12",
            "KA", " 10 0 10 100",
            "PU", "v 180 80 0",
            "EN");

        [Fact]
        public void ReadNC1_turns_the_contours_holes_and_marks_into_entities_on_their_layers()
        {
            LorveLiaControl c = Host.Shared.Control;
            string file = Nc1File();
            // The outer contour lands on FILLEDAREAS, the inner one and the hole on EMPTYAREAS,
            // the bend line on BENDING and the mark on SERVICE, five entities in all.
            Assert.True(Host.WithDialogs(() => c.ReadNC1(file)));

            Polyline outer = c.DXF.Polylines.Single(p => p.Layer.Name == "FILLEDAREAS");
            Assert.True(outer.IsClosed);
            // The thickness of 10 is the fifth value in the B block.
            Assert.Equal(10, outer.Thickness);
            // A bulge of 1 is a half circle, here spanning the 100 from (200,0) to (200,100);
            // bulges are rounded to 9 places before comparing.
            Assert.Equal(new[] { "0,0,0", "200,0,1", "200,100,0", "0,100,0" }, outer.Vertexes.Select(v => $"{v.Position.X},{v.Position.Y},{Math.Round(v.Bulge, 9)}"));
            Assert.Equal(4, c.DXF.Polylines.Single(p => p.Layer.Name == "EMPTYAREAS").Vertexes.Count);
            Circle hole = c.DXF.Circles.Single(e => e.Layer.Name == "EMPTYAREAS");
            Assert.Equal(new Vector3(20, 20, 0), hole.Center);
            // The hole line gives a diameter of 12, so the radius is 6.
            Assert.Equal(6, hole.Radius);
            Line bend = c.DXF.Lines.Single(e => e.Layer.Name == "BENDING");
            // The bend line and the mark lie at Z = 10, the same value as the thickness.
            Assert.Equal(new Vector3(10, 0, 10), bend.StartPoint);
            Assert.Equal(new Vector3(10, 100, 10), bend.EndPoint);
            Circle mark = c.DXF.Circles.Single(e => e.Layer.Name == "SERVICE");
            Assert.Equal(new Vector3(180, 80, 10), mark.Center);
            Assert.Equal(11, mark.Radius);
            Assert.Equal(5, c.DXF.Entities.Count);
            // The material group joins the profile name from the ST block with the thickness, and
            // Qty is the ST line after the profile name.
            Assert.Equal("PART1 - 10.0 mm", c.DXF.DrawingVariables.CustomProperties["MaterialGroup"]);
            Assert.Equal("2", c.DXF.DrawingVariables.CustomProperties["Qty"]);

            // Reading again with both flags true adds DimNC dimensions, a diameter of 12 for the
            // hole and a length of 200, plus one hatch on SERVICE at elevation 10.
            Assert.True(Host.WithDialogs(() => c.ReadNC1(file, true, true)));
            var dims = c.DXF.Dimensions;
            Assert.All(dims, d => Assert.Equal("DimNC", d.Style.Name));
            Assert.Contains(dims, d => d is DiametricDimension && Math.Abs(d.Measurement - 12) < 1e-9);
            Assert.Contains(dims, d => d is AlignedDimension && Math.Abs(d.Measurement - 200) < 1e-9);
            Hatch fill = c.DXF.Hatches.Single();
            Assert.Equal("SERVICE", fill.Layer.Name);
            Assert.Equal(10, fill.Elevation);
            Assert.Equal(3, fill.BoundaryPaths.Count);   // the outer contour, the inner contour and the hole
        }

        [Fact]
        public void ReadNC1_without_an_outer_contour_draws_the_plate_rectangle_and_rejects_other_files()
        {
            LorveLiaControl c = Host.Shared.Control;
            // This file has no AK section, so the reader draws the 200 by 100 rectangle from the B
            // block as the outer contour on FILLEDAREAS.
            string plate = Write(".nc1", "ST", "o", "d", "P", "1", "I", "B", "200", "100", "0", "0", "5", "0", "0", "0", "EN");
            Assert.True(Host.WithDialogs(() => c.ReadNC1(plate)));
            Polyline outline = c.DXF.Polylines.Single();
            Assert.Equal("FILLEDAREAS", outline.Layer.Name);
            Assert.Equal(new[] { "0,0", "200,0", "200,100", "0,100" }, outline.Vertexes.Select(v => $"{v.Position.X},{v.Position.Y}"));

            // An empty file and one not starting with ST give false, as do files whose B or ST
            // block is cut short.
            Assert.False(c.ReadNC1(Write(".nc1")));
            Assert.False(c.ReadNC1(Write(".nc1", "XX", "EN")));
            Assert.False(Host.WithDialogs(() => c.ReadNC1(Write(".nc1", "ST", "o", "d", "P", "1", "I", "B", "200", "100", "0", "0", "5", "EN"))));   // a B block short of its 8 lines
            Assert.False(Host.WithDialogs(() => c.ReadNC1(Write(".nc1", "ST", "1", "B", "200", "100", "0", "0", "5", "0", "0", "0", "EN"))));   // an ST block short of its 3
            // A missing file throws FileNotFoundException instead of returning false.
            Assert.Throws<FileNotFoundException>(() => c.ReadNC1(Files.Temp(".nc1")));
        }

        // a line (1)-(2) and the half circle about (3) from (2) back to (1), counterclockwise; a circle about (4)
        internal static string GeoFile() => Write(".geo",
            "#~1",
            "P", "1", "0 0 0", "P", "2", "100 0 0", "P", "3", "50 0 0", "P", "4", "50 -30 0",
            "#~331",
            "LIN", "1", "1 2",
            "ARC", "1", "3 2 1", "1",
            "#~KONT_END",
            "CIR", "1", "4", "10");

        [Fact]
        public void ReadGEO_builds_contours_as_polylines_or_as_single_entities()
        {
            LorveLiaControl c = Host.Shared.Control;
            string file = GeoFile();
            // With the second argument true, the line and the half circle join into one closed
            // LwPolyline, the CIR stays a circle, and the last argument is stored as LUprec.
            Assert.True(Host.WithDialogs(() => c.ReadGEO(file, true, 3)));
            Assert.Equal(3, c.DXF.DrawingVariables.LUprec);
            LwPolyline contour = c.DXF.LwPolylines.Single();
            Assert.True(contour.IsClosed);
            Arc fromPolyline = contour.Explode().OfType<Arc>().Single();
            Circle circle = c.DXF.Circles.Single();
            Assert.Equal(new Vector3(50, -30, 0), circle.Center);
            Assert.Equal(10, circle.Radius);
            Assert.Equal(2, c.DXF.Entities.Count);

            // With false, each element is added separately as a Line and an Arc, and no polyline
            // is made.
            Assert.True(Host.WithDialogs(() => c.ReadGEO(file, false)));
            Assert.Empty(c.DXF.LwPolylines);
            Line line = c.DXF.Lines.Single();
            Assert.Equal(new Vector3(100, 0, 0), line.EndPoint);
            Arc arc = c.DXF.Arcs.Single();
            Assert.Equal(50, arc.Radius);
            // the same half circle (above the line) either way
            foreach (Arc a in new[] { arc, fromPolyline })
            {
                // Counterclockwise from (100,0) to (0,0) about (50,0) runs from 0 to 180 degrees,
                // the half above the line.
                Assert.Equal(0, a.StartAngle, 6);
                Assert.Equal(180, a.EndAngle, 6);
            }
            Assert.Single(c.DXF.Circles);

            // A file with only a #~2 line and an empty file both give false.
            Assert.False(c.ReadGEO(Write(".geo", "#~2")));
            Assert.False(c.ReadGEO(Write(".geo")));

            // two open contours, 2 apart at both ends: they stay open and the gaps are bridged by lines
            string gaps = Write(".geo", "#~1",
                "P", "1", "0 0 0", "P", "2", "100 0 0", "P", "3", "100 50 0", "P", "4", "100 52 0", "P", "5", "0 52 0", "P", "6", "0 2 0",
                "#~331", "LIN", "1", "1 2", "LIN", "1", "2 3", "#~KONT_END",
                "#~331", "LIN", "1", "4 5", "LIN", "1", "5 6", "#~KONT_END");
            // The gaps (100,50)-(100,52) and (0,2)-(0,0) are each 2 long, so two lines of length 2
            // are added and both polylines stay open.
            Assert.True(Host.WithDialogs(() => c.ReadGEO(gaps)));
            Assert.Equal(2, c.DXF.LwPolylines.Count);
            Assert.All(c.DXF.LwPolylines, p => Assert.False(p.IsClosed));
            Assert.Equal(2, c.DXF.Lines.Count);
            Assert.All(c.DXF.Lines, l => Assert.Equal(2, Vector3.Distance(l.StartPoint, l.EndPoint), 6));

            // a malformed number stops the read, and later edits still raise BeforeDrawingChanged
            int before = 0;
            EventHandler h = (s, e) => before++;
            c.BeforeDrawingChanged += h;
            try
            {
                // The x in the point line makes ReadGEO throw FormatException; the check after it
                // shows that change notification still works, since one AddLine raises
                // BeforeDrawingChanged once.
                Assert.Throws<FormatException>(() => Host.WithDialogs(() => c.ReadGEO(Write(".geo", "#~1", "P", "1", "0 x 0"))));
                before = 0;
                c.AddLine(new Vector3(0, 0, 0), new Vector3(1, 1, 0));
                Assert.Equal(1, before);
            }
            finally { c.BeforeDrawingChanged -= h; }
        }

        [Fact]
        public void ReadOBJ_adds_its_faces_to_the_drawing()
        {
            LorveLiaControl c = Drawing();
            // Four vertices, a vn line and three faces: a triangle, a quad written with slash
            // parts, and a triangle with negative indexes; the doubled space in the fourth vertex
            // line must still parse.
            string file = Write(".obj", "# faces", "v 0 0 0", "v 1 0 0", "v 1 1 0", "v  0 1 1", "vn 0 0 1", "f 1 2 3", "f 1/1 2/2 3/3 4/4", "f -4 -3 -1");
            Assert.True(c.ReadOBJ(file));
            var faces = c.DXF.Faces3D;
            Assert.Equal(3, faces.Count);
            // Face indexes start at 1, so f 1 2 3 takes (0,0,0), (1,0,0) and (1,1,0).
            Assert.Equal(new Vector3(1, 1, 0), faces[0].ThirdVertex);
            Assert.Equal(faces[0].ThirdVertex, faces[0].FourthVertex);   // a triangle repeats its last corner
            // Only the number before each slash is used, so the quad's fourth corner is vertex 4.
            Assert.Equal(new Vector3(0, 1, 1), faces[1].FourthVertex);
            Assert.Equal(new Vector3(0, 1, 1), faces[2].ThirdVertex);   // negative indexes count from the end
            Assert.Single(c.DXF.Lines);   // added to the drawing in use
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }   // the file is let go
        }

        [Fact]
        public void ReadOBJ_reports_a_missing_or_malformed_file()
        {
            LorveLiaControl c = Drawing();
            var errors = new List<int>();
            EventHandler<ErrorEventArgs> h = (o, e) => errors.Add(e.ErrorCode);
            c.Error += h;
            try
            {
                // A missing file, a bad number, and a face naming vertices 2 and 3 when only one
                // exists each return false with error code 2, and no face is added.
                Assert.False(c.ReadOBJ(Files.Temp(".obj")));
                Assert.False(c.ReadOBJ(Write(".obj", "v 0 x 0")));
                Assert.False(c.ReadOBJ(Write(".obj", "v 0 0 0", "f 1 2 3")));
            }
            finally { c.Error -= h; }
            Assert.Equal(new[] { 2, 2, 2 }, errors);
            Assert.Empty(c.DXF.Faces3D);
        }

        [Fact]
        public void ReadHatchPatternsFromFile_reads_each_pattern_and_its_lines()
        {
            // Semicolon lines are skipped; a star line gives the name, with the text after its
            // comma as the description; other lines are angle, origin x and y, delta x and y, then
            // dashes, and text after an inner semicolon is dropped.
            string file = Write(".pat", ";; two patterns", "*STRIPES, two lines", "0, 0,0, 0,1", "90, 0.5,0, 0,2, 1,-0.5 ; dashed", "*DOT", "45, 0,0, 0,1, 0,-1");
            LorveLiaControl c = Host.Shared.Control;
            List<HatchPattern> list = c.ReadHatchPatternsFromFile(file);
            Assert.Equal(new[] { "STRIPES", "DOT" }, list.Select(p => p.Name));
            Assert.Equal("two lines", list[0].Description);
            HatchPatternLineDefinition dashed = list[0].LineDefinitions[1];
            Assert.Equal(90, dashed.Angle);
            Assert.Equal(new Vector2(0.5, 0), dashed.Origin);
            Assert.Equal(new Vector2(0, 2), dashed.Delta);
            Assert.Equal(new[] { 1, -0.5 }, dashed.DashPattern);
            // A missing file gives an empty list rather than an exception.
            Assert.Empty(c.ReadHatchPatternsFromFile(Files.Temp(".pat")));
        }
    }
}
