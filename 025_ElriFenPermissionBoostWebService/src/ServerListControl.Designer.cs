namespace ElriFen.PermissionBoost.WebServicesSetup
{
    using System.ComponentModel;
    partial class ServerListControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.DetailLabel = new System.Windows.Forms.Label();
            this.ServerListView = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // DetailLabel
            // 
            this.DetailLabel.BackColor = System.Drawing.Color.Transparent;
            this.DetailLabel.AutoSize = true;
            this.DetailLabel.Location = new System.Drawing.Point(15, 15);
            this.DetailLabel.Name = "DetailLabel";
            this.DetailLabel.Size = new System.Drawing.Size(42, 13);
            this.DetailLabel.TabIndex = 0;
            this.DetailLabel.Text = "Details:";
            // 
            // ServerListView
            // 
            this.ServerListView.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ServerListView.FullRowSelect = true;
            this.ServerListView.Location = new System.Drawing.Point(18, 32);
            this.ServerListView.Name = "ServerListView";
            this.ServerListView.Size = new System.Drawing.Size(485, 187);
            this.ServerListView.TabIndex = 1;
            this.ServerListView.UseCompatibleStateImageBehavior = false;
            this.ServerListView.View = System.Windows.Forms.View.Details;
            // 
            // ServerListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.ServerListView);
            this.Controls.Add(this.DetailLabel);
            this.Name = "ServerListControl";
            this.Size = new System.Drawing.Size(523, 257);
            this.Load += new System.EventHandler(this.ServerListControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Label DetailLabel;
        private System.Windows.Forms.ListView ServerListView;
    }
}
