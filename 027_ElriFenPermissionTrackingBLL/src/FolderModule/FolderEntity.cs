/*
 * Wraps one SharePoint folder, or a list's root folder, and exposes operations to read its
 * subfolders and change its permissions. It keeps only the site, web, list and folder ids plus the
 * URL zone. Each public member goes through InOpenWeb, which reopens the SPSite and SPWeb and
 * resolves CurrentFolder and a SecurableObjectEntity again. The member then runs its work while
 * that web is still open. The SharePoint objects held in the properties therefore belong to the
 * most recent InOpenWeb call, and they outlive the web that produced them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.PermissionTracking.BLL.SecurableObjectModule;
using ElriFen.SharePoint.Aop.WrapAttribute;

namespace ElriFen.PermissionTracking.BLL.FolderModule
{
    public class FolderEntity : IFolderEntity
    {
        public FolderEntity(Guid siteId, Guid webId, Guid listId, Guid folderId)
            : this( siteId, webId, listId, folderId, SPUrlZone.Default)
        {
        }

        /// <summary>
        /// The SPSite and SPWeb are disposed when the constructor returns; each member reopens
        /// them and resolves CurrentFolder and SecurableObject again while it runs.
        /// </summary>
        public FolderEntity(Guid siteId, Guid webId, Guid listId, Guid folderId, SPUrlZone urlZone)
        {
            SiteId = siteId;
            WebId = webId;
            ListId = listId;
            FolderId = folderId;
            UrlZone = urlZone;
            using (var site = new SPSite(siteId, urlZone))
            {
                using (var web = site.OpenWeb(webId))
                {
                    // A non-empty listId wins: the list's root folder is used and folderId is
                    // ignored. Only when listId is Guid.Empty is the folder looked up by folderId.
                    CurrentFolder = listId != Guid.Empty ? web.Lists[listId].RootFolder : web.GetFolder(folderId);
                    SecurableObject = new SecurableObjectEntity(web);
                }
            }
        }

        /// <summary>
        /// Reassigned by the constructor and by every InOpenWeb call. Between calls it refers to an
        /// object from a web that has already been disposed.
        /// </summary>
        private SPFolder CurrentFolder { get; set; }

        private SecurableObjectEntity SecurableObject { get; set; }

        private Guid SiteId { get; set; }

        private Guid WebId { get; set; }

        private Guid ListId { get; set; }

        private Guid FolderId { get; set; }

        private SPUrlZone UrlZone { get; set; }

        /// <summary>
        /// Opens the site with the stored zone and the web by id. It re-resolves CurrentFolder and
        /// SecurableObject with the same listId-first rule as the constructor, then runs the action
        /// inside both using blocks so the folder objects are usable during the action. The
        /// action's result is returned after both objects are disposed.
        /// </summary>
        private T InOpenWeb<T>(Func<T> action)
        {
            using (var site = new SPSite(SiteId, UrlZone))
            {
                using (var web = site.OpenWeb(WebId))
                {
                    CurrentFolder = ListId != Guid.Empty ? web.Lists[ListId].RootFolder : web.GetFolder(FolderId);
                    SecurableObject = new SecurableObjectEntity(web);
                    return action();
                }
            }
        }

        private void InOpenWeb(Action action)
        {
            // Adapts a void action to the generic overload by returning a dummy true that is
            // discarded.
            InOpenWeb(() => { action(); return true; });
        }

        #region IFolderEntity Members

        [NotThrowException]
        [LogException]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        public List<FolderInfo> GetChildFolders()
        {
            // Returns null when no folder was resolved. Otherwise it returns one FolderInfo per
            // immediate subfolder of CurrentFolder and does not recurse further.
            return InOpenWeb<List<FolderInfo>>(() =>
            {
            if (CurrentFolder == null)
            {
                return null;
            }

            // Subfolders without a list item are skipped, and this also guarantees that Item is
            // non-null when HasUniqueRoleAssignments is read. A folder counts as a document set
            // when its ProgID contains "DocumentSet"; a null ProgID falls through to Folder.
            return CurrentFolder.SubFolders.Cast<SPFolder>().
                Where(folder => folder.Item != null).
                Select(
                folder => new FolderInfo
                              {
                                  Name = folder.Name,
                                  Id = folder.UniqueId,
                                  SiteId = folder.ParentWeb.Site.ID,
                                  WebId = folder.ParentWeb.ID,
                                  ListId = folder.ParentListId,
                                  HasUniquePermission = folder.Item.HasUniqueRoleAssignments,
                                  FType = folder.ProgID != null && folder.ProgID.IndexOf("DocumentSet") != -1 ? FolderType.DocumentSet : FolderType.Folder,
                            UrlZone = folder.ParentWeb.Site.Zone.ToString()
                              }).ToList();
            });
        }

        [NotThrowException]
        [LogException]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
         public List<FolderInfo> GetListFirstLevelFolder()
         {
             // Builds its list from the immediate subfolders of CurrentFolder, with the same
             // filtering and mapping as GetChildFolders. When the entity was created with a list
             // id, that folder is the list's root folder.
             return InOpenWeb<List<FolderInfo>>(() =>
             {
             if (CurrentFolder == null)
             {
                 return null;
             }

             return CurrentFolder.SubFolders.Cast<SPFolder>().
                 Where(folder => folder.Item != null).
                 Select(
                 folder => new FolderInfo
                               {
                                   Name = folder.Name,
                                   Id = folder.UniqueId,
                                  SiteId = folder.ParentWeb.Site.ID,
                                  WebId = folder.ParentWeb.ID,
                                   ListId = folder.ParentListId,
                                   HasUniquePermission = folder.Item.HasUniqueRoleAssignments,
                                   FType = folder.ProgID != null && folder.ProgID.IndexOf("DocumentSet") != -1 ? FolderType.DocumentSet : FolderType.Folder,
                            UrlZone = folder.ParentWeb.Site.Zone.ToString()
                               }).ToList();
             });
         }

         [NotThrowException]
         [LogException]
         [ElevatePrivilege]
         [SPDoesNotCatchAccessDeniedException]
         public void BreakInheritance()
        {
            InOpenWeb(() =>
            {
            // Inheritance is broken only when the folder has a list item that still inherits, so a
            // repeated call does nothing.
            if (CurrentFolder.Item != null && !CurrentFolder.Item.HasUniqueRoleAssignments)
            {
                SecurableObject.BreakInheritance(CurrentFolder.Item);
            }   
            });
        }

        [NotThrowException]
        [LogException]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        public void InheritInheritance()
        {
            InOpenWeb(() =>
            {
            // Inheritance is restored only when the folder's item currently has unique
            // assignments; otherwise the call does nothing.
            if (CurrentFolder.Item != null && CurrentFolder.Item.HasUniqueRoleAssignments)
            {
                SecurableObject.InheritInheritance(CurrentFolder.Item);
            }
            });
        }

        [NotThrowException]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public void RemovePermission(bool removeFromGroup, bool removeDirectly, string[]logins)
        {
            InOpenWeb(() =>
            {
            if (CurrentFolder.Item != null)
            {
                // BreakInheritance is called before any removal and regardless of the two flags.
                // It is called even when both flags are false.
                SecurableObject.BreakInheritance(CurrentFolder.Item);
                if (removeDirectly)
                {
                    SecurableObject.RemoveUserPermission(CurrentFolder.Item, logins);
                }

                if (removeFromGroup)
                {
                    // Group removal receives only the logins, not the folder item. It is applied
                    // through the SecurableObjectEntity built on the reopened web.
                    SecurableObject.RemoveGroupsUserBelongsTo(logins);
                }
            }
            });
        }

        #endregion


    }
}
