/*
 * A user control wraps a grouped item picker, keeps the chosen fields in the order they were
 * added, and adds move-up and move-down buttons. OnInit sets the comparer and subscribes to the
 * page's PreRenderComplete event. OnPreRender registers the client script and the move handlers.
 * PreRenderComplete then attaches a shared change handler to both selects and to the add and
 * remove buttons, and also runs that handler once at startup.
 */
using System;
using System.Web.UI;
using Microsoft.SharePoint.WebControls;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.Security;
using ElriFen.Web;

namespace ElriFen.Calendar
{
    public class DisplayFieldPickerControl : System.Web.UI.UserControl
    {
        public static readonly string ControlName = "DisplayFieldPickerControl.ascx";

        public GroupedItemPicker ItemPicker;
        public SPHtmlSelect ResultSelect;
        public SPHtmlSelect CandidateSelect;
        public HtmlButton AddButton;
        public HtmlButton RemoveButton;

        protected HtmlButton MoveUpButton;
        protected HtmlButton MoveDownButton;
        protected EncodedLiteral MoveUpLiteral;
        protected EncodedLiteral MoveDownLiteral;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.ItemPicker.Comparer = new PickerItemComparer();
            this.Page.PreRenderComplete += new EventHandler(Page_PreRenderComplete);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            RegisterJScript();
        }

        private void RegisterJScript()
        {
            Type type = this.GetType();
            string scirptIneKey = "DisplayFieldPickerControlScript";
            string scriptUrl = "/_layouts/15/ElriFen.Calendar/DisplayFieldPickerControl.js";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(type, scirptIneKey))
            {
                scriptUrl = ProjectGlobal.AddVersionSuffix(scriptUrl);
                this.Page.ClientScript.RegisterClientScriptInclude(type, scirptIneKey, scriptUrl);
            }

            // The picker's client id plus "_m" is inserted without quotes, so the script receives
            // it as a JavaScript expression rather than as a string.
            string scriptEvent = string.Format(@"SPB_SelectionMoveUp('{0}', '{1}', '{2}', {3});",
                this.ResultSelect.ClientID, this.MoveUpButton.ClientID, this.MoveDownButton.ClientID, this.ItemPicker.ClientID + "_m");
            UrlUtility.AddClientEventHandle(MoveUpButton, "onclick", scriptEvent);

            scriptEvent = string.Format(@"SPB_SelectionMoveDown('{0}', '{1}', '{2}', {3});",
                this.ResultSelect.ClientID, this.MoveUpButton.ClientID, this.MoveDownButton.ClientID, this.ItemPicker.ClientID + "_m");
            UrlUtility.AddClientEventHandle(MoveDownButton, "onclick", scriptEvent);

        }

        /// <summary>
        /// executed before ClientScript.OnFormPreRenderRecursive
        /// </summary>
        private void Page_PreRenderComplete(object sender, EventArgs e)
        {
            // The call is wrapped in a client-side try/catch, so any error it throws is swallowed
            // in the browser.
            string scriptEvent = "" +
                "try{" +
                string.Format(@"SPB_Selection_OnChange('{0}', '{1}', '{2}');",
                this.ResultSelect.ClientID, this.MoveUpButton.ClientID, this.MoveDownButton.ClientID) +
                "} catch(ex){}";

            UrlUtility.AddClientEventHandle(ResultSelect, "onchange", scriptEvent);
            UrlUtility.AddClientEventHandle(ResultSelect, "ondblclick", scriptEvent);
            UrlUtility.AddClientEventHandle(CandidateSelect, "onchange", scriptEvent);
            UrlUtility.AddClientEventHandle(CandidateSelect, "ondblclick", scriptEvent);
            UrlUtility.AddClientEventHandle(AddButton, "onclick", scriptEvent);
            UrlUtility.AddClientEventHandle(RemoveButton, "onclick", scriptEvent);

            // The script text also serves as its registration key, so it is registered only once
            // per page. As a startup script, the same call also runs once when the page loads.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), scriptEvent, scriptEvent, true);
        }

        /// <summary>
        /// sort field,order by added
        /// </summary>
        internal class PickerItemComparer : IComparer<PickerItem>
        {
            /// <summary>
            /// Orders items by ascending Order. Equal orders compare as 0, so the comparer itself
            /// gives ties no defined order.
            /// </summary>
            public int Compare(PickerItem x, PickerItem y)
            {
                if (x.Order > y.Order)
                    return 1;
                if (x.Order < y.Order)
                    return -1;
                return 0;
            }
        }
    }
}
