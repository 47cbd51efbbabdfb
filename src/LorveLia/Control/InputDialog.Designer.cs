using System.Drawing;
using System.Windows.Forms;

namespace LorveLia
{
    partial class InputDialog
    {
        private System.ComponentModel.IContainer components = null;
        internal Label label1;
        internal TextBox textBox1;
        internal Button ButtonOk;
        internal Button ButtonCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            textBox1 = new TextBox();
            ButtonOk = new Button();
            ButtonCancel = new Button();
            SuspendLayout();
            label1.AutoSize = true;
            label1.Location = new Point(12, 12);
            label1.Name = "label1";
            label1.Text = "Name";
            textBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBox1.Location = new Point(12, 34);
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(296, 23);
            textBox1.TabIndex = 0;
            textBox1.KeyPress += textBox1_KeyPress;
            ButtonOk.Location = new Point(152, 70);
            ButtonOk.Name = "ButtonOk";
            ButtonOk.Size = new Size(75, 27);
            ButtonOk.TabIndex = 1;
            ButtonOk.Text = "Ok";
            ButtonOk.Click += ButtonOk_Click;
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.Location = new Point(233, 70);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new Size(75, 27);
            ButtonCancel.TabIndex = 2;
            ButtonCancel.Text = "Cancel";
            AcceptButton = ButtonOk;
            CancelButton = ButtonCancel;
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(320, 109);
            Controls.Add(label1);
            Controls.Add(textBox1);
            Controls.Add(ButtonOk);
            Controls.Add(ButtonCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "InputDialog";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Input";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
