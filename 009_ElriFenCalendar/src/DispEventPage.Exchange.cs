/*
 * Shows one Exchange appointment in a SharePoint dialog page and offers edit, edit-series and
 * delete actions. Each load resolves the calendar profile, picks the Exchange accessor profile
 * named in the query string and fetches the appointment through CalendarUtility. Only the first
 * request fills the fields, and private appointments are masked as busy with every action hidden.
 * Before rendering, the page adds the shared settings script, points the edit-series button at the
 * series master when the appointment is one instance of a series, and registers a client callback
 * pair so script can reach RaiseCallbackEvent without a full postback.
 */
using Microsoft.Exchange.WebServices.Data;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.Calendar.Model;
using System;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ElriFen.Calendar
{
    public class DispExchangeEventPage : PageBase, ICallbackEventHandler
    {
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
        protected HtmlInputButton CloseButton;

        public static readonly string PageName = "DispExchangeEventPage.aspx";
        /// <summary>
        /// Holds the text that GetCallbackResult hands to the client after a callback.
        /// </summary>
        private string result = string.Empty;

        private ExchangeAccessorProfile AccessorProfile { get; set; }
        private ExchangeAppointment ExchangeAppointment { get; set; }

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
                // EditItemUrl is joined with '&', so it must already carry a query string. Query
                // keys ignore case, so "ID" reads the same value that LoadAppointment reads as
                // "id".
                return string.Format("{0}&ID={1}&{2}={3}&IsDlg=1", AccessorProfile.EditItemUrl, Request.QueryString["ID"], ProjectGlobal.CalendarAccessorIdKey, Request.QueryString[ProjectGlobal.CalendarAccessorIdKey]);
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

        /// <summary>
        /// ASP.NET calls this after RaiseCallbackEvent and passes the string to the client function
        /// named in the callback reference, {ClientID}ReceiveServerData.
        /// </summary>
        public string GetCallbackResult()
        {
            return result;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            // Receives the arg passed to the generated {ClientID}CallServer function; an empty
            // argument is ignored.
            if (!string.IsNullOrEmpty(eventArgument))
            {
                if ("Delete" == eventArgument)
                {
                }
            }
        }
        #endregion

        #region event handler
        private void InternalOnLoad(EventArgs e)
        {
            if (null == this.CalendarProfile)
            {
                this.CalendarProfile = this.LoadCalendarProfile();
            }
            this.InitCalendarAccessorProfile();
            this.LoadAppointment();
            // A postback still resolves the accessor and reloads the appointment, because
            // DeleteSPLinkButton_Click runs after OnLoad and needs AccessorProfile. The display is
            // not rebound.
            if (!IsPostBack)
            {
                this.BindAppointment();
            }
        }

        private void InternalOnPreRender(EventArgs e)
        {
            this.RegisterJavaScript();
            this.RegisterCallbackScript();
            this.SetCommonProperties();
        }


        protected void DeleteSPLinkButton_Click(object sender, EventArgs e)
        {
            // Query decoding turns '+' into a space, so spaces are turned back into '+' to restore
            // the identifier.
            string eventId = Request.QueryString["id"].Replace(" ", "+");
            if (!string.IsNullOrEmpty(eventId))
            {
                // The dialog closes only after a successful delete. A failed delete leaves the
                // page open.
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
                    // leaves AccessorProfile null when the matching profile is not an Exchange
                    // one, and it also stays null when nothing matches.
                    if (profile.ID.ToString() == profileId)
                    {
                        this.AccessorProfile = profile as ExchangeAccessorProfile;
                        break;
                    }
                }
            }
        }

        private void LoadAppointment()
        {
            string eventId = Request.QueryString["id"].Replace(" ", "+");
            if (!string.IsNullOrEmpty(eventId))
            {
                ExchangeAppointment = CalendarUtility.GetExchangeEvent(this.AccessorProfile, eventId);
            }
        }

        private void BindAppointment()
        {
            // Nothing is bound when no appointment was found, and the literals are left unset.
            if (null != this.ExchangeAppointment)
            {
                DateTime startTime = ExchangeAppointment.Appointment.Start;
                DateTime endTime = ExchangeAppointment.Appointment.End;
                // All-day appointments are formatted as date only and others as date and time.
                // Both go through CalendarUtility.FormatDate with the current Web.
                SPDateFormat dateFormat = ExchangeAppointment.Appointment.IsAllDayEvent ? SPDateFormat.DateOnly : SPDateFormat.DateTime;
                this.StartTimeContentEncodedLiteral.Text = CalendarUtility.FormatDate(Web, startTime, dateFormat, false);
                this.EndTimeContentEncodedLiteral.Text = CalendarUtility.FormatDate(Web, endTime, dateFormat, false);
                this.AllDayEventContentEncodedLiteral.Text = IsAllDayEvent() ? ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Yes) : ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.No);
                // RecurrenceInfo is shown only for a recurring appointment; otherwise the
                // localized "No" text is shown.
                this.RecurrenceContentEncodedLiteral.Text = IsRecurringAppointment() ? ExchangeAppointment.RecurrenceInfo : ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.No);
                // An appointment that is not Private shows its subject, location, body and
                // actions. A Private one shows only its times, all-day flag and recurrence, with
                // the title replaced by the localized Busy text.
                if (ExchangeAppointment.Appointment.Sensitivity != Sensitivity.Private)
                {
                    this.TitleContentEncodedLiteral.Text = ExchangeAppointment.Appointment.Subject;
                    this.LocationContentEncodedLiteral.Text = ExchangeAppointment.Appointment.Location;
                    // InnerHtml does not encode, so the plain body text is HTML-encoded first and
                    // is displayed literally.
                    this.DescriptionContentPanel.InnerHtml = SPHttpUtility.HtmlEncode(ExchangeAppointment.Appointment.Body.Text);
                    this.EditSPLinkButton.Visible = !this.AccessorProfile.Readonly && this.AccessorProfile.CanUserEditEvent(this.Web);
                    // Edit series depends on the edit visibility computed just above, so this line
                    // must stay after it.
                    this.EditSeriesSPLinkButton.Visible = this.EditSPLinkButton.Visible && this.IsRecurringAppointment();
                    this.DeleteSPLinkButton.Visible = !this.AccessorProfile.Readonly && this.AccessorProfile.CanUserDeleteEvent(this.Web);

                    // The last-modified time is always formatted with date and time, whatever the
                    // all-day flag says.
                    this.ModificationStatusEncodedLiteral.Text = string.Format("Last modified at {0} by {1}", CalendarUtility.FormatDate(Web, ExchangeAppointment.Appointment.LastModifiedTime, SPDateFormat.DateTime, false), ExchangeAppointment.Appointment.LastModifiedName);
                }

                else
                {
                    this.TitleContentEncodedLiteral.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Busy);
                    this.EditSeriesSPLinkButton.Visible = false;
                    this.EditSPLinkButton.Visible = false;
                    this.DeleteSPLinkButton.Visible = false;
                }
            }
        }

        private bool IsRecurringAppointment()
        {
            // Any exception while reading IsRecurring yields false, so binding continues and the
            // appointment is treated as a single event.
            bool result = false;
            try
            {
                result = ExchangeAppointment.Appointment.IsRecurring;
            }
            catch (Exception)
            {
            }
            return result;
        }

        private bool IsAllDayEvent()
        {
            // Any exception while reading IsAllDayEvent yields false, so the display shows "No"
            // instead of failing.
            bool result = false;
            try
            {
                result = ExchangeAppointment.Appointment.IsAllDayEvent;
            }
            catch (Exception)
            {
            }
            return result;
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

            // Both checks are needed because ExchangeAppointment stays null when no id was given
            // or nothing was found.
            if (ExchangeAppointment != null && ExchangeAppointment.Appointment != null)
            {
                // Occurrence and Exception are the appointment types that belong to a series. For
                // them, edit series opens the Exchange edit page with MasterAppointmentId as ID,
                // plus the web part id, the key-encoded web part URL and the accessor id, in
                // dialog mode. Other types keep the button's click behavior from the markup.
                if (ExchangeAppointment.Appointment.AppointmentType == AppointmentType.Occurrence || ExchangeAppointment.Appointment.AppointmentType == AppointmentType.Exception)
                {
                    this.EditSeriesSPLinkButton.OnClientClick = string.Format("javascript:window.location = '{0}'; return false;", SPHttpUtility.UrlPathEncode(string.Format("{0}/_layouts/{1}/{2}?{3}={4}&{5}={6}&ID={7}&{8}={9}&IsDlg=1", Web.Url, ProjectGlobal.ProjectName, EditExchangeEventPage.PageName, ProjectGlobal.WebPartIdKey, this.WebPartId, ProjectGlobal.WebPartUrlKey, SPHttpUtility.UrlKeyValueEncode(this.WebPartUrl), ExchangeAppointment.MasterAppointmentId, ProjectGlobal.CalendarAccessorIdKey, Request.QueryString[ProjectGlobal.CalendarAccessorIdKey]), true));
                }
            }
        }

        private void RegisterCallbackScript()
        {
            string clientId = this.ClientID;
            ClientScriptManager pageClientScript = Page.ClientScript;
            // Builds the script call that performs the callback. Its arg and context go to the
            // server, and the response goes to {ClientID}ReceiveServerData.
            string callbackRef = pageClientScript.GetCallbackEventReference(this, "arg", String.Format("{0}ReceiveServerData", clientId), "context");
            // Doubled braces become literal braces in String.Format. With a ClientID of X, this
            // yields "function XCallServer(arg, context){<callback call>;}".
            string code = String.Format("function {0}CallServer(arg, context){{{1};}}", clientId, callbackRef);
            pageClientScript.RegisterClientScriptBlock(this.GetType(), String.Format("{0}CallServer", clientId), code, true);
            // The receiver is a per-control name that forwards arg and context to
            // SPB_DispExchangeEvent_ReceiveServerData, so client script on the page must define
            // that function.
            string receiveServerDataScript = string.Format("function {0}ReceiveServerData(arg, context){{SPB_DispExchangeEvent_ReceiveServerData(arg, context);}}", clientId);
            pageClientScript.RegisterClientScriptBlock(this.GetType(), String.Format("{0}ReceiveServerData", clientId), receiveServerDataScript, true);
        }

        private void SetCommonProperties()
        {
        }
        #endregion
    }
}
