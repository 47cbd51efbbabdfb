using LorveLia;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace LorveLia
{
    /// <summary>
    /// Modal dialog whose controls are built in InitializeComponent and filled in AboutBox_Load.
    /// </summary>
    internal class AboutBox : Form
    {
        private IContainer components;
        internal Button ButtonOk;
        private PictureBox pictureBox1;
        private Label label1;
        private Label labelVersion;
        private Label labelCopy;
        private Label labelMessage;
        private PictureBox pictureBoxVeldatorLogo;
        private Label labelWebSite;
        private LinkLabel linkLabelWebSite;
        private Button buttonRegister;
        private ToolTip toolTip1;

        public AboutBox()
        {
            InitializeComponent();
        }

        private void ButtonOk_Click(object sender, EventArgs e)
        {
        }

        private void AboutBox_Load(object sender, EventArgs e)
        {
            Text = "About LorveLia WinForms Component";
            // The version is read from the shared myDXF instance each time the box loads, so it
            // always matches the running component.
            labelVersion.Text = "Version: " + LorveLiaControl.myDXF.Version;
            // The end year comes from the clock, so in a given year the label reads "1999/"
            // followed by that year.
            labelCopy.Text = @"© Copyright  1999/" + System.DateTime.Now.Year.ToString() + " Veldator.com - EU ";
            labelMessage.Text = "";
            // The button starts hidden, and each branch below sets its final visibility. The
            // licensed branch keeps it hidden and the unlicensed branch shows it.
            buttonRegister.Visible = false;

            // Both branches replace the placeholder text and then append to it. Each blank line is
            // two NewLine appends in a row.
            if (LorveLiaControl.myDXF.IsRegistered)
            {
                labelMessage.Text = "This is a licensed version of this control.";
                labelMessage.Text += System.Environment.NewLine;
                labelMessage.Text += System.Environment.NewLine;
                labelMessage.Text += "Warning: this computer program is protected by copyright law" +
                    @" and international treaties.";
                labelMessage.Text += System.Environment.NewLine;
                labelMessage.Text += "Unauthorized reproduction or distribution of this program, or" +
                    " any portion of it, may result in civil and criminal penalties, and will be" +
                    " prosecuted to the maximum extent possible under law.";

                buttonRegister.Visible = false;
            }
            else
            {
                labelMessage.Text = "This is an unlicensed version of this control." +
                    " It's not crippled in any way. This message does not appear in the" +
                    " licensed version.";
                labelMessage.Text += System.Environment.NewLine;
                labelMessage.Text += System.Environment.NewLine;
                labelMessage.Text += "Complete pricing, shipping and licensing information" +
                    " can be found at our Web site.";
                labelMessage.Text += System.Environment.NewLine;
                labelMessage.Text += System.Environment.NewLine;
                labelMessage.Text += "Warning: this computer program is protected by copyright law" +
                    @" and international treaties.";
                labelMessage.Text += System.Environment.NewLine;
                labelMessage.Text += "Unauthorized reproduction or distribution of this program, or" +
                    " any portion of it, may result in civil and criminal penalties, and will be" +
                    " prosecuted to the maximum extent possible under law.";
                buttonRegister.Visible = true;
            }
        }

        private void pictureBoxVeldatorLogo_Click(object sender, EventArgs e)
        {
            // Specify whatever site you want to launch
            string target = "https://www.product-site.example";
            // UseShellExecute must be true for a URL to open in the default browser, because on
            // .NET Core and later it defaults to false and starting a URL without it fails.
            Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
        }

        private void linkLabelWebSite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Specify whatever site you want to launch
            string target = "https://www.product-site.example";
            Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
        }

        private void buttonRegister_Click(object sender, EventArgs e)
        {
            // The dialog is closed before RegisterComponent is called, so registration runs after
            // this box has been dismissed.
            this.Close();
            LorveLiaControl.myDXF.RegisterComponent();
        }

        private void AboutBox_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in InitializeComponent, so the form sees Escape even when a child
            // control has focus.
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the ToolTip, so disposing it releases the tooltip with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The picture boxes are wrapped in BeginInit/EndInit and the form in
        /// SuspendLayout/ResumeLayout so properties apply in one pass. Images and the icon are
        /// loaded from the form's resources by name.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AboutBox));
            this.ButtonOk = new Button();
            this.pictureBox1 = new PictureBox();
            this.label1 = new Label();
            this.labelVersion = new Label();
            this.labelCopy = new Label();
            this.labelMessage = new Label();
            this.pictureBoxVeldatorLogo = new PictureBox();
            this.labelWebSite = new Label();
            this.linkLabelWebSite = new LinkLabel();
            this.buttonRegister = new Button();
            this.toolTip1 = new ToolTip(this.components);
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((ISupportInitialize)(this.pictureBoxVeldatorLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // ButtonOk
            // 
            this.ButtonOk.DialogResult = DialogResult.OK;
            this.ButtonOk.FlatStyle = FlatStyle.Flat;
            this.ButtonOk.Location = new Point(523, 312);
            this.ButtonOk.Margin = new Padding(4, 3, 4, 3);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new Size(134, 37);
            this.ButtonOk.TabIndex = 1;
            this.ButtonOk.Text = "Ok";
            this.ButtonOk.UseVisualStyleBackColor = true;
            this.ButtonOk.Click += new EventHandler(this.ButtonOk_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImageLayout = ImageLayout.Stretch;
            this.pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new Point(14, 13);
            this.pictureBox1.Margin = new Padding(4, 3, 4, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(133, 332);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Arial", 12F, FontStyle.Bold);
            this.label1.Location = new Point(176, 13);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(336, 19);
            this.label1.TabIndex = 4;
            this.label1.Text = "Veldator LorveLia WinForms Component";
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new Point(177, 50);
            this.labelVersion.Margin = new Padding(4, 0, 4, 0);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new Size(48, 15);
            this.labelVersion.TabIndex = 5;
            this.labelVersion.Text = "Version:";
            // 
            // labelCopy
            // 
            this.labelCopy.AutoSize = true;
            this.labelCopy.Location = new Point(177, 75);
            this.labelCopy.Margin = new Padding(4, 0, 4, 0);
            this.labelCopy.Name = "labelCopy";
            this.labelCopy.Size = new Size(60, 15);
            this.labelCopy.TabIndex = 6;
            this.labelCopy.Text = "Copyright";
            // 
            // labelMessage
            // 
            this.labelMessage.Location = new Point(177, 162);
            this.labelMessage.Margin = new Padding(2, 0, 2, 0);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new Size(480, 147);
            this.labelMessage.TabIndex = 7;
            this.labelMessage.Text = "labelMessage";
            // 
            // pictureBoxVeldatorLogo
            // 
            this.pictureBoxVeldatorLogo.Cursor = Cursors.Hand;
            this.pictureBoxVeldatorLogo.Image = (Image)resources.GetObject("pictureBoxVeldatorLogo.Image");
            this.pictureBoxVeldatorLogo.Location = new Point(495, 75);
            this.pictureBoxVeldatorLogo.Margin = new Padding(4, 3, 4, 3);
            this.pictureBoxVeldatorLogo.Name = "pictureBoxVeldatorLogo";
            this.pictureBoxVeldatorLogo.Size = new Size(162, 44);
            this.pictureBoxVeldatorLogo.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBoxVeldatorLogo.TabIndex = 8;
            this.pictureBoxVeldatorLogo.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBoxVeldatorLogo, "Visit web site");
            this.pictureBoxVeldatorLogo.Click += new EventHandler(this.pictureBoxVeldatorLogo_Click);
            // 
            // labelWebSite
            // 
            this.labelWebSite.AutoSize = true;
            this.labelWebSite.Location = new Point(177, 111);
            this.labelWebSite.Margin = new Padding(4, 0, 4, 0);
            this.labelWebSite.Name = "labelWebSite";
            this.labelWebSite.Size = new Size(55, 15);
            this.labelWebSite.TabIndex = 9;
            this.labelWebSite.Text = "Web site:";
            // 
            // linkLabelWebSite
            // 
            this.linkLabelWebSite.AutoSize = true;
            this.linkLabelWebSite.Location = new Point(234, 111);
            this.linkLabelWebSite.Margin = new Padding(4, 0, 4, 0);
            this.linkLabelWebSite.Name = "linkLabelWebSite";
            this.linkLabelWebSite.Size = new Size(146, 15);
            this.linkLabelWebSite.TabIndex = 3;
            this.linkLabelWebSite.TabStop = true;
            this.linkLabelWebSite.Text = "https://www.product-site.example";
            this.toolTip1.SetToolTip(this.linkLabelWebSite, "Visit web site");
            this.linkLabelWebSite.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelWebSite_LinkClicked);
            // 
            // buttonRegister
            // 
            this.buttonRegister.DialogResult = DialogResult.Cancel;
            this.buttonRegister.FlatStyle = FlatStyle.Flat;
            this.buttonRegister.Location = new Point(381, 312);
            this.buttonRegister.Margin = new Padding(4, 3, 4, 3);
            this.buttonRegister.Name = "buttonRegister";
            this.buttonRegister.Size = new Size(134, 37);
            this.buttonRegister.TabIndex = 0;
            this.buttonRegister.Text = "Register...";
            this.buttonRegister.UseVisualStyleBackColor = true;
            this.buttonRegister.Click += new EventHandler(this.buttonRegister_Click);
            // 
            // AboutBox
            // 
            this.AcceptButton = this.ButtonOk;
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.ButtonOk;
            this.ClientSize = new Size(673, 366);
            this.Controls.Add(this.buttonRegister);
            this.Controls.Add(this.linkLabelWebSite);
            this.Controls.Add(this.labelWebSite);
            this.Controls.Add(this.pictureBoxVeldatorLogo);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.labelCopy);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.ButtonOk);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.KeyPreview = true;
            this.Margin = new Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "LorveLia ";
            this.Load += new EventHandler(this.AboutBox_Load);
            this.KeyDown += new KeyEventHandler(this.AboutBox_KeyDown);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            ((ISupportInitialize)(this.pictureBoxVeldatorLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
