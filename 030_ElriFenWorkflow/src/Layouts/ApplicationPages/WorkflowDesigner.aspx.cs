/*
 * Workflow designer page for one list. Page_Load checks the feature, permissions and license,
 * builds the activity toolbox, ensures the task list exists and fills the navigation. When the
 * query string carries a workflowID, it rebuilds the saved workflow as nested activity designer
 * controls. When the first two stored configurations differ apart from their version sections, the
 * workflow's own Version is loaded instead of Draft, and the client may be asked to recover.
 * OnPreRender creates an ID for a new workflow, passes page state to script as global variables,
 * and registers the ribbon tab, its templates and command handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System.Xml;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;
using ElriFen.SharePoint;
using System.Text.RegularExpressions;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Model;
using ElriFen.License;
using ElriFen.Workflow.Designer;
using WorkflowUtility = ElriFen.Workflow.Common.WorkflowUtility;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public class WorkflowDesigner : PageBase
    {
        protected GenericContainer workflowContainer;
        protected HtmlGenericControl DivToolBox;
        public string VersinonValue;
        private string workflowID;
        private string listID;
        private string webUrl;
        /// <summary>
        /// Set only in Page_Load, when a non-draft version is loaded, the license is valid and
        /// IsCancel is not "1". It is emitted to script as needRecoverWorkflow.
        /// </summary>
        private bool needRecoverWorkflow;
        private string version;
        protected LicenseControl spbLicenseControl;
        protected global::ElriFen.SharePoint.WebControls.ListSiteMapPathControl SiteMapControl;
        protected global::ElriFen.SharePoint.WebControls.SiteNavigatorControl NavigatorControl;

        /// <summary>
        /// Starts true, so a page with no workflowID also reports true. It turns false only when
        /// CreateWorkflowDesigner finds no workflow for the chosen version.
        /// </summary>
        private bool isWorkflowExist = true;
        /// <summary>
        /// Kept as a lowercase "true"/"false" string because it is written straight into script and
        /// into the ribbon commands' enabled values. ViewPageValid overwrites it from the license,
        /// and it must run before AddTabEvents reads it.
        /// </summary>
        private string ribbonSaveOrPublishedEnabled = "true";

        #region Resource Key
        /// <summary>
        /// Resource keys for the page title, the error messages and the breadcrumb text.
        /// </summary>
        private class ResourceKey
        {
            public static readonly string PageTitle = "WorkflowDesigner_PageTitle";
            public static readonly string FeatureNonActivated = "FeatureNonactivated";
            public static readonly string WorkflowSettings = "WorkflowSettings_PageTitle";
            public static readonly string ListNotExist = "Exception_ListNotExist";
            public static readonly string WorkflowNotExist = "Exception_WorkflowNotExist";

        }
        #endregion

        /// <summary>
        /// A missing or malformed listID makes the Guid constructor throw. The catch turns that
        /// into Guid.Empty.
        /// </summary>
        protected Guid ListID
        {
            get
            {
                try
                {
                    return new Guid(Page.Request.QueryString["listID"]);
                }
                catch
                {
                    return Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Every read looks the list up again in Web.Lists by ListID.
        /// </summary>
        protected SPList List
        {
            get
            {
                return Web.Lists[ListID];
            }
        }


        /// <summary>
        /// True only when IsCancel is exactly "1" after trimming. Any other value, or none, gives
        /// false.
        /// </summary>
        protected bool IsRecoverCancel
        {
            get
            {
                try
                {
                    string isCancel = Page.Request.QueryString["IsCancel"];
                    if (!string.IsNullOrEmpty(isCancel) && string.Equals(isCancel.Trim(), "1"))
                    {
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
                return false;
            }
        }

        #region LicenseUtil

        private LicenseUtilityEx licenseUtil;

        /// <summary>
        /// Fetched once per page instance and cached, so the many license reads in this page share
        /// one object.
        /// </summary>
        private LicenseUtilityEx LicenseUtil
        {
            get
            {
                if (licenseUtil == null)
                {
                    licenseUtil = ProjectGlobal.GetProductLicense();
                }
                return licenseUtil;
            }
        }
        #endregion

        /// <summary>
        /// The list-level ManagePermissions check comes first, then an invalid license redirects to
        /// LicenseExpired.aspx with endResponse true. The banner and the ribbon flag are set for
        /// requests that go on.
        /// </summary>
        private void ViewPageValid()
        {
            if (!List.DoesUserHavePermissions(SPBasePermissions.ManagePermissions))
            {
                ProjectGlobal.RedirectToAccessDeniedPage();
            }
            else if (!LicenseUtil.LicenseValid)
            {
                Response.Redirect(Web.Url + "/_Layouts/ElriFen.Workflow/LicenseExpired.aspx", true);
            }
            spbLicenseControl.Visible = LicenseUtil.ShowLicenseManagementMessage;
            spbLicenseControl.DisplayMode = LicenseUtil.LicenseMessageDisplayMode;
            spbLicenseControl.LicenseMesssage = LicenseUtil.LicenseManagementMessage;
            spbLicenseControl.LicenseLinkUrl = LicenseUtil.LicensePageUrl;

            // Example: a valid license gives "true", so the save, publish, settings and variable
            // commands in AddTabEvents are enabled; an invalid one gives "false".
            ribbonSaveOrPublishedEnabled = LicenseUtil.LicenseValid.ToString().ToLower();

        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The feature is looked up among the site collection's features. Null means it is not
            // activated, and the request goes to the error page.
            SPFeature feature = SPContext.Current.SiteFeatures[ProjectGlobal.FeatureId];
            if (feature == null)
            {
                SPUtility.TransferToErrorPage(ProjectGlobal.ResourceManager.Common.GetText(ResourceKey.FeatureNonActivated));
            }

            // Runs before the web-level check below and before OnPreRender, which reads the
            // ribbonSaveOrPublishedEnabled value that this call sets.
            ViewPageValid();
            #region 检查当权限
            // A second ManagePermissions check, this time on the current web rather than on the
            // list.
            if (!SPContext.Current.Web.DoesUserHavePermissions(SPBasePermissions.ManagePermissions))
            {
                ProjectGlobal.RedirectToAccessDeniedPage();
            }
            #endregion
            InitToolBox();

            // EnsureTaskList runs on every request, postbacks included, before any designer is
            // built.
            WorkflowTaskList wfTaskList = new WorkflowTaskList(this.Web);
            wfTaskList.EnsureTaskList();

            FillPageNavigator();
            FillSiteMap();
            listID = Request.QueryString["listID"];
            workflowID = Request.QueryString["workflowID"];
            // The web URL loses trailing backslashes and is path-encoded before OnPreRender hands
            // it to script.
            webUrl = HttpUtility.UrlPathEncode(SPContext.Current.Web.Url.TrimEnd("\\".ToCharArray()));
            // Without a workflowID no designers are added, and OnPreRender later generates a new
            // ID and sets isNew.
            if (!String.IsNullOrEmpty(workflowID))
            {
                //如果存在工作流则显示
                WorkflowRepository rep = new WorkflowRepository();
                // Existence is judged by GetNotDraftWorkflow. A null result goes to the error page
                // before any version is chosen.
                global::ElriFen.Workflow.Model.Workflow thisWorkflow = rep.GetNotDraftWorkflow(workflowID);
                if (thisWorkflow == null)
                {
                    SPUtility.TransferToErrorPage(ProjectGlobal.ResourceManager.Core.GetText(WorkflowDesigner.ResourceKey.WorkflowNotExist));
                }
                // Draft is loaded by default. Only a mismatch found by
                // IsDraftSameWithCurrentVersion switches to thisWorkflow.Version.
                VersionType version = VersionType.Draft;
                if (!IsDraftSameWithCurrentVersion())
                {
                    //如果当前工作流其草稿与正式版本不一致，则草稿加载最近发布的版本，而不加载当前正式版本
                    version = thisWorkflow.Version;
                    //提示用户恢复工作流
                    if (LicenseUtil.LicenseValid && !IsRecoverCancel)
                    {
                        needRecoverWorkflow = true;
                    }
                }
                // A false result only clears isWorkflowExist, which reaches the client as a hidden
                // field.
                bool isSuccessfull = CreateWorkflowDesigner(workflowID, version);
                if (!isSuccessfull)
                {
                    isWorkflowExist = false;
                }
            }
        }

        /// <summary>
        /// 检查当前草稿是否与最近发布的版本一致，如果不，则返回false，这意味着加载的草稿将是最近的一次发布的版本
        /// </summary>
        private bool IsDraftSameWithCurrentVersion()
        {
            // Compares the first two configuration items with their version sections cleared, so
            // items that differ only in version information count as the same. At least two items
            // must come back, or the indexing throws.
            WorkflowRepository rep = new WorkflowRepository();
            List<WorkflowConfigItem> configItems = rep.GetWorkflowConfigItems(workflowID);
            if (WorkflowUtility.ClearVersionSection(configItems[0].Configuration) !=
                (WorkflowUtility.ClearVersionSection(configItems[1].Configuration)))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Builds the toolbox HTML. Each catalog becomes a tab link followed by a div of its
        /// activities, and only the first catalog's div starts visible. Example: catalogs A and B
        /// give link A, a visible div, link B, then a div with display:none. Each icon URL is the
        /// web URL with the activity's iconImage appended.
        /// </summary>
        private void InitToolBox()
        {
            StringBuilder strBuilder = new StringBuilder();
            Catalogs catalogs = Configuration.ClassfiedActivities;
            bool isFirstCatalog = true;
            foreach (Catalog ctl in catalogs)
            {
                strBuilder.Append("<a  class='Tab'>" + ctl.name + "</a>");
                if (isFirstCatalog)
                {
                    strBuilder.Append("<div>");
                    isFirstCatalog = false;
                }
                else
                {
                    strBuilder.Append("<div style='display:none;'>");
                }
                foreach (Activity act in ctl.activities)
                {
                    strBuilder.Append("<div  class='Activity' activityType='" + act.typeId + "'><img src='" + this.Web.Url + act.iconImage + "' /><br />" + act.name + "</div>");
                }
                strBuilder.Append("</div>");
            }
            DivToolBox.InnerHtml = strBuilder.ToString();
        }

        /// <summary>
        /// Returns false when the requested version has no workflow. Each top-level node, in stored
        /// order, becomes a designer followed by a DropZone in the container. Its children are
        /// attached beneath it as sub-designers.
        /// </summary>
        public bool CreateWorkflowDesigner(string workflowID, VersionType version)
        {
            WorkflowRepository wfRep = new WorkflowRepository();
            global::ElriFen.Workflow.Model.Workflow wf = wfRep.GetWorkflow(workflowID, version);
            if (wf == null)
            {
                return false;
            }
            if (wf.Activities != null)
            {
                ActivityDesignerBase designer;
                foreach (ActivityNode node in wf.Activities)
                {
                    designer = CreateActivityDesigner(node);
                    workflowContainer.AddChildControl(designer);
                    workflowContainer.AddChildControl(new DropZone());
                    RecursivelyCreateChildActivityDesigner(node.Children, designer);
                }
            }
            return true;
        }

        public ActivityDesignerBase CreateActivityDesigner(ActivityNode activityNode)
        {
            return ActivityDesignerHelper.CreateActivityDesigner(activityNode);
        }

        /// <summary>
        /// Depth-first: each child designer is added to its parent's SubActivities before its own
        /// children are built. A null designer skips that child and its whole subtree.
        /// </summary>
        public void RecursivelyCreateChildActivityDesigner(List<ActivityNode> activityNodes, ActivityDesignerBase parentDesigner)
        {
            if (activityNodes == null || parentDesigner == null)
            {
                return;
            }
            ActivityDesignerBase designer;
            foreach (ActivityNode child in activityNodes)
            {
                designer = CreateActivityDesigner(child);
                if (designer != null)
                {
                    parentDesigner.SubActivities.Add(designer);
                    RecursivelyCreateChildActivityDesigner(child.Children, designer);
                }
            }
        }



        protected override void OnPreRender(EventArgs e)
        {
            #region Register
            // A missing workflowID means a new workflow, so a fresh GUID in uppercase braced form
            // is created here for the client.
            bool isNew = false;
            if (string.IsNullOrEmpty(workflowID))
            {
                isNew = true;
                workflowID = Guid.NewGuid().ToString("B").ToUpper();
            }
            string previousPage = Server.UrlDecode(Request.QueryString["src"]);
            // The src query value wins. Otherwise the list's default view URL is used, which needs
            // listID to parse as a GUID.
            string previousPageUrl = !string.IsNullOrEmpty(previousPage) ? previousPage : Server.UrlDecode(Web.Lists.GetList(new Guid(listID), true).DefaultViewUrl);

            ClientScript.RegisterHiddenField("IsWorkflowExist", isWorkflowExist.ToString().ToLower());
            // String values pass through EcmaScriptStringLiteralEncode before being placed inside
            // quotes, while the booleans are written as lowercase literals. listID is assigned
            // without var, unlike the others.
            ClientScript.RegisterClientScriptBlock(GetType(), "RegisteID", string.Format("var workflowID='{0}';var isNew={1}; listID='{2}';var webUrl='{3}';var previousPageUrl='{4}';var needRecoverWorkflow={5};var needSaveOrPublishedEnabled={6};", SPHttpUtility.EcmaScriptStringLiteralEncode(workflowID), isNew.ToString().ToLower(), SPHttpUtility.EcmaScriptStringLiteralEncode(listID), SPHttpUtility.EcmaScriptStringLiteralEncode(webUrl), SPHttpUtility.EcmaScriptStringLiteralEncode(previousPageUrl), needRecoverWorkflow.ToString().ToLower(), ribbonSaveOrPublishedEnabled.ToString().ToLower()), true);
            ScriptLink.RegisterScriptAfterUI(Page, "SP.Core.js", false, true);
            ScriptLink.RegisterScriptAfterUI(Page, "CUI.js", false, true);
            ScriptLink.RegisterScriptAfterUI(Page, "core.js", true, false);
            ScriptLink.RegisterScriptAfterUI(Page, "SP.Ribbon.js", false, true);
            ScriptLink.RegisterScriptAfterUI(Page, "SP.Runtime.js", false, true);
            ScriptLink.RegisterScriptAfterUI(Page, "SP.js", false, true);

            this.AddRibbon();
            this.AddTabEvents();
            #endregion
            base.OnPreRender(e);
        }

        /// <summary>
        /// Loads the tab definition, replaces its resource tokens with localized text and registers
        /// it under the ribbon tabs, then registers the tab templates without localizing them. The
        /// tab is made available and set as the initial tab, and the ribbon is shown expanded.
        /// </summary>
        private void AddRibbon()
        {
            SPRibbon thisRibbon = SPRibbon.GetCurrent(Page);

            //Add a new tab into the ribbon
            XmlDocument doc = new XmlDocument();
            doc.Load(getRibbonPath("Designer.TabDefinition.xml"));
            string ribbonXML = ResourceRibbonXML(doc);
            doc.LoadXml(ribbonXML);
            thisRibbon.RegisterDataExtension(doc.FirstChild, "Ribbon.Tabs._children");

            //Add the tab templates into the ribbon
            doc.Load(getRibbonPath("Designer.Template.xml"));
            thisRibbon.RegisterDataExtension(doc.FirstChild, "Ribbon.Templates._children");

            thisRibbon.Minimized = false;
            thisRibbon.CommandUIVisible = true;

            //Set the ribbon on the page
            if (!thisRibbon.IsTabAvailable("Ribbon.ElriFen.Workflow"))
            {
                thisRibbon.MakeTabAvailable("Ribbon.ElriFen.Workflow");
            }
            thisRibbon.InitialTabId = "Ribbon.ElriFen.Workflow";
        }

        /// <summary>
        /// Manage, new and delete are always enabled. Save, publish, basic info, start options and
        /// both variable commands follow ribbonSaveOrPublishedEnabled, and the license command
        /// opens the license page. The same list feeds the get-commands, enabled and handle-command
        /// functions.
        /// </summary>
        private void AddTabEvents()
        {

            List<IRibbonCommand> list = new List<IRibbonCommand>();
            //可用性
            list.Add(new SPRibbonCommand("Ribbon.ElriFen.Workflow.NavigationGroup.Manage.Click", "manageWorkflow();", "true"));
            //新建、删除不受授权限制
            list.Add(new SPRibbonCommand("Ribbon.ElriFen.Workflow.EditGroup.New.Click", "addNewWorkflow();", "true"));
            list.Add(new SPRibbonCommand("Ribbon.ElriFen.Workflow.EditGroup.Save.Click", "saveWorkflow();", ribbonSaveOrPublishedEnabled.ToString()));
            list.Add(new SPRibbonCommand("Ribbon.ElriFen.Workflow.EditGroup.Delete.Click", "deleteWorkflow();", "true"));

            list.Add(new SPRibbonCommand("Ribbon.ElriFen.Workflow.Settings.Publish.Click", "publishWorkflow();", ribbonSaveOrPublishedEnabled.ToString()));
            list.Add(new SPRibbonCommand("Ribbon.ElriFen.Workflow.Settings.BasicInfo.Click", "resetWorkflowBasicInfo();", ribbonSaveOrPublishedEnabled.ToString()));
            list.Add(new SPRibbonCommand("Ribbon.ElriFen.Workflow.Settings.StartOptions.Click", "setStartOptions();", ribbonSaveOrPublishedEnabled.ToString()));
            list.Add(new SPRibbonCommand("Ribbon.ElriFen.Workflow.Variables.CreateVariables.Click", "createVariable('false');", ribbonSaveOrPublishedEnabled.ToString()));
            list.Add(new SPRibbonCommand("Ribbon.ElriFen.Workflow.Variables.ManageVariables.Click", "manageVariables();", ribbonSaveOrPublishedEnabled.ToString()));

            list.Add(new SPRibbonCommand("Ribbon.ElriFen.Workflow.License.Management.Click", string.Format("window.open('{0}');", LicenseUtil.LicensePageUrl), "true"));

            SPRibbonScriptManager manager = new SPRibbonScriptManager();
            manager.RegisterGetCommandsFunction(this.Page, "getGlobalCommands", list);
            manager.RegisterCommandEnabledFunction(this.Page, "commandEnabled", list);
            manager.RegisterHandleCommandFunction(this.Page, "handleCommand", list);

            //Register the page component initializer
            System.Reflection.MethodInfo method = typeof(SPRibbonScriptManager).GetMethod("RegisterInitializeFunction", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            method.Invoke(manager, new object[] { this.Page, "InitPageComponent", "/_layouts/ElriFen.Workflow/JSLibrary/Ribbon.js", false, "ElriFen.Workflow.PageComponent.initialize()" });

        }

        private string getRibbonPath(string ribbonName)
        {
            // Maps the configured ribbon folder plus the file name to a physical path for
            // XmlDocument.Load.
            return Server.MapPath(Configuration.RibbonPath + ribbonName);
        }

        /// <summary>
        /// 填充母版面包屑功能
        /// </summary>
        private void FillSiteMap()
        {
            // Breadcrumb order: the list title linking to its default view, then the workflow
            // settings page for this list, then this page's title with no link.
            SiteMapControl.EntryPointUrl = SPContext.Current.Web.ServerRelativeUrl;
            SiteMapControl.AddNode(SPHttpUtility.HtmlEncode(List.Title), List.DefaultViewUrl);
            string urlFormat = "{0}/_layouts/ElriFen.Workflow/WorkflowSettings.aspx?ListID={1}";
            string siteUrl = Web.Url.TrimEnd('\\');
            // The list ID goes into the query string in braced GUID form.
            string url = String.Format(urlFormat, siteUrl, List.ID.ToString("B"));
            SiteMapControl.AddNode(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.WorkflowSettings), url);
            SiteMapControl.AddNode(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.PageTitle), string.Empty);
        }

        /// <summary>
        /// 填充母版导航功能
        /// </summary>
        private void FillPageNavigator()
        {
            // The list title is HTML-encoded and its default view URL path-encoded; the page title
            // entry gets an empty URL.
            NavigatorControl.AppendNavigatorItem(SPHttpUtility.HtmlEncode(List.Title), SPHttpUtility.UrlPathEncode(List.DefaultViewUrl, true));
            NavigatorControl.AppendNavigatorItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.PageTitle), string.Empty);
        }

        /// <summary>
        /// Replaces each quoted token of the form "$Resources:SPB.ElriFen.Workflow.Core,Key" in the
        /// XML text with the localized text for Key, keeping the quotes. Keys may use only letters,
        /// digits and underscores, so other tokens are left as they are.
        /// </summary>
        private string ResourceRibbonXML(XmlDocument ribbon)
        {
            string ribbonXml = ribbon.OuterXml;
            //国际化Ribbon XML文档
            Regex regex = new Regex("\"\\$Resources:SPB.ElriFen.Workflow.Core,(?<key>[a-zA-Z0-9_]+)\"");
            return regex.Replace(ribbonXml, delegate(Match m)
            {
                string key = m.Groups["key"].Value;
                return "\"" + ProjectGlobal.ResourceManager.Core.GetText(key) + "\"";
            }
            );
        }
    }
}
