// Stand-in for Microsoft.SharePoint.WebControls.RecurrenceDataControl, which no registry serves:
// holds an event's recurrence pattern (the RecurrenceData XML), its start, end-range type and time zone,
// and posts the pattern back in a hidden input.
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class RecurrenceDataControl : Control, IPostBackDataHandler
    {
        public SPContext ItemContext { get; set; }

        public string Value
        {
            get { return (string)ViewState["Value"] ?? string.Empty; }
            set { ViewState["Value"] = value; }
        }

        public DateTime StartDate
        {
            get { return ViewState["StartDate"] is DateTime start ? start : DateTime.Today; }
            set { ViewState["StartDate"] = value; }
        }

        public int EndDateRangeType
        {
            get { return ViewState["EndDateRangeType"] is int type ? type : 0; }
            set { ViewState["EndDateRangeType"] = value; }
        }

        public int TimeZoneID
        {
            get
            {
                if (ViewState["TimeZoneID"] is int zone)
                    return zone;
                SPWeb web = ItemContext == null ? null : ItemContext.Web;
                return web == null ? 0 : web.RegionalSettings.TimeZone.ID;
            }
            set { ViewState["TimeZoneID"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || posted == Value)
                return false;
            Value = posted;
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        /// <summary>
        /// Writes only a hidden input holding Value; SharePoint's own control renders the fields
        /// for editing the recurrence pattern and its range instead.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Value) + "\" />");
        }
    }
}
