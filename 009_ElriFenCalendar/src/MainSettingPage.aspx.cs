/*
 * Shows the accessor profiles of the current calendar profile in a grid. Each row has a menu whose
 * Edit, Delete, Activate and Deactivate items post back an action number and the row's ID. The
 * page also links to the basic, permission and data source pages. On every request, Init adds the
 * grid columns and Load binds the grid, first restoring the profile from view state on a postback.
 * RaisePostBackEvent then runs the chosen action, which saves the profile and rebinds the grid.
 * PreRender writes the profile back to view state and wires the links and menu items for the next
 * round trip.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.Calendar.Model;
using ElriFen.SharePoint.WebControls;
using System.Runtime.Remoting.Contexts;

namespace ElriFen.Calendar
{
    /// <summary>
    /// Main Setting Page
    /// </summary>
    public class MainSettingPage : SettingPageBase
    {
        #region Definition

        /// <summary>
        /// Page Name
        /// </summary>
        public static readonly string PageName = "MainSettingPage.aspx";

        /// <summary>
        /// ID Data Field
        /// </summary>
        private static readonly string IDDataField = "ID";

        /// <summary>
        /// Title Data Field
        /// </summary>
        private static readonly string TitleDataField = "Title";

        /// <summary>
        /// Type Data Field
        /// </summary>
        private static readonly string TypeDataField = "Type";

        /// <summary>
        /// Modified Data Field
        /// </summary>
        private static readonly string ModifiedDataField = "Modified";

        /// <summary>
        /// Modified By Data Field
        /// </summary>
        private static readonly string ModifiedByDataField = "ModifiedBy";

        /// <summary>
        /// Accessort Url Data Field
        /// </summary>
        private static readonly string AccessorUrlDataField = "AccessorUrl";

        /// <summary>
        /// Status Data Field
        /// </summary>
        private static readonly string StatusDataField = "Status";

        /// <summary>
        /// Calendar Accessor SP GridView Header Height
        /// </summary>
        private static readonly int CalendarAccessorSPGridViewHeaderHeight = 20;

        #endregion

        #region Member Variables

        /// <summary>
        /// SiteNavigatorControl object
        /// </summary>
        protected SiteNavigatorControl NavigatorControl;

        /// <summary>
        /// Web Part name
        /// </summary>
        protected Label WebPartNameLabel;

        /// <summary>
        /// Web Part url
        /// </summary>
        protected HyperLink WebPartAddressHyperLink;

        /// <summary>
        /// Web Part description
        /// </summary>
        protected Label WebPartDescriptionLabel;

        /// <summary>
        /// Basic setting hyperLink
        /// </summary>
        protected HyperLink BasicSettingHyperLink;

        /// <summary>
        /// Permission setting hyperLink
        /// </summary>
        protected HyperLink PermissionSettingHyperLink;

        /// <summary>
        /// Menu
        /// </summary>
        protected MenuTemplate ManageCalendarMenuTemplate;

        /// <summary>
        /// Edit MenuItem
        /// </summary>
        protected MenuItemTemplate EditMenuItem;

        /// <summary>
        /// Delete MenuItem
        /// </summary>
        protected MenuItemTemplate DeleteMenuItem;

        /// <summary>
        /// Activate MenuItem
        /// </summary>
        protected MenuItemTemplate ActivateMenuItem;

        /// <summary>
        /// Deactivate MenuItem
        /// </summary>
        protected MenuItemTemplate DeactivateMenuItem;

        /// <summary>
        /// CalendarAccessorSPGridView
        /// </summary>
        protected SPGridView CalendarAccessorSPGridView;

        /// <summary>
        /// No accessor description Label
        /// </summary>
        protected Label NoAccessorDescLabel;

        /// <summary>
        /// Add Data Source HyperLink
        /// </summary>
        protected HyperLink AddDataSourceHyperLink;

        #endregion

        #region Event Handling

        /// <summary>
        /// On PreRender
        /// </summary>
        /// <param name="e">EventArgs instance</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Runs after the base PreRender, and postback actions have already run by then, so any
            // change they made to CalendarProfile is what gets stored in view state.
            InternalOnPreRender(e);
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
            // The grid columns are added in Init on every request, so they already exist when Load
            // binds the grid.
            InternalOnInit(e);
        }

        /// <summary>
        /// On Load
        /// </summary>
        /// <param name="e">EventArgs instance</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // On a postback this restores the profile before binding, so the grid shows the state
            // from before any menu action in this request.
            InternalOnload(e);
        }

        /// <summary>
        /// The server control's event handler method that the runtime calls.
        /// </summary>
        /// <param name="sourceControl">Source control</param>
        /// <param name="eventArgument">Event argument</param>
        protected override void RaisePostBackEvent(System.Web.UI.IPostBackEventHandler sourceControl, string eventArgument)
        {
            // The argument comes from the menu items set up in SetCommonProperties as "N,%ID%".
            // SPMenuField replaces %ID% with the row's ID, so the argument arrives as, say,
            // "2,<row id>".
            base.RaisePostBackEvent(sourceControl, eventArgument);
            if (!string.IsNullOrEmpty(eventArgument))
            {
                string[] sourceInfo = eventArgument.Split(new char[] { ',' });
                // The action arrives as its numeric value, which Enum.Parse accepts. A number with
                // no matching case falls through to default and does nothing.
                Action action = (Action)Enum.Parse(typeof(Action), sourceInfo[0]);
                string calendarId = sourceInfo[1];
                switch (action)
                {
                    case Action.Edit:
                        this.EditCalendar(calendarId);
                        break;
                    case Action.Delete:
                        this.DeleteCalendar(calendarId);
                        break;
                    // Activate and Deactivate both flip the Enabled flag. The row menu shows only
                    // the item that fits the current status, so either one gives the opposite
                    // state.
                    case Action.Activate:
                        this.ActivateOrDeactivateCalendar(calendarId);
                        break;
                    case Action.Deactivate:
                        this.ActivateOrDeactivateCalendar(calendarId);
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion

        #region Internal Functions

        #region Event Handling

        /// <summary>
        /// On Row DataBound handling
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">GridViewRowEventArgs instance</param>
        protected void CalendarAccessorSPGridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and pager rows have no DataItem and no menu, so only data rows are
            // handled.
            if ((e.Row.RowType == DataControlRowType.DataRow))
            {
                // The first column is the SPMenuField built in BuildCalendarAccessorSPGridView, so
                // the first control of cell 0 is the row's menu.
                Microsoft.SharePoint.WebControls.Menu calendarMenu = e.Row.Cells[0].Controls[0] as Microsoft.SharePoint.WebControls.Menu;
                if (null != calendarMenu)
                {
                    // Status holds localized text, so the test compares it with the same resource
                    // string that BindCalendarAccessorSPGridView writes for enabled profiles. An
                    // active row hides Activate; any other row hides Deactivate.
                    if (System.Web.UI.DataBinder.Eval(e.Row.DataItem, MainSettingPage.StatusDataField).ToString() == ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageCalendarListCalendarStatusActive))
                    {
                        calendarMenu.HiddenMenuItems.Add(this.ActivateMenuItem);
                    }
                    else
                    {
                        calendarMenu.HiddenMenuItems.Add(this.DeactivateMenuItem);
                    }
                }

                // Cell 1 is the Type column. It is empty for the placeholder row added when there
                // are no profiles, and also for an accessor type that GetCalendarTypeDesc does not
                // describe. Either way the menu is hidden and the no-calendar message is shown in
                // its place.
                if (string.IsNullOrEmpty((e.Row.Cells[1].Controls[0] as Label).Text))
                {
                    TableCell calendarList = e.Row.Cells[0];
                    calendarList.Controls[0].Visible = false;
                    Label errormessage = new Label();
                    errormessage.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageCalendarListErrorMessageNoneCalendar);
                    calendarList.Controls.Add(errormessage);
                }
            }
        }

        #endregion

        #region LifeCycle

        /// <summary>
        /// Performs the system initialization.
        /// </summary>
        /// <param name="e">Event argument</param>
        private void InternalOnInit(EventArgs e)
        {
            // Runs once per request in Init; the columns are not rebuilt later in the cycle.
            this.BuildCalendarAccessorSPGridView();
        }

        /// <summary>
        /// Performs the system initialization.
        /// </summary>
        /// <param name="e">Event argument</param>
        private void InternalOnload(EventArgs e)
        {
            if (this.IsPostBack)
            {
                // On the first request CalendarProfile is left as the base page supplies it. On a
                // postback the copy saved at the previous PreRender replaces it, if one is
                // present.
                this.LoadProfileState();
            }

            // Binds on every request, including postbacks. An action that changes the profile
            // binds again afterwards.
            this.BindCalendarAccessorSPGridView();
        }

        /// <summary>
        /// Performs the system initialization.
        /// </summary>
        /// <param name="e">Event argument</param>
        private void InternalOnPreRender(EventArgs e)
        {

            // Runs after any postback action, so the stored profile includes the delete or toggle
            // just done.
            this.SaveProfileState();

            // build indicator part
            this.BuildPageNavigator();


            // set the common information
            this.SetCommonProperties();

            // Sends the user to the data source selection page to add a new accessor.
            AddDataSourceHyperLink.NavigateUrl = BuildRedirectPageUrl(DataSourceSelectionPage.PageName);
        }

        #endregion

        #region CalendarAccessorSPGridView

        /// <summary>
        /// Builds the CalendarAccessorSPGridView
        /// </summary>
        private void BuildCalendarAccessorSPGridView()
        {
            // Builds five columns, each 20% wide with a 20-pixel header. Their order matters:
            // RowDataBound looks for the menu in cell 0 and the Type label in cell 1.
            SPMenuField calendarListMenuField = new SPMenuField();
            calendarListMenuField.HeaderText = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageCalendarListColumnHeaderTitle);
            Unit calendarHeaderHeight = new Unit(CalendarAccessorSPGridViewHeaderHeight, UnitType.Pixel);
            calendarListMenuField.HeaderStyle.Height = calendarHeaderHeight;
            calendarListMenuField.HeaderStyle.Width = new Unit(20, UnitType.Percentage);
            calendarListMenuField.TextFields = MainSettingPage.TitleDataField;
            calendarListMenuField.ToolTipFields = MainSettingPage.TitleDataField;
            // Names the MenuTemplate control by its ID string, so it must match the
            // ManageCalendarMenuTemplate control's ID on the page.
            calendarListMenuField.MenuTemplateId = "ManageCalendarMenuTemplate";
            // Gives "ID=ID": a token named ID takes its value from each row's ID field. The menu
            // post-back arguments use it as %ID%.
            calendarListMenuField.TokenNameAndValueFields = string.Format("{0}={0}", MainSettingPage.IDDataField);
            this.CalendarAccessorSPGridView.Columns.Add(calendarListMenuField);
            SPBoundField calendarListTypeField = new SPBoundField();
            calendarListTypeField.HeaderText = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageCalendarListColumnHeaderType);
            calendarListTypeField.HeaderStyle.Height = calendarHeaderHeight;
            calendarListTypeField.HeaderStyle.Width = new Unit(20, UnitType.Percentage);
            calendarListTypeField.DataField = MainSettingPage.TypeDataField;
            this.CalendarAccessorSPGridView.Columns.Add(calendarListTypeField);
            SPBoundField calendarListModifiedField = new SPBoundField();
            calendarListModifiedField.HeaderText = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageCalendarListColumnHeaderModified);
            calendarListModifiedField.HeaderStyle.Height = calendarHeaderHeight;
            calendarListModifiedField.HeaderStyle.Width = new Unit(20, UnitType.Percentage);
            calendarListModifiedField.DataField = MainSettingPage.ModifiedDataField;
            this.CalendarAccessorSPGridView.Columns.Add(calendarListModifiedField);
            SPBoundField calendarListModifiedByField = new SPBoundField();
            calendarListModifiedByField.HeaderText = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageCalendarListColumnHeaderEditor);
            calendarListModifiedByField.HeaderStyle.Height = calendarHeaderHeight;
            calendarListModifiedByField.HeaderStyle.Width = new Unit(20, UnitType.Percentage);
            calendarListModifiedByField.DataField = MainSettingPage.ModifiedByDataField;
            this.CalendarAccessorSPGridView.Columns.Add(calendarListModifiedByField);
            SPBoundField calendarListStatusField = new SPBoundField();
            calendarListStatusField.HeaderText = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageCalendarListColumnHeaderStatus);
            calendarListStatusField.DataField = MainSettingPage.StatusDataField;
            calendarListStatusField.HeaderStyle.Height = calendarHeaderHeight;
            calendarListStatusField.HeaderStyle.Width = new Unit(20, UnitType.Percentage);
            this.CalendarAccessorSPGridView.Columns.Add(calendarListStatusField);
            // The handler is attached here rather than in markup, so it is in place before the
            // first DataBind in Load.
            this.CalendarAccessorSPGridView.RowDataBound += new GridViewRowEventHandler(CalendarAccessorSPGridView_RowDataBound);
        }

        /// <summary>
        /// Binds the CalendarAccessorSPGridView
        /// </summary>
        private void BindCalendarAccessorSPGridView()
        {
            // Every column is a string. Rows are rebuilt from CalendarProfile on each bind, so the
            // grid always reflects the profile in memory.
            DataTable calendarListDataTable = new DataTable();
            calendarListDataTable.Columns.Add(MainSettingPage.IDDataField, typeof(string));
            calendarListDataTable.Columns.Add(MainSettingPage.TitleDataField, typeof(string));
            calendarListDataTable.Columns.Add(MainSettingPage.TypeDataField, typeof(string));
            calendarListDataTable.Columns.Add(MainSettingPage.ModifiedDataField, typeof(string));
            calendarListDataTable.Columns.Add(MainSettingPage.ModifiedByDataField, typeof(string));
            calendarListDataTable.Columns.Add(MainSettingPage.AccessorUrlDataField, typeof(string));
            calendarListDataTable.Columns.Add(MainSettingPage.StatusDataField, typeof(string));
            DataRow calendarRow = null;

            // A null profile and a profile with no accessors are handled alike: one placeholder
            // row is added.
            if (this.CalendarProfile != null && this.CalendarProfile.AccessorProfiles.Count > 0)
            {
                foreach (CalendarAccessorProfileBase accessorProfile in this.CalendarProfile.AccessorProfiles)
                {
                    calendarRow = calendarListDataTable.NewRow();
                    calendarRow[MainSettingPage.IDDataField] = accessorProfile.ID.ToString();
                    calendarRow[MainSettingPage.TitleDataField] = accessorProfile.Title;
                    calendarRow[MainSettingPage.TypeDataField] = GetCalendarTypeDesc(accessorProfile.AccessorType);
                    // Modified is stored in UTC, as ActivateOrDeactivateCalendar shows, and is
                    // converted to the site's time zone for display. The string column holds the
                    // converted value's text.
                    calendarRow[MainSettingPage.ModifiedDataField] = this.RegionalSettings.TimeZone.UTCToLocalTime(accessorProfile.Modified);
                    calendarRow[MainSettingPage.ModifiedByDataField] = accessorProfile.ModifiedBy;
                    // The Active text written here is what RowDataBound compares against to decide
                    // which menu item to hide.
                    calendarRow[MainSettingPage.StatusDataField] = accessorProfile.Enabled ?
                        ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageCalendarListCalendarStatusActive)
                        : ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageCalendarListCalendarStatusDeactive);
                    calendarListDataTable.Rows.Add(calendarRow);
                }
            }
            else
            {
                calendarRow = calendarListDataTable.NewRow();
                // Only Title is set, with the no-calendar message. The empty Type cell makes
                // RowDataBound hide the menu and show that message.
                calendarRow[MainSettingPage.TitleDataField] = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageCalendarListErrorMessageNoneCalendar);
                calendarListDataTable.Rows.Add(calendarRow);
            }

            // The table's DefaultView is bound; it has no sort or filter applied.
            this.CalendarAccessorSPGridView.DataSource = calendarListDataTable.DefaultView;
            this.CalendarAccessorSPGridView.DataBind();
        }

        /// <summary>
        /// Maps an accessor type to its localized name. Any type not listed returns an empty
        /// string, which RowDataBound treats as the no-calendar case.
        /// </summary>
        private string GetCalendarTypeDesc(CalendarAccessorType calendarAccessorType)
        {
            string typeDesc = string.Empty;
            switch (calendarAccessorType)
            {
                case CalendarAccessorType.SPList:
                    typeDesc = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarTypeSPList);
                    break;
                case CalendarAccessorType.Exchange:
                    typeDesc = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarTypeExchange);
                    break;
                case CalendarAccessorType.Google:
                    typeDesc = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarTypeGoogle);
                    break;
                case CalendarAccessorType.ExternalContentType:
                    typeDesc = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarTypeExternalContentType);
                    break;
                default:
                    break;
            }

            return typeDesc;
        }

        #endregion

        /// <summary>
        /// Builds the page navigator.
        /// </summary>
        private void BuildPageNavigator()
        {
            // This is the top page of the settings, so its single navigator item has no link.
            this.NavigatorControl.AppendNavigatorItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageTitle), string.Empty);
        }

        /// <summary>
        /// Sets the common information.
        /// </summary>
        private void SetCommonProperties()
        {
            // set web part info
            if (!string.IsNullOrEmpty(this.WebPartName))
            {
                // Label text is written as markup, so the web part name is HTML-encoded first. The
                // description gets the same treatment.
                this.WebPartNameLabel.Text = SPEncode.HtmlEncode(this.WebPartName);
            }
            if (!string.IsNullOrEmpty(this.WebPartDescription))
            {
                this.WebPartDescriptionLabel.Text = SPEncode.HtmlEncode(this.WebPartDescription);
            }
            // The web part URL is used unchanged as both the link target and the visible text.
            this.WebPartAddressHyperLink.NavigateUrl = WebPartUrl;
            this.WebPartAddressHyperLink.Text = WebPartUrl;

            string url = this.Web.Url;
            // The web part URL sits inside a query string, so it is key-value encoded first. The
            // whole URL is then path-encoded. WebPartId and WebPartUrl are passed on so the target
            // page can find the same web part.
            this.BasicSettingHyperLink.NavigateUrl = SPHttpUtility.UrlPathEncode(
                string.Format(SettingPageBase.PageUrlFormat,
                    url,
                    ProjectGlobal.ProjectName,
                    BasicSettingPage.PageName,
                    ProjectGlobal.WebPartIdKey,
                    this.WebPartId,
                    ProjectGlobal.WebPartUrlKey,
                    SPHttpUtility.UrlKeyValueEncode(this.WebPartUrl)), true);

            // Built the same way as the basic setting link; only the page name differs.
            this.PermissionSettingHyperLink.NavigateUrl = SPHttpUtility.UrlPathEncode(
                string.Format(SettingPageBase.PageUrlFormat,
                    url,
                    ProjectGlobal.ProjectName,
                    PermissionSettingPage.PageName,
                    ProjectGlobal.WebPartIdKey,
                    this.WebPartId,
                    ProjectGlobal.WebPartUrlKey,
                    SPHttpUtility.UrlKeyValueEncode(this.WebPartUrl)), true);

            // Each item posts back through the grid control with "action number,%ID%". This is set
            // on every request, because the menu items get their client script from these calls.
            this.EditMenuItem.ClientOnClickUsingPostBackEventFromControl(this.CalendarAccessorSPGridView, string.Format("{0},%{1}%", (int)Action.Edit, MainSettingPage.IDDataField));
            // Delete asks for confirmation on the client before it posts back.
            this.DeleteMenuItem.ClientOnClickPostBackConfirmation = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageConfirmDeleteCalendar);
            this.DeleteMenuItem.ClientOnClickUsingPostBackEventFromControl(this.CalendarAccessorSPGridView, string.Format("{0},%{1}%", (int)Action.Delete, MainSettingPage.IDDataField));
            this.ActivateMenuItem.ClientOnClickUsingPostBackEventFromControl(this.CalendarAccessorSPGridView, string.Format("{0},%{1}%", (int)Action.Activate, MainSettingPage.IDDataField));
            this.DeactivateMenuItem.ClientOnClickUsingPostBackEventFromControl(this.CalendarAccessorSPGridView, string.Format("{0},%{1}%", (int)Action.Deactivate, MainSettingPage.IDDataField));
        }

        #region Profile State

        /// <summary>
        /// Loads the profile state.
        /// </summary>
        private void LoadProfileState()
        {
            // If view state has no entry, the current profile is kept. The as cast gives null if
            // the stored object is not a CalendarProfile.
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
            // The whole profile object goes into view state, so CalendarProfile and its accessor
            // profiles must be serializable.
            this.ViewState[SettingPageBase.CalendarProfileViewStateKey] = this.CalendarProfile;
        }

        #endregion

        #region Action

        /// <summary>
        /// Finds the accessor by comparing string IDs and redirects to the settings page for its
        /// type, passing the web part ID, web part URL and accessor ID. If no ID matches, nothing
        /// happens and the page renders again.
        /// </summary>
        private void EditCalendar(string calendarId)
        {
            if (this.CalendarProfile != null)
            {
                foreach (CalendarAccessorProfileBase accessorProfile in this.CalendarProfile.AccessorProfiles)
                {
                    if (accessorProfile.ID.ToString() == calendarId)
                    {
                        string url = SPHttpUtility.UrlPathEncode(
                            string.Format("{0}/_layouts/{1}/{2}?{3}={4}&{5}={6}&{7}={8}",
                            this.Web.Url,
                            ProjectGlobal.ProjectName,
                            GetCalendarSettingPageName(accessorProfile.AccessorType),
                            ProjectGlobal.WebPartIdKey,
                            this.WebPartId,
                            ProjectGlobal.WebPartUrlKey,
                            SPHttpUtility.UrlKeyValueEncode(this.WebPartUrl),
                            ProjectGlobal.CalendarAccessorIdKey,
                            accessorProfile.ID.ToString()), true);
                        // Response.Redirect with one argument ends the response, so the break is
                        // not reached after a successful redirect.
                        Page.Response.Redirect(url);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the accessor whose ID matches, saves, and rebinds because the grid was already
        /// bound in Load. The profile is saved even when no ID matches.
        /// </summary>
        private void DeleteCalendar(string calendarId)
        {
            if (this.CalendarProfile != null)
            {
                foreach (CalendarAccessorProfileBase accessorProfile in this.CalendarProfile.AccessorProfiles)
                {
                    if (accessorProfile.ID.ToString() == calendarId)
                    {
                        this.CalendarProfile.AccessorProfiles.Remove(accessorProfile);
                        // The loop must stop right after Remove, because going on to enumerate a
                        // collection that has just changed throws.
                        break;
                    }
                }
                this.SaveProfile(this.CalendarProfile);
                this.BindCalendarAccessorSPGridView();
            }
        }

        /// <summary>
        /// Flips Enabled on the matching accessor and stamps it with the current UTC time and the
        /// current user's name, then saves and rebinds so the new status and menu show at once.
        /// </summary>
        private void ActivateOrDeactivateCalendar(string calendarId)
        {
            if (this.CalendarProfile != null)
            {
                foreach (CalendarAccessorProfileBase accessorProfile in this.CalendarProfile.AccessorProfiles)
                {
                    if (accessorProfile.ID.ToString() == calendarId)
                    {
                        accessorProfile.Enabled = !accessorProfile.Enabled;
                        // Stored in UTC; BindCalendarAccessorSPGridView converts it to local time
                        // for display.
                        accessorProfile.Modified = DateTime.UtcNow;
                        accessorProfile.ModifiedBy = this.Web.CurrentUser.Name;
                        break;
                    }
                }
                this.SaveProfile(this.CalendarProfile);
                this.BindCalendarAccessorSPGridView();
            }
        }

        #endregion

        #endregion        
    }
}
