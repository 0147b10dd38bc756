/*
 * Code-behind for a list's workflow settings page, listing the list's workflows in three repeaters
 * (unpublished, released, modified) and linking to the workflow designer. OnInit resolves the list
 * from the ListId query value, and the later permission, navigator and site-map steps depend on
 * that list and id. The page goes to an error page when the site feature is not active, and the
 * create links are enabled only under a valid license.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Designer;
using ElriFen.SharePoint;
using ElriFen.License;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public class WorkflowSettings : global::ElriFen.SharePoint.PageBase
    {
        /// <summary>
        /// 预定义的资源键值
        /// </summary>
        private static class ResourceKey
        {
            /// <summary>
            /// 取得页面标题的资源定义值。
            /// </summary>
            public static readonly string WorkflowSettingsPageTitle = "WorkflowSettings_PageTitle";
            /// <summary>
            /// Resource key for the error shown when the site feature is not activated.
            /// </summary>
            public static readonly string FeatureNonActivated = "FeatureNonactivated";
        }

        #region Controls

        protected LicenseControl spbLicenseControl;
        protected HyperLink CreateWorkflowImageHyperLink;
        protected HyperLink CreateWorkflowHyperLink;
        protected Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral1;
        protected Panel panel1;
        protected Repeater UnpublishedRepeater;
        protected Repeater ModifiedRepeater;
        protected Repeater ReleasedRepeater;
        protected Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral6;
        protected global::ElriFen.SharePoint.WebControls.ListSiteMapPathControl SiteMapControl;
        protected global::ElriFen.SharePoint.WebControls.SiteNavigatorControl NavigatorControl;

        #endregion

        #region Properties

        public string CurrentUrl
        {
            get
            {
                return currentUrl;
            }
        }

        #endregion

        #region Fields

        string currentUrl;
        string listId;
        SPList list;
        ConfigPageHelper configPageHelper;
        LicenseUtilityEx licenseUtil;
        #endregion

        #region Methods

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            licenseUtil = ProjectGlobal.GetProductLicense();

            listId = this.Request.QueryString["ListId"];

            // A missing or malformed ListId is swallowed here, leaving Guid.Empty as the lookup
            // key.
            Guid listGuid = Guid.Empty;
            try
            {
                listGuid = new Guid(listId);
            }
            catch { }
            list = this.Web.Lists[listGuid];
        }

        protected override bool CheckUserPermissions()
        {
            // Parses listId again, this time with no guard, and grants access only to users with
            // AddAndCustomizePages on the list.
            SPList list = this.Web.Lists[new Guid(listId)];
            return list.DoesUserHavePermissions(SPBasePermissions.AddAndCustomizePages);
        }

        protected override void ManageLicense()
        {
            base.ManageLicense();
            // The license control's visibility, display mode, message and link all come from the
            // product license loaded in OnInit.
            this.spbLicenseControl.Visible = licenseUtil.ShowLicenseManagementMessage;
            this.spbLicenseControl.DisplayMode = licenseUtil.LicenseMessageDisplayMode;
            this.spbLicenseControl.LicenseMesssage = licenseUtil.LicenseManagementMessage;
            this.spbLicenseControl.LicenseLinkUrl = licenseUtil.LicensePageUrl;

            CreateWorkflowHyperLink.Enabled = licenseUtil.LicenseValid;
            CreateWorkflowImageHyperLink.Enabled = licenseUtil.LicenseValid;
        }

        #region Page life circle methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // TransferToErrorPage runs when the feature for ProjectGlobal.FeatureId is not
            // activated on the site collection.
            var spFeature = SPContext.Current.SiteFeatures[ProjectGlobal.FeatureId];
            if (spFeature == null)
            {
                SPUtility.TransferToErrorPage(ProjectGlobal.ResourceManager.Common.GetText(ResourceKey.FeatureNonActivated));
            }

            if (!IsCallback)
            {
                configPageHelper = new ConfigPageHelper(this);
                DataTable releasedWorkflowItems;
                DataTable unpublishedWorkflowItems;
                DataTable modifiedWorkflowItems;
                // The repository fills one DataTable per workflow state for this list, each bound
                // to its own repeater.
                repository.GetWorkflowDataTables(listId, out unpublishedWorkflowItems, out releasedWorkflowItems, out modifiedWorkflowItems);

                UnpublishedRepeater.DataSource = unpublishedWorkflowItems;
                UnpublishedRepeater.DataBind();

                ReleasedRepeater.DataSource = releasedWorkflowItems;
                ReleasedRepeater.DataBind();

                ModifiedRepeater.DataSource = modifiedWorkflowItems;
                ModifiedRepeater.DataBind();

                // The encoded settings page URL is passed as the designer's src parameter, and
                // both create links share that designer URL. Example: for list id L on web W the
                // link is W/_layouts/ElriFen.Workflow/WorkflowDesigner.aspx?ListID=L&src= followed
                // by the encoded settings page URL.
                currentUrl = this.Server.UrlEncode(SPContext.Current.Web.Url + string.Format("/_layouts/ElriFen.Workflow/WorkflowSettings.aspx?ListID={0}", listId));
                CreateWorkflowImageHyperLink.NavigateUrl = SPContext.Current.Web.Url + string.Format("/_layouts/ElriFen.Workflow/WorkflowDesigner.aspx?ListID={0}&src={1}", listId, currentUrl);
                CreateWorkflowHyperLink.NavigateUrl = CreateWorkflowImageHyperLink.NavigateUrl;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Exposes the list id to client script as the global listID, encoded as an ECMAScript
            // string literal so quotes in the query value cannot end the string.
            ClientScript.RegisterStartupScript(this.GetType(), "currentListID", string.Format("listID = '{0}';", SPHttpUtility.EcmaScriptStringLiteralEncode(listId)), true);
        }

        /// <summary>
        /// Created with the page instance, so it is ready when OnLoad reads the workflow tables.
        /// </summary>
        WorkflowRepository repository = new WorkflowRepository();

        protected override void BuildPageNavigator()
        {
            base.BuildPageNavigator();
            // Uses the list resolved in OnInit.
            this.NavigatorControl.AppendListNavigatorItem(list);
        }

        protected override void BuildSiteMap()
        {
            base.BuildSiteMap();

            // The breadcrumb runs web root, then the HTML-encoded list title linking to its
            // default view, then the unlinked page title as the last node.
            this.SiteMapControl.EntryPointUrl = SPContext.Current.Web.ServerRelativeUrl;
            this.SiteMapControl.AddNode(SPHttpUtility.HtmlEncode(list.Title), list.DefaultViewUrl);
            string pageTitle = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.WorkflowSettingsPageTitle);
            this.SiteMapControl.AddNode(pageTitle, string.Empty);
        }
        #endregion
        #endregion
    }
}
