using System;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.Calendar.Model;
using ElriFen.SharePoint.WebControls;

using PeopleEditor = Microsoft.SharePoint.WebControls.PeopleEditor;
namespace ElriFen.Calendar
{
    /// <summary>
    /// PermissionSettingPage
    /// </summary>
    public class PermissionSettingPage : SettingPageBase
    {
        #region Definition

        /// <summary>
        /// Page Name
        /// </summary>
        public static readonly string PageName = "PermissionSettingPage.aspx";

        #endregion

        #region Member Variables

        /// <summary>
        /// SiteNavigatorControl object
        /// </summary>
        protected SiteNavigatorControl NavigatorControl;

        /// <summary>
        /// Section object
        /// </summary>
        protected InputFormSection PermissionSection;

        /// <summary>
        /// InputFormControl object
        /// </summary>
        protected InputFormControl PermissionInputFormControl;

        /// <summary>
        /// PermissionTypeRadioButtonList object
        /// </summary>
        protected System.Web.UI.WebControls.RadioButtonList PermissionTypeRadioButtonList;

        /// <summary>
        /// PeopleEditor object
        /// </summary>
        protected PeopleEditor PermissionPeopleEditor;

        #endregion

        #region Event Handling

        /// <summary>
        /// On PreRender
        /// </summary>
        /// <param name="e">EventArgs instance</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            InternalOnPreRender(e);
        }

        /// <summary>
        /// The OK button click handling
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">EventArgs instance</param>
        protected void OKButton_Click(object sender, EventArgs e)
        {
            // The list is cleared once the mode is settled, so choosing the default mode discards any chosen
            // people and the custom mode stores only what a valid editor holds now.
            // "0" is the default permission item and "1" the custom one, as built in
            // BuildPermissionTypeRadioButtonList.
            if (this.PermissionTypeRadioButtonList.SelectedValue == "0")
            {
                this.CalendarProfile.Permission.People.Clear();
                this.CalendarProfile.Permission.ByDefault = true;
            }
            else
            {
                this.CalendarProfile.Permission.ByDefault = false;
                PermissionPeopleEditor.Validate();
                // If the people editor is invalid the handler returns before saving, so the page
                // stays open with the stored profile untouched; an empty but valid editor saves
                // custom mode with no people.
                if (PermissionPeopleEditor.IsValid)
                {
                    this.CalendarProfile.Permission.People.Clear();
                    int peopleCount = this.PermissionPeopleEditor.Accounts.Count;
                    if (peopleCount > 0)
                    {
                        for (int i = 0; i < peopleCount; i++)
                        {
                            string people = this.PermissionPeopleEditor.Accounts[i].ToString();
                            this.CalendarProfile.Permission.People.Add(people);
                        }
                    }
                }
                else
                {
                    return;
                }
            }

            this.SaveProfile(this.CalendarProfile);
            // Redirect only after the save so the main page reads the updated profile.
            this.Redirect(MainSettingPage.PageName);
        }

        /// <summary>
        /// The Cancel button click handling
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">EventArgs instance</param>
        protected void CancelButton_Click(object sender, EventArgs e)
        {
            this.Redirect(MainSettingPage.PageName);
        }

        #endregion

        #region LifeCycle

