using System;
using System.Collections.Generic;
using LorveLia.Blocks;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>Kind of a dimension (the low bits of DXF code 70; ArcLength is the ARC_DIMENSION entity).</summary>
    public enum DimensionType
    {
        Linear = 0,
        Aligned = 1,
        Angular = 2,
        Diameter = 3,
        Radius = 4,
        Angular3Point = 5,
        Ordinate = 6,
        ArcLength = 8
    }

    /// <summary>DIMENSION entity. Its defining points are 2D in the OCS given by Normal, at Elevation; its picture is
    /// the anonymous Block (lines, arrowheads and an MText) that BuildBlock makes from them and from the Style.</summary>
    public abstract partial class Dimension : EntityObject
    {
        private DimensionStyle style = DimensionStyle.Default;
        private double lineSpacingFactor = 1.0;
        private Vector3? minExtension;
        private Vector3? maxExtension;

        protected Dimension(DimensionType type) : base(EntityType.Dimension, "DIMENSION")
        {
            DimensionType = type;
            AttachmentPoint = MTextAttachmentPoint.MiddleCenter;
            LineSpacingStyle = MTextLineSpacingStyle.AtLeast;
        }

        public DimensionType DimensionType { get; }

        public DimensionStyle Style { get { return style; } set { style = value ?? DimensionStyle.Default; } }

        /// <summary>The block that pictures the dimension (named "*Dn" in a drawing), or null until one is built.</summary>
        public Block Block { get; set; }

        /// <summary>DXF code 10 (its meaning depends on the type); setting it moves the feature it stands for.</summary>
        public abstract Vector3 DefinitionPoint { get; set; }

        /// <summary>Middle point of the text (DXF code 11); BuildBlock stores where it put the text.</summary>
        public Vector2 TextReferencePoint { get; set; }

        /// <summary>DXF code 12: insertion point of the block for baseline/continued dimensions (normally zero).</summary>
        public Vector3 InsertionPoint { get; set; }

        public double Elevation { get; set; }

        /// <summary>Measured value: a length, or degrees for angular dimensions.</summary>
        public abstract double Measurement { get; }

        /// <summary>Text override (DXF 1): null or empty = the measurement, "&lt;&gt;" stands for the measurement, " " = no text.</summary>
        public string UserText { get; set; }

        /// <summary>Text rotation in degrees (DXF 53); 0 = the default placement.</summary>
        public double TextRotation { get; set; }

        public MTextAttachmentPoint AttachmentPoint { get; set; }

        public MTextLineSpacingStyle LineSpacingStyle { get; set; }

        public double LineSpacingFactor
        {
            get { return lineSpacingFactor; }
            set { lineSpacingFactor = value < 0.25 ? 0.25 : value > 4.0 ? 4.0 : value; }
        }

        /// <summary>Box of the drawn dimension (stored by the control; the definition point until then).</summary>
        public Vector3 MinExtension { get { return minExtension ?? DefinitionPoint; } set { minExtension = value; } }

        public Vector3 MaxExtension { get { return maxExtension ?? DefinitionPoint; } set { maxExtension = value; } }

        /// <summary>Builds a new block with the given name holding the dimension's picture.</summary>
        public Block BuildBlock(string name)
        {
            Block block = new Block(name);
            if (name != null && name.StartsWith("*")) block.Flags = BlockTypeFlags.AnonymousBlock;
            foreach (EntityObject e in BuildEntities()) block.Entities.Add(e);
            return block;
        }

        /// <summary>The entities of the picture, in the OCS plane at Elevation.</summary>
        internal List<EntityObject> BuildEntities()
        {
            List<EntityObject> list = new List<EntityObject>();
            Build(list);
            return list;
        }

        /// <summary>Refreshes the entities of the current block after the dimension changed.</summary>
        public void Update()
        {
            if (Block == null) return;
            Block.Entities.Clear();
            foreach (EntityObject e in BuildEntities()) Block.Entities.Add(e);
            minExtension = maxExtension = null;
        }

        /// <summary>Copies of the picture's entities in world space, with ByBlock properties and layer "0" resolved to the dimension's.</summary>
        public List<EntityObject> Explode()
        {
            List<EntityObject> result = new List<EntityObject>();
            IEnumerable<EntityObject> source = Block != null && Block.Entities.Count > 0 ? (IEnumerable<EntityObject>)Block.Entities : BuildEntities();
            bool toWorld = Normal != Vector3.UnitZ;
            Matrix frame = MathHelper.ArbitraryAxis(Normal);
            foreach (EntityObject e in source)
            {
                EntityObject copy = (EntityObject)e.Clone();
                if (toWorld) copy.TransformBy(frame, Vector3.Zero);
                if (copy.Color.IsByBlock) copy.Color = (AciColor)Color.Clone();
                if (string.Equals(copy.Linetype.Name, "ByBlock", StringComparison.OrdinalIgnoreCase)) copy.Linetype = Linetype;
                if (copy.Lineweight == Lineweight.ByBlock) copy.Lineweight = Lineweight;
                if (copy.Layer.Name == "0") copy.Layer = Layer;
                result.Add(copy);
            }
            return result;
        }

        /// <summary>Adds the entities of the picture.</summary>
        protected abstract void Build(List<EntityObject> entities);

        /// <summary>Moves the defining points: point maps an OCS point, vector an OCS direction.</summary>
        protected abstract void TransformPoints(Func<Vector2, Vector2> point, Func<Vector2, Vector2> vector);

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            Vector3 oldNormal = Normal;
            double elevation = Elevation;
            Vector3 newNormal = AnnotationMath.MapNormal(transformation, oldNormal);
            double z = elevation;
            Func<Vector2, Vector2> point = p => AnnotationMath.MapPoint(p, elevation, oldNormal, transformation, translation, newNormal, out z);
            Func<Vector2, Vector2> vector = v => AnnotationMath.MapVector(v, oldNormal, transformation, newNormal);
            TransformPoints(point, vector);
            TextReferencePoint = point(TextReferencePoint);
            InsertionPoint = transformation * InsertionPoint + translation;
            Elevation = z;
            Normal = newNormal;
            Update();
            minExtension = maxExtension = null;
        }

        /// <summary>Copies the properties every dimension has (the copy gets no block: a drawing builds its own).</summary>
        protected T CopyBase<T>(T d) where T : Dimension
        {
            EntityGeometry.CopyCommon(this, d, true);
            d.style = style;
            d.TextReferencePoint = TextReferencePoint;
            d.InsertionPoint = InsertionPoint;
            d.Elevation = Elevation;
            d.UserText = UserText;
            d.TextRotation = TextRotation;
            d.AttachmentPoint = AttachmentPoint;
            d.LineSpacingStyle = LineSpacingStyle;
            d.LineSpacingFactor = LineSpacingFactor;
            return d;
        }
    }
}
