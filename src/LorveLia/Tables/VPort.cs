namespace LorveLia.Tables
{
    /// <summary>VPORT table entry; "*Active" is the current model-space viewport.</summary>
    public partial class VPort : TableObject
    {
        /// <summary>
        /// The constructor compares names with this case-insensitively.
        /// </summary>
        public const string ActiveName = "*Active";

        public VPort(string name) : base(name, "VPORT")
        {
            // Only "*Active" is reserved. Any other name, including a copy under a new name, is an
            // ordinary entry.
            this.IsReserved = string.Equals(name, ActiveName, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A new "*Active" viewport.</summary>
        public static VPort Active => new VPort(ActiveName);

        /// <summary>DXF 10/20.</summary>
        public Vector2 LowerLeftCorner { get; set; } = Vector2.Zero;

        /// <summary>DXF 11/21.</summary>
        public Vector2 UpperRightCorner { get; set; } = new Vector2(1.0, 1.0);

        /// <summary>DXF 12/22.</summary>
        public Vector2 ViewCenter { get; set; } = Vector2.Zero;

        /// <summary>DXF 13/23.</summary>
        public Vector2 SnapBasePoint { get; set; } = Vector2.Zero;

        /// <summary>DXF 14/24.</summary>
        public Vector2 SnapSpacing { get; set; } = new Vector2(0.5, 0.5);

        /// <summary>DXF 15/25.</summary>
        public Vector2 GridSpacing { get; set; } = new Vector2(10.0, 10.0);

        /// <summary>DXF 16/26/36.</summary>
        public Vector3 ViewDirection { get; set; } = Vector3.UnitZ;

        /// <summary>DXF 17/27/37.</summary>
        public Vector3 ViewTarget { get; set; } = Vector3.Zero;

        /// <summary>DXF 40.</summary>
        public double ViewHeight { get; set; } = 10.0;

        /// <summary>DXF 41 (width / height).</summary>
        public double ViewAspectRatio { get; set; } = 1.0;

        /// <summary>DXF 42.</summary>
        public double LensLength { get; set; } = 50.0;

        /// <summary>Snap rotation in degrees (DXF 50).</summary>
        public double SnapRotation { get; set; }

        /// <summary>View twist in degrees (DXF 51).</summary>
        public double ViewTwist { get; set; }

        /// <summary>DXF 72.</summary>
        public short CircleZoomPercent { get; set; } = 1000;

        /// <summary>DXF 75.</summary>
        public bool SnapMode { get; set; }

        /// <summary>DXF 76.</summary>
        public bool ShowGrid { get; set; } = true;

        /// <summary>
        /// The copy is built under this entry's own name before it goes through KeepReserved.
        /// </summary>
        public override object Clone() => this.KeepReserved(this.Clone(this.Name));

        public VPort Clone(string newName)
        {
            // Every settable property is listed here. A property added to the class but left out
            // here comes out of the copy at its default value.
            VPort copy = new VPort(newName)
            {
                LowerLeftCorner = this.LowerLeftCorner,
                UpperRightCorner = this.UpperRightCorner,
                ViewCenter = this.ViewCenter,
                SnapBasePoint = this.SnapBasePoint,
                SnapSpacing = this.SnapSpacing,
                GridSpacing = this.GridSpacing,
                ViewDirection = this.ViewDirection,
                ViewTarget = this.ViewTarget,
                ViewHeight = this.ViewHeight,
                ViewAspectRatio = this.ViewAspectRatio,
                LensLength = this.LensLength,
                SnapRotation = this.SnapRotation,
                ViewTwist = this.ViewTwist,
                CircleZoomPercent = this.CircleZoomPercent,
                SnapMode = this.SnapMode,
                ShowGrid = this.ShowGrid
            };
            // XData entries are cloned one by one, so editing the copy's XData leaves this entry's
            // unchanged.
            foreach (XData data in this.XData.Values) copy.XData.Add((XData)data.Clone());
            return copy;
        }
    }
}
