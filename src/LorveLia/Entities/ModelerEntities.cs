using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    // REGION, BODY, 3DSOLID and SURFACE keep their ACIS data as read: the encoded text lines of DXF
    // codes 1 and 3 in ProprietaryDataLines (decoded by Global.ConvertACIS on the control side),
    // and the modeler format version (DXF code 70).

    /// <summary>Region (DXF REGION): a planar area bounded by the edges of its ACIS data.</summary>
    public partial class Region : EntityObject
    {
        private readonly List<string> proprietaryDataLines = new List<string>();

        public Region() : base(EntityType.Region, "REGION") { ModelerVersion = 1; }

        public short ModelerVersion { get; set; }
        public List<string> ProprietaryDataLines { get { return proprietaryDataLines; } }

        /// <summary>Extents of the region as last drawn.</summary>
        public Vector3 MinExtension { get; set; }
        public Vector3 MaxExtension { get; set; }

        /// <summary>The boundary of the region as lines, arcs, circles and ellipses in world coordinates.</summary>
        public List<EntityObject> RegionEntities()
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

        public override object Clone()
        {
            Region entity = new Region { ModelerVersion = ModelerVersion, MinExtension = MinExtension, MaxExtension = MaxExtension };
            entity.proprietaryDataLines.AddRange(proprietaryDataLines);
            return GeobHelpers.CopyCommon(this, entity);
        }
    }

    /// <summary>Body (DXF BODY) with its ACIS data.</summary>
    public partial class Body : EntityObject
    {
        private readonly List<string> proprietaryDataLines = new List<string>();

        public Body() : base(EntityType.Body, "BODY") { ModelerVersion = 1; }

        public short ModelerVersion { get; set; }
        public List<string> ProprietaryDataLines { get { return proprietaryDataLines; } }

        /// <summary>The edges of the body as lines, arcs, circles and ellipses in world coordinates.</summary>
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

        public override object Clone()
        {
            Body entity = new Body { ModelerVersion = ModelerVersion };
            entity.proprietaryDataLines.AddRange(proprietaryDataLines);
            return GeobHelpers.CopyCommon(this, entity);
        }
    }

    /// <summary>Surface (DXF SURFACE) with its ACIS data and isoline counts (codes 71, 72).</summary>
    public partial class Surface : EntityObject
    {
        private readonly List<string> proprietaryDataLines = new List<string>();

        public Surface() : base(EntityType.Surface, "SURFACE") { ModelerVersion = 1; }

        public short ModelerVersion { get; set; }
        public List<string> ProprietaryDataLines { get { return proprietaryDataLines; } }
        public short UIsolines { get; set; }
        public short VIsolines { get; set; }

        /// <summary>The edges of the surface as lines, arcs, circles and ellipses in world coordinates.</summary>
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

        public override object Clone()
        {
            Surface entity = new Surface { ModelerVersion = ModelerVersion, UIsolines = UIsolines, VIsolines = VIsolines };
            entity.proprietaryDataLines.AddRange(proprietaryDataLines);
            return GeobHelpers.CopyCommon(this, entity);
        }
    }

    /// <summary>3D solid (DXF 3DSOLID) with its ACIS data and history handle (code 350).</summary>
    public partial class Solid3D : EntityObject
    {
        private readonly List<string> proprietaryDataLines = new List<string>();

        public Solid3D() : base(EntityType.Solid3D, "3DSOLID") { ModelerVersion = 1; }

        public short ModelerVersion { get; set; }
        public List<string> ProprietaryDataLines { get { return proprietaryDataLines; } }

        /// <summary>Handle of the history object (DXF 350), or null.</summary>
        public string HistoryHandle { get; set; }

        /// <summary>Extents of the solid as last drawn.</summary>
        public Vector3 MinExtension { get; set; }
        public Vector3 MaxExtension { get; set; }

        /// <summary>The edges of the solid as lines, arcs, circles and ellipses in world coordinates.</summary>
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

        public override object Clone()
        {
            Solid3D entity = new Solid3D
            {
                ModelerVersion = ModelerVersion,
                HistoryHandle = HistoryHandle,
                MinExtension = MinExtension,
                MaxExtension = MaxExtension
            };
            entity.proprietaryDataLines.AddRange(proprietaryDataLines);
            return GeobHelpers.CopyCommon(this, entity);
        }
    }
}
