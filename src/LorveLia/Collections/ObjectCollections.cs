using LorveLia.Blocks;
using LorveLia.Objects;

namespace LorveLia.Collections
{
    /// <summary>ACAD_LAYOUT dictionary. A paper-space layout added without a block gets a new "*Paper_Space" block.</summary>
    public sealed partial class Layouts : TableObjects<Layout>
    {
        public Layouts(DxfDocument document, string handle = null) : base(document, "ACAD_LAYOUT", handle)
        {
        }

        protected override void OnAdded(Layout item, DxfDocument document)
        {
            // A paper-space layout with tab order 0 gets one more than the highest other tab, e.g.
            // tabs 1 and 3 give 4.
            if (item.IsPaperSpace && item.TabOrder == 0)
            {
                short max = 0;
                foreach (Layout l in this) if (l != item && l.TabOrder > max) max = l.TabOrder;
                item.TabOrder = (short)(max + 1);
            }
            // Without a document or block table only the tab order is set.
            BlockRecords blocks = document?.Blocks;
            if (blocks == null) return;
            // A layout that already has a block gets the drawing's entry returned by Import in its
            // place.
            if (item.AssociatedBlock == null)
            {
                string name;
                if (!item.IsPaperSpace) name = Block.ModelSpaceName;
                else
                {
                    // The first paper space is "*Paper_Space", the next ones "*Paper_Space0", "*Paper_Space1"...
                    name = Block.PaperSpaceName;
                    bool used = false;
                    foreach (Layout l in this) if (l != item && l.AssociatedBlock != null && string.Equals(l.AssociatedBlock.Name, name, System.StringComparison.OrdinalIgnoreCase)) used = true;
                    // The base name counts as used only if another layout holds it; the numbered
                    // names are checked against the block table instead.
                    for (int i = 0; used; i++)
                    {
                        name = Block.PaperSpaceName + i.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        used = blocks[name] != null;
                    }
                }
                // An existing block with that name is reused rather than added again, and is
                // marked reserved either way.
                Block block = blocks[name] ?? blocks.Add(new Block(name));
                block.IsReserved = true;
                item.AssociatedBlock = block;
            }
            else item.AssociatedBlock = blocks.Import(item.AssociatedBlock);
        }
    }

    /// <summary>ACAD_GROUP dictionary.</summary>
    public sealed partial class Groups : TableObjects<Group>
    {
        public Groups(DxfDocument document, string handle = null) : base(document, "ACAD_GROUP", handle)
        {
        }
    }

    /// <summary>ACAD_IMAGE_DICT dictionary.</summary>
    public sealed partial class ImageDefinitions : TableObjects<ImageDefinition>
    {
        public ImageDefinitions(DxfDocument document, string handle = null) : base(document, "ACAD_IMAGE_DICT", handle)
        {
        }
    }

    /// <summary>ACAD_PDFDEFINITIONS dictionary.</summary>
    public sealed partial class UnderlayPdfDefinitions : TableObjects<UnderlayPdfDefinition>
    {
        public UnderlayPdfDefinitions(DxfDocument document, string handle = null) : base(document, "ACAD_PDFDEFINITIONS", handle)
        {
        }
    }

    /// <summary>ACAD_MLINESTYLE dictionary. The element linetypes become the drawing's entries of that name.</summary>
    public sealed partial class MLineStyles : TableObjects<MLineStyle>
    {
        public MLineStyles(DxfDocument document, string handle = null) : base(document, "ACAD_MLINESTYLE", handle)
        {
        }

        protected override void OnAdded(MLineStyle item, DxfDocument document)
        {
            Linetypes linetypes = document?.Linetypes;
            if (linetypes == null) return;
            foreach (MLineStyleElement e in item.Elements)
            {
                // Import comes first so the reference is counted under the name of the drawing's
                // own linetype.
                e.Linetype = linetypes.Import(e.Linetype);
                linetypes.AddReference(e.Linetype.Name, item);
            }
        }
    }
}