        /// <summary>
        /// On Initialize
        /// </summary>
        /// <param name="e">EventArgs instance</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.InternalOnInit(e);
        }

        /// <summary>
        /// On Load
        /// </summary>
        /// <param name="e">EventArgs instance</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.InternalOnLoad(e);
        }

        #endregion

        #region Internal Functions

        #region LifeCycle

        /// <summary>
        /// Performs the system initialization.
        /// </summary>
        /// <param name="e">Event argument</param>
        private void InternalOnInit(EventArgs e)
        {
            // Lets users, distribution lists, security groups and SharePoint groups all be chosen.
            this.PermissionPeopleEditor.SelectionSet = "User,DL,SecGroup,SPGroup";
            // The items are built in OnInit on every request so the posted selection can be
            // matched before the click handler reads SelectedValue.
            this.BuildPermissionTypeRadioButtonList();
        }

        /// <summary>
        /// Performs the system initialization.
        /// </summary>
        /// <param name="e">Event argument</param>
        private void InternalOnLoad(EventArgs e)
        {
            if (this.IsPostBack)
            {
                // Restores the profile from view state so OKButton_Click edits the same copy that
                // was shown.
                this.LoadProfileState();
            }
        }

        /// <summary>
        /// Performs the system initialization.
        /// </summary>
        /// <param name="e">Event argument</param>
        private void InternalOnPreRender(EventArgs e)
        {
            this.RegisterCss();
            this.RegisterJavaScript();
            this.BuildPageNavigator();
            this.SetCommonProperties();      
            // Saved last in PreRender so view state holds the profile as it stands after this
            // request.
            this.SaveProfileState();        
        }

        #endregion


        /// <summary>
        /// Builds the permission type radio button.
        /// </summary>
        private void BuildPermissionTypeRadioButtonList()
        {
            this.PermissionTypeRadioButtonList.Items.Clear();
            System.Web.UI.WebControls.ListItem defaultPermissionMode = new System.Web.UI.WebControls.ListItem();
            defaultPermissionMode.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.PermissionSettingPageDefaultPermission);
            defaultPermissionMode.Value = "0";
            this.PermissionTypeRadioButtonList.Items.Add(defaultPermissionMode);
            System.Web.UI.WebControls.ListItem customPermissionMode = new System.Web.UI.WebControls.ListItem();
            customPermissionMode.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.PermissionSettingPageCustomPermission);
            customPermissionMode.Value = "1";
            this.PermissionTypeRadioButtonList.Items.Add(customPermissionMode);
        }

        #region Register
        /// <summary>
        /// Add the style defined in the dynamic prefix.
        /// </summary>
        private void RegisterCss()
        {
        }

        /// <summary>
        /// Register java scripts.
        /// </summary>
        private void RegisterJavaScript()
        {
            this.Page.ClientScript.RegisterClientScriptInclude("jqueryscript", "/_layouts/15/elrifen.calendar/jquery-1.9.1.min.js");
        }
        #endregion


        /// <summary>
        /// Sets the common properties.
        /// </summary>
        private void SetCommonProperties()
        {
            // The radio list and people editor are reset from the profile on every render, which
            // overrides the posted values when the handler returned early on invalid input.
            if (this.CalendarProfile.Permission.ByDefault)
            {
                this.PermissionTypeRadioButtonList.SelectedIndex = 0;
            }
            else
            {
                this.PermissionTypeRadioButtonList.SelectedIndex = 1;
                this.SetPeopleData(CalendarProfile.Permission.People);
            }
        }

        /// <summary>
        /// Sets the people data.
        /// </summary>
        /// <param name="people">The people.</param>
        private void SetPeopleData(System.Collections.Generic.List<string> people)
        {
            // Joins accounts with commas, e.g. three accounts give "a,b,c", the form
            // CommaSeparatedAccounts takes.
            StringBuilder sb = new StringBuilder();

            int value = people.Count;
            for (int i = 0; i < value; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                sb.Append(people[i]);
            }
            this.PermissionPeopleEditor.CommaSeparatedAccounts = sb.ToString();

        }

        /// <summary>
        /// Builds the page navigator.
        /// </summary>
        private void BuildPageNavigator()
        {
            this.NavigatorControl.AppendNavigatorItem(
                ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageTitle),
                SPHttpUtility.UrlPathEncode(
                    string.Format(SettingPageBase.PageUrlFormat,
                        this.Web.Url,
                        ProjectGlobal.ProjectName,
                        MainSettingPage.PageName,
                        ProjectGlobal.WebPartIdKey,
                        this.WebPartId,
                        ProjectGlobal.WebPartUrlKey,
                        SPHttpUtility.UrlKeyValueEncode(this.WebPartUrl)), true));

            this.NavigatorControl.AppendNavigatorItem(
                ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.PermissionSettingPageTitle),
                string.Empty);
        }

        #region Profile State

        /// <summary>
        /// Loads the profile state.
        /// </summary>
        private void LoadProfileState()
        {
            if (null != this.ViewState[SettingPageBase.CalendarProfileViewStateKey])
            {
                this.CalendarProfile = this.ViewState[SettingPageBase.CalendarProfileViewStateKey] as CalendarProfile;
            }
        }

        /// <summary>
        /// Saves the profile state.
        /// </summary>
        private void SaveProfileState()
        {
            this.ViewState[SettingPageBase.CalendarProfileViewStateKey] = this.CalendarProfile;
        }

        #endregion

        #endregion
    }
}
