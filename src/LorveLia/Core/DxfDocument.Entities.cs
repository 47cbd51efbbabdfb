using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LorveLia.Blocks;
using LorveLia.Collections;
using LorveLia.Entities;
using LorveLia.Objects;
using LorveLia.Tables;
using EntityAttribute = LorveLia.Entities.Attribute;

namespace LorveLia
{
    public sealed partial class DxfDocument
    {
        #region typed views of the model space entities

        /// <summary>
        /// A new list is built on every access. It is a snapshot, so entities added later do not
        /// appear in it.
        /// </summary>
        private IReadOnlyList<T> View<T>() where T : EntityObject => entities.OfType<T>().ToList().AsReadOnly();

        public IReadOnlyList<Line> Lines => View<Line>();
        public IReadOnlyList<Arc> Arcs => View<Arc>();
        public IReadOnlyList<Circle> Circles => View<Circle>();
        public IReadOnlyList<Ellipse> Ellipses => View<Ellipse>();
        public IReadOnlyList<Point> Points => View<Point>();
        public IReadOnlyList<LwPolyline> LwPolylines => View<LwPolyline>();
        public IReadOnlyList<Polyline> Polylines => View<Polyline>();
        public IReadOnlyList<PolyfaceMesh> PolyfaceMeshes => View<PolyfaceMesh>();
        public IReadOnlyList<Spline> Splines => View<Spline>();
        public IReadOnlyList<Text> Texts => View<Text>();
        public IReadOnlyList<MText> MTexts => View<MText>();
        public IReadOnlyList<Dimension> Dimensions => View<Dimension>();
        public IReadOnlyList<Hatch> Hatches => View<Hatch>();
        public IReadOnlyList<Insert> Inserts => View<Insert>();
        public IReadOnlyList<Image> Images => View<Image>();
        public IReadOnlyList<Underlay> Underlays => View<Underlay>();
        public IReadOnlyList<Solid> Solids => View<Solid>();
        public IReadOnlyList<Trace> Traces => View<Trace>();
        public IReadOnlyList<Face3D> Faces3D => View<Face3D>();
        public IReadOnlyList<Mesh> Meshes => View<Mesh>();
        public IReadOnlyList<MLine> MLines => View<MLine>();
        public IReadOnlyList<Leader> Leaders => View<Leader>();
        public IReadOnlyList<Tolerance> Tolerances => View<Tolerance>();
        public IReadOnlyList<Ray> Rays => View<Ray>();
        public IReadOnlyList<XLine> XLines => View<XLine>();
        public IReadOnlyList<Wipeout> Wipeouts => View<Wipeout>();
        public IReadOnlyList<Viewport> Viewports => View<Viewport>();

        /// <summary>All attribute definitions of the drawing: those of model space and those of every block.</summary>
        public IReadOnlyList<AttributeDefinition> AttributeDefinitions
        {
            get
            {
                List<AttributeDefinition> list = new List<AttributeDefinition>();
                HashSet<AttributeDefinition> seen = new HashSet<AttributeDefinition>();
                // The set drops an attribute definition met more than once. Model space comes
                // first, then the blocks in table order.
                foreach (AttributeDefinition a in entities.OfType<AttributeDefinition>()) if (seen.Add(a)) list.Add(a);
                if (Blocks != null)
                    foreach (Block b in Blocks)
                    {
                        foreach (AttributeDefinition a in b.AttributeDefinitions.Values) if (seen.Add(a)) list.Add(a);
                        foreach (EntityObject e in b.Entities) { AttributeDefinition a = e as AttributeDefinition; if (a != null && seen.Add(a)) list.Add(a); }
                    }
                return list.AsReadOnly();
            }
        }

        #endregion

        #region adding and removing

        /// <summary>The model space block (created when missing).</summary>
        internal Block ModelSpace
        {
            get
            {
                Block b = Blocks["*Model_Space"];
                // Reading this property creates the reserved block when it is absent. Being
                // reserved keeps RemoveBlock from deleting it.
                if (b == null) { b = Blocks.Add(new Block("*Model_Space")); b.IsReserved = true; }
                return b;
            }
        }

        internal Block PaperSpace
        {
            get
            {
                Block b = Blocks["*Paper_Space"];
                if (b == null) { b = Blocks.Add(new Block("*Paper_Space")); b.IsReserved = true; }
                return b;
            }
        }

        public void AddEntity(EntityObject entity)
        {
            AddEntity(entity, true, false);
        }

