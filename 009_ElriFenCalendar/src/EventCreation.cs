/*
 * A SharePoint page hosts an event editor and talks to it through ASP.NET client callbacks.
 * Page_Load loads the calendar profile and, on the first request, hands the editor its available
 * accessors. OnPreRender registers a script function FakeCallServer that sends a string to
 * RaiseCallbackEvent. That method picks an action by the string's prefix: it either renders the
 * editor with preset times or validates and saves the event. Either way it stores the reply in
 * result, which GetCallbackResult then returns to the browser.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Microsoft.SharePoint;
using System.Text;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.Calendar{
    public class EventCreation : PageBase , ICallbackEventHandler
    {

        /// <summary>
        /// Reply for the current callback. RaiseCallbackEvent fills it and GetCallbackResult reads
        /// it. If the argument starts with neither known prefix, it is left unset.
        /// </summary>
        public string result { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (CalendarProfile == null)
            {
                CalendarProfile = LoadCalendarProfile();
            }

            // The accessor list is given to the editor only on the first request, and only when
            // the profile exists and has at least one accessor.
            if (!Page.IsPostBack && CalendarProfile != null && CalendarProfile.AccessorProfiles.Count > 0)
            {
                EventCreator.SetCalendarAccessors(CalendarUtility.GetAvailableCalendarAccessorProfiles(CalendarProfile.AccessorProfiles));
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            ClientScriptManager cs = Page.ClientScript;
            String cbReference = cs.GetCallbackEventReference(this, "arg", "null", "context");
            // The generated script function passes its arg and context parameters straight into
            // the callback reference built above.
            String callbackScript = "function FakeCallServer(arg, context){" + cbReference + ";}";
            cs.RegisterClientScriptBlock(this.GetType(), "callback", callbackScript, true);
            cs.RegisterClientScriptInclude("jquery", "/_layouts/15/ElriFen.Calendar/" + "jquery-1.9.1.min.js?v=" + ProjectGlobal.ProductVersion);

            cs.RegisterClientScriptInclude("spbcalendareventeditor", "/_layouts/15/ElriFen.Calendar/" + "spbcalendareventditor.js?v=" + ProjectGlobal.ProductVersion);
            cs.RegisterClientScriptInclude("datepicker", "/_layouts/datepicker.js?v=" + ProjectGlobal.ProductVersion);

            CssRegistration.Register("/_layouts/15/ElriFen.Calendar/" + "calendartoolbar.css?v=" + ProjectGlobal.ProductVersion);

            base.OnPreRender(e);
        }

        public String GetCallbackResult()
        {
            return result;
        }

        public void RaiseCallbackEvent(String eventArgument)
        {
            if (eventArgument.StartsWith("renderEventCreator"))
            {
                RenderEventCreator(eventArgument);
            }
            else if (eventArgument.StartsWith("saveEvent"))
            {
                SaveEvent();
            }
        }

        private void RenderEventCreator(string argumentStr)
        {
            // The argument is comma separated: prefix, start time, end time, all-day flag, and a
            // CalendarViewType name. A missing part or a value that cannot be converted throws
            // here.
            string[] arguments = argumentStr.Split(',');
            DateTime startTime = Convert.ToDateTime(arguments[1]);
            DateTime endTime = Convert.ToDateTime(arguments[2]);
            Boolean isAllday = Convert.ToBoolean(arguments[3]);
            CalendarViewType viewType = (CalendarViewType)Enum.Parse(typeof(CalendarViewType), arguments[4]);

            EventCreator.StartTime = startTime;
            EventCreator.EndTime = endTime;
            // A month-view click sends equal start and end times, so a one-hour slot on that day
            // is chosen from the user's current hour.
            if (viewType == CalendarViewType.Month && startTime.CompareTo(endTime) == 0)
            {
                int currentHour = DateTimeUtility.CurrentUserNow.Hour;

                // Example: at hour 9 the slot is 10:00 to 11:00. The check stops at 22, so
                // currentHour + 2 stays at most 23; at hour 22 or 23 the slot becomes 00:00 to
                // 01:00 of the same day.
                if (currentHour < 22)
                {
                    EventCreator.StartTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, currentHour + 1, 0, 0);
                    EventCreator.EndTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, currentHour + 2, 0, 0);
                }
                else
                {
                    EventCreator.StartTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, 0, 0, 0);
                    EventCreator.EndTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, 1, 0, 0);
                }
            }

            EventCreator.EventTitle = "";
            EventCreator.IsAllDayEvent = isAllday;

            // The reply is the editor rendered as HTML.
            result = ProjectGlobal.RenderControl(EventCreator); 
        }

        private void SaveEvent()
        {
            Dictionary<string, string> errors = EventCreator.Validate();
            if (errors.Count == 0)
            {
                try
                {
                    // Runs only when Validate returned no errors. The event is added through the
                    // accessor the user selected.
                    CalendarUtility.AddEvent(CalendarProfile.AccessorProfiles, EventCreator.AccessorID, EventCreator.EventTitle, EventCreator.StartTime, EventCreator.EndTime, EventCreator.IsAllDayEvent);
                    result = "saveSucceed";
                }
                catch (Exception e)
                {
                    // A failed save is reported as "exception=" followed by the message rather
                    // than thrown.
                    result = "exception=" + e.Message;
                }
            }
            else
            {
                StringBuilder returnResult = new StringBuilder();
                foreach (var error in errors)
                {
                    // Each error becomes key=$=value=$=, so errors a:x and b:y give
                    // "a=$=x=$=b=$=y=$=".
                    returnResult.AppendFormat("{0}=$={1}=$=", error.Key, error.Value);
                }
                result = returnResult.ToString();
            }
        }

        protected UIVersionedContent UIVersionedContent;
        protected Panel EventCreatorPanel;
        protected WebControls.EventEditControl EventCreator;
    }
}
