using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Header;
using LorveLia.Objects;
using LorveLia.Tables;
using EntityAttribute = LorveLia.Entities.Attribute;

namespace LorveLia.IO
{
    /// <summary>Reference equality (table objects compare by name).</summary>
    internal sealed class RefComparer : IEqualityComparer<object>
    {
        /// <summary>
        /// Table objects compare by name. These sets need identity instead, so that two distinct
        /// objects with the same name both count. RuntimeHelpers.GetHashCode ignores any overridden
        /// GetHashCode.
        /// </summary>
        public static readonly RefComparer Instance = new RefComparer();
        bool IEqualityComparer<object>.Equals(object a, object b) => ReferenceEquals(a, b);
        public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
    }

    /// <summary>The records a table is written with: the drawing's entries plus those only referenced, one per name.</summary>
    internal sealed class WriteTable<T> where T : TableObject
    {
        public readonly List<T> Items = new List<T>();
        /// <summary>
        /// Names are matched ignoring case, so "Walls" and "WALLS" share one record. The first item
        /// added wins.
        /// </summary>
        private readonly Dictionary<string, T> byName = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The entry of the item's name, adding the item when the name is new.</summary>
        public T Use(T item)
        {
            if (item == null) return null;
            T found;
            // A null name is keyed as the empty string.
            if (byName.TryGetValue(item.Name ?? string.Empty, out found)) return found;
            byName[item.Name ?? string.Empty] = item;
            Items.Add(item);
            // Callers compare the result with the item by reference, to see whether it was newly
            // added.
            return item;
        }

        public T Find(string name)
        {
            T found;
            // A null name finds nothing.
            return name != null && byName.TryGetValue(name, out found) ? found : null;
        }

        public bool Contains(string name) => name != null && byName.ContainsKey(name);
    }

    /// <summary>Writes a DxfDocument as a DXF file (AC1015 to AC1032, text or binary).</summary>
    internal sealed partial class DxfWriter
    {
        private readonly DxfDocument doc;
        private DxfCodeWriter w;
        private DxfVersion ver;

        // records to write
        private readonly WriteTable<VPort> vports = new WriteTable<VPort>();
        private readonly WriteTable<Linetype> ltypes = new WriteTable<Linetype>();
        private readonly WriteTable<Layer> layers = new WriteTable<Layer>();
        private readonly WriteTable<TextStyle> styles = new WriteTable<TextStyle>();
        private readonly WriteTable<View> views = new WriteTable<View>();
        private readonly WriteTable<UCS> ucss = new WriteTable<UCS>();
        private readonly WriteTable<ApplicationRegistry> appids = new WriteTable<ApplicationRegistry>();
        private readonly WriteTable<DimensionStyle> dimstyles = new WriteTable<DimensionStyle>();
        private readonly WriteTable<Block> blocks = new WriteTable<Block>();
        private readonly WriteTable<Layout> layouts = new WriteTable<Layout>();
        private readonly WriteTable<Group> groups = new WriteTable<Group>();
        private readonly WriteTable<MLineStyle> mlineStyles = new WriteTable<MLineStyle>();
        private readonly WriteTable<ImageDefinition> imageDefs = new WriteTable<ImageDefinition>();
        private readonly WriteTable<UnderlayDefinition> underlayDefs = new WriteTable<UnderlayDefinition>();

        private Block modelBlock, paperBlock;
        private readonly List<EntityObject> modelEntities = new List<EntityObject>();
        private readonly Dictionary<Dimension, Block> dimBlocks = new Dictionary<Dimension, Block>();
        private readonly HashSet<object> visitedBlocks = new HashSet<object>(RefComparer.Instance);
        private readonly HashSet<string> usedClasses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // handles
        private readonly HashSet<object> claimed = new HashSet<object>(RefComparer.Instance);
        private readonly HashSet<string> usedHandles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<DxfObject> needHandle = new List<DxfObject>();
        private long nextHandle = 1;
        private readonly Dictionary<Image, string> imageReactors = new Dictionary<Image, string>();

        // handles of the objects only the file has
        private string hRootDict, hPlotStyleDict, hPlaceholder, hUnderlayDictPdf, hUnderlayDictDwf, hUnderlayDictDgn;

        public DxfWriter(DxfDocument document)
        {
            this.doc = document;
        }

        /// <summary>The first handle above every handle written ($HANDSEED).</summary>
        public long NextHandle => nextHandle;

        /// <summary>Entities left out because their data could not be written.</summary>
        public int SkippedEntities => skipped;

        private bool R2004 => ver >= DxfVersion.AutoCad2004;
        private bool R2007 => ver >= DxfVersion.AutoCad2007;
        private bool R2010 => ver >= DxfVersion.AutoCad2010;

        /// <summary>Writes the drawing to the stream.</summary>
        public void Write(Stream stream, bool binary)
        {
            ver = doc.DrawingVariables.AcadVer;
            // Versions outside AC1015 to AC1032 are clamped to the nearest one written.
            if (ver < DxfVersion.AutoCad2000) ver = DxfVersion.AutoCad2000;
            if (ver > DxfVersion.AutoCad2018) ver = DxfVersion.AutoCad2018;
            // Prepare runs before anything is written, because the header needs $HANDSEED and the
            // classes need their counts, and both are known only after handles are assigned.
            Prepare();
            int codePage = CodePageNumber(doc.DrawingVariables.DwgCodePage);
            w = new DxfCodeWriter(stream, binary, R2007, codePage);
            // Comment records are written only in text form.
            if (!binary && doc.Comments != null)
                foreach (string c in doc.Comments) if (c != null) w.Write(999, c);
            WriteHeader();
            WriteClasses();
            WriteTables();
            WriteBlocks();
            WriteEntitiesSection();
            WriteObjects();
            WriteThumbnail();
            w.Write(0, "EOF");
            w.Flush();
        }

        internal static int CodePageNumber(string dwgCodePage)
        {
            string digits = string.Empty;
            if (dwgCodePage != null) foreach (char c in dwgCodePage) if (char.IsDigit(c)) digits += c;
            int cp;
            // Only the digits of the name count. "ANSI_1252" gives 1252. A name without digits, or
            // whose digits overflow an int, gives 1252.
            if (digits.Length == 0 || !int.TryParse(digits, NumberStyles.Integer, CultureInfo.InvariantCulture, out cp)) return 1252;
            // A bare 8859 is taken as code page 28591.
            if (cp == 8859) return 28591;
            return cp;
        }

        #region preparation: the records to write, extra references, handles

