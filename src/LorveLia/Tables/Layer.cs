namespace LorveLia.Tables
{
    /// <summary>LAYER table entry.</summary>
    public partial class Layer : TableObject
    {
        public const string DefaultName = "0";

        private AciColor color = AciColor.Default;
        private Linetype linetype = Linetype.Continuous;
        /// <summary>
        /// Each layer gets its own Transparency instance rather than a shared one.
        /// </summary>
        private Transparency transparency = new Transparency(0);

        public Layer(string name) : base(name, "LAYER")
        {
            // The match ignores case, so only "0" is reserved.
            this.IsReserved = string.Equals(name, DefaultName, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A new layer "0" (white, Continuous).</summary>
        public static Layer Default => new Layer(DefaultName);

        /// <summary>Layer color; ByLayer/ByBlock are not valid for a layer and become white.</summary>
        public AciColor Color
        {
            get { return this.color; }
            set { this.color = value == null || value.IsByLayer || value.IsByBlock ? AciColor.Default : value; }
        }

        public Linetype Linetype
        {
            get { return this.linetype; }
            set { this.linetype = value ?? Linetype.Continuous; }
        }

        public Lineweight Lineweight { get; set; } = Lineweight.Default;

        public Transparency Transparency
        {
            get { return this.transparency; }
            // Null resets to a new Transparency(0), so this never returns null.
            set { this.transparency = value ?? new Transparency(0); }
        }

        /// <summary>False when the layer is off (DXF: negative color number).</summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>DXF flag 1.</summary>
        public bool IsFrozen { get; set; }

        /// <summary>DXF flag 4.</summary>
        public bool IsLocked { get; set; }

        /// <summary>DXF code 290.</summary>
        public bool Plot { get; set; } = true;

        public string Description { get; set; } = string.Empty;

        /// <summary>DXF 70 flags built from IsFrozen/IsLocked (and back).</summary>
        internal short Flags
        {
            // Only bits 1 and 4 are produced, e.g. frozen and locked gives 5.
            get { return (short)((this.IsFrozen ? 1 : 0) | (this.IsLocked ? 4 : 0)); }
            // Bits other than 1 and 4 are dropped, so setting 7 and reading it back gives 5.
            set { this.IsFrozen = (value & 1) != 0; this.IsLocked = (value & 4) != 0; }
        }

        public override object Clone() => this.KeepReserved(this.Clone(this.Name));

        public Layer Clone(string newName)
        {
            // The Color setter runs again on the cloned value, and IsReserved follows newName.
            Layer copy = new Layer(newName)
            {
                Color = (AciColor)this.color.Clone(),
                Linetype = (Linetype)this.linetype.Clone(),
                Lineweight = this.Lineweight,
                Transparency = (Transparency)this.transparency.Clone(),
                IsVisible = this.IsVisible,
                IsFrozen = this.IsFrozen,
                IsLocked = this.IsLocked,
                Plot = this.Plot,
                Description = this.Description
            };
            foreach (XData data in this.XData.Values) copy.XData.Add((XData)data.Clone());
            return copy;
        }
    }
}
