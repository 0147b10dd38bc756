// Stand-in for Microsoft.SharePoint.SPWeb, which no registry serves: the security members of a web (users,
// groups, role definitions and assignments, the current user), in the area of sp-security.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPWeb : SPSecurableObject
    {
        internal override XElement SecurableXml { get { return Xml; } }

        internal override SPSecurableObject SecurableParent { get { return IsRootWeb ? null : ParentWeb; } }

        internal override SPWeb SecurableWeb { get { return this; } }

        /// <summary>The user the web's site was opened for, added to the site's users on first use.</summary>
        public SPUser CurrentUser { get { return SPPrincipalStore.EnsureUser(this, Site.SecurityLogin); } }

        public SPUser EnsureUser(string logonName)
        {
            SPUser user = SPPrincipalStore.EnsureUser(this, logonName);
            SecurityXml.Save();
            return user;
        }

        public SPUserCollection SiteUsers { get { return new SPUserCollection(this, () => SPPrincipalStore.UserElements(this)); } }

        public SPUserCollection AllUsers { get { return new SPUserCollection(this, () => SPPrincipalStore.UserElements(this)); } }

        /// <summary>The users given permissions on this web directly.</summary>
        public SPUserCollection Users
        {
            get { return new SPUserCollection(this, () => SPPrincipalStore.UserElements(this).Where(u => AssignedPrincipals.Contains(SecurityXml.GetInt(u, "ID")))); }
        }

        public SPUserCollection SiteAdministrators
        {
            get { return new SPUserCollection(this, () => SPPrincipalStore.UserElements(this).Where(u => SecurityXml.GetBool(u, "IsSiteAdmin"))); }
        }

        public SPGroupCollection SiteGroups { get { return new SPGroupCollection(this, () => SPPrincipalStore.GroupElements(this)); } }

        /// <summary>The groups given permissions on this web.</summary>
        public SPGroupCollection Groups
        {
            get { return new SPGroupCollection(this, () => SPPrincipalStore.GroupElements(this).Where(g => AssignedPrincipals.Contains(SecurityXml.GetInt(g, "ID")))); }
        }

        HashSet<int> AssignedPrincipals
        {
            get
            {
                return new HashSet<int>(SecurityXml.Children(FirstUniqueAncestor.SecurableXml, "RoleAssignments", "RoleAssignment")
                    .Select(a => SecurityXml.GetInt(a, "Principal")));
            }
        }

        /// <summary>The groups named by the web's AssociatedGroups attribute (IDs separated by ';').</summary>
        public List<SPGroup> AssociatedGroups
        {
            get
            {
                var ids = SecurityXml.Get(Xml, "AssociatedGroups", string.Empty).Split(';').Where(s => s.Length > 0).Select(int.Parse);
                return ids.Select(id => SPPrincipalStore.FindPrincipal(this, id)).OfType<SPGroup>().ToList();
            }
        }

        public SPRoleDefinitionCollection RoleDefinitions { get { return new SPRoleDefinitionCollection(this); } }

        public SPWeb FirstUniqueAncestorWeb
        {
            get
            {
                SPWeb web = this;
                while (!web.HasUniqueRoleAssignments) web = web.ParentWeb;
                return web;
            }
        }

        public SPFeatureCollection Features { get { return new SPFeatureCollection(Xml, this); } }

        public SPEventReceiverDefinitionCollection EventReceivers { get { return new SPEventReceiverDefinitionCollection(Xml); } }

        public Navigation.SPNavigation Navigation { get { return new Navigation.SPNavigation(Xml); } }
    }
}