        private void Prepare()
        {
            // tables of the drawing, reserved entries first
            foreach (VPort v in doc.VPorts) vports.Use(v);
            // The active viewport is added only when the drawing has none under that name.
            if (!vports.Contains(VPort.ActiveName)) vports.Use(VPort.Active);
            // Each reserved entry comes first so it heads its table. The drawing's own entry of
            // that name wins over the library default.
            ltypes.Use(doc.Linetypes[Linetype.ByBlockName] ?? Linetype.ByBlock);
            ltypes.Use(doc.Linetypes[Linetype.ByLayerName] ?? Linetype.ByLayer);
            ltypes.Use(doc.Linetypes[Linetype.ContinuousName] ?? Linetype.Continuous);
            foreach (Linetype l in doc.Linetypes) ltypes.Use(l);
            UseLayer(doc.Layers[Layer.DefaultName] ?? Layer.Default);
            foreach (Layer l in doc.Layers) UseLayer(l);
            styles.Use(doc.TextStyles[TextStyle.DefaultName] ?? TextStyle.Default);
            foreach (TextStyle s in doc.TextStyles) styles.Use(s);
            foreach (View v in doc.Views) views.Use(v);
            foreach (UCS u in doc.UCSs) ucss.Use(u);
            appids.Use(doc.ApplicationRegistries[ApplicationRegistry.DefaultName] ?? ApplicationRegistry.Default);
            foreach (ApplicationRegistry a in doc.ApplicationRegistries) appids.Use(a);
            UseDimStyle(doc.DimensionStyles[DimensionStyle.DefaultName] ?? DimensionStyle.Default);
            foreach (DimensionStyle d in doc.DimensionStyles) UseDimStyle(d);
            UseMLineStyle(doc.MlineStyles[MLineStyle.DefaultName] ?? MLineStyle.Default);
            foreach (MLineStyle m in doc.MlineStyles) UseMLineStyle(m);
            foreach (ImageDefinition d in doc.ImageDefinitions) imageDefs.Use(d);
            foreach (UnderlayPdfDefinition d in doc.UnderlayPdfDefinitions) underlayDefs.Use(d);

            // layout blocks
            modelBlock = doc.Blocks[Block.ModelSpaceName] ?? new Block(Block.ModelSpaceName);
            paperBlock = doc.Blocks[Block.PaperSpaceName] ?? new Block(Block.PaperSpaceName);
            blocks.Use(modelBlock);
            blocks.Use(paperBlock);
            foreach (EntityObject e in doc.Entities) if (e != null) modelEntities.Add(e);
            HashSet<object> inModel = new HashSet<object>(modelEntities, RefComparer.Instance);
            // Entities of the model block that are not already in the drawing's entity list are
            // appended once, compared by identity.
            foreach (EntityObject e in modelBlock.Entities) if (e != null && inModel.Add(e)) modelEntities.Add(e);

            // layouts: Model first, then the paper layouts in tab order
            List<Layout> paperLayouts = new List<Layout>();
            Layout model = null;
            foreach (Layout l in doc.Layouts)
            {
                // Only the first non-paper layout is kept as Model; any further ones are dropped.
                if (!l.IsPaperSpace) { if (model == null) model = l; }
                else paperLayouts.Add(l);
            }
            if (model == null) { model = Layout.ModelSpace; }
            // Paper layouts are ordered by TabOrder, so their blocks are written in tab order too.
            paperLayouts.Sort((a, b) => a.TabOrder.CompareTo(b.TabOrder));
            layouts.Use(model);
            layoutBlocks[model] = modelBlock;
            bool paperHasLayout = false;
            foreach (Layout l in paperLayouts)
            {
                Block b = l.AssociatedBlock;
                // Layouts without a block, or pointing at the model block, are left out.
                if (b == null || ReferenceEquals(b, modelBlock)) continue;
                // A layout whose block carries the paper space name is bound to the writer's
                // paperBlock instance, so that block's entities go to the ENTITIES section.
                if (string.Equals(b.Name, Block.PaperSpaceName, StringComparison.OrdinalIgnoreCase)) { b = paperBlock; paperHasLayout = true; }
                layouts.Use(l);
                layoutBlocks[l] = b;
                blocks.Use(b);
            }
            // Without any layout on the paper space block, one is made for it. It is called
            // Layout1, or Layout2, Layout3 and so on when that name is taken.
            if (!paperHasLayout)
            {
                string name = "Layout1";
                for (int i = 2; layouts.Contains(name); i++) name = "Layout" + i.ToString(CultureInfo.InvariantCulture);
                Layout l = new Layout(name) { TabOrder = 1 };
                layouts.Use(l);
                layoutBlocks[l] = paperBlock;
            }
            // other blocks of the drawing
            foreach (Block b in doc.Blocks) UseBlock(b);
            // layout blocks without a layout get one
            foreach (Block b in blocks.Items.ToArray())
            {
                // Only layout blocks reached through the drawing and not bound to a layout get
                // here. The model block is skipped by name as well as by the layout map.
                if (!b.IsLayoutBlock || layoutBlocks.ContainsValue(b)) continue;
                if (string.Equals(b.Name, Block.ModelSpaceName, StringComparison.OrdinalIgnoreCase)) continue;
                // The name starts from the current layout count and moves up until free. With
                // Model and Layout1 present, the next one is Layout2 with tab order 2.
                string name = "Layout" + (layouts.Items.Count).ToString(CultureInfo.InvariantCulture);
                for (int i = layouts.Items.Count + 1; layouts.Contains(name); i++) name = "Layout" + i.ToString(CultureInfo.InvariantCulture);
                Layout l = new Layout(name) { TabOrder = (short)layouts.Items.Count };
                layouts.Use(l);
                layoutBlocks[l] = b;
            }
            foreach (Group g in doc.Groups) groups.Use(g);
            foreach (Group g in groups.Items) foreach (EntityObject e in g.Entities) AddReactorTarget(e, g);

            // what the entities use
            foreach (EntityObject e in modelEntities) UseEntity(e);
            // ToArray because visiting contents can add blocks (inserts, dimension blocks) to
            // Items. Blocks added during this loop are already expanded through UseBlock, since
            // prepared is set by then.
            foreach (Block b in blocks.Items.ToArray()) UseBlockContents(b);
            // Every application named by extended data needs an APPID record. One is made from the
            // XData name when it has no registry object.
            foreach (XData x in AllXData()) appids.Use(x.ApplicationRegistry ?? new ApplicationRegistry(x.Name));
            foreach (Layer l in layers.Items)
                if (!l.Transparency.IsByLayer && l.Transparency.Value != 0) appids.Use(new ApplicationRegistry("AcCmTransparency"));
            foreach (TextStyle s in styles.Items)
                if (!string.IsNullOrEmpty(s.FontFamilyName)) appids.Use(doc.ApplicationRegistries[ApplicationRegistry.DefaultName] ?? ApplicationRegistry.Default);

            AssignHandles();
        }

        private readonly Dictionary<Layout, Block> layoutBlocks = new Dictionary<Layout, Block>();

        private Layer UseLayer(Layer l)
        {
            if (l == null) return null;
            Layer used = layers.Use(l);
            // Only a layer added now pulls in its linetype. A duplicate name reuses the first
            // layer's dependencies.
            if (ReferenceEquals(used, l)) ltypes.Use(l.Linetype);
            return used;
        }

        private void UseDimStyle(DimensionStyle d)
        {
            if (d == null) return;
            DimensionStyle used = dimstyles.Use(d);
            // A style whose name was already taken adds nothing more. Its text style, linetypes
            // and arrow blocks are those of the first one.
            if (!ReferenceEquals(used, d)) return;
            styles.Use(d.TextStyle);
            ltypes.Use(d.DimLineLinetype);
            ltypes.Use(d.ExtLine1Linetype);
            ltypes.Use(d.ExtLine2Linetype);
            UseBlock(d.DimArrow1);
            UseBlock(d.DimArrow2);
            UseBlock(d.LeaderArrow);
        }

        private void UseMLineStyle(MLineStyle m)
        {
            if (m == null) return;
            if (!ReferenceEquals(mlineStyles.Use(m), m)) return;
            foreach (MLineStyleElement e in m.Elements) ltypes.Use(e.Linetype);
        }

        private void UseBlock(Block b)
        {
            if (b == null) return;
            Block used = blocks.Use(b);
            if (!ReferenceEquals(used, b)) return;
            UseLayer(b.Layer);
            // The contents of the model and paper blocks are visited through modelEntities and the
            // block loop in Prepare.
            if (ReferenceEquals(b, modelBlock) || ReferenceEquals(b, paperBlock)) return;
            // contents are visited once all table entries of the drawing are known
            if (prepared) UseBlockContents(b);
        }

        /// <summary>
        /// Set the first time an entity or block's contents are visited. Until then UseBlock only
        /// adds the block, so blocks reached from the drawing's own tables are expanded after every
        /// table entry of the drawing is known.
        /// </summary>
        private bool prepared;

        private void UseBlockContents(Block b)
        {
            prepared = true;
            // Each block's contents are visited only once, which also stops an insert that leads
            // back into its own block from recursing forever.
            if (!visitedBlocks.Add(b)) return;
            if (ReferenceEquals(b, modelBlock)) return;
            foreach (EntityObject e in b.Entities) UseEntity(e);
            foreach (AttributeDefinition a in b.AttributeDefinitions.Values) UseEntity(a);
        }

