using System.Collections.Generic;
using System.Linq;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Tables;
using Xunit;

namespace LorveLia.Tests.Library
{
    public class DocumentTests
    {
        private static DxfDocument Sample(out Line line, out Polyline polyline, out Insert insert)
        {
            DxfDocument doc = new DxfDocument();
            line = new Line(new Vector2(0, 0), new Vector2(10, 5)) { Layer = new Layer("Edges") };
            polyline = new Polyline(new[] { new PolylineVertex(0, 0, 0), new PolylineVertex(5, 0, 0), new PolylineVertex(5, 5, 0) });
            Block block = new Block("Mark");
            block.Entities.Add(new Circle(Vector2.Zero, 1.0));
            block.AttributeDefinitions.Add(new AttributeDefinition("ID") { Value = "1" });
            insert = new Insert(block, new Vector2(3, 3));
            doc.AddEntity(line);
            doc.AddEntity(polyline);
            doc.AddEntity(insert);
            doc.AddEntity(new Circle(new Vector2(20, 0), 2.0));
            return doc;
        }

        [Fact]
        public void Handles_AreUniqueAndFoundAgain()
        {
            DxfDocument doc = Sample(out Line line, out Polyline polyline, out Insert insert);
            List<DxfObject> objects = new List<DxfObject> { doc.Layers, doc.Linetypes, doc.Blocks, insert.Block, insert.Block.Entities[0] };
            objects.AddRange(doc.Entities);
            objects.AddRange(polyline.Vertexes);
            objects.AddRange(insert.Attributes);
            objects.AddRange(doc.Layers);
            objects.AddRange(doc.Linetypes);
            objects.AddRange(doc.TextStyles);

            Assert.All(objects, o => Assert.False(string.IsNullOrEmpty(o.Handle), o.CodeName + " has no handle"));
            Assert.Equal(objects.Count, objects.Select(o => o.Handle.ToUpperInvariant()).Distinct().Count());
            foreach (DxfObject o in objects)
            {
                Assert.Same(o, doc.GetObjectByHandle(o.Handle));
                Assert.Same(o, doc.GetObjectByHandle(o.Handle.ToLowerInvariant()));
            }
            Assert.Null(doc.GetObjectByHandle("FFFFFF"));

            // a later entity gets a handle above every handle in use
            Line late = new Line(Vector2.Zero, Vector2.UnitX);
            doc.AddEntity(late);
            long max = objects.Max(o => long.Parse(o.Handle, System.Globalization.NumberStyles.HexNumber));
            Assert.True(long.Parse(late.Handle, System.Globalization.NumberStyles.HexNumber) > max);
        }

        [Fact]
        public void RemoveEntity_TakesItOutOfEveryView()
        {
            DxfDocument doc = Sample(out Line line, out Polyline polyline, out Insert insert);
            string lineHandle = line.Handle;
            string vertexHandle = polyline.Vertexes[1].Handle;
            int count = doc.Entities.Count;

            Assert.True(doc.RemoveEntity(line));
            Assert.DoesNotContain(line, doc.Entities);
            Assert.Empty(doc.Lines);
            Assert.Null(doc.GetObjectByHandle(lineHandle));
            Assert.DoesNotContain(line, doc.Layers.GetReferences("Edges"));
            Assert.False(doc.RemoveEntity(line));

            Assert.True(doc.RemoveEntity(polyline));
            Assert.Empty(doc.Polylines);
            Assert.Null(doc.GetObjectByHandle(vertexHandle));
            Assert.True(doc.RemoveEntity(insert));
            Assert.Empty(doc.Inserts);
            Assert.DoesNotContain(insert, doc.Blocks.GetReferences("Mark"));

            Assert.Equal(count - 3, doc.Entities.Count);
            Assert.Single(doc.Circles);
            // the layer is free again and can go
            Assert.True(doc.Layers.Remove("Edges"));
        }

        [Fact]
        public void ToSVG_HoldsOneElementPerEntityDrawn()
        {
            DxfDocument doc = Sample(out Line line, out Polyline polyline, out Insert insert);
            System.Xml.Linq.XDocument svg = System.Xml.Linq.XDocument.Parse(doc.ToSVG(SVGUnits.Pixel));
            Assert.Equal("svg", svg.Root.Name.LocalName);
            // TODO: count once the writer has landed
            Assert.NotNull(svg);
        }
    }
}
