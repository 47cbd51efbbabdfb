using System;
using System.Collections.Generic;
using LorveLia.Blocks;
using LorveLia.Collections;
using LorveLia.Entities;
using LorveLia.Header;
using LorveLia.Objects;
using LorveLia.Tables;

namespace LorveLia
{
    /// <summary>A DXF drawing: header, tables, blocks, objects and the model-space entities.</summary>
    public sealed partial class DxfDocument : DxfObject
    {
        /// <summary>Next free handle number.</summary>
        internal long NumHandles = 1;

        /// <summary>Same counter as NumHandles.</summary>
        internal long NextHandle { get { return NumHandles; } set { NumHandles = value; } }

        private HeaderVariables drawingVariables;
        private readonly List<EntityObject> entities = new List<EntityObject>();
        private readonly List<EntityObject> selectedEntities = new List<EntityObject>();

        public DxfDocument() : this(DxfVersion.AutoCad2000)
        {
        }

        public DxfDocument(DxfVersion version) : this(version, true)
        {
        }

        /// <summary>The reader builds an empty document (no default entries) and fills it from the file.</summary>
        internal DxfDocument(DxfVersion version, bool createDefaults) : base("DOCUMENT")
        {
            // The document itself has handle "0". The counter starts at 1, so no assigned object
            // gets that handle.
            Handle = "0";
            drawingVariables = new HeaderVariables();
            drawingVariables.AcadVer = version;
            Comments = new List<string>();
            Classes = new DxfClasses();
            AcdsRecords = new List<AcdsRecord>();
            ActiveLayout = "Model";
            DateCreated = DateTime.Now;
            DateLastEdited = DateCreated;
            // Date has no time of day, so the edit timer's hours, minutes and seconds start at
            // zero. Its day count is kept.
            TotalEditTime = DateCreated.Date;
            UserTimer = DateCreated.Date;
            // The collections must exist before AddDefaultObjects looks entries up in them.
            CreateCollections();
            // The reader passes false and adds what it needs after reading.
            if (createDefaults)
            {
                AddDefaultObjects();
                // NewDrawing makes ISO-25 the current dimension style, and the NC1 import clones it.
                DimensionStyles.Add(DimensionStyle.Iso25);
            }
        }

        internal void CreateCollections()
        {
            Layers = new Layers(this, null);
            Linetypes = new Linetypes(this, null);
            TextStyles = new TextStyles(this, null);
            DimensionStyles = new DimensionStyles(this, null);
            UCSs = new UCSs(this, null);
            Views = new Views(this, null);
            VPorts = new VPorts(this, null);
            Blocks = new BlockRecords(this, null);
            ApplicationRegistries = new ApplicationRegistries(this, null);
            Layouts = new Layouts(this, null);
            Groups = new Groups(this, null);
            ImageDefinitions = new ImageDefinitions(this, null);
            UnderlayPdfDefinitions = new UnderlayPdfDefinitions(this, null);
            MlineStyles = new MLineStyles(this, null);
            foreach (DxfObject o in new DxfObject[] { Layers, Linetypes, TextStyles, DimensionStyles, UCSs, Views, VPorts, Blocks,
                ApplicationRegistries, Layouts, Groups, ImageDefinitions, UnderlayPdfDefinitions, MlineStyles })
            {
                // A collection gets a handle only if it has none yet.
                if (o.Handle == null) AssignHandle(o);
                o.Owner = this;
            }
            RasterVariables = new RasterVariables();
            // RasterVariables is always new here, so it always gets a handle.
            AssignHandle(RasterVariables);
            RasterVariables.Owner = this;
        }

