/*
 * Shows one Google Calendar event in a SharePoint dialog page and offers edit, edit-series and
 * delete actions. Each load resolves the calendar profile, picks the Google accessor profile named
 * in the query string and fetches the event through CalendarUtility; only the first request fills
 * the fields. Binding converts the event's times for display, fetches the series master when the
 * event is an instance of a recurring series so its rule can be described, and hides editing for
 * private events. Before rendering, the page adds the settings script, points edit series at the
 * master event and loads the SharePoint dialog script.
 */
using Google.Apis.CalendarV3.Data;
using ElriFen.Calendar.Model;
using System;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.Calendar
{
    public class DispGoogleEventPage : PageBase
    {
        protected Microsoft.SharePoint.WebControls.ToolBar ViewAlertPartToolbar;
        protected SPLinkButton EditSPLinkButton;
        protected SPLinkButton EditSeriesSPLinkButton;
        protected SPLinkButton DeleteSPLinkButton;
        protected EncodedLiteral TitleEncodedLiteral;
        protected EncodedLiteral TitleContentEncodedLiteral;
        protected EncodedLiteral LocationEncodedLiteral;
        protected EncodedLiteral LocationContentEncodedLiteral;
        protected EncodedLiteral StartTimeEncodedLiteral;
        protected EncodedLiteral StartTimeContentEncodedLiteral;
        protected EncodedLiteral EndTimeEncodedLiteral;
        protected EncodedLiteral EndTimeContentEncodedLiteral;
        protected EncodedLiteral DescriptionEncodedLiteral;
        protected HtmlGenericControl DescriptionContentPanel;
        protected EncodedLiteral AllDayEventEncodedLiteral;
        protected EncodedLiteral AllDayEventContentEncodedLiteral;
        protected EncodedLiteral RecurrenceEncodedLiteral;
        protected EncodedLiteral RecurrenceContentEncodedLiteral;
        protected EncodedLiteral ModificationStatusEncodedLiteral;
        protected HtmlTable EventContentTable;
        protected HtmlInputButton CloseButton;

        public static readonly string PageName = "DispGoogleEventPage.aspx";
        private string result = string.Empty;

        private GoogleAccessorProfile AccessorProfile { get; set; }
        private Google.Apis.CalendarV3.Data.Event GoogleEvent { get; set; }
        /// <summary>
        /// True only for an instance of a series, marked by a RecurringEventId that names the
        /// master event. It is also false while no event is loaded, so BindEvent and
        /// RegisterJavaScript can use it without a separate null check.
        /// </summary>
        private bool IsRecurringEvent
        {
            get
            {
                return GoogleEvent != null && GoogleEvent.RecurringEventId != null;
            }
        }

        public string DeleteEventConfirmText
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewDeleteEventConfirmText);
            }
        }

        public string EditEventItemUrl
        {
            get
            {
                string result = string.Empty;
                if (GoogleEvent != null)
                {
                    // Uses the loaded event's own Id rather than the query value. The result stays
                    // empty when no event was found.
                    result = string.Format("{0}&ID={1}&{2}={3}&IsDlg=1", AccessorProfile.EditItemUrl, GoogleEvent.Id, ProjectGlobal.CalendarAccessorIdKey, Request.QueryString[ProjectGlobal.CalendarAccessorIdKey]);
                }
                return result;
            }
        }

        public string PageTitle
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.PageTitleViewEvent);
            }
        }

        #region event handler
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

        private void InternalOnLoad(EventArgs e)
        {
            if (null == this.CalendarProfile)
            {
                this.CalendarProfile = this.LoadCalendarProfile();
            }
            this.InitCalendarAccessorProfile();
            this.LoadEvent();
            // A postback still resolves the accessor and reloads the event, because the delete
            // handler runs after OnLoad and needs AccessorProfile. Only the display binding is
            // skipped.
            if (!IsPostBack)
            {
                this.BindEvent();
            }
        }

        private void InternalOnPreRender(EventArgs e)
        {
            this.RegisterJavaScript();
            this.SetCommonProperties();
        }

        protected void DeleteSPLinkButton_Click(object sender, EventArgs e)
        {
            string eventId = Request.QueryString["id"].Replace(" ", "+");//sometimes space is occured for unknown reasons

            if (!string.IsNullOrEmpty(eventId))
            {
                // The dialog closes only after a successful delete; otherwise the page stays open.
                if (CalendarUtility.DeleteEvent(this.AccessorProfile, eventId))
                {
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "closedialog", "CloseDialogWithSuccess();", true);
                }
            }
        }
        #endregion

        #region private method
        private void InitCalendarAccessorProfile()
        {
            string profileId = Request.QueryString[ProjectGlobal.CalendarAccessorIdKey];
            if (!string.IsNullOrEmpty(profileId))
            {
                foreach (CalendarAccessorProfileBase profile in CalendarProfile.AccessorProfiles)
                {
                    // This is an exact, case-sensitive match on the ID's string form. The cast
                    // leaves AccessorProfile null when the match is not a Google profile, and it
                    // also stays null when nothing matches.
                    if (profile.ID.ToString() == profileId)
                    {
                        this.AccessorProfile = profile as GoogleAccessorProfile;
                        break;
                    }
                }
            }
        }

        private void LoadEvent()
        {
            string eventId = Request.QueryString["id"].Replace(" ", "+");//sometimes space is occured for unknown reasons
            if (!string.IsNullOrEmpty(eventId))
            {
                GoogleEvent = CalendarUtility.GetGoogleEvent(AccessorProfile, eventId);
            }
        }

        private void BindEvent()
        {
            if (GoogleEvent != null)
            {
                DateTime startTime;
                DateTime endTime;
                // Google gives a Date with no time on both ends of an all-day event and a DateTime
                // otherwise. Requiring both Dates selects the all-day branch, and the other branch
                // reads DateTime.Value.
                bool allDayEvent = GoogleEvent.Start.Date != null && GoogleEvent.End.Date != null;
                if (allDayEvent)//all day event no timezone from google
                {
                    startTime = Convert.ToDateTime(GoogleEvent.Start.Date);
                    endTime = Convert.ToDateTime(GoogleEvent.End.Date);
                    // Example: a one-day event with Start.Date day 5 and End.Date day 6 ends at
                    // day 6 00:00 minus one minute, which is day 5 23:59. The date-only format
                    // then shows it as day 5.
                    endTime = endTime.AddMinutes(-1);//google all day event contain end date since next day 00:00
                }
                else
                {
                    // Timed values pass through GoogleAccessor.ToServerTime with
                    // RegionalSettings.TimeZone before they are formatted.
                    startTime = DataAccess.GoogleAccessor.ToServerTime(GoogleEvent.Start.DateTime.Value, RegionalSettings.TimeZone);
                    endTime = DataAccess.GoogleAccessor.ToServerTime(GoogleEvent.End.DateTime.Value, RegionalSettings.TimeZone);
                }

                SPDateFormat dateFormat = allDayEvent ? SPDateFormat.DateOnly : SPDateFormat.DateTime;

                this.TitleContentEncodedLiteral.Text = GoogleEvent.Summary;
                this.StartTimeContentEncodedLiteral.Text = CalendarUtility.FormatDate(Web, startTime, dateFormat, false);
                this.EndTimeContentEncodedLiteral.Text = CalendarUtility.FormatDate(Web, endTime, dateFormat, false);
                this.LocationContentEncodedLiteral.Text = GoogleEvent.Location;
                this.DescriptionContentPanel.InnerHtml = SPHttpUtility.HtmlEncode(GoogleEvent.Description);
                this.AllDayEventContentEncodedLiteral.Text = allDayEvent ? ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Yes) : ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.No);
                // Defaults to "No" and is replaced only when the master event loads and has
                // recurrence lines.
                this.RecurrenceContentEncodedLiteral.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.No);
                if (IsRecurringEvent)
                {
                    var masterEvent = CalendarUtility.GetGoogleEvent(AccessorProfile, GoogleEvent.RecurringEventId);
                    if (masterEvent != null && masterEvent.Recurrence != null)
                    {
                        // Only lines starting with "RRULE:" are kept and joined with CRLF. For
                        // example, ["RRULE:FREQ=WEEKLY", "EXDATE:..."] passes only
                        // "RRULE:FREQ=WEEKLY" to GetRecurrenceInfo. This costs a second event
                        // fetch for every recurring instance shown.
                        this.RecurrenceContentEncodedLiteral.Text = CalendarUtility.GetRecurrenceInfo(AccessorProfile, string.Join("\r\n", masterEvent.Recurrence.Where(r => r.StartsWith("RRULE:"))));
                    }
                }

                // Visibility is compared with the exact lowercase "private". Such events still
                // show all their details, but edit, edit series and delete stay hidden.
                this.EditSPLinkButton.Visible = !this.AccessorProfile.Readonly && GoogleEvent.Visibility != "private" && this.AccessorProfile.CanUserEditEvent(this.Web);
                this.EditSeriesSPLinkButton.Visible = this.EditSPLinkButton.Visible && this.IsRecurringEvent;
                this.DeleteSPLinkButton.Visible = !this.AccessorProfile.Readonly && GoogleEvent.Visibility != "private" && this.AccessorProfile.CanUserDeleteEvent(this.Web);

                // These events carry no modification line, so the literal is cleared.
                this.ModificationStatusEncodedLiteral.Text = string.Empty;
            }
        }

        private void RegisterJavaScript()
        {
            Type type = this.GetType();
            string key = "CalendarSettingScript";
            string url = @"/_layouts/15/ElriFen.Calendar/calendarsetting.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, key))
            {
                url = ProjectGlobal.AddVersionSuffix(url);
                Page.ClientScript.RegisterClientScriptInclude(type, key, url);
            }

            if (IsRecurringEvent)
            {
                // For an instance of a series, edit series opens the Google edit page with
                // RecurringEventId, the master, as ID. It also passes the web part id, the
                // key-encoded web part URL and the accessor id, in dialog mode.
                this.EditSeriesSPLinkButton.OnClientClick = string.Format("javascript:window.location = '{0}'; return false;", SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/{1}/{2}?{3}={4}&{5}={6}&ID={7}&{8}={9}&IsDlg=1", Web.Url, ProjectGlobal.ProjectName, EditGoogleEventPage.PageName, ProjectGlobal.WebPartIdKey, this.WebPartId, ProjectGlobal.WebPartUrlKey, SPHttpUtility.UrlKeyValueEncode(this.WebPartUrl), GoogleEvent.RecurringEventId, ProjectGlobal.CalendarAccessorIdKey, Request.QueryString[ProjectGlobal.CalendarAccessorIdKey]), true));
            }

            // Queues sp.ui.dialog.js to load after the SharePoint UI scripts on every render,
            // whether or not the event recurs.
            Microsoft.SharePoint.WebControls.ScriptLink.RegisterScriptAfterUI(Page, "sp.ui.dialog.js", false);
        }

        private void SetCommonProperties()
        {
        }
        #endregion
    }
}