        private void UseEntity(EntityObject e)
        {
            if (e == null) return;
            prepared = true;
            string cls = ClassOf(e);
            if (cls != null) UseClass(cls);
            UseLayer(e.Layer);
            ltypes.Use(e.Linetype);
            switch (e)
            {
                case Text t: styles.Use(t.Style); break;
                case MText m: styles.Use(m.Style); break;
                case AttributeDefinition a: styles.Use(a.Style); break;
                case Insert ins:
                    UseBlock(ins.Block);
                    foreach (EntityAttribute a in ins.Attributes) { UseLayer(a.Layer); ltypes.Use(a.Linetype); styles.Use(a.Style); }
                    break;
                case Dimension d:
                    UseDimStyle(d.Style);
                    Block db = d.Block;
                    if (db == null)
                    {
                        // A dimension without a block gets one built under the next free *D name.
                        // If building throws, the dimension is written without a block.
                        try { db = d.BuildBlock(NextDimensionBlockName()); } catch { db = null; }
                        if (db != null) dimBlocks[d] = db;
                    }
                    UseBlock(db);
                    break;
                case Leader l:
                    UseDimStyle(l.Style);
                    EntityObject ann = l.Annotation;
                    // The ContainsKey check keeps a leader that is visited again from adding its
                    // annotation twice. An annotation owned by a block is written by that block
                    // instead.
                    if (ann != null && ann.Owner == null && !leaderAnnotations.ContainsKey(l))
                    {
                        // an annotation that belongs to no block is written right after its leader
                        leaderAnnotations[l] = ann;
                        AddReactorTarget(ann, l);
                        UseEntity(ann);
                    }
                    break;
                case Tolerance tol: UseDimStyle(tol.Style); break;
                case MLine ml: UseMLineStyle(ml.Style); break;
                case Image img:
                    if (img.Definition != null)
                    {
                        ImageDefinition def = imageDefs.Use(img.Definition);
                        // The value is a placeholder. AssignHandles later gives every image its
                        // own reactor handle.
                        imageReactors[img] = null;
                        AddReactorTarget(def, img);
                    }
                    break;
                case Underlay u:
                    if (u.Definition != null) AddReactorTarget(underlayDefs.Use(u.Definition), u);
                    break;
                case AcadTable at: UseBlock(at.Block); break;
                case Hatch h:
                    if (h.Associative)
                        foreach (HatchBoundaryPath p in h.BoundaryPaths)
                            foreach (EntityObject src in p.Entities) AddReactorTarget(src, h);
                    break;
            }
        }

        private readonly Dictionary<Leader, EntityObject> leaderAnnotations = new Dictionary<Leader, EntityObject>();
        private readonly Dictionary<object, List<object>> reactorSources = new Dictionary<object, List<object>>(RefComparer.Instance);

        /// <summary>Records that 'source' must be listed among the reactors of 'target'.</summary>
        private void AddReactorTarget(object target, object source)
        {
            if (target == null || source == null) return;
            List<object> list;
            if (!reactorSources.TryGetValue(target, out list)) reactorSources[target] = list = new List<object>();
            // A source is listed once per target, however often it is recorded.
            if (!list.Contains(source)) list.Add(source);
        }

        private string NextDimensionBlockName()
        {
            int max = 0;
            // The highest *D number among the drawing's blocks, the written blocks and the blocks
            // built here, plus one. With *D3 and *D12 present the result is "*D13".
            foreach (Block b in doc.Blocks) max = Math.Max(max, DimNumber(b.Name));
            foreach (Block b in blocks.Items) max = Math.Max(max, DimNumber(b.Name));
            foreach (Block b in dimBlocks.Values) max = Math.Max(max, DimNumber(b.Name));
            return "*D" + (max + 1).ToString(CultureInfo.InvariantCulture);
        }

