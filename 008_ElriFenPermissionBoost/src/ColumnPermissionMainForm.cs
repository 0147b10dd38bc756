/*
 * Provides the settings page for per-column (form field) permissions on one SharePoint list, built
 * on PermissionSettingPage. The constructor picks the property key; the base OnInit then resolves
 * the list and loads stored settings, and this class's OnInit hands them to the embedded
 * PermissionMainControl. On OK, the control's values are written back into the shared
 * AssociationData, the list's ColumnPermissionEventReceiver is added or removed to match the
 * Enabled flag, and Submit saves the settings. OnPreRender fills the labels and the navigation
 * trail.
 */
using System;
using System.Collections.Generic;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;

using ElriFen.License;
using ElriFen.Common;
using ElriFen.Common.UI;


namespace ElriFen.PermissionBoost
{
    public class ColumnPermissionMainForm : PermissionSettingPage
    {
        public static readonly string PageName = "ColumnPermissionMainForm.aspx";

        protected Label PageTitleInAreaLabel;
        protected Label OKButtonTopLabel;
        protected Button OKButtonTop;
        protected Button CancelButtonTop;
        protected Label OKButtonLabel;
        protected Button OKButton;
        protected Button CancelButton;

        protected PermissionMainControl PermissionMainControl;

        protected string pageTitle = string.Empty;
        protected string pageDescription = string.Empty;

        protected SiteNavigatorControl NavigatorControl;

        protected void OKButton_Click(object sender, EventArgs e)
        {
            // CollectData writes into the PermissionSetting that AssociationData returns, which is
            // held in associationData.PermissionSetting2. Submit serializes that object, so these
            // edits are what gets saved.
            PermissionMainControl.CollectData(AssociationData);
            if (AssociationData.Enabled)
            {
                AssociationData.EnsureUser(this.Web);
                ColumnPermissionEventReceiver.EnsureEventHandler(this.List);
            }

            // Complements the check above: a disabled setting removes the list's event handler
            // instead of ensuring it.
            if (!AssociationData.Enabled)
            {
                ColumnPermissionEventReceiver.DeleteEventHandler(this.List);
            }
            Submit();
        }

        protected void CancelButton_Click(object sender, EventArgs e)
        {
            Cancel();
        }

        public ColumnPermissionMainForm()
        {
            // Set here, before OnInit runs, because the base OnInit loads stored settings under
            // settingKey.
            this.settingKey = PermissionAssociationDataV1.ELRIFEN_PERMISSIONBOOST_PERMISSION_SETTING;
        }

        protected override void OnInit(EventArgs e)
        {
            // The base call resolves the list, checks rights and loads associationData, and the
            // two control calls below depend on all of it.
            base.OnInit(e);
            PermissionMainControl.InitializeControl(this, licenseUtil);
            PermissionMainControl.SetData(AssociationData, string.Empty, null);
        }
        
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            SetUIText();
            RegisterJavascript();
            FillPageNavigator();
        }

        private void FillPageNavigator()
        {
            NavigatorControl.AppendListNavigatorItem(this.list);
            NavigatorControl.AppendNavigatorItem(PermissionMainFormRes.ListSettingsPageNavigatorText, ProjectGlobal.GetListSettingPageUrl(this.list));
            // The last trail item is this page, given with an empty URL.
            NavigatorControl.AppendNavigatorItem(PermissionMainFormRes.PageNavigatorText, string.Empty);
        }

        private void SetUIText()
        {
            this.pageTitle = ColumnPermissionMainFormRes.PageTitle;
            // The list title is HTML-encoded before it goes into the title format string.
            PageTitleInAreaLabel.Text = string.Format(ColumnPermissionMainFormRes.PageTitleInArea, this.list.DefaultViewUrl, SPHttpUtility.HtmlEncode(this.list.Title));
            pageDescription = ColumnPermissionMainFormRes.PageDescription;
            OKButtonLabel.Text = PermissionMainFormRes.OKButtonLabelText;
            OKButton.Text = PermissionMainFormRes.OKButtonText;
            CancelButton.Text = PermissionMainFormRes.CancelButtonText;

            // The top button row gets the same texts as the bottom row.
            OKButtonTopLabel.Text = PermissionMainFormRes.OKButtonLabelText;
            OKButtonTop.Text = PermissionMainFormRes.OKButtonText;
            CancelButtonTop.Text = PermissionMainFormRes.CancelButtonText;
        }

        private void RegisterJavascript()
        {
        }

        public override string FormName
        {
            get { return PageName; }
        }

        public override PermissionSettingType PermissionSettingType
        {
            get { return PermissionSettingType.FormPermission; }
        }
    
    }
}