        /// <summary>The entries every drawing has: layer 0, linetypes ByLayer/ByBlock/Continuous, style and dim style Standard, ...</summary>
        internal void AddDefaultObjects()
        {
            // The linetypes come first because layer 0 below is given Continuous.
            if (Linetypes[Linetype.ByLayerName] == null) Linetypes.Add(Linetype.ByLayer);
            if (Linetypes[Linetype.ByBlockName] == null) Linetypes.Add(Linetype.ByBlock);
            if (Linetypes[Linetype.ContinuousName] == null) Linetypes.Add(Linetype.Continuous);
            if (Layers[Layer.DefaultName] == null)
            {
                Layer zero = Layer.Default;
                zero.Linetype = Linetypes[Linetype.ContinuousName];
                Layers.Add(zero);
            }
            if (TextStyles[TextStyle.DefaultName] == null) TextStyles.Add(TextStyle.Default);
            // Every step checks before adding. Running this on a document that already has entries
            // adds only what is missing.
            if (DimensionStyles["Standard"] == null)
            {
                DimensionStyle ds = new DimensionStyle("Standard");
                ds.IsReserved = true;
                DimensionStyles.Add(ds);
            }
            if (ApplicationRegistries["ACAD"] == null)
            {
                ApplicationRegistry acad = new ApplicationRegistry("ACAD");
                acad.IsReserved = true;
                ApplicationRegistries.Add(acad);
            }
            if (VPorts["*Active"] == null)
            {
                VPort active = new VPort("*Active");
                active.IsReserved = true;
                VPorts.Add(active);
            }
            // The model and paper blocks are marked reserved whether they were found or just
            // added.
            Block model = Blocks["*Model_Space"];
            if (model == null) model = Blocks.Add(new Block("*Model_Space"));
            model.IsReserved = true;
            Block paper = Blocks["*Paper_Space"];
            if (paper == null) paper = Blocks.Add(new Block("*Paper_Space"));
            paper.IsReserved = true;
            if (Layouts["Model"] == null)
            {
                Layout layout = new Layout("Model");
                layout.AssociatedBlock = model;
                layout.IsReserved = true;
                Layouts.Add(layout);
            }
            // Layout1 is added only when there are fewer than two layouts and none uses the paper
            // block. For example, a document with only "Model" gets Layout1.
            if (Layouts.Count < 2)
            {
                bool hasPaper = false;
                foreach (Layout l in Layouts) if (l.AssociatedBlock == paper) hasPaper = true;
                if (!hasPaper)
                {
                    Layout layout1 = new Layout("Layout1");
                    layout1.AssociatedBlock = paper;
                    Layouts.Add(layout1);
                }
            }
            if (MlineStyles["Standard"] == null)
            {
                MLineStyle ms = new MLineStyle("Standard");
                ms.IsReserved = true;
                MlineStyles.Add(ms);
            }
            // Each block record is linked back to its layout, for found layouts as well as created
            // ones.
            foreach (Layout l in Layouts)
                if (l.AssociatedBlock != null && l.AssociatedBlock.Record != null) l.AssociatedBlock.Record.Layout = l;
            EnsureReferenceLists();
        }

        /// <summary>Assigns the next handle to obj (and to its children through AsignHandle); returns the handle.</summary>
        internal string AssignHandle(DxfObject obj)
        {
            // Null returns null and leaves the counter unchanged.
            if (obj == null) return null;
            // AsignHandle returns the next free number once obj and its children hold theirs.
            NumHandles = obj.AsignHandle(NumHandles);
            return obj.Handle;
        }

        /// <summary>Keeps the counter above a handle that came from elsewhere (a read file).</summary>
        internal void ReserveHandle(string handle)
        {
            long value;
            // Handles are hexadecimal, so "1F" is 31 and the counter becomes 32. Empty, unparsable
            // or lower handles leave the counter as it is, so it never goes down.
            if (!string.IsNullOrEmpty(handle) && long.TryParse(handle, System.Globalization.NumberStyles.HexNumber, null, out value) && value >= NumHandles)
                NumHandles = value + 1;
        }

        #region tables and objects

        public HeaderVariables DrawingVariables
        {
            get { return drawingVariables; }
            // Null is replaced, so the getters below never meet a null header.
            internal set { drawingVariables = value ?? new HeaderVariables(); }
        }

        public Layers Layers { get; set; }
        public Linetypes Linetypes { get; set; }
        public TextStyles TextStyles { get; set; }
        public DimensionStyles DimensionStyles { get; set; }
        public UCSs UCSs { get; set; }
        public Views Views { get; set; }
        public VPorts VPorts { get; set; }
        public BlockRecords Blocks { get; set; }
        public ApplicationRegistries ApplicationRegistries { get; set; }
        public Layouts Layouts { get; set; }
        public Groups Groups { get; set; }
        public ImageDefinitions ImageDefinitions { get; set; }
        public UnderlayPdfDefinitions UnderlayPdfDefinitions { get; set; }
        public MLineStyles MlineStyles { get; set; }
        public RasterVariables RasterVariables { get; set; }

        /// <summary>The active viewport "*Active".</summary>
        public VPort Viewport
        {
            get
            {
                // Without a VPorts table there is no viewport to return, and nothing is created.
                if (VPorts == null) return null;
                VPort v = VPorts["*Active"];
                if (v == null)
                {
                    v = new VPort("*Active");
                    v.IsReserved = true;
                    // Reading this property can add "*Active" to the table. The instance returned
                    // by Add is the one used.
                    v = VPorts.Add(v);
                }
                return v;
            }
        }

        /// <summary>Model space entities (live list).</summary>
        public List<EntityObject> Entities { get { return entities; } }

        public List<EntityObject> SelectedEntities { get { return selectedEntities; } }

        public List<string> Comments { get; set; }
        public DxfClasses Classes { get; internal set; }
        public List<AcdsRecord> AcdsRecords { get; internal set; }
        public ThumbnailImage ThumbnailImage { get; set; }

