/*
 * Holds one permission rule for SharePoint list items: named people and groups, user-type fields
 * on the item, and role names to grant, plus lists of fields and views to treat as read-only or
 * hidden. SetItemPermissions grants the named roles to every resolved member, and
 * ContainsCurrentUser decides whether the signed-in user falls under the rule. Members are
 * resolved under elevated privileges and cached per web ID and per item ID for the life of the
 * instance, so changes made after a web's or item's first lookup are not seen for that web or
 * item. ExceptUsers inverts the membership answer.
 */
using System;
using System.Collections.Generic;

//SharePoint
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;
using ElriFen.Util;

namespace ElriFen.PermissionBoost
{
    public class PermissionPart
    {
        private bool enabled = true;
        private Guid id;

        private List<string> peoples = new List<string>();
        private List<string> userFields = new List<string>();
        private List<string> roleNames = new List<string>();

        private List<string> readonlyFields = new List<string>();
        private List<string> invisibleFields = new List<string>();

        private List<string> readonlyViews = new List<string>();
        private List<string> invisibleViews = new List<string>();

        private bool exceptUsers;
        private bool includeAnonymous;

        /// <summary>
        /// 用於標記附件區域
        /// </summary>
        public static readonly string ATTACHMENTS = "{__Attachments}";

        /// <summary>
        /// Caches of resolved members, keyed by web ID and by item ID. Entries are never removed,
        /// and this includes the empty lists cached for anonymous requests.
        /// </summary>
        private Dictionary<Guid, List<SPPrincipal>> webMembers = new Dictionary<Guid, List<SPPrincipal>>();
        private Dictionary<int, List<SPPrincipal>> itemMembers = new Dictionary<int, List<SPPrincipal>>();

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

        /// <summary>
        /// Reports whether a role assignment matches this rule. The member must be in Peoples, with
        /// users matched by login name and groups by name, and every non-Guest role bound to it
        /// must be in RoleNames. Guest bindings are skipped, so an assignment with only Guest
        /// bindings matches once its member does. A member that is neither a user nor a group
        /// throws ArgumentException.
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

