using System.Drawing;
using System.Windows.Forms;

namespace LorveLia
{
    partial class DXFProxyCredentials
    {
        private System.ComponentModel.IContainer components = null;
        // Direct children of the form: the caller finds them by Name in Controls.
        internal Label labelUser;
        internal Label labelPassword;
        internal TextBox textBoxUser;
        internal TextBox textBoxPassword;
        internal Button ButtonOk;
        internal Button ButtonCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            labelUser = new Label();
            labelPassword = new Label();
            textBoxUser = new TextBox();
            textBoxPassword = new TextBox();
            ButtonOk = new Button();
            ButtonCancel = new Button();
            SuspendLayout();
            labelUser.AutoSize = true;
            labelUser.Location = new Point(12, 15);
            labelUser.Name = "labelUser";
            labelUser.Text = "User name:";
            textBoxUser.Location = new Point(100, 12);
            textBoxUser.Name = "textBoxUser";
            textBoxUser.Size = new Size(208, 23);
            textBoxUser.TabIndex = 0;
            labelPassword.AutoSize = true;
            labelPassword.Location = new Point(12, 44);
            labelPassword.Name = "labelPassword";
            labelPassword.Text = "Password:";
            textBoxPassword.Location = new Point(100, 41);
            textBoxPassword.Name = "textBoxPassword";
            textBoxPassword.Size = new Size(208, 23);
            textBoxPassword.TabIndex = 1;
            textBoxPassword.UseSystemPasswordChar = true;
            ButtonOk.DialogResult = DialogResult.OK;
            ButtonOk.Location = new Point(152, 78);
            ButtonOk.Name = "ButtonOk";
            ButtonOk.Size = new Size(75, 27);
            ButtonOk.TabIndex = 2;
            ButtonOk.Text = "Ok";
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.Location = new Point(233, 78);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new Size(75, 27);
            ButtonCancel.TabIndex = 3;
            ButtonCancel.Text = "Cancel";
            AcceptButton = ButtonOk;
            CancelButton = ButtonCancel;
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(320, 117);
            Controls.Add(labelUser);
            Controls.Add(textBoxUser);
            Controls.Add(labelPassword);
            Controls.Add(textBoxPassword);
            Controls.Add(ButtonOk);
            Controls.Add(ButtonCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DXFProxyCredentials";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Proxy credentials";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
