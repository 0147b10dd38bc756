// Stand-in for Microsoft.SharePoint.WebControls.FeatureLinkSections, which no registry serves: on the settings pages
// (listedit.aspx, settings.aspx), the links of the custom actions of its Location from the active features
// (Title, UrlAction), grouped by GroupId.
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Xml.Linq;

namespace Microsoft.SharePoint.WebControls
{
    public partial class FeatureLinkSections : Control
    {
        public string Location { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            SPContext context = SPContext.Current;
            foreach (var group in FeatureElements.CustomActions(context.Web, context.List, Location, null).GroupBy(a => (string)a.Attribute("GroupId") ?? string.Empty))
            {
                writer.Write("<h3>" + HttpUtility.HtmlEncode(group.Key) + "</h3><ul>");
                foreach (XElement action in group)
                {
                    XElement url = action.Elements().FirstOrDefault(u => u.Name.LocalName == "UrlAction");
                    string href = url == null ? string.Empty : FeatureElements.ResolveUrl((string)url.Attribute("Url"), context.Web, context.List, context.ListItem);
                    writer.Write("<li><a href=\"" + HttpUtility.HtmlAttributeEncode(href) + "\">" + HttpUtility.HtmlEncode((string)action.Attribute("Title")) + "</a></li>");
                }
                writer.Write("</ul>");
            }
        }
    }
}
