/*
 * Drives a SharePoint page that creates or edits one Exchange appointment, including its
 * recurrence pattern. During Init it loads the calendar profile, adds the monthly and yearly
 * recurrence sub-controls, picks the Exchange accessor named in the query string, and fetches the
 * appointment whose ID is given; with no ID the page treats the appointment as new. Load applies
 * regional settings to the date pickers, fills the form on the first request only, shows or hides
 * the time rows and the recurrence table, and copies the picker values into fields that the
 * checkbox handlers read later in the same request. PreRender registers client scripts, wires the
 * client callback functions and sets button visibility. Changes are sent either by a Save
 * postback, which validates first, or by client callbacks that RaiseCallbackEvent dispatches by
 * name; GetCallbackResult then hands back the text left in the result field.
 */
using System;
using System.Linq;
using System.Web;
using ElriFen.Calendar.Model;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.Exchange.WebServices.Data;
using System.Web.UI;
using DatePicker = ElriFen.SharePoint.WebControls.DatePicker;

namespace ElriFen.Calendar
{
    public partial class EditExchangeEventPage : PageBase, ICallbackEventHandler
    {
        /// <summary>
        /// RegisterCallbackScript uses this name to build the link that reopens this page on the
        /// series master.
        /// </summary>
        public static readonly string PageName = "EditExchangeEventPage.aspx";

        /// <summary>
        /// Query-string key holding the appointment's unique ID; when it is present the page edits
        /// an existing appointment instead of creating one.
        /// </summary>
        private static readonly string AppointmentIdKey = "ID";

        /// <summary>
        /// Query-string key whose value prefills the title, read only when a new appointment is
        /// being created.
        /// </summary>
        private static readonly string AppointmentTitleKey = "title";

        /// <summary>
        /// Query-string key read with Convert.ToBoolean, so its value must be "true" or "false" in
        /// any letter case; any other non-empty text throws FormatException.
        /// </summary>
        private static readonly string AppointmentAllDayEventKey = "allDay";

        /// <summary>
        /// Text returned to the client by GetCallbackResult; it starts empty and DeleteAppointment
        /// stores the deletion outcome here.
        /// </summary>
        string result = string.Empty;

        /// <summary>
        /// Copied from StartDatePicker at the end of InternalOnLoad on every request, after posted
        /// data has been applied, so the CheckedChanged handlers that run after Load see the
        /// submitted start value.
        /// </summary>
        DateTime startTime;

        /// <summary>
        /// Copied from EndDatePicker at the end of InternalOnLoad, in the same way as startTime.
        /// </summary>
        DateTime endTime;

        #region Controls declaration Eidt Event

        // Common Panel
        protected SPLinkButton EditSeriesSPLinkButton;

        /// <summary>
        /// Its client click runs the confirm-and-callback script built in RegisterCallbackScript;
        /// SetCommonProperties decides whether it is shown.
        /// </summary>
        protected SPLinkButton DeleteSPLinkButton;

        // Event information Area Panel
        protected HtmlInputText TitleTextBox;

        protected HtmlInputText LocationTextBox;

        protected DatePicker StartDatePicker;

        protected DatePicker EndDatePicker;

        protected HtmlTextArea DescriptionTextArea;

        protected CheckBox AllDayEventCheckBox;

        protected CheckBox RecurrenceCheckBox;

        protected Label RecurrenceInfoLabel;

        protected HtmlTableRow StartTimeRow;

        protected HtmlTableRow EndTimeRow;

        protected HtmlTable RecurrenceTable;

        // Recurrence Settings Panel
        protected RadioButtonList RecurrenceTypeRadioButtonList;

        // Daily Panel
        protected HtmlGenericControl DailyPanel;

        /// <summary>
        /// Interval text for the "every N days" daily option; BindAppointment fills it from a daily
        /// pattern's Interval.
        /// </summary>
        protected HtmlInputText DailyDayFrequencyTextBox;

        /// <summary>
        /// Selected for a daily pattern, meaning "every N days".
        /// </summary>
        protected RadioButton DailyType0RadioButton;

        /// <summary>
        /// Selected when a weekly pattern covers exactly Monday to Friday, so such a weekly series
        /// appears in the form as a daily "every weekday" choice.
        /// </summary>
        protected RadioButton DailyType1RadioButton;

        // Weekly Panel
        protected HtmlGenericControl WeeklyPanel;

        protected HtmlInputText WeekFrequencyTextBox;

        /// <summary>
        /// Each item value must be a DayOfTheWeek member name, because BindAppointment passes it to
        /// Enum.Parse; any other value throws while binding a weekly series.
        /// </summary>
        protected CheckBoxList WeeklyMultiDaysCheckBoxList;

        // Monthly Panel
        protected HtmlGenericControl MonthlyPanel;

        /// <summary>
        /// This and the other monthly fields are assigned in LoadControlForRecurrenceSettingSection
        /// from the dynamically loaded monthly panel, so code should use them only after
        /// InternalOnInit has run.
        /// </summary>
        protected RadioButton MonthlyType0RadioButton;

        protected HtmlInputText MonthDayTextBox;

        protected HtmlInputText MonthFrequencyTextBox;

        protected RadioButton MonthlyType1RadioButton;

        /// <summary>
        /// BindAppointment selects this list by position, using the integer value of
        /// DayOfTheWeekIndex, so the item order must follow that enum's order.
        /// </summary>
        protected DropDownList MonthlyByDayWeekOfMonthSelect;

        protected DropDownList MonthlyByDayDaySelect;

        protected HtmlInputText MonthlyByDayMonthFrequencyTextBox;

        // Yearly Panel
        protected HtmlGenericControl YearlyPanel;

        /// <summary>
        /// This and the other yearly fields are assigned from the dynamically loaded yearly panel
        /// in LoadControlForRecurrenceSettingSection.
        /// </summary>
        protected RadioButton YearlyType0RadioButton;

        /// <summary>
        /// Item values are month numbers as strings, since both InitAppointment and BindAppointment
        /// select by a numeric string.
        /// </summary>
        protected DropDownList YearlyMonthSelect;

        protected HtmlInputText YearlyDayTextBox;

        protected RadioButton YearlyType1RadioButton;

