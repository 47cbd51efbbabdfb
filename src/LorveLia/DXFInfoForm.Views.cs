/*
 * Fills and services several read-only grids on the DXF info form: a viewport table, an
 * object-type summary that opens a per-type list, and the layer and entity grids. It also adds a
 * copy-on-double-click handler. In each grid the last column is an image cell used as a button,
 * and its Tag tells the click handler what to do: "prop" opens a PropertiesForm for the row's
 * object, "list" builds the per-type list, "thumb" shows the thumbnail, and any other string is
 * looked up as a handle. The SelectionChanged handlers clear the selection, so clicks never leave
 * rows highlighted. The two View methods append columns without clearing the grid first, so
 * calling one on a grid that already has columns adds a second set.
 */
using LorveLia.Entities;
using LorveLia.Objects;
using LorveLia.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LorveLia
{
	partial class DXFInfoForm : Form
	{
		#region DXFDrawingProperties

		/// <summary>
		/// Display viewports list in a <see cref="dataGridViewViewports"/>
		/// </summary>
		private void ViewDrawingViewportsInfo()
		{
			// Column 0 holds the viewport name, which dataGridViewViewports_CellClick reads back
			// to find the VPort. Fill mode lets this column take up the leftover width.
			DataGridViewTextBoxColumn dc1 = new DataGridViewTextBoxColumn();
			dc1.HeaderText = "Viewport Name";
			dc1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dc1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewViewports.Columns.Add(dc1);

			DataGridViewTextBoxColumn dc2 = new DataGridViewTextBoxColumn();
			dc2.HeaderText = "Center";
			dc2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewViewports.Columns.Add(dc2);

			DataGridViewTextBoxColumn dc3 = new DataGridViewTextBoxColumn();
			dc3.HeaderText = "Aspect Ratio";
			dc3.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewViewports.Columns.Add(dc3);

			DataGridViewTextBoxColumn dc4 = new DataGridViewTextBoxColumn();
			dc4.HeaderText = "Height";
			dc4.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewViewports.Columns.Add(dc4);

			DataGridViewTextBoxColumn dc5 = new DataGridViewTextBoxColumn();
			dc5.HeaderText = "Handle";
			dc5.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewViewports.Columns.Add(dc5);

			// The image column is added last, so index Columns.Count - 1 (5 here) always points at
			// it. Its cells are the clickable "prop" buttons.
			DataGridViewImageColumn dimg = new DataGridViewImageColumn();
			dimg.HeaderText = "";
			dimg.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
			dataGridViewViewports.Columns.Add(dimg);

			// The grid fills its width, then the icon column is pinned to 20 pixels with
			// AutoSizeMode None. The text columns then share the rest of the width while the icon
			// column stays narrow.
			dataGridViewViewports.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			dataGridViewViewports.Columns[dataGridViewViewports.Columns.Count - 1].Width = 20;
			dataGridViewViewports.Columns[dataGridViewViewports.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;

			// Adds one row per VPort in table order. An empty table leaves only the header row.
			foreach (VPort vPort in LorveLiaControl.DXF.VPorts.Items)
			{
				// Rows.Add() appends a blank row, and each following line fills the newest row
				// through the index Rows.Count - 1.
				dataGridViewViewports.Rows.Add();
				dataGridViewViewports.Rows[dataGridViewViewports.Rows.Count - 1].Cells[0].Value = vPort.Name;
				// The centre is shown as X and Y, each formatted by ToFormattedUnit and joined
				// with a semicolon into one cell.
				dataGridViewViewports.Rows[dataGridViewViewports.Rows.Count - 1].Cells[1].Value =
					LorveLiaControl.DXF.ToFormattedUnit(vPort.ViewCenter.X)
					+ ";"
					+ LorveLiaControl.DXF.ToFormattedUnit(vPort.ViewCenter.Y);
				dataGridViewViewports.Rows[dataGridViewViewports.Rows.Count - 1].Cells[2].Value = LorveLiaControl.DXF.ToFormattedUnit(vPort.ViewAspectRatio);
				dataGridViewViewports.Rows[dataGridViewViewports.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.ToFormattedUnit(vPort.ViewHeight);
				dataGridViewViewports.Rows[dataGridViewViewports.Rows.Count - 1].Cells[4].Value = vPort.Handle;
				// Columns.Count - 1 and ColumnCount - 1 name the same column, the image column.
				// Only that cell gets the "prop" Tag that the click handler looks for.
				dataGridViewViewports.Rows[dataGridViewViewports.Rows.Count - 1].Cells[dataGridViewViewports.Columns.Count - 1].Value = imageList1.Images[3];
				dataGridViewViewports.Rows[dataGridViewViewports.Rows.Count - 1].Cells[dataGridViewViewports.ColumnCount - 1].Tag = "prop";
				dataGridViewViewports.Rows[dataGridViewViewports.Rows.Count - 1].Cells[dataGridViewViewports.ColumnCount - 1].ToolTipText = "Display properties";
			}
		}
		/// <summary>
		/// Opens the properties of the clicked viewport. The row index is -1 for the header row, so
		/// header clicks are ignored.
		/// </summary>
		private void dataGridViewViewports_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0)
				return;

			// The text cells have no Tag, so the null check comes before ToString and limits the
			// action to the icon cell.
			if (dataGridViewViewports.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag != null)
			{
				if (dataGridViewViewports.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag.ToString() == "prop")
				{
					VPort foundVp = null;

					// Finds the viewport by matching the trimmed name in column 0. The first match
					// wins, so with duplicate names the first one opens. If nothing matches, no
					// form is shown.
					foreach (VPort vp in LorveLiaControl.DXF.VPorts.Items)
					{
						if (vp.Name == dataGridViewViewports.Rows[e.RowIndex].Cells[0].Value.ToString().Trim())
						{
							foundVp = vp;
							break;
						}
					}

					if (foundVp != null)
					{
						PropertiesForm frm = new PropertiesForm();
						frm.Text = "Viewport Properties";
						frm.myobject = foundVp;
						frm.ObjectHandle = "";
						// ShowDialog is modal, so this handler does not return until the
						// properties window is closed.
						frm.ShowDialog();
					}
				}
			}
		}
		/// <summary>
		/// Clears the selection on every change so these grids behave as displays: a click acts
		/// only through the tagged icon cells and never leaves a highlighted row.
		/// </summary>
		private void DataGridViewLtypes_SelectionChanged_1(object sender, EventArgs e)
		{
			DataGridViewLtypes.ClearSelection();
		}
		private void dataGridViewTextStyles_SelectionChanged(object sender, EventArgs e)
		{
			dataGridViewTextStyles.ClearSelection();
		}

		private void dataGridViewUCSs_SelectionChanged(object sender, EventArgs e)
		{
			dataGridViewUCSs.ClearSelection();
		}

		private void dataGridViewViews_SelectionChanged(object sender, EventArgs e)
		{
			dataGridViewUCSs.ClearSelection();
		}

		private void dataGridViewViewports_SelectionChanged(object sender, EventArgs e)
		{
			dataGridViewViewports.ClearSelection();
		}
		#endregion

		#region DXFObjectList
		/// <summary>
		/// Display objects list in a datagridview
		/// </summary>
		private void ViewDrawingObjectsInfo()
		{
			// The layout is type name in column 0, count in column 1 and action icon in column 2.
			// dataGridViewObjects_CellClick depends on these exact positions.
			DataGridViewTextBoxColumn dc1 = new DataGridViewTextBoxColumn();
			dc1.HeaderText = "Object name";
			dc1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dc1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewObjects.Columns.Add(dc1);

			DataGridViewTextBoxColumn dc2 = new DataGridViewTextBoxColumn();
			dc2.HeaderText = "#";
			dc2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewObjects.Columns.Add(dc2);

			DataGridViewImageColumn dimg = new DataGridViewImageColumn();
			dimg.HeaderText = "";
			dimg.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
			dataGridViewObjects.Columns.Add(dimg);

			dataGridViewObjects.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			dataGridViewObjects.Columns[dataGridViewObjects.Columns.Count - 1].Width = 20;
			dataGridViewObjects.Columns[dataGridViewObjects.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;

			// Maps each DXF object type name to its count. Collection types are added only when
			// they are non-null and non-empty, so a type with no objects gets no row.
			Dictionary<string, int> lstObjects = new Dictionary<string, int>();

			if (LorveLiaControl.DXF.AcdsRecords != null)
			{
				if (LorveLiaControl.DXF.AcdsRecords.Count > 0)
					lstObjects.Add("ACDSRECORD", LorveLiaControl.DXF.AcdsRecords.Count);
			}
			if (LorveLiaControl.DXF.Groups != null)
			{
				if (LorveLiaControl.DXF.Groups.Count > 0)
					lstObjects.Add("GROUP", LorveLiaControl.DXF.Groups.Count);
			}
			if (LorveLiaControl.DXF.Layouts != null)
			{
				if (LorveLiaControl.DXF.Layouts.Count > 0)
					lstObjects.Add("LAYOUT", LorveLiaControl.DXF.Layouts.Count);
			}
			if (LorveLiaControl.DXF.MlineStyles != null)
			{
				if (LorveLiaControl.DXF.MlineStyles.Count > 0)
					lstObjects.Add("MLINESTYLE", LorveLiaControl.DXF.MlineStyles.Count);
			}
			if (LorveLiaControl.DXF.ImageDefinitions != null)
			{
				if (LorveLiaControl.DXF.ImageDefinitions.Count > 0)
					lstObjects.Add("IMAGEDEF", LorveLiaControl.DXF.ImageDefinitions.Count);
			}
			if (LorveLiaControl.DXF.UnderlayPdfDefinitions != null)
			{
				if (LorveLiaControl.DXF.UnderlayPdfDefinitions.Count > 0)
					lstObjects.Add("PDFUNDERLAY", LorveLiaControl.DXF.UnderlayPdfDefinitions.Count);
			}

			// RASTERVARIABLES is always listed, and THUMBNAILIMAGE only when a thumbnail exists.
			// Both get count 0, which marks them as single objects that open straight into
			// properties instead of a list.
			lstObjects.Add("RASTERVARIABLES", 0);
			if (LorveLiaControl.DXF.ThumbnailImage != null)
				lstObjects.Add("THUMBNAILIMAGE", 0);

			// Sorts by type name so the rows come out alphabetical, for example ACDSRECORD before
			// GROUP before LAYOUT.
			lstObjects = lstObjects.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);
			foreach (string objectName in lstObjects.Keys)
			{
				dataGridViewObjects.Rows.Add();
				dataGridViewObjects.Rows[dataGridViewObjects.Rows.Count - 1].Cells[0].Value = objectName;

				// A positive count gives image 3 and the "list" Tag, which opens the per-type
				// list. A count of 0 gives image 4 and a Tag that the default or "thumb" branch of
				// the click handler will use.
				if (lstObjects[objectName] > 0)
				{
					dataGridViewObjects.Rows[dataGridViewObjects.Rows.Count - 1].Cells[1].Value = lstObjects[objectName];
					dataGridViewObjects.Rows[dataGridViewObjects.Rows.Count - 1].Cells[2].Value = imageList1.Images[3];
					dataGridViewObjects.Rows[dataGridViewObjects.Rows.Count - 1].Cells[2].Tag = "list";
				}
				else
				{
					dataGridViewObjects.Rows[dataGridViewObjects.Rows.Count - 1].Cells[1].Value = "";
					dataGridViewObjects.Rows[dataGridViewObjects.Rows.Count - 1].Cells[2].Value = imageList1.Images[4];

					if (objectName == "RASTERVARIABLES")
					{
						// The RasterVariables handle is stored as the Tag so the default branch of
						// the click handler can resolve it with GetObjectByHandle. An empty string
						// is stored when there is no such object.
						if (LorveLiaControl.DXF.RasterVariables != null)
							dataGridViewObjects.Rows[dataGridViewObjects.Rows.Count - 1].Cells[2].Tag = LorveLiaControl.DXF.RasterVariables.Handle;
						else
							dataGridViewObjects.Rows[dataGridViewObjects.Rows.Count - 1].Cells[2].Tag = "";
					}

					if (objectName == "THUMBNAILIMAGE")
						dataGridViewObjects.Rows[dataGridViewObjects.Rows.Count - 1].Cells[2].Tag = "thumb";

					// Only the single-object rows get this tooltip. The "list" rows set none.
					dataGridViewObjects.Rows[dataGridViewObjects.Rows.Count - 1].Cells[2].ToolTipText = "Display properties";
				}
			}
		}

		private void dataGridViewObjects_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0)
				return;

			// Only the icon column (index 2) responds. Clicks on the name or count cells do
			// nothing.
			if (e.ColumnIndex == 2)
			{
				// Every Tag set in ViewDrawingObjectsInfo is a string, so the cast matches what
				// was stored.
				string cmd = (string)dataGridViewObjects.Rows[e.RowIndex].Cells[2].Tag;

				// Branches on the Tag: "list" drills into the type's objects, "thumb" shows the
				// thumbnail, and any other value is treated as an object handle.
				switch (cmd)
				{
					case "list":
						string objectName = dataGridViewObjects.Rows[e.RowIndex].Cells[0].Value.ToString().Trim();

						// Swaps the summary grid for the list panel, which fills the area.
						// pictureBox3_Click swaps them back.
						dataGridViewObjects.Visible = false;
						panelObjectsList.Visible = true;
						panelObjectsList.Dock = DockStyle.Fill;
						labelObject.Text = objectName + " Objects";

						dataGridObjectList.Visible = true;

						// Removing both rows and columns lets the list be rebuilt from nothing on
						// each drill-down, whatever type it showed before.
						dataGridObjectList.Rows.Clear();
						dataGridObjectList.Columns.Clear();

						// Every type starts with "#" and "Handle" as columns 0 and 1.
						// dataGridObjectList_CellClick reads the handle from column 1.
						DataGridViewTextBoxColumn dc2 = new DataGridViewTextBoxColumn();
						dc2.HeaderText = "#";
						dc2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
						dataGridObjectList.Columns.Add(dc2);

						DataGridViewTextBoxColumn dc5 = new DataGridViewTextBoxColumn();
						dc5.HeaderText = "Handle";
						dc5.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
						dataGridObjectList.Columns.Add(dc5);

						// Set columns width
						dataGridObjectList.Columns[0].Width = 50;
						dataGridObjectList.Columns[1].Width = 80;

						dataGridEntityList.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

						// The image column is created here but added only after the type-specific
						// columns. That keeps it last, so ColumnCount - 1 addresses it in every
						// case.
						DataGridViewImageColumn dimg = new DataGridViewImageColumn();
						dimg.HeaderText = "";
						dimg.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

						DataGridViewTextBoxColumn dc6 = new DataGridViewTextBoxColumn();
						DataGridViewTextBoxColumn dc7 = new DataGridViewTextBoxColumn();
						DataGridViewTextBoxColumn dc8 = new DataGridViewTextBoxColumn();
						DataGridViewTextBoxColumn dc9 = new DataGridViewTextBoxColumn();
						DataGridViewTextBoxColumn dc10 = new DataGridViewTextBoxColumn();

						dc6.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
						dc6.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
						dc7.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
						dc8.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
						dc9.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
						dc10.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;

						// Gives 1-based row numbers for the "#" column: the third layout shown
						// gets 3.
						int count = 0;
						// There is a case for each of the six type names that can carry the "list"
						// Tag. Each case adds its own columns between Handle and the icon, then
						// one row per object.
						switch (objectName)
						{
							case "LAYOUT":
								dc6.HeaderText = "Name";
								dataGridObjectList.Columns.Add(dc6);

								dc7.HeaderText = "Entities #";
								dataGridObjectList.Columns.Add(dc7);

								dataGridObjectList.Columns.Add(dimg);

								foreach (Layout layout in LorveLiaControl.DXF.Layouts)
								{
									dataGridObjectList.Rows.Add();
									count += 1;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[0].Value = count;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[1].Value = layout.Handle;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[2].Value = layout.Name;
									// Counts the entities in this layout by enumerating
									// GetReferences through Cast<EntityObject>, which throws
									// InvalidCastException if a reference is not an EntityObject.
									// The count is shown as text.
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[3].Value = LorveLiaControl.DXF.Layouts.GetReferences(layout).Cast<EntityObject>().Count().ToString();
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].Value = imageList1.Images[4];
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].Tag = "prop";
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].ToolTipText = "Display properties";
								}
								break;

							case "MLINESTYLE":
								dc6.HeaderText = "Name";
								dataGridObjectList.Columns.Add(dc6);

								dataGridObjectList.Columns.Add(dimg);

								foreach (MLineStyle mline in LorveLiaControl.DXF.MlineStyles)
								{
									dataGridObjectList.Rows.Add();
									count += 1;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[0].Value = count;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[1].Value = mline.Handle;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[2].Value = mline.Name;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].Value = imageList1.Images[4];
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].Tag = "prop";
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].ToolTipText = "Display properties";
								}
								break;

							case "ACDSRECORD":
								dc6.HeaderText = "Bytes #";
								dataGridObjectList.Columns.Add(dc6);

								dataGridObjectList.Columns.Add(dimg);

								foreach (AcdsRecord acds in LorveLiaControl.DXF.AcdsRecords)
								{
									dataGridObjectList.Rows.Add();
									count += 1;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[0].Value = count;
									// ACDS records put RecordHandle in the Handle column, so that
									// value is the one later passed to GetObjectByHandle.
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[1].Value = acds.RecordHandle;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[2].Value = acds.NumberOfBytes;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].Value = imageList1.Images[4];
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].Tag = "prop";
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].ToolTipText = "Display properties";
								}
								break;

							case "IMAGEDEF":
								dc6.HeaderText = "Name";
								dataGridObjectList.Columns.Add(dc6);

								dataGridObjectList.Columns.Add(dimg);

								foreach (ImageDefinition imgdef in LorveLiaControl.DXF.ImageDefinitions)
								{
									dataGridObjectList.Rows.Add();
									count += 1;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[0].Value = count;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[1].Value = imgdef.Handle;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[2].Value = imgdef.Name;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].Value = imageList1.Images[4];
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].Tag = "prop";
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].ToolTipText = "Display properties";
								}
								break;

							case "PDFUNDERLAY":
								dc6.HeaderText = "Name";
								dataGridObjectList.Columns.Add(dc6);

								dataGridObjectList.Columns.Add(dimg);

								foreach (UnderlayPdfDefinition pdfundef in LorveLiaControl.DXF.UnderlayPdfDefinitions)
								{
									dataGridObjectList.Rows.Add();
									count += 1;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[0].Value = count;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[1].Value = pdfundef.Handle;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[2].Value = pdfundef.Name;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].Value = imageList1.Images[4];
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].Tag = "prop";
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].ToolTipText = "Display properties";
								}
								break;

							case "GROUP":
								dc6.HeaderText = "Name";
								dataGridObjectList.Columns.Add(dc6);

								// Groups use dc10 for the entity count, making it column 3, just
								// before the icon.
								dc10.HeaderText = "Entities #";
								dataGridObjectList.Columns.Add(dc10);

								dataGridObjectList.Columns.Add(dimg);

								foreach (Group group in LorveLiaControl.DXF.Groups)
								{
									dataGridObjectList.Rows.Add();
									count += 1;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[0].Value = count;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[1].Value = group.Handle;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[2].Value = group.Name;
									// The value is the size of the group's Entities collection.
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[3].Value = group.Entities.Count;
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].Value = imageList1.Images[4];
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].Tag = "prop";
									dataGridObjectList.Rows[dataGridObjectList.Rows.Count - 1].Cells[dataGridObjectList.ColumnCount - 1].ToolTipText = "Display properties";
								}
								break;
						}

						// Runs after any case and narrows whatever column came last, which is the
						// icon column, to 20 pixels.
						dataGridObjectList.Columns[dataGridObjectList.Columns.Count - 1].Width = 20;
						break;

					// The thumbnail has no handle to look up, so the object itself is given to the
					// properties form.
					case "thumb":
						PropertiesForm frmThumb = new PropertiesForm();
						frmThumb.Text = "Object Properties";
						frmThumb.myobject = LorveLiaControl.DXF.ThumbnailImage;
						frmThumb.ObjectHandle = "";
						frmThumb.ShowDialog();
						return;

					// The Tag is taken as a handle, for example the RasterVariables handle stored
					// in ViewDrawingObjectsInfo, and resolved through GetObjectByHandle.
					default:
						string handle = (string)dataGridViewObjects.Rows[e.RowIndex].Cells[2].Tag;
						PropertiesForm frm = new PropertiesForm();
						frm.Text = "Object Properties";
						frm.myobject = LorveLiaControl.DXF.GetObjectByHandle(handle);
						frm.ObjectHandle = "";
						frm.ShowDialog();
						break;
				}
			}
		}

		private void dataGridViewObjects_SelectionChanged(object sender, EventArgs e)
		{
			dataGridViewObjects.ClearSelection();
		}

		/// <summary>
		/// Returns from the per-type list to the summary grid. The list grid keeps its contents
		/// until the next drill-down clears and rebuilds it.
		/// </summary>
		private void pictureBox3_Click(object sender, EventArgs e)
		{
			dataGridViewObjects.Visible = true;
			panelObjectsList.Visible = false;
		}

		private void dataGridObjectList_SelectionChanged(object sender, EventArgs e)
		{
			dataGridObjectList.ClearSelection();
		}

		/// <summary>
		/// Opens properties for an object in the per-type list. It acts only on cells tagged
		/// "prop", which are the icon cells.
		/// </summary>
		private void dataGridObjectList_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0)
				return;

			if (dataGridObjectList.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag != null)
			{
				if (dataGridObjectList.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag.ToString() == "prop")
				{
					// Column 1 holds the Handle, or RecordHandle for ACDS records, trimmed before
					// the lookup.
					string handle = dataGridObjectList.Rows[e.RowIndex].Cells[1].Value.ToString().Trim();
					DxfObject obj = LorveLiaControl.DXF.GetObjectByHandle(handle);

					PropertiesForm frm = new PropertiesForm();
					frm.Text = "Object Properties";
					frm.myobject = obj;
					frm.ObjectHandle = "";
					frm.ShowDialog();
				}
			}
		}
		#endregion

		#region DXFLayerList
		private void dataGridViewLayers_SelectionChanged(object sender, EventArgs e)
		{
			dataGridViewLayers.ClearSelection();
		}

		/// <summary>
		/// Opens properties for a layer row. Only cells tagged "prop" act on a click.
		/// </summary>
		private void dataGridViewLayers_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0)
				return;

			if (dataGridViewLayers.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag != null)
			{
				if (dataGridViewLayers.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag.ToString() == "prop")
				{
					// Relies on column 10 of the layer grid holding the layer handle. The handle
					// is resolved to the object through GetObjectByHandle.
					string handle = dataGridViewLayers.Rows[e.RowIndex].Cells[10].Value.ToString().Trim();
					DxfObject obj = LorveLiaControl.DXF.GetObjectByHandle(handle);

					PropertiesForm frm = new PropertiesForm();
					frm.Text = "Layer Properties";
					frm.myobject = obj;
					frm.ObjectHandle = "";
					frm.ShowDialog();
				}
			}
		}
		#endregion

		#region DXFEntityList

		/// <summary>
		/// Toggles the entity view on each click. When the flag is true it is reset and
		/// dataGridViewEntities is filled with the selected layout's references. Otherwise the flag
		/// is set and the list form of the view is shown.
		/// </summary>
		private void pictureBox5_Click(object sender, EventArgs e)
		{
			if (
				toggleEntitiesListView == true
				)
			{
				toggleEntitiesListView = false;
				ViewDrawingEntyitiesInfo(
					dataGridViewEntities,
					LorveLiaControl.DXF.Layouts.GetReferences(selectedLayout)
					);
			}
			else
			{
				toggleEntitiesListView = true;
				ViewDrawingEntyitiesInfoList();
			}
		}
		#endregion

		private void dataGridViewDrawing_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// The sender is cast to the grid, so this handler can be shared by any grid that shows
			// a name in column 0 and a value in column 1. It copies from the row that was
			// double-clicked.
			if (e.RowIndex < 0)
				return;
			DataGridViewRow row = ((DataGridView)sender).Rows[e.RowIndex];
			// Convert.ToString turns a null cell into an empty string, so an empty value copies as
			// "Name: ". The ": " separator keeps the text non-empty, which Clipboard.SetText
			// requires.
			Clipboard.SetText(Convert.ToString(row.Cells[0].Value) + ": " + Convert.ToString(row.Cells[1].Value));
			ShowToolTip("Data copied to clipoard");
		}
	}
}
