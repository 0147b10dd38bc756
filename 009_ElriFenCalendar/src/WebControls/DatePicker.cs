/*
 * Renders an anchor holding a calendar image and a hidden, absolutely positioned popup div, along
 * with an inline script that creates a client-side SPB.CalendarRollup.DatePicker object whose
 * variable name is the control's ClientID. Clicking the anchor issues an ASP.NET client callback
 * through a generated {ClientID}CallServer function, passing "action,viewType,selectedDate".
 * RaiseCallbackEvent parses that argument and builds the calendar markup with
 * CalendarUtility.GenerateDatePicker, keeping it in a field that GetCallbackResult returns.
 * OnPreRender registers the CSS, the datepicker.js include and the CallServer function that the
 * rendered onclick handler and script call. RegionalSettings and DateOptions are created lazily
 * and cached on first read.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.BusinessData.Administration;
using Microsoft.SharePoint.Client;
using Microsoft.SharePoint.Administration.Health;
using Microsoft.SharePoint.Administration.Claims;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.Calendar.WebControls
{
    [ToolboxData("<{0}:DatePicker runat=server></{0}:DatePicker>")]
    public class DatePicker : WebControl, ICallbackEventHandler
    {
        /// <summary>
        /// Holds the markup built by RaiseCallbackEvent until GetCallbackResult returns it; it
        /// stays empty when the callback argument is empty.
        /// </summary>
        private string result = string.Empty;
        private string selectedDate = string.Empty;       
        private CalendarViewType viewType = CalendarViewType.Month;
        private static readonly string ImageName = "calendar.png";
        private static readonly string ImageButtonId = "Image";
        private static readonly string PopupId = "Popup";
        private static readonly string ControlIdFormat = "{0}_{1}";
        private string moveToDate = string.Empty;
        private string dateChanged = string.Empty;
        private SPRegionalSettings regionalSettings;
         private DateOptions dateOptions;

        internal string SelectedDate
        {
            get { return selectedDate; }
            set { selectedDate = value; }
        }

        internal DateOptions DateOptions
        {
            get
            {
                // Built only once, from whatever SelectedDate and RegionalSettings hold at the
                // first read; changing SelectedDate later does not rebuild it unless DateOptions
                // is assigned again.
                if (dateOptions == null)
                {
                    dateOptions = CalendarUtility.CreateDateOptions(RegionalSettings, (SPCalendarType)RegionalSettings.CalendarType, SelectedDate);
                }
                return dateOptions;
            }
            set { dateOptions = value; }
        }

        internal CalendarViewType ViewType
        {
            get { return viewType; }
            set { viewType = value; }
        }

        internal SPRegionalSettings RegionalSettings
        {
            get {
                // Falls back to the current SharePoint context when nothing was assigned, so
                // reading it needs SPContext.Current unless the setter ran first.
                if (regionalSettings == null)
                {
                    regionalSettings = SPContext.Current.RegionalSettings;
                }
                return regionalSettings; 
            }
            set { regionalSettings = value; }
        }

        internal string MoveToDate
        {
            get { return moveToDate; }
            set { moveToDate = value; }
        }

        internal string DateChanged
        {
            get { return dateChanged; }
            set { dateChanged = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }
        
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            RegisterCss();
            RegisterJavaScript();
            RegisterCallbackScript();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Child element IDs derive from ClientID, e.g. "ctl00_DP" yields "ctl00_DP_Popup" and
            // "ctl00_DP_Image".
            string popupId = string.Format(ControlIdFormat, this.ClientID, PopupId);
            string imageId = string.Format(ControlIdFormat, this.ClientID, ImageButtonId);
            
            //Render the anchor control
            writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Cursor, "pointer");
            writer.AddAttribute("spbdatepicker", this.ClientID);
            // When the popup is hidden, this clears __theFormPostData and __theFormPostCollection
            // and calls WebForm_InitCallback so the callback gathers fresh form data, then sends
            // "ShowOrHide,<viewType>,<selectedDate>" read from the client object; otherwise it
            // hides the popup. Doubled braces are literal braces in string.Format.
            writer.AddAttribute(HtmlTextWriterAttribute.Onclick, string.Format(
                "if(!{0}.popupIsShowing()){{__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{0}CallServer('{1},' + {0}.viewType + ',' + {0}.selectedDate, {2});}} else {{{0}.hidePopup();}}",
                this.ClientID,
                DatePickerAction.ShowOrHide,
                string.Format(
                    "{{ action: '{0}', datePicker: {1} }}",
                    DatePickerAction.ShowOrHide,
                    this.ClientID)));
            writer.RenderBeginTag(HtmlTextWriterTag.A);

            // The image path is built under the layouts Images folder, in a subfolder named by
            // ProjectGlobal.ProjectName.
            string correctImageUrl = string.Format("/_layouts/15/Images/{0}/{1}", ProjectGlobal.ProjectName, ImageName);
            //Render the image and attach the click event to the image
            writer.AddAttribute(HtmlTextWriterAttribute.Id, imageId);
            writer.AddAttribute("spbdatepicker", this.ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Src, correctImageUrl);
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();

            //Close the anchor tag
            writer.RenderEndTag();

            //Render the popup div
            writer.AddAttribute(HtmlTextWriterAttribute.Id, popupId);
            writer.AddAttribute("spbdatepicker", this.ClientID);
            writer.AddAttribute("spbdatepickerpopup", this.ClientID);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Position, "absolute");
            writer.AddStyleAttribute(HtmlTextWriterStyle.ZIndex, "999999");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "154px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "126px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, "White");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            // Builds JavaScript function source using the same callback pattern with the
            // MoveToDate action; the script block below assigns it to the client object's
            // moveToDate.
            MoveToDate = string.Format("function (viewType, selectedDate){{__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{0}CallServer('{1},' + viewType + ',' + selectedDate, {2});}}",
                                    this.ClientID,
                                    DatePickerAction.MoveToDate,
                                    string.Format("{{ action: '{0}', datePicker: {1} }}", DatePickerAction.MoveToDate, this.ClientID));

            // The client object starts on the current user's date, converted to a Gregorian string
            // through DateOptions, with the view type passed as its integer value.
            string scriptBlock = string.Format("var {0} = new SPB.CalendarRollup.DatePicker(\"{0}\", \"{1}\", {2}); {0}.moveToDate={3};", 
                this.ClientID, 
                CalendarUtility.ToGregorianDateString(DateTimeUtility.CurrentUserNow, DateOptions), 
                (int)ViewType, MoveToDate);            
            string addEventHandlerScriptBlock = string.Format("{0}.attachEventHandler(document, 'click', {0}.handleDocumentClick);", this.ClientID);
            // The script is written inside the popup div before it closes, so it runs after the
            // anchor and popup markup appear in the page.
            writer.Write("<script type=\"text/javascript\">{0};{1};</script>", scriptBlock, addEventHandlerScriptBlock);
            writer.RenderEndTag();
        }

        #region ICallbackEventHandler Interface

        public string GetCallbackResult()
        {
            return result;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            if (!string.IsNullOrEmpty(eventArgument))
            {
                // Expects exactly "action,viewType,selectedDate"; with fewer than three parts the
                // indexing throws, and Enum.Parse throws for a name or number it cannot parse. The
                // client sends the view type as an integer, which Enum.Parse also accepts.
                string[] args = eventArgument.Split(',');
                DatePickerAction action = (DatePickerAction)Enum.Parse(typeof(DatePickerAction), args[0]);
                ViewType = (CalendarViewType)Enum.Parse(typeof(CalendarViewType), args[1]);
                SelectedDate = args[2];

                // All three listed actions regenerate the same markup from the parsed view type
                // and date; any other action leaves result as it was.
                switch (action)
                {
                    case DatePickerAction.ShowOrHide:
                        result = CalendarUtility.GenerateDatePicker(this.ClientID, ViewType, SelectedDate, DateOptions, RegionalSettings);
                        break;
                    case DatePickerAction.MoveToDate:
                        result = CalendarUtility.GenerateDatePicker(this.ClientID, ViewType, SelectedDate, DateOptions, RegionalSettings);
                        break;
                    case DatePickerAction.ClickDay:
                        result = CalendarUtility.GenerateDatePicker(this.ClientID, ViewType, SelectedDate, DateOptions, RegionalSettings);
                        break;
                }
            }
        }

        #endregion

        #region Private Methods

        private void RegisterCss()
        {
            // Registers the stylesheet with SharePoint's CssRegistration so it is emitted in the
            // page head.
            CssRegistration.Register("datepickerv4.css");
        }

        private void RegisterJavaScript()
        {
            Type type = this.GetType();
            string key = "DatePickerScript";
            string url = "/_layouts/15/ElriFen.Calendar/datepicker.js";
            // The include is keyed by control type, so several pickers on one page load
            // datepicker.js only once; the version suffix is added only when it is first
            // registered.
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, key))
            {
                url = ProjectGlobal.AddVersionSuffix(url);
                Page.ClientScript.RegisterClientScriptInclude(type, key, url);
            }
        }

        private void RegisterCallbackScript()
        {
            string controlId = this.ClientID;
            ClientScriptManager csm = Page.ClientScript;
            // Produces the client call that routes the callback to this control's
            // RaiseCallbackEvent and passes the returned string, together with the context object,
            // to {ClientID}.ReceiveServerData.
            string cbRef = csm.GetCallbackEventReference(
                            this,
                            "arg",
                            string.Format("{0}.ReceiveServerData", controlId),
                            "context");
            string callbackScript = string.Format("function {0}CallServer(arg, context){{{1};}}", this.ClientID, cbRef);
            // Keyed by ClientID, so every picker instance gets its own CallServer function,
            // matching the names used in the onclick handler and in moveToDate.
            csm.RegisterClientScriptBlock(this.GetType(), string.Format("{0}CallServer", this.ClientID), callbackScript, true);
        }
        #endregion
    }
}
