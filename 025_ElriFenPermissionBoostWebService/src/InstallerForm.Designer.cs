using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElriFen.PermissionBoost.WebServicesSetup
{
    public partial class InstallerForm : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private Panel TitlePanel;
        private Panel BottomSeparatorPanel;
        private Label TitleLabel;
        private Button cancelButton;
        private Button nextButton;
        private PictureBox LogoPictureBox;
        private Label VendorLabel;
        private Panel ContentPanel;
        private Panel TopSeparatorPanel;
        private Button backButton;
        private TableLayoutPanel ButtonPanel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InstallerForm));
            this.TitlePanel = new Panel();
            this.LogoPictureBox = new PictureBox();
            this.TopSeparatorPanel = new Panel();
            this.TitleLabel = new Label();
            this.cancelButton = new Button();
            this.nextButton = new Button();
            this.BottomSeparatorPanel = new Panel();
            this.VendorLabel = new Label();
            this.ContentPanel = new Panel();
            this.backButton = new Button();
            this.ButtonPanel = new TableLayoutPanel();
            this.TitlePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LogoPictureBox)).BeginInit();
            this.ButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // TitlePanel
            // 
            this.TitlePanel.BackColor = Color.White;
            this.TitlePanel.Controls.Add(this.LogoPictureBox);
            this.TitlePanel.Controls.Add(this.TopSeparatorPanel);
            this.TitlePanel.Controls.Add(this.TitleLabel);
            this.TitlePanel.Dock = DockStyle.Top;
            this.TitlePanel.Location = new Point(0, 0);
            this.TitlePanel.Name = "TitlePanel";
            this.TitlePanel.Size = new Size(555, 73);
            this.TitlePanel.TabIndex = 1;
            // 
            // LogoPictureBox
            // 
            this.LogoPictureBox.Anchor = AnchorStyles.Right;
            this.LogoPictureBox.BackColor = Color.White;
            this.LogoPictureBox.BackgroundImageLayout = ImageLayout.Center;
            this.LogoPictureBox.Location = new Point(485, 0);
            this.LogoPictureBox.Name = "LogoPictureBox";
            this.LogoPictureBox.Size = new Size(70, 70);
            this.LogoPictureBox.TabIndex = 2;
            this.LogoPictureBox.TabStop = false;
            // 
            // TopSeparatorPanel
            // 
            this.TopSeparatorPanel.BackColor = Color.Transparent;
            this.TopSeparatorPanel.Location = new Point(0, 72);
            this.TopSeparatorPanel.Name = "TopSeparatorPanel";
            this.TopSeparatorPanel.Size = new Size(555, 1);
            this.TopSeparatorPanel.TabIndex = 1;
            // 
            // TitleLabel
            // 
            this.TitleLabel.BackColor = Color.Transparent;
            this.TitleLabel.Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.TitleLabel.Location = new Point(12, 9);
            this.TitleLabel.Name = "TitleLabel";
            this.TitleLabel.Size = new Size(460, 51);
            this.TitleLabel.TabIndex = 1;
            this.TitleLabel.Text = "Welcome to The Column View Permission for Web Services 3.0  Setup Wizard";
            // 
            // cancelButton
            // 
            this.cancelButton.BackColor = Color.Transparent;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.ImeMode = ImeMode.NoControl;
            this.cancelButton.Location = new Point(478, 10);
            this.cancelButton.Margin = new Padding(10, 10, 10, 3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(67, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.CancelButton_Click);
            // 
            // nextButton
            // 
            this.nextButton.BackColor = Color.Transparent;
            this.nextButton.ImeMode = ImeMode.NoControl;
            this.nextButton.Location = new Point(390, 10);
            this.nextButton.Margin = new Padding(3, 10, 3, 3);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new Size(75, 23);
            this.nextButton.TabIndex = 1;
            this.nextButton.Text = "&Next";
            this.nextButton.UseVisualStyleBackColor = true;
            this.nextButton.Click += new EventHandler(this.NextButton_Click);
            // 
            // BottomSeparatorPanel
            // 
            this.BottomSeparatorPanel.BackColor = Color.Transparent;
            this.BottomSeparatorPanel.Dock = DockStyle.Bottom;
            this.BottomSeparatorPanel.Location = new Point(0, 337);
            this.BottomSeparatorPanel.Name = "BottomSeparatorPanel";
            this.BottomSeparatorPanel.Size = new Size(555, 1);
            this.BottomSeparatorPanel.TabIndex = 4;
            // 
            // VendorLabel
            // 
            this.VendorLabel.AutoSize = true;
            this.VendorLabel.BackColor = Color.Transparent;
            this.VendorLabel.Dock = DockStyle.Fill;
            this.VendorLabel.ForeColor = SystemColors.GrayText;
            this.VendorLabel.ImeMode = ImeMode.NoControl;
            this.VendorLabel.Location = new Point(3, 0);
            this.VendorLabel.Name = "VendorLabel";
            this.VendorLabel.Padding = new Padding(0, 0, 0, 3);
            this.VendorLabel.Size = new Size(301, 44);
            this.VendorLabel.TabIndex = 3;
            this.VendorLabel.Text = "Powered by ElriFen";
            // 
            // ContentPanel
            // 
            this.ContentPanel.BackColor = Color.Transparent;
            this.ContentPanel.Dock = DockStyle.Fill;
            this.ContentPanel.Location = new Point(0, 73);
            this.ContentPanel.Name = "ContentPanel";
            this.ContentPanel.Size = new Size(555, 265);
            this.ContentPanel.TabIndex = 5;
            // 
            // backButton
            // 
            this.backButton.BackColor = Color.Transparent;
            this.backButton.ImeMode = ImeMode.NoControl;
            this.backButton.Location = new Point(310, 10);
            this.backButton.Margin = new Padding(3, 10, 3, 3);
            this.backButton.Name = "backButton";
            this.backButton.Size = new Size(74, 23);
            this.backButton.TabIndex = 0;
            this.backButton.Text = "&Back";
            this.backButton.UseVisualStyleBackColor = true;
            this.backButton.Click += new EventHandler(this.PreviousButton_Click);
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.BackColor = Color.Transparent;
            this.ButtonPanel.ColumnCount = 4;
            this.ButtonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.ButtonPanel.ColumnStyles.Add(new ColumnStyle());
            this.ButtonPanel.ColumnStyles.Add(new ColumnStyle());
            this.ButtonPanel.ColumnStyles.Add(new ColumnStyle());
            this.ButtonPanel.Controls.Add(this.VendorLabel, 0, 0);
            this.ButtonPanel.Controls.Add(this.cancelButton, 3, 0);
            this.ButtonPanel.Controls.Add(this.nextButton, 2, 0);
            this.ButtonPanel.Controls.Add(this.backButton, 1, 0);
            this.ButtonPanel.Dock = DockStyle.Bottom;
            this.ButtonPanel.Location = new Point(0, 338);
            this.ButtonPanel.Name = "ButtonPanel";
            this.ButtonPanel.RowCount = 1;
            this.ButtonPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.ButtonPanel.Size = new Size(555, 44);
            this.ButtonPanel.TabIndex = 3;
            // 
            // InstallerForm
            // 
            this.AcceptButton = this.nextButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(555, 382);
            this.Controls.Add(this.BottomSeparatorPanel);
            this.Controls.Add(this.ContentPanel);
            this.Controls.Add(this.ButtonPanel);
            this.Controls.Add(this.TitlePanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "InstallerForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Column View Permission for Web Services";
            this.Load += new EventHandler(this.InstallerForm_Load);
            this.TitlePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.LogoPictureBox)).EndInit();
            this.ButtonPanel.ResumeLayout(false);
            this.ButtonPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
