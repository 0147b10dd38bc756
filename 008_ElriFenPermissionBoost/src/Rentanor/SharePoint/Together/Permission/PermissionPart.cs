/*
 * Describes one permission rule: whether it is enabled, the people it names as login or group
 * names, and user fields whose item values name more people. It also holds the role names to grant
 * and the read-only and invisible fields and views. Contains tests whether an existing role
 * assignment matches the rule, and SetItemPermissions grants the role names to the rule's people
 * on an item. The ContainsCurrentUser overloads decide whether the current user falls under the
 * rule, with ExceptUsers inverting the result. Those checks resolve people through
 * GetRestrictedMembers, which caches them per web ID and per item ID for the life of the instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Rentanor.SharePoint.Together.Permission;
using ElriFen.PermissionBoost;
using Microsoft.SharePoint.WebControls;
using ElriFen.Util;
using System.Security.Principal;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;

namespace Rentanor.SharePoint.Together.Permission
{
    public class PermissionPart
    {
        /// <summary>
        /// Placeholder used in field lists for the attachments field; PermissionAssociationDataV1
        /// maps it to the form attachment token.
        /// </summary>
        public static readonly string ATTACHMENTS = "{__Attachments}";

        private bool enabled = true;
        private Guid id;
        private bool exceptUsers = false;
        private bool includeAnonymous = false;
        private List<string> peoples = new List<string>();
        private List<string> userFields = new List<string>();
        private List<string> roleNames = new List<string>();
        private List<string> readonlyFields = new List<string>();
        private List<string> invisibleFields = new List<string>();
        private List<string> readonlyViews = new List<string>();
        private List<string> invisibleViews = new List<string>();

        /// <summary>
        /// Resolved people keyed by web ID, filled by GetRestrictedMembers(SPWeb) and never
        /// cleared.
        /// </summary>
        private Dictionary<Guid, List<SPPrincipal>> webMembers = new Dictionary<Guid, List<SPPrincipal>>();
        /// <summary>
        /// Resolved people keyed by item ID: the web-level people plus those read from the user
        /// fields on that item.
        /// </summary>
        private Dictionary<int, List<SPPrincipal>> itemMembers = new Dictionary<int, List<SPPrincipal>>();

        #region Properties

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        public bool ExceptUsers
        {
            get { return exceptUsers; }
            set { exceptUsers = value; }
        }

        public bool IncludeAnonymous
        {
            get { return includeAnonymous; }
            set { includeAnonymous = value; }
        }

        public List<string> Peoples
        {
            get { return peoples; }
        }

        public List<string> UserFields
        {
            get { return userFields; }
        }

        public List<string> RoleNames
        {
            get { return roleNames; }
        }

        public List<string> ReadOnlyFields
        {
            get { return readonlyFields; }
        }

        public List<string> InvisibleFields
        {
            get { return invisibleFields; }
        }

        public List<string> ReadOnlyViews
        {
            get { return readonlyViews; }
        }

        public List<string> InvisibleViews
        {
            get { return invisibleViews; }
        }
        #endregion

        /// <summary>
        /// True only when the assignment's principal is listed and every non-Guest role bound to it
        /// is in RoleNames; users are matched by login name and groups by name. Example: a listed
        /// user holding Read and Contribute, with RoleNames [Read], gives false. A principal that
        /// is neither a user nor a group throws ArgumentException.
        /// </summary>
        public bool Contains(SPRoleAssignment roleAssignment)
        {
            if (roleAssignment.Member is SPUser)
            {
                SPUser user = roleAssignment.Member as SPUser;

                if (!peoples.Contains(user.LoginName))
                {
                    return false;
                }
            }
            else if (roleAssignment.Member is SPGroup)
            {
                if (!peoples.Contains(roleAssignment.Member.Name))
                {
                    return false;
                }
            }
            else
            {
                throw new ArgumentException();
            }

            foreach (SPRoleDefinition role in roleAssignment.RoleDefinitionBindings)
            {
                // Guest bindings are skipped, so limited access alone never makes the match fail.
                if (role.Type != SPRoleType.Guest)
                {
                    if (!roleNames.Contains(role.Name))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private List<SPPrincipal> GetRestrictedMembers(SPWeb web)
        {
            // Once a web has been resolved its list is reused, even if Peoples changes later.
            if (webMembers.ContainsKey(web.ID))
            {
                return webMembers[web.ID];
            }


            SecurityUtility.CodeToRunElevatedWithWeb codeToRun = null;
            {
                List<SPPrincipal> members = new List<SPPrincipal>();

                // Without a current user, no lookup is made and an empty list is cached for this
                // web.
                if (web.CurrentUser != null)
                {
                    SecurityUtility.RunWithElevatedPrivileges(web, codeToRun ??
                        (codeToRun = delegate (SPWeb delegateWeb)
                    {
                        foreach (string loginName in peoples)
                        {
                            SPPrincipal member = PeopleUtility.GetPeople(delegateWeb, loginName);

                            // Names that cannot be resolved are dropped without error.
                            if (member != null)
                            {
                                members.Add(member);
                            }
                        }
                    }));
                }

                webMembers[web.ID] = members;

                return members;
            }
        }

        private List<SPPrincipal> GetRestrictedMembers(SPListItem item)
        {
            if (itemMembers.ContainsKey(item.ID))
            {
                return itemMembers[item.ID];
            }

            SecurityUtility.CodeToRunElevatedWithItem codeToRun = null;
            {
                List<SPPrincipal> members = new List<SPPrincipal>();

                // For anonymous requests an empty list is cached. Otherwise the web-level people
                // come first, then the people named in each user field of the item.
                if (item.Web.CurrentUser != null)
                {
                    // Users and/or Groups
                    members.AddRange(GetRestrictedMembers(item.Web));

                    SecurityUtility.RunWithElevatedPrivileges(item, codeToRun ??
                        (codeToRun = delegate (SPListItem delegateItem)
                    {
                        // User Fields
                        TryCatch.CodeToRun codeToRun2 = null;
                        List<string>.Enumerator itor = userFields.GetEnumerator();
                        string fieldName;
                        while (itor.MoveNext())
                        {
                            fieldName = itor.Current;
                            // Each user field is read in its own TryCatch.Run call.
                            TryCatch.Run(codeToRun2 ??
                                (codeToRun2 = delegate ()
                            {
                                members.AddRange(PeopleUtility.GetPeoplesFromField(delegateItem, fieldName));
                            }));
                        }
                    }));
                }

                itemMembers[item.ID] = members;

                return members;
            }
        }

        /// <summary>
        /// Does nothing when the rule is disabled. Otherwise it resolves Peoples in the item's own
        /// web without the elevated delegate and adds people from each user field. Each resulting
        /// principal gets the role definitions whose names match RoleNames. Unknown role names are
        /// skipped, and a principal gets no change when none match.
        /// </summary>
        public void SetItemPermissions(SPListItem item)
        {
            if (enabled)
            {
                List<SPPrincipal> members = new List<SPPrincipal>();
                SPPrincipal member;

                // Users and/or Groups
                foreach (string userOrGroup in peoples)
                {
                    member = PeopleUtility.GetPeople(item.Web, userOrGroup);

                    if (member != null)
                    {
                        members.Add(member);
                    }
                }

                // User Fields
                TryCatch.CodeToRun codeToRun0 = null;
                List<string>.Enumerator itor0 = userFields.GetEnumerator();
                string fieldName;
                while (itor0.MoveNext())
                {
                    fieldName = itor0.Current;
                    TryCatch.Run(codeToRun0 ??
                        (codeToRun0 = delegate ()
                    {
                        members.AddRange(PeopleUtility.GetPeoplesFromField(item, fieldName));
                    }));
                }

                TryCatch.CodeToRun codeToRun1 = null;
                List<SPPrincipal>.Enumerator itor1 = members.GetEnumerator();
                SPPrincipal member1;
                while (itor1.MoveNext())
                {
                    member1 = itor1.Current;
                    TryCatch.Run(codeToRun1 ??
                        (codeToRun1 = delegate ()
                    {
                        // Role definitions are looked up again for every principal.
                        List<SPRoleDefinition> roleDefinitions = new List<SPRoleDefinition>();
                        SPRoleDefinition roleDefinition;
                        foreach (string roleName in roleNames)
                        {
                            roleDefinition = PermissionUtility.GetRoleDefinitionByName(item.Web, roleName);
                            if (roleDefinition != null)
                            {
                                roleDefinitions.Add(roleDefinition);
                            }
                        }

                        if (roleDefinitions.Count > 0)
                        {
                            PermissionUtility.AddItemPermission(item, member1, roleDefinitions);
                        }
                    }));
                }
            }
        }

        public bool ContainsCurrentUser(SPListItem item)
        {
            List<SPPrincipal> principals = GetRestrictedMembers(item);
            return ContainsCurrentUser(item.Web, principals);
        }

        public bool ContainsCurrentUser(SPWeb web)
        {
            // Any user field makes this return true at once, before ExceptUsers is applied, since
            // the web-level member list holds no user-field people.
            if (userFields.Count > 0)
            {
                return true;
            }

            List<SPPrincipal> principals = GetRestrictedMembers(web);
            return ContainsCurrentUser(web, principals);
        }

        /// <summary>
        /// With a signed-in user, the scan stops at the first match. A match is a domain-group
        /// login the current Windows identity belongs to, a plain user with the same ID, or a
        /// SharePoint group containing the current user. Without a signed-in user only
        /// IncludeAnonymous decides. ExceptUsers then inverts the result, so a listed user gives
        /// false when it is set.
        /// </summary>
        private bool ContainsCurrentUser(SPWeb web, IList<SPPrincipal> principals)
        {
            SPUser currentUser = web.CurrentUser;
            bool hasFound = false;

            if (currentUser != null)
            {
                // Domain-group membership is checked against the Windows identity the code is
                // currently running as, not against the SharePoint user object.
                WindowsIdentity currentWindowsIdentity = System.Security.Principal.WindowsIdentity.GetCurrent();
                System.Security.Principal.IPrincipal p = new System.Security.Principal.WindowsPrincipal(currentWindowsIdentity);

                foreach (SPPrincipal member in principals)
                {
                    if (member is SPUser)
                    {
                        SPUser spuser = member as SPUser;

                        if (spuser.IsDomainGroup)
                        {
                            if (p.IsInRole(spuser.LoginName))
                            {
                                hasFound = true;

                                break;
                            }
                        }
                        else
                        {
                            if (spuser.ID != currentUser.ID)
                            {
                                continue;
                            }
                            else
                            {
                                hasFound = true;

                                break;
                            }
                        }
                    }
                    else if (member is SPGroup)
                    {
                        SPGroup group = web.SiteGroups.GetByID(member.ID);

                        if (group.ContainsCurrentUser)
                        {
                            hasFound = true;

                            break;
                        }
                    }
                }
            }
            else
            {
                if (includeAnonymous)
                {
                    hasFound = true;
                }
            }

            if (exceptUsers)
            {
                return !hasFound;
            }
            else
            {
                return hasFound;
            }
        }

        /// <summary>
        /// True only on a new form when the title of the list's Author field appears in UserFields;
        /// the match is by display title, not internal name.
        /// </summary>
        public bool IsNewItemContainsCreatedByField(SPControlMode controlMode, SPList list)
        {
            if (controlMode == SPControlMode.New)
            {
                SPField field = list.Fields[SPBuiltInFieldId.Author];
                if (userFields.Contains(field.Title))
                {
                    return true;
                }

                return false;
            }
            else
            {
                return false;
            }
        }
    }
}
