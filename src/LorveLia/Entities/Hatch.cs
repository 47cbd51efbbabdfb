using System;
using System.Collections.Generic;
using LorveLia.Collections;

namespace LorveLia.Entities
{
    /// <summary>
    /// Hatch (DXF HATCH): boundary paths in the object coordinate system of Normal at Elevation,
    /// filled with a pattern, a solid color or a gradient.
    /// </summary>
    public partial class Hatch : EntityObject
    {
        private readonly ObservableCollection<HatchBoundaryPath> boundaryPaths;
        private readonly List<Vector2> seedPoints = new List<Vector2>();
        private HatchPattern pattern;
        private bool associative;

        public Hatch(HatchPattern pattern, bool associative) : this(pattern, null, associative) { }

        public Hatch(HatchPattern pattern, IEnumerable<HatchBoundaryPath> paths, bool associative)
            : base(EntityType.Hatch, "HATCH")
        {
            this.pattern = pattern ?? HatchPattern.Solid;
            this.associative = associative;
            boundaryPaths = new ObservableCollection<HatchBoundaryPath>();
            boundaryPaths.BeforeAddItem += BoundaryPaths_BeforeAddItem;
            boundaryPaths.AddItem += BoundaryPaths_AddItem;
            if (paths != null) foreach (HatchBoundaryPath p in paths) boundaryPaths.Add(p);
        }

        private void BoundaryPaths_BeforeAddItem(object sender, ObservableCollectionEventArgs<HatchBoundaryPath> e)
        {
            if (e.Item == null) e.Cancel = true;
        }

        private void BoundaryPaths_AddItem(object sender, ObservableCollectionEventArgs<HatchBoundaryPath> e)
        {
            // only an associative hatch keeps the link to the boundary entities
            if (!associative) e.Item.ClearContour();
        }

        public ObservableCollection<HatchBoundaryPath> BoundaryPaths { get { return boundaryPaths; } }

        public HatchPattern Pattern
        {
            get { return pattern; }
            set { if (value != null) pattern = value; }
        }

        /// <summary>Name of the pattern (DXF code 2); gradients use SOLID.</summary>
        public string PatternName
        {
            get { return pattern.Name; }
            set { pattern.Name = value; }
        }

        /// <summary>True when the boundary paths are linked to their source entities (DXF code 71).</summary>
        public bool Associative
        {
            get { return associative; }
            internal set { associative = value; }
        }

        /// <summary>Z of the hatch plane in its object coordinate system.</summary>
        public double Elevation { get; set; }

        /// <summary>Seed points (DXF codes 98, 10/20).</summary>
        public List<Vector2> SeedPoints { get { return seedPoints; } }

        /// <summary>Pixel size used for intersection and ray casting (DXF code 47).</summary>
        public double PixelSize { get; set; }

        /// <summary>Extents of the hatch as last drawn.</summary>
        public Vector3 MinExtension { get; set; }
        public Vector3 MaxExtension { get; set; }

        /// <summary>Drops the links between the boundary paths and their entities and makes the hatch non associative.</summary>
        public void UnLinkBoundary()
        {
            associative = false;
            foreach (HatchBoundaryPath path in boundaryPaths) path.ClearContour();
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            OcsPlaneMap map = OcsPlaneMap.Create(transformation, translation, Normal, Elevation);
            foreach (HatchBoundaryPath path in boundaryPaths) path.TransformBy(map);
            pattern.TransformBy(map);
            for (int i = 0; i < seedPoints.Count; i++) seedPoints[i] = map.Apply(seedPoints[i]);
            Normal = map.Normal;
            Elevation = map.Elevation;
        }

        public override object Clone()
        {
            Hatch entity = new Hatch((HatchPattern)pattern.Clone(), associative)
            {
                Elevation = Elevation,
                PixelSize = PixelSize,
                MinExtension = MinExtension,
                MaxExtension = MaxExtension
            };
            foreach (HatchBoundaryPath path in boundaryPaths) entity.boundaryPaths.Add((HatchBoundaryPath)path.Clone());
            entity.seedPoints.AddRange(seedPoints);
            return GeobHelpers.CopyCommon(this, entity);
        }
    }
}
