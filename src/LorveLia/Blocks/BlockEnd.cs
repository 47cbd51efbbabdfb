namespace LorveLia.Blocks
{
    /// <summary>ENDBLK marker of a block; it only carries a handle and the block layer.</summary>
    public partial class BlockEnd : DxfObject
    {
        public BlockEnd(Block owner) : base("ENDBLK")
        {
            this.Owner = owner;
        }
    }
}
