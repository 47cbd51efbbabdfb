using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Tables;
using Xunit;
using Point = LorveLia.Entities.Point;

namespace LorveLia.Tests.Jobs
{
    /// <summary>
    /// All tests share one control through Host.Shared, so each test starts a new drawing instead
    /// of relying on what another left behind.
    /// </summary>
    public class AddTests
    {
        /// <summary>A new drawing with a layer WALLS and a linetype DASHED for the adders to use.</summary>
        internal static LorveLiaControl Fresh()
        {
            Host.Shared.NewDrawing();
            LorveLiaControl c = Host.Shared.Control;
            // Layer colour 5 differs from the colour 3 that Placed expects. This proves the
            // entity's colour comes from the adder argument, not from the layer.
            c.AddLayer("WALLS", 5);
            c.DXF.Linetypes.Add(new Linetype("DASHED", new List<double> { 5, -2 }));
            return c;
        }

        /// <summary>The entity is in model space with ACI colour 3 on WALLS, linetype DASHED.</summary>
        internal static void Placed(LorveLiaControl c, EntityObject e, string linetype = "DASHED")
        {
            Assert.NotNull(e);
            Assert.Contains(e, c.DXF.Entities);
            Assert.Equal(3, e.Color.Index);
            Assert.Equal("WALLS", e.Layer.Name);
            Assert.Same(c.DXF.Layers["WALLS"], e.Layer);
            // Pass null for entities whose adder takes no linetype.
            if (linetype != null) Assert.Equal(linetype, e.Linetype.Name);
        }

        static Vector2 V(double x, double y) => new Vector2(x, y);
        static Vector3 V(double x, double y, double z) => new Vector3(x, y, z);
        static Vector2[] Pts(LwPolyline p) => p.Vertexes.Select(v => v.Position).ToArray();
        /// <summary>
        /// Compares to 6 decimal places.
        /// </summary>
        static void Near(double expected, double actual) => Assert.Equal(expected, actual, 6);

        [Fact]
        public void NewDrawing_starts_empty_and_an_add_raises_BeforeDrawingChanged_then_DrawingChanged()
        {
            LorveLiaControl c = Host.Shared.Control;
            Host.WithDialogs(() => c.NewDrawing(Header.DxfVersion.AutoCad2000));
            Assert.Equal(Header.DxfVersion.AutoCad2000, c.DXF.DrawingVariables.AcadVer);
            Host.Shared.NewDrawing();
            Assert.Empty(c.DXF.Entities);
            Assert.Equal(V(500, 300), c.DXF.DrawingVariables.LimMax);
            // These are the values a new drawing starts with. The leader test below relies on
            // ISO-25.
            Assert.Equal("ISO-25", c.DXF.DrawingVariables.DimStyle);

            var seen = new List<string>();
            // Each handler records the entity count, so "before:0" then "after:1" proves the order
            // relative to the add itself.
            EventHandler before = (s, e) => seen.Add("before:" + c.DXF.Entities.Count), after = (s, e) => seen.Add("after:" + c.DXF.Entities.Count);
            c.BeforeDrawingChanged += before; c.DrawingChanged += after;
            try
            {
                // Given a length of 10 at 90 degrees from (1, 2), the end point is (1, 12).
                var line = (Line)c.AddLine(V(1, 2, 0), 10, 90, 1);
                Assert.Equal(V(1, 12, 0), line.EndPoint);
                Assert.Equal(new[] { "before:0", "after:1" }, seen);
                // Without a layer argument the entity goes on layer "0".
                Assert.Equal("0", line.Layer.Name);
                // a zero-length line is refused before any listener is told
                Assert.Null(c.AddLine(V(3, 3, 0), V(3, 3, 0)));
                // The count is still 2, so the refused line raised neither event.
                Assert.Equal(2, seen.Count);
            }
            finally { c.BeforeDrawingChanged -= before; c.DrawingChanged -= after; }
        }

