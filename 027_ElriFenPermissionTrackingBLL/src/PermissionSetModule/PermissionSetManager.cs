/*
 * Lets a caller list, change and remove SharePoint role assignments on webs, lists, folders and
 * list items that are picked from a data grid and passed in as JSON. Each JSON object is wrapped
 * in an ItemRowAdapter, and its ItemType chooses how the matching securable object is found. Reads
 * turn role assignments into PermissionSet rows for the grid. Edits and deletes first make the
 * object's assignments unique with BreakInheritance, fetch the object again, then replace or
 * remove one principal's permission levels. Every step records a detail entry in the shared
 * LogDetails, which InitLogInfo must create before any lookup helper or Log runs and which
 * SaveLogInfo stores at the end.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.SharePoint;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.PermissionTracking.BLL.ChangeInheritanceModule;
using ElriFen.PermissionTracking.BLL.ItemRowAdapterModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface;
using ElriFen.PermissionTracking.SystemInterface.GridLayoutModule;
using ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule;
using ElriFen.PermissionTracking.SystemInterface.PermissionSetModule;
using ElriFen.PermissionTracking.SystemInterface.ViewPermissionModule;
using ElriFen.SharePoint.Aop.WrapAttribute;
using System.Web.Script.Serialization;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using EntitiesLog = ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;

#endregion

namespace ElriFen.PermissionTracking.BLL.PermissionSetModule
{
    /// <summary>
    ///   Permission set manager.
    /// </summary>
    public class PermissionSetManager : IPermissionSetManager
    {
        /// <summary>
        ///   Gets or sets the java script serializer.
        /// </summary>
        /// <value>
        ///   The java script serializer.
        /// </value>
        private JavaScriptSerializer JavaScriptSerializer { get; set; }

        /// <summary>
        ///   Gets or sets the log details.
        /// </summary>
        /// <value>
        ///   The log details.
        /// </value>
        private EntitiesLog.OperationLogInfo LogDetails { get; set; }

        /// <summary>
        /// Builds the one serializer that every public entry point uses to read its JSON argument.
        /// </summary>
        public PermissionSetManager()
        {
            // MaxJsonLength at Int32.MaxValue stops large grid selections from hitting the
            // serializer's size limit, and RecursionLimit 100 caps how deeply nested the parsed
            // JSON may be.
            this.JavaScriptSerializer = new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue, RecursionLimit = 100 };
        }

        /// <summary>
        /// Gets the permission sets.
        /// </summary>
        /// <param name="items">The items.</param>
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        public ViewPermisionDTO GetPermissionSets(string items)
        {
            // Collects the permission sets of every selected row into one flat list, in input
            // order.
            List<PermissionSet> permissionSets = new List<PermissionSet>();
            // The JSON must be an array. Each element comes back as a dictionary when it is a JSON
            // object, and any element that is not an object is skipped.
            foreach (object item in this.JavaScriptSerializer.Deserialize<List<object>>(items))
            {
                Dictionary<string, object> itemTodictionary = item as Dictionary<string, object>;
                if (itemTodictionary != null)
                {
                    var itemRowAdapter = new ItemRowAdapter(itemTodictionary);
                    // The adapter decides ItemType and the typed row, and that decides where the
                    // role assignments are read from.
                    permissionSets.AddRange(this.GetSecurableObjectPermissionSets(itemRowAdapter));
                }
            }
            // The fixed column layout goes back with the rows, so the grid knows which
            // PermissionSet properties to show.
            return new ViewPermisionDTO(permissionSets, GetGridLayouts());
        }

        /// <summary>
        /// Edits the permission sets.
        /// </summary>
        /// <param name="itemJson">The item json.</param>
        /// <param name="loginName">Name of the login.</param>
        /// <param name="permissionLevel">The permission level.</param>
        /// <param name="sid">The sid.</param>
        /// <param name="isSPGroup">if set to <c>true</c> [is SP group].</param>
        [LogException]
        [NotThrowException]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        public int EditPermissionSets(string itemJson, string loginName, List<PermissionLevelInfo> permissionLevel, string sid, bool isSPGroup)
        {
            // Only the first element of the array is acted on. An empty array makes the index
            // below throw.
            List<object> itemObjects = this.JavaScriptSerializer.Deserialize<List<object>>(itemJson);
            Dictionary<string, object> itemObjectJson = itemObjects[0] as Dictionary<string, object>;
            // This must run before any GetSP* helper, because those helpers add failure details to
            // LogDetails.
            this.InitLogInfo(sid, EntitiesLog.OperationLogType.EditPermission);
            if (itemObjectJson != null)
            {
                var itemRowAdapter = new ItemRowAdapter(itemObjectJson);
                // Rows that are not DataGridRow skip all changes, but the log header is still
                // saved with no details.
                var item = itemRowAdapter.ItemRow as DataGridRow;
                if (item != null)
                {
                    switch (itemRowAdapter.ItemType)
                    {
                        case DataGridItemType.Portal:
                        case DataGridItemType.Site:
                            var site = itemRowAdapter.ItemRow as WebRow;
                            if (site == null)
                            {
                                break;
                            }
                            // For Portal, Guid.Empty is passed so GetSPWeb returns the site's
                            // RootWeb. For Site, the web is opened by its own WebId.
                            var web = this.GetSPWeb(new Guid(site.SiteId), itemRowAdapter.ItemType == DataGridItemType.Portal ? Guid.Empty : new Guid(site.WebId), site.Title);
                            // BreakInheritance returns true for any non-null object, so the update
                            // goes ahead whether or not inheritance had to be broken. The raw
                            // selected element is passed on for ChangeInheritanceManager.
                            if (web != null && this.BreakInheritance(web, itemObjects[0], sid))
                            {
                                // Fetches the web again after the possible inheritance change, so
                                // the checks that follow see the role assignments as they stand
                                // now rather than as first loaded.
                                web = this.GetSPWeb(new Guid(site.SiteId), itemRowAdapter.ItemType == DataGridItemType.Portal ? Guid.Empty : new Guid(site.WebId), site.Title);
                                if (web == null)
                                {
                                    break;
                                }
                                // The web is both the object being secured and the web used to
                                // resolve the principal and toggle AllowUnsafeUpdates. Its title
                                // is the log scope.
                                this.SetPermissionSets(web, web, web.Title, permissionLevel, loginName, web.Url, isSPGroup);
                                // Releases the web opened for the update once the change is
                                // logged.
                                web.Dispose();
                            }
                            break;
                        case DataGridItemType.List:
                        case DataGridItemType.Libary:
                            var list = itemRowAdapter.ItemRow as ListRow;
                            if (list == null)
                            {
                                break;
                            }
                            // A list is found by site, web and list Guids. A failed lookup adds a
                            // Failed detail and yields null, so this branch does nothing more.
                            SPList spList = this.GetSPList(new Guid(list.SiteId), new Guid(list.WebId), new Guid(list.Id), list.Title);
                            if (spList != null && this.BreakInheritance(spList, itemObjects[0], sid))
                            {
                                // Fetched again after the inheritance step, for the same reason as
                                // the web path.
                                spList = this.GetSPList(new Guid(list.SiteId), new Guid(list.WebId), new Guid(list.Id), list.Title);
                                // The principal is resolved in the list's parent web. The logged
                                // URL joins the web URL and the root folder URL with CombinUrl.
                                if (spList != null) this.SetPermissionSets(spList, spList.ParentWeb, spList.Title, permissionLevel, loginName, this.CombinUrl(spList.ParentWeb.Url, spList.RootFolder.Url), isSPGroup);
                            }
                            break;
                        case DataGridItemType.ListFolder:
                        case DataGridItemType.LibaryFolder:
                            var folder = itemRowAdapter.ItemRow as FolderRow;
                            if (folder == null)
                            {
                                break;
                            }
                            // An empty folder Id means the folder is known only by its list and
                            // item id. Otherwise the folder's Guid is used, and GetSPFolderItem
                            // returns the folder's list item.
                            SPListItem folderItem = (string.IsNullOrEmpty(folder.Id))
                                                     ? this.GetSPItemFolder(new Guid(folder.SiteId), new Guid(folder.WebId),new Guid(folder.ListId), folder.ItemId, folder.Title)
                                                     : this.GetSPFolderItem(new Guid(folder.SiteId), new Guid(folder.WebId), new Guid(folder.Id), folder.Title);
                            if (folderItem != null && this.BreakInheritance(folderItem, itemObjects[0], sid))
                            {
                                // Uses the same choice of lookup as above to fetch the folder item
                                // again after the inheritance step.
                                folderItem = (string.IsNullOrEmpty(folder.Id))
                                              ? this.GetSPItemFolder(new Guid(folder.SiteId), new Guid(folder.WebId), new Guid(folder.ListId), folder.ItemId, folder.Title)
                                              : this.GetSPFolderItem(new Guid(folder.SiteId), new Guid(folder.WebId), new Guid(folder.Id), folder.Title);
                                // The folder item's Name is the log scope, and its web is where
                                // the principal is resolved.
                                if (folderItem != null) this.SetPermissionSets(folderItem, folderItem.Web, folderItem.Name, permissionLevel, loginName, this.CombinUrl(folderItem.Web.Url, folderItem.Url), isSPGroup);
                            }
                            break;
                        case DataGridItemType.ListFile:
                            var itemObject = itemRowAdapter.ItemRow as ItemRow;
                            if (itemObject == null)
                            {
                                break;
                            }
                            // A file is found by its list Guid and its integer item id.
                            SPListItem listItem = this.GetSPItem(new Guid(itemObject.SiteId), new Guid(itemObject.WebId), new Guid(itemObject.ListId), itemObject.ItemId, itemObject.Title );
                            if (listItem != null && this.BreakInheritance(listItem, itemObjects[0], sid))
                            {
                                // Fetched again after the inheritance step, as in the other
                                // branches.
                                listItem = this.GetSPItem(new Guid(itemObject.SiteId), new Guid(itemObject.WebId), new Guid(itemObject.ListId), itemObject.ItemId, itemObject.Title);
                                if (listItem != null)
                                    this.SetPermissionSets(listItem, listItem.Web, listItem.Name, permissionLevel, loginName, this.CombinUrl(listItem.Web.Url, listItem.Url), isSPGroup);
                            }
                            break;
                    }
                }
            }
            // Saves the header and every detail collected in this call, failures from lookups
            // included.
            this.SaveLogInfo();
            // Returns the Id of the log header as it stands after saving, so the caller can find
            // the recorded outcome.
            return LogDetails.Id;
        }

        /// <summary>
        /// Deletes the permission sets.
        /// </summary>
        /// <param name="itemJson">The item json.</param>
        /// <param name="loginName">Name of the login.</param>
        /// <param name="sid">The sid.</param>
        /// <param name="isSPGroup">if set to <c>true</c> [is SP group].</param>
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        public int DeletePermissionSets(string itemJson, string loginName, string sid, bool isSPGroup)
        {
            List<object> itemObjects = this.JavaScriptSerializer.Deserialize<List<object>>(itemJson);
            Dictionary<string, object> itemObjectJson = itemObjects[0] as Dictionary<string, object>;
            // The DeletePermission type makes InitLogInfo pick the delete action name for the
            // header.
            this.InitLogInfo(sid, EntitiesLog.OperationLogType.DeletePermission);
            if (itemObjectJson != null)
            {
                var itemRowAdapter = new ItemRowAdapter(itemObjectJson);
                var item = itemRowAdapter.ItemRow as DataGridRow;
                if (item != null)
                {
                    switch (itemRowAdapter.ItemType)
                    {
                        case DataGridItemType.Portal:
                        case DataGridItemType.Site:
                            var site = itemRowAdapter.ItemRow as WebRow;
                            if (site == null)
                            {
                                break;
                            }
                            // Portal again maps to the site's RootWeb through Guid.Empty.
                            var web = this.GetSPWeb(new Guid(site.SiteId), itemRowAdapter.ItemType == DataGridItemType.Portal ? Guid.Empty : new Guid(site.WebId), site.Title);
                            // Inheritance is made unique before removal too. The removal then
                            // changes only this object's own assignments.
                            if (web != null && this.BreakInheritance(web, itemObjects[0], sid))
                            {
                                web = this.GetSPWeb(new Guid(site.SiteId), itemRowAdapter.ItemType == DataGridItemType.Portal ? Guid.Empty : new Guid(site.WebId), site.Title);
                                if (web == null)
                                {
                                    break;
                                }
                                // Removes the principal's whole assignment on the web and logs the
                                // result under the web's title and URL.
                                this.RemovePermissionSets(web, web, web.Title, loginName, web.Url, isSPGroup);
                                // Releases the web opened for the removal.
                                web.Dispose();
                            }
                            break;
                        case DataGridItemType.List:
                        case DataGridItemType.Libary:
                            var list = itemRowAdapter.ItemRow as ListRow;
                            if (list == null)
                            {
                                break;
                            }
                            // The list lookup logs its own failure and returns null, which ends
                            // this branch.
                            SPList spList = this.GetSPList(new Guid(list.SiteId), new Guid(list.WebId), new Guid(list.Id), list.Title);
                            if (spList != null && this.BreakInheritance(spList, itemObjects[0], sid))
                            {
                                spList = this.GetSPList(new Guid(list.SiteId), new Guid(list.WebId), new Guid(list.Id), list.Title);
                                // As with edits, the principal is resolved in the parent web, and
                                // the URL joins the web and root folder URLs.
                                if (spList != null)
                                    this.RemovePermissionSets(spList, spList.ParentWeb, spList.Title, loginName, this.CombinUrl(spList.ParentWeb.Url, spList.RootFolder.Url), isSPGroup);
                            }
                            break;
                        case DataGridItemType.ListFolder:
                        case DataGridItemType.LibaryFolder:
                            var folder = itemRowAdapter.ItemRow as FolderRow;
                            if (folder == null)
                            {
                                break;
                            }
                            // The folder is found by list and item id when Id is empty, otherwise
                            // by folder Guid.
                            SPListItem folderItem = (string.IsNullOrEmpty(folder.Id))
                                                     ? this.GetSPItemFolder(new Guid(folder.SiteId), new Guid(folder.WebId),new Guid(folder.ListId), folder.ItemId, folder.Title)
                                                     : this.GetSPFolderItem(new Guid(folder.SiteId), new Guid(folder.WebId), new Guid(folder.Id), folder.Title);
                            if (folderItem != null && this.BreakInheritance(folderItem, itemObjects[0], sid))
                            {
                                folderItem = (string.IsNullOrEmpty(folder.Id))
                                              ? this.GetSPItemFolder(new Guid(folder.SiteId), new Guid(folder.WebId), new Guid(folder.ListId), folder.ItemId, folder.Title)
                                              : this.GetSPFolderItem(new Guid(folder.SiteId), new Guid(folder.WebId), new Guid(folder.Id), folder.Title);
                                // Uses the folder item's own web and Name for principal lookup and
                                // log scope.
                                if (folderItem != null)
                                    this.RemovePermissionSets(folderItem, folderItem.Web, folderItem.Name, loginName, this.CombinUrl(folderItem.Web.Url, folderItem.Url), isSPGroup);
                            }
                            break;
                        case DataGridItemType.ListFile:
                            var itemObject = itemRowAdapter.ItemRow as ItemRow;
                            if (itemObject == null)
                            {
                                break;
                            }
                            // The file lookup logs a Failed detail if the list or item cannot be
                            // opened.
                            SPListItem listItem = this.GetSPItem(new Guid(itemObject.SiteId), new Guid(itemObject.WebId), new Guid(itemObject.ListId), itemObject.ItemId, itemObject.Title);
                            if (listItem != null && this.BreakInheritance(listItem, itemObjects[0], sid))
                            {
                                listItem = this.GetSPItem(new Guid(itemObject.SiteId), new Guid(itemObject.WebId), new Guid(itemObject.ListId), itemObject.ItemId, itemObject.Title);
                                // Removes the principal from the item's assignments, logging under
                                // the item's Name.
                                if (listItem != null)
                                    this.RemovePermissionSets(listItem, listItem.Web, listItem.Name, loginName, this.CombinUrl(listItem.Web.Url, listItem.Url), isSPGroup);
                            }
                            break;
                    }
                }
            }
            // Stores the header and details for this delete call.
            this.SaveLogInfo();
            return LogDetails.Id;
        }

        /// <summary>
        /// Gets the permission level ids.
        /// </summary>
        /// <param name="itemJson">The item json.</param>
        /// <param name="loginName">Name of the login.</param>
        /// <param name="isSPGroup">if set to <c>true</c> [is SP group].</param>
        [SPDoesNotCatchAccessDeniedException]
        [LogException]
        [NotThrowException]
        [ElevatePrivilege]
        public int[] GetUserPermissionLevelIds(string itemJson, string loginName, bool isSPGroup)
        {
            // Only the first array element is read, as in the edit and delete methods. An empty
            // array makes the index throw.
            List<object> itemObjects = this.JavaScriptSerializer.Deserialize<List<object>>(itemJson);
            // This method never calls InitLogInfo or any GetSP* helper. It opens the site and web
            // itself, so LogDetails is not touched.
            Dictionary<string, object> itemObjectJson = itemObjects[0] as Dictionary<string, object>;
            if (itemObjectJson != null)
            {
                var itemRowAdapter = new ItemRowAdapter(itemObjectJson);
                var item = itemRowAdapter.ItemRow as DataGridRow;
                if (item != null)
                {
                    // Both the site and the web are opened from the row's own ids and disposed
                    // when the method returns, on every return path.
                    using (SPSite site = new SPSite(new Guid(item.SiteId)))
                    {
                        using (SPWeb web = site.OpenWeb(new Guid(item.WebId)))
                        {
                            // A group is looked up by name in the site groups. A user goes through
                            // EnsureUser, which can add the user to the web's users. Any failure
                            // becomes null.
                            var principal = this.GetPrincipal(loginName, web, isSPGroup);
                            if (principal == null)
                            {
                                // An unresolved principal gives null, the same result as a
                                // principal with no assignment.
                                return null;
                            }
                            switch (itemRowAdapter.ItemType)
                            {
                                case DataGridItemType.Portal:
                                case DataGridItemType.Site:
                                    // For Portal and Site rows the assignment is read from the web
                                    // opened by the row's WebId.
                                    return this.GetPermissionLevelIds(web.RoleAssignments.GetAssignmentByPrincipal(principal));
                                case DataGridItemType.List:
                                case DataGridItemType.Libary:
                                    return
                                        this.GetPermissionLevelIds(
                                            web.Lists[new Guid(item.Id)].RoleAssignments.GetAssignmentByPrincipal(principal));
                                case DataGridItemType.ListFolder:
                                case DataGridItemType.LibaryFolder:
                                    // An empty Id means the folder is addressed by list and item
                                    // id, which needs the FolderRow fields.
                                    if (string.IsNullOrEmpty(item.Id))
                                    {
                                        var itemFolder = itemRowAdapter.ItemRow as FolderRow;
                                        if (itemFolder == null)
                                        {
                                            // Leaving the switch here falls through to the final
                                            // null.
                                            break;
                                        }
                                        return
                                            this.GetPermissionLevelIds(
                                                web.Lists[new Guid(itemFolder.ListId)].GetItemById(itemFolder.ItemId).RoleAssignments.GetAssignmentByPrincipal(principal));
                                    }
                                    return
                                        this.GetPermissionLevelIds(web.GetFolder(new Guid(item.Id)).Item.RoleAssignments.GetAssignmentByPrincipal(principal));
                                case DataGridItemType.ListFile:
                                    var itemObject = itemRowAdapter.ItemRow as ItemRow;
                                    if (itemObject != null)
                                    {
                                        return
                                            this.GetPermissionLevelIds(
                                                web.Lists[new Guid(itemObject.ListId)].GetItemById(itemObject.ItemId).RoleAssignments.GetAssignmentByPrincipal(principal));
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            // Reached for non-object input, rows that are not DataGridRow, unknown item types, or
            // a folder or file row of the wrong type.
            return null;
        }

        /// <summary>
        ///   Gets the securable object permission sets.
        /// </summary>
        /// <param name="itemRowAdapter"> The item row adapter. </param>
        /// <returns> Securable object permission sets. </returns>
        private List<PermissionSet> GetSecurableObjectPermissionSets(ItemRowAdapter itemRowAdapter)
        {
            // Starts as an empty list, so item types with no case, or rows that are not
            // DataGridRow, give no rows.
            List<PermissionSet> permissionSets = new List<PermissionSet>();
            var item = itemRowAdapter.ItemRow as DataGridRow;
            if (item != null)
            {
                // The site and web are disposed after the projection. The ToList calls fill the
                // rows before that happens.
                using (SPSite site = new SPSite(new Guid(item.SiteId)))
                {
                    using (SPWeb web = site.OpenWeb(new Guid(item.WebId)))
                    {
                        switch (itemRowAdapter.ItemType)
                        {
                            case DataGridItemType.Portal:
                            case DataGridItemType.Site:
                                // One row per role assignment. IsSPGroup is true for every member
                                // that is not an SPUser, so a domain group, which is an SPUser,
                                // counts as not a SharePoint group here.
                                permissionSets = web.RoleAssignments.Cast<SPRoleAssignment>().Select(roleAssignment => new PermissionSet
                                                                     {
                                                                         PrincipleId = roleAssignment.Member.ID,
                                                                         PricipleName = roleAssignment.Member.LoginName,
                                                                         Type = this.GetPermissionSetType(roleAssignment.Member),
                                                                         Permission = this.GetPermissionSetPermissionLevels(roleAssignment.RoleDefinitionBindings),
                                                                         IsSPGroup =
                                                                             (roleAssignment.Member as SPUser) == null
                                                                     }).ToList();
                                break;
                            case DataGridItemType.List:
                            case DataGridItemType.Libary:
                                // The list is looked up by Guid twice, once for the null test and
                                // once to read its assignments.
                                permissionSets = web.Lists[new Guid(item.Id)] == null ? null : web.Lists[new Guid(item.Id)].RoleAssignments.Cast<SPRoleAssignment>().Select(roleAssignment => new PermissionSet
                                                                    {
                                                                        PrincipleId = roleAssignment.Member.ID,
                                                                        PricipleName = roleAssignment.Member.LoginName,
                                                                        Type = this.GetPermissionSetType(roleAssignment.Member),
                                                                        Permission = this.GetPermissionSetPermissionLevels(roleAssignment.RoleDefinitionBindings),
                                                                        IsSPGroup =
                                                                            (roleAssignment.Member as SPUser) == null
                                                                    }).ToList();
                                break;
                            case DataGridItemType.ListFolder:
                            case DataGridItemType.LibaryFolder:
                                var folder = itemRowAdapter.ItemRow as FolderRow;
                                // Folders without an Id are reached through their list item id,
                                // and folders with one through GetFolder(...).Item. A missing
                                // folder item gives an empty list.
                                var folderItem = (string.IsNullOrEmpty(item.Id))
                                                     ? web.Lists[new Guid(folder.ListId)].GetItemById(folder.ItemId)
                                                     : web.GetFolder(new Guid(item.Id)).Item;
                                permissionSets = folderItem == null ? new List<PermissionSet>() : folderItem.RoleAssignments.Cast<SPRoleAssignment>().Select(roleAssignment => new PermissionSet
                                                         {
                                                             PrincipleId = roleAssignment.Member.ID,
                                                             PricipleName = roleAssignment.Member.LoginName,
                                                             Type = this.GetPermissionSetType(roleAssignment.Member),
                                                             Permission = this.GetPermissionSetPermissionLevels(roleAssignment.RoleDefinitionBindings),
                                                             IsSPGroup = (roleAssignment.Member as SPUser) == null
                                                         }).ToList();
                                break;
                            case DataGridItemType.ListFile:
                                var itemObject = itemRowAdapter.ItemRow as ItemRow;
                                // A file row is reached by list Guid and integer item id, and its
                                // item's assignments are projected like the other cases.
                                var listItem = web.Lists[new Guid(itemObject.ListId)].GetItemById(itemObject.ItemId);
                                permissionSets = listItem == null ? null : listItem.RoleAssignments.Cast<SPRoleAssignment>().Select(roleAssignment => new PermissionSet
                                                     {
                                                         PrincipleId = roleAssignment.Member.ID,
                                                         PricipleName = roleAssignment.Member.LoginName,
                                                         Type = this.GetPermissionSetType(roleAssignment.Member),
                                                         Permission = this.GetPermissionSetPermissionLevels(roleAssignment.RoleDefinitionBindings),
                                                         IsSPGroup =
                                                             (roleAssignment.Member as SPUser) == null
                                                     }).ToList();
                                break;
                        }
                    }
                }
            }
            return permissionSets;
        }

        /// <summary>
        ///   Gets the type of the permission set.
        /// </summary>
        /// <param name="principal"> The principal. </param>
        /// <returns> Type of the permission set. </returns>
        private string GetPermissionSetType(SPPrincipal principal)
        {
            // Principals that are neither a group nor a user keep the empty string.
            string type = string.Empty;
            var group = principal as SPGroup;
            if (group != null)
            {
                type = DomainResource.PricipleUserType_SharePointGroup;
            }
            else
            {
                var user = principal as SPUser;
                if (user != null)
                {
                    // A user entry that stands for a directory group is shown as a domain group
                    // instead of a user.
                    type = user.IsDomainGroup
                               ? DomainResource.PricipleUserType_DomainGroup
                               : DomainResource.PricipleUserType_User;
                }
            }
            return type;
        }

        /// <summary>
        ///   Gets the permission set permission levels.
        /// </summary>
        /// <param name="roleDefinitionBindingCollection"> The role definition binding collection. </param>
        /// <returns> Permission set permission levels. </returns>
        private string GetPermissionSetPermissionLevels(SPRoleDefinitionBindingCollection roleDefinitionBindingCollection)
        {
            // Builds a display string of level names, each followed by a comma and a space.
            StringBuilder permissionLevels = new StringBuilder();

            foreach (SPRoleDefinition roleDefinition in roleDefinitionBindingCollection)
            {
                // For bindings Read and Contribute this builds "Read, Contribute, ".
                permissionLevels.AppendFormat("{0}, ", roleDefinition.Name);
            }
            // Trim removes the final space, giving "Read, Contribute,", and TrimEnd(',') removes
            // the final comma, giving "Read, Contribute". No bindings give an empty string.
            return permissionLevels.ToString().Trim().TrimEnd(',');
        }

        /// <summary>
        /// Gets the permission level ids.
        /// </summary>
        /// <param name="assignment">The assignment.</param>
        private int[] GetPermissionLevelIds(SPRoleAssignment assignment)
        {
            // A missing assignment becomes null, which the public method passes straight on.
            if (assignment == null)
            {
                return null;
            }
            // Returns the ids of every bound definition, hidden ones included, in binding order.
            return assignment.RoleDefinitionBindings.Cast<SPRoleDefinition>().Select(roleDefine => roleDefine.Id).ToArray();
        }

        /// <summary>
        ///   Gets the grid layouts.
        /// </summary>
        /// <returns> Grid layouts. </returns>
        private List<GridLayout> GetGridLayouts()
        {
            // The field values must match PermissionSet property names exactly, including the
            // spelling PricipleName, or the grid column stays empty.
            return new List<GridLayout>
                       {
                           new GridLayout { field = "PricipleName", name = DomainResource.PermissionSettings_Name, width = "25%" },
                           new GridLayout { field = "Type", name = DomainResource.PermissionSettings_Type, width = "25%" },
                           new GridLayout { field = "Permission", name = DomainResource.PermissionSettings_Permission, width = "30%" }
                       };
        }

        /// <summary>
        ///   Gets the principal.
        /// </summary>
        /// <param name="loginName"> Name of the login. </param>
        /// <param name="hostWeb"> The host web. </param>
        /// <param name="isSPGroup"> if set to <c> true </c> [is SP group]. </param>
        /// <returns> Principal. </returns>
        private SPPrincipal GetPrincipal(string loginName, SPWeb hostWeb, bool isSPGroup)
        {
            // Resolves the principal in the given web. Which collection is used depends only on
            // the isSPGroup flag.
            SPPrincipal principal;
            if (isSPGroup)
            {
                // SPGroup
                try
                {
                    // The SiteGroups indexer throws when no group has this name, and the catch
                    // turns that into null.
                    principal = hostWeb.SiteGroups[loginName];
                }
                catch (Exception)
                {
                    principal = null;
                }
            }
            else
            {
                // SPUser
                try
                {
                    // EnsureUser resolves the login name and throws when it cannot. The catch
                    // turns that into null.
                    principal = hostWeb.EnsureUser(loginName);
                }
                catch (Exception)
                {
                    principal = null;
                }
            }
            return principal;
        }

        /// <summary>
        ///   Gets the definition.
        /// </summary>
        /// <param name="levelId"> The level id. </param>
        /// <param name="web"> The web. </param>
        /// <returns>Definition.</returns>
        private SPRoleDefinition GetDefinition(int levelId, SPWeb web)
        {
            try
            {
                // GetById throws for an id with no definition in this web. Returning null lets
                // callers test for unknown levels without try blocks.
                return web.RoleDefinitions.GetById(levelId);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        ///   Gets the role assignment by principle.
        /// </summary>
        /// <param name="securableObject"> The securable object. </param>
        /// <param name="principal"> The principal. </param>
        /// <returns> Role assignment. </returns>
        private SPRoleAssignment GetRoleAssignmentByPrinciple(SPSecurableObject securableObject, SPPrincipal principal)
        {
            try
            {
                // Any exception from the lookup, such as a principal with no assignment on this
                // object, is turned into null. SetPermissionSets and RemovePermissionSets use that
                // null as their "no assignment" test.
                return securableObject.RoleAssignments.GetAssignmentByPrincipal(principal);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        ///   Breaks the inheritance.
        /// </summary>
        /// <param name="securableObject"> The securable object. </param>
        /// <param name="selectData"> The select data. </param>
        /// <param name="sid"> The sid. </param>
        /// <returns> success </returns>
        private bool BreakInheritance(SPSecurableObject securableObject, object selectData, string sid)
        {
            // A null object gives false, which stops the edit or delete branch before any change.
            if (securableObject == null)
            {
                return false;
            }

            // Only an object that still inherits its permissions is passed to
            // ChangeInheritanceManager. One that already has unique assignments is left as it is.
            if (!securableObject.HasUniqueRoleAssignments)
            {
                var changeInheritanceManager = new ChangeInheritanceManager();
                // The selected JSON element is wrapped in a one-item list together with the flag
                // true and the caller's sid.
                changeInheritanceManager.ChangeInheritance(new List<object> { selectData }, true, sid);
            }
            // True is returned for every non-null object, so callers go on to re-fetch it and
            // apply the change.
            return true;
        }

        /// <summary>
        /// Sets the permission sets.
        /// </summary>
        /// <param name="securableObject">The securable object.</param>
        /// <param name="web">The web.</param>
        /// <param name="scope">The scope.</param>
        /// <param name="permissionLevelIds">The permission level ids.</param>
        /// <param name="loginName">Name of the login.</param>
        /// <param name="url">The URL.</param>
        /// <param name="isSPGroup">if set to <c>true</c> [is SP group].</param>
        private void SetPermissionSets(SPSecurableObject securableObject, SPWeb web, string scope, List<PermissionLevelInfo> permissionLevelIds, string loginName, string url, bool isSPGroup)
        {
            // An unresolved principal skips every change and goes to the invalid user or group log
            // entry at the end.
            SPPrincipal principal = this.GetPrincipal(loginName, web, isSPGroup);
            if (principal != null)
            {
                // Keeps the web's AllowUnsafeUpdates value so the finally block can put it back
                // however the update ends.
                bool allowUnsafeUpdates = web.AllowUnsafeUpdates;
                web.AllowUnsafeUpdates = true;
                try
                {
                    // Collects the display names of requested levels whose id is unknown in this
                    // web. For ids 5 and 99 with 99 unknown, only the name given for 99 is
                    // collected.
                    List<string> listLevelLevelNames =
                        (from info in permissionLevelIds where this.GetDefinition(info.Id, web) == null select info.DisplayName).ToList();
                    // One unknown level stops the whole update. The names go into a single Failed
                    // detail, joined with commas.
                    if (listLevelLevelNames.Count > 0)
                    {
                        this.Log(loginName, EntitiesLog.OperationResultType.Failed, scope, string.Format(DomainResource.Log_PermissionLevelNotFound, string.Join(",", listLevelLevelNames.ToArray())), url);
                    }
                    else if (this.GetRoleAssignmentByPrinciple(securableObject, principal) == null)
                    {
                        this.Log(loginName, EntitiesLog.OperationResultType.Failed, scope, string.Format(DomainResource.Log_InvalidRoleAssignment, principal.LoginName, scope), url);
                    }
                    else
                    {
                        // Clear all permission levels
                        this.ClearPermission(securableObject, principal);

                        // Setting permission set
                        var roleAssignment = new SPRoleAssignment(principal);

                        foreach (PermissionLevelInfo permissionLevelId in permissionLevelIds)
                        {
                            SPRoleDefinition roleDefinition = this.GetDefinition(permissionLevelId.Id, web);
                            // Hidden definitions are never bound, even when requested, which
                            // matches ClearPermission leaving hidden ones alone.
                            if (roleDefinition != null && !roleDefinition.Hidden)
                            {
                                roleAssignment.RoleDefinitionBindings.Add(roleDefinition);
                            }
                        }

                        // Adds the principal's assignment with the requested visible levels to the
                        // object.
                        securableObject.RoleAssignments.Add(roleAssignment);

                        // A success detail has an empty message.
                        this.Log(loginName, EntitiesLog.OperationResultType.Success, scope, string.Empty, url);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during the change is logged with its message instead of being
                    // rethrown.
                    this.Log(loginName, EntitiesLog.OperationResultType.Failed, scope, ex.Message, url);
                }
                finally
                {
                    // Restores the web's original AllowUnsafeUpdates value on every path out of
                    // the try.
                    web.AllowUnsafeUpdates = allowUnsafeUpdates;
                }
            }
            else
            {
                // The failure message and its template depend on whether a group or a user was
                // looked up.
                this.Log(loginName, EntitiesLog.OperationResultType.Failed, scope, string.Format(isSPGroup ? DomainResource.Log_InvalidGroup : DomainResource.Log_InvalidUser, loginName), url);
            }
        }

        /// <summary>
        /// Removes the permission sets.
        /// </summary>
        /// <param name="securableObject">The securable object.</param>
        /// <param name="web">The web.</param>
        /// <param name="scope">The scope.</param>
        /// <param name="loginName">Name of the login.</param>
        /// <param name="url">The URL.</param>
        /// <param name="isSPGroup">if set to <c>true</c> [is SP group].</param>
        private void RemovePermissionSets(SPSecurableObject securableObject, SPWeb web, string scope, string loginName, string url, bool isSPGroup)
        {
            // As in SetPermissionSets, an unresolved principal skips every change and only logs a
            // failure.
            SPPrincipal principal = this.GetPrincipal(loginName, web, isSPGroup);
            if (principal != null)
            {
                // Saves the current value so the finally block can restore it.
                bool allowUnsafeUpdates = web.AllowUnsafeUpdates;
                web.AllowUnsafeUpdates = true;
                try
                {
                    // A principal with no assignment on the object is logged as a failure rather
                    // than treated as already removed.
                    if (this.GetRoleAssignmentByPrinciple(securableObject, principal) == null)
                    {
                        this.Log(loginName, EntitiesLog.OperationResultType.Failed, scope, string.Format(DomainResource.Log_InvalidRoleAssignment, principal.LoginName, scope), url);
                    }
                    else
                    {
                        // Removes the principal's entire assignment on this object, hidden levels
                        // included.
                        securableObject.RoleAssignments.Remove(principal);
                        this.Log(loginName, EntitiesLog.OperationResultType.Success, scope, string.Empty, url);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged with their message and not rethrown.
                    this.Log(loginName, EntitiesLog.OperationResultType.Failed, scope, ex.Message, url);
                }
                finally
                {
                    // Puts the web's setting back whether the removal succeeded or threw.
                    web.AllowUnsafeUpdates = allowUnsafeUpdates;
                }
            }
            else
            {
                this.Log(loginName, EntitiesLog.OperationResultType.Failed, scope, string.Format(isSPGroup ? DomainResource.Log_InvalidGroup : DomainResource.Log_InvalidUser, loginName), url);
            }
        }

        /// <summary>
        /// Logs the specified account name.
        /// </summary>
        /// <param name="accountName">Name of the account.</param>
        /// <param name="resultType">Type of the result.</param>
        /// <param name="scope">The scope.</param>
        /// <param name="message">The message.</param>
        /// <param name="url">The URL.</param>
        private void Log(string accountName, EntitiesLog.OperationResultType resultType, string scope, string message, string url)
        {
            // Each call adds one detail with a new Guid. LogDetails must already exist from
            // InitLogInfo, or this line throws.
            this.LogDetails.OperationLogDetailInfos.Add(new EntitiesLog.PermissionOperationLogDetailInfo
                                                                 {
                                                                     Id = Guid.NewGuid(),
                                                                     AccountName = accountName,
                                                                     ResultType = resultType,
                                                                     ScopeName = string.IsNullOrEmpty(scope) ? DomainResource.Search_Result_NoTitle : scope,
                                                                     Message = message,
                                                                     Url = url
                                                                 });
        }

        /// <summary>
        /// Clears the permission.
        /// </summary>
        /// <param name="securableObject">The securable object.</param>
        /// <param name="principal">The principal.</param>
        private void ClearPermission(SPSecurableObject securableObject, SPPrincipal principal)
        {
            // An object that still inherits is left unchanged here.
            if (securableObject.HasUniqueRoleAssignments)
            {
                // Callers check first that the assignment exists, so roleAssignment is not null on
                // the path from SetPermissionSets.
                SPRoleAssignment roleAssignment = securableObject.RoleAssignments.GetAssignmentByPrincipal(principal);
                // Copies the visible bindings into a list first, because removing from the
                // collection while looping over it would change the collection during the loop.
                List<SPRoleDefinition> roleDefines = roleAssignment.RoleDefinitionBindings.Cast<SPRoleDefinition>().Where(define => !define.Hidden).ToList();
                foreach (SPRoleDefinition define in roleDefines)
                {
                    roleAssignment.RoleDefinitionBindings.Remove(define);
                }
                // Saves the reduced bindings to the object before the new assignment is added.
                roleAssignment.Update();
            }
        }

        /// <summary>
        /// Inits the log info.
        /// </summary>
        /// <param name="sid">The sid.</param>
        /// <param name="logType">Type of the log.</param>
        private void InitLogInfo(string sid, EntitiesLog.OperationLogType logType)
        {
            // Looks up the acting user by sid. No profile found leaves Operator empty.
            UserProfile user = UserProfile.GetUserProfileBySid(sid);
            // Replaces any earlier header, so each edit or delete call starts with an empty set of
            // details. Created is stored in UTC.
            this.LogDetails = new EntitiesLog.OperationLogInfo
                                   {
                                       OperationLogType = logType,
                                       Created = DateTime.UtcNow,
                                       ActionName = logType == EntitiesLog.OperationLogType.EditPermission ? DomainResource.Log_EditPermission_ActionName : DomainResource.Log_DeletePermission_ActionName,
                                       Operator = user == null ? string.Empty : user.Name,
                                       OperationLogDetailInfos = new List<EntitiesLog.PermissionOperationLogDetailInfo>()
                                   };
        }

        /// <summary>
        /// Saves the log info.
        /// </summary>
        private void SaveLogInfo()
        {
            // The header is saved before its details, and each detail is linked to it before its
            // own save.
            this.LogDetails.Save();
            foreach (var child in this.LogDetails.OperationLogDetailInfos)
            {
                child.OperationLogInfo = this.LogDetails;
                child.Save();
            }
        }

        /// <summary>
        /// Each lookup failure adds a Failed detail with no Id, AccountName or Url, and returns
        /// null. A missing web returns null after GetSPWeb has logged it.
        /// </summary>
        public SPListItem GetSPItem(Guid siteId, Guid webId, Guid listId, int itemId, string title)
        {
            try
            {
                var web = this.GetSPWeb(siteId, webId, string.Empty);
                if (web == null)
                {
                    return null;
                }
                SPListItem item = web.Lists[listId].GetItemById(itemId);
                if (item == null)
                {
                    // A null item is turned into an exception so that it is logged by the same
                    // catch as a missing list or item id.
                    throw new Exception("Item not exists.");
                }
                return item;
            }
            catch (Exception)
            {
                // With no title the message names the numeric item id. With a title it names the
                // title.
                this.LogDetails.OperationLogDetailInfos.Add(new EntitiesLog.PermissionOperationLogDetailInfo
                                                                     {
                                                                         Message =
                                                                             (string.IsNullOrEmpty(title))
                                                                                 ? string.Format(DomainResource.Log_InvalidItemId, itemId)
                                                                                 : string.Format(DomainResource.Log_ItemNotExits, title),
                                                                         ResultType = EntitiesLog.OperationResultType.Failed,
                                                                         ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                                                                     });

                return null;
            }
        }

        /// <summary>
        /// Finds a folder by Guid in the given web and logs a Failed detail when the web, the
        /// folder or the lookup fails.
        /// </summary>
        public SPFolder GetSPFolder(Guid siteId, Guid webId, Guid folderId, string title)
        {
            try
            {
                var web = this.GetSPWeb(siteId, webId, string.Empty);
                if (web == null)
                {
                    return null;
                }
                SPFolder folder = web.GetFolder(folderId);
                // GetFolder can return a folder object whose Exists is false for an unknown Guid.
                // That case is sent to the catch so it is logged.
                if (!folder.Exists)
                {
                    throw new Exception("Folder not exists.");
                }
                return folder;
            }
            catch (Exception)
            {
                this.LogDetails.OperationLogDetailInfos.Add(new EntitiesLog.PermissionOperationLogDetailInfo
                {
                    Message =
                        (string.IsNullOrEmpty(title))
                            ? string.Format(DomainResource.Log_InvalidFolderId, folderId)
                            : string.Format(DomainResource.Log_FolderNotExits, title),
                    ResultType = EntitiesLog.OperationResultType.Failed,
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });

                return null;
            }
        }

        /// <summary>
        /// Finds a folder through its list item, for folders that have no folder Guid in the row.
        /// </summary>
        public SPListItem GetSPItemFolder(Guid siteId, Guid webId, Guid listId, int itemFolderId, string title)
        {
            try
            {
                var web = this.GetSPWeb(siteId, webId, string.Empty);
                if (web == null)
                {
                    return null;
                }
                SPListItem itemFolder = web.Lists[listId].GetItemById(itemFolderId);
                if (itemFolder == null)
                {
                    // A null item is logged as a missing folder through the catch, in the same way
                    // as in GetSPItem.
                    throw new Exception("Folder not exists.");
                }
                return itemFolder;
            }
            catch (Exception)
            {
                // With no title the message uses the numeric folder item id. Otherwise it names
                // the title.
                this.LogDetails.OperationLogDetailInfos.Add(new EntitiesLog.PermissionOperationLogDetailInfo
                {
                    Message =
                        (string.IsNullOrEmpty(title))
                            ? string.Format(DomainResource.Log_InvalidFolderId, itemFolderId)
                            : string.Format(DomainResource.Log_FolderNotExits, title),
                    ResultType = EntitiesLog.OperationResultType.Failed,
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });

                return null;
            }
        }

        /// <summary>
        /// GetSPWeb is called before the try, so a missing site or web is logged only once, by
        /// GetSPWeb.
        /// </summary>
        public SPList GetSPList(Guid siteId, Guid webId, Guid listId, string title)
        {
            var web = this.GetSPWeb(siteId, webId, string.Empty);
            try
            {
                if (web == null)
                {
                    return null;
                }
                // The list indexer throws for an unknown Guid, and the catch logs that and returns
                // null.
                return web.Lists[listId];
            }
            catch (Exception)
            {
                // The message depends on whether a title was given.
                this.LogDetails.OperationLogDetailInfos.Add(new EntitiesLog.PermissionOperationLogDetailInfo
                {
                    Message =
                        (string.IsNullOrEmpty(title))
                            ? string.Format(DomainResource.Log_InvalidListId, webId)
                            : string.Format(DomainResource.Log_ListNotExits, title),
                    ResultType = EntitiesLog.OperationResultType.Failed,
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });

                return null;
            }
        }

        /// <summary>
        /// A failed GetSPSite has already added its own detail, so a null site returns here without
        /// adding a web-level one.
        /// </summary>
        public SPWeb GetSPWeb(Guid siteId, Guid webId, string title)
        {
            var site = this.GetSPSite(siteId);
            try
            {
                if (site == null)
                {
                    return null;
                }
                // Guid.Empty means the root web. Any other id is opened, and a failure to open is
                // logged below.
                return webId == Guid.Empty ? site.RootWeb : site.OpenWeb(webId);
            }
            catch (Exception)
            {
                // With no title the message names the web id. With a title it names the title.
                this.LogDetails.OperationLogDetailInfos.Add(new EntitiesLog.PermissionOperationLogDetailInfo
                {
                    Message =
                        (string.IsNullOrEmpty(title))
                            ? string.Format(DomainResource.Log_InvalidWebId, webId)
                            : string.Format(DomainResource.Log_WebNotExits, title),
                    ResultType = EntitiesLog.OperationResultType.Failed,
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });

                return null;
            }
        }

        public SPSite GetSPSite(Guid siteId)
        {
            // Passes an empty title, so a failure is logged with the site-id message and the
            // no-title scope.
            return GetSPSite(siteId, string.Empty);
        }

        public SPSite GetSPSite(Guid siteId, string title)
        {
            try
            {
                // The site is opened by Guid and its root web is checked for existence before it
                // is returned.
                SPSite site = new SPSite(siteId);
                if (!site.RootWeb.Exists)
                {
                    // A missing root web is sent to the catch, so every site failure is logged
                    // through one path.
                    throw new Exception();
                }
                return site;
            }
            catch (Exception)
            {
                // The message names the site id when no title is given, and the title otherwise.
                this.LogDetails.OperationLogDetailInfos.Add(new EntitiesLog.PermissionOperationLogDetailInfo
                {
                    Message =
                        (string.IsNullOrEmpty(title))
                            ? string.Format(DomainResource.Log_InvalidSiteId, siteId)
                            : string.Format(DomainResource.Log_InvalidSite, title),
                    ResultType = EntitiesLog.OperationResultType.Failed,
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });

                return null;
            }
        }
        private SPListItem GetSPFolderItem(Guid siteId, Guid webId, Guid folderId, string title)
        {
            // The folder lookup logs any failure itself.
            SPFolder spFolder = this.GetSPFolder(siteId, webId, folderId, title);
            // A folder's role assignments live on its list item, so the item is returned, or null
            // when the folder was not found.
            return spFolder == null ? null : spFolder.Item;
        }

        public string CombinUrl(string url, string urlpart)
        {
            // Adds a slash only when the base does not end with one and the part does not start
            // with one. For example "/sites/x" and "Lists/Tasks" give "/sites/x/Lists/Tasks", and
            // "/sites/x/" and "Lists/Tasks" give "/sites/x/Lists/Tasks".
            return string.Format("{0}{1}{2}", url, url.EndsWith("/") || urlpart.StartsWith("/") ? "" : "/", urlpart);
        }
    }
}
