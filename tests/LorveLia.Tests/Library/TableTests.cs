using System.Collections.Generic;
using LorveLia.Entities;
using LorveLia.Tables;
using Xunit;

namespace LorveLia.Tests.Library
{
    /// <summary>
    /// Linetypes, and the layer, linetype and text style tables of a document.
    /// </summary>
    public class TableTests
    {
        [Fact]
        public void Linetype_PatternLengthIsTheSumOfDashesGapsAndDots()
        {
            List<double> pattern = new List<double> { 0.5, -0.25, 0.0, -0.25 };
            Linetype dashDot = new Linetype("DashDot", pattern, "__ . __");
            pattern.Add(7.0); // the linetype keeps its own copy
            Assert.Equal(new[] { 0.5, -0.25, 0.0, -0.25 }, dashDot.Segments);
            // The length sums absolute values: 0.5 + 0.25 + 0 + 0.25 = 1.0, and later 1.25 + 0.375
            // = 1.625.
            Assert.Equal(1.0, dashDot.Length, 12);
            dashDot.Segments = new List<double> { 1.25, -0.375 };
            Assert.Equal(1.625, dashDot.Length, 12);
            // Continuous has no segments.
            Assert.Equal(0.0, Linetype.Continuous.Length);
        }

        [Fact]
        public void AddEntity_HandsTheEntityTheDocumentsLayerAndLinetype()
        {
            DxfDocument doc = new DxfDocument();
            Linetype dashed = new Linetype("Dashed", new List<double> { 0.5, -0.25 });
            Layer walls = new Layer("Walls") { Color = AciColor.Red, Linetype = dashed };
            Line a = new Line(new Vector2(0, 0), new Vector2(1, 0)) { Layer = walls, Linetype = new Linetype("Center", new List<double> { 1, -0.2, 0.2, -0.2 }) };
            doc.AddEntity(a);

            // a new layer name adds the layer, and its linetype and the entity's linetype come along
            Assert.Same(walls, doc.Layers["walls"]);
            Assert.Same(walls, a.Layer);
            // Names match regardless of case: these were added as "Dashed" and "Center".
            Assert.Same(doc.Linetypes["DASHED"], walls.Linetype);
            Assert.Same(doc.Linetypes["center"], a.Linetype);
            Assert.Contains(a, doc.Layers.GetReferences("WALLS"));

            // a second entity with another object of the same name gets the entry already there
            Line b = new Line(new Vector2(0, 1), new Vector2(1, 1)) { Layer = new Layer("WALLS") { Color = AciColor.Blue } };
            doc.AddEntity(b);
            Assert.Same(walls, b.Layer);
            // The entry already there wins, so the blue of the second object is dropped and Walls
            // stays index 1.
            Assert.Equal(1, walls.Color.Index);
            Assert.Equal(2, doc.Layers.GetReferences(walls).Count);

            // a layer owned by another drawing is copied, not taken away
            DxfDocument other = new DxfDocument();
            Line c = new Line(Vector2.Zero, Vector2.UnitY) { Layer = walls };
            other.AddEntity(c);
            Assert.NotSame(walls, c.Layer);
            Assert.Same(other.Layers["Walls"], c.Layer);
            Assert.Same(walls, doc.Layers["Walls"]);
            // The original stays owned by the first document's layers.
            Assert.Same(doc.Layers, walls.Owner);
            Assert.Equal(1, c.Layer.Color.Index);
            Assert.Same(other.Linetypes["Dashed"], c.Layer.Linetype);
        }

        [Fact]
        public void TableObjects_AddReturnsTheExistingEntryAndLooksUpCaseInsensitively()
        {
            DxfDocument doc = new DxfDocument();
            // A new document already holds entries, so the count is compared relative to this one.
            int count = doc.Layers.Count;
            Layer first = doc.Layers.Add(new Layer("Doors"));
            Layer second = doc.Layers.Add(new Layer("DOORS"));
            Assert.Same(first, second);
            Assert.Equal(count + 1, doc.Layers.Count);
            Assert.Same(first, doc.Layers["dOoRs"]);
            Assert.True(doc.Layers.Contains("doors"));
            Assert.True(doc.Layers.TryGetValue("DoOrS", out Layer found) && ReferenceEquals(found, first));
            // An unknown name gives null.
            Assert.Null(doc.Layers["Windows"]);
        }

        [Fact]
        public void TableObjects_ReservedAndUsedEntriesAreNotRemoved()
        {
            DxfDocument doc = new DxfDocument();
            // Reserved entries are layer "0", linetypes ByLayer, ByBlock and Continuous, and text
            // style Standard. Removing them returns false.
            Assert.False(doc.Layers.Remove("0"));
            Assert.False(doc.Linetypes.Remove("ByLayer"));
            Assert.False(doc.Linetypes.Remove("continuous"));
            Assert.False(doc.TextStyles.Remove("Standard"));

            Layer used = doc.Layers.Add(new Layer("Used"));
            doc.Layers.Add(new Layer("Free"));
            Line line = new Line(Vector2.Zero, Vector2.UnitX) { Layer = used };
            doc.AddEntity(line);
            // A layer still referenced by an entity is kept.
            Assert.False(doc.Layers.Remove("Used"));
            Assert.True(doc.Layers.Remove("free"));
            Assert.Null(doc.Layers["Free"]);

            // Clear leaves the reserved entries in place.
            doc.Layers.Clear();
            Assert.NotNull(doc.Layers["0"]);
            Assert.NotNull(doc.Linetypes["ByBlock"]);
            doc.Linetypes.Clear();
            Assert.NotNull(doc.Linetypes["ByLayer"]);
            Assert.NotNull(doc.Linetypes["Continuous"]);
        }
    }
}
