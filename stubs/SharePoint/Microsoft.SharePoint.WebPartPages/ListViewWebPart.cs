// Stand-in for Microsoft.SharePoint.WebPartPages.ListViewWebPart, which no registry serves:
// shows the items of a list view (ListName is the list's ID in braces, ViewGuid the view's; without them the
// request's list and view), under a ViewSelectorMenu that lists the list's views and the custom actions of the
// ViewSelectorMenu group, an Actions menu (the custom actions of the ActionsMenu group) and a Settings menu (list
// settings and the SettingsMenu delegate controls).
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
            FeatureMenuTemplate viewActions = new FeatureMenuTemplate();
            viewActions.Location = "Microsoft.SharePoint.StandardMenu";
            viewActions.GroupId = "ViewSelectorMenu";
            template.Controls.Add(viewActions);
            menu.Controls.Add(template);
            menu.MenuTemplateControl = template;
            Controls.Add(menu);

            Menu actions = new Menu();
            actions.ID = "ActionsMenu";
            actions.Text = "Actions";
            MenuTemplate actionsTemplate = new MenuTemplate();
            actionsTemplate.ID = "ActionsMenuTemplate";
            FeatureMenuTemplate actionItems = new FeatureMenuTemplate();
            actionItems.Location = "Microsoft.SharePoint.StandardMenu";
            actionItems.GroupId = "ActionsMenu";
            actionsTemplate.Controls.Add(actionItems);
            actions.Controls.Add(actionsTemplate);
            actions.MenuTemplateControl = actionsTemplate;
            Controls.Add(actions);

            Menu settings = new Menu();
            settings.ID = "SettingsMenu";
            settings.Text = "Settings";
            MenuTemplate settingsTemplate = new MenuTemplate();
            settingsTemplate.ID = "SettingsMenuTemplate";
            MenuItemTemplate listSettings = new MenuItemTemplate("List Settings");
            listSettings.ID = "ListSettings";
            listSettings.ClientOnClickNavigateUrl = context.Web.ServerRelativeUrl.TrimEnd('/') + "/_layouts/listedit.aspx?List=" + list.ID.ToString("B");
            settingsTemplate.Controls.Add(listSettings);
            DelegateControl settingsControls = new DelegateControl();
            settingsControls.ControlId = "SettingsMenu";
            settingsControls.AllowMultipleControls = true;
            settingsTemplate.Controls.Add(settingsControls);
            settings.Controls.Add(settingsTemplate);
            settings.MenuTemplateControl = settingsTemplate;
            Controls.Add(settings);

            Microsoft.SharePoint.WebControls.ListView items = new Microsoft.SharePoint.WebControls.ListView();
            items.ListId = list.ID.ToString("B");
            items.ViewId = view.ID.ToString("B");
            Controls.Add(items);
        }
    }
}
