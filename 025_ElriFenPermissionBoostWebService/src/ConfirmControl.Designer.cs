using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElriFen.PermissionBoost.WebServicesSetup
{
    public partial class ConfirmControl : InstallerControl
    {
        private bool InstallControlAdded = false;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private System.Windows.Forms.Label ConfirmLabel;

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
            this.ConfirmLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // ConfirmLabel
            // 
            this.ConfirmLabel.BackColor = System.Drawing.Color.Transparent;
            this.ConfirmLabel.Location = new System.Drawing.Point(15, 15);
            this.ConfirmLabel.Name = "ConfirmLabel";
            this.ConfirmLabel.Size = new System.Drawing.Size(470, 35);
            this.ConfirmLabel.TabIndex = 0;
            this.ConfirmLabel.Text = "The installer is ready to install Column View Permission for Web Services on your SharePoint server. Click \"Next\" to start the installation.";
            // 
            // ConfirmControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.ConfirmLabel);
            this.Name = "ConfirmControl";
            this.Size =new Size(555, 265);
            this.Load += new System.EventHandler(this.ConfirmControl_Load);
            this.ResumeLayout(false);
        }
    }
}
