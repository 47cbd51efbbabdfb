namespace LorveLia.Tables
{
    /// <summary>VIEW table entry: a named view.</summary>
    public partial class View : TableObject
    {
        public View(string name) : base(name, "VIEW")
        {
        }

        /// <summary>View center in display coordinates (DXF 10/20).</summary>
        public Vector3 Center { get; set; } = Vector3.Zero;

        /// <summary>DXF 40.</summary>
        public double Height { get; set; } = 1.0;

        /// <summary>DXF 41.</summary>
        public double Width { get; set; } = 1.0;

        /// <summary>DXF 12/22/32.</summary>
        public Vector3 Target { get; set; } = Vector3.Zero;

        /// <summary>Direction from the target (DXF 11/21/31).</summary>
        public Vector3 ViewDirection { get; set; } = Vector3.UnitZ;

        /// <summary>DXF 42.</summary>
        public double LensLength { get; set; } = 50.0;

        /// <summary>DXF 43.</summary>
        public double FrontClippingPlane { get; set; }

        /// <summary>DXF 44.</summary>
        public double BackClippingPlane { get; set; }

        /// <summary>Twist angle in degrees (DXF 50).</summary>
        public double Rotation { get; set; }

        /// <summary>VIEWMODE (DXF 71).</summary>
        public short ViewMode { get; set; }

        /// <summary>DXF 281.</summary>
        public short RenderMode { get; set; }

        public override object Clone() => this.KeepReserved(this.Clone(this.Name));

        public View Clone(string newName)
        {
            View copy = new View(newName)
            {
                Center = this.Center,
                Height = this.Height,
                Width = this.Width,
                Target = this.Target,
                ViewDirection = this.ViewDirection,
                LensLength = this.LensLength,
                FrontClippingPlane = this.FrontClippingPlane,
                BackClippingPlane = this.BackClippingPlane,
                Rotation = this.Rotation,
                ViewMode = this.ViewMode,
                RenderMode = this.RenderMode
            };
            foreach (XData data in this.XData.Values) copy.XData.Add((XData)data.Clone());
            return copy;
        }
    }
}
