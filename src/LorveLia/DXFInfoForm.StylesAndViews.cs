/*
 * Builds four read-only tables (text styles, UCSs, layers and views) from the drawing held in
 * LorveLiaControl.DXF, and opens a modal PropertiesForm when the user clicks a row's icon cell.
 * Each View...Info method appends its columns and then one row per table item, ending every row
 * with an image cell whose Tag is the string "prop". The matching CellClick handler looks for that
 * tag, reads the handle text from a fixed column and passes it to GetObjectByHandle. The handle
 * column index in each handler depends on the column order its view method builds, so the two must
 * change together. Columns are appended without clearing, so a second call on the same grid adds a
 * second set of columns.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using LorveLia.Tables;

namespace LorveLia
{
    partial class DXFInfoForm : Form
    {
        #region TextStyles
        /// <summary>
        /// Sets up the text style grid with three text columns (name, font family, handle) and a
        /// narrow icon column, then adds one row per entry in the drawing's TextStyles table, in
        /// the order its Items yields them.
        /// </summary>
        void ViewDrawingTextStylesInfo()
        {
            // Name and font family columns fill the spare width, while the handle column takes the
            // grid-wide mode set further down.
            DataGridViewTextBoxColumn textcol1 = new DataGridViewTextBoxColumn();
            textcol1.HeaderText = "Style Name";
            textcol1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            textcol1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextStyles.Columns.Add(textcol1);
            DataGridViewTextBoxColumn textcol2 = new DataGridViewTextBoxColumn();
            textcol2.HeaderText = "Font Family Name";
            textcol2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            textcol2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextStyles.Columns.Add(textcol2);
            DataGridViewTextBoxColumn textcol3 = new DataGridViewTextBoxColumn();
            textcol3.HeaderText = "Handle";
            textcol3.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewTextStyles.Columns.Add(textcol3);
            // The empty-headed image column is the click target for the properties dialog; it must
            // stay the last column because rows and handlers address it as Columns.Count - 1.
            DataGridViewImageColumn imgpropcol = new DataGridViewImageColumn();
            imgpropcol.HeaderText = "";
            imgpropcol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewTextStyles.Columns.Add(imgpropcol);
            // The grid-wide Fill mode is set first and the icon column is then overridden to a
            // fixed 20 pixels with AutoSizeMode None, so the text columns share the remaining
            // width and the icon stays small.
            this.dataGridViewTextStyles.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewTextStyles.Columns[this.dataGridViewTextStyles.Columns.Count - 1].Width = 20;
            this.dataGridViewTextStyles.Columns[this.dataGridViewTextStyles.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;

            // Each pass adds a row and then writes into the grid's last row by index, so the
            // values land in row 0, 1, 2 and so on as styles are visited.
            foreach (TextStyle i in LorveLiaControl.DXF.TextStyles.Items)
            {
                this.dataGridViewTextStyles.Rows.Add();
                this.dataGridViewTextStyles.Rows[this.dataGridViewTextStyles.Rows.Count - 1].Cells[0].Value = i.Name;
                this.dataGridViewTextStyles.Rows[this.dataGridViewTextStyles.Rows.Count - 1].Cells[1].Value = i.FontFamilyName;
                this.dataGridViewTextStyles.Rows[this.dataGridViewTextStyles.Rows.Count - 1].Cells[2].Value = i.Handle;
                // The properties icon is image 3 of imageList1; the same index is used in all four
                // grids.
                this.dataGridViewTextStyles.Rows[this.dataGridViewTextStyles.Rows.Count - 1].Cells[this.dataGridViewTextStyles.Columns.Count - 1].Value = this.imageList1.Images[3];
                // The "prop" tag marks the cell that the CellClick handler reacts to; other cells
                // keep a null Tag and ignore clicks.
                this.dataGridViewTextStyles.Rows[this.dataGridViewTextStyles.Rows.Count - 1].Cells[this.dataGridViewTextStyles.ColumnCount - 1].Tag = "prop";
                this.dataGridViewTextStyles.Rows[this.dataGridViewTextStyles.Rows.Count - 1].Cells[this.dataGridViewTextStyles.ColumnCount - 1].ToolTipText = "Display properties";
            }
        }
        /// <summary>
        /// Turns a click on a row's icon cell into a properties dialog for the text style whose
        /// handle sits in column 2.
        /// </summary>
        private void dataGridViewTextStyles_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A RowIndex of -1 comes from the column header row, which has no cells to inspect, so
            // the handler stops there.
            if (e.RowIndex < 0)
            {
                return;
            }
            // The null test runs before ToString, so clicks on name, font or handle cells, whose
            // Tag was never set, fall through without error.
            if (this.dataGridViewTextStyles.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag != null && this.dataGridViewTextStyles.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag.ToString() == "prop")
            {
                // Column 2 is the handle column built above; the value is converted to text and
                // trimmed before lookup, so a handle stored as " 1A" is looked up as "1A".
                string h = this.dataGridViewTextStyles.Rows[e.RowIndex].Cells[2].Value.ToString().Trim();
                PropertiesForm pForm = new PropertiesForm();
                pForm.Text = "Text Style Properties";
                // The object is found by its handle rather than by row position, so the dialog
                // shows the drawing's own object, not a copy of the grid values.
                pForm.myobject = LorveLiaControl.DXF.GetObjectByHandle(h);
                // ObjectHandle is set to an empty string while myobject carries the object itself.
                pForm.ObjectHandle = "";
                // ShowDialog blocks this form until the properties window is closed, so only one
                // properties window is open from here at a time.
                pForm.ShowDialog();
            }
        }
        #endregion
        #region UCSs
        /// <summary>
        /// Builds the UCS grid: name, origin, the three axis vectors, handle and the icon column,
        /// then one row per UCS in the drawing's UCSs table.
        /// </summary>
        void ViewDrawingUCSsInfo()
        {
            DataGridViewTextBoxColumn textcol1 = new DataGridViewTextBoxColumn();
            textcol1.HeaderText = "UCS Name";
            textcol1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            textcol1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewUCSs.Columns.Add(textcol1);
            DataGridViewTextBoxColumn textcol2 = new DataGridViewTextBoxColumn();
            textcol2.HeaderText = "Origin";
            textcol2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewUCSs.Columns.Add(textcol2);
            DataGridViewTextBoxColumn textcol3 = new DataGridViewTextBoxColumn();
            textcol3.HeaderText = "X Axis";
            textcol3.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewUCSs.Columns.Add(textcol3);
            DataGridViewTextBoxColumn textcol4 = new DataGridViewTextBoxColumn();
            textcol4.HeaderText = "Y Axis";
            textcol4.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewUCSs.Columns.Add(textcol4);
            DataGridViewTextBoxColumn textcol5 = new DataGridViewTextBoxColumn();
            textcol5.HeaderText = "Z Axis";
            textcol5.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewUCSs.Columns.Add(textcol5);
            DataGridViewTextBoxColumn textcol6 = new DataGridViewTextBoxColumn();
            textcol6.HeaderText = "Handle";
            textcol6.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewUCSs.Columns.Add(textcol6);
            DataGridViewImageColumn imgpropcol = new DataGridViewImageColumn();
            imgpropcol.HeaderText = "";
            imgpropcol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewUCSs.Columns.Add(imgpropcol);
            // As with text styles, the grid fills its width and the last, icon column is pinned to
            // 20 pixels.
            this.dataGridViewUCSs.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewUCSs.Columns[this.dataGridViewUCSs.Columns.Count - 1].Width = 20;
            this.dataGridViewUCSs.Columns[this.dataGridViewUCSs.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            // Each UCS becomes one row; point and vector values are turned into text here, so the
            // grid holds strings, not coordinates.
            foreach (UCS i in LorveLiaControl.DXF.UCSs.Items)
            {
                this.dataGridViewUCSs.Rows.Add();
                this.dataGridViewUCSs.Rows[this.dataGridViewUCSs.Rows.Count - 1].Cells[0].Value = i.Name;
                // Each vector cell joins three ToFormattedUnit results with semicolons in X;Y;Z
                // order, so an origin at X=1, Y=2, Z=0 reads as the three formatted numbers
                // separated by ";".
                this.dataGridViewUCSs.Rows[this.dataGridViewUCSs.Rows.Count - 1].Cells[1].Value = LorveLiaControl.DXF.ToFormattedUnit(i.Origin.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(i.Origin.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(i.Origin.Z);
                this.dataGridViewUCSs.Rows[this.dataGridViewUCSs.Rows.Count - 1].Cells[2].Value = LorveLiaControl.DXF.ToFormattedUnit(i.XAxis.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(i.XAxis.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(i.XAxis.Z);
                this.dataGridViewUCSs.Rows[this.dataGridViewUCSs.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(i.YAxis.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(i.YAxis.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(i.YAxis.Z);
                this.dataGridViewUCSs.Rows[this.dataGridViewUCSs.Rows.Count - 1].Cells[4].Value = LorveLiaControl.DXF.ToFormattedUnit(i.ZAxis.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(i.ZAxis.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(i.ZAxis.Z);
                // The handle lands in column 5, which is the index dataGridViewUCSs_CellClick
                // reads, so adding or moving a column before it means updating that handler too.
                this.dataGridViewUCSs.Rows[this.dataGridViewUCSs.Rows.Count - 1].Cells[5].Value = i.Handle;
                this.dataGridViewUCSs.Rows[this.dataGridViewUCSs.Rows.Count - 1].Cells[this.dataGridViewUCSs.Columns.Count - 1].Value = this.imageList1.Images[3];
                this.dataGridViewUCSs.Rows[this.dataGridViewUCSs.Rows.Count - 1].Cells[this.dataGridViewUCSs.ColumnCount - 1].Tag = "prop";
                this.dataGridViewUCSs.Rows[this.dataGridViewUCSs.Rows.Count - 1].Cells[this.dataGridViewUCSs.ColumnCount - 1].ToolTipText = "Display properties";
            }
        }
        /// <summary>
        /// Opens the properties dialog for the UCS whose icon cell was clicked, following the same
        /// steps as the text style handler.
        /// </summary>
        private void dataGridViewUCSs_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            // Only the icon cell carries the "prop" tag, so clicks on coordinate or name cells do
            // nothing.
            if (this.dataGridViewUCSs.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag != null && this.dataGridViewUCSs.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag.ToString() == "prop")
            {
                // Column 5 holds the handle written by ViewDrawingUCSsInfo; it is trimmed before
                // lookup.
                string h = this.dataGridViewUCSs.Rows[e.RowIndex].Cells[5].Value.ToString().Trim();
                PropertiesForm pForm = new PropertiesForm();
                pForm.Text = "UCS Properties";
                pForm.myobject = LorveLiaControl.DXF.GetObjectByHandle(h);
                pForm.ObjectHandle = "";
                pForm.ShowDialog();
            }
        }
        #endregion
        #region Layers
        /// <summary>
        /// Builds the layer grid: a current-layer marker, the name, four on/off state icons, color,
        /// linetype, lineweight, transparency, handle and the properties icon, in that column
        /// order.
        /// </summary>
        void ViewDrawingLayersInfo()
        {
            // Image columns 0, 2, 3, 4 and 5 show state icons from imageListLayers; their cells
            // also carry a bool Tag recording the state shown.
            DataGridViewImageColumn imgstatuscol = new DataGridViewImageColumn();
            imgstatuscol.HeaderText = "Status";
            imgstatuscol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewLayers.Columns.Add(imgstatuscol);
            DataGridViewTextBoxColumn txtlayercol = new DataGridViewTextBoxColumn();
            txtlayercol.HeaderText = "Name";
            txtlayercol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewLayers.Columns.Add(txtlayercol);
            DataGridViewImageColumn imgonofflayercol = new DataGridViewImageColumn();
            imgonofflayercol.HeaderText = "On";
            imgonofflayercol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewLayers.Columns.Add(imgonofflayercol);
            DataGridViewImageColumn imgfrzunfrzlayercol = new DataGridViewImageColumn();
            imgfrzunfrzlayercol.HeaderText = "Freeze";
            imgfrzunfrzlayercol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewLayers.Columns.Add(imgfrzunfrzlayercol);
            DataGridViewImageColumn imglockunlocklayercol = new DataGridViewImageColumn();
            imglockunlocklayercol.HeaderText = "Lock";
            imglockunlocklayercol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewLayers.Columns.Add(imglockunlocklayercol);
            DataGridViewImageColumn imgplotlayercol = new DataGridViewImageColumn();
            imgplotlayercol.HeaderText = "Plot";
            imgplotlayercol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewLayers.Columns.Add(imgplotlayercol);
            // The color column is a text column whose background is painted with the layer's color
            // for each row.
            DataGridViewTextBoxColumn colorlayercol = new DataGridViewTextBoxColumn();
            colorlayercol.HeaderText = "Color";
            colorlayercol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewLayers.Columns.Add(colorlayercol);
            DataGridViewTextBoxColumn linetypelayercol = new DataGridViewTextBoxColumn();
            linetypelayercol.HeaderText = "Linetype";
            linetypelayercol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewLayers.Columns.Add(linetypelayercol);
            DataGridViewTextBoxColumn lineweightlayercol = new DataGridViewTextBoxColumn();
            lineweightlayercol.HeaderText = "Lineweight";
            lineweightlayercol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewLayers.Columns.Add(lineweightlayercol);
            DataGridViewTextBoxColumn transparencylayercol = new DataGridViewTextBoxColumn();
            transparencylayercol.HeaderText = "Transparency";
            transparencylayercol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewLayers.Columns.Add(transparencylayercol);
            // The handle is at column 10, the last text column before the icon column.
            DataGridViewTextBoxColumn handlelayercol = new DataGridViewTextBoxColumn();
            handlelayercol.HeaderText = "Handle";
            handlelayercol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewLayers.Columns.Add(handlelayercol);
            // The properties icon column is added last, so rows can reach it as Columns.Count - 1,
            // which is 11 here.
            DataGridViewImageColumn imgpropcol = new DataGridViewImageColumn();
            imgpropcol.HeaderText = "";
            imgpropcol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewLayers.Columns.Add(imgpropcol);
            // Unlike the other grids, the layer grid leaves its icon column in Fill mode as well.
            this.dataGridViewLayers.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // Existing rows are removed before filling, so running the loop again does not
            // duplicate layer rows, though the columns above are still appended again.
            this.dataGridViewLayers.Rows.Clear();
            foreach (Layer i in LorveLiaControl.DXF.Layers.Items)
            {
                this.dataGridViewLayers.Rows.Add();
                // One Image variable is reused for every icon cell in the row, each branch setting
                // it just before its cell's Value is assigned.
                Image LayerstatusImg;
                // Row is taken once per layer and used for every cell write in this pass.
                int row = this.dataGridViewLayers.Rows.Count - 1;
                // The current layer is matched after trimming and lowercasing both names, so a
                // layer "Walls" matches a current layer of " walls ".
                if (i.Name.Trim().ToLower() == LorveLiaControl.DXF.CurrentLayer.Trim().ToLower())
                {
                    LayerstatusImg = this.imageListLayers.Images[4];
                    // Tag true marks this row as the current layer; every other row gets false, so
                    // at most the rows whose names match carry true.
                    this.dataGridViewLayers.Rows[row].Cells[0].Tag = true;
                    this.dataGridViewLayers.Rows[row].Cells[0].ToolTipText = "Current layer";
                }
                else
                {
                    LayerstatusImg = this.imageListLayers.Images[5];
                    this.dataGridViewLayers.Rows[row].Cells[0].Tag = false;
                    this.dataGridViewLayers.Rows[row].Cells[0].ToolTipText = "";
                }
                this.dataGridViewLayers.Rows[row].Cells[0].Value = LayerstatusImg;
                this.dataGridViewLayers.Rows[row].Cells[1].Value = i.Name;
                // Visible layers show image 0 and Tag true, hidden ones image 1 and Tag false.
                if (i.IsVisible)
                {
                    LayerstatusImg = this.imageListLayers.Images[0];
                    this.dataGridViewLayers.Rows[row].Cells[2].Tag = true;
                    this.dataGridViewLayers.Rows[row].Cells[2].ToolTipText = "Layer On";
                }
                else
                {
                    LayerstatusImg = this.imageListLayers.Images[1];
                    this.dataGridViewLayers.Rows[row].Cells[2].Tag = false;
                    this.dataGridViewLayers.Rows[row].Cells[2].ToolTipText = "Layer off";
                }
                this.dataGridViewLayers.Rows[row].Cells[2].Value = LayerstatusImg;
                // Frozen uses image 7 and unfrozen image 6, so the true state here takes the
                // higher index, unlike the On column.
                if (i.IsFrozen)
                {
                    LayerstatusImg = this.imageListLayers.Images[7];
                    this.dataGridViewLayers.Rows[row].Cells[3].Tag = true;
                    this.dataGridViewLayers.Rows[row].Cells[3].ToolTipText = "Layer is frozen";
                }
                else
                {
                    LayerstatusImg = this.imageListLayers.Images[6];
                    this.dataGridViewLayers.Rows[row].Cells[3].Tag = false;
                    this.dataGridViewLayers.Rows[row].Cells[3].ToolTipText = "Layer is not frozen";
                }
                this.dataGridViewLayers.Rows[row].Cells[3].Value = LayerstatusImg;
                // Locked takes image 3 and unlocked image 2.
                if (i.IsLocked)
                {
                    LayerstatusImg = this.imageListLayers.Images[3];
                    this.dataGridViewLayers.Rows[row].Cells[4].Tag = true;
                    this.dataGridViewLayers.Rows[row].Cells[4].ToolTipText = "Layer is locked";
                }
                else
                {
                    LayerstatusImg = this.imageListLayers.Images[2];
                    this.dataGridViewLayers.Rows[row].Cells[4].Tag = false;
                    this.dataGridViewLayers.Rows[row].Cells[4].ToolTipText = "Layer is not locked";
                }
                this.dataGridViewLayers.Rows[row].Cells[4].Value = LayerstatusImg;
                // Plotted layers show image 8, non-plotted ones image 9.
                if (i.Plot)
                {
                    LayerstatusImg = this.imageListLayers.Images[8];
                    this.dataGridViewLayers.Rows[row].Cells[5].Tag = true;
                    this.dataGridViewLayers.Rows[row].Cells[5].ToolTipText = "Layer is plotted";
                }
                else
                {
                    LayerstatusImg = this.imageListLayers.Images[9];
                    this.dataGridViewLayers.Rows[row].Cells[5].Tag = false;
                    this.dataGridViewLayers.Rows[row].Cells[5].ToolTipText = "Layer is not plotted";
                }
                this.dataGridViewLayers.Rows[row].Cells[5].Value = LayerstatusImg;
                // The cell shows the color's text form while the Tag keeps the color object
                // itself, so code reading the cell can get the value without parsing the text.
                this.dataGridViewLayers.Rows[row].Cells[6].Value = i.Color.ToString();
                this.dataGridViewLayers.Rows[row].Cells[6].Tag = i.Color;
                // The background is the layer's color converted with ToColor, and the contrast
                // check below reads it back from this style.
                this.dataGridViewLayers.Rows[row].Cells[6].Style.BackColor = i.Color.ToColor();
                // H, S and V receive the background's hue, saturation and value from
                // Global.ColorToHSV.
                double H, S, V;
                Global.ColorToHSV(this.dataGridViewLayers.Rows[row].Cells[6].Style.BackColor, out H, out S, out V);
                // Text turns white when V is at most 0.5 or H is 180 or more; for example V 0.4
                // gives white text at any hue, V 0.8 with H 60 keeps the default text color, and V
                // 0.8 with H 200 gives white.
                if (V <= 0.5 || H >= 180D)
                {
                    this.dataGridViewLayers.Rows[row].Cells[6].Style.ForeColor = Color.White;
                }
                // Linetype, lineweight, transparency and handle are stored as their ToString text,
                // so sorting these columns compares strings rather than numbers.
                this.dataGridViewLayers.Rows[row].Cells[7].Value = i.Linetype.ToString();
                this.dataGridViewLayers.Rows[row].Cells[8].Value = i.Lineweight.ToString();
                this.dataGridViewLayers.Rows[row].Cells[9].Value = i.Transparency.ToString();
                this.dataGridViewLayers.Rows[row].Cells[10].Value = i.Handle.ToString();
                // The last cell gets the same properties icon, "prop" tag and tooltip as the other
                // grids, addressed through the last row and last column index.
                this.dataGridViewLayers.Rows[this.dataGridViewLayers.Rows.Count - 1].Cells[
                    this.dataGridViewLayers.Columns.Count - 1].Value = this.imageList1.Images[3];
                this.dataGridViewLayers.Rows[this.dataGridViewLayers.Rows.Count - 1].Cells[
                    this.dataGridViewLayers.ColumnCount - 1].Tag = "prop";
                this.dataGridViewLayers.Rows[this.dataGridViewLayers.Rows.Count - 1].Cells[
                    this.dataGridViewLayers.ColumnCount - 1].ToolTipText = "Display properties";
            }
        }
        #endregion

        #region Views
        /// <summary>
        /// Builds the view grid: name, center point, width, height, handle and the icon column,
        /// then one row per saved view in the drawing's Views table.
        /// </summary>
        void ViewDrawingViewsInfo()
        {
            DataGridViewTextBoxColumn textcol1 = new DataGridViewTextBoxColumn();
            textcol1.HeaderText = "View Name";
            textcol1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            textcol1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewViews.Columns.Add(textcol1);
            DataGridViewTextBoxColumn textcol2 = new DataGridViewTextBoxColumn();
            textcol2.HeaderText = "Center";
            textcol2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewViews.Columns.Add(textcol2);
            DataGridViewTextBoxColumn textcol3 = new DataGridViewTextBoxColumn();
            textcol3.HeaderText = "Width";
            textcol3.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewViews.Columns.Add(textcol3);
            DataGridViewTextBoxColumn textcol4 = new DataGridViewTextBoxColumn();
            textcol4.HeaderText = "Height";
            textcol4.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewViews.Columns.Add(textcol4);
            DataGridViewTextBoxColumn textcol5 = new DataGridViewTextBoxColumn();
            textcol5.HeaderText = "Handle";
            textcol5.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewViews.Columns.Add(textcol5);
            DataGridViewImageColumn imgpropcol = new DataGridViewImageColumn();
            imgpropcol.HeaderText = "";
            imgpropcol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewViews.Columns.Add(imgpropcol);
            // The grid fills its width and the icon column is then fixed at 20 pixels, as in the
            // text style and UCS grids.
            this.dataGridViewViews.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewViews.Columns[this.dataGridViewViews.Columns.Count - 1].Width = 20;
            this.dataGridViewViews.Columns[this.dataGridViewViews.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            // The type is written as LorveLia.Tables.View because System.Windows.Forms also
            // defines a type named View, and both namespaces are imported at the top.
            foreach (LorveLia.Tables.View i in LorveLiaControl.DXF.Views.Items)
            {
                this.dataGridViewViews.Rows.Add();
                this.dataGridViewViews.Rows[this.dataGridViewViews.Rows.Count - 1].Cells[0].Value = i.Name;
                // The center point is written as three ToFormattedUnit results joined by
                // semicolons, X then Y then Z.
                this.dataGridViewViews.Rows[this.dataGridViewViews.Rows.Count - 1].Cells[1].Value = LorveLiaControl.DXF.ToFormattedUnit(i.Center.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(i.Center.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(i.Center.Z);
                // Width and height go through the same unit formatter as the coordinates, so all
                // numbers in the row follow one format.
                this.dataGridViewViews.Rows[this.dataGridViewViews.Rows.Count - 1].Cells[2].Value = LorveLiaControl.DXF.ToFormattedUnit(i.Width);
                this.dataGridViewViews.Rows[this.dataGridViewViews.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(i.Height);
                // The handle sits in column 4, which is the index dataGridViewViews_CellClick
                // reads back.
                this.dataGridViewViews.Rows[this.dataGridViewViews.Rows.Count - 1].Cells[4].Value = i.Handle;
                this.dataGridViewViews.Rows[this.dataGridViewViews.Rows.Count - 1].Cells[this.dataGridViewViews.Columns.Count - 1].Value = this.imageList1.Images[3];
                this.dataGridViewViews.Rows[this.dataGridViewViews.Rows.Count - 1].Cells[this.dataGridViewViews.ColumnCount - 1].Tag = "prop";
                this.dataGridViewViews.Rows[this.dataGridViewViews.Rows.Count - 1].Cells[this.dataGridViewViews.ColumnCount - 1].ToolTipText = "Display properties";
            }
        }
        /// <summary>
        /// Opens the properties dialog for the saved view whose icon cell was clicked, finding it
        /// by the handle in column 4.
        /// </summary>
        private void dataGridViewViews_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks give RowIndex -1 and are ignored before any cell is read.
            if (e.RowIndex < 0)
            {
                return;
            }
            // The tag test admits only the icon cell, leaving name, center and size cells inert.
            if (this.dataGridViewViews.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag != null && this.dataGridViewViews.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag.ToString() == "prop")
            {
                // Trimming the handle text keeps stray spaces from breaking the lookup in
                // GetObjectByHandle.
                string h = this.dataGridViewViews.Rows[e.RowIndex].Cells[4].Value.ToString().Trim();
                PropertiesForm pForm = new PropertiesForm();
                pForm.Text = "View Properties";
                pForm.myobject = LorveLiaControl.DXF.GetObjectByHandle(h);
                pForm.ObjectHandle = "";
                pForm.ShowDialog();
            }
        }
        #endregion
    }
}
