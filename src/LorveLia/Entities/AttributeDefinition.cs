using System;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>Attribute flags (DXF code 70 of ATTRIB and ATTDEF).</summary>
    [Flags]
    public enum AttributeFlags
    {
        NoFlag = 0,
        Hidden = 1,
        Constant = 2,
        Verify = 4,
        Predefined = 8
    }

    /// <summary>ATTDEF: the template of an attribute, held by a block.</summary>
    public partial class AttributeDefinition : EntityObject
    {
        private string tag;
        private string prompt = string.Empty;
        private object value = string.Empty;
        private TextStyle style = TextStyle.Default;
        private Vector3? minExtension;
        private Vector3? maxExtension;

        public AttributeDefinition(string tag) : this(tag, 1.0, TextStyle.Default) { }

        public AttributeDefinition(string tag, double height, TextStyle style) : base(EntityType.AttributeDefinition, "ATTDEF")
        {
            // Tag is never null: both the constructor and the setter turn null into an empty
            // string.
            this.tag = tag ?? string.Empty;
            this.Height = height;
            this.style = style ?? TextStyle.Default;
            // Width factor and oblique angle are copied from the style only here; assigning Style
            // later does not update them.
            this.WidthFactor = this.style.WidthFactor;
            this.ObliqueAngle = this.style.ObliqueAngle;
            this.Alignment = TextAlignment.BaselineLeft;
            this.Flags = AttributeFlags.NoFlag;
        }

        /// <summary>Identifier of the attribute (DXF 2); a block keys its definitions by it.</summary>
        public string Tag { get { return tag; } set { tag = value ?? string.Empty; } }

        /// <summary>Prompt shown when inserting (DXF 3).</summary>
        public string Prompt { get { return prompt; } set { prompt = value ?? string.Empty; } }

        /// <summary>Default value (DXF 1).</summary>
        public object Value { get { return value; } set { this.value = value ?? string.Empty; } }

        public Vector3 Position { get; set; }

        public Vector3 AlignmentPoint { get; set; }

        public double Height { get; set; }

        public double WidthFactor { get; set; }

        public double ObliqueAngle { get; set; }

        /// <summary>Rotation in degrees.</summary>
        public double Rotation { get; set; }

        public TextAlignment Alignment { get; set; }

        public TextStyle Style { get { return style; } set { style = value ?? TextStyle.Default; } }

        public AttributeFlags Flags { get; set; }

        public Vector3 MinExtension
        {
            // An explicitly set extension wins. Otherwise it is re-estimated on every read from
            // the current value and geometry, at the Position's Z.
            get { if (minExtension.HasValue) return minExtension.Value; Vector2 min, max; Estimate(out min, out max); return new Vector3(min.X, min.Y, Position.Z); }
            set { minExtension = value; }
        }

        public Vector3 MaxExtension
        {
            get { if (maxExtension.HasValue) return maxExtension.Value; Vector2 min, max; Estimate(out min, out max); return new Vector3(max.X, max.Y, Position.Z); }
            set { maxExtension = value; }
        }

        /// <summary>
        /// The estimate lays out the default value as a single Text with this definition's
        /// placement; ObliqueAngle is not passed.
        /// </summary>
        private void Estimate(out Vector2 min, out Vector2 max)
        {
            Text t = new Text(Convert.ToString(value), Position, Height, style)
            {
                AlignmentPoint = AlignmentPoint,
                Alignment = Alignment,
                Rotation = Rotation,
                WidthFactor = WidthFactor
            };
            t.EstimateExtents(out min, out max);
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            // Points and rotation are mapped with the old Normal, so Normal is replaced only at
            // the end.
            Vector3 newNormal = AnnotationMath.MapNormal(transformation, Normal);
            Position = AnnotationMath.MapPoint(Position, Normal, transformation, translation, newNormal);
            AlignmentPoint = AnnotationMath.MapPoint(AlignmentPoint, Normal, transformation, translation, newNormal);
            double sx, sy;
            Rotation = AnnotationMath.MapRotation(Rotation, Normal, transformation, newNormal, out sx, out sy);
            // A near-zero vertical scale leaves Height and WidthFactor as they were, which also
            // avoids dividing by zero. With sx = 2 and sy = 1 the height stays the same and the
            // width factor doubles.
            if (sy > 1e-12)
            {
                Height *= sy;
                WidthFactor *= sx / sy;
            }
            Normal = newNormal;
            // Explicit extents describe the old geometry, so they are dropped and the getters fall
            // back to estimating.
            minExtension = maxExtension = null;
        }

        public override object Clone()
        {
            // The constructor copies the style's WidthFactor and ObliqueAngle; the initializer
            // below overwrites them with this instance's values.
            AttributeDefinition entity = new AttributeDefinition(tag, Height, style)
            {
                Prompt = this.prompt,
                Value = this.value is ICloneable ? ((ICloneable)this.value).Clone() : this.value,
                Position = this.Position,
                AlignmentPoint = this.AlignmentPoint,
                WidthFactor = this.WidthFactor,
                ObliqueAngle = this.ObliqueAngle,
                Rotation = this.Rotation,
                Alignment = this.Alignment,
                Flags = this.Flags
            };
            EntityGeometry.CopyCommon(this, entity, true);
            return entity;
        }
    }
}
