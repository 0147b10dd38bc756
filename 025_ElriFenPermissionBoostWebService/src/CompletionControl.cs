/*
 * Final wizard page that reports which operation finished. For anything other than an uninstall,
 * it can append a server list page to the host form before the user leaves. Open reads the form's
 * Operation to choose the message. It then resets the form's Back, Next and cancel buttons,
 * overriding the states the form set just before calling it.
 */
using System;
using System.Windows.Forms;

using ElriFen.CommonResources;

namespace ElriFen.PermissionBoost.WebServicesSetup
{
    /// <summary>
    /// This control indicates whether the installation is complete.
    /// </summary>
    public partial class CompletionControl : InstallerControl
    {
        public CompletionControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Perform an action when the control is opened.
        /// </summary>
        /// <param name="options"></param>
        protected internal override void Open(InstallOptions options)
        {
            switch (this.Form.Operation)
            {
                case InstallOperation.Install:
                    this.CompeteLabel.Text = CommonUIString.CompletionControl_Information_Installed;
                    break;
                case InstallOperation.Upgrade:
                    this.CompeteLabel.Text = CommonUIString.CompletionControl_Information_Upgraded;
                    break;
                case InstallOperation.Repair:
                    this.CompeteLabel.Text = CommonUIString.CompletionControl_Information_Repaired;
                    break;
                case InstallOperation.Uninstall:
                    this.CompeteLabel.Text = CommonUIString.CompletionControl_Information_Uninstalled;
                    break;
                // Any operation value not listed above falls back to the installed message.
                default:
                    this.CompeteLabel.Text = CommonUIString.CompletionControl_Information_Installed;
                    break;
            }

            // The server list page is appended only when the flag is false and the operation is
            // not an uninstall. The form's Next button then moves to that page, so Next stays
            // enabled while Back and cancel are turned off.
            if (!this.IsInstallControlAdded && this.Form.Operation != InstallOperation.Uninstall)
            {
                InstallerControlList contentControles = this.Form.ContentControls;
                ServerListControl serverListControl = new ServerListControl();
                serverListControl.Title = CommonUIString.Title_InstallComplete;
                contentControles.Add(serverListControl);
                this.ExitLabel.Text = CommonUIString.CompletionControl_Information_SeeDetails;

                this.Form.NextButton.Enabled = true;
                this.Form.BackButton.Enabled = false;
                this.Form.AbortButton.Enabled = false;
            }
            else
            {
                // After an uninstall, or once the flag is set, there is no page to move to. Next
                // and Back are turned off, and the relabelled cancel button is the only way out.
                this.Form.NextButton.Enabled = false;
                this.Form.BackButton.Enabled = false;
                this.Form.AbortButton.Text = CommonUIString.ButtonText_Close;
            }
        }

        #region Private Methods

        private void CompletionControl_Load(object sender, EventArgs e)
        {
            this.ExitLabel.Text = CommonUIString.CoompletionControl_Close;
        }

        #endregion
    }
}
