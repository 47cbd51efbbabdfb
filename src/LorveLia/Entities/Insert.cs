using System;
using System.Collections.Generic;
using LorveLia.Blocks;
using LorveLia.Collections;
using LorveLia.Units;

namespace LorveLia.Entities
{
    /// <summary>INSERT: a placed block reference (optionally an array, MINSERT) with its attributes.
    /// Position is in the OCS given by Normal; Rotation in degrees.</summary>
    public partial class Insert : EntityObject
    {
        private Block block;
        private Vector3 position;
        private Vector3 scale = new Vector3(1.0);
        private double rotation;
        private int columnCount = 1;
        private int rowCount = 1;
        private readonly AttributeCollection attributes = new AttributeCollection();
        private readonly EndSequence endSequence;
        private Vector3? minExtension;
        private Vector3? maxExtension;

        /// <summary>Insert without block, for the reader (which sets Block afterwards).</summary>
        internal Insert() : base(EntityType.Insert, "INSERT")
        {
            endSequence = new EndSequence(this);
        }

        public Insert(Block block) : this(block, Vector3.Zero) { }

        public Insert(Block block, Vector2 position) : this(block, new Vector3(position.X, position.Y, 0.0)) { }

        public Insert(Block block, Vector3 position) : this()
        {
            if (block == null) throw new ArgumentNullException(nameof(block));
            this.block = block;
            this.position = position;
            Sync();
        }

        public Block Block { get { return block; } internal set { block = value; } }

        /// <summary>Insertion point; changing it (or Scale, Rotation) carries the attributes along.</summary>
        public Vector3 Position { get { return position; } set { Relocate(() => position = value); } }

        /// <summary>X, Y and Z scale factors (DXF 41-43); default (1,1,1).</summary>
        public Vector3 Scale { get { return scale; } set { Relocate(() => scale = value); } }

        /// <summary>Rotation in degrees, kept within [0, 360).</summary>
        public double Rotation { get { return rotation; } set { Relocate(() => rotation = AnnotationMath.NormalizeDegrees(value)); } }

        /// <summary>Applies a change of placement and moves the attributes from the old placement to the new one.</summary>
        private void Relocate(Action change)
        {
            if (attributes.Count == 0) { change(); return; }
            Matrix m0 = GetTransformation();
            Vector3 t0 = GetTranslation(m0);
            change();
            if (Math.Abs(m0.Determinant()) < 1e-20) return;
            Matrix m1 = GetTransformation();
            Matrix m = m1 * m0.Inverse();
            Vector3 t = GetTranslation(m1) - m * t0;
            foreach (Attribute a in attributes) a.TransformBy(m, t);
        }

        public AttributeCollection Attributes { get { return attributes; } }

        /// <summary>MINSERT column count (DXF 70).</summary>
        public int ColumnCount { get { return columnCount; } set { columnCount = value < 1 ? 1 : value; } }

        /// <summary>MINSERT row count (DXF 71).</summary>
        public int RowCount { get { return rowCount; } set { rowCount = value < 1 ? 1 : value; } }

        public double ColumnSpacing { get; set; }

        public double RowSpacing { get; set; }

        /// <summary>SEQEND written after the attributes.</summary>
        internal EndSequence EndSequence { get { return endSequence; } }

        /// <summary>Box of the drawn insert (stored by the control; the insertion point until then).</summary>
        public Vector3 MinExtension { get { return minExtension ?? Position; } set { minExtension = value; } }

        public Vector3 MaxExtension { get { return maxExtension ?? Position; } set { maxExtension = value; } }

        /// <summary>Linear part mapping block space to world: normal frame, rotation, scale (times the block-units factor).</summary>
        public Matrix GetTransformation(DrawingUnits insertionUnits)
        {
            double factor = block == null || block.Record == null ? 1.0 : UnitHelper.ConversionFactor(block.Record.Units, insertionUnits);
            return MathHelper.ArbitraryAxis(Normal) * Matrix.RotationZ(rotation * MathHelper.DegToRad) * Matrix.Scale(scale * factor);
        }

        public Matrix GetTransformation() { return GetTransformation(DrawingUnits.Unitless); }

        /// <summary>World translation that goes with GetTransformation: block point p lands at trans*p + this.</summary>
        private Vector3 GetTranslation(Matrix trans)
        {
            Vector3 origin = block == null ? Vector3.Zero : block.Origin;
            return MathHelper.ArbitraryAxis(Normal) * Position - trans * origin;
        }

