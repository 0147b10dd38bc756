/*
 * Declares a contract that turns the permissions of a web, list, folder or document set into a
 * ScopePermissionPersistance object and applies such an object to a scope of the same kind,
 * identified by site, web and item Guids.
 */
using System;

namespace ElriFen.PermissionTracking.SystemInterface.ExportImportModule
{
    public interface IPermissionExportImportManager
    {
        ScopePermissionPersistance ExportWebPermission(Guid siteId, Guid webId);

        ScopePermissionPersistance ExportListPermission(Guid siteId, Guid webId, Guid listId);

        ScopePermissionPersistance ExportFolderPermission(Guid siteId, Guid webId, Guid folderId);

        ScopePermissionPersistance ExportDocumentSetPermission(Guid siteId, Guid webId, Guid documentSetId);

        /// <summary>
        /// Import methods take a ScopePermissionPersistance, such as one an export method returned,
        /// together with an ImportType, and report the outcome as a Boolean.
        /// </summary>
        Boolean ImportWebPermission(Guid siteId, Guid webId, ImportType importType, ScopePermissionPersistance scopePermissionPersistance);

        Boolean ImportListPermission(Guid siteId, Guid webId, Guid listId, ImportType importType, ScopePermissionPersistance scopePermissionPersistance);

        Boolean ImportFolderPermission(Guid siteId, Guid webId, Guid folderId, ImportType importType, ScopePermissionPersistance scopePermissionPersistance);

        Boolean ImportDocumentSetPermission(Guid siteId, Guid webId, Guid documentSetId, ImportType importType, ScopePermissionPersistance scopePermissionPersistance);
    }
}
