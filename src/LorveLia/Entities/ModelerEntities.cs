using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>
    /// REGION, BODY, 3DSOLID and SURFACE keep their ACIS data as read: the encoded text lines of DXF
    /// codes 1 and 3 in ProprietaryDataLines (decoded by Global.ConvertACIS on the control side),
    /// and the modeler format version (DXF code 70).
    /// </summary>
    public abstract partial class ModelerEntity : EntityObject
    {
        private readonly List<string> proprietaryDataLines = new List<string>();

        protected ModelerEntity(EntityType type, string dxfCode) : base(type, dxfCode) { ModelerVersion = 1; }

        public short ModelerVersion { get; set; }
        public List<string> ProprietaryDataLines { get { return proprietaryDataLines; } }

        /// <summary>The edges of the model as lines, arcs, circles and ellipses in world coordinates.</summary>
        public List<EntityObject> Edges()
        {
            List<EntityObject> list = AcisModel.Parse(proprietaryDataLines).Edges();
            foreach (EntityObject e in list) GeobHelpers.CopyLook(this, e);
            return list;
        }

        /// <summary>Moves the model by composing the transformation into its ACIS transform record.</summary>
        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            List<string> lines = AcisModel.Transform(proprietaryDataLines, transformation, translation);
            if (lines != null) { proprietaryDataLines.Clear(); proprietaryDataLines.AddRange(lines); }
            Normal = GeobHelpers.TransformDirection(transformation, Normal);
        }

        /// <summary>Copies the model data and the common entity properties into a new instance.</summary>
        protected object CloneModel(ModelerEntity entity)
        {
            entity.ModelerVersion = ModelerVersion;
            entity.proprietaryDataLines.AddRange(proprietaryDataLines);
            return GeobHelpers.CopyCommon(this, entity);
        }
    }

    /// <summary>Region (DXF REGION): a planar area bounded by the edges of its ACIS data.</summary>
    public partial class Region : ModelerEntity
    {
        public Region() : base(EntityType.Region, "REGION") { }

        /// <summary>Extents of the region as last drawn.</summary>
        public Vector3 MinExtension { get; set; }
        public Vector3 MaxExtension { get; set; }

        /// <summary>The boundary of the region as lines, arcs, circles and ellipses in world coordinates.</summary>
        public List<EntityObject> RegionEntities() { return Edges(); }

        public override object Clone()
        {
            return CloneModel(new Region { MinExtension = MinExtension, MaxExtension = MaxExtension });
        }
    }

    /// <summary>Body (DXF BODY) with its ACIS data.</summary>
    public partial class Body : ModelerEntity
    {
        public Body() : base(EntityType.Body, "BODY") { }

        public override object Clone() { return CloneModel(new Body()); }
    }

    /// <summary>Surface (DXF SURFACE) with its ACIS data and isoline counts (codes 71, 72).</summary>
    public partial class Surface : ModelerEntity
    {
        public Surface() : base(EntityType.Surface, "SURFACE") { }

        public short UIsolines { get; set; }
        public short VIsolines { get; set; }

        public override object Clone() { return CloneModel(new Surface { UIsolines = UIsolines, VIsolines = VIsolines }); }
    }

    /// <summary>3D solid (DXF 3DSOLID) with its ACIS data and history handle (code 350).</summary>
    public partial class Solid3D : ModelerEntity
    {
        public Solid3D() : base(EntityType.Solid3D, "3DSOLID") { }

        /// <summary>Handle of the history object (DXF 350), or null.</summary>
        public string HistoryHandle { get; set; }

        /// <summary>Extents of the solid as last drawn.</summary>
        public Vector3 MinExtension { get; set; }
        public Vector3 MaxExtension { get; set; }

        public override object Clone()
        {
            return CloneModel(new Solid3D { HistoryHandle = HistoryHandle, MinExtension = MinExtension, MaxExtension = MaxExtension });
        }
    }
}