        /// <summary>Rebuilds the attributes from the block's non-constant definitions, keeping the values of matching tags.</summary>
        public void Sync()
        {
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (Attribute a in attributes) values[a.Tag] = a.Value;
            attributes.Clear();
            if (block == null) return;
            Matrix trans = GetTransformation();
            Vector3 translation = GetTranslation(trans);
            foreach (AttributeDefinition def in block.AttributeDefinitions.Values)
            {
                if ((def.Flags & AttributeFlags.Constant) != 0) continue;
                Attribute a = new Attribute(def) { Owner = this };
                object v;
                if (values.TryGetValue(def.Tag, out v)) a.Value = v;
                a.TransformBy(trans, translation);
                attributes.Add(a);
            }
        }

        /// <summary>Adds an attribute read from a file (reader use).</summary>
        internal void AddAttribute(Attribute attribute)
        {
            if (attribute == null) return;
            attribute.Owner = this;
            attributes.Add(attribute);
        }

        /// <summary>The block's entities placed as this insert places them (every array cell); visible attributes become texts.</summary>
        public List<EntityObject> Explode()
        {
            List<EntityObject> result = new List<EntityObject>();
            if (block == null) return result;
            Matrix trans = GetTransformation();
            Vector3 translation = GetTranslation(trans);
            Matrix frame = MathHelper.ArbitraryAxis(Normal) * Matrix.RotationZ(rotation * MathHelper.DegToRad);
            for (int c = 0; c < columnCount; c++)
            {
                for (int r = 0; r < rowCount; r++)
                {
                    Vector3 cell = frame * new Vector3(c * ColumnSpacing, r * RowSpacing, 0.0);
                    foreach (EntityObject e in block.Entities)
                    {
                        EntityObject copy = (EntityObject)e.Clone();
                        copy.TransformBy(trans, translation + cell);
                        Inherit(copy);
                        result.Add(copy);
                    }
                    foreach (Attribute a in attributes)
                    {
                        if (!a.IsVisible || (a.Flags & AttributeFlags.Hidden) != 0) continue;
                        Text t = a.ToText();
                        if (c > 0 || r > 0) t.TransformBy(Matrix.Identity, cell);
                        result.Add(t);
                    }
                }
            }
            return result;
        }

        /// <summary>ByBlock properties and layer "0" take the insert's own.</summary>
        private void Inherit(EntityObject e)
        {
            if (e.Color.IsByBlock) e.Color = (AciColor)Color.Clone();
            if (string.Equals(e.Linetype.Name, "ByBlock", StringComparison.OrdinalIgnoreCase)) e.Linetype = Linetype;
            if (e.Lineweight == Lineweight.ByBlock) e.Lineweight = Lineweight;
            if (e.Layer.Name == "0") e.Layer = Layer;
        }

        /// <summary>Applies p' = m*p + t to the insertion point and folds the linear part into normal, rotation and scale.</summary>
        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            Matrix a = MathHelper.ArbitraryAxis(Normal);
            Vector3 world = transformation * (a * Position) + translation;
            Vector3 newNormal = AnnotationMath.MapNormal(transformation, Normal);
            Matrix local = MathHelper.ArbitraryAxis(newNormal).Transpose() * transformation * a
                           * Matrix.RotationZ(rotation * MathHelper.DegToRad) * Matrix.Scale(scale);
            Vector3 x = local * Vector3.UnitX, y = local * Vector3.UnitY, z = local * Vector3.UnitZ;
            double newRotation = Math.Atan2(x.Y, x.X);
            Vector3 yr = Matrix.RotationZ(-newRotation) * y;
            double sx = Math.Sqrt(x.X * x.X + x.Y * x.Y);
            scale = new Vector3(MathHelper.IsZero(sx) ? scale.X : sx, MathHelper.IsZero(yr.Y) ? scale.Y : yr.Y, MathHelper.IsZero(z.Z) ? scale.Z : z.Z);
            rotation = AnnotationMath.NormalizeDegrees(newRotation * MathHelper.RadToDeg);
            Normal = newNormal;
            position = MathHelper.ArbitraryAxis(newNormal).Transpose() * world;
            foreach (Attribute att in attributes) att.TransformBy(transformation, translation);
            minExtension = maxExtension = null;
        }

        internal override long AsignHandle(long entityNumber)
        {
            foreach (Attribute a in attributes) entityNumber = a.AsignHandle(entityNumber);
            entityNumber = endSequence.AsignHandle(entityNumber);
            return base.AsignHandle(entityNumber);
        }

        public override object Clone()
        {
            Insert entity = new Insert
            {
                Position = this.Position,
                Scale = this.scale,
                Rotation = this.rotation,
                ColumnCount = this.columnCount,
                RowCount = this.rowCount,
                ColumnSpacing = this.ColumnSpacing,
                RowSpacing = this.RowSpacing
            };
            entity.block = this.block;
            foreach (Attribute a in attributes) entity.AddAttribute((Attribute)a.Clone());
            EntityGeometry.CopyCommon(this, entity, true);
            return entity;
        }
    }
}
