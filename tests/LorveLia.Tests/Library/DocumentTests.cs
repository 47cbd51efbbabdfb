using System.Collections.Generic;
using System.Linq;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Tables;
using System.Globalization;
using System.Xml.Linq;
using Xunit;

namespace LorveLia.Tests.Library
{
    public class DocumentTests
    {
        /// <summary>
        /// A line on layer Edges, a three-vertex polyline, an insert of block Mark with one
        /// attribute definition, and a circle.
        /// </summary>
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
            // Tables, the block and its entity need handles as well as the drawing's entities.
            List<DxfObject> objects = new List<DxfObject> { doc.Layers, doc.Linetypes, doc.Blocks, insert.Block, insert.Block.Entities[0] };
            objects.AddRange(doc.Entities);
            objects.AddRange(polyline.Vertexes);
            objects.AddRange(insert.Attributes);
            objects.AddRange(doc.Layers);
            objects.AddRange(doc.Linetypes);
            objects.AddRange(doc.TextStyles);

            Assert.All(objects, o => Assert.False(string.IsNullOrEmpty(o.Handle), o.CodeName + " has no handle"));
            // Handles are hex, so they are compared without case.
            Assert.Equal(objects.Count, objects.Select(o => o.Handle.ToUpperInvariant()).Distinct().Count());
            foreach (DxfObject o in objects)
            {
                Assert.Same(o, doc.GetObjectByHandle(o.Handle));
                // Lookup by handle ignores case.
                Assert.Same(o, doc.GetObjectByHandle(o.Handle.ToLowerInvariant()));
            }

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
            // The line no longer counts as a reference of its layer.
            Assert.DoesNotContain(line, doc.Layers.GetReferences("Edges"));
            // Removing an entity twice gives false.
            Assert.False(doc.RemoveEntity(line));

            Assert.True(doc.RemoveEntity(polyline));
            Assert.Empty(doc.Polylines);
            // Removing a polyline also frees its vertexes' handles.
            Assert.Null(doc.GetObjectByHandle(vertexHandle));
            Assert.True(doc.RemoveEntity(insert));
            Assert.Empty(doc.Inserts);
            Assert.DoesNotContain(insert, doc.Blocks.GetReferences("Mark"));

            // Three entities were removed and the circle stays.
            Assert.Equal(count - 3, doc.Entities.Count);
            Assert.Single(doc.Circles);
            // the layer is free again and can go
            Assert.True(doc.Layers.Remove("Edges"));
        }

        [Fact]
        public void ToSVG_HoldsOneElementPerEntityDrawn()
        {
            DxfDocument doc = new DxfDocument();
            doc.AddEntity(new Line(new Vector2(0, 0), new Vector2(10, 5)));
            doc.AddEntity(new Circle(new Vector2(20, 0), 2.0));
            doc.AddEntity(new Arc(new Vector2(0, 10), 3.0, 0.0, 90.0));
            doc.AddEntity(new LwPolyline(new[] { new LwPolylineVertex(0, 0), new LwPolylineVertex(4, 0), new LwPolylineVertex(4, 4) }, true));
            doc.AddEntity(new Text("Hi & bye", new Vector2(5, 5), 1.0));
            // not drawn: an invisible entity and one on a layer that is off
            doc.AddEntity(new Line(Vector2.Zero, Vector2.UnitY) { IsVisible = false });
            doc.AddEntity(new Circle(Vector2.Zero, 9.0) { Layer = new Layer("Off") { IsVisible = false } });

            XElement root = XDocument.Parse(doc.ToSVG(SVGUnits.Pixel)).Root;
            XNamespace ns = "http://www.w3.org/2000/svg";
            Assert.Equal(ns + "svg", root.Name);
            List<XElement> shapes = root.Descendants().Where(x => x.Name != ns + "g" && x.Name != ns + "title").ToList();
            // Five drawn entities. Group and title elements are not counted as shapes.
            Assert.Equal(5, shapes.Count);
            XElement circle = Assert.Single(shapes, x => x.Name == ns + "circle");
            Assert.Equal(20.0, double.Parse((string)circle.Attribute("cx"), CultureInfo.InvariantCulture), 9);
            Assert.Equal(2.0, double.Parse((string)circle.Attribute("r"), CultureInfo.InvariantCulture), 9);
            // The & is escaped in the XML and read back as written.
            Assert.Equal("Hi & bye", Assert.Single(shapes, x => x.Name == ns + "text").Value);
            Assert.Single(shapes, x => x.Name == ns + "path"); // the arc
            // Y points down in SVG: the line's end (10, 5) is written as 10,-5
            Assert.Contains(shapes, x => ((string)x.Attribute("points") ?? "").Contains("10,-5"));
        }
    }
}
