using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElriFen.PermissionBoost.WebServicesSetup
{
    public partial class CompletionControl : InstallerControl
    {
        /// <summary>
        /// Guards against appending the server-list page more than once for this instance.
        /// </summary>
        private bool IsInstallControlAdded = false;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private System.Windows.Forms.Label CompeteLabel;
        private System.Windows.Forms.Label ExitLabel;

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
            this.CompeteLabel = new System.Windows.Forms.Label();
            this.ExitLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // CompeteLabel
            // 
            this.CompeteLabel.BackColor = System.Drawing.Color.Transparent;
            this.CompeteLabel.Location = new System.Drawing.Point(15, 15);
            this.CompeteLabel.Name = "CompeteLabel";
            this.CompeteLabel.Size = new System.Drawing.Size(508, 23);
            this.CompeteLabel.TabIndex = 0;
            this.CompeteLabel.Text = "ColumnView Permission for Web Services has been successfully installed.";
            // 
            // ExitLabel
            // 
            this.ExitLabel.BackColor = System.Drawing.Color.Transparent;
            this.ExitLabel.Location = new System.Drawing.Point(15, 38);
            this.ExitLabel.Name = "ExitLabel";
            this.ExitLabel.Size = new System.Drawing.Size(508, 23);
            this.ExitLabel.TabIndex = 0;
            this.ExitLabel.Text = "Click \"Close\" to exit.";
            // 
            // CompletionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.ExitLabel);
            this.Controls.Add(this.CompeteLabel);
            this.Name = "CompletionControl";
            this.Size = new Size(555, 265);
            this.Load += new System.EventHandler(this.CompletionControl_Load);
            this.ResumeLayout(false);
        }
    }
}
