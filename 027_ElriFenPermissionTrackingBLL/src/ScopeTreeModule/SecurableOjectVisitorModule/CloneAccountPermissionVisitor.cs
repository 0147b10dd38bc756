/*
 * Visits securable objects of a scope tree and clones one principal's permissions onto each web,
 * list, library, folder or document set it is given. For each visit it first advances the progress
 * counter of the user's ModifyPermisison task. It then describes the object as a grid row,
 * repoints the shared CloneAccountPermissionContext at it, and runs a newly built handler chain on
 * that context. Plain list items are not supported. Because one context is reused, state that
 * handlers set on it carries over from one visited object to the next.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.EnterpriseSolution.DAL.Entities.TaskModule;
using ElriFen.PermissionTracking.BLL.CloneAccountPermissionModule;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;

namespace ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule
{
    internal class CloneAccountPermissionVisitor : ISecurableObjectVisitor
    {
        public CloneAccountPermissionVisitor(CloneAccountPermissionContext cloneAccountPermissionContext, string userSid)
        {
            CloneAccountPermissionContext = cloneAccountPermissionContext;
            UserSid = userSid;
        }

        private CloneAccountPermissionContext CloneAccountPermissionContext { get; set; }

        private string UserSid { get; set; }

        #region Implementation of ISecurableObjectVisitor

        public void Visite(WebSecurableObject webSecurableObject)
        {
            // Progress is counted before the clone, so an object whose clone throws has still been
            // counted.
            UpdateProcessIndex();

            // The row records whether the web has unique permissions, as well as its site, its
            // zone and its own id, which serves as both Id and WebId.
            var spWeb = webSecurableObject.SPSecurableObject as SPWeb;
            var webRow = new WebRow
                             {
                                 HasUniquePermission = spWeb.HasUniqueRoleAssignments,
                                 Id = spWeb.ID.ToString(),
                                 ItemType = DataGridItemType.Web.ToString(),
                                 SiteId = spWeb.Site.ID.ToString(),
                                 UrlZone = spWeb.Site.Zone.ToString(),
                                 WebId = spWeb.ID.ToString()
                             };

            CloneAccountPermissionContext.UpdateContext(webRow, DataGridItemType.Web, spWeb);
            CloneAccountPermission();
        }

        public void Visite(ListSecurableObject listSecurableObject)
        {
            UpdateProcessIndex();

            var spList = listSecurableObject.SPSecurableObject as SPList;
            // Document libraries get their own item type and all other list bases count as List,
            // so the handler chain can tell them apart.
            var itemType = spList.BaseType == SPBaseType.DocumentLibrary
                               ? DataGridItemType.DocumentLibrary
                               : DataGridItemType.List;


            var listRow = new ListRow
                              {
                                  HasUniquePermission = spList.HasUniqueRoleAssignments,
                                  Id = spList.ID.ToString(),
                                  ItemType = itemType.ToString(),
                                  SiteId = spList.ParentWeb.Site.ID.ToString(),
                                  WebId = spList.ParentWeb.ID.ToString(),
                                  UrlZone = spList.ParentWeb.Site.Zone.ToString()
                              };

            CloneAccountPermissionContext.UpdateContext(listRow, itemType, spList);
            CloneAccountPermission();
        }

        public void Visite(FolderSecurableObject folderSecurableObject)
        {
            UpdateProcessIndex();

            var spListItem = folderSecurableObject.SPSecurableObject as SPListItem;
            // A folder whose ProgID contains "DocumentSet" (a case-sensitive match) is treated as
            // a document set; a null ProgID is treated as a plain folder.
            var itemType = ((spListItem.Folder.ProgID != null) &&
                            (spListItem.Folder.ProgID.IndexOf("DocumentSet") != -1))
                               ? DataGridItemType.DocumentSet
                               : DataGridItemType.Folder;


            var folderRow = new FolderRow
                                {
                                    HasUniquePermission = spListItem.HasUniqueRoleAssignments,
                                    Id = spListItem.Folder.UniqueId.ToString(),
                                    ItemType = itemType.ToString(),
                                    SiteId = spListItem.Web.Site.ID.ToString(),
                                    WebId = spListItem.Web.ID.ToString(),
                                    UrlZone = spListItem.Web.Site.Zone.ToString()
                                };

            CloneAccountPermissionContext.UpdateContext(folderRow, itemType, spListItem);
            CloneAccountPermission();
        }

        public void Visite(ItemSecurableObject itemSecurableObject)
        {
            // Item-level cloning is not handled; a visit to an item throws instead of being
            // skipped.
            throw new NotSupportedException();
        }

        #endregion

        private void CloneAccountPermission()
        {
            // A new chain is built on each visit; the clone state carried between visits lives
            // only in the shared context.
            var handler = CloneAccountPermissionHandlerChainGenerator.GenerateCloneAccountPermissionHandeler();
            handler.HandleRequest(CloneAccountPermissionContext);
        }

        /// <summary>
        /// Reads the task, adds one to its ProcessIndex and flushes it, giving one stored write per
        /// visited object; the user profile and the task must both exist, or a
        /// NullReferenceException follows.
        /// </summary>
        private void UpdateProcessIndex()
        {
            var userProfile = UserProfile.GetUserProfileBySid(UserSid);
            var task = userProfile.GetTaskByType(TaskType.ModifyPermisison);
            var processIndex = task.ProcessIndex;
            task.ProcessIndex = processIndex + 1;
            task.UpdateAndFlush();
        }
    }
}
