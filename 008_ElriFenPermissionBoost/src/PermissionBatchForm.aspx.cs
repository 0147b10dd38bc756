/*
 * Hosts the batch permission page for one list. It checks that the user can manage the list and
 * wires the batch control to this page. On pre-render it fills in all texts, the license link, the
 * breadcrumb, and the script and style files. Besides the control's own Apply action, the page
 * offers restoring inheritance: that button first switches off the permission workflow's Enabled
 * setting and then sends the user to the inherit apply page for this list. Cancel returns to the
 * list settings page through the base class.
 */
using System;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;
using Microsoft.SharePoint;
using ElriFen.Common.UI;

namespace ElriFen.PermissionBoost
{
    public class PermissionBatchForm : PermissionBatchPageBase
    {
        public static readonly string PageName = "PermissionBatchForm.aspx";

        protected string pageTitle;
        protected string pageDescription;
        /// <summary>
        /// Script for this page, registered in OnPreRender together with the scripts of the
        /// sub-controls it hosts.
        /// </summary>
        public static readonly string PermissionPartFormJS = "PermissionPartForm.js";

        protected Label PageTitleInAreaLabel;
        protected Label InheritPermissionTitleLabel;
        protected Label InheritPermissionDescriptionLabel;
        protected Label InheritActionWarningLabel;
        protected Label LicenseTitleLabel;
        protected Label LicenseDescriptionLabel;
        protected Label SetPermissionTitleLable;
        protected Label SetPermissionDescriptionLable;
        protected Label SetActionWarningLabel;
        protected Button InheritPermissionButton;
        protected Button CancelButton;
        protected HyperLink LicenseLink;
        protected Label WarningLabel;
        protected PermissionBatchControl PermissionBatchControl;
        protected SiteNavigatorControl NavigatorControl;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The ManageLists check runs before the control is wired, so a user without that right
            // never reaches the batch setup.
            SecurityUtility.VerifyPermissions(List, SPBasePermissions.ManageLists);

            // InitControl has to come before SetData. The control keeps this page so that its
            // Apply click can fill and pass on AssociationData.
            this.PermissionBatchControl.InitControl(this.List);
            this.PermissionBatchControl.SetData(this.List, this);
        }

        protected override void OnPreRender(EventArgs e)
        {
           base.OnPreRender(e);

           pageTitle = PermissionBatchFormRes.PageTitle;
           // The list title is HTML-encoded before it goes into the heading, while the default
           // view URL is used as it is for the link.
           PageTitleInAreaLabel.Text = String.Format(PermissionBatchFormRes.PageTitleInArea, this.List.DefaultViewUrl, SPHttpUtility.HtmlEncode(this.List.Title));
           pageDescription = PermissionBatchFormRes.PageDescription;
           
           LicenseTitleLabel.Text = PermissionBatchFormRes.LicenseTitle;
           LicenseDescriptionLabel.Text = string.Empty;
           // The license link text and target URL come from the license utility, and the link
           // opens in a new window.
           LicenseLink.Text = licenseUtil.LicenseManagementMessage;
           LicenseLink.Target = "_blank";
           LicenseLink.NavigateUrl = licenseUtil.LicensePageUrl;

           SetPermissionTitleLable.Text = PermissionBatchFormRes.SetPermissionTitleLable;
           SetPermissionDescriptionLable.Text = PermissionBatchFormRes.SetPermissionDescriptionLable;

           InheritPermissionTitleLabel.Text = PermissionBatchFormRes.InheritPermissionTitleLabelText;
           InheritPermissionDescriptionLabel.Text = PermissionBatchFormRes.InheritPermissionDescriptionLabelText;
           InheritPermissionButton.Text = PermissionBatchFormRes.InheritPermissionButtonText;
           InheritPermissionButton.ToolTip = PermissionBatchFormRes.InheritPermissionButtonToolTip;
           // A confirm dialog guards the inherit action, and cancelling it stops the postback.
           InheritPermissionButton.OnClientClick = string.Format("javascript:return confirm('{0}')", PermissionBatchFormRes.InheritPermissionButtonWarning);
           InheritActionWarningLabel.Text = PermissionBatchFormRes.BatchWarning;

           SetActionWarningLabel.Text = PermissionBatchFormRes.BatchWarning;

           CancelButton.Text = PermissionBatchFormRes.CancelButtonText;

           // Inheritance can only be started with a valid license, matching the Apply button in
           // the control.
           InheritPermissionButton.Enabled = licenseUtil.LicenseValid;
           
           WarningLabel.Visible = false;

           // Both batch warnings are hidden when the list has no permission workflow association,
           // since there is then no workflow setting for either action to switch off.
           SPWorkflowAssociation associatiopn = MiscUtility.GetAssociationByBaseID(this.List, ProjectGlobal.PermissionWorkflowId);
           if (associatiopn == null)
           {
               InheritActionWarningLabel.Visible = false;
               SetActionWarningLabel.Visible = false;
           }

           ProjectGlobal.RegisterCssFile(Page, string.Format("/_layouts/" + ProjectGlobal.ProjectName + "/PermissionPart.css"));
           

           FillPageNavigator();

           // The page's runtime type is passed as the key type for the script registrations.
           Type typeFromHandle = base.GetType();
           ProjectGlobal.RegisterJavascriptFile(this, typeFromHandle, PermissionPartFormJS);
           ProjectGlobal.RegisterJavascriptFile(this, typeFromHandle, ConditionControl.InsertTextJS);
           ProjectGlobal.RegisterJavascriptFile(this, typeFromHandle, ListFieldRecipientControl.ListFieldRecipientControlJS);
           ProjectGlobal.RegisterJavascriptFile(this, typeFromHandle, ListFieldRecipientRepeaterControl.ListFieldRecipientRepeaterControlJS);
           ProjectGlobal.RegisterJavascriptFile(this, typeFromHandle, PermissionGrantControl.PermissionGrantControlJS);
           ProjectGlobal.RegisterJavascriptFile(this, typeFromHandle, UserFieldRecipientControl.UserFieldRecipientControlJS);
        }

        protected void InheritPermissionButton_Click(object sender, EventArgs e)
        {
            PermissionBatchControl.DisablePermissionWorkflow(List);

            // Builds a relative URL of the form project name / inherit page ? list ID key = list
            // GUID. The workflow setting is already switched off before the inherit page runs.
            SPUtility.Redirect(string.Format("{0}/{1}?{2}={3}", ProjectGlobal.ProjectName, PermissionInheritApplyForm.PAGE_NAME, PermissionApplyForm.LIST_ID, List.ID), SPRedirectFlags.Default | SPRedirectFlags.UseSource | SPRedirectFlags.Trusted, System.Web.HttpContext.Current, string.Empty);
        }

        protected void CancelButton_Click(object sender, EventArgs e)
        {
            this.Cancel();
        }

        #region

        public override string FormName
        {
            get { return PageName; }
        }

        #endregion

        /// <summary>
        /// Builds the breadcrumb: the list, then its settings page, then this page as the last
        /// entry with an empty URL.
        /// </summary>
        private void FillPageNavigator()
        {
            this.NavigatorControl.AppendListNavigatorItem(this.List);
            this.NavigatorControl.AppendNavigatorItem(PermissionMainFormRes.ListSettingsPageNavigatorText, ProjectGlobal.GetListSettingPageUrl(List));
            this.NavigatorControl.AppendNavigatorItem(PermissionMainFormRes.PageNavigatorText, string.Empty);
        }
    }
}
