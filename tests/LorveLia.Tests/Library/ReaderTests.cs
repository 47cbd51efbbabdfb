using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LorveLia.Entities;
using LorveLia.Header;
using Xunit;

namespace LorveLia.Tests.Library
{
    /// <summary>The DXF reader, one section or entity family at a time, from tiny files written here.</summary>
    public class ReaderTests
    {
        /// <summary>
        /// Pairs alternate group code and value. They are written out as a DXF file, then loaded.
        /// </summary>
        private static DxfDocument Load(params object[] pairs) => new DxfDocument().Load(Files.Dxf(pairs));

        /// <summary>
        /// Wraps the pairs in an ENTITIES section and ends the file.
        /// </summary>
        private static DxfDocument Entities(params object[] pairs) =>
            Load(new object[] { 0, "SECTION", 2, "ENTITIES" }.Concat(pairs).Concat(new object[] { 0, "ENDSEC", 0, "EOF" }).ToArray());

        [Fact]
        public void HEADER_variables_are_read()
        {
            // AC1018 is read as AutoCad2004. $CLAYER carries its value on code 8.
            DxfDocument d = Load(0, "SECTION", 2, "HEADER",
                9, "$ACADVER", 1, "AC1018",
                9, "$INSBASE", 10, 1.5, 20, 2.5, 30, 0.0,
                9, "$EXTMIN", 10, -5.0, 20, -6.0, 30, 0.0,
                9, "$EXTMAX", 10, 50.0, 20, 60.0, 30, 0.0,
                9, "$LTSCALE", 40, 2.0,
                9, "$CLAYER", 8, "Walls",
                0, "ENDSEC", 0, "EOF");
            HeaderVariables h = d.DrawingVariables;
            Assert.Equal(DxfVersion.AutoCad2004, h.AcadVer);
            Assert.Equal(new Vector3(1.5, 2.5, 0), h.InsBase);
            Assert.Equal(new Vector3(-5, -6, 0), h.ExtMin);
            Assert.Equal(new Vector3(50, 60, 0), h.ExtMax);
            Assert.Equal(2.0, h.LtScale);
            Assert.Equal("Walls", h.CLayer);
        }

        [Fact]
        public void CLASSES_are_read()
        {
            // Code 91 is read as the instance count, and 281 = 0 as not an entity.
            DxfDocument d = Load(0, "SECTION", 2, "CLASSES",
                0, "CLASS", 1, "RASTERVARIABLES", 2, "AcDbRasterVariables", 3, "ISM", 90, 0, 91, 1, 280, 0, 281, 0,
                0, "ENDSEC", 0, "EOF");
            Class c = d.Classes.Items.Single(x => x.RecordName == "RASTERVARIABLES");
            Assert.Equal("AcDbRasterVariables", c.CppClassName);
            Assert.Equal("ISM", c.ApplicationName);
            Assert.Equal(1, c.InstanceCount);
            Assert.False(c.IsAnEntity);
        }

