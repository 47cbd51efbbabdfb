using System.Drawing;
using System.Windows.Forms;

namespace LorveLia
{
    partial class DXFPlotSettings
    {
        private System.ComponentModel.IContainer components = null;
        internal TableLayoutPanel table;
        internal ComboBox comboBoxMode, comboBoxUnits, comboBoxOrientation, comboBoxRendering;
        internal NumericUpDown numericScale, numericPenWidth, numericAspectRatio;
        internal NumericUpDown numericMarginLeft, numericMarginTop, numericMarginRight, numericMarginBottom, numericOffsetX, numericOffsetY;
        internal Button ButtonOk;
        internal Button ButtonCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void AddRow(string caption, Control editor)
        {
            var label = new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left, Margin = new Padding(3, 6, 3, 3) };
            editor.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            table.Controls.Add(label, 0, table.RowCount);
            table.Controls.Add(editor, 1, table.RowCount);
            table.RowCount++;
        }

        private static ComboBox NewCombo(string name) => new ComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList };

        private static NumericUpDown NewNumeric(string name, decimal min, decimal max) =>
            new NumericUpDown { Name = name, Minimum = min, Maximum = max, DecimalPlaces = 3, Increment = 0.1M };

        private void InitializeComponent()
        {
            table = new TableLayoutPanel();
            comboBoxMode = NewCombo("comboBoxMode");
            comboBoxUnits = NewCombo("comboBoxUnits");
            comboBoxOrientation = NewCombo("comboBoxOrientation");
            comboBoxRendering = NewCombo("comboBoxRendering");
            numericScale = NewNumeric("numericScale", 0.001M, 100000M);
            numericPenWidth = NewNumeric("numericPenWidth", 0M, 1000M);
            numericAspectRatio = NewNumeric("numericAspectRatio", 0.001M, 1000M);
            numericMarginLeft = NewNumeric("numericMarginLeft", 0M, 10000M);
            numericMarginTop = NewNumeric("numericMarginTop", 0M, 10000M);
            numericMarginRight = NewNumeric("numericMarginRight", 0M, 10000M);
            numericMarginBottom = NewNumeric("numericMarginBottom", 0M, 10000M);
            numericOffsetX = NewNumeric("numericOffsetX", -100000M, 100000M);
            numericOffsetY = NewNumeric("numericOffsetY", -100000M, 100000M);
            ButtonOk = new Button();
            ButtonCancel = new Button();
            table.SuspendLayout();
            SuspendLayout();
            table.ColumnCount = 2;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130F));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            table.Location = new Point(12, 12);
            table.Name = "table";
            table.Size = new Size(336, 390);
            table.RowCount = 0;
            AddRow("Plot area:", comboBoxMode);
            AddRow("Units:", comboBoxUnits);
            AddRow("Orientation:", comboBoxOrientation);
            AddRow("Rendering:", comboBoxRendering);
            AddRow("Scale:", numericScale);
            AddRow("Pen width:", numericPenWidth);
            AddRow("Aspect ratio:", numericAspectRatio);
            AddRow("Left margin:", numericMarginLeft);
            AddRow("Top margin:", numericMarginTop);
            AddRow("Right margin:", numericMarginRight);
            AddRow("Bottom margin:", numericMarginBottom);
            AddRow("Offset X:", numericOffsetX);
            AddRow("Offset Y:", numericOffsetY);
            ButtonOk.Location = new Point(192, 410);
            ButtonOk.Name = "ButtonOk";
            ButtonOk.Size = new Size(75, 27);
            ButtonOk.Text = "Ok";
            ButtonOk.Click += ButtonOk_Click;
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.Location = new Point(273, 410);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new Size(75, 27);
            ButtonCancel.Text = "Cancel";
            AcceptButton = ButtonOk;
            CancelButton = ButtonCancel;
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(360, 449);
            Controls.Add(table);
            Controls.Add(ButtonOk);
            Controls.Add(ButtonCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DXFPlotSettings";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Plot settings";
            Load += DXFPlotSettings_Load;
            table.ResumeLayout(false);
            table.PerformLayout();
            ResumeLayout(false);
        }
    }
}
