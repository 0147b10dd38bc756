/*
 * Renders a clickable "variable settings" menu button inside a div and supplies the client script
 * that drives it. Settings live in ViewState under keys prefixed with the control's ClientID.
 * During OnPreRender the control first registers an inline script with the workflow id, localized
 * texts, refresh flag and before-submit script, then includes an external VariablePicker.js. On a
 * postback whose event target and argument match this control's constants, it raises
 * RecoverAndUpdatePageData so the page can reload its data.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
namespace ElriFen.Workflow.Controls
{
    /// <summary>
    /// Variable Control for workflow developer
    /// </summary>
    public class VariablePicker : WebControl
    {
        /// <summary>
        /// Manifest name of the embedded image; RenderContents turns it into a URL through
        /// GetWebResourceUrl, so the name must match the embedded resource exactly.
        /// </summary>
        private const string fgimg = "ElriFen.Workflow.Controls.VariablePicker.fgimg.png";
        /// <summary>
        /// OnPreRender compares this and EventArgument with the posted __EVENTTARGET and
        /// __EVENTARGUMENT fields, so a postback meant to raise the event must send exactly these
        /// two strings.
        /// </summary>
        private static readonly string EventTarget = "VariablePicker";
        private static readonly string EventArgument = "RefreshThisPage";
        /// <summary>
        /// Backing delegate for the explicit event accessors, which lets OnPreRender test it for
        /// null and invoke it directly.
        /// </summary>
        private EventHandler mRecoverAndUpdatePageData;
        public event EventHandler RecoverAndUpdatePageData
        {
            add { mRecoverAndUpdatePageData = (EventHandler)Delegate.Combine(mRecoverAndUpdatePageData, value); }
            remove { mRecoverAndUpdatePageData = (EventHandler)Delegate.Remove(mRecoverAndUpdatePageData, value); }
        }
        /// <summary>
        /// Workflow id
        /// </summary>
        public string WorkflowID
        {
            // The key includes ClientID, so if the control's ClientID differs between requests the
            // stored value is not found.
            set { ViewState[this.ClientID + "workflowid"] = value; }
            get 
            {
                return ViewState[this.ClientID + "workflowid"] as string; }
        }
        /// <summary>
        ///Refresh After Variable Setting
        /// </summary>
        public bool Refresh
        {
            set { ViewState[this.ClientID + "refresh"] = value; }
            get
            {
                // An unset flag defaults to true, and that default is written back to ViewState on
                // first read.
                if (ViewState[this.ClientID + "refresh"] == null)
                {
                    ViewState[this.ClientID + "refresh"] = true;
                }

                return Convert.ToBoolean( ViewState[this.ClientID + "refresh"]);
            }
        }
        /// <summary>
        /// JS function called before the submit button clicked
        /// </summary>
        public string BeforeSubmitJS
        {
            set { ViewState[this.ClientID + "beforesubmitjs"] = value; }
            get
            {
                // An unset value becomes an empty string, so callers and RegisterJS never get
                // null.
                if (ViewState[this.ClientID + "beforesubmitjs"] == null)
                {
                    ViewState[this.ClientID + "beforesubmitjs"] = string.Empty;
                }

                return ViewState[this.ClientID + "beforesubmitjs"].ToString();
            }
        }
        /// <summary>
        /// Control Content
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            // A hidden control writes none of its inner markup.
            if (Visible)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "ms-cui-TabRowRight s4-trc-container");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "s4-trc-container-menu");
                writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, "10px");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "ms-SPLink ms-SpLinkButtonInActive ms-welcomeMenu");
                writer.AddAttribute(HtmlTextWriterAttribute.Title, ProjectGlobal.ResourceManager.Core.GetText(ElriFen.Workflow.Controls.VariablePicker.ResourceKey.OpenMenu));
                writer.AddAttribute("onmouseover", "this.className='ms-SPLink ms-SpLinkButtonActive ms-welcomeMenu';");
                writer.AddAttribute("onmouseout", "this.className='ms-SPLink ms-SpLinkButtonInActive ms-welcomeMenu';");
                // Clicking the span calls the client function vp_showMenu with the click event and
                // the span element.
                writer.AddAttribute("onclick", "vp_showMenu(event,this);");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.AddStyleAttribute(HtmlTextWriterStyle.Color, "#fff");
                writer.AddStyleAttribute(HtmlTextWriterStyle.WhiteSpace, "nowrap");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Cursor, "pointer");
                writer.AddStyleAttribute(HtmlTextWriterStyle.MarginRight, "5px");
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.Write(ProjectGlobal.ResourceManager.Core.GetText(ElriFen.Workflow.Controls.VariablePicker.ResourceKey.VariableSettings));
                writer.RenderEndTag();
                // The 5px by 3px span with hidden overflow acts as a window: only the part of the
                // absolutely positioned image at the offset below shows through it.
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "5px");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "3px");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Overflow, "hidden");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "inline-block");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Position, "relative");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.AddStyleAttribute(HtmlTextWriterStyle.Left, "0px !important");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Top, "-491px !important");
                writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Position, "absolute");
                writer.AddAttribute(HtmlTextWriterAttribute.Src, this.Page.ClientScript.GetWebResourceUrl(this.GetType(), fgimg));
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                // The end tags close, in order, the img, the small span, the menu span, the inner
                // div and the outer div.
                writer.RenderEndTag();
                writer.RenderEndTag();
                writer.RenderEndTag();
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
        }
        /// <summary>
        /// Custom attribute
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            // Base rendering wraps the inner markup in the div chosen by TagKey, and these
            // attributes land on that outer div.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ms-dlgTitle");
            writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundImage, "none");
        }
        /// <summary>
        /// Get HtmlTextTag
        /// </summary>
        protected override System.Web.UI.HtmlTextWriterTag TagKey
        {
            get
            {
                return System.Web.UI.HtmlTextWriterTag.Div;
            }
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The script is registered on every request, including postbacks.
            RegisterJS();
            if (Page.IsPostBack)
            {
                // Runs only when the page posted back with target "VariablePicker" and argument
                // "RefreshThisPage". A postback that carries no __EVENTTARGET field makes the
                // indexer return null, which simply does not match.
                if (EventTarget.Equals(Page.Request.Form["__EVENTTARGET"])
                    && EventArgument.Equals(Page.Request.Form["__EVENTARGUMENT"])
                    && mRecoverAndUpdatePageData != null)
                {
                    mRecoverAndUpdatePageData(this, new EventArgs());
                }
            }
        }
        private void RegisterJS()
        {
            // Refresh.ToString() gives "True" or "False", and ToLower turns it into a JavaScript
            // literal, so true becomes "var vp_refresh=true;". The workflow id and the
            // HTML-encoded before-submit script go inside single quotes.
            string initJS = string.Format("var vp_workflowID='{0}'; var vp_resourse={1};var vp_refresh={2};var vp_beforesubmitjs='{3}';", WorkflowID, GetResourcesJS(),Refresh.ToString().ToLower(), this.Page.Server.HtmlEncode(this.BeforeSubmitJS));
            // Registration is keyed by control type and "RegisteID", so when several pickers sit
            // on one page only the first one's block is emitted.
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "RegisteID", initJS, true);
            // Builds the script URL from SPContext.Current.Web, so the control only works inside a
            // SharePoint request context.
            string setScriptSrc = SPContext.Current.Web.Url + "/_layouts/ElriFen.Workflow/JSLibrary/VariablePicker.js";
            this.Page.ClientScript.RegisterClientScriptInclude("variablejs", setScriptSrc);
        }
        private string GetResourcesJS()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            // With texts A and B the result is {'createVariable':'A','manageVariable':'B'}, which
            // RegisterJS assigns to vp_resourse.
            sb.AppendFormat("'createVariable':'{0}'", ProjectGlobal.ResourceManager.Core.GetText(ElriFen.Workflow.Controls.VariablePicker.ResourceKey.CreateVariable));
            sb.AppendFormat(",'manageVariable':'{0}'", ProjectGlobal.ResourceManager.Core.GetText(ElriFen.Workflow.Controls.VariablePicker.ResourceKey.ManageVariable));
            sb.Append("}");
            return sb.ToString();
        }
        /// <summary>
        /// Resource keys looked up through ProjectGlobal.ResourceManager.Core.GetText for the menu
        /// title, the link text and the script resources.
        /// </summary>
        private class ResourceKey
        {
            public static readonly string CreateVariable = "Control_VariablePicker_CreateVariable";
            public static readonly string ManageVariable = "Control_VariablePicker_ManageVariable";
            public static readonly string VariableSettings = "Control_VariablePicker_VariableSettings";
            public static readonly string OpenMenu = "Control_VariablePicker_OpenMenu";
        }
    }
}
