/*
 * Application page that shows and saves the per-web default options for copy and move. Page_Load
 * verifies the license and sets up the license banner, sets every label from resources, loads the
 * stored settings into the checkboxes on the first request only, registers the checkboxes with the
 * client script register and builds the breadcrumb navigator. OkButton_Click writes the checkbox
 * states back through ListTransferSettingsManager, keyed by the current web and site IDs, and both
 * buttons then redirect to the web's settings page. The global-settings and enabled-actions
 * sections are hidden, and their checkboxes are never read or stored.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.ListTransfer.ItemCopy;
using ElriFen.ListTransfer.WebControls;
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ElriFen.ListTransfer.Layouts
{
    public class SettingPages : LayoutsPageBase
    {
        protected InputFormSection GlobalSettingsSection;
        protected CheckBox OverwriteGlobalSettingsCheckBox;
        protected InputFormSection EnabledActionsSection;
        protected CheckBox EnableActionCopyCheckBox;
        protected CheckBox EnableActionMoveCheckBox;
        protected CheckBox EnableActionDuplicateCheckBox;
        protected CheckBox EnableActionClipboardCheckBox;
        protected InputFormSection DefaultOptionsSection;
        protected Label CopyOptionsLabel;
        protected CheckBox CopyPermissionCheckBox;
        protected CheckBox CopyVersionHistoryCheckBox;
        protected CheckBox CopyAttachmentsCheckBox;
        protected CheckBox CopyAuthorsAndTimestampsCheckBox;
        protected Label MoveOptionsLabel;
        protected CheckBox MovePermissionCheckBox;
        protected CheckBox MoveVersionHistoryCheckBox;
        protected CheckBox MoveAttachmentsCheckBox;
        protected CheckBox MoveAuthorsAndTimestampsCheckBox;
        protected InputFormSection LogSection;
        protected CheckBox EnableLogCheckBox;
        protected Button OkButton;
        protected Button CancelButton;
        protected ElriFen.Web.UI.WebControls.ClientObjectRegister ClientScriptRegister;
        protected ElriFen.SharePoint.WebControls.SiteNavigatorControl SiteNavigatorControl;
        protected ElriFen.SharePoint.WebControls.SiteNavigatorControlV3 NavigatorControlV3;
        protected ElriFen.SharePoint.WebControls.SiteNavigatorControl NavigatorTitleV3;
        protected ElriFen.SharePoint.WebControls.ListSiteMapPathControl SiteMapControl;
        protected EncodedLiteral EncodedLiteralTitleArea;
        protected ElriFen.License.LicenseControl LicenseStatusControl;
        protected HtmlGenericControl ProductExtendsMsgControl;

        /// <summary>
        /// Reads and saves both pass the same Web.ID and Site.ID pair, so the page always edits the
        /// settings of the current web.
        /// </summary>
        private ElriFen.ListTransfer.ItemCopy.ListTransferSettingsManager listTransferSettingManager = new ListTransferSettingsManager();
        /// <summary>
        /// Appended to Web.Url, so a web at .../sites/a returns to
        /// .../sites/a/_layouts/settings.aspx rather than to the root site's settings page.
        /// </summary>
        private static readonly string BackUrl = "/_layouts/settings.aspx";

        protected void Page_Load(object sender, EventArgs e)
        {
            // License validation
            var licenceValidator = ProjectGlobal.GetLicenseUtil(this.Web);
            // Runs first on every request, including postbacks; the validator's properties read
            // below then decide whether the license message shows and how.
            licenceValidator.VerifyLicense();
            // The value "1px 0px" gives a 1px top and bottom border and no side borders.
            LicenseStatusControl.Style[HtmlTextWriterStyle.BorderStyle] = "solid";
            LicenseStatusControl.Style[HtmlTextWriterStyle.BorderWidth] = "1px 0px";
            LicenseStatusControl.Visible = licenceValidator.ShowLicenseManagementMessage;
            LicenseStatusControl.DisplayMode = licenceValidator.LicenseMessageDisplayMode;
            LicenseStatusControl.LicenseMesssage = licenceValidator.LicenseManagementMessage;
            LicenseStatusControl.LicenseLinkUrl = licenceValidator.LicensePageUrl;
            ProductExtendsMsgControl.InnerHtml = Resource.ElriFenListTransferRes.ProductExtendsMsg;

            // Runs on postbacks too, so the two hidden sections stay hidden on every request.
            InitControlResource();
            // Stored values load only on the first GET; skipping this on a postback keeps the
            // user's posted choices, which OkButton_Click reads, from being overwritten by the
            // saved settings.
            if (!this.Page.IsPostBack)
            {
                InitControlValue();
            }

            RegisterControlIds();
            BuildPageNavigator();
        }

        private void InitControlValue()
        {
            // A null result leaves every checkbox at its markup default; the Overwrite and
            // UseGlobalSettings values are never shown.
            var setting = listTransferSettingManager.GetSettings(Web.ID, Site.ID);
            if (setting != null)
            {
                CopyPermissionCheckBox.Checked = setting.SyncPermissionCopy;
                CopyVersionHistoryCheckBox.Checked = setting.SyncVersionCopy;
                CopyAttachmentsCheckBox.Checked = setting.SyncAttachmentsCopy;
                CopyAuthorsAndTimestampsCheckBox.Checked = setting.SyncMetaDataCopy;

                MovePermissionCheckBox.Checked = setting.SyncPermissionMove;
                MoveVersionHistoryCheckBox.Checked = setting.SyncVersionMove;
                MoveAttachmentsCheckBox.Checked = setting.SyncAttachmentsMove;
                MoveAuthorsAndTimestampsCheckBox.Checked = setting.SyncMetaDataMove;

                EnableLogCheckBox.Checked = setting.EnableLog;
            }
        }

        /// <summary>
        /// Only the overwrite, copy, move and log checkboxes are handed to the client script
        /// register; the four enabled-actions checkboxes are not.
        /// </summary>
        private void RegisterControlIds()
        {
            ClientScriptRegister.AddControl(OverwriteGlobalSettingsCheckBox);
            ClientScriptRegister.AddControl(CopyPermissionCheckBox);
            ClientScriptRegister.AddControl(CopyVersionHistoryCheckBox);
            ClientScriptRegister.AddControl(CopyAttachmentsCheckBox);
            ClientScriptRegister.AddControl(CopyAuthorsAndTimestampsCheckBox);
            ClientScriptRegister.AddControl(MovePermissionCheckBox);
            ClientScriptRegister.AddControl(MoveVersionHistoryCheckBox);
            ClientScriptRegister.AddControl(MoveAttachmentsCheckBox);
            ClientScriptRegister.AddControl(MoveAuthorsAndTimestampsCheckBox);
            ClientScriptRegister.AddControl(EnableLogCheckBox);
        }

        protected void InitControlResource()
        {
            this.GlobalSettingsSection.Title = Resource.ElriFenListTransferRes.Settings_GlobalSettings_Title;
            this.GlobalSettingsSection.Description = Resource.ElriFenListTransferRes.Settings_GlobalSettings_Description;
            this.OverwriteGlobalSettingsCheckBox.Text = Resource.ElriFenListTransferRes.Settings_GlobalSettings_Overwrite;
            // Its texts are still set, but the section is hidden, so the overwrite checkbox is
            // never seen and SaveSettings does not read it.
            this.GlobalSettingsSection.Visible = false;

            this.EnabledActionsSection.Title = Resource.ElriFenListTransferRes.Settings_EnableActions_Title;
            this.EnabledActionsSection.Description = Resource.ElriFenListTransferRes.Settings_EnableActions_Description;
            this.EnableActionCopyCheckBox.Text = Resource.ElriFenListTransferRes.Settings_EnableActions_Copy;
            this.EnableActionMoveCheckBox.Text = Resource.ElriFenListTransferRes.Settings_EnableActions_Move;
            this.EnableActionDuplicateCheckBox.Text = Resource.ElriFenListTransferRes.Settings_EnableActions_Duplicate;
            this.EnableActionClipboardCheckBox.Text = Resource.ElriFenListTransferRes.Settings_EnableActions_Clipboard;
            // Hidden as well, so the copy, move, duplicate and clipboard checkboxes have labels
            // but no effect on what is saved.
            this.EnabledActionsSection.Visible = false;

            this.DefaultOptionsSection.Title = Resource.ElriFenListTransferRes.Settings_DefaultOptions_Title;
            this.DefaultOptionsSection.Description = Resource.ElriFenListTransferRes.Settings_DefaultOptions_Description;
            this.CopyOptionsLabel.Text = Resource.ElriFenListTransferRes.Settings_DefaultOptions_CopyOptionsTitle;
            this.CopyPermissionCheckBox.Text = Resource.ElriFenListTransferRes.Settings_DefaultOptions_ItemPermission;
            this.CopyAttachmentsCheckBox.Text = Resource.ElriFenListTransferRes.Settings_DefaultOptions_Attachments;
            this.CopyAuthorsAndTimestampsCheckBox.Text = Resource.ElriFenListTransferRes.Settings_DefaultOptions_AuthorsTimestamps;
            this.CopyVersionHistoryCheckBox.Text = Resource.ElriFenListTransferRes.Settings_DefaultOptions_VersionHistory;

            this.MoveOptionsLabel.Text = Resource.ElriFenListTransferRes.Settings_DefaultOptions_MoveOptionsTitle;
            this.MovePermissionCheckBox.Text = Resource.ElriFenListTransferRes.Settings_DefaultOptions_ItemPermission;
            this.MoveAttachmentsCheckBox.Text = Resource.ElriFenListTransferRes.Settings_DefaultOptions_Attachments;
            this.MoveVersionHistoryCheckBox.Text = Resource.ElriFenListTransferRes.Settings_DefaultOptions_VersionHistory;
            this.MoveAuthorsAndTimestampsCheckBox.Text = Resource.ElriFenListTransferRes.Settings_DefaultOptions_AuthorsTimestamps;

            this.LogSection.Title = Resource.ElriFenListTransferRes.Settings_Log_Title;
            this.LogSection.Description = Resource.ElriFenListTransferRes.Settings_Log_Description;
            this.EnableLogCheckBox.Text = Resource.ElriFenListTransferRes.Settings_Log_EnableLog;

            this.OkButton.Text = Resource.ElriFenListTransferRes.Settings_BtnOk;
            this.CancelButton.Text = Resource.ElriFenListTransferRes.Settings_BtnCancel;

            // The same resource string also becomes the last breadcrumb node in
            // BuildPageNavigator.
            this.EncodedLiteralTitleArea.Text = PageTitle;
        }

        public void OkButton_Click(object sender, EventArgs e)
        {
            SaveSettings();

            // Redirects to the web's settings page only after SaveSettings returns, so a save that
            // throws leaves the user on this page.
            this.Response.Redirect(string.Format("{0}{1}", Web.Url, BackUrl));
        }

        private void SaveSettings()
        {
            // A fresh object, so Overwrite and UseGlobalSettings do not come from the page: they
            // keep the constructor values, true and false.
            var setting = new ItemCopy.Model.ListTransferSettings();

            setting.SyncPermissionCopy = CopyPermissionCheckBox.Checked;
            setting.SyncVersionCopy = CopyVersionHistoryCheckBox.Checked;
            setting.SyncMetaDataCopy = CopyAuthorsAndTimestampsCheckBox.Checked;
            setting.SyncAttachmentsCopy = CopyAttachmentsCheckBox.Checked;

            setting.SyncPermissionMove = MovePermissionCheckBox.Checked;
            setting.SyncVersionMove = MoveVersionHistoryCheckBox.Checked;
            setting.SyncMetaDataMove = MoveAuthorsAndTimestampsCheckBox.Checked;
            setting.SyncAttachmentsMove = MoveAttachmentsCheckBox.Checked;

            setting.EnableLog = EnableLogCheckBox.Checked;

            // Saved under the same Web.ID and Site.ID pair that InitControlValue reads from, so
            // the next visit shows these values.
            listTransferSettingManager.Save(setting, Web.ID, Site.ID);
        }

        public void CancelButton_Click(object sender, EventArgs e)
        {
            // Leaves without saving, so any checkbox changes in the posted form are dropped.
            this.Response.Redirect(string.Format("{0}{1}", Web.Url, BackUrl));
        }

        protected string PageTitle
        {
            get { return Resource.ElriFenListTransferRes.Settings_PageTitle; }
        }

        /// <summary>
        /// Build Page Navigator.
        /// </summary>
        protected void BuildPageNavigator()
        {
            var navigatorManager = new NavigatorManager();
            // UIVersion 4 feeds nodes to the site navigator and the site map path, and version 3
            // feeds both V3 controls; any other version attaches no handler here.
            if (Web.UIVersion == 4)
            {
                navigatorManager.NodeAdding += new Action<string, string>(this.SiteNavigatorControl.AppendNavigatorItem);
                // The navigator handler is attached before SetRoot and the site map handler after
                // it, so any nodes that SetRoot adds through NodeAdding reach only
                // SiteNavigatorControl.
                navigatorManager.SetRoot(this.Web);
                SiteMapControl.EntryPointUrl = SPContext.Current.Web.ServerRelativeUrl;
                navigatorManager.NodeAdding += new Action<string, string>(SiteMapControl.AddNode);
            }
            else if (Web.UIVersion == 3)
            {
                navigatorManager.NodeAdding += new Action<string, string>(this.NavigatorControlV3.AppendNavigatorItem);
                navigatorManager.SetRoot(this.Web);
                // Cleared first so the title control holds only the nodes added below.
                this.NavigatorTitleV3.Controls.Clear();
                navigatorManager.NodeAdding += new Action<string, string>(this.NavigatorTitleV3.AppendNavigatorItem);
            }

            // The settings node's URL is built from Web.Url and path-encoded; it is the same page
            // that both buttons redirect to.
            navigatorManager.AddNode(Resource.ElriFenListTransferRes.Settings_SharePointSettings, SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/settings.aspx", this.Web.Url), true));

            if (Web.UIVersion == 4)
            {
                // Removed after the settings node so that the page-title node below reaches only
                // the site map path; a new delegate with the same target and method removes the
                // one added earlier.
                navigatorManager.NodeAdding -= new Action<string, string>(this.SiteNavigatorControl.AppendNavigatorItem);
            }

            // Added last, with an empty URL, for the current page.
            navigatorManager.AddNode(this.PageTitle, string.Empty);
        }
    }
}
