using LorveLia.Objects;
using LorveLia.Units;

namespace LorveLia.Blocks
{
    /// <summary>BLOCK_RECORD table entry paired with every block.</summary>
    public partial class BlockRecord : DxfObject
    {
        public BlockRecord(string name) : base("BLOCK_RECORD")
        {
            this.Name = name ?? string.Empty;
        }

        public string Name { get; internal set; }

        /// <summary>Layout of a *Model_Space/*Paper_Space block (DXF code 340); a plain link, the layout side
        /// (Layout.AssociatedBlock) is not changed from here.</summary>
        public Layout Layout { get; set; }

        /// <summary>Insertion units (DXF code 70).</summary>
        public DrawingUnits Units { get; set; } = DrawingUnits.Unitless;

        /// <summary>DXF code 280.</summary>
        public bool AllowExploding { get; set; } = true;

        /// <summary>DXF code 281.</summary>
        public bool ScaleUniformly { get; set; }

        /// <summary>The block this record describes.</summary>
        public Block Block { get; internal set; }

        public bool IsForInternalUseOnly => this.Name.StartsWith("*");

        public override string ToString() => this.Name;
    }
}