        private static int DimNumber(string name)
        {
            int n;
            // Matching ignores case, so "*d5" gives 5. "*D", "*DX" and a number too large for an
            // int give 0.
            if (name != null && name.Length > 2 && name.StartsWith("*D", StringComparison.OrdinalIgnoreCase)
                && int.TryParse(name.Substring(2), NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) return n;
            return 0;
        }

        private IEnumerable<XData> AllXData()
        {
            foreach (DxfObject o in AllWritten())
                if (o != null) foreach (XData x in o.XData.Values) yield return x;
        }

        /// <summary>Every object of the library that gets written with a handle.</summary>
        private IEnumerable<DxfObject> AllWritten()
        {
            // This order is the order in which objects without a valid handle are numbered. The
            // tables come first, then their records, then blocks, entities and objects.
            foreach (DxfObject t in new DxfObject[] { doc.VPorts, doc.Linetypes, doc.Layers, doc.TextStyles, doc.Views, doc.UCSs,
                doc.ApplicationRegistries, doc.DimensionStyles, doc.Blocks, doc.Layouts, doc.Groups, doc.MlineStyles, doc.ImageDefinitions })
                yield return t;
            if (underlayDefs.Items.Count > 0) yield return doc.UnderlayPdfDefinitions;
            if (doc.RasterVariables != null) yield return doc.RasterVariables;
            foreach (VPort o in vports.Items) yield return o;
            foreach (Linetype o in ltypes.Items) yield return o;
            foreach (Layer o in layers.Items) yield return o;
            foreach (TextStyle o in styles.Items) yield return o;
            foreach (View o in views.Items) yield return o;
            foreach (UCS o in ucss.Items) yield return o;
            foreach (ApplicationRegistry o in appids.Items) yield return o;
            foreach (DimensionStyle o in dimstyles.Items) yield return o;
            // Every block owns three handled objects: its record, the BLOCK and the ENDBLK.
            foreach (Block b in blocks.Items)
            {
                yield return b.Record;
                yield return b;
                yield return b.End;
            }
            foreach (EntityObject e in modelEntities) foreach (DxfObject o in EntityParts(e)) yield return o;
            foreach (Block b in blocks.Items)
            {
                // Model space entities were already yielded through modelEntities, which also
                // holds the drawing's Entities.
                if (ReferenceEquals(b, modelBlock)) continue;
                foreach (EntityObject e in b.Entities) foreach (DxfObject o in EntityParts(e)) yield return o;
                foreach (AttributeDefinition a in BlockAttDefs(b)) yield return a;
            }
            foreach (Layout o in layouts.Items) yield return o;
            foreach (Group o in groups.Items) yield return o;
            foreach (MLineStyle o in mlineStyles.Items) yield return o;
            foreach (ImageDefinition o in imageDefs.Items) yield return o;
            foreach (UnderlayDefinition o in underlayDefs.Items) yield return o;
        }

        private IEnumerable<DxfObject> EntityParts(EntityObject e)
        {
            // The order here is the order of the handles given out. A leader's annotation follows
            // it, and polylines and meshes end with their SEQEND.
            if (e == null) yield break;
            yield return e;
            switch (e)
            {
                case Leader l:
                    EntityObject ann;
                    if (leaderAnnotations.TryGetValue(l, out ann)) foreach (DxfObject o in EntityParts(ann)) yield return o;
                    break;
                case Polyline p:
                    foreach (PolylineVertex v in p.Vertexes) yield return v;
                    yield return p.EndSequence;
                    break;
                case PolyfaceMesh pm:
                    foreach (PolyfaceMeshVertex v in pm.Vertexes) yield return v;
                    foreach (PolyfaceMeshFace f in pm.Faces) yield return f;
                    yield return pm.EndSequence;
                    break;
                case Insert ins:
                    // An insert has a SEQEND only when it has attributes.
                    if (ins.Attributes.Count > 0)
                    {
                        foreach (EntityAttribute a in ins.Attributes) yield return a;
                        yield return ins.EndSequence;
                    }
                    break;
            }
        }

        /// <summary>Attribute definitions of a block that are not already in its entity list.</summary>
        private static IEnumerable<AttributeDefinition> BlockAttDefs(Block b)
        {
            // Skips definitions that are also in the entity list, so that none of them is written
            // twice.
            HashSet<object> inEntities = new HashSet<object>(RefComparer.Instance);
            foreach (EntityObject e in b.Entities) if (e is AttributeDefinition) inEntities.Add(e);
            foreach (AttributeDefinition a in b.AttributeDefinitions.Values)
                if (a != null && !inEntities.Contains(a)) yield return a;
        }

        /// <summary>Keeps every valid unique handle; objects without one (or with a duplicate) get one above all of them.</summary>
        private void AssignHandles()
        {
            long max = 0;
            foreach (DxfObject o in AllWritten())
            {
                // AllWritten can yield the same object more than once, for example an entity that
                // is also a group member. claimed keeps it to one handle decision.
                if (o == null || !claimed.Add(o)) continue;
                long v;
                // A handle is kept only if it parses as hex, is above zero and is not already
                // taken by an earlier object (case is ignored, so "1a" and "1A" collide). Anything
                // else, including "0", gets a fresh handle.
                if (!string.IsNullOrEmpty(o.Handle) && long.TryParse(o.Handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)
                    && v > 0 && usedHandles.Add(o.Handle))
                {
                    if (v > max) max = v;
                }
                else needHandle.Add(o);
            }
            // New handles start above both the highest kept handle and the drawing's NumHandles.
            // For example, kept handles 1A and 2F with NumHandles 20 give 0x30, so the first new
            // handle is "30".
            nextHandle = Math.Max(max + 1, doc.NumHandles);
            foreach (DxfObject o in needHandle) { o.Handle = nextHandle.ToString("X"); nextHandle++; }
            // objects only the file has
            hRootDict = NewHandle();
            hPlotStyleDict = NewHandle();
            hPlaceholder = NewHandle();
            // The keys are copied to a list because assigning values while enumerating the
            // dictionary's own Keys is not allowed.
            foreach (Image img in new List<Image>(imageReactors.Keys)) imageReactors[img] = NewHandle();
            foreach (UnderlayDefinition d in underlayDefs.Items)
            {
                if (d.Type == UnderlayType.DWF && hUnderlayDictDwf == null) hUnderlayDictDwf = NewHandle();
                else if (d.Type == UnderlayType.DGN && hUnderlayDictDgn == null) hUnderlayDictDgn = NewHandle();
            }
            // The PDF underlay dictionary keeps the handle given to it through AllWritten, which
            // yields it only when there are underlay definitions.
            hUnderlayDictPdf = doc.UnderlayPdfDefinitions.Handle;
            foreach (ImageDefinition d in imageDefs.Items) UseClass("IMAGEDEF");
            foreach (Image img in imageReactors.Keys) UseClass("IMAGEDEF_REACTOR");
            foreach (UnderlayDefinition d in underlayDefs.Items)
                UseClass(d.Type == UnderlayType.DWF ? "DWFDEFINITION" : d.Type == UnderlayType.DGN ? "DGNDEFINITION" : "PDFDEFINITION");
            UseClass("ACDBDICTIONARYWDFLT");
            UseClass("ACDBPLACEHOLDER");
            foreach (Layout l in layouts.Items) UseClass("LAYOUT");
            if (doc.RasterVariables != null) UseClass("RASTERVARIABLES");
        }

        private string NewHandle()
        {
            string h = nextHandle.ToString("X");
            nextHandle++;
            return h;
        }


        #endregion

        #region name and handle lookups used while writing

        /// <summary>
        /// Each lookup goes back to the reserved entry when the name is not written. Those entries
        /// always exist, because Prepare adds them first.
        /// </summary>
        private Layer L(Layer l) => (l == null ? null : layers.Find(l.Name)) ?? layers.Find(Layer.DefaultName);
        private Linetype LT(Linetype l) => (l == null ? null : ltypes.Find(l.Name)) ?? ltypes.Find(Linetype.ByLayerName);
        private TextStyle TS(TextStyle s) => (s == null ? null : styles.Find(s.Name)) ?? styles.Find(TextStyle.DefaultName);
        private DimensionStyle DS(DimensionStyle s) => (s == null ? null : dimstyles.Find(s.Name)) ?? dimstyles.Find(DimensionStyle.DefaultName);
        /// <summary>
        /// No fallback here; a block that is not written gives null.
        /// </summary>
        private Block B(Block b) => b == null ? null : blocks.Find(b.Name);
        private MLineStyle MS(MLineStyle s) => (s == null ? null : mlineStyles.Find(s.Name)) ?? mlineStyles.Find(MLineStyle.DefaultName);

        /// <summary>
        /// "0" stands for no object.
        /// </summary>
        private static string HandleOf(DxfObject o) => o == null || string.IsNullOrEmpty(o.Handle) ? "0" : o.Handle;

        #endregion

        #region common writing helpers

        private void Begin(string section)
        {
            w.Write(0, "SECTION");
            w.Write(2, section);
        }

        private void End()
        {
            w.Write(0, "ENDSEC");
        }

        private void Point(int code, Vector3 v) => w.Write(code, v);
        private void Point(int code, Vector2 v) => w.Write(code, v);

        /// <summary>102 {ACAD_REACTORS group with the handles.</summary>
        private void Reactors(IEnumerable<string> handles)
        {
            List<string> list = new List<string>();
            // Empty and repeated handles are dropped. No group is written when none remain.
            if (handles != null) foreach (string h in handles) if (!string.IsNullOrEmpty(h) && !list.Contains(h)) list.Add(h);
            if (list.Count == 0) return;
            w.Write(102, "{ACAD_REACTORS");
            foreach (string h in list) w.WriteHandle(330, h);
            w.Write(102, "}");
        }

        private void Reactors(params string[] handles) => Reactors((IEnumerable<string>)handles);

        /// <summary>Extended data of an object: 1001 application name and its records.</summary>
        private void WriteXData(DxfObject o)
        {
            if (o == null) return;
            foreach (XData x in o.XData.Values)
            {
                // XData with no records and no name is left out.
                if (x == null || x.XDataRecord.Count == 0 && x.Name == null) continue;
                w.Write(1001, x.Name);
                foreach (XDataRecord r in x.XDataRecord) WriteXDataRecord(r);
            }
        }

        private void WriteXDataRecord(XDataRecord r)
        {
            int code = (int)r.Code;
            object v = r.Value;
            // The application name is already written by the caller. A 1001 record inside the data
            // would start a new application.
            if (code == 1001) return;
            if (v is byte[] bytes) { w.WriteBytes(code, bytes); return; }
            // A point is split over three codes. For example, 1010 becomes 1010, 1020 and 1030.
            if (v is Vector3 v3) { w.Write(code, v3.X); w.Write(code + 10, v3.Y); w.Write(code + 20, v3.Z); return; }
            switch (DxfCodeWriter.KindOf(code))
            {
                case DxfCodeWriter.ValueKind.Double: w.Write(code, Convert.ToDouble(v, CultureInfo.InvariantCulture)); break;
                case DxfCodeWriter.ValueKind.Int16:
                case DxfCodeWriter.ValueKind.Int32: w.WriteInteger(code, Convert.ToInt64(v, CultureInfo.InvariantCulture)); break;
                case DxfCodeWriter.ValueKind.Binary: w.WriteHex(code, Convert.ToString(v, CultureInfo.InvariantCulture)); break;
                default: w.Write(code, Convert.ToString(v, CultureInfo.InvariantCulture) ?? string.Empty); break;
            }
        }

        #endregion

        #region HEADER

        private void Var(string name) => w.Write(9, name);

        private void WriteHeader()
        {
            HeaderVariables h = doc.DrawingVariables;
            Begin("HEADER");
            Var("$ACADVER"); w.Write(1, ver.ToCode());
            // From AC1032 on the maintenance version is a 90 integer; earlier versions use a 70
            // short.
            Var("$ACADMAINTVER"); if (ver >= DxfVersion.AutoCad2018) w.Write(90, 0); else w.Write(70, (short)0);
            Var("$DWGCODEPAGE"); w.Write(3, string.IsNullOrEmpty(h.DwgCodePage) ? "ANSI_1252" : h.DwgCodePage);
            Var("$INSBASE"); Point(10, h.InsBase);
            Vector3 extMin = h.ExtMin, extMax = h.ExtMax;
            // Extents with min above max in X or Y are taken as unset and computed from the
            // visible model entities. If those give no bounds, the stored values are written
            // unchanged.
            if (extMin.X > extMax.X || extMin.Y > extMax.Y)
            {
                BoundingBox box = new BoundingBox();
                foreach (EntityObject e in modelEntities) if (e != null && e.IsVisible) AddBounds(e, box, 0);
                if (!box.IsEmpty) { extMin = new Vector3(box.MinX, box.MinY, box.MinZ); extMax = new Vector3(box.MaxX, box.MaxY, box.MaxZ); }
            }
            Var("$EXTMIN"); Point(10, extMin);
            Var("$EXTMAX"); Point(10, extMax);
            Var("$LIMMIN"); Point(10, h.LimMin);
            Var("$LIMMAX"); Point(10, h.LimMax);
            Var("$ORTHOMODE"); w.Write(70, (short)(h.OrthoMode == eOrthoMode.None ? 0 : 1));
            Var("$FILLMODE"); w.Write(70, (short)(h.FillMode ? 1 : 0));
            Var("$MIRRTEXT"); w.Write(70, (short)(h.MirrText ? 1 : 0));
            Var("$LTSCALE"); w.Write(40, h.LtScale);
            Var("$TEXTSIZE"); w.Write(40, h.TextSize);
            Var("$TRACEWID"); w.Write(40, h.Tracewidth);
            Var("$TEXTSTYLE"); w.Write(7, styles.Contains(h.TextStyle) ? styles.Find(h.TextStyle).Name : TextStyle.DefaultName);
            Var("$CLAYER"); w.Write(8, layers.Contains(h.CLayer) ? layers.Find(h.CLayer).Name : Layer.DefaultName);
            Var("$CELTYPE"); w.Write(6, ltypes.Contains(h.CeLtype) ? ltypes.Find(h.CeLtype).Name : Linetype.ByLayerName);
            Var("$CECOLOR"); w.Write(62, h.CeColor == null ? AciColor.ByLayerColor : h.CeColor.Index);
            Var("$CELTSCALE"); w.Write(40, h.CeLtScale);
            Var("$DIMSTYLE"); w.Write(2, dimstyles.Contains(h.DimStyle) ? dimstyles.Find(h.DimStyle).Name : DimensionStyle.DefaultName);
            // DS falls back to the default style when the current one is not written, so cur is
            // never null here.
            DimensionStyle cur = DS(dimstyles.Find(h.DimStyle));
            Var("$DIMTXSTY"); w.Write(7, TS(cur.TextStyle).Name);
            Var("$LUNITS"); w.Write(70, (short)h.LUnits);
            Var("$LUPREC"); w.Write(70, h.LUprec);
            Var("$AUNITS"); w.Write(70, (short)h.AUnits);
            Var("$AUPREC"); w.Write(70, h.AUprec);
            Var("$ELEVATION"); w.Write(40, h.Elevation);
            Var("$THICKNESS"); w.Write(40, h.Thickness);
            Var("$CHAMFERA"); w.Write(40, h.CHAMFERA);
            Var("$CHAMFERB"); w.Write(40, h.CHAMFERB);
            Var("$CHAMFERC"); w.Write(40, h.CHAMFERC);
            Var("$CHAMFERD"); w.Write(40, h.CHAMFERD);
            Var("$FILLETRAD"); w.Write(40, h.FilletRad);
            Var("$PDMODE"); w.Write(70, (short)h.PdMode);
            Var("$PDSIZE"); w.Write(40, h.PdSize);
            Var("$PLINEWID"); w.Write(40, h.Polylinewidth);
            Var("$TDCREATE"); w.Write(40, Julian(h.TdCreate));
            Var("$TDUPDATE"); w.Write(40, Julian(h.TdUpdate));
            // Negative timers are written as zero.
            Var("$TDINDWG"); w.Write(40, Math.Max(0.0, h.TdinDwg.TotalDays));
            Var("$TDUSRTIMER"); w.Write(40, Math.Max(0.0, h.TdUsrTimer.TotalDays));
            Var("$ANGBASE"); w.Write(50, h.Angbase);
            Var("$ANGDIR"); w.Write(70, (short)h.Angdir);
            // nextHandle is one above the highest handle given out, including the file-only
            // objects.
            Var("$HANDSEED"); w.WriteHandle(5, nextHandle.ToString("X"));
            Var("$UCSORG"); Point(10, h.UCSorg);
            Var("$UCSXDIR"); Point(10, h.UCSxDir);
            Var("$UCSYDIR"); Point(10, h.UCSyDir);
            Var("$PEXTMIN"); Point(10, h.PExtMin);
            Var("$PEXTMAX"); Point(10, h.PExtMax);
            Var("$PLIMMIN"); Point(10, h.PLimMin);
            Var("$PLIMMAX"); Point(10, h.PLimMax);
            Var("$INSUNITS"); w.Write(70, (short)h.InsUnits);
            Var("$MEASUREMENT"); w.Write(70, (short)(h.Measurement ? 1 : 0));
            Var("$CELWEIGHT"); w.Write(370, (short)h.CeLweight);
            Var("$LWDISPLAY"); w.Write(290, h.LwDisplay);
            Var("$PSTYLEMODE"); w.Write(290, true);
            Var("$CEPSNTYPE"); w.Write(380, (short)h.CEPSNTYPE);
            if (h.CEPSNTYPE == 3 && !string.IsNullOrEmpty(h.CEPSNID)) { Var("$CEPSNID"); w.WriteHandle(390, h.CEPSNID); }
            if (!string.IsNullOrEmpty(h.FINGERPRINTGUID)) { Var("$FINGERPRINTGUID"); w.Write(2, h.FINGERPRINTGUID); }
            if (!string.IsNullOrEmpty(h.VERSIONGUID)) { Var("$VERSIONGUID"); w.Write(2, h.VERSIONGUID); }
            if (R2004)
            {
                Var("$LASTSAVEDBY"); w.Write(1, h.LastSavedBy ?? string.Empty);
                foreach (KeyValuePair<string, string> kv in h.CustomProperties)
                {
                    Var("$CUSTOMPROPERTYTAG"); w.Write(1, kv.Key ?? string.Empty);
                    Var("$CUSTOMPROPERTY"); w.Write(1, kv.Value ?? string.Empty);
                }
            }
            End();
        }

        private static double Julian(DateTime d)
        {
            // An unset date is replaced by the current time.
            if (d == DateTime.MinValue || d.Year < 1) d = DateTime.Now;
            return HeaderVariables.DateTimeToJulian(d);
        }

        #endregion

        #region CLASSES

        /// <summary>Class entries of the record names this writer uses (record, C++ class, application, proxy flags, is entity).</summary>
        private static readonly object[][] knownClasses =
        {
            new object[] { "ACDBDICTIONARYWDFLT", "AcDbDictionaryWithDefault", "ObjectDBX Classes", 0, false },
            new object[] { "ACDBPLACEHOLDER", "AcDbPlaceHolder", "ObjectDBX Classes", 0, false },
            new object[] { "LAYOUT", "AcDbLayout", "ObjectDBX Classes", 0, false },
            new object[] { "RASTERVARIABLES", "AcDbRasterVariables", "ISM", 0, false },
            new object[] { "IMAGEDEF", "AcDbRasterImageDef", "ISM", 0, false },
            new object[] { "IMAGEDEF_REACTOR", "AcDbRasterImageDefReactor", "ISM", 1, false },
            new object[] { "IMAGE", "AcDbRasterImage", "ISM", 127, true },
            new object[] { "WIPEOUT", "AcDbWipeout", "WipeOut|AutoCAD Express Tool|expresstools@autodesk.com", 127, true },
            new object[] { "WIPEOUTVARIABLES", "AcDbWipeoutVariables", "WipeOut|AutoCAD Express Tool|expresstools@autodesk.com", 0, false },
            new object[] { "PDFDEFINITION", "AcDbPdfDefinition", "ObjectDBX Classes", 1153, false },
            new object[] { "DWFDEFINITION", "AcDbDwfDefinition", "ObjectDBX Classes", 1153, false },
            new object[] { "DGNDEFINITION", "AcDbDgnDefinition", "ObjectDBX Classes", 1153, false },
            new object[] { "PDFUNDERLAY", "AcDbPdfReference", "ObjectDBX Classes", 4095, true },
            new object[] { "DWFUNDERLAY", "AcDbDwfReference", "ObjectDBX Classes", 4095, true },
            new object[] { "DGNUNDERLAY", "AcDbDgnReference", "ObjectDBX Classes", 4095, true },
            new object[] { "MESH", "AcDbSubDMesh", "ObjectDBX Classes", 4095, true },
            new object[] { "HELIX", "AcDbHelix", "ObjectDBX Classes", 4095, true },
            new object[] { "ACAD_TABLE", "AcDbTable", "ObjectDBX Classes", 1025, true },
            new object[] { "ARC_DIMENSION", "AcDbArcDimension", "ObjectDBX Classes", 1025, true },
            new object[] { "SURFACE", "AcDbSurface", "ObjectDBX Classes", 4095, true },
        };

        private void WriteClasses()
        {
            Begin("CLASSES");
            HashSet<string> written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (object[] c in knownClasses)
            {
                string name = (string)c[0];
                // Only classes whose records occur in the file are written, each with its instance
                // count.
                if (!usedClasses.Contains(name)) continue;
                WriteClass(name, (string)c[1], (string)c[2], (int)c[3], (bool)c[4], CountOf(name));
                written.Add(name);
            }
            // classes read from the file that describe other objects are kept
            if (doc.Classes != null)
                foreach (Class c in doc.Classes.Items)
                    if (c != null && !string.IsNullOrEmpty(c.RecordName) && written.Add(c.RecordName))
                        WriteClass(c.RecordName, c.CppClassName, c.ApplicationName, c.ProxyFlags, c.IsAnEntity, 0, c.WasAProxy);
            End();
        }

        private readonly Dictionary<string, int> classCounts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        private int CountOf(string name)
        {
            int n;
            return classCounts.TryGetValue(name, out n) ? n : 0;
        }

        /// <summary>Counts an instance of a record that needs a class entry.</summary>
        private void UseClass(string name)
        {
            usedClasses.Add(name);
            int n;
            classCounts.TryGetValue(name, out n);
            classCounts[name] = n + 1;
        }

        private void WriteClass(string name, string cpp, string app, int flags, bool entity, int count, bool wasProxy = false)
        {
            w.Write(0, "CLASS");
            w.Write(1, name);
            w.Write(2, cpp ?? string.Empty);
            w.Write(3, app ?? string.Empty);
            w.Write(90, flags);
            // The instance count exists only from AC1018 on.
            if (R2004) w.Write(91, count);
            w.Write(280, (short)(wasProxy ? 1 : 0));
            w.Write(281, (short)(entity ? 1 : 0));
        }

        #endregion

        #region TABLES

        private void WriteTables()
        {
            Begin("TABLES");
            TableHead("VPORT", doc.VPorts, vports.Items.Count);
            foreach (VPort v in vports.Items) WriteVPort(v, doc.VPorts);
            w.Write(0, "ENDTAB");
            TableHead("LTYPE", doc.Linetypes, ltypes.Items.Count);
            foreach (Linetype l in ltypes.Items) WriteLinetype(l, doc.Linetypes);
            w.Write(0, "ENDTAB");
            TableHead("LAYER", doc.Layers, layers.Items.Count);
            foreach (Layer l in layers.Items) WriteLayer(l, doc.Layers);
            w.Write(0, "ENDTAB");
            TableHead("STYLE", doc.TextStyles, styles.Items.Count);
            foreach (TextStyle s in styles.Items) WriteTextStyle(s, doc.TextStyles);
            w.Write(0, "ENDTAB");
            TableHead("VIEW", doc.Views, views.Items.Count);
            foreach (View v in views.Items) WriteView(v, doc.Views);
            w.Write(0, "ENDTAB");
            TableHead("UCS", doc.UCSs, ucss.Items.Count);
            foreach (UCS u in ucss.Items) WriteUcs(u, doc.UCSs);
            w.Write(0, "ENDTAB");
            TableHead("APPID", doc.ApplicationRegistries, appids.Items.Count);
            foreach (ApplicationRegistry a in appids.Items)
            {
                Record("APPID", a, doc.ApplicationRegistries, "AcDbRegAppTableRecord");
                w.Write(2, a.Name);
                w.Write(70, (short)0);
                WriteXData(a);
            }
            w.Write(0, "ENDTAB");
            TableHead("DIMSTYLE", doc.DimensionStyles, dimstyles.Items.Count);
            // The DIMSTYLE table lists the handle of every style before the records.
            w.Write(100, "AcDbDimStyleTable");
            w.Write(71, (short)dimstyles.Items.Count);
            foreach (DimensionStyle d in dimstyles.Items) w.WriteHandle(340, d.Handle);
            foreach (DimensionStyle d in dimstyles.Items) WriteDimStyle(d, doc.DimensionStyles);
            w.Write(0, "ENDTAB");
            TableHead("BLOCK_RECORD", doc.Blocks, blocks.Items.Count);
            foreach (Block b in blocks.Items) WriteBlockRecord(b);
            w.Write(0, "ENDTAB");
            End();
        }

        private void TableHead(string name, DxfObject table, int count)
        {
            w.Write(0, "TABLE");
            w.Write(2, name);
            w.WriteHandle(5, table.Handle);
            w.WriteHandle(330, "0");
            w.Write(100, "AcDbSymbolTable");
            w.Write(70, (short)count);
        }

        /// <summary>0 TYPE, handle (105 for DIMSTYLE), owner table and the two subclass markers.</summary>
        private void Record(string type, TableObject o, DxfObject table, string subclass)
        {
            w.Write(0, type);
            // DIMSTYLE records carry their handle under code 105, the others under 5.
            w.WriteHandle(type == "DIMSTYLE" ? 105 : 5, o.Handle);
            w.WriteHandle(330, table.Handle);
            w.Write(100, "AcDbSymbolTableRecord");
            w.Write(100, subclass);
        }

        private void WriteVPort(VPort v, DxfObject table)
        {
            Record("VPORT", v, table, "AcDbViewportTableRecord");
            w.Write(2, v.Name);
            w.Write(70, (short)0);
            Point(10, v.LowerLeftCorner);
            Point(11, v.UpperRightCorner);
            Point(12, v.ViewCenter);
            Point(13, v.SnapBasePoint);
            Point(14, v.SnapSpacing);
            Point(15, v.GridSpacing);
            Point(16, v.ViewDirection);
            Point(17, v.ViewTarget);
            w.Write(40, v.ViewHeight);
            w.Write(41, v.ViewAspectRatio);
            w.Write(42, v.LensLength);
            w.Write(43, 0.0);
            w.Write(44, 0.0);
            w.Write(50, v.SnapRotation);
            w.Write(51, v.ViewTwist);
            w.Write(71, (short)0);
            w.Write(72, v.CircleZoomPercent);
            w.Write(73, (short)1);
            w.Write(74, (short)3);
            w.Write(75, (short)(v.SnapMode ? 1 : 0));
            w.Write(76, (short)(v.ShowGrid ? 1 : 0));
            w.Write(77, (short)0);
            w.Write(78, (short)0);
            w.Write(281, (short)0);
            w.Write(65, (short)1);
            Point(110, Vector3.Zero);
            Point(111, Vector3.UnitX);
            Point(112, Vector3.UnitY);
            w.Write(79, (short)0);
            w.Write(146, 0.0);
            WriteXData(v);
        }

        private void WriteLinetype(Linetype l, DxfObject table)
        {
            Record("LTYPE", l, table, "AcDbLinetypeTableRecord");
            w.Write(2, l.Name);
            w.Write(70, (short)0);
            w.Write(3, l.Description ?? string.Empty);
            w.Write(72, (short)65);
            List<double> segs = l.Segments ?? new List<double>();
            w.Write(73, (short)segs.Count);
            w.Write(40, l.Length);
            foreach (double s in segs)
            {
                w.Write(49, s);
                w.Write(74, (short)0);
            }
            WriteXData(l);
        }

        private void WriteLayer(Layer l, DxfObject table)
        {
            Record("LAYER", l, table, "AcDbLayerTableRecord");
            w.Write(2, l.Name);
            w.Write(70, l.Flags);
            short color = l.Color.Index;
            // An index outside 1 to 255 is written as 7. A hidden layer stores the index negated.
            if (color <= 0 || color >= 256) color = 7;
            w.Write(62, (short)(l.IsVisible ? color : -color));
            if (l.Color.UseTrueColor && R2004) w.Write(420, AciColor.ToTrueColor(l.Color));
            w.Write(6, LT(l.Linetype).Name);
            w.Write(290, l.Plot);
            // A layer cannot take ByLayer or ByBlock lineweight, so those become Default.
            Lineweight lw = l.Lineweight == Lineweight.ByLayer || l.Lineweight == Lineweight.ByBlock ? Lineweight.Default : l.Lineweight;
            w.Write(370, (short)lw);
            w.WriteHandle(390, hPlaceholder);
            // the transparency travels as extended data
            bool transparency = !l.Transparency.IsByLayer && l.Transparency.Value != 0;
            foreach (XData x in l.XData.Values)
            {
                // Stored AcCmTransparency data is replaced by the layer's current value, so it is
                // never written twice.
                if (transparency && string.Equals(x.Name, "AcCmTransparency", StringComparison.OrdinalIgnoreCase)) continue;
                w.Write(1001, x.Name);
                foreach (XDataRecord r in x.XDataRecord) WriteXDataRecord(r);
            }
            if (transparency)
            {
                w.Write(1001, "AcCmTransparency");
                w.Write(1071, Transparency.ToAlphaValue(l.Transparency));
            }
        }

        private void WriteTextStyle(TextStyle s, DxfObject table)
        {
            Record("STYLE", s, table, "AcDbTextStyleTableRecord");
            w.Write(2, s.Name);
            w.Write(70, (short)(s.IsVertical ? 4 : 0));
            w.Write(40, s.Height);
            w.Write(41, s.WidthFactor);
            w.Write(50, s.ObliqueAngle);
            w.Write(71, s.GenerationFlags);
            w.Write(42, s.LastHeightUsed);
            w.Write(3, s.FontFile ?? string.Empty);
            w.Write(4, s.BigFont ?? string.Empty);
            bool family = !string.IsNullOrEmpty(s.FontFamilyName);
            foreach (XData x in s.XData.Values)
            {
                // The default application's data is rewritten below from FontFamilyName, not
                // copied.
                if (family && string.Equals(x.Name, ApplicationRegistry.DefaultName, StringComparison.OrdinalIgnoreCase)) continue;
                w.Write(1001, x.Name);
                foreach (XDataRecord r in x.XDataRecord) WriteXDataRecord(r);
            }
            if (family)
            {
                // family name and the bold/italic flags of a TrueType font
                w.Write(1001, ApplicationRegistry.DefaultName);
                w.Write(1000, s.FontFamilyName);
                // Italic adds 0x1000000 and bold adds 0x2000000 to 34, so bold italic gives
                // 0x3000022.
                int flags = ((s.FontStyle & FontStyle.Italic) != 0 ? 0x1000000 : 0) | ((s.FontStyle & FontStyle.Bold) != 0 ? 0x2000000 : 0) | 34;
                w.Write(1071, flags);
            }
        }

        private void WriteView(View v, DxfObject table)
        {
            Record("VIEW", v, table, "AcDbViewTableRecord");
            w.Write(2, v.Name);
            w.Write(70, (short)0);
            w.Write(40, v.Height);
            Point(10, new Vector2(v.Center.X, v.Center.Y));
            w.Write(41, v.Width);
            Point(11, v.ViewDirection);
            Point(12, v.Target);
            w.Write(42, v.LensLength);
            w.Write(43, v.FrontClippingPlane);
            w.Write(44, v.BackClippingPlane);
            w.Write(50, v.Rotation);
            w.Write(71, v.ViewMode);
            w.Write(281, v.RenderMode);
            w.Write(72, (short)0);
            WriteXData(v);
        }

        private void WriteUcs(UCS u, DxfObject table)
        {
            Record("UCS", u, table, "AcDbUCSTableRecord");
            w.Write(2, u.Name);
            w.Write(70, (short)0);
            Point(10, u.Origin);
            Point(11, u.XAxis);
            Point(12, u.YAxis);
            w.Write(79, (short)0);
            w.Write(146, u.Elevation);
            WriteXData(u);
        }

        private void WriteDimStyle(DimensionStyle d, DxfObject table)
        {
            Record("DIMSTYLE", d, table, "AcDbDimStyleTableRecord");
            w.Write(2, d.Name);
            w.Write(70, (short)0);
            if (!string.IsNullOrEmpty(d.DimPost)) w.Write(3, d.DimPost);
            if (!string.IsNullOrEmpty(d.AngularSuffix)) w.Write(4, "<>" + d.AngularSuffix);
            w.Write(40, d.DimScaleOverall);
            w.Write(41, d.ArrowSize);
            w.Write(42, d.ExtLineOffset);
            w.Write(43, d.DimBaselineSpacing);
            w.Write(44, d.ExtLineExtend);
            w.Write(45, d.DimRoundoff);
            w.Write(46, d.DimLineExtend);
            if (R2007) w.Write(49, d.ExtLineFixedLength);
            w.Write(140, d.TextHeight);
            w.Write(141, d.CenterMarkSize);
            w.Write(142, d.TickSize);
            w.Write(144, d.DimScaleLinear);
            w.Write(146, d.TextFractionHeightScale);
            w.Write(147, d.TextOffset);
            w.Write(73, (short)(d.TextInsideAlign ? 1 : 0));
            w.Write(74, (short)(d.TextOutsideAlign ? 1 : 0));
            w.Write(75, (short)(d.ExtLine1Off ? 1 : 0));
            w.Write(76, (short)(d.ExtLine2Off ? 1 : 0));
            w.Write(77, (short)d.TextVerticalPlacement);
            w.Write(78, d.DimZin);
            w.Write(79, d.DimAzin);
            w.Write(172, (short)(d.FitDimLineForce ? 1 : 0));
            w.Write(173, (short)(d.SeparateArrows ? 1 : 0));
            w.Write(174, (short)(d.FitTextInside ? 1 : 0));
            // Written inverted: 0 when the dimension line is forced inside.
            w.Write(175, (short)(d.FitDimLineInside ? 0 : 1));
            w.Write(176, ColorIndex(d.DimLineColor));
            w.Write(177, ColorIndex(d.ExtLineColor));
            w.Write(178, ColorIndex(d.TextColor));
            w.Write(179, d.AngularPrecision);
            w.Write(271, d.LengthPrecision);
            w.Write(275, (short)d.DimAngularUnits);
            w.Write(276, d.FractionType);
            w.Write(277, (short)d.DimLengthUnits);
            w.Write(278, (short)d.DecimalSeparator);
            w.Write(279, d.TextMovement);
            w.Write(280, (short)d.TextHorizontalPlacement);
            w.Write(281, (short)(d.DimLine1Off ? 1 : 0));
            w.Write(282, (short)(d.DimLine2Off ? 1 : 0));
            w.Write(289, d.FitOptions);
            if (R2007) w.Write(290, d.ExtLineFixed);
            w.WriteHandle(340, HandleOf(TS(d.TextStyle)));
            // Arrow handles point at the block's record, not the block. An arrow block that is not
            // written gives "0".
            if (d.LeaderArrow != null) w.WriteHandle(341, HandleOf(B(d.LeaderArrow)?.Record));
            // Separate arrows use 343 and 344. Otherwise only 342 is written, from DimArrow1.
            if (d.SeparateArrows)
            {
                if (d.DimArrow1 != null) w.WriteHandle(343, HandleOf(B(d.DimArrow1)?.Record));
                if (d.DimArrow2 != null) w.WriteHandle(344, HandleOf(B(d.DimArrow2)?.Record));
            }
            else if (d.DimArrow1 != null) w.WriteHandle(342, HandleOf(B(d.DimArrow1)?.Record));
            if (R2007)
            {
                // Linetype handles are written only from AC1021 on.
                w.WriteHandle(345, HandleOf(LT(d.DimLineLinetype)));
                w.WriteHandle(346, HandleOf(LT(d.ExtLine1Linetype)));
                w.WriteHandle(347, HandleOf(LT(d.ExtLine2Linetype)));
            }
            w.Write(371, (short)d.DimLineLineweight);
            w.Write(372, (short)d.ExtLineLineweight);
            WriteXData(d);
        }

        private static short ColorIndex(AciColor c) => c == null ? (short)0 : c.Index;

        private void WriteBlockRecord(Block b)
        {
            BlockRecord r = b.Record;
            w.Write(0, "BLOCK_RECORD");
            w.WriteHandle(5, r.Handle);
            w.WriteHandle(330, doc.Blocks.Handle);
            w.Write(100, "AcDbSymbolTableRecord");
            w.Write(100, "AcDbBlockTableRecord");
            w.Write(2, b.Name);
            Layout layout = LayoutOf(b);
            w.WriteHandle(340, layout == null ? "0" : layout.Handle);
            if (R2007)
            {
                w.Write(70, (short)r.Units);
                w.Write(280, (short)(r.AllowExploding ? 1 : 0));
                w.Write(281, (short)(r.ScaleUniformly ? 1 : 0));
            }
            WriteXData(r);
        }

        private Layout LayoutOf(Block b)
        {
            foreach (KeyValuePair<Layout, Block> kv in layoutBlocks)
                if (ReferenceEquals(kv.Value, b)) return kv.Key;
            return null;
        }

        #endregion

        #region BLOCKS and ENTITIES

        private void WriteBlocks()
        {
            Begin("BLOCKS");
            foreach (Block b in blocks.Items)
            {
                // Layout blocks other than model space are marked as paper space with 67.
                bool paper = b.IsLayoutBlock && !ReferenceEquals(b, modelBlock);
                string owner = b.Record.Handle;
                w.Write(0, "BLOCK");
                w.WriteHandle(5, b.Handle);
                w.WriteHandle(330, owner);
                w.Write(100, "AcDbEntity");
                if (paper) w.Write(67, (short)1);
                w.Write(8, L(b.Layer).Name);
                w.Write(100, "AcDbBlockBegin");
                w.Write(2, b.Name);
                BlockTypeFlags flags = b.Flags;
                // A name starting with "*" marks an anonymous block, unless it is a layout block.
                if (b.Name.StartsWith("*") && !b.IsLayoutBlock) flags |= BlockTypeFlags.AnonymousBlock;
                bool hasAttributes = false;
                foreach (AttributeDefinition a in BlockAttDefs(b)) { hasAttributes = true; break; }
                if (!hasAttributes) foreach (EntityObject e in b.Entities) if (e is AttributeDefinition) { hasAttributes = true; break; }
                // The flag is set when the block has any attribute definition, listed or in its
                // entities.
                if (hasAttributes) flags |= BlockTypeFlags.NonConstantAttributeDefinitions;
                w.Write(70, (short)flags);
                Point(10, b.Origin);
                w.Write(3, b.Name);
                w.Write(1, b.XrefFile ?? string.Empty);
                if (!string.IsNullOrEmpty(b.Description)) w.Write(4, b.Description);
                WriteXData(b);
                // model space and the active paper space keep their entities in the ENTITIES section
                if (!ReferenceEquals(b, modelBlock) && !ReferenceEquals(b, paperBlock))
                {
                    foreach (EntityObject e in b.Entities) WriteEntity(e, owner, paper);
                    foreach (AttributeDefinition a in BlockAttDefs(b)) WriteEntity(a, owner, paper);
                }
                w.Write(0, "ENDBLK");
                w.WriteHandle(5, b.End.Handle);
                w.WriteHandle(330, owner);
                w.Write(100, "AcDbEntity");
                if (paper) w.Write(67, (short)1);
                w.Write(8, L(b.Layer).Name);
                w.Write(100, "AcDbBlockEnd");
            }
            End();
        }

        private void WriteEntitiesSection()
        {
            Begin("ENTITIES");
            foreach (EntityObject e in modelEntities) WriteEntity(e, modelBlock.Record.Handle, false);
            // Paper space entities follow the model ones and are owned by the paper block's
            // record.
            foreach (EntityObject e in paperBlock.Entities) WriteEntity(e, paperBlock.Record.Handle, true);
            foreach (AttributeDefinition a in BlockAttDefs(paperBlock)) WriteEntity(a, paperBlock.Record.Handle, true);
            End();
        }

        private void AddBounds(EntityObject e, BoundingBox box, int depth)
        {
            List<Prim> prims = new List<Prim>();
            // Only entities at the top level are filtered by visibility.
            new DrawingPrimitives(prims) { OnlyVisible = depth == 0 }.Add(e, Xform.Identity, System.Drawing.Color.Black, null, depth);
            foreach (Prim p in prims) box.Add(p);
        }

        #endregion

        #region THUMBNAILIMAGE

        private void WriteThumbnail()
        {
            ThumbnailImage t = doc.ThumbnailImage;
            if (t == null) return;
            List<byte[]> chunks = new List<byte[]>();
            int total = 0;
            if (t.PreviewImageData != null && t.PreviewImageData.Count > 0)
            {
                foreach (string line in t.PreviewImageData)
                {
                    byte[] b = DxfCodeWriter.HexToBytes(line ?? string.Empty);
                    chunks.Add(b);
                    total += b.Length;
                }
            }
            else if (t.Image != null)
            {
                byte[] dib = ToDib(t.Image);
                if (dib == null) return;
                chunks.Add(dib);
                total = dib.Length;
            }
            // When there is no preview data, or it has no bytes, or the image could not be
            // converted, no section is written.
            if (total == 0) return;
            Begin("THUMBNAILIMAGE");
            // 90 holds the byte count of all chunks together.
            w.Write(90, total);
            foreach (byte[] b in chunks) w.WriteBytes(310, b);
            End();
        }

        /// <summary>The image as a BMP without its 14 byte file header (the form DXF previews use).</summary>
        private static byte[] ToDib(System.Drawing.Image image)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                    byte[] bmp = ms.ToArray();
                    // A result no longer than the 14 byte file header is treated as a failure, and
                    // so is any exception while saving.
                    if (bmp.Length <= 14) return null;
                    byte[] dib = new byte[bmp.Length - 14];
                    Buffer.BlockCopy(bmp, 14, dib, 0, dib.Length);
                    return dib;
                }
            }
            catch
            {
                return null;
            }
        }

        #endregion
    }
}
