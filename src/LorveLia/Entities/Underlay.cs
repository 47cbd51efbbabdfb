using System;
using LorveLia.Objects;

namespace LorveLia.Entities
{
    /// <summary>Underlay display flags (DXF code 280).</summary>
    [Flags]
    public enum UnderlayDisplayFlags
    {
        ClippingOn = 1,
        ShowUnderlay = 2,
        Monochrome = 4,
        AdjustForBackground = 8,
        ClipInsideMode = 16
    }

    /// <summary>PDF/DWF/DGN underlay reference (DXF PDFUNDERLAY ...). Position is in the object coordinate system of Normal.</summary>
    public partial class Underlay : EntityObject
    {
        private double rotation;
        private Vector3 scale = Vector3.Unit;

        public Underlay() : base(EntityType.Underlay, "PDFUNDERLAY")
        {
            Position = Vector3.Zero;
            Contrast = 100;
            Fade = 0;
            DisplayOptions = UnderlayDisplayFlags.ShowUnderlay;
        }

        public Underlay(UnderlayDefinition definition) : this(definition, Vector3.Zero, Vector3.Unit) { }

        public Underlay(UnderlayDefinition definition, Vector3 position, Vector3 scale) : this()
        {
            Definition = definition;
            Position = position;
            Scale = scale;
        }

        /// <summary>The definition; its kind gives the DXF name (PDFUNDERLAY, DWFUNDERLAY, DGNUNDERLAY).</summary>
        public UnderlayDefinition Definition
        {
            get { return definition; }
            set
            {
                definition = value;
                if (value != null)
                    CodeName = value.Type == UnderlayType.DWF ? "DWFUNDERLAY" : value.Type == UnderlayType.DGN ? "DGNUNDERLAY" : "PDFUNDERLAY";
            }
        }
        private UnderlayDefinition definition;

        public Vector3 Position { get; set; }

        /// <summary>Scale along X, Y and Z (DXF codes 41, 42, 43); a value with a zero component is ignored.</summary>
        public Vector3 Scale
        {
            get { return scale; }
            set
            {
                // A scale with any zero component is ignored and the previous scale is kept.
                if (MathHelper.IsZero(value.X) || MathHelper.IsZero(value.Y) || MathHelper.IsZero(value.Z)) return;
                scale = value;
            }
        }

        /// <summary>Rotation in degrees (DXF code 50).</summary>
        public double Rotation
        {
            get { return rotation; }
            // Stored normalized by MathHelper.NormalizeAngle, so reads need not match the value
            // written.
            set { rotation = MathHelper.NormalizeAngle(value); }
        }

        /// <summary>0 to 100 (DXF code 281).</summary>
        public short Contrast { get; set; }

        /// <summary>0 to 80 (DXF code 282).</summary>
        public short Fade { get; set; }

        public UnderlayDisplayFlags DisplayOptions { get; set; }

        /// <summary>Clipping boundary in underlay units (null means unclipped).</summary>
        public ClippingBoundary ClippingBoundary { get; set; }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            // Maps the OCS plane at the current elevation into the plane of the transformed
            // normal.
            OcsPlaneMap map = OcsPlaneMap.Create(transformation, translation, Normal, Position.Z);
            double a = rotation * MathHelper.DegToRad;
            // Mapping the rotated unit axes gives both the new rotation and the in-plane scale
            // factors, from their lengths.
            Vector2 u = map.ApplyVector(new Vector2(Math.Cos(a), Math.Sin(a)));
            Vector2 v = map.ApplyVector(new Vector2(-Math.Sin(a), Math.Cos(a)));
            Vector2 p = map.Apply(new Vector2(Position.X, Position.Y));
            Position = new Vector3(p.X, p.Y, map.Elevation);
            double sz = GeobHelpers.ScaleAlong(transformation, Normal);
            Vector3 s = new Vector3(scale.X * u.Modulus(), scale.Y * v.Modulus(), scale.Z * sz);
            // A transform that would flatten an axis to zero leaves the scale as it was.
            if (!MathHelper.IsZero(s.X) && !MathHelper.IsZero(s.Y) && !MathHelper.IsZero(s.Z)) scale = s;
            // The new rotation is the direction of the mapped X axis; the setter normalizes it.
            Rotation = Math.Atan2(u.Y, u.X) * MathHelper.RadToDeg;
            Normal = map.Normal;
        }

        public override object Clone()
        {
            Underlay entity = new Underlay
            {
                Definition = definition,
                Position = Position,
                scale = scale,
                rotation = rotation,
                Contrast = Contrast,
                Fade = Fade,
                DisplayOptions = DisplayOptions,
                ClippingBoundary = ClippingBoundary == null ? null : (ClippingBoundary)ClippingBoundary.Clone()
            };
            return GeobHelpers.CopyCommon(this, entity);
        }
    }
}
