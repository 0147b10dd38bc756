/*
 * Creates or edits one event in a Google calendar, reached through the accessor profile named in
 * the query string, inside a SharePoint dialog page. During Init the page wires its handlers,
 * loads the calendar profile, adds the monthly recurrence user control, resolves the accessor
 * profile and fetches the event when an ID is given, which also sets IsNewEvent. Load sets up the
 * date pickers and, on the first request only, fills the form from the query string or from the
 * fetched event, then saves the picker values into startTime and endTime. The save and checkbox
 * handlers run after Load and rely on that state. Saving turns the form into one RRULE line and
 * sends everything to CalendarUtility. PreRender then registers client scripts and sets which
 * buttons are visible.
 */
namespace ElriFen.Calendar
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Utilities;
    using Microsoft.SharePoint.WebControls;

    using ElriFen.Calendar.DataAccess;
    using ElriFen.Calendar.Model;
    using ElriFen.SharePoint.WebControls;

    #endregion

    /// <summary>
    /// The EditGoogleEventPage page.
    /// </summary>
    public class EditGoogleEventPage : PageBase
    {
        #region Properties

        /// <summary>
        /// Gets or sets the current google accessor.
        /// </summary>
        /// <value>The current google accessor.</value>
        private GoogleAccessorProfile AccessorProfile { get; set; }

        /// <summary>
        /// Gets or sets the google event.
        /// </summary>
        /// <value>The google event.</value>
        private Google.Apis.CalendarV3.Data.Event GoogleEvent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this Add Event.
        /// </summary>
        /// <value><c>true</c> if this Add Event; otherwise, <c>false</c>.</value>
        private bool IsNewEvent { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is edit serises events.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is edit serises events; otherwise, <c>false</c>.
        /// </value>
        private bool IsEditSerisesEvents
        {
            get
            {
                // True when the "editSerises" query value is present and non-empty; the value
                // itself is never parsed.
                return !string.IsNullOrEmpty(this.Page.Request.QueryString["editSerises"]);
            }
        }

        /// <summary>
        /// Gets the title of the page.
        /// </summary>
        /// <value>The title of the page.</value>
        public string PageTitle
        {
            get
            {
                // IsNewEvent is set by LoadEvent during Init, so reading this before Init finishes
                // gives the edit title, because the flag defaults to false.
                if (this.IsNewEvent)
                {
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.PageTitleNewEvent);
                }
                else
                {
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.PageTitleEditEvent);
                }
            }
        }

        /// <summary>
        /// Gets the missed required field text.
        /// </summary>
        /// <value>The missed required field text.</value>
        public string MissedRequiredFieldText
        {
            get
            {
                // The same resource key is also sent to the browser as missingRequiredField in the
                // SPB.Resource object built by RegisterJavaScript.
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewRequiredFieldErrorText);
            }
        }

        #endregion

        #region Methods

        #region Event Methods

        /// <summary>
        /// Raises the System.Web.UI.Control.Init event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Handlers are attached during Init so they are in place before ASP.NET raises
            // postback change and click events, which come after Load.
            this.SaveButton.Click += new EventHandler(this.SaveButton_Click);
            this.DeleteSPLinkButton.Click += new EventHandler(this.DeleteSPLinkButton_Click);
            this.AllDayEventCheckBox.CheckedChanged += new EventHandler(this.AllDayEventCheckBox_CheckedChanged);
            this.RecurrenceCheckBox.CheckedChanged += new EventHandler(this.RecurrenceCheckBox_CheckedChanged);

            // Runs after the handlers are wired; the profile, recurrence control, accessor and
            // event it loads must exist before InternalOnLoad binds the form.
            this.InternalOnInit(e);
        }

        /// <summary>
        /// Raises the Load event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // On the first request this binds the form and, on every request, saves the picker
            // values that the change handlers later read.
            this.InternalOnLoad(e);
        }

        /// <summary>
        /// Raises the PreRender event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // PreRender comes after the click handlers, so the scripts and button visibility
            // reflect any save or delete done on this postback.
            this.InternalOnPreRender(e);
        }

        #region Save & Edit & Delete

        /// <summary>
        /// Handles the Click event of the SaveButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void SaveButton_Click(object sender, EventArgs e)
        {
            // The && means SaveEvent runs only when validation passes; if either step fails, no
            // close script is registered and the page renders again with its validator messages.
            if (this.ValidateEventInfo() && this.SaveEvent())
            {
                string script = "CloseDialog(true, 1);";
                // Registers a startup script that calls the client CloseDialog function once the
                // page loads in the browser; the key keeps it from being registered twice for this
                // type.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "saveEventSucceed", script, true);
            }
        }

        /// <summary>
        /// Handles the Click event of the DeleteSPLinkButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void DeleteSPLinkButton_Click(object sender, EventArgs e)
        {
            // A '+' in a query-string value decodes to a space, so spaces are turned back into '+'
            // to restore ids that contained one. HttpRequest.QueryString ignores case, so "id"
            // reads the same value as AppointmentIdKey.
            string eventId = this.Page.Request.QueryString["id"].Replace(" ", "+");

            if (!string.IsNullOrEmpty(eventId))
            {
                // Uses the accessor profile resolved during Init; when the delete returns false,
                // no script is registered and the dialog stays open.
                bool isSucceed = CalendarUtility.DeleteEvent(this.AccessorProfile, eventId);

                if (isSucceed)
                {
                    this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "closedialog", "CloseDialog(true, 1);", true);
                }
            }
        }

        /// <summary>
        /// Handles the CheckedChanged event of the AllDayEventCheckBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void AllDayEventCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.AllDayEventCheckBox.Checked)
            {
                // Moves the end to 23:59 of its own day: an end of 10:30 on some day becomes 23:59
                // on that same day, because Date resets the time to midnight, AddDays(1) goes to
                // the next midnight and AddMinutes(-1) steps back one minute.
                this.EndDatePicker.SelectedDate = this.EndDatePicker.SelectedDate.Date.AddDays(1).AddMinutes(-1);
            }
        }

        /// <summary>
        /// Handles the CheckedChanged event of the RecurrenceCheckBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void RecurrenceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking recurrence on an existing series puts the series' first and last dates
            // into the pickers; the times of day come from the startTime and endTime snapshots.
            // Every other case, including checking the box, restores the snapshots unchanged.
            if (!this.IsNewEvent && !this.RecurrenceCheckBox.Checked && this.GoogleEvent.Recurrence != null)
            {
                DateTime recurrenceStart;
                DateTime recurrenceEnd;

                // The series' start and end lines, then its rule, as GetRecurrenceEventStartAndEndDate reads them.
                string recurrenceValue = this.GoogleEvent.Start.Date != null
                    ? string.Format("DTSTART;VALUE=DATE:{0}\r\nDTEND;VALUE=DATE:{1}\r\n", this.GoogleEvent.Start.Date.Replace("-", string.Empty), this.GoogleEvent.End.Date.Replace("-", string.Empty))
                    : string.Format("DTSTART:{0:yyyyMMddTHHmmss}\r\nDTEND:{1:yyyyMMddTHHmmss}\r\n", this.GoogleEvent.Start.DateTime, this.GoogleEvent.End.DateTime);

                // The text is a DTSTART line, a DTEND line, then the RRULE lines joined by CRLF;
                // the helper reads only the first three lines, so only the first RRULE is used.
                this.GetRecurrenceEventStartAndEndDate(recurrenceValue + string.Join("\r\n", this.GoogleEvent.Recurrence.Where(r => r.StartsWith("RRULE:"))), out recurrenceStart, out recurrenceEnd);

                // Combines the series date with the time of day of the snapshot and zeroes the
                // seconds; a series start day with a snapshot of 09:30:45 gives that day at
                // 09:30:00.
                this.StartDatePicker.SelectedDate = new DateTime(recurrenceStart.Year, recurrenceStart.Month, recurrenceStart.Day, this.startTime.Hour, this.startTime.Minute, 0);
                this.EndDatePicker.SelectedDate = new DateTime(recurrenceEnd.Year, recurrenceEnd.Month, recurrenceEnd.Day, this.endTime.Hour, this.endTime.Minute, 0);
            }
            else
            {
                this.StartDatePicker.SelectedDate = this.startTime;
                this.EndDatePicker.SelectedDate = this.endTime;
            }

            if (this.RecurrenceCheckBox.Checked)
            {
                // Newly checked recurrence starts with a range that begins and ends on the event's
                // start date, until the user changes it.
                this.DateRangeStartDatePicker.SelectedDate = this.startTime.Date;
                this.DateRangeEndDatePicker.SelectedDate = this.startTime.Date;
            }
        }

        #endregion

        #region Page Inits

        /// <summary>
        /// Internal OnInit
        /// </summary>
        /// <param name="e">Event Arguments.</param>
        private void InternalOnInit(EventArgs e)
        {
            //Load CalendarProfile
            if (this.CalendarProfile == null)
            {
                // Loaded only when the base page has not already set it;
                // InitCalendarAccessorProfile needs it right after.
                this.CalendarProfile = base.LoadCalendarProfile();
            }

            // The control is added during Init so it is in the tree before view state and posted
            // values load; this keeps its fields across postbacks and lets BindEvent fill them.
            this.LoadControlForRecurrenceSettingSection();

            //Initialize
            this.InitCalendarAccessorProfile();

            //Get Appoinment Info
            this.LoadEvent();
        }

        /// <summary>
        /// Loads the control for recurrence setting section.
        /// </summary>
        private void LoadControlForRecurrenceSettingSection()
        {
            // The template path contains the UI language name, so each UI language has its own
            // monthly panel template.
            string controlPath = string.Format("/_controltemplates/15/{0}/MonthlyPanel.{1}.ascx", ProjectGlobal.ProjectName, ProjectGlobal.UILanguageName);
            Control currentControl = this.Page.LoadControl(controlPath);
            this.MonthlyPanel.Controls.Add(currentControl);

            // Each field is found by id and cast with as, so a missing id or a different control
            // type leaves that field null.
            this.MonthlyType0RadioButton = currentControl.FindControl("MonthlyType0RadioButton") as RadioButton;
            this.MonthlyType1RadioButton = currentControl.FindControl("MonthlyType1RadioButton") as RadioButton;
            this.MonthDayTextBox = currentControl.FindControl("MonthDayTextBox") as HtmlInputText;
            this.MonthFrequencyTextBox = currentControl.FindControl("MonthFrequencyTextBox") as HtmlInputText;
            this.MonthlyByDayWeekOfMonthSelect = currentControl.FindControl("MonthlyByDayWeekOfMonthSelect") as DropDownList;
            this.MonthlyByDayDaySelect = currentControl.FindControl("MonthlyByDayDaySelect") as DropDownList;
            this.MonthlyByDayMonthFrequencyTextBox = currentControl.FindControl("MonthlyByDayMonthFrequencyTextBox") as HtmlInputText;

            //Reset the value because of muntilanguage.
            var dropdownListItems = this.MonthlyByDayDaySelect.Items;
            // After the first three items are removed, the next seven get the iCalendar weekday
            // codes from Sunday to Saturday. The list therefore needs at least ten items, with the
            // weekdays starting at Sunday after the first three. SaveEvent writes these codes into
            // BYDAY, and BindEvent selects by them.
            dropdownListItems.RemoveAt(0);
            dropdownListItems.RemoveAt(0);
            dropdownListItems.RemoveAt(0);
            dropdownListItems[0].Value = "SU";
            dropdownListItems[1].Value = "MO";
            dropdownListItems[2].Value = "TU";
            dropdownListItems[3].Value = "WE";
            dropdownListItems[4].Value = "TH";
            dropdownListItems[5].Value = "FR";
            dropdownListItems[6].Value = "SA";
        }

        /// <summary>
        /// Internal OnLoad
        /// </summary>
        /// <param name="e">Event Arguments.</param>
        private void InternalOnLoad(EventArgs e)
        {
            #region Datepicker UI Settings

            this.StartDatePicker.HoursMode24 = RegionalSettings.Time24;
            // The regional calendar type is turned into SPCalendarType through its string form, so
            // the two enums must share member names for Enum.Parse to succeed.
            this.StartDatePicker.Calendar = (SPCalendarType)Enum.Parse(typeof(SPCalendarType), RegionalSettings.CalendarType.ToString());
            this.StartDatePicker.LocaleId = Convert.ToInt32(RegionalSettings.LocaleId);

            this.EndDatePicker.HoursMode24 = RegionalSettings.Time24;
            // The other three pickers copy the start picker's calendar and locale, so all four
            // display dates the same way.
            this.EndDatePicker.Calendar = this.StartDatePicker.Calendar;
            this.EndDatePicker.LocaleId = this.StartDatePicker.LocaleId;

            //DateRangeStart
            this.DateRangeStartDatePicker.HoursMode24 = RegionalSettings.Time24;
            this.DateRangeStartDatePicker.Calendar = this.StartDatePicker.Calendar;
            this.DateRangeStartDatePicker.LocaleId = this.StartDatePicker.LocaleId;

            //DataRanagEnd
            this.DateRangeEndDatePicker.HoursMode24 = RegionalSettings.Time24;
            this.DateRangeEndDatePicker.Calendar = this.StartDatePicker.Calendar;
            this.DateRangeEndDatePicker.LocaleId = this.StartDatePicker.LocaleId;

            #endregion

            //Init DatePicker
            if (!this.IsPostBack)
            {
                // Only on the first request; on postbacks the controls keep their posted and
                // view-state values, and rebinding would overwrite what the user entered.
                if (this.IsNewEvent)
                {
                    this.InitEvent();
                }
                else
                {
                    this.BindEvent();
                }
            }

            // For a recurring all-day event the time rows are hidden. For a recurring timed event
            // the start and end pickers show only the time, since the date-range pickers hold the
            // series dates. Without recurrence the pickers are date-only exactly when the event is
            // all-day.
            if (this.RecurrenceCheckBox.Checked)
            {
                if (this.AllDayEventCheckBox.Checked)
                {
                    this.StartTimeRow.Style[HtmlTextWriterStyle.Display] = "none";
                    this.EndTimeRow.Style[HtmlTextWriterStyle.Display] = "none";
                }
                else
                {
                    this.StartTimeRow.Style[HtmlTextWriterStyle.Display] = "";
                    this.EndTimeRow.Style[HtmlTextWriterStyle.Display] = "";
                    this.StartDatePicker.TimeOnly = this.EndDatePicker.TimeOnly = true;
                }

                this.RecurrenceTable.Style[HtmlTextWriterStyle.Display] = "";
            }
            else
            {
                this.StartDatePicker.DateOnly = this.EndDatePicker.DateOnly = this.AllDayEventCheckBox.Checked;
                this.StartTimeRow.Style[HtmlTextWriterStyle.Display] = "";
                this.EndTimeRow.Style[HtmlTextWriterStyle.Display] = "";
                this.RecurrenceTable.Style[HtmlTextWriterStyle.Display] = "none";
            }

            // Saved after the pickers are configured, so the change handlers that run after Load
            // can restore or combine these values.
            this.startTime = this.StartDatePicker.SelectedDate;
            this.endTime = this.EndDatePicker.SelectedDate;
        }

        /// <summary>
        /// Internal OnPreRender
        /// </summary>
        /// <param name="e">Event Arguments.</param>
        private void InternalOnPreRender(EventArgs e)
        {
            // Script registration comes first; SetCommonProperties then decides which buttons
            // render.
            this.RegisterJavaScript();
            this.SetCommonProperties();
            this.SetGetGlobalResource();
        }

        /// <summary>
        /// Sets the get global resource.
        /// </summary>
        private void SetGetGlobalResource()
        {
            // Set on every request because validator properties such as ErrorMessage are not given
            // by the markup here.
            this.TitleRequiredFieldValidator.ErrorMessage = this.MissedRequiredFieldText;
        }

        #endregion

        #region Save & Edit API

        /// <summary>
        /// Save a event
        /// </summary>
        /// <returns>Success or not.</returns>
        private bool SaveEvent()
        {
            // Stays null for a non-recurring event and is passed as null to
            // AddOrUpdateGoogleEvent.
            IList<string> recurrence = null;

            if (this.RecurrenceCheckBox.Checked)
            {
                recurrence = new List<string>();

                //End Time
                DateTime recurEndTimer = this.EndDatePicker.SelectedDate;

                //Start Date
                DateTime recurStartDay = this.DateRangeStartDatePicker.SelectedDate;

                //End Date
                DateTime recurEndDay = this.DateRangeEndDatePicker.SelectedDate;

                StringBuilder rRule = new StringBuilder();

                // Chosen by item value, while BindEvent selects by index 0 to 3 for daily, weekly,
                // monthly and yearly; each item's value must therefore equal its index.
                string recurType = this.RecurrenceTypeRadioButtonList.SelectedValue;

                switch (recurType)
                {
                    case "0":
                        // Daily is either every N days or every weekday. The weekday case is
                        // written as a weekly Monday-to-Friday rule, and BindEvent maps that exact
                        // BYDAY string back to the daily weekday option.
                        if (this.DailyType0RadioButton.Checked)
                        {
                            rRule.Append("RRULE:FREQ=DAILY");
                            // Convert.ToInt32 throws FormatException for empty or non-numeric
                            // text. An interval of 3 gives "RRULE:FREQ=DAILY;INTERVAL=3", while 1
                            // adds nothing.
                            int day = Convert.ToInt32(this.DailyDayFrequencyTextBox.Value);
                            if (day > 1)
                            {
                                rRule.AppendFormat(";INTERVAL={0}", day);
                            }
                        }
                        else
                        {
                            rRule.Append("RRULE:FREQ=WEEKLY;BYDAY=MO,TU,WE,TH,FR");
                        }

                        break;
                    case "1":
                        // The checked items are joined by commas in list order. With MO and WE
                        // checked and a frequency of 2, the result is
                        // "RRULE:FREQ=WEEKLY;BYDAY=MO,WE;INTERVAL=2". With nothing checked, BYDAY
                        // is empty.
                        var selectedWeeks = new List<string>();
                        foreach (ListItem item in this.WeeklyMultiDaysCheckBoxList.Items)
                        {
                            if (item.Selected)
                            {
                                selectedWeeks.Add(item.Value);
                            }
                        }

                        rRule.AppendFormat("RRULE:FREQ=WEEKLY;BYDAY={0}", string.Join(",", selectedWeeks.ToArray()));

                        var week = Convert.ToInt32(this.WeekFrequencyTextBox.Value);
                        // Unlike the other types, a weekly interval of 1 is written out as
                        // INTERVAL=1.
                        if (week >= 1)
                        {
                            rRule.AppendFormat(";INTERVAL={0}", week);
                        }

                        break;
                    case "2":
                        rRule.Append("RRULE:FREQ=MONTHLY");
                        int monthF = 1;
                        if (this.MonthlyType0RadioButton.Checked)
                        {
                            // The day-of-month text is inserted as typed, without parsing; only
                            // the frequency box goes through Convert.ToInt32.
                            rRule.AppendFormat(";BYMONTHDAY={0}", this.MonthDayTextBox.Value);
                            monthF = Convert.ToInt32(this.MonthFrequencyTextBox.Value);
                        }
                        else
                        {
                            string monthYear;
                            // Index 4 in the week-of-month list ("last") is saved as "-1", meaning the last
                            // such weekday in the month; any other index n is saved as n+1, so
                            // index 0 becomes "1" (first). For example, index 1 with "TU" gives
                            // BYDAY=2TU.
                            if (this.MonthlyByDayWeekOfMonthSelect.SelectedIndex == 4)
                            {
                                monthYear = "-1";
                            }
                            else
                            {
                                monthYear = (this.MonthlyByDayWeekOfMonthSelect.SelectedIndex + 1).ToString();
                            }

                            // Appends the ordinal and then the weekday code from
                            // MonthlyByDayDaySelect, whose values were set to SU..SA during Init.
                            rRule.AppendFormat(";BYDAY={0}{1}", monthYear, this.MonthlyByDayDaySelect.SelectedValue);
                            monthF = Convert.ToInt32(this.MonthlyByDayMonthFrequencyTextBox.Value);
                        }

                        // Shared by both monthly variants; an interval of 1 adds nothing, since 1
                        // is the default.
                        if (monthF > 1)
                        {
                            rRule.AppendFormat(";INTERVAL={0}", monthF);
                        }

                        break;
                    case "3":
                        rRule.Append("RRULE:FREQ=YEARLY");
                        // The yearly rule carries only FREQ and an optional INTERVAL taken from
                        // the select's value; no month or day is added.
                        var yearYear = Convert.ToInt32(this.YearlyIntervalSelect.Value);
                        if (yearYear > 1)
                        {
                            rRule.AppendFormat(";INTERVAL={0}", yearYear);
                        }

                        break;
                    default:

                        break;
                }

                string recurRange = string.Empty;
                // The first option adds no range, so the rule has no COUNT or UNTIL. The second
                // option appends the repeat count as typed. Any other option appends UNTIL.
                if (this.DateRangeEndType0RadioButton.Checked)
                {
                    //No recurrence rules
                }
                else if (this.DateRangeEndType1RadioButton.Checked)
                {
                    recurRange = string.Format(";COUNT={0}", this.RepeatInstancesTextBox.Value);
                }
                else
                {
                    if (this.AllDayEventCheckBox.Checked)
                    {
                        // An all-day series gets a date-only UNTIL, such as the range end day
                        // written as yyyyMMdd.
                        recurRange = string.Format(";UNTIL={0}", recurEndDay.ToString("yyyyMMdd"));
                    }
                    else
                    {
                        // The range end picker's date gets the end time's hour and minute added.
                        // That local time is converted to UTC for the regional time zone and
                        // written with a Z suffix. In a zone eight hours ahead of UTC, 17:30
                        // becomes 09:30 of the same day, written as T093000Z.
                        recurEndDay = recurEndDay.AddHours(recurEndTimer.Hour).AddMinutes(recurEndTimer.Minute);
                        DateTime timeTemp = RegionalSettings.TimeZone.LocalTimeToUTC(recurEndDay);
                        recurRange = string.Format(";UNTIL={0}", timeTemp.ToString("yyyyMMddTHHmmssZ"));
                    }
                }

                rRule.Append(recurRange);
                // The recurrence list always holds exactly one RRULE line when recurrence is
                // checked.
                recurrence.Add(rRule.ToString());
            }

            string eid = string.Empty;
            // An empty id is passed for a new event and the loaded event's id otherwise.
            if (!this.IsNewEvent)
            {
                eid = this.GoogleEvent.Id;
            }

            // Title, location and description are trimmed; the result goes back to
            // SaveButton_Click, which closes the dialog only on true.
            return
                CalendarUtility.AddOrUpdateGoogleEvent(
                this.AccessorProfile,
                eid,
                this.TitleTextBox.Value.Trim(),
                this.StartDatePicker.SelectedDate,
                this.EndDatePicker.SelectedDate,
                this.LocationTextBox.Value.Trim(),
                this.DescriptionTextArea.Value.Trim(),
                this.AllDayEventCheckBox.Checked,
                recurrence);
        }

        #endregion

        #region Validate Event Infos

        /// <summary>
        /// Validate the date and time of a event.
        /// </summary>
        /// <returns>Success or not.</returns>
        private bool ValidateEventInfo()
        {
            // Every check runs even after a failure, so all invalid pickers show their messages on
            // the same postback.
            bool isValidSucceed = true;

            this.StartDatePicker.Validate();
            if (!this.StartDatePicker.IsValid)
            {
                isValidSucceed = false;
            }

            this.EndDatePicker.Validate();
            if (!this.EndDatePicker.IsValid)
            {
                isValidSucceed = false;
            }

            // An end equal to the start passes; only an end strictly before the start fails, with
            // the message shown on the end picker.
            if (this.EndDatePicker.SelectedDate < this.StartDatePicker.SelectedDate)
            {
                this.EndDatePicker.ErrorMessage = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.WebPartView_CalendarView_EventTimeErrorMes);
                this.EndDatePicker.IsValid = false;
                isValidSucceed = false;
            }

            // Range checks apply only to recurring events, and the range end date is checked only
            // when the end-by-date option is chosen.
            if (this.RecurrenceCheckBox.Checked)
            {
                this.DateRangeStartDatePicker.Validate();
                if (!this.DateRangeStartDatePicker.IsValid)
                {
                    isValidSucceed = false;
                }

                if (this.DateRangeEndType2RadioButton.Checked)
                {
                    this.DateRangeEndDatePicker.Validate();
                    if (!this.DateRangeEndDatePicker.IsValid)
                    {
                        isValidSucceed = false;
                    }

                    if (this.DateRangeEndDatePicker.SelectedDate < this.DateRangeStartDatePicker.SelectedDate)
                    {
                        string errorMes = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.WebPartView_CalendarView_EventTimeErrorMes);
                        // This error reaches the browser as SPB.errorMes in a startup script
                        // rather than through a picker; the text is placed inside single quotes as
                        // is.
                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "errorMes", string.Format("SPB.errorMes='{0}';", errorMes), true);
                        isValidSucceed = false;
                    }
                }
            }

            return isValidSucceed;
        }

        #endregion

        #region Getting Methods

        /// <summary>
        /// Inits the current calendar accessor profile.
        /// </summary>
        private void InitCalendarAccessorProfile()
        {
            // The query value is compared with each profile's ID as a string, and the first match
            // is kept. If no id is given or nothing matches, AccessorProfile stays null; a match
            // that is not a GoogleAccessorProfile also leaves it null because of the as cast.
            string accessorId = this.Page.Request.QueryString[ProjectGlobal.CalendarAccessorIdKey];
            if (!string.IsNullOrEmpty(accessorId))
            {
                foreach (var profile in this.CalendarProfile.AccessorProfiles)
                {
                    if (profile.ID.ToString() == accessorId)
                    {
                        this.AccessorProfile = profile as GoogleAccessorProfile;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Load event.
        /// </summary>
        private void LoadEvent()
        {
            // Runs on every request, postbacks included, so the event is fetched again each time.
            // IsNewEvent becomes false whenever an id is given, whatever the fetch returns.
            string eventId = this.Page.Request.QueryString[AppointmentIdKey];

            if (!string.IsNullOrEmpty(eventId))
            {
                eventId = eventId.Replace(" ", "+");
                this.GoogleEvent = CalendarUtility.GetGoogleEvent(this.AccessorProfile, eventId);
                this.IsNewEvent = false;
            }
            else
            {
                this.IsNewEvent = true;
            }
        }

        /// <summary>
        /// Inits the event.
        /// </summary>
        private void InitEvent()
        {
            // The title and all-day flag can be prefilled from the query string; Convert.ToBoolean
            // accepts "true" or "false" in any case and throws for other text.
            string title = this.Page.Request.QueryString[AppointmentTitleKey];
            if (!string.IsNullOrEmpty(title))
            {
                this.TitleTextBox.Value = title;
            }

            string allEvent = this.Page.Request.QueryString[AppointmentAllDayEventKey];
            if (!string.IsNullOrEmpty(allEvent))
            {
                this.AllDayEventCheckBox.Checked = Convert.ToBoolean(allEvent);
            }

            this.StartDatePicker.DateOnly = this.AllDayEventCheckBox.Checked;
            this.EndDatePicker.DateOnly = this.AllDayEventCheckBox.Checked;

            // A new event starts with the recurrence section and its summary label hidden.
            this.RecurrenceInfoLabel.Visible = false;
            this.RecurrenceTable.Style[HtmlTextWriterStyle.Display] = "none";

            DateTime now = DateTimeUtility.CurrentUserNow;
            // The day-of-month box defaults to today's day in the user's time, used if the user
            // picks monthly by day number.
            this.MonthDayTextBox.Value = now.Day.ToString();

            // The start and end date, hour and minute request values are JavaScript-encoded and
            // passed to the client function SPB_InitAppoinment; a missing value encodes to an
            // empty string.
            string script = string.Format("SPB_InitAppoinment('{0}','{1}','{2}','{3}','{4}','{5}');", HttpUtility.JavaScriptStringEncode(this.Page.Request["startDate"]), HttpUtility.JavaScriptStringEncode(this.Page.Request["startHour"]), HttpUtility.JavaScriptStringEncode(this.Page.Request["startMinutes"]), HttpUtility.JavaScriptStringEncode(this.Page.Request["endDate"]), HttpUtility.JavaScriptStringEncode(this.Page.Request["endHour"]), HttpUtility.JavaScriptStringEncode(this.Page.Request["endMinutes"]));

            this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "initappointment", script, true);
        }

        /// <summary>
        /// Binds the event.
        /// </summary>
        private void BindEvent()
        {
            // With no event, for example when the fetch found nothing, the form stays empty.
            if (this.GoogleEvent != null)
            {
                this.TitleTextBox.Value = this.GoogleEvent.Summary;
                this.LocationTextBox.Value = this.GoogleEvent.Location;
                this.DescriptionTextArea.Value = this.GoogleEvent.Description;

                // A series master event has Recurrence lines. All four panels are hidden first,
                // and the switch below reveals only the one that matches FREQ.
                if (this.GoogleEvent.Recurrence != null)
                {
                    this.RecurrenceCheckBox.Visible = true;
                    this.RecurrenceTable.Style[HtmlTextWriterStyle.Display] = "";

                    this.RecurrenceCheckBox.Checked = true;
                    this.RecurrenceInfoLabel.Visible = false;
                    this.DailyPanel.Style[HtmlTextWriterStyle.Display] = "none";
                    this.WeeklyPanel.Style[HtmlTextWriterStyle.Display] = "none";
                    this.MonthlyPanel.Style[HtmlTextWriterStyle.Display] = "none";
                    this.YearlyPanel.Style[HtmlTextWriterStyle.Display] = "none";

                    //Parse recurrence value.
                    string eventRecurrenceRule = string.Join(";", this.GoogleEvent.Recurrence.Where(r => r.StartsWith("RRULE:")));  //example:  RRULE:FREQ=DAILY;INTERVAL=1;COUNT=5
                    var recurrences = new Dictionary<string, string>();

                    // Takes the text after the first ':' and splits it into NAME=VALUE pairs;
                    // every part must contain '='. Dictionary.Add throws if a name appears twice.
                    foreach (var item in eventRecurrenceRule.Split(':')[1].Split(';'))
                    {
                        string[] itemValue = item.Split('=');
                        recurrences.Add(itemValue[0], itemValue[1]);
                    }

                    //Interval
                    string interval = "1";
                    if (recurrences.ContainsKey("INTERVAL"))
                    {
                        interval = recurrences["INTERVAL"];
                    }

                    // The indexer throws KeyNotFoundException if the rule has no FREQ. A FREQ
                    // outside the four handled values leaves every panel hidden.
                    switch (recurrences["FREQ"])
                    {
                        case "DAILY":
                            this.RecurrenceTypeRadioButtonList.SelectedIndex = 0;
                            this.DailyType0RadioButton.Checked = true;
                            this.DailyDayFrequencyTextBox.Value = interval;
                            this.DailyPanel.Style[HtmlTextWriterStyle.Display] = "";
                            break;

                        case "WEEKLY":
                            // A weekly rule without BYDAY selects no recurrence type and shows no
                            // panel.
                            if (recurrences.ContainsKey("BYDAY"))
                            {
                                string tTemp = recurrences["BYDAY"];
                                // This exact string is what SaveEvent writes for the every-weekday
                                // option, so it maps back to the daily type and not the weekly
                                // one.
                                if (tTemp == "MO,TU,WE,TH,FR")
                                {
                                    this.RecurrenceTypeRadioButtonList.SelectedIndex = 0;
                                    this.DailyType1RadioButton.Checked = true;
                                    this.DailyPanel.Style[HtmlTextWriterStyle.Display] = "";
                                }
                                else
                                {
                                    this.RecurrenceTypeRadioButtonList.SelectedIndex = 1;
                                    this.WeekFrequencyTextBox.Value = interval;

                                    foreach (ListItem item in this.WeeklyMultiDaysCheckBoxList.Items)
                                    {
                                        // Uses a substring match on the BYDAY text: "MO,WE"
                                        // selects the items valued MO and WE.
                                        if (tTemp.Contains(item.Value))
                                        {
                                            item.Selected = true;
                                        }
                                    }

                                    this.WeeklyPanel.Style[HtmlTextWriterStyle.Display] = "";
                                }
                            }

                            break;
                        case "MONTHLY":
                            this.RecurrenceTypeRadioButtonList.SelectedIndex = 2;
                            this.MonthlyPanel.Style[HtmlTextWriterStyle.Display] = "";
                            if (recurrences.ContainsKey("BYMONTHDAY"))
                            {
                                this.MonthlyType0RadioButton.Checked = true;

                                this.MonthDayTextBox.Value = recurrences["BYMONTHDAY"];
                                this.MonthFrequencyTextBox.Value = interval;
                            }
                            else if (recurrences.ContainsKey("BYDAY"))
                            {
                                this.MonthlyType1RadioButton.Checked = true;

                                string tTemp = recurrences["BYDAY"];

                                string selectIndex, selectValue;
                                // Reverses SaveEvent's encoding. "-1TU" becomes option value "4"
                                // with "TU" after two characters, and "2TU" becomes value "1" with
                                // "TU". The ordinal is read as one digit, and the week-of-month
                                // items must have the values "0" to "4".
                                if (tTemp.StartsWith("-"))
                                {
                                    selectIndex = "4";
                                    selectValue = tTemp.Substring(2);
                                }
                                else
                                {
                                    int indexTemp = Convert.ToInt32(tTemp.Substring(0, 1)) - 1;
                                    selectIndex = indexTemp.ToString();
                                    selectValue = tTemp.Substring(1);
                                }

                                this.MonthlyByDayWeekOfMonthSelect.SelectedValue = selectIndex;
                                this.MonthlyByDayDaySelect.SelectedValue = selectValue;
                                this.MonthlyByDayMonthFrequencyTextBox.Value = interval;
                            }

                            break;
                        case "YEARLY":
                            this.RecurrenceTypeRadioButtonList.SelectedIndex = 3;
                            this.YearlyPanel.Style[HtmlTextWriterStyle.Display] = "";

                            this.YearlyIntervalSelect.Value = interval;
                            break;
                        default:
                            break;
                    }

                    // Google marks an all-day event by a Date string with no DateTime. Its end
                    // date is exclusive, so subtracting one minute gives 23:59 of the last day; a
                    // one-day event ending on the next date shows as ending 23:59 on its own day.
                    bool isAllDayEvent = this.GoogleEvent.Start.Date != null;
                    DateTime start;
                    DateTime end;
                    if (isAllDayEvent)
                    {
                        start = Convert.ToDateTime(this.GoogleEvent.Start.Date);
                        end = Convert.ToDateTime(this.GoogleEvent.End.Date);
                        end = end.AddMinutes(-1);
                    }
                    else
                    {
                        // Timed values are converted with GoogleAccessor.ToServerTime into the
                        // regional time zone before they are shown.
                        start = GoogleAccessor.ToServerTime(this.GoogleEvent.Start.DateTime.Value, RegionalSettings.TimeZone);
                        end = GoogleAccessor.ToServerTime(this.GoogleEvent.End.DateTime.Value, RegionalSettings.TimeZone);
                    }

                    this.StartDatePicker.SelectedDate = start;
                    this.StartDatePicker.DateOnly = isAllDayEvent;
                    this.EndDatePicker.SelectedDate = end;
                    this.EndDatePicker.DateOnly = isAllDayEvent;
                    this.AllDayEventCheckBox.Checked = isAllDayEvent;

                    // The series range starts on the first occurrence's date; the range end option
                    // below is chosen from COUNT, then UNTIL, then neither.
                    this.DateRangeStartDatePicker.SelectedDate = start.Date;

                    if (recurrences.ContainsKey("COUNT"))
                    {
                        this.DateRangeEndType1RadioButton.Checked = true;
                        this.RepeatInstancesTextBox.Value = recurrences["COUNT"];
                    }
                    else if (recurrences.ContainsKey("UNTIL"))
                    {
                        this.DateRangeEndType2RadioButton.Checked = true;
                        // UNTIL is parsed by ConverToDateTime; for a timed series it is converted
                        // like the start and end, and only its date is shown.
                        DateTime until = GoogleAccessor.ConverToDateTime(recurrences["UNTIL"]);

                        if (!isAllDayEvent)
                        {
                            until = GoogleAccessor.ToServerTime(until, RegionalSettings.TimeZone);
                        }

                        this.DateRangeEndDatePicker.SelectedDate = until.Date;
                    }
                    else
                    {
                        this.DateRangeEndType0RadioButton.Checked = true;
                    }
                }
                else
                {
                    // A missing DateTime means the event is all-day, and the Date string is parsed
                    // instead.
                    DateTime start = this.GoogleEvent.Start.DateTime == null ? Convert.ToDateTime(this.GoogleEvent.Start.Date) : this.GoogleEvent.Start.DateTime.Value;
                    DateTime end = this.GoogleEvent.End.DateTime == null ? Convert.ToDateTime(this.GoogleEvent.End.Date) : this.GoogleEvent.End.DateTime.Value;
                    bool isAllDayEvent = this.GoogleEvent.Start.DateTime == null;

                    if (!isAllDayEvent)
                    {
                        start = GoogleAccessor.ToServerTime(start, RegionalSettings.TimeZone);
                        end = GoogleAccessor.ToServerTime(end, RegionalSettings.TimeZone);
                    }
                    else
                    {
                        // The same exclusive-end adjustment as for series: one minute back to
                        // 23:59 of the last day.
                        end = end.AddMinutes(-1);
                    }

                    this.StartDatePicker.SelectedDate = start;
                    this.StartDatePicker.DateOnly = isAllDayEvent;
                    this.EndDatePicker.SelectedDate = end;
                    this.EndDatePicker.DateOnly = isAllDayEvent;
                    this.AllDayEventCheckBox.Checked = isAllDayEvent;

                    ////Event recurrence instance  
                    if (!string.IsNullOrEmpty(this.GoogleEvent.RecurringEventId))
                    {
                        this.RecurrenceCheckBox.Visible = false;
                        this.RecurrenceTable.Style[HtmlTextWriterStyle.Display] = "none";

                        this.RecurrenceInfoLabel.Visible = true;
                        var parentEvent = CalendarUtility.GetGoogleEvent(this.AccessorProfile, this.GoogleEvent.RecurringEventId);
                        if (parentEvent != null && parentEvent.Recurrence != null)
                        {
                            this.RecurrenceInfoLabel.Text = CalendarUtility.GetRecurrenceInfo(this.AccessorProfile, string.Join("\r\n", parentEvent.Recurrence.Where(r => r.StartsWith("RRULE:"))));
                        }
                    }
                    else
                    {
                        // A single event can be turned into a series; the section stays hidden
                        // until the checkbox is checked.
                        this.RecurrenceCheckBox.Visible = true;
                        this.RecurrenceCheckBox.Checked = false;
                        this.RecurrenceTable.Style[HtmlTextWriterStyle.Display] = "none";
                        this.RecurrenceInfoLabel.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the recurrence event start and end date.
        /// </summary>
        /// <param name="recurrenceValue">The recurrence value.</param>
        /// <param name="recurrenceStart">The recurrence start time.</param>
        /// <param name="recurrenceEnd">The recurrence end time.</param>
        private void GetRecurrenceEventStartAndEndDate(string recurrenceValue, out DateTime recurrenceStart, out DateTime recurrenceEnd)
        {
            // Expects at least three CRLF-separated lines: DTSTART, DTEND and an RRULE. Each value
            // is read as the text after the first ':', so a value must not contain ':'; the
            // caller's yyyyMMddTHHmmss and yyyyMMdd formats have none.
            var recurrences = new Dictionary<string, string>();
            string[] recurrenceLines = recurrenceValue.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            string[] startItem = recurrenceLines[0].Split(':');
            // The all-day case is recognised by VALUE=DATE in the part of the start line before
            // the ':'.
            bool isAllDayEvent = startItem[0].IndexOf("VALUE=DATE") != -1;
            recurrences.Add("START", startItem[1]);

            string[] endItem = recurrenceLines[1].Split(':');
            recurrences.Add("END", endItem[1]);

            foreach (var item in recurrenceLines[2].Split(':')[1].Split(';'))
            {
                string[] itemValue = item.Split('=');
                recurrences.Add(itemValue[0], itemValue[1]);
            }

            recurrenceStart = GoogleAccessor.ConverToDateTime(recurrences["START"]);
            recurrenceEnd = GoogleAccessor.ConverToDateTime(recurrences["END"]);
            // All-day ends are exclusive and move back one minute; timed values go into the
            // regional time zone like in BindEvent.
            if (isAllDayEvent)
            {
                recurrenceEnd = recurrenceEnd.AddMinutes(-1);
            }
            else
            {
                recurrenceStart = GoogleAccessor.ToServerTime(recurrenceStart, RegionalSettings.TimeZone);
                recurrenceEnd = GoogleAccessor.ToServerTime(recurrenceEnd, RegionalSettings.TimeZone);
            }

            // With COUNT, the last occurrence is the start plus (COUNT - 1) times INTERVAL units,
            // and only FREQ, COUNT and INTERVAL enter the calculation. For DAILY, COUNT=5 and
            // INTERVAL=2, count becomes 4 × 2 = 8, so the end is the start plus 8 days; WEEKLY
            // steps 7 days per unit.
            if (recurrences.ContainsKey("COUNT"))
            {
                int count = 1;
                int.TryParse(recurrences["COUNT"], out count);

                count--;
                if (recurrences.ContainsKey("INTERVAL"))
                {
                    count *= Convert.ToInt32(recurrences["INTERVAL"]);
                }

                switch (recurrences["FREQ"])
                {
                    case "DAILY":

                        recurrenceEnd = recurrenceStart.AddDays(count);
                        break;
                    case "WEEKLY":

                        recurrenceEnd = recurrenceStart.AddDays(7 * count);
                        break;
                    case "MONTHLY":

                        recurrenceEnd = recurrenceStart.AddMonths(count);
                        break;
                    case "YEARLY":

                        recurrenceEnd = recurrenceStart.AddYears(count);
                        break;
                    default:
                        break;
                }
            }
            else if (recurrences.ContainsKey("UNTIL"))
            {
                // With UNTIL, that date replaces the end, converted for timed events. With neither
                // COUNT nor UNTIL, the end stays the first occurrence's end. The caller keeps only
                // the date part.
                recurrenceEnd = GoogleAccessor.ConverToDateTime(recurrences["UNTIL"]);
                if (!isAllDayEvent)
                {
                    recurrenceEnd = GoogleAccessor.ToServerTime(recurrenceEnd, RegionalSettings.TimeZone);
                }
            }
        }

        #endregion

        #region Render Settings

        /// <summary>
        /// Registers the java script.
        /// </summary>
        private void RegisterJavaScript()
        {
            var type = this.GetType();
            string key = "CalendarSettingScript";
            string url = "/_layouts/15/ElriFen.Calendar/calendarsetting.js";

            // Each include is registered once per type and key, and the version suffix is added
            // only when it is registered.
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(type, key))
            {
                url = ProjectGlobal.AddVersionSuffix(url);

                this.Page.ClientScript.RegisterClientScriptInclude(type, key, url);
            }

            key = "spbCR";
            // The jQuery library file is registered under its own key, in the same way as the
            // settings script above.
            url = "/_layouts/15/ElriFen.Calendar/jquery-1.9.1.min.js";

            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(type, key))
            {
                url = ProjectGlobal.AddVersionSuffix(url);

                this.Page.ClientScript.RegisterClientScriptInclude(type, key, url);
            }

            // A JavaScript object literal that holds the four recurrence panels by client id; the
            // doubled braces are string.Format escapes for single braces.
            string panelsJs = string.Format(@"{{dailyPanel: document.getElementById('{0}'),
                                        weeklyPanel: document.getElementById('{1}'),
                                        monthlyPanel: document.getElementById('{2}'),
                                        yearlyPanel: document.getElementById('{3}')}}", this.DailyPanel.ClientID, this.WeeklyPanel.ClientID, this.MonthlyPanel.ClientID, this.YearlyPanel.ClientID);

            // Clicking a recurrence type runs a client function that switches the panels in the
            // browser, without a postback.
            this.RecurrenceTypeRadioButtonList.Attributes["onclick"] = string.Format("javascript:SPB_EditExchangeEvent_RecurrenceTypeSelectChanged(this, {0});", panelsJs);

            if (!this.IsNewEvent)
            {
                // The localized confirmation text goes inside single quotes; if the user cancels,
                // the delete postback does not happen.
                this.DeleteSPLinkButton.OnClientClick = string.Format("return confirm('{0}');", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewDeleteEventConfirmText));

                if (this.GoogleEvent != null && this.GoogleEvent.RecurringEventId != null)
                {
                    // For a series occurrence, Edit Series reloads this page in the dialog with ID
                    // set to the master event, the same web part id, web part URL and accessor id,
                    // and IsDlg=1. The page then binds the master as a recurring event. Returning
                    // false stops the button's own postback.
                    this.EditSeriesSPLinkButton.OnClientClick = string.Format("javascript:window.location = '{0}'; return false;", SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/{1}/{2}?{3}={4}&{5}={6}&ID={7}&{8}={9}&IsDlg=1", this.Web.Url, ProjectGlobal.ProjectName, PageName, ProjectGlobal.WebPartIdKey, this.WebPartId, ProjectGlobal.WebPartUrlKey, SPHttpUtility.UrlKeyValueEncode(this.WebPartUrl), this.GoogleEvent.RecurringEventId, ProjectGlobal.CalendarAccessorIdKey, this.Page.Request.QueryString[ProjectGlobal.CalendarAccessorIdKey]), true));
                }
            }

            // Six localized messages for client-side checks go into SPB.Resource, each placed
            // inside double quotes as is.
            string resouceJS = string.Format(@"SPB.Resource = {{      
                                                        recurrenceOfftenError :""{0}"",
                                                        dayofWeekError:""{1}"",
                                                        dateinMonthError : ""{2}"",
                                                        monthinYearError:""{3}"",
                                                        eventRecurTimeError:""{4}"",
                                                        missingRequiredField:""{5}""
                                                    }};", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageEditEventRecurrenceOfftenError), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageEditEventDayofWeekError), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageEditEventDateinMonthError), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageEditEventMonthinYearError), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageEditEventEventRecurTimeError), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewRequiredFieldErrorText));

            this.ClientScript.RegisterStartupScript(this.GetType(), "SPB.Resource", resouceJS, true);
        }

        /// <summary>
        /// Sets the common properties.
        /// </summary>
        private void SetCommonProperties()
        {
            // A new event has no series to edit and nothing to delete, so both buttons are hidden.
            if (this.IsNewEvent)
            {
                this.EditSeriesSPLinkButton.Visible = false;
                this.DeleteSPLinkButton.Visible = false;
            }
            else
            {
                // Edit Series appears only for an occurrence of a series, matching the handler set
                // in RegisterJavaScript.
                if (this.GoogleEvent != null && this.GoogleEvent.RecurringEventId != null)
                {
                    this.EditSeriesSPLinkButton.Visible = true;
                }
                else
                {
                    this.EditSeriesSPLinkButton.Visible = false;
                }

                // Delete is shown only when the accessor profile is writable and allows the
                // current user to delete on this web; this reads AccessorProfile, which
                // InitCalendarAccessorProfile must have set.
                this.DeleteSPLinkButton.Visible = !this.AccessorProfile.Readonly && this.AccessorProfile.CanUserDeleteEvent(this.Web);
            }
        }

        #endregion

        #endregion
        #endregion

        #region Fields

        /// <summary>
        /// The EditGoogleEventPage page name
        /// </summary>
        public static readonly string PageName = "EditGoogleEventPage.aspx";

        // User hold event date time.
        private DateTime startTime;
        /// <summary>
        /// Both values are taken at the end of InternalOnLoad and read by
        /// RecurrenceCheckBox_CheckedChanged. They are plain fields, not view state, so each
        /// request fills them again from the pickers.
        /// </summary>
        private DateTime endTime;

        /// <summary>
        /// Protected control fields are matched by name to controls declared in the page markup.
        /// </summary>
        protected ToolBar ViewAlertPartToolbar;
        protected SPLinkButton EditSeriesSPLinkButton;
        protected SPLinkButton DeleteSPLinkButton;
        protected HtmlInputText TitleTextBox;
        protected HtmlInputText LocationTextBox;
        protected ElriFen.SharePoint.WebControls.DatePicker StartDatePicker;
        protected ElriFen.SharePoint.WebControls.DatePicker EndDatePicker;
        protected HtmlTextArea DescriptionTextArea;
        protected CheckBox AllDayEventCheckBox;
        protected CheckBox RecurrenceCheckBox;
        protected Label RecurrenceInfoLabel;
        protected HtmlTableRow StartTimeRow;
        protected HtmlTableRow EndTimeRow;
        protected HtmlTable RecurrenceTable;
        protected RadioButtonList RecurrenceTypeRadioButtonList;
        protected HtmlGenericControl DailyPanel;
        protected HtmlInputText DailyDayFrequencyTextBox;
        protected RadioButton DailyType0RadioButton;
        protected RadioButton DailyType1RadioButton;
        protected HtmlGenericControl WeeklyPanel;
        protected HtmlInputText WeekFrequencyTextBox;
        protected CheckBoxList WeeklyMultiDaysCheckBoxList;
        protected HtmlGenericControl MonthlyPanel;
        /// <summary>
        /// The monthly fields are set in LoadControlForRecurrenceSettingSection from the loaded
        /// user control rather than from the page markup.
        /// </summary>
        protected RadioButton MonthlyType0RadioButton;
        protected HtmlInputText MonthDayTextBox;
        protected HtmlInputText MonthFrequencyTextBox;
        protected RadioButton MonthlyType1RadioButton;
        protected DropDownList MonthlyByDayWeekOfMonthSelect;
        protected DropDownList MonthlyByDayDaySelect;
        protected HtmlInputText MonthlyByDayMonthFrequencyTextBox;
        protected HtmlGenericControl YearlyPanel;
        protected HtmlSelect YearlyIntervalSelect;
        protected ElriFen.SharePoint.WebControls.DatePicker DateRangeStartDatePicker;
        protected ElriFen.SharePoint.WebControls.DatePicker DateRangeEndDatePicker;
        protected RadioButton DateRangeEndType0RadioButton;
        protected RadioButton DateRangeEndType1RadioButton;
        protected RadioButton DateRangeEndType2RadioButton;
        protected HtmlInputText RepeatInstancesTextBox;
        protected HtmlTable EventContentTable;
        protected HtmlInputButton CancelButton;
        protected Button SaveButton;
        protected RequiredFieldValidator TitleRequiredFieldValidator;

        /// <summary>
        /// Query-string keys: the event id, which the Edit Series URL also supplies as ID, and the
        /// title and all-day flag used to prefill a new event.
        /// </summary>
        private static readonly string AppointmentIdKey = "ID";
        private static readonly string AppointmentTitleKey = "title";
        private static readonly string AppointmentAllDayEventKey = "allDay";
        #endregion
    }
}
