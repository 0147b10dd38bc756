/*
 * Dialog page for entering a from and to number. Page_Load copies the "fv", "tv" and "ty" query
 * values into public fields. OnPreRender then emits a numberCtx script object holding the
 * required-field message and the number type.
 */
using System;
using System.Web;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.Calendar.Layouts.ElriFen.Calendar
{
    public class NumberPicker : LayoutsPageBase
    {
        /// <summary>
        /// These fields are null when the matching query parameter is absent, because Page_Load
        /// assigns the raw query value.
        /// </summary>
        public String formVal = String.Empty;
        public String toVal = String.Empty;
        public String numType = String.Empty;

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
        public String ResourceFrom
        {
            // String.Format fills any {0} placeholder in the resource text with an empty string,
            // leaving only the surrounding label.
            get { return String.Format(ProjectGlobal.ResourceManager.Core.GetText("WebPartView_CalendarView_AllDayEventFrom"), ""); }
        }
        public String ResourceTo
        {
            get { return String.Format(ProjectGlobal.ResourceManager.Core.GetText("WebPartView_CalendarView_AllDayEventTo"), ""); }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            formVal = Request.QueryString["fv"];
            toVal = Request.QueryString["tv"];
            numType = Request.QueryString["ty"];
        }
        protected override void OnPreRender(EventArgs e)
        {
            RegisterJs();
        }

        private void RegisterJs()
        {
            // numType is JavaScript-string-encoded, so a missing "ty" becomes an empty string in
            // the script. Because this runs at prerender, Page_Load has already set it.
            String context = String.Format("{{ErrMsgRequired:'{0}',numType:'{1}'}};"
                                           , ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Required"), HttpUtility.JavaScriptStringEncode(numType));
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "context", "var numberCtx=" + context, true);
        }
    }
}
