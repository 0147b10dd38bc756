/*
 * Lets the user edit the redirect page setting stored in the page's association data. OnInit
 * checks the license, prepares RedirectPageSettingControl and loads the stored setting into it.
 * OnLoad builds the navigator trail, and OnPreRender fills in the localized texts. OK copies the
 * control's values back into the same setting object and then calls Redirect with the main form's
 * page name. Cancel and the navigator's main-form link call Redirect the same way without copying
 * anything.
 */
using System;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.PermissionBoost
{
    public class RedirectPageSettingForm : PermissionSettingPage
    {
        /// <summary>
        /// Returned by FormName, so the base page can identify this form by its file name.
        /// </summary>
        public static readonly string PageName = "RedirectPageSettingForm.aspx";

        protected Button OKButtonTop;
        protected Button CancelButtonTop;
        protected Button OKButton;
        protected Button CancelButton;
        protected Label RedirectPageSettingTitleLabel;
        protected Label RedirectPageSettingDescriptionLabel;
        protected RedirectPageSettingControl RedirectPageSettingControl;
        protected ElriFen.Common.UI.SiteNavigatorControl NavigatorControl;

        protected string pageTitle = string.Empty;
        protected string pageTitleInArea = string.Empty;
        protected string pageDescription = string.Empty;
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Runs before the settings control is initialized and filled, so the license check
            // comes before any setting is touched.
            this.licenseUtil.VerifyLicense();

            RedirectPageSettingControl.InitializeControl();
            // Runs in OnInit, before postback event handlers, so OKButton_Click later calls
            // CollectData on the same RedirectPageSetting object that was loaded here.
            RedirectPageSettingControl.SetData(this.AssociationData.RedirectPageSetting);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            FillPageNavigator();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            SetUIText();
        }

        protected void OKButton_Click(object sender, EventArgs e)
        {
            // This is the only handler that writes the control's values back; Cancel and the
            // navigator link leave the stored setting as it was.
            RedirectPageSettingControl.CollectData(this.AssociationData.RedirectPageSetting);

            Redirect(ViewPermissionMainForm.PageName);
        }

        protected void CancelButton_Click(object sender, EventArgs e)
        {
            Redirect(ViewPermissionMainForm.PageName);
        }

        /// <summary>
        /// Wired in code by FillPageNavigator rather than in markup, because the link button it
        /// serves is created at run time.
        /// </summary>
        private void MainPageButton_Click(object sender, EventArgs e)
        {
            Redirect(ViewPermissionMainForm.PageName);
        }

        private void SetUIText()
        {
            this.pageTitleInArea = RedirectPageSettingFormRes.PageTitleInArea;
            this.pageTitle = this.pageTitleInArea;
            this.pageDescription = RedirectPageSettingFormRes.pageDescription;

            OKButton.Text = ProjectGlobalRes.OK;
            OKButtonTop.Text = OKButton.Text;

            CancelButton.Text = ProjectGlobalRes.Cancel;
            CancelButtonTop.Text = CancelButton.Text;

            RedirectPageSettingTitleLabel.Text = RedirectPageSettingFormRes.RedirectPageSettingTitleLabel_Text;
            RedirectPageSettingDescriptionLabel.Text = RedirectPageSettingFormRes.RedirectPageSettingDescriptionLabel_Text;

        }

        /// <summary>
        /// Builds the trail in this order: the list, the list settings page, a link back to the
        /// main form, and finally this page's own title.
        /// </summary>
        private void FillPageNavigator()
        {
            NavigatorControl.AppendListNavigatorItem(this.list);
            NavigatorControl.AppendNavigatorItem(PermissionMainFormRes.ListSettingsPageNavigatorText,
                ProjectGlobal.GetListSettingPageUrl(this.list));
            LinkButton mainFormLink = new LinkButton();
            mainFormLink.Text = PermissionMainFormRes.PageNavigatorText;
            // The link is created again on every load, so its Click handler is attached again on
            // each request, including postbacks.
            mainFormLink.Click +=new EventHandler(MainPageButton_Click);
            NavigatorControl.AppendNavigatorItem(mainFormLink);
            // An empty URL is passed for the last entry, which is the page currently shown.
            NavigatorControl.AppendNavigatorItem(RedirectPageSettingFormRes.PageTitleInArea,string.Empty);
        }

        #region Public Properties
        public override string FormName
        {
            get { return PageName; }
        }

        public override PermissionSettingType PermissionSettingType
        {
            get { return PermissionSettingType.ViewPermission; }
        }
        #endregion

    }
}
