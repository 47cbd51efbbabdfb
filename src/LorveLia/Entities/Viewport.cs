using System;

namespace LorveLia.Entities
{
    /// <summary>
    /// Paper space viewport (DXF VIEWPORT). Center, Width and Height place the viewport on the sheet;
    /// the view fields describe what model space it shows.
    /// </summary>
    public partial class Viewport : EntityObject
    {
        public Viewport() : this(2) { }

        public Viewport(short id) : base(EntityType.Viewport, "VIEWPORT")
        {
            Id = id;
            Center = Vector3.Zero;
            Width = 297.0;
            Height = 210.0;
            Stacking = 1;
            ViewCenter = Vector2.Zero;
            SnapBase = Vector2.Zero;
            SnapSpacing = new Vector2(10, 10);
            GridSpacing = new Vector2(10, 10);
            ViewDirection = Vector3.UnitZ;
            ViewTarget = Vector3.Zero;
            LensLength = 50.0;
            ViewHeight = 250.0;
            CircleZoomPercent = 1000;
            Status = 32800;
            UcsOrigin = Vector3.Zero;
            UcsXAxis = Vector3.UnitX;
            UcsYAxis = Vector3.UnitY;
        }

        /// <summary>Center in paper space (DXF 10).</summary>
        public Vector3 Center { get; set; }
        /// <summary>Width in paper space units (DXF 40).</summary>
        public double Width { get; set; }
        /// <summary>Height in paper space units (DXF 41).</summary>
        public double Height { get; set; }
        /// <summary>Status: -1 on but off screen, 0 off, positive = stacking order (DXF 68).</summary>
        public short Stacking { get; set; }
        /// <summary>Viewport id (DXF 69); 1 is the paper space viewport itself.</summary>
        public short Id { get; set; }
        /// <summary>View center in display coordinates (DXF 12).</summary>
        public Vector2 ViewCenter { get; set; }
        public Vector2 SnapBase { get; set; }
        public Vector2 SnapSpacing { get; set; }
        public Vector2 GridSpacing { get; set; }
        /// <summary>View direction from the target (DXF 16).</summary>
        public Vector3 ViewDirection { get; set; }
        public Vector3 ViewTarget { get; set; }
        public double LensLength { get; set; }
        public double FrontClipPlane { get; set; }
        public double BackClipPlane { get; set; }
        /// <summary>Height of the view in model space units (DXF 45).</summary>
        public double ViewHeight { get; set; }
        /// <summary>Snap angle in degrees (DXF 50).</summary>
        public double SnapAngle { get; set; }
        /// <summary>Twist angle in degrees (DXF 51).</summary>
        public double TwistAngle { get; set; }
        /// <summary>Circle sides (DXF 72).</summary>
        public short CircleZoomPercent { get; set; }
        /// <summary>Viewport status bit flags (DXF 90).</summary>
        public int Status { get; set; }
        public Vector3 UcsOrigin { get; set; }
        public Vector3 UcsXAxis { get; set; }
        public Vector3 UcsYAxis { get; set; }
        /// <summary>Elevation of the UCS (DXF 146).</summary>
        public double Elevation { get; set; }
        /// <summary>Entity that clips the viewport (DXF 340), or null for a rectangular viewport.</summary>
        public EntityObject ClippingBoundary { get; set; }

        /// <summary>Model space units per paper space unit shown by the viewport.</summary>
        public double Scale { get { return MathHelper.IsZero(Height) ? 0.0 : ViewHeight / Height; } }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            Center = transformation * Center + translation;
            Width *= GeobHelpers.ScaleAlong(transformation, Vector3.UnitX);
            Height *= GeobHelpers.ScaleAlong(transformation, Vector3.UnitY);
            if (ClippingBoundary != null) ClippingBoundary.TransformBy(transformation, translation);
        }

        public override object Clone()
        {
            Viewport entity = new Viewport(Id)
            {
                Center = Center, Width = Width, Height = Height, Stacking = Stacking,
                ViewCenter = ViewCenter, SnapBase = SnapBase, SnapSpacing = SnapSpacing, GridSpacing = GridSpacing,
                ViewDirection = ViewDirection, ViewTarget = ViewTarget, LensLength = LensLength,
                FrontClipPlane = FrontClipPlane, BackClipPlane = BackClipPlane, ViewHeight = ViewHeight,
                SnapAngle = SnapAngle, TwistAngle = TwistAngle, CircleZoomPercent = CircleZoomPercent, Status = Status,
                UcsOrigin = UcsOrigin, UcsXAxis = UcsXAxis, UcsYAxis = UcsYAxis, Elevation = Elevation,
                ClippingBoundary = ClippingBoundary == null ? null : (EntityObject)ClippingBoundary.Clone()
            };
            return GeobHelpers.CopyCommon(this, entity);
        }
    }
}
