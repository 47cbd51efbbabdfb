/*
 * Saves the block shown in this form to a DXF file. A save dialog offers six DXF formats and
 * preselects the one matching the drawing's current version. The chosen format is then turned back
 * into a DXF version for writing. The filter order and both switches must stay in step.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace LorveLia
{
    partial class DXFInfoForm : Form
    {
        private void pictureBox2_Click(object sender, EventArgs e)
        {
            saveFileDialog1.DefaultExt = "dxf";
            saveFileDialog1.Filter = "AutoCAD 2000 DXF|*.dxf";
            // FilterIndex is 1-based over these entries, so 1 is 2000, 2 is 2004, and so on up to
            // 6 for 2018; both switches below rely on this order.
            saveFileDialog1.Filter += "|AutoCAD 2004 DXF|*.dxf";
            saveFileDialog1.Filter += "|AutoCAD 2007 DXF|*.dxf";
            saveFileDialog1.Filter += "|AutoCAD 2010 DXF|*.dxf";
            saveFileDialog1.Filter += "|AutoCAD 2013 DXF|*.dxf";
            saveFileDialog1.Filter += "|AutoCAD 2018 DXF|*.dxf";

            switch (LorveLiaControl.DXF.DrawingVariables.AcadVer)
            {
                // Versions with no filter entry (10, 12, 13, 14) share index 6 with 2018, so older
                // drawings are offered the 2018 format.
                case Header.DxfVersion.AutoCad10:
                case Header.DxfVersion.AutoCad12:
                case Header.DxfVersion.AutoCad13:
                case Header.DxfVersion.AutoCad14:
                case Header.DxfVersion.AutoCad2018:
                    saveFileDialog1.FilterIndex = 6;
                    break;
                case Header.DxfVersion.AutoCad2000:
                    saveFileDialog1.FilterIndex = 1;
                    break;
                case Header.DxfVersion.AutoCad2004:
                    saveFileDialog1.FilterIndex = 2;
                    break;
                case Header.DxfVersion.AutoCad2007:
                    saveFileDialog1.FilterIndex = 3;
                    break;
                case Header.DxfVersion.AutoCad2010:
                    saveFileDialog1.FilterIndex = 4;
                    break;
                case Header.DxfVersion.AutoCad2013:
                    saveFileDialog1.FilterIndex = 5;
                    break;
            }

            // Asterisks are stripped because Windows file names cannot contain them; a label of
            // "*U12" gives "U12".
            saveFileDialog1.FileName = labelDXFBlockName.Text.Replace("*", "");
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The 2018 default also covers any index outside 1 to 6.
                LorveLia.Header.DxfVersion dxfVersion = LorveLia.Header.DxfVersion.AutoCad2018;
                switch (saveFileDialog1.FilterIndex)
                {
                    case 6:
                        dxfVersion = LorveLia.Header.DxfVersion.AutoCad2018;
                        break;
                    case 1:
                        dxfVersion = LorveLia.Header.DxfVersion.AutoCad2000;
                        break;
                    case 2:
                        dxfVersion = LorveLia.Header.DxfVersion.AutoCad2004;
                        break;
                    case 3:
                        dxfVersion = LorveLia.Header.DxfVersion.AutoCad2007;
                        break;
                    case 4:
                        dxfVersion = LorveLia.Header.DxfVersion.AutoCad2010;
                        break;
                    case 5:
                        dxfVersion = LorveLia.Header.DxfVersion.AutoCad2013;
                        break;
                }
                lorveLiaControlBlock.WriteDXF(saveFileDialog1.FileName, dxfVersion, false, "");
            }
        }

        /// <summary>
        /// With no handler code, e.Cancel stays false, so only the dialog's own checks decide
        /// whether OK goes through.
        /// </summary>
        private void saveFileDialog1_FileOk(object sender, CancelEventArgs e)
        {

        }
    }
}
