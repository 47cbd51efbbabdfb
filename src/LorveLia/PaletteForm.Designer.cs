namespace LorveLia
{
    partial class PaletteForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PaletteForm));
            this.ButtonOk = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.labelColor = new System.Windows.Forms.Label();
            this.textColorBox = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.labelIndColor = new System.Windows.Forms.Label();
            this.labelIndexColor = new System.Windows.Forms.Label();
            this.labelRGBColor = new System.Windows.Forms.Label();
            this.labelRGB = new System.Windows.Forms.Label();
            this.buttonByLayer = new System.Windows.Forms.Button();
            this.buttonByBlock = new System.Windows.Forms.Button();
            this.panelColor = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // ButtonOk
            // 
            this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonOk.Location = new System.Drawing.Point(370, 407);
            this.ButtonOk.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new System.Drawing.Size(98, 28);
            this.ButtonOk.TabIndex = 0;
            this.ButtonOk.Text = "Ok";
            this.ButtonOk.UseVisualStyleBackColor = true;
            this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonCancel.Location = new System.Drawing.Point(474, 407);
            this.ButtonCancel.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(98, 28);
            this.ButtonCancel.TabIndex = 1;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // labelColor
            // 
            this.labelColor.AutoSize = true;
            this.labelColor.Location = new System.Drawing.Point(10, 384);
            this.labelColor.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelColor.Name = "labelColor";
            this.labelColor.Size = new System.Drawing.Size(36, 15);
            this.labelColor.TabIndex = 3;
            this.labelColor.Text = "Color";
            // 
            // textColorBox
            // 
            this.textColorBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textColorBox.Location = new System.Drawing.Point(13, 412);
            this.textColorBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.textColorBox.MaxLength = 4;
            this.textColorBox.Name = "textColorBox";
            this.textColorBox.Size = new System.Drawing.Size(106, 23);
            this.textColorBox.TabIndex = 4;
            this.textColorBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textColorBox_KeyPress);
            this.textColorBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textColorBox_KeyUp);
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(10, 12);
            this.panel1.Margin = new System.Windows.Forms.Padding(2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(561, 239);
            this.panel1.TabIndex = 5;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            this.panel1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDoubleClick);
            this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
            this.panel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseUp);
            // 
            // panel2
            // 
            this.panel2.Location = new System.Drawing.Point(10, 283);
            this.panel2.Margin = new System.Windows.Forms.Padding(2);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(306, 30);
            this.panel2.TabIndex = 6;
            this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.panel2_Paint);
            this.panel2.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.panel2_MouseDoubleClick);
            this.panel2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel2_MouseMove);
            this.panel2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel2_MouseUp);
            // 
            // labelIndColor
            // 
            this.labelIndColor.AutoSize = true;
            this.labelIndColor.Location = new System.Drawing.Point(10, 253);
            this.labelIndColor.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelIndColor.Name = "labelIndColor";
            this.labelIndColor.Size = new System.Drawing.Size(69, 15);
            this.labelIndColor.TabIndex = 7;
            this.labelIndColor.Text = "Index color:";
            // 
            // labelIndexColor
            // 
            this.labelIndexColor.Location = new System.Drawing.Point(119, 253);
            this.labelIndexColor.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelIndexColor.Name = "labelIndexColor";
            this.labelIndexColor.Size = new System.Drawing.Size(55, 16);
            this.labelIndexColor.TabIndex = 8;
            this.labelIndexColor.Text = "0";
            this.labelIndexColor.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelRGBColor
            // 
            this.labelRGBColor.Location = new System.Drawing.Point(463, 253);
            this.labelRGBColor.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelRGBColor.Name = "labelRGBColor";
            this.labelRGBColor.Size = new System.Drawing.Size(111, 23);
            this.labelRGBColor.TabIndex = 10;
            this.labelRGBColor.Text = "0";
            this.labelRGBColor.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelRGB
            // 
            this.labelRGB.AutoSize = true;
            this.labelRGB.Location = new System.Drawing.Point(224, 253);
            this.labelRGB.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelRGB.Name = "labelRGB";
            this.labelRGB.Size = new System.Drawing.Size(96, 15);
            this.labelRGB.TabIndex = 9;
            this.labelRGB.Text = "Red, Green, Blue:";
            // 
            // buttonByLayer
            // 
            this.buttonByLayer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonByLayer.Location = new System.Drawing.Point(356, 283);
            this.buttonByLayer.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.buttonByLayer.Name = "buttonByLayer";
            this.buttonByLayer.Size = new System.Drawing.Size(103, 30);
            this.buttonByLayer.TabIndex = 2;
            this.buttonByLayer.Text = "ByLayer";
            this.buttonByLayer.UseVisualStyleBackColor = true;
            this.buttonByLayer.Click += new System.EventHandler(this.buttonByLayer_Click);
            // 
            // buttonByBlock
            // 
            this.buttonByBlock.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonByBlock.Location = new System.Drawing.Point(474, 283);
            this.buttonByBlock.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.buttonByBlock.Name = "buttonByBlock";
            this.buttonByBlock.Size = new System.Drawing.Size(100, 30);
            this.buttonByBlock.TabIndex = 3;
            this.buttonByBlock.Text = "ByBlock";
            this.buttonByBlock.UseVisualStyleBackColor = true;
            this.buttonByBlock.Click += new System.EventHandler(this.buttonByBlock_Click);
            // 
            // panelColor
            // 
            this.panelColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelColor.Location = new System.Drawing.Point(136, 393);
            this.panelColor.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.panelColor.Name = "panelColor";
            this.panelColor.Size = new System.Drawing.Size(42, 41);
            this.panelColor.TabIndex = 13;
            // 
            // panel3
            // 
            this.panel3.Location = new System.Drawing.Point(10, 331);
            this.panel3.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(203, 30);
            this.panel3.TabIndex = 14;
            this.panel3.Paint += new System.Windows.Forms.PaintEventHandler(this.panel3_Paint);
            this.panel3.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.panel3_MouseDoubleClick);
            this.panel3.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel3_MouseMove);
            this.panel3.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel3_MouseUp);
            // 
            // PaletteForm
            // 
            this.AcceptButton = this.ButtonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(584, 448);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panelColor);
            this.Controls.Add(this.buttonByBlock);
            this.Controls.Add(this.buttonByLayer);
            this.Controls.Add(this.labelRGBColor);
            this.Controls.Add(this.labelRGB);
            this.Controls.Add(this.labelIndexColor);
            this.Controls.Add(this.labelIndColor);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.textColorBox);
            this.Controls.Add(this.labelColor);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PaletteForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select Color";
            this.Load += new System.EventHandler(this.PaletteForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        internal System.Windows.Forms.Button ButtonOk;
        internal System.Windows.Forms.Button ButtonCancel;
        internal System.Windows.Forms.Label labelColor;
        private System.Windows.Forms.TextBox textColorBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        internal System.Windows.Forms.Label labelIndColor;
        private System.Windows.Forms.Label labelIndexColor;
        private System.Windows.Forms.Label labelRGBColor;
        internal System.Windows.Forms.Label labelRGB;
        internal System.Windows.Forms.Button buttonByLayer;
        internal System.Windows.Forms.Button buttonByBlock;
        private System.Windows.Forms.Panel panelColor;
        private System.Windows.Forms.Panel panel3;
    }
}
