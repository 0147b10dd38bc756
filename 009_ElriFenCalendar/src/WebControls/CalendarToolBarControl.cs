/*
 * Builds the HTML toolbar for a SharePoint calendar rollup view and emits a script block that
 * registers it with client-side code through SPB_RegisterToolBar. OnInit lays out the fixed parts:
 * previous/next arrows, date label and picker, the configuration menu anchor, the optional
 * calendar filter dropdown and the Day/Week/Month/Agenda switch. It uses ViewType, PresentDate,
 * MoveToDate and NeedShowFilter as they stand at that moment. OnPreRender then fills the
 * configuration popup, whose entries depend on permission and print flags, and registers the
 * script and stylesheet includes. Render writes the markup and a JavaScript configuration object
 * with the buttons' client IDs, the current date, view and calendar type, callback expressions and
 * localized filter texts, while SetDataSourceCalendars fills the filter dropdown separately before
 * Render.
 */
using ElriFen.Calendar.DataAccess;
using ElriFen.Calendar.Model;
using System.ComponentModel;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ElriFen.Calendar.WebControls
{
    /// <summary>
    /// Being a CompositeControl makes it a naming container, so the child IDs fixed in the
    /// constructor yield client IDs prefixed by this control's client ID, and two toolbars on one
    /// page get distinct element ids.
    /// </summary>
    public class CalendarToolBarControl : CompositeControl
    {
        /// <summary>
        /// Cache behind WebPartId; stays empty until ViewState holds a value, so the getter returns
        /// string.Empty when WebPartId was never set.
        /// </summary>
        private string webpartId = string.Empty;
        /// <summary>
        /// Appended last in OnInit, after the div with class clear; the server adds nothing into it
        /// and only its client ID is passed to the script as filterCtrl.
        /// </summary>
        protected HtmlGenericControl filterContainer = new HtmlGenericControl("div");
        /// <summary>
        /// Root div of the rendered markup; OnInit gives it this control's ClientID as its id, and
        /// Render writes only this div.
        /// </summary>
        protected HtmlGenericControl toolBarContainer = new HtmlGenericControl("div");
        /// <summary>
        /// Hidden popup holding the configuration menu list; BuildToolbarMenu fills it during
        /// PreRender and its client ID is sent as configMenuContainer.
        /// </summary>
        protected HtmlGenericControl configMenuContainer = new HtmlGenericControl("div");

        /// <summary>
        /// The list items below are fields rather than locals so that OnInit, OnPreRender and
        /// Render work on the same instances: the builders fill them and Render reads their
        /// ClientID values for the script.
        /// </summary>
        protected HtmlGenericControl PrevItemImageButton = new HtmlGenericControl("li");
        protected HtmlGenericControl NextItemImageButton = new HtmlGenericControl("li");
        protected Label CurrentDateLable = new Label();
        protected DatePicker DatePicker = new DatePicker();

        protected HtmlGenericControl DayViewButton = new HtmlGenericControl("li");
        protected HtmlGenericControl WeekViewButton = new HtmlGenericControl("li");
        protected HtmlGenericControl MonthViewButton = new HtmlGenericControl("li");
        protected HtmlGenericControl AgendaViewButton = new HtmlGenericControl("li");

        protected HtmlGenericControl FilterButton = new HtmlGenericControl("div");
        protected HtmlGenericControl ToolbarMenuButton = new HtmlGenericControl("div");
        protected HtmlGenericControl refreshButton = new HtmlGenericControl("li");
        protected HtmlGenericControl ExpandAllLinkButton = new HtmlGenericControl("li");
        protected HtmlGenericControl CalFilterButton = new HtmlGenericControl("li");
        protected HtmlGenericControl CollapseAllLinkButton = new HtmlGenericControl("li");

        protected HtmlGenericControl PrintButton = new HtmlGenericControl("li");
        protected HtmlGenericControl PrintPdfButton = new HtmlGenericControl("li");

        /// <summary>
        /// Wrapper div for the gear anchor; OnInit adds the anchor and OnPreRender appends
        /// configMenuContainer right after it, which the anchor's SPB.ShowMenu(this.nextSibling)
        /// call depends on.
        /// </summary>
        protected HtmlGenericControl ConfigMenu = new HtmlGenericControl("div");
        protected HtmlGenericControl AddCalendarButton = new HtmlGenericControl("li");
        protected HtmlGenericControl RollupSettingButton = new HtmlGenericControl("li");
        protected HtmlGenericControl LicenseMgrButton = new HtmlGenericControl("li");
        /// <summary>
        /// Dropdown of data-source calendars, filled by SetDataSourceCalendars and placed in the
        /// toolbar only when NeedShowFilter is true at OnInit.
        /// </summary>
        protected Panel DataSourceFilterPanle = new Panel();
        /// <summary>
        /// Read from the current SharePoint context when the control is constructed, so
        /// construction needs SPContext.Current; the RegionalSettings setter can replace it before
        /// OnInit.
        /// </summary>
        private SPRegionalSettings regionalSettings = SPContext.Current.RegionalSettings;

        /// <summary>
        /// Default date of the toolbar until SetInitialDate or the PresentDate setter changes it.
        /// </summary>
        private DateTime presentDate = DateTimeUtility.CurrentUserNow;

        /// <summary>
        /// Gates the Add calendar, calendar settings and license management entries; read in
        /// BuildToolbarMenu during PreRender, so it can be set any time before that.
        /// </summary>
        public bool UserHasPermissionToViewSysMenu;

        /// <summary>
        /// Starts in Week view and fixes the IDs of the children whose client IDs are sent to the
        /// script; renaming one changes the rendered element id.
        /// </summary>
        public CalendarToolBarControl()
        {
            ViewType = CalendarViewType.Week;

            PrevItemImageButton.ID = "PrevItemImageButton";
            NextItemImageButton.ID = "NextItemImageButton";
            CurrentDateLable.ID = "CurrentDateLable";
            DatePicker.ID = "DatePicker";

            DayViewButton.ID = "DayViewButton";
            WeekViewButton.ID = "WeekViewButton";
            MonthViewButton.ID = "MonthViewButton";
            AgendaViewButton.ID = "AgendaViewButton";

            FilterButton.ID = "filterButton";
            ToolbarMenuButton.ID = "toolbarMenuButton";
            ExpandAllLinkButton.ID = "ExpandAllLinkButton";
            CalFilterButton.ID = "CalFilterButton";
            CollapseAllLinkButton.ID = "CollapseAllLinkButton";
            refreshButton.ID = "refreshButton";
            DataSourceFilterPanle.ID = "DataSourceFilterPanel";

            filterContainer.ID = "filterContainer";
            configMenuContainer.ID = "configMenuContainer";
        }

        private string moveToDate;

        /// <summary>
        /// Written unquoted into the script object as moveToDate and handed to
        /// DatePicker.DateChanged in OnInit, so it must be a JavaScript expression such as a
        /// function name and must be set before OnInit; null or empty becomes the literal null.
        /// </summary>
        [EditorBrowsable]
        [Category("Action")]
        public string MoveToDate
        {
            get
            {
                return moveToDate;
            }
            set
            {
                moveToDate = value;
            }
        }


        private string expandAllClick;

        /// <summary>
        /// Written unquoted into the script object as expandAll; null or empty becomes null, so any
        /// other value must be valid JavaScript.
        /// </summary>
        [EditorBrowsable]
        [Category("Action")]
        public string ExpandAllClick
        {
            get
            {
                return expandAllClick;
            }
            set
            {
                expandAllClick = value;
            }
        }

        private string collapseAllClick;

        /// <summary>
        /// Written unquoted into the script object as collapseAll; null or empty becomes null, so
        /// any other value must be valid JavaScript.
        /// </summary>
        [EditorBrowsable]
        [Category("Action")]
        public string CollapseAllClick
        {
            get
            {
                return collapseAllClick;
            }
            set
            {
                collapseAllClick = value;
            }
        }

        private string calendarViewChanged;

        /// <summary>
        /// Written unquoted into the script object as viewChanged; null or empty becomes null, so
        /// any other value must be valid JavaScript.
        /// </summary>
        [EditorBrowsable]
        [Category("Action")]
        public string CalendarViewChanged
        {
            get
            {
                return calendarViewChanged;
            }
            set
            {
                calendarViewChanged = value;
            }
        }

        /// <summary>
        /// Kept in ViewState so it survives postbacks; the value goes into the script inside single
        /// quotes and into the query strings of the Add calendar and settings links.
        /// </summary>
        public string WebPartId
        {
            get
            {
                object webpartIdObj = ViewState["WebPartId"];
                if (webpartIdObj != null)
                {
                    webpartId = webpartIdObj.ToString();
                }
                return webpartId;
            }
            set
            {
                ViewState["WebPartId"] = value;
            }
        }

        public string CalendarViewID
        {
            get;
            set;
        }

        /// <summary>
        /// Stored in ViewState and returned as string.Empty when unset; Render URL-encodes it with
        /// SPEncode.UrlEncode before quoting it as crollupUrl.
        /// </summary>
        public string CrollupUrl
        {
            get
            {
                object crollupUrl = ViewState["crollupUrl"];
                if (crollupUrl != null)
                {
                    return crollupUrl.ToString();
                }
                return string.Empty;
            }
            set
            {
                ViewState["crollupUrl"] = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [need show print].
        /// </summary>
        /// <value>
        /// <c>true</c> if [need show print]; otherwise, <c>false</c>.
        /// </value>
        public bool NeedShowPrint { get; set; }

        /// <summary>
        /// Read in OnInit, so it must be set before the control's Init phase; when false the
        /// dropdown button and its panel are not in the markup, though the panel's client ID is
        /// still sent to the script.
        /// </summary>
        public bool NeedShowFilter { get; set; }

        /// <summary>
        /// Feeds CurrentCalendarType and the date label text computed in OnInit; a replacement must
        /// be assigned before OnInit to affect the label.
        /// </summary>
        public SPRegionalSettings RegionalSettings
        {
            get { return regionalSettings; }
            set { regionalSettings = value; }
        }

        CalendarViewType viewType;
        /// <summary>
        /// Defaults to Week from the constructor and is read in OnInit for the picker, label and
        /// arrow tooltips, and again in Render as the numeric viewType; changing it between the two
        /// leaves the label and tooltips on the old view.
        /// </summary>
        internal CalendarViewType ViewType
        {
            get { return viewType; }
            set { viewType = value; }
        }

        /// <summary>
        /// Converts the regional calendar type through its text form: Enum.Parse accepts a member
        /// name or a numeric string, so text 1 maps to the SPCalendarType value 1, while
        /// non-numeric text that matches no member makes Enum.Parse throw. Without a SharePoint
        /// context it returns Gregorian without touching RegionalSettings.
        /// </summary>
        private SPCalendarType CurrentCalendarType
        {
            get
            {
                if (SPContext.Current != null)
                    return (SPCalendarType)Enum.Parse(typeof(SPCalendarType), RegionalSettings.CalendarType.ToString());
                return SPCalendarType.Gregorian;
            }
        }

        /// <summary>
        /// Date the toolbar shows: OnInit turns it into the picker's selected date and the label
        /// text, and Render sends its year, month and day as currentDay.
        /// </summary>
        public DateTime PresentDate
        {
            get
            {
                return presentDate;
            }
            set
            {
                presentDate = value;
            }
        }

        public bool DisplaySettingButton
        {
            get;
            set;
        }

        /// <summary>
        /// Builds the fixed markup in this child order: arrows, date label with picker,
        /// configuration menu anchor, optional calendar dropdown, view switch, div with class
        /// clear, filter container. ViewType, PresentDate, MoveToDate, NeedShowFilter and
        /// RegionalSettings are read here, so they must be set before Init for the output to
        /// reflect them.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            HtmlGenericControl navigator = new HtmlGenericControl("div");
            navigator.Attributes.Add("class", "gosteps");
            navigator.Controls.Add(BuildGoStep());
            toolBarContainer.Controls.Add(navigator);

            // ToShortDateString formats with the current thread culture, so the picker's initial
            // text follows the request culture, not the regional settings used for the label.
            DatePicker.SelectedDate = PresentDate.ToShortDateString();
            DatePicker.ViewType = this.ViewType;
            // Copies the callback expression now; a later change to MoveToDate reaches the script
            // object but not the picker.
            DatePicker.DateChanged = MoveToDate;

            // The date passes to CalendarUtility as text in the current culture; only the third
            // element of the returned array is used, as the label text.
            string preDate = PresentDate.ToString(CultureInfo.CurrentCulture);
            var opt = CalendarUtility.CreateDateOptions(RegionalSettings, CurrentCalendarType, preDate);
            string[] keyWords = CalendarUtility.GenerateCalendarNavigatorInfo(RegionalSettings, opt, viewType, preDate);

            CurrentDateLable.Text = keyWords[2];
            CurrentDateLable.CssClass = "ms-acal-display";

            HtmlGenericControl datetype = new HtmlGenericControl("div");
            datetype.Attributes.Add("class", "datetype");
            datetype.Controls.Add(CurrentDateLable);
            datetype.Controls.Add(DatePicker);
            toolBarContainer.Controls.Add(datetype);

            // The gear anchor opens whatever element directly follows it, which is the popup
            // appended to ConfigMenu in OnPreRender; another child added to ConfigMenu before that
            // point would take its place as the next sibling.
            ConfigMenu.Attributes.Add("class", "config");
            ConfigMenu.Controls.Add(GetNoHrefATag(string.Empty, new KeyValuePair<string, string>[] { 
                            new KeyValuePair<string, string>("class", "config_btn"),
                            new KeyValuePair<string, string>("onclick", "SPB.ShowMenu(this.nextSibling);return false;")
            }));

            toolBarContainer.Controls.Add(ConfigMenu);
            // The dropdown anchor likewise opens its next sibling, DataSourceFilterPanle, so the
            // panel must stay the element added right after the anchor.
            if (NeedShowFilter)
            {
                HtmlGenericControl calFilterCtrl = new HtmlGenericControl("div");
                calFilterCtrl.Attributes.Add("class", "calendars");
                calFilterCtrl.Controls.Add(GetNoHrefATag(string.Empty, new KeyValuePair<string, string>[]{
                                                                        new KeyValuePair<string,string>("class","calendars_btn"),
                                                                        new KeyValuePair<string,string>("style","line-height:24px;"),
                                                                        new KeyValuePair<string,string>("onclick","SPB.ShowMenu(this.nextSibling);return false;"),
                }));

                calFilterCtrl.Controls.Add(DataSourceFilterPanle);
                toolBarContainer.Controls.Add(calFilterCtrl);
            }

            HtmlGenericControl switchview = new HtmlGenericControl("div");
            switchview.Attributes.Add("class", "switch_view");
            switchview.Controls.Add(BuildToolbarSwitchView());
            toolBarContainer.Controls.Add(switchview);

            HtmlGenericControl clear = new HtmlGenericControl("div");
            clear.Attributes.Add("class", "clear");
            toolBarContainer.Controls.Add(clear);
            toolBarContainer.Attributes.Add("class", "spb-calendarrollup-toolbars");
            // The toolbar div takes this control's ClientID as its id; Render never calls the base
            // renderer, so this div is the outermost element and carries the same id passed as
            // contextKey and as the first argument of SPB_RegisterToolBar.
            toolBarContainer.Attributes.Add("id", this.ClientID);
            this.Controls.Add(toolBarContainer);
            toolBarContainer.Controls.Add(filterContainer);
        }

        /// <summary>
        /// The menu is built here, after the page's load and postback events, so
        /// UserHasPermissionToViewSysMenu, NeedShowPrint, LicenseUrl and WebPartId only need to be
        /// set before PreRender. BuildToolbarMenu appends to field controls and runs once per
        /// request here; a second call would repeat every menu entry.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.ConfigMenu.Controls.Add(this.BuildToolbarMenu());

            RegisterJavaScript();
            RegisterCSS();
        }

        /// <summary>
        /// Writes the toolbar markup, then one script block that first defines SPB.CalendarViewType
        /// and then calls SPB_RegisterToolBar, so the mapping exists when registration runs. Only
        /// filterTitle goes through JavaScriptStringEncode and crollupUrl through URL encoding;
        /// WebPartId, the web URL and the client IDs go inside single quotes unchanged, so they
        /// must hold no quote or backslash.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            toolBarContainer.RenderControl(writer);
            // Month is sent as Month - 1 to match JavaScript's zero-based months: day 15 of month
            // 3 becomes currentDay with month:2 and day:15.
            DateTime presenDateTime = PresentDate;
            // Composite format string: doubled braces produce literal braces, and placeholders are
            // numbered by argument position, not by their place in the text ({15}, {16} and {23}
            // appear early), so a new entry takes index 31 and is appended to the end of the
            // argument list. Resource:{{{29}}} yields Resource:{...} around FilterResources.
            string code = string.Format(@"{{ 
                                                    moveToDate:{0},
                                                    currentDay:{{year:{1},month:{15},day:{16}}},
                                                    viewChanged:{2},
                                                    expandAll:{3},
                                                    filterTitle:'{4}',
                                                    prevItemButton:'{5}',
                                                    nextItemButton:'{6}',
                                                    expandAllButton:'{7}',
                                                    collapseAllButton:'{8}',
                                                    viewSelector:['{9}','{10}','{11}','{23}'],
                                                    collapseAll:{12},
                                                    contextKey:'{13}',
                                                    dateLabel:'{14}',
                                                    dateSelector:{17},
                                                    calendarType:{18},
                                                    viewType:{19},
                                                    refreshButton:'{20}',
                                                    filterButton:'{21}',
                                                    filterPanel:'{22}',
                                                    calFilterButton:'{24}',
                                                    webpartID:'{25}',
                                                    webUrl:'{26}',
                                                    crollupUrl:'{27}',
                                                    filterCtrl:'{28}',
                                                    Resource:{{{29}}},
                                                    configMenuContainer:'{30}'
                                                    }}"
                , string.IsNullOrEmpty(MoveToDate) ? "null" : MoveToDate
                , presenDateTime.Year
                , string.IsNullOrEmpty(CalendarViewChanged) ? "null" : CalendarViewChanged
                , string.IsNullOrEmpty(ExpandAllClick) ? "null" : ExpandAllClick
                , System.Web.HttpUtility.JavaScriptStringEncode(ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_FilterTitle"))
                , PrevItemImageButton.ClientID
                , NextItemImageButton.ClientID
                , ExpandAllLinkButton.ClientID
                , CollapseAllLinkButton.ClientID
                , DayViewButton.ClientID
                , WeekViewButton.ClientID
                , MonthViewButton.ClientID
                , string.IsNullOrEmpty(CollapseAllClick) ? "null" : CollapseAllClick
                , this.ClientID
                , CurrentDateLable.ClientID
                , presenDateTime.Month - 1
                , presenDateTime.Day
                , DatePicker.ClientID
                , Convert.ToInt32(CurrentCalendarType)
                , Convert.ToInt32(ViewType)
                , refreshButton.ClientID
                , FilterButton.ClientID
                , DataSourceFilterPanle.ClientID
                , AgendaViewButton.ClientID
                , CalFilterButton.ClientID
                , WebPartId
                , SPContext.Current.Web.Url
                , SPEncode.UrlEncode(CrollupUrl)
                , filterContainer.ClientID
                , this.FilterResources
                , configMenuContainer.ClientID
                );

            // The same client ID appears as the first argument and inside the object as
            // contextKey.
            string script = string.Format("SPB_RegisterToolBar('{0}', {1});", this.ClientID, code);

            // Sends each view's integer value so client code can match the numeric viewType and
            // the vType attributes by name; the numbers come from CalendarViewType itself, so
            // renumbering the enum needs no change here.
            string viewTypeCode = string.Format("SPB.CalendarViewType ={{day:{0},week:{1},month:{2},agenda:{3},agendaweek:{4},agendaday:{5}}};", Convert.ToInt32(CalendarViewType.Day), Convert.ToInt32(CalendarViewType.Week), Convert.ToInt32(CalendarViewType.Month), Convert.ToInt32(CalendarViewType.Agenda), Convert.ToInt32(CalendarViewType.AgendaWeek), Convert.ToInt32(CalendarViewType.AgendaDay));

            writer.Write("<script type=\"text/javascript\">{0};{1};</script>", viewTypeCode, script);
        }

        protected void SettingButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Same as setting PresentDate; call it before OnInit so the picker and label agree with
        /// the currentDay that Render reads again later.
        /// </summary>
        public void SetInitialDate(DateTime date)
        {
            PresentDate = date;
        }

        /// <summary>
        /// Becomes the href of the license management entry, replacing the javascript: placeholder;
        /// read at PreRender and only when UserHasPermissionToViewSysMenu is true.
        /// </summary>
        public string LicenseUrl { get; set; }

        /// <summary>
        /// Fills the hidden calendar dropdown with one list item per profile, sorted by Title, each
        /// carrying the profile ID in an accessorID attribute and coloured from the profile's
        /// scheme mixed with the basic setting. With at least one profile a Select all item goes on
        /// top; with none, an empty-state label follows the empty list. Each call appends another
        /// list, so call it once, before Render.
        /// </summary>
        public void SetDataSourceCalendars(BasicSettingProfile setting, List<CalendarAccessorProfileBase> profiles)
        {
            DataSourceFilterPanle.Attributes.Add("class", "source popup");
            DataSourceFilterPanle.Attributes.Add("style", "display:none;");
            HtmlGenericControl ul = new HtmlGenericControl("ul");
            bool avaliable = false;
            DataSourceFilterPanle.Controls.Add(ul);
            // Sorting builds a new list, so the caller's list keeps its order; OrderBy is stable,
            // so profiles with equal titles keep their relative order.
            profiles = profiles.OrderBy(t => t.Title).ToList();
            foreach (CalendarAccessorProfileBase profile in profiles)
            {
                avaliable = true;
                HtmlGenericControl item = new HtmlGenericControl("li");
                item.Attributes.Add("accessorID", profile.ID.ToString());
                // A null scheme falls back to fixed colours so every item still gets a background
                // and text colour.
                ColorScheme mixColor = profile.MixinBasicSettingColor(setting);
                if (mixColor == null)
                {
                    mixColor = new ColorScheme { BackgroundColor = "#DCFACF;", FrontColor = "#000000" };
                }
                item.Style.Add("background-color", mixColor.BackgroundColor);
                item.Style.Add("margin", "1px 0px");

                HtmlGenericControl input = new HtmlGenericControl("span");
                input.Attributes.Add("class", "checked");
                input.InnerText = profile.Title;
                input.Attributes.Add("style", string.Format("color:{0};", mixColor.FrontColor));

                item.Controls.Add(GetNoHrefATag(input, null));
                ul.Controls.Add(item);
            }

            // avaliable is true exactly when the loop ran at least once, that is when profiles was
            // not empty.
            if (avaliable)
            {
                HtmlGenericControl selectAllItem = new HtmlGenericControl("li");
                selectAllItem.Style.Add("background-color", "#f1f1f1;");
                HtmlGenericControl input = new HtmlGenericControl("span");
                input.Attributes.Add("class", "checked");
                input.InnerText = ProjectGlobal.ResourceManager.Core.GetText("WebControl_CalendarToolBarControl_SelectAll");
                input.Attributes.Add("style", string.Format("color:{0};", "#000000"));
                selectAllItem.Controls.Add(GetNoHrefATag(input, null));
                // AddAt(0) puts Select all before the profile items that were added first.
                ul.Controls.AddAt(0, selectAllItem);
                DataSourceFilterPanle.Controls.Add(ul);
            }
            else
            {
                Label noResourceLabel = new Label { Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewHaveNoCalendarAvailable), CssClass = "spb-emptyDataText" };
                DataSourceFilterPanle.Controls.Add(noResourceLabel);
            }
        }

        /// <summary>
        /// Registered under fixed keys, so ClientScriptManager emits each include once per page
        /// even when several toolbars register it.
        /// </summary>
        private void RegisterJavaScript()
        {
            this.Page.ClientScript.RegisterClientScriptInclude("calendartoolbar.js", ProjectGlobal.AddVersionSuffix(string.Format("/_layouts/15/{0}/calendartoolbar.js", ProjectGlobal.ProjectName)));
            this.Page.ClientScript.RegisterClientScriptInclude("jquery.json-2.4.js", ProjectGlobal.AddVersionSuffix(string.Format("/_layouts/15/{0}/jquery.json-2.4.js", ProjectGlobal.ProjectName)));
        }

        private void RegisterCSS()
        {
            CssRegistration.Register(ProjectGlobal.AddVersionSuffix(string.Format("/_layouts/15/{0}/calendartoolbar.css", ProjectGlobal.ProjectName)));
        }

        /// <summary>
        /// Tooltip for the previous arrow, chosen from ViewType at OnInit: Day and Week get their
        /// own texts and every other view, including Month and the agenda views, gets the
        /// previous-month text.
        /// </summary>
        private string GetPreItemTip()
        {
            switch (ViewType)
            {
                case CalendarViewType.Day:
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrevDayText);
                case CalendarViewType.Week:
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrevWeekText);
                default:
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrevMonthText);
            }
        }

        /// <summary>
        /// Mirror of GetPreItemTip for the next arrow, with the same fallback to the month text.
        /// </summary>
        private string GetNextItemTip()
        {
            switch (ViewType)
            {
                case CalendarViewType.Day:
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlNextDayText);
                case CalendarViewType.Week:
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlNextWeekText);
                default:
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlNextMonthText);
            }
        }

        private bool IsAvaliableProfile(CalendarAccessorProfileBase accessorProfile)
        {
            bool avaliable = false;
            if (accessorProfile.Enabled)
            {
                var accessor = CalendarAccessorManager.Create().CreateAccessor(accessorProfile);
                if (accessor != null)
                {
                    avaliable = accessor.DoesUserCanAddEvent();
                }
            }
            return avaliable;
        }

        /// <summary>
        /// Adds the four view items in Day, Week, Month, Agenda order, the same order as
        /// viewSelector in the script; each item's vType attribute holds the integer view value,
        /// for example Convert.ToInt32(CalendarViewType.Week), matching the numbers in
        /// SPB.CalendarViewType. AgendaWeek and AgendaDay get no button.
        /// </summary>
        private HtmlGenericControl BuildToolbarSwitchView()
        {
            HtmlGenericControl ul = new HtmlGenericControl("ul");

            DayViewButton.Controls.Add(GetNoHrefATag(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CommonDay), null));
            DayViewButton.Attributes.Add("vType", Convert.ToInt32(CalendarViewType.Day).ToString());
            ul.Controls.Add(DayViewButton);

            WeekViewButton.Controls.Add(GetNoHrefATag(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CommonWeek), null));
            WeekViewButton.Attributes.Add("vType", Convert.ToInt32(CalendarViewType.Week).ToString());
            ul.Controls.Add(WeekViewButton);

            MonthViewButton.Controls.Add(GetNoHrefATag(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CommonMonth), null));
            MonthViewButton.Attributes.Add("vType", Convert.ToInt32(CalendarViewType.Month).ToString());
            ul.Controls.Add(MonthViewButton);

            // Only the Agenda item gets inline width and padding on its anchor and the class last
            // on its list item.
            AgendaViewButton.Controls.Add(GetNoHrefATag(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CommonAgenda), new KeyValuePair<string, string>[] { 
                new KeyValuePair<string, string>("style","width:auto;padding: 3px 15px 3px 15px;")
                }));
            AgendaViewButton.Attributes.Add("vType", Convert.ToInt32(CalendarViewType.Agenda).ToString());
            AgendaViewButton.Attributes.Add("class", "last");
            ul.Controls.Add(AgendaViewButton);

            return ul;
        }

        /// <summary>
        /// Anchor whose href is javascript:, so a click runs script handlers without navigating;
        /// the optional control becomes its content and the attributes are applied after href.
        /// </summary>
        private HtmlGenericControl GetNoHrefATag(HtmlGenericControl inputCtrl, IEnumerable<KeyValuePair<string, string>> attributes)
        {
            HtmlGenericControl aTag = new HtmlGenericControl("a");
            aTag.Attributes.Add("href", "javascript:");
            if (inputCtrl != null)
            {
                aTag.Controls.Add(inputCtrl);
            }
            ApplyAttributes(aTag, attributes);
            return aTag;
        }

        /// <summary>
        /// Text overload: null or empty text leaves the anchor without content, as for the
        /// icon-only arrows and the gear and dropdown buttons.
        /// </summary>
        private HtmlGenericControl GetNoHrefATag(string innerText, IEnumerable<KeyValuePair<string, string>> attributes)
        {
            HtmlGenericControl aTag = new HtmlGenericControl("a");
            aTag.Attributes.Add("href", "javascript:");
            if (!string.IsNullOrEmpty(innerText))
            {
                aTag.InnerText = innerText;
            }
            ApplyAttributes(aTag, attributes);
            return aTag;
        }

        /// <summary>
        /// Null attributes means nothing to add. AttributeCollection.Add stores by key, so a pair
        /// keyed href replaces the javascript: placeholder, which the navigating menu links rely
        /// on.
        /// </summary>
        private void ApplyAttributes(HtmlGenericControl inputCtrl, IEnumerable<KeyValuePair<string, string>> attributes)
        {
            if (attributes == null)
            {
                return;
            }

            foreach (var attribute in attributes)
            {
                inputCtrl.Attributes.Add(attribute.Key, attribute.Value);
            }
        }

        /// <summary>
        /// Menu label span; a null or empty class leaves the class attribute off, so the item
        /// carries only its text.
        /// </summary>
        private HtmlGenericControl GetToobarMenuItem(string innerTxt, string htmlClass)
        {
            HtmlGenericControl item = new HtmlGenericControl("span");
            if (!string.IsNullOrEmpty(htmlClass))
            {
                item.Attributes.Add("class", htmlClass);
            }
            item.InnerText = innerTxt;
            return item;
        }

        /// <summary>
        /// Fills the hidden popup in this order: Add calendar and calendar settings (permission
        /// only), PDF export, refresh, add filter, collapse all, expand all, license management
        /// (permission only), print (only with NeedShowPrint). Entries that only run script keep
        /// the javascript: href; the three permission entries carry real hrefs.
        /// </summary>
        private HtmlGenericControl BuildToolbarMenu()
        {
            configMenuContainer.Attributes.Add("class", "menu popup");
            configMenuContainer.Attributes.Add("style", "display:none;");

            HtmlGenericControl ul = new HtmlGenericControl("ul");
            if (UserHasPermissionToViewSysMenu)
            {
                // The link targets the data-source selection page under the current web, passing
                // WebPartId and the current request URL; the request URL is encoded as a query
                // value first, then the whole URL is path-encoded.
                AddCalendarButton.Controls.Add(GetNoHrefATag(GetToobarMenuItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlAddCalendar), "add"), new KeyValuePair<string, string>[]{
                    new KeyValuePair<string,string>("href",SPHttpUtility.UrlPathEncode(
                        string.Format("{0}/_layouts/{1}/{2}?{3}={4}&{5}={6}",SPContext.Current.Web.Url,ProjectGlobal.ProjectName,
                        DataSourceSelectionPage.PageName,ProjectGlobal.WebPartIdKey,WebPartId,ProjectGlobal.WebPartUrlKey,
                        SPHttpUtility.UrlKeyValueEncode(this.Page.Request.Url.ToString())),
                        true)),
                    new KeyValuePair<string,string>("title",ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlAddCalendarDescription))}));
                ul.Controls.Add(AddCalendarButton);


                // Same URL shape as Add calendar, pointing at MainSettingPage instead.
                RollupSettingButton.Controls.Add(GetNoHrefATag(GetToobarMenuItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlCalendarSetting), "setting"), new KeyValuePair<string, string>[]{
                    new KeyValuePair<string,string>("href",SPHttpUtility.UrlPathEncode(
                        string.Format("{0}/_layouts/{1}/{2}?{3}={4}&{5}={6}",SPContext.Current.Web.Url,ProjectGlobal.ProjectName,
                        MainSettingPage.PageName,ProjectGlobal.WebPartIdKey,WebPartId,ProjectGlobal.WebPartUrlKey,
                        SPHttpUtility.UrlKeyValueEncode(this.Page.Request.Url.ToString())),
                        true)),
                    new KeyValuePair<string,string>("title",ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlCalendarSettingDescription))}));
                ul.Controls.Add(RollupSettingButton);
            }

            // The PDF export and print items are marked by class, while refresh, add filter,
            // collapse and expand are found through the client IDs sent in Render.
            PrintPdfButton.Controls.Add(GetNoHrefATag(GetToobarMenuItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrintPdfText), "export"), null));
            PrintPdfButton.Attributes.Add("title", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrintPdfText));
            PrintPdfButton.Attributes.Add("class", "printpdfoption");
            ul.Controls.Add(PrintPdfButton);

            refreshButton.Controls.Add(GetNoHrefATag(GetToobarMenuItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlRefreshTitle), string.Empty), null));
            refreshButton.Attributes.Add("title", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlRefreshTitle));
            ul.Controls.Add(refreshButton);

            CalFilterButton.Controls.Add(GetNoHrefATag(GetToobarMenuItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.WebPartSetting_CalendarFilterPage_AddFilter), "filter"), null));
            CalFilterButton.Attributes.Add("title", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.WebPartSetting_CalendarFilterPage_AddFilter));
            ul.Controls.Add(CalFilterButton);

            CollapseAllLinkButton.Controls.Add(GetNoHrefATag(GetToobarMenuItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlCollapseAllText), string.Empty), null));
            CollapseAllLinkButton.Attributes.Add("title", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlCollapseAllText));
            ul.Controls.Add(CollapseAllLinkButton);

            ExpandAllLinkButton.Controls.Add(GetNoHrefATag(GetToobarMenuItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlExpandAllText), string.Empty), null));
            ExpandAllLinkButton.Attributes.Add("title", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlExpandAllText));
            ul.Controls.Add(ExpandAllLinkButton);


            if (UserHasPermissionToViewSysMenu)
            {
                LicenseMgrButton.Controls.Add(GetNoHrefATag(GetToobarMenuItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlLicenseManagement), string.Empty), new KeyValuePair<string, string>[]{
                    new KeyValuePair<string,string>("href",LicenseUrl),
                    new KeyValuePair<string,string>("title",ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlLicenseManagementDescription))}));
                ul.Controls.Add(LicenseMgrButton);
            }

            // The print entry appears only when NeedShowPrint is true at PreRender.
            if (NeedShowPrint)
            {
                PrintButton.Controls.Add(GetNoHrefATag(GetToobarMenuItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrintText), string.Empty), null));
                PrintButton.Attributes.Add("title", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrintText));
                PrintButton.Attributes.Add("class", "printoption");
                ul.Controls.Add(PrintButton);
            }

            // The list goes into configMenuContainer, which is returned and appended to ConfigMenu
            // by OnPreRender right after the gear anchor.
            configMenuContainer.Controls.Add(ul);

            return configMenuContainer;
        }

        /// <summary>
        /// Builds the previous/next arrows as icon-only anchors with classes previous and next;
        /// their tooltips follow ViewType at OnInit time, and the list items' client IDs go to the
        /// script as prevItemButton and nextItemButton.
        /// </summary>
        private HtmlGenericControl BuildGoStep()
        {
            HtmlGenericControl ul = new HtmlGenericControl("ul");
            PrevItemImageButton.Controls.Add(GetNoHrefATag(string.Empty, new KeyValuePair<string, string>[]{
                  new KeyValuePair<string, string>("class", "previous"),
                  new KeyValuePair<string, string>("title",GetPreItemTip())}));
            ul.Controls.Add(PrevItemImageButton);

            NextItemImageButton.Controls.Add(GetNoHrefATag(string.Empty, new KeyValuePair<string, string>[]{
                 new KeyValuePair<string, string>("class", "next"),
                 new KeyValuePair<string, string>("title",GetNextItemTip())}));
            ul.Controls.Add(NextItemImageButton);
            return ul;
        }

        /// <summary>
        /// Builds the body of a JavaScript object literal, without outer braces, holding 25
        /// localized labels for filter field types, operators, logic words and Today at
        /// placeholders 0 to 24; Render wraps it as Resource:{...}. Each key must stay paired with
        /// the argument at its placeholder's position when entries are added.
        /// </summary>
        private string FilterResources
        {
            get
            {
                return CalendarFilterSettingPage.JsFormat(@"
                    Tp_Text:'{0}',
                    Tp_DateTime:'{1}',
                    Tp_Choice:'{2}',
                    Tp_MultiChoice:'{3}',
                    Tp_GridChoice:'{4}',
                    Tp_Lookup:'{5}',
                    Tp_LookupMulti:'{6}',
                    Tp_Integer:'{7}',
                    Tp_Number:'{8}',
                    Tp_Decimal:'{9}',
                    Tp_Currency:'{10}',
                    Tp_User:'{11}',
                    Tp_UserMulti:'{12}',
                    Op_Range:'{13}',
                    Op_Equal:'{14}',
                    Op_Contains:'{15}',
                    Tp_logicAnd:'{16}',
                    Tp_logicOr:'{17}',
                    Op_NotEqual: '{18}',
                    Op_GreaterThan: '{19}',
                    Op_LessThan: '{20}',
                    Op_GreaterThanEqual: '{21}',
                    Op_LessThanEqual: '{22}',
                    Op_NotContain: '{23}',
                    Today: '{24}'",
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeText"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeDateTime"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeChoice"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeMultiChoice"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeGridChoice"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeLookup"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeLookupMulti"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeInteger"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeNumber"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeDecimal"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeCurrency"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeUser"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_TypeUserMulti"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_OpRange"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_OpEqual"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterColumn_OpContains"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_FilterLogicAND"),
                    ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_FilterLogicOR"),
                    ProjectGlobal.ResourceManager.Core.GetText("Operator_Neq"),
                    ProjectGlobal.ResourceManager.Core.GetText("Operator_Gt"),
                    ProjectGlobal.ResourceManager.Core.GetText("Operator_Lt"),
                    ProjectGlobal.ResourceManager.Core.GetText("Operator_Gte"),
                    ProjectGlobal.ResourceManager.Core.GetText("Operator_Lte"),
                    ProjectGlobal.ResourceManager.Core.GetText("Operator_Nctn"),
                    ProjectGlobal.ResourceManager.Core.GetText("DatePicker_Today"));
            }
        }

    }
}
