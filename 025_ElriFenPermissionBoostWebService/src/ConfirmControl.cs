/*
 * Confirmation page shown before the install runs. On its first open it appends the install
 * progress page to the host form's page list, so the Next button leads there.
 */
using System;
using System.Windows.Forms;

using ElriFen.CommonResources;

namespace ElriFen.PermissionBoost.WebServicesSetup
{
    /// <summary>
    /// This control indicates whether the installation can start.
    /// </summary>
    public partial class ConfirmControl : InstallerControl
    {
        public ConfirmControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Perform an action when the control is opened.
        /// </summary>
        /// <param name="options"></param>
        protected internal override void Open(InstallOptions options)
        {
            // AddInstallControls sets this flag, so coming back here with Back does not append a
            // second progress page.
            if (!this.InstallControlAdded)
            {
                this.AddInstallControls();
            }
            
            this.Form.NextButton.Focus();
        }

        #region Private Methods

        private void AddInstallControls()
        {
            InstallerControlList contentControles = this.Form.ContentControls;
            InstallProcessControl installProcessControl = new InstallProcessControl();
            installProcessControl.Title = CommonUIString.ProcessControl_InstallTitle;
            contentControles.Add(installProcessControl);

            // If this page was last in the list, the form disabled Next just before calling Open.
            // Re-enabling it here lets the user move on to the page appended above.
            this.Form.NextButton.Enabled = true;
            this.InstallControlAdded = true;
        }

        private void ConfirmControl_Load(object sender, EventArgs e)
        {
            SetResource();
        }

        private void SetResource()
        {
            this.ConfirmLabel.Text = CommonUIString.ConfirmControl_TopTilte;
        }

        #endregion
    }
}
