/*
 * Renders a SharePoint calendar agenda view as HTML: after the base header it writes a
 * month/week/day mode switch and then a table that lists events day by day. GenerateAgendaTable
 * first builds the shared tableTitles column list from three fixed columns plus the profile's view
 * fields. It drops hidden columns and applies renamed headers. It then walks each day of the
 * chosen range and adds one row per event that spans that day. GenerateRow fills each row's cells
 * in the same order as tableTitles, so it depends on that list having been built first. The
 * duration and day-difference helpers trim event times to the day being shown, and the Julian-day
 * helpers convert the shown dates to the site's calendar type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Data;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Client.Utilities;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.Administration;

using ElriFen.Calendar.Model;

namespace ElriFen.Calendar
{
    /// <summary>
    /// Agenda view renderer; the mode radio list and the per-day event table are written after the
    /// output of SummaryCalendarRenderer.Render.
    /// </summary>
    internal class AgendaCalendarRenderer : SummaryCalendarRenderer
    {
        /// <summary>
        /// Takes the selected date from DateOptions and leaves EventItems, Profile and CalendarID
        /// unset, although Render and GenerateAgendaTable read all three.
        /// </summary>
        internal AgendaCalendarRenderer(DateOptions dateOptions, SPCalendarType alternateCalendarType)
            : base(dateOptions, alternateCalendarType)
        {
            this.AgendaRangeData = new AgendaRange(this.DateOptions, this.DateOptions.SelectedDate);
        }

        /// <summary>
        /// Full constructor for rendering: the selected date goes to the base class first, and
        /// AgendaRange is then built from the resulting SelectedDate.
        /// </summary>
        internal AgendaCalendarRenderer(DateOptions dateOptions, SPCalendarType alternateCalendarType, 
            Microsoft.SharePoint.Utilities.SimpleDate selectedDate, IList<ICalendarItem> eventItems, 
            CalendarProfile profile, string calendarId)
            : base(dateOptions, alternateCalendarType, selectedDate)
        {
            this.AgendaRangeData = new AgendaRange(this.DateOptions, this.SelectedDate);
            this.EventItems = eventItems;
            this.Profile = profile;
            this.CalendarID = calendarId;
        }

        internal AgendaRange AgendaRangeData
        {
            get;
            set;
        }

        /// <summary>
        /// Events to place in the table; GenerateAgendaTable filters this whole list again for
        /// every day in the range.
        /// </summary>
        public IList<ICalendarItem> EventItems { get; set; }


        /// <summary>
        /// Ordered column list as (header key, type) pairs; "Mapping" marks the built-in columns.
        /// GenerateAgendaTable fills it, and GenerateRow reads it so that body cells line up with
        /// the header cells.
        /// </summary>
        protected List<KeyValuePair<string, string>> tableTitles;
        private const string CssTableStyle = "ms-acal-agend-table";
        private const string CssTdStyle = "ms-acal-agend-tdclass";
        /// <summary>
        /// Events that span the day currently being rendered; it is replaced on each pass of the
        /// day loop.
        /// </summary>
        private List<ICalendarItem> currentEventItems;
        #region settings

        private CalendarProfile Profile { get; set; }

        private string CalendarID { get; set; }
        #endregion

        #region custom GenerateTableMethod

        /// <summary>
        /// Writes the base header, then a div holding the mode label and radio list, then the
        /// agenda table, all through Writer.
        /// </summary>
        internal override void Render(StringBuilder builder)
        {
            //Reset Header
            base.Render(builder);

            var divContainer = new HtmlGenericControl("div");
            divContainer.Attributes.Add("style", "padding-right: 100px;text-align: right;padding-bottom: 15px;");
            //Show
            var lable = new Label();
            lable.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAgendaViewMode);
            divContainer.Controls.Add(lable);
            //show 
            var rbl = new RadioButtonList();
            rbl.Items.Add(new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.BasicSettingPage_AgendaViewByMonth), "month"));
            rbl.Items.Add(new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.BasicSettingPage_AgendaViewByWeek), "week"));
            rbl.Items.Add(new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.BasicSettingPage_AgendaViewByDay), "day"));

            rbl.RepeatDirection = RepeatDirection.Horizontal;
            rbl.RepeatLayout = RepeatLayout.Flow;
            // A show mode stored in a cookie wins over the profile setting; the same lookup is
            // repeated in GenerateAgendaTable, so the selected radio item and the table use the
            // same mode.
            var showMode = ProjectGlobal.getAgendaViewShowModeFromCookie() ?? Profile.BasicSetting.AgendViewShowMode;
            // The enum's numeric value is used as the item index, so the items must be added in
            // the order month, week, day to match it.
            rbl.SelectedIndex = (int)showMode;
            // The client-side handler receives the list element and CalendarID, which lets it
            // switch the mode for this calendar instance.
            rbl.Attributes.Add("onclick", "SPB.CalendarRollup.AgendaView.prototype.radioButtonListClick(this," + CalendarID + ")");
            divContainer.Controls.Add(rbl);
            Writer.Write(ProjectGlobal.RenderControl(divContainer));

            Writer.Write(ProjectGlobal.RenderControl(this.GenerateAgendaTable()));
        }

        /// <summary>
        /// Builds the header row from tableTitles, then the body rows for each day of the range.
        /// Day groups alternate between the even and odd row CSS classes, and only the first row of
        /// a day shows the date.
        /// </summary>
        public Table GenerateAgendaTable()
        {
            DateTime startDate;

            #region table
            // The three built-in columns always come first, in this order; view fields follow, and
            // an exact (name, type) pair that is already present is not added twice.
            tableTitles = new List<KeyValuePair<string, string>>();
            tableTitles.Add(new KeyValuePair<string, string>("Calendar Time", "Mapping"));
            tableTitles.Add(new KeyValuePair<string, string>("Duration", "Mapping"));
            tableTitles.Add(new KeyValuePair<string, string>("Title", "Mapping"));
            foreach (var v in Profile.ViewFieldsWithTypeInfo)
            {
                if (!tableTitles.Contains(new KeyValuePair<string, string>(v.DisplayName, v.TypeAsString)))
                {
                    tableTitles.Add(new KeyValuePair<string, string>(v.DisplayName, v.TypeAsString));
                }
            }
            // Rename items with Checked false hide a column. Only the first column that matches on
            // both name and type is removed for each such item.
            List<AgendaColumnRenameItem> filters = Profile.BasicSetting.AgendaColumnRenameItems;
            if (filters != null && filters.Count > 0)
            {
                foreach (var item in filters.Where(i => i != null && i.Checked == false))
                {
                    List<KeyValuePair<string, string>> matchingTitles = (tableTitles.Where(i => i.Key == item.ColumnName && i.Value == item.TypeAsString).ToList());
                    if (matchingTitles.Count > 0)
                    {
                        tableTitles.Remove(matchingTitles[0]);
                    }
                }
            }
            var table = new Table();
            table.CssClass = CssTableStyle;
            table.Attributes.Add("cellpadding", "5");
            table.Attributes.Add("cellspacing", "0");
            var headerRow = new TableHeaderRow();

            foreach (var title in tableTitles)
            {
                var cell = new TableHeaderCell
                {
                    Text = title.Key
                };

                // Built-in columns and "All Day Event" get localized header text; the rename
                // lookup that follows matches ColumnName against this already-replaced text.
                if (title.Key == "Calendar Time")
                {
                    cell.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAgendaCalendarTimeText);
                }
                if (title.Key == "Duration")
                {
                    cell.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAgendaDurationText);
                }
                if (title.Key == "Title")
                {
                    cell.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAgendaTitleText);
                }
                if (title.Key == "All Day Event")
                {
                    cell.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAgendaAllDayEventText);
                }
                if (filters != null && filters.Count > 0)
                {
                    // A rename item matches when its ColumnName equals the current header text and
                    // its TypeAsString equals the column type. Only the first match is used, and
                    // its DisplayName is HTML-encoded.
                    List<AgendaColumnRenameItem> matchingRenames = filters.Where(i => i.ColumnName == cell.Text && i.TypeAsString == title.Value).ToList();
                    if (matchingRenames.Count > 0)
                    {
                        cell.Text = SPHttpUtility.HtmlEncode(matchingRenames[0].DisplayName);
                    }
                }
                cell.HorizontalAlign = HorizontalAlign.Left;
                headerRow.Cells.Add(cell);
            }
            table.Rows.Add(headerRow);
            #endregion

            //table body
            int timeSpan;
            var showMode = ProjectGlobal.getAgendaViewShowModeFromCookie() ?? Profile.BasicSetting.AgendViewShowMode;
            switch (showMode)
            {
                // Day mode shows one day. Week mode shows seven days starting at the configured
                // first day of the week. Month mode shows every day from the 1st up to the same
                // day of the next month, for example 29 days for February 2024.
                case AgendViewShow.ByDay:
                    // The year, month and day are read in DateOptions.Calendar. The DateTime that
                    // results still holds a Gregorian date, which the date cells later convert
                    // back to the site calendar.
                    startDate = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, DateOptions.Calendar);
                    timeSpan = 1;
                    break;
                case AgendViewShow.ByWeek:
                    startDate = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, DateOptions.Calendar);
                    startDate = this.GoToMonday(startDate, DateOptions.FirstDayOfWeek);
                    timeSpan = 7;
                    break;
                case AgendViewShow.ByMonth:
                default:
                    startDate = new DateTime(SelectedDate.Year, SelectedDate.Month, 1, DateOptions.Calendar);
                    timeSpan = this.DvalueDateTime(startDate, startDate.AddMonths(1));
                    break;
            }
            int bodyCounter = 0;
            int cellStyle = 0;

            for (; bodyCounter < timeSpan; bodyCounter++)
            {
                // An event covers the day when |day−start| + |day−end| = |start−end|, in whole
                // days. For an event from Mar 3 to Mar 5 and the day Mar 4, this gives 1+1 = 2, so
                // it is kept; for Mar 6 it gives 3+1 ≠ 2, so it is skipped. Multi-day events
                // therefore repeat on every day they span.
                this.currentEventItems = (from item in this.EventItems
                                          where (this.DvalueDateTime(startDate, ConvertToDatetime(item.StartDate)) + this.DvalueDateTime(startDate, ConvertToDatetime(item.EndDate))) == 
                                          (this.DvalueDateTime(ConvertToDatetime(item.StartDate), ConvertToDatetime(item.EndDate)))
                                          orderby Convert.ToDateTime(item.StartDate, CultureInfo.InvariantCulture), item.Title
                                          select item).ToList();
                // Days with no events produce no rows and do not advance cellStyle, so the row
                // shading alternates only between days that have events.
                if (this.currentEventItems.Count > 0)
                {
                    // Counts the rows within the day; GenerateRow treats id 0 as the day's first
                    // row.
                    int id = 0;
                    foreach (var item in this.currentEventItems)
                    {
                        TableRow row;
                        if (cellStyle % 2 == 0)
                        {
                            row = new TableRow() { CssClass = "ms-acal-agend-erow" };
                            this.GenerateRow(row, startDate, item, id);
                            id++;
                        }
                        else
                        {
                            row = new TableRow() { CssClass = "ms-acal-agend-orow" };
                            this.GenerateRow(row, startDate, item, id);
                            id++;
                        }

                        table.Rows.Add(row);
                    }
                    cellStyle++;
                }
                startDate = startDate.AddDays(1);
            }
            return table;
        }

        /// <summary>
        /// Go to monday
        /// </summary>
        private DateTime GoToMonday(DateTime startDate, int firstDayOfWeek)
        {
            int plusDays;
            if (firstDayOfWeek > (int)startDate.DayOfWeek)
            {
                plusDays = 0 - (6 - firstDayOfWeek + (int)startDate.DayOfWeek + 1);
            }
            else
            {
                plusDays = firstDayOfWeek - (int)startDate.DayOfWeek;
            }
            return startDate.AddDays(plusDays);
        }

        /// <summary>
        /// Adds one cell per titled column, in tableTitles order, so columns without data still get
        /// an empty cell and stay aligned with the header. Here cellStyle is the row's index within
        /// its day, not the shading counter.
        /// </summary>
        private void GenerateRow(TableRow row, DateTime startDate, ICalendarItem eventItem, int cellStyle)
        {
            TableCell cell;
            // Finds the accessor profile whose ID text equals the event's CalendarAccessorId; if
            // there is none, indexing the empty list throws ArgumentOutOfRangeException.
            CalendarAccessorProfileBase accessorProfile = Profile.AccessorProfiles.Where(a => a.ID.ToString() == eventItem.CalendarAccessorId).ToList()[0];

            foreach (var title in tableTitles)
            {
                if (title.Key != null)
                {
                    cell = new TableCell();
                    cell.HorizontalAlign = HorizontalAlign.Left;

                    // Looks up the accessor's field with the same display name and type;
                    // SingleOrDefault throws if more than one field matches.
                    Model.FieldInfo filters = accessorProfile.ViewFieldsWithTypeInfo.SingleOrDefault(f => f.DisplayName == title.Key && f.TypeAsString == title.Value);
                    // Rows after the first in a day get the td class, which sets them apart from
                    // the first row, where the date is shown.
                    if (cellStyle != 0)
                    {
                        cell.CssClass = CssTdStyle;
                    }
                    if (title.Value == "Mapping")
                    {
                        switch (title.Key)
                        {
                            case "Calendar Time":
                                // Only the day's first row shows the date, and it is marked as
                                // today when it equals DateOptions.Today.
                                if (cellStyle == 0)
                                {
                                    var sSimpleDate = new SimpleDate(startDate.Year, startDate.Month, startDate.Day);
                                    if (DateOptions.Today == sSimpleDate)
                                    {
                                        cell.CssClass += " bs-agender-item-title-today";
                                    }
                                    // The DateTime parts are Gregorian, so the date is changed to
                                    // a Julian day and then to the site's calendar type before it
                                    // is formatted.
                                    var julianDay = SPIntlCal.LocalToJulianDay(SPCalendarType.Gregorian, ref sSimpleDate);
                                    JulianDayToLocal(DateOptions, ref sSimpleDate, julianDay);
                                    cell.Text = DateOptions.GetShortDateString(sSimpleDate);
                                }
                                break;
                            case "Duration":
                                cell.Text = this.GetDuration(startDate, eventItem);
                                break;
                            case "Title":
                                Literal litTitle = new Literal();
                                // The link passes CalendarID, the item ID and the accessor ID to
                                // the client-side item viewer; the event title is HTML-encoded.
                                string js = string.Format("return SPB_AgenderShowItem({0}, '{1}', '{2}');", CalendarID, eventItem.ID, accessorProfile.ID);
                                litTitle.Text = @"<a href='javascript:void(0);' onclick=""" + js + @""">" + SPEncode.HtmlEncode(eventItem.Title) + "</a>";
                                cell.Controls.Add(litTitle);
                                break;
                            case "All Day Event":
                                // Yes/No appears only when the accessor profile defines a matching
                                // field; otherwise the cell stays empty.
                                if (filters != null)
                                {
                                    cell.Text = eventItem.IsAllDayEvent ? ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Yes) : ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.No);
                                }
                                break;

                        }
                    }
                    else if (filters != null && eventItem.ViewFields.Keys.Contains(filters.DisplayName) && filters.TypeAsString == title.Value)
                    {
                        Literal literal = new Literal();
                        literal.Text = eventItem.ViewFields[filters.DisplayName];
                        cell.Controls.Add(literal);
                        if (string.IsNullOrEmpty(cell.CssClass))
                        {
                            cell.CssClass = "spb-agenda-text";
                        }
                        else
                        {
                            cell.CssClass += " spb-agenda-text";
                        }
                    }

                    row.Cells.Add(cell);
                }
            }
        }

        /// <summary>
        /// Builds the "from - to" text for one day of an event. Times are cut to that day: an event
        /// from Mar 3 14:00 to Mar 5 shows StartTime to 23:59 on Mar 3 and 00:00 to 23:59 on Mar 4,
        /// in the site's 12- or 24-hour pattern.
        /// </summary>
        private string GetDuration(DateTime currentTime, ICalendarItem eventItem)
        {
            SPRegionalSettings regional = CalendarUtility.GetRegionalSettings(SPContext.Current.Web);
            string duration = "";
            if (eventItem.IsAllDayEvent)
            {
                // All-day events span the whole day; currentTime is midnight, and adding 1439
                // minutes gives 23:59.
                return DateOptions.GetTimeStringFromPattern(currentTime, regional.Time24) + " - " + DateOptions.GetTimeStringFromPattern(currentTime.AddMinutes(1439), regional.Time24);
            }
            // A difference of 0 days means the event starts on this day, so its own StartTime text
            // is used instead of midnight.
            if (this.DvalueDateTime(currentTime, Convert.ToDateTime(eventItem.StartDate, CultureInfo.InvariantCulture)) == 0)
            {
                duration = duration + eventItem.StartTime + " - ";
            }
            else
            {
                duration = duration + DateOptions.GetTimeStringFromPattern(currentTime, regional.Time24) + " - ";
            }
            if (this.DvalueDateTime(currentTime, Convert.ToDateTime(eventItem.EndDate, CultureInfo.InvariantCulture)) == 0)
            {
                duration += eventItem.EndTime;
            }
            else
            {
                duration += DateOptions.GetTimeStringFromPattern(currentTime.AddMinutes(1439.0), regional.Time24);
            }
            return duration;
        }

        #region Helper methods

        protected DateTime ConvertToDatetime(string dateTime)
        {
            return Convert.ToDateTime(dateTime, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the absolute number of whole days between the two dates, ignoring the time of
        /// day; the SimpleDate fields are read as Gregorian year, month and day.
        /// </summary>
        protected int DvalueDateTime(Microsoft.SharePoint.Utilities.SimpleDate date, DateTime time)
        {
            DateTime dtConvert = new DateTime(date.Year, date.Month, date.Day);
            DateTime compareDate = new DateTime(time.Year, time.Month, time.Day);
            TimeSpan span = dtConvert - compareDate;
            return Math.Abs(span.Days);
        }

        /// <summary>
        /// Get the num of day substract
        /// </summary>
        protected int DvalueDateTime(DateTime date, DateTime time)
        {
            DateTime dtConvert = new DateTime(date.Year, date.Month, date.Day);
            DateTime compareDate = new DateTime(time.Year, time.Month, time.Day);
            TimeSpan span = dtConvert - compareDate;
            return Math.Abs(span.Days);
        }

        /// <summary>
        /// Convert to Gregorian style
        /// </summary>
        protected static void JulianDayToGregorian(DateOptions dateOptions, ref SimpleDate simpleDate, int julianDay)
        {
            if (dateOptions.CalendarType != SPCalendarType.Gregorian)
            {
                try
                {
                    SPIntlCal.JulianDayToLocal(SPCalendarType.Gregorian, julianDay, ref simpleDate, dateOptions.HijriAdjustment);
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }
        }

        /// <summary>
        /// Converts julianDay into the site's calendar type in simpleDate. For Gregorian sites
        /// simpleDate is left as it was, since it already holds that date; out-of-range errors are
        /// caught and ignored.
        /// </summary>
        protected static void JulianDayToLocal(DateOptions dateOptions, ref SimpleDate simpleDate, int julianDay)
        {
            if (dateOptions.CalendarType != SPCalendarType.Gregorian)
            {
                try
                {
                    SPIntlCal.JulianDayToLocal(dateOptions.CalendarType, julianDay, ref simpleDate, dateOptions.HijriAdjustment);
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Serializable per-column agenda setting. ColumnName and TypeAsString together identify the
    /// column, Checked false hides it, and DisplayName replaces its header text.
    /// </summary>
    [Serializable]
    public class AgendaColumnRenameItem
    {
        public string InternalName;
        public string ColumnName;
        public bool Checked;
        public string DisplayName;
        public string TypeAsString;
    }
}
