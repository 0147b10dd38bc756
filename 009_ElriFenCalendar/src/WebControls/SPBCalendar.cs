/*
 * Server control that renders a calendar grid for one date and view and hands it to client script.
 * OnLoad creates a hidden panel, OnPreRender registers stylesheets and scripts, and Render writes
 * the grid inside a root div followed by a call to SPB_RegisterCalendarView with the control's
 * client ID. Setting AccessorProfiles also rebuilds the EventManager that GetContent uses to fetch
 * events. While DelayLoad keeps its default of true, no events are fetched during rendering.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using ElriFen.Calendar.Model;

namespace ElriFen.Calendar.WebControls
{
    [ToolboxData("<{0}:SPBCalendar runat=server></{0}:SPBCalendar>")]
    public class SPBCalendar : WebControl
    {
        #region Fields

        #region Asp.net controls
        protected Panel EventDataPanel;
        #endregion
        /// <summary>
        /// Starts as an empty read-only list, so Count checks work before any profiles are
        /// assigned.
        /// </summary>
        private ReadOnlyCollection<CalendarAccessorProfileBase> accessorProfiles = new ReadOnlyCollection<CalendarAccessorProfileBase>(new List<CalendarAccessorProfileBase>());
        #endregion

        /// <summary>
        /// Render passes !DelayLoad as loadEvents, so the default of true skips server-side event
        /// retrieval.
        /// </summary>
        internal bool DelayLoad { get; set; } = true;

        public SPBCalendar()
        {
            this.SelectedDate = DateTime.Now;
        }

        #region Internal Properties
        internal SPRegionalSettings RegionalSettings { get; set; }
        internal DateOptions DateOptions { get; set; }
        internal DateTime SelectedDate { get; set; }
        internal CalendarViewType ViewType { get; set; }
        internal IList<CalendarAccessorProfileBase> AccessorProfiles
        {
            get
            {
                return this.accessorProfiles;
            }

            // Wraps the given list read-only, so a null value throws, and creates a fresh
            // EventManager from it; this keeps the manager in step with each assignment.
            set
            {
                this.accessorProfiles = new ReadOnlyCollection<CalendarAccessorProfileBase>(value);
                this.EventManager = new EventManager(AccessorProfiles);
            }
        }

        internal EventManager EventManager { get; set; }

        internal CalendarProfile Profile { get; set; }
        #endregion

        internal string ServiceUrl { get; set; }

        internal bool PageIsEditMode { get; set; }
#region Events

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        /// <summary>
        /// The panel must exist before Render, because GetContent writes the serialized events or
        /// error text into its data attribute and renders it. display:none keeps it invisible, so
        /// it only carries data.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EventDataPanel = new Panel
            {
                ID = "EventDataPanel",
                CssClass = "defaultEvents"
            };
            EventDataPanel.Style.Add(HtmlTextWriterStyle.Display, "none");
            this.Controls.Add(EventDataPanel);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.RegisterCss();        
            this.RegisterJavaScript();

        }


        /// <summary>
        /// SelectedDate is converted through its current-culture string with DateOptions, so
        /// DateOptions and RegionalSettings must be set before rendering. The ServiceUrl attribute
        /// on the root div and the tableContainer object from GetCalendarViewClientContext pass the
        /// service address and the container ID to the script.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ms-acal-rootdiv");
            writer.AddAttribute("ServiceUrl", this.ServiceUrl);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            SimpleDate selectedSimpleDate = CalendarUtility.ConvertToSimpleDate(this.SelectedDate.ToString(), this.DateOptions);              
            writer.Write(this.GetContent(this.RegionalSettings, this.DateOptions, this.ViewType, selectedSimpleDate, this.Profile, !DelayLoad));
            writer.RenderEndTag();
            string jsFormat = @"<script type=""text/javascript"">SPB_RegisterCalendarView('{0}',{1});</script>";
            var script = string.Format(jsFormat, this.ClientID, this.GetCalendarViewClientContext());
            writer.Write(script);
        }

        #endregion
        /// <summary>
        /// Returns the HTML for the grid. A non-Gregorian date is converted through a Julian day
        /// number to Gregorian for event retrieval, while the grid itself is drawn from the local
        /// selectedDate.
        /// </summary>
        public string GetContent(SPRegionalSettings settings, DateOptions dateOptions, CalendarViewType viewType, SimpleDate selectedDate, CalendarProfile profile, bool loadEvents = true)
        {
            SimpleDate gregorianSelectedDate = selectedDate;
            if (dateOptions.CalendarType != SPCalendarType.Gregorian)
            {
                int julianDay = SPIntlCal.LocalToJulianDay(dateOptions.CalendarType, ref selectedDate);
                try
                {
                    // An ArgumentOutOfRangeException from this conversion is ignored, and
                    // gregorianSelectedDate is used as it stands.
                    SPIntlCal.JulianDayToLocal(SPCalendarType.Gregorian, julianDay, ref gregorianSelectedDate, dateOptions.HijriAdjustment);
                }
                catch (ArgumentOutOfRangeException)
                {
                }               
            }

             List<ICalendarItem> calendarItems = new List<ICalendarItem>();
             string errorMessage = string.Empty;
             // Events are fetched only when requested, outside edit mode, and when at least one
             // profile exists. An exception is traced, and rendering continues with whatever
             // calendarItems holds while the panel gets no data.
             if (loadEvents && !this.PageIsEditMode && this.AccessorProfiles.Count > 0)
             {
                 try
                 {
                     this.EventManager.Retrieve(new DateTime(gregorianSelectedDate.Year, gregorianSelectedDate.Month, gregorianSelectedDate.Day), viewType, DateTime.MinValue, ref calendarItems, ref errorMessage);
                     if (string.IsNullOrEmpty(errorMessage))
                     {
                         this.EventDataPanel.Attributes["data"] = DataAccess.CalenadrItemSerializer.Serialize(calendarItems);
                     }
                     else
                     {
                         this.EventDataPanel.Attributes["data"] = errorMessage;
                     }

                 }
                 catch (Exception ex)
                 {
                     ProjectGlobal.WriteTrace(ex);
                 }
             }

            

            // Agenda views render the fetched items directly in the table, preceded by an error
            // board when errorMessage is set. The shown text is whatever follows the last =$=
            // marker: a=$=Boom gives Boom, and without a marker LastIndexOf returns -1, so the
            // substring starts at index 2.
            if (viewType == CalendarViewType.Agenda || viewType == CalendarViewType.AgendaWeek || viewType == CalendarViewType.AgendaDay)
            {
                string errorhtml = string.IsNullOrEmpty(errorMessage) ? "" : "<div class=\"spb-errorboard\"><div class=\"ms-acal-error\"><img src=\"/_layouts/images/error16by16.gif\" align=\"middle\" width=\"16\" height=\"16\" style=\"vertical-align:middle;\" class=\"unselectable\"><span>" + 
                    errorMessage.Substring(errorMessage.LastIndexOf("=$=", StringComparison.InvariantCulture) + 3)+"</span></div></div>";
                   return errorhtml + CalendarUtility.GenerateTable(this.RegionalSettings, this.DateOptions, viewType, selectedDate, calendarItems, profile, ClientID);
            }
            // Other views render an empty grid plus the hidden panel, which leaves the events in
            // its data attribute for client-side use.
            return CalendarUtility.GenerateTable(this.RegionalSettings, this.DateOptions, viewType, selectedDate) + ProjectGlobal.RenderControl(this.EventDataPanel);


        }


        // Methods
        private void RegisterCss()
        {
            // The publishing portal stylesheet is added only on publishing webs.
            CssRegistration.Register("calendarv4.css");
            CssRegistration.Register("forms.css");
            if (ProjectGlobal.CurrentIsPublishingWeb)
            {
                CssRegistration.Register("/_layouts/15/ElriFen.Calendar/calendarpublishportal.css");
            }
        }


        /// <summary>
        /// Each include is registered under this control's type and a fixed ID only if it is not
        /// already present, so several calendars on one page load each script once.
        /// AddVersionSuffix is applied to the URL just before registration.
        /// </summary>
        private void RegisterJavaScript()
        {

            Type key = this.GetType();
            string scriptResourceId = "SPBCalendarScript";
            string scriptUrl = "/_layouts/15/ElriFen.Calendar/calendar.js?v=3.3.7.712";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(key, scriptResourceId))
            {
                scriptUrl = ProjectGlobal.AddVersionSuffix(scriptUrl);
                this.Page.ClientScript.RegisterClientScriptInclude(key, scriptResourceId, scriptUrl);
            }
            scriptResourceId = "calendar-agendaview";
            scriptUrl = "/_layouts/15/ElriFen.Calendar/calendar-agendaview.js?v=3.3.7.712";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(key, scriptResourceId))
            {
                scriptUrl = ProjectGlobal.AddVersionSuffix(scriptUrl);
                this.Page.ClientScript.RegisterClientScriptInclude(key, scriptResourceId, scriptUrl);
            }

            scriptResourceId = "calendar-monthview";
            scriptUrl = "/_layouts/15/ElriFen.Calendar/calendar-monthview.js?v=3.3.7.712";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(key, scriptResourceId))
            {
                scriptUrl = ProjectGlobal.AddVersionSuffix(scriptUrl);
                this.Page.ClientScript.RegisterClientScriptInclude(key, scriptResourceId, scriptUrl);
            }

            scriptResourceId = "calendar-weekview";
            scriptUrl = "/_layouts/15/ElriFen.Calendar/calendar-weekview.js?v=3.3.7.712";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(key, scriptResourceId))
            {
                scriptUrl = ProjectGlobal.AddVersionSuffix(scriptUrl);
                this.Page.ClientScript.RegisterClientScriptInclude(key, scriptResourceId, scriptUrl);
            }

            scriptResourceId = "calendar-dayview";
            scriptUrl = "/_layouts/15/ElriFen.Calendar/calendar-dayview.js?v=3.3.7.712";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(key, scriptResourceId))
            {
                scriptUrl = ProjectGlobal.AddVersionSuffix(scriptUrl);
                this.Page.ClientScript.RegisterClientScriptInclude(key, scriptResourceId, scriptUrl);
            }
        }



        /// <summary>
        /// Doubled braces escape literal braces in string.Format, giving a script object such as
        /// {tableContainer:'ctl00_cal'}.
        /// </summary>
        private string GetCalendarViewClientContext()
        {
            return string.Format("{{tableContainer:'{0}'}}", this.ClientID);
        }
    }
}
