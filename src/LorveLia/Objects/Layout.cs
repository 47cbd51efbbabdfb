using System;
using LorveLia.Blocks;
using LorveLia.Tables;

namespace LorveLia.Objects
{
    /// <summary>LAYOUT object: "Model" (model space) or a paper-space sheet, tied to its *Model_Space/*Paper_Space block.</summary>
    public partial class Layout : TableObject, IComparable<Layout>
    {
        public const string ModelSpaceName = "Model";

        private Block associatedBlock;

        public Layout(string name) : base(name, "LAYOUT")
        {
            this.IsReserved = string.Equals(name, ModelSpaceName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A new "Model" layout (tab order 0).</summary>
        public static Layout ModelSpace => new Layout(ModelSpaceName);

        /// <summary>DXF 71.</summary>
        public short TabOrder { get; set; }

        /// <summary>The block that holds the layout entities; setting it links the block record back to this layout.</summary>
        public Block AssociatedBlock
        {
            get { return this.associatedBlock; }
            set
            {
                this.associatedBlock = value;
                if (value != null) value.Record.Layout = this;
            }
        }

        public bool IsPaperSpace => !string.Equals(this.Name, ModelSpaceName, StringComparison.OrdinalIgnoreCase);

        /// <summary>Layout flags (DXF 70: 1 = PSLTSCALE, 2 = LIMCHECK).</summary>
        public short Flags { get; set; } = 1;

        /// <summary>DXF 10/20.</summary>
        public Vector2 MinLimit { get; set; } = Vector2.Zero;

        /// <summary>DXF 11/21.</summary>
        public Vector2 MaxLimit { get; set; } = new Vector2(420.0, 297.0);

        /// <summary>DXF 12/22/32.</summary>
        public Vector3 BasePoint { get; set; } = Vector3.Zero;

        /// <summary>DXF 14/24/34 (1e20 when the layout is empty).</summary>
        public Vector3 MinExtents { get; set; } = new Vector3(1e20, 1e20, 1e20);

        /// <summary>DXF 15/25/35.</summary>
        public Vector3 MaxExtents { get; set; } = new Vector3(-1e20, -1e20, -1e20);

        /// <summary>DXF 146.</summary>
        public double Elevation { get; set; }

        /// <summary>DXF 13/23/33.</summary>
        public Vector3 UcsOrigin { get; set; } = Vector3.Zero;

        /// <summary>DXF 16/26/36.</summary>
        public Vector3 UcsXAxis { get; set; } = Vector3.UnitX;

        /// <summary>DXF 17/27/37.</summary>
        public Vector3 UcsYAxis { get; set; } = Vector3.UnitY;

        /// <summary>Page setup name (plot settings, DXF 1).</summary>
        public string PageSetupName { get; set; } = string.Empty;

        /// <summary>Paper size name (plot settings, DXF 4).</summary>
        public string PaperSizeName { get; set; } = string.Empty;

        /// <summary>Paper size in millimeters (plot settings, DXF 44/45).</summary>
        public Vector2 PaperSize { get; set; } = new Vector2(297.0, 210.0);

        /// <summary>Orders by tab order, then by name.</summary>
        public int CompareTo(Layout other)
        {
            if (other == null) return 1;
            int c = this.TabOrder.CompareTo(other.TabOrder);
            return c != 0 ? c : base.CompareTo(other);
        }

        public override object Clone() => this.KeepReserved(this.Clone(this.Name));

        /// <summary>Copies the settings; the associated block is not copied (the drawing gives the copy its own).</summary>
        public Layout Clone(string newName)
        {
            Layout copy = new Layout(newName)
            {
                TabOrder = this.TabOrder,
                Flags = this.Flags,
                MinLimit = this.MinLimit,
                MaxLimit = this.MaxLimit,
                BasePoint = this.BasePoint,
                MinExtents = this.MinExtents,
                MaxExtents = this.MaxExtents,
                Elevation = this.Elevation,
                UcsOrigin = this.UcsOrigin,
                UcsXAxis = this.UcsXAxis,
                UcsYAxis = this.UcsYAxis,
                PageSetupName = this.PageSetupName,
                PaperSizeName = this.PaperSizeName,
                PaperSize = this.PaperSize
            };
            foreach (XData data in this.XData.Values) copy.XData.Add((XData)data.Clone());
            return copy;
        }
    }
}