        [Fact]
        public void TABLES_entries_keep_their_values_and_handles()
        {
            // Segments come from the 49 codes. Code 40 is their total, 0.5 + 0.25.
            DxfDocument d = Load(0, "SECTION", 2, "TABLES",
                0, "TABLE", 2, "LTYPE", 5, "5", 70, 1,
                0, "LTYPE", 5, "14", 2, "DASH", 70, 0, 3, "Dash __ __", 72, 65, 73, 2, 40, 0.75, 49, 0.5, 74, 0, 49, -0.25, 74, 0,
                0, "ENDTAB",
                0, "TABLE", 2, "LAYER", 5, "2", 70, 1,
                0, "LAYER", 5, "20", 2, "Walls", 70, 1, 62, 5, 6, "DASH",
                0, "LAYER", 5, "21", 2, "Off", 70, 0, 62, -3, 6, "CONTINUOUS",
                0, "ENDTAB",
                0, "TABLE", 2, "STYLE", 5, "3", 70, 1,
                0, "STYLE", 5, "30", 2, "Notes", 70, 0, 40, 3.5, 41, 1.0, 50, 0.0, 71, 0, 42, 2.5, 3, "arial.ttf", 4, "",
                0, "ENDTAB",
                0, "ENDSEC", 0, "EOF");
            // Lookup ignores case: "walls" finds "Walls".
            Tables.Layer walls = d.Layers["walls"];
            Assert.Equal("20", walls.Handle);
            Assert.Equal(5, walls.Color.Index);
            // Layer flag 70 = 1 means frozen.
            Assert.True(walls.IsFrozen);
            Assert.Equal("DASH", walls.Linetype.Name);
            Assert.Equal(new[] { 0.5, -0.25 }, walls.Linetype.Segments);
            Assert.Equal("Dash __ __", walls.Linetype.Description);
            Tables.Layer off = d.Layers["Off"];
            // A negative color number marks the layer off, and the index is kept positive.
            Assert.False(off.IsVisible);
            Assert.Equal(3, off.Color.Index);
            Tables.TextStyle notes = d.TextStyles["Notes"];
            Assert.Equal(3.5, notes.Height);
            Assert.Equal("arial.ttf", notes.FontFile);
        }

        [Fact]
        public void BLOCKS_keep_their_entities_and_attribute_definitions_and_inserts_their_attributes()
        {
            // Block flag 70 = 2 announces attribute definitions. The INSERT with 66 = 1 is
            // followed by its ATTRIBs up to SEQEND.
            DxfDocument d = Load(0, "SECTION", 2, "BLOCKS",
                0, "BLOCK", 5, "40", 8, "0", 2, "TAG", 70, 2, 10, 1.0, 20, 2.0, 30, 0.0, 3, "TAG",
                0, "CIRCLE", 5, "41", 8, "0", 10, 0.0, 20, 0.0, 30, 0.0, 40, 4.0,
                0, "ATTDEF", 5, "42", 8, "0", 10, 0.0, 20, -6.0, 30, 0.0, 40, 1.0, 1, "X-1", 3, "Number?", 2, "NUM", 70, 0,
                0, "ENDBLK", 5, "43", 8, "0",
                0, "ENDSEC",
                0, "SECTION", 2, "ENTITIES",
                0, "INSERT", 5, "50", 8, "0", 66, 1, 2, "TAG", 10, 10.0, 20, 20.0, 30, 0.0, 41, 2.0, 42, 2.0, 43, 1.0, 50, 90.0,
                0, "ATTRIB", 5, "51", 8, "0", 10, 10.0, 20, 8.0, 30, 0.0, 40, 1.0, 1, "P-7", 2, "NUM", 70, 0,
                0, "SEQEND", 5, "52", 8, "0",
                0, "ENDSEC", 0, "EOF");
            Blocks.Block b = d.Blocks["TAG"];
            Assert.Equal(new Vector3(1, 2, 0), b.Origin);
            Circle c = Assert.IsType<Circle>(Assert.Single(b.Entities));
            Assert.Equal(4.0, c.Radius);
            Assert.Equal("41", c.Handle);
            AttributeDefinition def = b.AttributeDefinitions["NUM"];
            Assert.Equal("X-1", def.Value);
            Assert.Equal("Number?", def.Prompt);
            Assert.Equal(new Vector3(0, -6, 0), def.Position);

            Insert ins = Assert.Single(d.Inserts);
            Assert.Same(b, ins.Block);
            Assert.Equal(new Vector3(10, 20, 0), ins.Position);
            Assert.Equal(new Vector3(2, 2, 1), ins.Scale);
            Assert.Equal(90.0, ins.Rotation);
            Entities.Attribute a = Assert.Single(ins.Attributes);
            Assert.Equal("P-7", a.Value);
            // The attribute is linked to its definition through the shared tag NUM.
            Assert.Same(def, a.Definition);
        }

