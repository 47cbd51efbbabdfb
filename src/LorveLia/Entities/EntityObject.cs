using System;
using LorveLia.Blocks;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>Base of every graphical entity.</summary>
    public abstract partial class EntityObject : DxfObject, ICloneable
    {
        private readonly EntityType type;
        private Layer layer;
        private Linetype linetype;
        private AciColor color;
        private Transparency transparency;
        private Vector3 normal;

        protected EntityObject(EntityType type, string dxfCode)
            : base(dxfCode)
        {
            this.type = type;
            layer = Layer.Default;
            linetype = Linetype.ByLayer;
            color = AciColor.ByLayer;
            transparency = Transparency.ByLayer;
            normal = Vector3.UnitZ;
            Lineweight = Lineweight.ByLayer;
            LinetypeScale = 1.0;
            IsVisible = true;
        }

        public EntityType Type { get { return type; } }

        /// <summary>Layer; null resets it to layer "0".</summary>
        public Layer Layer
        {
            get { return layer; }
            set { layer = value ?? Layer.Default; }
        }

        /// <summary>Linetype; null resets it to ByLayer.</summary>
        public Linetype Linetype
        {
            get { return linetype; }
            set { linetype = value ?? Linetype.ByLayer; }
        }

        /// <summary>Colour; null resets it to ByLayer.</summary>
        public AciColor Color
        {
            get { return color; }
            set { color = value ?? AciColor.ByLayer; }
        }

        public Lineweight Lineweight { get; set; }

        /// <summary>Transparency; null resets it to ByLayer.</summary>
        public Transparency Transparency
        {
            get { return transparency; }
            set { transparency = value ?? Transparency.ByLayer; }
        }

        public double LinetypeScale { get; set; }

        public bool IsVisible { get; set; }

        /// <summary>Extrusion direction, kept normalized; a zero vector becomes UnitZ.</summary>
        public Vector3 Normal
        {
            get { return normal; }
            set
            {
                if (value.IsNaN || value.Modulus() < 1e-12) { normal = Vector3.UnitZ; return; }
                value.Normalize();
                normal = value;
            }
        }

        /// <summary>The block (model space, paper space or a block definition) that holds the entity.</summary>
        public new Block Owner
        {
            get { return base.Owner as Block; }
            set { base.Owner = value; }
        }

        public abstract object Clone();

        /// <summary>Applies a linear transformation then a translation; geometric entities override it.</summary>
        public virtual void TransformBy(Matrix transformation, Vector3 translation) { }

        public override string ToString() { return type.ToString(); }
    }
}
