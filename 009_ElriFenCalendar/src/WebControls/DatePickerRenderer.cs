/*
 * Builds the HTML for a SharePoint-style date picker as a strip of month grids, appending markup
 * to a caller's StringBuilder. RenderAsHtml first calls Init, which loads day names, resource
 * strings and the text direction once per DateOptions. It then fills monthInfo with each month
 * from one before StartMonthOffset to one after EndMonthOffset, counted from SelectedDate. Each
 * valid month in that range becomes its own div, and only offset 0 is visible. Header arrows
 * switch between these divs through HideUnhide, or at either end call the client picker object's
 * moveToDate. RenderDaysAsHtml lays out the week rows from Julian day numbers, and
 * RenderFooterAsHtml adds a today link.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace ElriFen.Calendar.WebControls
{
    /// <summary>
    /// Settings are plain fields and properties that are read on each render, so an instance should
    /// be fully configured before RenderAsHtml. Only a DateTimeOptions change makes Init reload its
    /// names and strings.
    /// </summary>
    class DatePickerRenderer
    {
        private string weekAcronymString;
        protected string backNavString;
        /// <summary>
        /// Cleared by the DateTimeOptions setter, so the next Init reloads day names and strings
        /// for the new options instead of keeping the old ones.
        /// </summary>
        private bool beInited;
        /// <summary>
        /// Set by Init when the DirectionDirValue resource reads rtl. It swaps the arrow images,
        /// adds an RTL suffix to the week CSS classes and sets the month div's CSS direction.
        /// </summary>
        protected bool needDirections;
        private bool showWeekNumber;
        protected const string cellformatTD = "<td class=\"{0}\" spbdatepicker=\"spbdatepicker\" onmouseover=\"this.className='{1}';\" onmouseout=\"this.className='{0}';\"  onclick=\"javascript:{5}('{2}')\" {6} ><a href=\"javascript:{5}('{2}')\" id=\"{3}\" ><span class=\"ms-offscreen\">{7}</span>{4}<span class=\"ms-offscreen\">{8}</span></a></td>\r";
        protected const string cellformatTDAjax = "<td class=\"{0}\" spbdatepicker=\"spbdatepicker\" onmouseover=\"this.className='{1}';\" onmouseout=\"this.className='{0}';\"  onclick=\"javascript:{5}('{2}')\" {6} ><a href=\"javascript:void(0);\" id=\"{3}\" ><span class=\"ms-offscreen\">{7}</span>{4}<span class=\"ms-offscreen\">{8}</span></a></td>\r";
        protected const string cellformatTDDisabled = "<td class=\"{0}\" spbdatepicker=\"spbdatepicker\">{4}</td>\r";
        protected const string closedivs = "</div></div>";
        protected const string dayabbr = " \"{0}\" ";
        private string[] dayFullNames;
        private string[] dayNames;
        protected const string dirltr = "; direction:ltr ";
        protected const string dirrtl = "; direction:rtl ";
        protected const string divclose = "</div>\r";
        protected const string divopen = "\r<div id=\"{0}\" spbdatepicker=\"spbdatepicker\" style=\"display:{1} {2} \" >\r";
        protected DateOptions dateOptions;
        protected const string emptyformatTD = "<td spbdatepicker=\"spbdatepicker\">&#160;</td>";
        protected const string firstrowformat = "<div class='ms-picker-header' spbdatepicker=\"spbdatepicker\"><table cellpadding=\"0\" cellspacing=\"0\" border=\"0\" class=\"{3}\" spbdatepicker=\"spbdatepicker\" ><tr spbdatepicker=\"spbdatepicker\">{0}{1}{2}</tr></table></div><div class='ms-picker-body' spbdatepicker=\"spbdatepicker\">";
        private short firstWeekOfYear;
        protected string forwardNavString;
        protected const string m_hideunhideformat = "HideUnhide('{0}','{1}','{2}');";
        private string imageDirName;
        private CultureInfo languageCulture;
        private int minJDay;
        private const string monthformat = " <td align=\"center\" class=\"{0}\" spbdatepicker=\"spbdatepicker\"  nowrap=\"nowrap\" >{1}</td>\r";
        /// <summary>
        /// Indexed by offset - startMonthOffset + 1. The first and last entries hold the months
        /// just outside the rendered range, which the header needs for its previous and next links.
        /// A Year of -1 marks a month that could not be computed or is not valid in the calendar.
        /// </summary>
        protected SimpleDate[] monthInfo;
        protected const string movedateformat = "MoveToDate('{0}');";
        private string nextNavText;
        protected const string nextprevformat = " <td align=\"center\" spbdatepicker=\"spbdatepicker\"><a href=\"javascript:{0}\" spbdatepicker=\"spbdatepicker\" accesskey=\"{2}\" title=\"{3}\">{1}</a></td>\r";
        protected const string opendivs = "<div class='ms-datepickerouter' spbdatepicker=\"spbdatepicker\"> <div class='ms-quickLaunch' spbdatepicker=\"spbdatepicker\" style='border-right-style: solid; border-right-width: 1px; border-right-color: #DDDFE0;'>";
        private string prevNavText;
        protected SimpleDate SelectedDate;
        private const string sRTL = "RTL";
        private bool suppressPostbackScript;
        protected const string tableclose = "</table>\r";
        protected const string tableopen = "<table spbdatepicker=\"spbdatepicker\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" class=\"{0}\" style=\"border-collapse: separate;\">\r";
        protected SimpleDate today;
        private const string weekdayheader = " <th spbdatepicker=\"spbdatepicker\" scope=\"col\" class=\"{0}\" nowrap=\"nowrap\"><abbr spbdatepicker=\"spbdatepicker\" title={3}>&#160;{1}{2}</abbr></th>\r";
        private const string weeknumberacronym = "<acronym title=\"{0}\" spbdatepicker=\"spbdatepicker\" >{1}</acronym>";
        private const string weeknumberformatTD = "<th spbdatepicker=\"spbdatepicker\" scope=\"row\" class=\"{0}\" onmouseover=\"this.className='{1}';\" onmouseout=\"this.className='{0}';\">{2}</td>\r";
        private const string weeknumberselectedLink = "<div spbdatepicker=\"spbdatepicker\" class=\"{0}\"><a spbdatepicker=\"spbdatepicker\" href=\"javascript:MoveToDate('{2}')\">{1}</a></div>";
        /// <summary>
        /// Shown as the previous arrow in left-to-right layout and as the next arrow when
        /// needDirections is set. ImageDirName replaces the path.
        /// </summary>
        protected string backgroundImage = "/_layouts/15/images/pickback.gif";
        private bool showFooter = true;
        private bool showNextPrevNavigation = true;
        private bool showNotThisMonthDays = true;
        private string CssClassDatePickerTable = "ms-picker-table";
        private string CssClassDayCenter = "ms-picker-daycenter";
        private string CssClassDayCenterOn = "ms-picker-daycenterOn";
        private string CssClassDayOtherMonth = "ms-picker-dayother";
        private string CssClassDayToday = "ms-picker-today";
        private string CssClassFooter = "ms-picker-footer";
        private string CssClassPickerMonthName = "ms-picker-month";
        private string CssClassWeek = "ms-picker-week";
        private string CssClassWeekBox = "ms-picker-weekbox";
        private string CssClassWeekDayName = "ms-picker-dayheader";
        private string CssClassWeekSelected = "ms-picker-weekselected";
        private string dayScriptName = "clickDay";
        /// <summary>
        /// {0} receives the navigation title as alt text and {1} the image URL. Used only when
        /// NextMonthText is null or empty.
        /// </summary>
        private string defaultNextNavText = "<img border=\"0\" alt=\"{0}\" src=\"{1}\" spbdatepicker=\"spbdatepicker\" />";
        private string defaultPrevNavText = "<img border=\"0\" alt=\"{0}\" src=\"{1}\" spbdatepicker=\"spbdatepicker\" />";
        /// <summary>
        /// Last month offset rendered after the selected month. Together with startMonthOffset's
        /// default of -1, five grids are produced, from one month before to three after.
        /// </summary>
        protected int endMonthOffset = 3;
        protected string forwardImage = "/_layouts/15/images/pickforward.gif";
        protected string headerformat = "&#160;{0}&#160;";
        protected string invisibleImage = "/_layouts/15/images/blank.gif";
        /// <summary>
        /// Taken from the constructing thread's UI culture. It feeds LanguageCulture, which every
        /// SPResource lookup in this class uses.
        /// </summary>
        private int localId = System.Threading.Thread.CurrentThread.CurrentUICulture.LCID;
        /// <summary>
        /// Inclusive upper bound on a cell's Julian day number. Cells beyond it, or below MinJDay
        /// (default 0), get the template without a click handler and a greyed style.
        /// </summary>
        private int maxJDay = 2666269;
        protected int startMonthOffset = -1;
        public DatePickerRenderer()
        {
            // With this default, a selected day looks like any other in-month day unless
            // SelectedDayStyle is set after construction.
            this.SelectedDayStyle = this.CssClassDayCenter;
        }
        /// <summary>
        /// PickerId names the client-side script object whose clickDay and moveToDate members the
        /// rendered links call, so it must be a valid script identifier on the page.
        /// </summary>
        public DatePickerRenderer(string pickerId, CalendarViewType viewType, SimpleDate selectedDate, string selectedDateString)
        {
            this.PickerId = pickerId;
            this.ViewType = viewType;
            this.SelectedDate = selectedDate;
            this.SelectedDateString = selectedDateString;
            this.SelectedDayStyle = this.CssClassDayCenter;
        }
        protected string PickerId
        {
            get;
            set;
        }
        protected CalendarViewType ViewType
        {
            get;
            set;
        }
        protected string SelectedDateString
        {
            get;
            set;
        }
        /// <summary>
        /// Template for clickable day cells. {0} cell class, {1} hover class, {2} encoded date for
        /// the handler, {3} anchor id, {4} day text, {5} handler expression, {6} extra cell
        /// attributes, {7} and {8} off-screen month and year text, {9} extra anchor attributes such
        /// as the grey style.
        /// </summary>
        protected string CellFormatTD
        {
            get
            {
                return "<td class=\"{0}\" spbdatepicker=\"spbdatepicker\" onmouseover=\"this.className='{1}';\" onmouseout=\"this.className='{0}';\"  onclick=\"javascript:{5}('{2}')\" {6} ><a href=\"javascript:void(0);\" id=\"{3}\" {9}><span class=\"ms-offscreen\">{7}</span>{4}<span class=\"ms-offscreen\">{8}</span></a></td>\r";
            }
        }
        internal string CssClassDatePicker
        {
            get
            {
                return this.CssClassDatePickerTable;
            }
        }
        internal string CssClassMonthName
        {
            get
            {
                return this.CssClassPickerMonthName;
            }
        }
        public DateOptions DateTimeOptions
        {
            get
            {
                return this.dateOptions;
            }
            set
            {
                this.dateOptions = value;
                this.beInited = false;
            }
        }
        public int EndMonthOffset
        {
            get
            {
                return this.endMonthOffset;
            }
            set
            {
                // Values outside 0 to 12 are silently ignored and the previous offset stays.
                if (value >= 0 && value < 13)
                {
                    this.endMonthOffset = value;
                }
            }
        }
        public short FirstWeekOfYear
        {
            get
            {
                return this.firstWeekOfYear;
            }
            set
            {
                this.firstWeekOfYear = value;
            }
        }
        public string ImageDirName
        {
            set
            {
                // The encoded value is used as a plain prefix, so it must end with a path
                // separator for the three image URLs to resolve.
                this.imageDirName = SPHttpUtility.UrlPathEncode(value, true);
                this.invisibleImage = this.imageDirName + "blank.gif";
                this.backgroundImage = this.imageDirName + "pickback.gif";
                this.forwardImage = this.imageDirName + "pickforward.gif";
            }
        }
        public int LangId
        {
            get
            {
                return this.localId;
            }
            set
            {
                this.localId = value;
            }
        }
        internal CultureInfo LanguageCulture
        {
            get
            {
                // Built on first access from LangId and reused afterwards.
                if (this.languageCulture == null)
                {
                    this.languageCulture = new CultureInfo(this.LangId, false);
                }
                return this.languageCulture;
            }
        }
        public int MaxJDay
        {
            get
            {
                return this.maxJDay;
            }
            set
            {
                this.maxJDay = value;
            }
        }
        public int MinJDay
        {
            get
            {
                return this.minJDay;
            }
            set
            {
                this.minJDay = value;
            }
        }
        public string NextMonthText
        {
            get
            {
                return this.nextNavText;
            }
            set
            {
                this.nextNavText = value;
            }
        }
        public string OnClickScriptHandler
        {
            get
            {
                return this.dayScriptName;
            }
            set
            {
                // Non-alphanumeric characters are stripped so the name can be placed safely in the
                // generated script. If nothing is left, the previous handler name is kept.
                string handlerName = SPStringUtility.RemoveNonAlphaNumericChars(value);
                if (!string.IsNullOrEmpty(handlerName))
                {
                    this.dayScriptName = handlerName;
                }
            }
        }
        public string PrevMonthText
        {
            get
            {
                return this.prevNavText;
            }
            set
            {
                this.prevNavText = value;
            }
        }
        internal string SelectedDayStyle
        {
            get;
            set;
        }
        public bool ShowFooter
        {
            get
            {
                return this.showFooter;
            }
            set
            {
                this.showFooter = value;
            }
        }
        public bool ShowNextPrevNavigation
        {
            get
            {
                return this.showNextPrevNavigation;
            }
            set
            {
                this.showNextPrevNavigation = value;
            }
        }
        public bool ShowNotThisMonthDays
        {
            get
            {
                return this.showNotThisMonthDays;
            }
            set
            {
                this.showNotThisMonthDays = value;
            }
        }
        public bool ShowWeekNumber
        {
            get
            {
                return this.showWeekNumber;
            }
            set
            {
                this.showWeekNumber = value;
            }
        }
        public int StartMonthOffset
        {
            get
            {
                return this.startMonthOffset;
            }
            set
            {
                // Accepts only -12 to 0; any other value is ignored.
                if (value > -13 && value <= 0)
                {
                    this.startMonthOffset = value;
                }
            }
        }
        internal bool SuppressPostbackScript
        {
            set
            {
                this.suppressPostbackScript = value;
            }
        }
        /// <summary>
        /// Marks months that fail to compute as invalid, renders every valid month from
        /// StartMonthOffset to EndMonthOffset, and leaves the extra slots at each end for the
        /// header's neighbour links.
        /// </summary>
        public virtual void RenderAsHtml(StringBuilder st)
        {
            this.Init();
            // Two extra slots hold the neighbour months. With the defaults, -1 and 3, the length
            // is 3 - (-1) + 3 = 7, for offsets -2 through 4 at indexes 0 through 6.
            this.monthInfo = new SimpleDate[this.endMonthOffset - this.startMonthOffset + 3];
            int monthOffset;
            SimpleDate monthDate = this.SelectedDate;
            // Walks backwards from -1 to startMonthOffset - 1. With a start of -1, this fills
            // indexes 1 and 0 with the months one and two before SelectedDate.
            monthOffset = -1;
            while (monthOffset >= this.startMonthOffset - 1)
            {
                monthDate = this.SelectedDate;
                try
                {
                    // Adding months can run past the calendar's supported range. Both the
                    // exception and an invalid local date leave the slot with Year -1 rather than
                    // stopping the render.
                    monthDate = this.dateOptions.AddMonths(monthDate, monthOffset);
                    if (!SPIntlCal.IsLocalDateValid(this.dateOptions.CalendarType, ref monthDate, this.dateOptions.HijriAdjustment))
                    {
                        monthDate.Year = -1;
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    monthDate.Year = -1;
                }
                this.monthInfo[monthOffset - this.startMonthOffset + 1] = monthDate;
                monthOffset--;
            }
            monthOffset = 0;
            // Runs to endMonthOffset + 1 so the slot after the last rendered month is filled for
            // its next arrow.
            while (monthOffset <= this.endMonthOffset + 1)
            {
                monthDate = this.SelectedDate;
                try
                {
                    monthDate = this.dateOptions.AddMonths(monthDate, monthOffset);
                    if (!SPIntlCal.IsLocalDateValid(this.dateOptions.CalendarType, ref monthDate, this.dateOptions.HijriAdjustment))
                    {
                        monthDate.Year = -1;
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    monthDate.Year = -1;
                }
                this.monthInfo[monthOffset - this.startMonthOffset + 1] = monthDate;
                monthOffset++;
            }
            monthOffset = this.startMonthOffset;
            while (monthOffset <= this.endMonthOffset)
            {
                // Months whose Year was set to -1 produce no div at all, so the strip may have
                // gaps at the calendar's limits.
                if (this.monthInfo[monthOffset - this.startMonthOffset + 1].Year > 0)
                {
                    this.RenderMonthAsHtml(st, monthOffset);
                }
                monthOffset++;
            }
        }
        /// <summary>
        /// Runs once until beInited is reset. It must run before any rendering step, because the
        /// day names, today and direction flags it sets are read throughout.
        /// </summary>
        protected void Init()
        {
            if (!this.beInited)
            {
                if (this.dateOptions == null)
                {
                    // Without supplied options, a default DateOptions with SPCalendarType.None is
                    // created, so rendering still has a calendar to work with.
                    this.dateOptions = new DateOptions(null, SPCalendarType.None, null, null, null, null, null);
                }
                this.today = this.dateOptions.Today;
                this.dayNames = this.dateOptions.GetDaysSuperShortAbbreviation();
                this.dayFullNames = this.dateOptions.DayNames;
                this.needDirections = string.Compare(SPResource.GetString(this.LanguageCulture, "DirectionDirValue", new object[0]), "rtl", StringComparison.OrdinalIgnoreCase) == 0;
                this.forwardNavString = SPResource.GetString(this.LanguageCulture, "DatePickerNextMonth", new object[0]);
                this.backNavString = SPResource.GetString(this.LanguageCulture, "DatePickerPreviousMonth", new object[0]);
                this.weekAcronymString = SPResource.GetString(this.LanguageCulture, "DatePickerWeekAcronym", new object[0]);
                this.beInited = true;
            }
        }
        /// <summary>
        /// Adds a full-width row containing a link that selects today through the picker's
        /// clickDay. It returns true whether or not the footer is shown.
        /// </summary>
        protected bool RenderFooterAsHtml(StringBuilder st, int colspan)
        {
            if (this.showFooter)
            {
                string linkFormat = "";
                SPContext current = SPContext.Current;
                // Sites with UIVersion 3 or lower get an inline style that removes the link
                // underline. A missing context or web takes the plain branch.
                if (current != null && current.Web != null && current.Web.UIVersion <= 3)
                {
                    linkFormat = "<a spbdatepicker=\"spbdatepicker\" style=\"text-decoration: none\"";
                }
                else
                {
                    linkFormat = "<a";
                }
                // {0} is the picker object, {1} today's serialized date encoded as a script string
                // literal, and {2} the HTML-encoded long date with weekday.
                linkFormat += " href=\"#\" spbdatepicker=\"spbdatepicker\" onclick=\"{0}.clickDay('{1}'); return false;\">{2}</a>";
                string serializedDayString = this.GetSerializedDayString(this.today);
                string todayLink = string.Format(CultureInfo.InvariantCulture, linkFormat, new object[]
				{
					this.PickerId,
					SPHttpUtility.EcmaScriptStringLiteralEncode(serializedDayString)
					,SPHttpUtility.HtmlEncode(this.dateOptions.GetDowLongDateString(this.today))
				});
                // The dir attribute repeats the DirectionDirValue resource. colspan comes from the
                // caller so the footer spans the week number column when present.
                st.AppendFormat("<tr spbdatepicker=\"spbdatepicker\"><td spbdatepicker=\"spbdatepicker\" colspan=\"{2}\" class=\"{0}\" dir=\"{3}\"><div spbdatepicker=\"spbdatepicker\">{1}</div></td></tr>", new object[]
				{
					this.CssClassFooter,
					this.GetTodayDayString(todayLink),
					colspan,
					SPResource.GetString(this.LanguageCulture, "DirectionDirValue", new object[0])
				});
            }
            return true;
        }
        /// <summary>
        /// Writes the header row with a previous cell, the month title from headerstring and a next
        /// cell, then opens the ms-picker-body div that RenderMonthAsHtml closes. The picker
        /// argument chooses between month-year and year-only titles.
        /// </summary>
        protected void RenderPickerHeaderAsHtml(StringBuilder str, int offset, string headerstring, string picker)
        {
            string prevCell;
            // Reads the slot one before this month's own index, offset - start + 1, so it is the
            // previous month. At the first rendered month it reaches index 0, the extra neighbour
            // slot.
            SimpleDate prevMonth = this.monthInfo[offset - this.startMonthOffset];
            string nextCell;
            if (prevMonth.Year > -1 && this.showNextPrevNavigation)
            {
                string prevTitle = this.backNavString + " " + ((picker == "datepicker") ? this.dateOptions.GetMonthYearString(prevMonth) : this.dateOptions.GetYearString(prevMonth));
                // At the first rendered month there is no hidden div to switch to, so the link
                // asks the client picker object to move to that month, passing ViewType and the
                // serialized date.
                if (offset == this.startMonthOffset)
                {
                    prevCell = string.Format(CultureInfo.InvariantCulture, " <td spbdatepicker=\"spbdatepicker\" align=\"center\"><a spbdatepicker=\"spbdatepicker\" href=\"javascript:{0}\" accesskey=\"{2}\" title=\"{3}\">{1}</a></td>\r", new object[]
					{
						string.Format(CultureInfo.InvariantCulture, "{0}.moveToDate('{1}','{2}');", new object[]
						{
							this.PickerId,
							this.ViewType,
							SPHttpUtility.EcmaScriptStringLiteralEncode(this.GetSerializedDayString(prevMonth))
						}),
						string.IsNullOrEmpty(this.prevNavText) ? string.Format(CultureInfo.InvariantCulture, this.defaultPrevNavText, new object[]
						{
							prevTitle,
							this.needDirections ? this.forwardImage : this.backgroundImage
						}) : SPHttpUtility.HtmlEncode(this.prevNavText),
						"&lt;",
						prevTitle
					});
                }
                else
                {
                    // Builds a yyyyMM01 key. For example, March 2024 gives 20240301, which
                    // HideUnhide receives along with the div to hide and the div to show.
                    string monthStart = prevMonth.Year.ToString("0000", CultureInfo.InvariantCulture) + prevMonth.Month.ToString("00", CultureInfo.InvariantCulture) + "01";
                    prevCell = string.Format(CultureInfo.InvariantCulture, " <td spbdatepicker=\"spbdatepicker\" align=\"center\"><a spbdatepicker=\"spbdatepicker\" href=\"javascript:{0}\" accesskey=\"{2}\" title=\"{3}\">{1}</a></td>\r", new object[]
					{
						string.Format(CultureInfo.InvariantCulture, "HideUnhide('{0}','{1}','{2}');", new object[]
						{
							this.GetDivName(offset),
							this.GetDivName(offset - 1),
							monthStart
						}),
						string.IsNullOrEmpty(this.prevNavText) ? string.Format(CultureInfo.InvariantCulture, this.defaultPrevNavText, new object[]
						{
							prevTitle,
							this.needDirections ? this.forwardImage : this.backgroundImage
						}) : SPHttpUtility.HtmlEncode(this.prevNavText),
						"&lt;",
						prevTitle
					});
                }
            }
            else
            {
                prevCell = "<td spbdatepicker=\"spbdatepicker\">&#160;</td>";
            }
            // Slot one after this month's own index, which holds the next month. For the last
            // rendered month this is the extra slot filled by RenderAsHtml.
            SimpleDate nextMonth = this.monthInfo[offset - this.startMonthOffset + 2];
            if (nextMonth.Year > -1 && this.showNextPrevNavigation)
            {
                string nextTitle = this.forwardNavString + " " + ((picker == "datepicker") ? this.dateOptions.GetMonthYearString(nextMonth) : this.dateOptions.GetYearString(nextMonth));
                // At the last rendered month the next link calls moveToDate, like the first
                // month's previous link. Months inside the range just switch visible divs.
                if (offset == this.endMonthOffset)
                {
                    nextCell = string.Format(CultureInfo.InvariantCulture, " <td spbdatepicker=\"spbdatepicker\" align=\"center\"><a spbdatepicker=\"spbdatepicker\" href=\"javascript:{0}\" accesskey=\"{2}\" title=\"{3}\">{1}</a></td>\r", new object[]
					{
						string.Format(CultureInfo.InvariantCulture, "{0}.moveToDate('{1}','{2}');", new object[]
						{
							this.PickerId,
							this.ViewType,
							SPHttpUtility.EcmaScriptStringLiteralEncode(this.GetSerializedDayString(nextMonth))
						}),
						string.IsNullOrEmpty(this.nextNavText) ? string.Format(CultureInfo.InvariantCulture, this.defaultNextNavText, new object[]
						{
							nextTitle,
							this.needDirections ? this.backgroundImage : this.forwardImage
						}) : SPHttpUtility.HtmlEncode(this.nextNavText),
						"&gt;",
						nextTitle
					});
                }
                else
                {
                    string monthStart = nextMonth.Year.ToString("0000", CultureInfo.InvariantCulture) + nextMonth.Month.ToString("00", CultureInfo.InvariantCulture) + "01";
                    nextCell = string.Format(CultureInfo.InvariantCulture, " <td spbdatepicker=\"spbdatepicker\" align=\"center\"><a spbdatepicker=\"spbdatepicker\" href=\"javascript:{0}\" accesskey=\"{2}\" title=\"{3}\">{1}</a></td>\r", new object[]
					{
						string.Format(CultureInfo.InvariantCulture, "HideUnhide('{0}','{1}','{2}');", new object[]
						{
							this.GetDivName(offset),
							this.GetDivName(offset + 1),
							monthStart
						}),
						string.IsNullOrEmpty(this.nextNavText) ? string.Format(CultureInfo.InvariantCulture, this.defaultNextNavText, new object[]
						{
							nextTitle,
							this.needDirections ? this.backgroundImage : this.forwardImage
						}) : SPHttpUtility.HtmlEncode(this.nextNavText),
						"&gt;",
						nextTitle
					});
                }
            }
            else
            {
                nextCell = "<td spbdatepicker=\"spbdatepicker\">&#160;</td>";
            }
            str.AppendFormat("<div spbdatepicker=\"spbdatepicker\" class='ms-picker-header'><table spbdatepicker=\"spbdatepicker\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" class=\"{3}\" ><tr>{0}{1}{2}</tr></table></div><div class='ms-picker-body' spbdatepicker=\"spbdatepicker\">", new object[]
			{
				prevCell,
				headerstring,
				nextCell,
				this.CssClassDatePickerTable
			});
        }
        /// <summary>
        /// Falls back on DateOptions' localized short date format; used for week-link targets and
        /// when ISO serialization fails.
        /// </summary>
        protected string GetDayString(SimpleDate di)
        {
            return this.dateOptions.GetShortDateString(di);
        }
        /// <summary>
        /// Offset 0 gives DatePickerDiv, -2 gives DatePickerDivM2 and 3 gives DatePickerDivP3. The
        /// header's HideUnhide calls depend on these ids matching the ones RenderMonthAsHtml
        /// writes.
        /// </summary>
        protected string GetDivName(int offset)
        {
            string divName = "DatePickerDiv";
            if (offset < 0)
            {
                int num = -offset;
                return divName + "M" + num.ToString(CultureInfo.InvariantCulture);
            }
            if (offset > 0)
            {
                divName = divName + "P" + offset.ToString(CultureInfo.InvariantCulture);
            }
            return divName;
        }
        protected string GetISO8601DayString(SimpleDate di)
        {
            return CalendarUtility.GetISO8601DateString(di);
        }
        /// <summary>
        /// Prefers the ISO 8601 form. Any exception from that conversion falls back to the
        /// localized short date, so the client may receive either format.
        /// </summary>
        protected string GetSerializedDayString(SimpleDate di)
        {
            string result = string.Empty;
            try
            {
                result = this.GetISO8601DayString(di);
            }
            catch (Exception)
            {
                result = this.GetDayString(di);
            }
            return result;
        }
        /// <summary>
        /// Checks in priority order. Today wins over selected, selected over out-of-month, and
        /// everything else gets the plain day class.
        /// </summary>
        private string GetDayStyle(bool isSelected, bool inMonth, bool isToday)
        {
            if (isToday)
            {
                return this.CssClassDayToday;
            }
            if (isSelected)
            {
                return this.SelectedDayStyle;
            }
            if (!inMonth)
            {
                return this.CssClassDayOtherMonth;
            }
            return this.CssClassDayCenter;
        }
        private string GetTodayDayString(string todayDate)
        {
            string todayFormat = SPResource.GetString(this.LanguageCulture, "TodayDate", new object[0]);
            return string.Format(CultureInfo.InvariantCulture, todayFormat, new object[]
			{
				todayDate
			});
        }
        /// <summary>
        /// Writes the weekday header and the week rows for the month in selectedDate, starting each
        /// grid on FirstDayOfWeek and padding with days from the neighbouring months. Dates advance
        /// by both a Julian day counter, used for range checks, and a SimpleDate, used for display.
        /// It always returns true.
        /// </summary>
        private bool RenderDaysAsHtml(StringBuilder renderBuilder, ref SimpleDate selectedDate, int monthDays)
        {
            SimpleDate gridStart = selectedDate;
            gridStart.Day = 1;
            bool isWeekSelected = false;
            int firstDayJulianDay = SPIntlCal.LocalToJulianDay(this.dateOptions.CalendarType, ref gridStart, this.dateOptions.HijriAdjustment);
            // Weekday of the month's first day on the same 0 to 6 scale as FirstDayOfWeek, derived
            // from its Julian day number.
            int firstWeekDay = (firstDayJulianDay + 1) % 7;
            int firstDayOfWeek = this.dateOptions.FirstDayOfWeek;
            int leadingDays = 0;
            int cellJulianDay = firstDayJulianDay;
            if (firstWeekDay != firstDayOfWeek)
            {
                // Number of days from the previous month shown before day 1. For example, a first
                // weekday of 0 with FirstDayOfWeek 1 gives (0 - 1 + 7) % 7 = 6 leading cells.
                leadingDays = (firstWeekDay - firstDayOfWeek + 7) % 7;
                cellJulianDay -= leadingDays;
                // If the first leading day falls before the calendar's supported range, gridStart
                // gets Year -1 and those cells render empty.
                if (!SPIntlCal.IsSupportedLocalJulianDay(this.dateOptions.CalendarType, cellJulianDay))
                {
                    gridStart.Year = -1;
                }
                else
                {
                    SPIntlCal.JulianDayToLocal(this.dateOptions.CalendarType, cellJulianDay, ref gridStart, this.dateOptions.HijriAdjustment);
                }
            }
            // Rounds the leading days plus the month's days up to whole weeks. For example, 31
            // days with 6 leading gives 7 * ((31 + 6 + 6) / 7) = 42 cells, or six rows.
            int cellCount = 7 * ((monthDays + leadingDays + 7 - 1) / 7);
            int lastCellJulianDay = cellJulianDay + cellCount - 1;
            SimpleDate gridEnd = selectedDate;
            // gridEnd holds the date of the last cell. It is used later to jump to the following
            // month, or marked with Year -1 when that date is unsupported.
            if (!SPIntlCal.IsSupportedLocalJulianDay(this.dateOptions.CalendarType, lastCellJulianDay))
            {
                gridEnd.Year = -1;
            }
            else
            {
                SPIntlCal.JulianDayToLocal(this.dateOptions.CalendarType, lastCellJulianDay, ref gridEnd, this.dateOptions.HijriAdjustment);
            }
            SimpleDate cellDate = gridStart;
            this.RenderWeekHeaderAsHtml(renderBuilder);
            for (int i = 0; i < cellCount / 7; i++)
            {
                renderBuilder.Append("<tr spbdatepicker=\"spbdatepicker\">\r");
                if (this.showWeekNumber)
                {
                    string weekStartText;
                    SimpleDate dateTime;
                    int weekNumber;
                    // Here cellDate is the first cell of the row. An invalid date falls back to
                    // the month's first day for both the week number and the link target.
                    if (cellDate.Year > -1)
                    {
                        cellDate = this.dateOptions.fixYear(cellDate);
                        weekStartText = this.GetDayString(cellDate);
                        try
                        {
                            // The week is numbered from its last day, six days on, so a row that
                            // crosses a year boundary takes the number its end falls in. A result
                            // of zero or less retries with the row's first day.
                            dateTime = this.dateOptions.AddDays(cellDate, 6);
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            dateTime = cellDate;
                        }
                        weekNumber = SPIntlCal.GetWeekNumber(this.dateOptions.CalendarType, dateTime, this.dateOptions.FirstDayOfWeek, this.firstWeekOfYear);
                        if (weekNumber <= 0)
                        {
                            weekNumber = SPIntlCal.GetWeekNumber(this.dateOptions.CalendarType, cellDate, this.dateOptions.FirstDayOfWeek, this.firstWeekOfYear);
                        }
                    }
                    else
                    {
                        dateTime = selectedDate;
                        dateTime.Day = 1;
                        dateTime = this.dateOptions.fixYear(dateTime);
                        weekNumber = SPIntlCal.GetWeekNumber(this.dateOptions.CalendarType, dateTime, this.dateOptions.FirstDayOfWeek, this.firstWeekOfYear);
                        weekStartText = this.GetDayString(dateTime);
                    }
                    // Each row header links to MoveToDate with the row's first day. The acronym
                    // title comes from the DatePickerWeekAcronym resource with the week number
                    // substituted.
                    renderBuilder.AppendFormat("<th spbdatepicker=\"spbdatepicker\" scope=\"row\" class=\"{0}\" onmouseover=\"this.className='{1}';\" onmouseout=\"this.className='{0}';\">{2}</td>\r", new object[]
					{
						isWeekSelected? this.needDirections ? CssClassWeekSelected + "RTL" : CssClassWeekSelected : this.needDirections ? CssClassWeek + "RTL" : CssClassWeek,
						this.needDirections ? CssClassWeekSelected + "RTL" : CssClassWeekSelected,
						string.Format(CultureInfo.InvariantCulture, "<div class=\"{0}\"><a href=\"javascript:MoveToDate('{2}')\">{1}</a></div>", new object[]
						{
							this.needDirections ? CssClassWeekBox + "RTL" : CssClassWeekBox,
							string.Format(CultureInfo.InvariantCulture, "<acronym title=\"{0}\" >{1}</acronym>", new object[]
							{
								string.Format(CultureInfo.InvariantCulture, weekAcronymString, new object[]
								{
									weekNumber
								}),
								weekNumber
							}),
							SPHttpUtility.EcmaScriptStringLiteralEncode(weekStartText)
						})
					});
                }
                for (int j = 0; j < 7; j++)
                {
                    cellDate = this.dateOptions.fixYear(cellDate);
                    // Membership in the month is judged by month number only. inRange compares the
                    // running Julian day with MinJDay and MaxJDay.
                    bool inMonth = cellDate.Month == selectedDate.Month;
                    bool isSelectedDay = cellDate.Year == selectedDate.Year && cellDate.Month == selectedDate.Month && cellDate.Day == selectedDate.Day;
                    bool inRange = cellJulianDay <= this.maxJDay && cellJulianDay >= this.minJDay;
                    // && binds before ||. Out-of-month cells are blanked only when
                    // ShowNotThisMonthDays is off, while an invalid year blanks any cell.
                    if (!this.showNotThisMonthDays && !inMonth || cellDate.Year <= 0)
                    {
                        renderBuilder.AppendFormat("<td spbdatepicker=\"spbdatepicker\">&#160;</td>", new object[0]);
                    }
                    else
                    {
                        string serializedDayString = this.GetSerializedDayString(cellDate);
                        string dayChar = this.dateOptions.GetDayChar(cellDate.Day);
                        // Only in-month cells get a yyyyMMdd anchor id, for example 20240305.
                        // Padding cells get an empty id.
                        string dayId = (inMonth ? (cellDate.Year.ToString("0000", CultureInfo.InvariantCulture) + cellDate.Month.ToString("00", CultureInfo.InvariantCulture) + cellDate.Day.ToString("00", CultureInfo.InvariantCulture)) : "");
                        bool isSelectable = inMonth && inRange;
                        string disabledStyle = string.Empty;
                        if (!isSelectable)
                        {
                            disabledStyle = "style=\"color: #a5a5a5;\"";
                        }
                        // Out-of-range days use a template that reads only {0} and {4}, so they
                        // show the day with no link or handler.
                        string cellFormat = inRange ? this.CellFormatTD : "<td spbdatepicker=\"spbdatepicker\" class=\"{0}\">{4}</td>\r";
                        object[] args = new object[10];
                        // isSelectable is passed as the in-month flag, so an in-month day outside
                        // the Julian range is styled like a day from another month.
                        args[0] = this.GetDayStyle(isSelectedDay, isSelectable, this.today == cellDate);
                        args[1] = this.CssClassDayCenterOn;
                        args[2] = SPHttpUtility.EcmaScriptStringLiteralEncode(serializedDayString);
                        args[3] = SPHttpUtility.HtmlEncode(dayId);
                        args[4] = SPHttpUtility.HtmlEncode(dayChar);
                        // Produces an expression such as picker.clickDay, built from PickerId and
                        // the sanitized handler name, which the cell calls with the serialized
                        // date.
                        args[5] = string.Format("{0}.{1}", this.PickerId, this.dayScriptName);
                        args[6] = "";
                        // Month name and year go into off-screen spans around the day number, so
                        // the link text carries the full date.
                        args[7] = this.dateOptions.GetMonthNames(cellDate)[cellDate.Month - 1];
                        args[8] = " " + this.dateOptions.GetYearString(cellDate);
                        args[9] = disabledStyle;
                        renderBuilder.AppendFormat(cellFormat, args);
                    }
                    cellJulianDay++;
                    // Day is incremented as a plain field and never rolls over. At the boundaries
                    // below, cellDate is reset to day 1 of the next month in the grid.
                    int day = cellDate.Day;
                    cellDate.Day = day + 1;
                    // After the last leading cell, cellDate jumps to day 1 of this month. When
                    // leadingDays is 0 this index is -1 and never matches.
                    if (7 * i + j == leadingDays - 1)
                    {
                        cellDate = selectedDate;
                        cellDate.Day = 1;
                    }
                    else if (7 * i + j == leadingDays + monthDays - 1)
                    {
                        cellDate = gridEnd;
                        cellDate.Day = 1;
                    }
                }
                renderBuilder.Append("</tr>\r");
            }
            return true;
        }
        /// <summary>
        /// Writes one header row, with an empty corner cell when week numbers are shown. It always
        /// returns true.
        /// </summary>
        private bool RenderWeekHeaderAsHtml(StringBuilder renderBuilder)
        {
            renderBuilder.Append("<tr spbdatepicker=\"spbdatepicker\">\r");
            if (this.showWeekNumber)
            {
                renderBuilder.AppendFormat(" <th spbdatepicker=\"spbdatepicker\" scope=\"col\" class=\"{0}\" nowrap=\"nowrap\"><abbr spbdatepicker=\"spbdatepicker\" title={3}>&#160;{1}{2}</abbr></th>\r", new object[]
				{
					this.CssClassWeekDayName,
					"",
					"",
					""
				});
            }
            int dayIndex = 0;
            for (int i = 0; i < 7; i++)
            {
                // Rotates the weekday columns to start at FirstDayOfWeek. For example, with 1 the
                // columns use indexes 1 through 6, then 0.
                dayIndex = (i + this.dateOptions.FirstDayOfWeek) % 7;
                renderBuilder.AppendFormat(" <th spbdatepicker=\"spbdatepicker\" scope=\"col\" class=\"{0}\" nowrap=\"nowrap\"><abbr spbdatepicker=\"spbdatepicker\" title={3}>&#160;{1}{2}</abbr></th>\r", new object[]
				{
					this.CssClassWeekDayName,
					this.dayNames[dayIndex],
					"&#160;",
					string.Format(CultureInfo.InvariantCulture, " \"{0}\" ", new object[]
					{
						this.dayFullNames[dayIndex]
					})
				});
            }
            renderBuilder.Append("</tr>\r");
            return true;
        }
        /// <summary>
        /// Writes one complete month block: an optional script, the outer divs, the header with
        /// arrows, the day table and the footer. It does nothing for a month marked with a negative
        /// year.
        /// </summary>
        private void RenderMonthAsHtml(StringBuilder renderBuilder, int offset)
        {
            SimpleDate simpleDate = this.monthInfo[offset - this.startMonthOffset + 1];
            if (simpleDate.Year >= 0)
            {
                int monthDays = SPIntlCal.DaysInLocalMonth(this.dateOptions.CalendarType, ref simpleDate, this.dateOptions.HijriAdjustment);
                // Only the selected month's block sets the page's g_currentID to SelectedDate as
                // yyyyMMdd, and only when SuppressPostbackScript is not set.
                if (offset == 0 && !this.suppressPostbackScript)
                {
                    string value = "<script type=\"text/javascript\"> g_currentID=\"" + this.SelectedDate.Year.ToString("0000", CultureInfo.InvariantCulture) + this.SelectedDate.Month.ToString("00", CultureInfo.InvariantCulture) + this.SelectedDate.Day.ToString("00", CultureInfo.InvariantCulture) + "\";</script>";
                    renderBuilder.Append(value);
                }
                // Only offset 0 starts visible. The other month divs start hidden and are shown by
                // the header's HideUnhide links using the ids from GetDivName.
                renderBuilder.AppendFormat("\r<div spbdatepicker=\"spbdatepicker\" id=\"{0}\" style=\"display:{1} {2} \" >\r", this.GetDivName(offset), (offset == 0) ? "block" : "none", this.needDirections ? "; direction:rtl " : "; direction:ltr ");
                renderBuilder.Append("<div spbdatepicker=\"spbdatepicker\" class='ms-datepickerouter'> <div spbdatepicker=\"spbdatepicker\" class='ms-quickLaunch' style='border-right-style: solid; border-right-width: 1px; border-right-color: #DDDFE0;'>");
                string monthCellFormat = " <td spbdatepicker=\"spbdatepicker\" align=\"center\" class=\"{0}\"  nowrap=\"nowrap\" >{1}</td>\r";
                object[] monthCellArgs = new object[2];
                monthCellArgs[0] = this.CssClassPickerMonthName;
                monthCellArgs[1] = string.Format(CultureInfo.InvariantCulture, this.headerformat, new object[]
				{
					this.dateOptions.GetMonthYearString(simpleDate)
				});
                string headerstring = string.Format(CultureInfo.InvariantCulture, monthCellFormat, monthCellArgs);
                this.RenderPickerHeaderAsHtml(renderBuilder, offset, headerstring, "datepicker");
                renderBuilder.Append(string.Format(CultureInfo.InvariantCulture, "<table spbdatepicker=\"spbdatepicker\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" class=\"{0}\" style=\"border-collapse: separate;\">\r", new object[]
				{
					this.CssClassDatePickerTable
				}));
                this.RenderDaysAsHtml(renderBuilder, ref simpleDate, monthDays);
                // Passes colspan 9 when week numbers are shown and 8 otherwise.
                this.RenderFooterAsHtml(renderBuilder, this.showWeekNumber ? 9 : 8);
                renderBuilder.Append("</table>\r");
                // The two closing pairs close, in order, the ms-picker-body div opened by the
                // header and the quickLaunch div, then the datepickerouter div and the month div
                // opened above.
                renderBuilder.Append("</div></div>");
                renderBuilder.Append("</div></div>");
            }
        }
    }
}
