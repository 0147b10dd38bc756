namespace ElriFen.PermissionBoost.WebServicesSetup
{
    using System.ComponentModel;
    partial class UpgradeControl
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
            this.RemoveRadioButton = new System.Windows.Forms.RadioButton();
            this.UpgradeRadioButton = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // RemoveRadioButton
            // 
            this.RemoveRadioButton.BackColor = System.Drawing.Color.Transparent;
            this.RemoveRadioButton.AutoSize = true;
            this.RemoveRadioButton.Location = new System.Drawing.Point(36, 110);
            this.RemoveRadioButton.Name = "RemoveRadioButton";
            this.RemoveRadioButton.Size = new System.Drawing.Size(267, 17);
            this.RemoveRadioButton.TabIndex = 3;
            this.RemoveRadioButton.Text = "Remove Column View Permission for Web Services";
            this.RemoveRadioButton.UseVisualStyleBackColor = true;
            this.RemoveRadioButton.CheckedChanged += new System.EventHandler(this.RemoveRadioButton_CheckedChanged);
            // 
            // UpgradeRadioButton
            // 
            this.UpgradeRadioButton.BackColor = System.Drawing.Color.Transparent;
            this.UpgradeRadioButton.AutoSize = true;
            this.UpgradeRadioButton.Checked = true;
            this.UpgradeRadioButton.Location = new System.Drawing.Point(36, 87);
            this.UpgradeRadioButton.Name = "UpgradeRadioButton";
            this.UpgradeRadioButton.Size = new System.Drawing.Size(268, 17);
            this.UpgradeRadioButton.TabIndex = 4;
            this.UpgradeRadioButton.TabStop = true;
            this.UpgradeRadioButton.Text = "Upgrade Column View Permission for Web Services";
            this.UpgradeRadioButton.UseVisualStyleBackColor = true;
            this.UpgradeRadioButton.CheckedChanged += new System.EventHandler(this.UpgradeRadioButton_CheckedChanged);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(15, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(427, 23);
            this.label1.TabIndex = 2;
            this.label1.Text = "Another version  is already installed. What would you like to do?";
            // 
            // UpgradeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.RemoveRadioButton);
            this.Controls.Add(this.UpgradeRadioButton);
            this.Controls.Add(this.label1);
            this.Name = "UpgradeControl";
            this.Size = new System.Drawing.Size(557, 236);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        
        private System.Windows.Forms.RadioButton RemoveRadioButton;
        private System.Windows.Forms.RadioButton UpgradeRadioButton;
        private System.Windows.Forms.Label label1;
    }
}
