// Stand-in for Microsoft.SharePoint.WebPartPages.ListViewWebPart, which no registry serves:
// shows the items of a list view (ListName is the list's ID in braces, ViewGuid the view's; without them the
// request's list and view), under a ViewSelectorMenu that lists the list's views and the custom actions of the
// ViewSelectorMenu group.
using System;
using System.Web.UI;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.WebPartPages
{
    public partial class ListViewWebPart : WebPart
    {
        public string ListName { get; set; }
        public string ViewGuid { get; set; }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            SPContext context = SPContext.Current;
            SPList list = string.IsNullOrEmpty(ListName) ? context.List : context.Web.Lists[new Guid(ListName)];
            if (list == null)
                return;
            SPView view = !string.IsNullOrEmpty(ViewGuid) ? list.GetView(new Guid(ViewGuid))
                : list.ID == context.ListId ? context.ViewContext.View : list.DefaultView;

            ViewSelectorMenu menu = new ViewSelectorMenu();
            menu.ID = "ViewSelectorMenu";
            menu.Text = view.Title;
            MenuTemplate template = new MenuTemplate();
            template.ID = "ViewSelectorMenuTemplate";
            int number = 0;
            foreach (SPView listView in list.Views)
            {
                if (listView.Hidden)
                    continue;
                MenuItemTemplate item = new MenuItemTemplate(listView.Title);
                item.ID = "View" + number++;
                item.ClientOnClickScript = "window.location.href='" + listView.ServerRelativeUrl + "';";
                template.Controls.Add(item);
            }
            FeatureMenuTemplate actions = new FeatureMenuTemplate();
            actions.Location = "Microsoft.SharePoint.StandardMenu";
            actions.GroupId = "ViewSelectorMenu";
            template.Controls.Add(actions);
            menu.Controls.Add(template);
            menu.MenuTemplateControl = template;
            Controls.Add(menu);

            Microsoft.SharePoint.WebControls.ListView items = new Microsoft.SharePoint.WebControls.ListView();
            items.ListId = list.ID.ToString("B");
            items.ViewId = view.ID.ToString("B");
            Controls.Add(items);
        }
    }
}
