using System;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>ATTRIB: the value of an attribute definition on an insert. Owner is the insert.</summary>
    public partial class Attribute : DxfObject, ICloneable
    {
        private string tag;
        private object value = string.Empty;
        private TextStyle style = TextStyle.Default;
        private Layer layer = Layer.Default;
        private Linetype linetype = Linetype.ByLayer;
        private AciColor color = AciColor.ByLayer;
        private Transparency transparency = Transparency.ByLayer;
        private Vector3 normal = Vector3.UnitZ;

        /// <summary>Empty attribute for the reader.</summary>
        internal Attribute(string tag) : base("ATTRIB")
        {
            // A null tag becomes an empty string, which is what the public constructor passes on
            // when the definition is null before it throws.
            this.tag = tag ?? string.Empty;
            Height = 1.0;
            WidthFactor = 1.0;
            Lineweight = Lineweight.ByLayer;
            LinetypeScale = 1.0;
            IsVisible = true;
            Alignment = TextAlignment.BaselineLeft;
        }

        /// <summary>An attribute that copies the properties (in block space) of its definition.</summary>
        public Attribute(AttributeDefinition definition) : this(definition == null ? null : definition.Tag)
        {
            if (definition == null) throw new ArgumentNullException(nameof(definition));
            Definition = definition;
            // A value that can be cloned is copied, so editing the attribute leaves the
            // definition's value alone. Color and transparency are cloned; layer, linetype and
            // style are shared with the definition.
            value = definition.Value is ICloneable ? ((ICloneable)definition.Value).Clone() : definition.Value;
            layer = definition.Layer;
            linetype = definition.Linetype;
            color = (AciColor)definition.Color.Clone();
            Lineweight = definition.Lineweight;
            transparency = (Transparency)definition.Transparency.Clone();
            LinetypeScale = definition.LinetypeScale;
            IsVisible = definition.IsVisible;
            normal = definition.Normal;
            style = definition.Style;
            Position = definition.Position;
            AlignmentPoint = definition.AlignmentPoint;
            Height = definition.Height;
            WidthFactor = definition.WidthFactor;
            ObliqueAngle = definition.ObliqueAngle;
            Rotation = definition.Rotation;
            Alignment = definition.Alignment;
            Flags = definition.Flags;
        }

        public AttributeDefinition Definition { get; internal set; }

        public string Tag { get { return tag; } internal set { tag = value ?? string.Empty; } }

        /// <summary>
        /// A null value is stored as an empty string.
        /// </summary>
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

        public bool IsVisible { get; set; }

        public Layer Layer { get { return layer; } set { layer = value ?? Layer.Default; } }

        public Linetype Linetype { get { return linetype; } set { linetype = value ?? Linetype.ByLayer; } }

        public AciColor Color { get { return color; } set { color = value ?? AciColor.ByLayer; } }

        public Lineweight Lineweight { get; set; }

        public Transparency Transparency { get { return transparency; } set { transparency = value ?? Transparency.ByLayer; } }

        public double LinetypeScale { get; set; }

        public Vector3 Normal
        {
            get { return normal; }
            set
            {
                // A NaN or zero-length normal falls back to UnitZ; any other normal is stored at
                // unit length.
                if (value.IsNaN || value.Modulus() < 1e-12) { normal = Vector3.UnitZ; return; }
                value.Normalize();
                normal = value;
            }
        }

        /// <summary>Moves the attribute with its insert (p' = m*p + t in world space).</summary>
        public void TransformBy(Matrix transformation, Vector3 translation)
        {
            // The new normal is worked out first because MapPoint needs both the old and the new
            // normal. Normal is assigned last for the same reason.
            Vector3 newNormal = AnnotationMath.MapNormal(transformation, normal);
            Position = AnnotationMath.MapPoint(Position, normal, transformation, translation, newNormal);
            AlignmentPoint = AnnotationMath.MapPoint(AlignmentPoint, normal, transformation, translation, newNormal);
            double sx, sy;
            Rotation = AnnotationMath.MapRotation(Rotation, normal, transformation, newNormal, out sx, out sy);
            // Height follows the scale across the text and the width factor takes the ratio, so
            // the width scales by sx. With sx = 2 and sy = 0.5, height is multiplied by 0.5, the
            // width factor by 4, and the width by 2. A scale that collapses the height leaves both
            // values unchanged.
            if (sy > 1e-12)
            {
                Height *= sy;
                WidthFactor *= sx / sy;
            }
            Normal = newNormal;
        }

        /// <summary>A TEXT entity with the attribute's look (used when an insert is exploded).</summary>
        internal Text ToText()
        {
            // Color and transparency are cloned, so the text does not share them with the
            // attribute.
            return new Text(Convert.ToString(value), Position, Height, style)
            {
                AlignmentPoint = AlignmentPoint,
                WidthFactor = WidthFactor,
                ObliqueAngle = ObliqueAngle,
                Rotation = Rotation,
                Alignment = Alignment,
                Layer = layer,
                Linetype = linetype,
                Color = (AciColor)color.Clone(),
                Lineweight = Lineweight,
                Transparency = (Transparency)transparency.Clone(),
                LinetypeScale = LinetypeScale,
                Normal = normal,
                IsVisible = IsVisible
            };
        }

        public object Clone()
        {
            // Definition is shared with the copy, not cloned.
            Attribute a = new Attribute(tag)
            {
                Definition = Definition,
                Value = value is ICloneable ? ((ICloneable)value).Clone() : value,
                Position = Position,
                AlignmentPoint = AlignmentPoint,
                Height = Height,
                WidthFactor = WidthFactor,
                ObliqueAngle = ObliqueAngle,
                Rotation = Rotation,
                Alignment = Alignment,
                Style = style,
                Flags = Flags,
                IsVisible = IsVisible,
                Layer = layer,
                Linetype = linetype,
                Color = (AciColor)color.Clone(),
                Lineweight = Lineweight,
                Transparency = (Transparency)transparency.Clone(),
                LinetypeScale = LinetypeScale,
                Normal = normal
            };
            // Each XData entry is cloned so the copy can change it on its own.
            foreach (XData data in this.XData.Values)
                a.XData.Add((XData)data.Clone());
            return a;
        }
    }
}
