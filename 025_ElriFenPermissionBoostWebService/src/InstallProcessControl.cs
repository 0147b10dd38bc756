using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;

using ElriFen.CommonResources;

namespace ElriFen.PermissionBoost.WebServicesSetup
{
    /// <summary>
    /// Does the operation chosen on the earlier pages on every web front-end server of the farm,
    /// and on every other server that has the web services, then leads on to the completion page.
    /// </summary>
    public partial class InstallProcessControl : InstallerControl
    {
        public InstallProcessControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs the operation once. Back stays off afterwards: the farm has been changed.
        /// </summary>
        protected internal override void Open(InstallOptions options)
        {
            this.Form.BackButton.Enabled = false;
            this.Form.AbortButton.Enabled = false;

            if (!this.IsCompletionControlAdded)
            {
                this.Form.NextButton.Enabled = false;
                this.DetailLabel.Text = CommonUIString.ProcessControl_Detail;
                this.Refresh();

                this.ProcessServers(this.Form.Operation);

                CompletionControl completionControl = new CompletionControl();
                completionControl.Title = CommonUIString.Title_InstallComplete;
                this.Form.ContentControls.Add(completionControl);
                this.IsCompletionControlAdded = true;
            }

            this.Form.AbortButton.Enabled = true;
            this.Form.NextButton.Enabled = true;
            this.Form.NextButton.Focus();
        }

        private void ProcessServers(InstallOperation operation)
        {
            List<SPServer> servers = new List<SPServer>();
            foreach (SPServer server in SPFarm.Local.Servers)
            {
                if (PrerequsitesChecker.IsServerWFE(server) || server.Properties[ProjectGlobal.ServiceKey] != null)
                {
                    servers.Add(server);
                }
            }

            this.ProcessProgressBar.Maximum = Math.Max(servers.Count, 1);
            foreach (SPServer server in servers)
            {
                try
                {
                    if (operation == InstallOperation.Uninstall)
                    {
                        server.Properties.Remove(ProjectGlobal.ServiceKey);
                    }
                    else
                    {
                        // Install, upgrade and repair all leave the service version of this setup.
                        server.Properties[ProjectGlobal.ServiceKey] = new Version(ProjectGlobal.ServiceVersion);
                    }
                    server.Update();
                    this.ServerListBox.Items.Add(string.Format(CommonUIString.ProcessControl_ServerDone, server.DisplayName));
                }
                catch (Exception ex)
                {
                    this.ServerListBox.Items.Add(string.Format(CommonUIString.ProcessControl_ServerFailed, server.DisplayName, ex.Message));
                }
                this.ProcessProgressBar.Value++;
                this.Refresh();
            }
        }
    }
}
