namespace ElriFen.PermissionBoost.WebServicesSetup
{
    using System;
    using System.Windows.Forms;
    using Microsoft.SharePoint.Administration;

    using ElriFen.PermissionBoost.WebServicesSetup.Properties;
    using ElriFen.CommonResources;

    /// <summary>
    /// The ServerListControl lists the front-end servers and the servers with the service installed, and their corresponding
    /// statuses.
    /// </summary>
    public partial class ServerListControl : InstallerControl
    {
        public ServerListControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Pre-selects the "Abort" button to make this the most reasonable action.
        /// </summary>
        /// <param name="options">Installer options</param>
        protected internal override void Open(InstallOptions options)
        {
            // default focus to the "Abort" button in this case
            this.Form.NextButton.Enabled = false;
            // Back is disabled as well as Next, leaving Abort as the only way off this page.
            this.Form.BackButton.Enabled = false;
            this.Form.AbortButton.Enabled = true;
            this.Form.AbortButton.Focus();

            // The list is rebuilt every time the page opens, so it shows the farm as it is now.
            this.InitializeListView();
        }

        /// <summary>
        /// Builds the list of farm servers and displays if they have the
        /// web services installed.
        /// </summary>
        private void InitializeListView()
        {
            // Clear also removes the columns, so they must be added again before any items.
            ServerListView.Clear();

            // First, set the columns before we can populate the view with our list
            this.ServerListView.Columns.Add(CommonUIString.ServerListControl_ServerColumnHeader, 300);
            this.ServerListView.Columns.Add(CommonUIString.ServerListControl_StatusColumnHeader, 200);

            // Read the servers that the farm is aware of and that are WFEs or have the service installed
            SPFarm farm = SPFarm.Local;
            SPServerCollection servers = farm.Servers;
            foreach (SPServer server in servers)
            {
                // A server that is not a front end is still listed when it carries the service
                // property.
                if ((PrerequsitesChecker.IsServerWFE(server))
                    || (server.Properties[ProjectGlobal.ServiceKey] != null))
                {
                    object propertyValue = server.Properties[ProjectGlobal.ServiceKey];
                    string statusText = this.GetStatusText(propertyValue);

                    // then add all the servers to the list + status next to them so admin knows if he needs to do this again on already processed servers
                    ListViewItem item = new ListViewItem(server.DisplayName);
                    // Without this, the subitem's ForeColor below is ignored and the row style is
                    // used instead.
                    item.UseItemStyleForSubItems = false;
                    ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem(item, statusText);
                    item.SubItems.Add(subItem);
                    // Only the installed status is green; not installed and outdated both show
                    // red.
                    subItem.ForeColor = (statusText == CommonUIString.ServerListControl_Install) ? System.Drawing.Color.Green : System.Drawing.Color.Red;
                    this.ServerListView.Items.Add(item);
                }
            }
        }

        private string GetStatusText(object propertyValue)
        {
            // if there's a version number, the service is installed; an older version needs an upgrade
            var statusText = CommonUIString.ServerListControl_Install;
            if (propertyValue == null)
            {
                statusText = CommonUIString.ServerListControl_Uninstall;
            }
            else
            {
                var installedVersion = propertyValue as Version;
                // A value that is not a Version keeps the installed status. Example: installed 1.2
                // against a service version of 1.3 is outdated, while 1.3 or later counts as
                // installed.
                if (installedVersion != null && installedVersion < new Version(ProjectGlobal.ServiceVersion))
                    statusText = CommonUIString.ServerListControl_NotUpgrade;
            }
            return statusText;
        }

        private void ServerListControl_Load(object sender, EventArgs e)
        {
            this.SetResource();
        }

        /// <summary>
        /// Sets the resource string for this Control
        /// </summary>
        private void SetResource()
        {
            this.DetailLabel.Text = CommonUIString.ServerListControl_Detail;
        }
    }
}
