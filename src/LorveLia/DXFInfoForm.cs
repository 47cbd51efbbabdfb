/*
 * Shows information about the drawing loaded in a LorveLiaControl in a tabbed window, either for
 * the whole drawing or for a given set of entities. The constructor picks the mode by filling
 * selectedEntities or leaving it empty. On Load the form sizes the entities grid and calls
 * ViewData, which either fills the drawing-wide tabs through the ViewDrawing methods or removes
 * those tabs, and then lists the layouts in the combo box. ViewDrawingInfo builds the first grid
 * as label/value rows read from the control's DXF document, its header variables and the control's
 * own timings and view corners.
 */
using LorveLia.Entities;
using LorveLia.Header;
using LorveLia.Objects;
using LorveLia.Tables;
using LorveLia.Blocks;
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace LorveLia
{
    internal partial class DXFInfoForm : Form
    {
        private long rowShown;
        /// <summary>
        /// Source of every value shown: ViewData and ViewDrawingInfo read LorveLiaControl.DXF and
        /// its timing and corner properties, so the caller must set this field before the form is
        /// shown or Load fails on a null reference.
        /// </summary>
        internal LorveLiaControl LorveLiaControl;
        /// <summary>
        /// Set to true in DXFInfoForm_Load just before ViewData runs.
        /// </summary>
        private bool toggleEntitiesListView;
        /// <summary>
        /// Passed as it stands to Layouts.GetReferences in ViewData to choose which references fill
        /// the entities grid.
        /// </summary>
        private Layout selectedLayout;
        private System.ComponentModel.IContainer components;
        internal TabControl TabControl1;
        internal TabPage TabPage2;
        internal TabPage TabPage3;
        internal TabPage TabPage4;
        internal TabControl TabControl2;
        internal TabPage TabPage8;
        internal TabPage TabPage9;
        internal TabPage TabPage10;
        internal TabPage TabPage11;
        internal TabPage TabPage12;
        internal TabPage TabPage13;
        internal TabPage TabPage14;
        internal TabPage TabPage15;
        internal TabPage TabPage5;
        internal TabPage TabPage6;
        internal TabPage TabPage7;
        private DataGridView dataGridViewEntities;
        private DataGridView DataGridViewClasses;
        private DataGridView dataGridViewBlocks;
        private Panel panelDXFBlock;
        private Panel panelBlockTop;
        private Label labelDXFBlockName;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private SaveFileDialog saveFileDialog1;
        private ImageList imageList1;
        private Panel panelEntitiesList;
        private DataGridView dataGridEntityList;
        private Panel panel2;
        private PictureBox pictureBox4;
        private Label labelEntityList;
        private LorveLiaControl lorveLiaControlBlock;
        private ComboBox comboBoxLayouts;
        private Label labelayout;
        private TabPage tabPage1;
        private DataGridView dataGridViewDrawing;
        private DataGridView dataGridViewHeader;
        private DataGridView dataGridViewAppIDs;
        private DataGridView dataGridViewDimStyles;
        private DataGridView dataGridViewLayers;
        private DataGridView dataGridViewTextStyles;
        private DataGridView dataGridViewUCSs;
        private DataGridView dataGridViewViews;
        private DataGridView dataGridViewViewports;
        private DataGridView DataGridViewLtypes;
        private DataGridView dataGridViewObjects;
        private Panel panelObjectsList;
        private DataGridView dataGridObjectList;
        private Panel panel3;
        private PictureBox pictureBox3;
        private Label labelObject;
        private ImageList imageListLayers;
        private ToolTip toolTip1;
        private FolderBrowserDialog folderBrowserDialog1;
        private PictureBox pictureBox5;
        private PictureBox pictureBox6;
        private DataGridView dataGridViewEntityBlock;
        private TabPage tabPageCustomProp;
        private DataGridView dataGridViewCustomProp;
        /// <summary>
        /// An empty list means the whole drawing is described; any entries switch ViewData to the
        /// reduced, selection-only set of tabs.
        /// </summary>
        internal List<EntityObject> selectedEntities = new List<Entities.EntityObject>();

        /// <summary>
        /// Shows the whole drawing, because selectedEntities stays empty. LorveLiaControl must
        /// be assigned before the form loads, since ViewData dereferences it and its DXF.
        /// </summary>
        public DXFInfoForm()
        {
            // Makes sure the list is empty, so ViewData takes the whole-drawing branch.
            this.selectedEntities.Clear();
            InitializeComponent();

            // Only the parameterless constructor assigns the block preview control's
            // DistributionCode.
            lorveLiaControlBlock.DistributionCode = "YOUR-DISTRIBUTION-CODE";
        }

        /// <summary>
        /// Copies the given entities one by one into selectedEntities, keeping their order and any
        /// duplicates. An empty sequence leaves the list empty, so the form then behaves as the
        /// whole-drawing view. A null argument throws when foreach starts.
        /// </summary>
        public DXFInfoForm(IEnumerable<Entities.EntityObject> Entities)
        {
            // InitializeComponent runs first here, and the list is filled afterwards; nothing
            // reads the list until Load, so the order does not change the result.
            InitializeComponent();
            this.selectedEntities.Clear();
            foreach (EntityObject entity in Entities)
                this.selectedEntities.Add(entity);
        }

        /// <summary>
        /// Lets Escape close the dialog; any other key is ignored here.
        /// </summary>
        private void DXFInfoForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
        }

        private void DXFInfoForm_Load(object sender, EventArgs e)
        {
            // Places the entities grid 31 pixels below the top of its tab page, leaving a strip
            // above it. For a 400-pixel-high TabPage6 the grid becomes 369 pixels high and spans
            // the full page width.
            dataGridViewEntities.Location = new System.Drawing.Point(0, 31);
            dataGridViewEntities.Width = TabPage6.Width;
            dataGridViewEntities.Height = TabPage6.Height - 31;

            // Set before ViewData, so the flag already holds its starting value while the grids
            // are filled.
            toggleEntitiesListView = true;

            // Runs last, after the grid geometry is fixed, so the rows are added to a correctly
            // sized grid.
            this.ViewData();
        }

        /// <summary>
        /// Chooses between the full report and the selection report by checking whether
        /// selectedEntities is empty, then fills the layout combo box in both cases. Because the
        /// layout step runs in both branches, LorveLiaControl.DXF is needed even when only selected
        /// entities are shown.
        /// </summary>
        private void ViewData()
        {
            // With nothing selected, each drawing-wide grid is filled once; calling these methods
            // a second time would add columns and rows again.
            if (this.selectedEntities.Count == 0)
            {
                this.ViewDrawingInfo();
                this.ViewDrawingHeaderInfo();
                this.ViewDrawingHeaderInfoCustomProperties();
                // Classes is the only section checked for null here; the other ViewDrawing calls
                // assume their collections exist.
                if(LorveLiaControl.DXF.Classes != null)
                {
                    this.ViewDrawingClassesInfo();
                }                
                this.ViewDrawingBlocksInfo();
                this.ViewDrawingLtypesInfo();
                this.ViewDrawingLayersInfo();
                this.ViewDrawingAppIds();
                this.ViewDrawingDimensionsInfo();
                this.ViewDrawingTextStylesInfo();
                this.ViewDrawingUCSsInfo();
                this.ViewDrawingViewsInfo();
                this.ViewDrawingViewportsInfo();
                this.ViewDrawingObjectsInfo();
            }
            else
            {
                // With a selection, the drawing-wide pages are taken off TabControl1, and TabPage6
                // is relabelled to show the chosen entities instead.
                this.TabControl1.TabPages.Remove(this.tabPage1);
                this.TabControl1.TabPages.Remove(this.TabPage2);
                this.TabControl1.TabPages.Remove(this.TabPage3);
                this.TabControl1.TabPages.Remove(this.TabPage4);
                this.TabControl1.TabPages.Remove(this.TabPage5);
                this.TabControl1.TabPages.Remove(this.TabPage7);
                this.TabControl1.TabPages.Remove(this.tabPageCustomProp);
                this.TabPage6.Text = "Selected entities";
            }
            // Rebuilds the combo box from scratch, with one item per layout name in collection
            // order.
            comboBoxLayouts.Items.Clear();
            foreach(Layout layout in LorveLiaControl.DXF.Layouts)
            {
                comboBoxLayouts.Items.Add(layout.Name);
            }
            // Selection matches ActiveLayout by equality against the name strings added above.
            comboBoxLayouts.SelectedItem = LorveLiaControl.DXF.ActiveLayout;
            // The entities grid is filled here only when the drawing has no layouts; GetReferences
            // then receives selectedLayout as its argument.
            if (LorveLiaControl.DXF.Layouts.Count < 1)
                ViewDrawingEntyitiesInfo(dataGridViewEntities, LorveLiaControl.DXF.Layouts.GetReferences(selectedLayout));
        }

        /// <summary>
        /// Builds a two-column key/value grid by appending one row per fact. Each row is added,
        /// then addressed as Rows.Count - 1, which is the row just appended as long as the grid
        /// keeps no blank new-row at its end. Columns are added on every call, so this method
        /// expects an empty grid.
        /// </summary>
        private void ViewDrawingInfo()
        {
            DataGridViewTextBoxColumn column1 = new DataGridViewTextBoxColumn();
            DataGridViewTextBoxColumn column2 = new DataGridViewTextBoxColumn();

            // Both headers are blank; the first column holds labels, and the second fills the
            // remaining width and holds values.
            column1.HeaderText = "";
            column1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewDrawing.Columns.Add(column1);

            column2.HeaderText = "";
            column2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
            column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewDrawing.Columns.Add(column2);

            dataGridViewDrawing.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

            // This starting index is always overwritten before any cell is written.
            int row = dataGridViewDrawing.Rows.Count - 1;

            // A null file name skips the row. An empty name still produces a row holding an empty
            // string.
            if (LorveLiaControl.FileName != null)
            {
                this.dataGridViewDrawing.Rows.Add();
                row = dataGridViewDrawing.Rows.Count - 1;
                this.dataGridViewDrawing.Rows[row].Cells[0].Value = "File name";
                this.dataGridViewDrawing.Rows[row].Cells[1].Value = LorveLiaControl.FileName.Trim();
            }

            // The version label is chosen first and may get a Binary or ASCII prefix afterwards.
            // For example, AutoCad2000 read from a text file gives "ASCII AutoCAD 2000 DXF".
            string fileType = "";

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "File type";
            switch (LorveLiaControl.DXF.DrawingVariables.AcadVer)
            {
                case DxfVersion.AutoCad10:
                    fileType = "AutoCAD R10 DXF";
                    break;
                case DxfVersion.AutoCad12:
                    fileType = "AutoCAD R11 and R12 DXF";
                    break;
                case DxfVersion.AutoCad13:
                    fileType = "AutoCAD R13 DXF";
                    break;
                case DxfVersion.AutoCad14:
                    fileType = "AutoCAD R14 DXF";
                    break;
                case DxfVersion.AutoCad2000:
                    fileType = "AutoCAD 2000 DXF";
                    break;
                case DxfVersion.AutoCad2004:
                    fileType = "AutoCAD 2004 DXF";
                    break;
                case DxfVersion.AutoCad2007:
                    fileType = "AutoCAD 2007 DXF";
                    break;
                case DxfVersion.AutoCad2010:
                    fileType = "AutoCAD 2010 DXF";
                    break;
                case DxfVersion.AutoCad2013:
                    fileType = "AutoCAD 2013 DXF";
                    break;
                case DxfVersion.AutoCad2018:
                    fileType = "AutoCAD 2018 DXF";
                    break;
                // Any version value not listed above is shown as "DXF Entities".
                default:
                    fileType = "DXF Entities";
                    break;
            }
            // The encoding prefix is added only when there is a non-empty file name, and
            // Global.IsBinary decides which prefix is used.
            if (!string.IsNullOrEmpty(LorveLiaControl.FileName))
            {
                if (Global.IsBinary(LorveLiaControl.FileName))
                    fileType = "Binary " + fileType;
                else
                    fileType = "ASCII " + fileType;
            }
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = fileType;

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "File size";
            // The size is read from disk on each call. The "##0" end of the format makes a
            // zero-byte file show "0 bytes", and grouping follows the current culture, so 1234567
            // shows as "1,234,567 bytes" where the separator is a comma.
            if (LorveLiaControl.FileName != null && LorveLiaControl.FileName != "")
            {
                try
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(LorveLiaControl.FileName);
                    this.dataGridViewDrawing.Rows[row].Cells[1].Value = fi.Length.ToString("###,###,###,###,###,###,###,###,###,##0") + " bytes";
                }
                catch
                {
                    this.dataGridViewDrawing.Rows[row].Cells[1].Value = "";
                }
            }

            // Adds one "Comment" row per stored comment, in stored order. A null or empty list
            // adds none.
            if (LorveLiaControl.DXF.Comments != null && LorveLiaControl.DXF.Comments.Count > 0)
            {
                for (int i = 0; i < LorveLiaControl.DXF.Comments.Count; i++)
                {
                    this.dataGridViewDrawing.Rows.Add();
                    row = dataGridViewDrawing.Rows.Count - 1;
                    this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Comment";
                    this.dataGridViewDrawing.Rows[row].Cells[1].Value = LorveLiaControl.DXF.Comments[i];
                }
            }

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Current layout";
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = LorveLiaControl.DXF.ActiveLayout;

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Limits";
            // Limits are two-dimensional, so only X and Y are shown. Each coordinate goes through
            // ToFormattedUnit, which makes the text follow the drawing's unit settings.
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = "(" + LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.LimMin.X) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.LimMin.Y) + ")-(" +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.LimMax.X) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.LimMax.Y) + ")";

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Extensions";
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = "(" + LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.ExtMin.X) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.ExtMin.Y) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.ExtMin.Z) + ")-(" +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.ExtMax.X) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.ExtMax.Y) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.ExtMax.Z) + ")";

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Extension size";
            // The size is the component-wise difference ExtMax - ExtMin. For example, ExtMin
            // (0,0,0) and ExtMax (100,50,0) give (100; 50; 0) before unit formatting.
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = "(" + LorveLiaControl.DXF.ToFormattedUnit((LorveLiaControl.DXF.DrawingVariables.ExtMax - LorveLiaControl.DXF.DrawingVariables.ExtMin).X) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit((LorveLiaControl.DXF.DrawingVariables.ExtMax - LorveLiaControl.DXF.DrawingVariables.ExtMin).Y) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit((LorveLiaControl.DXF.DrawingVariables.ExtMax - LorveLiaControl.DXF.DrawingVariables.ExtMin).Z) + ")";

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Paper space limits";
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = "(" + LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.PLimMin.X) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.PLimMin.Y) + ")-(" +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.PLimMax.X) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.PLimMax.Y) + ")";
            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Paper space extensions";
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = "(" + LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.PExtMin.X) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.PExtMin.Y) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.PExtMin.Z) + ")-(" +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.PExtMax.X) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.PExtMax.Y) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.PExtMax.Z) + ")";
            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "View direction";
            // These view rows read the viewport table entry named "*Active", so the drawing must
            // contain a viewport with that exact name.
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = "(" + LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.VPorts["*Active"].ViewDirection.X) + "; " +
                                                                       LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.VPorts["*Active"].ViewDirection.Y) + "; " +
                                                                       LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.VPorts["*Active"].ViewDirection.Z) + ")";
            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "View center";
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = "(" + LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.VPorts["*Active"].ViewCenter.X) + "; " +
                                                                       LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.VPorts["*Active"].ViewCenter.Y) + ")";

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "View Height - Width";
            // The width is derived as height times aspect ratio. A view height of 200 with a ratio
            // of 1.5 gives a width of 300.
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = "(" + LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.VPorts["*Active"].ViewHeight) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.VPorts["*Active"].ViewHeight * LorveLiaControl.DXF.VPorts["*Active"].ViewAspectRatio) + ")";



            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Date created";
            // "yyy" prints the year with at least three digits, so four-digit years appear in
            // full. The "/" and ":" characters are replaced by the current culture's date and time
            // separators.
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = LorveLiaControl.DXF.DrawingVariables.TdCreate.ToString("dd/MM/yyy HH:mm:ss");

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Date last edited";
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = LorveLiaControl.DXF.DrawingVariables.TdUpdate.ToString("dd/MM/yyy HH:mm:ss");

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Total edit time";
            // Each specifier takes one component of the span, not a total. One day, 2 hours, 3
            // minutes and 4 seconds show as "1 days 2 hours 3 min 4 sec", and hours stay within 0
            // to 23.
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = LorveLiaControl.DXF.DrawingVariables.TdinDwg.ToString("%d") + " days " +
                                                                      LorveLiaControl.DXF.DrawingVariables.TdinDwg.ToString("%h") + " hours " +
                                                                      LorveLiaControl.DXF.DrawingVariables.TdinDwg.ToString("%m") + " min " +
                                                                      LorveLiaControl.DXF.DrawingVariables.TdinDwg.ToString("%s") + " sec";
            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Last saved by";
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = LorveLiaControl.DXF.DrawingVariables.LastSavedBy.ToString();

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Origin of current UCS";
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = "(" + LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.UCSorg.X) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.UCSorg.Y) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.UCSorg.Z) + ")";

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Direction of the current UCS X axis";
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = "(" + LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.UCSxDir.X) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.UCSxDir.Y) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.UCSxDir.Z) + ")";

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Direction of the current UCS Y axis";
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = "(" + LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.UCSyDir.X) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.UCSyDir.Y) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.UCSyDir.Z) + ")";


            // Each timing row appears only for a strictly positive span, so a zero timing adds no
            // row. The format shows only the seconds component (0 to 59) with milliseconds; 1.2345
            // seconds shows as "1.234s".
            TimeSpan time = this.LorveLiaControl.ReadTime;
            if (time > new TimeSpan(0, 0, 0))
            {
                this.dataGridViewDrawing.Rows.Add();
                row = dataGridViewDrawing.Rows.Count - 1;
                this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Reading time";
                this.dataGridViewDrawing.Rows[row].Cells[1].Value = time.ToString("s\\.fff\\s");
            }

            time = this.LorveLiaControl.DrawTime;
            if (time > new TimeSpan(0, 0, 0))
            {
                this.dataGridViewDrawing.Rows.Add();
                row = dataGridViewDrawing.Rows.Count - 1;
                this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Drawing time";
                // Reads DrawTime again, which is the same value just stored in time.
                this.dataGridViewDrawing.Rows[row].Cells[1].Value = this.LorveLiaControl.DrawTime.ToString("s\\.fff\\s");
            }

            time = this.LorveLiaControl.PlotTime;
            if (time > new TimeSpan(0, 0, 0))
            {
                this.dataGridViewDrawing.Rows.Add();
                row = dataGridViewDrawing.Rows.Count - 1;
                this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Plotting time";
                this.dataGridViewDrawing.Rows[row].Cells[1].Value = time.ToString("s\\.fff\\s");
            }

            time = this.LorveLiaControl.WriteTime;
            if (time > new TimeSpan(0, 0, 0))
            {
                this.dataGridViewDrawing.Rows.Add();
                row = dataGridViewDrawing.Rows.Count - 1;
                this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Writing time";
                this.dataGridViewDrawing.Rows[row].Cells[1].Value = time.ToString("s\\.fff\\s");
            }

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Visible area";
            // The visible area comes from the control's current view corners, not from the drawing
            // header, so it reflects the zoom and pan in effect when the form is built.
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = "(" + LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.LowerLeftCorner.X) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.LowerLeftCorner.Y) + ")-(" +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.UpperRightCorner.X) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.UpperRightCorner.Y) + ")";
            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Visible size";
            // The visible size is UpperRightCorner minus LowerLeftCorner. Corners at (10,20) and
            // (110,70) give (100; 50).
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = "(" + LorveLiaControl.DXF.ToFormattedUnit((LorveLiaControl.UpperRightCorner - LorveLiaControl.LowerLeftCorner).X) + "; " +
                                                                      LorveLiaControl.DXF.ToFormattedUnit((LorveLiaControl.UpperRightCorner - LorveLiaControl.LowerLeftCorner).Y) + ")";
            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Entities #";
            // The counts use the same group-separated format, so 12345 entities shows as "12,345"
            // where the separator is a comma, and an empty collection shows "0".
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = LorveLiaControl.DXF.Entities.Count.ToString("###,###,###,###,###,##0");

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Blocks #";
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = LorveLiaControl.DXF.Blocks.Count.ToString("###,###,###,###,###,##0");

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Layouts #";
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = LorveLiaControl.DXF.Layouts.Count.ToString("###,###,###,###,###,##0");

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Layers #";
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = LorveLiaControl.DXF.Layers.Count.ToString("###,###,###,###,###,##0");

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Linetypes #";
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = LorveLiaControl.DXF.Linetypes.Count.ToString("###,###,###,###,###,##0");

            this.dataGridViewDrawing.Rows.Add();
            row = dataGridViewDrawing.Rows.Count - 1;
            this.dataGridViewDrawing.Rows[row].Cells[0].Value = "Groups #";
            this.dataGridViewDrawing.Rows[row].Cells[1].Value = LorveLiaControl.DXF.Groups.Count.ToString("###,###,###,###,###,##0");
        }
    }
}
