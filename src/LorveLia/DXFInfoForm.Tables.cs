/*
 * Builds the read-only tabular views of the drawing held in LorveLiaControl.DXF: line types,
 * classes, blocks, per-type entity counts and a per-entity list for the selected layout. Each View
 * method adds its columns and then fills rows from drawing collections. It puts an icon from
 * imageList1 in a narrow trailing image column and marks cells with Tag strings such as "prop",
 * "noimg" and "save_all_blocks". Both entity views share the selectedEntities filter, where an
 * empty selection means every entity counts. The block grid's click handler reads those tags and
 * tooltips to choose between previewing a block in lorveLiaControlBlock, opening a PropertiesForm
 * by handle, or exporting each non-empty block to its own DXF file.
 */
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Header;
using LorveLia.Objects;
using LorveLia.Tables;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace LorveLia
{
    internal partial class DXFInfoForm : Form
    {
        /// <summary>
        /// Adds five columns and one row per line type without clearing the grid first, so it
        /// expects an empty DataGridViewLtypes.
        /// </summary>
        private void ViewDrawingLtypesInfo()
        {
        
            DataGridViewTextBoxColumn column1 = new DataGridViewTextBoxColumn();
            {
                column1.HeaderText = "Line Type Name";
                column1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            DataGridViewLtypes.Columns.Add(column1);
            DataGridViewTextBoxColumn column2 = new DataGridViewTextBoxColumn();
            {
                column2.HeaderText = "Elements";
                column2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
            DataGridViewLtypes.Columns.Add(column2);
            DataGridViewTextBoxColumn column3 = new DataGridViewTextBoxColumn();
            {
                column3.HeaderText = "Descriptive Text";
                column3.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            DataGridViewLtypes.Columns.Add(column3);
            DataGridViewTextBoxColumn column4 = new DataGridViewTextBoxColumn();
            {
                column4.HeaderText = "Handle";
                column4.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
            DataGridViewLtypes.Columns.Add(column4);
            DataGridViewImageColumn column5 = new DataGridViewImageColumn();
            {
                column5.HeaderText = "";
                column5.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }
            DataGridViewLtypes.Columns.Add(column5);
            // Grid-wide Fill mode makes the columns share the width. The next two lines then take
            // the image column out of it and pin it at 20 pixels, because a column's own
            // AutoSizeMode of None overrides the grid setting.
            DataGridViewLtypes.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            DataGridViewLtypes.Columns[DataGridViewLtypes.Columns.Count - 1].Width = 20;
            DataGridViewLtypes.Columns[DataGridViewLtypes.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;

            // One row per entry of the drawing's Linetypes table, in the table's own order.
            foreach (Linetype item in LorveLiaControl.DXF.Linetypes.Items)
            {
                DataGridViewLtypes.Rows.Add();
                DataGridViewLtypes.Rows[DataGridViewLtypes.Rows.Count - 1].Cells[0].Value = item.Name;
                // Elements shows how many segments the line type's pattern has, not their lengths.
                DataGridViewLtypes.Rows[DataGridViewLtypes.Rows.Count - 1].Cells[1].Value = item.Segments.Count;
                DataGridViewLtypes.Rows[DataGridViewLtypes.Rows.Count - 1].Cells[2].Value = item.Description;
                DataGridViewLtypes.Rows[DataGridViewLtypes.Rows.Count - 1].Cells[3].Value = item.Handle;
                // The index Columns.Count - 1 keeps this on the last column. Image 3, the "prop"
                // tag and the Display properties tooltip are the same marking that the class and
                // block grids use.
                DataGridViewLtypes.Rows[DataGridViewLtypes.Rows.Count - 1].Cells[DataGridViewLtypes.Columns.Count - 1].Value = imageList1.Images[3];
                DataGridViewLtypes.Rows[DataGridViewLtypes.Rows.Count - 1].Cells[DataGridViewLtypes.ColumnCount - 1].Tag = "prop";
                DataGridViewLtypes.Rows[DataGridViewLtypes.Rows.Count - 1].Cells[DataGridViewLtypes.ColumnCount - 1].ToolTipText = "Display properties";

            }
        }

        private void ViewDrawingEntyitiesInfo(DataGridView myDataGrid, List<DxfObject> myObjects)
        {
            myDataGrid.Rows.Clear();
            myDataGrid.Columns.Clear();
            DataGridViewTextBoxColumn column1 = new DataGridViewTextBoxColumn();
            {
                column1.HeaderText = "";
                column1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            myDataGrid.Columns.Add(column1);

            DataGridViewTextBoxColumn column2 = new DataGridViewTextBoxColumn();
            {
                column2.HeaderText = "";
                column2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
            }
            myDataGrid.Columns.Add(column2);
            myDataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            DataGridViewImageColumn column3 = new DataGridViewImageColumn();
            {
                column3.HeaderText = "";
                column3.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }
            myDataGrid.Columns.Add(column3);
            myDataGrid.Columns[myDataGrid.Columns.Count - 1].Width = 20;
            // Headers are hidden, so the blank header texts never show and the grid reads as a
            // plain name and count list.
            myDataGrid.ColumnHeadersVisible = false;

            // Maps each display name to its count. The same add-or-increment step is used for
            // ATTDEF and for entity code names.
            Dictionary<string, int> objcounter = new Dictionary<string, int>();
            // Attribute definitions are counted only when nothing is selected, and they come from
            // the drawing itself rather than from myObjects. The total then exceeds
            // myObjects.Count by their number.
            if (selectedEntities.Count == 0 && LorveLiaControl.DXF.AttributeDefinitions.Count()> 0)
            {
                foreach (AttributeDefinition ent in LorveLiaControl.DXF.AttributeDefinitions)
                {
                    string s = "ATTDEF";
                    if (objcounter.ContainsKey(s))
                        objcounter[s]++;
                    else
                        objcounter.Add(s, 1);
                }
            }

            foreach (EntityObject ent in myObjects.Cast<EntityObject>())
            {
                // An empty name means the entity is skipped. It stays empty when a selection
                // exists that does not contain the entity.
                string s = "";
                if (selectedEntities.Count == 0)
                {
                    s = ent.CodeName;
                }
                else
                {
                    if (selectedEntities.Contains(ent))
                    {
                        s = ent.CodeName;
                    }
                }
                if (s != "")
                {
                    // Polyface meshes share the POLYLINE code name, so they get their own key and
                    // are counted apart from ordinary polylines.
                    if (s=="POLYLINE" && ent.Type == EntityType.PolyfaceMesh)
                    { 
                        s="POLYLINE (Polyface Meshes)"; 
                    }
                    if (objcounter.ContainsKey(s))
                        objcounter[s]++;
                    else
                        objcounter.Add(s, 1);
                }
            }

            //order by name
            objcounter = objcounter.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);

            // totObj sums the per-name counts, ATTDEF included, so it matches the counted entities
            // rather than the number of grid rows.
            long totObj = 0;
            foreach (string s in objcounter.Keys)
            {
                myDataGrid.Rows.Add();
                myDataGrid.Rows[myDataGrid.Rows.Count - 1].Cells[0].Value = s;
                myDataGrid.Rows[myDataGrid.Rows.Count - 1].Cells[1].Value = objcounter[s];
                myDataGrid.Rows[myDataGrid.Rows.Count - 1].Cells[2].Value = imageList1.Images[3];
                totObj += objcounter[s];
            }

            // In the summary row the image cell gets a 1×1 bitmap instead of null, which an image
            // column would draw as its default placeholder. The "noimg" tag marks that cell as
            // having no icon.
            myDataGrid.Rows.Add();
            myDataGrid.Rows[myDataGrid.Rows.Count - 1].Cells[0].Value = "Total entities";
            myDataGrid.Rows[myDataGrid.Rows.Count - 1].Cells[1].Value = totObj;
            myDataGrid.Rows[myDataGrid.Rows.Count - 1].Cells[2].Value = new Bitmap(1, 1);
            myDataGrid.Rows[myDataGrid.Rows.Count - 1].Cells[2].Tag = "noimg";
        }

        /// <summary>
        /// Lists each entity referenced by selectedLayout, one row each, with the same
        /// selectedEntities filter as the count view, and ends with a total row. Unlike the count
        /// view, the Type column shows the raw code name without the polyface label, and the
        /// columns use fixed pixel widths instead of filling.
        /// </summary>
        private void ViewDrawingEntyitiesInfoList()
        {
            dataGridViewEntities.Rows.Clear();
            dataGridViewEntities.Columns.Clear();

            DataGridViewTextBoxColumn column1 = new DataGridViewTextBoxColumn();
            {
                column1.HeaderText = "#";
                column1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
            dataGridViewEntities.Columns.Add(column1);
            DataGridViewTextBoxColumn column2 = new DataGridViewTextBoxColumn();
            {
                column2.HeaderText = "Handle";
                column2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
            dataGridViewEntities.Columns.Add(column2);
            DataGridViewTextBoxColumn column3 = new DataGridViewTextBoxColumn();
            {
                column3.HeaderText = "Color";
                column3.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
            dataGridViewEntities.Columns.Add(column3);
            DataGridViewTextBoxColumn column4 = new DataGridViewTextBoxColumn();
            {
                column4.HeaderText = "Layer";
                column4.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
            dataGridViewEntities.Columns.Add(column4);
            DataGridViewTextBoxColumn column5 = new DataGridViewTextBoxColumn();
            {
                column5.HeaderText = "Type";
                column5.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
            dataGridViewEntities.Columns.Add(column5);
            DataGridViewImageColumn column6 = new DataGridViewImageColumn();
            {
                column6.HeaderText = "";
                column6.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }
            dataGridViewEntities.Columns.Add(column6);

            //imposta le varie colonne
            dataGridViewEntities.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            // With grid auto-size set to None, these widths are final. Column 5 is the 20-pixel
            // image column.
            dataGridViewEntities.Columns[0].Width = 50;
            dataGridViewEntities.Columns[1].Width = 80;
            dataGridViewEntities.Columns[2].Width = 50;
            dataGridViewEntities.Columns[3].Width = 150;
            dataGridViewEntities.Columns[4].Width = 200;
            dataGridViewEntities.Columns[5].Width = 20;
            dataGridViewEntities.ColumnHeadersVisible = true;

            long totObj = 0;
            int NumRow = 0;
            foreach (EntityObject ent in LorveLiaControl.DXF.Layouts.GetReferences(selectedLayout).Cast<EntityObject>())
            {
                string s = "";
                if (selectedEntities.Count == 0)
                {
                    s = ent.CodeName;
                }
                else
                {
                    if (selectedEntities.Contains(ent))
                    {
                        s = ent.CodeName;
                    }
                }
                if (s != "")
                {
                    dataGridViewEntities.Rows.Add();
                    // The helper runs after Rows.Add, so the new row already exists. It gets the
                    // zero-based index among rows that passed the filter, plus the entity. Cells 3
                    // to 5 are then set here on that same last row.
                    HeadColumnsEntityListInfo(NumRow, ent);
                    NumRow += 1;
                    dataGridViewEntities.Rows[dataGridViewEntities.Rows.Count - 1].Cells[3].Value = ent.Layer.Name.Trim();
                    dataGridViewEntities.Rows[dataGridViewEntities.Rows.Count - 1].Cells[4].Value = s;
                    dataGridViewEntities.Rows[dataGridViewEntities.Rows.Count - 1].Cells[5].Value = imageList1.Images[4];

                    // totObj and NumRow advance in the same branch, so the total always equals the
                    // number of listed entity rows.
                    totObj += 1;
                }
            }
            // The total label sits in the Layer column, with the count under Type.
            dataGridViewEntities.Rows.Add();
            dataGridViewEntities.Rows[dataGridViewEntities.Rows.Count - 1].Cells[3].Value = "Total entities";
            dataGridViewEntities.Rows[dataGridViewEntities.Rows.Count - 1].Cells[4].Value = totObj;
            dataGridViewEntities.Rows[dataGridViewEntities.Rows.Count - 1].Cells[5].Value = new Bitmap(1, 1);
            dataGridViewEntities.Rows[dataGridViewEntities.Rows.Count - 1].Cells[5].Tag = "noimg";
        }


        /// <summary>
        /// Adds five columns and one row per entry of the drawing's Classes section, with the same
        /// trailing properties cell as the line type grid. Like that method, it adds columns
        /// without clearing them first.
        /// </summary>
        private void ViewDrawingClassesInfo()
        {
          
            DataGridViewTextBoxColumn column1 = new DataGridViewTextBoxColumn();
            {
                column1.HeaderText = "Record name";
                column1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
            DataGridViewClasses.Columns.Add(column1);
            DataGridViewTextBoxColumn column2 = new DataGridViewTextBoxColumn();
            {
                column2.HeaderText = "C++ class name";
                column2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            DataGridViewClasses.Columns.Add(column2);
            DataGridViewTextBoxColumn column3 = new DataGridViewTextBoxColumn();
            {
                column3.HeaderText = "Application name";
                column3.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            DataGridViewClasses.Columns.Add(column3);
            DataGridViewTextBoxColumn column4 = new DataGridViewTextBoxColumn();
            {
                column4.HeaderText = "Handle";
                column4.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
            DataGridViewClasses.Columns.Add(column4);
            DataGridViewImageColumn column5 = new DataGridViewImageColumn();
            {
                column5.HeaderText = "";
                column5.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }
            DataGridViewClasses.Columns.Add(column5);
            // Pinned to 20 pixels with AutoSizeMode None so the two Fill columns do not widen it.
            DataGridViewClasses.Columns[DataGridViewClasses.Columns.Count - 1].Width = 20;
            DataGridViewClasses.Columns[DataGridViewClasses.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;

            foreach (Class item in LorveLiaControl.DXF.Classes.Items)
            {
                DataGridViewClasses.Rows.Add();
                DataGridViewClasses.Rows[DataGridViewClasses.Rows.Count - 1].Cells[0].Value = item.RecordName.ToString();
                DataGridViewClasses.Rows[DataGridViewClasses.Rows.Count - 1].Cells[1].Value = item.CppClassName.ToString();
                DataGridViewClasses.Rows[DataGridViewClasses.Rows.Count - 1].Cells[2].Value = item.ApplicationName.ToString();
                DataGridViewClasses.Rows[DataGridViewClasses.Rows.Count - 1].Cells[3].Value = item.Handle;
                DataGridViewClasses.Rows[DataGridViewClasses.Rows.Count - 1].Cells[DataGridViewClasses.Columns.Count - 1].Value = imageList1.Images[3];
                DataGridViewClasses.Rows[DataGridViewClasses.Rows.Count - 1].Cells[DataGridViewClasses.ColumnCount - 1].Tag = "prop";
                DataGridViewClasses.Rows[DataGridViewClasses.Rows.Count - 1].Cells[DataGridViewClasses.ColumnCount - 1].ToolTipText = "Display properties";
            }
        }

        /// <summary>
        /// Rebuilds the block grid on each call: name, handle, origin, entity count and attribute
        /// definition count, then two 20-pixel image cells. Cell 5 is the preview icon and cell 6
        /// the properties icon. The click handler tells them apart by tooltip and tag.
        /// </summary>
        private void ViewDrawingBlocksInfo()
        {
            dataGridViewBlocks.Rows.Clear();
            dataGridViewBlocks.Columns.Clear();
            // Grid mode None leaves column 0, set to Fill, as the only column that stretches into
            // spare width.
            dataGridViewBlocks.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            DataGridViewTextBoxColumn column1 = new DataGridViewTextBoxColumn();
            {
                column1.HeaderText = "Block name";
                column1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            dataGridViewBlocks.Columns.Add(column1);
            DataGridViewTextBoxColumn column2 = new DataGridViewTextBoxColumn();
            {
                column2.HeaderText = "Handle";
                column2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
            dataGridViewBlocks.Columns.Add(column2);
            DataGridViewTextBoxColumn column3 = new DataGridViewTextBoxColumn();
            {
                column3.HeaderText = "Origin";
                column3.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
            dataGridViewBlocks.Columns.Add(column3);
            DataGridViewTextBoxColumn column4 = new DataGridViewTextBoxColumn();
            {
                column4.HeaderText = "Entities #";
                column4.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
            dataGridViewBlocks.Columns.Add(column4);
            DataGridViewTextBoxColumn column5 = new DataGridViewTextBoxColumn();
            {
                column5.HeaderText = "AttDef #";
                column5.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
            dataGridViewBlocks.Columns.Add(column5);
            DataGridViewImageColumn column6 = new DataGridViewImageColumn();
            {
                column6.HeaderText = "";
                column6.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }
            dataGridViewBlocks.Columns.Add(column6);
            DataGridViewImageColumn column7 = new DataGridViewImageColumn();
            {
                column7.HeaderText = "";
                column7.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }
            dataGridViewBlocks.Columns.Add(column7);
            dataGridViewBlocks.Columns[0].Width = 200;
            dataGridViewBlocks.Columns[dataGridViewBlocks.Columns.Count - 1].Width = 20;
            dataGridViewBlocks.Columns[dataGridViewBlocks.Columns.Count - 2].Width = 20;

            // Counts only blocks with at least one entity, which are also the ones the export
            // writes. Blocks with entity counts 5, 0 and 2 give Total blocks 2.
            long totblocks = 0;
            foreach (Block item in LorveLiaControl.DXF.Blocks.Items)
            {
                if (item.Entities.Count >= 0 || item.AttributeDefinitions.Count >= 0)
                {
                    dataGridViewBlocks.Rows.Add();
                    dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[0].Value = item.Name.ToString();
                    dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[1].Value = item.Handle;
                    // The origin is shown as X; Y; Z, with each coordinate formatted by the
                    // drawing's ToFormattedUnit.
                    dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[2].Value = LorveLiaControl.DXF.ToFormattedUnit(item.Origin.X) + "; " + LorveLiaControl.DXF.ToFormattedUnit(item.Origin.Y) + "; " + LorveLiaControl.DXF.ToFormattedUnit(item.Origin.Z);
                    dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[3].Value = item.Entities.Count;
                    dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[4].Value = item.AttributeDefinitions.Count;
                    // Only blocks with entities get a tooltip on cell 5. The click handler opens
                    // the preview only when that tooltip is non-blank, so empty blocks and the
                    // total row do nothing in that column.
                    if (item.Entities.Count > 0)
                    {
                        dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[5].Value = imageList1.Images[2];
                        dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[5].ToolTipText = "Display block";
                        totblocks += 1;
                    }
                    else {
                        dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[5].Value = imageList1.Images[5];
                    }    
                    dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[6].Value = imageList1.Images[3];
                    dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[6].ToolTipText = "Display properties";
                    dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[6].Tag = "prop";
                    
                }
            }
            // The total row appears only when some block has entities. It reuses cell 6 as the
            // save-all cell through the "save_all_blocks" tag, and its cell 5 gets a blank 1×1
            // bitmap and the "noimg" tag.
            if (totblocks>0)
            {
                dataGridViewBlocks.Rows.Add();
                dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[0].Value = "Total blocks " + totblocks.ToString();
                dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[5].Value = new Bitmap(1, 1);
                dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[5].Tag = "noimg";
                dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[6].Value = imageList1.Images[0];
                dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[6].ToolTipText = "Save all block";
                dataGridViewBlocks.Rows[dataGridViewBlocks.Rows.Count - 1].Cells[6].Tag = "save_all_blocks";
            }
        }

        /// <summary>
        /// Routes block grid clicks by column. Column 5 previews the block in the embedded control.
        /// Column 6 shows the block's properties, or on the total row exports blocks to files.
        /// Header clicks have RowIndex -1 and are ignored.
        /// </summary>
        private void dataGridViewBlocks_CellClick(object sender, DataGridViewCellEventArgs e)
        {
           if (e.RowIndex <0) return;
            if (e.ColumnIndex == 5)
            {
                if (dataGridViewBlocks.Rows[e.RowIndex].Cells[5].ToolTipText.Trim() != "")
                {
                // Hides the grid and docks the preview panel over the same area; pictureBox1_Click
                // reverses this.
                dataGridViewBlocks.Visible = false;
                panelDXFBlock.Dock = DockStyle.Fill;
                labelDXFBlockName.Text = dataGridViewBlocks.Rows[e.RowIndex].Cells[0].Value.ToString().Trim();
                panelDXFBlock.Visible = true;
                dataGridViewEntityBlock.Visible = false;

                // Starts a new drawing for each preview before this block's entities are added.
                lorveLiaControlBlock.NewDrawing(DxfVersion.AutoCad2018);

                lorveLiaControlBlock.DXF.VPorts["*Active"].ShowGrid = false;

                // The block is looked up by the untrimmed name in cell 0, while the label above
                // shows a trimmed copy.
                foreach (EntityObject item in LorveLiaControl.DXF.Blocks[dataGridViewBlocks.Rows[e.RowIndex].Cells[0].Value.ToString()].Entities)
                {
                    // A ByBlock colour has no insert to inherit from here, so it is set to ACI
                    // index 7. The assignment changes only the clone, not the block's own entity
                    // in the loaded drawing.
                    EntityObject ent = (EntityObject)item.Clone();
                    if (ent.Color.IsByBlock)
                    {
                        ent.Color=AciColor.FromCadIndex(7);
                    }
                    lorveLiaControlBlock.DXF.AddEntity(ent, false, true);
                }

                lorveLiaControlBlock.Refresh();
                lorveLiaControlBlock.ZoomCenter();
                }
            }
            if (e.ColumnIndex == 6)
            {
                // The tag is read as a string. Ordinary rows carry "prop" and the total row
                // carries "save_all_blocks", so every row except the total opens properties.
                if ((string)dataGridViewBlocks.Rows[e.RowIndex].Cells[6].Tag != "save_all_blocks")
                {
                    // The handle in cell 1 finds the block record through GetObjectByHandle. The
                    // dialog is modal, so the grid waits until it closes.
                    string mybhandle = dataGridViewBlocks.Rows[e.RowIndex].Cells[1].Value.ToString().Trim();
                    PropertiesForm frmprop = new PropertiesForm();
                    frmprop.Text = "Block Properties";
                    frmprop.myobject= LorveLiaControl.DXF.GetObjectByHandle(mybhandle);
                    frmprop.ObjectHandle = "";
                    frmprop.ShowDialog();
                }
                else 
                {
                    if ( folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                    { 
                    // The full path of the chosen folder is the base that each output file is
                    // checked against.
                    string exportFolder = Path.GetFullPath(folderBrowserDialog1.SelectedPath);
                    foreach (Block item in LorveLiaControl.DXF.Blocks.Items)
                        {
                          // Same rule as the total count: blocks without entities are not
                          // exported.
                          if (item.Entities.Count > 0)
                          {
                           // The file name is the block name with every '*' removed plus .dxf, so
                           // *U12 becomes U12.dxf. GetFullPath resolves any '..' in the name, so
                           // the next check sees the real target.
                           string blockFileName = Path.GetFullPath(Path.Combine(exportFolder, item.Name.Replace("*", "") + ".dxf"));
                           // A file that would resolve outside the chosen folder is skipped
                           // without a message, and the loop moves on to the next block.
                           if (!IsInsideFolder(exportFolder, blockFileName))
                           {
                               continue;
                           }
                           // The preview control is reused, with a new drawing started for each
                           // block, so each file gets only that block's entities.
                           lorveLiaControlBlock.NewDrawing(DxfVersion.AutoCad2018);
                            foreach (EntityObject sourceEnty in item.Entities)
                                {
                                   EntityObject enty = (EntityObject)sourceEnty.Clone();
                                   // ByBlock colours get ACI 7 here as well, so each exported file
                                   // matches what the preview shows.
                                   if (enty.Color.IsByBlock)
                                    {
                                        enty.Color = AciColor.FromCadIndex(7);
                                    }
                                    lorveLiaControlBlock.DXF.AddEntity(enty, false, true);
                                }
                                    // Files are written in the loaded drawing's AcadVer, even
                                    // though the scratch drawing was created as AutoCad2018.
                                    lorveLiaControlBlock.WriteDXF(blockFileName, LorveLiaControl.DXF.DrawingVariables.AcadVer, false, "");
                           }
                            
                        }
                       
                    }
                }
            }

        }

        /// <summary>
        /// Returns from the block preview to the block grid and leaves the preview drawing as it
        /// is.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            dataGridViewBlocks.Visible = true;
            panelDXFBlock.Visible = false;
        }

        /// <summary>
        /// Tests by prefix that path lies under folder, adding a trailing separator first. Without
        /// it, a file in a sibling folder out2 would pass for folder out; with root out plus
        /// separator, out2 fails. The comparison is ordinal and case-insensitive, and both
        /// arguments are expected to be full paths, as the export passes them.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
            return path.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
