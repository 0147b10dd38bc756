/*
 * Hosts a calendar web part on a SharePoint page and answers the asynchronous calls that its
 * client script sends back. OnInit gets the license state. When the license is valid, it loads the
 * stored calendar profile, refreshes each data source's form URLs, saves the profile and narrows
 * the sources into availableAccessorProfiles. CreateChildControls builds the license notice,
 * toolbar, event editor, creation mark and calendar from that one profile and source list.
 * OnPreRender wires the client callback functions and script includes, and Render writes the
 * startup scripts and per-source colour styles after the controls. RaiseCallbackEvent dispatches
 * on the argument's prefix and leaves its reply in result for GetCallbackResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using ElriFen.Calendar.Model;
using ElriFen.Calendar.WebControls;
using ElriFen.License;
using ElriFen.SharePoint.Security;

namespace ElriFen.Calendar
{
    /// <summary>
    /// Implements ICallbackEventHandler, so a client callback reaches RaiseCallbackEvent with the
    /// argument string, and the string left in result is then returned through GetCallbackResult;
    /// ToolboxItemAttribute(false) keeps the class out of the designer toolbox.
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class CalendarWebPart : Microsoft.SharePoint.WebPartPages.WebPart, ICallbackEventHandler
    {
        #region Reference

        #region Control

        /// <summary>
        /// Created last in CreateChildControls whenever the page is neither in design mode nor in
        /// preview, even when the license is not valid, so the form digest is rendered in every
        /// live view.
        /// </summary>
        protected Microsoft.SharePoint.WebControls.FormDigest FormDigest;

        /// <summary>
        /// Always added first among the child controls; whether it shows, and which message and
        /// link it carries, come entirely from licenseUtil.
        /// </summary>
        protected ElriFen.License.LicenseControl LicenseStatusControl;

        /// <summary>
        /// Container with the spb-calendarrollup class that holds, in order, the editor panel, the
        /// creation mark, the calendar and the event bar panel.
        /// </summary>
        protected System.Web.UI.WebControls.Panel OutterPanel;

        protected System.Web.UI.HtmlControls.HtmlGenericControl CalendarPanel;

        /// <summary>
        /// Toolbar built in CreateChildControls; its MoveToDate and CalendarViewChanged scripts are
        /// filled in later by RegisterCallbackScript during OnPreRender, so they are empty until
        /// then.
        /// </summary>
        protected ElriFen.Calendar.WebControls.CalendarToolBarControl CalendarBar;

        /// <summary>
        /// SPBCalendar 控件
        /// </summary>
        protected ElriFen.Calendar.WebControls.SPBCalendar Calendar;

        /// <summary>
        /// Empty panel with the eventbarContainer class, added last inside OutterPanel.
        /// </summary>
        protected System.Web.UI.WebControls.Panel EventBarPanel;

        /// <summary>
        /// Its ClientID is sent to the client as creatorContainer by GetCalendarContext.
        /// </summary>
        protected System.Web.UI.WebControls.Panel EventEditorPanel;

        /// <summary>
        /// SaveEvent reads the chosen accessor, title, times and all-day flag back from this
        /// control. OnLoad calls EnsureChildControls, which creates it before RaiseCallbackEvent
        /// can use it.
        /// </summary>
        protected ElriFen.Calendar.WebControls.EventEditControl EventEditor;

        /// <summary>
        /// Its ClientID with "_Container" appended is sent to the client as creationmark.
        /// </summary>
        protected ElriFen.Calendar.WebControls.EventCreationMark NewItemMark;

        #endregion Control

        #endregion Reference

        #region Private Members

        /// <summary>
        /// Data sources the toolbar, event editor, calendar, client context and callback handlers
        /// all share. The same list instance is handed to each, so Enabled flags changed in
        /// RaiseCallbackEvent are on the objects they hold. It stays empty when the license is
        /// invalid or the profile has no sources.
        /// </summary>
        private List<CalendarAccessorProfileBase> availableAccessorProfiles = new List<CalendarAccessorProfileBase>();
        /// <summary>
        /// Reply buffer for the current callback. It starts empty, each handler overwrites it, and
        /// GetCallbackResult returns it unchanged, so a call that sets nothing answers with an
        /// empty string.
        /// </summary>
        private string result = string.Empty;
        /// <summary>
        /// Lazily filled cache behind the RegionalSettings property; it is null until that property
        /// is first read.
        /// </summary>
        private SPRegionalSettings regionalSettings;
        /// <summary>
        /// Set as a side effect of GenerateContextInfo; it holds the context object that was last
        /// serialized to the client.
        /// </summary>
        private CalendarContext calendarContext;
        /// <summary>
        /// Server-relative list path given to the default source built by
        /// BuildDefaultAccessorProfile.
        /// </summary>
        private static readonly string DefaultCalendarListUrl = "/Lists/Calendar";
        /// <summary>
        /// Set at the end of OnInit outside design mode. When the web part sits in a
        /// WebPartPreview, OnLoad, CreateChildControls, OnPreRender and Render all skip the
        /// calendar.
        /// </summary>
        private bool parentIsWebPartPreview;

        /// <summary>
        /// ElriFen License Utility
        /// </summary>
        private LicenseUtilityEx licenseUtil;

        /// <summary>
        /// Fixed date with a midnight time part; GetReginalSettingScript formats it as a time in
        /// the site's 12 or 24 hour pattern to produce the client's beginningTime string.
        /// </summary>
        private static DateTime beginningOfDay = new DateTime(2011, 1, 20);

        #endregion Private Members

        #region Properties

        /// <summary>
        /// Stored with shared personalization, so every user of the page sees the same value.
        /// </summary>
        [System.Web.UI.WebControls.WebParts.Personalizable(System.Web.UI.WebControls.WebParts.PersonalizationScope.Shared)]
        public string ProfileInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Not personalized; OnInit rebuilds it on every request through InitCalendarProfile. That
        /// method leaves an empty CalendarProfile instead of null when nothing is stored.
        /// </summary>
        public CalendarProfile Profile
        {
            get;
            set;
        }

        /// <summary>
        /// Stored with shared personalization, like ProfileInfo.
        /// </summary>
        [System.Web.UI.WebControls.WebParts.Personalizable(System.Web.UI.WebControls.WebParts.PersonalizationScope.Shared)]
        public string Subject
        {
            get;
            set;
        }

        /// <summary>
        /// 表示Web Part中默认的视图
        /// </summary>
        public CalendarViewType DefaultViewType
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the current context's regional settings on first use and reuses them for the rest
        /// of the request.
        /// </summary>
        private SPRegionalSettings RegionalSettings
        {
            get
            {
                if (regionalSettings == null)
                {
                    regionalSettings = SPContext.Current.RegionalSettings;
                }
                return regionalSettings;
            }
        }

        /// <summary>
        /// True when the page form is in Edit mode or the browser design mode flag is set; it
        /// decides whether Render queues the startup script and is passed to the calendar.
        /// </summary>
        internal bool PageIsEditMode
        {
            get
            {
                return SPContext.Current.FormContext.FormMode == Microsoft.SharePoint.WebControls.SPControlMode.Edit || BrowserDesignMode;
            }
        }

        /// <summary>
        /// Requires that the part is not in preview and the license is valid, plus any one of three
        /// things: the user may manage the web part, the page is in edit mode, or the current file
        /// is checked out. For example, a valid license with a checked-out page still grants the
        /// menu to a user without manage rights.
        /// </summary>
        internal bool HasPermissionToViewSysMenu
        {
            get
            {
                return !parentIsWebPartPreview
                        && licenseUtil.LicenseValid
                        && (CalendarUtility.DoesUserHaveManageWebPartPermission(Profile, SPContext.Current.Web)
                        || PageIsEditMode
                        || (SPContext.Current.File != null
                        && SPContext.Current.File.CheckOutType != SPFile.SPCheckOutType.None));
            }
        }

        #endregion Properties

        #region Life Cycle

        /// <summary>
        /// The license check has to come first because every later step reads licenseUtil. The
        /// profile and source list are loaded only with a valid license, before the preview flag is
        /// known.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // In design mode nothing runs, leaving licenseUtil null; later life-cycle methods test
            // DesignMode before they read it.
            if (!DesignMode)
            {
                ManageLicense();
                if (licenseUtil.LicenseValid)
                {
                    InitCalendarProfile();
                    FilterCalendarAccessor();
                }
                // Computed after the profile is loaded, so profile loading and saving also happen
                // when the part is shown in a preview.
                parentIsWebPartPreview = Parent is Microsoft.SharePoint.WebPartPages.WebPartPreview;
            }
        }

        /// <summary>
        /// Building the child controls here, rather than waiting for rendering, makes Calendar and
        /// EventEditor exist before RaiseCallbackEvent runs in the same request.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!DesignMode
                && !parentIsWebPartPreview
                && licenseUtil.LicenseValid)
            {
                EnsureChildControls();
            }
        }

        /// <summary>
        /// Builds the live control tree only outside design mode and preview. The license notice
        /// and form digest are always added, while the toolbar and calendar controls are added only
        /// with a valid license.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            if (!DesignMode && !parentIsWebPartPreview)
            {
                // Drops whatever the base class created so that the tree holds exactly the
                // controls added below.
                Controls.Clear();

                LicenseStatusControl = new LicenseControl();
                LicenseStatusControl.Style[HtmlTextWriterStyle.BorderStyle] = "solid";
                LicenseStatusControl.Style[HtmlTextWriterStyle.BorderWidth] = "1px 0px";
                LicenseStatusControl.Visible = licenseUtil.ShowLicenseManagementMessage;
                LicenseStatusControl.DisplayMode = licenseUtil.LicenseMessageDisplayMode;
                LicenseStatusControl.LicenseMesssage = licenseUtil.LicenseManagementMessage;
                LicenseStatusControl.LicenseLinkUrl = licenseUtil.LicensePageUrl;
                Controls.Add(LicenseStatusControl);

                if (licenseUtil.LicenseValid)
                {

                    CalendarBar = new CalendarToolBarControl();
                    CalendarBar.WebPartId = this.ID;
                    CalendarBar.LicenseUrl = licenseUtil.LicensePageUrl;
                    CalendarBar.NeedShowPrint = Profile.BasicSetting.ShowPrint;
                    CalendarBar.NeedShowFilter = Profile.BasicSetting.ShowDataSourceFilter;
                    // With Agenda as the default view, the mode comes from
                    // ProjectGlobal.getAgendaViewShowModeFromCookie, falling back to the profile's
                    // AgendViewShowMode when that is null. ByDay maps to AgendaDay, ByWeek to
                    // AgendaWeek and any other value to Agenda. The same mapping is repeated for
                    // the calendar below and in RaiseCallbackEvent, so all three must stay in
                    // step.
                    if (Profile.BasicSetting.DefaultView == CalendarViewType.Agenda)
                    {
                        var viewshow = ProjectGlobal.getAgendaViewShowModeFromCookie() ?? Profile.BasicSetting.AgendViewShowMode;
                        CalendarBar.ViewType = viewshow == AgendViewShow.ByDay ? CalendarViewType.AgendaDay
                                                : (viewshow == AgendViewShow.ByWeek ? CalendarViewType.AgendaWeek
                                                    : CalendarViewType.Agenda);
                    }
                    else
                    {
                        CalendarBar.ViewType = Profile.BasicSetting.DefaultView;
                    }
                    // The toolbar gets the profile's basic settings together with the narrowed
                    // source list, not the full profile list.
                    CalendarBar.SetDataSourceCalendars(Profile.BasicSetting, availableAccessorProfiles);
                    #region DataSettings

                    // The current page URL, encoded as a query value.
                    CalendarBar.CrollupUrl = SPHttpUtility.UrlKeyValueEncode(Page.Request.Url.ToString());
                    // Evaluated once here; a later change in permission or edit mode during the
                    // request does not reach the toolbar.
                    CalendarBar.UserHasPermissionToViewSysMenu = HasPermissionToViewSysMenu;

                    #endregion DataSettings
                    Controls.Add(CalendarBar);

                    OutterPanel = new Panel();
                    OutterPanel.CssClass = "spb-calendarrollup";
                    OutterPanel.ID = "OutterPanel";
                    Controls.Add(OutterPanel);

                    EventEditorPanel = new Panel();
                    EventEditorPanel.ID = "EventEditorPanel";
                    EventEditorPanel.CssClass = "spb-eventeditor";
                    OutterPanel.Controls.Add(EventEditorPanel);

                    // The event editor that the renderEventEditor and saveEvent callbacks draw and read, offering the
                    // calendars the user may add events to.
                    EventEditor = new EventEditControl();
                    EventEditor.ID = "EventEditor";
                    EventEditor.SetCalendarAccessors(availableAccessorProfiles);
                    EventEditorPanel.Controls.Add(EventEditor);

                    NewItemMark = new EventCreationMark();
                    OutterPanel.Controls.Add(NewItemMark);

                    Calendar = new SPBCalendar();
                    Calendar.ID = "SPBCalendar";
                    Calendar.RegionalSettings = RegionalSettings;
                    Calendar.Profile = Profile;
                    // Date options are built from the site's regional settings and calendar type,
                    // with the current user's current time as the reference date, formatted in the
                    // current culture.
                    Calendar.DateOptions = CalendarUtility.CreateDateOptions(
                        RegionalSettings,
                        (SPCalendarType)RegionalSettings.CalendarType,
                        DateTimeUtility.CurrentUserNow.ToString(CultureInfo.CurrentCulture));
                    // Same agenda mapping as for the toolbar, so the toolbar and calendar open on
                    // the same view.
                    if (Profile.BasicSetting.DefaultView == CalendarViewType.Agenda)
                    {
                        var viewshow = ProjectGlobal.getAgendaViewShowModeFromCookie() ?? Profile.BasicSetting.AgendViewShowMode;
                        Calendar.ViewType = viewshow == AgendViewShow.ByDay ? CalendarViewType.AgendaDay
                                                : (viewshow == AgendViewShow.ByWeek ? CalendarViewType.AgendaWeek
                                                    : CalendarViewType.Agenda);
                    }
                    else
                    {
                        Calendar.ViewType = Profile.BasicSetting.DefaultView;
                    }
                    Calendar.ServiceUrl = CalendarUtility.GetServiceUrl(SPContext.Current.Web);
                    Calendar.AccessorProfiles = availableAccessorProfiles;
                    // Loads the filter conditions through CalendarUtility.GetContitionsFromCookie
                    // using a cookie ID derived from this web part's ID, so two calendars on one
                    // page keep separate filters.
                    Calendar.EventManager.Conditions = CalendarUtility.GetContitionsFromCookie(Page.Request, CalendarUtility.GetFilterCookieID(this.ID));
                    OutterPanel.Controls.Add(Calendar);

                    EventBarPanel = new Panel();
                    EventBarPanel.ID = "EventBarPanel";
                    EventBarPanel.CssClass = "eventbarContainer";
                    OutterPanel.Controls.Add(EventBarPanel);
                }


                // Placed outside the license check, so the digest is present even when only the
                // license notice is shown.
                FormDigest = new Microsoft.SharePoint.WebControls.FormDigest();
                this.Controls.Add(FormDigest);
            }
        }

        /// <summary>
        /// Outside design mode, the standard web part menu is built through the base class; in
        /// design mode no menu is built.
        /// </summary>
        public override void CreateWebPartMenu()
        {
            if (!DesignMode)
            {
                base.CreateWebPartMenu();
            }
        }

        /// <summary>
        /// Everything, including base.OnPreRender, is skipped in design mode. The callback wiring
        /// needs Calendar and CalendarBar, so it runs only when they were built, meaning not in
        /// preview and with a valid license.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (!DesignMode)
            {
                base.OnPreRender(e);
                if (!parentIsWebPartPreview
                    && licenseUtil.LicenseValid)
                {
                    // Refreshes the calendar's edit flag in case the page mode differs from when
                    // the control was built.
                    Calendar.PageIsEditMode = PageIsEditMode;
                    RegisterCallbackScript();
                    RegisterJavaScript();
                }
            }
        }

        /// <summary>
        /// base.Render writes the child controls first, then the scripts and styles follow them in
        /// the output. Preview writes an image instead of the calendar, and design mode appends the
        /// localized description.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            if (!DesignMode)
            {
                // 在设置页面预览结果时，不需要显示日历页面。
                if (!parentIsWebPartPreview)
                {
                    if (licenseUtil.LicenseValid)
                    {
                        // The scripts run in the order SPB.SPWebSetting, SPB.resources,
                        // SPB.reginalSetting and then SPB_RegisterCalendarWebPart with the
                        // calendar's client ID and context object, so the globals exist before
                        // registration.
                        string pageLoadScript = string.Format(
                                                "<script type=\"text/javascript\">{4};{3};{2};SPB_RegisterCalendarWebPart('{0}',{1});</script>",
                                                Calendar.ClientID,
                                                GetCalendarContext(),
                                                GetReginalSettingScript(),
                                                GetResourceSettingScript(),
                                                GetSPWebContext());
                        writer.Write(pageLoadScript);
                        // Profile is non-null whenever the license is valid, because
                        // InitCalendarProfile substitutes an empty profile, so this check does not
                        // normally fail here.
                        if (Profile != null)
                        {
                            #region Render Colors

                            // Format template: {0} is the source ID used in the cN class, {1} the
                            // background, {2} the border and {3} the text colour. Doubled braces
                            // become literal CSS braces.
                            string eventTemplateStyle = @".ms-acal-default-hover.c{0}{{background-color: {1}; border: solid 1px {2};}} .ms-acal-selected.ms-acal-default-hover.c{0}{{border: solid 1px black;}}
                                         .ms-acal-item.etb.c{0}{{background-color: {1};}}
                                         .ms-acal-item.etb.c{0} .ms-acal-sdiv, .ms-acal-item.etb.c{0} .ms-acal-mdiv, .ms-acal-item.etb.c{0} .ms-acal-ddiv{{color:{3};}}
                                         .ms-acal-item.etb.c{0} .ms-acal-sdiv a span, .ms-acal-item.etb.c{0} .ms-acal-mdiv a span,.ms-acal-item.etb.c{0} .ms-acal-ddiv a span{{color:{3};}}";
                            StringBuilder colorStyleBuilder = new StringBuilder();
                            // Walks the full profile source list, not availableAccessorProfiles,
                            // so sources that were filtered out still get colour rules. A source
                            // whose MixinBasicSettingColor returns null gets no rule.
                            foreach (CalendarAccessorProfileBase profile in Profile.AccessorProfiles)
                            {
                                var mixin = profile.MixinBasicSettingColor(Profile.BasicSetting);
                                if (mixin != null)
                                {
                                    colorStyleBuilder.AppendFormat(
                                        eventTemplateStyle,
                                        profile.ID.ToString(),
                                        mixin.BackgroundColor,
                                        mixin.BorderColor,
                                        mixin.FrontColor);
                                }
                            }
                            // 修复Agenda模式下url换行的问题
                            colorStyleBuilder.AppendLine(".spb-agenda-text div {white-space:normal;}");
                            // The collected rules, plus the fixed agenda wrapping rule, are
                            // written as one style block after the calendar's markup.
                            writer.Write(string.Format("<style type=\"text/css\">{0}</style>", colorStyleBuilder.ToString()));

                            #endregion Render Colors
                        }
                        #region Classic mode

                        // Outside edit mode, a startup script registered under one key calls
                        // StartCreatCalendarWebParts on document ready, so several web parts on a
                        // page share a single registration.
                        if (!PageIsEditMode)
                        {
                            string startupScript = @"spbCR(document).ready(function(){StartCreatCalendarWebParts();});";
                            ScriptManager.RegisterStartupScript(Page, GetType(), "StartCreatCalendarWebParts", startupScript, true);
                        }
                        #endregion Classic mode
                    }
                }
                else
                {
                    // Static picture of the calendar shown in the web part preview.
                    writer.Write("<img src=\"/_layouts/15/images/ElriFen.Calendar/calendarrollupview.png\" alt=\"\" />");
                }
            }
            else
            {
                // Design mode shows only the localized web part description after the base
                // rendering.
                writer.Write(ProjectGlobal.ResourceManager.Common.GetText(ResourceKey.WebPartDescription));
            }
        }

        /// <summary>
        /// Returns whatever RaiseCallbackEvent last stored. An empty argument or a general failure
        /// leaves the empty string.
        /// </summary>
        public string GetCallbackResult()
        {
            return result;
        }

        /// <summary>
        /// Dispatch uses StartsWith and the first match wins, in the order renderEventEditor,
        /// saveEvent, deleteEvent, refreshView, updateEvent. Any other non-empty argument is taken
        /// as a view change. EventException messages are sent back as "error=" text, while other
        /// exceptions are only traced.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            try
            {
                Calendar.EventManager.Conditions = CalendarUtility.GetContitionsFromCookie(Page.Request, CalendarUtility.GetFilterCookieID(this.ID));
                if (!string.IsNullOrEmpty(eventArgument))
                {
                    if (eventArgument.StartsWith("renderEventEditor"))
                    {
                        RenderEventEditor(eventArgument);
                    }
                    else if (eventArgument.StartsWith("saveEvent"))
                    {
                        SaveEvent();
                    }
                    else if (eventArgument.StartsWith("deleteEvent"))
                    {
                        DeleteEvent(eventArgument);
                    }
                    else if (eventArgument.StartsWith("refreshView"))
                    {
                        GetAllDatas(eventArgument);
                    }
                    else if (eventArgument.StartsWith("updateEvent"))
                    {
                        UpdateEvent(eventArgument);
                    }
                    else
                    {
                        // Expected form is "viewType,date" or, from the toolbar handler,
                        // "viewType,date,id1;id2;...,filterCalendarsOnView". An unknown view name
                        // makes Enum.Parse throw into the general catch, which leaves result
                        // unchanged.
                        string[] argumentParts = eventArgument.Split(new[] { ',' });
                        CalendarViewType viewType = (CalendarViewType)Enum.Parse(typeof(CalendarViewType), argumentParts[0]);
                        string selectedDateString = argumentParts[1];

                        // Source filtering happens only with exactly four parts, an agenda view
                        // type and the literal filterCalendarsOnView marker. Other views keep
                        // their Enabled flags as they are.
                        if (argumentParts.Length == 4)
                        {
                            if (viewType == CalendarViewType.Agenda || viewType == CalendarViewType.AgendaWeek || viewType == CalendarViewType.AgendaDay)
                            {
                                if (argumentParts[3] == "filterCalendarsOnView")
                                {
                                    var ids = argumentParts[2].Split(new[] { ';' });
                                    // Every shared source is disabled first, and only the IDs sent
                                    // by the client are enabled again. An empty ID list therefore
                                    // leaves all sources disabled.
                                    availableAccessorProfiles.ForEach(p =>
                                    {
                                        p.Enabled = false;
                                    });
                                    for (int index = 0; index < ids.Length; index++)
                                    {
                                        // Only parts that split into five pieces on '-', the
                                        // hyphen layout of a GUID, are parsed. This skips the
                                        // empty string produced when the client has no visible
                                        // sources, and IDs not in the list are ignored.
                                        if (ids[index].Split(new[] { '-' }).Length == 5)
                                        {
                                            var accessor = availableAccessorProfiles.SingleOrDefault(p => p.ID == new Guid(ids[index]));
                                            if (accessor != null)
                                            {
                                                accessor.Enabled = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Any agenda view the client sends is replaced by the current agenda mode.
                        // For example, "Agenda" becomes AgendaWeek when the stored or fallback
                        // mode is ByWeek.
                        if (viewType == CalendarViewType.Agenda || viewType == CalendarViewType.AgendaWeek || viewType == CalendarViewType.AgendaDay)
                        {
                            var viewshow = ProjectGlobal.getAgendaViewShowModeFromCookie() ?? Profile.BasicSetting.AgendViewShowMode;
                            viewType = viewshow == AgendViewShow.ByDay ? CalendarViewType.AgendaDay
                                                    : (viewshow == AgendViewShow.ByWeek ? CalendarViewType.AgendaWeek
                                                        : CalendarViewType.Agenda);
                        }
                        // Date options here use the client's date string rather than the user's
                        // current time, so the view is built around the requested date.
                        DateOptions dateOption = CalendarUtility.CreateDateOptions(
                            RegionalSettings,
                            (SPCalendarType)RegionalSettings.CalendarType,
                            selectedDateString);
                        SimpleDate selectedDate = CalendarUtility.ConvertToSimpleDate(
                            selectedDateString,
                            dateOption);
                        string[] info = new string[4];
                        // The same date part is parsed with the invariant culture; it is used only
                        // to fill the year, month and day of the navigator info.
                        DateTime selectedTime = Convert.ToDateTime(argumentParts[1], CultureInfo.InvariantCulture);
                        string[] calendarInfos = CalendarUtility.GenerateCalendarNavigatorInfo(
                            regionalSettings,
                            dateOption,
                            viewType,
                            selectedDateString);
                        // The month is sent zero-based for the client, so March (3) is sent as
                        // "2".
                        info[0] = calendarInfos[2];
                        info[1] = selectedTime.Year.ToString();
                        info[2] = (selectedTime.Month - 1).ToString();
                        info[3] = selectedTime.Day.ToString();

                        Calendar.PageIsEditMode = PageIsEditMode;
                        // The reply has seven fields joined by "=$=": the echoed date string, the
                        // calendar HTML, the numeric view type, the navigator text, the year, the
                        // zero-based month and the day.
                        result = string.Format("{0}=$={1}=$={2}=$={3}=$={4}=$={5}=$={6}",
                            argumentParts[1],
                            Calendar.GetContent(RegionalSettings, dateOption, viewType, selectedDate, Profile, true),
                            (int)viewType,
                            info[0],
                            info[1],
                            info[2],
                            info[3]);
                    }
                }
            }
            catch (ElriFen.Calendar.CalendarException.EventException ex)
            {
                result = "error=" + ex.Message;
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }
        }

        #endregion Life Cycle

        #region Private Methods

        #region Initialize

        /// <summary>
        /// Stores the license helper for the current web; every later life-cycle step depends on it
        /// being set here during OnInit.
        /// </summary>
        private void ManageLicense()
        {
            licenseUtil = ProjectGlobal.GetLicenseUtil(SPContext.Current.Web);
        }

        /// <summary>
        /// Each include is keyed so that several web parts on one page add a script only once. The
        /// tooltip, shared and calendar scripts get a suffix from ProjectGlobal.AddVersionSuffix,
        /// while the jQuery include is registered with its plain URL.
        /// </summary>
        private void RegisterJavaScript()
        {
            Type type = this.GetType();
            string scriptKey = "jQueryScript";
            string scriptUrl = "/_layouts/15/ElriFen.Calendar/jquery-1.9.1.min.js";
            // This check uses the page's type, while the registration below uses this control's
            // type.
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(Page.GetType(), scriptKey))
            {
                Page.ClientScript.RegisterClientScriptInclude(type, scriptKey, scriptUrl);
            }

            scriptKey = "tooltip.js";
            scriptUrl = "/_layouts/15/ElriFen.Calendar/tooltip.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, scriptKey))
            {
                scriptUrl = ElriFen.Calendar.ProjectGlobal.AddVersionSuffix(scriptUrl);
                Page.ClientScript.RegisterClientScriptInclude(type, scriptKey, scriptUrl);
            }

            scriptKey = "elrifen.js";
            scriptUrl = "/_layouts/15/ElriFen.Calendar/elrifen.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, scriptKey))
            {
                scriptUrl = ElriFen.Calendar.ProjectGlobal.AddVersionSuffix(scriptUrl);
                Page.ClientScript.RegisterClientScriptInclude(type, scriptKey, scriptUrl);
            }

            scriptKey = "CalendarWebPartScript";
            scriptUrl = "/_layouts/15/ElriFen.Calendar/calendarwebpart.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, scriptKey))
            {
                scriptUrl = ElriFen.Calendar.ProjectGlobal.AddVersionSuffix(scriptUrl);
                Page.ClientScript.RegisterClientScriptInclude(type, scriptKey, scriptUrl);
            }
        }

        /// <summary>
        /// Emits an SPB.SPWebSetting assignment carrying the current web's URL for client code.
        /// </summary>
        private string GetSPWebContext()
        {
            return string.Format("SPB.SPWebSetting = {{webUrl: '{0}'}}", SPContext.Current.Web.Url);
        }

        /// <summary>
        /// Builds the object literal passed to SPB_RegisterCalendarWebPart: the toolbar, calendar,
        /// creation mark and editor container client IDs, the unique and plain web part IDs,
        /// delayLoad set to true, the serialized context and the serialized basic settings. It
        /// reads control ClientIDs, so it must run after CreateChildControls.
        /// </summary>
        private string GetCalendarContext()
        {
            return string.Format(@"{{toolbarID:'{0}',
                                     calendarViewID:'{1}',
                                     context:{2},
                                     creationmark:'{3}_Container',
                                     delayLoad: true,
                                     webpartUniqueID:'{4}',
                                     creatorContainer:'{5}',
                                     webPartID:'{6}',
                                     basicSetting:{7}}}",
                                CalendarBar.ClientID,
                                Calendar.ClientID,
                                GenerateContextInfo(),
                                NewItemMark.ClientID,
                                this.UniqueID,
                                EventEditorPanel.ClientID,
                                this.ID,
                                JsonSerializer<BasicSettingProfile>.Serialize(this.Profile.BasicSetting));
        }

        /// <summary>
        /// 注册回调事件
        /// </summary>
        private void RegisterCallbackScript()
        {
            // Defines two client functions named after this part's ClientID: CallServer, which
            // wraps the ASP.NET callback reference, and ReceiveServerData, which forwards replies
            // to SPB_CalendarWebPart_ReceiveServerData. The per-ID names let several calendars
            // share one page.
            string controlId = this.ClientID;
            ClientScriptManager cm = this.Page.ClientScript;
            string reference = cm.GetCallbackEventReference(this, "arg", string.Format("{0}ReceiveServerData", controlId), "context");
            string script = string.Format("function {0}CallServer(arg, context){{{1};}}", controlId, reference);
            cm.RegisterClientScriptBlock(this.GetType(), string.Format("{0}CallServer", controlId), script, true);

            string receiveScript = string.Format("function {0}ReceiveServerData(arg, context){{SPB_CalendarWebPart_ReceiveServerData(arg, context);}}", controlId);
            cm.RegisterClientScriptBlock(this.GetType(), string.Format("{0}ReceiveServerData", controlId), receiveScript, true);

            // The toolbar script clears the cached form post data and calls WebForm_InitCallback,
            // which gathers the form values again before each call. It then shows the update
            // notice and sends "view,date,visible source IDs,filterCalendarsOnView" together with
            // a ChangeDate context naming the calendar panel.
            string moveToDateEventHandler = string.Format(
                                            "function (viewType, selectedDate){{" +
                                            "__theFormPostData = '';" +
                                            "__theFormPostCollection = new Array();" +
                                            "WebForm_InitCallback();" +
                                            "SPB.ShowUpdateViewNotify();" +
                                            "{0}CallServer(viewType + ',' + selectedDate+','+Object.keys(SPB.spbCalendars['{2}'].showingAccessors).join(';')+',filterCalendarsOnView', {1});}}",
                                            controlId,
                                            "{ 'action': 'ChangeDate', 'calendarPnl': '" + Calendar.ClientID + "' }",
                                            Calendar.ClientID);
            // The same handler serves both date moves and view changes, so both go through the
            // default branch of RaiseCallbackEvent.
            CalendarBar.MoveToDate = moveToDateEventHandler;
            CalendarBar.CalendarViewChanged = moveToDateEventHandler;
        }

        /// <summary>
        /// Emits SPB.reginalSetting with the lower-cased midnight time string, the AM and PM
        /// designators, and the work day start and end. The start and end values are divided by 60
        /// with integer division, so 480 gives 8 and 510 also gives 8.
        /// </summary>
        private object GetReginalSettingScript()
        {
            return string.Format(@"SPB.reginalSetting = {{beginningTime: '{0}',
                                                                                         am: '{1}',
                                                                                         pm: '{2}',
                                                                                         workDayStartHour:{3},
                                                                                         workDayEndHour:{4}}}",
                                                                                        Calendar.DateOptions.GetTimeStringFromPattern(beginningOfDay, RegionalSettings.Time24).ToLower(),
                                                                                        RegionalSettings.AM,
                                                                                        RegionalSettings.PM,
                                                                                        RegionalSettings.WorkDayStartHour / 60,
                                                                                        RegionalSettings.WorkDayEndHour / 60);
        }

        /// <summary>
        /// Emits SPB.resources with 18 localized strings bound in order to placeholders 0 to 17.
        /// The client looks these keys up by name, so their spelling must stay as written,
        /// including loadingCalendarNotity.
        /// </summary>
        private object GetResourceSettingScript()
        {
            return CalendarFilterSettingPage.JsFormat(@"SPB.resources = {{allDayEventFrom: '{0}',
                                                                          allDayEventTo: '{1}',
                                                                          nextMonthText:'{2}',
                                                                          preMonthText:'{3}',
                                                                          nextWeekText:'{4}',
                                                                          preWeekText:'{5}',
                                                                          nextDayText:'{6}',
                                                                          preDayText:'{7}',
                                                                          moreItemSingle:'{8}',
                                                                          moreItemMulti:'{9}',
                                                                          collapseText:'{10}',
                                                                          loadingCalendarNotity:'{11}',
                                                                          deleteEventConfirm:'{12}',
                                                                          recurrenceExceTitle:'{13}',
                                                                          recurrenceTitle:'{14}',
                                                                          requiredField:'{15}',
                                                                          editEvent:'{16}',
                                                                          deleteEvent:'{17}'}}",
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAllDayEventFrom),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAllDayEventTo),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlNextMonthText),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrevMonthText),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlNextWeekText),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrevWeekText),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlNextDayText),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrevDayText),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewMoreItemSingle),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewMoreItemMulti),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewCollapseText),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewLoadingCalendarNotify),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewDeleteEventConfirmText),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlRecurrenceExceptionEventTitle),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlRecurrenceEventTitle),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewRequiredFieldErrorText),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EditEvent),
                                                                          ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.DeleteEvent));
        }

        /// <summary>
        /// Serializes a fresh CalendarContext built from the narrowed sources, the profile's basic
        /// settings, the per-source event permissions for the current web and the service URL, and
        /// keeps that context in calendarContext.
        /// </summary>
        private string GenerateContextInfo()
        {
            SPWeb currentWeb = SPContext.Current.Web;
            SPSite currentSite = SPContext.Current.Site;
            calendarContext = new CalendarContext();
            calendarContext.ID = this.ClientID;
            calendarContext.AccessorProfiles = availableAccessorProfiles;
            calendarContext.MixinBasicSetting(Profile.BasicSetting);
            calendarContext.SetAccessorEventPermission(currentWeb);
            calendarContext.ServiceUrl = CalendarUtility.GetServiceUrl(currentWeb);
            return JsonSerializer<CalendarContext>.Serialize(calendarContext);
        }

        #endregion Initialize

        #region CallBack Handle

        /// <summary>
        /// Expects "renderEventEditor,start,end,isAllDay". The dates are parsed with the request's
        /// current culture, and the title is reset to empty before the editor is rendered into
        /// result.
        /// </summary>
        private void RenderEventEditor(string argumentStr)
        {
            string[] argument = argumentStr.Split(new[] { ',' });
            DateTime start = Convert.ToDateTime(argument[1]);
            DateTime end = Convert.ToDateTime(argument[2]);
            bool isAllDayEvent = Convert.ToBoolean(argument[3]);
            EventEditor.StartTime = start;
            EventEditor.EndTime = end;
            EventEditor.EventTitle = "";
            EventEditor.IsAllDayEvent = isAllDayEvent;
            result = ProjectGlobal.RenderControl(EventEditor);
        }

        /// <summary>
        /// When validation finds no errors, the event is added and the reply is "saveSucceed".
        /// Otherwise each error becomes "key=$=message=$=", so two errors A and B give
        /// "A=$=msgA=$=B=$=msgB=$=", ending with a separator.
        /// </summary>
        private void SaveEvent()
        {
            Dictionary<string, string> validateInfo = EventEditor.Validate();
            if (validateInfo.Count == 0)
            {
                CalendarUtility.AddEvent(availableAccessorProfiles,
                                            EventEditor.AccessorID,
                                            EventEditor.EventTitle,
                                            EventEditor.StartTime,
                                            EventEditor.EndTime,
                                            EventEditor.IsAllDayEvent);
                result = "saveSucceed";
            }
            else
            {
                StringBuilder builder = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in validateInfo)
                {
                    builder.AppendFormat("{0}=$={1}=$=", pair.Key, pair.Value);
                }
                result = builder.ToString();
            }
        }

        /// <summary>
        /// Passes the third and then the second comma-separated part to
        /// CalendarUtility.DeleteEvent, and leaves result untouched, so the reply is empty on
        /// success.
        /// </summary>
        private void DeleteEvent(string eventArgument)
        {
            string[] argument = eventArgument.Split(new[] { ',' });
            CalendarUtility.DeleteEvent(availableAccessorProfiles, argument[2], argument[1]);
        }

        #endregion CallBack Handle

        /// <summary>
        /// A stored profile that has sources is refreshed and saved back with the current page URL
        /// on every request. A missing profile is replaced by an empty one so that later code can
        /// read Profile.BasicSetting without a null check.
        /// </summary>
        private void InitCalendarProfile()
        {
            string currentUrl = Page.Request.Url.ToString();
            Profile = CalendarUtility.LoadCalendarProfile(this);
            if (Profile != null)
            {
                if (Profile.AccessorProfiles.Count > 0)
                {
                    List<CalendarAccessorProfileBase> accessorProfiles = UpdateAccessorProfiles();
                    Profile.AccessorProfiles = accessorProfiles;
                    CalendarUtility.SaveProfile(Profile, SPContext.Current.Web, this.ID, currentUrl);
                }
            }
            else
            {
                Profile = new CalendarProfile();
            }
        }

        /// <summary>
        /// Builds a new list in the same order as the profile's sources, with each source refreshed
        /// according to its type. SharePoint list sources are kept even when refreshing them fails.
        /// The whole loop runs inside SecurityUtility.RunWithSystemAccountPrivileges, whose
        /// delegate receives delegateSite.
        /// </summary>
        private List<CalendarAccessorProfileBase> UpdateAccessorProfiles()
        {
            List<CalendarAccessorProfileBase> accessorProfiles = new List<CalendarAccessorProfileBase>();
            SecurityUtility.RunWithSystemAccountPrivileges(
                SPContext.Current.Site,
                delegate(SPSite delegateSite)
                {
                    foreach (CalendarAccessorProfileBase profile in Profile.AccessorProfiles)
                    {
                        switch (profile.AccessorType)
                        {
                            case CalendarAccessorType.SPList:
                                SPListAccessorProfile spProfile = profile as SPListAccessorProfile;
                                SPWeb spWeb = null;
                                SPSite urlSite = null;
                                try
                                {
                                    #region Set WebID of the SPListAccessorProfile

                                    // A source with an empty WebId is resolved by opening a site
                                    // from its CurrentWebUrl, and the web ID found is written
                                    // back. This covers lists chosen from another site collection.
                                    if (spProfile.WebId == Guid.Empty)
                                    {
                                        #region 处理设置页面跨集合勾选的情况

                                        urlSite = new SPSite(spProfile.CurrentWebUrl);
                                        spWeb = urlSite.OpenWeb();
                                        spProfile.WebId = spWeb.ID;

                                        #endregion 处理设置页面跨集合勾选的情况
                                    }
                                    else
                                    {
                                        // With a known WebId, the web is opened from the
                                        // delegate's site. This web is disposed in the finally
                                        // block below.
                                        spWeb = delegateSite.OpenWeb(spProfile.WebId);
                                    }

                                    #endregion Set WebID of the SPListAccessorProfile

                                    #region 单一或自定义数据源获取相关信息

                                    try
                                    {
                                        // Failures while resolving the list or its columns are
                                        // traced and the source keeps its previous flags and URLs,
                                        // because it is still added just after this inner try.
                                        SPList spList = spWeb.GetList(ProjectGlobal.GetListRelativeUrl(spProfile.ListUrl, spWeb.ServerRelativeUrl));
                                        #region 检查起始时间是否是纯日期

                                        spProfile.StartDateIsDateOnly = ProjectGlobal.IsDateOnlyField(spList, spProfile.StartDateColumnName);
                                        spProfile.EndDateIsDateOnly = ProjectGlobal.IsDateOnlyField(spList, spProfile.EndDateColumnName);

                                        #endregion 检查起始时间是否是纯日期

                                        string listServerUrl = spList.RootFolder.ServerRelativeUrl;

                                        #region 如果是文档库使用Forms文件夹下的页面

                                        // Document libraries and XML form libraries keep their
                                        // forms under a Forms folder, so a root of "/sites/a/Docs"
                                        // gives "/sites/a/Docs/Forms/NewForm.aspx".
                                        if (spList.BaseTemplate == SPListTemplateType.DocumentLibrary || spList.BaseTemplate == SPListTemplateType.XMLForm)
                                        {
                                            listServerUrl = string.Format("{0}/Forms", listServerUrl);
                                        }

                                        #endregion 如果是文档库使用Forms文件夹下的页面

                                        spProfile.NewItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/NewForm.aspx", listServerUrl), true);
                                        spProfile.ViewItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/DispForm.aspx", listServerUrl), true);
                                        spProfile.EditItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/EditForm.aspx", listServerUrl), true);
                                    }
                                    catch (Exception ex)
                                    {
                                        ProjectGlobal.WriteTrace(ex);
                                    }
                                    accessorProfiles.Add(spProfile);
                                    #endregion 单一或自定义数据源获取相关信息
                                }
                                catch (Exception ex)
                                {
                                    // A failure while opening the site or web is traced and the
                                    // unchanged source is still kept, so the refreshed list never
                                    // loses a SharePoint list source.
                                    ProjectGlobal.WriteTrace(ex);
                                    accessorProfiles.Add(spProfile);
                                }
                                finally
                                {
                                    // The web and the site opened here are owned by this loop, so
                                    // they are disposed whether or not an error occurred.
                                    if (spWeb != null)
                                    {
                                        spWeb.Dispose();
                                    }
                                    if (urlSite != null)
                                    {
                                        urlSite.Dispose();
                                    }
                                }
                                break;
                            // Exchange, Google and external content type sources get view and edit
                            // URLs of the form
                            // "{web}/_layouts/15/{ProjectName}/{PageName}?{WebPartIdKey}={ID}&{WebPartUrlKey}={encoded
                            // page URL}". Only the page name differs between them, so the target
                            // page knows which web part and page opened it.
                            case CalendarAccessorType.Exchange:
                                #region 设置跳转路径
                                ExchangeAccessorProfile exProfile = profile as ExchangeAccessorProfile;
                                string webUrl = SPContext.Current.Web.Url;
                                exProfile.ViewItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/15/{1}/{2}?{3}={4}&{5}={6}",
                                    webUrl,
                                    ProjectGlobal.ProjectName,
                                    DispExchangeEventPage.PageName,
                                    ProjectGlobal.WebPartIdKey,
                                    this.ID,
                                    ProjectGlobal.WebPartUrlKey,
                                    SPHttpUtility.UrlKeyValueEncode(Page.Request.Url.ToString())),
                                    true);
                                exProfile.EditItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/15/{1}/{2}?{3}={4}&{5}={6}",
                                    webUrl,
                                    ProjectGlobal.ProjectName,
                                    EditExchangeEventPage.PageName,
                                    ProjectGlobal.WebPartIdKey,
                                    this.ID,
                                    ProjectGlobal.WebPartUrlKey,
                                    SPHttpUtility.UrlKeyValueEncode(Page.Request.Url.ToString())),
                                    true);
                                #endregion 设置跳转路径
                                accessorProfiles.Add(exProfile);
                                break;
                            case CalendarAccessorType.Google:
                                #region 设置跳转路径
                                GoogleAccessorProfile googleProfile = profile as GoogleAccessorProfile;
                                string googleWebUrl = SPContext.Current.Web.Url;
                                googleProfile.ViewItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/15/{1}/{2}?{3}={4}&{5}={6}",
                                    googleWebUrl,
                                    ProjectGlobal.ProjectName,
                                    DispGoogleEventPage.PageName,
                                    ProjectGlobal.WebPartIdKey,
                                    this.ID,
                                    ProjectGlobal.WebPartUrlKey,
                                    SPHttpUtility.UrlKeyValueEncode(Page.Request.Url.ToString())),
                                    true);
                                googleProfile.EditItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/15/{1}/{2}?{3}={4}&{5}={6}",
                                    googleWebUrl,
                                    ProjectGlobal.ProjectName,
                                    EditGoogleEventPage.PageName,
                                    ProjectGlobal.WebPartIdKey,
                                    this.ID,
                                    ProjectGlobal.WebPartUrlKey,
                                    SPHttpUtility.UrlKeyValueEncode(Page.Request.Url.ToString())),
                                    true);
                                #endregion 设置跳转路径
                                accessorProfiles.Add(googleProfile);
                                break;
                            case CalendarAccessorType.ExternalContentType:
                                #region 设置跳转路径
                                ECTAccessorProfile ectProfile = profile as ECTAccessorProfile;
                                string ectWebUrl = SPContext.Current.Web.Url;
                                ectProfile.ViewItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/15/{1}/{2}?{3}={4}&{5}={6}",
                                    ectWebUrl,
                                    ProjectGlobal.ProjectName,
                                    DispECTEventPage.PageName,
                                    ProjectGlobal.WebPartIdKey,
                                    this.ID,
                                    ProjectGlobal.WebPartUrlKey,
                                    SPHttpUtility.UrlKeyValueEncode(Page.Request.Url.ToString())),
                                    true);
                                ectProfile.EditItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/15/{1}/{2}?{3}={4}&{5}={6}",
                                    ectWebUrl,
                                    ProjectGlobal.ProjectName,
                                    EditECTEventPage.PageName,
                                    ProjectGlobal.WebPartIdKey,
                                    this.ID,
                                    ProjectGlobal.WebPartUrlKey,
                                    SPHttpUtility.UrlKeyValueEncode(Page.Request.Url.ToString())),
                                    true);
                                #endregion 设置跳转路径
                                accessorProfiles.Add(ectProfile);
                                break;
                            // External database sources, and any type not listed, are kept
                            // unchanged.
                            case CalendarAccessorType.ExternalDB:
                            default:
                                accessorProfiles.Add(profile);
                                break;
                        }
                    }
                });
            return accessorProfiles;
        }

        /// <summary>
        /// Builds an enabled, writable default SharePoint list source for a standard events list.
        /// It uses the fixed column names Title, EventDate, EndDate, Location, Description and
        /// fAllDayEvent, takes web details from currentWeb, and stamps a new GUID, the given time
        /// and the user's display name.
        /// </summary>
        private SPListAccessorProfile BuildDefaultAccessorProfile(SPUser currentUser, SPWeb currentWeb, DateTime now, string listRelativeUrl, SPList sourceList)
        {
            return new SPListAccessorProfile
            {
                ID = Guid.NewGuid(),
                Title = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageCalendarListDefaultCalendarTitle),
                SummaryColumnName = "Title",
                TitleColumnName = "Title",
                StartDateColumnName = "EventDate",
                EndDateColumnName = "EndDate",
                LocationColumnName = "Location",
                DescColumnName = "Description",
                IsAllDayColumnName = "fAllDayEvent",
                IsDefaultAccessor = true,
                Enabled = true,
                Readonly = false,
                AccessorType = CalendarAccessorType.SPList,
                ListBaseTemplate = (int)SPListTemplateType.Events,
                ByDefaultColor = true,
                WebId = currentWeb.ID,
                WebName = currentWeb.Name,
                WebUrl = currentWeb.Url,
                WebRelativeUrl = currentWeb.ServerRelativeUrl,
                ListName = sourceList.RootFolder.Name,
                ListUrl = DefaultCalendarListUrl,
                NewItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/NewForm.aspx", listRelativeUrl), true),
                ViewItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/DispForm.aspx", listRelativeUrl), true),
                EditItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/EditForm.aspx", listRelativeUrl), true),
                Modified = now,
                ModifiedBy = currentUser.Name
            };
        }

        #region 过滤数据源，将没有权限的数据源过滤掉使得导航栏列表无法展开
        /// <summary>
        /// With no profile or no sources, availableAccessorProfiles stays the empty list it was
        /// initialized with.
        /// </summary>
        private void FilterCalendarAccessor()
        {
            if (Profile != null)
            {
                if (Profile.AccessorProfiles.Count > 0)
                {
                    availableAccessorProfiles = CalendarUtility.GetAvailableCalendarAccessorProfiles(Profile.AccessorProfiles);
                }
            }
        }
        #endregion

        /// <summary>
        /// Expects "updateEvent,accessorID,id,start,end,isAllDay". The dates are parsed with the
        /// request's current culture, and result is left empty on success.
        /// </summary>
        private void UpdateEvent(string eventArgument)
        {
            string[] argument = eventArgument.Split(new[] { ',' });

            string accessorID = argument[1];
            string id = argument[2];
            DateTime start = Convert.ToDateTime(argument[3]);
            DateTime end = Convert.ToDateTime(argument[4]);
            bool isAllDayEvent = Convert.ToBoolean(argument[5]);
            ElriFen.Calendar.CalendarUtility.UpdateEvent(availableAccessorProfiles,
                                                                    accessorID, id,
                                                                    start,
                                                                    end,
                                                                    isAllDayEvent);
        }

        /// <summary>
        /// Expects "refreshView,viewType,date", with the date parsed in the invariant culture. The
        /// reply is the JSON string returned by the event manager, which is passed
        /// DateTime.MinValue as its third argument.
        /// </summary>
        private void GetAllDatas(string eventArgument)
        {
            string[] argument = eventArgument.Split(new[] { ',' });
            CalendarViewType viewType = (CalendarViewType)Enum.Parse(typeof(CalendarViewType), argument[1]);
            DateTime selectedDate = Convert.ToDateTime(argument[2], CultureInfo.InvariantCulture);
            result = this.Calendar.EventManager.RetrieveAsJsonString(selectedDate, viewType, DateTime.MinValue);
        }

        #endregion Private Methods
    }
}
