/*
 * Import step for document sets. When the saved scope type is DocumentSet, the target row is
 * resolved to a FolderRow, and unmatched principals and permission levels are logged. Existing
 * permissions are then optionally reset, and matched permissions are applied as the
 * ExportImportOption allows. Finally, scope properties are created and partial matches are
 * recorded in the shared ImportResultInfo. Other scope types are forwarded to the successor.
 */
namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Import
{
    using System;
    using Microsoft.SharePoint;
    using ElriFen.PermissionTracking.BLL.Resources;
    using ElriFen.PermissionTracking.SystemInterface.Container;
    using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
    using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
    using ElriFen.PermissionTracking.SystemInterface.ScopeModule;

    /// <summary>
    /// Defines the DocumentSetImportPermissionSetHandler.
    /// </summary>
    internal class DocumentSetImportPermissionSetHandler : ImportPermissionSetHandler
    {
        /// <summary>
        /// Handles the request.
        /// </summary>
        /// <param name="importPermissionSetHandlerContext">The ImportPermissionSetHandlerContext instance.</param>
        /// <returns>A DataGridRow instance.</returns>
        public override DataGridRow HandleRequest(ImportPermissionSetHandlerContext importPermissionSetHandlerContext)
        {
            // This is kept as an int so it can be passed to CreateScopeProperties as the string
            // scope-type argument further down.
            int documentSetType = ((int)ScopeType.DocumentSet);
            if (importPermissionSetHandlerContext.ScopePermissionPersistance.ScopeType == ((int)ScopeType.DocumentSet))
            {
                // Here ItemJson holds a single target row, not an array as on export.
                DataGridRow dataGridRow = JavaScriptSerializer.Deserialize<DataGridRow>(importPermissionSetHandlerContext.ItemJson);
                bool isValid;
                // GetFolderRow reports through isValid whether the target folder could be
                // resolved. When it is false, every step below is skipped, but the row is still
                // returned.
                FolderRow currentFolderRow = this.GetFolderRow(dataGridRow.SiteId, dataGridRow.WebId, dataGridRow.Id, importPermissionSetHandlerContext.ImportResultInfo, out isValid);
                if (isValid == true)
                {
                    // This is read from the folder's ExternalStyle before any reset or grant, and
                    // it later decides whether scope properties are created.
                    string hasPermissionName = this.GetName(currentFolderRow.ExternalStyle);

                    // Under OnlyRemoveRepeating, unmatched principals and levels are neither
                    // logged nor counted against a full match.
                    if ((!CollectionHelper.IsEmpty(currentFolderRow.UnMatchedPrincipalProfiles)) && importPermissionSetHandlerContext.ExportImportOption != ExportImportOption.OnlyRemoveRepeating)
                    {
                        this.LogUnMatchedPrincipals(currentFolderRow.UnMatchedPrincipalProfiles, dataGridRow.Title, importPermissionSetHandlerContext, currentFolderRow.Url);
                        // A false IsFullMatch makes the folder's display title land in
                        // UnFullMatchedFolders at the end.
                        currentFolderRow.IsFullMatch = false;
                    }

                    if ((!CollectionHelper.IsEmpty(currentFolderRow.UnMatchedPermissionLevelProfiles)) && importPermissionSetHandlerContext.ExportImportOption != ExportImportOption.OnlyRemoveRepeating)
                    {
                        this.LogUnMatchedRoleDefinitions(currentFolderRow.UnMatchedPermissionLevelProfiles, dataGridRow.Title, importPermissionSetHandlerContext, currentFolderRow.Url);
                        currentFolderRow.IsFullMatch = false;
                    }

                    // ReplaceAll and OnlyRemoveRepeating call ResetPermissions before either apply
                    // step runs. Moving this below the grants would let the reset act on them.
                    if (importPermissionSetHandlerContext.ExportImportOption == ExportImportOption.ReplaceAll || importPermissionSetHandlerContext.ExportImportOption == ExportImportOption.OnlyRemoveRepeating)
                    {
                        this.ResetPermissions(currentFolderRow.SiteId, currentFolderRow.WebId, currentFolderRow.Id, currentFolderRow.Url, currentFolderRow.Title, importPermissionSetHandlerContext);
                    }

                    // Every option except OnlyMatchGroup applies all matched permissions, whether
                    // to users or to groups.
                    if (importPermissionSetHandlerContext.CanApplyPermission && importPermissionSetHandlerContext.ExportImportOption != ExportImportOption.OnlyMatchGroup)
                    {
                        foreach (var permission in currentFolderRow.MatchPermissions)
                        {
                            this.ApplyPermission(dataGridRow.SiteId, dataGridRow.WebId, dataGridRow.Id, permission, importPermissionSetHandlerContext, currentFolderRow.Url);
                        }
                    }

                    // OnlyMatchGroup re-applies a matched permission only for a group that already
                    // holds a role assignment on the folder. The folder must also have unique role
                    // assignments, and the permission level name must be non-empty. Users and
                    // groups absent from the folder get nothing.
                    if (importPermissionSetHandlerContext.CanApplyPermission && importPermissionSetHandlerContext.ExportImportOption == ExportImportOption.OnlyMatchGroup)
                    {
                        Guid webId = new Guid(currentFolderRow.WebId);
                        Guid siteId = new Guid(currentFolderRow.SiteId);
                        using (SPSite site = new SPSite(siteId))
                        {
                            using (SPWeb web = site.OpenWeb(webId))
                            {
                                SPFolder folder = web.GetFolder(new Guid(dataGridRow.Id));
                                if (folder.Item != null)
                                {
                                    if (folder.Item.HasUniqueRoleAssignments)
                                    {
                                        foreach (var matchGroup in currentFolderRow.MatchPermissions)
                                        {
                                            if (matchGroup.PrincipalInfo.SharePointPrincipalType == SharePointPrincipalType.GroupName)
                                            {
                                                // Login names are compared with exact,
                                                // case-sensitive equality, and ApplyPermission runs
                                                // once for each matching assignment.
                                                foreach (SPRoleAssignment roleAssignment in folder.Item.RoleAssignments)
                                                {
                                                    if (roleAssignment.Member.LoginName == matchGroup.PrincipalInfo.LoginName && !string.IsNullOrEmpty(matchGroup.PermissionLevelName))
                                                    {
                                                        this.ApplyPermission(dataGridRow.SiteId, dataGridRow.WebId, dataGridRow.Id, matchGroup, importPermissionSetHandlerContext, currentFolderRow.Url);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Properties are written for the SPFolder object type, with two "0" arguments
                    // and the document set type as a string. This is skipped when the computed
                    // permission name is NoPermission.
                    if (importPermissionSetHandlerContext.CanCreateProperties && hasPermissionName != PermissionName.NoPermission)
                    {
                        this.CreateScopeProperties(
                                         dataGridRow.SiteId,
                                         dataGridRow.WebId,
                                         dataGridRow.Id,
                                         currentFolderRow.GetPermissionLevelProfiles(),
                                         currentFolderRow.GetPrincipalProfiles(),
                                         (int)SPObjectType.SPFolder,
                                         currentFolderRow.Url,
                                         currentFolderRow.DisplayTitle,
                                         "0",
                                         "0",
                                         importPermissionSetHandlerContext,
                                         documentSetType.ToString());
                    }

                    // This runs after the unmatched checks so it sees the IsFullMatch value they
                    // set.
                    if (currentFolderRow.IsFullMatch == false)
                    {
                        importPermissionSetHandlerContext.ImportResultInfo.UnFullMatchedFolders.Add(currentFolderRow.DisplayTitle);
                    }
                }

                // The row is returned whether or not isValid was true, so callers get it even when
                // nothing was imported.
                return currentFolderRow;
            }

            // In the generated chain the successor of this handler is the item handler.
            return this.Successor.HandleRequest(importPermissionSetHandlerContext);
        }
    }
}