        [Fact]
        public void ENTITIES_curves_keep_geometry_layer_colour_and_handle()
        {
            DxfDocument d = Entities(
                0, "LINE", 5, "A1", 8, "Edges", 62, 1, 10, 1.0, 20, 2.0, 30, 3.0, 11, 4.0, 21, 5.0, 31, 6.0,
                0, "ARC", 5, "A2", 8, "0", 420, 0x102030, 10, 0.0, 20, 0.0, 30, 0.0, 40, 2.0, 50, 30.0, 51, 120.0,
                0, "CIRCLE", 5, "A3", 8, "0", 10, 7.0, 20, 8.0, 30, 0.0, 40, 9.0, 210, 0.0, 220, 0.0, 230, -1.0,
                0, "ELLIPSE", 5, "A4", 8, "0", 10, 0.0, 20, 0.0, 30, 0.0, 11, 0.0, 21, 4.0, 31, 0.0, 40, 0.5, 41, 0.0, 42, Math.PI,
                0, "POINT", 5, "A5", 8, "0", 10, -1.0, 20, -2.0, 30, 0.0,
                0, "SPLINE", 5, "A6", 8, "0", 70, 8, 71, 3, 72, 8, 73, 4, 74, 0,
                40, 0.0, 40, 0.0, 40, 0.0, 40, 0.0, 40, 1.0, 40, 1.0, 40, 1.0, 40, 1.0,
                10, 0.0, 20, 0.0, 30, 0.0, 10, 1.0, 20, 2.0, 30, 0.0, 10, 3.0, 20, 2.0, 30, 0.0, 10, 4.0, 20, 0.0, 30, 0.0);
            Line l = Assert.Single(d.Lines);
            Assert.Equal(new Vector3(1, 2, 3), l.StartPoint);
            Assert.Equal(new Vector3(4, 5, 6), l.EndPoint);
            Assert.Equal("Edges", l.Layer.Name);
            Assert.Equal(1, l.Color.Index);
            Assert.Equal("A1", l.Handle);
            Arc arc = Assert.Single(d.Arcs);
            Assert.Equal(120.0, arc.EndAngle);
            // Code 420 packs 0x102030 as R 0x10, G 0x20, B 0x30.
            Assert.True(arc.Color.UseTrueColor);
            Assert.Equal(0x10, arc.Color.R);
            Assert.Equal(0x30, arc.Color.B);
            Circle c = Assert.Single(d.Circles);
            // Codes 210-230 are the extrusion, here −Z.
            Assert.Equal(-Vector3.UnitZ, c.Normal);
            Assert.Equal(9.0, c.Radius);
            Ellipse e = Assert.Single(d.Ellipses);
            // Code 11 is the major axis end relative to the center, (0,4), giving a full axis of 8
            // at 90 degrees. Code 40 is the ratio 0.5, giving a minor axis of 4.
            Assert.Equal(8.0, e.MajorAxis, 9);
            Assert.Equal(4.0, e.MinorAxis, 9);
            Assert.Equal(90.0, e.Rotation, 9);
            Assert.Equal(new Vector3(-1, -2, 0), Assert.Single(d.Points).Position);
            Spline s = Assert.Single(d.Splines);
            // Degree 3 with 4 control points needs 4 + 3 + 1 = 8 knots.
            Assert.Equal(4, s.ControlPoints.Count);
            Assert.Equal(new Vector3(3, 2, 0), s.ControlPoints[2].Position);
        }

