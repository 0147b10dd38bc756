using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ElriFen.Util;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WebPartPages;


using ElriFen.License;
using ElriFen.Common.UI;
using System.Web.UI.HtmlControls;

/**********************************ここから変更禁止**********************************/
namespace ElriFen.PermissionBoost
{
    public partial class ViewPermissionMainForm : PermissionSettingPage
    {
        public static readonly string PageName = "ViewPermissionMainForm.aspx";

        public override string FormName
        {
            get
            {
                return ViewPermissionMainForm.PageName;
            }
        }

        public override PermissionSettingType PermissionSettingType
        {
            get { return PermissionSettingType.ViewPermission; }
        }

        protected string pageTitle = string.Empty;
        protected string pageDescription = string.Empty;

        public ViewPermissionMainForm()
        {
            settingKey = PermissionAssociationDataV1.ELRIFEN_PERMISSIONBOOST_VIEW_PERMISSION_SETTING;
        }

        #region Event handler

        /// <summary>
        /// Determines what to do when [user click OK button].
        /// </summary>
        /// <param name="sender">The object which triggers the events.</param>
        /// <param name="e">The event's arguments.</param>
        protected void OKButton_Click(object sender, EventArgs e)
        {
            // Collect data from UI control.
            this.PermissionMainControl.CollectData(this.AssociationData);

            // Users are ensured only when the setting is enabled. A disabled setting is saved
            // without that step.
            if (this.AssociationData.Enabled)
            {
                this.AssociationData.EnsureUser(Web);
            }

            // Save the data and show OK dialog.
            Submit();
        }

        /// <summary>
        /// Determines what to do when [user click cancel button].
        /// </summary>
        /// <param name="sender">The object which triggers the events.</param>
        /// <param name="e">The event's arguments.</param>
        protected void CancelButton_Click(object sender, EventArgs e)
        {
            // Cancel, and show dialog.
            Cancel();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Init"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="T:System.EventArgs"/> object that contains the event data.
        /// </param>
        protected override void OnInit(EventArgs e)
        {
            // Initialization and loading saved data run in OnInit, before view state loads. Posted
            // values then overwrite the defaults before OKButton_Click collects them.
            base.OnInit(e);

            // Initialize UI.
            PermissionMainControl.InitializeControl(this, licenseUtil);

            // Set the saved data to UI control.
            PermissionMainControl.SetData(this.AssociationData, string.Empty, null);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="T:System.EventArgs"/> object that contains the event data.
        /// </param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // This runs after base.OnPreRender, so the texts are set after the base page's own
            // pre-render work.
            SetUIText();
            RegisterJavascript();
            FillPageNavigator();
        }

        /// <summary>
        /// Fills the page navigator.
        /// </summary>
        private void FillPageNavigator()
        {
            NavigatorControl.AppendListNavigatorItem(list);
            NavigatorControl.AppendNavigatorItem(PermissionMainFormRes.ListSettingsPageNavigatorText, ProjectGlobal.GetListSettingPageUrl(list));
            NavigatorControl.AppendNavigatorItem(PermissionMainFormRes.PageNavigatorText, string.Empty);
        }
        #endregion

        #region Control Method
        /// <summary>
        /// Sets the UI text.
        /// </summary>
        private void SetUIText()
        {
            pageTitle = ViewPermissionMainFormRes.PageTitle;
            pageDescription = ViewPermissionMainFormRes.PageDescription;

            this.PageTitleInAreaLabel.Text = string.Format(
                ViewPermissionMainFormRes.PageTitleInArea,
                list.DefaultViewUrl,
                SPHttpUtility.HtmlEncode(list.Title));

            this.OKButtonLabel.Text = PermissionMainFormRes.OKButtonLabelText;
            this.OKButton.Text = PermissionMainFormRes.OKButtonText;
            this.CancelButton.Text = PermissionMainFormRes.CancelButtonText;

            //Top
            this.OKButtonTopLabel.Text = PermissionMainFormRes.OKButtonLabelText;
            this.OKButtonTop.Text = PermissionMainFormRes.OKButtonText;
            this.CancelButtonTop.Text = PermissionMainFormRes.CancelButtonText;

        }

        /// <summary>
        /// Registers the javascript.
        /// </summary>
        private void RegisterJavascript()
        {
        }
        #endregion
    }
}
/**********************************ここまで変更禁止**********************************/
