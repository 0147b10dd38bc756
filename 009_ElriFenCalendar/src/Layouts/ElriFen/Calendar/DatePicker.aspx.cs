/*
 * Dialog page that lets the user pick one date and time, or a start and end range. Page_Load sets
 * up both DateTimeControls from the site's regional settings and fills them from the query string.
 * OnPreRender then emits the datepickCtx object and a DataValidate function that starts an ASP.NET
 * client callback. The framework calls RaiseCallbackEvent first, which checks the posted values
 * and stores JSON in the result field. GetCallbackResult then returns that JSON to the client's
 * datePick.valid handler.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.Calendar.Layouts.ElriFen.Calendar
{
    public class DatePicker : LayoutsPageBase, ICallbackEventHandler
    {
        /// <summary>
        /// Page_Load overwrites this with the "ty" query value, which is null when the parameter is
        /// absent. In that case the end row stays visible, the end value is never validated, and
        /// JavaScriptStringEncode sends an empty pickType to the client.
        /// </summary>
        private String pickType = "1";
        private String startTimeVal = String.Empty;
        private String endTimeVal = String.Empty;
        /// <summary>
        /// A start value equal to this marker is not parsed, so the start control keeps its default
        /// date.
        /// </summary>
        private readonly String TODAY = ProjectGlobal.TODAY;
        /// <summary>
        /// Captured once when the page object is built. It supplies the calendar type, 24-hour mode
        /// and the date format used for every parse on this page.
        /// </summary>
        private SPRegionalSettings regionalSettings = SPContext.Current.RegionalSettings;
        /// <summary>
        /// Written by RaiseCallbackEvent and read by GetCallbackResult. It stays an empty string if
        /// no callback has run.
        /// </summary>
        private String result = "";

        protected DateTimeControl startTime;
        protected HtmlTableRow endTimeRowTitle;
        protected HtmlTableCell endTimeTd;
        protected DateTimeControl endTime;

        public String ResourceOk
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText("Common_Actions_OK"); }
        }
        public String ResourceCancel
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText("Common_Actions_Cancel"); }
        }
        public String ResourceClear
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText("Common_Actions_Clear"); }
        }
        public String ResourceStartTime
        {
            // With pickType "2" (range) the label is the start-time text. Any other value,
            // including null, uses a general date-time label.
            get { return ProjectGlobal.ResourceManager.Core.GetText(String.Equals(pickType, "2") ? "EventManagement_ColumnName_StartTime" : "WebPartSetting_CalendarFilterColumn_TypeDateTime"); }
        }
        public String ResourceEndTime
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText("EventManagement_ColumnName_EndTime"); }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            startTime.LocaleId = CalendarUtility.GetCultureInfo().LCID;
            endTime.LocaleId = CalendarUtility.GetCultureInfo().LCID;

            // The regional calendar setting is converted to SPCalendarType through its string
            // form. Enum.Parse accepts either a member name or a numeric string.
            startTime.Calendar = (SPCalendarType)Enum.Parse(typeof(SPCalendarType), regionalSettings.CalendarType.ToString());
            endTime.Calendar = (SPCalendarType)Enum.Parse(typeof(SPCalendarType), regionalSettings.CalendarType.ToString());

            startTime.HoursMode24 = regionalSettings.Time24;
            endTime.HoursMode24 = regionalSettings.Time24;

            pickType = Request.QueryString["ty"];
            startTimeVal = Request.QueryString["st"];
            endTimeVal = Request.QueryString["et"];

            // Single-value mode hides only the end row's title row. The end control is still set
            // from "et" below if that value is present.
            if (pickType == "1")
            {
                endTimeRowTitle.Style.Add(HtmlTextWriterStyle.Display, "none");
            }
            if (!String.IsNullOrEmpty(startTimeVal) && startTimeVal != TODAY)
            {
                // DateTime.Parse throws on text that does not match the regional format, so a
                // malformed "st" value makes the page load fail.
                startTime.SelectedDate = DateTime.Parse(startTimeVal, CalendarUtility.GetDateTimeFormatInfo(regionalSettings));
            }
            if (!String.IsNullOrEmpty(endTimeVal))
            {
                endTime.SelectedDate = DateTime.Parse(endTimeVal, CalendarUtility.GetDateTimeFormatInfo(regionalSettings));
            }

            startTime.Focus();
        }
        protected override void OnPreRender(EventArgs e)
        {
            // This runs after Page_Load, so pickType already holds the query value when it is
            // written into the script.
            RegisterJs();
        }

        private void RegisterJs()
        {
            // Element ids are each control's ClientID plus a fixed suffix. For example, a start
            // ClientID of "ctl00_startTime" gives startTimeId "ctl00_startTime_startTimeDate".
            String context = String.Format("{{startTimeId:'{0}_startTimeDate',startTimeHourId:'{0}_startTimeDateHours',startTimeMinuteId:'{0}_startTimeDateMinutes',endTimeId:'{1}_endTimeDate',endTimeHourId:'{1}_endTimeDateHours',endTimeMinuteId:'{1}_endTimeDateMinutes',pickType:'{2}',ErrMsgRequired:'{3}'}};", startTime.ClientID, endTime.ClientID, HttpUtility.JavaScriptStringEncode(pickType), ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Required"));
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "context", "var datepickCtx=" + context, true);
            String callback_StateKey = "validateCallback";
            // Builds the client call that sends "arg" to RaiseCallbackEvent and passes the
            // returned string and "context" to datePick.valid.
            String callbackRef = Page.ClientScript.GetCallbackEventReference(this, "arg", "datePick.valid", "context");
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType(), callback_StateKey))
            {
                // Clearing __theFormPostData and __theFormPostCollection and then calling
                // WebForm_InitCallback collects the form fields again at call time. Without this,
                // the callback would post the values from page load, and the controls read in
                // RaiseCallbackEvent would not reflect the user's edits.
                Page.ClientScript.RegisterClientScriptBlock(GetType(), callback_StateKey, String.Format("function DataValidate(arg,context){{__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{0};}}", callbackRef), true);
            }
        }
        public String GetCallbackResult()
        {
            return result;
        }
        /// <summary>
        /// The argument is the start text and, for a range, the end text, separated by '#' or ';'.
        /// Empty pieces are kept, so a blank start field stays in vals[0]. A missing piece is
        /// treated as blank and reported as not parseable.
        /// </summary>
        public void RaiseCallbackEvent(String eventArgument)
        {
            String[] vals = eventArgument.Split(new Char[] { '#', ';' }, StringSplitOptions.None);
            DateTimeFormatInfo dateTimeFormatInfo = CalendarUtility.GetDateTimeFormatInfo(regionalSettings);
            // The dates that are compared and returned come from the posted controls. The split
            // text is only checked for whether it can be parsed.
            DateTime start = startTime.SelectedDate;
            DateTime end = endTime.SelectedDate;
            DateTime parsedDate;
            AjaxResult result = new AjaxResult();
            result.VerifiedVal1 = false;
            result.VerifiedVal2 = false;
            result.Vals = new List<String>();
            // A value is accepted only if its text parses with the regional format and the control
            // also reports itself valid.
            if (DateTime.TryParse(vals.Length > 0 ? vals[0] : null, dateTimeFormatInfo, DateTimeStyles.None, out parsedDate))
            {
                if (startTime.IsValid)
                {
                    result.Vals.Add(CalendarUtility.FormatDateTime(start));
                    result.VerifiedVal1 = true;
                }
                else
                {
                    result.ErrMsgVal1 = startTime.ErrorMessage;
                    result.VerifiedVal1 = false;
                }
            }
            else
            {
                // The error text is filled with the current time in the display format, as an
                // example of valid input.
                result.ErrMsgVal1 = String.Format(ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_DateTime"), CalendarUtility.FormatDateTime(DateTime.Now));
                result.VerifiedVal1 = false;
            }
            if ("2".Equals(pickType))
            {
                if (DateTime.TryParse(vals.Length > 1 ? vals[1] : null, dateTimeFormatInfo, DateTimeStyles.None, out parsedDate))
                {
                    if (endTime.IsValid)
                    {
                        // Equal start and end are allowed. For example, a start of 10:00 and an
                        // end of 09:00 puts the order message on the first value and leaves
                        // VerifiedVal2 false with no ErrMsgVal2. If the start had already failed,
                        // no order message is added.
                        if (start <= end)
                        {
                            // Vals is not positional. If the start failed but the end passed, Vals
                            // holds only the end, so the client must use the VerifiedVal flags to
                            // tell which value it is.
                            result.Vals.Add(CalendarUtility.FormatDateTime(end));
                            result.VerifiedVal2 = true;
                        }
                        else if (result.VerifiedVal1)
                        {
                            result.ErrMsgVal1 = ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Larger");
                            result.VerifiedVal1 = false;
                        }
                    }
                    else
                    {
                        result.ErrMsgVal2 = endTime.ErrorMessage;
                        result.VerifiedVal2 = false;
                    }
                }
                else
                {
                    result.ErrMsgVal2 = String.Format(ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_DateTime"), CalendarUtility.FormatDateTime(DateTime.Now));
                    result.VerifiedVal2 = false;
                }
            }
            // The field is set, not the local result, so GetCallbackResult returns this JSON.
            this.result = JsonSerializer<AjaxResult>.Serialize(result);
        }
    }
}
