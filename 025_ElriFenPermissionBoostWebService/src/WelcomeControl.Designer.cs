namespace ElriFen.PermissionBoost.WebServicesSetup
{
    using System.ComponentModel;
    partial class WelcomeControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WelcomeControl));
            this.WelcomeTopLabel = new System.Windows.Forms.Label();
            this.WelcomeButtomLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // WelcomeTopLabel
            // 
            this.WelcomeTopLabel.Location = new System.Drawing.Point(15, 15);
            this.WelcomeTopLabel.Name = "WelcomeTopLabel";
            this.WelcomeTopLabel.Size = new System.Drawing.Size(455, 37);
            this.WelcomeTopLabel.TabIndex = 0;
            this.WelcomeTopLabel.Text = "The installer will guide you through the steps required to install Column View Permission for Web Services on your SharePoint server.";
            // 
            // WelcomeButtomLabel
            // 
            this.WelcomeButtomLabel.Location = new System.Drawing.Point(15, 181);
            this.WelcomeButtomLabel.Name = "WelcomeButtomLabel";
            this.WelcomeButtomLabel.Size = new System.Drawing.Size(452, 54);
            this.WelcomeButtomLabel.TabIndex = 1;
            this.WelcomeButtomLabel.Text = resources.GetString("WelcomeButtomLabel.Text");
            // 
            // WelcomeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.WelcomeButtomLabel);
            this.Controls.Add(this.WelcomeTopLabel);
            this.Name = "WelcomeControl";
            this.Size = new System.Drawing.Size(487, 240);
            this.Load += new System.EventHandler(this.WelcomeControl_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label WelcomeTopLabel;
        private System.Windows.Forms.Label WelcomeButtomLabel;
    }
}
