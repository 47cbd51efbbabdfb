/*
 * Builds a per-type entity table on the DXF info form when a cell in a summary grid is clicked. A
 * click on column 5, while toggleEntitiesListView is set, opens a modal properties dialog for the
 * entity whose handle is in column 1. A click on column 2 of a row whose cell Tag is not "noimg"
 * hides the summary controls and rebuilds the second grid. That grid gets #, Handle and Color
 * columns, then columns chosen by the entity type name read from column 0. Entities come from the
 * whole drawing, the current selection or a named block. Each accepted entity becomes one row:
 * HeadColumnsEntityList fills its start, the matching case fills its own cells, and
 * EndImgColumnEntityList closes it.
 */
#region using directives

using LorveLia.Units;
using LorveLia.Entities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace LorveLia
{
    internal partial class DXFInfoForm : Form
    {
        /// <summary>
        /// myGrid is the clicked summary grid and myGrid2 is the grid that gets rebuilt; row and
        /// col index the clicked cell. An empty BlockName lists drawing entities filtered by the
        /// selected layout, and a non-empty one lists that block's entities with no layout test. At
        /// most one of the two branches runs per call, because col cannot be both 5 and 2. A click
        /// on any other column only sets and resets the cursor and clears rowShown.
        /// </summary>
        private void dataGridEntityListClick(DataGridView myGrid, DataGridView myGrid2, int row, int col, string BlockName = "")
        {
            // The wait cursor is set before any work, and the method's last statement sets the
            // Default cursor again. A dialog opened by the column 5 branch is therefore shown
            // while the wait cursor is still set.
            Cursor = Cursors.WaitCursor;
            // rowShown is set to zero on every call, before the column is checked, so even clicks
            // that open nothing reset it.
            rowShown = 0;
            //---------------------- Entity properties

            if (col == 5 && toggleEntitiesListView)
            {
                // The handle is read from column 1 of the clicked row and trimmed, so padding in
                // the cell text does not reach GetObjectByHandle. The cell must hold a value,
                // because ToString is called on it directly.
                string s = myGrid.Rows[row].Cells[1].Value.ToString().Trim();
                // The object initializer hands the looked-up entity to the dialog through myobject
                // and sets ObjectHandle to an empty string in the same expression, before the
                // dialog is shown.
                PropertiesForm propertiesForm = new() { Text = "Object Properties", myobject = LorveLiaControl.DXF.GetObjectByHandle(s), ObjectHandle = "" };
                // ShowDialog blocks this method until the properties dialog closes. Only after
                // that is the column 2 test reached, and that test is false for this column.
                propertiesForm.ShowDialog();
            }
            //---------------------- Imagen visible
            if (col == 2 && (string)myGrid.Rows[row].Cells[2].Tag != "noimg")
            {
                // This branch runs when column 2 is clicked and the cell Tag is not "noimg". A
                // null Tag compares unequal to "noimg", so it also qualifies, while a Tag of a
                // non-string type would make the string cast throw. s, the type name from column 0
                // after trimming, drives both the caption and the switch below, so it must match a
                // case label exactly, for example "ARC" or "POLYLINE (Polyface Meshes)".
                string s = myGrid.Rows[row].Cells[0].Value.ToString().Trim();
                // The summary grid, the layout label, the layout combo box and the picture box are
                // hidden, and the entity panel is docked to Fill, so the entity list takes over
                // the whole area. This method does not make those controls visible again.
                myGrid.Visible = false;
                labelayout.Visible = false;
                comboBoxLayouts.Visible = false;
                pictureBox5.Visible = false;
                panelEntitiesList.Dock = DockStyle.Fill;
                // The panel caption is the type name followed by " Entities", so clicking the ARC
                // row shows "ARC Entities".
                labelEntityList.Text = s + " Entities";
                panelEntitiesList.Visible = true;
                myGrid2.Visible = true;
                // Rows and columns are both cleared so nothing from a previously shown type, such
                // as extra image columns or widths, carries into the new layout. Rows are cleared
                // before columns.
                myGrid2.Rows.Clear();
                myGrid2.Columns.Clear();

                // The three columns added here always hold indexes 0, 1 and 2 in every case. That
                // is why every type-specific cell below starts at index 3.
                DataGridViewTextBoxColumn gridviewcol0 = new() { HeaderText = "#" };
                gridviewcol0.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                myGrid2.Columns.Add(gridviewcol0);

                DataGridViewTextBoxColumn gridviewcol1 = new() { HeaderText = "Handle" };
                gridviewcol1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                myGrid2.Columns.Add(gridviewcol1);

                DataGridViewTextBoxColumn gridviewcol2 = new()
                {
                    HeaderText = "Color",
                };
                gridviewcol2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                myGrid2.Columns.Add(gridviewcol2);

                // Fill mode lets the columns share the grid width. The widths 50, 80 and 50 are
                // then set on the three fixed columns right after the mode is chosen.
                myGrid2.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                myGrid2.Columns[0].Width = 50;
                myGrid2.Columns[1].Width = 80;
                myGrid2.Columns[2].Width = 50;

                // One image column with a blank header is created here, and each case adds it
                // after its own text columns. In most cases it therefore ends up as the last
                // column, which the closing width statement narrows to 20.
                DataGridViewImageColumn gridviewcolimgsel = new() { HeaderText = "" };
                gridviewcolimgsel.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;

                // Six text columns are created in advance, but each case sets headers on, and
                // adds, only the ones it needs. A cell's index is 3 plus its column's position in
                // the order of addition, not the number in the variable name. For example, WIPEOUT
                // adds only gridviewcol4, which lands at index 3.
                DataGridViewTextBoxColumn gridviewcol3 = new();
                DataGridViewTextBoxColumn gridviewcol4 = new();
                DataGridViewTextBoxColumn gridviewcol5 = new();
                DataGridViewTextBoxColumn gridviewcol6 = new();
                DataGridViewTextBoxColumn gridviewcol7 = new();
                DataGridViewTextBoxColumn gridviewcol8 = new();
                gridviewcol3.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                gridviewcol4.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                gridviewcol5.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                gridviewcol6.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                gridviewcol7.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                gridviewcol8.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

                // t is the running row number passed to HeadColumnsEntityList. It is raised only
                // when a row is actually added, so if three arcs are accepted and others are
                // skipped, the rows are numbered 1, 2 and 3 with no gaps.
                int t = 0;
                // xEntt is the candidate list every case scans except ATTDEF. It is built in one
                // of three ways: all drawing entities, the selected drawing entities, or a block's
                // entities.
                List<EntityObject> xEntt = new();
                if (BlockName == "")
                {
                    // With nothing selected, every drawing entity is a candidate. Otherwise the
                    // drawing's entity list is filtered by membership in selectedEntities.
                    // Filtering this way keeps the drawing's order, not the selection order, and
                    // an entity listed twice in the selection is still added only once.
                    if (selectedEntities.Count == 0)
                        xEntt.AddRange(LorveLiaControl.DXF.Entities);
                    else
                        foreach (EntityObject ec in LorveLiaControl.DXF.Entities)
                        {
                            if (selectedEntities.Contains(ec))
                                xEntt.Add(ec);
                        }
                }
                else
                {
                    // For a block listing, the block's own entity collection is used and the
                    // current selection is ignored entirely.
                    xEntt.AddRange(LorveLiaControl.DXF.Blocks[BlockName].Entities);
                }
                // allEntities becomes true only for block listings. In the acceptance test of each
                // case it overrides the owner comparison, so every entity of the block with the
                // right code name gets a row.
                bool allEntities = false;
                if (BlockName != "")
                {
                    // The text " - <type> Entities" is appended to the existing label text rather
                    // than replacing it, and column headers are forced visible for the block
                    // listing.
                    labelDXFBlockName.Text += " - " + s + " Entities";
                    allEntities = true;
                    myGrid2.ColumnHeadersVisible = true;
                }

                // There is no default branch. A type name that matches no case leaves the grid
                // with only the three fixed columns and no rows. The closing width statement then
                // sets the Color column, at index 2, to 20.
                switch (s)
                {
                    //---------------------- Arc
                    case "ARC":
                        {
                            // ARC adds four data columns at indexes 3 to 6 (center, radius, start
                            // angle, end angle), then the image column at index 7.
                            gridviewcol3.HeaderText = "Center point";
                            myGrid2.Columns.Add(gridviewcol3);
                            gridviewcol4.HeaderText = "Radius";
                            myGrid2.Columns.Add(gridviewcol4);
                            gridviewcol5.HeaderText = "Start angle";
                            myGrid2.Columns.Add(gridviewcol5);
                            gridviewcol6.HeaderText = "End angle";
                            myGrid2.Columns.Add(gridviewcol6);

                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                // The literal "ARC" is compared here, which in this case is the
                                // same value as s. Entities of other types in xEntt are skipped
                                // without consuming a row number.
                                if (cp.CodeName == "ARC")
                                {
                                    Arc p = (Arc)cp;
                                    // An entity with no owner is given the selected layout's
                                    // associated block before the owner test. It therefore always
                                    // passes that test, and the Owner property is written on the
                                    // entity itself. selectedLayout must be non-null for any case
                                    // to run.
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    // filtro1 starts true and is cleared only when the entity is
                                    // absent from a non-empty xEntt. Here the entity was taken
                                    // from xEntt itself.
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    // A row is added when the owner block's name equals the
                                    // selected layout's block name (with filtro1 still set), or
                                    // when allEntities is true. The comparison is by name, not by
                                    // object identity.
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        // The counter is raised after Rows.Add and before
                                        // HeadColumnsEntityList, so the helper receives the number
                                        // of the row just added, starting at 1.
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // The center is built as one "X;Y;Z" string over three
                                        // statements. The first uses = to replace any content and
                                        // the next two append with +=. With ToFormattedUnit
                                        // rendering plain decimals, center (10, 20, 0) becomes
                                        // "10;20;0".
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Center.X) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Center.Y) + ";";
                                        // The tooltip holds Center.ToString(), the point's own
                                        // text form, alongside the unit-formatted coordinates in
                                        // the cell.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Center.Z); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].ToolTipText = p.Center.ToString();
                                        // += on a freshly added cell works like assignment. Value
                                        // starts null, and object-plus-string concatenation treats
                                        // null as an empty string, so the result is just the
                                        // formatted radius.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Radius); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].ToolTipText = p.Radius.ToString();
                                        // Arc angles are stored in degrees and are multiplied by
                                        // π/180 before ToFormattedAngle. For example, 90 becomes
                                        // about 1.5708. The tooltip keeps the raw degree value.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value += LorveLiaControl.DXF.ToFormattedAngle(p.StartAngle * (Math.PI / 180)); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].ToolTipText = p.StartAngle.ToString();
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value += LorveLiaControl.DXF.ToFormattedAngle(p.EndAngle * (Math.PI / 180)); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].ToolTipText = p.EndAngle.ToString();
                                        // Invisible entities stay listed, but the row's default
                                        // style turns their text gray so they stand apart from
                                        // visible ones.
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        // EndImgColumnEntityList is called last for each accepted
                                        // row, after all data cells are set. Every case keeps this
                                        // order.
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Ray
                    case "RAY":
                        {
                            // RAY adds only an Origin column at index 3 and the image column at
                            // index 4.
                            gridviewcol3.HeaderText = "Origin";
                            myGrid2.Columns.Add(gridviewcol3);
                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                // RAY and most later cases compare against s instead of a literal.
                                // The effect is the same, because the case label equals s.
                                if (cp.CodeName == s)
                                {
                                    Ray p = (Ray)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // The origin is shown as "X;Y;Z" built in three steps like
                                        // the arc center. No tooltip is set on this cell.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Origin.X) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Origin.Y) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Origin.Z);
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Circle
                    case "CIRCLE":
                        {
                            // CIRCLE adds center, radius, circumference and area at indexes 3 to
                            // 6.
                            gridviewcol3.HeaderText = "Center point";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "Radius";
                            myGrid2.Columns.Add(gridviewcol4);

                            gridviewcol5.HeaderText = "Circumference";
                            myGrid2.Columns.Add(gridviewcol5);

                            gridviewcol6.HeaderText = "Area";
                            myGrid2.Columns.Add(gridviewcol6);
                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == "CIRCLE")
                                {
                                    Circle p = (Circle)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);

                                        // The center cell is assembled the same way as for arcs:
                                        // the first statement replaces, the following ones append
                                        // the Y and Z parts with separators.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Center.X) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Center.Y) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Center.Z); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].ToolTipText = p.Center.ToString();

                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Radius); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].ToolTipText = p.Radius.ToString();

                                        // The circumference cell is filled from the circle's
                                        // Lenght property, formatted by ToFormattedUnit, with the
                                        // raw value in the tooltip.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Lenght); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].ToolTipText = p.Lenght.ToString();
                                        // Under Architectural or Engineering linear units, the
                                        // area is printed as a plain number with at least one
                                        // integer digit and exactly two decimals, followed by " sq
                                        // in". For example, 78.5398 becomes "78.54 sq in" and 0.5
                                        // becomes "0.50 sq in". Any other unit type uses
                                        // ToFormattedUnit instead.
                                        if (LorveLiaControl.DXF.DrawingVariables.LUnits == LinearUnitType.Architectural || LorveLiaControl.DXF.DrawingVariables.LUnits == LinearUnitType.Engineering)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value += p.Area.ToString("##################################0.00") + " sq in";
                                        else
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Area);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].ToolTipText = p.Lenght.ToString();
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }

                        }
                        break;
                    //---------------------- 3DFace
                    case "3DFACE":
                        {
                            // 3DFACE adds four vertex columns at indexes 3 to 6, followed by the
                            // image column.
                            gridviewcol3.HeaderText = "First vertex";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "Second vertex";
                            myGrid2.Columns.Add(gridviewcol4);

                            gridviewcol5.HeaderText = "Third vertex";
                            myGrid2.Columns.Add(gridviewcol5);

                            gridviewcol6.HeaderText = "Fourth vertex";
                            myGrid2.Columns.Add(gridviewcol6);

                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Face3D p = (Face3D)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // Each vertex cell is set with a single concatenated
                                        // "X;Y;Z" expression, rather than the three-step form used
                                        // for arcs and circles.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value =
                                            LorveLiaControl.DXF.ToFormattedUnit(p.FirstVertex.X) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.FirstVertex.Y) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.FirstVertex.Z);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value =
                                            LorveLiaControl.DXF.ToFormattedUnit(p.SecondVertex.X) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.SecondVertex.Y) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.SecondVertex.Z);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value =
                                            LorveLiaControl.DXF.ToFormattedUnit(p.ThirdVertex.X) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.ThirdVertex.Y) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.ThirdVertex.Z);
                                        // When the fourth vertex equals the third, as in a
                                        // three-sided face, the Fourth vertex cell is left empty.
                                        // For example, a face with vertices A, B, C, C shows only
                                        // three vertex cells.
                                        if (p.ThirdVertex != p.FourthVertex)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value =
                                                LorveLiaControl.DXF.ToFormattedUnit(p.FourthVertex.X) + ";" +
                                                LorveLiaControl.DXF.ToFormattedUnit(p.FourthVertex.Y) + ";" +
                                                LorveLiaControl.DXF.ToFormattedUnit(p.FourthVertex.Z);
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Insert
                    case "INSERT":
                        {
                            // INSERT adds block name, position, scale and rotation at indexes 3 to
                            // 6.
                            gridviewcol3.HeaderText = "Block name";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "Position";
                            myGrid2.Columns.Add(gridviewcol4);

                            gridviewcol5.HeaderText = "Scale";
                            myGrid2.Columns.Add(gridviewcol5);

                            gridviewcol6.HeaderText = "Rotation";
                            myGrid2.Columns.Add(gridviewcol6);
                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Insert p = (Insert)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // With ?. an insert whose Block is null yields null for
                                        // the whole chain, including Name, ToString and Trim, so
                                        // the Block name cell stays empty instead of throwing.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = p.Block?.Name.ToString().Trim();
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Position.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Z); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].ToolTipText = p.Position.ToString();
                                        // The scale cell joins the three axis factors through
                                        // ToFormattedUnit. A uniform scale of 2 therefore shows as
                                        // three equal parts separated by ";". The raw Scale text
                                        // goes in the tooltip.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Scale.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Scale.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Scale.Z); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].ToolTipText = p.Scale.ToString();
                                        // Insert rotation is converted from degrees to radians
                                        // before formatting, the same way as arc angles.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value = LorveLiaControl.DXF.ToFormattedAngle(p.Rotation * (Math.PI / 180));
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Spline
                    case "SPLINE":
                        {
                            // SPLINE adds control point, fit point and knot counts plus a Closed
                            // marker at indexes 3 to 6.
                            gridviewcol3.HeaderText = "Control points #";
                            myGrid2.Columns.Add(gridviewcol3);
                            // The width of 120 is applied after the column has been added to the
                            // grid, on the same column object.
                            gridviewcol3.Width = 120;
                            gridviewcol4.HeaderText = "Fit points #";
                            myGrid2.Columns.Add(gridviewcol4);

                            gridviewcol5.HeaderText = "Knots #";
                            myGrid2.Columns.Add(gridviewcol5);

                            gridviewcol6.HeaderText = "Closed";
                            myGrid2.Columns.Add(gridviewcol6);

                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Spline p = (Spline)cp;
                                    bool filtro1 = true;
                                    // For splines, filtro1 is declared before the owner is
                                    // assigned. The order of these two steps does not change which
                                    // rows are accepted.
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // ?.Count gives a null int? when a collection is missing.
                                        // A null Value leaves the cell blank rather than showing
                                        // zero.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = p.ControlPoints?.Count;
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = p.FitPoints?.Count;
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value = p.Knots?.Count;
                                        // Closed splines get "X" in the Closed column, and open
                                        // ones leave it empty. Both tests read the same IsClosed
                                        // flag.
                                        if (p.IsClosed)
                                        { if (p.IsClosed) myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value = "X"; }
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- AttributeDefinition
                    case "ATTDEF":
                        {
                            // ATTDEF adds position, prompt and value at indexes 3 to 5.
                            gridviewcol3.HeaderText = "Position";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "Prompt";
                            myGrid2.Columns.Add(gridviewcol4);

                            gridviewcol5.HeaderText = "Value";
                            myGrid2.Columns.Add(gridviewcol5);
                            myGrid2.Columns.Add(gridviewcolimgsel);
                            // ATTDEF reads the drawing's AttributeDefinitions collection instead
                            // of xEntt. The selection and BlockName have no effect on which
                            // definitions are listed.
                            foreach (EntityObject cp in LorveLiaControl.DXF.AttributeDefinitions)
                            {
                                if (cp.CodeName == s)
                                {
                                    AttributeDefinition p = (AttributeDefinition)cp;
                                    // The owner is still assigned when missing, but no owner or
                                    // allEntities test follows. Every definition whose code name
                                    // matches gets a row.
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    // adding row to datagridview
                                    myGrid2.Rows.Add();
                                    t++;
                                    HeadColumnsEntityList(t, p, myGrid2);
                                    // The position is shown as "X;Y;Z" with each coordinate passed
                                    // through ToFormattedUnit.
                                    myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Position.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Z);
                                    // Prompt and Value are converted with ToString and trimmed, so
                                    // surrounding blanks in the stored text are not shown.
                                    myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = p.Prompt.ToString().Trim();
                                    myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value = p.Value.ToString().Trim();
                                    if (!p.IsVisible)
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                    EndImgColumnEntityList(myGrid2);
                                }
                            }
                        }
                        break;
                    //---------------------- Leader
                    case "LEADER":
                        {
                            // LEADER lists only the three fixed columns and the image column. Its
                            // rows show just what HeadColumnsEntityList and EndImgColumnEntityList
                            // write.
                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Leader p = (Leader)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Region
                    case "REGION":
                        {
                            // REGION, like LEADER, adds no type-specific columns, so the image
                            // column sits at index 3.
                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    // Entities.Region is written in full because System.Drawing,
                                    // imported above, also defines a Region type.
                                    Entities.Region p = (Entities.Region)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Line
                    case "LINE":
                        {
                            // LINE adds start point, end point, length and XY angle at indexes 3
                            // to 6. The angle column is widened to 120 before it is added.
                            gridviewcol3.HeaderText = "Start point";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "End point";
                            myGrid2.Columns.Add(gridviewcol4);

                            gridviewcol5.HeaderText = "Lenght";
                            myGrid2.Columns.Add(gridviewcol5);

                            gridviewcol6.HeaderText = "Angle in XY Plane";
                            gridviewcol6.Width = 120;
                            myGrid2.Columns.Add(gridviewcol6);
                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == "LINE")
                                {
                                    Line p = (Line)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    // For lines the acceptance test has no filtro1 part. Only the
                                    // owner block name match or allEntities decides.
                                    if (p.Owner.Name == selectedLayout.AssociatedBlock.Name || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // Start and end points are each assembled in three steps
                                        // into "X;Y;Z", with the point's own text form in the
                                        // tooltip.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.StartPoint.X) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.StartPoint.Y) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.StartPoint.Z); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].ToolTipText = p.StartPoint.ToString();
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = LorveLiaControl.DXF.ToFormattedUnit(p.EndPoint.X) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value += LorveLiaControl.DXF.ToFormattedUnit(p.EndPoint.Y) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value += LorveLiaControl.DXF.ToFormattedUnit(p.EndPoint.Z); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].ToolTipText = p.EndPoint.ToString();

                                        // The length cell uses the line's Lenght property, and its
                                        // tooltip carries the unformatted number.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Lenght); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].ToolTipText = p.Lenght.ToString();
                                        // The angle is taken from Vector2.Angle applied to the
                                        // start and end points converted by ToVector2, and is
                                        // formatted with ToFormattedAngle. No degree conversion is
                                        // applied at this step.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value = LorveLiaControl.DXF.ToFormattedAngle(Vector2.Angle(p.StartPoint.ToVector2(), p.EndPoint.ToVector2()));
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Text
                    case "TEXT":
                        {
                            // TEXT adds position and text columns. The text column fills the
                            // remaining width, so long strings get the most room.
                            gridviewcol3.HeaderText = "Position";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "Text";
                            gridviewcol4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            myGrid2.Columns.Add(gridviewcol4);
                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Text p = (Text)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Position.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Z);
                                        // The text value is trimmed before display. Leading or
                                        // trailing spaces in the entity are not visible in the
                                        // list.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = p.Value.ToString().Trim();
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Mesh
                    case "MESH":
                        {
                            // MESH lists only the fixed and image columns, with the usual owner
                            // and visibility handling.
                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Mesh p = (Mesh)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Ole2Frame
                    case "OLE2FRAME":
                        {
                            // OLE2FRAME adds start and end point columns at indexes 3 and 4, with
                            // no tooltips.
                            gridviewcol3.HeaderText = "Start point";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "End point";
                            myGrid2.Columns.Add(gridviewcol4);
                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Ole2Frame p = (Ole2Frame)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // Both corners are built in three steps as "X;Y;Z"
                                        // strings, and each one's first statement replaces the
                                        // cell content.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.StartPoint.X) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.StartPoint.Y) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.StartPoint.Z);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = LorveLiaControl.DXF.ToFormattedUnit(p.EndPoint.X) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value += LorveLiaControl.DXF.ToFormattedUnit(p.EndPoint.Y) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value += LorveLiaControl.DXF.ToFormattedUnit(p.EndPoint.Z);
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Point
                    case "POINT":
                        {
                            // POINT adds a single position column at index 3.
                            gridviewcol3.HeaderText = "Position";
                            myGrid2.Columns.Add(gridviewcol3);
                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    // Entities.Point is qualified because System.Drawing also has
                                    // a Point type.
                                    Entities.Point p = (Entities.Point)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // The position is assembled in three steps, with the raw
                                        // Position text in the tooltip.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Position.X) + ";";

                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Position.Y) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Position.Z); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].ToolTipText = p.Position.ToString();
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Hatch
                    case "HATCH":
                        {
                            // HATCH adds the pattern name at index 3, the shared image column at
                            // index 4 and a second image column at index 5.
                            gridviewcol3.HeaderText = "Pattern name";
                            myGrid2.Columns.Add(gridviewcol3);

                            myGrid2.Columns.Add(gridviewcolimgsel);

                            // The second image column is created inside this case, so only HATCH
                            // and 3DSOLID have it. With it, the shared image column is no longer
                            // last.
                            DataGridViewImageColumn gridviewcolimgpr = new() { HeaderText = "" };
                            gridviewcolimgpr.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                            myGrid2.Columns.Add(gridviewcolimgpr);

                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Hatch p = (Hatch)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // ?. leaves the Pattern name cell empty when a hatch has
                                        // no pattern.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = p.Pattern?.Name.ToString().Trim();
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                        // With six columns, ColumnCount - 2 is index 4, the shared
                                        // image column. It receives image 2 of imageList1, a
                                        // tooltip and the Tag "hatchprop" after
                                        // EndImgColumnEntityList has run.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[myGrid2.ColumnCount - 2].Value = imageList1.Images[2];
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[myGrid2.ColumnCount - 2].ToolTipText = "Display hatch properties";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[myGrid2.ColumnCount - 2].Tag = "hatchprop";
                                        // The second-to-last column is narrowed to 20 on every
                                        // accepted hatch row. The closing width statement does the
                                        // same for the last column.
                                        myGrid2.Columns[myGrid2.Columns.Count - 2].Width = 20;
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Helix
                    case "HELIX":
                        {
                            // HELIX adds axis base point, start point, radius and turns. The first
                            // two columns are widened to 120 after being added.
                            gridviewcol3.HeaderText = "Axis base point";
                            myGrid2.Columns.Add(gridviewcol3);
                            gridviewcol3.Width = 120;
                            gridviewcol4.HeaderText = "Start point";
                            myGrid2.Columns.Add(gridviewcol4);
                            gridviewcol4.Width = 120;
                            gridviewcol5.HeaderText = "Radius";
                            myGrid2.Columns.Add(gridviewcol5);

                            gridviewcol6.HeaderText = "Turns #";
                            myGrid2.Columns.Add(gridviewcol6);

                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Helix p = (Helix)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // The axis base point and the start point are each one
                                        // concatenated "X;Y;Z" expression, with tooltips holding
                                        // the raw point text.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.AxixBasePoint.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.AxixBasePoint.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.AxixBasePoint.Z); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].ToolTipText = p.AxixBasePoint.ToString();
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = LorveLiaControl.DXF.ToFormattedUnit(p.StartPoint.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.StartPoint.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.StartPoint.Z); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].ToolTipText = p.StartPoint.ToString();
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Radius);
                                        // Turns is shown with plain ToString, without unit
                                        // formatting, since it is a count, not a length.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value = p.Turns.ToString();
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Image
                    case "IMAGE":
                        {
                            // IMAGE adds position, width, height and file name at indexes 3 to 6.
                            gridviewcol3.HeaderText = "Position";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "Width";
                            myGrid2.Columns.Add(gridviewcol4);

                            gridviewcol5.HeaderText = "Height";
                            myGrid2.Columns.Add(gridviewcol5);

                            gridviewcol6.HeaderText = "File name";
                            myGrid2.Columns.Add(gridviewcol6);
                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    // Entities.Image is qualified to keep it apart from
                                    // System.Drawing.Image.
                                    Entities.Image p = (Entities.Image)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Position.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Z); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].ToolTipText = p.Position.ToString();
                                        // Width and height go through ToFormattedUnit, so they
                                        // follow the drawing's linear unit setting like the
                                        // coordinates.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Width);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Height);
                                        // The file name comes from the image's Definition and is
                                        // trimmed. The definition must be present for this line to
                                        // run.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value = p.Definition.FileName.Trim();
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- MText
                    case "MTEXT":
                        {
                            // MTEXT adds position, rotation, width and text columns. Rotation and
                            // width start at 60 wide, and the text column fills the rest.
                            gridviewcol3.HeaderText = "Position";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "Rotation";
                            gridviewcol4.Width = 60;
                            myGrid2.Columns.Add(gridviewcol4);

                            gridviewcol5.HeaderText = "Width";
                            gridviewcol5.Width = 60;
                            myGrid2.Columns.Add(gridviewcol5);

                            gridviewcol6.HeaderText = "Text";
                            gridviewcol6.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            myGrid2.Columns.Add(gridviewcol6);
                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    MText p = (MText)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Position.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Z);
                                        // MText rotation is converted from degrees to radians
                                        // before ToFormattedAngle, as for arcs and inserts.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = LorveLiaControl.DXF.ToFormattedAngle(p.Rotation * (Math.PI / 180));
                                        // The Width cell shows RectangleWidth in drawing units.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value = LorveLiaControl.DXF.ToFormattedUnit(p.RectangleWidth);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value = p.Value.ToString().Trim();
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- MLine
                    case "MLINE":
                        {
                            // MLINE shows only the fixed and image columns.
                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    MLine p = (MLine)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Solid
                    case "SOLID":
                        {
                            // SOLID uses the same four vertex columns as 3DFACE.
                            gridviewcol3.HeaderText = "First vertex";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "Second vertex";
                            myGrid2.Columns.Add(gridviewcol4);

                            gridviewcol5.HeaderText = "Third vertex";
                            myGrid2.Columns.Add(gridviewcol5);

                            gridviewcol6.HeaderText = "Fourth vertex";
                            myGrid2.Columns.Add(gridviewcol6);

                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Solid p = (Solid)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value =
                                            LorveLiaControl.DXF.ToFormattedUnit(p.FirstVertex.X) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.FirstVertex.Y) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.FirstVertex.Z);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value =
                                            LorveLiaControl.DXF.ToFormattedUnit(p.SecondVertex.X) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.SecondVertex.Y) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.SecondVertex.Z);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value =
                                            LorveLiaControl.DXF.ToFormattedUnit(p.ThirdVertex.X) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.ThirdVertex.Y) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.ThirdVertex.Z);
                                        // As for 3DFACE, the fourth vertex is written only when it
                                        // differs from the third, so three-cornered solids leave
                                        // the Fourth vertex cell empty.
                                        if (p.ThirdVertex != p.FourthVertex)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value =
                                                LorveLiaControl.DXF.ToFormattedUnit(p.FourthVertex.X) + ";" +
                                                LorveLiaControl.DXF.ToFormattedUnit(p.FourthVertex.Y) + ";" +
                                                LorveLiaControl.DXF.ToFormattedUnit(p.FourthVertex.Z);
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Trace
                    case "TRACE":
                        {
                            // TRACE adds the same four vertex columns.
                            gridviewcol3.HeaderText = "First vertex";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "Second vertex";
                            myGrid2.Columns.Add(gridviewcol4);

                            gridviewcol5.HeaderText = "Third vertex";
                            myGrid2.Columns.Add(gridviewcol5);

                            gridviewcol6.HeaderText = "Fourth vertex";
                            myGrid2.Columns.Add(gridviewcol6);

                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Trace p = (Trace)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value =
                                            LorveLiaControl.DXF.ToFormattedUnit(p.FirstVertex.X) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.FirstVertex.Y) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.FirstVertex.Z);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value =
                                            LorveLiaControl.DXF.ToFormattedUnit(p.SecondVertex.X) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.SecondVertex.Y) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.SecondVertex.Z);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value =
                                            LorveLiaControl.DXF.ToFormattedUnit(p.ThirdVertex.X) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.ThirdVertex.Y) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.ThirdVertex.Z);
                                        // Unlike 3DFACE and SOLID, trace rows always write the
                                        // fourth vertex, even when it repeats the third.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value =
                                            LorveLiaControl.DXF.ToFormattedUnit(p.FourthVertex.X) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.FourthVertex.Y) + ";" +
                                            LorveLiaControl.DXF.ToFormattedUnit(p.FourthVertex.Z);
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- XLine
                    case "XLINE":
                        {
                            // XLINE adds a single Origin column at index 3.
                            gridviewcol3.HeaderText = "Origin";
                            myGrid2.Columns.Add(gridviewcol3);
                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    XLine p = (XLine)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // The origin is built in three steps into "X;Y;Z", with no
                                        // tooltip.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Origin.X) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Origin.Y) + ";";
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Origin.Z);
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- LwPolyline
                    case "LWPOLYLINE":
                        {
                            // LWPOLYLINE adds length, vertex count, Closed marker and area at
                            // indexes 3 to 6.
                            gridviewcol3.HeaderText = "Lenght";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "Vertexes #";
                            myGrid2.Columns.Add(gridviewcol4);

                            gridviewcol5.HeaderText = "Closed";
                            myGrid2.Columns.Add(gridviewcol5);

                            gridviewcol6.HeaderText = "Area";
                            myGrid2.Columns.Add(gridviewcol6);
                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    // The cast and the filtro1 declaration share one line, and the
                                    // owner is assigned only after that.
                                    LwPolyline p = (LwPolyline)cp; bool filtro1 = true;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // += on the new, empty cell acts as assignment of the
                                        // formatted length.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Lenght);
                                        // A null Vertexes collection leaves the vertex count cell
                                        // empty.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = p.Vertexes?.Count;
                                        // The Closed marker and the area are written only for
                                        // closed polylines. An open polyline leaves both cells
                                        // empty. The area follows the same unit rule as circles,
                                        // so 12.5 under Engineering units shows "12.50 sq in".
                                        if (p.IsClosed)
                                        {
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value = "X";
                                            if (LorveLiaControl.DXF.DrawingVariables.LUnits == LinearUnitType.Architectural || LorveLiaControl.DXF.DrawingVariables.LUnits == LinearUnitType.Engineering)
                                                myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value += p.Area.ToString("##################################0.00") + " sq in";
                                            else
                                                myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Area);
                                        }
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- AcadTable
                    case "ACAD_TABLE":
                        {
                            // ACAD_TABLE adds position and block name at indexes 3 and 4.
                            gridviewcol3.HeaderText = "Position";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "Block name";
                            myGrid2.Columns.Add(gridviewcol4);
                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    AcadTable p = (AcadTable)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Position.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Z);
                                        // Block.Name is read without a null check, so the table
                                        // must have a block for this line to run.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = p.Block.Name;
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Wipeout
                    case "WIPEOUT":
                        {
                            // WIPEOUT adds only gridviewcol4, so "Boundary points #" is the column
                            // at index 3. That is why the count below is written to Cells[3].
                            gridviewcol4.HeaderText = "Boundary points #";
                            myGrid2.Columns.Add(gridviewcol4);
                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Wipeout p = (Wipeout)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // ?. on ClippingBoundary leaves the cell empty when there
                                        // is no boundary. Otherwise it shows the boundary's vertex
                                        // count.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = p.ClippingBoundary?.Vertexes.Count;
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Ellipse
                    case "ELLIPSE":
                        {
                            // ELLIPSE is the only case that uses all six optional columns, at
                            // indexes 3 to 8. Each width is set through the grid's column index
                            // right after that column is added.
                            gridviewcol3.HeaderText = "Center point";
                            myGrid2.Columns.Add(gridviewcol3);
                            gridviewcol4.HeaderText = "Major axis";
                            myGrid2.Columns.Add(gridviewcol4);
                            myGrid2.Columns[4].Width = 80;
                            gridviewcol5.HeaderText = "Minor axis";
                            myGrid2.Columns.Add(gridviewcol5);
                            myGrid2.Columns[5].Width = 80;
                            gridviewcol6.HeaderText = "Full";
                            myGrid2.Columns.Add(gridviewcol6);
                            myGrid2.Columns[6].Width = 40;
                            gridviewcol7.HeaderText = "Start angle";
                            myGrid2.Columns.Add(gridviewcol7);
                            myGrid2.Columns[7].Width = 85;
                            gridviewcol8.HeaderText = "End angle";
                            myGrid2.Columns.Add(gridviewcol8);
                            myGrid2.Columns[8].Width = 80;
                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Ellipse p = (Ellipse)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // The center is one concatenated "X;Y;Z" expression
                                        // without a tooltip.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Center.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Center.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Center.Z);
                                        // The major and minor axis lengths are appended to empty
                                        // cells, so they act as plain assignments of the formatted
                                        // values.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value += LorveLiaControl.DXF.ToFormattedUnit(p.MajorAxis);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value += LorveLiaControl.DXF.ToFormattedUnit(p.MinorAxis);
                                        // A full ellipse gets "X" under Full and leaves both angle
                                        // cells empty. A partial ellipse leaves Full empty and
                                        // fills the start and end angles.
                                        if (p.IsFullEllipse)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value = "X";
                                        else
                                        {
                                            // The ellipse's start and end angles are passed to
                                            // ToFormattedAngle as stored, and the tooltips show
                                            // the same stored values.
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[7].Value += LorveLiaControl.DXF.ToFormattedAngle(p.StartAngle); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[7].ToolTipText = p.StartAngle.ToString();
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[8].Value += LorveLiaControl.DXF.ToFormattedAngle(p.EndAngle); myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[8].ToolTipText = p.EndAngle.ToString();
                                        }
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Surface
                    case "SURFACE":
                        {
                            // SURFACE lists only the fixed and image columns.
                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Surface p = (Surface)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Solid3D
                    case "3DSOLID":
                        {
                            myGrid2.Columns.Add(gridviewcolimgsel);
                            // 3DSOLID adds the shared image column at index 3 and a second image
                            // column at index 4.
                            DataGridViewImageColumn gridviewcolimgpr = new() { HeaderText = "" };
                            gridviewcolimgpr.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                            myGrid2.Columns.Add(gridviewcolimgpr);
                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Solid3D p = (Solid3D)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                        // With five columns, ColumnCount - 2 is index 3, the
                                        // shared image column. It gets image 2 and the Tag
                                        // "3dsolidprop", but no tooltip as hatch rows do.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[myGrid2.ColumnCount - 2].Value = imageList1.Images[2];
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[myGrid2.ColumnCount - 2].Tag = "3dsolidprop";
                                        myGrid2.Columns[myGrid2.Columns.Count - 2].Width = 20;
                                    }
                                }
                            }

                        }
                        break;
                    //---------------------- Polyline
                    case "POLYLINE":
                        {
                            // POLYLINE uses the same four columns as LWPOLYLINE: length, vertex
                            // count, Closed marker and area.
                            gridviewcol3.HeaderText = "Lenght";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "Vertexes #";
                            myGrid2.Columns.Add(gridviewcol4);

                            gridviewcol5.HeaderText = "Closed";
                            myGrid2.Columns.Add(gridviewcol5);

                            gridviewcol6.HeaderText = "Area";
                            myGrid2.Columns.Add(gridviewcol6);
                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                // Besides the code name, this case requires the object to be a
                                // Polyline. An entity named "POLYLINE" that is not a Polyline is
                                // skipped instead of reaching the cast.
                                if (cp.CodeName == s && cp is Polyline)
                                {
                                    Polyline p = (Polyline)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // The length, vertex count, Closed marker and area follow
                                        // the LWPOLYLINE rules, with the area written only for
                                        // closed polylines.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Lenght);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = p.Vertexes?.Count;
                                        if (p.IsClosed)
                                        {
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value = "X";
                                            if (LorveLiaControl.DXF.DrawingVariables.LUnits == LinearUnitType.Architectural || LorveLiaControl.DXF.DrawingVariables.LUnits == LinearUnitType.Engineering)
                                                myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value += p.Area.ToString("##################################0.00") + " sq in";
                                            else
                                                myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value += LorveLiaControl.DXF.ToFormattedUnit(p.Area);
                                        }
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Viewport
                    case "VIEWPORT":
                        {
                            // VIEWPORT adds ID, center, width and height at indexes 3 to 6.
                            gridviewcol3.HeaderText = "ID";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "Center";
                            myGrid2.Columns.Add(gridviewcol4);

                            gridviewcol5.HeaderText = "Width";
                            myGrid2.Columns.Add(gridviewcol5);

                            gridviewcol6.HeaderText = "Height";
                            myGrid2.Columns.Add(gridviewcol6);
                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Viewport p = (Viewport)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // The viewport Id is shown as text, trimmed, without unit
                                        // formatting.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = p.Id.ToString().Trim();
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Center.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Center.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Center.Z);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Width);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[6].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Height);
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Dimension
                    case "DIMENSION":
                        {
                            // DIMENSION adds type, measurement and block name at indexes 3 to 5.
                            gridviewcol3.HeaderText = "Type";
                            myGrid2.Columns.Add(gridviewcol3);
                            gridviewcol4.HeaderText = "Measurement";
                            myGrid2.Columns.Add(gridviewcol4);
                            gridviewcol5.HeaderText = "Block name";
                            myGrid2.Columns.Add(gridviewcol5);
                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Dimension p = (Dimension)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // The type cell shows the DimensionType enum member's
                                        // name.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = p.DimensionType.ToString();
                                        // Angular measurements are treated as degrees and
                                        // converted to radians for ToFormattedAngle, so 45 becomes
                                        // about 0.7854 before formatting. Every other dimension
                                        // type is formatted as a length.
                                        if (p.DimensionType == DimensionType.Angular)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = LorveLiaControl.DXF.ToFormattedAngle(p.Measurement * (Math.PI / 180));
                                        else
                                        {
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Measurement);
                                        }

                                        // The block name is read without a null check, so each
                                        // listed dimension must have a block.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value = p.Block.Name;
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- Tolerance
                    case "TOLERANCE":
                        {
                            // TOLERANCE adds position and two entry columns at indexes 3 to 5.
                            gridviewcol3.HeaderText = "Position";
                            myGrid2.Columns.Add(gridviewcol3);
                            gridviewcol4.HeaderText = "Entry 1";
                            myGrid2.Columns.Add(gridviewcol4);
                            gridviewcol5.HeaderText = "Entry 2";
                            myGrid2.Columns.Add(gridviewcol5);
                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    Tolerance p = (Tolerance)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Position.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Z);
                                        // Both tolerance entries are turned into text by
                                        // Global.ToleranceToString, one per column.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = Global.ToleranceToString(p.Entry1);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[5].Value = Global.ToleranceToString(p.Entry2);
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- PolyfaceMesh
                    case "POLYLINE (Polyface Meshes)":
                        {
                            // The polyface mesh listing adds face and vertex counts at indexes 3
                            // and 4.
                            gridviewcol3.HeaderText = "Faces #";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "Vertexes #";
                            myGrid2.Columns.Add(gridviewcol4);
                            myGrid2.Columns.Add(gridviewcolimgsel);
                            foreach (EntityObject cp in xEntt)
                            {
                                // The summary row for polyface meshes is labelled "POLYLINE
                                // (Polyface Meshes)", which no entity carries as its code name.
                                // That is why this test uses the literal "POLYLINE" and not s.
                                // Only entities with that code name that are polyface meshes
                                // are cast to PolyfaceMesh here.
                                if (cp.CodeName == "POLYLINE" && cp is PolyfaceMesh)
                                {
                                    // The cast cannot fail here, because the is test in the
                                    // condition has already confirmed the type.
                                    PolyfaceMesh p = (PolyfaceMesh)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // ?.Count leaves the face or vertex count cell empty when
                                        // the collection is missing.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = p.Faces?.Count;
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = p.Vertexes?.Count;
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- PDFUNDERLAY
                    case "PDFUNDERLAY":
                        {
                            // PDFUNDERLAY adds position and file name at indexes 3 and 4.
                            gridviewcol3.HeaderText = "Position";
                            myGrid2.Columns.Add(gridviewcol3);

                            gridviewcol4.HeaderText = "File name";
                            myGrid2.Columns.Add(gridviewcol4);
                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    // Matching entities are cast to the Underlay type, which
                                    // covers this code name.
                                    Underlay p = (Underlay)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(p.Position.X) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Y) + ";" + LorveLiaControl.DXF.ToFormattedUnit(p.Position.Z);
                                        // The file name comes from the underlay's Definition and
                                        // is trimmed, so the definition must be present.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = p.Definition.FileName.Trim();
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                    //---------------------- ACAD_PROXY_ENTITY
                    case "ACAD_PROXY_ENTITY":
                        {
                            // ACAD_PROXY_ENTITY adds class ID and data size at indexes 3 and 4.
                            gridviewcol3.HeaderText = "Class ID";
                            myGrid2.Columns.Add(gridviewcol3);
                            gridviewcol4.HeaderText = "Data size";
                            myGrid2.Columns.Add(gridviewcol4);
                            myGrid2.Columns.Add(gridviewcolimgsel);

                            foreach (EntityObject cp in xEntt)
                            {
                                if (cp.CodeName == s)
                                {
                                    AcadProxyEntity p = (AcadProxyEntity)cp;
                                    if (p.Owner == null) p.Owner = selectedLayout.AssociatedBlock;
                                    bool filtro1 = true;
                                    if (xEntt.Count > 0 && !xEntt.Contains(p)) filtro1 = false;
                                    if ((p.Owner.Name == selectedLayout.AssociatedBlock.Name && filtro1) || allEntities)
                                    {
                                        // adding row to datagridview
                                        myGrid2.Rows.Add();
                                        t++;
                                        HeadColumnsEntityList(t, p, myGrid2);
                                        // The class ID and data size are shown as plain trimmed
                                        // text, without unit formatting.
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[3].Value = p.ApplicationEntityClassID.ToString().Trim();
                                        myGrid2.Rows[myGrid2.Rows.Count - 1].Cells[4].Value = p.EntityDataSize.ToString().Trim();
                                        if (!p.IsVisible)
                                            myGrid2.Rows[myGrid2.Rows.Count - 1].DefaultCellStyle.ForeColor = Color.Gray;
                                        EndImgColumnEntityList(myGrid2);
                                    }
                                }
                            }
                        }
                        break;
                }
                // Whatever column ends up last is narrowed to 20. That is the shared image column
                // in most cases, the second image column for HATCH and 3DSOLID, and Color when no
                // case matched.
                myGrid2.Columns[myGrid2.Columns.Count - 1].Width = 20;
            }
            // The cursor is set back to Default after both branches, including clicks on columns
            // that triggered neither.
            Cursor = Cursors.Default;
        }
    }
}