        [Fact]
        public void ENTITIES_polylines_keep_vertexes_bulges_and_flags()
        {
            // For the LWPOLYLINE, 90 is the vertex count and 70 = 1 closes it, and a 42 bulge
            // belongs to the vertex it follows. For the POLYLINE, 70 = 8 marks it 3D and each
            // VERTEX 70 = 32 is a 3D vertex.
            DxfDocument d = Entities(
                0, "LWPOLYLINE", 5, "B1", 8, "0", 90, 3, 70, 1, 43, 0.0,
                10, 0.0, 20, 0.0, 42, 1.0, 10, 10.0, 20, 0.0, 10, 10.0, 20, 5.0,
                0, "POLYLINE", 5, "B2", 8, "0", 66, 1, 10, 0.0, 20, 0.0, 30, 0.0, 70, 8,
                0, "VERTEX", 5, "B3", 8, "0", 10, 1.0, 20, 1.0, 30, 1.0, 70, 32,
                0, "VERTEX", 5, "B4", 8, "0", 10, 2.0, 20, 2.0, 30, 5.0, 70, 32,
                0, "SEQEND", 5, "B5", 8, "0");
            LwPolyline lw = Assert.Single(d.LwPolylines);
            Assert.True(lw.IsClosed);
            Assert.Equal(3, lw.Vertexes.Count);
            Assert.Equal(1.0, lw.Vertexes[0].Bulge);
            Assert.Equal(new Vector2(10, 5), lw.Vertexes[2].Position);
            Polyline pl = Assert.Single(d.Polylines);
            Assert.Equal(2, pl.Vertexes.Count);
            Assert.Equal(new Vector3(2, 2, 5), pl.Vertexes[1].Position);
        }

        [Fact]
        public void ENTITIES_texts_surfaces_and_hatches_are_read()
        {
            DxfDocument d = Entities(
                0, "TEXT", 5, "C1", 8, "0", 10, 1.0, 20, 2.0, 30, 0.0, 40, 2.5, 1, "Hello", 50, 30.0,
                0, "MTEXT", 5, "C2", 8, "0", 10, 5.0, 20, 6.0, 30, 0.0, 40, 3.0, 41, 20.0, 71, 1, 1, "Two\\Plines",
                0, "SOLID", 5, "C3", 8, "0", 10, 0.0, 20, 0.0, 30, 0.0, 11, 1.0, 21, 0.0, 31, 0.0, 12, 0.0, 22, 1.0, 32, 0.0, 13, 1.0, 23, 1.0, 33, 0.0,
                0, "3DFACE", 5, "C4", 8, "0", 10, 0.0, 20, 0.0, 30, 0.0, 11, 1.0, 21, 0.0, 31, 1.0, 12, 1.0, 22, 1.0, 32, 2.0, 13, 0.0, 23, 1.0, 33, 3.0,
                0, "HATCH", 5, "C5", 8, "0", 62, 2, 10, 0.0, 20, 0.0, 30, 0.0, 210, 0.0, 220, 0.0, 230, 1.0, 2, "SOLID", 70, 1, 71, 0, 91, 1,
                92, 2, 72, 0, 73, 1, 93, 4, 10, 0.0, 20, 0.0, 10, 4.0, 20, 0.0, 10, 4.0, 20, 3.0, 10, 0.0, 20, 3.0, 97, 0,
                75, 0, 76, 1, 98, 0);
            Text t = Assert.Single(d.Texts);
            Assert.Equal("Hello", t.Value);
            Assert.Equal(2.5, t.Height);
            Assert.Equal(30.0, t.Rotation);
            MText m = Assert.Single(d.MTexts);
            // The MTEXT paragraph code \P stays in Value as written.
            Assert.Equal("Two\\Plines", m.Value);
            Assert.Equal(20.0, m.RectangleWidth);
            Assert.Equal(new Vector3(1, 1, 0), Assert.Single(d.Solids).FourthVertex);
            Assert.Equal(new Vector3(0, 1, 3), Assert.Single(d.Faces3D).FourthVertex);
            Hatch h = Assert.Single(d.Hatches);
            Assert.Equal("SOLID", h.Pattern.Name);
            // One boundary path (91): a closed polyline path (92 = 2, 73 = 1) of four vertexes
            // (93).
            Assert.Single(h.BoundaryPaths);
            Assert.Equal(2, h.Color.Index);
        }