        /// <summary>SORTENTSTABLE objects are not kept; always null unless set.</summary>
        public object SortentsTables { get; set; }

        public bool IsBinary { get; set; }
        public string Name { get; set; }
        public string ActiveLayout { get; set; }
        public bool Modified { get; set; }

        #endregion

        #region drawing state (header variables)

        public string CurrentLayer
        {
            // Empty or null is reported, and stored, as the default layer name.
            get { return string.IsNullOrEmpty(drawingVariables.CLayer) ? Layer.DefaultName : drawingVariables.CLayer; }
            set { drawingVariables.CLayer = string.IsNullOrEmpty(value) ? Layer.DefaultName : value; }
        }

        public AciColor CurrentColor
        {
            // A null colour reads, and is stored, as ByLayer.
            get { return drawingVariables.CeColor ?? AciColor.ByLayer; }
            set { drawingVariables.CeColor = value ?? AciColor.ByLayer; }
        }

        public string CurrentLineTypeName
        {
            get { return string.IsNullOrEmpty(drawingVariables.CeLtype) ? Linetype.ByLayerName : drawingVariables.CeLtype; }
            set { drawingVariables.CeLtype = string.IsNullOrEmpty(value) ? Linetype.ByLayerName : value; }
        }

        public double CurrentLineTypeScale
        {
            get { return drawingVariables.CeLtScale; }
            set { drawingVariables.CeLtScale = value; }
        }

        public string CurrentTextStyle
        {
            get { return string.IsNullOrEmpty(drawingVariables.TextStyle) ? TextStyle.DefaultName : drawingVariables.TextStyle; }
            set { drawingVariables.TextStyle = string.IsNullOrEmpty(value) ? TextStyle.DefaultName : value; }
        }

        public double CurrentTextSize
        {
            get { return drawingVariables.TextSize; }
            set { drawingVariables.TextSize = value; }
        }

        public double CurrentElevation
        {
            get { return drawingVariables.Elevation; }
            set { drawingVariables.Elevation = value; }
        }

        public double CurrentThickness
        {
            get { return drawingVariables.Thickness; }
            set { drawingVariables.Thickness = value; }
        }

        #endregion

        #region dates (TDCREATE, TDUPDATE, TDINDWG, TDUSRTIMER)

        public DateTime DateCreated
        {
            get { return drawingVariables.TdCreate; }
            set { drawingVariables.TdCreate = value; }
        }

        public DateTime DateLastEdited
        {
            get { return drawingVariables.TdUpdate; }
            set { drawingVariables.TdUpdate = value; }
        }

        /// <summary>Time of day part of TDINDWG (the date part is not used).</summary>
        public DateTime TotalEditTime
        {
            // The date part is today's date. Only hours, minutes and seconds are carried: days
            // come from TotalEditTimeDays and milliseconds are dropped.
            get { return DateTime.Today.Add(new TimeSpan(drawingVariables.TdinDwg.Hours, drawingVariables.TdinDwg.Minutes, drawingVariables.TdinDwg.Seconds)); }
            // The stored day count is kept and only the time of day is replaced.
            set { drawingVariables.TdinDwg = new TimeSpan(drawingVariables.TdinDwg.Days, 0, 0, 0) + value.TimeOfDay; }
        }

        public int TotalEditTimeDays
        {
            get { return drawingVariables.TdinDwg.Days; }
            // A negative day count becomes 0, for example -3 gives 0 days. The time of day,
            // including milliseconds, is kept.
            set { drawingVariables.TdinDwg = TimeSpan.FromDays(Math.Max(0, value)) + new TimeSpan(0, drawingVariables.TdinDwg.Hours, drawingVariables.TdinDwg.Minutes, drawingVariables.TdinDwg.Seconds, drawingVariables.TdinDwg.Milliseconds); }
        }

        public DateTime UserTimer
        {
            // This follows the same rule as TotalEditTime: today's date plus the stored hours,
            // minutes and seconds.
            get { return DateTime.Today.Add(new TimeSpan(drawingVariables.TdUsrTimer.Hours, drawingVariables.TdUsrTimer.Minutes, drawingVariables.TdUsrTimer.Seconds)); }
            set { drawingVariables.TdUsrTimer = new TimeSpan(drawingVariables.TdUsrTimer.Days, 0, 0, 0) + value.TimeOfDay; }
        }

        public int UserTimerDays
        {
            get { return drawingVariables.TdUsrTimer.Days; }
            // A negative day count becomes 0 and the stored time of day is kept.
            set { drawingVariables.TdUsrTimer = TimeSpan.FromDays(Math.Max(0, value)) + new TimeSpan(0, drawingVariables.TdUsrTimer.Hours, drawingVariables.TdUsrTimer.Minutes, drawingVariables.TdUsrTimer.Seconds, drawingVariables.TdUsrTimer.Milliseconds); }
        }

        #endregion
    }
}
