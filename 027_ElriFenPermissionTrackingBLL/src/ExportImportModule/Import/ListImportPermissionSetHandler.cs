/*
 * Imports stored permissions onto a list or document library and passes every other item type to
 * the next handler. It keeps the request's operation log, opens the site and web from the row's
 * ids, and finds the list by id. It then calls the shared ImportPermission with the list's title
 * as the scope and a Url built from the web Url and the root folder's path. Any lookup failure is
 * logged and thrown, and the request then returns no result.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;

namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Import
{
    class ListImportPermissionSetHandler : ImportPermissionSetHandler
    {
        #region IImportPermissionSetHandler Members

        public override string HandleRequest(ImportPermissionSetHandlerContext importPermissionSetHandlerContext)
        {
            if (importPermissionSetHandlerContext.ItemType == DataGridItemType.List ||
                importPermissionSetHandlerContext.ItemType == DataGridItemType.DocumentLibrary)
            {
                // This must be set before any lookup, or the lookup errors would not be logged.
                OperationLogInfo = importPermissionSetHandlerContext.OperationLogInfo;
                ListRow listRow = importPermissionSetHandlerContext.ItemRow as ListRow;
                ImportListPermission(
                    new Guid(listRow.SiteId),
                    new Guid(listRow.WebId),
                    new Guid(listRow.Id),
                    importPermissionSetHandlerContext.ImportType,
                    importPermissionSetHandlerContext.ScopePermissionPersistance,
                    listRow
                    );
                // This text is returned only after the import call returns. Failures show up as
                // exceptions, not as a different return value.
                return "Successfully";
            }
            return Successor.HandleRequest(importPermissionSetHandlerContext);
        }

        /// <summary>
        /// Returns true on every path that gets this far. A failure ends the method with an
        /// exception instead.
        /// </summary>
        private bool ImportListPermission(
            Guid siteId,
            Guid webId,
            Guid listId,
            ImportType importType,
            ScopePermissionPersistance scopePermissionPersistance,
            ListRow listRow)
        {
            // The site is opened in the Default zone, so the web's Url and the Url built from it
            // use that zone's address.
            using (SPSite site = GetSiteById(siteId, SPUrlZone.Default))
            using (SPWeb web = GetWebById(site, webId))
            {
                SPList list = GetListById(web, listId, listRow.Title);
                this.ImportPermission(
                    importType,
                    scopePermissionPersistance,
                    web,
                    list,
                    list.Title,
                    string.Format("{0}/{1}", web.Url, list.RootFolder.ServerRelativeUrl)
                    );
            }
            return true;
        }

        /// <summary>
        /// Only SPException is caught, logged and rethrown wrapped. Any other exception from the
        /// indexer passes through without a log entry.
        /// </summary>
        private SPList GetListById(SPWeb web, Guid listId, string listTitle)
        {
            SPList list = null;
            try
            {
                list = web.Lists[listId];
            }
            catch(SPException ex)
            {
                this.Log(
                    string.Empty,
                    listTitle,
                    string.Empty,
                    OperationResultType.Error,
                    string.Format(Resources.DomainResource.Log_InvalidListScope, listTitle));
                throw new Exception(
                    string.Format(Resources.DomainResource.Log_InvalidListScope, listTitle),
                    ex);
            }
            return list;
        }

        #endregion
    }
}