        /// <summary>
        /// Unlike its monthly counterpart, this list is selected by value, using the
        /// DayOfTheWeekIndex member name as text.
        /// </summary>
        protected DropDownList YearlyByDayWeekOfMonthSelect;

        protected DropDownList YearlyByDayDaySelect;

        protected DropDownList YearlyByDayMonthSelect;

        // Date Range Panel
        protected DatePicker DateRangeStartDatePicker;

        protected DatePicker DateRangeEndDatePicker;

        /// <summary>
        /// End option 0 means the series has no end; BindAppointment checks it when the recurrence
        /// has no end.
        /// </summary>
        protected RadioButton DateRangeEndType0RadioButton;

        /// <summary>
        /// End option 1 means the series ends after the count in RepeatInstancesTextBox.
        /// </summary>
        protected RadioButton DateRangeEndType1RadioButton;

        /// <summary>
        /// End option 2 means the series ends on DateRangeEndDatePicker's date; only this option
        /// makes ValidateEventInfo check the range end.
        /// </summary>
        protected RadioButton DateRangeEndType2RadioButton;

        protected HtmlInputText RepeatInstancesTextBox;

        // Save Button
        protected HtmlInputButton CancelButton;

        protected Button SaveButton;

        /// <summary>
        /// Its error message is set during PreRender by SetGetGlobalResource, so it uses the
        /// resource text in the current UI language.
        /// </summary>
        protected RequiredFieldValidator TitleRequiredFieldValidator;

        /// <summary>
        /// Gets or sets accessor of the Event
        /// </summary>
        private ExchangeAccessorProfile AccessorProfile { get; set; }

        /// <summary>
        /// Gets or sets Exchange Appointment
        /// </summary>
        private ExchangeAppointment ExchangeAppointment { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether new Appointment
        /// </summary>
        private bool IsNewAppointment { get; set; }

        /// <summary>
        /// Gets a value indicating whether is edit serises events
        /// </summary>
        private bool IsEditSerisesEvents
        {
            get { return !string.IsNullOrEmpty(Page.Request.QueryString["editSerises"]); }
        }

        /// <summary>
        /// Gets title of the page.
        /// </summary>
        public string PageTitle
        {
            // IsNewAppointment is set in LoadAppointment during Init, so the title reflects
            // new-or-edit only after Init has run.
            get { return IsNewAppointment ? ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.PageTitleNewEvent) : ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.PageTitleEditEvent); }
        }

