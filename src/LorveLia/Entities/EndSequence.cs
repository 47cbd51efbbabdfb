namespace LorveLia.Entities
{
    /// <summary>SEQEND marker closing the sub-entities (vertexes, attributes) of its owner.</summary>
    public partial class EndSequence : DxfObject
    {
        public EndSequence(DxfObject owner) : base("SEQEND")
        {
            this.Owner = owner;
        }
    }
}
