using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace LorveLia
{
  internal partial class DXFInfoForm : System.Windows.Forms.Form
  {
    void ShowToolTip(string message)
    {
      // Create and configure the ToolTip
      ToolTip toolTip = new ToolTip();

      // Display the tooltip at the cursor position
      toolTip.Show(message, this,
                  Cursor.Position.X - this.Location.X,
                  Cursor.Position.Y - this.Location.Y,
                  1000); // Tooltip lasts 1 second
    }

    private void pictureBox6_Click(object sender, EventArgs e)
    {
      dataGridViewEntityBlock.Visible = true;
      ViewDrawingEntyitiesInfo(dataGridViewEntityBlock, lorveLiaControlBlock.DXF.Layouts.GetReferences(selectedLayout));

      //Show block name
      if (this.labelDXFBlockName.Text.Contains("-"))
        this.labelDXFBlockName.Text = this.labelDXFBlockName.Text.Substring(0, this.labelDXFBlockName.Text.IndexOf("-"));
    }

     private void dataGridViewEntityBlock_CellClick(object sender, DataGridViewCellEventArgs e)
    {
      //if labelblockname contains '-', the clicked item was an entity
      if (this.labelDXFBlockName.Text.Contains("-"))
        dataGridEntityClick(dataGridViewEntityBlock, e.RowIndex, e.ColumnIndex);
      else
        dataGridEntityListClick(dataGridViewEntityBlock, this.dataGridViewEntityBlock, e.RowIndex, e.ColumnIndex, this.labelDXFBlockName.Text.Trim());
    }

    private void dataGridViewCustomProp_SelectionChanged(object sender, EventArgs e)
    {
      // Clearing on every selection change keeps rows from ever appearing highlighted.
      dataGridViewCustomProp.ClearSelection();
    }
    private void DXFInfoForm_Resize(object sender, EventArgs e)
    {
      //tab1
      dataGridViewEntities.Location = new Point(0, 31);
      // The grid starts 31 pixels down to leave the strip above it free. The height is reduced by
      // the same amount so it stays inside the tab page.
      dataGridViewEntities.Width = this.TabPage6.Width;
      dataGridViewEntities.Height = this.TabPage6.Height - 31;
    }

    private void dataGridViewDrawing_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Control && e.KeyCode == Keys.P)
      {
        // Create a PrintDialog
        PrintDialog printDialog = new PrintDialog();

        // Show the PrintDialog and allow the user to select a printer
        DialogResult result = printDialog.ShowDialog();

        // If the user didn't cancel the dialog
        if (result == DialogResult.OK)
        {
          // Create a new PrintDocument
          PrintDocument prntdoc = new PrintDocument();

          // Associate the printer with the document
          if (printDialog.PrinterSettings.PrinterName != null)
            prntdoc.PrinterSettings.PrinterName = printDialog.PrinterSettings.PrinterName;

          // Set up the print document to use your custom print method
          prntdoc.PrintPage += new PrintPageEventHandler(_PrintDrawingInfo);


          // Create a new StandardPrintController
          System.Drawing.Printing.PrintController printController = new System.Drawing.Printing.StandardPrintController();
          // StandardPrintController prints without showing a progress dialog.
          prntdoc.PrintController = printController;

          // Print the document
          _printStartRow = 0;
          prntdoc.Print();
        }
      }
    }

    // Index of the first row (drawing rows, then header rows) to print on the next page.
    private int _printStartRow = 0;

    internal void _PrintDrawingInfo(object sender, System.Drawing.Printing.PrintPageEventArgs e)
    {
      // Clear the print area
      e.Graphics.Clear(Color.White);
      string Row = "";
      int printRow = 0;

      SolidBrush brush = new SolidBrush(Color.FromArgb(240, 240, 240));

      // Optionally, set up a StringFormat object for alignment
      StringFormat drawFormat = new StringFormat();
      drawFormat.Alignment = StringAlignment.Near;
      drawFormat.LineAlignment = StringAlignment.Near;

      // Set tab stops
      float[] tabStops = new float[] { 200 }; // Define tab width
      drawFormat.SetTabStops(0, tabStops);

      // Print the text
      float yPos = 12; // Starting Y position

      Font ll = new Font(this.Font.FontFamily, 8, this.Font.Style);
      float l = yPos;
      e.Graphics.DrawString("Drawing", ll, Brushes.Black, yPos, l, drawFormat);

      bool addBackGround = true;
      foreach (DataGridViewRow rw in dataGridViewDrawing.Rows)
      {
        if (printRow++ < _printStartRow)
        {
          addBackGround = !addBackGround;
          continue;
        }
        if (l + 2 * yPos > e.MarginBounds.Bottom && printRow - 1 > _printStartRow)
        {
          _printStartRow = printRow - 1;
          e.HasMorePages = true;
          return;
        }
        Row = Convert.ToString(rw.Cells[0].Value);
        Row += "\t";
        Row += Convert.ToString(rw.Cells[1].Value);

        // Each row advances by yPos (12), so the title sits at y=12, the first row at 24 and the
        // second at 36. With n drawing rows the last one ends at 12+12n.
        l += yPos;

        // Shading alternates and starts with the first row, so rows 1, 3, 5… get the light grey
        // band. The flag is reset before the header rows, so those also start shaded.
        if (addBackGround)
        {
          RectangleF _rect = new RectangleF(10, l, 1000, yPos);
          e.Graphics.FillRectangle(brush, _rect);
          addBackGround = false;
        }
        else
          addBackGround = true;

        e.Graphics.DrawString(Row, ll, Brushes.Black, yPos, l, drawFormat);
      }
      // The two steps leave one blank row between the last drawing row and the "Header" title.
      l += yPos;
      l += yPos;
      e.Graphics.DrawString("Header", ll, Brushes.Black, yPos, l, drawFormat);

      //Header
      addBackGround = true;
      foreach (DataGridViewRow rw in dataGridViewHeader.Rows)
      {
        if (printRow++ < _printStartRow)
        {
          addBackGround = !addBackGround;
          continue;
        }
        if (l + 2 * yPos > e.MarginBounds.Bottom && printRow - 1 > _printStartRow)
        {
          _printStartRow = printRow - 1;
          e.HasMorePages = true;
          return;
        }
        Row = Convert.ToString(rw.Cells[0].Value);
        Row += "\t";
        Row += Convert.ToString(rw.Cells[1].Value);

        l += yPos;

        if (addBackGround)
        {
          RectangleF _rect = new RectangleF(10, l, 1000, yPos);
          e.Graphics.FillRectangle(brush, _rect);
          addBackGround = false;
        }
        else
          addBackGround = true;

        e.Graphics.DrawString(Row, ll, Brushes.Black, yPos, l, drawFormat);
      }
      _printStartRow = 0;
    }

    private void DXFInfoForm_FormClosed(object sender, FormClosedEventArgs e)
    {
      lorveLiaControlBlock.Dispose();
    }

    private void dataGridViewHeader_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      
    }

    private void dataGridViewHeader_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      // The drawing grid's handler copies the double-clicked row of the sender as "name: value".
      dataGridViewDrawing_CellDoubleClick(sender, e);
    }
    private void TabControl1_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Changing tabs always restores the entity grid and layout picker and hides the list panel.
      dataGridViewEntities.Visible = true;
      panelEntitiesList.Visible = false;
      labelayout.Visible = true;
      comboBoxLayouts.Visible = true;
      pictureBox5.Visible = true;
    }

    private void dataGridViewEntityBlock_SelectionChanged(object sender, EventArgs e)
    {
      dataGridViewEntityBlock.ClearSelection();
    }

    /// <summary>
    /// Nettoyage des ressources utilisées.
    /// </summary>
    /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
