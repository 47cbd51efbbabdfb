/*
 * Lets the user pick an AciColor index from three painted swatch panels, a typed number, or the
 * ByLayer and ByBlock buttons. The caller sets selectedColor and ControlForeColor before showing
 * the form, and Load snapshots selectedColor so Cancel can restore it. Each panel's MouseMove maps
 * the pointer to an index in the shared cIndex field and shows its number and RGB. The matching
 * MouseUp commits cIndex to selectedColor, repaints all three panels so the old frame is cleared,
 * and updates the preview. Typed text is checked on every key and applied when OK is clicked.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;


namespace LorveLia
{
    internal partial class PaletteForm : Form
    {
        #region constructor

        /// <summary>
        /// Index under the pointer from the last MouseMove on any of the three panels, -1 until the
        /// first hover; each MouseUp handler reads it to commit the choice, so it can still hold a
        /// value left by another panel.
        /// </summary>
        short cIndex = -1;
        /// <summary>
        /// Snapshot of selectedColor taken in Load; Cancel restores it so the caller gets back the
        /// colour it passed in.
        /// </summary>
        private AciColor initColor;

        internal PaletteForm()
        {
            InitializeComponent();
        }
 
        #endregion

        #region public field

        /// <summary>
        /// Both input and output: the caller sets it before showing the form and reads it after the
        /// dialog closes.
        /// </summary>
        internal AciColor selectedColor;
        /// <summary>
        /// Used in place of the palette colour wherever index 7 is drawn, previewed or has its RGB
        /// shown.
        /// </summary>
        internal Color ControlForeColor;

        #endregion

        #region events handler

        private void PaletteForm_Load(object sender, EventArgs e)
        {
            // Load runs before any user input, so this captures the caller's colour before any
            // handler can overwrite selectedColor.
            this.initColor = this.selectedColor;
            this.textColorBox.Text = this.selectedColor.ToString();

            // Index 7 previews with ControlForeColor so it matches how PaintPanel2 fills that
            // index.
            if (this.initColor.Index != 7)
                    this.panelColor.BackColor = this.selectedColor.ToColor();
            else
                 this.panelColor.BackColor = this.ControlForeColor;
        }


        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            // Runs when Cancel is clicked or Escape triggers CancelButton; the form still closes
            // with DialogResult.Cancel, and selectedColor goes back to the Load snapshot.
            this.selectedColor = this.initColor;
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            this.PaintPanel1();
        }

        private void panel2_Paint(object sender, PaintEventArgs e)
        {
            this.PaintPanel2();
        }



        private void panel2_MouseMove(object sender, MouseEventArgs e)
        {
            // Nine equal columns for indices 1 to 9; with the designer width of 306 each is 34
            // pixels, so x = 120 gives 120 / 34 + 1 = 4.
            var width = (this.panel2.Width) / 9;
            var height = this.panel2.Height;
            var aux = (e.X) / width + 1;

            Graphics g = this.panel2.CreateGraphics();
            Pen p = new Pen(Color.Black);
            // The leftover pixels past the ninth column give 10, which is ignored and leaves
            // cIndex as it was.
            if (aux < 10)
            {
                this.labelIndexColor.Text = aux.ToString();

                if (aux != 7)
                {
                    this.labelRGBColor.Text = (AciColor.FromCadIndex((short)aux).ToColor()).R.ToString();
                    this.labelRGBColor.Text += ", " + (AciColor.FromCadIndex((short)aux).ToColor()).G.ToString();
                    this.labelRGBColor.Text += ", " + (AciColor.FromCadIndex((short)aux).ToColor()).B.ToString();
                }
                else
                {
                    this.labelRGBColor.Text = this.ControlForeColor.R.ToString();
                    this.labelRGBColor.Text += ", " + this.ControlForeColor.G.ToString();
                    this.labelRGBColor.Text += ", " + this.ControlForeColor.B.ToString();
                }
                this.cIndex = (short)aux;
            }



        }

        private void panel1_MouseMove(object sender, MouseEventArgs e)
        {
            // After the first paint the panel is 200 high, so rows are 20 pixels; with the
            // designer width of 561, columns are 23 pixels, leaving a 9-pixel strip on the right.
            int height = this.panel1.Height / 10;
            int width = this.panel1.Width / 24;
            // aux numbers the cells row by row from 1, so rows 0 to 4 give 1 to 120 and rows 5 to
            // 9 give 121 to 240.
            int aux = (e.X) / width + (e.Y) / height * 24 +1;

            // Both branches rebuild the index PaintPanel1 drew there: column c gives the tens (c +
            // 1) * 10, rows 0 to 4 add 8, 6, 4, 2, 0 and rows 5 to 9 add 1, 3, 5, 7, 9. Column 2,
            // row 1: aux = 27, cIndex = 30 + 6 = 36; column 0, row 7: aux = 169, cIndex = 10 + 5 =
            // 15.
            if (aux <= 120)
                this.cIndex = (short)((aux - (e.Y) / height * 24) * 10 + (4 - (e.Y) / height) * 2);
            else
                this.cIndex = (short)((aux - (e.Y) / height * 24) * 10 + ((e.Y) / height - 5) * 2+1);

            // Values above 255, such as 258 from the empty strip at row 0, leave the labels
            // unchanged, though cIndex keeps them.
            if (this.cIndex <= 255)
            {
                this.labelIndexColor.Text = this.cIndex.ToString();
                this.labelRGBColor.Text = (AciColor.FromCadIndex(this.cIndex).ToColor()).R.ToString();
                this.labelRGBColor.Text = this.labelRGBColor.Text + ", " + (AciColor.FromCadIndex(this.cIndex).ToColor()).G.ToString();
                this.labelRGBColor.Text = this.labelRGBColor.Text + ", " + (AciColor.FromCadIndex(this.cIndex).ToColor()).B.ToString();
            }
        }

        private void panel2_MouseUp(object sender, MouseEventArgs e)
        {
            // The box takes cIndex before the check, so a click with no prior hover writes -1 into
            // it.
            this.textColorBox.Text = this.cIndex.ToString();
            if (this.cIndex >= 0)
            {
                // Repainting clears every panel and frames only the new index, so the old frame
                // disappears; the thicker frame below comes afterwards because the repaint's Clear
                // would erase it.
                this.selectedColor = AciColor.FromCadIndex(this.cIndex);
                this.PaintPanel1();
                this.PaintPanel2();
                this.PaintPanel3();

                // Snaps the click to its cell: with 34-pixel columns, x = 120 frames the rectangle
                // starting at x = 102.
                var width = (this.panel2.Width) / 9;
                var height = this.panel2.Height;

                Graphics g = this.panel2.CreateGraphics();
                Pen p = new Pen(Color.Black, 2);
                g.DrawRectangle(p, ((e.X) / width) * width, ((e.Y) / height) * height, width - 1, height - 1);

                // Moves focus off the panels to OK, so Enter or Space confirms the choice.
                this.ButtonOk.Focus();
                if (this.selectedColor.Index != 7)
                    this.panelColor.BackColor = this.selectedColor.ToColor();
                else
                    this.panelColor.BackColor = this.ControlForeColor;
            }
        }

        private void panel1_MouseUp(object sender, MouseEventArgs e)
        {
            // The strip right of the 24th column holds no swatch.
            if (e.X >= this.panel1.Width / 24 * 24) return;
            this.textColorBox.Text = this.cIndex.ToString();
            if (this.cIndex >= 0)
            {
                this.selectedColor = AciColor.FromCadIndex(this.cIndex);
                this.PaintPanel1();
                this.PaintPanel2();
                this.PaintPanel3();

                var height = this.panel1.Height / 10;
                var width = this.panel1.Width / 24;

                Graphics g = this.panel1.CreateGraphics();
                Pen p = new Pen(Color.Black, 2);
                g.DrawRectangle(p, ((e.X) / width) * width, ((e.Y) / height) * height, width - 1, height - 1);
                this.ButtonOk.Focus();
                // Panel1 holds only indices 10 to 249, so index 7 never arrives here and the
                // preview needs no ControlForeColor case.
                this.panelColor.BackColor = this.selectedColor.ToColor();
            }



        }
        #endregion

        #region private methods

        private void PaintPanel1()
        {
            // Draws on a fresh Graphics rather than the Paint event's, so the same method can
            // repaint the panel from the MouseUp and button handlers.
            Graphics g = this.panel1.CreateGraphics();
            g.Clear(Color.White);
            int height = this.panel1.Height / 10;
            int width = this.panel1.Width / 24;
            int width1 = 0;
            int height1 = 0;
            // The first pass fills rows 0 to 4 with offsets 8, 6, 4, 2, 0 added to tens 10 to 240,
            // so row 0 reads 18, 28, ... 248; height1 carries on so the second pass starts at row
            // 5.
            for (short j = 8; j >= 0; j -= 2)
            {
                for (short i = 10; i <= 240; )
                {
                    Brush b = new SolidBrush(AciColor.FromCadIndex((short)(i + j)).ToColor());
                    Rectangle rectangle = base.ClientRectangle;
                    rectangle.Location = new Point(width1, height1);
                    // Cells are one pixel smaller than their step, leaving a white gap between
                    // swatches.
                    rectangle.Size = new Size(width - 1, height - 1);
                    g.FillRectangle(b, rectangle);
                    width1 += width;
                    if ((i + j) == this.selectedColor.Index)
                    {
                        Pen p = new Pen(Color.Black, 2);
                        g.DrawRectangle(p, rectangle);
                    }
                    i += 10;
                }
                width1 = 0;
                height1 += height;
            }

            width1 = 0;
            // The second pass uses odd offsets 1 to 9, so row 5 reads 11, 21, ... 241 and row 9
            // reads 19 ... 249; together the passes cover each index from 10 to 249 once.
            for (short j = 1; j <= 9; j += 2)
            {
                for (short i = 10; i <= 240; )
                {
                    Brush b = new SolidBrush(AciColor.FromCadIndex((short)(i + j)).ToColor());
                    Rectangle rectangle = base.ClientRectangle;
                    rectangle.Location = new Point(width1, height1);
                    rectangle.Size = new Size(width - 1, height - 1);
                    g.FillRectangle(b, rectangle);
                    width1 += width;
                    if ((i + j) == this.selectedColor.Index)
                    {
                        Pen p = new Pen(Color.Black, 2);
                        g.DrawRectangle(p, rectangle);
                    }
                    i += 10;
                }
                width1 = 0;
                height1 += height;
            }
            // Sets the panel to 200 pixels so later row heights are 20; the cells of this call
            // were laid out with the height the panel had on entry.
            this.panel1.Height = 200;
        }

        private void PaintPanel2()
        {
            Graphics g = this.panel2.CreateGraphics();
            g.Clear(Color.White);
            // Nine cells for indices 1 to 9, each inset by one pixel on every side.
            int width = (this.panel2.Width) / 9;
            int height = this.panel2.Height;

            for (short i = 1; i <= 9; i++)
            {
                Brush b = new SolidBrush(AciColor.FromCadIndex(i).ToColor());

                // Index 7 is filled with ControlForeColor rather than its palette colour.
                if (i == 7)
                    b = new SolidBrush(this.ControlForeColor);

                Rectangle rectangle = base.ClientRectangle;
                rectangle.Location = new Point(width * (i - 1) + 1, 1);
                rectangle.Size = new Size(width - 2, height - 2);
                g.FillRectangle(b, rectangle);

                if (i == this.selectedColor.Index)
                {
                    Pen p = new Pen(Color.Black, 2);
                    g.DrawRectangle(p, rectangle);
                }
            }
        }

        private void buttonByLayer_Click(object sender, EventArgs e)
        {
            // Setting the text first makes the check below pass, which re-enables OK if typing had
            // disabled it.
            this.textColorBox.Text = "ByLayer";
            this.selectedColor = AciColor.ByLayer;
            this.PaintPanel1();
            this.PaintPanel2();
            this.PaintPanel3();

            if ((this.textColorBox.Text.Trim().ToLower() == "bylayer") ||
                 (this.textColorBox.Text.Trim().ToLower() == "byblock"))
                this.ButtonOk.Enabled = true;

            this.ButtonOk.Focus();
            this.panelColor.BackColor = this.selectedColor.ToColor();

        }

        private void buttonByBlock_Click(object sender, EventArgs e)
        {
            this.textColorBox.Text = "ByBlock";
            this.selectedColor = AciColor.ByBlock;
            this.PaintPanel1();
            this.PaintPanel2();
            this.PaintPanel3();

            if ((this.textColorBox.Text.Trim().ToLower() == "bylayer") ||
                (this.textColorBox.Text.Trim().ToLower() == "byblock"))
                this.ButtonOk.Enabled = true;

            this.ButtonOk.Focus();
            this.panelColor.BackColor = this.selectedColor.ToColor();
        }

        private void textColorBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Swallows every key that is neither a digit nor a control key such as Backspace, so
            // typed text stays digits; with MaxLength 4 it holds at most four characters.
            e.Handled = !char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar);
        }

        private void textColorBox_KeyUp(object sender, KeyEventArgs e)
        {


            // Empty text disables OK; numeric text enables it only for 1 to 255, so "0" and "300"
            // disable it and "42" enables it; other text, such as "ByLaye" after a Backspace on
            // "ByLayer", leaves OK as it was.
            if (this.textColorBox.Text.Trim() != "")
            {
                if (IsNumeric(this.textColorBox.Text))
                {
                    int typedIndex;
                    if (!int.TryParse(this.textColorBox.Text.Trim(), out typedIndex) || (typedIndex < 1) || typedIndex > 255)
                        this.ButtonOk.Enabled = false;
                    else
                        this.ButtonOk.Enabled = true;
                }

            }
            else
            {
                this.ButtonOk.Enabled = false;
            }

        }

        private bool IsNumeric(Object Expression)
        {
            double retNum;
            // NumberStyles.Any accepts forms such as "1e2" that int.TryParse then rejects, so the
            // range test in textColorBox_KeyUp has the final say.
            bool isNum = Double.TryParse(Convert.ToString(Expression), System.Globalization.NumberStyles.Any, NumberFormatInfo.InvariantInfo, out retNum);
            return isNum;
        }

        private void panel3_Paint(object sender, PaintEventArgs e)
        {
            this.PaintPanel3();
        }

        private void PaintPanel3()
        {
            Graphics g = this.panel3.CreateGraphics();
            g.Clear(Color.White);
            // Six cells for indices 250 to 255; j counts columns from 1 while i runs over the
            // indices.
            int width = (this.panel3.Width) / 6;
            int height = this.panel3.Height;
            int j = 1;

            for (short i = 250; i <= 255; i++)
            {
                Brush b = new SolidBrush(AciColor.FromCadIndex(i).ToColor());
                Rectangle rectangle = base.ClientRectangle;
                rectangle.Location = new Point(width * (j - 1) + 1, 1);
                rectangle.Size = new Size(width - 2, height - 2);
                g.FillRectangle(b, rectangle);

                if (i == this.selectedColor.Index)
                {
                    Pen p = new Pen(Color.Black, 2);
                    g.DrawRectangle(p, rectangle);
                }
                j++;
            }

        }

        private void panel3_MouseMove(object sender, MouseEventArgs e)
        {
            var width = (this.panel3.Width) / 6;
            var height = this.panel3.Height;
            // With the designer width of 203 each cell is 33 pixels, so x = 70 gives 70 / 33 + 250
            // = 252; the leftover pixels from x = 198 give 256, which the test below ignores.
            var aux = (e.X) / width + 250;

            Graphics g = this.panel3.CreateGraphics();
            Pen p = new Pen(Color.Black);
            if ((aux >= 250) && (aux <= 255))
            {
                this.labelIndexColor.Text = aux.ToString();

                    this.labelRGBColor.Text = (AciColor.FromCadIndex((short)aux).ToColor()).R.ToString();
                    this.labelRGBColor.Text += ", " + (AciColor.FromCadIndex((short)aux).ToColor()).G.ToString();
                    this.labelRGBColor.Text += ", " + (AciColor.FromCadIndex((short)aux).ToColor()).B.ToString();

                this.cIndex = (short)aux;
            }
        }

        private void panel3_MouseUp(object sender, MouseEventArgs e)
        {
            this.textColorBox.Text = this.cIndex.ToString();
            // Tests for 250 rather than 0 because, after a release past the sixth cell, cIndex may
            // still hold an earlier index, possibly from another panel.
            if (this.cIndex >= 250)
            {
                this.selectedColor = AciColor.FromCadIndex(this.cIndex);
                this.PaintPanel1();
                this.PaintPanel2();
                this.PaintPanel3();

                var width = (this.panel3.Width) / 6;
                var height = this.panel3.Height;

                Graphics g = this.panel3.CreateGraphics();
                Pen p = new Pen(Color.Black, 2);
                g.DrawRectangle(p, ((e.X) / width) * width, ((e.Y) / height) * height, width - 1, height - 1);

                this.ButtonOk.Focus();
                // Indices 250 to 255 never include 7, so the preview uses the palette colour.
                this.panelColor.BackColor = this.selectedColor.ToColor();

            }
        }

        #endregion

        /// <summary>
        /// ButtonOk has DialogResult.OK, so the form closes after this. An index typed in the box
        /// (1 to 255, as textColorBox_KeyUp accepts) becomes the selected colour; an unchanged box
        /// keeps the selected colour itself, which ShowLayers compares by reference.
        /// </summary>
        private void ButtonOk_Click(object sender, EventArgs e)
        {
            // short.TryParse fails on text such as "ByLayer", so a colour picked with the ByLayer
            // or ByBlock button is kept as set.
            short index;
            if (this.textColorBox.Text != this.selectedColor.ToString() && short.TryParse(this.textColorBox.Text, out index) && index >= 1 && index <= 255)
                this.selectedColor = AciColor.FromCadIndex(index);
        }

        private void panel3_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The first click's MouseUp has already committed the swatch; setting DialogResult
            // closes the modal form with OK without running ButtonOk_Click.
            DialogResult = DialogResult.OK;
        }

        private void panel1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // As with panel3, closes with the swatch committed by the preceding MouseUp.
            DialogResult = DialogResult.OK;
        }

        private void panel2_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // As with panel3, closes with the swatch committed by the preceding MouseUp.
            DialogResult = DialogResult.OK;
        }

    }
}
