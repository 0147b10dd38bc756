// Stand-in for Microsoft.SharePoint.SPSecurableObject, which no registry serves: the base of SPWeb, SPList and
// SPListItem. Role assignments live in the object's <RoleAssignments> element when it has unique permissions;
// otherwise they are inherited from the parent (item -> list -> web -> parent web). See Security.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public abstract partial class SPSecurableObject : ISecurableObject
    {
        /// <summary>The element holding this object's &lt;RoleAssignments&gt;.</summary>
        internal abstract XElement SecurableXml { get; }

        /// <summary>The object this one inherits its permissions from; null for a root web.</summary>
        internal abstract SPSecurableObject SecurableParent { get; }

        /// <summary>The web whose site collection holds the principals and role definitions.</summary>
        internal abstract SPWeb SecurableWeb { get; }

        public virtual bool HasUniqueRoleAssignments
        {
            get { return SecurableParent == null || SecurableXml.Element("RoleAssignments") != null; }
        }

        internal SPSecurableObject FirstUniqueAncestor
        {
            get
            {
                SPSecurableObject o = this;
                while (!o.HasUniqueRoleAssignments) o = o.SecurableParent;
                return o;
            }
        }

        public virtual SPRoleAssignmentCollection RoleAssignments { get { return new SPRoleAssignmentCollection(this); } }

        public SPReusableAcl ReusableAcl { get { return new SPReusableAcl(FirstUniqueAncestor); } }

        /// <summary>Gives the object its own role assignments: a copy of the inherited ones, or none.</summary>
        public virtual void BreakRoleInheritance(bool copyRoleAssignments)
        {
            if (HasUniqueRoleAssignments) return;
            XElement container = new XElement("RoleAssignments");
            if (copyRoleAssignments)
            {
                XElement inherited = SecurableParent.FirstUniqueAncestor.SecurableXml.Element("RoleAssignments");
                if (inherited != null) container.Add(inherited.Elements());
            }
            SecurableXml.Add(container);
            SecurityXml.Save();
        }

        public virtual void ResetRoleInheritance()
        {
            if (SecurableParent == null) return;
            SecurableXml.Elements("RoleAssignments").Remove();
            SecurityXml.Save();
        }

        /// <summary>The login of the user the object was opened for (the site's user).</summary>
        internal string CurrentLogin { get { return SecurableWeb.Site.SecurityLogin; } }

        public virtual SPBasePermissions EffectiveBasePermissions { get { return GetUserEffectivePermissions(CurrentLogin); } }

        public SPBasePermissions GetUserEffectivePermissions(string userName)
        {
            return SPPermissionEvaluator.Permissions(SecurableWeb, FirstUniqueAncestor, userName);
        }

        public SPPermissionInfo GetUserEffectivePermissionInfo(string userName)
        {
            SPSecurableObject scope = FirstUniqueAncestor;
            var assignments = new System.Collections.ObjectModel.Collection<SPRoleAssignment>();
            HashSet<int> ids = SPPermissionEvaluator.PrincipalIdsOf(SecurableWeb, userName);
            foreach (XElement a in SecurityXml.Children(scope.SecurableXml, "RoleAssignments", "RoleAssignment"))
                if (ids.Contains(SecurityXml.GetInt(a, "Principal"))) assignments.Add(new SPRoleAssignment(a, scope));
            return new SPPermissionInfo(GetUserEffectivePermissions(userName), assignments);
        }

        public virtual bool DoesUserHavePermissions(SPBasePermissions permissionMask)
        {
            return DoesUserHavePermissions(CurrentLogin, permissionMask);
        }

        public bool DoesUserHavePermissions(string login, SPBasePermissions permissionMask)
        {
            return (GetUserEffectivePermissions(login) & permissionMask) == permissionMask;
        }

        public bool DoesUserHavePermissions(SPUser user, SPBasePermissions permissionMask)
        {
            return DoesUserHavePermissions(user.LoginName, permissionMask);
        }
    }

    /// <summary>Effective permissions: the union of the role definitions bound to the user, or to a group the user is in, on a scope.</summary>
    internal static class SPPermissionEvaluator
    {
        /// <summary>The user's ID and the IDs of the groups it is a member of.</summary>
        public static HashSet<int> PrincipalIdsOf(SPWeb web, string login)
        {
            var principalIds = new HashSet<int>();
            XElement user = SPPrincipalStore.UserElement(web, login);
            if (user == null) return principalIds;
            int userId = SecurityXml.GetInt(user, "ID");
            string plain = SPPrincipalStore.PlainLogin(SecurityXml.Get(user, "LoginName"));
            principalIds.Add(userId);
            Func<XElement, bool> isMember = m => SecurityXml.GetInt(m, "ID", -1) == userId
                || string.Equals(SPPrincipalStore.PlainLogin(SecurityXml.Get(m, "LoginName")), plain, StringComparison.OrdinalIgnoreCase);
            foreach (XElement domainGroup in SPPrincipalStore.UserElements(web).Where(u => SecurityXml.GetBool(u, "IsDomainGroup")))
                if (domainGroup.Elements("Member").Any(isMember)) principalIds.Add(SecurityXml.GetInt(domainGroup, "ID"));
            foreach (XElement g in SPPrincipalStore.GroupElements(web))
                if (g.Elements("Member").Any(m => principalIds.Contains(SecurityXml.GetInt(m, "ID", -1))))
                    principalIds.Add(SecurityXml.GetInt(g, "ID"));
            return principalIds;
        }

        public static IEnumerable<SPRoleDefinition> RolesFor(SPWeb web, SPSecurableObject scope, string login)
        {
            HashSet<int> principalIds = PrincipalIdsOf(web, login);
            if (principalIds.Count == 0) return Enumerable.Empty<SPRoleDefinition>();
            var bindingIds = new HashSet<int>(SecurityXml.Children(scope.SecurableXml, "RoleAssignments", "RoleAssignment")
                .Where(a => principalIds.Contains(SecurityXml.GetInt(a, "Principal")))
                .SelectMany(a => a.Elements("Binding"))
                .Select(b => SecurityXml.GetInt(b, "RoleDefinition")));
            return SPPrincipalStore.RoleDefinitionElements(web)
                .Where(d => bindingIds.Contains(SecurityXml.GetInt(d, "ID")))
                .Select(d => new SPRoleDefinition(d, web)).ToList();
        }

        public static SPBasePermissions Permissions(SPWeb web, SPSecurableObject scope, string login)
        {
            if (string.Equals(SPPrincipalStore.PlainLogin(login), SPPrincipalStore.SystemAccountLogin, StringComparison.OrdinalIgnoreCase))
                return SPBasePermissions.FullMask;
            XElement user = SPPrincipalStore.UserElement(web, login);
            if (user != null && SecurityXml.GetBool(user, "IsSiteAdmin")) return SPBasePermissions.FullMask;
            SPBasePermissions result = SPBasePermissions.EmptyMask;
            foreach (SPRoleDefinition def in RolesFor(web, scope, login)) result |= def.BasePermissions;
            return result;
        }
    }
}
