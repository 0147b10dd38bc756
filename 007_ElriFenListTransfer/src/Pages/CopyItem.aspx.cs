/*
 * Runs the page that copies or moves selected items or documents. OnInit sets labels and default
 * checkbox states from saved settings, by library or list and by copy or move. CreateChildControls
 * restores a remembered target from a per-list cookie, and OnPreRender writes a JSON context plus
 * control and resource registrations for client script. On the copy button, the target is
 * remembered, a Profile is built on the request thread, and the copy runs on a new background
 * thread while the browser is sent to a progress page. The Guid in ProgressIdControl links the
 * running copy to that page.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ElriFen.ListTransfer.Data;
using ElriFen.ListTransfer.Foundation;
using ElriFen.ListTransfer.ItemCopy;
using ElriFen.ListTransfer.Resource;
using ElriFen.ListTransfer.Service;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Microsoft.SharePoint.Administration;
using System.Text;
using ElriFen.ListTransfer.ColumnMapping;
using ElriFen.ListTransfer.ItemCopy.Model;
using System.Threading;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.ListTransfer.Pages
{
    public class CopyItem : LayoutsPageBase
    {
        protected System.Web.UI.WebControls.Button ButtonCopy;
        protected System.Web.UI.WebControls.Button ButtonCancel;
        protected WebControls.SiteTreeControl SPBTreeControl;
        protected HtmlInputHidden CopyTargetUrl;
        protected UserControl TargetSection;
        protected UserControl SelectTargetControl;
        protected System.Web.UI.WebControls.Label TargetLabel1;
        protected HtmlAnchor TargetTypeUrl;
        protected HtmlAnchor TargetTypeTree;
        protected HtmlInputText TargetUrl;
        protected System.Web.UI.WebControls.CheckBox TargetDefaultLocation;
        protected System.Web.UI.WebControls.CheckBox TargetOverwrite;
        protected UserControl ColumnMapSection;
        protected UserControl ColumnMapControl;
        protected System.Web.UI.WebControls.RadioButton ColumnMapAuto;
        protected System.Web.UI.WebControls.RadioButton ColumnMapManually;
        protected UserControl PreserveInfoSection;
        protected UserControl PreserveInfoControl;
        protected System.Web.UI.WebControls.Label PreserveInfoLabel1;
        protected System.Web.UI.WebControls.CheckBox PreserveInfoItemPermission;
        protected System.Web.UI.WebControls.CheckBox PreserveInfoVersion;
        protected System.Web.UI.WebControls.CheckBox PreserveInfoMetaData;
        protected System.Web.UI.WebControls.CheckBox PreserveInfoAttach;
        protected EncodedLiteral EncodedLiteralSourceColumn;
        protected EncodedLiteral EncodedLiteralTargetColumn;
        protected Control SelectTarget_Tree;
        protected Control SelectTarget_Url;
        protected Control TargetUrlError;
        protected HtmlInputButton TargetUrlCheck;
        protected HtmlInputHidden SelectTargetType;
        protected ElriFen.Web.UI.WebControls.ClientObjectRegister ClientScriptRegister;
        protected System.Web.UI.WebControls.HiddenField ProgressIdControl;
        protected System.Web.UI.WebControls.Label LableEmptyTargetUrl;

        /// <summary>
        /// Cookie lifetime in days, added to the current time in SaveCookie.
        /// </summary>
        private static readonly int DefaultCookieExpires = 60;
        /// <summary>
        /// Parsed from the cookie in CreateChildControls, or rebuilt in SaveCookie; stays null when
        /// no cookie exists, which makes TargetFolderId and SiteTreeContentDataToJson skip the
        /// saved target.
        /// </summary>
        private DefaultTarget defaultTarget;
        private SPList _currentList;
        private string cookieKey = null;

        /// <summary>
        /// Resolves a remembered tree-selected target URL to an id for the client. It returns the
        /// list id when the URL is the list's root folder, the folder's UniqueId for a subfolder,
        /// and Guid.Empty for typed URLs, no saved target, a missing folder, a folder outside any
        /// list, or any exception. Each read opens a new SPSite.
        /// </summary>
        private Guid TargetFolderId
        {
            get
            {
                if (defaultTarget != null && defaultTarget.TargetSelectFormat == TargetSelectType.Dropdown)
                {
                    bool bCatchAccessDeniedException = SPSecurity.CatchAccessDeniedException;
                    // With this flag off, an access-denied error is raised as an exception instead
                    // of sending the user to the access-denied page. The empty catch then turns it
                    // into Guid.Empty, and the finally restores the previous flag.
                    SPSecurity.CatchAccessDeniedException = false;
                    try
                    {
                        try
                        {
                            using (SPSite site = new SPSite(defaultTarget.TargetUrl))
                            {
                                using (SPWeb web = site.OpenWeb())
                                {
                                    SPFolder folder = web.GetFolder(defaultTarget.TargetUrl);
                                    // A ParentListId of Guid.Empty means the URL resolved to a
                                    // folder that belongs to no list, so it cannot serve as a copy
                                    // target.
                                    if (folder.Exists && folder.ParentListId != Guid.Empty)
                                    {
                                        SPList list = web.Lists[folder.ParentListId];
                                        // Comparing with the root folder URL tells a whole list
                                        // apart from one of its subfolders.
                                        if (folder.ServerRelativeUrl.Equals(list.RootFolder.ServerRelativeUrl))
                                        {
                                            return list.ID;
                                        }
                                        return folder.UniqueId;
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    finally
                    {
                        SPSecurity.CatchAccessDeniedException = bCatchAccessDeniedException;
                    }
                }
                return Guid.Empty;
            }
        }


        /// <summary>
        /// Reads the source list once per request from the "List" query value. A missing or
        /// malformed value makes the Guid constructor throw, and every other member depends on this
        /// property.
        /// </summary>
        public SPList CurrentList
        {
            get
            {
                if (_currentList == null)
                {
                    var currentListId = Request.QueryString["List"];
                    _currentList = Web.Lists[new Guid(currentListId)];
                }
                return _currentList;
            }
        }

        /// <summary>
        /// Builds one cookie name per source list, so each list remembers its own default target:
        /// "SPBLT_" followed by the upper-cased list Guid.
        /// </summary>
        public string CookieKey
        {
            get
            {
                if (string.IsNullOrEmpty(cookieKey))
                {
                    cookieKey = string.Format("SPBLT_{0}", CurrentList.ID.ToString().ToUpper());
                }
                return cookieKey;    
            }
        }

        public string PageTitle
        {
            get
            {
                if (CurrentList.BaseType == SPBaseType.DocumentLibrary)
                {
                    return ElriFenListTransferRes.DocumentsCopyPage_Title;
                }
                else
                {
                    return ElriFenListTransferRes.ItemCopyPage_Title;
                }
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // base.CreateChildControls can already set the flag, and this guard stops the cookie
            // restore from running twice.
            if (ChildControlsCreated) return;
            var cookie = Page.Request.Cookies[CookieKey];
            if (cookie != null)
            {
                defaultTarget = new DefaultTarget(cookie.Value);
                // A typed target is put back into the URL textbox. A tree-selected target only
                // sets the mode, because the tree is pre-selected on the client through
                // TargetRootFolderId and SiteTreeContent.
                if(defaultTarget.TargetSelectFormat == TargetSelectType.Input)
                {
                    TargetUrl.Value = defaultTarget.TargetUrl;
                    SelectTargetType.Value = "Input";
                }
                else
                {
                    SelectTargetType.Value = "Dropdown";
                }
                // Restoring from a cookie also re-ticks "default location", so a new save keeps
                // the cookie current.
                TargetDefaultLocation.Checked = true;
            }
            ChildControlsCreated = true;
        }
        /// <summary>
        /// Creates the progress id on the first load only. The hidden field carries it across the
        /// postback, so ButtonCopy_Click parses the same value.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(ProgressIdControl.Value))
            {
                ProgressIdControl.Value = Guid.NewGuid().ToString();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            RegisterScript();
            SetTextForControls();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Settings are looked up by the source web and site collection ids. They decide which
            // preserve-information boxes start ticked.
            var settings = GenericSingleton<ListTransferSettingsManager>.Current.GetSettings(CurrentList.ParentWeb.ID, CurrentList.ParentWeb.Site.ID);
            if (CurrentList is SPDocumentLibrary)
            {
                InitLibraryUI(settings);
            }
            else
            {
                InitListUI(settings);
            }

            RightsCheckMode = RightsCheckModes.OnPreInit;
            (TargetSection as InputFormSection).Title = ElriFenListTransferCopyItemPageRes.TargetTitle;
            TargetLabel1.Text = ElriFenListTransferCopyItemPageRes.Target_label1;
            TargetDefaultLocation.Text = ElriFenListTransferCopyItemPageRes.Target_DefaultLocation;
            TargetTypeUrl.InnerText = ElriFenListTransferCopyItemPageRes.Target_TypeUrl;
            TargetTypeTree.InnerText = ElriFenListTransferCopyItemPageRes.Target_TypeTree;
            TargetOverwrite.Text = ElriFenListTransferCopyItemPageRes.TargetOverwrite;

            (ColumnMapSection as InputFormSection).Title = ElriFenListTransferCopyItemPageRes.ColumnMapTitle;
            (ColumnMapSection as InputFormSection).Description = ElriFenListTransferCopyItemPageRes.ColumnMapDes;
            ColumnMapAuto.Text = ElriFenListTransferCopyItemPageRes.ColumnMap_Auto;
            ColumnMapManually.Text = ElriFenListTransferCopyItemPageRes.ColumnMap_Manually;

            (PreserveInfoSection as InputFormSection).Title = ElriFenListTransferCopyItemPageRes.PreserveInfomationTitle;
            (PreserveInfoSection as InputFormSection).Description = ElriFenListTransferCopyItemPageRes.PreserveInfomationDes;
            PreserveInfoItemPermission.Text = ElriFenListTransferCopyItemPageRes.PerserveInfo_ItemPermission;
            PreserveInfoVersion.Text = ElriFenListTransferCopyItemPageRes.PerserveInfo_VersionHistory;
            PreserveInfoMetaData.Text = ElriFenListTransferCopyItemPageRes.PerserveInfo_Metadata;
            PreserveInfoAttach.Text = ElriFenListTransferCopyItemPageRes.PerserveInfo_Attach;
            TargetUrlCheck.Value = ElriFenListTransferCopyItemPageRes.Target_TypeUrl_Check;
            ButtonCancel.Text = ElriFenListTransferCopyItemPageRes.Cancel;
        }

        /// <summary>
        /// For plain lists the version history and overwrite options are hidden. The "op" query
        /// value picks the move or copy title, button text and the matching preserve defaults.
        /// </summary>
        private void InitListUI(ListTransferSettings settings)
        {
            PreserveInfoVersion.Visible = false;
            TargetOverwrite.Visible = false;
            if (Request.QueryString["op"] == "move")
            {
                Title =  ElriFenListTransferCopyItemPageRes.MoveItemTitle;
                ButtonCopy.Text = ElriFenListTransferCopyItemPageRes.Move;
                (TargetSection as InputFormSection).Description = ElriFenListTransferCopyItemPageRes.TargetDes_Move;
                PreserveInfoItemPermission.Checked = settings.SyncPermissionMove;
                PreserveInfoMetaData.Checked = settings.SyncMetaDataMove;
                PreserveInfoAttach.Checked = settings.SyncAttachmentsMove;
            }
            else 
            {
                Title = ElriFenListTransferCopyItemPageRes.CopyItemTitle;
                ButtonCopy.Text = ElriFenListTransferCopyItemPageRes.Copy;
                (TargetSection as InputFormSection).Description = ElriFenListTransferCopyItemPageRes.TargetDes;
                PreserveInfoItemPermission.Checked = settings.SyncPermissionCopy;
                PreserveInfoMetaData.Checked = settings.SyncMetaDataCopy;
                PreserveInfoAttach.Checked = settings.SyncAttachmentsCopy;
            }
        }

        /// <summary>
        /// Mirrors InitListUI for document libraries: version history is offered and attachments
        /// are hidden.
        /// </summary>
        private void InitLibraryUI(ListTransferSettings settings)
        {
            if (Request.QueryString["op"] == "move")
            {
                Title = ElriFenListTransferCopyItemPageRes.MoveDocumentTitle;
                ButtonCopy.Text = ElriFenListTransferCopyItemPageRes.Move;
                (TargetSection as InputFormSection).Description = ElriFenListTransferCopyItemPageRes.TargetDes_Move;
                PreserveInfoItemPermission.Checked = settings.SyncPermissionMove;
                PreserveInfoMetaData.Checked = settings.SyncMetaDataMove;
                PreserveInfoVersion.Checked = settings.SyncVersionMove;
            }
            else
            {
                Title = ElriFenListTransferCopyItemPageRes.CopyDocumentTitle;
                ButtonCopy.Text = ElriFenListTransferCopyItemPageRes.Copy;
                (TargetSection as InputFormSection).Description = ElriFenListTransferCopyItemPageRes.TargetDes;
                PreserveInfoItemPermission.Checked = settings.SyncPermissionCopy;
                PreserveInfoMetaData.Checked = settings.SyncMetaDataCopy;
                PreserveInfoVersion.Checked = settings.SyncVersionCopy;
            }
            PreserveInfoAttach.Visible = false;
        }

        /// <summary>
        /// The order matters. The cookie is saved first, then the target URL is chosen: by default
        /// the tree's hidden field, or the textbox when the client set the mode to Input. The
        /// Profile is built on the request thread because it reads SPContext, the current user,
        /// Request and the checkboxes, none of which the background thread has.
        /// </summary>
        public void ButtonCopy_Click(object sender, EventArgs e)
        {
            SaveCookie();
            Guid progressid = new Guid(ProgressIdControl.Value);
            string targetUrl = CopyTargetUrl.Value;
            if (TargetSelectType.Input.ToString().Equals(SelectTargetType.Value))
            {
                targetUrl = TargetUrl.Value;
            }

            // CreateProfile opens the target with new SPSite, so a URL that matches no site
            // collection throws here before any thread starts.
            Profile copySetting = CreateProfile(targetUrl, progressid);
            string ids = Request["ids"]; 

            // The copy runs unattended on its own thread and the request does not wait for it. The
            // handler is disposed when Copy finishes or throws.
            Thread copyThread = new Thread(()=>
                {
                    ItemCopyHandler handler = new ItemCopyHandler(copySetting, ids);
                    using (handler)
                    {
                        handler.Copy();
                    }  
                });
            copyThread.Start();

            string url = string.Format("{0}/_layouts/{1}/Progress.aspx?Type=Progress&ProgressId={2}&List={3}&IsMove={4}&TargetUrl={5}&IsDlg=1", Web.Url, ProjectGlobal.ProjectName, progressid, CurrentList.ID,copySetting.DeleteSourceItem,Server.UrlEncode(targetUrl));
            Page.Response.Redirect(url);
            Title = "Done";
         }

        private void SetTextForControls()
        {
            EncodedLiteralSourceColumn.Text = ElriFenListTransferCopyItemPageRes.SourceColumns;
            EncodedLiteralTargetColumn.Text = ElriFenListTransferCopyItemPageRes.TargetColumns;
            LableEmptyTargetUrl.Text = ElriFenListTransferCopyItemPageRes.NeedTargetListSelected;
        }

        private void RegisterScript()
        {
            var rootFolder = Request.QueryString["RootFolder"];
            // The script block declares a global variable assigned the JSON-serialized context
            // dictionary.
            StringBuilder sb = new StringBuilder("var SPBListTransferContext_Var =");
            var sourceWebUrl = string.Format("{0}/{1}", Web.Url, CurrentList.RootFolder.Url);

            var context = new Dictionary<string, object>();
            context["SourceListId"] = CurrentList.ID.ToString();
            context["SourceWebUrl"] = string.Format("{0}/_layouts/15/{1}/ListTransferHandler.ashx", Web.Url, ProjectGlobal.ProjectName);
            context["SourceListUrl"] = sourceWebUrl;
            // Passes the saved tree target's id, or Guid.Empty, and lets the tree builder use the
            // saved target only when that id resolved.
            context["TargetRootFolderId"] = TargetFolderId.ToString();
            context["SiteTreeContent"] = SiteTreeContentDataToJson(TargetFolderId != Guid.Empty);
            context["SourceListId"] = CurrentList.ID.ToString();
            if (!string.IsNullOrEmpty(rootFolder))
            {
                SPFolder folder = Web.GetFolder(rootFolder);
                // SourceRootFolderId is set only when the RootFolder query value names an existing
                // subfolder of the current list. The list's own root folder is left out.
                if (folder != null && folder.Exists && folder.ParentListId == CurrentList.ID && folder.ServerRelativeUrl != CurrentList.RootFolder.ServerRelativeUrl)
                {
                    context["SourceRootFolderId"] = folder.UniqueId.ToString();
                }
            }

            JavaScriptSerializer json = new JavaScriptSerializer();
            sb.Append(json.Serialize(context));
            // The final true makes ASP.NET wrap the text in script tags. The key stops a second
            // registration in the same page.
            Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "SPBListTransferContext_Var", sb.ToString(), true);
            ClientScriptRegister.AddResource("duplicateTargetField",
                      ElriFenListTransferCopyItemPageRes.ColumnMappingDuplicateTargetField);

            RegisterServerControls();
        }


        /// <summary>
        /// Registers the target-selection controls and the progress id field with
        /// ClientScriptRegister, together with two tooltip strings.
        /// </summary>
        private void RegisterServerControls()
        {
            ClientScriptRegister.AddControl(SPBTreeControl);
            ClientScriptRegister.AddControl(CopyTargetUrl);
            ClientScriptRegister.AddControl(SelectTarget_Tree);
            ClientScriptRegister.AddControl(SelectTarget_Url);
            ClientScriptRegister.AddControl(SelectTargetType);
            ClientScriptRegister.AddControl(TargetUrl);
            ClientScriptRegister.AddControl(TargetUrlError);
            ClientScriptRegister.AddControl(ProgressIdControl);
            ClientScriptRegister.AddResource("ToolTip_MetaData_Disable", ElriFenListTransferCopyItemPageRes.ToolTip_MetaData_Disable);
            ClientScriptRegister.AddResource("ToolTip_Permission", ElriFenListTransferCopyItemPageRes.ToolTip_Permission);
        }

        /// <summary>
        /// Builds the site tree for the target picker. It tries the remembered tree target first,
        /// and if there is none, it fails, or it returns null, it falls back to the source list's
        /// own root folder URL, Web.Url plus "/" plus RootFolder.Url.
        /// </summary>
        private Data.TreeNode SiteTreeContentDataToJson(bool validDefaultValue)
        {
            string url = string.Empty;
            Data.TreeNode node = null;
            // A typed URL target never seeds the tree. Only a saved tree selection that
            // TargetFolderId could resolve does.
            if (validDefaultValue && defaultTarget!=null && defaultTarget.TargetSelectFormat == TargetSelectType.Dropdown)
            {
                try
                {
                    url = defaultTarget.TargetUrl;
                    node = SiteTreeService.Instance.GetTreeWebAndList(url, CurrentList);
                }
                catch
                {
                    node = null;
                }
            }
            if (node == null)
            {
                url = string.Format("{0}/{1}", Web.Url, CurrentList.RootFolder.Url);
                node = SiteTreeService.Instance.GetTreeWebAndList(url, CurrentList);
            }
            return node;
        }

        /// <summary>
        /// Writes the cookie only when "default location" is ticked. When it is unticked, an
        /// existing cookie is left as it is. Starting from the existing cookie's parsed value keeps
        /// whatever else DefaultTarget holds, and only the URL and mode are replaced.
        /// </summary>
        private void SaveCookie()
        {
            var cookie = Page.Request.Cookies[CookieKey];
            if (TargetDefaultLocation.Checked)
            {
                if(cookie == null)
                {
                    defaultTarget = new DefaultTarget();
                }
                else
                {
                    defaultTarget = new DefaultTarget(cookie.Value);
                }
                // The mode string comes from the SelectTargetType hidden field that client script
                // fills. Any value other than "Input" is stored as a tree selection taken from
                // CopyTargetUrl.
                if ("Input".Equals(SelectTargetType.Value))
                {
                    defaultTarget.TargetUrl = TargetUrl.Value;
                    defaultTarget.TargetSelectFormat = TargetSelectType.Input;
                }
                else
                {
                    string selectUrl = CopyTargetUrl.Value;
                    defaultTarget.TargetUrl = selectUrl;
                    defaultTarget.TargetSelectFormat = TargetSelectType.Dropdown;
                }
                cookie = new HttpCookie(CookieKey, defaultTarget.Serlalize());
                // Sets the expiry 60 days from the server's current time.
                cookie.Expires = DateTime.Now.AddDays(DefaultCookieExpires);
                Response.SetCookie(cookie);
            }
        }

        /// <summary>
        /// Turns the form into a copy Profile. The target URL is opened as a site, web and folder.
        /// If the folder does not exist or belongs to no list, the Profile is returned unfilled,
        /// with only what its constructor sets.
        /// </summary>
        private Profile CreateProfile(string url, Guid progressId)
        {
            Profile profile = new Profile();
            using (SPSite site = new SPSite(url))
            {
                using (SPWeb web = site.OpenWeb())
                {
                    SPFolder folder = web.GetFolder(url);
                    if (folder.Exists && folder.ParentListId != Guid.Empty)
                    {
                        SPList list = web.Lists[folder.ParentListId];

                        // The user token and login are captured here so the background thread can
                        // act as the requesting user.
                        profile.CurrentUserToken = Web.CurrentUser.UserToken;
                        profile.ID = Guid.NewGuid();

                        profile.TargetSiteId = site.ID;
                        profile.TargetWebId = web.ID;
                        profile.TargetListRelativeUrl = list.RootFolder.ServerRelativeUrl;
                        profile.TargetListFolderAbsoluteUrl = url;
                        profile.TargetListFolderServerRelativeUrl = folder.ServerRelativeUrl;
                        profile.Overwrite = TargetOverwrite.Checked;

                        profile.SourceSiteId = Site.ID;
                        profile.SourceWebId = Web.ID;
                        profile.SourceListRelativeUrl = CurrentList.RootFolder.ServerRelativeUrl;
                        // For lists, the source folder is made web-relative. With web "/sites/a"
                        // and RootFolderUrl "/sites/a/Lists/Tasks/Sub", the first Substring gives
                        // "/Lists/Tasks/Sub" and the slash check gives "Lists/Tasks/Sub". For a
                        // root web "/", the first Substring removes the slash itself.
                        if (!(CurrentList is SPDocumentLibrary))
                        {
                            string webServerRelativeUrl = Microsoft.SharePoint.SPContext.Current.Web.ServerRelativeUrl;
                            profile.SourceListFolderUrl = Microsoft.SharePoint.SPContext.Current.RootFolderUrl;
                            if (!string.IsNullOrEmpty(webServerRelativeUrl))
                            {
                                profile.SourceListFolderUrl = profile.SourceListFolderUrl.Substring(webServerRelativeUrl.Length);
                                profile.SourceListFolderUrl = profile.SourceListFolderUrl.StartsWith("/")
                                                                  ? profile.SourceListFolderUrl.Substring(1)
                                                                  : profile.SourceListFolderUrl;
                            }
                        }

                        profile.SyncVersion = PreserveInfoVersion.Checked;
                        profile.Enabled = true;
                        // Marks whether source and target share a site collection, compared by
                        // site id.
                        profile.IsCurrentSite = Site.ID == site.ID;
                        profile.Name = string.Empty;
                        profile.PermissionAction = PreserveInfoItemPermission.Checked ? PermissionAction.CopyPermission : PermissionAction.None;
                        profile.SyncMetaData = PreserveInfoMetaData.Checked;
                        profile.SyncAttach = PreserveInfoAttach.Checked;
                        profile.SyncFolder = true;
                        profile.ProgressId = progressId;
                        profile.CurrentLoginUser = Web.CurrentUser.LoginName;
                        profile.DeleteSourceItem = Request.QueryString["op"] == "move";

                        profile.ColumnMappings = new List<ColumnMap>();
                        var mapResults = new List<ColumnMap>();
                        // A manual mapping arrives as space-separated source/target internal-name
                        // pairs. "Title Title Status State" yields Title→Title and Status→State.
                        // Because the loop stops at Length - 1, a lone trailing name with no
                        // partner is dropped.
                        if (ColumnMapManually.Checked)
                        {
                            string columnMapString = Request.Form["columnmappingresult"] as string;
                            string[] columnMapStringArray = columnMapString.Split(' ');
                            for (int i = 0; i < columnMapStringArray.Length - 1; i += 2)
                            {
                                mapResults.Add(new ColumnMap()
                                               {Reversible = false, SourceInternalName = columnMapStringArray[i], TargetInternalName = columnMapStringArray[i + 1], ID = Guid.NewGuid()});
                            }
                        }
                        else
                        {
                            // Automatic mode maps the columns whose title and type match in both
                            // lists.
                            ColumnMappingDataProvider dataProvider = new ColumnMappingDataProvider(CurrentList, list);
                            mapResults = dataProvider.GetColumnsWithSameTitleAndType();
                        }

                        // Preserving metadata appends the creation and modification date and user
                        // columns to the mappings, whichever mapping mode was used.
                        if (PreserveInfoMetaData.Checked)
                        {
                            mapResults.Add(new ColumnMap() { ID = Guid.NewGuid(), Reversible = false, SourceInternalName = "Created", TargetInternalName = "Created" });
                            mapResults.Add(new ColumnMap() { ID = Guid.NewGuid(), Reversible = false, SourceInternalName = "Author", TargetInternalName = "Author" });
                            mapResults.Add(new ColumnMap() { ID = Guid.NewGuid(), Reversible = false, SourceInternalName = "Modified", TargetInternalName = "Modified" });
                            mapResults.Add(new ColumnMap() { ID = Guid.NewGuid(), Reversible = false, SourceInternalName = "Editor", TargetInternalName = "Editor" });
                        }


                        profile.ColumnMappings = mapResults;
                    }
                }
            }

            return profile;
        }
    }
}