        /// <summary>
        /// Adds entity to model space. assignHandle=false keeps the entity's handle; noOwner=true leaves the entity
        /// untouched (owner and table references), only the missing table entries are copied into this drawing.
        /// </summary>
        public bool AddEntity(EntityObject entity, bool assignHandle, bool noOwner)
        {
            if (entity == null) return false;
            Block model = ModelSpace;
            // This only refuses an entity that model space already owns and holds. With noOwner
            // the check is skipped, so the same entity can be listed twice.
            if (!noOwner && ReferenceEquals(entity.Owner, model) && entities.Contains(entity)) return false;
            // A handle is assigned on request, or when the entity is taken over and has none. With
            // noOwner and no request, the handle stays as it is, even null.
            if (assignHandle || (!noOwner && entity.Handle == null)) AssignHandle(entity);
            ImportReferences(entity, noOwner);
            if (!noOwner) entity.Owner = model;
            entities.Add(entity);
            // The layout reference is recorded even when noOwner leaves the entity's owner
            // untouched.
            AddReference(Layouts, LayoutNameOf(model), entity);
            Modified = true;
            // a leader's annotation (built from its text on first access) is a model space entity of its own
            Leader leader = entity as Leader;
            EntityObject note = leader == null ? null : leader.Annotation;
            // The Owner and Contains checks stop a second insertion when the same leader is added
            // again. The annotation uses the same flags as the leader.
            if (note != null && note.Owner == null && !entities.Contains(note)) AddEntity(note, assignHandle, noOwner);
            return true;
        }

        public void AddEntities(IEnumerable<EntityObject> list)
        {
            if (list == null) return;
            // The snapshot lets the caller pass a sequence that changes while entities are added.
            foreach (EntityObject e in list.ToList()) AddEntity(e);
        }

        /// <summary>Removes the entity from model space (or from the block that owns it), from the table references and the groups.</summary>
        public bool RemoveEntity(EntityObject entity)
        {
            if (entity == null) return false;
            bool removed = entities.Remove(entity);
            Block owner = entity.Owner;
            // A block-owned entity is only removed when its owner is the block this drawing
            // registers under that name.
            if (!removed && owner != null && owner.Entities.Contains(entity) && Blocks[owner.Name] == owner)
                removed = owner.Entities.Remove(entity);
            if (!removed) return false;
            // This must run before Owner is cleared, because the layout reference is found through
            // the owner.
            RemoveReferences(entity);
            if (Groups != null)
                foreach (Group g in Groups)
                    if (g.Entities.Contains(entity)) g.Entities.Remove(entity);
            selectedEntities.Remove(entity);
            entity.Owner = null;
            Modified = true;
            return true;
        }

        public void RemoveEntities(IEnumerable<EntityObject> list)
        {
            if (list == null) return;
            foreach (EntityObject e in list.ToList()) RemoveEntity(e);
        }

        /// <summary>Removes a (non reserved) block definition; a null block is ignored.</summary>
        public void RemoveBlock(Block block)
        {
            if (block == null || Blocks == null) return;
            // Reserved blocks are ignored, and so are blocks not registered here under their own
            // name.
            if (block.IsReserved || !ReferenceEquals(Blocks[block.Name], block)) return;
            List<DxfObject> refs;
            // The reference list is emptied before the block goes. Inserts that use the block are
            // not changed here.
            if (Blocks.References.TryGetValue(block.Name, out refs)) refs.Clear();
            Blocks.Remove(block);
            Modified = true;
        }

        /// <summary>
        /// The layout is matched by reference. Without a match the name "Model" is used.
        /// </summary>
        private string LayoutNameOf(Block block)
        {
            if (Layouts != null)
                foreach (Layout l in Layouts)
                    if (ReferenceEquals(l.AssociatedBlock, block)) return l.Name;
            return "Model";
        }

        internal static void AddReference<T>(TableObjects<T> table, string name, DxfObject obj) where T : TableObject
        {
            if (table == null || name == null || obj == null) return;
            List<DxfObject> list;
            // On a miss the name is resolved through the table's indexer, and the entry's own name
            // becomes the key. References therefore gather under the entry's stored name even if
            // the caller's spelling differs.
            if (!table.References.TryGetValue(name, out list))
            {
                T item = table[name];
                if (item != null) name = item.Name;
                if (!table.References.TryGetValue(name, out list)) { list = new List<DxfObject>(); table.References[name] = list; }
            }
            list.Add(obj);
        }

