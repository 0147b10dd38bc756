/*
 * Sits inside a SharePoint ViewSelectorMenu and enforces view and column permissions for every
 * user who is not a site admin. At init, PrepareGlobalData copies the web, list, view, user and
 * both per-list permission settings from the parent menu into fields that every later method
 * reads. If the user may not see the current view, the control redirects to the first visible view
 * in the menu, or to a redirect page or the access-denied page. At prerender it hides view menu
 * entries, action menu entries and the New and Upload buttons the user may not use, and registers
 * client scripts. The control toggles its own visibility so that it renders no markup.
 */
namespace ElriFen.PermissionBoost
{
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.WebControls;
    using ElriFen.Common;
    using ElriFen.SharePoint;
    using ElriFen.Web;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.UI;
    using X = System.Xml;

    public partial class ViewSelectorAddPoint : Control
    {
        /// <summary>
        /// Parent menu found by PrepareGlobalData, which takes the web, list and view from it;
        /// ParentsMenuItemTemplates searches under it.
        /// </summary>
        private ViewSelectorMenu ViewSelectorMenu;
        private SPList List;
        /// <summary>
        /// Captures the first single-quoted text that is directly followed by a semicolon. For
        /// example, in "window.location = '/Lists/T/My.aspx';" group 1 is "/Lists/T/My.aspx".
        /// </summary>
        private static readonly string GetRedirectUrlPattern = "'([^']+?)';";
        private SPWeb Web;
        /// <summary>
        /// ID of the Modify This View entry, which GetModifyThisViewMenuItem matches exactly and
        /// case-sensitively.
        /// </summary>
        private static readonly string ModifyThisViewMenuItemKey = "ModifyView";
        /// <summary>
        /// Cache behind ParentsMenuItemTemplates; it stays null until that property is first read.
        /// </summary>
        private List<MenuItemTemplate> menuItemTemplates;
        private SPUser currentUser;
        private SPView View;
        /// <summary>
        /// Per-list view setting loaded by PrepareGlobalData; it may be null, and each check that
        /// reads it tests for null first.
        /// </summary>
        private PermissionSetting viewPermissionSetting;
        /// <summary>
        /// Per-list column setting; when it is null or disabled, column checks are skipped and
        /// views stay visible.
        /// </summary>
        private PermissionSetting columnPermissionSetting;
        /// <summary>
        /// Combined with ProjectGlobal.ProjectName into the script path registered for read-only
        /// views.
        /// </summary>
        public static readonly string ReadOnlyViewJS = "ReadonlyView.js";
        public static readonly string ReadOnlyViewContextJS = "ReadonlyViewContext.js";
        private static readonly string ROOT_FOLDER = "RootFolder";
        /// <summary>
        /// Stays empty unless the request carries a RootFolder query value; GetViewRedirectUrl
        /// carries that value into the fallback redirect so the user stays in the same folder.
        /// </summary>
        private string rootFolder = string.Empty;
        public static DebugInfoUtility debugger = new DebugInfoUtility();

