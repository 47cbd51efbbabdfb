/*
 * Fills the info form's grids with data from LorveLiaControl.DXF: header variables, custom
 * properties, dimension styles and application registries. Each View method adds its own columns,
 * then adds one row per item and fills that row through the index Rows.Count - 1. Rows in the
 * dimension style and application registry grids end in an icon cell tagged "prop". The CellClick
 * handlers for those grids, and for the line type and class grids, read a handle from a fixed
 * column of the clicked row and open a modal PropertiesForm on the object found by that handle.
 * The SelectionChanged handlers clear each grid's selection, so no row stays highlighted.
 */
using LorveLia.Units;
using LorveLia.Tables;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorveLia
{
    internal partial class DXFInfoForm : Form
    {
        /// <summary>
        /// Fills dataGridViewHeader with one label/value row for each drawing setting, read from
        /// LorveLiaControl.DXF and its DrawingVariables. The two columns are added on every call,
        /// so the method expects an empty grid and a single call. Each row is reached through
        /// Rows[Rows.Count - 1], which is the row just added only while the grid keeps no trailing
        /// new-row placeholder.
        /// </summary>
        private void ViewDrawingHeaderInfo()
        {
            // description column
            DataGridViewTextBoxColumn t1 = new DataGridViewTextBoxColumn();
            // Both header texts are empty, so the grid shows a label column and a value column
            // with no captions.
            t1.HeaderText = "";
            t1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewHeader.Columns.Add(t1);

            // value column
            DataGridViewTextBoxColumn t = new DataGridViewTextBoxColumn();
            t.HeaderText = "";
            t.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
            // The column's own Fill mode takes precedence over the grid-wide AllCells mode set
            // below. The label column is therefore sized to its text, and the value column takes
            // whatever width remains.
            t.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewHeader.Columns.Add(t);

            dataGridViewHeader.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

            // Each setting follows the same three steps: add a row, write the label into cell 0,
            // then write the value into cell 1.
            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Units formats";

            // h, s and v receive the outputs of Global.ColorToHSV for the current color further
            // down. Only h and v are tested.
            double h, s, v;
            LinearUnitType unitType = LorveLiaControl.DXF.DrawingVariables.LUnits;
            // The switch has no default, so a unit type outside the six listed cases leaves the
            // value cell empty.
            switch (unitType)
            {
                case LinearUnitType.Architectural:
                    dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "Architectural";
                    break;
                case LinearUnitType.Engineering:
                    dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "Engineering";
                    break;
                case LinearUnitType.Fractional:
                    dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "Fractional";
                    break;
                case LinearUnitType.Decimal:
                    dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "Decimal";
                    break;
                case LinearUnitType.Scientific:
                    dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "Scientific";
                    break;
                case LinearUnitType.WindowsDesktop:
                    dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "Windows desktop";
                    break;
            }

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Units precision";
            // The precision is shown as its raw number through ToString, not as a format name.
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = LorveLiaControl.DXF.DrawingVariables.LUprec.ToString();

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Units formats for angles";
            // As with linear units, an angle unit type that is not listed leaves the value cell
            // empty.
            switch (LorveLiaControl.DXF.DrawingVariables.AUnits)
            {
                case AngleUnitType.DecimalDegrees:
                    dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "Decimal degrees";
                    break;
                case AngleUnitType.DegreesMinutesSeconds:
                    dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "Degrees/Minutes/Seconds";
                    break;
                case AngleUnitType.Gradians:
                    dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "Gradians";
                    break;
                case AngleUnitType.Radians:
                    dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "Radians";
                    break;
                case AngleUnitType.SurveyorUnits:
                    dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "Surveyor's units";
                    break;
            }

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Units precision for angles";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = LorveLiaControl.DXF.DrawingVariables.AUprec.ToString();

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Angles direction";
            // Only CW is tested, so every other Angdir value is shown as "Counterclockwise".
            if (LorveLiaControl.DXF.DrawingVariables.Angdir == AngleDirection.CW)
            {
                dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "Clockwise";
            }
            else
            {
                dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "Counterclockwise";
            }

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Current dimension style name";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = LorveLiaControl.DXF.DrawingVariables.DimStyle;

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Curren color";
            // The cell holds the color object itself, and the grid displays that object's ToString
            // text.
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = LorveLiaControl.DXF.CurrentColor;
            // The background is painted with the color itself, so the value cell doubles as a
            // color swatch.
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Style.BackColor = LorveLiaControl.DXF.CurrentColor.ToColor();
            Global.ColorToHSV(dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Style.BackColor, out h, out s, out v);
            // White text is used when either test holds; otherwise the default fore color stays.
            // With v = 0.3, the first test holds and the text is white. With v = 0.9 and h = 60,
            // neither test holds. With v = 0.9 and h = 240, the second test holds.
            if (v <= 0.5 || h >= 180)
            {
                dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Style.ForeColor = Color.White;
            }
            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Curren elevation";
            // The cell shows the value formatted by ToFormattedUnit, while the tooltip carries the
            // raw number's ToString. The unformatted value can therefore still be read on hover.
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.CurrentElevation);
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].ToolTipText = LorveLiaControl.DXF.CurrentElevation.ToString();

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Current thickness";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value =
            LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.CurrentThickness);
            // Same split as the elevation row: formatted text in the cell, raw number in the
            // tooltip.
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].ToolTipText = LorveLiaControl.DXF.CurrentThickness.ToString();

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Current layer";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = LorveLiaControl.DXF.CurrentLayer;

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Current line type";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = LorveLiaControl.DXF.CurrentLineTypeName;

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Current line type scale";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value =
             LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.CurrentLineTypeScale);

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Current text style";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = LorveLiaControl.DXF.CurrentTextStyle;

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Current text size";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value =
            LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.CurrentTextSize);
            // Text size follows the same pattern: formatted value shown, raw value in the tooltip.
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].ToolTipText = LorveLiaControl.DXF.CurrentTextSize.ToString();

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Current lineweight";
            // The lineweight's cell and tooltip both use ToString, so the tooltip repeats the cell
            // text.
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value =
             LorveLiaControl.DXF.DrawingVariables.CeLweight.ToString();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].ToolTipText = LorveLiaControl.DXF.DrawingVariables.CeLweight.ToString();

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Fillet radius";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value =
            LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.FilletRad);
            // The fillet radius and the chamfer rows below all show the ToFormattedUnit text in
            // the cell and the raw ToString value in the tooltip.
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].ToolTipText = LorveLiaControl.DXF.DrawingVariables.FilletRad.ToString();

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "First chamfer distance";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value =
             LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.CHAMFERA);
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].ToolTipText = LorveLiaControl.DXF.DrawingVariables.CHAMFERA.ToString();

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Second chamfer distance";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value =
             LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.CHAMFERB);
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].ToolTipText = LorveLiaControl.DXF.DrawingVariables.CHAMFERB.ToString();

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Chamfer length";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value =
             LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.CHAMFERC);
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].ToolTipText = LorveLiaControl.DXF.DrawingVariables.CHAMFERC.ToString();

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Chamfer angle";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value =
            LorveLiaControl.DXF.ToFormattedUnit(LorveLiaControl.DXF.DrawingVariables.CHAMFERD);
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].ToolTipText = LorveLiaControl.DXF.DrawingVariables.CHAMFERD.ToString();

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Lineweights display";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value =
             LorveLiaControl.DXF.DrawingVariables.LwDisplay.ToString();

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Plot style type";
            // The plot style type is an integer code mapped to text. Codes other than 0 to 3 leave
            // the value cell empty.
            switch (LorveLiaControl.DXF.DrawingVariables.CEPSNTYPE)
            {
                case 0:
                    dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "0 - BYLAYER";
                    break;
                case 1:
                    dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "1 - BYBLOCK";
                    break;
                case 2:
                    dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = "2 - by dictionary default";
                    break;
                case 3:
                    dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value =
                        "3 - by object ID/handle: " + LorveLiaControl.DXF.DrawingVariables.CEPSNID;
                    break;
            }

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Insunits value";
            // Insertion units, point display mode and point display size are shown by plain
            // ToString, with the same text repeated as the tooltip.
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = LorveLiaControl.DXF.DrawingVariables.InsUnits.ToString();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].ToolTipText = LorveLiaControl.DXF.DrawingVariables.InsUnits.ToString();

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Point display mode";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = LorveLiaControl.DXF.DrawingVariables.PdMode.ToString();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].ToolTipText = LorveLiaControl.DXF.DrawingVariables.PdMode.ToString();

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "Point display size";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value = LorveLiaControl.DXF.DrawingVariables.PdSize.ToString();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].ToolTipText = LorveLiaControl.DXF.DrawingVariables.PdSize.ToString();

            dataGridViewHeader.Rows.Add();
            // The GUIDs are also put in the tooltip, so a GUID clipped by a narrow column can
            // still be read in full on hover.
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "FINGERPRINTGUID";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value =
             LorveLiaControl.DXF.DrawingVariables.FINGERPRINTGUID.ToString();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].ToolTipText = LorveLiaControl.DXF.DrawingVariables.FINGERPRINTGUID.ToString();

            dataGridViewHeader.Rows.Add();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[0].Value = "VERSIONGUID";
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].Value =
             LorveLiaControl.DXF.DrawingVariables.VERSIONGUID.ToString();
            dataGridViewHeader.Rows[dataGridViewHeader.Rows.Count - 1].Cells[1].ToolTipText = LorveLiaControl.DXF.DrawingVariables.VERSIONGUID.ToString();
        }

        /// <summary>
        /// Fills dataGridViewCustomProp with one Name/Value row per entry of
        /// DrawingVariables.CustomProperties, in the order the collection enumerates them. With no
        /// entries, nothing is added, not even columns, so the grid stays blank.
        /// </summary>
        private void ViewDrawingHeaderInfoCustomProperties()
        {
            if (LorveLiaControl.DXF.DrawingVariables.CustomProperties.Count > 0)
            {
                // tag column
                DataGridViewTextBoxColumn vc1 = new DataGridViewTextBoxColumn();
                vc1.HeaderText = "Name";
                vc1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                // Sorting is turned off on both columns, so rows keep the enumeration order and
                // cannot be reordered by a header click.
                vc1.SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridViewCustomProp.Columns.Add(vc1);

                // value column
                DataGridViewTextBoxColumn vc = new DataGridViewTextBoxColumn();
                vc.HeaderText = "Value";
                vc.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                vc.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                vc.SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridViewCustomProp.Columns.Add(vc);

                dataGridViewCustomProp.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

                // Each entry's Key and Value are written as text through ToString into a newly
                // added last row.
                foreach (var k in LorveLiaControl.DXF.DrawingVariables.CustomProperties)
                {
                    dataGridViewCustomProp.Rows.Add();
                    dataGridViewCustomProp.Rows[dataGridViewCustomProp.Rows.Count - 1].Cells[0].Value = k.Key.ToString();
                    dataGridViewCustomProp.Rows[dataGridViewCustomProp.Rows.Count - 1].Cells[1].Value = k.Value.ToString();
                }
            }
        }

        /// <summary>
        /// Clearing the selection on every change keeps the grid from showing a highlighted row.
        /// The handlers below repeat this for each grid. Cell clicks still raise CellClick, so the
        /// icon handlers keep working.
        /// </summary>
        private void dataGridViewDrawing_SelectionChanged(object sender, EventArgs e)
        {
            dataGridViewDrawing.ClearSelection();
        }

        private void dataGridViewHeader_SelectionChanged(object sender, EventArgs e)
        {
            dataGridViewHeader.ClearSelection();
        }

        private void DataGridViewClasses_SelectionChanged(object sender, EventArgs e)
        {
            DataGridViewClasses.ClearSelection();
        }

        private void DataGridViewLtypes_SelectionChanged(object sender, EventArgs e)
        {
            DataGridViewLtypes.ClearSelection();
        }

        private void dataGridViewBlocks_SelectionChanged(object sender, EventArgs e)
        {
            dataGridViewBlocks.ClearSelection();
        }

        private void dataGridViewEntities_SelectionChanged(object sender, EventArgs e)
        {
            dataGridViewEntities.ClearSelection();
        }

        private void dataGridEntityList_SelectionChanged(object sender, EventArgs e)
        {
            dataGridEntityList.ClearSelection();
        }

        private void dataGridViewAppIDs_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void dataGridViewAppIDs_SelectionChanged(object sender, EventArgs e)
        {
            dataGridViewAppIDs.ClearSelection();
        }

        private void dataGridViewDimStyles_SelectionChanged(object sender, EventArgs e)
        {
            dataGridViewDimStyles.ClearSelection();
        }

        /// <summary>
        /// Builds the dimension style list with name, handle and icon columns, adding one row per
        /// DimensionStyle in LorveLiaControl.DXF.DimensionStyles.Items. Column 1 holds the handle
        /// that dataGridViewDimStyles_CellClick reads back. Like the other builders, it adds
        /// columns on each call and so expects an empty grid.
        /// </summary>
        private void ViewDrawingDimensionsInfo()
        {
            DataGridViewTextBoxColumn c1 = new DataGridViewTextBoxColumn();
            c1.HeaderText = "Dimension style name";
            c1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            // Fill gives the name column the width left over after the handle and icon columns.
            c1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewDimStyles.Columns.Add(c1);

            DataGridViewTextBoxColumn c2 = new DataGridViewTextBoxColumn();
            c2.HeaderText = "Handle";
            c2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewDimStyles.Columns.Add(c2);

            DataGridViewImageColumn c3 = new DataGridViewImageColumn();
            c3.HeaderText = "";
            c3.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewDimStyles.Columns.Add(c3);

            dataGridViewDimStyles.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

            // The icon column is the last one. Fixing its width at 20 and setting its AutoSizeMode
            // to None keeps the grid-wide AllCells mode from resizing it.
            dataGridViewDimStyles.Columns[dataGridViewDimStyles.Columns.Count - 1].Width = 20;
            dataGridViewDimStyles.Columns[dataGridViewDimStyles.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;

            foreach (DimensionStyle r in LorveLiaControl.DXF.DimensionStyles.Items)
            {
                dataGridViewDimStyles.Rows.Add();
                dataGridViewDimStyles.Rows[dataGridViewDimStyles.Rows.Count - 1].Cells[0].Value = r.Name;
                dataGridViewDimStyles.Rows[dataGridViewDimStyles.Rows.Count - 1].Cells[1].Value = r.Handle;
                // Columns.Count - 1 and ColumnCount - 1 both address the icon column. The cell
                // shows the image at index 3 of imageList1.
                dataGridViewDimStyles.Rows[dataGridViewDimStyles.Rows.Count - 1].Cells[dataGridViewDimStyles.Columns.Count - 1].Value = imageList1.Images[3];
                // The "prop" tag is how the click handler tells the icon cell apart from the name
                // and handle cells.
                dataGridViewDimStyles.Rows[dataGridViewDimStyles.Rows.Count - 1].Cells[dataGridViewDimStyles.ColumnCount - 1].Tag = "prop";
                dataGridViewDimStyles.Rows[dataGridViewDimStyles.Rows.Count - 1].Cells[dataGridViewDimStyles.ColumnCount - 1].ToolTipText = "Display properties";
            }
        }

        /// <summary>
        /// Opens a modal properties window for the dimension style whose icon cell was clicked.
        /// Clicks on other cells of the row do nothing.
        /// </summary>
        private void dataGridViewDimStyles_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicks on the column header arrive with a RowIndex of -1. Returning here avoids
            // indexing Rows[-1].
            if (e.RowIndex < 0)
            {
                return;
            }

            // The null test comes first because the name and handle cells carry no Tag. Calling
            // ToString on a null Tag would throw.
            if (dataGridViewDimStyles.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag != null && dataGridViewDimStyles.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag.ToString() == "prop")
            {
                // The handle text is trimmed before lookup, so surrounding whitespace in the cell
                // does not affect GetObjectByHandle.
                string h = dataGridViewDimStyles.Rows[e.RowIndex].Cells[1].Value.ToString().Trim();  // carefull to the tag column

                PropertiesForm f = new PropertiesForm();
                f.Text = "Dim Style Properties";
                // GetObjectByHandle resolves the handle to the drawing object that the form
                // displays. ObjectHandle is set to an empty string, and ShowDialog blocks until
                // the window is closed.
                f.myobject = LorveLiaControl.DXF.GetObjectByHandle(h);
                f.ObjectHandle = "";
                f.ShowDialog();
            }
        }

        /// <summary>
        /// Same flow as the dimension style handler, but the handle is read from column 3. The line
        /// type grid must keep the handle in its fourth column for this lookup to work.
        /// </summary>
        private void DataGridViewLtypes_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            if (DataGridViewLtypes.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag != null && DataGridViewLtypes.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag.ToString() == "prop")
            {
                // If column 3 holds something other than the handle, GetObjectByHandle receives
                // that text instead.
                string h = DataGridViewLtypes.Rows[e.RowIndex].Cells[3].Value.ToString().Trim();  // carefull to the tag column

                PropertiesForm f = new PropertiesForm();
                f.Text = "Line Type Properties";
                f.myobject = LorveLiaControl.DXF.GetObjectByHandle(h);
                f.ObjectHandle = "";
                f.ShowDialog();
            }
        }

        /// <summary>
        /// Same flow again for the class grid, which also reads the handle from column 3 before
        /// opening the modal form.
        /// </summary>
        private void DataGridViewClasses_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            if (DataGridViewClasses.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag != null && DataGridViewClasses.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag.ToString() == "prop")
            {
                string h = DataGridViewClasses.Rows[e.RowIndex].Cells[3].Value.ToString().Trim();  // carefull to the tag column

                PropertiesForm f = new PropertiesForm();
                f.Text = "Line Type Properties";
                f.myobject = LorveLiaControl.DXF.GetObjectByHandle(h);
                f.ObjectHandle = "";
                f.ShowDialog();
            }
        }

        /// <summary>
        /// Builds the application registry list the same way ViewDrawingDimensionsInfo builds the
        /// dimension style list. The handle goes in column 1, where dataGridViewAppIDs_CellClick
        /// expects it.
        /// </summary>
        private void ViewDrawingAppIds()
        {
            DataGridViewTextBoxColumn j1 = new DataGridViewTextBoxColumn();
            j1.HeaderText = "Application Registry Name";
            j1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            // The name column fills the width left after the handle and icon columns.
            j1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewAppIDs.Columns.Add(j1);

            DataGridViewTextBoxColumn j2 = new DataGridViewTextBoxColumn();
            j2.HeaderText = "Handle";
            j2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewAppIDs.Columns.Add(j2);

            DataGridViewImageColumn j3 = new DataGridViewImageColumn();
            j3.HeaderText = "";
            j3.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewAppIDs.Columns.Add(j3);

            dataGridViewAppIDs.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

            // Pins the trailing icon column at 20 pixels and excludes it from AllCells
            // auto-sizing.
            dataGridViewAppIDs.Columns[dataGridViewAppIDs.Columns.Count - 1].Width = 20;
            dataGridViewAppIDs.Columns[dataGridViewAppIDs.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;

            foreach (ApplicationRegistry r in LorveLiaControl.DXF.ApplicationRegistries.Items)
            {
                dataGridViewAppIDs.Rows.Add();
                dataGridViewAppIDs.Rows[dataGridViewAppIDs.Rows.Count - 1].Cells[0].Value = r.Name;
                dataGridViewAppIDs.Rows[dataGridViewAppIDs.Rows.Count - 1].Cells[1].Value = r.Handle;
                // Each row's last cell shows the image at index 3 of imageList1. It is tagged
                // "prop" and given a tooltip so the click handler can recognise it.
                dataGridViewAppIDs.Rows[dataGridViewAppIDs.Rows.Count - 1].Cells[dataGridViewAppIDs.Columns.Count - 1].Value = imageList1.Images[3];
                dataGridViewAppIDs.Rows[dataGridViewAppIDs.Rows.Count - 1].Cells[dataGridViewAppIDs.ColumnCount - 1].Tag = "prop";
                dataGridViewAppIDs.Rows[dataGridViewAppIDs.Rows.Count - 1].Cells[dataGridViewAppIDs.ColumnCount - 1].ToolTipText = "Display properties";
            }
        }

        /// <summary>
        /// Opens a modal properties window for the application registry whose icon cell was
        /// clicked, using the handle from column 1.
        /// </summary>
        private void dataGridViewAppIDs_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks arrive with a RowIndex of -1 and are ignored.
            if (e.RowIndex < 0)
            {
                return;
            }

            // Only the tagged icon cell passes this test. The name and handle cells have a null
            // Tag and fall through.
            if (dataGridViewAppIDs.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag != null && dataGridViewAppIDs.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag.ToString() == "prop")
            {
                // The trimmed text of column 1 is the handle passed to GetObjectByHandle below.
                string h = dataGridViewAppIDs.Rows[e.RowIndex].Cells[1].Value.ToString().Trim();  // carefull to the tag column

                PropertiesForm f = new PropertiesForm();
                f.Text = "Application Registry Properties";
                // The resolved object becomes the form's myobject. ShowDialog keeps this form
                // blocked until the properties window closes.
                f.myobject = LorveLiaControl.DXF.GetObjectByHandle(h);
                f.ObjectHandle = "";
                f.ShowDialog();
            }
        }
    }
}
