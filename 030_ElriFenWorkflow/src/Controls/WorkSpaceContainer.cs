/*
 * A panel that renders as a framed work area. Inside the panel's own tag it writes an empty 30px
 * dark title bar, then opens a 520px scrolling content div, so the panel's child controls render
 * inside that div. RenderEndTag closes the content div before the panel tag, so the two overrides
 * must stay paired. Before rendering, it registers a script that hides the page body's scrollbars
 * once the window has loaded.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.Workflow.Controls
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class WorkSpaceContainer : Panel
    {        
        public WorkSpaceContainer()
        {
        }
        
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            base.RenderBeginTag(writer);

            //to draw a title bar div
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "30px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, "#21374c");
            writer.AddStyleAttribute(HtmlTextWriterStyle.MarginLeft, "-8px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.MarginRight, "-8px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, "-8px");        

            // The queued style attributes attach to this tag and are then cleared, so the content
            // div below starts with a fresh set. The title div is closed at once and stays empty.
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.RenderEndTag();


            //to draw a content div
            writer.AddStyleAttribute(HtmlTextWriterStyle.OverflowY, "auto");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "520px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.MarginRight, "-8px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingLeft, "-8px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingBottom, "-8px");
            
            // Left open on purpose; the matching close is the first call in RenderEndTag.
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            // Closes the content div opened in RenderBeginTag before the base closes the panel's
            // own tag.
            writer.RenderEndTag();
            base.RenderEndTag(writer);
        }

        protected override void OnPreRender(EventArgs e)
        {
            string funcAddEventTemplateString = @"function WorkSpaceAddEvent(target, eventName, handler) {
                    if (target.attachEvent) {
                        target.attachEvent('on' + eventName, handler);
                    }
                    else if (target.addEventListener) {
                        target.addEventListener(eventName, handler, false);
                    }
                }";
            string eventHandlerTemplateString = @"function WorkSpaceHandler(){
                document.body.style.overflowY = 'hidden';
                document.body.style.overflowX = 'hidden';
                //debugger;
                //var divTitle window.frameElement.parentElement.previousSibling;
                //var div2 =window.document.Create
            }";
            // The helper uses attachEvent where the browser has it and addEventListener otherwise,
            // and the handler runs on the window's load event.
            string scriptString = funcAddEventTemplateString + "\n" + eventHandlerTemplateString + "\nWorkSpaceAddEvent(window, 'load', WorkSpaceHandler);";
            
            // Registration is keyed by control type and key, so with several containers on one
            // page the block is emitted once. The last argument makes the framework add the script
            // tags.
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "WorkflowActivityReset", scriptString, true);
            
            base.OnPreRender(e);            
        }
    }
}