        /// <summary>
        /// Access checks and redirects run at init, before the page builds its content; exceptions
        /// are handed to ErrorPageTryCatch rather than failing the page.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ErrorPageTryCatch.Run(() => {
                this.Internal_OnInit(e);
            });
        }

        /// <summary>
        /// Visibility is set back to true here because ASP.NET runs a control's OnPreRender only
        /// while the control is visible, and the end of OnPreRender turns it off.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Visible = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ErrorPageTryCatch.Run(() => {
                this.Internal_OnPreRender(e);
            });
            // Hidden after its work is done, so the control itself emits no markup.
            this.Visible = false;
        }

        /// <summary>
        /// PrepareGlobalData must run first because every check below reads the fields it fills. A
        /// site admin skips every check; a null user counts as a non-admin. Checks run only for a
        /// view that has a title and is not hidden.
        /// </summary>
        private void Internal_OnInit(EventArgs e)
        {
            this.PrepareGlobalData();
            if ((this.currentUser == null) || !this.currentUser.IsSiteAdmin)
            {
                if ((this.View != null) && this.InListView)
                {
                    GetViewGroupFieldsInternalName(this.View);
                    // Edit state comes from the ShowInGrid query value or the view type; in edit
                    // state the user also needs datasheet and column-edit rights.
                    bool ifEdit = this.IsViewInEditState();
                    if (!this.UserCanSeeView(this.View, ifEdit))
                    {
                        MenuItemTemplate availabelViewMenuItemTemplate = null;
                        // The search walks the menu entries in order, so the first visible view
                        // that differs from the current one is chosen.
                        SPView avilableView = this.GetNextAvailableView(out availabelViewMenuItemTemplate);
                        if (avilableView != null)
                        {
                            this.RedirectToAvailableView(avilableView, availabelViewMenuItemTemplate);
                        }
                        else
                        {
                            this.RedirectToNoAvailableView();
                        }
                    }
                    else if (this.IsReadonlyView())
                    {
                        this.HideModifyThisViewMenuItem();
                    }
                }
            }
        }

        /// <summary>
        /// A view that is listed in no enabled permission part falls back to the default: true when
        /// DefaultViewPermissionType is Visible, false when it is Invisible. A listed view is
        /// decided by its explicit per-user rule instead.
        /// </summary>
        internal static bool UserCanSeeNormalView(SPView view, PermissionSetting viewPermissionSetting, SPUser currentUser)
        {
            bool result = viewPermissionSetting.DefaultViewPermissionType == DefaultViewPermissionType.Visible;
            if (!viewPermissionSetting.ContainViewInAllEnabledViewPermissionParts(view.Title))
            {
                return result;
            }
            return viewPermissionSetting.UserCanSeeView(view.ParentList, view.Title, currentUser);
        }

        /// <summary>
        /// Same fallback as UserCanSeeNormalView, but a listed view is tested for edit rights
        /// rather than read rights.
        /// </summary>
        internal static bool UserCanEditNormalView(SPView view, PermissionSetting viewPermissionSetting, SPUser currentUser)
        {
            bool result = viewPermissionSetting.DefaultViewPermissionType == DefaultViewPermissionType.Visible;
            if (!viewPermissionSetting.ContainViewInAllEnabledViewPermissionParts(view.Title))
            {
                return result;
            }
            return viewPermissionSetting.UserCanEditView(view.ParentList, view.Title, currentUser);
        }

        /// <summary>
        /// Decides visibility in two stages. The view setting applies only when it is present and
        /// enabled and the view is not personal; in edit mode, datasheet permission is also
        /// required. The column stage runs only while the view is still visible and the column
        /// setting is enabled and tied to views. With both settings null the result is true.
        /// </summary>
        internal static bool UserCanSeeView(SPView view, bool ifEdit, PermissionSetting viewPermissionSetting, PermissionSetting columnPermissionSetting, SPUser currentUser)
        {
            bool canSee = true;
            if (((viewPermissionSetting != null) && viewPermissionSetting.Enabled) && !view.PersonalView)
            {
                canSee = UserCanSeeNormalView(view, viewPermissionSetting, currentUser);
                if (ifEdit && canSee)
                {
                    canSee = viewPermissionSetting.CanEditInDataSheetView(view.ParentList, view, currentUser);
                }
            }
            if (((canSee && (columnPermissionSetting != null)) && columnPermissionSetting.Enabled) && columnPermissionSetting.RelativeColummPermissionToView)
            {
                canSee = UserCanSeeViewByColumnPermissionSetting(view, ifEdit, columnPermissionSetting, currentUser);
            }
            return canSee;
        }

        /// <summary>
        /// Can run twice, because InListView calls it when View is still null; each run overwrites
        /// every field and reloads both settings.
        /// </summary>
        private void PrepareGlobalData()
        {
            if (this.Page.Request.QueryString[ROOT_FOLDER] != null)
            {
                this.rootFolder = this.Page.Request.QueryString[ROOT_FOLDER];
            }
            // Web, list and view all come from the enclosing ViewSelectorMenu rather than from
            // SPContext.
            this.ViewSelectorMenu = ControlFinderT<ViewSelectorMenu>.FindParentControl(this);
            this.Web = this.ViewSelectorMenu.Web;
            this.List = this.ViewSelectorMenu.List;
            this.View = this.ViewSelectorMenu.View;
            this.currentUser = this.Web.CurrentUser;
            this.viewPermissionSetting = ProjectGlobal.GetViewPermissionSetting(this.List);
            this.columnPermissionSetting = ProjectGlobal.GetColumnPermissionSetting(this.List);
        }

        /// <summary>
        /// Menu hiding needs a non-admin user in a list view. The toolbar and script steps run for
        /// every user, but IsReadonlyView returns false for admins, so for them only the context
        /// script is registered.
        /// </summary>
        private void Internal_OnPreRender(EventArgs e)
        {
            if (((this.currentUser == null) || !this.currentUser.IsSiteAdmin) && ((this.View != null) && this.InListView))
            {
                this.HideViewMenuItems();
                this.HideActionMenuItems();
            }
            this.HideToolBarMenuForReadonlyView();
            this.RegisterJavascript();
        }

        /// <summary>
        /// Unlike RedirectToAvailableView, this checks only EnableRedirectPage and not Enabled. The
        /// redirect page receives the list ID and IsAllUnavailable set to True.
        /// </summary>
        private void RedirectToNoAvailableView()
        {
            if ((this.viewPermissionSetting != null) && this.viewPermissionSetting.RedirectPageSetting.EnableRedirectPage)
            {
                Dictionary<string, string> queryString = new Dictionary<string, string>();
                queryString.Add(ProjectGlobal.ListKey, this.List.ID.ToString());
                queryString.Add(RedirectPageForm.IsAllUnavailableKey, bool.TrueString);
                string redirectUrl = UrlUtility.MakeUrl(string.Format("{0}/_layouts/{1}/{2}", ProjectGlobal.GetWebUrl(this.Web), ProjectGlobal.ProjectName, RedirectPageForm.PageName), queryString);
                this.Page.Response.Redirect(redirectUrl);
            }
            else
            {
                // Used when no redirect page is configured.
                ProjectGlobal.RedirectToAccessDeniedPage();
            }
        }

        /// <summary>
        /// The view URL is computed first because the redirect page receives it as the
        /// next-available-view parameter, and otherwise it is used directly.
        /// </summary>
        private void RedirectToAvailableView(SPView view, MenuItemTemplate viewMenuItemTemplate)
        {
            string redirectUrl = this.GetViewRedirectUrl(view, viewMenuItemTemplate);
            if (((this.viewPermissionSetting != null) && this.viewPermissionSetting.Enabled) && this.viewPermissionSetting.RedirectPageSetting.EnableRedirectPage)
            {
                Dictionary<string, string> queryString = new Dictionary<string, string>();
                queryString.Add(ProjectGlobal.ListKey, this.List.ID.ToString());
                queryString.Add(RedirectPageForm.IsAllUnavailableKey, bool.FalseString);
                queryString.Add(RedirectPageForm.NextAvailableViewUrlKey, redirectUrl);
                redirectUrl = UrlUtility.MakeUrl(string.Format("{0}/_layouts/{1}/{2}", ProjectGlobal.GetWebUrl(this.Web), ProjectGlobal.ProjectName, RedirectPageForm.PageName), queryString);
                this.Page.Response.Redirect(redirectUrl);
            }
            else
            {
                this.Page.Response.Redirect(redirectUrl);
            }
        }

        /// <summary>
        /// Prefers the URL taken from the menu item's click script. Otherwise it builds one from
        /// the view, for example view "/s/Lists/T/My.aspx" with rootFolder "/s/Lists/T/F 1" gives
        /// "/s/Lists/T/My.aspx?RootFolder=%2fs%2fLists%2fT%2fF+1".
        /// </summary>
        private string GetViewRedirectUrl(SPView view, MenuItemTemplate viewMenuItemTemplate)
        {
            string redirectUrl = this.GetViewRedirectUrlFromMenuItem(viewMenuItemTemplate);
            if (string.IsNullOrEmpty(redirectUrl))
            {
                if (!string.IsNullOrEmpty(this.rootFolder))
                {
                    redirectUrl = string.Format("{0}?{1}={2}", view.ServerRelativeUrl, ROOT_FOLDER, HttpUtility.UrlEncode(this.rootFolder));
                }
                else
                {
                    redirectUrl = string.Format("{0}", view.ServerRelativeUrl);
                }
            }
            return redirectUrl;
        }

        /// <summary>
        /// Returns an empty string when no quoted text followed by a semicolon is found, which
        /// makes GetViewRedirectUrl build the URL itself.
        /// </summary>
        private string GetViewRedirectUrlFromMenuItem(MenuItemTemplate viewMenuItemTemplate)
        {
            string redirectUrl = string.Empty;
            string javascript = viewMenuItemTemplate.ClientOnClickScript;
            Match match = Regex.Match(javascript, GetRedirectUrlPattern);
            if (match.Success)
            {
                redirectUrl = match.Groups[1].Value;
            }
            return redirectUrl;
        }

        /// <summary>
        /// Opens a separate SPWeb by ID from the current site and disposes of it when the search
        /// ends. Menu entries are matched to views by their text, which is the view title.
        /// </summary>
        private SPView GetNextAvailableView(out MenuItemTemplate availabelViewMenuItemTemplate)
        {
            SPView view = null;
            availabelViewMenuItemTemplate = null;
            using (SPWeb web = SPContext.Current.Site.OpenWeb(this.Web.ID))
            {
                SPList list = web.Lists[this.List.ID];
                foreach (MenuItemTemplate viewMenuItemTemplate in this.ParentsMenuItemTemplates)
                {
                    string viewTitle = viewMenuItemTemplate.Text;
                    SPView viewToCheck = null;
                    try
                    {
                        // Entries whose text names no view throw here and are skipped.
                        viewToCheck = list.Views[viewTitle];
                    }
                    catch
                    {
                    }
                    // The current view is excluded, and so are hidden views below, so the redirect
                    // never points back at the page being denied.
                    if ((viewToCheck != null) && (viewToCheck.ID != this.View.ID))
                    {
                        if ((!viewToCheck.Hidden && this.UserCanSeeView(viewToCheck, false)))
                        {
                            view = viewToCheck;
                            availabelViewMenuItemTemplate = viewMenuItemTemplate;
                            break;
                        }
                    }
                }
            }
            return view;
        }

        /// <summary>
        /// These four IDs mark menu entries that are not views; HideViewMenuItems leaves them as
        /// they are.
        /// </summary>
        private bool IsSpecialViewMenuItem(MenuItemTemplate menuItem)
        {
            return ((((menuItem.ID == "ModifiedView") || (menuItem.ID == "CreateView")) || (menuItem.ID == "AddToFavoriteFilters")) || (menuItem.ID == "OrganizeFavoriteFilters"));
        }

        private void HideViewMenuItems()
        {
            if ((this.currentUser == null) || !this.currentUser.IsSiteAdmin)
            {
                if (this.View != null)
                {
                    // A freshly opened SPWeb is used for the view lookups and is disposed of when
                    // the using block ends.
                    using (SPWeb web = SPContext.Current.Site.OpenWeb(this.Web.ID))
                    {
                        SPList list = web.Lists[this.List.ID];
                        List<MenuItemTemplate> viewMenuItemTemplates = ControlFinderT<MenuItemTemplate>.FindChildControls(this.ViewSelectorMenu.MenuTemplateControl);
                        this.HideViewMenuItems(list, viewMenuItemTemplates);
                    }
                }
            }
        }

        /// <summary>
        /// Entries under FavoritesMenu are matched to a view by the GUID in their ViewId attribute;
        /// other entries are matched by their text as a view title. An entry whose view cannot be
        /// resolved keeps its current visibility, and so does a favorites entry without a ViewId.
        /// </summary>
        private void HideViewMenuItems(SPList contextList, List<MenuItemTemplate> viewMenuItems)
        {
            foreach (MenuItemTemplate viewMenuItemTemplate in viewMenuItems)
            {
                if (viewMenuItemTemplate.Parent.ID == "FavoritesMenu")
                {
                    if (viewMenuItemTemplate.Attributes["ViewId"] != null)
                    {
                        SPView viewToCheck = null;
                        try
                        {
                            viewToCheck = contextList.Views[new Guid(viewMenuItemTemplate.Attributes["ViewId"])];
                        }
                        catch
                        {
                            continue;
                        }
                        viewMenuItemTemplate.Visible = this.UserCanSeeView(viewToCheck, false);
                    }
                }
                else if (!this.IsSpecialViewMenuItem(viewMenuItemTemplate))
                {
                    SPView splitView = null;
                    try
                    {
                        splitView = contextList.Views[viewMenuItemTemplate.Text];
                    }
                    catch
                    {
                        continue;
                    }
                    if (this.UserCanSeeView(splitView, false))
                    {
                        viewMenuItemTemplate.Visible = true;
                    }
                    else
                    {
                        viewMenuItemTemplate.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// First, the view setting hides the action menu or its special entries per
        /// IsHiddenControl. Then, if the column setting is tied to views, a datasheet entry that is
        /// still visible is gated on column rights in edit mode. The caller guarantees that View is
        /// non-null.
        /// </summary>
        private void HideActionMenuItems()
        {
            List<Control> specialControls = this.GetSpecialControls();
            if (((this.viewPermissionSetting != null) && this.viewPermissionSetting.Enabled) && !this.View.PersonalView)
            {
                foreach (Control control in specialControls)
                {
                    if (this.viewPermissionSetting.IsHiddenControl(control, this.List, this.currentUser, this.View.Title))
                    {
                        control.Visible = false;
                    }
                }
            }
            if (((this.columnPermissionSetting != null) && this.columnPermissionSetting.Enabled) && this.columnPermissionSetting.RelativeColummPermissionToView)
            {
                // Searches the collected controls for the datasheet entry by ID; the result is
                // null when the actions menu has no such entry.
                MenuItemTemplate editInGridMenuItem = specialControls.Find(delegate (Control control) {
                    return (((control is MenuItemTemplate) && (control.ID == SpecialControlID.EditInGridMenuItem)) ? true : false);
                }) as MenuItemTemplate;
                if ((editInGridMenuItem != null) && editInGridMenuItem.Visible)
                {
                    editInGridMenuItem.Visible = UserCanSeeViewByColumnPermissionSetting(this.View, true, this.columnPermissionSetting, this.currentUser);
                }
            }
        }

        /// <summary>
        /// Acts only when the actions menu exists and is visible; the datasheet entry is then shown
        /// only if the view passes the edit-mode check.
        /// </summary>
        private void HideEditInDataSheetViewMenuItem()
        {
            ActionsMenu actionMenu = this.FindActionsMenu();
            if ((actionMenu != null) && actionMenu.Visible)
            {
                MenuItemTemplate editInDataSheetMenuItem = ProjectGlobal.FindChildControlByID(actionMenu, SpecialControlID.EditInGridMenuItem) as MenuItemTemplate;
                if (editInDataSheetMenuItem != null)
                {
                    editInDataSheetMenuItem.Visible = this.UserCanSeeView(this.View, true);
                }
            }
        }

        /// <summary>
        /// New and Upload are hidden for read-only views; either button may be absent, so each is
        /// null-checked.
        /// </summary>
        private void HideToolBarMenuForReadonlyView()
        {
            if (this.IsReadonlyView())
            {
                NewMenu newMenu = this.FindToolBarMenuButton<NewMenu>();
                if (newMenu != null)
                {
                    newMenu.Visible = false;
                }
                UploadMenu uploadMenu = this.FindToolBarMenuButton<UploadMenu>();
                if (uploadMenu != null)
                {
                    uploadMenu.Visible = false;
                }
            }
        }

        private ActionsMenu FindActionsMenu()
        {
            return this.FindToolBarMenuButton<ActionsMenu>();
        }

        /// <summary>
        /// Inside this method, Type names the generic parameter and not System.Type. It walks up
        /// the ancestors to the control whose ID is ListToolBarTable and hands that ancestor to the
        /// overload; when there is no such ancestor it returns null.
        /// </summary>
        private Type FindToolBarMenuButton<Type>() where Type: ToolBarMenuButton
        {
            Type findToolBarMenuButton = default(Type);
            Control parent = this.Parent;
            for (; (parent != null) && (parent.ID != SpecialControlID.ListToolBarTable); parent = parent.Parent)
            {
            }
            if (parent != null)
            {
                findToolBarMenuButton = this.FindToolBarMenuButton<Type>(parent);
            }
            return findToolBarMenuButton;
        }

        private void HideModifyThisViewMenuItem()
        {
            MenuItemTemplate template = this.GetModifyThisViewMenuItem();
            if (template != null)
            {
                template.Visible = false;
            }
        }

        /// <summary>
        /// The loop does not break, so when several visible entries carry the key, the last one
        /// wins.
        /// </summary>
        private MenuItemTemplate GetModifyThisViewMenuItem()
        {
            MenuItemTemplate modifyThisViewMenuItem = null;
            foreach (MenuItemTemplate template in this.ParentsMenuItemTemplates)
            {
                if (template.ID.Equals(ModifyThisViewMenuItemKey) && template.Visible)
                {
                    modifyThisViewMenuItem = template;
                }
            }
            return modifyThisViewMenuItem;
        }

        /// <summary>
        /// ShowInGrid=True gives true, and ShowInGrid=HTML gives false even for a grid view. Any
        /// other value falls back to whether View.Type is "GRID". The comparisons are
        /// case-sensitive, so "true" in lower case is decided by the view type.
        /// </summary>
        private bool IsViewInEditState()
        {
            bool result = false;
            if (this.Page.Request.QueryString["ShowInGrid"] == "True")
            {
                result = true;
            }
            else if (this.Page.Request.QueryString["ShowInGrid"] == "HTML")
            {
                result = false;
            }
            else if (this.View.Type == "GRID")
            {
                result = true;
            }
            return result;
        }

        private bool UserCanSeeView(SPView view, bool ifEdit)
        {
            return UserCanSeeView(view, ifEdit, this.viewPermissionSetting, this.columnPermissionSetting, this.currentUser);
        }

        /// <summary>
        /// Every displayed field and every group-by field must be readable. For example, a view
        /// showing Title and Status but grouped by Owner is denied if Owner is unreadable. In edit
        /// mode every displayed field, but not the group-by fields, must also be editable. Fields
        /// not found by internal name leave the result unchanged, and the loops stop at the first
        /// denial.
        /// </summary>
        internal static bool UserCanSeeViewByColumnPermissionSetting(SPView view, bool ifEdit, PermissionSetting columnPermissionSetting, SPUser currentUser)
        {
            bool canSee = true;
            List<string> canSeeFieldNames = GetAllViewCanSeeFieldsInternalName(view);
            foreach (string columnInternalName in canSeeFieldNames)
            {
                SPField splitColumn = ProjectGlobal.GetFieldByInternalName(view.ParentList, columnInternalName);
                if (splitColumn != null)
                {
                    canSee = columnPermissionSetting.CanReadColumnInView(splitColumn.Title, currentUser, view.ParentList.ParentWeb);
                }
                if (!canSee)
                {
                    break;
                }
            }
            if (canSee)
            {
                if (ifEdit)
                {
                    foreach (string internalName in view.ViewFields)
                    {
                        SPField splitColumn = ProjectGlobal.GetFieldByInternalName(view.ParentList, internalName);
                        if (splitColumn != null)
                        {
                            canSee = columnPermissionSetting.CanEidtColumnInView(splitColumn.Title, currentUser, view.ParentList.ParentWeb);
                        }
                        if (!canSee)
                        {
                            break;
                        }
                    }
                }
            }
            return canSee;
        }

        /// <summary>
        /// Re-fetches the view from its list by ID to read its schema XML, then collects the Name
        /// attribute of each GroupBy FieldRef. FieldRefs without a Name are ignored, and the list
        /// is empty when the view or its list is null.
        /// </summary>
        private static List<string> GetViewGroupFieldsInternalName(SPView view)
        {
            List<string> groupFieldInternalNames = new List<string>();
            if ((view != null) && (view.ParentList != null))
            {
                SPView viewToCheck = view.ParentList.GetView(view.ID);
                X.XmlDocument document = new X.XmlDocument();
                document.LoadXml(viewToCheck.SchemaXml);
                string filter = "/View/Query/GroupBy/FieldRef";
                X.XmlNodeList nodes = document.SelectNodes(filter);
                if (nodes.Count > 0)
                {
                    for (int index = 0; index < nodes.Count; index++)
                    {
                        X.XmlNode groupFieldNameNode = nodes[index];
                        if (groupFieldNameNode.Attributes["Name"] != null)
                        {
                            groupFieldInternalNames.Add(groupFieldNameNode.Attributes["Name"].Value);
                        }
                    }
                }
            }
            return groupFieldInternalNames;
        }

        /// <summary>
        /// Returns the view fields first, followed by any group-by fields not already listed, so no
        /// name appears twice.
        /// </summary>
        private static List<string> GetAllViewCanSeeFieldsInternalName(SPView view)
        {
            List<string> canSeeColumnInternalNames = new List<string>();
            foreach (string internalName in view.ViewFields)
            {
                canSeeColumnInternalNames.Add(internalName);
            }
            List<string> groupFieldNames = GetViewGroupFieldsInternalName(view);
            foreach (string groupFieldName in groupFieldNames)
            {
                if (!canSeeColumnInternalNames.Contains(groupFieldName))
                {
                    canSeeColumnInternalNames.Add(groupFieldName);
                }
            }
            return canSeeColumnInternalNames;
        }

        /// <summary>
        /// Returns true when the view setting is missing or disabled, or when the view is personal.
        /// </summary>
        private bool UserCanEditView(SPView view)
        {
            bool result = true;
            if (((this.viewPermissionSetting != null) && this.viewPermissionSetting.Enabled) && !view.PersonalView)
            {
                result = UserCanEditNormalView(view, this.viewPermissionSetting, this.currentUser);
            }
            return result;
        }

        /// <summary>
        /// The actions menu itself is the first element, followed by its direct children that are
        /// MenuItemTemplates with a special ID. The list is empty when no actions menu is found.
        /// </summary>
        private List<Control> GetSpecialControls()
        {
            List<Control> controls = new List<Control>();
            ActionsMenu action = this.FindActionsMenu();
            if (action != null)
            {
                controls.Add(action);
                foreach (Control child in action.MenuTemplateControl.Controls)
                {
                    if ((child is MenuItemTemplate) && SpecialControlID.IsSpecialControlID(child.ID))
                    {
                        controls.Add(child);
                    }
                }
            }
            return controls;
        }

        /// <summary>
        /// The context script is registered on every request; the read-only script and its startup
        /// calls are added only for read-only views.
        /// </summary>
        private void RegisterJavascript()
        {
            if (this.IsReadonlyView())
            {
                this.RegisterReadOnlyJavascript();
            }
            string jsUrl = string.Format("{0}/{1}", ProjectGlobal.ProjectName, ReadOnlyViewContextJS);
            ScriptLink.Register(this.Page, jsUrl, false, false);
        }

        private void RegisterReadOnlyJavascript()
        {
            string jsUrl = string.Format("{0}/{1}", ProjectGlobal.ProjectName, ReadOnlyViewJS);
            ScriptLink.Register(this.Page, jsUrl, false, true);
            Type thisType = this.GetType();
            // The script text doubles as its registration key, so the same view ID is registered
            // once per page. The view ID is formatted with braces, such as "{1b2c...}".
            string script = string.Format("ElriFen_PermissionBoost_ReadOnlyViews.EnsureView('{0}');", this.View.ID.ToString("B"));
            if (!this.Page.ClientScript.IsStartupScriptRegistered(thisType, script))
            {
                this.Page.ClientScript.RegisterStartupScript(thisType, script, script, true);
            }
            StringBuilder scripts = new StringBuilder();
            // Hooks the form's contextmenu event and publishes the view ID for the client script.
            scripts.AppendFormat("ElriFen_PermissionBoost_ReadOnlyViews.AttachEventForElementID('{0}', 'contextmenu', ElriFen_PermissionBoost_LinkAppendSource, null);", this.Page.Form.ClientID);
            scripts.AppendFormat("var ElriFen_PermissionBoost_ReadonlyViewContext_ViewID = '{0}';", this.View.ID.ToString("B"));
            SPForm displayForm = ListUtility.GetFormByType(this.List, PAGETYPE.PAGE_DISPLAYFORM);
            if (displayForm != null)
            {
                // The display form URL ends in "?ID=" so that client code can append an item ID.
                scripts.AppendFormat("var ElriFen_PermissionBoost_ReadonlyViewContext_DisplayForm = '{0}';", string.Format("{0}?ID=", ProjectGlobal.EscapeFormUrl(displayForm.Url)));
            }
            script = scripts.ToString();
            if (!this.Page.ClientScript.IsStartupScriptRegistered(thisType, script))
            {
                this.Page.ClientScript.RegisterStartupScript(thisType, script, script, true);
            }
        }

        /// <summary>
        /// Returns false for site admins and when there is no view; otherwise the view is read-only
        /// when the user cannot edit it.
        /// </summary>
        private bool IsReadonlyView()
        {
            if ((this.currentUser == null) || !this.currentUser.IsSiteAdmin)
            {
                if (this.View != null)
                {
                    return !this.UserCanEditView(this.View);
                }
            }
            return false;
        }

        /// <summary>
        /// Found on first access and cached for the control's lifetime; ViewSelectorMenu must
        /// already be set by PrepareGlobalData.
        /// </summary>
        public List<MenuItemTemplate> ParentsMenuItemTemplates
        {
            get
            {
                if (this.menuItemTemplates == null)
                {
                    this.menuItemTemplates = ControlFinderT<MenuItemTemplate>.FindChildControls(this.ViewSelectorMenu, false);
                }
                return this.menuItemTemplates;
            }
        }

        /// <summary>
        /// Reading this property can trigger PrepareGlobalData. It is true only for a view with a
        /// non-empty title that is not hidden.
        /// </summary>
        public bool InListView
        {
            get
            {
                bool property = false;
                if (this.View == null)
                {
                    this.PrepareGlobalData();
                }
                if (this.View != null)
                {
                    property = !string.IsNullOrEmpty(this.View.Title) && !this.View.Hidden;
                }
                return property;
            }
        }
    }
}
