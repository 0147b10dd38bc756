namespace ElriFen.PermissionBoost.WebServicesSetup
{
    using System.ComponentModel;
    partial class InstallProcessControl
    {
        /// <summary>
        /// Guards against appending the completion page more than once.
        /// </summary>
        private bool IsCompletionControlAdded = false;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        void InitializeComponent()
        {
            this.DetailLabel = new System.Windows.Forms.Label();
            this.ProcessProgressBar = new System.Windows.Forms.ProgressBar();
            this.ServerListBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // DetailLabel
            // 
            this.DetailLabel.BackColor = System.Drawing.Color.Transparent;
            this.DetailLabel.Location = new System.Drawing.Point(15, 15);
            this.DetailLabel.Name = "DetailLabel";
            this.DetailLabel.Size = new System.Drawing.Size(485, 23);
            this.DetailLabel.TabIndex = 0;
            // 
            // ProcessProgressBar
            // 
            this.ProcessProgressBar.Location = new System.Drawing.Point(18, 41);
            this.ProcessProgressBar.Name = "ProcessProgressBar";
            this.ProcessProgressBar.Size = new System.Drawing.Size(485, 20);
            this.ProcessProgressBar.TabIndex = 1;
            // 
            // ServerListBox
            // 
            this.ServerListBox.Location = new System.Drawing.Point(18, 72);
            this.ServerListBox.Name = "ServerListBox";
            this.ServerListBox.Size = new System.Drawing.Size(485, 147);
            this.ServerListBox.TabIndex = 2;
            // 
            // InstallProcessControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.ServerListBox);
            this.Controls.Add(this.ProcessProgressBar);
            this.Controls.Add(this.DetailLabel);
            this.Name = "InstallProcessControl";
            this.Size = new System.Drawing.Size(523, 257);
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Label DetailLabel;
        private System.Windows.Forms.ProgressBar ProcessProgressBar;
        private System.Windows.Forms.ListBox ServerListBox;
    }
}
