/*
 * Serves the list-transfer pages over HTTP by dispatching on the request's Type value. Tree and
 * URL-check requests return JSON built by the SiteTreeService and UrlFormatCheckService
 * singletons. Clipboard paste and item duplicate requests build a Profile from the current
 * SharePoint context and stored transfer settings, hand it to ItemCopyHandler, and report the
 * outcome. Both paths share ProgressManager entries keyed by a Guid, which the Progress and
 * CancelProgress requests later read, cancel or delete. Because IsReusable is true, the jss
 * serializer field is shared by every request one handler instance serves.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web;
using System.Collections;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.ListTransfer.Pages
{
    using System.Web.Script.Serialization;
    using ElriFen.ListTransfer.Data;
    using ElriFen.ListTransfer.Excep;
    using ElriFen.ListTransfer.ItemCopy;
    using ElriFen.ListTransfer.ItemCopy.Model;
    using ElriFen.ListTransfer.Progress;
    using ElriFen.ListTransfer.Service;
    using ElriFen.ListTransfer.Resource;
    using Microsoft.SharePoint.Taxonomy;
    using ElriFen.ListTransfer.Foundation.Log;

    public class ListTransferHandler : IHttpHandler
    {
        #region IHttpHandler Members

        /// <summary>
        /// Returning true lets ASP.NET reuse one instance across requests, so instance fields such
        /// as jss must hold no per-request data.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return true;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            // Type comes from the combined Request collection (query string, form, cookies or
            // server variables), while the other parameters below are read only from the query
            // string.
            var type = context.Request["Type"];
            if ("Progress".Equals(type, StringComparison.OrdinalIgnoreCase))
            {
                // new Guid throws if ProgressId is missing or not a Guid, so a malformed poll
                // fails before any progress lookup.
                var progressIdStr = context.Request.QueryString["ProgressId"];
                context.Response.Write(this.Progress(new Guid(progressIdStr)));
            }
            else if ("CancelProgress".Equals(type, StringComparison.OrdinalIgnoreCase))
            {
                var progressIdStr = context.Request.QueryString["ProgressId"];
                // Cancelling only raises a flag on the stored progress entry and writes no
                // response body.
                CancelProgress(new Guid(progressIdStr));
            }
            else if ("duplicateitem".Equals(type, StringComparison.OrdinalIgnoreCase))
            {
                DuplicateItem(context);
            }
            else if ("CopyToClipBoard".Equals(type, StringComparison.OrdinalIgnoreCase))
            {
                // The CopyToClipBoard type runs the paste, which reads the item set from a cookie
                // rather than from this request's parameters.
                PasteFromClipBoard();
            }
            else
            {
                // Every remaining type, even one matching no branch below, first resolves
                // SourceList as a Guid in the current web, so that parameter must be present and
                // valid.
                var url = context.Request.QueryString["url"];
                var sourceListId = context.Request.QueryString["SourceList"];
                SPWeb web = SPContext.Current.Web;
                SPList sourceList = web.Lists[new Guid(sourceListId)];

                if ("Site".Equals(type, StringComparison.OrdinalIgnoreCase))
                {
                    TreeNode node = SiteTreeService.Instance.GetTreeWebAndList(url, sourceList);
                    context.Response.Write(jss.Serialize(node));
                }
                else if ("Web".Equals(type, StringComparison.OrdinalIgnoreCase))
                {
                    List<TreeNode> nodes = SiteTreeService.Instance.GetTreeSubWebAndList(url, sourceList);
                    context.Response.Write(jss.Serialize(nodes));
                }
                else if ("List".Equals(type, StringComparison.OrdinalIgnoreCase))
                {
                    List<TreeNode> nodes = SiteTreeService.Instance.GetTreeSubList(url);
                    context.Response.Write(jss.Serialize(nodes));
                }
                else if ("Folder".Equals(type, StringComparison.OrdinalIgnoreCase))
                {
                    // Folder requests use the same GetTreeSubList call as List requests, so both
                    // return the same node list for a given url.
                    List<TreeNode> nodes = SiteTreeService.Instance.GetTreeSubList(url);
                    context.Response.Write(jss.Serialize(nodes));
                }
                else if ("ColumnMapping".Equals(type, StringComparison.OrdinalIgnoreCase))
                {
                    string targetList = context.Request.QueryString["targetList"];
                    string columnMappingInfo = GetColumnMappingInfo(sourceList, targetList);
                    context.Response.Write(columnMappingInfo);
                }
                else if ("CheckUrl".Equals(type, StringComparison.OrdinalIgnoreCase))
                {
                    string rootFolder = context.Request.QueryString["RootFolder"];
                    context.Response.Write(this.CheckUrl(url, sourceList, rootFolder));
                }

            }
        }

        /// <summary>
        /// Paste clipboard operation methods.
        /// </summary>
        private void PasteFromClipBoard()
        {
            // The cookie holds "||"-separated fields: the source site URL, the source list Guid,
            // the operation ("Move" means move, anything else copies), and the item IDs.
            string cookieValue = HttpUtility.UrlDecode(HttpContext.Current.Request.Cookies["copyToClipBoardCookie"].Value);
            string rootFolder = HttpContext.Current.Request["RootFolder"];
            // The current flag is saved so the finally block can restore it whatever happens in
            // the paste.
            bool catchAccessDeniedException = SPSecurity.CatchAccessDeniedException;
            try
            {
                // With the flag off, an access-denied failure is thrown as an exception instead of
                // redirecting to the access-denied page, so the catch below can return it as a
                // JSON message.
                SPSecurity.CatchAccessDeniedException = false;
                // An empty cookie value skips all work, and the response ends with an empty body.
                if (!string.IsNullOrEmpty(cookieValue))
                {
                    string[] parms = cookieValue.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                    // The assert checks that all four fields exist, but it only runs in debug
                    // builds.
                    Debug.Assert(parms.Length > 3);
                    // The source site and web are opened from the cookie URL and disposed here,
                    // because the source may be a different site collection from the current
                    // context.
                    using (SPSite sourceSite = new SPSite(parms[0]))
                    {
                        using (SPWeb sourceWeb = sourceSite.OpenWeb())
                        {
                            var settings = ListTransferSettingsManager.Current.GetSettings(SPContext.Current.Web.ID, SPContext.Current.Site.ID);

                            bool isMove = false;
                            isMove = (parms[2].Equals("Move", StringComparison.OrdinalIgnoreCase));
                            // CanPaste refuses a paste whose first item already sits in the target
                            // folder of the same list.
                            if (CanPaste(parms, sourceWeb))
                            {
                                Profile profile = CreateProfile(sourceSite, sourceWeb, sourceWeb.Lists[new Guid(parms[1])], rootFolder, settings, isMove);
                                ItemCopyHandler handler = new ItemCopyHandler(profile, parms[3]);
                                handler.Copy();
                                string resultMsg = string.Empty;
                                // The report is read after Copy returns, so the counts reflect the
                                // finished transfer stored under profile.ProgressId.
                                resultMsg = GetErrorReport(profile);

                                // The client gets the progress Id with the summary so it can poll
                                // or release the same progress entry.
                                var result = new
                                {
                                    Id = profile.ProgressId,
                                    ResultMsg = resultMsg
                                };
                                var serializer = new JavaScriptSerializer();
                                HttpContext.Current.Response.Write(serializer.Serialize(result));
                            }
                            else
                            {
                                var msg = new
                                {
                                    Message = ElriFenListTransferRes.Error_PasteToSameList,
                                    IgnorePopup = true
                                };
                                JavaScriptSerializer serializer = new JavaScriptSerializer();
                                HttpContext.Current.Response.Write(serializer.Serialize(msg));
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure, including access denied, is returned only as its message text, with
                // no progress Id.
                var msg = new
                {
                    Message = ex.Message
                };
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                HttpContext.Current.Response.Write(serializer.Serialize(msg));
            }
            finally
            {
                SPSecurity.CatchAccessDeniedException = catchAccessDeniedException;
            }
            // Response.End sits outside the try block, so the ThreadAbortException it raises is
            // not turned into an error message.
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// Judge you can paste files in the destination folder
        /// </summary>
        /// <param name="parms"></param>
        /// <param name="sourceWeb"></param>
        /// <returns></returns>
        private static bool CanPaste(string[] parms, SPWeb sourceWeb)
        {
            // The check runs only when the source list is the list of the current context; pasting
            // into any other list is always allowed.
            var sourceList = sourceWeb.Lists[new Guid(parms[1])];
            string rootFolder = HttpContext.Current.Request["RootFolder"];
            bool result = true;
            if (sourceList.ID == SPContext.Current.ListId)
            {
                // The target is the list root unless RootFolder names a folder.
                var targetFolder = SPContext.Current.List.RootFolder;
                if (!string.IsNullOrEmpty(rootFolder))
                {
                    targetFolder = SPContext.Current.Web.GetFolder(rootFolder);
                }                
                string[] sourceItems = parms[3].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                // Only the first item ID is checked. Example: item 7 lives in /Docs/A and
                // RootFolder is /Docs/A, so both parent folders share a UniqueId and the result is
                // false.
                var sourceItemId = sourceItems[0];
                var item = sourceList.GetItemById(int.Parse(sourceItemId));
                if (item.File != null)
                {
                    if (targetFolder.UniqueId == item.File.ParentFolder.UniqueId)
                    {
                        result = false;
                    }
                }
                else if (item.Folder != null)
                {
                    if (targetFolder.UniqueId == item.Folder.ParentFolder.UniqueId)
                    {
                        result = false;
                    }
                }         
            }
            return result;
        }


        /// <summary>
        /// Get the result of copying files to the destination library.
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        private string GetErrorReport(Profile profile)
        {
            string resultMsg = string.Empty;
            var progress = ProgressManager.Instance.GetProgress().Get(profile.ProgressId);
            int error = 0;
            if (profile.DeleteSourceItem)
            {
                // A move counts every message that is not SKIP as a failure, while a copy counts
                // only ERROR messages.
                error = progress.Messages.FindAll(m => m.Level != LogSeverity.SKIP).Count;
            }
            else
            {
                error = progress.Messages.FindAll(m => m.Level == LogSeverity.ERROR).Count;
            }
            // Example: TotalUploadFile 5 with 2 counted messages gives succeeded 3, and the format
            // string receives 3 and 2.
            int succeeded = progress.TotalUploadFile - error;
            if (profile.DeleteSourceItem)
            {
                if (error > 0)
                {
                    resultMsg = string.Format(ElriFenListTransferRes.Message_PasteMoveWithError, succeeded, error);
                }
                else if (succeeded > 0)
                {
                    resultMsg = ElriFenListTransferRes.Message_PasteMove;
                }
                else
                {
                    // With no failures and nothing succeeded, for instance when TotalUploadFile is
                    // 0, the raw progress status text is returned.
                    resultMsg = progress.Status;
                }            
            }
            else
            {
                if (error > 0)
                {
                    resultMsg = string.Format(ElriFenListTransferRes.Message_PasteWithError, succeeded, error);
                }
                else if (succeeded > 0)
                {
                    resultMsg = ElriFenListTransferRes.Message_PastedSuccess;
                }
                else
                {
                    resultMsg = progress.Status;
                }
            }

            return resultMsg;
        }

        /// <summary>
        /// Handle duplicate operation
        /// </summary>
        /// <param name="context"></param>
        private void DuplicateItem(HttpContext context)
        {
            // The list and item come from the combined Request collection, and the current folder
            // is used as both the source and the target.
            var sourceListId = context.Request["list"];
            var itemId = context.Request["id"];
            var currentFolderUrl = context.Request["RootFolder"];
            SPSite site = SPContext.Current.Site;
            SPWeb web = SPContext.Current.Web;
            SPList list = web.Lists[new Guid(sourceListId)];
            if (list != null)
            {
                var settings = ListTransferSettingsManager.Current.GetSettings(web.ID, site.ID);

                Profile profile = CreateProfile(site, web, list, currentFolderUrl, settings);
                // Duplicates always copy version history, whatever the SyncVersionCopy setting put
                // into the profile.
                profile.SyncVersion = true;

                // A fresh progress entry expecting one file serves as the copy logger, and it is
                // separate from the ProgressId set in the profile.
                var progressData = ProgressManager.Instance.GetProgress().New(Guid.NewGuid());
                progressData.TotalUploadFile = 1;
                profile.Logger = progressData;

                if (profile != null)
                {
                    if (this.HasPermissionToDuplicate(web, list, profile))
                    {
                        using (ItemCopyHandler handler = new ItemCopyHandler(profile, itemId))
                        {
                            try
                            {
                                var targetItemId = handler.DuplicateItem();

                                // The JSON is built by hand; the doubled braces are literal braces
                                // in the format string, and the message is the list's edit form
                                // URL with the new item ID appended.
                                string output = string.Format("{{\"result\":\"OK\", \"message\":\"{0}?ID={1}\"}}", list.DefaultEditFormUrl, targetItemId.ToString());
                                context.Response.Write(output);
                            }
                            catch (SPDuplicateValuesFoundException)
                            {
                                string output = string.Format("{{\"result\":\"Error\", \"message\":\"{0}\"}}", ElriFenListTransferRes.DuplicateFailedDueToUniqueValue);
                                context.Response.Write(output);
                            }
                        }
                    }
                    else
                    {
                        string output = string.Format("{{\"result\":\"Error\", \"message\":\"{0}\"}}", ElriFenListTransferRes.DuplicateFailedDueToPermission);
                        context.Response.Write(output);
                    }
                }
            }
            else
            {
                string output = string.Format("{{\"result\":\"Error\", \"message\":\"{0}\"}}", ElriFenListTransferRes.DuplicateFailed);
                context.Response.Write(output);
            }
        }

        private bool HasPermissionToDuplicate(SPWeb web,SPList list, Profile copySetting)
        {
            // SourceListFolderUrl is web-relative with a leading slash, so the comparison with "/"
            // plus the root folder's URL detects that the item is at the list root, where
            // list-level permissions apply.
            if (copySetting.SourceListFolderUrl.Equals("/" + list.RootFolder.Url))
            {
                return list.DoesUserHavePermissions(SPBasePermissions.AddListItems | SPBasePermissions.EditListItems);                      
            }
            else
            {
                // Below the root, the folder's permissions are checked instead. Example: web
                // /sites/a with folder /Docs/Sub gives /sites/a/Docs/Sub, while a root web keeps
                // /Docs/Sub as it is.
                var folderUrl = web.ServerRelativeUrl == "/" ? copySetting.SourceListFolderUrl : web.ServerRelativeUrl + copySetting.SourceListFolderUrl;
                var folder = web.GetFolder(folderUrl);
                // Both branches require the add and edit item permissions together.
                return folder.Item.DoesUserHavePermissions(SPBasePermissions.AddListItems | SPBasePermissions.EditListItems);
            }
        }

        /// <summary>
        /// Create the profile instance which is used to handle the copy request.
        /// </summary>
        /// <param name="site"></param>
        /// <param name="web"></param>
        /// <param name="list"></param>
        /// <param name="currentFolderUrl"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        private Profile CreateProfile(SPSite site, SPWeb web, SPList list, string currentFolderUrl, ListTransferSettings settings)
        {
            //Process the current folder url for the source,  In the SharePoint enviroment, folder url is relative, exactly it looks like /SiteURL/LibraryURL.
            //If the web is a subsite, the serverrelativeurl of a web may be /SiteURL, not empty. 
            //So we need server relative url to process.
            if (!string.IsNullOrEmpty(currentFolderUrl))
            {
                // Example: for web /sites/a, RootFolder "%2Fsites%2Fa%2FDocs%2FSub" decodes to
                // /sites/a/Docs/Sub. Because that contains the web URL, the first 8 characters are
                // removed, leaving /Docs/Sub.
                currentFolderUrl = HttpUtility.UrlDecode(currentFolderUrl);
                if (web.ServerRelativeUrl != "/" && currentFolderUrl.IndexOf(web.ServerRelativeUrl) >= 0)
                {
                    currentFolderUrl = currentFolderUrl.Substring(web.ServerRelativeUrl.Length);
                }
            }
            else
            {
                // Without a folder, the list root's web-relative URL, such as Docs, is used, and
                // the next step makes it /Docs.
                currentFolderUrl = list.RootFolder.Url;
            }

            if (!currentFolderUrl.StartsWith("/"))
            {
                currentFolderUrl = "/" + currentFolderUrl;
            }

            Profile profile = new Profile();
            SPList sourceList = list;
            // Source and target are the same list, because a duplicate stays beside its original.
            SPList targetList = list;

            //Basic attributes
            profile.CurrentUserToken = web.CurrentUser.UserToken;
            profile.ID = Guid.NewGuid();

            //Target Attributes
            profile.TargetSiteId = site.ID;
            profile.TargetWebId = web.ID;
            profile.TargetListRelativeUrl = targetList.RootFolder.ServerRelativeUrl;
            // Joining the web's absolute URL with the web-relative folder relies on the leading
            // slash added above.
            profile.TargetListFolderAbsoluteUrl = web.Url + currentFolderUrl;
            // Overwrite stays off and AddSuffixForTitle is on, so the copy lands next to the
            // original instead of replacing it.
            profile.Overwrite = false;

            //Source Attributes
            profile.SourceSiteId = site.ID;
            profile.SourceWebId = web.ID;
            profile.SourceListRelativeUrl = sourceList.RootFolder.ServerRelativeUrl;    //Library's Relative URL between source and target is the same in duplicate.
            profile.SourceListFolderUrl = currentFolderUrl;

            //Functionality
            profile.SyncVersion = settings.SyncVersionCopy;

            //Filters
            profile.Enabled = true;
            profile.IsCurrentSite = true;
            profile.Name = string.Empty;

            //Other Options
            profile.PermissionAction = settings.SyncPermissionCopy ? PermissionAction.Sync : PermissionAction.None;
            profile.SyncMetaData = settings.SyncMetaDataCopy;
            profile.SyncAttach = settings.SyncAttachmentsCopy;
            profile.SyncFolder = true;
            profile.ProgressId = Guid.NewGuid();
            profile.CurrentLoginUser = web.CurrentUser.LoginName;
            profile.DeleteSourceItem = false;
            profile.AddSuffixForTitle = true;
            profile.ColumnMappings = new List<ColumnMap>();

            //Get the column mapping automatically.
            List<ColumnMap> defaultColumnMap = new List<ColumnMap>();
            ColumnMapping.ColumnMappingDataProvider columnMappingDataProvider = new ColumnMapping.ColumnMappingDataProvider(sourceList, targetList);
            // The automatic mapping pairs columns that have the same title and type in both lists.
            defaultColumnMap = columnMappingDataProvider.GetColumnsWithSameTitleAndType();

            //Add Metadata columns that will not been auto-generated at target list webpart.
            if (profile.SyncMetaData)
            {
                // When metadata is synced, the created and modified dates and their users are
                // mapped explicitly, because the same-title-and-type mapping does not produce
                // them.
                defaultColumnMap.Add(new ColumnMap() { ID = Guid.NewGuid(), Reversible = false, SourceInternalName = "Created", TargetInternalName = "Created" });
                defaultColumnMap.Add(new ColumnMap() { ID = Guid.NewGuid(), Reversible = false, SourceInternalName = "Author", TargetInternalName = "Author" });
                defaultColumnMap.Add(new ColumnMap() { ID = Guid.NewGuid(), Reversible = false, SourceInternalName = "Modified", TargetInternalName = "Modified" });
                defaultColumnMap.Add(new ColumnMap() { ID = Guid.NewGuid(), Reversible = false, SourceInternalName = "Editor", TargetInternalName = "Editor" });
            }

            profile.ColumnMappings = defaultColumnMap;

            return profile;
        }

        private Profile CreateProfile(SPSite sourceSite, SPWeb sourceWeb, SPList sourceList, string currentFolderUrl, ListTransferSettings settings, bool isMove)
        {
            Profile profile = new Profile();

            //Target Attributes
            SPFolder targetFolder = SPContext.Current.List.RootFolder;
            // A RootFolder that resolves to a folder in another list falls back to the current
            // list's root, so a paste always targets the current context list.
            if (!string.IsNullOrEmpty(currentFolderUrl))
            {
                targetFolder = SPContext.Current.Web.GetFolder(currentFolderUrl);
                if (targetFolder.ParentListId != SPContext.Current.ListId)
                {
                    targetFolder = SPContext.Current.List.RootFolder;
                }
            }
            // The assert checks that the folder exists only in debug builds; release builds go on
            // with the folder as resolved.
            Debug.Assert(targetFolder.Exists);
            SPList targetList = SPContext.Current.List;

            //Basic attributes
            profile.CurrentUserToken = SPContext.Current.Web.CurrentUser.UserToken;
            profile.ID = Guid.NewGuid();

            //Target
            profile.TargetSiteId = SPContext.Current.Site.ID;
            profile.TargetWebId = SPContext.Current.Web.ID;
            profile.TargetListRelativeUrl = targetList.RootFolder.ServerRelativeUrl;
            // Both target folder URL properties get the folder's server-relative URL.
            profile.TargetListFolderAbsoluteUrl = targetFolder.ServerRelativeUrl;

            profile.TargetListFolderServerRelativeUrl = targetFolder.ServerRelativeUrl;
            // A paste overwrites existing target files, unlike a duplicate.
            profile.Overwrite = true;

            //Source
            profile.SourceSiteId = sourceSite.ID;
            profile.SourceWebId = sourceWeb.ID;
            profile.SourceListRelativeUrl = sourceList.RootFolder.ServerRelativeUrl;

            //Functionality
            profile.SyncVersion = isMove ? settings.SyncVersionMove : settings.SyncVersionCopy;

            //Filters
            profile.Enabled = true;
            // IsCurrentSite compares web IDs, so a source in another web of the same site
            // collection counts as not current.
            profile.IsCurrentSite = (SPContext.Current.Web.ID == sourceWeb.ID);
            profile.Name = string.Empty;

            //Other Options
            profile.PermissionAction = (isMove ? settings.SyncPermissionMove : settings.SyncPermissionCopy) ? PermissionAction.Sync : PermissionAction.None;
            profile.SyncMetaData = isMove ? settings.SyncMetaDataMove : settings.SyncMetaDataCopy;
            profile.SyncAttach = isMove ? settings.SyncAttachmentsMove : settings.SyncAttachmentsCopy;
            profile.SyncFolder = true;
            profile.ProgressId = Guid.NewGuid();
            profile.CurrentLoginUser = SPContext.Current.Web.CurrentUser.ToString();
            // A move is expressed as a copy that deletes the source item, which GetErrorReport
            // also uses to choose its counting rule.
            profile.DeleteSourceItem = isMove;
            profile.ColumnMappings = new List<ColumnMap>();

            //Get the columnmapping automatically.
            List<ColumnMap> defaultColumnMap = new List<ColumnMap>();
            ColumnMapping.ColumnMappingDataProvider columnMappingDataProvider = new ColumnMapping.ColumnMappingDataProvider(sourceList, targetList);
            defaultColumnMap = columnMappingDataProvider.GetColumnsWithSameTitleAndType();

            //Special logic for xslink.
            if (sourceSite.ID != SPContext.Current.Site.ID)
            {
                profile.SyncMetaData = false;
                profile.PermissionAction = PermissionAction.None;
            }

            //Add Metadata columns that will not been auto-generated at target list webpart.
            if (profile.SyncMetaData)
            {
                defaultColumnMap.Add(new ColumnMap() { ID = Guid.NewGuid(), Reversible = false, SourceInternalName = "Created", TargetInternalName = "Created" });
                defaultColumnMap.Add(new ColumnMap() { ID = Guid.NewGuid(), Reversible = false, SourceInternalName = "Author", TargetInternalName = "Author" });
                defaultColumnMap.Add(new ColumnMap() { ID = Guid.NewGuid(), Reversible = false, SourceInternalName = "Modified", TargetInternalName = "Modified" });
                defaultColumnMap.Add(new ColumnMap() { ID = Guid.NewGuid(), Reversible = false, SourceInternalName = "Editor", TargetInternalName = "Editor" });
            }



            profile.ColumnMappings = defaultColumnMap;

            return profile;
        }

        private JavaScriptSerializer jss = new JavaScriptSerializer();

        private string CheckUrl(string url, SPList sourceList, string rootFolder)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            bool catchAccessDeniedException = SPSecurity.CatchAccessDeniedException;
            SPSecurity.CatchAccessDeniedException = false;
            try
            {
                UrlFormatCheckService service = UrlFormatCheckService.Instance;
                CheckUrlData data = service.CheckUrlFormat(url, sourceList, rootFolder);
                if (string.IsNullOrEmpty(data.Result))
                {
                    result.Add("status", "error");
                    result.Add("message", ElriFenListTransferRes.CheckUrl_UnknowError);
                }
                else
                {
                    result.Add("status", "success");
                    result.Add("url", data.Result);
                    result.Add("samesite", data.IsSameSite ? "true" : "false");
                }
            }
            catch (UnauthorizedAccessException)
            {
                result.Add("status", "error");
                result.Add("message", ElriFenListTransferRes.CheckUrl_AccessDenied);
            }
            catch (ListMatchException exp)
            {
                result.Add("status", "error");
                result.Add("message", exp.Message);
            }
            catch (Exception)
            {
                result.Add("status", "error");
                result.Add("message", ElriFenListTransferRes.CheckUrl_Invalid);
            }
            finally
            {
                SPSecurity.CatchAccessDeniedException = catchAccessDeniedException;
            }
            return jss.Serialize(result);
        }

        private string GetColumnMappingInfo(SPList sourceList, string targetListUrl)
        {
            // The target site and web are opened from the target URL and disposed after the JSON
            // is built.
            using (SPSite site = new SPSite(targetListUrl))
            {
                using (SPWeb web = site.OpenWeb())
                {
                    SPFolder targetFolder = web.GetFolder(targetListUrl);
                    if (targetFolder == null)
                    {
                        return string.Empty;
                    }

                    // The target list is found through the folder's parent list ID, so
                    // targetListUrl may point at any folder inside the list.
                    SPList targetList = web.Lists[targetFolder.ParentListId];

                    ColumnMapping.ColumnMappingDataProvider adp = new ColumnMapping.ColumnMappingDataProvider(sourceList, targetList);

                    ElriFen.Core.SerializableDictionary<string, IEnumerable<ItemCopy.Model.Column>> targetFields = new Core.SerializableDictionary<string, IEnumerable<ItemCopy.Model.Column>>();
                    IEnumerable<ItemCopy.Model.Column> sourceFields = adp.GetSourceFields();

                    if (sourceFields != null)
                    {
                        foreach (ItemCopy.Model.Column field in sourceFields)
                        {
                            // Internal names are dictionary keys, so when a name repeats, only its
                            // first source field gets target candidates.
                            if (!targetFields.ContainsKey(field.InternalName))
                            {
                                targetFields.Add(field.InternalName, adp.GetValidateTargetField(field.InternalName));
                            }
                        }
                    }

                    IEnumerable<ColumnMap> defaultColumnMapping = adp.GetDefaultColumnMapping();


                    // InSameSite compares the current site collection with the target site
                    // collection.
                    var result = new
                    {
                        InSameSite = (SPContext.Current.Site.ID == site.ID),
                        TargetFields = targetFields,
                        DefaultColumnMapping = defaultColumnMapping,
                        SourceFields = sourceFields,
                        AllowReverseMapping = targetList.DoesUserHavePermissions(SPBasePermissions.FullMask),
                        AllowManagePermission = targetList.DoesUserHavePermissions(SPBasePermissions.ManagePermissions)
                    };

                    return jss.Serialize(result);
                }
            }
        }

        public string Progress(Guid progressId)
        {
            var progress = ProgressManager.Instance.GetProgress();

            var progressData = progress.Get(progressId);

            // A completed entry is deleted as it is read, so the client sees the finished state
            // once and any later poll finds nothing under that Id.
            if (progressData != null && progressData.Complete)
            {
                progress.Delete(progressData.Id);
            }

            // progressData was fetched before the delete, so the final state is still serialized.
            return jss.Serialize(progressData);
        }

        private void CancelProgress(Guid progressId)
        {
            var progress = ProgressManager.Instance.GetProgress();

            var progressData = progress.Get(progressId);

            // An unknown or already deleted Id is ignored; otherwise the Cancel flag is set on the
            // stored entry.
            if (progressData != null)
            {
                progressData.Cancel = true;
            }
        }

        #endregion
    }
}
