/*
 * Shows and saves a list's batch check-in options. The list is taken from the SharePoint context
 * during init. The stored BatchCheckInSetting is reloaded on every load but copied into the
 * controls only on the first request, so posted values survive a postback. OK writes the control
 * states back into that object, serializes it to XML in the list root folder's property bag and
 * redirects to the list settings page. Checkbox dependencies are enforced on the server from
 * stored values and in the browser through onclick scripts, and an invalid license disables every
 * input and turns OK into a no-op.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.License;
using ElriFen.ListManagement.BatchEdit.Model;

using List = Microsoft.SharePoint.SPList;
using XmlSerializerT = ElriFen.Core.Xml.XmlSerializerT;

namespace ElriFen.ListManagement.BatchEdit.ApplicationPages
{
    public class SettingPage : SharePoint.PageBase
    {
        /// <summary>
        /// Context list the page configures. It is set first in OnInit, and later steps read it
        /// without a null check.
        /// </summary>
        private List list;
        /// <summary>
        /// Reloaded from the list on every request in OnLoad. OKButton_Click changes this same
        /// instance and serializes it.
        /// </summary>
        private BatchCheckInSetting setting;
        /// <summary>
        /// Assigned and verified in ManageLicense. OKButton_Click, SetControlVisibility and
        /// SetCommonProperties all dereference it.
        /// </summary>
        private LicenseUtilityEx licenseUtil;
        /// <summary>
        /// Right margin on the first radio item ("Yes"), spacing it from "No" in the horizontal
        /// layout.
        /// </summary>
        private static readonly string DisableUploadMultipleDocumentMenuList_FirstRadion_MarginRight = "50px";

        protected string pageTitle;
        protected string pageTitleInArea;
        protected string pageDescription;
        protected LicenseControl LicenseStatusControl;
        protected Microsoft.SharePoint.WebControls.InputFormSection GeneralSection;
        /// <summary>
        /// Item 0 is Yes/"True" and item 1 is No/"False", as built in
        /// InitFunctionSwitchRadioButtonList. The OK handler relies on this index order.
        /// </summary>
        protected System.Web.UI.WebControls.RadioButtonList FunctionSwitchRadioButtonList;
        protected System.Web.UI.WebControls.CheckBox CheckInSwitchCheckBox;
        protected System.Web.UI.WebControls.CheckBox UploadSwitchCheckBox;
        protected System.Web.UI.WebControls.CheckBox ReplaceSwitchCheckBox;
        protected System.Web.UI.WebControls.CheckBox DiscardCheckOutSwitchCheckBox;
        protected Microsoft.SharePoint.WebControls.InputFormSection PropertyEditionSettingSection;
        protected System.Web.UI.WebControls.CheckBox ForceToInputRequiredFieldCheckBox;
        protected System.Web.UI.WebControls.CheckBox HideTitleFieldCheckBox;
        protected System.Web.UI.WebControls.CheckBox EnableEditDocumentPropertiesCheckBox;
        protected Microsoft.SharePoint.WebControls.InputFormSection LicenseManagementSection;
        protected System.Web.UI.WebControls.HyperLink LicenseManagementHyperLink;
        protected System.Web.UI.WebControls.Button OKButton;
        protected System.Web.UI.WebControls.Button CancelButton;
        protected ElriFen.SharePoint.WebControls.SiteNavigatorControl NavigatorControl;
        protected ElriFen.SharePoint.WebControls.SiteNavigatorControl NavigatorTitleV3;
        protected ElriFen.SharePoint.WebControls.SiteNavigatorControlV3 NavigatorControlV3;
        protected ElriFen.SharePoint.WebControls.ListSiteMapPathControl SiteMapControl;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            GetCurrentList();
            InitFunctionSwitchRadioButtonList();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.SetUI();

            pageTitle = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.SettingPage_PageTitle);

            // Loaded on postbacks too, because the OK handler updates this object instead of
            // building a new one. Binding only on the first request keeps the user's posted check
            // states from being overwritten.
            LoadBatchCheckInSetting();
            if (!IsPostBack)
            {
                BindSettings();
            }

            RightsCheckMode = Microsoft.SharePoint.WebControls.LayoutsPageBase.RightsCheckModes.OnPreInit;
        }
        
        protected override void OnPreRender(EventArgs e)
        {
            this.SetCommonProperties();

            base.OnPreRender(e);
        }

        protected void OKButton_Click(object sender, EventArgs e)
        {
            if (licenseUtil.LicenseValid)
            {
                // Index 0 is the Yes item, so any other index turns the feature off, including -1
                // when nothing is selected.
                setting.Enabled = FunctionSwitchRadioButtonList.SelectedIndex == 0;
                setting.EnabledCheckinAction = CheckInSwitchCheckBox.Checked;
                setting.EnabledDiscardCheckOut = DiscardCheckOutSwitchCheckBox.Checked;
                setting.EnabledUploadAction = UploadSwitchCheckBox.Checked;
                setting.IsDisableUploadMultipleDocumentsMenu = ReplaceSwitchCheckBox.Checked;
                setting.ForceInputRequiredField = ForceToInputRequiredFieldCheckBox.Checked;
                setting.EnableEditDocumentProperties = EnableEditDocumentPropertiesCheckBox.Checked;
                // The list is rebuilt from scratch, so it ends up either empty or holding only the
                // Title field's display name.
                setting.HiddenFields.Clear();
                if (HideTitleFieldCheckBox.Visible && HideTitleFieldCheckBox.Checked)
                {
                    var titleField = this.list.Fields[Microsoft.SharePoint.SPBuiltInFieldId.Title];
                    setting.HiddenFields.Add(titleField.Title);
                }

                // Audit stamps use server local time and the current user's login name.
                setting.Modified = DateTime.Now;
                setting.ModifiedBy = this.Web.CurrentUser.LoginName;
                // The serialized object replaces any previous XML under this key, and Update
                // persists the root folder's property bag.
                list.RootFolder.Properties[ProjectGlobal.BatchCheckInSetting] = XmlSerializerT.Serialize<BatchCheckInSetting>(setting);
                list.RootFolder.Update();
                // With an invalid license, nothing is saved or redirected and the page simply
                // re-renders.
                SPUtility.Redirect(string.Format("listedit.aspx?List={0}", list.ID), SPRedirectFlags.CheckUrl | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current);
            }
        }

        protected void CancelButton_Click(object sender, EventArgs e)
        {
            // Leaves the stored setting untouched and returns to the list settings page.
            SPUtility.Redirect(string.Format("listedit.aspx?List={0}", this.list.ID), SPRedirectFlags.CheckUrl | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current);
        }

        protected override bool CheckUserPermissions()
        {
            // Anonymous requests (no current user) are refused. Otherwise the user needs
            // ManageLists on this list.
            bool returnValue = false;

            if (this.Web.CurrentUser != null)
            {
                returnValue = this.list.DoesUserHavePermissions(SPBasePermissions.ManageLists);
            }

            return returnValue;
        }

        protected override void ManageLicense()
        {
            licenseUtil = ProjectGlobal.LicenseUtility;
            licenseUtil.VerifyLicense();
        }

        protected override void BuildPageNavigator()
        {
            var nm = new NavigatorManager();
            // UIVersion 4 feeds the main navigator and the site map path, and 3 feeds both V3
            // controls. Any other value adds nodes with no subscribers.
            if (Web.UIVersion == 4)
            {
                nm.NodeAdding += NavigatorControl.AppendNavigatorItem;
                nm.SetRoot(this.Web);
                SiteMapControl.EntryPointUrl = SPContext.Current.Web.ServerRelativeUrl;
                nm.NodeAdding += SiteMapControl.AddNode;
            }
            else if (Web.UIVersion == 3)
            {
                nm.NodeAdding += NavigatorControlV3.AppendNavigatorItem;
                nm.SetRoot(Web);
                nm.NodeAdding += NavigatorTitleV3.AppendNavigatorItem;
            }

            // Each AddNode raises NodeAdding for the current subscribers, building the chain list
            // > Settings > page title.
            nm.AddNode(list.Title, list.DefaultViewUrl);
            nm.AddNode(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Settings),
                string.Format("{0}/_layouts/15/listedit.aspx?List={1}", Web.Url, list.ID));

            // Detaching here keeps the page title out of the main navigator in UI version 4, while
            // the site map control still receives it.
            if (Web.UIVersion == 4)
            {
                nm.NodeAdding -= NavigatorControl.AppendNavigatorItem;
            }

            // The current page is added last, with an empty URL.
            nm.AddNode(pageTitle,String.Empty);
        }

        protected override void RegisterScript()
        {
            var type = GetType();
            #region Register external script

            const string SettingPageScriptKey = "SettingPageScript";
            var settingPageScript = string.Format("/_layouts/15/{0}/SettingPage.js", ProjectGlobal.ProjectName);
            // The key keeps the include from being registered twice. The version suffix is
            // appended only when the include is new.
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(type, SettingPageScriptKey))
            {
                settingPageScript = ProjectGlobal.AddVersionSuffix(settingPageScript);
                this.Page.ClientScript.RegisterClientScriptInclude(type, SettingPageScriptKey, settingPageScript);
            }

            #endregion

            #region Register startup script

            // Passes the section's rendered client ID so the script can find the element.
            var startupScript = string.Format("SPB_SettingPage_SetSectionWidth('{0}');", GeneralSection.ClientID);
            Page.ClientScript.RegisterStartupScript(type, "SetSectionWidth", startupScript, true);

            // Doubled braces are literal braces in string.Format, so this becomes a JavaScript
            // object literal. It maps each dependent checkbox by its ClientID and is handed to the
            // client handler along with the clicked element.
            var closingMethodParameters = String.Format(
@"{{checkinSwitch: document.getElementById('{0}'),
                                        discardCheckOutSwitch: document.getElementById('{1}'),
                                        uploadSwitch: document.getElementById('{2}'),
                                        replaceSwitch: document.getElementById('{3}'),
                                        propertySwitch: document.getElementById('{4}'),
                                        forceInputSwitch: document.getElementById('{5}'),
                                        hidetitleSwitch: document.getElementById('{6}')}}"
                , CheckInSwitchCheckBox.ClientID
                , DiscardCheckOutSwitchCheckBox.ClientID
                , UploadSwitchCheckBox.ClientID
                , ReplaceSwitchCheckBox.ClientID
                , EnableEditDocumentPropertiesCheckBox.ClientID
                , ForceToInputRequiredFieldCheckBox.ClientID
                , HideTitleFieldCheckBox.ClientID);
            // The master switch receives all seven dependent checkboxes.
            FunctionSwitchRadioButtonList.Attributes["onclick"] =
                string.Format("SPB_SettingPage_FunctionSwitchCheckChanged(this, {0});", closingMethodParameters);

            closingMethodParameters = String.Format(@"{{replaceSwitch: document.getElementById('{0}')}}"
                , ReplaceSwitchCheckBox.ClientID);

            // Upload passes only the replace checkbox, matching the server-side rule in
            // SetControlVisibility.
            UploadSwitchCheckBox.Attributes["onclick"] =
                string.Format("SPB_SettingPage_UploadSwitchCheckChanged(this, {0});", closingMethodParameters);


            closingMethodParameters = String.Format(
@"{{forceInputSwitch: document.getElementById('{0}'),
                                        hidetitleSwitch: document.getElementById('{1}')}}"
                , ForceToInputRequiredFieldCheckBox.ClientID
            , HideTitleFieldCheckBox.ClientID);
            // Property editing passes the required-input and hide-title checkboxes.
            EnableEditDocumentPropertiesCheckBox.Attributes["onclick"] =
                string.Format("SPB_SettingPage_PropertySwitchCheckChanged(this, {0});", closingMethodParameters);

            #endregion
        }

        protected override void SetControlVisibility()
        {
            #region Not show the upload/replace menu for Wiki/workplace wiki library

            // Wiki libraries are matched either by the WebPageLibrary enum value or by this
            // numeric template id.
            const int WorkplaceWikiLibraryTemplateId = 2100;
            if (this.list.BaseTemplate == SPListTemplateType.WebPageLibrary
                || (int)this.list.BaseTemplate == WorkplaceWikiLibraryTemplateId)
            {
                // Hidden with CSS instead of Visible=false, so the elements are still rendered and
                // getElementById in the client scripts still finds them.
                UploadSwitchCheckBox.Style[HtmlTextWriterStyle.Display] = "none";
                ReplaceSwitchCheckBox.Style[HtmlTextWriterStyle.Display] = "none";
            }

            #endregion

            // Disabling here follows the stored setting, not what the user has just clicked.
            if (!setting.Enabled)
            {
                CheckInSwitchCheckBox.Enabled = false;
                DiscardCheckOutSwitchCheckBox.Enabled = false;
                UploadSwitchCheckBox.Enabled = false;
                ReplaceSwitchCheckBox.Enabled = false;
                EnableEditDocumentPropertiesCheckBox.Enabled = false;
                ForceToInputRequiredFieldCheckBox.Enabled = false;
                HideTitleFieldCheckBox.Enabled = false;
            }
            // Replace depends on upload, and required input and title hiding depend on property
            // editing. These rules mirror the onclick handlers.
            if (!setting.EnabledUploadAction)
            {
                ReplaceSwitchCheckBox.Enabled = false;
            }
            if (!setting.EnableEditDocumentProperties)
            {
                ForceToInputRequiredFieldCheckBox.Enabled = false;
                HideTitleFieldCheckBox.Enabled = false;
            }

            #region Title field may not exist

            SPField titleField = null;
            // Indexing Fields by a missing id throws instead of returning null. The exception is
            // swallowed and treated as "no Title field".
            try
            {
                titleField = list.Fields[SPBuiltInFieldId.Title];
            }
            catch (Exception)
            { }
            if (titleField == null)
            {
                HideTitleFieldCheckBox.Style[HtmlTextWriterStyle.Display] = "none";
            }

            #endregion

            // An invalid license disables every input and OK, whatever the checks above decided.
            if (!licenseUtil.LicenseValid)
            {
                FunctionSwitchRadioButtonList.Enabled = false;
                CheckInSwitchCheckBox.Enabled = false;
                DiscardCheckOutSwitchCheckBox.Enabled = false;
                UploadSwitchCheckBox.Enabled = false;
                ReplaceSwitchCheckBox.Enabled = false;
                EnableEditDocumentPropertiesCheckBox.Enabled = false;
                ForceToInputRequiredFieldCheckBox.Enabled = false;
                HideTitleFieldCheckBox.Enabled = false;
                OKButton.Enabled = false;
            }
        }

        private void GetCurrentList()
        {
            this.list = SPContext.Current.List;
        }

        private void LoadBatchCheckInSetting()
        {
            this.setting = ProjectGlobal.LoadBatchCheckInSetting(this.list);
        }

        private void BindSettings()
        {
            // Selects by the "True"/"False" value strings that InitFunctionSwitchRadioButtonList
            // created.
            FunctionSwitchRadioButtonList.SelectedValue = setting.Enabled.ToString();
            CheckInSwitchCheckBox.Checked = setting.EnabledCheckinAction;
            DiscardCheckOutSwitchCheckBox.Checked = setting.EnabledDiscardCheckOut;
            UploadSwitchCheckBox.Checked = setting.EnabledUploadAction;
            ReplaceSwitchCheckBox.Checked = setting.IsDisableUploadMultipleDocumentsMenu;
            // Replace implies upload, and required input implies property editing. A stored
            // dependent option therefore forces its parent on in the UI.
            if (ReplaceSwitchCheckBox.Checked)
            {
                UploadSwitchCheckBox.Checked = true;
            }
            ForceToInputRequiredFieldCheckBox.Checked = setting.ForceInputRequiredField;
            EnableEditDocumentPropertiesCheckBox.Checked = setting.EnableEditDocumentProperties;
            if (ForceToInputRequiredFieldCheckBox.Checked)
            {
                EnableEditDocumentPropertiesCheckBox.Checked = true;
            }

            // Any hidden field counts, since the OK handler only ever stores the Title field.
            HideTitleFieldCheckBox.Checked = setting.HiddenFields.Count > 0;
        }

        private void SetCommonProperties()
        {
            // The license link and banner are filled at PreRender from the state ManageLicense
            // produced.
            LicenseManagementHyperLink.NavigateUrl = licenseUtil.LicensePageUrl;

            #region Style

            LicenseStatusControl.Style[HtmlTextWriterStyle.BorderStyle] = "solid";
            LicenseStatusControl.Style[HtmlTextWriterStyle.BorderWidth] = "1px 0px";

            #endregion

            LicenseStatusControl.Visible = licenseUtil.ShowLicenseManagementMessage;
            LicenseStatusControl.DisplayMode = licenseUtil.LicenseMessageDisplayMode;
            LicenseStatusControl.LicenseMesssage = licenseUtil.LicenseManagementMessage;
            LicenseStatusControl.LicenseLinkUrl = licenseUtil.LicensePageUrl;
        }

        private void InitFunctionSwitchRadioButtonList()
        {
            // Items are built only on the first request. On postbacks, view state restores them
            // together with the posted selection.
            if (!IsPostBack)
            {
                FunctionSwitchRadioButtonList.Items.Clear();
                ListItem item = new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Yes), true.ToString());
                item.Attributes.CssStyle.Add(HtmlTextWriterStyle.MarginRight, DisableUploadMultipleDocumentMenuList_FirstRadion_MarginRight);
                FunctionSwitchRadioButtonList.Items.Add(item);
                item = new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.No), false.ToString());
                FunctionSwitchRadioButtonList.Items.Add(item);
                // Defaults to Yes until BindSettings applies the stored value later in OnLoad.
                FunctionSwitchRadioButtonList.SelectedIndex = 0;
                FunctionSwitchRadioButtonList.RepeatDirection = RepeatDirection.Horizontal;
            }
        }

        private void SetUI()
        {
        }
    }
}