        [Fact]
        public void The_geometry_adders_build_their_entity_with_the_given_colour_layer_and_linetype()
        {
            LorveLiaControl c = Fresh();
            const short G = 3; const string L = "WALLS", T = "DASHED";

            var line = (Line)c.AddLine(V(0, 0, 0), V(10, 5, 1), G, L, T);
            Placed(c, line); Assert.Equal(V(10, 5, 1), line.EndPoint);

            // A centre, a radius and two points on the circle: the angles come from the points,
            // giving 0 and 90 degrees.
            var arc = (Arc)c.AddArc(V(0, 0, 0), 5, V(5, 0, 0), V(0, 5, 0), G, L, T);
            Placed(c, arc); Near(0, arc.StartAngle); Near(90, arc.EndAngle); Near(5, arc.Radius);
            var arc2 = (Arc)c.AddArc(V(1, 1, 0), 2, 30, 120, G, L, T);
            Placed(c, arc2); Near(30, arc2.StartAngle); Near(120, arc2.EndAngle);
            // A 10 to 370 sweep is a full turn, so a Circle comes back instead of an Arc.
            var full = c.AddArc(V(1, 1, 0), 2, 10, 370, G, L, T);
            Placed(c, full); Near(2, ((Circle)full).Radius);
            // An arc through three points: (10,0), (0,10) and (-10,0) fix the centre at the
            // origin, the radius at 10 and a 0 to 180 sweep.
            var arc3 = (Arc)c.AddArc(V(10, 0, 0), V(0, 10, 0), V(-10, 0, 0), G, L, T);
            Placed(c, arc3); Assert.Equal(V(0, 0, 0), arc3.Center); Near(10, arc3.Radius); Near(0, arc3.StartAngle); Near(180, arc3.EndAngle);

            var circle = (Circle)c.AddCircle(V(4, 4, 0), 3, G, L, T);
            Placed(c, circle); Near(3, circle.Radius);
            var circle3 = (Circle)c.AddCircle(V(2, 0, 0), V(0, 2, 0), V(-2, 0, 0), G, L, T);
            Placed(c, circle3); Assert.Equal(V(0, 0, 0), circle3.Center); Near(2, circle3.Radius);

            var ellipse = (Ellipse)c.AddEllipse(V(0, 0, 0), 4, 10, 90, 0, Math.PI * 2, G, L, T);
            Placed(c, ellipse); Near(10, ellipse.MajorAxis); Near(4, ellipse.MinorAxis); Near(90, ellipse.Rotation);

            var point = (Point)c.AddPoint(V(7, 8, 9), G, L);
            Placed(c, point, null); Assert.Equal(V(7, 8, 9), point.Position);

            // With false the corners lie on the radius-10 circle. With true the side midpoints do,
            // which puts the corners at (±10, ±10).
            var square = (LwPolyline)c.AddPolygon(V(0, 0), 10, 4, 0, false, G, L, T);
            Placed(c, square); Assert.True(square.IsClosed);
            Assert.Equal(new[] { V(10, 0), V(0, 10), V(-10, 0), V(0, -10) }, Pts(square));
            var outer = (LwPolyline)c.AddPolygon(V(0, 0), 10, 4, 0, true, G, L, T);
            Assert.Equal(new[] { V(10, 10), V(-10, 10), V(-10, -10), V(10, -10) }, Pts(outer));
            // Built on the edge (0,0)-(10,0). The vertex list starts at the second point and runs
            // counter-clockwise.
            var onSide = (LwPolyline)c.AddPolygon(V(0, 0), V(10, 0), 4, G, L, T);
            Placed(c, onSide); Assert.Equal(new[] { V(10, 0), V(10, 10), V(0, 10), V(0, 0) }, Pts(onSide));

            // A fillet of 1 cuts each corner back by 1, giving 8 vertices. Bulge tan(π/8), about
            // 0.4142, is a quarter-circle arc.
            var rect = (LwPolyline)c.AddRectangle(V(0, 0), V(10, 6), 1, G, L, T);
            Placed(c, rect);
            Assert.Equal(new[] { V(1, 0), V(9, 0), V(10, 1), V(10, 5), V(9, 6), V(1, 6), V(0, 5), V(0, 1) }, Pts(rect));
            Near(Math.Tan(Math.PI / 8), rect.Vertexes[1].Bulge);
            // The end radius is half the 4 height, so the straight edges run from x=2 to x=8.
            // Bulge 1 is a half circle.
            var slot = (LwPolyline)c.AddSlot(V(0, 0), V(10, 4), G, L, T);
            Placed(c, slot);
            Assert.Equal(new[] { V(2, 0), V(8, 0), V(8, 4), V(2, 4) }, Pts(slot));
            Assert.Equal(new[] { 0.0, 1, 0, 1 }, slot.Vertexes.Select(v => v.Bulge));

            var lw = (LwPolyline)c.AddLightWeightPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(0, 0), new LwPolylineVertex(5, 0), new LwPolylineVertex(5, 5) }, false, 0.5, G, L, T);
            // The open path is 5 + 5 = 10 long.
            Placed(c, lw); Assert.False(lw.IsClosed); Near(10, lw.Lenght); Near(0.5, lw.StartWidth);
            var pl = (Polyline)c.AddPolyline(new List<PolylineVertex> { new PolylineVertex(0, 0, 0), new PolylineVertex(3, 4, 0), new PolylineVertex(3, 4, 5) }, true, 0, G, L, T);
            Placed(c, pl); Assert.True(pl.IsClosed); Assert.Equal(V(3, 4, 5), pl.Vertexes[2].Position);
            var spline = (Spline)c.AddSpline(new List<SplineVertex> { new SplineVertex(0, 0, 0), new SplineVertex(2, 4, 0), new SplineVertex(6, 4, 0), new SplineVertex(8, 0, 0) }, false, G, L, T);
            Placed(c, spline); Assert.Equal(4, spline.ControlPoints.Count); Assert.False(spline.IsClosed);

