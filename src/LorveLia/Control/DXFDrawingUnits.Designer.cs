using System.Drawing;
using System.Windows.Forms;

namespace LorveLia
{
    partial class DXFDrawingUnits
    {
        private System.ComponentModel.IContainer components = null;
        internal GroupBox groupBoxLength;
        internal GroupBox groupBoxAngle;
        internal Label labelLengthType;
        internal Label labelLengthPrecision;
        internal Label labelAngleType;
        internal Label labelAnglePrecision;
        internal ComboBox comboBoxLengthType;
        internal ComboBox comboBoxLengthPrecision;
        internal ComboBox comboBoxAngleType;
        internal ComboBox comboBoxAnglePrecision;
        internal Button ButtonOk;
        internal Button ButtonCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private static ComboBox NewCombo(string name, int y, int tab)
        {
            return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, y), Name = name, Size = new Size(196, 23), TabIndex = tab };
        }

        private static Label NewLabel(string name, string text, int y)
        {
            return new Label { AutoSize = true, Location = new Point(12, y), Name = name, Text = text };
        }

        private void InitializeComponent()
        {
            groupBoxLength = new GroupBox();
            groupBoxAngle = new GroupBox();
            labelLengthType = NewLabel("labelLengthType", "Type:", 22);
            comboBoxLengthType = NewCombo("comboBoxLengthType", 40, 0);
            labelLengthPrecision = NewLabel("labelLengthPrecision", "Precision:", 72);
            comboBoxLengthPrecision = NewCombo("comboBoxLengthPrecision", 90, 1);
            labelAngleType = NewLabel("labelAngleType", "Type:", 22);
            comboBoxAngleType = NewCombo("comboBoxAngleType", 40, 0);
            labelAnglePrecision = NewLabel("labelAnglePrecision", "Precision:", 72);
            comboBoxAnglePrecision = NewCombo("comboBoxAnglePrecision", 90, 1);
            ButtonOk = new Button();
            ButtonCancel = new Button();
            groupBoxLength.SuspendLayout();
            groupBoxAngle.SuspendLayout();
            SuspendLayout();
            groupBoxLength.Controls.AddRange(new Control[] { labelLengthType, comboBoxLengthType, labelLengthPrecision, comboBoxLengthPrecision });
            groupBoxLength.Location = new Point(12, 12);
            groupBoxLength.Name = "groupBoxLength";
            groupBoxLength.Size = new Size(220, 128);
            groupBoxLength.TabIndex = 0;
            groupBoxLength.Text = "Length";
            groupBoxAngle.Controls.AddRange(new Control[] { labelAngleType, comboBoxAngleType, labelAnglePrecision, comboBoxAnglePrecision });
            groupBoxAngle.Location = new Point(244, 12);
            groupBoxAngle.Name = "groupBoxAngle";
            groupBoxAngle.Size = new Size(220, 128);
            groupBoxAngle.TabIndex = 1;
            groupBoxAngle.Text = "Angle";
            ButtonOk.Location = new Point(308, 152);
            ButtonOk.Name = "ButtonOk";
            ButtonOk.Size = new Size(75, 27);
            ButtonOk.TabIndex = 2;
            ButtonOk.Text = "Ok";
            ButtonOk.Click += ButtonOk_Click;
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.Location = new Point(389, 152);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new Size(75, 27);
            ButtonCancel.TabIndex = 3;
            ButtonCancel.Text = "Cancel";
            AcceptButton = ButtonOk;
            CancelButton = ButtonCancel;
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(476, 191);
            Controls.Add(groupBoxLength);
            Controls.Add(groupBoxAngle);
            Controls.Add(ButtonOk);
            Controls.Add(ButtonCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DXFDrawingUnits";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Drawing Units";
            Load += DXFDrawingUnits_Load;
            groupBoxLength.ResumeLayout(false);
            groupBoxLength.PerformLayout();
            groupBoxAngle.ResumeLayout(false);
            groupBoxAngle.PerformLayout();
            ResumeLayout(false);
        }
    }
}
