// Stand-in for Microsoft.SharePoint.WebControls.SPPageStatusSetter and SPPageStatusColor, which no registry serves:
// messages shown in the page's status bar, each a title, an HTML body and a colour.
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public enum SPPageStatusColor { Blue = 0, Green = 1, Yellow = 2, Red = 3 }

    public partial class SPPageStatusSetter : Control
    {
        private class Status
        {
            public string Title;
            public string Body;
            public SPPageStatusColor Color;
        }

        private readonly List<Status> statuses = new List<Status>();

        public void AddStatus(string title, string body, SPPageStatusColor color)
        {
            statuses.Add(new Status { Title = title ?? string.Empty, Body = body ?? string.Empty, Color = color });
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (statuses.Count == 0)
                return;
            writer.Write("<div id=\"" + ClientID + "\" class=\"ms-status\">");
            foreach (Status status in statuses)
            {
                writer.Write("<div class=\"ms-status-status ms-status-" + status.Color.ToString().ToLowerInvariant() + "\">");
                writer.Write("<span class=\"ms-status-title\">" + HttpUtility.HtmlEncode(status.Title) + "</span> ");
                writer.Write("<span class=\"ms-status-body\">" + status.Body + "</span>");
                writer.Write("</div>");
            }
            writer.Write("</div>");
        }
    }
}
