/*
 * A control that shows, loads and saves a MetadataEditModel for the current list, or for the
 * current web when no list is in context. SettingMode picks the scope, and EditModels loads the
 * stored models for that scope once per control instance. On the first request only, Page_Load
 * fills the form from the first stored model. OKButton_Click builds a new model from the
 * checkboxes, radio lists, hidden fields and people editors, saves it at the same scope with the
 * inheritance choice, and redirects to the list or site settings page. Cancel redirects the same
 * way without saving. When the license is invalid, the save button and the four option checkboxes
 * are disabled.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ElriFen.ListManagement.BatchEdit.Model;
using ElriFen.ListManagement.Core.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ElriFen.ListManagement.BatchEdit.Resource;
using ElriFen.ListManagement.Core.License;
using System.Linq;
using ElriFen.ListManagement.Core.Utils;
using ElriFen.License;
using System.Security.Principal;
using ElriFen.SharePoint.Security;

namespace ElriFen.ListManagement.BatchEdit.CONTROLTEMPLATES
{
    public partial class MetaDataEdit : UserControl, ISettingContent
    {

        /// <summary>
        /// This is null when the request has no list in context, so members that use it run only in
        /// list scope.
        /// </summary>
        SPList CurrentList
        {
            get
            {
                return SPContext.Current.List;
            }
        }

        /// <summary>
        /// A list in context always wins. Otherwise the site collection's root web gives
        /// site-collection scope, and any other web gives site scope.
        /// </summary>
        SettingType SettingMode
        {
            get
            {
                if (SPContext.Current.List != null)
                {
                    return SettingType.ListSetting;
                }
                else if (SPContext.Current.Web == SPContext.Current.Site.RootWeb)
                {
                    return SettingType.SiteCollectionSetting;
                }
                else
                {
                    return SettingType.SiteSetting;
                }
            }
        }
        List<MetadataEditModel> editModels;

        /// <summary>
        /// Loaded on first read and cached for the rest of the request. Both web scopes read the
        /// setting stored on the current web, so site-collection and site scope differ only in
        /// which web is current.
        /// </summary>
        List<MetadataEditModel> EditModels
        {
            get
            {
                if (editModels == null)
                {
                    switch (SettingMode)
                    {
                        case SettingType.ListSetting:
                            editModels = CustomListUtility.GetMetadataEditSetting(this.CurrentList);
                            break;
                        case SettingType.SiteCollectionSetting:
                        case SettingType.SiteSetting:
                            editModels = CustomListUtility.GetMetadataSettingFromWeb(SPContext.Current.Web);
                            break;
                        default:
                            editModels = new List<MetadataEditModel>();
                            break;
                    }
                }
                return editModels;
            }

        }

        /// <summary>
        /// Used only in list scope, where CurrentList is set; it leads back to that list's settings
        /// page.
        /// </summary>
        string CurrentListUrl
        {
            get
            {
                return String.Format("{0}/_layouts/listedit.aspx?List={1}", CurrentList.ParentWeb.Url, CurrentList.ID);
            }
        }

        string SiteSettingsUrl
        {

            get
            {
                return String.Format("{0}/_layouts/settings.aspx", SPContext.Current.Web.Url);
            }
        }

        /// <summary>
        /// Parses the selected item's value back into InheritingOptions. Page_Load fills the list
        /// with the enum names, so the value always parses once the items exist.
        /// </summary>
        bool IsSelectInherite
        {
            get
            {
                return ((InheritingOptions)Enum.Parse(typeof(InheritingOptions), this.InheritSettingsRadioList.SelectedValue) == InheritingOptions.Inheriting);
            }
        }

        public void Init()
        {

        }


        /// <summary>
        /// Each resolved account is turned into a string, in the editor's order. An empty editor
        /// gives an empty list, never null.
        /// </summary>
        public List<string> GetSPPrincipalsFromPeopleEditor(PeopleEditor peopleEditor)
        {
            List<string> principals = new List<string>();
            int count = peopleEditor.Accounts.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    string principal = peopleEditor.Accounts[i].ToString();
                    principals.Add(principal);
                }
            }

            return principals;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            var licenseUtility = ProjectGlobal.LicenseUtility;

            // An invalid license leaves the form visible but blocks saving and the option
            // checkboxes. The license status control is still loaded below either way.
            if (!licenseUtility.LicenseValid)
            {
                this.OKButton.Enabled = false;
                this.CBContainsRequire.Enabled = false;
                this.CBFillInEmpty.Enabled = false;
                this.CBCheckInShow.Enabled = false;
                this.CBDefaultStatus.Enabled = false;
            }
            LicenseControlExtension.LoadLicenseInfo(this.LicenseStatusControl, licenseUtility);

            // Handlers are attached on every load, postbacks included, because event wiring does
            // not persist between requests; ASP.NET raises the click after Page_Load.
            this.OKButton.Click += new EventHandler(OKButton_Click);
            this.CancelButton.Click += new EventHandler(CancelButton_Click);
            BindText();

            // The check-in option is shown at both web scopes, but in list scope only for document
            // libraries.
            this.CheckInShow.Visible = (SettingMode != SettingType.ListSetting || CurrentList is SPDocumentLibrary);
            // Items and stored values are bound only on the first request. On a postback the
            // controls keep the user's input from view state instead of being reset to the stored
            // model.
            if (!IsPostBack)
            {
                this.InheritSettingsRadioList.Items.Add(new ListItem(PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.InheritingSettings, InheritingOptions.Inheriting.ToString()));
                this.InheritSettingsRadioList.Items.Add(new ListItem(PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.StopInheritSettings, InheritingOptions.StopInheriting.ToString()));
                this.InheritSettingsRadioList.SelectedIndex = 0;

                // The inheritance panel is hidden only at site-collection scope. List and site
                // scope show it.
                InheriteSettingPanel.Visible = !(SettingMode == SettingType.SiteCollectionSetting);

                BindSet(EditModels);
                if (EditModels.Count > 0)
                {
                    // Index 0 is Inheriting and 1 is StopInheriting, matching the order the items
                    // were added above. For example, a stored IsInherite of false selects
                    // StopInheriting.
                    this.InheritSettingsRadioList.SelectedIndex = EditModels[0].IsInherite ? 0 : 1;
                }
            }
        }

        protected void CancelButton_Click(object sender, EventArgs e)
        {
            // Same scope rule as saving: list scope returns to the list settings page, and both
            // web scopes return to the web's settings page.
            if (this.SettingMode == SettingType.ListSetting)
            {
                Response.Redirect(CurrentListUrl);
            }
            else
            {
                Response.Redirect(SiteSettingsUrl);
            }
        }
        /// <summary>
        /// Fills labels, descriptions, the section title and the button captions from resource
        /// strings. It runs on every load, postbacks included.
        /// </summary>
        protected void BindText()
        {
            this.LIContainsRequire.Text = SPB_ElriFen_ListManagement_BatchEdit_Core.MetaDataEditAscx_LIContainsRequire;
            this.LIFillInEmpty.Text = SPB_ElriFen_ListManagement_BatchEdit_Core.MetaDataEditAscx_LIFillInEmpty;
            this.LICheckInShow.Text = SPB_ElriFen_ListManagement_BatchEdit_Core.MetaDataEditAscx_LICheckInShow;
            this.LIDefaultStatus.Text = SPB_ElriFen_ListManagement_BatchEdit_Core.CheckSelectAllTitle;

            this.ContainsRequireDescription.Text = SPB_ElriFen_ListManagement_BatchEdit_Core.MetaDataEditAscx_ContainsRequireDescription;
            this.FillInEmptyDescription.Text = SPB_ElriFen_ListManagement_BatchEdit_Core.MetaDataEditAscx_FillInEmptyDescription;
            this.CheckInShowDescription.Text = SPB_ElriFen_ListManagement_BatchEdit_Core.MetaDataEditAscx_CheckInShowDescription;
            this.DefaultStatusDescription.Text = SPB_ElriFen_ListManagement_BatchEdit_Core.CheckSelectAllDescription;

            (this.MetaDataEditSection as Microsoft.SharePoint.WebControls.InputFormSection).Title = SPB_ElriFen_ListManagement_BatchEdit_Core.MetaDataEditAscx_MetaDataEditSectionTitle;
            (this.MetaDataEditSection as Microsoft.SharePoint.WebControls.InputFormSection).Description = SPB_ElriFen_ListManagement_BatchEdit_Core.MetaDataEditAscx_MetaDataEditSectionDescription;

            this.OKButton.Text = SPB_ElriFen_ListManagement_BatchEdit_Core.Common_ButtonText_Save;
            this.CancelButton.Text = SPB_ElriFen_ListManagement_BatchEdit_Core.Common_ButtonText_Cancel;

        }

        /// <summary>
        /// IsInherite is taken from the radio list in both scopes before saving. Response.Redirect
        /// ends the response, so nothing after it runs.
        /// </summary>
        protected void OKButton_Click(object sender, EventArgs e)
        {
            MetadataEditModel model = GetEditModel();
            if (SettingMode == SettingType.ListSetting)
            {
                model.IsInherite = IsSelectInherite;
                CustomListUtility.SaveMetadataEidtSet(model, this.CurrentList);
                Response.Redirect(CurrentListUrl);
            }
            else
            {
                model.IsInherite = IsSelectInherite;
                CustomListUtility.SaveMetadataEditSetToWeb(model, SPContext.Current.Web);
                Response.Redirect(SiteSettingsUrl);

            }
        }

        /// <summary>
        /// A null or empty list clears the editor. Otherwise the accounts are joined with commas,
        /// so ["a","b"] becomes "a,b".
        /// </summary>
        void SetPeopleEditorValue(PeopleEditor peopleEditor, List<string> spPrincipals)
        {
            string principalString;
            if (spPrincipals == null || spPrincipals.Count == 0)
            {
                principalString = "";
            }
            else
            {
                principalString = string.Join(",", spPrincipals.ToArray());
            }
            peopleEditor.CommaSeparatedAccounts = principalString;
        }

        /// <summary>
        /// Only the first stored model is used. The two preserve-user divs start hidden, and the
        /// switches below show the one that matches the stored type.
        /// </summary>
        void BindSet(List<MetadataEditModel> models)
        {
            this.PreserveSpecifiedUsersDiv.Style.Add("display", "none");
            this.PreserveBlockUsersDiv.Style.Add("display", "none");
            if (models.Count > 0)
            {

                MetadataEditModel model = models[0];
                this.CBCheckInShow.Checked = model.CheckInShow;
                this.CBContainsRequire.Checked = model.ContainsAllRequired;
                this.CBFillInEmpty.Checked = model.OnlyFillInEmpty;
                this.CBDefaultStatus.Checked = model.SelectAllChecked;
                // Index 0 means enabled and 1 disabled; GetEditModel reads the same rule back when
                // saving.
                this.MetaDataEnableRadioButtonList.SelectedIndex = model.IsEnableMetadata ? 0 : 1;
                // A value not listed here falls back to the Everyone button, as AllowEveryOne
                // does.
                switch (model.SpecifiedType)
                {
                    case SpecifiedUsersType.AllowEveryOne:
                        this.RadioButtonEveryOne.Checked = true;

                        break;
                    case SpecifiedUsersType.AllowSpecifiedUsers:
                        this.RadioButtonSpecifiedUsers.Checked = true;
                        this.PeopleEditorSpecifiedUsersDiv.Style.Add("display", "block");
                        break;
                    case SpecifiedUsersType.BlockSpecifiedUsers:
                        this.RadioButtonBlockUsers.Checked = true;
                        this.PeopleEditorBlockUsersDiv.Style.Add("display", "block");
                        break;
                    default:
                        this.RadioButtonEveryOne.Checked = true;
                        break;
                }

                // Both people editors are filled whatever the selected type, so the users in the
                // other list are kept when the type changes.
                SetPeopleEditorValue(PeopleEditorSpecifiedUsers, model.AllowSpecifiedUsers);
                SetPeopleEditorValue(PeopleEditorBlockUsers, model.BlockSpecifiedUsers);

                // Preserve uses the same rule: index 0 enabled, 1 disabled.
                this.RBLPreserve.SelectedIndex = model.IsEnablePreserve ? 0 : 1;
                switch (model.PreserveType)
                {
                    case SpecifiedUsersType.AllowEveryOne:
                        this.PreserveEveryOne.Checked = true;

                        break;
                    case SpecifiedUsersType.AllowSpecifiedUsers:
                        this.PreserveSpecified.Checked = true;
                        this.PreserveSpecifiedUsersDiv.Style.Add("display", "block");
                        break;
                    case SpecifiedUsersType.BlockSpecifiedUsers:
                        this.PreserveBlock.Checked = true;
                        this.PreserveBlockUsersDiv.Style.Add("display", "block");
                        break;
                    default:
                        this.PreserveEveryOne.Checked = true;
                        break;
                }
                SetPeopleEditorValue(PreserveSpecifiedUsers, model.PreserveAllowUsers);
                SetPeopleEditorValue(PreserveBlockUsers, model.PreserveBlockUsers);
            }
            else
            {

                // With nothing stored, users default to Everyone and preserve defaults to disabled
                // (index 1) for everyone.
                RadioButtonEveryOne.Checked = true;

                //Set Preserve
                RBLPreserve.SelectedIndex = 1;
                PreserveEveryOne.Checked = true;
            }


        }

        /// <summary>
        /// Each save builds a new model with a new Guid. IsInherite is left unset here and is
        /// assigned by OKButton_Click. The two user types come from hidden fields, not from the
        /// radio buttons' Checked state, and all four people editors are read whatever type is
        /// chosen.
        /// </summary>
        MetadataEditModel GetEditModel()
        {
            MetadataEditModel model = new MetadataEditModel()
            {
                ID = Guid.NewGuid(),
                ContainsAllRequired = this.CBContainsRequire.Checked,
                AllowSpecifiedUsers = GetSPPrincipalsFromPeopleEditor(PeopleEditorSpecifiedUsers),
                BlockSpecifiedUsers = GetSPPrincipalsFromPeopleEditor(PeopleEditorBlockUsers),
                CheckInShow = this.CBCheckInShow.Checked,
                IsEnableMetadata = (this.MetaDataEnableRadioButtonList.SelectedIndex == 0),
                IsEnablePreserve = (this.RBLPreserve.SelectedIndex == 0),
                OnlyFillInEmpty = this.CBFillInEmpty.Checked,
                PreserveAllowUsers = GetSPPrincipalsFromPeopleEditor(PreserveSpecifiedUsers),
                PreserveBlockUsers = GetSPPrincipalsFromPeopleEditor(PreserveBlockUsers),
                PreserveType = GetPreserveType(),
                SelectAllChecked = this.CBDefaultStatus.Checked,
                SpecifiedType = GetSpecifiedType()

            };

            return model;
        }

        /// <summary>
        /// Maps the hidden field's text to a type; for example "Block" gives BlockSpecifiedUsers.
        /// An empty or unknown value keeps the AllowEveryOne default.
        /// </summary>
        SpecifiedUsersType GetSpecifiedType()
        {
            var type = SpecifiedUsersType.AllowEveryOne;

            switch (this.HiddenPeopleChecked.Value)
            {
                case "Everyone":
                    type = SpecifiedUsersType.AllowEveryOne;
                    break;
                case "Specified":
                    type = SpecifiedUsersType.AllowSpecifiedUsers;
                    break;
                case "Block":
                    type = SpecifiedUsersType.BlockSpecifiedUsers;
                    break;
                default:
                    break;
            }
            return type;
        }

        /// <summary>
        /// The same mapping as GetSpecifiedType, read from the preserve hidden field. Anything not
        /// listed gives AllowEveryOne.
        /// </summary>
        SpecifiedUsersType GetPreserveType()
        {
            var type = SpecifiedUsersType.AllowEveryOne;

            switch (this.HiddenPreserve.Value)
            {
                case "Everyone":
                    type = SpecifiedUsersType.AllowEveryOne;
                    break;
                case "Specified":
                    type = SpecifiedUsersType.AllowSpecifiedUsers;
                    break;
                case "Block":
                    type = SpecifiedUsersType.BlockSpecifiedUsers;
                    break;
                default:
                    break;
            }
            return type;
        }
    }
}
