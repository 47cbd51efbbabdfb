using System.Drawing;
using System.Windows.Forms;

namespace LorveLia
{
    partial class LinetypeForm
    {
        private System.ComponentModel.IContainer components = null;
        internal ComboBox ComboBoxLinetypeNames;
        internal Button ButtonOk;
        internal Button ButtonCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComboBoxLinetypeNames = new ComboBox();
            ButtonOk = new Button();
            ButtonCancel = new Button();
            SuspendLayout();
            ComboBoxLinetypeNames.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxLinetypeNames.Location = new Point(12, 12);
            ComboBoxLinetypeNames.Name = "ComboBoxLinetypeNames";
            ComboBoxLinetypeNames.Size = new Size(296, 23);
            ComboBoxLinetypeNames.TabIndex = 0;
            ButtonOk.DialogResult = DialogResult.OK;
            ButtonOk.Location = new Point(152, 48);
            ButtonOk.Name = "ButtonOk";
            ButtonOk.Size = new Size(75, 27);
            ButtonOk.TabIndex = 1;
            ButtonOk.Text = "Ok";
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.Location = new Point(233, 48);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new Size(75, 27);
            ButtonCancel.TabIndex = 2;
            ButtonCancel.Text = "Cancel";
            AcceptButton = ButtonOk;
            CancelButton = ButtonCancel;
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(320, 87);
            Controls.Add(ComboBoxLinetypeNames);
            Controls.Add(ButtonOk);
            Controls.Add(ButtonCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LinetypeForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Linetype";
            ResumeLayout(false);
        }
    }
}
