// Stand-in for Microsoft.SharePoint.WebControls.FeatureMenuTemplate, which no registry serves: in a menu's template,
// the custom actions of its Location and GroupId from the active features: a control for ControlClass/ControlSrc
// actions, an item linking to the UrlAction otherwise. Its menu renders the items.
using System;
using System.Linq;
using System.Web.UI;
using System.Xml.Linq;

namespace Microsoft.SharePoint.WebControls
{
    [ParseChildren(false)]
    public partial class FeatureMenuTemplate : Control
    {
        public string Location { get; set; }

        public string GroupId { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            SPContext context = SPContext.Current;
            foreach (XElement action in FeatureElements.CustomActions(context.Web, context.List, Location, GroupId))
            {
                if (action.Attribute("ControlClass") != null || action.Attribute("ControlSrc") != null)
                {
                    Controls.Add(FeatureElements.CreateControl(action, Page));
                    continue;
                }
                XElement url = action.Elements().FirstOrDefault(u => u.Name.LocalName == "UrlAction");
                MenuItemTemplate item = new MenuItemTemplate((string)action.Attribute("Title"), (string)action.Attribute("ImageUrl"));
                item.ID = ((string)action.Attribute("Id") ?? string.Empty).Replace(".", "_");
                item.Description = (string)action.Attribute("Description");
                item.Sequence = FeatureElements.Sequence(action);
                if (url != null)
                    item.ClientOnClickNavigateUrl = FeatureElements.ResolveUrl((string)url.Attribute("Url"), context.Web, context.List, context.ListItem);
                Controls.Add(item);
            }
        }
    }
}