            var ray = (Ray)c.AddRay(V(1, 1, 0), V(0, 1, 0), G, L, T);
            Placed(c, ray); Assert.Equal(V(1, 1, 0), ray.Origin); Assert.Equal(V(0, 1, 0), ray.Direction);
            var xline = (XLine)c.AddXLine(V(2, 2, 0), V(1, 0, 0), G, L, T);
            Placed(c, xline); Assert.Equal(V(2, 2, 0), xline.Origin); Assert.Equal(V(1, 0, 0), xline.Direction);

            var solid = (Solid)c.AddSolid(V(0, 0, 0), V(4, 0, 0), V(0, 3, 0), V(4, 3, 0), G, L, T);
            Placed(c, solid); Assert.Equal(V(0, 3, 0), solid.ThirdVertex);
            // A trace width of 2 puts the corners 1 unit either side of the centre line, with the
            // start pair first.
            c.DXF.DrawingVariables.Tracewidth = 2;
            var trace = (Trace)c.AddTrace(V(0, 0, 0), V(10, 0, 0), G, L, T);
            Placed(c, trace);
            Assert.Equal(new[] { V(0, 1, 0), V(0, -1, 0), V(10, 1, 0), V(10, -1, 0) }, new[] { trace.FirstVertex, trace.SecondVertex, trace.ThirdVertex, trace.FourthVertex });
            var face = (Face3D)c.AddFace3D(V(0, 0, 0), V(1, 0, 0), V(1, 1, 1), V(0, 1, 1), G, L, T);
            Placed(c, face); Assert.Equal(V(1, 1, 1), face.ThirdVertex);

            var mline = (MLine)c.AddMline(new List<Vector2> { V(0, 0), V(10, 0), V(10, 10) }, false, 2, G, L, T);
            Placed(c, mline); Assert.Equal(new[] { V(0, 0), V(10, 0), V(10, 10) }, mline.Vertexes.Select(v => v.Location)); Near(2, mline.Scale);