        private static void RemoveReference<T>(TableObjects<T> table, string name, DxfObject obj) where T : TableObject
        {
            if (table == null || name == null) return;
            List<DxfObject> list;
            if (table.References.TryGetValue(name, out list)) list.Remove(obj);
            else { T item = table[name]; if (item != null && table.References.TryGetValue(item.Name, out list)) list.Remove(obj); }
        }

        /// <summary>Makes sure every table entry has a (possibly empty) reference list.</summary>
        internal void EnsureReferenceLists()
        {
            EnsureLists(Layers); EnsureLists(Linetypes); EnsureLists(TextStyles); EnsureLists(DimensionStyles);
            EnsureLists(Blocks); EnsureLists(Layouts); EnsureLists(ImageDefinitions); EnsureLists(UnderlayPdfDefinitions);
            EnsureLists(MlineStyles); EnsureLists(Groups); EnsureLists(UCSs); EnsureLists(Views); EnsureLists(VPorts); EnsureLists(ApplicationRegistries);
        }

        private static void EnsureLists<T>(TableObjects<T> table) where T : TableObject
        {
            if (table == null) return;
            // Lists that already exist are kept.
            foreach (T item in table.ToList())
                if (!table.References.ContainsKey(item.Name)) table.References[item.Name] = new List<DxfObject>();
        }

        /// <summary>Imports a table entry: the entry of the same name when it exists, else the item (a copy when it belongs elsewhere).</summary>
        private T Import<T>(TableObjects<T> table, T item) where T : TableObject
        {
            if (item == null || table == null) return item;
            // An entry of the same name wins even when it is a different object, and the passed
            // item is then discarded with its properties.
            T existing = table[item.Name];
            if (existing != null) return existing;
            // An entry owned by another table is cloned so that table keeps its own. An unowned
            // item is added as is, and its handle is cleared in place.
            if (item.Owner != null && !ReferenceEquals(item.Owner, table)) item = (T)item.Clone();
            item.Handle = null;
            T added = table.Add(item);
            if (!table.References.ContainsKey(added.Name)) table.References[added.Name] = new List<DxfObject>();
            Layer layer = added as Layer;
            // Entries the new entry depends on are imported too: a layer's linetype, and a block's
            // layer and contents.
            if (layer != null) layer.Linetype = Import(Linetypes, layer.Linetype);
            Block block = added as Block;
            if (block != null)
            {
                if (block.Layer != null) block.Layer = Import(Layers, block.Layer);
                // addRefs is false, so entities inside a block get this drawing's entries but are
                // not recorded in any reference list.
                foreach (EntityObject e in block.Entities) ImportReferences(e, false, false);
                foreach (AttributeDefinition a in block.AttributeDefinitions.Values) ImportReferences(a, false, false);
            }
            return added;
        }

        private void ImportReferences(EntityObject entity, bool noOwner)
        {
            ImportReferences(entity, noOwner, true);
        }

