using System;
using System.Collections.Generic;

namespace LorveLia
{
    /// <summary>Kind of clipping boundary (IMAGE/WIPEOUT/UNDERLAY group 71).</summary>
    public enum ClippingBoundaryType
    {
        Rectangular = 1,
        Polygonal = 2
    }

    /// <summary>Clipping boundary of an image, wipeout or underlay: two opposite corners (rectangular) or a polygon, in the entity's local units.</summary>
    public partial class ClippingBoundary : ICloneable
    {
        private readonly List<Vector2> vertexes;

        /// <summary>Rectangle from its lower-left corner and size.</summary>
        public ClippingBoundary(double x, double y, double width, double height)
            : this(new Vector2(x, y), new Vector2(x + width, y + height)) { }

        /// <summary>Rectangle from two opposite corners.</summary>
        public ClippingBoundary(Vector2 firstCorner, Vector2 secondCorner)
        {
            vertexes = new List<Vector2> { firstCorner, secondCorner };
            Type = ClippingBoundaryType.Rectangular;
        }

        /// <summary>Polygon (at least 3 vertexes); two vertexes make a rectangle.</summary>
        public ClippingBoundary(IEnumerable<Vector2> vertexes)
        {
            if (vertexes == null) throw new ArgumentNullException(nameof(vertexes));
            this.vertexes = new List<Vector2>(vertexes);
            if (this.vertexes.Count < 2) throw new ArgumentOutOfRangeException(nameof(vertexes), "The clipping boundary needs at least two vertexes.");
            Type = this.vertexes.Count == 2 ? ClippingBoundaryType.Rectangular : ClippingBoundaryType.Polygonal;
        }

        public ClippingBoundaryType Type { get; set; }

        public IReadOnlyList<Vector2> Vertexes { get { return vertexes; } }

        public object Clone()
        {
            return new ClippingBoundary(vertexes) { Type = Type };
        }
    }
}
