/*
 * Serves the list auto-complete settings page. During init it loads the AutoCompleteListSetting
 * user control into ListPannel after calling its ISettingContent.Init, then redirects users
 * without ManageLists on the current list to AccessDenied.aspx. On load it fills the title texts
 * and builds two navigation trails from the web hierarchy, the current list and that list's
 * settings page. One trail always goes into NavigatorControl; the other goes into SiteMapControl
 * or NavigatorControlV3, depending on the web's UIVersion. Both builders set PageAreaTitle to the
 * same resource text.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using ElriFen.SharePoint.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using ElriFen.SharePoint.Security;
using ElriFen.ListManagement.Core.UI;

namespace ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit
{
    public partial class AutoCompleteSettings : LayoutsPageBase
    {
        protected string PageAreaTitle;
        protected string PageDescription;
        protected string BreadHtml;
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The loaded control must implement ISettingContent, because the as-cast would
            // otherwise give null. Init runs before the control is added to ListPannel, so the
            // control is prepared before it joins the page's control tree.
            Control controlAutoComplete = LoadControl(@"~/_controltemplates/15/AutoCompleteListSetting.ascx");
            (controlAutoComplete as ISettingContent).Init();
            this.ListPannel.Controls.Add(controlAutoComplete);
            this.RightsCheckMode = RightsCheckModes.OnPreInit;
            // The check uses SPContext.Current.List, so the page needs a list in context. CheckUrl
            // combined with RelativeToLayoutsPage resolves AccessDenied.aspx under the layouts
            // folder.
            if (!SPContext.Current.List.DoesUserHavePermissions(SPBasePermissions.ManageLists))
            {
                SPUtility.Redirect("AccessDenied.aspx", SPRedirectFlags.CheckUrl | SPRedirectFlags.RelativeToLayoutsPage, System.Web.HttpContext.Current);
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            LoadText();
            BuildPageNavigator();
            BuildbreadcrumbPageNavigator();
        }
        private void LoadText()
        {
            PageDescription = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.AutoComplete_PageDescription;
            labFormTitle.Text = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.AutoComplete_PageTitleInTitleArea;
        }

        #region C2 Page Navigator
        private void BuildPageNavigator()
        {
            // Web items are appended first, so the trail reads from the top of the site down to
            // the list and then to its settings page.
            AppendNavigateorWebItem(Web);
            var currentList = SPContext.Current.List;
            this.NavigatorControl.AppendNavigatorItem(SPHttpUtility.HtmlEncode(currentList.Title), currentList.DefaultViewUrl);
            // Points at the standard list settings page, with the list ID URL-encoded as a query
            // value. The label uses document-library or normal-list wording depending on the list
            // type.
            string url = SPContext.Current.Web.Url + "/_layouts/15/listedit.aspx?List=" + Server.UrlEncode(SPContext.Current.List.ID.ToString());
            string currentListNameLable = SPContext.Current.List is SPDocumentLibrary ? Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.ListSetting_DocumentLibrarySettings : Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.ListSetting_NormalListSettings;
            this.NavigatorControl.AppendNavigatorItem(currentListNameLable, url);
            PageAreaTitle = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.AutoComplete_PageTitleInTitleArea;
        }
        private void AppendNavigateorWebItem(SPWeb web)
        {
            // Recursing into the parent before appending this web puts every ancestor ahead of it:
            // for webs root, a and b the items come out as root, a, b. The parent lookup runs
            // inside the delegate passed to SecurityUtility.RunWithSiteAdminPrivileges, and
            // recursion continues from the SPWeb that delegate receives.
            if (web.ParentWeb != null)
            {
                SecurityUtility.RunWithSiteAdminPrivileges(web, delegate (SPWeb delegateWeb)
                {
                    AppendNavigateorWebItem(delegateWeb.ParentWeb);
                });
            }

            this.NavigatorControl.AppendNavigatorItem(SPHttpUtility.HtmlEncode(web.Title), web.Url);
        }
        #endregion

        #region sharepoint 2013 bread crumb page navigator
        private void BuildbreadcrumbPageNavigator()
        {
            SPWeb web = SPContext.Current.Web;
            // UIVersion 4 builds the whole trail in SiteMapControl. Version 3 adds the list node
            // to SiteMapControl and the settings and page nodes to NavigatorControlV3. Any other
            // version adds no nodes and only sets PageAreaTitle.
            if (Web.UIVersion == 4)
            {
                BuildPageSiteMap(web);
                var currentList = SPContext.Current.List;
                SiteMapControl.AddNode(currentList.Title, currentList.DefaultViewUrl);
                string currentListNameLable = SPContext.Current.List is SPDocumentLibrary ? Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.ListSetting_DocumentLibrarySettings : Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.ListSetting_NormalListSettings;
                string url = SPContext.Current.Web.Url + "/_layouts/15/listedit.aspx?List=" + Server.UrlEncode(SPContext.Current.List.ID.ToString());

                SiteMapControl.AddNode(currentListNameLable, url);
                // An empty URL marks the last node as the current page, so it has no link.
                SiteMapControl.AddNode(Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.AutoComplete_PageTitleInTitleArea, string.Empty);
            }
            else if (Web.UIVersion == 3)
            {
                AppendbreadcrumbWebItem(web);
                var currentList = SPContext.Current.List;
                this.SiteMapControl.AddNode(currentList.Title, currentList.DefaultViewUrl);
                string currentListNameLable = SPContext.Current.List is SPDocumentLibrary ? Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.ListSetting_DocumentLibrarySettings : Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.ListSetting_NormalListSettings;
                string url = SPContext.Current.Web.Url + "/_layouts/15/listedit.aspx?List=" + Server.UrlEncode(SPContext.Current.List.ID.ToString());
                ((SiteNavigatorControl)this.NavigatorControlV3).AppendNavigatorItem(currentListNameLable, url);
                ((SiteNavigatorControl)this.NavigatorControlV3).AppendNavigatorItem(Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.AutoComplete_PageTitleInTitleArea, string.Empty);
            }

            PageAreaTitle = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.AutoComplete_PageTitleInTitleArea;
        }
        private void BuildPageSiteMap(SPWeb web)
        {
            // The root web is never added. Each non-root parent is visited before its child, so
            // for root, a and b the nodes come out as a then b.
            if (web.ParentWeb != null && !web.ParentWeb.IsRootWeb)
            {
                BuildPageSiteMap(web.ParentWeb);
            }
            if (!web.IsRootWeb)
            {
                SiteMapControl.AddNode(web.Title, web.Url);
            }
        }
        private void AppendbreadcrumbWebItem(SPWeb web)
        {
            if (web.ParentWeb != null)
            {
                AppendNavigateorWebItem(web.ParentWeb);
            }
            ((SiteNavigatorControl)this.NavigatorControlV3).AppendNavigatorItem(web.Title, web.Url);
        }
        #endregion
    }
}