        /// <summary>Replaces the table entries the entity uses by this drawing's own ones and records the references.</summary>
        private void ImportReferences(EntityObject entity, bool noOwner, bool addRefs)
        {
            bool set = !noOwner;
            // A null layer or linetype is treated as Layer.Default or Linetype.ByLayer. With
            // noOwner these are imported, but the entity keeps its null.
            Layer layer = Import(Layers, entity.Layer ?? Layer.Default);
            if (set) entity.Layer = layer;
            Linetype lt = Import(Linetypes, entity.Linetype ?? Linetype.ByLayer);
            if (set) entity.Linetype = lt;
            if (addRefs && set)
            {
                AddReference(Layers, layer.Name, entity);
                AddReference(Linetypes, lt.Name, entity);
            }
            switch (entity)
            {
                case Text t:
                    { TextStyle s = Import(TextStyles, t.Style); if (set && s != null) { t.Style = s; if (addRefs) AddReference(TextStyles, s.Name, entity); } }
                    break;
                case MText m:
                    { TextStyle s = Import(TextStyles, m.Style); if (set && s != null) { m.Style = s; if (addRefs) AddReference(TextStyles, s.Name, entity); } }
                    break;
                case AttributeDefinition a:
                    { TextStyle s = Import(TextStyles, a.Style); if (set && s != null) { a.Style = s; if (addRefs) AddReference(TextStyles, s.Name, entity); } }
                    break;
                case Dimension d:
                    {
                        DimensionStyle s = Import(DimensionStyles, d.Style);
                        if (set && s != null) { d.Style = s; if (addRefs) AddReference(DimensionStyles, s.Name, entity); }
                        if (set)
                        {
                            if (d.Block == null)
                            {
                                // If BuildBlock fails the dimension stays without a block and is
                                // still added. The name is above every *D block, so the import
                                // below adds it rather than matching an existing one.
                                try { d.Block = d.BuildBlock(NextDimensionBlockName()); } catch { d.Block = null; }
                            }
                            if (d.Block != null)
                            {
                                d.Block = Import(Blocks, d.Block);
                                if (addRefs) AddReference(Blocks, d.Block.Name, entity);
                            }
                        }
                    }
                    break;
                case Leader l:
                    { DimensionStyle s = Import(DimensionStyles, l.Style); if (set && s != null) { l.Style = s; if (addRefs) AddReference(DimensionStyles, s.Name, entity); } }
                    break;
                case Tolerance tol:
                    { DimensionStyle s = Import(DimensionStyles, tol.Style); if (set && s != null) { tol.Style = s; if (addRefs) AddReference(DimensionStyles, s.Name, entity); } }
                    break;
                case Insert ins:
                    {
                        Block b = Import(Blocks, ins.Block);
                        if (set && b != null) { ins.Block = b; if (addRefs) AddReference(Blocks, b.Name, entity); }
                        // Attributes get this drawing's layer and style, but no reference is
                        // recorded for them.
                        foreach (EntityAttribute at in ins.Attributes)
                        {
                            Layer al = Import(Layers, at.Layer ?? Layer.Default);
                            TextStyle ast = Import(TextStyles, at.Style);
                            if (set) { at.Layer = al; if (ast != null) at.Style = ast; }
                        }
                    }
                    break;
                case Image img:
                    {
                        ImageDefinition def = Import(ImageDefinitions, img.Definition);
                        if (set && def != null) { img.Definition = def; if (addRefs) AddReference(ImageDefinitions, def.Name, entity); }
                    }
                    break;
                case Underlay u:
                    {
                        // Only PDF underlay definitions are imported. Any other definition is left
                        // as is.
                        UnderlayPdfDefinition pdf = u.Definition as UnderlayPdfDefinition;
                        if (pdf != null)
                        {
                            UnderlayPdfDefinition def = Import(UnderlayPdfDefinitions, pdf);
                            if (set) { u.Definition = def; if (addRefs) AddReference(UnderlayPdfDefinitions, def.Name, entity); }
                        }
                    }
                    break;
            }
        }

        private void RemoveReferences(EntityObject entity)
        {
            // Removal uses the names the entity points at now, so they must match the keys it was
            // recorded under.
            if (entity.Layer != null) RemoveReference(Layers, entity.Layer.Name, entity);
            if (entity.Linetype != null) RemoveReference(Linetypes, entity.Linetype.Name, entity);
            if (entity.Owner != null) RemoveReference(Layouts, LayoutNameOf(entity.Owner), entity);
            switch (entity)
            {
                case Text t: if (t.Style != null) RemoveReference(TextStyles, t.Style.Name, entity); break;
                case MText m: if (m.Style != null) RemoveReference(TextStyles, m.Style.Name, entity); break;
                case AttributeDefinition a: if (a.Style != null) RemoveReference(TextStyles, a.Style.Name, entity); break;
                case Dimension d:
                    if (d.Style != null) RemoveReference(DimensionStyles, d.Style.Name, entity);
                    if (d.Block != null) RemoveReference(Blocks, d.Block.Name, entity);
                    break;
                case Leader l: if (l.Style != null) RemoveReference(DimensionStyles, l.Style.Name, entity); break;
                case Tolerance tol: if (tol.Style != null) RemoveReference(DimensionStyles, tol.Style.Name, entity); break;
                case Insert ins: if (ins.Block != null) RemoveReference(Blocks, ins.Block.Name, entity); break;
                case Image img: if (img.Definition != null) RemoveReference(ImageDefinitions, img.Definition.Name, entity); break;
                case Underlay u: if (u.Definition is UnderlayPdfDefinition) RemoveReference(UnderlayPdfDefinitions, u.Definition.Name, entity); break;
            }
        }

