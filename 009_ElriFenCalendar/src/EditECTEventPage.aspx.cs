/*
 * Serves an edit dialog for one calendar event: during init it resolves the accessor profile and
 * the event from the query string, and on the first load it fills the form from that event. Saving
 * happens either through the Save button postback or through a client callback, and both write the
 * changes through CalendarUtility. The postback path validates the pickers first and then closes
 * the dialog with a startup script. Callbacks carry "Save" or "Delete" and return the utility's
 * result as text through the shared result field. Init must run before load, because binding,
 * saving and deleting all read AccessorProfile and CalendarItem, which only InternalOnInit sets.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ElriFen.Calendar.Model;
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ElriFen.Calendar
{
    public class EditECTEventPage : PageBase, ICallbackEventHandler
    {
        /// <summary>
        /// Query string key whose value identifies the event to edit; LoadAppointment reads it.
        /// </summary>
        private static readonly string AppointmentIdKey = "ID";

        public static readonly string PageName = "EditECTEventPage.aspx";

        /// <summary>
        /// Text handed back to the client by GetCallbackResult; SaveAppointment or
        /// DeleteAppointment sets it, and it stays empty when neither runs or when a delete is
        /// refused.
        /// </summary>
        private string result = string.Empty;

        protected SPLinkButton DeleteSPLinkButton;

        protected SPLinkButton EditSeriesSPLinkButton;

        protected RequiredFieldValidator TitleRequiredFieldValidator;

        protected HtmlInputButton CancelButton;

        protected ElriFen.SharePoint.WebControls.DatePicker EndDatePicker;

        protected HtmlInputText LocationTextBox;

        protected HtmlTextArea DescriptionTextArea;

        protected HtmlTableRow AllDayEventRow;

        protected CheckBox AllDayEventCheckBox;

        protected HtmlTableRow EndTimeRow;

        protected ElriFen.SharePoint.WebControls.DatePicker StartDatePicker;

        protected HtmlTableRow StartTimeRow;

        protected Button SaveButton;

        protected HtmlInputText TitleTextBox;

        private ElriFen.Calendar.Model.ECTAccessorProfile AccessorProfile { get; set; }

        private ICalendarItem CalendarItem { get; set; }

        public string PageTitle
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.PageTitleEditEvent);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Handlers are attached before InternalOnInit so they are in place before postback
            // events fire; InternalOnInit then loads the profile and the event that OnLoad binds.
            this.SaveButton.Click += new EventHandler(this.SaveButton_Click);
            this.AllDayEventCheckBox.CheckedChanged += new EventHandler(this.AllDayEventCheckBox_CheckedChanged);
            this.InternalOnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.InternalOnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.InternalOnPreRender(e);
        }

        protected void SaveButton_Click(object sender, EventArgs e)
        {
            // Startup script is registered only after a valid save, so the dialog stays open to
            // show the validator messages otherwise.
            if (this.ValidateEventInfo())
            {
                this.SaveAppointment();
                string key = "CloseDialog(true, 1);";
                this.Page.ClientScript.RegisterStartupScript(base.GetType(), "saveEventSucceed", key, true);
            }
        }

        protected void AllDayEventCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.AllDayEventCheckBox.Checked)
            {
                // When all-day is turned off, the end moves to 23:59 of its own day: an end at
                // 00:00 becomes 23:59 on that same date, so the range covers the whole day once
                // times show.
                this.EndDatePicker.SelectedDate = this.EndDatePicker.SelectedDate.Date.AddDays(1.0).AddMinutes(-1.0);
            }
        }

        public string GetCallbackResult()
        {
            return this.result;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            if (!string.IsNullOrEmpty(eventArgument))
            {
                // Only the literal arguments "Save" and "Delete" act; any other non-empty argument
                // returns with result still empty.
                if (!(eventArgument == "Save"))
                {
                    if (!(eventArgument == "Delete"))
                    {
                        return;
                    }
                }
                else
                {
                    this.SaveAppointment();
                    return;
                }
                this.DeleteAppointment();
            }
        }

        private void SaveAppointment()
        {
            DateTime startDateTime = this.StartDatePicker.SelectedDate;
            DateTime endDateTime = this.EndDatePicker.SelectedDate;
            bool isAllDay = this.AllDayEventCheckBox.Checked;
            if (isAllDay)
            {
                // All-day events are stored with their end at the last minute of the day: a
                // date-only end at 00:00 becomes 23:59 the same day.
                endDateTime = endDateTime.AddDays(1.0).AddMinutes(-1.0);
            }
            // CalendarItem comes from LoadAppointment, so the event ID given here is the one
            // resolved from the query string during init.
            this.result = CalendarUtility.UpdateEvent(this.AccessorProfile, this.CalendarItem.ID, this.TitleTextBox.Value.Trim(), startDateTime, endDateTime, isAllDay).ToString();
        }

        private bool ValidateEventInfo()
        {
            // Every check runs even after one fails, so each picker gets its own validity flag and
            // message in a single pass.
            bool result = true;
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
            // An end earlier than the start puts the error on the end picker; equal values pass.
            if (this.EndDatePicker.SelectedDate < this.StartDatePicker.SelectedDate)
            {
                this.EndDatePicker.ErrorMessage = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.WebPartView_CalendarView_EventTimeErrorMes);
                this.EndDatePicker.IsValid = false;
                result = false;
            }
            return result;
        }

        private void DeleteAppointment()
        {
            // Delete does nothing without an accessor profile, on a read-only profile, or when the
            // current user lacks delete rights on the web, leaving result unchanged.
            if (this.AccessorProfile == null || this.AccessorProfile.Readonly || !this.AccessorProfile.CanUserDeleteEvent(base.Web))
            {
                return;
            }
            this.result = CalendarUtility.DeleteEvent(this.AccessorProfile, this.CalendarItem.ID).ToString();
        }

        private void InternalOnInit(EventArgs e)
        {
            // The calendar profile must exist before the accessor lookup, which walks its
            // AccessorProfiles, and the accessor must be set before LoadAppointment, which passes
            // it to GetEvent.
            if (base.CalendarProfile == null)
            {
                base.CalendarProfile = base.LoadCalendarProfile();
            }
            this.InitCalendarAccessorProfile();
            this.LoadAppointment();
        }

        private void InternalOnLoad(EventArgs e)
        {
            this.StartDatePicker.HoursMode24 = base.RegionalSettings.Time24;
            // The regional calendar type is converted by name, so it relies on the enum value
            // names matching in both enums.
            this.StartDatePicker.Calendar = (SPCalendarType)Enum.Parse(typeof(SPCalendarType), base.RegionalSettings.CalendarType.ToString());
            this.StartDatePicker.LocaleId = Convert.ToInt32(base.RegionalSettings.LocaleId);
            this.EndDatePicker.HoursMode24 = base.RegionalSettings.Time24;
            this.EndDatePicker.Calendar = this.StartDatePicker.Calendar;
            this.EndDatePicker.LocaleId = this.StartDatePicker.LocaleId;
            if (!base.IsPostBack)
            {
                this.BindAppointment();
            }
            // Runs on every request after binding, so the checkbox state, not the stored event,
            // decides whether the pickers show dates only; this overrides the DateOnly values set
            // in BindAppointment.
            this.StartDatePicker.DateOnly = (this.EndDatePicker.DateOnly = this.AllDayEventCheckBox.Checked);
        }

        private void InternalOnPreRender(EventArgs e)
        {
            this.RegisterJavaScript();
            this.RegisterCallbackScript();
            this.SetCommonProperties();
            this.SetGetGlobalResource();
        }

        private void SetGetGlobalResource()
        {
            this.TitleRequiredFieldValidator.ErrorMessage = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewRequiredFieldErrorText);
        }

        private void InitCalendarAccessorProfile()
        {
            string accessorId = base.Request.QueryString[ProjectGlobal.CalendarAccessorIdKey];
            if (!string.IsNullOrEmpty(accessorId))
            {
                foreach (ElriFen.Calendar.Model.CalendarAccessorProfileBase calendarAccessorProfileBase in base.CalendarProfile.AccessorProfiles)
                {
                    // Profiles are matched by the string form of their ID. The "as" cast leaves
                    // AccessorProfile null when the match is not an ECTAccessorProfile, and it
                    // stays null when nothing matches.
                    if (calendarAccessorProfileBase.ID.ToString() == accessorId)
                    {
                        this.AccessorProfile = (calendarAccessorProfileBase as ElriFen.Calendar.Model.ECTAccessorProfile);
                        break;
                    }
                }
            }
        }

        private void LoadAppointment()
        {
            string appointmentId = base.Request.QueryString[EditECTEventPage.AppointmentIdKey];
            if (!string.IsNullOrEmpty(appointmentId))
            {
                // URL decoding turns '+' into a space, so spaces are turned back into '+' to
                // restore the ID as it was sent.
                appointmentId = appointmentId.Replace(" ", "+");
                this.CalendarItem = CalendarUtility.GetEvent(this.AccessorProfile, appointmentId);
            }
        }

        private void BindAppointment()
        {
            if (this.CalendarItem != null)
            {
                this.TitleTextBox.Value = this.CalendarItem.Title;
                this.StartDatePicker.SelectedDate = this.CalendarItem.StartDateTime;
                this.StartDatePicker.DateOnly = this.CalendarItem.IsAllDayEvent;
                this.EndDatePicker.SelectedDate = this.CalendarItem.EndDateTime;
                this.EndDatePicker.DateOnly = this.CalendarItem.IsAllDayEvent;
                // The delete link is shown under the same rules that DeleteAppointment checks
                // before it deletes.
                this.DeleteSPLinkButton.Visible = (!this.AccessorProfile.Readonly && this.AccessorProfile.CanUserDeleteEvent(base.Web));
                // The all-day row appears only when the profile names an all-day column; otherwise
                // the row is hidden and the checkbox is forced off, so saves are never treated as
                // all-day.
                if (!string.IsNullOrEmpty(this.AccessorProfile.IsAllDayColumnName))
                {
                    this.AllDayEventCheckBox.Checked = this.CalendarItem.IsAllDayEvent;
                    this.AllDayEventRow.Style[System.Web.UI.HtmlTextWriterStyle.Display] = "";
                    return;
                }
                this.AllDayEventCheckBox.Checked = false;
                this.AllDayEventRow.Style[System.Web.UI.HtmlTextWriterStyle.Display] = "none";
            }
        }

        private void RegisterJavaScript()
        {
            Type type = base.GetType();
            string key = "CalendarSettingScript";
            string url = "/_layouts/15/ElriFen.Calendar/calendarsetting.js";
            // Each include is checked by its key before the version suffix is added, so the script
            // is registered once per page type.
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(type, key))
            {
                url = ProjectGlobal.AddVersionSuffix(url);
                this.Page.ClientScript.RegisterClientScriptInclude(type, key, url);
            }
            key = "spbCR";
            url = "/_layouts/15/ElriFen.Calendar/jquery-1.9.1.min.js";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(type, key))
            {
                url = ProjectGlobal.AddVersionSuffix(url);
                this.Page.ClientScript.RegisterClientScriptInclude(type, key, url);
            }
        }

        private void RegisterCallbackScript()
        {
            string clientID = this.ClientID;
            ClientScriptManager clientScript = this.Page.ClientScript;
            // Builds the client call that posts the argument back to RaiseCallbackEvent and routes
            // the reply to the per-control ReceiveServerData function.
            string callbackEventReference = clientScript.GetCallbackEventReference(this, "arg", string.Format("{0}ReceiveServerData", clientID), "context");
            string script = string.Format("function {0}CallServer(arg, context){{{1};}}", clientID, callbackEventReference);
            clientScript.RegisterClientScriptBlock(base.GetType(), string.Format("{0}CallServer", clientID), script, true);
            // The per-control receiver forwards the reply to
            // SPB_EditExchangeEvent_ReceiveServerData, so the handling is shared whatever the
            // ClientID is.
            string receiveScript = string.Format("function {0}ReceiveServerData(arg, context){{SPB_EditExchangeEvent_ReceiveServerData(arg, context);}}", clientID);
            clientScript.RegisterClientScriptBlock(base.GetType(), string.Format("{0}ReceiveServerData", clientID), receiveScript, true);
            // Doubled braces are literal braces for string.Format. After the user confirms, the
            // cached form post data is cleared and WebForm_InitCallback rebuilds it from the
            // current fields before the "Delete" callback is sent. Returning false stops the link
            // from also doing a full postback. The confirmation text is encoded so it fits inside
            // the single-quoted literal.
            string onClientClick = string.Format("if(!confirm('{3}')){{return false;}} else {{__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{0}CallServer('{1}', {2}); return false;}}", new object[]
            {
                clientID,
                "Delete",
                "{action: 'Delete'}",
                System.Web.HttpUtility.JavaScriptStringEncode(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewDeleteEventConfirmText))
            });
            this.DeleteSPLinkButton.OnClientClick = onClientClick;
        }

        private void SetCommonProperties()
        {
        }
    }
}
