using System.Drawing;
using System.Windows.Forms;

namespace LorveLia
{
    partial class PropertiesForm
    {
        private System.ComponentModel.IContainer components = null;
        internal PropertyGrid propertyGrid1;
        internal Label labelInfo;
        internal Panel panelBottom;
        internal Button ButtonClose;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            propertyGrid1 = new PropertyGrid();
            labelInfo = new Label();
            panelBottom = new Panel();
            ButtonClose = new Button();
            panelBottom.SuspendLayout();
            SuspendLayout();
            labelInfo.Dock = DockStyle.Top;
            labelInfo.Name = "labelInfo";
            labelInfo.Padding = new Padding(4, 0, 0, 0);
            labelInfo.Size = new Size(424, 24);
            labelInfo.TextAlign = ContentAlignment.MiddleLeft;
            propertyGrid1.Dock = DockStyle.Fill;
            propertyGrid1.Name = "propertyGrid1";
            propertyGrid1.TabIndex = 0;
            propertyGrid1.ToolbarVisible = false;
            ButtonClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            ButtonClose.DialogResult = DialogResult.OK;
            ButtonClose.Location = new Point(337, 7);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(75, 27);
            ButtonClose.TabIndex = 1;
            ButtonClose.Text = "Close";
            panelBottom.Controls.Add(ButtonClose);
            panelBottom.Dock = DockStyle.Bottom;
            panelBottom.Name = "panelBottom";
            panelBottom.Size = new Size(424, 42);
            AcceptButton = ButtonClose;
            CancelButton = ButtonClose;
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(424, 520);
            Controls.Add(propertyGrid1);
            Controls.Add(labelInfo);
            Controls.Add(panelBottom);
            MinimizeBox = false;
            Name = "PropertiesForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Properties";
            Load += PropertiesForm_Load;
            panelBottom.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
