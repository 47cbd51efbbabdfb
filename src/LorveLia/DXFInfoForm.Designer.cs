using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using LorveLia;
using LorveLia.Tables;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Objects;
using LorveLia.Units;

using VelbeRa;

namespace LorveLia
{
    /// <summary>
    /// This form shows information of the loaded DXF File
    /// </summary>
    partial class DXFInfoForm : Form
    {
        /// <summary>
        /// Builds every tab, grid and preview control; sizes, positions and captions come from the
        /// form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DXFInfoForm));
            LorveLia.DxfDocument dxfDocument1 = new LorveLia.DxfDocument();
            LorveLia.AciColor aciColor1 = new LorveLia.AciColor();
            LorveLia.Objects.RasterVariables rasterVariables1 = new LorveLia.Objects.RasterVariables();
            this.TabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.dataGridViewDrawing = new System.Windows.Forms.DataGridView();
            this.TabPage2 = new System.Windows.Forms.TabPage();
            this.dataGridViewHeader = new System.Windows.Forms.DataGridView();
            this.TabPage3 = new System.Windows.Forms.TabPage();
            this.DataGridViewClasses = new System.Windows.Forms.DataGridView();
            this.TabPage4 = new System.Windows.Forms.TabPage();
            this.TabControl2 = new System.Windows.Forms.TabControl();
            this.TabPage15 = new System.Windows.Forms.TabPage();
            this.dataGridViewAppIDs = new System.Windows.Forms.DataGridView();
            this.TabPage14 = new System.Windows.Forms.TabPage();
            this.dataGridViewDimStyles = new System.Windows.Forms.DataGridView();
            this.TabPage9 = new System.Windows.Forms.TabPage();
            this.dataGridViewLayers = new System.Windows.Forms.DataGridView();
            this.TabPage8 = new System.Windows.Forms.TabPage();
            this.DataGridViewLtypes = new System.Windows.Forms.DataGridView();
            this.TabPage10 = new System.Windows.Forms.TabPage();
            this.dataGridViewTextStyles = new System.Windows.Forms.DataGridView();
            this.TabPage12 = new System.Windows.Forms.TabPage();
            this.dataGridViewUCSs = new System.Windows.Forms.DataGridView();
            this.TabPage11 = new System.Windows.Forms.TabPage();
            this.dataGridViewViews = new System.Windows.Forms.DataGridView();
            this.TabPage13 = new System.Windows.Forms.TabPage();
            this.dataGridViewViewports = new System.Windows.Forms.DataGridView();
            this.TabPage5 = new System.Windows.Forms.TabPage();
            this.panelDXFBlock = new System.Windows.Forms.Panel();
            this.dataGridViewEntityBlock = new System.Windows.Forms.DataGridView();
            this.lorveLiaControlBlock = new LorveLia.LorveLiaControl();
            this.panelBlockTop = new System.Windows.Forms.Panel();
            this.pictureBox6 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelDXFBlockName = new System.Windows.Forms.Label();
            this.dataGridViewBlocks = new System.Windows.Forms.DataGridView();
            this.TabPage6 = new System.Windows.Forms.TabPage();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.comboBoxLayouts = new System.Windows.Forms.ComboBox();
            this.labelayout = new System.Windows.Forms.Label();
            this.panelEntitiesList = new System.Windows.Forms.Panel();
            this.dataGridEntityList = new System.Windows.Forms.DataGridView();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.labelEntityList = new System.Windows.Forms.Label();
            this.dataGridViewEntities = new System.Windows.Forms.DataGridView();
            this.TabPage7 = new System.Windows.Forms.TabPage();
            this.panelObjectsList = new System.Windows.Forms.Panel();
            this.dataGridObjectList = new System.Windows.Forms.DataGridView();
            this.panel3 = new System.Windows.Forms.Panel();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.labelObject = new System.Windows.Forms.Label();
            this.dataGridViewObjects = new System.Windows.Forms.DataGridView();
            this.tabPageCustomProp = new System.Windows.Forms.TabPage();
            this.dataGridViewCustomProp = new System.Windows.Forms.DataGridView();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.imageListLayers = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.TabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDrawing)).BeginInit();
            this.TabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewHeader)).BeginInit();
            this.TabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewClasses)).BeginInit();
            this.TabPage4.SuspendLayout();
            this.TabControl2.SuspendLayout();
            this.TabPage15.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAppIDs)).BeginInit();
            this.TabPage14.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDimStyles)).BeginInit();
            this.TabPage9.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLayers)).BeginInit();
            this.TabPage8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewLtypes)).BeginInit();
            this.TabPage10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTextStyles)).BeginInit();
            this.TabPage12.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewUCSs)).BeginInit();
            this.TabPage11.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewViews)).BeginInit();
            this.TabPage13.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewViewports)).BeginInit();
            this.TabPage5.SuspendLayout();
            this.panelDXFBlock.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEntityBlock)).BeginInit();
            this.panelBlockTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewBlocks)).BeginInit();
            this.TabPage6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            this.panelEntitiesList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridEntityList)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEntities)).BeginInit();
            this.TabPage7.SuspendLayout();
            this.panelObjectsList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridObjectList)).BeginInit();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewObjects)).BeginInit();
            this.tabPageCustomProp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCustomProp)).BeginInit();
            this.SuspendLayout();
            // 
            // TabControl1
            // 
            this.TabControl1.Controls.Add(this.tabPage1);
            this.TabControl1.Controls.Add(this.TabPage2);
            this.TabControl1.Controls.Add(this.TabPage3);
            this.TabControl1.Controls.Add(this.TabPage4);
            this.TabControl1.Controls.Add(this.TabPage5);
            this.TabControl1.Controls.Add(this.TabPage6);
            this.TabControl1.Controls.Add(this.TabPage7);
            this.TabControl1.Controls.Add(this.tabPageCustomProp);
            resources.ApplyResources(this.TabControl1, "TabControl1");
            this.TabControl1.Name = "TabControl1";
            this.TabControl1.SelectedIndex = 0;
            this.TabControl1.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.dataGridViewDrawing);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // dataGridViewDrawing
            // 
            this.dataGridViewDrawing.AllowUserToAddRows = false;
            this.dataGridViewDrawing.AllowUserToDeleteRows = false;
            this.dataGridViewDrawing.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewDrawing.ColumnHeadersVisible = false;
            resources.ApplyResources(this.dataGridViewDrawing, "dataGridViewDrawing");
            this.dataGridViewDrawing.Name = "dataGridViewDrawing";
            this.dataGridViewDrawing.ReadOnly = true;
            this.dataGridViewDrawing.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewDrawing.RowHeadersVisible = false;
            this.dataGridViewDrawing.RowTemplate.Height = 24;
            this.dataGridViewDrawing.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewDrawing.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewDrawing_CellDoubleClick);
            this.dataGridViewDrawing.SelectionChanged += new System.EventHandler(this.dataGridViewDrawing_SelectionChanged);
            // 
            // TabPage2
            // 
            this.TabPage2.Controls.Add(this.dataGridViewHeader);
            resources.ApplyResources(this.TabPage2, "TabPage2");
            this.TabPage2.Name = "TabPage2";
            this.TabPage2.UseVisualStyleBackColor = true;
            // 
            // dataGridViewHeader
            // 
            this.dataGridViewHeader.AllowUserToAddRows = false;
            this.dataGridViewHeader.AllowUserToDeleteRows = false;
            this.dataGridViewHeader.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewHeader.ColumnHeadersVisible = false;
            resources.ApplyResources(this.dataGridViewHeader, "dataGridViewHeader");
            this.dataGridViewHeader.Name = "dataGridViewHeader";
            this.dataGridViewHeader.ReadOnly = true;
            this.dataGridViewHeader.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewHeader.RowHeadersVisible = false;
            this.dataGridViewHeader.RowTemplate.Height = 24;
            this.dataGridViewHeader.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewHeader.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewHeader_CellDoubleClick);
            this.dataGridViewHeader.SelectionChanged += new System.EventHandler(this.dataGridViewHeader_SelectionChanged);
            // 
            // TabPage3
            // 
            this.TabPage3.Controls.Add(this.DataGridViewClasses);
            resources.ApplyResources(this.TabPage3, "TabPage3");
            this.TabPage3.Name = "TabPage3";
            this.TabPage3.UseVisualStyleBackColor = true;
            // 
            // DataGridViewClasses
            // 
            this.DataGridViewClasses.AllowUserToAddRows = false;
            this.DataGridViewClasses.AllowUserToDeleteRows = false;
            this.DataGridViewClasses.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.DataGridViewClasses, "DataGridViewClasses");
            this.DataGridViewClasses.Name = "DataGridViewClasses";
            this.DataGridViewClasses.ReadOnly = true;
            this.DataGridViewClasses.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.DataGridViewClasses.RowHeadersVisible = false;
            this.DataGridViewClasses.RowTemplate.Height = 24;
            this.DataGridViewClasses.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DataGridViewClasses.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewClasses_CellClick);
            this.DataGridViewClasses.SelectionChanged += new System.EventHandler(this.DataGridViewClasses_SelectionChanged);
            // 
            // TabPage4
            // 
            this.TabPage4.Controls.Add(this.TabControl2);
            resources.ApplyResources(this.TabPage4, "TabPage4");
            this.TabPage4.Name = "TabPage4";
            this.TabPage4.UseVisualStyleBackColor = true;
            // 
            // TabControl2
            // 
            this.TabControl2.Controls.Add(this.TabPage15);
            this.TabControl2.Controls.Add(this.TabPage14);
            this.TabControl2.Controls.Add(this.TabPage9);
            this.TabControl2.Controls.Add(this.TabPage8);
            this.TabControl2.Controls.Add(this.TabPage10);
            this.TabControl2.Controls.Add(this.TabPage12);
            this.TabControl2.Controls.Add(this.TabPage11);
            this.TabControl2.Controls.Add(this.TabPage13);
            resources.ApplyResources(this.TabControl2, "TabControl2");
            this.TabControl2.Name = "TabControl2";
            this.TabControl2.SelectedIndex = 0;
            // 
            // TabPage15
            // 
            this.TabPage15.Controls.Add(this.dataGridViewAppIDs);
            resources.ApplyResources(this.TabPage15, "TabPage15");
            this.TabPage15.Name = "TabPage15";
            this.TabPage15.UseVisualStyleBackColor = true;
            // 
            // dataGridViewAppIDs
            // 
            this.dataGridViewAppIDs.AllowUserToAddRows = false;
            this.dataGridViewAppIDs.AllowUserToDeleteRows = false;
            this.dataGridViewAppIDs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.dataGridViewAppIDs, "dataGridViewAppIDs");
            this.dataGridViewAppIDs.Name = "dataGridViewAppIDs";
            this.dataGridViewAppIDs.ReadOnly = true;
            this.dataGridViewAppIDs.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewAppIDs.RowHeadersVisible = false;
            this.dataGridViewAppIDs.RowTemplate.Height = 24;
            this.dataGridViewAppIDs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewAppIDs.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewAppIDs_CellClick);
            this.dataGridViewAppIDs.SelectionChanged += new System.EventHandler(this.dataGridViewAppIDs_SelectionChanged);
            // 
            // TabPage14
            // 
            this.TabPage14.Controls.Add(this.dataGridViewDimStyles);
            resources.ApplyResources(this.TabPage14, "TabPage14");
            this.TabPage14.Name = "TabPage14";
            this.TabPage14.UseVisualStyleBackColor = true;
            // 
            // dataGridViewDimStyles
            // 
            this.dataGridViewDimStyles.AllowUserToAddRows = false;
            this.dataGridViewDimStyles.AllowUserToDeleteRows = false;
            this.dataGridViewDimStyles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.dataGridViewDimStyles, "dataGridViewDimStyles");
            this.dataGridViewDimStyles.Name = "dataGridViewDimStyles";
            this.dataGridViewDimStyles.ReadOnly = true;
            this.dataGridViewDimStyles.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewDimStyles.RowHeadersVisible = false;
            this.dataGridViewDimStyles.RowTemplate.Height = 24;
            this.dataGridViewDimStyles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewDimStyles.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewDimStyles_CellClick);
            this.dataGridViewDimStyles.SelectionChanged += new System.EventHandler(this.dataGridViewDimStyles_SelectionChanged);
            // 
            // TabPage9
            // 
            this.TabPage9.Controls.Add(this.dataGridViewLayers);
            resources.ApplyResources(this.TabPage9, "TabPage9");
            this.TabPage9.Name = "TabPage9";
            this.TabPage9.UseVisualStyleBackColor = true;
            // 
            // dataGridViewLayers
            // 
            this.dataGridViewLayers.AllowUserToAddRows = false;
            this.dataGridViewLayers.AllowUserToDeleteRows = false;
            this.dataGridViewLayers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.dataGridViewLayers, "dataGridViewLayers");
            this.dataGridViewLayers.Name = "dataGridViewLayers";
            this.dataGridViewLayers.ReadOnly = true;
            this.dataGridViewLayers.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewLayers.RowHeadersVisible = false;
            this.dataGridViewLayers.RowTemplate.Height = 24;
            this.dataGridViewLayers.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewLayers.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewLayers_CellClick);
            this.dataGridViewLayers.SelectionChanged += new System.EventHandler(this.dataGridViewLayers_SelectionChanged);
            // 
            // TabPage8
            // 
            this.TabPage8.Controls.Add(this.DataGridViewLtypes);
            resources.ApplyResources(this.TabPage8, "TabPage8");
            this.TabPage8.Name = "TabPage8";
            this.TabPage8.UseVisualStyleBackColor = true;
            // 
            // DataGridViewLtypes
            // 
            this.DataGridViewLtypes.AllowUserToAddRows = false;
            this.DataGridViewLtypes.AllowUserToDeleteRows = false;
            this.DataGridViewLtypes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.DataGridViewLtypes, "DataGridViewLtypes");
            this.DataGridViewLtypes.Name = "DataGridViewLtypes";
            this.DataGridViewLtypes.ReadOnly = true;
            this.DataGridViewLtypes.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.DataGridViewLtypes.RowHeadersVisible = false;
            this.DataGridViewLtypes.RowTemplate.Height = 24;
            this.DataGridViewLtypes.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DataGridViewLtypes.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewLtypes_CellClick);
            this.DataGridViewLtypes.SelectionChanged += new System.EventHandler(this.DataGridViewLtypes_SelectionChanged_1);
            // 
            // TabPage10
            // 
            this.TabPage10.Controls.Add(this.dataGridViewTextStyles);
            resources.ApplyResources(this.TabPage10, "TabPage10");
            this.TabPage10.Name = "TabPage10";
            this.TabPage10.UseVisualStyleBackColor = true;
            // 
            // dataGridViewTextStyles
            // 
            this.dataGridViewTextStyles.AllowUserToAddRows = false;
            this.dataGridViewTextStyles.AllowUserToDeleteRows = false;
            this.dataGridViewTextStyles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.dataGridViewTextStyles, "dataGridViewTextStyles");
            this.dataGridViewTextStyles.Name = "dataGridViewTextStyles";
            this.dataGridViewTextStyles.ReadOnly = true;
            this.dataGridViewTextStyles.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewTextStyles.RowHeadersVisible = false;
            this.dataGridViewTextStyles.RowTemplate.Height = 24;
            this.dataGridViewTextStyles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewTextStyles.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTextStyles_CellClick);
            this.dataGridViewTextStyles.SelectionChanged += new System.EventHandler(this.dataGridViewTextStyles_SelectionChanged);
            // 
            // TabPage12
            // 
            this.TabPage12.Controls.Add(this.dataGridViewUCSs);
            resources.ApplyResources(this.TabPage12, "TabPage12");
            this.TabPage12.Name = "TabPage12";
            this.TabPage12.UseVisualStyleBackColor = true;
            // 
            // dataGridViewUCSs
            // 
            this.dataGridViewUCSs.AllowUserToAddRows = false;
            this.dataGridViewUCSs.AllowUserToDeleteRows = false;
            this.dataGridViewUCSs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.dataGridViewUCSs, "dataGridViewUCSs");
            this.dataGridViewUCSs.Name = "dataGridViewUCSs";
            this.dataGridViewUCSs.ReadOnly = true;
            this.dataGridViewUCSs.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewUCSs.RowHeadersVisible = false;
            this.dataGridViewUCSs.RowTemplate.Height = 24;
            this.dataGridViewUCSs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewUCSs.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewUCSs_CellClick);
            this.dataGridViewUCSs.SelectionChanged += new System.EventHandler(this.dataGridViewUCSs_SelectionChanged);
            // 
            // TabPage11
            // 
            this.TabPage11.Controls.Add(this.dataGridViewViews);
            resources.ApplyResources(this.TabPage11, "TabPage11");
            this.TabPage11.Name = "TabPage11";
            this.TabPage11.UseVisualStyleBackColor = true;
            // 
            // dataGridViewViews
            // 
            this.dataGridViewViews.AllowUserToAddRows = false;
            this.dataGridViewViews.AllowUserToDeleteRows = false;
            this.dataGridViewViews.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.dataGridViewViews, "dataGridViewViews");
            this.dataGridViewViews.Name = "dataGridViewViews";
            this.dataGridViewViews.ReadOnly = true;
            this.dataGridViewViews.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewViews.RowHeadersVisible = false;
            this.dataGridViewViews.RowTemplate.Height = 24;
            this.dataGridViewViews.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewViews.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewViews_CellClick);
            this.dataGridViewViews.SelectionChanged += new System.EventHandler(this.dataGridViewViews_SelectionChanged);
            // 
            // TabPage13
            // 
            this.TabPage13.Controls.Add(this.dataGridViewViewports);
            resources.ApplyResources(this.TabPage13, "TabPage13");
            this.TabPage13.Name = "TabPage13";
            this.TabPage13.UseVisualStyleBackColor = true;
            // 
            // dataGridViewViewports
            // 
            this.dataGridViewViewports.AllowUserToAddRows = false;
            this.dataGridViewViewports.AllowUserToDeleteRows = false;
            this.dataGridViewViewports.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.dataGridViewViewports, "dataGridViewViewports");
            this.dataGridViewViewports.Name = "dataGridViewViewports";
            this.dataGridViewViewports.ReadOnly = true;
            this.dataGridViewViewports.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewViewports.RowHeadersVisible = false;
            this.dataGridViewViewports.RowTemplate.Height = 24;
            this.dataGridViewViewports.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewViewports.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewViewports_CellClick);
            this.dataGridViewViewports.SelectionChanged += new System.EventHandler(this.dataGridViewViewports_SelectionChanged);
            // 
            // TabPage5
            // 
            this.TabPage5.Controls.Add(this.panelDXFBlock);
            this.TabPage5.Controls.Add(this.dataGridViewBlocks);
            resources.ApplyResources(this.TabPage5, "TabPage5");
            this.TabPage5.Name = "TabPage5";
            this.TabPage5.UseVisualStyleBackColor = true;
            // 
            // panelDXFBlock
            // 
            this.panelDXFBlock.Controls.Add(this.dataGridViewEntityBlock);
            this.panelDXFBlock.Controls.Add(this.lorveLiaControlBlock);
            this.panelDXFBlock.Controls.Add(this.panelBlockTop);
            resources.ApplyResources(this.panelDXFBlock, "panelDXFBlock");
            this.panelDXFBlock.Name = "panelDXFBlock";
            this.panelDXFBlock.Resize += new System.EventHandler(this.panelDXFBlock_Resize);
            // 
            // dataGridViewEntityBlock
            // 
            this.dataGridViewEntityBlock.AllowUserToAddRows = false;
            this.dataGridViewEntityBlock.AllowUserToDeleteRows = false;
            this.dataGridViewEntityBlock.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewEntityBlock.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.dataGridViewEntityBlock, "dataGridViewEntityBlock");
            this.dataGridViewEntityBlock.Name = "dataGridViewEntityBlock";
            this.dataGridViewEntityBlock.ReadOnly = true;
            this.dataGridViewEntityBlock.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewEntityBlock.RowHeadersVisible = false;
            this.dataGridViewEntityBlock.RowTemplate.Height = 24;
            this.dataGridViewEntityBlock.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewEntityBlock.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewEntityBlock_CellClick);
            // 
            // lorveLiaControlBlock
            // 
            resources.ApplyResources(this.lorveLiaControlBlock, "lorveLiaControlBlock");
            this.lorveLiaControlBlock.CustomCursor = LorveLia.CustomCursorType.None;
            this.lorveLiaControlBlock.CustomCursorColor = System.Drawing.Color.White;
            this.lorveLiaControlBlock.DistributionCode = "";
            dxfDocument1.ActiveLayout = "Model";
            dxfDocument1.Comments = null;
            aciColor1.Index = 256;
            aciColor1.IsByBlock = false;
            aciColor1.IsByLayer = true;
            aciColor1.UseTrueColor = false;
            dxfDocument1.CurrentColor = aciColor1;
            dxfDocument1.CurrentElevation = 0D;
            dxfDocument1.CurrentLayer = "0";
            dxfDocument1.CurrentLineTypeName = "ByLayer";
            dxfDocument1.CurrentLineTypeScale = 1D;
            dxfDocument1.CurrentTextSize = 2.5D;
            dxfDocument1.CurrentTextStyle = "STANDARD";
            dxfDocument1.CurrentThickness = 0D;
            dxfDocument1.DateCreated = new System.DateTime(2020, 6, 16, 12, 31, 39, 886);
            dxfDocument1.DateLastEdited = new System.DateTime(2020, 6, 16, 12, 31, 39, 886);
            dxfDocument1.Handle = "0";
            dxfDocument1.IsBinary = false;
            dxfDocument1.Modified = false;
            dxfDocument1.Name = null;
            dxfDocument1.Owner = null;
            rasterVariables1.DisplayFrame = true;
            rasterVariables1.DisplayQuality = LorveLia.Objects.ImageDisplayQuality.High;
            rasterVariables1.Handle = "2D";
            rasterVariables1.Owner = null;
            rasterVariables1.Units = ImageUnits.Unitless;
            dxfDocument1.RasterVariables = rasterVariables1;
            dxfDocument1.SortentsTables = null;
            dxfDocument1.ThumbnailImage = null;
            dxfDocument1.TotalEditTime = new System.DateTime(2020, 6, 16, 0, 0, 0, 0);
            dxfDocument1.TotalEditTimeDays = 0;
            dxfDocument1.UserTimer = new System.DateTime(2020, 6, 16, 0, 0, 0, 0);
            dxfDocument1.UserTimerDays = 0;
            this.lorveLiaControlBlock.DXF = dxfDocument1;
            this.lorveLiaControlBlock.FileName = null;
            this.lorveLiaControlBlock.GrabPointsSize = 8;
            this.lorveLiaControlBlock.HighlightGrabPointsOnHover = false;
            this.lorveLiaControlBlock.HighlightGrabPointsOnHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(163)))), ((int)(((byte)(0)))));
            this.lorveLiaControlBlock.HighlightMarkerColor2 = System.Drawing.Color.Magenta;
            this.lorveLiaControlBlock.HighlightNotContinuous = false;
            this.lorveLiaControlBlock.Name = "lorveLiaControlBlock";
            this.lorveLiaControlBlock.ShowAxes = false;
            this.lorveLiaControlBlock.ShowGridRuler = false;
            // 
            // panelBlockTop
            // 
            this.panelBlockTop.Controls.Add(this.pictureBox6);
            this.panelBlockTop.Controls.Add(this.pictureBox2);
            this.panelBlockTop.Controls.Add(this.pictureBox1);
            this.panelBlockTop.Controls.Add(this.labelDXFBlockName);
            resources.ApplyResources(this.panelBlockTop, "panelBlockTop");
            this.panelBlockTop.Name = "panelBlockTop";
            // 
            // pictureBox6
            // 
            resources.ApplyResources(this.pictureBox6, "pictureBox6");
            this.pictureBox6.Name = "pictureBox6";
            this.pictureBox6.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox6, resources.GetString("pictureBox6.ToolTip"));
            this.pictureBox6.Click += new System.EventHandler(this.pictureBox6_Click);
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox2, resources.GetString("pictureBox2.ToolTip"));
            this.pictureBox2.Click += new System.EventHandler(this.pictureBox2_Click);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox1, resources.GetString("pictureBox1.ToolTip"));
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // labelDXFBlockName
            // 
            resources.ApplyResources(this.labelDXFBlockName, "labelDXFBlockName");
            this.labelDXFBlockName.Name = "labelDXFBlockName";
            // 
            // dataGridViewBlocks
            // 
            this.dataGridViewBlocks.AllowUserToAddRows = false;
            this.dataGridViewBlocks.AllowUserToDeleteRows = false;
            this.dataGridViewBlocks.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.dataGridViewBlocks, "dataGridViewBlocks");
            this.dataGridViewBlocks.Name = "dataGridViewBlocks";
            this.dataGridViewBlocks.ReadOnly = true;
            this.dataGridViewBlocks.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewBlocks.RowHeadersVisible = false;
            this.dataGridViewBlocks.RowTemplate.Height = 24;
            this.dataGridViewBlocks.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewBlocks.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewBlocks_CellClick);
            this.dataGridViewBlocks.SelectionChanged += new System.EventHandler(this.dataGridViewBlocks_SelectionChanged);
            // 
            // TabPage6
            // 
            this.TabPage6.Controls.Add(this.pictureBox5);
            this.TabPage6.Controls.Add(this.comboBoxLayouts);
            this.TabPage6.Controls.Add(this.labelayout);
            this.TabPage6.Controls.Add(this.panelEntitiesList);
            this.TabPage6.Controls.Add(this.dataGridViewEntities);
            resources.ApplyResources(this.TabPage6, "TabPage6");
            this.TabPage6.Name = "TabPage6";
            this.TabPage6.UseVisualStyleBackColor = true;
            // 
            // pictureBox5
            // 
            resources.ApplyResources(this.pictureBox5, "pictureBox5");
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox5, resources.GetString("pictureBox5.ToolTip"));
            this.pictureBox5.Click += new System.EventHandler(this.pictureBox5_Click);
            // 
            // comboBoxLayouts
            // 
            resources.ApplyResources(this.comboBoxLayouts, "comboBoxLayouts");
            this.comboBoxLayouts.FormattingEnabled = true;
            this.comboBoxLayouts.Name = "comboBoxLayouts";
            this.comboBoxLayouts.SelectedIndexChanged += new System.EventHandler(this.comboBoxLayouts_SelectedIndexChanged);
            // 
            // labelayout
            // 
            resources.ApplyResources(this.labelayout, "labelayout");
            this.labelayout.Name = "labelayout";
            // 
            // panelEntitiesList
            // 
            this.panelEntitiesList.Controls.Add(this.dataGridEntityList);
            this.panelEntitiesList.Controls.Add(this.panel2);
            resources.ApplyResources(this.panelEntitiesList, "panelEntitiesList");
            this.panelEntitiesList.Name = "panelEntitiesList";
            // 
            // dataGridEntityList
            // 
            this.dataGridEntityList.AllowUserToAddRows = false;
            this.dataGridEntityList.AllowUserToDeleteRows = false;
            this.dataGridEntityList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridEntityList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.dataGridEntityList, "dataGridEntityList");
            this.dataGridEntityList.Name = "dataGridEntityList";
            this.dataGridEntityList.ReadOnly = true;
            this.dataGridEntityList.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridEntityList.RowHeadersVisible = false;
            this.dataGridEntityList.RowTemplate.Height = 24;
            this.dataGridEntityList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridEntityList.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridEntityList_CellClick);
            this.dataGridEntityList.SelectionChanged += new System.EventHandler(this.dataGridEntityList_SelectionChanged);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.pictureBox4);
            this.panel2.Controls.Add(this.labelEntityList);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // pictureBox4
            // 
            resources.ApplyResources(this.pictureBox4, "pictureBox4");
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox4, resources.GetString("pictureBox4.ToolTip"));
            this.pictureBox4.Click += new System.EventHandler(this.pictureBox4_Click);
            // 
            // labelEntityList
            // 
            resources.ApplyResources(this.labelEntityList, "labelEntityList");
            this.labelEntityList.Name = "labelEntityList";
            // 
            // dataGridViewEntities
            // 
            this.dataGridViewEntities.AllowUserToAddRows = false;
            this.dataGridViewEntities.AllowUserToDeleteRows = false;
            this.dataGridViewEntities.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewEntities.ColumnHeadersVisible = false;
            resources.ApplyResources(this.dataGridViewEntities, "dataGridViewEntities");
            this.dataGridViewEntities.Name = "dataGridViewEntities";
            this.dataGridViewEntities.ReadOnly = true;
            this.dataGridViewEntities.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewEntities.RowHeadersVisible = false;
            this.dataGridViewEntities.RowTemplate.Height = 24;
            this.dataGridViewEntities.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewEntities.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewEntities_CellClick);
            this.dataGridViewEntities.SelectionChanged += new System.EventHandler(this.dataGridViewEntities_SelectionChanged);
            // 
            // TabPage7
            // 
            this.TabPage7.Controls.Add(this.panelObjectsList);
            this.TabPage7.Controls.Add(this.dataGridViewObjects);
            resources.ApplyResources(this.TabPage7, "TabPage7");
            this.TabPage7.Name = "TabPage7";
            this.TabPage7.UseVisualStyleBackColor = true;
            // 
            // panelObjectsList
            // 
            this.panelObjectsList.Controls.Add(this.dataGridObjectList);
            this.panelObjectsList.Controls.Add(this.panel3);
            resources.ApplyResources(this.panelObjectsList, "panelObjectsList");
            this.panelObjectsList.Name = "panelObjectsList";
            // 
            // dataGridObjectList
            // 
            this.dataGridObjectList.AllowUserToAddRows = false;
            this.dataGridObjectList.AllowUserToDeleteRows = false;
            this.dataGridObjectList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.dataGridObjectList, "dataGridObjectList");
            this.dataGridObjectList.Name = "dataGridObjectList";
            this.dataGridObjectList.ReadOnly = true;
            this.dataGridObjectList.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridObjectList.RowHeadersVisible = false;
            this.dataGridObjectList.RowTemplate.Height = 24;
            this.dataGridObjectList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridObjectList.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridObjectList_CellClick);
            this.dataGridObjectList.SelectionChanged += new System.EventHandler(this.dataGridObjectList_SelectionChanged);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.pictureBox3);
            this.panel3.Controls.Add(this.labelObject);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox3, resources.GetString("pictureBox3.ToolTip"));
            this.pictureBox3.Click += new System.EventHandler(this.pictureBox3_Click);
            // 
            // labelObject
            // 
            resources.ApplyResources(this.labelObject, "labelObject");
            this.labelObject.Name = "labelObject";
            // 
            // dataGridViewObjects
            // 
            this.dataGridViewObjects.AllowUserToAddRows = false;
            this.dataGridViewObjects.AllowUserToDeleteRows = false;
            this.dataGridViewObjects.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.dataGridViewObjects, "dataGridViewObjects");
            this.dataGridViewObjects.Name = "dataGridViewObjects";
            this.dataGridViewObjects.ReadOnly = true;
            this.dataGridViewObjects.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewObjects.RowHeadersVisible = false;
            this.dataGridViewObjects.RowTemplate.Height = 24;
            this.dataGridViewObjects.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewObjects.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewObjects_CellClick);
            this.dataGridViewObjects.SelectionChanged += new System.EventHandler(this.dataGridViewObjects_SelectionChanged);
            // 
            // tabPageCustomProp
            // 
            this.tabPageCustomProp.Controls.Add(this.dataGridViewCustomProp);
            resources.ApplyResources(this.tabPageCustomProp, "tabPageCustomProp");
            this.tabPageCustomProp.Name = "tabPageCustomProp";
            this.tabPageCustomProp.UseVisualStyleBackColor = true;
            // 
            // dataGridViewCustomProp
            // 
            this.dataGridViewCustomProp.AllowUserToAddRows = false;
            this.dataGridViewCustomProp.AllowUserToDeleteRows = false;
            this.dataGridViewCustomProp.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.dataGridViewCustomProp, "dataGridViewCustomProp");
            this.dataGridViewCustomProp.Name = "dataGridViewCustomProp";
            this.dataGridViewCustomProp.ReadOnly = true;
            this.dataGridViewCustomProp.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewCustomProp.RowHeadersVisible = false;
            this.dataGridViewCustomProp.RowTemplate.Height = 24;
            this.dataGridViewCustomProp.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewCustomProp.SelectionChanged += new System.EventHandler(this.dataGridViewCustomProp_SelectionChanged);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFileDialog1_FileOk);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Save_16x.png");
            this.imageList1.Images.SetKeyName(1, "Close_red_16x.png");
            this.imageList1.Images.SetKeyName(2, "LocateControl_16x.png");
            this.imageList1.Images.SetKeyName(3, "LookupList_16x.png");
            this.imageList1.Images.SetKeyName(4, "ShowDataPreview_16x.png");
            this.imageList1.Images.SetKeyName(5, "null.png");
            // 
            // imageListLayers
            // 
            this.imageListLayers.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageListLayers.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLayers.ImageStream")));
            this.imageListLayers.TransparentColor = System.Drawing.Color.Fuchsia;
            this.imageListLayers.Images.SetKeyName(0, "layerOn.bmp");
            this.imageListLayers.Images.SetKeyName(1, "layerOff.bmp");
            this.imageListLayers.Images.SetKeyName(2, "unlocked.bmp");
            this.imageListLayers.Images.SetKeyName(3, "locked.bmp");
            this.imageListLayers.Images.SetKeyName(4, "Currentlayer.bmp");
            this.imageListLayers.Images.SetKeyName(5, "layer.bmp");
            this.imageListLayers.Images.SetKeyName(6, "unfreeze.bmp");
            this.imageListLayers.Images.SetKeyName(7, "freeze.bmp");
            this.imageListLayers.Images.SetKeyName(8, "plotOn.bmp");
            this.imageListLayers.Images.SetKeyName(9, "plotOff.bmp");
            // 
            // DXFInfoForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.TabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.Name = "DXFInfoForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.DXFInfoForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DXFInfoForm_KeyDown);
            this.Resize += new System.EventHandler(this.DXFInfoForm_Resize);
            this.TabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDrawing)).EndInit();
            this.TabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewHeader)).EndInit();
            this.TabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewClasses)).EndInit();
            this.TabPage4.ResumeLayout(false);
            this.TabControl2.ResumeLayout(false);
            this.TabPage15.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAppIDs)).EndInit();
            this.TabPage14.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDimStyles)).EndInit();
            this.TabPage9.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLayers)).EndInit();
            this.TabPage8.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewLtypes)).EndInit();
            this.TabPage10.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTextStyles)).EndInit();
            this.TabPage12.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewUCSs)).EndInit();
            this.TabPage11.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewViews)).EndInit();
            this.TabPage13.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewViewports)).EndInit();
            this.TabPage5.ResumeLayout(false);
            this.panelDXFBlock.ResumeLayout(false);
            this.panelDXFBlock.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEntityBlock)).EndInit();
            this.panelBlockTop.ResumeLayout(false);
            this.panelBlockTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewBlocks)).EndInit();
            this.TabPage6.ResumeLayout(false);
            this.TabPage6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            this.panelEntitiesList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridEntityList)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEntities)).EndInit();
            this.TabPage7.ResumeLayout(false);
            this.panelObjectsList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridObjectList)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewObjects)).EndInit();
            this.tabPageCustomProp.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCustomProp)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