        /// <summary>
        /// Gets hint message text used for missing required field.
        /// </summary>
        public string MissedRequiredFieldText
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewRequiredFieldErrorText); }
        }

        #endregion

        /// <summary>
        /// Handlers are attached before InternalOnInit, and the whole setup happens in Init so the
        /// dynamically added panels exist before ASP.NET restores view state and posted values into
        /// them.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Save button
            SaveButton.Click += new EventHandler(this.SaveButton_Click);

            // Event Information event.
            this.AllDayEventCheckBox.CheckedChanged += new EventHandler(this.AllDayEventCheckBox_CheckedChanged);
            this.RecurrenceCheckBox.CheckedChanged += new EventHandler(this.RecurrenceCheckBox_CheckedChanged);

            // Loads the profile, accessor and appointment that InternalOnLoad and every later
            // handler expect to be present.
            this.InternalOnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs after base.OnLoad, so whatever the base page prepares during its own Load is
            // available to the form binding.
            this.InternalOnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Script registration waits until PreRender because the client IDs and button
            // visibility it depends on are final by then.
            this.InternalOnPreRender(e);
        }

        /// <summary>
        /// Save event button click event.
        /// </summary>
        /// <param name="sender">The sender of this event handler.</param>
        /// <param name="e">The event data.</param>
        protected void SaveButton_Click(object sender, EventArgs e)
        {
            // Nothing is saved unless server-side validation passes; when it fails, the invalid
            // pickers keep their error state and the page simply re-renders.
            if (this.ValidateEventInfo())
            {
                this.SaveAppointment();
                string script = "saveEventSucceed();";
                // The startup script calls the client function saveEventSucceed once the response
                // loads; the key prevents it from being registered twice in one response.
                Page.ClientScript.RegisterStartupScript(this.GetType(), "saveEventSucceed", script, true);
            }
        }

        /// <summary>
        /// Only unchecking all-day changes anything: the end moves to 23:59 on its own date, so an
        /// all-day end at midnight of day D becomes D 23:59. Checking the box leaves the end value
        /// as posted.
        /// </summary>
        protected void AllDayEventCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.AllDayEventCheckBox.Checked)
            {
                this.EndDatePicker.SelectedDate = this.EndDatePicker.SelectedDate.Date.AddDays(1).AddMinutes(-1);
            }
        }

        protected void RecurrenceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Existing appointments take their dates from the stored Exchange values; new ones
            // fall back to the values captured in InternalOnLoad.
            if (!this.IsNewAppointment)
            {
                // Only one event
                if (!this.RecurrenceCheckBox.Checked && this.ExchangeAppointment.Appointment.Recurrence != null)
                {
                    // When recurrence is switched off on a recurring master, the dates come from
                    // GetRecurrenceEventStartAndEndDate and the times of day from the posted
                    // startTime and endTime, with seconds set to zero.
                    DateTime recurrenceEventStartDate;
                    DateTime recurrenceEventEndDate;
                    this.GetRecurrenceEventStartAndEndDate(this.ExchangeAppointment.Appointment, out recurrenceEventStartDate, out recurrenceEventEndDate);
                    this.StartDatePicker.SelectedDate = new DateTime(recurrenceEventStartDate.Year, recurrenceEventStartDate.Month, recurrenceEventStartDate.Day, this.startTime.Hour, this.startTime.Minute, 0);
                    this.EndDatePicker.SelectedDate = new DateTime(recurrenceEventEndDate.Year, recurrenceEventEndDate.Month, recurrenceEventEndDate.Day, this.endTime.Hour, this.endTime.Minute, 0);
                }

                // When recurrence is on, the pickers show only times (InternalOnLoad sets
                // TimeOnly), so start and end must fall on one calendar day.
                if (this.RecurrenceCheckBox.Checked)
                {
                    if (this.ExchangeAppointment.Appointment.Recurrence == null)
                    {
                        // A single appointment lasting more than a day is moved onto its start
                        // date while keeping the end time of day: a start on day D at 09:00 with
                        // an end on D+2 at 17:00 gives an end of D 17:00. Spans of one day or less
                        // keep the posted picker values.
                        if (this.ExchangeAppointment.Appointment.Start.AddDays(1) < this.ExchangeAppointment.Appointment.End)
                        {
                            DateTime singleDayStart = this.ExchangeAppointment.Appointment.Start;
                            DateTime singleDayEnd = this.ExchangeAppointment.Appointment.End;
                            singleDayEnd = new DateTime(singleDayStart.Year, singleDayStart.Month, singleDayStart.Day, singleDayEnd.Hour, singleDayEnd.Minute, singleDayEnd.Second);
                            this.StartDatePicker.SelectedDate = singleDayStart;
                            this.EndDatePicker.SelectedDate = singleDayEnd;
                        }
                    }
                    else
                    {
                        // An appointment that already recurs gets its stored start and end back in
                        // the pickers.
                        this.StartDatePicker.SelectedDate = this.ExchangeAppointment.Appointment.Start;
                        this.EndDatePicker.SelectedDate = this.ExchangeAppointment.Appointment.End;
                    }
                }
                else
                {
                    this.StartDatePicker.SelectedDate = this.ExchangeAppointment.Appointment.Start;
                    this.EndDatePicker.SelectedDate = this.ExchangeAppointment.Appointment.End;
                }
            }
            else
            {
                // A new appointment has nothing stored, so the pickers get the posted values that
                // InternalOnLoad captured.
                this.StartDatePicker.SelectedDate = startTime;
                this.EndDatePicker.SelectedDate = endTime;
            }

            // If recurrence is selected set default date range
            if (this.RecurrenceCheckBox.Checked)
            {
                // The default range starts at the event start and ends at midnight of the same
                // day; for a start on D at 09:00 the range end becomes D 00:00.
                this.DateRangeStartDatePicker.SelectedDate = startTime;
                this.DateRangeEndDatePicker.SelectedDate = startTime.Date;
            }
        }

        #region ICallbackEventHandler Members
        /// <summary>
        /// ASP.NET calls this after RaiseCallbackEvent within the same callback request and sends
        /// the string back to the client's ReceiveServerData function.
        /// </summary>
        public string GetCallbackResult()
        {
            return this.result;
        }

        /// <summary>
        /// Init and Load run before this during a callback, so AccessorProfile and
        /// ExchangeAppointment are already loaded. The argument is matched exactly and with case;
        /// an empty or unknown argument does nothing and leaves result unchanged.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            if (!string.IsNullOrEmpty(eventArgument))
            {
                switch (eventArgument)
                {
                    case "Save":
                        this.SaveAppointment();
                        break;
                    case "EditSeries":
                        this.EditSeriesAppointment();
                        break;
                    case "Delete":
                        this.DeleteAppointment();
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Each check records a failure without stopping, so every invalid picker reports its error
        /// in the same response. The local result shadows the result field used by callbacks.
        /// </summary>
        private bool ValidateEventInfo()
        {
            bool result = true;

            // Validate must run before IsValid is read, because IsValid reflects only the last
            // validation.
            this.StartDatePicker.Validate();

            if (!this.StartDatePicker.IsValid)
            {
                result = false;
            }

            this.EndDatePicker.Validate();
            if (!this.EndDatePicker.IsValid)
            {
                result = false;
            }

            // An end equal to the start passes; only an end earlier than the start is rejected,
            // and the message is attached to the end picker.
            if (this.EndDatePicker.SelectedDate < this.StartDatePicker.SelectedDate)
            {
                this.EndDatePicker.ErrorMessage = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.WebPartView_CalendarView_EventTimeErrorMes);
                this.EndDatePicker.IsValid = false;
                result = false;
            }

            if (this.RecurrenceCheckBox.Checked)
            {
                this.DateRangeStartDatePicker.Validate();
                if (!this.DateRangeStartDatePicker.IsValid)
                {
                    result = false;
                }

                // The range end is checked only for the end-by-date option; the no-end and
                // after-N-occurrences options skip it, and the occurrence count is not checked
                // here.
                if (this.DateRangeEndType2RadioButton.Checked)
                {
                    this.DateRangeEndDatePicker.Validate();
                    if (!this.DateRangeEndDatePicker.IsValid)
                    {
                        result = false;
                    }

                    if (this.DateRangeEndDatePicker.SelectedDate < this.DateRangeStartDatePicker.SelectedDate)
                    {
                        string errorMessage = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.WebPartView_CalendarView_EventTimeErrorMes);
                        // This error is not tied to any picker, so it is passed to client script
                        // through SPB.errorMes for display there.
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "errorMes", string.Format("SPB.errorMes='{0}';", errorMessage), true);
                        result = false;
                    }
                }
            }

            return result;
        }

        private void EditSeriesAppointment()
        {
        }

        /// <summary>
        /// Without write access or delete permission on the current web the method returns early
        /// and result keeps its previous value, which starts empty. The same checks decide whether
        /// SetCommonProperties shows the delete button, and they are repeated here because the
        /// callback runs on its own.
        /// </summary>
        private void DeleteAppointment()
        {
            if (this.AccessorProfile.Readonly || !this.AccessorProfile.CanUserDeleteEvent(this.Web))
            {
                return;
            }

            // The return value of CalendarUtility.DeleteEvent is converted to text and becomes the
            // callback response.
            this.result = CalendarUtility.DeleteEvent(this.AccessorProfile, this.ExchangeAppointment.Appointment.Id.UniqueId).ToString();
        }

        /// <summary>
        /// Page initialization event.
        /// </summary>
        /// <param name="e">Event argument.</param>
        private void InternalOnInit(EventArgs e)
        {
            // An existing profile is kept; one is loaded only when none has been set yet.
            if (this.CalendarProfile == null)
            {
                this.CalendarProfile = LoadCalendarProfile();
            }

            // Order matters: the recurrence controls must exist before anything reads them, and
            // the accessor must be resolved before LoadAppointment passes it to GetExchangeEvent.
            this.LoadControlForRecurrenceSettingSection();
            this.InitCalendarAccessorProfile();
            this.LoadAppointment();
        }

        /// <summary>
        /// Load Monthly and Yearly Panel
        /// </summary>
        private void LoadControlForRecurrenceSettingSection()
        {
            // The user control path includes the UI language name, so each language needs its own
            // MonthlyPanel markup file. It is loaded during Init so posted values reach its
            // controls.
            string monthlyPanelPath = string.Format("/_controltemplates/15/{0}/MonthlyPanel.{1}.ascx", ProjectGlobal.ProjectName, ProjectGlobal.UILanguageName);
            Control monthlyPanelControl = this.Page.LoadControl(monthlyPanelPath);
            this.MonthlyPanel.Controls.Add(monthlyPanelControl);
            // FindControl with an as-cast yields null when an ID is missing or the control has
            // another type, and later code uses these fields without a null check.
            this.MonthlyType0RadioButton = monthlyPanelControl.FindControl("MonthlyType0RadioButton") as RadioButton;
            this.MonthlyType1RadioButton = monthlyPanelControl.FindControl("MonthlyType1RadioButton") as RadioButton;
            this.MonthDayTextBox = monthlyPanelControl.FindControl("MonthDayTextBox") as HtmlInputText;
            this.MonthFrequencyTextBox = monthlyPanelControl.FindControl("MonthFrequencyTextBox") as HtmlInputText;
            this.MonthlyByDayWeekOfMonthSelect = monthlyPanelControl.FindControl("MonthlyByDayWeekOfMonthSelect") as DropDownList;
            this.MonthlyByDayDaySelect = monthlyPanelControl.FindControl("MonthlyByDayDaySelect") as DropDownList;
            this.MonthlyByDayMonthFrequencyTextBox = monthlyPanelControl.FindControl("MonthlyByDayMonthFrequencyTextBox") as HtmlInputText;

            // The yearly panel is loaded the same way as the monthly one, from a language-specific
            // control file.
            string yearlyPanelPath = string.Format("/_controltemplates/15/{0}/YearlyPanel.{1}.ascx", ProjectGlobal.ProjectName, ProjectGlobal.UILanguageName);
            Control yearlyPanelControl = this.Page.LoadControl(yearlyPanelPath);
            this.YearlyPanel.Controls.Add(yearlyPanelControl);
            this.YearlyType0RadioButton = yearlyPanelControl.FindControl("YearlyType0RadioButton") as RadioButton;
            this.YearlyMonthSelect = yearlyPanelControl.FindControl("YearlyMonthSelect") as DropDownList;
            this.YearlyType1RadioButton = yearlyPanelControl.FindControl("YearlyType1RadioButton") as RadioButton;
            this.YearlyByDayWeekOfMonthSelect = yearlyPanelControl.FindControl("YearlyByDayWeekOfMonthSelect") as DropDownList;
            this.YearlyByDayDaySelect = yearlyPanelControl.FindControl("YearlyByDayDaySelect") as DropDownList;
            this.YearlyByDayMonthSelect = yearlyPanelControl.FindControl("YearlyByDayMonthSelect") as DropDownList;
            this.YearlyDayTextBox = yearlyPanelControl.FindControl("YearlyDayTextBox") as HtmlInputText;
        }

        /// <summary>
        /// Page load event.
        /// </summary>
        /// <param name="e">Event argument.</param>
        private void InternalOnLoad(EventArgs e)
        {
            // Time Settting on form
            this.StartDatePicker.HoursMode24 = RegionalSettings.Time24;
            // The regional calendar type is converted by member name; Enum.Parse throws if
            // SPCalendarType has no member with that name.
            this.StartDatePicker.Calendar = (SPCalendarType)Enum.Parse(typeof(SPCalendarType), RegionalSettings.CalendarType.ToString());
            this.StartDatePicker.LocaleId = Convert.ToInt32(RegionalSettings.LocaleId);

            this.EndDatePicker.HoursMode24 = RegionalSettings.Time24;
            // The other three pickers copy the calendar and locale already resolved on
            // StartDatePicker, so all four format dates the same way.
            this.EndDatePicker.Calendar = this.StartDatePicker.Calendar;
            this.EndDatePicker.LocaleId = this.StartDatePicker.LocaleId;

            this.DateRangeStartDatePicker.HoursMode24 = RegionalSettings.Time24;
            this.DateRangeStartDatePicker.Calendar = this.StartDatePicker.Calendar;
            this.DateRangeStartDatePicker.LocaleId = this.StartDatePicker.LocaleId;

            this.DateRangeEndDatePicker.HoursMode24 = RegionalSettings.Time24;
            this.DateRangeEndDatePicker.Calendar = this.StartDatePicker.Calendar;
            this.DateRangeEndDatePicker.LocaleId = this.StartDatePicker.LocaleId;

            // The form is filled only on the first request; on postbacks the pickers and boxes
            // keep what the user submitted.
            if (!this.IsPostBack)
            {
                if (this.IsNewAppointment)
                {
                    this.InitAppointment();
                }
                else
                {
                    this.BindAppointment();
                }
            }

            // Layout rules: recurring all-day hides both time rows; recurring timed shows the rows
            // with time-only pickers; non-recurring shows the rows and uses date-only pickers when
            // the event is all day.
            if (this.RecurrenceCheckBox.Checked)
            {
                if (this.AllDayEventCheckBox.Checked)
                {
                    this.StartTimeRow.Style[HtmlTextWriterStyle.Display] = "none";
                    this.EndTimeRow.Style[HtmlTextWriterStyle.Display] = "none";
                }
                else
                {
                    this.StartTimeRow.Style[HtmlTextWriterStyle.Display] = string.Empty;
                    this.EndTimeRow.Style[HtmlTextWriterStyle.Display] = string.Empty;
                    // A recurring event's dates come from the range pickers, so the start and end
                    // pickers only need to carry times.
                    this.StartDatePicker.TimeOnly = this.EndDatePicker.TimeOnly = true;
                }

                this.RecurrenceTable.Style[HtmlTextWriterStyle.Display] = string.Empty;
            }
            else
            {
                this.StartDatePicker.DateOnly = this.EndDatePicker.DateOnly = this.AllDayEventCheckBox.Checked;
                this.StartTimeRow.Style[HtmlTextWriterStyle.Display] = string.Empty;
                this.EndTimeRow.Style[HtmlTextWriterStyle.Display] = string.Empty;
                this.RecurrenceTable.Style[HtmlTextWriterStyle.Display] = "none";
            }
            
            // These captures happen after binding and after posted data is applied, and the
            // CheckedChanged handlers rely on them later in the request.
            this.startTime = this.StartDatePicker.SelectedDate;
            this.endTime = this.EndDatePicker.SelectedDate;
        }

        /// <summary>
        /// Page PreRender event .
        /// </summary>
        /// <param name="e">Event argument.</param>
        private void InternalOnPreRender(EventArgs e)
        {
            this.RegisterJavaScript();
            this.RegisterCallbackScript();
            this.SetCommonProperties();
            this.SetGetGlobalResource();
        }

        /// <summary>
        /// Set client script resource.
        /// </summary>
        private void SetGetGlobalResource()
        {
            this.TitleRequiredFieldValidator.ErrorMessage = this.MissedRequiredFieldText;
        }

        /// <summary>
        /// Intial CalendarAccessorProfile
        /// </summary>
        private void InitCalendarAccessorProfile()
        {
            // The accessor is matched by comparing ID.ToString() with the query value. If the key
            // is missing, nothing matches, or the match is not an ExchangeAccessorProfile,
            // AccessorProfile stays null.
            string accessorId = this.Page.Request.QueryString[ProjectGlobal.CalendarAccessorIdKey];
            if (!string.IsNullOrEmpty(accessorId))
            {
                foreach (CalendarAccessorProfileBase accessorProfile in this.CalendarProfile.AccessorProfiles)
                {
                    if (accessorProfile.ID.ToString() == accessorId)
                    {
                        this.AccessorProfile = accessorProfile as ExchangeAccessorProfile;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Load appointment
        /// </summary>
        private void LoadAppointment()
        {
            // When the ID key is missing the appointment is treated as new, even on a postback.
            string appointmentId = this.Page.Request.QueryString[AppointmentIdKey];
            if (!string.IsNullOrEmpty(appointmentId))
            {
                // A '+' in a query value that was not URL-encoded arrives as a space, so spaces
                // are turned back into '+' before the ID is used.
                appointmentId = appointmentId.Replace(" ", "+");
                this.ExchangeAppointment = CalendarUtility.GetExchangeEvent(this.AccessorProfile, appointmentId);
                this.IsNewAppointment = false;
            }
            else
            {
                this.IsNewAppointment = true;
            }
        }

        /// <summary>
        /// Init for appointment when add new appointment
        /// </summary>
        private void InitAppointment()
        {
            // Init title
            string appointmentTitle = this.Page.Request.QueryString[AppointmentTitleKey];
            // The title is prefilled only when the query string supplies a non-empty value.
            if (!string.IsNullOrEmpty(appointmentTitle))
            {
                this.TitleTextBox.Value = appointmentTitle;
            }

            // Init allday event
            string isAllDayEvent = this.Page.Request.QueryString[AppointmentAllDayEventKey];
            if (!string.IsNullOrEmpty(isAllDayEvent))
            {
                this.AllDayEventCheckBox.Checked = Convert.ToBoolean(isAllDayEvent);
            }

            // The pickers' date-only mode follows the all-day box, which may have just been set
            // from the query string.
            this.StartDatePicker.DateOnly = this.AllDayEventCheckBox.Checked;
            this.EndDatePicker.DateOnly = this.AllDayEventCheckBox.Checked;
            this.RecurrenceInfoLabel.Visible = false;
            this.RecurrenceTable.Style[HtmlTextWriterStyle.Display] = "none";

            // The monthly and yearly day fields default to the current user's today, so switching
            // to those patterns starts from a sensible date.
            var currentDateTime = DateTimeUtility.CurrentUserNow;
            this.MonthDayTextBox.Value = currentDateTime.Day.ToString();
            this.YearlyMonthSelect.SelectedValue = currentDateTime.Month.ToString();
            this.YearlyDayTextBox.Value = currentDateTime.Day.ToString();

            // Start and end parts are read from the request and JavaScript-string-encoded, so each
            // can sit inside the single-quoted arguments of SPB_InitAppoinment without breaking
            // the script.
            var startTimeScript = string.Format("SPB_InitAppoinment('{0}','{1}','{2}','{3}','{4}','{5}');", HttpUtility.JavaScriptStringEncode(Request["startDate"]), HttpUtility.JavaScriptStringEncode(Request["startHour"]), HttpUtility.JavaScriptStringEncode(Request["startMinutes"]), HttpUtility.JavaScriptStringEncode(Request["endDate"]), HttpUtility.JavaScriptStringEncode(Request["endHour"]), HttpUtility.JavaScriptStringEncode(Request["endMinutes"]));
            Page.ClientScript.RegisterStartupScript(Page.GetType(), "initappointment", startTimeScript, true);
        }

        /// <summary>
        /// Bind appointment to UI
        /// </summary>
        private void BindAppointment()
        {
            // Nothing is bound when no appointment was loaded, and the form keeps its markup
            // defaults.
            if (this.ExchangeAppointment != null)
            {
                this.TitleTextBox.Value = this.ExchangeAppointment.Appointment.Subject;
                this.LocationTextBox.Value = this.ExchangeAppointment.Appointment.Location;
                this.DescriptionTextArea.Value = (string)this.ExchangeAppointment.Appointment.Body;

                // These locals shadow the startTime and endTime fields; the fields are filled
                // later from the pickers in InternalOnLoad.
                DateTime startTime = this.ExchangeAppointment.Appointment.Start;
                DateTime endTime = this.ExchangeAppointment.Appointment.End;
                this.StartDatePicker.SelectedDate = startTime;
                this.StartDatePicker.DateOnly = this.ExchangeAppointment.Appointment.IsAllDayEvent;
                this.EndDatePicker.SelectedDate = endTime;
                this.EndDatePicker.DateOnly = this.ExchangeAppointment.Appointment.IsAllDayEvent;
                this.AllDayEventCheckBox.Checked = this.ExchangeAppointment.Appointment.IsAllDayEvent;

                // Masters expose their recurrence for editing, occurrences and exceptions show
                // only a read-only description, and every other type is shown as a single event.
                switch (this.ExchangeAppointment.Appointment.AppointmentType)
                {
                    case AppointmentType.RecurringMaster:
                        this.RecurrenceCheckBox.Visible = true;
                        this.RecurrenceTable.Style[HtmlTextWriterStyle.Display] = string.Empty;
                        this.RecurrenceCheckBox.Checked = true;
                        this.RecurrenceInfoLabel.Visible = false;
                        // All four pattern panels are hidden first, and then only the panel
                        // matching the pattern type is shown again.
                        this.DailyPanel.Style[HtmlTextWriterStyle.Display] = "none";
                        this.WeeklyPanel.Style[HtmlTextWriterStyle.Display] = "none";
                        this.MonthlyPanel.Style[HtmlTextWriterStyle.Display] = "none";
                        this.YearlyPanel.Style[HtmlTextWriterStyle.Display] = "none";
                        Recurrence recurrence = this.ExchangeAppointment.Appointment.Recurrence;
                        if (recurrence is Recurrence.DailyPattern)
                        {
                            Recurrence.DailyPattern dailyPattern = recurrence as Recurrence.DailyPattern;
                            // Index positions in the pattern list are 0 for daily, 1 for weekly, 2
                            // for monthly and 3 for yearly.
                            this.RecurrenceTypeRadioButtonList.SelectedIndex = 0;
                            this.DailyType0RadioButton.Checked = true;
                            this.DailyDayFrequencyTextBox.Value = dailyPattern.Interval.ToString();
                            this.DailyPanel.Style[HtmlTextWriterStyle.Display] = string.Empty;
                        }
                        else if (recurrence is Recurrence.WeeklyPattern)
                        {
                            Recurrence.WeeklyPattern weeklyPattern = recurrence as Recurrence.WeeklyPattern;
                            DayOfTheWeekCollection weekdays = weeklyPattern.DaysOfTheWeek;
                            // Only a set of exactly Monday to Friday counts as "every weekday";
                            // for example Monday, Wednesday and Friday has a count of 3 and is
                            // shown as weekly. The weekly interval is not shown in the weekday
                            // case.
                            if (weekdays.Count == 5 && weekdays.Contains(DayOfTheWeek.Monday) && weekdays.Contains(DayOfTheWeek.Tuesday) && weekdays.Contains(DayOfTheWeek.Wednesday) && weekdays.Contains(DayOfTheWeek.Thursday) && weekdays.Contains(DayOfTheWeek.Friday))
                            {
                                // Work day
                                this.RecurrenceTypeRadioButtonList.SelectedIndex = 0;
                                this.DailyType1RadioButton.Checked = true;
                                this.DailyPanel.Style[HtmlTextWriterStyle.Display] = string.Empty;
                            }
                            else
                            {
                                this.RecurrenceTypeRadioButtonList.SelectedIndex = 1;
                                this.WeekFrequencyTextBox.Value = weeklyPattern.Interval.ToString();
                                foreach (ListItem listItem in this.WeeklyMultiDaysCheckBoxList.Items)
                                {
                                    // Every checkbox item whose day is in the pattern is ticked;
                                    // items for other days keep their current state.
                                    DayOfTheWeek weekday = (DayOfTheWeek)Enum.Parse(typeof(DayOfTheWeek), listItem.Value);
                                    if (weekdays.Contains(weekday))
                                    {
                                        listItem.Selected = true;
                                    }
                                }

                                this.WeeklyPanel.Style[HtmlTextWriterStyle.Display] = string.Empty;
                            }
                        }
                        else if (recurrence is Recurrence.MonthlyPattern)
                        {
                            Recurrence.MonthlyPattern monthlyPattern = recurrence as Recurrence.MonthlyPattern;
                            this.MonthlyType0RadioButton.Checked = true;
                            this.RecurrenceTypeRadioButtonList.SelectedIndex = 2;
                            this.MonthDayTextBox.Value = monthlyPattern.DayOfMonth.ToString();
                            this.MonthFrequencyTextBox.Value = monthlyPattern.Interval.ToString();
                            this.MonthlyPanel.Style[HtmlTextWriterStyle.Display] = string.Empty;
                        }
                        else if (recurrence is Recurrence.RelativeMonthlyPattern)
                        {
                            Recurrence.RelativeMonthlyPattern relativeMonthlyPattern = recurrence as Recurrence.RelativeMonthlyPattern;
                            this.MonthlyType1RadioButton.Checked = true;
                            this.RecurrenceTypeRadioButtonList.SelectedIndex = 2;
                            this.MonthlyByDayDaySelect.SelectedValue = relativeMonthlyPattern.DayOfTheWeek.ToString();
                            // The week index is applied as a list position, matching the
                            // week-of-month list order described at its declaration.
                            this.MonthlyByDayWeekOfMonthSelect.SelectedIndex = ((int)relativeMonthlyPattern.DayOfTheWeekIndex);
                            // The interval is written to both monthly frequency boxes, so either
                            // monthly option shows the same value.
                            this.MonthFrequencyTextBox.Value = relativeMonthlyPattern.Interval.ToString();
                            this.MonthlyByDayMonthFrequencyTextBox.Value = relativeMonthlyPattern.Interval.ToString();
                            this.MonthlyPanel.Style[HtmlTextWriterStyle.Display] = string.Empty;
                        }
                        else if (recurrence is Recurrence.YearlyPattern)
                        {
                            Recurrence.YearlyPattern yearlyPattern = recurrence as Recurrence.YearlyPattern;
                            this.YearlyType0RadioButton.Checked = true;
                            this.RecurrenceTypeRadioButtonList.SelectedIndex = 3;
                            // The month enum is converted to its integer value to match the
                            // numeric item values of the month list.
                            this.YearlyMonthSelect.SelectedValue = ((int)yearlyPattern.Month).ToString();
                            this.YearlyDayTextBox.Value = yearlyPattern.DayOfMonth.ToString();
                            this.YearlyPanel.Style[HtmlTextWriterStyle.Display] = string.Empty;
                        }
                        else if (recurrence is Recurrence.RelativeYearlyPattern)
                        {
                            Recurrence.RelativeYearlyPattern relativeYearlyPattern = recurrence as Recurrence.RelativeYearlyPattern;
                            this.YearlyType1RadioButton.Checked = true;
                            this.RecurrenceTypeRadioButtonList.SelectedIndex = 3;
                            this.YearlyByDayMonthSelect.SelectedValue = ((int)relativeYearlyPattern.Month).ToString();
                            this.YearlyByDayDaySelect.SelectedValue = relativeYearlyPattern.DayOfTheWeek.ToString();
                            // This list takes the week index as its member name, unlike the
                            // monthly list, which takes it as a position.
                            this.YearlyByDayWeekOfMonthSelect.SelectedValue = relativeYearlyPattern.DayOfTheWeekIndex.ToString();
                            this.YearlyPanel.Style[HtmlTextWriterStyle.Display] = string.Empty;
                        }

                        // The range always starts at the recurrence's own start date, whichever
                        // end option applies.
                        this.DateRangeStartDatePicker.SelectedDate = recurrence.StartDate;
                        if (recurrence.HasEnd)
                        {
                            // An end with an occurrence count and no end date selects "after N
                            // occurrences"; any other ending selects end-by-date.
                            if (!recurrence.EndDate.HasValue && recurrence.NumberOfOccurrences.HasValue)
                            {
                                this.DateRangeEndType1RadioButton.Checked = true;
                                this.RepeatInstancesTextBox.Value = recurrence.NumberOfOccurrences.Value.ToString();
                            }
                            else
                            {
                                this.DateRangeEndType2RadioButton.Checked = true;                                
                                this.DateRangeEndDatePicker.SelectedDate = recurrence.EndDate.Value;
                            }
                        }
                        else
                        {
                            this.DateRangeEndType0RadioButton.Checked = true;
                        }

                        break;
                    case AppointmentType.Occurrence:
                    case AppointmentType.Exception:
                        // A single occurrence or exception cannot change the series here, so the
                        // recurrence controls are hidden and the label shows the appointment's
                        // RecurrenceInfo text.
                        this.RecurrenceCheckBox.Visible = false;
                        this.RecurrenceTable.Style[HtmlTextWriterStyle.Display] = "none";
                        this.RecurrenceInfoLabel.Visible = true;
                        this.RecurrenceInfoLabel.Text = this.ExchangeAppointment.RecurrenceInfo;
                        break;
                    default:
                        // Any other appointment type is a single event, and the recurrence box
                        // stays available so it can be made recurring.
                        this.RecurrenceCheckBox.Visible = true;
                        this.RecurrenceCheckBox.Checked = false;
                        this.RecurrenceTable.Style[HtmlTextWriterStyle.Display] = "none";
                        this.RecurrenceInfoLabel.Visible = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Get recurrence event's start and end date 
        /// </summary>
        /// <param name="appointment">Exchange appointement</param>
        private void GetRecurrenceEventStartAndEndDate(Appointment appointment, out DateTime recurrenceStart, out DateTime recurrenceEnd)
        {
            // The start is always the appointment start. The end is the recurrence end date when
            // there is one, or else the appointment end. The caller uses only the date parts of
            // both values.
            recurrenceStart = appointment.Start;
            DateTime recurrenceEventEndDate = recurrenceStart;
            if (appointment.Recurrence.EndDate.HasValue)
            {
                recurrenceEnd = appointment.Recurrence.EndDate.Value;
            }
            else
            {
                recurrenceEnd = appointment.End;
            }

            // For a series that ends after a count, the last occurrence is computed from the
            // start: daily adds (n-1)×interval days, weekly adds (n-1)×7×interval days, monthly
            // adds (n-1)×interval months, and yearly adds n-1 years. For example, daily every 2
            // days with 5 occurrences ends 8 days after the start. Relative monthly and relative
            // yearly patterns keep the earlier value.
            int? occurrences = appointment.Recurrence.NumberOfOccurrences;
            if (appointment.Recurrence.HasEnd)
            {
                if (appointment.Recurrence.NumberOfOccurrences.HasValue)
                {
                    if (appointment.Recurrence is Recurrence.DailyPattern)
                    {
                        Recurrence.DailyPattern dailyPattern = appointment.Recurrence as Recurrence.DailyPattern;
                        // A count below 1 skips the calculation and leaves the end as set above.
                        if (occurrences.Value >= 1)
                        {
                            recurrenceEnd = recurrenceEventEndDate.AddDays((occurrences.Value - 1) * dailyPattern.Interval);
                        }
                    }
                    else if (appointment.Recurrence is Recurrence.WeeklyPattern)
                    {
                        Recurrence.WeeklyPattern weeklyPattern = appointment.Recurrence as Recurrence.WeeklyPattern;
                        if (occurrences.Value >= 1)
                        {
                            recurrenceEnd = recurrenceEventEndDate.AddDays((occurrences.Value - 1) * 7 * weeklyPattern.Interval);
                        }
                    }
                    else if (appointment.Recurrence is Recurrence.MonthlyPattern)
                    {
                        Recurrence.MonthlyPattern monthlyPattern = appointment.Recurrence as Recurrence.MonthlyPattern;
                        if (occurrences.Value >= 1)
                        {
                            recurrenceEnd = recurrenceEventEndDate.AddMonths((occurrences.Value - 1) * monthlyPattern.Interval);
                        }
                    }
                    else if (appointment.Recurrence is Recurrence.YearlyPattern)
                    {
                        if (occurrences.Value >= 1)
                        {
                            recurrenceEnd = recurrenceEventEndDate.AddYears(occurrences.Value - 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Register JavaScript
        /// </summary>
        private void RegisterJavaScript()
        {
            // Each include is registered at most once per key, and the version suffix is added
            // only when it is actually registered.
            Type type = this.GetType();
            string keyName = "CalendarSettingScript";
            string fileName = "/_layouts/15/ElriFen.Calendar/calendarsetting.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, keyName))
            {
                fileName = ProjectGlobal.AddVersionSuffix(fileName);
                Page.ClientScript.RegisterClientScriptInclude(type, keyName, fileName);
            }

            keyName = "spbCR";
            fileName = "/_layouts/15/ElriFen.Calendar/jquery-1.9.1.min.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, keyName))
            {
                fileName = ProjectGlobal.AddVersionSuffix(fileName);
                Page.ClientScript.RegisterClientScriptInclude(type, keyName, fileName);
            }

            // The braces are doubled for string.Format, so the result is a JavaScript object that
            // maps each pattern name to its panel element. It is passed to the onclick handler so
            // client code can switch panels without a postback.
            string recurrenceTypePanelClientArrayString = string.Format(
                @"{{dailyPanel: document.getElementById('{0}'),
                                        weeklyPanel: document.getElementById('{1}'),
                                        monthlyPanel: document.getElementById('{2}'),
                                        yearlyPanel: document.getElementById('{3}')}}",
                this.DailyPanel.ClientID,
                this.WeeklyPanel.ClientID,
                this.MonthlyPanel.ClientID,
                this.YearlyPanel.ClientID);
            this.RecurrenceTypeRadioButtonList.Attributes["onclick"] = string.Format("javascript:SPB_EditExchangeEvent_RecurrenceTypeSelectChanged(this, {0});", recurrenceTypePanelClientArrayString);
            // Publishes the localized validation messages as SPB.Resource for client-side checks;
            // each text is placed inside double quotes in the script.
            string globalMissingStr = string.Format(
                    @"SPB.Resource = {{      
                                                        recurrenceOfftenError :""{0}"",
                                                        dayofWeekError:""{1}"",
                                                        dateinMonthError:""{2}"",
                                                        monthinYearError:""{3}"",
                                                        eventRecurTimeError:""{4}"",
                                                        missingRequiredField:""{5}""
                                                    }};",
                    ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageEditEventRecurrenceOfftenError),
                    ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageEditEventDayofWeekError),
                    ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageEditEventDateinMonthError),
                    ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageEditEventMonthinYearError),
                    ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageEditEventEventRecurTimeError),
                    ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewRequiredFieldErrorText));
            // The fixed key keeps the resource block from being emitted more than once per
            // response.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SPB.Resource", globalMissingStr, true);
        }

        /// <summary>
        /// Register Callback script
        /// </summary>
        private void RegisterCallbackScript()
        {
            // Function names are prefixed with this control's ClientID, which gives
            // {prefix}CallServer and {prefix}ReceiveServerData. CallServer sends its argument to
            // RaiseCallbackEvent, and ReceiveServerData forwards the reply to
            // SPB_EditExchangeEvent_ReceiveServerData.
            string prefix = this.ClientID;
            ClientScriptManager csManager = this.Page.ClientScript;
            #region Register CS Function
            String csfnNameSyntax = string.Format("{0}ReceiveServerData", prefix);
            // GetCallbackEventReference returns the client call that posts "arg" to this page and
            // routes the reply to the named receive function along with "context".
            string callbackRef = csManager.GetCallbackEventReference(this, "arg", csfnNameSyntax, "context");

            string callbackScript = string.Format("function {0}CallServer(arg, context){{{1};}}", prefix, callbackRef);
            csManager.RegisterClientScriptBlock(this.GetType(), string.Format("{0}CallServer", prefix), callbackScript, true);
            #endregion

            #region Register Receive data Function

            string receieveDataSyntax = string.Format("function {0}ReceiveServerData(arg, context){{SPB_EditExchangeEvent_ReceiveServerData(arg, context);}}", prefix);

            csManager.RegisterClientScriptBlock(this.GetType(), string.Format("{0}ReceiveServerData", prefix), receieveDataSyntax, true);
            #endregion

            // Only an existing appointment can be deleted or opened as a series, so the client
            // handlers are wired only in that case.
            if (!this.IsNewAppointment)
            {
                // After the confirm, the script clears __theFormPostData and re-runs
                // WebForm_InitCallback so the callback carries the current form values, then sends
                // "Delete". Returning false stops the link from posting the page.
                string deleteConfirmScript = string.Format("if(!confirm('{3}')){{return false;}} else {{__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{0}CallServer('{1}', {2}); return false;}}", prefix, "Delete", "{action: 'Delete'}", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewDeleteEventConfirmText));
                this.DeleteSPLinkButton.OnClientClick = deleteConfirmScript;
                // Edit-series navigates to this page for the master appointment ID and keeps the
                // web part ID, the web part URL and the accessor ID in dialog mode. The web part
                // URL is key-encoded and the whole URL is path-encoded.
                this.EditSeriesSPLinkButton.OnClientClick = string.Format(@"javascript:window.location = '{0}'; return false;", SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/{1}/{2}?{3}={4}&{5}={6}&ID={7}&{8}={9}&IsDlg=1", this.Web.Url, ProjectGlobal.ProjectName, EditExchangeEventPage.PageName, ProjectGlobal.WebPartIdKey, this.WebPartId, ProjectGlobal.WebPartUrlKey, SPHttpUtility.UrlKeyValueEncode(this.WebPartUrl), this.ExchangeAppointment.MasterAppointmentId, ProjectGlobal.CalendarAccessorIdKey, this.Page.Request.QueryString[ProjectGlobal.CalendarAccessorIdKey]), true));
            }
        }

        /// <summary>
        /// Set for common properties of the appointment, if it is allowed to edit.
        /// </summary>
        private void SetCommonProperties()
        {
            // A new appointment has nothing to delete and no series, so both links are hidden.
            if (this.IsNewAppointment)
            {
                this.EditSeriesSPLinkButton.Visible = false;
                this.DeleteSPLinkButton.Visible = false;
            }
            else
            {
                // The series link appears only for a plain occurrence; exceptions and masters do
                // not show it.
                if (this.ExchangeAppointment.Appointment.AppointmentType == AppointmentType.Occurrence)
                {
                    this.EditSeriesSPLinkButton.Visible = true;
                }
                else
                {
                    this.EditSeriesSPLinkButton.Visible = false;
                }

                // The same read-only and permission checks are applied again by DeleteAppointment
                // when the callback arrives.
                this.DeleteSPLinkButton.Visible = !this.AccessorProfile.Readonly && this.AccessorProfile.CanUserDeleteEvent(this.Web);
            }
        }
    }
}