        /// <summary>"*D" + the first number above every existing *D block.</summary>
        internal string NextDimensionBlockName()
        {
            int max = 0;
            foreach (Block b in Blocks)
            {
                int n;
                // The prefix match ignores case. "*D" alone and names like "*DX" are skipped. For
                // example, *D1 and *D7 give *D8.
                if (b.Name.Length > 2 && b.Name.StartsWith("*D", StringComparison.OrdinalIgnoreCase)
                    && int.TryParse(b.Name.Substring(2), NumberStyles.Integer, CultureInfo.InvariantCulture, out n) && n > max)
                    max = n;
            }
            return "*D" + (max + 1).ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region lookup

        /// <summary>Every object of the drawing that can carry a handle.</summary>
        internal IEnumerable<DxfObject> AllObjects()
        {
            // Lookup returns the first match, so this order decides between duplicate handles: the
            // document first, then tables, blocks and model space entities.
            yield return this;
            if (RasterVariables != null) yield return RasterVariables;
            foreach (DxfObject o in TableObjectsAndItems(Layers)) yield return o;
            foreach (DxfObject o in TableObjectsAndItems(Linetypes)) yield return o;
            foreach (DxfObject o in TableObjectsAndItems(TextStyles)) yield return o;
            foreach (DxfObject o in TableObjectsAndItems(DimensionStyles)) yield return o;
            foreach (DxfObject o in TableObjectsAndItems(UCSs)) yield return o;
            foreach (DxfObject o in TableObjectsAndItems(Views)) yield return o;
            foreach (DxfObject o in TableObjectsAndItems(VPorts)) yield return o;
            foreach (DxfObject o in TableObjectsAndItems(ApplicationRegistries)) yield return o;
            foreach (DxfObject o in TableObjectsAndItems(Layouts)) yield return o;
            foreach (DxfObject o in TableObjectsAndItems(Groups)) yield return o;
            foreach (DxfObject o in TableObjectsAndItems(ImageDefinitions)) yield return o;
            foreach (DxfObject o in TableObjectsAndItems(UnderlayPdfDefinitions)) yield return o;
            foreach (DxfObject o in TableObjectsAndItems(MlineStyles)) yield return o;
            if (Blocks != null)
            {
                yield return Blocks;
                foreach (Block b in Blocks)
                {
                    yield return b;
                    if (b.Record != null) yield return b.Record;
                    foreach (EntityObject e in b.Entities) foreach (DxfObject o in EntityAndChildren(e)) yield return o;
                    foreach (AttributeDefinition a in b.AttributeDefinitions.Values) yield return a;
                }
            }
            foreach (EntityObject e in entities) foreach (DxfObject o in EntityAndChildren(e)) yield return o;
        }

        private static IEnumerable<DxfObject> TableObjectsAndItems<T>(TableObjects<T> table) where T : TableObject
        {
            if (table == null) yield break;
            yield return table;
            foreach (T item in table) yield return item;
        }

        private static IEnumerable<DxfObject> EntityAndChildren(EntityObject e)
        {
            yield return e;
            switch (e)
            {
                case Polyline p: foreach (PolylineVertex v in p.Vertexes) yield return v; break;
                case PolyfaceMesh pm:
                    foreach (PolyfaceMeshVertex v in pm.Vertexes) yield return v;
                    foreach (PolyfaceMeshFace f in pm.Faces) yield return f;
                    break;
                case Insert ins: foreach (EntityAttribute a in ins.Attributes) yield return a; break;
            }
        }

        /// <summary>The object with that handle (case-insensitive hex), or null.</summary>
        public DxfObject GetObjectByHandle(string objectHandle)
        {
            if (string.IsNullOrEmpty(objectHandle)) return null;
            string h = objectHandle.Trim();
            // Every call is a linear scan over the whole drawing.
            foreach (DxfObject o in AllObjects())
                if (o != null && o.Handle != null && string.Equals(o.Handle, h, StringComparison.OrdinalIgnoreCase)) return o;
            return null;
        }

        #endregion

        #region modifying

        /// <summary>Scales (about basePoint) and rotates (degrees, about basePoint) the entity, then moves it by translation.</summary>
        public void ModifyEntity(EntityObject entity, Vector2 basePoint, Vector2? translation, int scale, double rotation)
        {
            if (entity == null) return;
            // A null translation means no move.
            Vector2 t = translation ?? Vector2.Zero;
            Transform(entity, new Vector3(basePoint.X, basePoint.Y, 0), new Vector3(t.X, t.Y, 0), scale, rotation);
        }

        /// <summary>Moves the entity by translation.</summary>
        public void ModifyEntity(EntityObject entity, Vector2 basePoint, Vector2 translation)
        {
            if (entity == null) return;
            Transform(entity, new Vector3(basePoint.X, basePoint.Y, 0), new Vector3(translation.X, translation.Y, 0), 1, 0);
        }

        public void ModifyEntity(EntityObject entity, Vector3 basePoint, Vector3 translation)
        {
            if (entity == null) return;
            Transform(entity, basePoint, translation, 1, 0);
        }

        /// <summary>ModifyEntity on each entity; a non empty layer / linetype / colour name is applied too.</summary>
        public void ModifyEntities(List<EntityObject> list, Vector2 basePoint, Vector2? translation, int scale, double rotation,
            string layer = null, string lineType = null, string color = null)
        {
            if (list == null) return;
            Layer newLayer = null;
            Linetype newLinetype = null;
            AciColor newColor = null;
            if (!string.IsNullOrEmpty(layer))
                newLayer = Layers[layer] ?? Layers.Add(new Layer(layer));
            if (!string.IsNullOrEmpty(lineType))
                newLinetype = Linetypes[lineType] ?? Linetypes.Add(new Linetype(lineType));
            if (!string.IsNullOrEmpty(color)) newColor = ParseColor(color);
            foreach (EntityObject e in list)
            {
                if (e == null) continue;
                ModifyEntity(e, basePoint, translation, scale, rotation);
                // Reference lists are only updated for entities whose owner is this drawing's
                // registered block.
                bool inDocument = e.Owner != null && ReferenceEquals(Blocks[e.Owner.Name], e.Owner);
                if (newLayer != null && !ReferenceEquals(e.Layer, newLayer))
                {
                    if (inDocument) { RemoveReference(Layers, e.Layer.Name, e); AddReference(Layers, newLayer.Name, e); }
                    e.Layer = newLayer;
                }
                if (newLinetype != null && !ReferenceEquals(e.Linetype, newLinetype))
                {
                    if (inDocument) { RemoveReference(Linetypes, e.Linetype.Name, e); AddReference(Linetypes, newLinetype.Name, e); }
                    e.Linetype = newLinetype;
                }
                // Each entity gets its own copy, so later edits to one colour do not reach the
                // others.
                if (newColor != null) e.Color = (AciColor)newColor.Clone();
            }
        }

        private static void Transform(EntityObject entity, Vector3 basePoint, Vector3 translation, double scale, double rotationDeg)
        {
            // A zero scale would collapse the geometry, so it is treated as 1. A negative scale is
            // kept.
            if (scale == 0) scale = 1;
            Matrix m = Matrix.RotationZ(rotationDeg * Math.PI / 180.0) * Matrix.Scale(scale);
            // p' = M (p - b) + b + t  =  M p + (b - M b + t)
            Vector3 offset = basePoint - m * basePoint + translation;
            entity.TransformBy(m, offset);
        }

        /// <summary>Colour from a name: an ACI number, ByLayer, ByBlock, a basic colour name or "r,g,b".</summary>
        internal static AciColor ParseColor(string name)
        {
            string s = name.Trim();
            short index;
            // Numbers are tried first, so "7" is an index. A number outside 0..256 matches no name
            // and no r,g,b, and gives null.
            if (short.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) && index >= 0 && index <= 256)
                return AciColor.FromCadIndex(index);
            switch (s.ToLowerInvariant())
            {
                case "bylayer": return AciColor.ByLayer;
                case "byblock": return AciColor.ByBlock;
                case "red": return AciColor.FromCadIndex(1);
                case "yellow": return AciColor.FromCadIndex(2);
                case "green": return AciColor.FromCadIndex(3);
                case "cyan": return AciColor.FromCadIndex(4);
                case "blue": return AciColor.FromCadIndex(5);
                case "magenta": return AciColor.FromCadIndex(6);
                case "white": case "black": return AciColor.FromCadIndex(7);
            }
            string[] rgb = s.Split(',');
            byte r, g, b;
            // Each component must be 0..255. "255,128,0" gives a true colour with the nearest
            // index.
            if (rgb.Length == 3 && byte.TryParse(rgb[0].Trim(), out r) && byte.TryParse(rgb[1].Trim(), out g) && byte.TryParse(rgb[2].Trim(), out b))
                return AciColor.FromTrueColor((r << 16) | (g << 8) | b);
            // An unrecognised name gives null, and ModifyEntities then leaves the colour alone.
            return null;
        }

        #endregion
    }
}