            foreach (SPRoleDefinition roleDefinition in roleAssignment.RoleDefinitionBindings)
            {
                if (roleDefinition.Type != SPRoleType.Guest)
                {
                    if (!roleNames.Contains(roleDefinition.Name))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Resolves Peoples against the web once per web ID. When there is no current user, nothing
        /// is resolved and the empty list is cached, so later calls for that web return it without
        /// trying again.
        /// </summary>
        private List<SPPrincipal> GetRestrictedMembers(SPWeb web)
        {
            if (webMembers.ContainsKey(web.ID))
            {
                return webMembers[web.ID];
            }
            else
            {
                SecurityUtility.CodeToRunElevatedWithWeb code = null;
                List<SPPrincipal> members = new List<SPPrincipal>();
                if (web.CurrentUser != null)
                {
                    SPWeb currentWeb = web;
                    if (code == null)
                        code = delegate(SPWeb delegateWeb)
                        {
                            foreach (string people in peoples)
                            {
                                SPPrincipal principal = PeopleUtility.GetPeople(delegateWeb, people);
                                // Groups are fetched again through the caller's web rather than
                                // the elevated one, so the later SPGroup.ContainsCurrentUser check
                                // runs in the caller's context. Principals that come back null are
                                // skipped.
                                if (principal is SPGroup)
                                {
                                    principal = currentWeb.SiteGroups.GetByID(principal.ID);
                                }
                                if (principal != null)
                                {
                                    members.Add(principal);
                                }
                            }
                        };

                    SecurityUtility.RunWithElevatedPrivileges(currentWeb, code); //加強權限代理
                }
                webMembers[web.ID] = members;
                return members;
            }
        }

        /// <summary>
        /// Builds item-level members from the web-level members plus the people read from each user
        /// field of the item, cached by item ID alone. AddRange copies the web list, so adding
        /// field people does not change the web cache.
        /// </summary>
        private List<SPPrincipal> GetRestrictedMembers(SPListItem item)
        {
            if (itemMembers.ContainsKey(item.ID))
            {
                return itemMembers[item.ID];
            }
            else
            {
                SecurityUtility.CodeToRunElevatedWithItem code = null;
                List<SPPrincipal> members = new List<SPPrincipal>();

                if (item.Web.CurrentUser != null)
                {
                    members.AddRange(GetRestrictedMembers(item.Web));

                    SPListItem currentItem = item;
                    if (code == null)
                        code = delegate(SPListItem delegateItem)
                        {
                            TryCatch.CodeToRun runCode = null;
                            foreach (string fieldName in userFields)
                            {
                                // Each field's read goes through its own TryCatch.Run call rather
                                // than one call for the whole loop.
                                runCode = delegate()
                                {
                                    members.AddRange(PeopleUtility.GetPeoplesFromField(delegateItem, fieldName));
                                };
                                TryCatch.Run(runCode);
                            }
                        };

                    SecurityUtility.RunWithElevatedPrivileges(currentItem, code); //加強權限代理
                }
                itemMembers[item.ID] = members;
                return members;
            }
        }

        /// <summary>
        /// Does nothing when disabled. Members are resolved without elevation, first from Peoples
        /// against the item's web and then from the user fields. Each member is granted whichever
        /// RoleNames exist on the web. Example: Peoples A and B with RoleNames Contribute and an
        /// undefined name grants A and B Contribute only. If no role name resolves, nobody is
        /// granted anything.
        /// </summary>
        public void SetItemPermissions(SPListItem item)
        {
            if (enabled)
            {
                List<SPPrincipal> members = new List<SPPrincipal>();
                foreach (string people in peoples)
                {
                    SPPrincipal principal = PeopleUtility.GetPeople(item.Web, people);
                    if (principal != null)
                    {
                        members.Add(principal);
                    }
                }

                TryCatch.CodeToRun addFieldPeopleCode = null;
                foreach (string fieldName in userFields)
                {
                    addFieldPeopleCode = delegate()
                    {
                        members.AddRange(PeopleUtility.GetPeoplesFromField(item, fieldName));
                    };
                    TryCatch.Run(addFieldPeopleCode);
                }

                TryCatch.CodeToRun grantRolesCode = null;
                foreach (SPPrincipal member in members)
                {
                    grantRolesCode = delegate()
                    {
                        // Role definitions are looked up again for each member, inside that
                        // member's TryCatch.Run call.
                        List<SPRoleDefinition> roles = new List<SPRoleDefinition>();
                        foreach (string roleName in roleNames)
                        {
                            SPRoleDefinition role = PermissionUtility.GetRoleDefinitionByName(item.Web,roleName);
                            if (role != null)
                            {
                                roles.Add(role);
                            }
                        }

                        if(roles.Count > 0)
                            PermissionUtility.AddItemPermission(item, member, roles);
                    };
                    TryCatch.Run(grantRolesCode);
                }
            }
        }

        /// <summary>
        /// Checks against item-level members, which include the people named in the item's user
        /// fields.
        /// </summary>
        public bool ContainsCurrentUser(SPListItem item)
        {
            List<SPPrincipal> principals = GetRestrictedMembers(item);
            return ContainsCurrentUser(item.Web, principals);
        }

        /// <summary>
        /// When any user field is configured, this returns true without looking at members,
        /// ExceptUsers or IncludeAnonymous, since field members can only be read from an item.
        /// </summary>
        public bool ContainsCurrentUser(SPWeb web)
        {
            if (userFields.Count > 0)
            {
                return true;
            }
            List<SPPrincipal> principals = GetRestrictedMembers(web);
            return ContainsCurrentUser(web, principals);
        }

        /// <summary>
        /// Anonymous requests match only when IncludeAnonymous is set. Otherwise the first
        /// principal that matches ends the loop. ExceptUsers then inverts the result, so with
        /// ExceptUsers set, an anonymous request without IncludeAnonymous returns true.
        /// </summary>
        private bool ContainsCurrentUser(SPWeb web, IList<SPPrincipal> principals)
        {
            SPUser user = web.CurrentUser;

            bool containsUser = false;
            if (user != null)
            {
                // A Windows principal for the identity this code runs under is built once, up
                // front, for the domain-group checks below.
                System.Security.Principal.WindowsIdentity currentUser = System.Security.Principal.WindowsIdentity.GetCurrent();
                System.Security.Principal.IPrincipal windowsPrincipal = new System.Security.Principal.WindowsPrincipal(currentUser);               

                foreach (SPPrincipal principal in principals)
                {
                    if (principal is SPUser)
                    {
                        SPUser spUser = principal as SPUser;
                        // A domain group matches when that Windows principal is in the role named
                        // by the group's login name. A miss moves on to the next principal without
                        // an ID comparison.
                        if (spUser.IsDomainGroup)
                        {
                            bool isInRole = windowsPrincipal.IsInRole(spUser.LoginName);
                            if (isInRole)
                            {
                                containsUser = true;
                                break;
                            }
                            else
                            {
                                continue;
                            }
                        }

                        // An ordinary user matches only when its SharePoint user ID is equal to
                        // the current user's.
                        if (principal.ID != user.ID)
                        {
                            continue;
                        }
                        else
                        {
                            containsUser = true;
                            break;
                        }
                    }
                    else if (principal is SPGroup)
                    {
                        // Groups rely on SharePoint's own ContainsCurrentUser. Principals that are
                        // neither users nor groups never match.
                        SPGroup spGroup = principal as SPGroup;
                        if (spGroup.ContainsCurrentUser)
                        {
                            containsUser = true;
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }
            else if (includeAnonymous)
            {
                containsUser = true;
            }

            if (exceptUsers)
            {
                return !containsUser;
            }
            else
            {
                return containsUser;
            }
        }
        
        /// <summary>
        /// Returns true only in New mode, when a user field in this rule has the same title as the
        /// list's Created By field. Fields are matched by display title, so a UserFields entry that
        /// names that field by its internal name does not match.
        /// </summary>
        public bool IsNewItemContainsCreatedByField(SPControlMode controlMode, SPList list)
        {
            if (controlMode == SPControlMode.New)
            {
                SPField fieldCreated = list.Fields[SPBuiltInFieldId.Author];
                if (this.userFields.Contains(fieldCreated.Title))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
