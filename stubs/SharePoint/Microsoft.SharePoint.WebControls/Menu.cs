// Stand-in for Microsoft.SharePoint.WebControls.Menu, which no registry serves:
// a link that opens a list of MenuItemTemplate entries (its own children or its MenuTemplateControl's).
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    [ParseChildren(false)]
    public partial class Menu : TemplateBasedControl
    {
        private MenuTemplate menuTemplate;
        private readonly List<MenuItemTemplate> hiddenMenuItems = new List<MenuItemTemplate>();
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

        public string Text { get; set; }
        public string NavigateUrl { get; set; }

        public List<MenuItemTemplate> HiddenMenuItems
        {
            get { return hiddenMenuItems; }
        }

        private static Control FindControlByWalking(Control namingContainer, string id)
        {
            for (Control container = namingContainer; container != null; container = container.NamingContainer)
            {
                Control found = container.FindControl(id);
                if (found != null)
                    return found;
                if (container.NamingContainer == container)
                    break;
            }
            return null;
        }

        // Values that replace %Name% in the items' client actions (set per row by SPMenuField).
        internal Dictionary<string, string> Tokens
        {
            get { return tokens; }
        }

        private void RenderItem(Control item, HtmlTextWriter writer)
        {
            MenuItemTemplate menuItem = item as MenuItemTemplate;
            if (!item.Visible || (menuItem != null && hiddenMenuItems.Contains(menuItem)))
                return;
            if (menuItem != null)
                menuItem.RenderWithTokens(writer, tokens);
            else if (item is FeatureMenuTemplate)
                foreach (Control featureItem in item.Controls)
                    RenderItem(featureItem, writer);
            else if (item is Menu)
                ((Menu)item).RenderItems(writer);
            else
                item.RenderControl(writer);
        }
        public string MenuTemplateId { get; set; }

        public MenuTemplate MenuTemplateControl
        {
            get
            {
                if (menuTemplate == null && !string.IsNullOrEmpty(MenuTemplateId) && NamingContainer != null)
                    menuTemplate = FindControlByWalking(NamingContainer, MenuTemplateId) as MenuTemplate;
                return menuTemplate;
            }
            set { menuTemplate = value; }
        }

        protected override void CreateChildControls()
        {
            if (Controls.Count == 0)
                base.CreateChildControls();
        }

        /// <summary>
        /// This stub writes the menu as static HTML: a link followed by a visible list of its
        /// entries. SharePoint instead opens its menus with client script, built from the
        /// template's hidden menu markup.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();
            writer.Write("<span class=\"ms-menu-root\" id=\"" + ClientID + "\">");
            writer.Write("<a href=\"" + HttpUtility.HtmlAttributeEncode(string.IsNullOrEmpty(NavigateUrl) ? "javascript:;" : NavigateUrl)
                + "\" class=\"ms-menu-a\">" + HttpUtility.HtmlEncode(Text ?? string.Empty) + "</a>");
            writer.Write("<ul class=\"ms-menu\">");
            RenderItems(writer);
            writer.Write("</ul></span>");
        }

        // The menu's entries: its own children, then its template's; a menu among them (a custom action's toolbar
        // button) gives its entries to this one.
        private void RenderItems(HtmlTextWriter writer)
        {
            EnsureChildControls();
            foreach (Control child in Controls)
            {
                if (!(child is MenuTemplate))
                    RenderItem(child, writer);
            }
            MenuTemplate template = MenuTemplateControl;
            foreach (Control child in Controls)
            {
                if (template == null)
                    template = child as MenuTemplate;
            }
            if (template != null)
            {
                foreach (Control child in template.Controls)
                {
                    RenderItem(child, writer);
                }
            }
        }
    }
}
