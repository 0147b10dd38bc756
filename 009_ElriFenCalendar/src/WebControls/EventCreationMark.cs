/*
 * Builds an "add event" marker that starts hidden: a div with class ms-acal-vlink wrapping a link
 * that holds an add icon and a localized label. The whole tree is put together in OnInit, and
 * CreateChildControls adds nothing. The link navigates nowhere and only carries an evtid attribute
 * of new_item, so showing and handling it is left to page script.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ElriFen.Calendar.WebControls
{
    public class EventCreationMark : CompositeControl
    {
        protected HtmlGenericControl Container = new HtmlGenericControl("div");

        protected HtmlAnchor CreateEventLink = new HtmlAnchor();

        protected HtmlImage CreateEventImage = new HtmlImage();

        protected override void OnInit(EventArgs e)
        {
            this.Container.ID = "Container";
            this.Container.Attributes.Add("class", "ms-acal-vlink");
            // Starts hidden, and nothing in this control sets it visible.
            this.Container.Style.Add("display", "none");
            this.Controls.Add(Container);

            this.Container.Controls.Add(CreateEventLink);
            
            this.CreateEventLink.Controls.Add(this.CreateEventImage);
            HtmlGenericControl label = new HtmlGenericControl();
            CreateEventLink.Controls.Add(label);
            label.InnerText = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAddEventText);
            // A void script URL, so a click neither navigates nor posts back.
            this.CreateEventLink.HRef = "javascript:void(0)";
            this.CreateEventLink.Attributes.Add("evtid", "new_item");
            this.CreateEventImage.Border = 0;
            this.CreateEventImage.Src = "/_layouts/15/images/caladd.gif";
            base.OnInit(e);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
        }
    }
}