        [Fact]
        public void OBJECTS_groups_get_their_dictionary_name_and_members()
        {
            // The group takes its name from its key in the ACAD_GROUP dictionary, PARTS. Its
            // member is resolved by handle 340 D1 to the line read earlier.
            DxfDocument d = Load(0, "SECTION", 2, "ENTITIES",
                0, "LINE", 5, "D1", 8, "0", 10, 0.0, 20, 0.0, 30, 0.0, 11, 1.0, 21, 1.0, 31, 0.0,
                0, "ENDSEC",
                0, "SECTION", 2, "OBJECTS",
                0, "DICTIONARY", 5, "C", 330, "0", 100, "AcDbDictionary", 3, "ACAD_GROUP", 350, "D",
                0, "DICTIONARY", 5, "D", 330, "C", 100, "AcDbDictionary", 3, "PARTS", 350, "E",
                0, "GROUP", 5, "E", 330, "D", 100, "AcDbGroup", 300, "the parts", 70, 0, 71, 1, 340, "D1",
                0, "ENDSEC", 0, "EOF");
            Objects.Group g = d.Groups["PARTS"];
            Assert.Equal("the parts", g.Description);
            Assert.Same(Assert.Single(d.Lines), Assert.Single(g.Entities));
        }

        [Fact]
        public void A_binary_DXF_is_read()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // A 22-byte sentinel precedes the pairs. Codes are 2-byte integers, strings are
            // null-terminated, and doubles take 8 bytes.
            w.Write(Encoding.ASCII.GetBytes("AutoCAD Binary DXF\r\n\x1a\0"));
            Action<short, string> str = (c, v) => { w.Write(c); w.Write(Encoding.ASCII.GetBytes(v + "\0")); };
            Action<short, double> dbl = (c, v) => { w.Write(c); w.Write(v); };
            str(0, "SECTION"); str(2, "ENTITIES");
            // Code 62 carries a 2-byte integer, not a string.
            str(0, "LINE"); str(5, "2A"); str(8, "Bin"); w.Write((short)62); w.Write((short)4);
            dbl(10, 1.25); dbl(20, 2.5); dbl(30, 0); dbl(11, 8); dbl(21, 9); dbl(31, 0);
            str(0, "ENDSEC"); str(0, "EOF");
            string file = Files.Temp(".dxf");
            File.WriteAllBytes(file, ms.ToArray());

            DxfDocument d = new DxfDocument().Load(file);
            Line l = Assert.Single(d.Lines);
            Assert.Equal(new Vector3(1.25, 2.5, 0), l.StartPoint);
            Assert.Equal(new Vector3(8, 9, 0), l.EndPoint);
            Assert.Equal("Bin", l.Layer.Name);
            Assert.Equal(4, l.Color.Index);
            Assert.Equal("2A", l.Handle);
            Assert.True(d.IsBinary);
        }

        [Fact]
        public void A_file_that_is_not_DXF_or_missing_gives_null_and_one_cut_short_keeps_what_was_read()
        {
            string text = Files.Temp(".dxf");
            File.WriteAllText(text, "hello\r\nworld\r\n");
            // Text that is not DXF, and a path nothing was written to, both give null.
            Assert.Null(new DxfDocument().Load(text));
            Assert.Null(new DxfDocument().Load(Files.Temp(".dxf")));
            // Pairs without any SECTION also give null.
            Assert.Null(Load(0, "JUNK", 1, "no sections"));

            string whole = File.ReadAllText(Files.Dxf(0, "SECTION", 2, "ENTITIES",
                0, "LINE", 8, "0", 10, 0.0, 20, 0.0, 30, 0.0, 11, 3.0, 21, 4.0, 31, 0.0,
                0, "CIRCLE", 8, "0", 10, 1.0, 20, 1.0));
            string cut = Files.Temp(".dxf");
            // Dropping the last three characters cuts into the CIRCLE, but the LINE before it must
            // still be read.
            File.WriteAllText(cut, whole.Substring(0, whole.Length - 3));
            DxfDocument d = new DxfDocument().Load(cut);
            Assert.Equal(new Vector3(3, 4, 0), Assert.Single(d.Lines).EndPoint);
        }
    }
}
