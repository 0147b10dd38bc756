/*
 * Settings page that creates, edits or deletes one calendar data source backed by a SharePoint
 * list: the user picks a site, a list, an optional view, the columns for title, start, end and
 * all-day, extra display fields, colours, style rules and permissions. On the first request the
 * accessor named in the query string, or a new one, decides how every dropdown is filled. On later
 * requests both the calendar profile and the accessor profile come back from ViewState, which
 * PreRender writes on each full render. Changing the site, list or colour column, and pressing OK,
 * run as ASP.NET client callbacks: RaiseCallbackEvent dispatches on an action name, the handler
 * rebuilds controls and stores rendered HTML or a status in result joined by '=$=', and
 * GetCallbackResult returns it. Site, list and field lookups run under system account or elevated
 * privileges, with explicit checks of the page's real current user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using ElriFen.Calendar.Model;
using ElriFen.SharePoint.WebControls;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;
using ElriFen.SharePoint.Extensions;
using ElriFen.Calendar.Compatible.SharePoint;

namespace ElriFen.Calendar
{
    public partial class SPListCalendarSettingPage : SettingPageBase, ICallbackEventHandler
    {
        public static readonly string PageName = "SPListCalendarSettingPage.aspx";

        /// <summary>
        /// Internal names of the standard columns on the Events list template;
        /// BindColumnMappingList preselects these four when the chosen list uses that template.
        /// </summary>
        static readonly string DefaultTitleColumnName = "Title";
        static readonly string DefaultStartTimeColumnName = "EventDate";
        static readonly string DefaultEndTimeColumnName = "EndDate";
        static readonly string DefaultAllDayEventColumnName = "fAllDayEvent";
        /// <summary>
        /// Text of the placeholder first item in the source list dropdown, whose value is empty; it
        /// is read from the core resources once, when the type is initialised.
        /// </summary>
        static readonly string SelectListText = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingSPListSelectSourceList);

        /// <summary>
        /// Text that GetCallbackResult hands back; each callback handler overwrites it, and it
        /// stays empty when the action name is empty or unknown.
        /// </summary>
        string result = string.Empty;
        /// <summary>
        /// Site chosen as data source: seeded from the saved profile or the root web in
        /// InitCalendarAccessorProfile, and reread from the site dropdown at the start of every
        /// callback handler.
        /// </summary>
        Guid webId = Guid.Empty;
        string listName = string.Empty;
        /// <summary>
        /// List URL as posted by the list dropdown, in whatever form ProjectGlobal.GetListUrl
        /// produced when the dropdown was filled; ProjectGlobal.GetListRelativeUrl turns it back
        /// into a path for SPWeb.GetList.
        /// </summary>
        string listUrl = string.Empty;
        /// <summary>
        /// List resolved during the current request by InitSourceList, GetCurrentSourceList or a
        /// callback; it stays null until one of them finds it, and several init methods take their
        /// empty path when it is null.
        /// </summary>
        SPList selectedList;

        protected SiteNavigatorControl NavigatorControl;
        protected System.Web.UI.WebControls.Button BottomOKButton;
        protected System.Web.UI.WebControls.Button BottomDeleteButton;
        protected System.Web.UI.WebControls.Button BottomCancelButton;
        protected InputFormTextBox CalendarNameTextBox;
        protected System.Web.UI.WebControls.CheckBox EnabledCheckBox;
        protected System.Web.UI.WebControls.CheckBox ReadOnlyCheckBox;
        protected System.Web.UI.WebControls.DropDownList SourceSiteDropDownList;
        protected System.Web.UI.WebControls.DropDownList SourceListDropDownList;
        protected System.Web.UI.WebControls.DropDownList SourceViewDropDownList;
        protected System.Web.UI.WebControls.DropDownList ColumnTitleDropDownList;
        protected System.Web.UI.WebControls.DropDownList ColumnStartTimeDropDownList;
        protected System.Web.UI.WebControls.DropDownList ColumnEndTimeDropDownList;
        protected System.Web.UI.WebControls.DropDownList ColumnAllDayEventDropDownList;
        /// <summary>
        /// Hidden field carrying the style rules as JSON between the server and the client-side
        /// rule editor.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField StyleRulesField;
        protected HtmlGenericControl SourceListPanel;
        protected HtmlGenericControl ColumnTitlePanel;
        protected HtmlGenericControl ColumnStartTimePanel;
        protected HtmlGenericControl ColumnEndTimePanel;
        protected HtmlGenericControl ColumnLocationPanel;
        protected HtmlGenericControl ColumnDescriptionPanel;
        protected HtmlGenericControl ColumnAllDayEventPanel;
        protected System.Web.UI.WebControls.DropDownList CustomizeColorSettingSection_Column;
        protected System.Web.UI.WebControls.DropDownList CustomizeColorSettingSection_Value;
        protected System.Web.UI.WebControls.TextBox CustomizeColorSettingSection_Input;
        protected InputFormRequiredFieldValidator CalendarNameRequiredFieldValidator;
        protected System.Web.UI.WebControls.Label ExistNameErrorMessageLabel;
        protected System.Web.UI.WebControls.Label SourceListErrorMessageLabel;
        protected System.Web.UI.WebControls.Label ColumnTitleErrorMessageLabel;
        protected System.Web.UI.WebControls.Label ColumnStartTimeErrorMessageLabel;
        protected System.Web.UI.WebControls.Label ColumnEndTimeErrorMessageLabel;
        protected ColorSettingControl ColorSettingControl;
        protected System.Web.UI.WebControls.Panel FieldPickerPanel;
        protected DisplayFieldPickerControl FieldPicker;
        protected PermissionSettingControl PermissionSettingControl;

        /// <summary>
        /// Profile under edit: the matching entry from CalendarProfile or a new object on the first
        /// request, and the copy restored from ViewState on postbacks and callbacks.
        /// </summary>
        SPListAccessorProfile AccessorProfile { get; set; }

        #region Event Handler, Override

        /// <summary>
        /// Each lifecycle override lets the base class run first and then hands off to the matching
        /// Internal method, so the page's own work follows whatever SettingPageBase does at that
        /// stage.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            InternalOnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            InternalOnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            InternalOnPreRender(e);
        }

        /// <summary>
        /// Removes the accessor whose ID equals CurrentCalendarAccessorId, saves the whole calendar
        /// profile and goes back to the main settings page; when no entry matches, the profile is
        /// saved unchanged.
        /// </summary>
        protected void DeleteButton_Click(object sender, EventArgs e)
        {
            foreach (CalendarAccessorProfileBase item in base.CalendarProfile.AccessorProfiles)
            {
                if (item.ID == base.CurrentCalendarAccessorId)
                {
                    base.CalendarProfile.AccessorProfiles.Remove(item);
                    // Leaving the loop right after Remove stops the enumeration from carrying on
                    // over a collection it has just changed.
                    break;
                }
            }

            base.SaveProfile(base.CalendarProfile);

            base.Redirect(MainSettingPage.PageName);
        }

        /// <summary>
        /// Leaves without saving, so any edits held only in ViewState are dropped.
        /// </summary>
        protected void CancelButton_Click(object sender, EventArgs e)
        {
            base.Redirect(MainSettingPage.PageName);
        }

        #endregion

        #region - Methods - ICallbackEventHandler

        /// <summary>
        /// ASP.NET calls this after RaiseCallbackEvent in the same callback request, so it returns
        /// whatever the chosen handler left in result.
        /// </summary>
        public string GetCallbackResult()
        {
            return result;
        }

        /// <summary>
        /// Entry point for client callbacks. The argument is the action name written into the
        /// onchange and OK-button scripts by RegisterCallbackScript; each of the four names maps to
        /// one handler, and any other value does nothing.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            if (!string.IsNullOrEmpty(eventArgument))
            {
                switch (eventArgument)
                {
                    case "SiteChanged":
                        this.SiteChanged();
                        break;
                    case "ListChanged":
                        this.ListChanged();
                        break;
                    case "ColumnChanged":
                        this.ColumnChanged();
                        break;
                    case "Save":
                        this.SaveCalendarProfile();
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion

        #region - Methods - ICallback

        /// <summary>
        /// Handles the Save callback. It rejects a title already used by another accessor;
        /// otherwise it fills AccessorProfile from posted values and controls, copies it onto the
        /// stored entry (edit) or appends it (new), saves the calendar profile and returns a
        /// success flag with the redirect URL.
        /// </summary>
        void SaveCalendarProfile()
        {
            bool isRepeated = false;

            // The trimmed title is compared case-insensitively against every other accessor: with
            // an existing 'Team', entering ' team ' becomes 'team' and is flagged, while the
            // accessor being edited is skipped so it can keep its own name.
            var title = CalendarNameTextBox.Text.Trim();

            foreach (CalendarAccessorProfileBase item in base.CalendarProfile.AccessorProfiles)
            {
                if (item.ID != base.CurrentCalendarAccessorId && item.Title.ToLower() == title.ToLower())
                {
                    isRepeated = true;
                    break;
                }
            }

            if (isRepeated)
            {
                // The result reads 'False=$=' followed by the localized message, because a bool
                // formats as False or True; nothing is saved on this path.
                result = string.Format("{0}=$={1}", false, string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageExistCalendarNameErrorFormat), title));

                return;
            }

            // The list, view, checkbox and column values are read straight from Request.Form by
            // UniqueID; the client refills those dropdowns from callback HTML, so the posted value
            // is the one the user actually sees.
            webId = new Guid(SourceSiteDropDownList.SelectedValue);
            listUrl = Request.Form[SourceListDropDownList.UniqueID];

            // Runs as the system account so any web and list can be opened, then checks the page
            // user's own rights. This method has no catch, so an UnauthorizedAccessException from
            // those checks leaves through RaiseCallbackEvent and nothing is saved.
            SecurityUtility.RunWithSystemAccountPrivileges(Site, delegate(SPSite delegateSite)
            {
                using (SPWeb web = delegateSite.OpenWeb(webId))
                {

                    // Both permission checks throw before any AccessorProfile property is
                    // assigned, so a refused save leaves the profile in memory as it was.
                    EnsureUserCanOpenWeb(web);

                    string listRelativeUrl = ProjectGlobal.GetListRelativeUrl(listUrl, web.ServerRelativeUrl);
                    SPList list = web.GetList(listRelativeUrl);

                    EnsureUserCanViewList(list);

                    // The view stays null when the view dropdown posted an empty value, which is
                    // the placeholder item; the profile then stores Guid.Empty and an empty view
                    // name.
                    SPView view = null;

                    if (!string.IsNullOrEmpty(Request.Form[SourceViewDropDownList.UniqueID]))
                    {
                        view = list.Views[new Guid(Request.Form[SourceViewDropDownList.UniqueID])];
                    }

                    AccessorProfile.Title = CalendarNameTextBox.Text.Trim();
                    // A checked HTML checkbox posts 'on' and an unchecked one posts nothing, so a
                    // missing key reads as false.
                    AccessorProfile.Enabled = Request.Form[EnabledCheckBox.UniqueID] == "on";
                    AccessorProfile.Readonly = Request.Form[ReadOnlyCheckBox.UniqueID] == "on";

                    AccessorProfile.AccessorType = CalendarAccessorType.SPList;

                    AccessorProfile.Color = this.ColorSettingControl.Color;
                    AccessorProfile.ByDefaultColor = this.ColorSettingControl.ByDefault;
                    // Style rules arrive as JSON in the hidden field and each condition is passed
                    // through FilterConditionExtension.ToInvariantValue with the page's regional
                    // settings, the counterpart of ToCulturedValue in BindAccessorProfile. An
                    // empty field leaves the rules already on the profile in place.
                    if (!string.IsNullOrEmpty(this.StyleRulesField.Value))
                    {
                        AccessorProfile.StyleRules = CalendarUtility.Deserialise<List<CalendarItemStyleRule>>(this.StyleRulesField.Value);
                        AccessorProfile.StyleRules.ForEach(item => FilterConditionExtension.ToInvariantValue(item.Condition, this.RegionalSettings));
                    }
                    // With a custom colour, the border colour is derived from the chosen colour
                    // and the text colour is taken from the control; with the default colour only
                    // the text colour is cleared, and BorderColor keeps whatever value it had.
                    if (!AccessorProfile.ByDefaultColor)
                    {
                        AccessorProfile.BorderColor = GenerateBorderColor(AccessorProfile.Color);
                        AccessorProfile.TextColor = this.ColorSettingControl.ColorOfText;
                    }
                    else
                    {
                        AccessorProfile.TextColor = string.Empty;
                    }

                    // Site and list identity are stored in several forms (ID, name, absolute and
                    // server-relative URL) next to the internal names chosen in the four column
                    // dropdowns.
                    AccessorProfile.WebId = web.ID;
                    AccessorProfile.WebName = web.Name;
                    AccessorProfile.WebUrl = web.Url;
                    AccessorProfile.WebRelativeUrl = web.ServerRelativeUrl;
                    AccessorProfile.ListName = list.Title;
                    AccessorProfile.ListId = list.ID;
                    AccessorProfile.ListUrl = listUrl;
                    AccessorProfile.ListBaseTemplate = (int)list.BaseTemplate;
                    AccessorProfile.TitleColumnName = Request.Form[ColumnTitleDropDownList.UniqueID];
                    AccessorProfile.StartDateColumnName = Request.Form[ColumnStartTimeDropDownList.UniqueID];
                    AccessorProfile.EndDateColumnName = Request.Form[ColumnEndTimeDropDownList.UniqueID];
                    AccessorProfile.IsAllDayColumnName = Request.Form[ColumnAllDayEventDropDownList.UniqueID];
                    // Whether the chosen start and end columns are date-only is decided by
                    // ProjectGlobal.IsDateOnlyField against the list and stored for later use.
                    AccessorProfile.StartDateIsDateOnly = ProjectGlobal.IsDateOnlyField(list, AccessorProfile.StartDateColumnName);
                    AccessorProfile.EndDateIsDateOnly = ProjectGlobal.IsDateOnlyField(list, AccessorProfile.EndDateColumnName);

                    if (view != null)
                    {
                        AccessorProfile.ViewId = view.ID;
                        AccessorProfile.ViewName = view.Title;
                    }
                    else
                    {
                        AccessorProfile.ViewId = Guid.Empty;
                        AccessorProfile.ViewName = string.Empty;
                    }

                    // Item forms of document and form libraries live in the library's Forms
                    // folder, so a listRelativeUrl of '/sites/a/Docs' yields
                    // '/sites/a/Docs/Forms/NewForm.aspx', while a list at '/sites/a/Lists/Tasks'
                    // yields '/sites/a/Lists/Tasks/NewForm.aspx'.
                    if (list.BaseTemplate == SPListTemplateType.DocumentLibrary || list.BaseTemplate == SPListTemplateType.XMLForm)
                    {
                        listRelativeUrl = string.Format("{0}/Forms", listRelativeUrl);
                    }

                    // The three form URLs are path-encoded, so a space in a list name is stored as
                    // %20.
                    AccessorProfile.NewItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/NewForm.aspx", listRelativeUrl), true);
                    AccessorProfile.ViewItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/DispForm.aspx", listRelativeUrl), true);
                    AccessorProfile.EditItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/EditForm.aspx", listRelativeUrl), true);

                    AccessorProfile.ViewFields = this.FieldPicker.ItemPicker.SelectedIds as List<string>;

                    AccessorProfile.AddPermission = this.PermissionSettingControl.AddPermission;
                    AccessorProfile.EditPermission = this.PermissionSettingControl.EditPermission;
                    AccessorProfile.DeletePermission = this.PermissionSettingControl.DeletePermission;

                    // Modified is stored in UTC; ModifiedBy takes the display name of the current
                    // user of the page's own web.
                    AccessorProfile.Modified = System.DateTime.UtcNow;
                    AccessorProfile.ModifiedBy = this.Web.CurrentUser.Name;
                }
            });

            // For an edit, every property is copied onto the matching entry in
            // CalendarProfile.AccessorProfiles, the collection SaveProfile writes; if no entry has
            // CurrentCalendarAccessorId, nothing is updated but the profile is still saved.
            if (!IsNewCalendar)
            {
                foreach (CalendarAccessorProfileBase item in CalendarProfile.AccessorProfiles)
                {
                    if (item.ID == base.CurrentCalendarAccessorId)
                    {
                        (item as SPListAccessorProfile).Title = AccessorProfile.Title;
                        (item as SPListAccessorProfile).Enabled = AccessorProfile.Enabled;
                        (item as SPListAccessorProfile).Readonly = AccessorProfile.Readonly;

                        (item as SPListAccessorProfile).AccessorType = AccessorProfile.AccessorType;

                        (item as SPListAccessorProfile).Color = AccessorProfile.Color;
                        (item as SPListAccessorProfile).ByDefaultColor = AccessorProfile.ByDefaultColor;
                        (item as SPListAccessorProfile).BorderColor = AccessorProfile.BorderColor;
                        (item as SPListAccessorProfile).TextColor = AccessorProfile.TextColor;

                        (item as SPListAccessorProfile).WebId = AccessorProfile.WebId;
                        (item as SPListAccessorProfile).WebName = AccessorProfile.WebName;
                        (item as SPListAccessorProfile).WebUrl = AccessorProfile.WebUrl;
                        (item as SPListAccessorProfile).WebRelativeUrl = AccessorProfile.WebRelativeUrl;
                        (item as SPListAccessorProfile).ListName = AccessorProfile.ListName;
                        (item as SPListAccessorProfile).ListId = AccessorProfile.ListId;
                        (item as SPListAccessorProfile).ListUrl = AccessorProfile.ListUrl;
                        (item as SPListAccessorProfile).ViewId = AccessorProfile.ViewId;
                        (item as SPListAccessorProfile).ViewName = AccessorProfile.ViewName;
                        (item as SPListAccessorProfile).ListBaseTemplate = AccessorProfile.ListBaseTemplate;
                        (item as SPListAccessorProfile).TitleColumnName = AccessorProfile.TitleColumnName;
                        (item as SPListAccessorProfile).StartDateColumnName = AccessorProfile.StartDateColumnName;
                        (item as SPListAccessorProfile).EndDateColumnName = AccessorProfile.EndDateColumnName;
                        (item as SPListAccessorProfile).IsAllDayColumnName = AccessorProfile.IsAllDayColumnName;
                        (item as SPListAccessorProfile).StartDateIsDateOnly = AccessorProfile.StartDateIsDateOnly;
                        (item as SPListAccessorProfile).EndDateIsDateOnly = AccessorProfile.EndDateIsDateOnly;
                        (item as SPListAccessorProfile).NewItemUrl = AccessorProfile.NewItemUrl;
                        (item as SPListAccessorProfile).ViewItemUrl = AccessorProfile.ViewItemUrl;
                        (item as SPListAccessorProfile).EditItemUrl = AccessorProfile.EditItemUrl;
                        (item as SPListAccessorProfile).ViewFields = AccessorProfile.ViewFields;

                        (item as SPListAccessorProfile).AddPermission = AccessorProfile.AddPermission;
                        (item as SPListAccessorProfile).EditPermission = AccessorProfile.EditPermission;
                        (item as SPListAccessorProfile).DeletePermission = AccessorProfile.DeletePermission;

                        (item as SPListAccessorProfile).Modified = AccessorProfile.Modified;
                        (item as SPListAccessorProfile).ModifiedBy = AccessorProfile.ModifiedBy;

                        (item as SPListAccessorProfile).StyleRules = AccessorProfile.StyleRules;

                        break;
                    }
                }
            }
            else
            {
                // A new accessor gets its ID only at save time and is appended to the end of the
                // calendar's accessor list.
                AccessorProfile.ID = Guid.NewGuid();
                CalendarProfile.AccessorProfiles.Add(AccessorProfile);
            }

            base.SaveProfile(CalendarProfile);
            // The success result reads 'True=$=' followed by the main settings page URL from
            // BuildRedirectPageUrl, which the client receives in place of a page reload.
            result = string.Format("{0}=$={1}", true, BuildRedirectPageUrl(MainSettingPage.PageName));
            
        }

        /// <summary>
        /// Handles the SiteChanged callback: refills the list dropdown for the newly chosen site
        /// and resets the four column dropdowns to their placeholder. Any exception, including a
        /// failed permission check, is only traced, so the client still receives the controls in
        /// whatever state they had reached.
        /// </summary>
        void SiteChanged()
        {
            webId = new Guid(SourceSiteDropDownList.SelectedValue);

            try
            {
                SecurityUtility.RunWithSystemAccountPrivileges(Site, delegate(SPSite delegateSite)
                {
                    using (SPWeb web = delegateSite.OpenWeb(webId))
                    {
                        EnsureUserCanOpenWeb(web);
                        InitSourceList(web);
                        InitColumnMappingList(null);
                    }
                });
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }

            // Six parts joined with '=$=' in this order: list, view, title, start, end, all-day.
            // The view dropdown is rendered as it stands, because this handler does not rebuild
            // it.
            result = string.Format("{0}=$={1}=$={2}=$={3}=$={4}=$={5}",
                                    ProjectGlobal.RenderControl(SourceListDropDownList),
                                    ProjectGlobal.RenderControl(SourceViewDropDownList),
                                    ProjectGlobal.RenderControl(ColumnTitleDropDownList),
                                    ProjectGlobal.RenderControl(ColumnStartTimeDropDownList),
                                    ProjectGlobal.RenderControl(ColumnEndTimeDropDownList),
                                    ProjectGlobal.RenderControl(ColumnAllDayEventDropDownList));
        }

        /// <summary>
        /// Handles the ColumnChanged callback from the colour-rule column dropdown: reopens the
        /// list, finds the field whose internal name was posted and lets
        /// DecideColorSchemeValueControl set up the value control; the result is the HTML of
        /// whichever value control ends up visible.
        /// </summary>
        void ColumnChanged()
        {
            webId = new Guid(SourceSiteDropDownList.SelectedValue);
            listUrl = Request.Form[SourceListDropDownList.UniqueID];

            try
            {
                SecurityUtility.RunWithSystemAccountPrivileges(Site, delegate(SPSite delegateSite)
                {
                    using (SPWeb web = delegateSite.OpenWeb(webId))
                    {
                        EnsureUserCanOpenWeb(web);
                        this.selectedList = web.GetList(ProjectGlobal.GetListRelativeUrl(this.listUrl, web.ServerRelativeUrl));
                        EnsureUserCanViewList(this.selectedList);

                        if (this.selectedList != null)
                        {
                            List<SPField> availableFields = GetAvailableColumns(selectedList);
                            // The value dropdown is emptied first so options from the previous
                            // column cannot remain when the new column supplies none.
                            CustomizeColorSettingSection_Value.Items.Clear();
                            string selectedColumn = Request.Form[CustomizeColorSettingSection_Column.UniqueID];
                            // Single needs exactly one match; a posted name that is not among the
                            // available columns throws, the catch below traces it, and the value
                            // control is rendered as it stood.
                            var selectedField = availableFields.Single(f => f.InternalName == selectedColumn);
                            DecideColorSchemeValueControl(selectedField);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }

            // Only one of the two value controls is visible at a time (see
            // SwitchColorValueControlTo), and the visible one is what gets sent back.
            var render = CustomizeColorSettingSection_Value.Visible ? (Control)CustomizeColorSettingSection_Value : CustomizeColorSettingSection_Input;

            result = ProjectGlobal.RenderControl(render);
        }

        /// <summary>
        /// Handles the ListChanged callback: for the chosen list it rebuilds the view and column
        /// dropdowns, applies the Events defaults and builds the field-picker candidates as JSON.
        /// If the list cannot be resolved or a check fails, the exception is traced and fieldInfo
        /// stays empty.
        /// </summary>
        void ListChanged()
        {
            webId = new Guid(SourceSiteDropDownList.SelectedValue);
            listUrl = Request.Form[SourceListDropDownList.UniqueID];
            string fieldInfo = string.Empty;

            try
            {
                SecurityUtility.RunWithSystemAccountPrivileges(Site, delegate(SPSite delegateSite)
                {
                    using (SPWeb web = delegateSite.OpenWeb(webId))
                    {
                        EnsureUserCanOpenWeb(web);
                        this.selectedList = web.GetList(ProjectGlobal.GetListRelativeUrl(this.listUrl, web.ServerRelativeUrl));
                        EnsureUserCanViewList(this.selectedList);

                        if (this.selectedList != null)
                        {
                            InitSourceView(selectedList);
                            InitColumnMappingList(selectedList);
                            BindColumnMappingList(selectedList);
                            fieldInfo = BuildFieldPicker(selectedList);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }

            var render = CustomizeColorSettingSection_Value.Visible ? (Control)CustomizeColorSettingSection_Value : CustomizeColorSettingSection_Input;

            // Nine parts in this order: list, title, start, end, all-day, field JSON, colour
            // column, colour value control, view. The view dropdown comes last here but second in
            // SiteChanged, and the client-side parsing depends on each order.
            result = string.Format("{0}=$={1}=$={2}=$={3}=$={4}=$={5}=$={6}=$={7}=$={8}",
                                    ProjectGlobal.RenderControl(SourceListDropDownList),
                                    ProjectGlobal.RenderControl(ColumnTitleDropDownList),
                                    ProjectGlobal.RenderControl(ColumnStartTimeDropDownList),
                                    ProjectGlobal.RenderControl(ColumnEndTimeDropDownList),
                                    ProjectGlobal.RenderControl(ColumnAllDayEventDropDownList),
                                    fieldInfo,
                                    ProjectGlobal.RenderControl(CustomizeColorSettingSection_Column),
                                    ProjectGlobal.RenderControl(render),
                                    ProjectGlobal.RenderControl(SourceViewDropDownList));
        }

        #endregion

        #region - Methods - On Event Handler

        /// <summary>
        /// On the first request the accessor is looked up from the query string. The site tree is
        /// built on every request except callbacks, which only return fragments and do not render
        /// the page.
        /// </summary>
        void InternalOnInit(EventArgs e)
        {
            if (!IsPostBack)
            {
                InitCalendarAccessorProfile();
            }

            if (!IsCallback)
            {
                InitSourceSiteList(Site);
            }
        }

        /// <summary>
        /// First request: fills the list, view, column, field-picker and permission controls from
        /// AccessorProfile, and for an existing calendar binds the saved selections. Later requests
        /// restore state from ViewState instead; callbacks also pass through Load before
        /// RaiseCallbackEvent, so their handlers see the restored profiles.
        /// </summary>
        void InternalOnLoad(EventArgs e)
        {
            if (!IsPostBack)
            {
                InitSourceList();
                InitSourceView(selectedList);
                InitColumnMappingList(selectedList);
                InitFieldPicker(selectedList);
                InitPermissionControl();

                if (!IsNewCalendar)
                {
                    // InitSourceList sets selectedList only when the saved ListUrl matches a list
                    // offered to the user; otherwise the list is opened directly from the
                    // profile's site.
                    if (selectedList == null)
                    {
                        GetCurrentSourceList();
                    }

                    // Saved field choices and form values are only bound when a list was found;
                    // otherwise the name box and other bound controls keep their defaults.
                    if (selectedList != null)
                    {
                        BindFieldPicker(selectedList, AccessorProfile);
                        BindAccessorProfile();
                    }
                }
            }
            else
            {
                LoadProfileState();
            }
        }

        /// <summary>
        /// Runs on full page requests only. SaveProfileState here writes the state that
        /// LoadProfileState reads on the next postback or callback.
        /// </summary>
        void InternalOnPreRender(EventArgs e)
        {
            RegisterCss();
            RegisterJavaScript();
            RegisterCallbackScript();
            SaveProfileState();
            BuildPageNavigator();
            SetCommonProperties();
        }

        #endregion

        #region - Methods - Core

        /// <summary>
        /// Fills the site dropdown with a tree of webs the current user may open and preselects
        /// webId. The user is read before elevation, so the permission checks in GetWebs use the
        /// page's user and not the system account.
        /// </summary>
        void InitSourceSiteList(SPSite site)
        {
            SourceSiteDropDownList.Items.Clear();
            List<ListItem> sites = new List<ListItem>();
            var currentUser = this.Web.CurrentUser;

            SecurityUtility.RunWithSystemAccountPrivileges(site, delegate(SPSite delegateSite)
            {
                sites = GetWebs(delegateSite, currentUser);
            });

            if (sites.Count > 0)
            {
                ListItem item = null;
                string title = string.Empty;

                // Each entry is rebuilt with the same text, value and title attribute, and marked
                // selected when its value equals webId.
                foreach (ListItem site_item in sites)
                {
                    title = site_item.Attributes["title"].ToString();
                    item = new ListItem();
                    item.Text = site_item.Text;
                    item.Value = site_item.Value;
                    item.Attributes.Add("title", title);

                    // webId.ToString() gives the same lowercase hyphenated form as the item values
                    // built from web.ID, so plain string equality finds the match.
                    if (item.Value == webId.ToString())
                    {
                        item.Selected = true;
                    }

                    SourceSiteDropDownList.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Depth-first walk from the root web that yields one item per web in display order.
        /// </summary>
        List<ListItem> GetWebs(SPSite site, SPUser forUser)
        {
            List<ListItem> items = new List<ListItem>();
            BuildWebItem(site.RootWeb, string.Empty, false, ref items, forUser);

            return items;
        }

        void BuildWebItem(SPWeb web, string prefix, bool isLast, ref List<ListItem> items, SPUser forUser)
        {
            string title = isLast ? prefix + "　└" : prefix + "　├";

            if (web.IsRootWeb)
            {
                title = "-";
            }
            else
            {
                prefix += isLast ? "　　　" : "　│　";
            }

            ListItem item = new ListItem(title + web.Title, web.ID.ToString());
            item.Attributes.Add("title", web.Title);
            items.Add(item);

            using (var subWebs = web.GetSubwebs())
            {
                SPBWebList webs = new SPBWebList();

                foreach (SPWeb subweb in subWebs)
                {
                    if (subweb.DoesUserHavePermissions(forUser.LoginName, SPBasePermissions.Open))
                    {
                        webs.Add(subweb);
                    }
                }

                // Sorting comes after filtering, so isLast is true for the last visible sibling
                // and each branch of the drawn tree closes with '└'.
                webs.Sort(CompareWebsite);

                int count = webs.Count;
                int index = 0;

                foreach (SPWeb subweb in webs)
                {
                    // index is incremented before the test, so with three visible subwebs only the
                    // third call gets isLast true.
                    index++;
                    BuildWebItem(subweb, prefix, index == count, ref items, forUser);
                }
            }
        }

        /// <summary>
        /// Culture-sensitive comparison of web titles, used by webs.Sort to order siblings.
        /// </summary>
        int CompareWebsite(SPWeb x, SPWeb y)
        {
            return string.Compare(x.Title, y.Title);
        }

        /// <summary>
        /// The root web is exempt; any other web needs Open for the page's current user, or the
        /// calling operation stops with UnauthorizedAccessException.
        /// </summary>
        void EnsureUserCanOpenWeb(SPWeb web)
        {
            if (!web.IsRootWeb && !web.DoesUserHavePermissions(this.Web.CurrentUser.LoginName, SPBasePermissions.Open))
            {
                throw new UnauthorizedAccessException();
            }
        }

        /// <summary>
        /// A null list passes without a check, and callers then test selectedList for null before
        /// using it.
        /// </summary>
        void EnsureUserCanViewList(SPList list)
        {
            if (list != null && !ProjectGlobal.CanUserViewItems(this.Web.CurrentUser, list))
            {
                throw new UnauthorizedAccessException();
            }
        }

        /// <summary>
        /// Marks the first site item whose value equals the given web ID as selected.
        /// </summary>
        void BindSourceSite(Guid sourceWebId)
        {
            foreach (ListItem item in SourceSiteDropDownList.Items)
            {
                if (item.Value == sourceWebId.ToString())
                {
                    item.Selected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// First-request version: opens webId under system privileges, adds the placeholder with an
        /// empty value and then each available list, and selects the one whose URL equals the
        /// profile's ListUrl, which also sets selectedList. With no match selectedList stays null
        /// and the placeholder remains selected.
        /// </summary>
        void InitSourceList()
        {
            SourceListDropDownList.Items.Clear();

            ListItem item = new ListItem();
            item.Text = SelectListText;
            item.Value = string.Empty;

            SourceListDropDownList.Items.Add(item);

            SecurityUtility.RunWithSystemAccountPrivileges(Site, delegate(SPSite delegateSite)
            {
                using (SPWeb web = delegateSite.OpenWeb(webId))
                {
                    string baseUrl = web.ServerRelativeUrl;

                    foreach (SPList list in GetAvailableLists(web))
                    {
                        string url = ProjectGlobal.GetListUrl(list, baseUrl);

                        item = new ListItem();
                        item.Text = list.Title;
                        item.Value = url;
                        item.Attributes.Add("title", item.Text);

                        if (item.Value == this.AccessorProfile.ListUrl)
                        {
                            item.Selected = true;
                            this.selectedList = list;
                        }

                        SourceListDropDownList.Items.Add(item);
                    }
                }
            });
        }

        /// <summary>
        /// Callback version for a web the caller has already opened: the same items are added, but
        /// none is preselected and selectedList is left alone.
        /// </summary>
        void InitSourceList(SPWeb web)
        {
            SourceListDropDownList.Items.Clear();

            ListItem item = new ListItem();
            item.Text = SelectListText;
            item.Value = string.Empty;

            SourceListDropDownList.Items.Add(item);

            string baseUrl = web.ServerRelativeUrl;

            foreach (SPList list in GetAvailableLists(web))
            {
                string url = ProjectGlobal.GetListUrl(list, baseUrl);

                item = new ListItem();
                item.Text = list.Title;
                item.Value = url;
                item.Attributes.Add("title", item.Text);

                SourceListDropDownList.Items.Add(item);
            }
        }

        /// <summary>
        /// Rebuilds the view dropdown: the placeholder with an empty value, then every public,
        /// titled, non-hidden view. When CVPV4Enabled is true, views the user may not see are left
        /// out, and if that view is the one this calendar already uses the request goes to the
        /// access denied page instead. The saved view is matched by title, not by ID.
        /// </summary>
        void InitSourceView(SPList list)
        {
            if (list != null)
            {
                SourceViewDropDownList.Items.Clear();

                SourceViewDropDownList.Items.Add(new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingSPListSelectEmptyView), string.Empty));

                foreach (SPView view in list.Views)
                {
                    if (!view.PersonalView && !string.IsNullOrEmpty(view.Title) && !view.Hidden)
                    {
                        // Handle the Calendar View Permission feature enabled.
                        if (list.ParentWeb.Site.CVPV4Enabled() && !view.DoesUserHavePermissions())
                        {
                            if (!IsNewCalendar && view.Title == AccessorProfile.ViewName)
                            {
                                // Response.Redirect with its default settings ends the current
                                // request here.
                                Response.Redirect("/_layouts/15/AccessDenied.aspx?Source=" + System.Web.HttpUtility.UrlEncode(Request.RawUrl));
                            }
                        }
                        else
                        {
                            SourceViewDropDownList.Items.Add(new ListItem(view.Title, view.ID.ToString()));

                            if (!IsNewCalendar && view.Title == AccessorProfile.ViewName)
                            {
                                SourceViewDropDownList.SelectedValue = view.ID.ToString();
                            }
                        }
                    }
                }
            }
            else
            {
                SourceViewDropDownList.Items.Clear();
                SourceViewDropDownList.Items.Add(new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingSPListSelectEmptyView), string.Empty));
            }
        }

        /// <summary>
        /// True when another SPList accessor already points at the same list root-folder URL; the
        /// accessor under edit is excluded by comparing its own ListRelativeUrl.
        /// </summary>
        bool ExistSourceList(SPList list)
        {
            bool exist = false;
            string relativeUrl = list.RootFolder.ServerRelativeUrl;

            foreach (var item in CalendarProfile.AccessorProfiles)
            {
                if (item.AccessorType == CalendarAccessorType.SPList)
                {
                    SPListAccessorProfile listProfile = item as SPListAccessorProfile;

                    if (relativeUrl == listProfile.ListRelativeUrl && listProfile.ListRelativeUrl != this.AccessorProfile.ListRelativeUrl)
                    {
                        exist = true;
                        break;
                    }
                }
            }

            return exist;
        }

        /// <summary>
        /// Columns offered for mapping and colour rules: fields shown on the edit form plus every
        /// lookup, minus fields the user may not display when CVPV4Enabled is true.
        /// </summary>
        List<SPField> GetAvailableColumns(SPList list)
        {
            List<SPField> fields = new List<SPField>();

            foreach (SPField field in list.Fields)
            {
                if (FieldUtility.ShowInEditForm(field) || field.Type == SPFieldType.Lookup)
                {
                    // Handle the Calendar View Permission feature enabled.
                    if (list.ParentWeb.Site.CVPV4Enabled() && !list.DoesUserHavePermissions(field.InternalName, SPControlMode.Display))
                    {
                        continue;
                    }

                    fields.Add(field);
                }
            }

            return fields;
        }

        /// <summary>
        /// New calendars get only the placeholder in the four column dropdowns; edits rebuild them
        /// from selectedList.
        /// </summary>
        void InitColumnMappingList()
        {
            if (IsNewCalendar)
            {
                ColumnTitleDropDownList.Items.Clear();
                ColumnStartTimeDropDownList.Items.Clear();
                ColumnEndTimeDropDownList.Items.Clear();
                ColumnAllDayEventDropDownList.Items.Clear();

                ListItem item = new ListItem();
                item.Text = SelectColumnText;
                item.Value = string.Empty;

                ColumnTitleDropDownList.Items.Add(item);
                ColumnStartTimeDropDownList.Items.Add(item);
                ColumnEndTimeDropDownList.Items.Add(item);
                ColumnAllDayEventDropDownList.Items.Add(item);
            }
            else
            {
                InitColumnMappingList(selectedList);
            }
        }

        /// <summary>
        /// With a list: builds the four column dropdowns, binds the colour-rule column dropdown to
        /// comparable fields and sets up the value control for its selected column. Without a list:
        /// each column dropdown holds just the placeholder.
        /// </summary>
        void InitColumnMappingList(SPList list)
        {
            if (list != null)
            {
                var fields = GetAvailableColumns(list);

                BuildColumnTitleList(fields);
                BuildColumnStartTimeList(fields);
                BuildColumnEndTimeList(fields);
                BuildColumnAllDayEventList(fields);

                CustomizeColorSettingSection_Column.Bind(fields.Where(f => CanCompare(f)).ToList());

                CustomizeColorSettingSection_Value.Items.Clear();

                if (CustomizeColorSettingSection_Column.Items.Count > 0)
                {
                    // The column dropdown was bound from these same fields, so its selected
                    // internal name is expected exactly once among them; Single throws otherwise.
                    var selectedField = fields.Single(f => f.InternalName == CustomizeColorSettingSection_Column.SelectedValue);
                    DecideColorSchemeValueControl(selectedField);
                }
            }
            else
            {
                ColumnTitleDropDownList.Items.Clear();
                ColumnStartTimeDropDownList.Items.Clear();
                ColumnEndTimeDropDownList.Items.Clear();
                ColumnAllDayEventDropDownList.Items.Clear();

                ListItem item = new ListItem();
                item.Text = SelectColumnText;
                item.Value = string.Empty;

                ColumnTitleDropDownList.Items.Add(item);
                ColumnStartTimeDropDownList.Items.Add(item);
                ColumnEndTimeDropDownList.Items.Add(item);
                ColumnAllDayEventDropDownList.Items.Add(item);
            }
        }

        /// <summary>
        /// Title choices are text fields, calculated fields, or a document-library field titled
        /// 'Name'; the saved TitleColumnName is preselected. An error reading one field skips only
        /// that field.
        /// </summary>
        void BuildColumnTitleList(List<SPField> fields)
        {
            ColumnTitleDropDownList.Items.Clear();

            ListItem item = new ListItem();
            item.Text = SelectColumnText;
            item.Value = string.Empty;

            ColumnTitleDropDownList.Items.Add(item);

            foreach (SPField field in fields)
            {
                try
                {
                    if (IsValidSingeLineTextColumn(field))
                    {
                        item = new ListItem();
                        item.Text = field.Title;
                        item.Value = field.InternalName;
                        item.Attributes.Add("title", item.Text);

                        if (item.Value == AccessorProfile.TitleColumnName)
                        {
                            item.Selected = true;
                        }

                        ColumnTitleDropDownList.Items.Add(item);
                    }
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Start-time choices are DateTime fields only; the saved StartDateColumnName is
        /// preselected.
        /// </summary>
        void BuildColumnStartTimeList(List<SPField> fields)
        {
            ColumnStartTimeDropDownList.Items.Clear();

            ListItem item = new ListItem();
            item.Text = SelectColumnText;
            item.Value = string.Empty;

            ColumnStartTimeDropDownList.Items.Add(item);

            foreach (SPField field in fields)
            {
                try
                {
                    if (IsValidDateTimeColumn(field))
                    {
                        item = new ListItem();
                        item.Text = field.Title;
                        item.Value = field.InternalName;
                        item.Attributes.Add("title", item.Text);

                        if (item.Value == AccessorProfile.StartDateColumnName)
                        {
                            item.Selected = true;
                        }

                        ColumnStartTimeDropDownList.Items.Add(item);
                    }
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Offers the same DateTime fields as the start list and preselects EndDateColumnName; the
        /// sameColumnError message passed to the client validators covers choosing one column for
        /// both.
        /// </summary>
        void BuildColumnEndTimeList(List<SPField> fields)
        {
            ColumnEndTimeDropDownList.Items.Clear();

            ListItem item = new ListItem();
            item.Text = SelectColumnText;
            item.Value = string.Empty;

            ColumnEndTimeDropDownList.Items.Add(item);

            foreach (SPField field in fields)
            {
                try
                {
                    if (IsValidDateTimeColumn(field))
                    {
                        item = new ListItem();
                        item.Text = field.Title;
                        item.Value = field.InternalName;
                        item.Attributes.Add("title", item.Text);

                        if (item.Value == AccessorProfile.EndDateColumnName)
                        {
                            item.Selected = true;
                        }

                        ColumnEndTimeDropDownList.Items.Add(item);
                    }
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// All-day choices are Boolean and AllDayEvent fields; when none is chosen the profile
        /// stores the placeholder's empty value.
        /// </summary>
        void BuildColumnAllDayEventList(List<SPField> fields)
        {
            ColumnAllDayEventDropDownList.Items.Clear();

            ListItem item = new ListItem();
            item.Text = SelectColumnText;
            item.Value = string.Empty;

            ColumnAllDayEventDropDownList.Items.Add(item);

            foreach (SPField field in fields)
            {
                try
                {
                    SPFieldType fieldType = field.Type;

                    if (fieldType == SPFieldType.Boolean || fieldType == SPFieldType.AllDayEvent)
                    {
                        item = new ListItem();
                        item.Text = field.Title;
                        item.Value = field.InternalName;
                        item.Attributes.Add("title", item.Text);

                        if (item.Value == AccessorProfile.IsAllDayColumnName)
                        {
                            item.Selected = true;
                        }

                        ColumnAllDayEventDropDownList.Items.Add(item);
                    }
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// The 'Name' case matches on display title, so in a library any field titled 'Name'
        /// qualifies whatever its type.
        /// </summary>
        bool IsValidSingeLineTextColumn(SPField field)
        {
            bool isValid = false;

            if (field.Type == SPFieldType.Text ||
                (field.Title == "Name" && field.ParentList.BaseType == SPBaseType.DocumentLibrary) ||
                field.Type == SPFieldType.Calculated)
            {
                isValid = true;
            }

            return isValid;
        }

        bool IsValidDateTimeColumn(SPField field)
        {
            bool isValid = false;

            if (field.Type == SPFieldType.DateTime)
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// For Events lists the four dropdowns move to the template's standard columns, replacing
        /// any saved choice; other lists keep what the Build methods preselected. Setting
        /// SelectedValue to a value absent from the dropdown throws, which ListChanged catches and
        /// traces, leaving the field picker JSON empty.
        /// </summary>
        void BindColumnMappingList(SPList list)
        {
            if (list.BaseTemplate == SPListTemplateType.Events)
            {
                ColumnTitleDropDownList.SelectedValue = DefaultTitleColumnName;
                ColumnStartTimeDropDownList.SelectedValue = DefaultStartTimeColumnName;
                ColumnEndTimeDropDownList.SelectedValue = DefaultEndTimeColumnName;
                ColumnAllDayEventDropDownList.SelectedValue = DefaultAllDayEventColumnName;
            }
        }

        /// <summary>
        /// Candidates for extra display fields, by internal name and title. Each field is read by
        /// index inside try, so one that fails to load is skipped instead of ending the loop.
        /// </summary>
        void InitFieldPicker(SPList list)
        {
            FieldPicker.ItemPicker.Clear();

            if (list != null)
            {
                SPFieldCollection fields = list.Fields;
                int count = fields.Count;

                for (int i = 0; i < count; i++)
                {
                    SPField field = null;

                    try
                    {
                        field = fields[i];
                    }
                    catch
                    {
                        continue;
                    }

                    if (IsValidFieldCandidate(field))
                    {
                        // Handle the Calendar View Permission feature enabled.
                        if (!list.ParentWeb.Site.CVPV4Enabled() || list.DoesUserHavePermissions(field.InternalName, SPControlMode.Display))
                        {
                            FieldPicker.ItemPicker.AddChoice(field.InternalName, field.Title, string.Empty, string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the stored add, edit and delete permissions into the control; SaveCalendarProfile
        /// reads them back from it.
        /// </summary>
        void InitPermissionControl()
        {
            this.PermissionSettingControl.AddPermission = AccessorProfile.AddPermission;
            this.PermissionSettingControl.EditPermission = AccessorProfile.EditPermission;
            this.PermissionSettingControl.DeletePermission = AccessorProfile.DeletePermission;
        }

        /// <summary>
        /// Marks the profile's saved display fields as initially selected, in saved order. A saved
        /// name no longer in the list makes GetFieldByInternalName throw and that entry is skipped.
        /// profile.ViewFields has to be non-null here, since its Count is read first.
        /// </summary>
        void BindFieldPicker(SPList list, SPListAccessorProfile profile)
        {
            if (list != null)
            {
                int count = profile.ViewFields.Count;
                SPFieldCollection fields = list.Fields;

                for (int i = 0; i < count; i++)
                {
                    SPField field = null;

                    try
                    {
                        field = fields.GetFieldByInternalName(profile.ViewFields[i]);
                    }
                    catch
                    {
                        continue;
                    }

                    if (IsValidFieldCandidate(field))
                    {
                        if (!list.ParentWeb.Site.CVPV4Enabled() || list.DoesUserHavePermissions(field.InternalName, SPControlMode.Display))
                        {
                            FieldPicker.ItemPicker.AddInitialSelection(field.InternalName, field.Title);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same filter as InitFieldPicker but returns the candidates as a JSON object
        /// mapping internal name to title, for the ListChanged result; a null list gives an empty
        /// dictionary.
        /// </summary>
        string BuildFieldPicker(SPList list)
        {
            Dictionary<string, string> fieldList = new Dictionary<string, string>();

            if (list != null)
            {
                SPFieldCollection fields = list.Fields;
                int count = fields.Count;

                for (int i = 0; i < count; i++)
                {
                    SPField field = null;

                    try
                    {
                        field = fields[i];
                    }
                    catch
                    {
                        continue;
                    }

                    if (IsValidFieldCandidate(field))
                    {
                        if (!list.ParentWeb.Site.CVPV4Enabled() || list.DoesUserHavePermissions(field.InternalName, SPControlMode.Display))
                        {
                            fieldList.Add(field.InternalName, field.Title);
                        }
                    }
                }
            }

            return JsonSerializer<Dictionary<string, string>>.Serialize(fieldList);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the Attachments field qualifies unconditionally,
        /// while any other field must show on the display form, not be a workflow status, and be
        /// neither a common list field nor a built-in field.
        /// </summary>
        bool IsValidFieldCandidate(SPField field)
        {
            bool validField = FieldUtility.ShowInDisplayForm(field) && 
                                field.Type != SPFieldType.WorkflowStatus && 
                                !FieldUtility.IsListCommonField(field) &&
                                !FieldUtilityEx.IsBuiltInField(field) || 
                                field.Id == SPBuiltInFieldId.Attachments;

            return validField;
        }

        /// <summary>
        /// A query-string ID picks the accessor to edit and seeds webId, listName and listUrl from
        /// it; an ID that matches no accessor redirects to the main settings page. No ID means a
        /// new accessor that starts on the root web of the current site collection.
        /// </summary>
        void InitCalendarAccessorProfile()
        {
            string id = Request.QueryString[ProjectGlobal.CalendarAccessorIdKey];

            if (!string.IsNullOrEmpty(id))
            {
                foreach (CalendarAccessorProfileBase item in base.CalendarProfile.AccessorProfiles)
                {
                    // The query value is compared with Guid.ToString(), the lowercase hyphenated
                    // form, so any other spelling of the same GUID finds no match.
                    if (item.ID.ToString() == id)
                    {
                        this.AccessorProfile = item as SPListAccessorProfile;
                        base.CurrentCalendarAccessorId = item.ID;
                        webId = AccessorProfile.WebId;
                        listName = AccessorProfile.ListName;
                        listUrl = AccessorProfile.ListUrl;
                        break;
                    }
                }

                if (AccessorProfile == null)
                {
                    base.Redirect(MainSettingPage.PageName);
                }
            }
            else
            {
                if (AccessorProfile == null)
                {
                    AccessorProfile = new SPListAccessorProfile();
                }

                webId = base.Site.RootWeb.ID;
            }
        }

        /// <summary>
        /// Restores both profiles from ViewState and resets CurrentCalendarAccessorId from the
        /// restored accessor, so a later save or delete targets the same accessor as the first
        /// request did.
        /// </summary>
        void LoadProfileState()
        {
            if (ViewState[CalendarProfileViewStateKey] != null)
            {
                base.CalendarProfile = ViewState[CalendarProfileViewStateKey] as CalendarProfile;
            }

            if (ViewState[CalendarAccessorViewStateKey] != null)
            {
                this.AccessorProfile = ViewState[CalendarAccessorViewStateKey] as SPListAccessorProfile;
                base.CurrentCalendarAccessorId = AccessorProfile.ID;
            }
        }

        /// <summary>
        /// Both objects go into ViewState on every full render, so they must be serializable, and
        /// in-memory edits carry over to the next callback or postback.
        /// </summary>
        void SaveProfileState()
        {
            ViewState[CalendarProfileViewStateKey] = base.CalendarProfile;
            ViewState[CalendarAccessorViewStateKey] = this.AccessorProfile;
        }

        /// <summary>
        /// Fills the name, enabled, read-only and colour controls from the profile. Style rules
        /// whose column no longer exists in selectedList are dropped, the rest get the field's
        /// current title and culture-formatted values, and the list is written to the hidden field
        /// as JSON for the client rule editor.
        /// </summary>
        void BindAccessorProfile()
        {
            if (AccessorProfile != null)
            {
                CalendarNameTextBox.Text = AccessorProfile.Title;
                EnabledCheckBox.Checked = AccessorProfile.Enabled;
                if (AccessorProfile.StyleRules != null)
                {
                    // remove unexisting fields
                    AccessorProfile.StyleRules.RemoveAll(item => !this.selectedList.Fields.ContainsFieldWithStaticName(item.Condition.Column));
                    // Runs after the removal above, so every remaining rule's Column resolves in
                    // the field lookup.
                    AccessorProfile.StyleRules.ForEach(item =>
                    {
                        item.Condition.DisplayName = this.selectedList.Fields.GetFieldByInternalName(item.Condition.Column).Title;
                        item.Condition.ToCulturedValue(this.RegionalSettings);
                    });
                    this.StyleRulesField.Value = JsonSerializer<List<CalendarItemStyleRule>>.Serialize(AccessorProfile.StyleRules);
                }

                ReadOnlyCheckBox.Checked = AccessorProfile.Readonly;

                this.ColorSettingControl.ByDefault = AccessorProfile.ByDefaultColor;

                // The colour controls are only set for a custom colour; with the default colour
                // they keep their own values.
                if (!AccessorProfile.ByDefaultColor)
                {
                    this.ColorSettingControl.Color = AccessorProfile.Color;
                    this.ColorSettingControl.ColorOfText = AccessorProfile.TextColor;
                }

            }
        }

        void RegisterCss()
        {
            CssRegistration.Register("themev4.css");
        }

        /// <summary>
        /// Registers jQuery, the JSON plugin and the two settings scripts once per page, a startup
        /// script defining SPB_Resources with the yes and no texts, a startup call tying the
        /// read-only checkbox to the permission control, the delete confirmation, and onchange
        /// validators on the title, start and end dropdowns.
        /// </summary>
        void RegisterJavaScript()
        {
            System.Type csType = this.GetType();
            string jScriptKey;
            string jScriptUrl;

            jScriptKey = "jQueryScript";
            jScriptUrl = "/_layouts/15/ElriFen.Calendar/jquery-1.9.1.min.js";

            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(this.Page.GetType(), jScriptKey))
            {
                this.Page.ClientScript.RegisterClientScriptInclude(csType, jScriptKey, jScriptUrl);
            }

            jScriptKey = "jquery2Json";
            jScriptUrl = "/_layouts/15/ElriFen.Calendar/jquery.json-2.4.js";

            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(this.Page.GetType(), jScriptKey))
            {
                this.Page.ClientScript.RegisterClientScriptInclude(this.Page.GetType(), jScriptKey, jScriptUrl);
            }

            jScriptKey = "CalendarSettingScript";
            jScriptUrl = "/_layouts/15/ElriFen.Calendar/calendarsetting.js";

            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(csType, jScriptKey))
            {
                // Only the page's own scripts get the suffix from ProjectGlobal.AddVersionSuffix;
                // the jQuery files are registered by plain URL.
                jScriptUrl = ProjectGlobal.AddVersionSuffix(jScriptUrl);

                this.Page.ClientScript.RegisterClientScriptInclude(csType, jScriptKey, jScriptUrl);
            }

            jScriptKey = "SPB_Resources";
            if (!this.Page.ClientScript.IsStartupScriptRegistered(csType, jScriptKey))
            {
                this.Page.ClientScript.RegisterStartupScript(csType,
                    "SPB_Resources",
                    "SPB_Resources = {yes: '" + ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Yes) + "', no: '" + ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.No) + "'};",
                    true);
            }

            jScriptKey = "ReadonlyClickScript";

            if (!this.Page.ClientScript.IsStartupScriptRegistered(csType, jScriptKey))
            {
                this.Page.ClientScript.RegisterStartupScript(csType,
                    jScriptKey,
                    "SPB_BindPermissionSettingToReadonly('" + ReadOnlyCheckBox.ClientID + "', '" + this.PermissionSettingControl.ClientID + "');",
                    true);
            }

            jScriptKey = "CustomizeColorRule";
            jScriptUrl = "/_layouts/15/ElriFen.Calendar/customizecolorrule.js";

            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(csType, jScriptKey))
            {
                jScriptUrl = ProjectGlobal.AddVersionSuffix(jScriptUrl);

                this.Page.ClientScript.RegisterClientScriptInclude(csType, jScriptKey, jScriptUrl);
            }

            // Returning false when the user cancels the confirm stops the delete postback; the
            // doubled braces are string.Format escapes for literal '{' and '}'.
            string confirmJavaScript = string.Format("if(!confirm('{0}')){{return false;}};",
                                                    ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageConfirmDeleteCalendar));

            BottomDeleteButton.OnClientClick = confirmJavaScript;

            string listErrorMessageFormat = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageNoneColumnSelectionErrorFormat);
            // Option object shared by the three column validators: element references by client ID
            // plus four localized messages, of which the three 'none selected' texts come from one
            // format filled with each column's caption.
            string validateSelectionOption = string.Format(@"{{titleColumnList: document.getElementById('{0}'),
                                        stColumnList: document.getElementById('{1}'),
                                        etColumnList: document.getElementById('{2}'),
                                        titleLabel: document.getElementById('{3}'),
                                        stLabel: document.getElementById('{4}'),
                                        etLabel: document.getElementById('{5}'),
                                        noneTitleError: '{6}',
                                        noneStartError: '{7}',
                                        noneEndError: '{8}',
                                        sameColumnError: '{9}'}}",
                                                    ColumnTitleDropDownList.ClientID,
                                                    ColumnStartTimeDropDownList.ClientID,
                                                    ColumnEndTimeDropDownList.ClientID,
                                                    ColumnTitleErrorMessageLabel.ClientID,
                                                    ColumnStartTimeErrorMessageLabel.ClientID,
                                                    ColumnEndTimeErrorMessageLabel.ClientID,
                                                    string.Format(listErrorMessageFormat, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingColumnMappingColumnTitle)),
                                                    string.Format(listErrorMessageFormat, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingColumnMappingColumnStartTime)),
                                                    string.Format(listErrorMessageFormat, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingColumnMappingColumnEndTime)),
                                                    ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageReduplicateColumnSelection));

            // Each of the title, start and end dropdowns calls its own validator with this same
            // option object whenever it changes.
            confirmJavaScript = string.Format("javascript:SPB_SPListCalendarSetting_TitleSelectionValidate({0});", validateSelectionOption);
            ColumnTitleDropDownList.Attributes["onchange"] = confirmJavaScript;
            confirmJavaScript = string.Format("javascript:SPB_SPListCalendarSetting_StartReduplicateSelectionValidate({0});", validateSelectionOption);
            ColumnStartTimeDropDownList.Attributes["onchange"] = confirmJavaScript;
            confirmJavaScript = string.Format("javascript:SPB_SPListCalendarSetting_EndReduplicateSelectionValidate({0});", validateSelectionOption);
            ColumnEndTimeDropDownList.Attributes["onchange"] = confirmJavaScript;
        }

        /// <summary>
        /// Emits &lt;ClientID&gt;CallServer, which wraps the ASP.NET callback reference, and
        /// &lt;ClientID&gt;ReceiveServerData, which passes each response and its context object to
        /// SPB_SPListCalendarSetting_ReceiveServerData.
        /// </summary>
        void RegisterCallbackScript()
        {
            string controlId = this.ClientID;
            ClientScriptManager scriptMgr = this.Page.ClientScript;
            string serverDataReference = scriptMgr.GetCallbackEventReference(this, "arg", string.Format(@"{0}ReceiveServerData", controlId), "context");

            string callback = string.Format(@"function {0}CallServer(arg, context){{{1};}}", controlId, serverDataReference);
            scriptMgr.RegisterClientScriptBlock(GetType(), string.Format("{0}CallServer", controlId), callback, true);

            string received = string.Format(@"function {0}ReceiveServerData(arg, context){{SPB_SPListCalendarSetting_ReceiveServerData(arg, context);}}", controlId);
            scriptMgr.RegisterClientScriptBlock(GetType(), string.Format("{0}ReceiveServerData", controlId), received, true);

            // Formatted twice: this first pass fills in the client IDs and turns '{{{{' into '{{'
            // and '{{0}}' into '{0}', leaving a template; string.Format(paras, "SiteChanged") then
            // yields "{action: 'SiteChanged', ...}" as the context handed through to the receive
            // function. listPanel and folderPanel both refer to SourceListPanel.
            string paras = string.Format(@"{{{{action: '{{0}}',
                                                            listPanel: document.getElementById('{0}'), 
                                                            folderPanel: document.getElementById('{1}'),
                                                            titlePanel: document.getElementById('{2}'),
                                                            startTimePanel: document.getElementById('{3}'),
                                                            endTimePanel: document.getElementById('{4}'),
                                                            allDayPanel: document.getElementById('{5}'),
                                                            sourceList: document.getElementById('{6}'), 
                                                            listErrorLabel: document.getElementById('{7}'), 
                                                            nameErrorLabel: document.getElementById('{8}'), 
                                                            listIdTarget: document.getElementById('{9}'), 
                                                            fieldPickerPanel: document.getElementById('{10}'), 
                                                            candidatePanel: document.getElementById('{11}'), 
                                                            resultPanel: document.getElementById('{12}'), 
                                                            itemPickerId: '{13}', 
                                                            addControlId: '{14}', 
                                                            removeControlId: '{15}'}}}}",
                                        SourceListPanel.ClientID,
                                        SourceListPanel.ClientID,
                                        ColumnTitlePanel.ClientID,
                                        ColumnStartTimePanel.ClientID,
                                        ColumnEndTimePanel.ClientID,
                                        ColumnAllDayEventPanel.ClientID,
                                        SourceListDropDownList.ClientID,
                                        SourceListErrorMessageLabel.ClientID,
                                        ExistNameErrorMessageLabel.ClientID,
                                        SourceSiteDropDownList.ClientID,
                                        FieldPickerPanel.ClientID,
                                        FieldPicker.CandidateSelect.ClientID,
                                        FieldPicker.ResultSelect.ClientID,
                                        FieldPicker.ItemPicker.ClientID,
                                        FieldPicker.AddButton.ClientID,
                                        FieldPicker.RemoveButton.ClientID);

            // Before each callback the cached post data is reset and WebForm_InitCallback runs
            // again, so the request carries the form's current values, including dropdowns
            // refilled by earlier callbacks and the new selection.
            SourceSiteDropDownList.Attributes["onchange"] = 
                string.Format("__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{0}CallServer('{1}', {2});", controlId, "SiteChanged", string.Format(paras,"SiteChanged"));

            SourceListDropDownList.Attributes["onchange"] = 
                string.Format("__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{0}CallServer('{1}', {2});", controlId, "ListChanged", string.Format(paras, "ListChanged"));

            CustomizeColorSettingSection_Column.Attributes["onchange"] =
                string.Format("__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{0}CallServer('{1}', {2});", controlId, "ColumnChanged", string.Format(paras, "ColumnChanged"));

            string listErrorMessageFormat = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageNoneColumnSelectionErrorFormat);

            string validateSelectionOption = string.Format(@"{{sourceList: document.getElementById('{0}'),
                                        titleColumnList: document.getElementById('{1}'),
                                        stColumnList: document.getElementById('{2}'),
                                        etColumnList: document.getElementById('{3}'),
                                        sourceListLabel: document.getElementById('{4}'),
                                        titleLabel: document.getElementById('{5}'),
                                        stLabel: document.getElementById('{6}'),
                                        etLabel: document.getElementById('{7}'),
                                        noneTitleError: '{8}',
                                        noneStartError: '{9}',
                                        noneEndError: '{10}',
                                        sameColumnError: '{11}'}}",
                                                                            SourceListDropDownList.ClientID,
                                                                            ColumnTitleDropDownList.ClientID,
                                                                            ColumnStartTimeDropDownList.ClientID,
                                                                            ColumnEndTimeDropDownList.ClientID,
                                                                            SourceListErrorMessageLabel.ClientID,
                                                                            ColumnTitleErrorMessageLabel.ClientID,
                                                                            ColumnStartTimeErrorMessageLabel.ClientID,
                                                                            ColumnEndTimeErrorMessageLabel.ClientID,
                                                                            string.Format(listErrorMessageFormat, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingColumnMappingColumnTitle)),
                                                                            string.Format(listErrorMessageFormat, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingColumnMappingColumnStartTime)),
                                                                            string.Format(listErrorMessageFormat, ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageDataSourceSettingColumnMappingColumnEndTime)),
                                                                            ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageErrorMessageReduplicateColumnSelection));

            // The OK button never posts back: once the 'Submit' validation group and the column
            // checks pass it sends the Save callback, and 'return false' cancels the button's own
            // submit, so the save outcome arrives through the callback response.
            string confirmJavaScript = string.Format("if (Page_ClientValidate('Submit') && SPB_SPListCalendarSetting_Validate({0})){{__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{1}CallServer('{2}', {3});}} return false;",
                                                        validateSelectionOption,
                                                        controlId,
                                                        "Save",
                                                        string.Format(paras, "Save"));

            BottomOKButton.OnClientClick = confirmJavaScript;
        }

        /// <summary>
        /// Two-step breadcrumb: the main settings page, linked with the web part ID and URL in its
        /// query string, then this page's title with no link.
        /// </summary>
        void BuildPageNavigator()
        {
            NavigatorControl.AppendNavigatorItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageTitle), SPHttpUtility.UrlPathEncode(string.Format(PageUrlFormat, Web.Url, ProjectGlobal.ProjectName, MainSettingPage.PageName, ProjectGlobal.WebPartIdKey, WebPartId, ProjectGlobal.WebPartUrlKey, SPHttpUtility.UrlKeyValueEncode(WebPartUrl)), true));
            NavigatorControl.AppendNavigatorItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarSettingPageTitle), string.Empty);
        }

        /// <summary>
        /// New-calendar defaults are applied on each full render after Load, so they replace values
        /// bound earlier in the request; the delete button is hidden because no stored accessor
        /// exists yet.
        /// </summary>
        void SetCommonProperties()
        {
            if (IsNewCalendar)
            {
                ColorSettingControl.ByDefault = true;
                EnabledCheckBox.Checked = true;
                ReadOnlyCheckBox.Checked = false;
                BottomDeleteButton.Visible = false;
            }

            CalendarNameTextBox.Focus();
        }

        /// <summary>
        /// Colour rules can only compare choice, text, number and yes/no fields;
        /// InitColumnMappingList filters the rule column dropdown with this.
        /// </summary>
        bool CanCompare(SPField field)
        {
            return field is SPFieldChoice || field is SPFieldText || field is SPFieldNumber || field is SPFieldBoolean;
        }

        /// <summary>
        /// Shows only the value control whose ID equals id and clears both, so no value from the
        /// previous column carries over; an id matching neither hides both.
        /// </summary>
        void SwitchColorValueControlTo(string id)
        {
            CustomizeColorSettingSection_Input.Text = "";
            CustomizeColorSettingSection_Value.ClearSelection();
            CustomizeColorSettingSection_Input.Visible = id == CustomizeColorSettingSection_Input.ID;
            CustomizeColorSettingSection_Value.Visible = id == CustomizeColorSettingSection_Value.ID;
        }

        /// <summary>
        /// A list qualifies only if it is not hidden, has RequestAccessEnabled set, and uses one of
        /// the nine templates listed below.
        /// </summary>
        bool IsAvailableList(SPList list)
        {
            bool isAvailable = false;

            if (!list.Hidden && list.RequestAccessEnabled)
            {
                switch (list.BaseTemplate)
                {
                    case SPListTemplateType.GenericList:                    // Custom List
                    case SPListTemplateType.DocumentLibrary:                // Document Library
                    case SPListTemplateType.Announcements:                  // Announcements
                    case SPListTemplateType.Events:                         // Calendar List
                    case SPListTemplateType.Tasks:                          // Tasks List
                    case SPListTemplateType.XMLForm:                        // Form Library
                    case SPListTemplateType.GanttTasks:                     // Project Tasks List
                    case SPListTemplateType.TasksWithTimelineAndHierarchy:  // Tasks List with timeline
                    case SPListTemplateType.IssueTracking:                  // Issue Tracking
                        isAvailable = true;
                        break;
                    default:
                        break;
                }
            }

            return isAvailable;
        }

        /// <summary>
        /// Enumerates the given web's lists under elevated privileges and keeps those that qualify
        /// and whose items the current user can view; the user and site are captured before
        /// elevation, so the view check is made for the page's user.
        /// </summary>
        List<SPList> GetAvailableLists(SPWeb web)
        {
            List<SPList> availableLists = new List<SPList>();
            var currentUser = this.Web.CurrentUser;
            var delegateSite = this.Site;

            SecurityUtility.RunWithElevatedPrivileges(delegate
            {
                foreach (SPList list in delegateSite.OpenWeb(web.ID).Lists)
                {
                    if (IsAvailableList(list) && ProjectGlobal.CanUserViewItems(currentUser, list))
                    {
                        availableLists.Add(list);
                    }
                }
            });

            return availableLists;
        }

        /// <summary>
        /// Fallback for an existing calendar whose list was not among the offered lists: opens the
        /// profile's site by CurrentWebUrl without elevation, then its web by saved ID or the
        /// site's default web when the ID is empty, and resolves the list by URL. Failures are
        /// traced and leave selectedList null; the web is disposed in finally and the site by
        /// using.
        /// </summary>
        void GetCurrentSourceList()
        {
            using (SPSite site = new SPSite(this.AccessorProfile.CurrentWebUrl))
            {
                SPWeb web = null;

                try
                {
                    if (AccessorProfile.WebId != Guid.Empty)
                    {
                        web = site.OpenWeb(AccessorProfile.WebId);
                    }
                    else
                    {
                        web = site.OpenWeb();
                    }

                    selectedList = web.GetList(ProjectGlobal.GetListRelativeUrl(AccessorProfile.ListUrl, web.ServerRelativeUrl));
                }
                catch (Exception ex)
                {
                    ProjectGlobal.WriteTrace(ex);
                }
                finally
                {
                    if (web != null)
                    {
                        web.Dispose();
                    }
                }
            }
        }

        #endregion

    }
}
