/*
 * Builds the recipient part of a permission setting from child controls: an all-or-following radio
 * pair, a people picker, a user field picker, the list field repeater and an anonymous checkbox.
 * InitializeControl must run first, since it passes context to the children and fixes the
 * permission part and selection type that SetData, CollectData and panel filtering read. Each load
 * shows the filterable panels again and then hides those that do not apply. Pre-render registers
 * the client script and a startup call matching the checked radio.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint;

namespace ElriFen.PermissionBoost
{
    public partial class PeopleSelectionControl : UserControl
    {
        /// <summary>
        /// Defaults used when InitializeControl is not called.
        /// </summary>
        private PermissionSettingType permissionPartType = PermissionSettingType.ItemPermission;

        private PeopleSelectionType peopleSelectionType = PeopleSelectionType.IncludePeopleSetting;

        private static readonly string PeopleSelectionControlJS = "PeopleSelectionControl.js";

        /// <summary>
        /// Also sets the radio values and the default choice, which SetData can change later.
        /// </summary>
        public void InitializeControl(SPSite site, SPList list, SPContentType contentType, PermissionSettingType permissionPartType, PeopleSelectionType peopleSelectionType, string workflowAssociationName)
        {
            this.peopleSelectionType = peopleSelectionType;

            this.permissionPartType = permissionPartType;
            this.UserFieldRecipientControl.InitControl(true);
            //Set Permission part values
            this.ListFieldRecipientRepeaterControl.InitializeControl(site, list, contentType, this.permissionPartType, workflowAssociationName);

            this.InitializeSelectPeopleTypeRadioButtons();
        }

        /// <summary>
        /// For ItemPermission the following-people radio is checked and the stored SelectAllPeople
        /// is ignored; for other parts the radios mirror it. The anonymous flag and all three
        /// recipient controls are loaded in every case.
        /// </summary>
        public void SetData(SPList list, PeopleSelectionSetting peopleSelection)
        {
            if (this.permissionPartType == PermissionSettingType.ItemPermission)
            {
                this.SelectFollowingRadio.Checked = true;
            }
            else
            {
                if (peopleSelection.SelectAllPeople)
                {
                    this.SelectAllRadio.Checked = true;
                    this.SelectFollowingRadio.Checked = false;
                }
                else
                {
                    this.SelectAllRadio.Checked = false;
                    this.SelectFollowingRadio.Checked = true;
                }
            }
            AllowAnonymousCheckBox.Checked = peopleSelection.AllowAnonymous;
            //Set people recipients
            this.PeopleRecipientControl.SetData(peopleSelection.Peoples);
            this.UserFieldRecipientControl.SetData(list, peopleSelection.UserFieldRecipientSetting);
            this.ListFieldRecipientRepeaterControl.SetData(peopleSelection.ExternalListUserFields);
        }

        /// <summary>
        /// SelectAllPeople always comes from the radio. The recipient controls and the anonymous
        /// flag are read only when the selection is not IncludePeopleSetting or select-all is off;
        /// otherwise the setting keeps its previous recipients and anonymous flag. Every child is
        /// collected even after one fails, so each can run its own validation, and the result is
        /// false if any child failed.
        /// </summary>
        public bool CollectData(PeopleSelectionSetting peopleSelection)
        {
            bool result = true;
            bool controlResult = true;

            peopleSelection.SelectAllPeople = SelectAllRadio.Checked;

            if (peopleSelectionType != PeopleSelectionType.IncludePeopleSetting || !peopleSelection.SelectAllPeople)
            {
                controlResult = this.PeopleRecipientControl.CollectData(peopleSelection.Peoples);
                if (!controlResult)
                    result = controlResult;

                controlResult = this.UserFieldRecipientControl.CollectData(peopleSelection.UserFieldRecipientSetting);
                if (!controlResult)
                    result = controlResult;

                controlResult = this.ListFieldRecipientRepeaterControl.CollectData(peopleSelection.ExternalListUserFields);
                if (!controlResult)
                    result = controlResult;

                peopleSelection.AllowAnonymous = AllowAnonymousCheckBox.Checked;
            }


            return result;
        }

        #region overrides

        /// <summary>
        /// The four panels that filtering may hide are reset to visible first, so what is hidden
        /// depends only on the current part and selection type. AddJavascriptEvent comes after
        /// because it reads the filtered visibility.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.AnonymousRecipientPanel.Visible = true;
            this.ListFieldRecipientPanel.Visible = true;
            this.UserFieldRecipientPanel.Visible = true;
            this.SelectPeopleTypePanel.Visible = true;

            this.FilterContorls();
            this.AddJavascriptEvent();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            RegisterJavascript();
            SetUIText();
        }

        /// <summary>
        /// The startup script uses its own text as its key, so the show call and the hide call are
        /// separate registrations. With SelectAllRadio checked, the hide call for the four panels
        /// runs at startup. When the radio panel is hidden, no startup call is registered.
        /// </summary>
        private void RegisterJavascript()
        {
            Type tempType = this.GetType();
            ProjectGlobal.RegisterJavascriptFile(this.Page, tempType, PeopleSelectionControlJS);
            if (this.SelectPeopleTypePanel.Visible)
            {
                String tempKey = GetShowORHidePeopleSelectionSection(this.SelectAllRadio.Checked);
                if (!this.Page.ClientScript.IsStartupScriptRegistered(tempType, tempKey))
                {
                    this.Page.ClientScript.RegisterStartupScript(tempType, tempKey, tempKey, true);
                }
            }
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Select-all gets the hide call and select-following gets the show call, built for the
        /// same panels.
        /// </summary>
        private void AddJavascriptEvent()
        {
            if (this.SelectPeopleTypePanel.Visible)
            {
                string hideSectionScript = GetShowORHidePeopleSelectionSection(true);
                this.SelectAllRadio.Attributes["onclick"] = hideSectionScript;
                string showSectionScript = GetShowORHidePeopleSelectionSection(false);
                this.SelectFollowingRadio.Attributes["onclick"] = showSectionScript;
            }
        }

        /// <summary>
        /// Both calls pass the same four panel ClientIDs in the same order: people, user field,
        /// list field, anonymous.
        /// </summary>
        private string GetShowORHidePeopleSelectionSection(bool isHidden)
        {
            string script = string.Empty;
            if (isHidden)
                script = string.Format("ElriFen_PG_HidePeopleSelectionSection('{0}', '{1}', '{2}', '{3}');",
                                                        this.PeopleRecipientPanel.ClientID, this.UserFieldRecipientPanel.ClientID, this.ListFieldRecipientPanel.ClientID, this.AnonymousRecipientPanel.ClientID);
            else
                script = string.Format("ElriFen_PG_ShowPeopleSelectionSection('{0}', '{1}', '{2}', '{3}');",
                                                        this.PeopleRecipientPanel.ClientID, this.UserFieldRecipientPanel.ClientID, this.ListFieldRecipientPanel.ClientID, this.AnonymousRecipientPanel.ClientID);
            return script;
        }

        /// <summary>
        /// The radio values are Boolean.TrueString and Boolean.FalseString. If neither radio is
        /// checked, select-following becomes the default.
        /// </summary>
        private void InitializeSelectPeopleTypeRadioButtons()
        {
            this.SelectAllRadio.Value = Boolean.TrueString;
            this.SelectFollowingRadio.Value = Boolean.FalseString;
            this.SelectFollowingLabel.Text = PeopleSelectionControlRes.SelectFollowingLabel_Text;
            this.SelectAllLabel.Text = PeopleSelectionControlRes.SelectAllLabel_Text;

            if (!SelectFollowingRadio.Checked && !SelectAllRadio.Checked)
            {
                this.SelectFollowingRadio.Checked = true;
            }
        }

        private void SetUIText()
        {
            this.SelectPeopleTypeLabel.Text = PeopleSelectionControlRes.SelectPeopleTypeLabel_Text;
            this.PeopleRecipientLabel.Text = PeopleSelectionControlRes.PeopleRecipientLabel_Text;
            this.UserFieldRecipientLabel.Text = PeopleSelectionControlRes.UserFieldRecipientLabel_Text;

            // The anonymous checkbox wording differs between include and exclude settings.
            if (this.peopleSelectionType == PeopleSelectionType.IncludePeopleSetting)
            {
                this.AllowAnonymousCheckBox.Text = PeopleSelectionControlRes.AllowAnonymousCheckBox_Include_Text;
            }
            else
            {
                this.AllowAnonymousCheckBox.Text = PeopleSelectionControlRes.AllowAnonymousCheckBox_Exclude_Text;
            }

            this.AnonymousRecipientLabel.Text = PeopleSelectionControlRes.AnonymousRecipientLabel_Text;
            this.ListFieldRecipientRepeaterLabel.Text = PeopleSelectionControlRes.ListFieldRecipientRepeaterLabel_Text;
        }

        /// <summary>
        /// ItemPermission hides the anonymous and radio panels, ViewPermission hides the user field
        /// panel, and any other part hides neither. An exclude setting also hides the radio panel,
        /// so the select-all choice appears only for include settings outside ItemPermission.
        /// </summary>
        private void FilterContorls()
        {

            switch (this.permissionPartType)
            {
                case PermissionSettingType.ItemPermission:
                    this.AnonymousRecipientPanel.Visible = false;
                    this.SelectPeopleTypePanel.Visible = false;
                    break;
                case PermissionSettingType.ViewPermission:
                    this.UserFieldRecipientPanel.Visible = false;
                    break;
            }

            if (this.peopleSelectionType == PeopleSelectionType.ExcludePeopleSetting)
            {
                this.SelectPeopleTypePanel.Visible = false;
            }
        }

        #endregion

    }//end class
}//end name space
