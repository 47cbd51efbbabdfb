using LorveLia.Blocks;
using LorveLia.Tables;

namespace LorveLia.Collections
{
    /// <summary>APPID table.</summary>
    public sealed partial class ApplicationRegistries : TableObjects<ApplicationRegistry>
    {
        public ApplicationRegistries(DxfDocument document, string handle = null) : base(document, "APPID", handle)
        {
        }
    }

    /// <summary>LAYER table. A layer's linetype becomes the drawing's entry of that name.</summary>
    public sealed partial class Layers : TableObjects<Layer>
    {
        public Layers(DxfDocument document, string handle = null) : base(document, "LAYER", handle)
        {
        }

        protected override void OnAdded(Layer item, DxfDocument document)
        {
            Linetypes linetypes = document?.Linetypes;
            if (linetypes == null) return;
            // Import comes first so the reference is recorded under the name of the drawing's own
            // linetype.
            item.Linetype = linetypes.Import(item.Linetype);
            linetypes.AddReference(item.Linetype.Name, item);
        }

        protected override void OnRemoved(Layer item)
        {
            // The reference is released by the linetype's name; nothing happens when the table has
            // no owner.
            this.Owner?.Linetypes?.RemoveReference(item.Linetype.Name, item);
        }
    }

    /// <summary>LTYPE table.</summary>
    public sealed partial class Linetypes : TableObjects<Linetype>
    {
        public Linetypes(DxfDocument document, string handle = null) : base(document, "LTYPE", handle)
        {
        }
    }

    /// <summary>STYLE table.</summary>
    public sealed partial class TextStyles : TableObjects<TextStyle>
    {
        public TextStyles(DxfDocument document, string handle = null) : base(document, "STYLE", handle)
        {
        }
    }

    /// <summary>DIMSTYLE table. The text style, linetypes and arrow blocks of a style become the drawing's own entries.</summary>
    public sealed partial class DimensionStyles : TableObjects<DimensionStyle>
    {
        public DimensionStyles(DxfDocument document, string handle = null) : base(document, "DIMSTYLE", handle)
        {
        }

        protected override void OnAdded(DimensionStyle item, DxfDocument document)
        {
            if (document == null) return;
            // Each part is imported only when its table exists; a missing table leaves the style's
            // own objects.
            if (document.TextStyles != null)
            {
                item.TextStyle = document.TextStyles.Import(item.TextStyle);
                document.TextStyles.AddReference(item.TextStyle.Name, item);
            }
            if (document.Linetypes != null)
            {
                item.DimLineLinetype = document.Linetypes.Import(item.DimLineLinetype);
                item.ExtLine1Linetype = document.Linetypes.Import(item.ExtLine1Linetype);
                item.ExtLine2Linetype = document.Linetypes.Import(item.ExtLine2Linetype);
                document.Linetypes.AddReference(item.DimLineLinetype.Name, item);
                document.Linetypes.AddReference(item.ExtLine1Linetype.Name, item);
                document.Linetypes.AddReference(item.ExtLine2Linetype.Name, item);
            }
            BlockRecords blocks = document.Blocks;
            if (blocks != null)
            {
                // Arrow blocks are optional; a null arrow is neither imported nor referenced.
                if (item.DimArrow1 != null) { item.DimArrow1 = blocks.Import(item.DimArrow1); blocks.AddReference(item.DimArrow1.Name, item); }
                if (item.DimArrow2 != null) { item.DimArrow2 = blocks.Import(item.DimArrow2); blocks.AddReference(item.DimArrow2.Name, item); }
                if (item.LeaderArrow != null) { item.LeaderArrow = blocks.Import(item.LeaderArrow); blocks.AddReference(item.LeaderArrow.Name, item); }
            }
        }

        protected override void OnRemoved(DimensionStyle item)
        {
            DxfDocument document = this.Owner;
            if (document == null) return;
            // Releases the same references OnAdded recorded, with the same null checks on the
            // arrows.
            document.TextStyles?.RemoveReference(item.TextStyle.Name, item);
            document.Linetypes?.RemoveReference(item.DimLineLinetype.Name, item);
            document.Linetypes?.RemoveReference(item.ExtLine1Linetype.Name, item);
            document.Linetypes?.RemoveReference(item.ExtLine2Linetype.Name, item);
            if (item.DimArrow1 != null) document.Blocks?.RemoveReference(item.DimArrow1.Name, item);
            if (item.DimArrow2 != null) document.Blocks?.RemoveReference(item.DimArrow2.Name, item);
            if (item.LeaderArrow != null) document.Blocks?.RemoveReference(item.LeaderArrow.Name, item);
        }
    }

    /// <summary>UCS table.</summary>
    public sealed partial class UCSs : TableObjects<UCS>
    {
        public UCSs(DxfDocument document, string handle = null) : base(document, "UCS", handle)
        {
        }
    }

    /// <summary>VIEW table.</summary>
    public sealed partial class Views : TableObjects<View>
    {
        public Views(DxfDocument document, string handle = null) : base(document, "VIEW", handle)
        {
        }
    }

    /// <summary>VPORT table.</summary>
    public sealed partial class VPorts : TableObjects<VPort>
    {
        public VPorts(DxfDocument document, string handle = null) : base(document, "VPORT", handle)
        {
        }
    }

    /// <summary>BLOCK_RECORD table with the block definitions. Adding a block gives its record, end marker and
    /// contents the handles they lack and makes its layer the drawing's entry of that name.</summary>
    public sealed partial class BlockRecords : TableObjects<Block>
    {
        public BlockRecords(DxfDocument document, string handle = null) : base(document, "BLOCK_RECORD", handle)
        {
        }

        protected override void OnAdded(Block item, DxfDocument document)
        {
            item.Record.Owner = this;
            // The record owner is set even without a document; handles and the layer need one.
            if (document == null) return;
            item.AssignMissingHandles(document);
            if (document.Layers != null)
            {
                item.Layer = document.Layers.Import(item.Layer);
                document.Layers.AddReference(item.Layer.Name, item);
            }
        }

        protected override void OnRemoved(Block item)
        {
            // The owner is cleared only when it is this table, so a record already moved elsewhere
            // keeps its new owner.
            if (ReferenceEquals(item.Record.Owner, this)) item.Record.Owner = null;
            this.Owner?.Layers?.RemoveReference(item.Layer.Name, item);
        }
    }
}
