/*
 * Hosts the settings page for batch editing by loading the MetaDataEdit user control into a panel
 * and building the breadcrumb. SettingMode picks one of three scopes from the context: a list, a
 * site collection or a site. OnInit turns off the base page's rights check and applies its own,
 * sending users without ManageLists on the list or ManageWeb on the web to AccessDenied.aspx.
 * Page_Load then sets the description, title and navigator entries.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.ListManagement.BatchEdit.Resource;
using ElriFen.ListManagement.Core.UI;
using ElriFen.SharePoint.Security;
using ElriFen.SharePoint.WebControls;

namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    public class Settings : LayoutsPageBase
    {
        protected string PageDescription;

        /// <summary>
        /// A list in the context wins; otherwise any non-empty RootSetting request value means site
        /// collection scope, and everything else is site scope.
        /// </summary>
        private SettingType SettingMode
        {
            get
            {
                if (SPContext.Current.List != null)
                    return SettingType.ListSetting;
                
                if (!String.IsNullOrEmpty(Request["RootSetting"]))
                    return SettingType.SiteCollectionSetting;

                return SettingType.SiteSetting;
            }
        }

        private string SiteSettingsUrl
        {
            get
            {
                return String.Format("{0}/_layouts/settings.aspx", SPContext.Current.Web.Url);
            }
        }

        private string ListSettingText
        {
            get
            {
                // Document libraries get their own settings text, and every other list gets the
                // normal list text.
                if (SPContext.Current.List is SPDocumentLibrary)
                    return Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.ListSetting_DocumentLibrarySettings;                
                else
                    return Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.ListSetting_NormalListSettings;
            }
        }

        private string ListSettingUrl
        {
            get
            {
                return String.Format("{0}/_layouts/listedit.aspx?List={1}", 
                    SPContext.Current.Web.Url, 
                    SPContext.Current.List.ID);
            }
        }

        private bool IsAccessDenied
        {
            get
            {
                // List scope needs ManageLists on the list, while site and site collection scopes
                // both need ManageWeb on the current web.
                if (SettingMode == SettingType.ListSetting)
                    return !SPContext.Current.List.DoesUserHavePermissions(SPBasePermissions.ManageLists);
                else
                    return !SPContext.Current.Web.DoesUserHavePermissions(SPBasePermissions.ManageWeb);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The loaded control must implement ISettingContent, and its Init runs before it joins
            // the panel.
            Control c = LoadControl(@"~/_controltemplates/15/MetaDataEdit.ascx");
            (c as ISettingContent).Init();
            ListPannel.Controls.Add(c);

            // The base rights check is switched off so the scope-dependent check below decides,
            // with the source URL carried to the access-denied page.
            RightsCheckMode = LayoutsPageBase.RightsCheckModes.None;
            if (IsAccessDenied)
                SPUtility.Redirect("AccessDenied.aspx", SPRedirectFlags.RelativeToLayoutsPage | SPRedirectFlags.UseSource, HttpContext.Current);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            LoadText();
            BuildPageNavigator();
        }

        private void LoadText()
        {
            PageDescription = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_PageDescription;
            labFormTitle.Text = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_PageTitleInTitleArea;
        }

        protected System.Web.UI.WebControls.Panel ListPannel;
        protected Microsoft.SharePoint.WebControls.EncodedLiteral labFormTitle;
        protected global::ElriFen.SharePoint.WebControls.SiteNavigatorControl NavigatorControl;
        protected Microsoft.SharePoint.WebControls.UIVersionedContent NavigatorV4;
        protected global::ElriFen.SharePoint.WebControls.ListSiteMapPathControl SiteMapControl;

        /// <summary>
        /// The breadcrumb gets two entries: the list or site settings link for the scope, then this
        /// page's title with no link.
        /// </summary>
        private void BuildPageNavigator()
        {
            if (SettingMode == SettingType.ListSetting)
                NavigatorControl.AppendNavigatorItem(Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.Settings, ListSettingUrl);
            else
                NavigatorControl.AppendNavigatorItem(Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.SiteSettings, SiteSettingsUrl);

            NavigatorControl.AppendNavigatorItem(Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_PageTitleInTitleArea, String.Empty);
        }

        /// <summary>
        /// Recurses to the parent web first under site admin privileges, so entries are appended
        /// from the root web down to the given web.
        /// </summary>
        private void AppendNavigateorWebItem(SPWeb web)
        {
            if (web.ParentWeb != null)
            {
                SecurityUtility.RunWithSiteAdminPrivileges(web, delegate(SPWeb delegateWeb)
                                                        {
                                                            AppendNavigateorWebItem(delegateWeb.ParentWeb);
                                                        });
            }
            NavigatorControl.AppendNavigatorItem(web.Title, web.Url);
        }
    }
}
