/*
 * Shows the workflows configured on every visible list of the current web, split into three
 * repeaters by the version type the repository reports. On each request that is not a callback,
 * OnLoad rebuilds the tables through PageDataBind, which queries the repository three times per
 * list and copies rows into tables made by GetEmptyWorkflowConfigureTable. The create links call a
 * script registered in RegisterScript; it opens a list picker dialog and, on OK, sends the browser
 * to the designer with the chosen list ID. Access requires the AddAndCustomizePages permission,
 * and the overrides add a license banner, breadcrumb and navigator entries.
 */
using System;
using System.Data;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using ElriFen.Common;
using ElriFen.License;
using ElriFen.SharePoint;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Designer;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class SiteWorkflowSettings : PageBase
    {
        /// <summary>
        /// Keys for the breadcrumb text, the page title and the dialog title.
        /// </summary>
        private class ResourceKey
        {
            public static readonly string NavigationTitle_SiteSettings = "SiteWorkflowSettings_NavigationTitle_SiteSettings";
            public static readonly string PageTitle = "SiteWorkflowSettings_PageTitle";
            public static readonly string DialogTitle = "SiteWorkflowSettings_DialogTitle";
        }

        /// <summary>
        /// Set at the end of OnLoad to the URL-encoded address of this page and exposed through
        /// CurrentUrl.
        /// </summary>
        private string currentUrl = string.Empty;
        private WorkflowRepository repository = new WorkflowRepository();
        private ConfigPageHelper configPageHelper;
        /// <summary>
        /// Fetched in OnInit; ManageLicense reads it to configure the license banner.
        /// </summary>
        private LicenseUtilityEx licenseUtil;

        public string CurrentUrl
        {
            get { return currentUrl; }
        }

        private string CreateWindowTitle
        {
            get
            {
                // Read from resources on each access and placed inside the dialog script as the
                // dialog title.
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.DialogTitle);
            }
        }

        #region Overrides page event

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            licenseUtil = ProjectGlobal.GetProductLicense();
        }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Callback requests skip this block, so the links and repeaters are set up only on
            // normal requests and postbacks.
            if (!Page.IsCallback)
            {
                configPageHelper = new ConfigPageHelper(this);

                // Both links run the script function defined in RegisterScript instead of
                // navigating.
                CreateWorkflowHyperLink.NavigateUrl = "javascript:SiteWorkflowSettings_CreateNew()";
                CreateWorkflowImageHyperLink.NavigateUrl = "javascript:SiteWorkflowSettings_CreateNew()";

                PageDataBind();
            }

            // Set on every request, callbacks included.
            currentUrl = Server.UrlEncode(SPContext.Current.Web.Url + "/_layouts/ElriFen.Workflow/SiteWorkflowSettings.aspx");
        }

        protected override void RegisterScript()
        {
            base.RegisterScript();

            string scriptKeyCallback = "SiteWorkflowSettings_DialogReturnValueCallBack";

            // Registration is skipped when a block with this key already exists, so the two
            // functions are emitted only once per page.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(scriptKeyCallback))
            {
                StringBuilder script = new StringBuilder();
                script.Append("function SiteWorkflowSettings_CreateNew (){");
                script.Append("SP.UI.ModalDialog.showModalDialog({");
                // The dialog loads the list picker from the current web at a fixed size of 480 by
                // 150.
                script.Append(string.Format("url:'{0}/_layouts/ElriFen.Workflow/SiteWorkflowSettingsSelectList.aspx',", Web.Url));
                script.Append("allowMaximize: false,");
                script.Append("width:480,");
                script.Append("height:150,");
                script.Append(string.Format("title:'{0}',", CreateWindowTitle));
                script.Append("dialogReturnValueCallback:SiteWorkflowSettings_DialogReturnValueCallBack");
                script.Append("})");
                script.Append(";");
                script.Append("}\r\n");

                // Runs when the dialog closes; only an OK result navigates, using rValue as the
                // chosen list ID.
                script.Append("function SiteWorkflowSettings_DialogReturnValueCallBack(rflag,rValue) \r\n");
                script.Append("{\r\n");
                script.Append(" if(rflag==SP.UI.DialogResult.OK){\r\n");
                string url = string.Format("{0}/_layouts/ElriFen.Workflow/WorkflowDesigner.aspx",Microsoft.SharePoint.SPContext.Current.Web.Url);
                string src = Server.UrlEncode(string.Format("{0}/_layouts/ElriFen.Workflow/SiteWorkflowSettings.aspx", Microsoft.SharePoint.SPContext.Current.Web.Url));
                // For example, choosing list L sends the browser to
                // WorkflowDesigner.aspx?ListID=L&src= followed by this page's encoded URL.
                script.Append(string.Format("document.location='{0}?ListID='+rValue + '&src={1}';", url, src));
                script.Append("}\r\n");
                script.Append("}\r\n");

                Page.ClientScript.RegisterClientScriptBlock(GetType(), scriptKeyCallback, script.ToString(), true);
            }

        }

        #endregion

        #region Overrides control event

        protected override bool CheckUserPermissions()
        {
            // Returns true only if the current user has AddAndCustomizePages on the current web.
            return Web.DoesUserHavePermissions(SPBasePermissions.AddAndCustomizePages);
        }

        protected override void ManageLicense()
        {
            base.ManageLicense();

            // If the master page has no main placeholder, no banner is added.
            Control phl = ProjectGlobal.FindMainPlaceHolder(Page.Master);
            if (phl != null)
            {
                LicenseControl licenseControl = new LicenseControl();
                licenseControl.Visible = licenseUtil.ShowLicenseManagementMessage;
                licenseControl.DisplayMode = licenseUtil.LicenseMessageDisplayMode;
                licenseControl.LicenseMesssage = licenseUtil.LicenseManagementMessage;
                licenseControl.LicenseLinkUrl = licenseUtil.LicensePageUrl;

                // Inserted at index 0, so the banner comes before the rest of the placeholder's
                // content.
                phl.Controls.AddAt(0, licenseControl);
            }
        }

        protected override void BuildSiteMap()
        {
            base.BuildSiteMap();

            SiteMapControl.EntryPointUrl = SPContext.Current.Web.ServerRelativeUrl;
            // The site settings node links to the web's settings page; the node for the current
            // page has no URL.
            SiteMapControl.AddNode(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.NavigationTitle_SiteSettings), string.Format("{0}/_layouts/settings.aspx", Web.Url));
            SiteMapControl.AddNode(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.PageTitle), string.Empty);
        }

        protected override void BuildPageNavigator()
        {
            base.BuildPageNavigator();

            // The web title is HTML-encoded before it is added as navigator text.
            NavigatorControl.AppendNavigatorItem(SPHttpUtility.HtmlEncode(Web.Title), Web.Url);
            NavigatorControl.AppendNavigatorItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.NavigationTitle_SiteSettings), string.Format("{0}/_layouts/settings.aspx", Web.Url));
        }
        #endregion

        #region Private method
        /// <summary>
        /// Initialize Data
        /// </summary>
        private void PageDataBind()
        {
            DataTable draftTable = GetEmptyWorkflowConfigureTable();
            DataTable releaseTable = GetEmptyWorkflowConfigureTable();
            DataTable modifiedTable = GetEmptyWorkflowConfigureTable();

            // Hidden lists are skipped; each visible list costs three repository queries.
            foreach (SPList list in Web.Lists)
            {
                if (list.Hidden == false)
                {
                    // The repository is queried with the list ID in braces; for example, a GUID g
                    // becomes "{g}".
                    string sListID = string.Format("{{{0}}}", list.ID.ToString());
                    // Encoded once here and shared by every row built for this list.
                    string Title = SPHttpUtility.HtmlEncode(list.Title);
                    // The link is taken from the list's default view URL.
                    string Href = list.DefaultViewUrl;

                    // Rows returned for VersionType.Release go to the draft table, Modify rows go
                    // to the modified table and Published rows go to the release table. Each
                    // copied row carries the list's ID, title and link alongside the workflow's
                    // own columns.
                    DataTable configTable = repository.SearchWorkflowListItem(sListID, VersionType.Release);
                    foreach (DataRow row in configTable.Rows)
                    {
                        DataRow data = draftTable.NewRow();
                        data["ListID"] = sListID;
                        data["Title"] = Title;
                        data["Href"] = Href;
                        data["Name"] = row["Name"];
                        data["Version"] = row["Version"];
                        data["Modified"] = row["Modified"];
                        data["ModifiedBy"] = row["ModifiedBy"];
                        data["WorkflowID"] = row["WorkflowID"];
                        draftTable.Rows.Add(data);
                    }
                    DataTable modifyConfigTable = repository.SearchWorkflowListItem(sListID, VersionType.Modify);
                    foreach (DataRow row in modifyConfigTable.Rows)
                    {
                        DataRow data = modifiedTable.NewRow();
                        data["ListID"] = sListID;
                        data["Title"] = Title;
                        data["Href"] = Href;
                        data["Name"] = row["Name"];
                        data["Version"] = row["Version"];
                        data["Modified"] = row["Modified"];
                        data["ModifiedBy"] = row["ModifiedBy"];
                        data["WorkflowID"] = row["WorkflowID"];
                        modifiedTable.Rows.Add(data);
                    }
                    DataTable releaseConfigTable = repository.SearchWorkflowListItem(sListID, VersionType.Published);
                    foreach (DataRow row in releaseConfigTable.Rows)
                    {
                        DataRow data = releaseTable.NewRow();
                        data["ListID"] = sListID;
                        data["Title"] = Title;
                        data["Href"] = Href;
                        data["Name"] = row["Name"];
                        data["Version"] = row["Version"];
                        data["Modified"] = row["Modified"];
                        data["ModifiedBy"] = row["ModifiedBy"];
                        data["WorkflowID"] = row["WorkflowID"];
                        releaseTable.Rows.Add(data);
                    }
                }
            }


            // Each repeater is bound to its own table, so a version type with no workflows renders
            // no items.
            DraftRepeater.DataSource = draftTable;
            DraftRepeater.DataBind();

            modifyRepeater.DataSource = modifiedTable;
            modifyRepeater.DataBind();

            ReleaseRepeater.DataSource = releaseTable;
            ReleaseRepeater.DataBind();
        }

        /// <summary>
        /// Configuration workflow table
        /// </summary>
        private DataTable GetEmptyWorkflowConfigureTable()
        {
            // Each call returns a new table with the same nine string columns, so the three tables
            // built in PageDataBind hold separate rows. PageDataBind never fills the Configuration
            // column.
            DataTable table = new DataTable()
             {
                 Columns = {
                              new DataColumn("Title",typeof(string)),
                              new DataColumn("Href",typeof(string)),
                              new DataColumn("Name",typeof(string)),
                              new DataColumn("Version",typeof(string)),
                              new DataColumn("Modified",typeof(string)),
                              new DataColumn("ModifiedBy",typeof(string)),
                              new DataColumn("ListID",typeof(string)),
                              new DataColumn("WorkflowID",typeof(string)),
                              new DataColumn("Configuration",typeof(string))
                          }
             };
            return table;
        }

        #endregion
    }
}