            // This counts every entity added above, including outer, which is not checked by
            // Placed.
            Assert.Equal(23, c.DXF.Entities.Count);
        }

        [Fact]
        public void Degenerate_geometry_and_unknown_names_are_handled_as_the_adders_say()
        {
            LorveLiaControl c = Fresh();
            int changes = 0;
            EventHandler count = (s, e) => changes++;
            c.DrawingChanged += count;
            try
            {
                // Zero radius, two sides, zero sweep, a zero axis, a single vertex and blank text
                // each return null and raise no event.
                Assert.Null(c.AddCircle(V(0, 0, 0), 0));
                Assert.Null(c.AddPolygon(V(0, 0), 5, 2));
                Assert.Null(c.AddArc(V(0, 0, 0), 5, 45, 45));
                Assert.Null(c.AddEllipse(V(0, 0, 0), 0, 3));
                Assert.Null(c.AddLightWeightPolyline(new List<LwPolylineVertex> { new LwPolylineVertex(1, 1) }));
                Assert.Null(c.AddText(" ", V(0, 0, 0), V(0, 0, 0)));
                Assert.Equal(0, changes);
                Assert.Empty(c.DXF.Entities);
                // an unknown layer or linetype falls back to the current one
                var line = c.AddLine(V(0, 0, 0), V(1, 0, 0), 3, "NOSUCH", "NOSUCH");
                Assert.Equal("0", line.Layer.Name);
                Assert.Equal("ByLayer", line.Linetype.Name);
                // with AddToDrawing false the entity is built but not added
                var notAdded = c.AddRectangle(V(0, 0), V(2, 2), 0, 3, "", "", false);
                Assert.NotNull(notAdded);
                Assert.DoesNotContain(notAdded, c.DXF.Entities);
                Assert.Equal(1, changes);
            }
            finally { c.DrawingChanged -= count; }
        }

        [Fact]
        public void AddText_AddMText_and_AddLeader_put_their_text_in_the_drawing()
        {
            LorveLiaControl c = Fresh();
            TextStyle style = c.AddTextStyle("NOTES", "romans.shx");
            // With Aligned the second point becomes the alignment point. With the default
            // alignment it equals the insertion point.
            var text = (Text)c.AddText("Hello", V(1, 2, 0), V(9, 2, 0), 3.5, 30, TextAlignment.Aligned, "NOTES", 3, "WALLS", "DASHED");
            Placed(c, text);
            Assert.Equal("Hello", text.Value); Assert.Same(style, text.Style); Near(3.5, text.Height); Near(30, text.Rotation);
            Assert.Equal(V(9, 2, 0), text.AlignmentPoint);
            var left = (Text)c.AddText("Left", V(1, 2, 0), V(9, 2, 0));
            Assert.Equal(V(1, 2, 0), left.AlignmentPoint);
            // No style name given means "Standard", compared case-insensitively.
            Assert.Equal("Standard", left.Style.Name, ignoreCase: true);

            // "\\P" is the MTEXT paragraph break.
            var mtext = (MText)c.AddMText("Line one\\PLine two", V(5, 5, 0), 20, MTextAttachmentPoint.MiddleCenter, 2, 0, "NOTES", 3, "WALLS");
            Placed(c, mtext, null);
            Assert.Equal(MTextAttachmentPoint.MiddleCenter, mtext.AttachmentPoint); Assert.Same(style, mtext.Style); Near(2, mtext.Height);
            Near(20, mtext.RectangleWidth);

            var leader = (Leader)c.AddLeader(V(0, 0), V(10, 10), V(20, 10), "Note", "", 3, "WALLS", "DASHED");
            Placed(c, leader);
            Assert.Equal(new[] { V(0, 0), V(10, 10), V(20, 10) }, leader.Vertexes);
            // An empty style name gives the drawing's current dimension style.
            Assert.Equal("ISO-25", leader.Style.Name);
            var note = Assert.IsType<MText>(leader.Annotation);
            Assert.Equal("Note", note.Value);
            // The leader's note is itself added to the drawing, after the last vertex. That is why
            // two MTexts are counted.
            Assert.Contains(note, c.DXF.Entities);
            Assert.True(note.Position.X > 20);
            Assert.Equal(2, c.DXF.MTexts.Count);
        }

        [Fact]
        public void AddImage_AddPDFUnderlay_and_AddOle2Frame_place_the_picture()
        {
            LorveLiaControl c = Fresh();
            string png = Files.Temp(".png");
            // A 4 x 2 pixel file lets the definition's pixel size be checked apart from the placed
            // 8 x 4 size.
            using (var bmp = new Bitmap(4, 2)) bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            var img = (LorveLia.Entities.Image)c.AddImage(png, V(1, 1, 0), 8, 4, 0, 50, 3, "WALLS", "DASHED");
            Placed(c, img);
            Assert.Equal(4, img.Definition.Width); Assert.Equal(2, img.Definition.Height);
            Near(8, img.Width); Near(4, img.Height);
            Assert.Same(c.DXF.ImageDefinitions.Items.Single(), img.Definition);

            var img2 = (LorveLia.Entities.Image)c.AddImage(new Bitmap(3, 3), V(0, 0, 0), 2, 2, 0, 50, 3, "WALLS", "DASHED");
            // A bitmap passed in memory is written to a file first, so the definition names a file
            // that exists.
            Placed(c, img2); Assert.True(File.Exists(img2.Definition.FileName));

            string pdf = Files.Temp(".pdf");
            File.WriteAllText(pdf, MinimalPdf());
            var under = (Underlay)c.AddPDFUnderlay(pdf, V(2, 3, 0), 0, default(Vector3), 40, 3, false, "WALLS", "DASHED");
            Placed(c, under);
            // A default scale vector becomes (1, 1, 1).
            Assert.Equal(V(1, 1, 1), under.Scale);
            Assert.Equal(40, under.Transparency.Value);
            string preview = Path.GetTempPath() + "tmppdfpng" + under.Handle + ".png";
            Assert.True(File.Exists(preview));
            // The preview page comes out at the 100 x 100 MediaBox size. It is deleted with the
            // other files so a later run finds no stale copy.
            using (var page = new Bitmap(preview)) { Assert.Equal(new Size(100, 100), page.Size); }
            File.Delete(preview); File.Delete(pdf); File.Delete(png);

            var ole = (Ole2Frame)c.AddOle2Frame(new Bitmap(2, 2), V(0, 0, 0), V(10, 5, 0), 3, "WALLS", "DASHED");
            Placed(c, ole);
            // The frame corners are given as (0,0) and (10,5). The frame stores the top-left
            // corner as the start point and the bottom-right as the end point.
            Assert.Equal(V(0, 5, 0), ole.StartPoint); Assert.Equal(V(10, 0, 0), ole.EndPoint);
            Assert.True(ole.BinaryDataLenght > 0);
        }

        /// <summary>A one-page PDF (100 x 100 points) with a filled square.</summary>
        internal static string MinimalPdf()
        {
            string[] objs =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 100 100] /Contents 4 0 R /Resources << >> >>",
                "<< /Length 24 >>\nstream\n10 10 50 50 re f\nendstream",
            };
            var sb = new System.Text.StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            // Each offset is recorded before its object is written. The text is ASCII, so
            // characters equal bytes. Object numbers start at 1.
            for (int i = 0; i < objs.Length; i++) { offsets.Add(sb.Length); sb.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n"); }
            int xref = sb.Length;
            // Entry 0 is the free-list head with generation 65535. It is why /Size is the object
            // count plus one.
            sb.Append("xref\n0 ").Append(objs.Length + 1).Append("\n0000000000 65535 f \n");
            // Each xref line is 20 bytes: 10-digit offset, space, 5-digit generation, space, "n",
            // space, newline.
            foreach (int o in offsets) sb.Append(o.ToString("D10")).Append(" 00000 n \n");
            // startxref gives the offset of the "xref" keyword.
            sb.Append("trailer\n<< /Size ").Append(objs.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return sb.ToString();
        }

        [Fact]
        public void AddBlock_and_AddInsert_place_a_copy_of_the_block_and_a_missing_block_gives_BlockNotFound()
        {
            LorveLiaControl c = Fresh();
            var parts = new List<EntityObject> { new Line(V(0, 0, 0), V(2, 0, 0)), new Circle(V(1, 1, 0), 1) };
            Block block = c.AddBlock("BOLT", V(1, 0, 0), parts, "WALLS");
            Assert.Same(block, c.DXF.Blocks["BOLT"]);
            Assert.Equal(2, block.Entities.Count);
            // The block holds copies of the parts, and nothing is placed in model space until an
            // insert is added.
            Assert.NotSame(parts[0], block.Entities[0]);
            Assert.Equal("WALLS", block.Layer.Name);
            Assert.Empty(c.DXF.Entities);

            var insert = (Insert)c.AddInsert("BOLT", V(10, 10, 0), 45, default(Vector3), 3, "WALLS", "DASHED");
            Placed(c, insert);
            Assert.Equal(V(1, 1, 1), insert.Scale); Near(45, insert.Rotation);
            Assert.Equal("BOLT", insert.Block.Name);

            var errors = new List<int>();
            EventHandler<ErrorEventArgs> onError = (s, e) => errors.Add(e.ErrorCode);
            c.Error += onError;
            // A missing block returns null and raises exactly one Error with BlockNotFound.
            try { Assert.Null(c.AddInsert("NOSUCH", V(0, 0, 0))); }
            finally { c.Error -= onError; }
            Assert.Equal(new[] { (int)DxfErrorEventCodes.BlockNotFound }, errors);
        }

        [Fact]
        public void AddLayer_AddTextStyle_AddView_and_AddViewPort_add_table_entries_and_refuse_a_repeated_name()
        {
            LorveLiaControl c = Fresh();
            Layer layer = c.AddLayer("DOORS", 1);
            Assert.Same(layer, c.DXF.Layers["DOORS"]); Assert.Equal(1, layer.Color.Index);
            TextStyle style = c.AddTextStyle("TITLE", "romans.shx");
            Assert.Same(style, c.DXF.TextStyles["TITLE"]);
            View view = c.AddView("DETAIL", V(0, 0), V(10, 4));
            Assert.Same(view, c.DXF.Views["DETAIL"]);
            // Corners (0,0) and (10,4) give a centre at the midpoint, width 10 and height 4.
            Assert.Equal(V(5, 2, 0), view.Center); Near(4, view.Height); Near(10, view.Width);
            VPort vport = c.AddViewPort("SIDE");
            Assert.Same(vport, c.DXF.VPorts["SIDE"]);
            Assert.False(vport.IsReserved);
            // A new viewport takes its view centre from "*Active".
            Assert.Equal(c.DXF.VPorts["*Active"].ViewCenter, vport.ViewCenter);

            var errors = new List<int>();
            EventHandler<ErrorEventArgs> onError = (s, e) => errors.Add(e.ErrorCode);
            c.Error += onError;
            try
            {
                Assert.Null(c.AddLayer("DOORS", 2));
                Assert.Null(c.AddTextStyle("TITLE", "txt.shx"));
                Assert.Null(c.AddView("DETAIL"));
                Assert.Null(c.AddViewPort("SIDE"));
            }
            finally { c.Error -= onError; }
            // The codes arrive in call order, so 201 comes from the repeated view and 211 from the
            // repeated viewport.
            Assert.Equal(new[] { (int)DxfErrorEventCodes.LayerAlreadeExist, (int)DxfErrorEventCodes.TextStyleAlreadeExist, 201, 211 }, errors);
            // The refused repeat leaves the first layer's colour in place.
            Assert.Equal(1, c.DXF.Layers["DOORS"].Color.Index);
        }
    }
}
