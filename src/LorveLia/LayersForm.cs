/*
 * Shows a dialog that lists a drawing's layers in a grid and lets the user set the current layer,
 * toggle visibility, freeze, lock and plot, and pick color, linetype, lineweight and transparency
 * for each layer. The caller fills layers, thisDXF, HeaderTexts, lineTypes and currentLayer before
 * the form loads; LayersForm_Load then builds ten columns and DisplayLayers adds one row per
 * layer. Edits stay in the grid until OK: on/off-style states sit in cell Tags as bools, the color
 * sits in the color cell's Tag, and text choices sit in cell Values, with redisplayGrid redrawing
 * icons from those Tags. ButtonOk_Click writes every row back onto the layers collection by name,
 * and adding a layer rebuilds the grid while keeping pending edits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorveLia.Collections;
using LorveLia.Tables;

namespace LorveLia
{
    internal partial class LayersForm : Form
    {

        #region Variables or fields

        /// <summary>
        /// Layer collection shown by DisplayLayers and written to by ButtonOk_Click, where each
        /// row's name cell is used as the key into it.
        /// </summary>
        internal Layers layers;
        /// <summary>
        /// Drawing that supplies the Linetypes lookup on OK, receives new layers, and has its
        /// Modified flag set when a color, linetype, lineweight or transparency is changed.
        /// </summary>
        internal DxfDocument thisDXF;
        /// <summary>
        /// Column headers and dialog titles, read at indices 0 through 9, so it must hold at least
        /// ten entries before the form loads.
        /// </summary>
        internal string[] HeaderTexts;
        /// <summary>
        /// Linetype names offered when the linetype cell is clicked; "ByLayer" and "ByBlock" are
        /// filtered out of the list shown.
        /// </summary>
        internal List<string> lineTypes;
        /// <summary>
        /// Set to true by any click on a data row, whatever the column and whether or not a value
        /// changes, and after a layer is added.
        /// </summary>
        internal bool bufferModified;
        /// <summary>
        /// Name of the current layer, matched case-insensitively after trimming when rows are
        /// built, and replaced on OK by the name of the row whose current flag is set; it keeps its
        /// old value if no row has the flag.
        /// </summary>
        internal string currentLayer = "";

        #endregion

        /// <summary>
        /// The public fields above are not set here, so the caller must assign them before showing
        /// the form, because LayersForm_Load reads them at once.
        /// </summary>
        internal LayersForm()
        {
            InitializeComponent();
        }

        #region Handles


        private void LayersForm_Load(object sender, EventArgs e)
        {
            // Columns are added in a fixed order that DisplayLayers, the click handler and
            // ButtonOk_Click address by index: 0 current, 1 name, 2 on/off, 3 freeze, 4 lock, 5
            // plot, 6 color, 7 linetype, 8 lineweight, 9 transparency.
            DataGridViewImageColumn col;
            col = new DataGridViewImageColumn();
            col.HeaderText = HeaderTexts[0];
            col.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView1.Columns.Add(col);

            DataGridViewTextBoxColumn col1;
            col1 = new DataGridViewTextBoxColumn();
            col1.HeaderText = HeaderTexts[1];
            col1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView1.Columns.Add(col1);

            DataGridViewImageColumn col2;
            col2 = new DataGridViewImageColumn();
            col2.HeaderText = HeaderTexts[2];
            col2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView1.Columns.Add(col2);

            DataGridViewImageColumn col3;
            col3 = new DataGridViewImageColumn();
            col3.HeaderText = HeaderTexts[3];
            col3.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView1.Columns.Add(col3);

            DataGridViewImageColumn col4;
            col4 = new DataGridViewImageColumn();
            col4.HeaderText = HeaderTexts[4];
            col4.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView1.Columns.Add(col4);

            DataGridViewImageColumn col5;
            col5 = new DataGridViewImageColumn();
            col5.HeaderText = HeaderTexts[5];
            col5.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView1.Columns.Add(col5);

            DataGridViewTextBoxColumn col6;
            col6 = new DataGridViewTextBoxColumn();
            col6.HeaderText = HeaderTexts[6];
            col6.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView1.Columns.Add(col6);

            DataGridViewTextBoxColumn col7;
            col7 = new DataGridViewTextBoxColumn();
            col7.HeaderText = HeaderTexts[7];
            col7.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView1.Columns.Add(col7);

            DataGridViewTextBoxColumn col8;
            col8 = new DataGridViewTextBoxColumn();
            col8.HeaderText = HeaderTexts[8];
            col8.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView1.Columns.Add(col8);

            DataGridViewTextBoxColumn col9;
            col9 = new DataGridViewTextBoxColumn();
            col9.HeaderText = HeaderTexts[9];
            col9.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView1.Columns.Add(col9);



            // Giving rows the grid's background color together with the absence of cell borders
            // makes the grid read as a plain list.
            dataGridView1.RowsDefaultCellStyle.BackColor = dataGridView1.BackgroundColor;
            dataGridView1.AllowUserToResizeRows = false;
            dataGridView1.CellBorderStyle = DataGridViewCellBorderStyle.None;
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

            // Rows can only be filled once all ten columns exist, since DisplayLayers writes to
            // Cells[0] through Cells[9].
            DisplayLayers();
            resizeCtrl();
        }

        private void resizeCtrl()
        {

        }

        /// <summary>
        /// Rebuilds the grid from layers, clearing every existing row first, so any unsaved grid
        /// edits are lost unless the caller snapshots and restores them as buttonAddLayer_Click
        /// does.
        /// </summary>
        private void DisplayLayers()
        {
            dataGridView1.Rows.Clear();
            foreach (Layer item in layers)
            {
                dataGridView1.Rows.Add();

                Image img;
                // AllowUserToAddRows is false, so the grid has no trailing new-row placeholder and
                // the row just added is always the last one.
                int row = dataGridView1.Rows.Count - 1;
                // Both names are trimmed and lower-cased, so " Walls" and "walls" count as the
                // same layer when choosing the current-layer icon.
                if (item.Name.Trim().ToLower() == currentLayer.Trim().ToLower())
                {
                    // Image indices follow the keys set on imageList1: 4 current, 5 plain layer,
                    // 0/1 on/off, 7/6 frozen/unfrozen, 3/2 locked/unlocked, 8/9 plot on/off.
                    img = this.imageList1.Images[4];
                    // The bool Tag is the actual state; the image and tooltip are derived from it,
                    // and redisplayGrid and ButtonOk_Click read only the Tag.
                    dataGridView1.Rows[row].Cells[0].Tag = true;
                    dataGridView1.Rows[row].Cells[0].ToolTipText = "Current layer";
                }
                else
                {
                    img = this.imageList1.Images[5];
                    dataGridView1.Rows[row].Cells[0].Tag = false;
                    dataGridView1.Rows[row].Cells[0].ToolTipText = "Set current layer";
                }
                dataGridView1.Rows[row].Cells[0].Value= img;


                dataGridView1.Rows[row].Cells[1].Value = item.Name;


                if (item.IsVisible)
                {
                    img = this.imageList1.Images[0];
                    dataGridView1.Rows[row].Cells[2].Tag = true;
                    dataGridView1.Rows[row].Cells[2].ToolTipText = "Switch Off";
                }
                else
                {
                    img = this.imageList1.Images[1];
                    dataGridView1.Rows[row].Cells[2].Tag = false;
                    dataGridView1.Rows[row].Cells[2].ToolTipText = "Switch On";
                }
                dataGridView1.Rows[row].Cells[2].Value = img;

                if (item.IsFrozen)
                {
                    img = this.imageList1.Images[7];
                    dataGridView1.Rows[row].Cells[3].Tag = true;
                    dataGridView1.Rows[row].Cells[3].ToolTipText = "Unfrozen";
                }
                else
                {
                    img = this.imageList1.Images[6];
                    dataGridView1.Rows[row].Cells[3].Tag = false;
                    dataGridView1.Rows[row].Cells[3].ToolTipText = "Frozen";
                }
                dataGridView1.Rows[row].Cells[3].Value = img;

                if (item.IsLocked)
                {
                    img = this.imageList1.Images[3];
                    dataGridView1.Rows[row].Cells[4].Tag = true;
                    dataGridView1.Rows[row].Cells[4].ToolTipText = "Unlock";
                }
                else
                {
                    img = this.imageList1.Images[2];
                    dataGridView1.Rows[row].Cells[4].Tag = false;
                    dataGridView1.Rows[row].Cells[4].ToolTipText = "Lock";
                }
                dataGridView1.Rows[row].Cells[4].Value = img;

                if (item.Plot)
                {
                    img = this.imageList1.Images[8];
                    dataGridView1.Rows[row].Cells[5].Tag = true;
                    dataGridView1.Rows[row].Cells[5].ToolTipText = "Plot off";
                }
                else
                {
                    img = this.imageList1.Images[9];
                    dataGridView1.Rows[row].Cells[5].Tag = false;
                    dataGridView1.Rows[row].Cells[5].ToolTipText = "Plot on";
                }
                dataGridView1.Rows[row].Cells[5].Value = img;


                // The color cell shows the color as text, keeps the color object itself in Tag for
                // the palette dialog and ButtonOk_Click, and paints its background in that color.
                dataGridView1.Rows[row].Cells[6].Value = item.Color.ToString();
                dataGridView1.Rows[row].Cells[6].Tag = item.Color;
                dataGridView1.Rows[row].Cells[6].Style.BackColor = item.Color.ToColor();
                double hue;
                double saturation;
                double value;
                Global.ColorToHSV(dataGridView1.Rows[row].Cells[6].Style.BackColor, out hue, out saturation, out value);
                // Picks a readable text color for the painted background: a hue of 180 or more
                // gets white text whatever its value, and so does a value of 0.5 or less; for
                // example, a hue of 60 with a value of 0.9 gets black text.
                if (value <= 0.5 || hue >= 180)
                {
                    dataGridView1.Rows[row].Cells[6].Style.ForeColor = Color.White;
                }
                else
                {
                    dataGridView1.Rows[row].Cells[6].Style.ForeColor = Color.Black;
                }

                // Linetype, lineweight and transparency are kept only as strings in Value;
                // ButtonOk_Click turns them back into objects by linetype lookup, enum parse and
                // Int16 conversion.
                dataGridView1.Rows[row].Cells[7].Value = item.Linetype.ToString();

                dataGridView1.Rows[row].Cells[8].Value = item.Lineweight.ToString();

                dataGridView1.Rows[row].Cells[9].Value = item.Transparency.ToString();

            }
        }

        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles a click on a grid cell: boolean columns toggle their Tag and redraw, while
        /// color, linetype, lineweight and transparency open a picker and store the choice in the
        /// row.
        /// </summary>
        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A row index of -1 is a header click, which changes nothing.
            if (e.RowIndex < 0)
            {
                return;
            }
            bufferModified = true;
            switch (e.ColumnIndex)
            {

                // Works like a radio button: every row's current flag is cleared before the
                // clicked row's flag is set, so exactly one row ends up current.
                case 0: // current layer
                    for (int i = 0; i < dataGridView1.Rows.Count; i++)
                    {
                        dataGridView1.Rows[i].Cells[0].Tag = false;
                    }
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag = true;
                    redisplayGrid();
                    break;
                case 2: // on/off
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag = !(bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag;
                    redisplayGrid();
                    break;
                case 3: // freeze (not possible for current layer)
                    // The freeze flag changes only if this row is not marked current, though the
                    // grid is redrawn either way.
                    if (!(bool)dataGridView1.Rows[e.RowIndex].Cells[0].Tag)
                    {
                        dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag = !(bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag;
                    }
                    redisplayGrid();
                    break;
                case 4: // Lock
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag = !(bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag;
                    redisplayGrid();
                    break;
                case 5: // Plot
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag = !(bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag;
                    redisplayGrid();
                    break;
                case 6: // Layer color
                    // The palette is opened through the static LorveLiaControl.myDXF, starting
                    // from the color held in the cell Tag; the row is updated only when the
                    // returned color differs by the != operator.
                    AciColor cc = (AciColor)dataGridView1.Rows[e.RowIndex].Cells[6].Tag;
                    AciColor c = LorveLiaControl.myDXF.ShowPalette(cc,true);
                    if (cc != c)
                    {
                        dataGridView1.Rows[e.RowIndex].Cells[6].Value = c.ToString();
                        dataGridView1.Rows[e.RowIndex].Cells[6].Tag = c;
                        dataGridView1.Rows[e.RowIndex].Cells[6].Style.BackColor = c.ToColor();

                        double hue;
                        double saturation;
                        double value;
                        // Same contrast rule as in DisplayLayers, applied to the new background
                        // color.
                        Global.ColorToHSV(dataGridView1.Rows[e.RowIndex].Cells[6].Style.BackColor, out hue, out saturation, out value);
                        if (value <= 0.5 || hue >= 180)
                        {
                            dataGridView1.Rows[e.RowIndex].Cells[6].Style.ForeColor = Color.White;
                        }
                        else
                        {
                            dataGridView1.Rows[e.RowIndex].Cells[6].Style.ForeColor = Color.Black;
                        }
                        thisDXF.Modified = true;
                        redisplayGrid();
                    }
                    break;
                case 7: // linetype
                    {
                        // The old value is kept so that the dialog can preselect it and so that
                        // picking the same entry again leaves the row and the Modified flag
                        // unchanged.
                        string oldLineType = dataGridView1.Rows[e.RowIndex].Cells[7].Value.ToString();
                        // LinetypeForm serves as a general single-choice picker here and in the
                        // lineweight and transparency cases, with its combo box refilled for each.
                        LinetypeForm form1 = new LinetypeForm();
                        form1.Text = HeaderTexts[7];
                        form1.ComboBoxLinetypeNames.Items.Clear();
                        foreach (string item in lineTypes)
                        {
                            if (item != "ByLayer" && item != "ByBlock")
                            {
                                form1.ComboBoxLinetypeNames.Items.Add(item);
                            }
                        }
                        if (oldLineType != "")
                        {
                            // FindString matches the first item that starts with the text,
                            // ignoring case, so a longer name listed earlier can be preselected;
                            // it returns -1 when nothing matches, which leaves no item selected.
                            form1.ComboBoxLinetypeNames.SelectedIndex = form1.ComboBoxLinetypeNames.FindString(oldLineType);
                        }
                        // The change is kept only on OK with text that differs from the old value;
                        // the chosen text is stored as-is in the cell.
                        if (form1.ShowDialog() == DialogResult.OK && oldLineType != form1.ComboBoxLinetypeNames.Text)
                        {
                            oldLineType = form1.ComboBoxLinetypeNames.Text;
                            dataGridView1.Rows[e.RowIndex].Cells[7].Value = oldLineType;
                            thisDXF.Modified = true;
                            redisplayGrid();
                        }

                        break;
                    }
                case 8: // Lineweight
                    {
                        string oldlw = dataGridView1.Rows[e.RowIndex].Cells[8].Value.ToString();
                        LinetypeForm form1 = new LinetypeForm();
                        form1.ButtonCancel.Text = ButtonCancel.Text;
                        form1.ButtonOk.Text = ButtonOk.Text;
                        form1.Text = HeaderTexts[8];
                        form1.ComboBoxLinetypeNames.Items.Clear();
                        // Lists every Lineweight enum member by name, which matches what
                        // DisplayLayers wrote and what Enum.Parse in ButtonOk_Click expects.
                        List<Lineweight> weigthList = Enum.GetValues(typeof(Lineweight)).Cast<Lineweight>().ToList();
                        foreach (Lineweight item in weigthList)
                        {
                            form1.ComboBoxLinetypeNames.Items.Add(item.ToString());
                        }
                        if (oldlw != "")
                        {
                            form1.ComboBoxLinetypeNames.SelectedIndex = form1.ComboBoxLinetypeNames.FindString(oldlw);
                        }
                        if (form1.ShowDialog() == DialogResult.OK && oldlw != form1.ComboBoxLinetypeNames.Text)
                        {
                            oldlw = form1.ComboBoxLinetypeNames.Text;
                            dataGridView1.Rows[e.RowIndex].Cells[8].Value = oldlw;
                            thisDXF.Modified = true;
                            redisplayGrid();
                        }
                        break;
                    }
                case 9: // Transparency
                    {
                        string oldLT = dataGridView1.Rows[e.RowIndex].Cells[9].Value.ToString();
                        LinetypeForm form1 = new LinetypeForm();
                        form1.ButtonCancel.Text = ButtonCancel.Text;
                        form1.ButtonOk.Text = ButtonOk.Text;
                        form1.Text = HeaderTexts[9];
                        form1.ComboBoxLinetypeNames.Items.Clear();
                        // Offers the ten values 0, 10, 20 and so on up to 90.
                        for (int i = 0; i < 100; i += 10)
                        {
                            form1.ComboBoxLinetypeNames.Items.Add(i.ToString());
                        }
                        if (oldLT != "")
                        {
                            form1.ComboBoxLinetypeNames.SelectedIndex = form1.ComboBoxLinetypeNames.FindString(oldLT);
                        }
                        if (form1.ShowDialog() == DialogResult.OK && oldLT != form1.ComboBoxLinetypeNames.Text)
                        {
                            oldLT = form1.ComboBoxLinetypeNames.Text;
                            dataGridView1.Rows[e.RowIndex].Cells[9].Value = oldLT;
                            thisDXF.Modified = true;
                            redisplayGrid();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Redraws the icon and tooltip of cells 0, 2, 3, 4 and 5 on every row from their bool
        /// Tags; the color, linetype, lineweight and transparency cells are updated directly by
        /// their handlers instead. Each of those Tags must already hold a bool, or the cast throws.
        /// </summary>
        private void redisplayGrid()
        {
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                if ((bool)dataGridView1.Rows[i].Cells[0].Tag) //current
                {
                    dataGridView1.Rows[i].Cells[0].Value = imageList1.Images[4]; ;
                    dataGridView1.Rows[i].Cells[0].ToolTipText = "Current layer";
                }
                else
                {
                    dataGridView1.Rows[i].Cells[0].Value = imageList1.Images[5];
                    dataGridView1.Rows[i].Cells[0].ToolTipText = "Set current layer";
                }
                if ((bool)dataGridView1.Rows[i].Cells[2].Tag) // on/off
                {
                    dataGridView1.Rows[i].Cells[2].Value = imageList1.Images[0];
                    dataGridView1.Rows[i].Cells[2].ToolTipText = "Switch Off";
                }
                else
                {
                    dataGridView1.Rows[i].Cells[2].Value = imageList1.Images[1];
                    dataGridView1.Rows[i].Cells[2].ToolTipText = "Switch On";
                }
                if ((bool)dataGridView1.Rows[i].Cells[3].Tag) // freeze
                {
                    dataGridView1.Rows[i].Cells[3].Value = imageList1.Images[7];
                    dataGridView1.Rows[i].Cells[3].ToolTipText = "Unfrozen";
                }
                else
                {
                    dataGridView1.Rows[i].Cells[3].Value = imageList1.Images[6];
                    dataGridView1.Rows[i].Cells[3].ToolTipText = "Frozen";
                }
                if ((bool)dataGridView1.Rows[i].Cells[4].Tag) // Lock
                {
                    dataGridView1.Rows[i].Cells[4].Value = imageList1.Images[3];
                    dataGridView1.Rows[i].Cells[4].ToolTipText = "Unlock";
                }
                else
                {
                    dataGridView1.Rows[i].Cells[4].Value = imageList1.Images[2];
                    dataGridView1.Rows[i].Cells[4].ToolTipText = "Lock";
                }
                if ((bool)dataGridView1.Rows[i].Cells[5].Tag) // Plot
                {
                    dataGridView1.Rows[i].Cells[5].Value = imageList1.Images[8];
                    dataGridView1.Rows[i].Cells[5].ToolTipText = "Plot off";
                }
                else
                {
                    dataGridView1.Rows[i].Cells[5].Value = imageList1.Images[9];
                    dataGridView1.Rows[i].Cells[5].ToolTipText = "Plot on";
                }
            }
        }

        /// <summary>
        /// Runs before the dialog closes with the OK result set on this button, and copies each
        /// row's state onto the layer whose name is in cell 1.
        /// </summary>
        private void ButtonOk_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                if ((bool)dataGridView1.Rows[i].Cells[0].Tag) //current
                {
                    currentLayer = (string)dataGridView1.Rows[i].Cells[1].Value;
                }
                layers[(string)dataGridView1.Rows[i].Cells[1].Value].IsVisible = (bool)dataGridView1.Rows[i].Cells[2].Tag;
                layers[(string)dataGridView1.Rows[i].Cells[1].Value].IsFrozen = (bool)dataGridView1.Rows[i].Cells[3].Tag;
                layers[(string)dataGridView1.Rows[i].Cells[1].Value].IsLocked = (bool)dataGridView1.Rows[i].Cells[4].Tag;
                layers[(string)dataGridView1.Rows[i].Cells[1].Value].Plot = (bool)dataGridView1.Rows[i].Cells[5].Tag;
                layers[(string)dataGridView1.Rows[i].Cells[1].Value].Color = (AciColor)dataGridView1.Rows[i].Cells[6].Tag;
                // The linetype name in the cell is looked up in the drawing's Linetypes collection
                // and the result is assigned to the layer.
                layers[(string)dataGridView1.Rows[i].Cells[1].Value].Linetype = thisDXF.Linetypes[dataGridView1.Rows[i].Cells[7].Value.ToString()];
                Lineweight lw;
                // Enum.Parse needs the cell to hold a Lineweight member name, which both
                // DisplayLayers and the lineweight picker supply.
                lw = (Lineweight)Enum.Parse(typeof(Lineweight), dataGridView1.Rows[i].Cells[8].Value.ToString());
                layers[(string)dataGridView1.Rows[i].Cells[1].Value].Lineweight = lw;
                string val = dataGridView1.Rows[i].Cells[9].Value.ToString();
                // "ByBlock" is stored as 0; any other text must convert to an Int16, and
                // non-numeric text makes Convert.ToInt16 throw.
                if (val == "ByBlock") val = "0";
                layers[(string)dataGridView1.Rows[i].Cells[1].Value].Transparency.Value = Convert.ToInt16(val);
            }
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Asks for a layer name, adds the layer to the drawing if it is new, then rebuilds the
        /// grid while carrying over the edits not yet saved with OK.
        /// </summary>
        private void buttonAddLayer_Click(object sender, EventArgs e)
        {
            InputDialog thisAction = new InputDialog();
            thisAction.ButtonCancel.Text = ButtonCancel.Text;
            thisAction.ButtonOk.Text = ButtonOk.Text;
            thisAction.textBox1.Text = "";
            thisAction.label1.Text = HeaderTexts[1];
            thisAction.Text = Text;
            thisAction.ForceNumeric = false;
            // These assignments replace the button texts set from this form's buttons a few lines
            // above, so the LorveLiaControl.myDXF texts are the ones shown.
            thisAction.ButtonCancel.Text = LorveLiaControl.myDXF.LayersDialogButtonCancelText;
            thisAction.ButtonOk.Text = LorveLiaControl.myDXF.LayersDialogButtoOkText;
            if (thisAction.ShowDialog() == DialogResult.OK)
            {
                bool exist = false;
                // The duplicate check trims and lower-cases both names, so "Walls " is refused
                // when "walls" exists; an empty or blank name is refused by the next test.
                foreach (Layer item in thisDXF.Layers)
                {
                    if (item.Name.Trim().ToLower() == thisAction.textBox1.Text.Trim().ToLower())
                    {
                        exist = true;
                        break;
                    }
                }
                if (!exist && thisAction.textBox1.Text.Trim() != "" && thisDXF != null)
                {
                    if (!thisDXF.Layers.Contains(thisAction.textBox1.Text.Trim()))
                    {
                        Layer tempUcs = new Layer(thisAction.textBox1.Text.Trim());
                        thisDXF.Layers.Add(tempUcs);
                    }
                    // Snapshot of every row before the rebuild, keyed by layer name; each cell
                    // takes three slots (Tag, Value, a copy of Style), so a ten-cell row uses a
                    // 30-element array with the color cell, k = 6, at slots 18, 19 and 20.
                    Dictionary<string, object[]> pending = new Dictionary<string, object[]>();
                    foreach (DataGridViewRow r in dataGridView1.Rows)
                    {
                        object[] state = new object[r.Cells.Count * 3];
                        for (int k = 0; k < r.Cells.Count; k++)
                        {
                            state[3 * k] = r.Cells[k].Tag;
                            state[3 * k + 1] = r.Cells[k].Value;
                            // The copy constructor keeps the color cell's background and text
                            // colors independently of the style objects of the rows that are about
                            // to be cleared.
                            state[3 * k + 2] = new DataGridViewCellStyle(r.Cells[k].Style);
                        }
                        // If two rows had the same name, the later one would replace the earlier
                        // entry.
                        pending[(string)r.Cells[1].Value] = state;
                    }
                    // Rebuilding from layers drops every row, which is why the snapshot above is
                    // needed to keep unsaved toggles and choices.
                    DisplayLayers();
                    foreach (DataGridViewRow r in dataGridView1.Rows)
                    {
                        object[] state;
                        // Rows whose names were in the snapshot get back their edited Tag, Value
                        // and Style for every cell.
                        if (pending.TryGetValue((string)r.Cells[1].Value, out state))
                        {
                            for (int k = 0; k < r.Cells.Count; k++)
                            {
                                r.Cells[k].Tag = state[3 * k];
                                r.Cells[k].Value = state[3 * k + 1];
                                r.Cells[k].Style = (DataGridViewCellStyle)state[3 * k + 2];
                            }
                        }
                        else
                        {
                            // A row that was not in the grid before has its current flag cleared,
                            // so the current mark stays on the row chosen before the rebuild.
                            r.Cells[0].Tag = false;
                        }
                    }
                    // Icons must be redrawn because the restored Tags may differ from the images
                    // DisplayLayers put in place.
                    redisplayGrid();
                    bufferModified = true;
                }
            }
        }

        private void LayersForm_Resize(object sender, EventArgs e)
        {
            resizeCtrl();
        }

        /// <summary>
        /// Clears any highlighted row whenever it runs.
        /// </summary>
        private void dataGridView1_SelectionChanged_1(object sender, EventArgs e)
        {
            dataGridView1.ClearSelection();
        }

        #endregion
    }
}
