// Stand-in for Microsoft.SharePoint.WebPartPages.ListViewWebPart, which no registry serves:
// shows the items of a list view (ListName is the list's ID in braces, ViewGuid the view's; without them the
// request's list and view) under SharePoint's list toolbar (the ToolBar "toolBarTbl"): a New menu (the list's new form),
// an Upload menu on libraries, an Actions menu (SharePoint's entries under their ids, then the custom actions of the
// ActionsMenu group), a Settings menu (list settings and the SettingsMenu delegate controls) and, on the right, a
// ViewSelectorMenu that lists the list's views, "Modify this View" and the custom actions of the ViewSelectorMenu group.
// Each entry leads where SharePoint's does; SharePoint's own pages behind them are not served.
using System;
using System.Web;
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

            string web = context.Web.ServerRelativeUrl.TrimEnd('/');
            string listQuery = "?List=" + list.ID.ToString("B");
            string folder = "RootFolder=" + HttpUtility.UrlEncode(Page.Request.QueryString["RootFolder"] ?? string.Empty);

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
            template.Controls.Add(Item("ModifyView", "Modify this View", web + "/_layouts/ViewEdit.aspx" + listQuery + "&View=" + view.ID.ToString("B")));
            FeatureMenuTemplate viewActions = new FeatureMenuTemplate();
            viewActions.Location = "Microsoft.SharePoint.StandardMenu";
            viewActions.GroupId = "ViewSelectorMenu";
            template.Controls.Add(viewActions);
            menu.Controls.Add(template);
            menu.MenuTemplateControl = template;

            NewMenu newMenu = ToolBarMenu<NewMenu>("NewMenu", "New",
                Item("NewItem", "New Item", list.Forms[PAGETYPE.PAGE_NEWFORM].ServerRelativeUrl + "?" + folder));
            UploadMenu upload = ToolBarMenu<UploadMenu>("UploadMenu", "Upload",
                Item("UploadDocument", "Upload Document", web + "/_layouts/Upload.aspx" + listQuery + "&" + folder));
            upload.Visible = list.BaseType == SPBaseType.DocumentLibrary;

            // SharePoint's own entries under its ids, then the features' custom actions.
            string owssvr = web + "/_vti_bin/owssvr.dll?CS=65001" + listQuery.Replace('?', '&') + "&View=" + view.ID.ToString("B");
            MenuItemTemplate explorer = Item("OpenInExplorer", "Open with Windows Explorer", context.Site.MakeFullUrl(list.RootFolder.ServerRelativeUrl));
            explorer.Visible = list.BaseType == SPBaseType.DocumentLibrary;
            FeatureMenuTemplate actionItems = new FeatureMenuTemplate();
            actionItems.Location = "Microsoft.SharePoint.StandardMenu";
            actionItems.GroupId = "ActionsMenu";
            ActionsMenu actions = ToolBarMenu<ActionsMenu>("ActionsMenu", "Actions",
                Item("EditInGridButton", "Edit in Datasheet", view.ServerRelativeUrl + "?ShowInGrid=True"),
                explorer,
                Item("ExportToSpreadsheet", "Export to Spreadsheet", owssvr + "&Using=_layouts/query.iqy&CacheControl=1"),
                Item("ExportToDatabase", "Open with Access", owssvr + "&Cmd=Display&XMLDATA=TRUE"),
                Item("ViewRSS", "View RSS Feed", web + "/_layouts/listfeed.aspx" + listQuery),
                Item("SubscribeButton", "Alert Me", web + "/_layouts/SubNew.aspx" + listQuery),
                actionItems);

            DelegateControl settingsControls = new DelegateControl();
            settingsControls.ControlId = "SettingsMenu";
            settingsControls.AllowMultipleControls = true;
            Menu settings = ToolBarMenu<Menu>("SettingsMenu", "Settings",
                Item("ListSettings", "List Settings", web + "/_layouts/listedit.aspx" + listQuery), settingsControls);

            // SharePoint's list toolbar (the table "toolBarTbl"): New, Upload, Actions and Settings, the view selector right.
            ToolBar toolBar = new ToolBar();
            toolBar.ID = "toolBarTbl";
            toolBar.Template_Buttons = new CompiledTemplateBuilder(buttons =>
            {
                buttons.Controls.Add(newMenu);
                buttons.Controls.Add(upload);
                buttons.Controls.Add(actions);
                buttons.Controls.Add(settings);
            });
            toolBar.Template_RightButtons = new CompiledTemplateBuilder(buttons => buttons.Controls.Add(menu));
            Controls.Add(toolBar);

            Microsoft.SharePoint.WebControls.ListView items = new Microsoft.SharePoint.WebControls.ListView();
            items.ListId = list.ID.ToString("B");
            items.ViewId = view.ID.ToString("B");
            Controls.Add(items);
        }

        private static MenuItemTemplate Item(string id, string text, string url)
        {
            MenuItemTemplate item = new MenuItemTemplate(text);
            item.ID = id;
            item.ClientOnClickNavigateUrl = url;
            return item;
        }

        /// <summary>A toolbar menu with its template of these entries.</summary>
        private static T ToolBarMenu<T>(string id, string text, params Control[] entries) where T : Menu, new()
        {
            T menu = new T();
            menu.ID = id;
            menu.Text = text;
            MenuTemplate template = new MenuTemplate();
            template.ID = id + "Template";
            foreach (Control entry in entries)
                template.Controls.Add(entry);
            menu.Controls.Add(template);
            menu.MenuTemplateControl = template;
            return menu;
        }
    }
}
