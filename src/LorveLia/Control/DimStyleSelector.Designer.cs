using System.Drawing;
using System.Windows.Forms;

namespace LorveLia
{
    partial class DimStyleSelector
    {
        private System.ComponentModel.IContainer components = null;
        internal ComboBox ComboBox1;
        internal LorveLiaControl lorveLiaControl1;
        internal PropertyGrid propertyGrid1;
        internal Label labelStyle;
        internal Label labelArrow;
        internal Label labelCurrent;
        internal ComboBox comboBoxArrow;
        internal Button buttonSetCurrent;
        internal Button ButtonOk;
        internal Button ButtonCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            labelStyle = new Label();
            ComboBox1 = new ComboBox();
            buttonSetCurrent = new Button();
            labelCurrent = new Label();
            labelArrow = new Label();
            comboBoxArrow = new ComboBox();
            propertyGrid1 = new PropertyGrid();
            lorveLiaControl1 = new LorveLiaControl();
            ButtonOk = new Button();
            ButtonCancel = new Button();
            SuspendLayout();
            labelStyle.AutoSize = true;
            labelStyle.Location = new Point(12, 15);
            labelStyle.Name = "labelStyle";
            labelStyle.Text = "Dimension style:";
            ComboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBox1.Location = new Point(120, 12);
            ComboBox1.Name = "ComboBox1";
            ComboBox1.Size = new Size(200, 23);
            ComboBox1.TabIndex = 0;
            ComboBox1.SelectedIndexChanged += ComboBox1_SelectedIndexChanged;
            buttonSetCurrent.Location = new Point(330, 10);
            buttonSetCurrent.Name = "buttonSetCurrent";
            buttonSetCurrent.Size = new Size(100, 27);
            buttonSetCurrent.TabIndex = 1;
            buttonSetCurrent.Text = "Set current";
            buttonSetCurrent.Click += buttonSetCurrent_Click;
            labelCurrent.AutoSize = true;
            labelCurrent.Location = new Point(440, 15);
            labelCurrent.Name = "labelCurrent";
            labelArrow.AutoSize = true;
            labelArrow.Location = new Point(12, 47);
            labelArrow.Name = "labelArrow";
            labelArrow.Text = "Arrowhead block:";
            comboBoxArrow.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxArrow.Location = new Point(120, 44);
            comboBoxArrow.Name = "comboBoxArrow";
            comboBoxArrow.Size = new Size(200, 23);
            comboBoxArrow.TabIndex = 2;
            comboBoxArrow.SelectedIndexChanged += comboBoxArrow_SelectedIndexChanged;
            propertyGrid1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            propertyGrid1.Location = new Point(12, 76);
            propertyGrid1.Name = "propertyGrid1";
            propertyGrid1.Size = new Size(308, 380);
            propertyGrid1.TabIndex = 3;
            propertyGrid1.ToolbarVisible = false;
            propertyGrid1.PropertyValueChanged += propertyGrid1_PropertyValueChanged;
            lorveLiaControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lorveLiaControl1.Location = new Point(330, 76);
            lorveLiaControl1.Name = "lorveLiaControl1";
            lorveLiaControl1.Size = new Size(382, 380);
            lorveLiaControl1.DXF = new DxfDocument();
            ButtonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ButtonOk.DialogResult = DialogResult.OK;
            ButtonOk.Location = new Point(556, 466);
            ButtonOk.Name = "ButtonOk";
            ButtonOk.Size = new Size(75, 27);
            ButtonOk.TabIndex = 4;
            ButtonOk.Text = "Ok";
            ButtonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.Location = new Point(637, 466);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new Size(75, 27);
            ButtonCancel.TabIndex = 5;
            ButtonCancel.Text = "Cancel";
            AcceptButton = ButtonOk;
            CancelButton = ButtonCancel;
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(724, 505);
            Controls.Add(labelStyle);
            Controls.Add(ComboBox1);
            Controls.Add(buttonSetCurrent);
            Controls.Add(labelCurrent);
            Controls.Add(labelArrow);
            Controls.Add(comboBoxArrow);
            Controls.Add(propertyGrid1);
            Controls.Add(lorveLiaControl1);
            Controls.Add(ButtonOk);
            Controls.Add(ButtonCancel);
            MinimizeBox = false;
            Name = "DimStyleSelector";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Dimension styles";
            Load += DimStyleSelector_Load;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
