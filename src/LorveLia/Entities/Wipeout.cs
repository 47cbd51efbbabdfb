using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>
    /// WIPEOUT entity: an area that hides what lies behind it. Its ClippingBoundary holds the outline in the entity's OCS
    /// (Normal) drawing coordinates at height Elevation: two opposite corners of a rectangle, or a polygon.
    /// </summary>
    public partial class Wipeout : EntityObject
    {
        private ClippingBoundary clippingBoundary;
        private double elevation;

        public Wipeout() : this(new ClippingBoundary(0.0, 0.0, 1.0, 1.0)) { }

        public Wipeout(double x, double y, double width, double height) : this(new ClippingBoundary(x, y, width, height)) { }

        public Wipeout(ClippingBoundary clippingBoundary)
            : base(EntityType.Wipeout, "WIPEOUT")
        {
            this.clippingBoundary = clippingBoundary ?? new ClippingBoundary(0.0, 0.0, 1.0, 1.0);
        }

        /// <summary>Outline of the wipeout (OCS); null is replaced by a unit square.</summary>
        public ClippingBoundary ClippingBoundary
        {
            get { return clippingBoundary; }
            set { clippingBoundary = value ?? new ClippingBoundary(0.0, 0.0, 1.0, 1.0); }
        }

        public double Elevation { get { return elevation; } set { elevation = value; } }

        /// <summary>Outline as a polygon in OCS (a rectangle gives its four corners).</summary>
        internal List<Vector2> Polygon()
        {
            IReadOnlyList<Vector2> v = clippingBoundary.Vertexes;
            if (v.Count == 2)
                return new List<Vector2> { v[0], new Vector2(v[1].X, v[0].Y), v[1], new Vector2(v[0].X, v[1].Y) };
            return new List<Vector2>(v);
        }

        /// <summary>
        /// DXF form: world insertion point (code 10, lower-left corner), U and V vectors of the whole image (codes 11, 12,
        /// image size 1 x 1) and the clip vertices (code 14) in image coordinates, from -0.5 to 0.5 with Y pointing down.
        /// </summary>
        internal void GetDxfVectors(out Vector3 worldPosition, out Vector3 u, out Vector3 v, out List<Vector2> clipVertexes)
        {
            IReadOnlyList<Vector2> pts = clippingBoundary.Vertexes;
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (Vector2 p in pts)
            {
                minX = Math.Min(minX, p.X); minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X); maxY = Math.Max(maxY, p.Y);
            }
            double w = maxX - minX, h = maxY - minY;
            if (w <= 0) w = 1.0;
            if (h <= 0) h = 1.0;
            worldPosition = EntityGeometry.OcsToWcs(new Vector3(minX, minY, elevation), Normal);
            u = EntityGeometry.OcsToWcs(new Vector3(w, 0, 0), Normal);
            v = EntityGeometry.OcsToWcs(new Vector3(0, h, 0), Normal);
            clipVertexes = new List<Vector2>(pts.Count);
            foreach (Vector2 p in pts)
                clipVertexes.Add(new Vector2((p.X - minX) / w - 0.5, 0.5 - (p.Y - minY) / h));
        }

        /// <summary>Sets normal, elevation and boundary from the DXF insertion point, pixel vectors, image size and clip vertices.</summary>
        internal void SetFromDxfVectors(Vector3 worldPosition, Vector3 u, Vector3 v, double pixelWidth, double pixelHeight, IList<Vector2> clipVertexes)
        {
            Vector3 n = Vector3.CrossProduct(u, v);
            Normal = n.Modulus() < 1e-12 ? Vector3.UnitZ : n;
            if (pixelWidth <= 0) pixelWidth = 1.0;
            if (pixelHeight <= 0) pixelHeight = 1.0;
            List<Vector2> corners = new List<Vector2>();
            if (clipVertexes == null || clipVertexes.Count < 2)
                clipVertexes = new List<Vector2> { new Vector2(-0.5, -0.5), new Vector2(pixelWidth - 0.5, pixelHeight - 0.5) };
            double z = 0.0;
            foreach (Vector2 c in clipVertexes)
            {
                Vector3 w = worldPosition + u * (c.X + 0.5) + v * (pixelHeight - 0.5 - c.Y);
                Vector3 o = EntityGeometry.WcsToOcs(w, Normal);
                corners.Add(new Vector2(o.X, o.Y));
                z = o.Z;
            }
            // a closed polygon may repeat its first vertex
            if (corners.Count > 3 && corners[0].Equals(corners[corners.Count - 1], 1e-12)) corners.RemoveAt(corners.Count - 1);
            elevation = z;
            clippingBoundary = new ClippingBoundary(corners);
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            EntityGeometry.PlanarMap map = EntityGeometry.Planar(transformation, translation, Normal);
            // a rectangle stays a rectangle only for maps without rotation or shear, so it is turned into a polygon
            List<Vector2> pts = clippingBoundary.Vertexes.Count == 2 ? Polygon() : new List<Vector2>(clippingBoundary.Vertexes);
            List<Vector2> result = new List<Vector2>(pts.Count);
            double z = map.Point(new Vector3(0, 0, elevation)).Z;
            foreach (Vector2 p in pts)
            {
                Vector3 q = map.Point(new Vector3(p.X, p.Y, elevation));
                result.Add(new Vector2(q.X, q.Y));
                z = q.Z;
            }
            elevation = z;
            clippingBoundary = new ClippingBoundary(result);
            Normal = map.NewNormal;
        }

        public override object Clone()
        {
            Wipeout e = new Wipeout((ClippingBoundary)clippingBoundary.Clone()) { Elevation = elevation };
            EntityGeometry.CopyCommon(this, e, true);
            return e;
        }
    }
}
