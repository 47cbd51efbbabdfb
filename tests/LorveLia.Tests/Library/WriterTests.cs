using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Header;
using LorveLia.Tables;
using Xunit;

namespace LorveLia.Tests.Library
{
    public class WriterTests
    {
        /// <summary>A drawing with one entity of each family, its own table entries and a block with an attribute.</summary>
        private static DxfDocument Sample(DxfVersion version)
        {
            DxfDocument doc = new DxfDocument(version);
            // This colour, the dash pattern, the font file and the text height are each checked
            // after loading.
            Layer walls = new Layer("Walls") { Color = AciColor.Red };
            TextStyle notes = new TextStyle("Notes", "romans.shx");
            DimensionStyle dims = new DimensionStyle("Mine") { TextHeight = 3.5 };
            // Positive lengths are dashes and negative lengths are gaps. The signs must survive
            // the round trip.
            doc.Linetypes.Add(new Linetype("Dashed2", new List<double> { 5, -2.5 }, "dash"));
            doc.DimensionStyles.Add(dims);
            Block block = new Block("Mark");
            block.Entities.Add(new Circle(Vector2.Zero, 1.5));
            // The Insert is built after the definition is added, and the next line expects at
            // least one attribute on it. Its value "A7" replaces the default "0".
            block.AttributeDefinitions.Add(new AttributeDefinition("ID") { Value = "0" });
            Insert insert = new Insert(block, new Vector2(30, 30));
            insert.Attributes.First().Value = "A7";

            // This polyline is never added to the document; it reaches the file only as the hatch
            // boundary.
            var boundary = new LwPolyline(new[] { new LwPolylineVertex(0, 0), new LwPolylineVertex(10, 0), new LwPolylineVertex(10, 10) }, true);
            var entities = new List<EntityObject>
            {
                new Line(new Vector2(0, 0), new Vector2(10, 5)) { Layer = walls, Linetype = doc.Linetypes["Dashed2"] },
                new Arc(new Vector2(5, 5), 2, 30, 120),
                new Circle(new Vector2(-5, 0), 4) { Color = AciColor.Blue },
                new Ellipse(new Vector2(0, 20), 8, 4) { Rotation = 30 },
                new Point(new Vector3(1, 2, 3)),
                new LwPolyline(new[] { new LwPolylineVertex(0, 0, 0.5), new LwPolylineVertex(5, 0), new LwPolylineVertex(5, 5) }, false),
                new Polyline(new[] { new PolylineVertex(0, 0, 0), new PolylineVertex(1, 1, 1), new PolylineVertex(2, 0, 2) }),
                new Spline(new List<SplineVertex> { new SplineVertex(0, 0, 0), new SplineVertex(1, 2, 0), new SplineVertex(3, 2, 0), new SplineVertex(4, 0, 0) }),
                new Text("Hello", new Vector2(1, 1), 2.5) { Style = notes, Rotation = 15 },
                new MText("Two\\Plines", new Vector3(2, 2, 0), 1.8, 20),
                new Hatch(HatchPattern.Solid, new[] { new HatchBoundaryPath(new List<EntityObject> { boundary }) }, false),
                new LinearDimension(new Vector2(0, -10), new Vector2(40, -10), 5, 0, dims),
                insert,
                new Face3D(new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 1)),
                new Solid(new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 2, 0), new Vector3(2, 2, 0)),
                new Ray(new Vector2(0, 0), new Vector2(0.6, 0.8)),
                new XLine(new Vector2(3, 3), new Vector2(0, 1)),
                new Leader(new[] { new Vector2(0, 0), new Vector2(5, 5), new Vector2(8, 5) }),
                new MLine(new[] { new Vector2(0, 50), new Vector2(20, 50), new Vector2(20, 60) }, 2.0, false),
            };
            // Block contents reach the file through the Block, not through AddEntity.
            foreach (EntityObject e in entities) doc.AddEntity(e);
            return doc;
        }

        /// <summary>
        /// Values are rounded to 3 decimals in the invariant culture, so small float differences
        /// from writing and reading do not change the signature.
        /// </summary>
        private static string V(Vector3 v) => FormattableString.Invariant($"({v.X:0.###},{v.Y:0.###},{v.Z:0.###})");
        private static string V(Vector2 v) => FormattableString.Invariant($"({v.X:0.###},{v.Y:0.###})");
        private static string N(double d) => d.ToString("0.###", CultureInfo.InvariantCulture);

        /// <summary>What an entity is: its kind, table entries and geometry, rounded.</summary>
        private static string Sig(EntityObject e)
        {
            // Layer, linetype and colour are compared by name and index, since the loaded objects
            // are different instances.
            string common = $"{e.Type} {e.Layer.Name} {e.Linetype.Name} {e.Color.Index} ";
            switch (e)
            {
                case Line l: return common + V(l.StartPoint) + V(l.EndPoint);
                case Arc a: return common + V(a.Center) + N(a.Radius) + " " + N(a.StartAngle) + " " + N(a.EndAngle);
                case Circle c: return common + V(c.Center) + N(c.Radius);
                case Ellipse el: return common + V(el.Center) + N(el.MajorAxis) + " " + N(el.MinorAxis) + " " + N(el.Rotation);
                case Point p: return common + V(p.Position);
                // The bulge is included so that the arc segment (0.5 on the first vertex) is
                // compared as well.
                case LwPolyline lw: return common + lw.IsClosed + string.Join("", lw.Vertexes.Select(x => V(x.Position) + N(x.Bulge)));
                case Polyline pl: return common + string.Join("", pl.Vertexes.Select(x => V(x.Position)));
                case Spline s: return common + s.Degree + string.Join("", s.ControlPoints.Select(x => V(x.Position)));
                case Text t: return common + t.Value + V(t.Position) + N(t.Height) + " " + N(t.Rotation) + t.Style.Name;
                case MText m: return common + m.Value + V(m.Position) + N(m.Height);
                case Hatch h: return common + h.Pattern.Name + h.BoundaryPaths.Count;
                // The linear dimension from (0,−10) to (40,−10) should measure 40.
                case Dimension d: return common + d.Style.Name + " " + N(d.Measurement);
                case Insert i: return common + i.Block.Name + V(i.Position) + string.Join("", i.Attributes.Select(a => a.Tag + "=" + a.Value));
                case Face3D f: return common + V(f.FirstVertex) + V(f.ThirdVertex);
                case Solid so: return common + V(so.FirstVertex) + V(so.ThirdVertex);
                case Ray r: return common + V(r.Origin) + V(r.Direction);
                case XLine x: return common + V(x.Origin) + V(x.Direction);
                case Leader le: return common + string.Join("", le.Vertexes.Select(V));
                case MLine ml: return common + N(ml.Scale) + string.Join("", ml.Vertexes.Select(x => V(x.Location)));
                // Entity types without a case are compared only by the common part.
                default: return common;
            }
        }

        [Theory]
        [InlineData(DxfVersion.AutoCad2000, false)]
        [InlineData(DxfVersion.AutoCad2000, true)]
        [InlineData(DxfVersion.AutoCad2018, false)]
        [InlineData(DxfVersion.AutoCad2018, true)]
        public void Save_then_Load_gives_the_same_entities_tables_and_blocks(DxfVersion version, bool binary)
        {
            DxfDocument doc = Sample(version);
            string file = Files.Temp(".dxf");
            // Text and binary output are both round-tripped for each version.
            Assert.True(doc.Save(file, binary));
            DxfDocument back = new DxfDocument().Load(file);

            Assert.NotNull(back);
            Assert.Equal(version, back.DrawingVariables.AcadVer);
            // Sequences are compared, so entity order must survive as well.
            Assert.Equal(doc.Entities.Select(Sig), back.Entities.Select(Sig));
            Assert.Equal(AciColor.Red.Index, back.Layers["Walls"].Color.Index);
            Assert.Equal(new[] { 5.0, -2.5 }, back.Linetypes["Dashed2"].Segments);
            Assert.Equal("romans.shx", back.TextStyles["Notes"].FontFile);
            Assert.Equal(3.5, back.DimensionStyles["Mine"].TextHeight);
            Block mark = back.Blocks["Mark"];
            Assert.Equal(doc.Blocks["Mark"].Entities.Select(Sig), mark.Entities.Select(Sig));
            Assert.Equal("ID", mark.AttributeDefinitions.Values.Single().Tag);
        }

        /// <summary>The group code / value pairs of a text DXF file.</summary>
        private static List<KeyValuePair<int, string>> Pairs(string file)
        {
            string[] lines = File.ReadAllLines(file);
            var pairs = new List<KeyValuePair<int, string>>();
            // A trailing odd line without a value is ignored. Trim removes the padding around
            // group codes and values.
            for (int i = 0; i + 1 < lines.Length; i += 2)
                pairs.Add(new KeyValuePair<int, string>(int.Parse(lines[i].Trim()), lines[i + 1].Trim()));
            return pairs;
        }

        [Theory]
        [InlineData(DxfVersion.AutoCad2000, "AC1015")]
        [InlineData(DxfVersion.AutoCad2018, "AC1032")]
        public void Save_writes_the_sections_and_header_the_format_requires(DxfVersion version, string acadver)
        {
            string file = Files.Temp(".dxf");
            Assert.True(Sample(version).Save(file, false));
            var pairs = Pairs(file);

            // A section's name is the code-2 pair that follows each (0, SECTION) pair.
            var sections = pairs.Where((p, i) => i > 0 && pairs[i - 1].Key == 0 && pairs[i - 1].Value == "SECTION" && p.Key == 2).Select(p => p.Value);
            // Only the first six sections are checked, and they must be in this order.
            Assert.Equal(new[] { "HEADER", "CLASSES", "TABLES", "BLOCKS", "ENTITIES", "OBJECTS" }, sections.Take(6));
            Assert.Equal(new KeyValuePair<int, string>(0, "EOF"), pairs.Last());

            int ver = pairs.FindIndex(p => p.Key == 9 && p.Value == "$ACADVER");
            Assert.Equal(acadver, pairs[ver + 1].Value);
            // $HANDSEED is hexadecimal. Every handle in use must be below it.
            long seed = long.Parse(pairs[pairs.FindIndex(p => p.Key == 9 && p.Value == "$HANDSEED") + 1].Value, NumberStyles.HexNumber);

            // every object's own handle (5, or 105 in DIMSTYLE) after the header is unique and below $HANDSEED
            int header = pairs.FindIndex(p => p.Value == "ENDSEC");
            var handles = pairs.Where((p, i) => i > header && p.Key == 5 || (p.Key == 105 && pairs.Take(i).Last(q => q.Key == 0).Value == "DIMSTYLE"))
                               .Select(p => long.Parse(p.Value, NumberStyles.HexNumber)).ToList();
            // Requiring more than 40 handles keeps the uniqueness and range checks from passing on
            // an almost empty match.
            Assert.True(handles.Count > 40);
            Assert.Equal(handles.Count, handles.Distinct().Count());
            // Handle 0 is not a valid object handle.
            Assert.All(handles, h => Assert.True(h > 0 && h < seed, h.ToString("X") + " vs seed " + seed.ToString("X")));
        }
    }
}
