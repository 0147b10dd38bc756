// Stand-in for Microsoft.SharePoint.SPWeb, which no registry serves: the security members of a web (users,
// groups, role definitions and assignments, the current user, the User Information List, features, event receivers,
// navigation), in the area of sp-security.
using System;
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

        partial void GetUserLookupValue(string loginName, ref string lookupValue)
        {
            SPUser user = SPPrincipalStore.EnsureUser(this, loginName);
            lookupValue = user.ID + ";#" + user.Name;
        }

        /// <summary>
        /// The site collection's user of that login, name or e-mail; else a qualified account ("DOMAIN\name" or a claims
        /// login), or an account known to another site collection of the farm, is added; else SPException, as for an
        /// account the directory does not know.
        /// </summary>
        public SPUser EnsureUser(string logonName)
        {
            if (string.IsNullOrEmpty(logonName)) throw new ArgumentNullException("logonName");
            Func<XElement, bool> matches = u => string.Equals(SPPrincipalStore.PlainLogin(SecurityXml.Get(u, "LoginName")), SPPrincipalStore.PlainLogin(logonName), StringComparison.OrdinalIgnoreCase)
                || string.Equals(SecurityXml.Get(u, "Name"), logonName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(SecurityXml.Get(u, "Email"), logonName, StringComparison.OrdinalIgnoreCase);
            XElement known = SPPrincipalStore.UserElements(this).FirstOrDefault(matches);
            if (known != null) return new SPUser(known, this);
            XElement elsewhere = Administration.SPFarm.Local.Xml.Descendants("User").FirstOrDefault(matches);
            SPUser user;
            if (elsewhere != null)
            {
                var copy = new XElement(elsewhere);
                copy.SetAttributeValue("ID", SPPrincipalStore.NextPrincipalId(this));
                copy.SetAttributeValue("IsSiteAdmin", null);
                SecurityXml.Child(Site.Xml, "Users").Add(copy);
                user = new SPUser(copy, this);
            }
            else if (logonName.Contains("\\") || logonName.Contains("|"))
            {
                user = SPPrincipalStore.EnsureUser(this, logonName);
            }
            else
            {
                throw new SPException("The user does not exist or is not unique.");
            }
            SecurityXml.Save();
            return user;
        }

        public SPUserCollection SiteUsers { get { return new SPUserCollection(this, () => SPPrincipalStore.UserElements(this)); } }

        /// <summary>
        /// Gives exactly the users SiteUsers gives. SharePoint fills these two collections by
        /// different rules, so there they can differ.
        /// </summary>
        public SPUserCollection AllUsers { get { return new SPUserCollection(this, () => SPPrincipalStore.UserElements(this)); } }

        /// <summary>The users given permissions on this web directly.</summary>
        public SPUserCollection Users
        {
            get { return new SPUserCollection(this, () => SPPrincipalStore.UserElements(this).Where(u => AssignedPrincipals.Contains(SecurityXml.GetInt(u, "ID")))); }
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

        /// <summary>
        /// In SharePoint, the User Information List exists on every root web and the server keeps
        /// it up to date. Here, each read creates the list (base template 112) on the root web when
        /// it is missing. It then adds an item for every user and group not yet in the list, and
        /// raises NextId past the highest item ID below the system account's. So merely reading
        /// this property changes the farm's XML.
        /// </summary>
        public SPList SiteUserInfoList
        {
            get
            {
                SPWeb root = IsRootWeb ? this : Site.RootWeb;
                XElement list = root.Xml.Elements("List").FirstOrDefault(l => SecurityXml.GetInt(l, "BaseTemplate") == 112);
                if (list == null)
                {
                    list = new XElement("List", new XAttribute("Id", Guid.NewGuid()), new XAttribute("Title", "User Information List"),
                        new XAttribute("Url", "_catalogs/users"), new XAttribute("BaseTemplate", 112), new XAttribute("BaseType", 0),
                        new XAttribute("Hidden", "TRUE"),
                        new XElement("Fields",
                            UserInfoField(SPBuiltInFieldId.Title, "Title", "Display Name", "Text"),
                            UserInfoField(BuiltInId("Name"), "Name", "Account", "Text"),
                            UserInfoField(BuiltInId("EMail"), "EMail", "Work e-mail", "Text"),
                            UserInfoField(SPBuiltInFieldId.Notes, "Notes", "About me", "Note"),
                            UserInfoField(SPBuiltInFieldId.Department, "Department", "Department", "Text"),
                            UserInfoField(SPBuiltInFieldId.JobTitle, "JobTitle", "Job Title", "Text")),
                        new XElement("Items"));
                    root.Xml.Add(list);
                }
                XElement items = SecurityXml.Child(list, "Items");
                foreach (XElement principal in SPPrincipalStore.UserElements(root).Concat(SPPrincipalStore.GroupElements(root)))
                {
                    int id = SecurityXml.GetInt(principal, "ID");
                    if (items.Elements("Item").Any(i => SecurityXml.GetInt(i, "ID") == id)) continue;
                    bool group = principal.Name.LocalName == "Group";
                    var item = new XElement("Item", new XAttribute("ID", id), new XAttribute("UniqueId", Guid.NewGuid()),
                        new XAttribute("FSObjType", 0), new XAttribute("Name", id + "_.000"),
                        new XElement("Value", new XAttribute("Name", "Title"), SecurityXml.Get(principal, "Name", string.Empty)),
                        new XElement("Value", new XAttribute("Name", "Name"), group ? SecurityXml.Get(principal, "Name", string.Empty) : SecurityXml.Get(principal, "LoginName", string.Empty)));
                    foreach (string attribute in new[] { "Email", "Notes", "Department", "JobTitle" })
                    {
                        string value = SecurityXml.Get(principal, attribute, group && attribute == "Notes" ? SecurityXml.Get(principal, "Description") : null);
                        if (!string.IsNullOrEmpty(value)) item.Add(new XElement("Value", new XAttribute("Name", attribute == "Email" ? "EMail" : attribute), value));
                    }
                    items.Add(item);
                }
                int next = items.Elements("Item").Select(i => SecurityXml.GetInt(i, "ID")).Where(i => i < SPPrincipalStore.SystemAccountId).DefaultIfEmpty(0).Max() + 1;
                list.SetAttributeValue("NextId", Math.Max(next, SecurityXml.GetInt(list, "NextId", 1)));
                return root.Lists[SecurityXml.GetGuid(list, "Id")];
            }
        }

        /// <summary>The id of a built-in field the object model has no constant for, made from its name as SPBuiltInFieldId makes its ids.</summary>
        static Guid BuiltInId(string name)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes("SPBuiltInFieldId." + name)));
        }

        static XElement UserInfoField(Guid id, string name, string title, string type)
        {
            return new XElement("Field", new XAttribute("ID", id.ToString("B")), new XAttribute("Name", name), new XAttribute("StaticName", name),
                new XAttribute("DisplayName", title), new XAttribute("Type", type));
        }
    }
}
