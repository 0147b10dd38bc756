namespace ElriFen.PermissionBoost.WebServicesSetup
{
    using System;

    using ElriFen.CommonResources;

    /// <summary>
    /// The UpgradeControl prompts before upgrading
    /// </summary>
    public partial class UpgradeControl : InstallerControl
    {
        private readonly InstallProcessControl processControl;
        private bool IsInstallControlAdded = false;

        /// <summary>
        /// Initializes the container.
        /// </summary>
        public UpgradeControl()
        {
            // Built once here; Close adds this same instance to the wizard's pages.
            this.processControl = new InstallProcessControl { Title = CommonUIString.ProcessControl_InstallTitle };
            this.InitializeComponent();
        }

        /// <summary>
        /// Used to set the Back/Next buttons correctly.
        /// </summary>
        /// <param name="options">Installer options</param>
        protected internal override void Open(InstallOptions options)
        {
            // Upgrade is checked by default in the designer, so Next starts enabled.
            bool valid = this.UpgradeRadioButton.Checked || this.RemoveRadioButton.Checked;

            this.Form.Operation = this.RemoveRadioButton.Checked ? InstallOperation.Uninstall : InstallOperation.Upgrade;
            this.Form.NextButton.Enabled = valid;
            this.Form.CheckMSFWA = !this.RemoveRadioButton.Checked;
            this.Form.CheckPermisson3Installed = !this.RemoveRadioButton.Checked;

            // default focus to "Next"
            this.Form.NextButton.Focus();
        }

        protected internal override void Close(InstallOptions options)
        {
            // Close can run again when the user steps back and forward; the flag keeps the process
            // page from being added twice.
            if (!IsInstallControlAdded)
            {
                //Add install process control to update values based on the new current install option
                this.Form.ContentControls.Add(this.processControl);
                IsInstallControlAdded = true;
            }
        }

        /// <summary>
        /// Sets the op type if the Upgrade RadioButton is checked.
        /// </summary>
        private void UpgradeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged also fires on the button losing its check, so only the newly checked
            // one sets the operation.
            if (this.UpgradeRadioButton.Checked)
            {
                this.Form.Operation = InstallOperation.Upgrade;
                this.Form.NextButton.Enabled = true;
                this.Form.CheckMSFWA = true;
                this.Form.CheckPermisson3Installed = true;
            }
        }

        /// <summary>
        /// Sets the op type if the Uninstall RadioButton is checked.
        /// </summary>
        private void RemoveRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (this.RemoveRadioButton.Checked)
            {
                this.Form.Operation = InstallOperation.Uninstall;
                this.Form.NextButton.Enabled = true;
                // Removal turns off both prerequisite checks that upgrade turns on.
                this.Form.CheckMSFWA = false;
                this.Form.CheckPermisson3Installed = false;
            }
        }
    }
}
