using System;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>Single-line TEXT entity. Position (DXF 10) and AlignmentPoint (DXF 11) are in the entity's OCS.</summary>
    public partial class Text : EntityObject
    {
        /// <summary>
        /// Stays null until a drawn width is stored through Lenght; TransformBy clears it again.
        /// </summary>
        private string value;
        private TextStyle style;
        private Vector2? minExtension;
        private Vector2? maxExtension;
        private double? lenght;

        public Text() : this(string.Empty, Vector3.Zero, 1.0, TextStyle.Default) { }

        public Text(string text, Vector2 position, double height) : this(text, new Vector3(position.X, position.Y, 0.0), height, TextStyle.Default) { }

        public Text(string text, Vector3 position, double height) : this(text, position, height, TextStyle.Default) { }

        public Text(string text, Vector3 position, double height, TextStyle style) : base(EntityType.Text, "TEXT")
        {
            // A null text becomes empty, so Value and the width estimates never see null.
            this.value = text ?? string.Empty;
            this.Position = position;
            // The second alignment point starts on the first, so every alignment has a defined
            // anchor until one is set.
            this.AlignmentPoint = position;
            this.Height = height;
            this.style = style ?? TextStyle.Default;
            // These are copied from the style once; later changes to the style do not reach this
            // text.
            this.WidthFactor = this.style.WidthFactor;
            this.ObliqueAngle = this.style.ObliqueAngle;
            this.Alignment = TextAlignment.BaselineLeft;
        }

        public string Value { get { return value; } set { this.value = value ?? string.Empty; } }

        /// <summary>First alignment point (baseline-left insertion point).</summary>
        public Vector3 Position { get; set; }

        /// <summary>Second alignment point, used by every alignment other than BaselineLeft.</summary>
        public Vector3 AlignmentPoint { get; set; }

        public double Height { get; set; }

        public double WidthFactor { get; set; }

        /// <summary>Oblique angle in degrees.</summary>
        public double ObliqueAngle { get; set; }

        /// <summary>Rotation in degrees.</summary>
        public double Rotation { get; set; }

        public double Thickness { get; set; }

        public TextAlignment Alignment { get; set; }

        public TextStyle Style { get { return style; } set { style = value ?? TextStyle.Default; } }

        public bool IsBackward { get; set; }

        public bool IsUpsideDown { get; set; }

        /// <summary>Drawn width; the control stores the measured width, otherwise it is estimated.</summary>
        public double Lenght
        {
            get
            {
                // A stored width always wins over the estimates below.
                if (lenght.HasValue) return lenght.Value;
                // Aligned and Fit text spans the two points, so its width is their planar
                // distance: (0,0) to (3,4) gives 5.
                if (Alignment == TextAlignment.Aligned || Alignment == TextAlignment.Fit)
                    return Vector2.Distance(Position.ToVector2(), AlignmentPoint.ToVector2());
                return AnnotationMath.TextWidth(value, Height, WidthFactor);
            }
            set { lenght = value; }
        }

        /// <summary>Lower-left corner of the text box in the OCS plane (estimated until the control stores the drawn one).</summary>
        public Vector2 MinExtension
        {
            get { if (minExtension.HasValue) return minExtension.Value; Vector2 min, max; EstimateExtents(out min, out max); return min; }
            set { minExtension = value; }
        }

        public Vector2 MaxExtension
        {
            get { if (maxExtension.HasValue) return maxExtension.Value; Vector2 min, max; EstimateExtents(out min, out max); return max; }
            set { maxExtension = value; }
        }

        /// <summary>Estimated box of the text from its height, width factor and character count.</summary>
        internal void EstimateExtents(out Vector2 min, out Vector2 max)
        {
            double h = Height;
            if (Alignment == TextAlignment.Aligned || Alignment == TextAlignment.Fit)
            {
                Vector2 s = Position.ToVector2(), e = AlignmentPoint.ToVector2();
                double w = Vector2.Distance(s, e);
                // If the two points coincide there is no direction between them, so Rotation and
                // the estimated width are used instead.
                double a = w < 1e-12 ? Rotation * MathHelper.DegToRad : Vector2.Angle(s, e);
                if (w < 1e-12) w = AnnotationMath.TextWidth(value, h, WidthFactor);
                AnnotationMath.Box(s, a, 0, w, 0, h, out min, out max);
                return;
            }
            double width = AnnotationMath.TextWidth(value, h, WidthFactor);
            short hc = TextAlignmentCodes.Horizontal(Alignment), vc = TextAlignmentCodes.Vertical(Alignment);
            // Horizontal code 1 or 4 centres the box on the anchor and 2 ends it there: a width of
            // 6 centred spans -3 to 3.
            double x0 = hc == 1 || hc == 4 ? -width / 2 : hc == 2 ? -width : 0.0;
            // Middle and vertical code 2 centre the box vertically; code 3 hangs it below the
            // anchor.
            double y0 = Alignment == TextAlignment.Middle || vc == 2 ? -h / 2 : vc == 3 ? -h : 0.0;
            // Only BaselineLeft is anchored at Position; every other alignment uses
            // AlignmentPoint.
            Vector2 anchor = Alignment == TextAlignment.BaselineLeft ? Position.ToVector2() : AlignmentPoint.ToVector2();
            AnnotationMath.Box(anchor, Rotation * MathHelper.DegToRad, x0, x0 + width, y0, y0 + h, out min, out max);
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            Vector3 newNormal = AnnotationMath.MapNormal(transformation, Normal);
            Position = AnnotationMath.MapPoint(Position, Normal, transformation, translation, newNormal);
            AlignmentPoint = AnnotationMath.MapPoint(AlignmentPoint, Normal, transformation, translation, newNormal);
            double sx, sy;
            Rotation = AnnotationMath.MapRotation(Rotation, Normal, transformation, newNormal, out sx, out sy);
            // Guards the division by sy. Height follows sy and WidthFactor follows sx/sy, so drawn
            // width follows sx: sx=2, sy=1 doubles WidthFactor.
            if (sy > 1e-12)
            {
                Height *= sy;
                WidthFactor *= sx / sy;
            }
            Normal = newNormal;
            // Stored extents and width describe the old geometry, so they are dropped and
            // estimated again.
            minExtension = maxExtension = null;
            lenght = null;
        }

        public override object Clone()
        {
            // The constructor resets WidthFactor and ObliqueAngle from the style, so the
            // initializer has to copy them back.
            Text entity = new Text(value, Position, Height, style)
            {
                AlignmentPoint = this.AlignmentPoint,
                WidthFactor = this.WidthFactor,
                ObliqueAngle = this.ObliqueAngle,
                Rotation = this.Rotation,
                Thickness = this.Thickness,
                Alignment = this.Alignment,
                IsBackward = this.IsBackward,
                IsUpsideDown = this.IsUpsideDown
            };
            EntityGeometry.CopyCommon(this, entity, true);
            return entity;
        }
    }
}
