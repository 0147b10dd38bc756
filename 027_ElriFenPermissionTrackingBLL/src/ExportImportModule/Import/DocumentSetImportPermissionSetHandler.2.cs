/*
 * Handles one link in an import chain: a request whose item type is DocumentSet has its
 * permissions imported onto that document set's folder item, and any other request is passed to
 * the successor. The FolderRow carried in the request gives the site, web and folder ids as
 * strings, which are parsed into Guids. The folder item is opened inside site and web scopes that
 * are disposed after the import. A folder that is missing or has no list item is logged as a
 * Failure and raises an SPException, which propagates out of HandleRequest.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;

namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Import
{
    internal class DocumentSetImportPermissionSetHandler : ImportPermissionSetHandler
    {
        public override string HandleRequest(ImportPermissionSetHandlerContext importPermissionSetHandlerContext)
        {
            if (importPermissionSetHandlerContext.ItemType == DataGridItemType.DocumentSet)
            {
                // Set before the import so that any logging done while importing refers to this
                // request's operation log.
                OperationLogInfo = importPermissionSetHandlerContext.OperationLogInfo;

                // The as-cast gives null for a row that is not a FolderRow; the Guid parsing that
                // follows then needs the SiteId, WebId and Id strings to be valid Guids.
                var folderRow = importPermissionSetHandlerContext.ItemRow as FolderRow;
                ImportDocumentSetPermission(new Guid(folderRow.SiteId), new Guid(folderRow.WebId),
                                            new Guid(folderRow.Id), importPermissionSetHandlerContext.ImportType,
                                            importPermissionSetHandlerContext.ScopePermissionPersistance, folderRow);

                // The bool returned by ImportDocumentSetPermission is not checked; failures reach
                // the caller only as exceptions.
                return "Successfully";
            }

            return Successor.HandleRequest(importPermissionSetHandlerContext);
        }

        private bool ImportDocumentSetPermission(Guid siteId, Guid webId, Guid folderId, ImportType importType,
                                                 ScopePermissionPersistance scopePermissionPersistance, FolderRow folderRow)
        {
            using (var spSite = GetSiteById(siteId, SPUrlZone.Default))
            {
                using (var spWeb = GetWebById(spSite, webId))
                {
                    var spListItem = GetFolderItemById(spWeb, folderId, folderRow.Title);
                    // The scope URL is built as web URL plus "/" plus the folder's URL, which
                    // SharePoint gives relative to the web.
                    ImportPermission(importType, scopePermissionPersistance, spWeb, spListItem, spListItem.Folder.Name,
                                     string.Format("{0}/{1}", spWeb.Url, spListItem.Folder.Url));
                }
            }

            return true;
        }

        private SPListItem GetFolderItemById(SPWeb web, Guid folderId, string scopeTitle)
        {
            SPListItem folderItem = null;

            var spFolder = web.GetFolder(folderId);
            // A folder without a list item cannot carry permissions of its own here, so it is
            // treated the same way as a folder that does not exist.
            if (spFolder.Exists && spFolder.Item != null)
            {
                folderItem = spFolder.Item;
            }
            else
            {
                // The failure is logged before throwing, so the log keeps an entry even though the
                // exception stops this request.
                Log(string.Empty, scopeTitle, string.Empty, OperationResultType.Failure,
                    string.Format(DomainResource.Log_InvalidFolderScope, scopeTitle));

                throw new SPException(string.Format(DomainResource.Log_InvalidFolderScope, scopeTitle));
            }

            return folderItem;
        }
    }
}
