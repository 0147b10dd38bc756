/*
 * Builds a tree of UserPermissionObject nodes holding the role assignments through which one login
 * gets access to a web, list or item, and optionally to everything beneath it. Each node collects
 * the user's effective assignments, unless a collection is passed in. When subscopes are
 * requested, webs expand into subwebs and visible lists, and lists expand into items with unique
 * permissions. CopyPermissionTo walks the tree and adds to another principal the same role
 * bindings on the root and on every node with unique permissions. SPUserPermissionViewer prints
 * the tree through a caller-supplied output callback.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using System.Collections.ObjectModel;
using System.Linq;

namespace ElriFen.PermissionTracking.BLL.ManagePermissionModule
{
    /// <summary>
    /// 抽象SPSecurableObject为SPWeb, SPList, SPItem
    /// </summary>
    public class UserPermissionObject
    {
        public SPSecurableObject SecurableObject { get; private set; }
        public Collection<SPRoleAssignment> RoleAssignments { get; private set; }
        public bool HasUniquePermission { get; private set; }
        public ScopeType Scope { get; private set; }
        public Collection<UserPermissionObject> ChildPermissionObjects { get; private set; }
        public string LoginName { get; private set; }
        public bool BGetSubScope { get; private set; }


        /// <summary>
        /// The title is chosen by Scope. DocumentSet is read as an SPList because
        /// FillPermissionObject tags document libraries that way. Folder-scope nodes show the item
        /// ID as text, and any other scope returns a fixed literal.
        /// </summary>
        public string Title
        {
            get
            {
                if (Scope == ScopeType.Web)
                {
                    return (SecurableObject as SPWeb).Title;
                }
                else if (Scope == ScopeType.List)
                {
                    return (SecurableObject as SPList).Title;
                }
                else if (Scope == ScopeType.DocumentSet)
                {
                    return (SecurableObject as SPList).Title;
                }
                else if (Scope == ScopeType.Folder)
                {
                    return (SecurableObject as SPItem).ID.ToString();
                }
                return "^_^";
            }
        }

        /// <summary>
        /// The scope is derived from the object's runtime type with GetScopeType.
        /// </summary>
        public UserPermissionObject(SPSecurableObject securableObj, string userLoginName, bool bGetSubScope)
            : this(securableObj, GetScopeType(securableObj), null, userLoginName, bGetSubScope)
        {
        }
        public UserPermissionObject(SPSecurableObject securableObj, ScopeType stScopeType, string userLoginName, bool bGetSubScope)
            : this(securableObj, stScopeType, null, userLoginName, bGetSubScope)
        {
        }
        /// <summary>
        /// The properties must be set before Init, because Init reads LoginName and
        /// SecurableObject. Init must also run before FillPermissionObject, because it creates
        /// ChildPermissionObjects. Folder-scope nodes never expand further.
        /// </summary>
        public UserPermissionObject(SPSecurableObject securableObj, ScopeType stScopeType, Collection<SPRoleAssignment> roleAssignment, string userLoginName, bool bGetSubScope)
        {
            this.SecurableObject = securableObj;
            this.Scope = stScopeType;
            this.RoleAssignments = roleAssignment;
            this.LoginName = userLoginName;
            this.BGetSubScope = bGetSubScope;

            Init(roleAssignment);
            if (bGetSubScope)
            {
                if (stScopeType == ScopeType.Web || stScopeType == ScopeType.DocumentSet || stScopeType == ScopeType.List)
                {
                    FillPermissionObject();
                }
            }
        }

        /// <summary>
        /// Matches the exact runtime type, not subclasses. An SPDocumentLibrary maps to
        /// DocumentSet, a plain SPList maps to List, and any other type, such as SPListItem,
        /// throws.
        /// </summary>
        public static ScopeType GetScopeType(SPSecurableObject obj)
        {
            if (obj.GetType() == typeof(SPWeb))
            {
                return ScopeType.Web;
            }
            else if (obj.GetType() == typeof(SPDocumentLibrary))
            {
                return ScopeType.DocumentSet;
            }
            else if (obj.GetType() == typeof(SPList))
            {
                return ScopeType.List;
            }
            else if (obj.GetType() == typeof(SPFolder))
            {
                return ScopeType.Folder;
            }

            throw new Exception("Object is not an SPSecurableObject");
        }
        /// <summary>
        /// For a web, every subweb becomes a Web child and every non-hidden list becomes a
        /// DocumentSet child when its BaseType is DocumentLibrary, or a List child otherwise. A
        /// list with unique assignments looks up the user's own effective assignments. An
        /// inheriting list instead shares this web's RoleAssignments collection instance. For a
        /// list, every item returned by GetItemsWithUniquePermissions becomes a Folder-scope child.
        /// </summary>
        private void FillPermissionObject()
        {
            if (Scope == ScopeType.Web)
            {
                SPWeb web = SecurableObject as SPWeb;
                foreach (SPWeb subWeb in web.Webs)
                {
                    ChildPermissionObjects.Add(new UserPermissionObject(subWeb, ScopeType.Web, LoginName, true));
                }
                foreach (SPList vList in web.Lists)
                {
                    if (!vList.Hidden)
                    {
                        ChildPermissionObjects.Add(vList.HasUniqueRoleAssignments
                            ? new UserPermissionObject(vList, vList.BaseType == SPBaseType.DocumentLibrary ? ScopeType.DocumentSet : ScopeType.List, LoginName, true)
                            : new UserPermissionObject(vList, vList.BaseType == SPBaseType.DocumentLibrary ? ScopeType.DocumentSet : ScopeType.List, RoleAssignments, LoginName, true));
                    }
                }
            }
            else if (Scope == ScopeType.List || Scope == ScopeType.DocumentSet)
            {
                SPList vList = SecurableObject as SPList;
                Collection<SPListItemInfo> vItems = vList.GetItemsWithUniquePermissions(int.MaxValue, true);
                foreach (SPListItemInfo vItem in vItems)
                {
                    ChildPermissionObjects.Add(new UserPermissionObject(vList.GetItemById(vItem.Id), ScopeType.Folder, LoginName, true));
                }
            }
        }
        /// <summary>
        /// HasUniquePermission is copied from the object and the child list is reset. With a null
        /// argument, the user's effective permission info is fetched and its role assignments are
        /// copied into a new collection. Otherwise the RoleAssignments collection passed to the
        /// constructor is kept as is.
        /// </summary>
        private void Init(Collection<SPRoleAssignment> roleAssignment)
        {
            HasUniquePermission = SecurableObject.HasUniqueRoleAssignments;
            ChildPermissionObjects = new Collection<UserPermissionObject>();
            if (roleAssignment == null)
            {
                RoleAssignments = new Collection<SPRoleAssignment>();
                SPPermissionInfo vInfo = SecurableObject.GetUserEffectivePermissionInfo(LoginName);
                foreach (SPRoleAssignment role in vInfo.RoleAssignments)
                {
                    RoleAssignments.Add(role);
                }
            }
        }
        /// <summary>
        /// On the root, inheritance is broken first, with existing assignments copied, so the new
        /// assignment does not land on the parent. Below the root, only nodes with unique
        /// permissions are changed, because inheriting nodes already get it from above. One
        /// assignment merges the bindings of all the user's assignments. For example, Read from one
        /// assignment and Contribute from another give the principal both. It is added only when at
        /// least one binding exists, and the walk then recurses into all children.
        /// </summary>
        private void AddRoleAssignment(SPPrincipal principle, bool isTopSecObject)
        {
            if (isTopSecObject && !HasUniquePermission)
            {
                SecurableObject.BreakRoleInheritance(true);
                HasUniquePermission = true;
            }
            if (isTopSecObject || HasUniquePermission)
            {
                SPRoleAssignment assigner = new SPRoleAssignment(principle);
                foreach (SPRoleAssignment assignment in RoleAssignments)
                {
                    assigner.ImportRoleDefinitionBindings(assignment.RoleDefinitionBindings);
                }
                if (assigner.RoleDefinitionBindings.Count > 0)
                {
                    SecurableObject.RoleAssignments.Add(assigner);
                }
            }

            foreach (UserPermissionObject vObj in ChildPermissionObjects)
            {
                vObj.AddRoleAssignment(principle, false);
            }
        }


        private Collection<SPListItem> GetFoldersWithUniquePermissions(SPList spList)
        {
            Collection<SPListItem> vFoldersWithUniquePermissions = new Collection<SPListItem>();
            foreach (SPListItem item in spList.Folders)
            {
                if (item.HasUniqueRoleAssignments)
                {
                    vFoldersWithUniquePermissions.Add(item);
                }
            }
            return vFoldersWithUniquePermissions;
        }
        /// <summary>
        /// Always returns true; any failure surfaces only as an exception from the tree walk.
        /// </summary>
        public bool CopyPermissionTo(SPPrincipal principle)
        {
            AddRoleAssignment(principle, true);
            return true;
        }
    }

    public class SPUserPermissionViewer
    {
        public delegate void OutPut(string str);

        /// <summary>
        /// For each node, writes the level prefix, title, [scope] and a mark chosen by
        /// HasUniquePermission. For example, a unique web "Team" at level "" prints "Team[Web](×)".
        /// Each assignment then follows as login[role1,role2], and the children are printed with
        /// the level extended by "\t|\t".
        /// </summary>
        public static void ShowHierarchy(string level, UserPermissionObject secObject, OutPut trace)
        {
            trace(string.Format("{0}{3}[{2}]({1})", level, secObject.HasUniquePermission ? "×" : "√", secObject.Scope, secObject.Title));
            trace(level + "\tRoleAssignments:");
            foreach (SPRoleAssignment roleAssignment in secObject.RoleAssignments)
            {
                trace(string.Format("{2}{0}[{1}]", roleAssignment.Member.LoginName, string.Join(",", roleAssignment.RoleDefinitionBindings.Cast<SPRoleDefinition>().Select(def => def.Name).ToArray()), level + "\t|\t"));
            }

            if (secObject.ChildPermissionObjects != null && secObject.ChildPermissionObjects.Count > 0)
            {
                trace(level + "\tChilds:");
                foreach (UserPermissionObject childObj in secObject.ChildPermissionObjects)
                {
                    ShowHierarchy(level + "\t|\t", childObj, trace);
                }
            }
        }
    }
}
