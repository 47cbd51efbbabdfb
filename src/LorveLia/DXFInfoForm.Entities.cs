/*
 * Fills and reacts to the entity grids of the drawing-info form. HeadColumns… writes the index,
 * handle and colour cells of the grid's newest row, and EndImgColumnEntityList writes its final
 * "prop" image cell, so rows must be added before either is called. Cell clicks read the handle
 * from column 1 and the Tag of the clicked cell, then open a properties dialog or a text viewer
 * for hatches and 3D solids. The layout combo box sets the shared selectedLayout and uses
 * toggleEntitiesListView to pick which entity view is rebuilt. The rowShown counter is shared
 * across fills so the UI stays responsive during long loads.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorveLia.Entities;

namespace LorveLia
{
    internal partial class DXFInfoForm : Form
    {
        #region COMMON DATA GRIDVIEW ROUTINES


        private void dataGridViewEntities_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Verify if row index is inside table
            if (e.RowIndex < 0) return;
           
                // Passes the clicked position of dataGridViewEntities, together with
                // dataGridEntityList and an empty string, to dataGridEntityListClick, which
                // decides what the click does.
                dataGridEntityListClick(dataGridViewEntities, dataGridEntityList, e.RowIndex, e.ColumnIndex, "");
            
        }
              
        /// <summary>
        /// Works on the last row of myGrid, so the caller must have just appended the row for
        /// entity _ent; n is the running index shown in column 0.
        /// </summary>
        private void HeadColumnsEntityList(int n, EntityObject _ent, DataGridView myGrid)
        {

            // First three columns are always there
            myGrid.Rows[myGrid.Rows.Count - 1].Cells[0].Value = n;
            myGrid.Rows[myGrid.Rows.Count - 1].Cells[1].Value = _ent.Handle.ToString();
            // True-colour entities get no colour text here; only the cell background shows their
            // colour.
            if (!_ent.Color.UseTrueColor)
                myGrid.Rows[myGrid.Rows.Count - 1].Cells[2].Value = _ent.Color.ToString();

            // A ByLayer entity has no colour of its own, so the swatch uses the colour of the
            // entity's layer instead.
            if (_ent.Color.IsByLayer)
                myGrid.Rows[myGrid.Rows.Count - 1].Cells[2].Style.BackColor = _ent.Layer.Color.ToColor();
            else
                myGrid.Rows[myGrid.Rows.Count - 1].Cells[2].Style.BackColor = _ent.Color.ToColor();
            // Text contrast on the swatch: if br is above 0.5 and hu below 180 (e.g. br 0.8, hu
            // 60), the default text colour is kept. Any other pair (e.g. br 0.3) switches the text
            // to white.
            double hu, sa, br;
            Global.ColorToHSV(myGrid.Rows[myGrid.Rows.Count - 1].Cells[2].Style.BackColor, out hu, out sa, out br);
            if (br > 0.5 && hu < 180) return;
            myGrid.Rows[myGrid.Rows.Count - 1].Cells[2].Style.ForeColor = Color.White;
        }
        /// <summary>
        /// Same as HeadColumnsEntityList, but always writes to the last row of dataGridViewEntities
        /// rather than to a grid passed in.
        /// </summary>
        private void HeadColumnsEntityListInfo(int n, EntityObject _ent)
        {

            // First three columns are always there
            dataGridViewEntities.Rows[dataGridViewEntities.Rows.Count - 1].Cells[0].Value = n;
            dataGridViewEntities.Rows[dataGridViewEntities.Rows.Count - 1].Cells[1].Value = _ent.Handle.ToString();
            if (!_ent.Color.UseTrueColor)
                dataGridViewEntities.Rows[dataGridViewEntities.Rows.Count - 1].Cells[2].Value = _ent.Color.ToString();

            if (_ent.Color.IsByLayer)
                dataGridViewEntities.Rows[dataGridViewEntities.Rows.Count - 1].Cells[2].Style.BackColor = _ent.Layer.Color.ToColor();
            else
                dataGridViewEntities.Rows[dataGridViewEntities.Rows.Count - 1].Cells[2].Style.BackColor = _ent.Color.ToColor();
            double hu, sa, br;
            Global.ColorToHSV(dataGridViewEntities.Rows[dataGridViewEntities.Rows.Count - 1].Cells[2].Style.BackColor, out hu, out sa, out br);
            if (br > 0.5 && hu < 180) return;
            dataGridViewEntities.Rows[dataGridViewEntities.Rows.Count - 1].Cells[2].Style.ForeColor = Color.White;
        }

        /// <summary>
        /// Completes a row by putting image 4 and the tag "prop" in its last column;
        /// dataGridEntityClick reads that tag to open the properties dialog.
        /// </summary>
        private void EndImgColumnEntityList(DataGridView myGrid)
        {
            myGrid.Rows[myGrid.Rows.Count - 1].Cells[myGrid.ColumnCount - 1].Value = imageList1.Images[4];
            myGrid.Rows[myGrid.Rows.Count - 1].Cells[myGrid.ColumnCount - 1].Tag = "prop";
            myGrid.Rows[myGrid.Rows.Count - 1].Cells[myGrid.ColumnCount - 1].ToolTipText = "Display entity properties";
            // rowShown keeps counting across calls and grids. Every 5000th row it is reset and
            // Application.DoEvents runs, so pending window messages are handled during a long
            // fill.
            rowShown++;
            if (rowShown == 5000)
            {
                rowShown = 0;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Brings back the entity grid and its layout selector (label, combo box and pictureBox5),
        /// and hides the entities list panel.
        /// </summary>
        private void pictureBox4_Click(object sender, EventArgs e)
        {
            dataGridViewEntities.Visible = true;
            panelEntitiesList.Visible = false;
            labelayout.Visible=true;
            comboBoxLayouts.Visible=true;
            pictureBox5.Visible=true;
        }

        /// <summary>
        /// Dispatches a click on a grid cell by the cell's Tag. Untagged cells do nothing, and any
        /// other tag value matches none of the three branches. Each branch looks the entity up by
        /// the handle text in column 1, trimmed, and opens a modal window.
        /// </summary>
        private void dataGridEntityClick(DataGridView myGrid, int row, int col)
        {
            if (myGrid.Rows[row].Cells[col].Tag == null) return;
            if (myGrid.Rows[row].Cells[col].Tag.ToString() == "prop")
            {
                string hand = myGrid.Rows[row].Cells[1].Value.ToString().Trim();
                PropertiesForm propForm = new PropertiesForm();
                propForm.Text = "Object Properties";
                // ObjectHandle is left empty because the object itself is passed through myobject.
                propForm.myobject = LorveLiaControl.DXF.GetObjectByHandle(hand);
                propForm.ObjectHandle = "";
                propForm.ShowDialog();
            }
            if (myGrid.Rows[row].Cells[col].Tag.ToString() == "hatchprop")
            {
                string hand = myGrid.Rows[row].Cells[1].Value.ToString().Trim();
                string hatchdata = "";
                // The cast assumes any cell tagged "hatchprop" belongs to a hatch row. The report
                // lists each boundary path with its type and edge count, then the geometry of its
                // edges.
                Hatch _e = (Hatch)LorveLiaControl.DXF.GetObjectByHandle(hand);
                hatchdata += "Number of boundary paths: " + _e.BoundaryPaths.Count + Environment.NewLine + Environment.NewLine;
                int pathindex = 0;
                foreach (var hph in _e.BoundaryPaths)
                {
                    hatchdata += "Path #" + pathindex + Environment.NewLine;
                    hatchdata += "Type: " + hph.PathType + Environment.NewLine;
                    hatchdata += "Number of edges: " + hph.Edges.Count + Environment.NewLine;
                    // Polyline paths store their vertices in Polyline edges; other paths use the
                    // per-type edge layout handled in the else branch.
                    if (hph.PathType.HasFlag(HatchBoundaryPathTypeFlags.Polyline))
                    {
                        for (int i = 0; i < hph.Edges.Count(); i++)
                        {
                            Vector3[] verteces = ((HatchBoundaryPath.Polyline)hph.Edges[i]).Vertexes;
                            hatchdata += " Edge #" + i;
                            hatchdata += " Type: " + hph.Edges[i].Type;
                            hatchdata += " Number of vertexes: " + verteces.Length + Environment.NewLine;
                            for (int j = 0; j < verteces.Length; j++)
                            {
                                hatchdata += "  Vertex #" + j;
                                hatchdata += " " + LorveLiaControl.DXF.ToFormattedUnit(verteces[j].X);
                                hatchdata += " " + LorveLiaControl.DXF.ToFormattedUnit(verteces[j].Y);
                                // The vertex Z holds the bulge, and the included arc angle is
                                // 4·atan(bulge). For example, Z = 1 gives 4·π/4 = π. A zero bulge
                                // means a straight segment, so no angle is printed.
                                if (verteces[j].Z != 0) hatchdata += " ∠ " + LorveLiaControl.DXF.ToFormattedAngle(Math.Atan(verteces[j].Z) * 4);
                                hatchdata += Environment.NewLine;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < hph.Edges.Count(); i++)
                        {
                            hatchdata += " Edge #" + i;
                            hatchdata += " Type: " + hph.Edges[i].Type;
                            hatchdata += Environment.NewLine;
                            switch (hph.Edges[i].Type)
                            {
                                case HatchBoundaryPath.EdgeType.Arc:
                                    HatchBoundaryPath.Arc arc = (HatchBoundaryPath.Arc)hph.Edges[i];
                                    hatchdata += "  Center: ";
                                    hatchdata += " " + LorveLiaControl.DXF.ToFormattedUnit(arc.Center.X);
                                    hatchdata += " " + LorveLiaControl.DXF.ToFormattedUnit(arc.Center.Y);
                                    hatchdata += " Radius: " + LorveLiaControl.DXF.ToFormattedUnit(arc.Radius);
                                    // Arc angles are stored in degrees and converted to radians
                                    // before ToFormattedAngle, the same unit as the bulge angle
                                    // above. For example, 90 becomes π/2.
                                    hatchdata += " Start angle: " + LorveLiaControl.DXF.ToFormattedAngle(arc.StartAngle * (Math.PI / 180));
                                    hatchdata += " End angle: " + LorveLiaControl.DXF.ToFormattedAngle(arc.EndAngle * (Math.PI / 180));
                                    hatchdata += Environment.NewLine;
                                    break;
                                case HatchBoundaryPath.EdgeType.Ellipse:
                                    HatchBoundaryPath.Ellipse ellipse = (HatchBoundaryPath.Ellipse)hph.Edges[i];
                                    hatchdata += "  Center: ";
                                    hatchdata += " " + LorveLiaControl.DXF.ToFormattedUnit(ellipse.Center.X);
                                    hatchdata += " " + LorveLiaControl.DXF.ToFormattedUnit(ellipse.Center.Y);
                                    // The major axis is printed as the X and Y of its end point,
                                    // relative to the centre, and the minor axis as a ratio to it.
                                    hatchdata += " Major axis: " + LorveLiaControl.DXF.ToFormattedUnit(ellipse.EndMajorAxis.X);
                                    hatchdata += " " + LorveLiaControl.DXF.ToFormattedUnit(ellipse.EndMajorAxis.Y);
                                    hatchdata += " Minor axis ratio: " + LorveLiaControl.DXF.ToFormattedUnit(ellipse.MinorRatio);
                                    hatchdata += " Start angle: " + LorveLiaControl.DXF.ToFormattedAngle(ellipse.StartAngle * (Math.PI / 180));
                                    hatchdata += " End angle: " + LorveLiaControl.DXF.ToFormattedAngle(ellipse.EndAngle * (Math.PI / 180));
                                    hatchdata += Environment.NewLine;
                                    break;
                                case HatchBoundaryPath.EdgeType.Line:
                                    HatchBoundaryPath.Line line = (HatchBoundaryPath.Line)hph.Edges[i];
                                    hatchdata += "  Start: ";
                                    hatchdata += " " + LorveLiaControl.DXF.ToFormattedUnit(line.Start.X);
                                    hatchdata += " " + LorveLiaControl.DXF.ToFormattedUnit(line.Start.Y);
                                    hatchdata += " End: ";
                                    hatchdata += " " + LorveLiaControl.DXF.ToFormattedUnit(line.End.X);
                                    hatchdata += " " + LorveLiaControl.DXF.ToFormattedUnit(line.End.Y);
                                    hatchdata += Environment.NewLine;
                                    break;
                                case HatchBoundaryPath.EdgeType.Spline:
                                    HatchBoundaryPath.Spline spline = (HatchBoundaryPath.Spline)hph.Edges[i];
                                    // Spline edges print every control point with X, Y and Z, then
                                    // the knot values. Edge types without a case get only their
                                    // header line.
                                    Vector3[] controlPoints = ((HatchBoundaryPath.Spline)hph.Edges[i]).ControlPoints;
                                    for (int j = 0; j < controlPoints.Length; j++)
                                    {
                                        hatchdata += "  Control point #" + j;
                                        hatchdata += " " + LorveLiaControl.DXF.ToFormattedUnit(controlPoints[j].X);
                                        hatchdata += " " + LorveLiaControl.DXF.ToFormattedUnit(controlPoints[j].Y);
                                        hatchdata += " " + LorveLiaControl.DXF.ToFormattedUnit(controlPoints[j].Z);
                                        hatchdata += Environment.NewLine;
                                    }
                                    double[] knots = ((HatchBoundaryPath.Spline)hph.Edges[i]).Knots;
                                    for (int j = 0; j < knots.Length; j++)
                                    {
                                        hatchdata += "  Knot #" + j;
                                        hatchdata += " " + LorveLiaControl.DXF.ToFormattedUnit(knots[j]);
                                        hatchdata += Environment.NewLine;
                                    }
                                    break;
                            }
                        }
                    }
                    // A blank line separates paths, and pathindex numbers them from 0.
                    hatchdata += Environment.NewLine;
                    pathindex++;
                }
                EntityViewer entityViewer = new EntityViewer();
                entityViewer.Text = "Entity " + hand + " data";
                entityViewer.labelData.Text = "Hatch with handle: " + hand;
                entityViewer.textBoxData.Text = hatchdata;
                entityViewer.ShowDialog();
            }
            // For 3D solids, each proprietary data line is passed through Global.ConvertACIS and
            // shown one per line. If there are no lines (null), the viewer opens with an empty
            // text box.
            if (myGrid.Rows[row].Cells[col].Tag.ToString() == "3dsolidprop")
            {

                string hand = myGrid.Rows[row].Cells[1].Value.ToString().Trim();
                Solid3D _e = (Solid3D)LorveLiaControl.DXF.GetObjectByHandle(hand);
                EntityViewer entityViewer = new EntityViewer();
                entityViewer.Text = "Entity " + hand + " data";
                entityViewer.labelData.Text = "3DSolid with handle: " + hand + Environment.NewLine;
                entityViewer.labelData.Text +="ACIS data: ";
                entityViewer.textBoxData.Text = "";
                if (_e.ProprietaryDataLines != null)
                {
                    foreach (string line in _e.ProprietaryDataLines)
                    {
                        entityViewer.textBoxData.Text += Global.ConvertACIS(line) + Environment.NewLine;
                    }
                }
                entityViewer.ShowDialog();
            }
        }

        /// <summary>
        /// RowIndex is -1 for a header click, so header clicks are ignored before any cell is read.
        /// </summary>
        private void dataGridEntityList_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Verify if row index is inside table
            if (e.RowIndex < 0) return;
            dataGridEntityClick(dataGridEntityList, e.RowIndex, e.ColumnIndex);
        }

        /// <summary>
        /// Keeps the block preview control filling the panel below panelBlockTop, with matching
        /// width and the remaining height.
        /// </summary>
        private void panelDXFBlock_Resize(object sender, EventArgs e)
        {
            lorveLiaControlBlock.Left = 0;
            lorveLiaControlBlock.Top = panelBlockTop.Height;
            lorveLiaControlBlock.Width = panelBlockTop.Width;
            lorveLiaControlBlock.Height = panelDXFBlock.Height - panelBlockTop.Height;
        }

        /// <summary>
        /// Picks the first layout whose name equals the selected text. If none matches,
        /// selectedLayout keeps its previous value.
        /// </summary>
        private void comboBoxLayouts_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (var clay in LorveLiaControl.DXF.Layouts)
            {
                if(clay.Name== comboBoxLayouts.SelectedItem.ToString())
                {
                    selectedLayout = clay;
                    break;
                }
            }

                // The flag chooses which view is rebuilt and is flipped so the other branch runs
                // on the next change. The grid view is filled with the references of
                // selectedLayout, while ViewDrawingEntyitiesInfoList takes no layout argument.
                if(toggleEntitiesListView)
                {
                    toggleEntitiesListView = false;
                    ViewDrawingEntyitiesInfo(dataGridViewEntities, LorveLiaControl.DXF.Layouts.GetReferences(selectedLayout));

                }
                else
                {
                    toggleEntitiesListView = true;
                    ViewDrawingEntyitiesInfoList();
                }

        }

        #endregion
    }
}
