/*
 * Edits one permission setting part: its name, the people it includes, an optional set of excluded
 * people, and its permission grant setting. The host calls InitializeControl first, which stores
 * the part type and passes the list, content type, part type and workflow association name to the
 * three child controls. SetData then fills the controls from a part, and CollectData writes them
 * back, returning false if any child control or the name check fails. At pre-render the stored
 * part type chooses the description text and whether the exclude-people panels are shown, and the
 * exclude checkbox is wired to a client function on click and once at page startup.
 */
namespace ElriFen.PermissionBoost
{
    #region Import

    using System;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using Microsoft.SharePoint;

    #endregion

    public class PermissionPartControl : UserControl
    {
        /// <summary>
        /// Script file name handed to ProjectGlobal.RegisterJavascriptFile in RegisterJavascript.
        /// </summary>
        public static readonly string PermissionPartControlJS = "PermissionPartControl.js";

        #region Fields

        protected Label PartNameTitleLabel;
        protected Label PartNameDescriptionLabel;
        protected Label PartNameTipLabel;
        protected TextBox PartNameTextBox;
        protected CustomValidator PartNameValidator;
        protected Label IncludePeopleTitleLabel;
        protected Label IncludePeopleDescriptionLabel;
        protected PeopleSelectionControl IncludePeopleSelectionControl;
        protected Panel ExcludePeopleTitlePanel;
        protected Panel ExcludePeoplePanel;
        protected Label ExcludePeopleTitleLabel;
        protected Label ExcludePeopleDescriptionLabel;
        protected CheckBox CheckExcludePeopleCheckBox;
        protected HtmlTable ExcludePeopleTable;
        protected Label SelectExcludePeopleLabel;
        protected PeopleSelectionControl ExcludePeopleSelectionControl;
        protected Label PermissionSettingTitleLabel;
        protected Label PermissionSettingDescriptionLabel;
        protected PermissionGrantControl PermissionGrantControl;

        /// <summary>
        /// Assigned only by InitializeControl and read at pre-render by SetUIText and
        /// FilterControls; if InitializeControl is never called it keeps the enum's default value.
        /// </summary>
        private PermissionSettingType permissionPartType;

        #endregion
      
        #region Event Handler

        /// <summary>
        /// Both exclude panels are made visible on every load, so FilterControls decides their
        /// visibility again at each pre-render.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.ExcludePeoplePanel.Visible = true;
            this.ExcludePeopleTitlePanel.Visible = true;
        }

