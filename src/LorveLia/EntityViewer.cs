/*
 * Shows text in a scrollable multiline box under a label, in a fixed tool window with Ok and Copy
 * buttons. Copy puts the box text on the clipboard and shows a short tooltip near the cursor.
 * KeyPreview lets the form catch Escape before its controls do, and Escape closes it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LorveLia
{
    /// <summary>
    /// Entity informations
    /// </summary>
    class EntityViewer : Form
    {
        #region Variables
        private System.ComponentModel.IContainer components;
        internal Button ButtonOk;
        internal TextBox textBoxData;
        internal System.Windows.Forms.Label labelData;
        internal Button buttonCopy;
        #endregion

        public EntityViewer()
        {
            InitializeComponent();
        }

        #region General functions
        #region User interface
        private void buttonCopy_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(textBoxData.Text);
            ShowToolTip("Data copied to clipoard");
        }

        private void ShowToolTip(string message)
        {
            ToolTip tt = new ToolTip();
            // The offset turns the cursor's screen position into one relative to the form's
            // top-left, e.g. cursor (500,300) minus form (400,200) gives (100,100); the tip hides
            // after 1000 ms.
            tt.Show(message, this, Cursor.Position.X - this.Location.X, Cursor.Position.Y - this.Location.Y, 1000);
        }

        private void EntityViewer_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }
        #endregion
        #endregion

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and this check skips
            // it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EntityViewer));
            ButtonOk = new Button();
            textBoxData = new TextBox();
            labelData = new Label();
            buttonCopy = new Button();
            SuspendLayout();
            // 
            // ButtonOk
            // 
            ButtonOk.DialogResult = DialogResult.OK;
            ButtonOk.FlatStyle = FlatStyle.Flat;
            ButtonOk.Location = new Point(608, 365);
            ButtonOk.Margin = new Padding(4, 3, 4, 3);
            ButtonOk.Name = "ButtonOk";
            ButtonOk.Size = new Size(98, 28);
            ButtonOk.TabIndex = 2;
            ButtonOk.Text = "Ok";
            ButtonOk.UseVisualStyleBackColor = true;
            // 
            // textBoxData
            // 
            textBoxData.Location = new Point(14, 60);
            textBoxData.Margin = new Padding(4, 3, 4, 3);
            textBoxData.Multiline = true;
            textBoxData.Name = "textBoxData";
            textBoxData.ScrollBars = ScrollBars.Both;
            textBoxData.Size = new Size(691, 286);
            textBoxData.TabIndex = 10;
            // 
            // labelData
            // 
            labelData.Location = new Point(14, 10);
            labelData.Margin = new Padding(4, 0, 4, 0);
            labelData.Name = "labelData";
            labelData.Size = new Size(692, 46);
            labelData.TabIndex = 11;
            labelData.Text = "labelData";
            // 
            // buttonCopy
            // 
            buttonCopy.FlatStyle = FlatStyle.Flat;
            buttonCopy.Location = new Point(14, 353);
            buttonCopy.Margin = new Padding(4, 3, 4, 3);
            buttonCopy.Name = "buttonCopy";
            buttonCopy.Size = new Size(83, 28);
            buttonCopy.TabIndex = 12;
            buttonCopy.Text = "Copy";
            buttonCopy.UseVisualStyleBackColor = true;
            buttonCopy.Click += buttonCopy_Click;
            // 
            // EntityViewer
            // 
            AcceptButton = ButtonOk;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(720, 406);
            Controls.Add(buttonCopy);
            Controls.Add(textBoxData);
            Controls.Add(labelData);
            Controls.Add(ButtonOk);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Icon = (System.Drawing.Icon)(resources.GetObject("$this.Icon"));
            KeyPreview = true;
            Margin = new Padding(4, 3, 4, 3);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "EntityViewer";
            StartPosition = FormStartPosition.CenterParent;
            Text = "EntityViewer";
            KeyDown += EntityViewer_KeyDown;
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
