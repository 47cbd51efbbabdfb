using System;
using LorveLia.Objects;

namespace LorveLia.Entities
{
    /// <summary>Image display properties (DXF IMAGE code 70).</summary>
    [Flags]
    public enum ImageDisplayFlags
    {
        ShowImage = 1,
        ShowImageWhenNotAlignedWithScreen = 2,
        UseClippingBoundary = 4,
        TransparencyOn = 8
    }

    /// <summary>
    /// Raster image (DXF IMAGE). Position is the lower left corner in the object coordinate system
    /// of Normal; Width and Height are drawing units; Rotation (degrees) turns the image about Position.
    /// </summary>
    public partial class Image : EntityObject
    {
        private ClippingBoundary clippingBoundary;
        private double rotation;

        public Image() : base(EntityType.Image, "IMAGE")
        {
            Position = Vector3.Zero;
            Width = 1.0;
            Height = 1.0;
            Brightness = 50;
            Contrast = 50;
            Fade = 0;
            DisplayOptions = ImageDisplayFlags.ShowImage | ImageDisplayFlags.ShowImageWhenNotAlignedWithScreen | ImageDisplayFlags.UseClippingBoundary;
            // Clipping starts off even though UseClippingBoundary is among the default flags.
            Clipping = false;
        }

        public Image(ImageDefinition definition, Vector3 position, double width, double height) : this()
        {
            Definition = definition;
            Position = position;
            Width = width;
            Height = height;
            // The default clipping boundary spans the whole image in the definition's own size,
            // from (0,0) to (definition Width, Height). Without a definition it falls back to the
            // drawing size. The parameterless constructor leaves the boundary null.
            clippingBoundary = new ClippingBoundary(0, 0, definition == null ? width : definition.Width, definition == null ? height : definition.Height);
        }

        public Vector3 Position { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        /// <summary>Rotation in degrees about Position.</summary>
        public double Rotation
        {
            get { return rotation; }
            set { rotation = MathHelper.NormalizeAngle(value); }
        }

        public ImageDefinition Definition { get; set; }

        /// <summary>Clipping boundary (null means the whole image).</summary>
        public ClippingBoundary ClippingBoundary
        {
            get { return clippingBoundary; }
            set { clippingBoundary = value; }
        }

        /// <summary>Clipping state (DXF code 280).</summary>
        public bool Clipping { get; set; }

        /// <summary>0 to 100 (DXF code 281).</summary>
        public short Brightness { get; set; }

        /// <summary>0 to 100 (DXF code 282).</summary>
        public short Contrast { get; set; }

        /// <summary>0 to 100 (DXF code 283).</summary>
        public short Fade { get; set; }

        public ImageDisplayFlags DisplayOptions { get; set; }

        /// <summary>
        /// Abs keeps the area positive when Width or Height is negative.
        /// </summary>
        public double Area { get { return Math.Abs(Width * Height); } }

        /// <summary>U and V vectors of one pixel in world coordinates and the world insertion point (DXF codes 10, 11, 12).</summary>
        internal void GetDxfVectors(out Vector3 worldPosition, out Vector3 u, out Vector3 v)
        {
            // A missing or non-positive definition size counts as 1 pixel, so the division below
            // never divides by zero.
            double pw = Definition != null && Definition.Width > 0 ? Definition.Width : 1;
            double ph = Definition != null && Definition.Height > 0 ? Definition.Height : 1;
            double a = rotation * MathHelper.DegToRad;
            // U is one pixel along the rotated X direction. For example, Width 10 over a
            // 200-pixel-wide definition gives |U| = 0.05.
            Vector3 ux = new Vector3(Math.Cos(a), Math.Sin(a), 0) * (Width / pw);
            Vector3 vy = new Vector3(-Math.Sin(a), Math.Cos(a), 0) * (Height / ph);
            // Position, U and V are all stored relative to Normal, so each is converted to world
            // coordinates with the same normal.
            worldPosition = MathHelper.Transform(Position, Normal, CoordinateSystem.Object, CoordinateSystem.World);
            u = MathHelper.Transform(ux, Normal, CoordinateSystem.Object, CoordinateSystem.World);
            v = MathHelper.Transform(vy, Normal, CoordinateSystem.Object, CoordinateSystem.World);
        }

        /// <summary>Sets position, size, rotation and normal from the DXF insertion point and pixel vectors.</summary>
        internal void SetFromDxfVectors(Vector3 worldPosition, Vector3 u, Vector3 v, double pixelWidth, double pixelHeight)
        {
            // The normal comes from U × V. If U and V are parallel or zero, it falls back to
            // UnitZ.
            Vector3 n = Vector3.CrossProduct(u, v);
            Normal = n.Modulus() < 1e-12 ? Vector3.UnitZ : n;
            // Normal is assigned first because the conversions below read it.
            Position = MathHelper.Transform(worldPosition, Normal, CoordinateSystem.World, CoordinateSystem.Object);
            Vector3 ou = MathHelper.Transform(u, Normal, CoordinateSystem.World, CoordinateSystem.Object);
            // Width is the pixel length times the pixel count. For example, |U| 0.05 × 200 pixels
            // = 10.
            Width = u.Modulus() * pixelWidth;
            Height = v.Modulus() * pixelHeight;
            Rotation = Math.Atan2(ou.Y, ou.X) * MathHelper.RadToDeg;
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            // The map is built from the current Normal and elevation, so Normal is replaced only
            // at the end.
            OcsPlaneMap map = OcsPlaneMap.Create(transformation, translation, Normal, Position.Z);
            double a = rotation * MathHelper.DegToRad;
            // The edge vectors are scaled by Width and Height, so any scaling in the matrix ends
            // up in the new sizes. Sizes come back as lengths and are never negative.
            Vector2 u = map.ApplyVector(new Vector2(Math.Cos(a), Math.Sin(a)) * Width);
            Vector2 v = map.ApplyVector(new Vector2(-Math.Sin(a), Math.Cos(a)) * Height);
            Vector2 p = map.Apply(new Vector2(Position.X, Position.Y));
            Position = new Vector3(p.X, p.Y, map.Elevation);
            Width = u.Modulus();
            Height = v.Modulus();
            // Rotation follows the transformed U edge. Its setter normalizes the angle.
            Rotation = Math.Atan2(u.Y, u.X) * MathHelper.RadToDeg;
            Normal = map.Normal;
        }

        public override object Clone()
        {
            // The rotation field is copied directly because it is already normalized. Definition
            // is shared between the copies, while the clipping boundary gets its own clone.
            Image entity = new Image
            {
                Position = Position,
                Width = Width,
                Height = Height,
                rotation = rotation,
                Definition = Definition,
                clippingBoundary = clippingBoundary == null ? null : (ClippingBoundary)clippingBoundary.Clone(),
                Clipping = Clipping,
                Brightness = Brightness,
                Contrast = Contrast,
                Fade = Fade,
                DisplayOptions = DisplayOptions
            };
            return GeobHelpers.CopyCommon(this, entity);
        }
    }
}
