/*
 * Lists every web front-end server of the farm with its licence status for one feature, named by
 * the featureId query string. Servers the licence covers also get an activate or deactivate
 * button. OnInit builds the grid so the dynamic buttons exist before postback events fire. A
 * button's Command handler calls FeatureLicenseManager, reloads the licence and rebuilds the grid
 * so the new state shows at once. The feature definition and licence are loaded lazily and cached
 * in fields for the request, and OnPreRender fills the page texts from ActivateServerRes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using ElriFen.SharePoint;
using ElriFen.SharePoint.WebControls;
using ElriFen.License.Resources;

namespace ElriFen.License.Management
{
    public class ActivateServer : PageBase
    {
        protected System.Web.UI.WebControls.Label ServerSelectionDescriptionLabel;
        protected GridControl ServerGridControl;
        protected System.Web.UI.WebControls.Button OkButton;
        protected System.Web.UI.WebControls.Literal PageTitleLiteral;

        /// <summary>
        /// Stays Guid.Empty when the query string is missing or is not a valid GUID, because parse
        /// errors are swallowed.
        /// </summary>
        Guid featureId = Guid.Empty;
        private Guid FeatureId
        {
            get
            {
                // Parses only while the value is still empty, so a successful parse is cached and
                // a failed one is retried on each read.
                if (featureId == Guid.Empty && !string.IsNullOrEmpty(Request.QueryString["featureId"])) 
                {
                    try
                    {
                        featureId = new Guid(Request.QueryString["featureId"]);
                    }
                    catch { }
                }

                return featureId;
            }
        }

        SPFeatureDefinition feature;
        private SPFeatureDefinition Feature
        {
            get
            {
                if (feature == null)
                {
                    if(FeatureId != null)
                    {
                        feature = SPFarm.Local.FeatureDefinitions[FeatureId];
                    }
                }

                return feature;
            }
        }

        FeatureLicense license;
        private FeatureLicense License
        {
            get
            {
                // Cached for the request; because the check is against null, a missing licence is
                // fetched again on every read.
                if(license == null)
                {
                    license = GetServerLicense();
                }

                return license;
            }
        }
        #region UI string

        /// <summary>
        /// Command names that link each generated button to its branch in ActiveButton_Command.
        /// </summary>
        protected string commandActive = "activate";
        protected string commandDeactive = "deactivate";

        #endregion
        protected override void OnInit(EventArgs e)
        {
            // Runs before base.OnInit so the dynamically created buttons, with their IDs and
            // Command handlers, exist in time for postback event dispatch.
            InitServerGrid();
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            SetUIResource();
            base.OnPreRender(e);
        }

        private void ActiveButton_Command(object sender, CommandEventArgs e)
        {
            try
            {
                // CommandArgument holds the server GUID set by GenerateActiveButton.
                Guid serverId = new Guid(e.CommandArgument.ToString());

                if (e.CommandName == commandActive)
                {
                    FeatureLicenseManager.ActivateServer(serverId, Site, FeatureId);
                }
                else if (e.CommandName == commandDeactive)
                {
                    FeatureLicenseManager.DeactivateServer(serverId, Site, FeatureId);
                }

                // Reloads the licence directly instead of through the cached property, then
                // rebuilds the grid, so labels and button captions reflect the change just made.
                license = GetServerLicense();
                InitServerGrid();
            }
            catch 
            {
                throw;
            }
        }

        private void InitServerGrid()
        {
            FeatureLicense summary = License;

            ServerGridControl.UIVersion = GridControlUIVersion.Office12Desktop;
            ServerGridControl.Rows.Clear();
            
            ServerGridControl.AddTextColumn(ActivateServerRes.ServerGridColumn_ServerName, "160px");
            ServerGridControl.AddTextColumn(ActivateServerRes.ServerGridColumn_ServerId, "550px");
            ServerGridControl.AddTextColumn(ActivateServerRes.ServerGridColumn_LicenseStatus, "200px");
            ServerGridControl.AddTextColumn(ActivateServerRes.ServerGridColumn_ActivateDeactivate, "250px");

            // Without a feature definition or a licence, only the column headers are produced.
            if (Feature != null && License != null)
            {
                // Rows are numbered from 1; each server gets one row with name, id, status label
                // and action cell in column order.
                int rowIndex = 1;
                ElriFenFeature spBoostFeature = new ElriFenFeature(Feature);


                List<SPServer> servers = LicenseUtilityEx.GetWebFrontEndServers();

                foreach (SPServer server in servers)
                {
                    ServerGridControl.AddText(rowIndex, server.Name);
                    ServerGridControl.AddText(rowIndex, server.Id.ToString());
                    ServerGridControl.AddControl(rowIndex, GetServerLicenseStatusLabel(server.Id, summary));
                    // A button appears only for a valid, non-trial, server-type licence that lists
                    // this server. Every other case gets an empty fourth cell so the rows keep
                    // four cells.
                    if (summary.LicenseType == FeatureLicenseType.Server
                        && summary.IsLicenseValid(spBoostFeature.ProductVersion, spBoostFeature.MarjorReleaseDate)
                        && summary.LicenseCategory != FeatureLicenseCategory.Trial
                        && !summary.IsTrailLicense
                        && summary.ServerIds.Contains(server.Id))
                    {
                        Button activeButton = GenerateActiveButton(server.Id, summary);

                        ServerGridControl.AddControl(rowIndex, activeButton);
                    }
                    else
                    {
                        ServerGridControl.AddText(rowIndex, string.Empty);
                    }
                    rowIndex++;
                }
            }
        }

        /// <summary>
        /// For a non-trial licence, a valid licence reports activated, not activated or not
        /// licensed according to the server lists. An invalid one reports version expired before
        /// licence expired. For a trial licence, the initial-trial text (Trial category or zero
        /// licence count) wins; otherwise trial or expired follows validity. Failure states are
        /// shown in red.
        /// </summary>
        private Label GetServerLicenseStatusLabel(Guid serverId, FeatureLicense licenseSummary)
        {
            ElriFenFeature spBoostFeature = new ElriFenFeature(Feature);

            Label lbl = new Label();
            if (!licenseSummary.IsTrailLicense)
            {
                if(licenseSummary.IsLicenseValid(spBoostFeature.ProductVersion, spBoostFeature.MarjorReleaseDate))
                {
                    if (licenseSummary.ServerIds.Contains(serverId))
                    {
                        if (licenseSummary.ActivedServerIds.Contains(serverId))
                        {
                            lbl.Text = ActivateServerRes.LicenseStatus_ServerActivated;
                        }
                        else
                        {
                            lbl.Text = ActivateServerRes.LicenseStatus_ServerNotActivated;
                        }
                    }
                    else
                    {
                        lbl.Text = ActivateServerRes.LicenseStatus_ServerNotALicensedServer;
                    }
                }
                else
                {
                    if (!licenseSummary.IsProductVersionValid(spBoostFeature.ProductVersion, spBoostFeature.MarjorReleaseDate))
                    {
                        lbl.Text = ActivateServerRes.LicenseStatus_VersionExpired;
                        lbl.ForeColor = System.Drawing.Color.Red;
                    }
                    else if(!licenseSummary.LicenseExpiredDateValid)
                    {
                        lbl.Text = ActivateServerRes.LicenseStatus_ServerExpired;
                        lbl.ForeColor = System.Drawing.Color.Red;
                    }
                    else
                    {
                        lbl.Text = ActivateServerRes.LicenseStatus_ServerExpired;
                        lbl.ForeColor = System.Drawing.Color.Red;
                    }
                }
            }
            else
            {
                if (licenseSummary.LicenseCategory == FeatureLicenseCategory.Trial || licenseSummary.LicenseCount == 0)
                {
                    lbl.Text = ActivateServerRes.LicenseStatus_ServerInitialTrial;
                    lbl.ForeColor = System.Drawing.Color.Red;
                }
                else 
                {
                    if(licenseSummary.IsLicenseValid(spBoostFeature.ProductVersion, spBoostFeature.MarjorReleaseDate))
                    {
                        lbl.Text = ActivateServerRes.LicenseStatus_ServerTrial;
                    }
                    else
                    {
                        lbl.Text = ActivateServerRes.LicenseStatus_ServerExpired;
                        lbl.ForeColor = System.Drawing.Color.Red;
                    }
                }
            }

            return lbl;
        }

        private Button GenerateActiveButton(Guid serverId, FeatureLicense licenseSummary)
        {
            Button btn = new Button();

            // Using the server GUID as ID gives each row's button a stable, unique ID across
            // postbacks, so its Command event can be routed back.
            btn.ID = serverId.ToString();
            btn.CssClass = "ms-ButtonHeightWidth";
            if (licenseSummary.ActivedServerIds.Contains(serverId))
            {
               
                btn.Text = ActivateServerRes.ServerButtonText_Deactivate;
                btn.CommandName = commandDeactive;
            }
            else
            {
                btn.Text = ActivateServerRes.ServerButtonText_Activate;
                btn.CommandName = commandActive;
                // Activation is disabled once the activated count reaches the licensed amount; for
                // example, Amount 3 with 3 activated servers gives false. Deactivation stays
                // available.
                btn.Enabled = licenseSummary.Amount > licenseSummary.ActivedServerIds.Count;
            }

            btn.CommandArgument = serverId.ToString();
            // The handler is attached each time the button is created; because the grid is rebuilt
            // in OnInit, it is in place for the postback that clicked the button.
            btn.Command += new CommandEventHandler(ActiveButton_Command);
            return btn;
        }

        private FeatureLicense GetServerLicense()
        {
            FeatureLicense targetLicense=null;

            List<Guid> allActivedServerIds;
            // Only one feature id is requested, so only the first returned list and its first
            // licence are considered.
            List<FeatureLicenseList> licenses = LicensesReader.GetAllLicensesOnFarm(new Guid[]{ FeatureId }, out allActivedServerIds);

            if(licenses != null && licenses.Count >0)
            {
                FeatureLicenseList list = licenses[0];

                if( list.Count > 0)
                {
                    // The as cast yields null when the entry is not a FeatureLicense, and the grid
                    // treats that the same as having no licence.
                    targetLicense = list[0] as FeatureLicense;
                }
            }

            return targetLicense; 
        }
        private void SetUIResource()
        {
            ServerSelectionDescriptionLabel.Text = ActivateServerRes.ServerSelectionDescriptionLabel;
            OkButton.Text = ActivateServerRes.OkButton_Text;
            PageTitleLiteral.Text = ActivateServerRes.PageTitle;
        }
    }
}