        /// <summary>
        /// This runs after the postback event handlers, so validator results set by CollectData are
        /// already in place when the page renders.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.SetUIText();
            this.FilterControls();
            this.RegisterJavascriptEvents();
            this.RegisterJavascript();
        }

        #endregion

        /// <summary>
        /// The list must be non-null and have a ParentWeb, because the site is taken from it. The
        /// two people selectors get identical arguments except for PeopleSelectionType.
        /// </summary>
        public void InitializeControl(SPList list, SPContentType contentType, PermissionSettingType permissionPartType, string workflowAssociationName)
        {
            var site = list.ParentWeb.Site;

            this.permissionPartType = permissionPartType;

            this.IncludePeopleSelectionControl.InitializeControl(site, list, contentType, this.permissionPartType, PeopleSelectionType.IncludePeopleSetting, workflowAssociationName);
            this.ExcludePeopleSelectionControl.InitializeControl(site, list, contentType, this.permissionPartType, PeopleSelectionType.ExcludePeopleSetting, workflowAssociationName);

            this.PermissionGrantControl.InitializeControl(list, contentType, this.permissionPartType, workflowAssociationName);
        }

        /// <summary>
        /// Only copies values into the controls; nothing is validated here.
        /// </summary>
        public void SetData(SPList list, PermissionSettingPart part)
        {
            this.PartNameTextBox.Text = part.Name;

            this.IncludePeopleSelectionControl.SetData(list, part.IncludePeoples);

            this.CheckExcludePeopleCheckBox.Checked = part.EnableExcludePeople;
            this.ExcludePeopleSelectionControl.SetData(list, part.ExcludePeoples);
            
            this.PermissionGrantControl.SetData(list, part.PermissionGrantSetting);
        }

        /// <summary>
        /// Every check runs even after an earlier one fails, so the part receives all collected
        /// values and the name validator is set in the same pass. For example, an empty name with
        /// valid people and grants still returns false. The part is changed even when the result is
        /// false.
        /// </summary>
        public bool CollectData(PermissionSetting setting, PermissionSettingPart part)
        {
            var result = true;

            if (!this.IncludePeopleSelectionControl.CollectData(part.IncludePeoples))
            {
                result = false;
            }

            // The flag is stored whether or not collecting the excluded people succeeds.
            part.EnableExcludePeople = this.CheckExcludePeopleCheckBox.Checked;
            if (!this.ExcludePeopleSelectionControl.CollectData(part.ExcludePeoples))
            {
                result = false;
            }

            if (!this.PermissionGrantControl.CollectData(part.PermissionGrantSetting))
            {
                result = false;
            }

            if (!this.CollectPartName(setting, part))
            {
                result = false;
            }

            return result;
        }

        private void SetUIText()
        {
            this.PartNameTitleLabel.Text = PermissionPartControlRes.PartNameTitleLabel_Text;
            this.PartNameDescriptionLabel.Text = PermissionPartControlRes.PartNameDescriptionLabel_Text;
            this.PartNameTipLabel.Text = PermissionPartControlRes.PartNameTipLabel_Text;

            this.IncludePeopleTitleLabel.Text = PermissionPartControlRes.IncludePeopleTitleLabel_Text;
            this.IncludePeopleDescriptionLabel.Text = PermissionPartControlRes.IncludePeopleDescriptionLabel_Text;

            this.ExcludePeopleTitleLabel.Text = PermissionPartControlRes.ExcludePeopleTitleLabel_Text;
            this.ExcludePeopleDescriptionLabel.Text = PermissionPartControlRes.ExcludePeopleDescriptionLabel_Text;
            this.SelectExcludePeopleLabel.Text = PermissionPartControlRes.SelectExcludePeopleLabel_Text;

            this.PermissionSettingTitleLabel.Text = PermissionPartControlRes.PermissionSettingTitleLabel_Text;
            // FormPermission uses Text1 and ViewPermission uses Text2; any other type, including
            // ItemPermission, falls back to the base text.
            if (this.permissionPartType == PermissionSettingType.FormPermission)
            {
                this.PermissionSettingDescriptionLabel.Text = PermissionPartControlRes.PermissionSettingDescriptionLabel_Text1;
            }
            else if (this.permissionPartType == PermissionSettingType.ViewPermission)
            {
                this.PermissionSettingDescriptionLabel.Text = PermissionPartControlRes.PermissionSettingDescriptionLabel_Text2;
            }
            else
            {
                this.PermissionSettingDescriptionLabel.Text = PermissionPartControlRes.PermissionSettingDescriptionLabel_Text;
            }
        }

        /// <summary>
        /// Only ItemPermission hides the exclude panels; every other type leaves them visible as
        /// OnLoad set them.
        /// </summary>
        private void FilterControls()
        {
            switch (this.permissionPartType)
            {               
                case PermissionSettingType.None:
                    break;
                case PermissionSettingType.ItemPermission:
                    this.ExcludePeoplePanel.Visible = false;
                    this.ExcludePeopleTitlePanel.Visible = false;
                    break;
                case PermissionSettingType.FormPermission:
                case PermissionSettingType.ViewPermission:
                    break;            
                default:
                    break;
            }
        }

        /// <summary>
        /// The trimmed text is written to the part before it is checked. For example, "  Sales "
        /// becomes "Sales", and a name of only spaces becomes empty and gets the first error
        /// message. A non-empty name then goes to setting.HasSameNamePart for the second check.
        /// </summary>
        private bool CollectPartName(PermissionSetting setting, PermissionSettingPart permissionPart)
        {
            permissionPart.Name = this.PartNameTextBox.Text.Trim();

            if (string.IsNullOrEmpty(permissionPart.Name))
            {
                this.PartNameValidator.IsValid = false;
                this.PartNameValidator.ErrorMessage = PermissionPartControlRes.PartNameValidator_ErrorMessage;
            }
            else if (setting.HasSameNamePart(permissionPart))
            {
                this.PartNameValidator.IsValid = false;
                this.PartNameValidator.ErrorMessage = PermissionPartControlRes.PartNameValidator_ErrorMessage1;
            }
            else
            {
                this.PartNameValidator.IsValid = true;
            }

            return this.PartNameValidator.IsValid;
        }

        private void RegisterJavascript()
        {
            var type = this.GetType();

            ProjectGlobal.RegisterJavascriptFile(this.Page, type, PermissionPartControlJS);

            // The same call is used by the checkbox's onclick, so it also runs once when the page
            // starts, with the current client IDs.
            var javascriptCode = string.Format("ElriFen_PermissionBoost_CheckExcludePeopleCheckBoxChanged('{0}', '{1}');",
                                               this.CheckExcludePeopleCheckBox.ClientID, this.ExcludePeopleTable.ClientID);
            // The script text is also its key, so each distinct pair of client IDs is registered
            // once and other control instances get their own call.
            if (this.Page.ClientScript.IsStartupScriptRegistered(type, javascriptCode) == false)
            {
                this.Page.ClientScript.RegisterStartupScript(type, javascriptCode, javascriptCode, true);
            }
        }

        private void RegisterJavascriptEvents()
        {
            // Adds an onclick attribute that passes the checkbox and exclude table client IDs to
            // the client function.
            if (this.ExcludePeoplePanel != null && this.ExcludePeopleTitlePanel != null)
            {
                this.CheckExcludePeopleCheckBox.Attributes["onclick"] = string.Format(
                    "ElriFen_PermissionBoost_CheckExcludePeopleCheckBoxChanged('{0}', '{1}');",
                    this.CheckExcludePeopleCheckBox.ClientID, this.ExcludePeopleTable.ClientID);
            }
        }
    }
}
