/*
 * Start page for a workflow on a list item or on the site. Page_Load reads the association id and,
 * if given, the list and item ids from the request. Clicking Start picks the list or site path
 * from those ids, checks the user's edit permission, starts the association through the site's
 * workflow manager and redirects. The license state decides whether the Start button is enabled
 * and which license message shows.
 */
using System;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.License;
using ElriFen.SharePoint;
using ElriFen.Workflow.Common;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public class WorkflowInitiation : PageBase
    {
        /// <summary>
        /// Guid.Empty and -1 mean no list item was given. HandleStartWorkflow tests for them to
        /// choose the site workflow path.
        /// </summary>
        private Guid listId = Guid.Empty;
        private int itemId = -1;
        private string associationGuid;

        private SPList workflowList;
        private SPListItem workflowListItem;

        protected LicenseControl spbLicenseControl;
        protected System.Web.UI.WebControls.Button StartWorkflow;
        protected System.Web.UI.WebControls.Button Cancel;
        protected EncodedLiteral EncodedLiteral1;

        private LicenseUtilityEx licenseUtil;
        private LicenseUtilityEx LicenseUtil
        {
            get
            {
                // Fetched once per page instance and reused by every property read in
                // ManageLicense.
                if (licenseUtil == null)
                {
                    licenseUtil = ProjectGlobal.GetProductLicense();
                }
                return licenseUtil;
            }
        }

        protected override void ManageLicense()
        {
            base.ManageLicense();

            spbLicenseControl.Visible = LicenseUtil.ShowLicenseManagementMessage;
            spbLicenseControl.DisplayMode = LicenseUtil.LicenseMessageDisplayMode;
            spbLicenseControl.LicenseMesssage = LicenseUtil.LicenseManagementMessage;
            spbLicenseControl.LicenseLinkUrl = LicenseUtil.LicensePageUrl;

            // Without a valid license the Start button is disabled, while Cancel stays usable.
            StartWorkflow.Enabled = LicenseUtil.LicenseValid;
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            InitializeParams();
        }

        protected override void OnPreInit(EventArgs e)
        {
            // The base page's rights check is turned off. Permission checks happen in
            // StartSiteWorkflow and StartListWorkflow instead.
            RightsCheckMode = LayoutsPageBase.RightsCheckModes.None;
            base.OnPreInit(e);
        }

        protected void StartWorkflow_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.HandleStartWorkflow();
            }
            catch (System.Threading.ThreadAbortException)
            {
                // SPUtility.Redirect and TransferToErrorPage end the response by aborting the
                // thread, so this exception is rethrown rather than sent to the error page.
                throw;
            }
            catch (Exception ex)
            {
                SPUtility.TransferToErrorPage(ex.ToString());
            }
        }

        protected void Cancel_Click(object sender, System.EventArgs e)
        {
            // UseSource lets a Source query parameter take the place of Workflow.aspx, and the
            // current query string is passed on.
            SPUtility.Redirect("Workflow.aspx", SPRedirectFlags.UseSource | SPRedirectFlags.Static, HttpContext.Current, this.Page.ClientQueryString);
        }

        private string GetInitiationData()
        {
            // Every workflow this page starts gets empty initiation data.
            return string.Empty;
        }

        private void InitializeParams()
        {
            try
            {
                this.associationGuid = this.Request.Params["TemplateID"];

                // The list path needs both values. With only one of them the defaults remain and
                // the site path is used. A malformed Guid or number sends the user to the error
                // page.
                if (!string.IsNullOrEmpty(this.Request.Params["List"]) && !string.IsNullOrEmpty(this.Request.Params["ID"]))
                {
                    this.listId = new System.Guid(this.Request.Params["List"]);
                    this.itemId = Convert.ToInt32(this.Request.Params["ID"]);
                }
            }
            catch (Exception ex)
            {
                SPUtility.TransferToErrorPage(ex.ToString());
            }
        }

        private void HandleStartWorkflow()
        {
            if (this.listId != Guid.Empty && this.itemId != -1)
            {
                this.StartListWorkflow();
            }
            else
            {
                this.StartSiteWorkflow();
            }
        }

        private void StartSiteWorkflow()
        {
            if (!this.Web.DoesUserHavePermissions(SPBasePermissions.EditListItems))
            {
                ProjectGlobal.RedirectToAccessDeniedPage();
            }

            SPWorkflowAssociation association = this.Web.WorkflowAssociations[new Guid(associationGuid)];
            // A null item starts the association as a site workflow. The run options run it within
            // this request, falling back to asynchronous running if it has errors.
            Web.Site.WorkflowManager.StartWorkflow(null, association, this.GetInitiationData(), SPWorkflowRunOptions.Synchronous | SPWorkflowRunOptions.AsynchronousIfHasErrors);
            
            SPUtility.Redirect(Web.Url, (SPRedirectFlags.Default | SPRedirectFlags.RelativeToLayoutsPage), HttpContext.Current);            
        }

        private void StartListWorkflow()
        {
            this.workflowList = this.Web.Lists[this.listId];
            this.workflowListItem = this.workflowList.GetItemById(this.itemId);

            // Permission is checked on the item itself, so item-level permissions apply.
            if (!this.workflowListItem.DoesUserHavePermissions(SPBasePermissions.EditListItems))
            {
                ProjectGlobal.RedirectToAccessDeniedPage();
            }

            SPWorkflowAssociation association = this.workflowList.WorkflowAssociations[new System.Guid(associationGuid)];
            Web.Site.WorkflowManager.StartWorkflow(this.workflowListItem, association, this.GetInitiationData(), SPWorkflowRunOptions.Synchronous | SPWorkflowRunOptions.AsynchronousIfHasErrors);
            
            // After the start, the user goes to the list's default view.
            SPUtility.Redirect(this.workflowList.DefaultViewUrl, (SPRedirectFlags.Default | SPRedirectFlags.RelativeToLayoutsPage), HttpContext.Current);
        }
    }
}
