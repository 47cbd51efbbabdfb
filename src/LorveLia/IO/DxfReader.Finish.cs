using System;
using System.Collections.Generic;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Objects;
using LorveLia.Tables;

namespace LorveLia.IO
{
    internal sealed partial class DxfReader
    {
        /// <summary>Links what points forward (blocks, definitions, styles, layouts) and puts the entities in their spaces.</summary>
        private void Finish()
        {
            foreach (string h in byHandle.Keys) doc.ReserveHandle(h);
            Step(ResolveDimStyles);
            HashSet<EntityObject> dropped = new HashSet<EntityObject>();
            foreach (KeyValuePair<Insert, string> kv in insertBlocks)
            {
                Block b = doc.Blocks[kv.Value];
                if (b == null) { dropped.Add(kv.Key); continue; }
                kv.Key.Block = b;
                foreach (LorveLia.Entities.Attribute a in kv.Key.Attributes)
                {
                    AttributeDefinition def;
                    if (a.Definition == null && b.AttributeDefinitions.TryGetValue(a.Tag, out def)) a.Definition = def;
                }
            }
            foreach (Action a in fixups) { try { a(); } catch (Exception) { } }
            // entities that would point to nothing: tables without their block, images and underlays without their definition
            foreach (EntityObject e in AllReadEntities())
            {
                if ((e is AcadTable && ((AcadTable)e).Block == null) || (e is Image && ((Image)e).Definition == null)
                    || (e is Underlay && ((Underlay)e).Definition == null))
                    dropped.Add(e);
            }
            Step(ResolveLayouts);
            Step(doc.AddDefaultObjects);

            // entities read inside layout blocks and other blocks
            foreach (Block b in doc.Blocks)
            {
                foreach (EntityObject e in new List<EntityObject>(b.Entities))
                {
                    if (dropped.Contains(e)) { b.Entities.Remove(e); continue; }
                    AddTableReferences(e);
                }
            }

            // entities of the ENTITIES section (and of the model space block)
            Block model = doc.ModelSpace;
            foreach (EntityObject e in sectionEntities)
            {
                if (dropped.Contains(e)) continue;
                Block target = OwnerBlock(e);
                if (target == null || ReferenceEquals(target, model))
                {
                    try { doc.AddEntity(e, false, false); } catch (Exception) { }
                }
                else
                {
                    target.Entities.Add(e);
                    AddTableReferences(e);
                }
            }

            // layout references: the entities each layout shows
            foreach (Layout layout in doc.Layouts)
            {
                if (layout.AssociatedBlock == null || ReferenceEquals(layout.AssociatedBlock, model)) continue;
                foreach (EntityObject e in layout.AssociatedBlock.Entities) DxfDocument.AddReference(doc.Layouts, layout.Name, e);
            }
            Step(ResolveGroups);
            Step(FixDuplicateHandles);
            doc.EnsureReferenceLists();
            if (!versionKnown && doc.DrawingVariables.AcadVer == Header.DxfVersion.Unknown) doc.DrawingVariables.AcadVer = Header.DxfVersion.AutoCad2000;
            doc.DrawingVariables.HandleSeed = doc.NumHandles.ToString("X");
            Step(SetMissingExtents);
        }

        /// <summary>A file without $EXTMIN/$EXTMAX (or with the unset pair) gets the extents of its model space entities, as a CAD program recomputes them.</summary>
        private void SetMissingExtents()
        {
            Header.HeaderVariables h = doc.DrawingVariables;
            if (h.ExtMin.X <= h.ExtMax.X && h.ExtMin.Y <= h.ExtMax.Y) return;
            BoundingBox box = new BoundingBox();
            foreach (EntityObject e in doc.Entities)
            {
                List<Prim> prims = new List<Prim>();
                try { new DrawingPrimitives(prims).Add(e, Xform.Identity, System.Drawing.Color.Black, null, 0); } catch (Exception) { continue; }
                foreach (Prim p in prims) box.Add(p);
            }
            if (box.IsEmpty) return;
            h.ExtMin = new Vector3(box.MinX, box.MinY, box.MinZ);
            h.ExtMax = new Vector3(box.MaxX, box.MaxY, box.MaxZ);
        }

        private IEnumerable<EntityObject> AllReadEntities()
        {
            foreach (EntityObject e in sectionEntities) yield return e;
            foreach (Block b in doc.Blocks) foreach (EntityObject e in b.Entities) yield return e;
        }

        private static void Step(Action a)
        {
            try { a(); } catch (Exception) { }
        }

        /// <summary>The layout block an ENTITIES entity belongs to: its owner record, else the first paper space block when flagged 67.</summary>
        private Block OwnerBlock(EntityObject e)
        {
            string owner;
            if (ownerOf.TryGetValue(e, out owner) && owner != null)
            {
                Block b = Lookup<Block>(owner) ?? Lookup<BlockRecord>(owner)?.Block;
                string rn;
                if (b == null && recordNames.TryGetValue(owner, out rn)) b = doc.Blocks[rn];
                if (b != null && b.IsLayoutBlock) return doc.Blocks[b.Name];
            }
            if (paperSpace.Contains(e)) return doc.PaperSpace;
            return null;
        }

        /// <summary>Records the layer, linetype and the styles/blocks/definitions an entity outside model space uses.</summary>
        private void AddTableReferences(EntityObject e)
        {
            DxfDocument.AddReference(doc.Layers, e.Layer.Name, e);
            DxfDocument.AddReference(doc.Linetypes, e.Linetype.Name, e);
            switch (e)
            {
                case Text t: DxfDocument.AddReference(doc.TextStyles, t.Style.Name, e); break;
                case MText m: DxfDocument.AddReference(doc.TextStyles, m.Style.Name, e); break;
                case Insert i: if (i.Block != null) DxfDocument.AddReference(doc.Blocks, i.Block.Name, e); break;
                case Dimension d:
                    if (d.Style != null) DxfDocument.AddReference(doc.DimensionStyles, d.Style.Name, e);
                    if (d.Block != null) DxfDocument.AddReference(doc.Blocks, d.Block.Name, e);
                    break;
                case Image img: if (img.Definition != null) DxfDocument.AddReference(doc.ImageDefinitions, img.Definition.Name, e); break;
            }
        }

        /// <summary>Objects that came with the same handle (or none) get new ones.</summary>
        private void FixDuplicateHandles()
        {
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            List<DxfObject> again = new List<DxfObject>();
            // the objects read with a handle keep it; one that took the same number from the counter gets a new one
            foreach (KeyValuePair<string, DxfObject> kv in byHandle)
                if (kv.Value != null && string.Equals(kv.Value.Handle, kv.Key, StringComparison.OrdinalIgnoreCase)) seen.Add(kv.Key);
            foreach (DxfObject o in doc.AllObjects())
            {
                if (o == null || ReferenceEquals(o, doc)) continue;
                DxfObject read;
                if (!string.IsNullOrEmpty(o.Handle) && byHandle.TryGetValue(o.Handle, out read) && ReferenceEquals(read, o)) continue;
                if (string.IsNullOrEmpty(o.Handle) || !seen.Add(o.Handle)) again.Add(o);
            }
            foreach (DxfObject o in again)
            {
                o.Handle = null;
                doc.NumHandles = o.AsignHandle(doc.NumHandles);
            }
        }
    }
}
