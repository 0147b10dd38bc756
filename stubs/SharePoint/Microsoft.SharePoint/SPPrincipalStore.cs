// Stand-in for Microsoft.SharePoint: the users, groups and role definitions of a site collection, kept as
// <Users>, <Groups> and <RoleDefinitions> children of the site's element (see Security.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    internal static class SPPrincipalStore
    {
        public const int SystemAccountId = 1073741823;
        public const string SystemAccountLogin = "SHAREPOINT\\system";

        static XElement SiteXml(SPWeb web) { return web.Site.Xml; }

        public static IEnumerable<XElement> UserElements(SPWeb web)
        {
            return SecurityXml.Children(SiteXml(web), "Users", "User");
        }

        public static IEnumerable<XElement> GroupElements(SPWeb web)
        {
            return SecurityXml.Children(SiteXml(web), "Groups", "Group");
        }

        public static XElement UserElement(SPWeb web, int id)
        {
            return UserElements(web).FirstOrDefault(u => SecurityXml.GetInt(u, "ID") == id);
        }

        public static XElement UserElement(SPWeb web, string login)
        {
            if (string.IsNullOrEmpty(login)) return null;
            string plain = PlainLogin(login);
            return UserElements(web).FirstOrDefault(u => string.Equals(PlainLogin(SecurityXml.Get(u, "LoginName")), plain, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The login without a claims prefix such as "i:0#.w|".</summary>
        public static string PlainLogin(string login)
        {
            if (login == null) return string.Empty;
            int bar = login.LastIndexOf('|');
            return bar >= 0 ? login.Substring(bar + 1) : login;
        }

        public static SPPrincipal FindPrincipal(SPWeb web, int id)
        {
            XElement e = UserElement(web, id);
            if (e != null) return new SPUser(e, web);
            e = GroupElements(web).FirstOrDefault(g => SecurityXml.GetInt(g, "ID") == id);
            return e == null ? null : new SPGroup(e, web);
        }

        public static int NextPrincipalId(SPWeb web)
        {
            int max = UserElements(web).Concat(GroupElements(web))
                .Select(e => SecurityXml.GetInt(e, "ID"))
                .Where(id => id != SystemAccountId)
                .DefaultIfEmpty(0).Max();
            return max + 1;
        }

        /// <summary>The user of that login, added to the site collection's users when missing.</summary>
        public static SPUser EnsureUser(SPWeb web, string login, string email = null, string name = null, string notes = null)
        {
            if (string.IsNullOrEmpty(login)) throw new ArgumentException("A login name is required.", "login");
            // Unlike SPWeb.EnsureUser in SharePoint, this never resolves the login against a
            // directory. SharePoint throws when a login cannot be resolved to a single user, but
            // here any non-empty login is added. A display name that is not passed in comes from
            // the part of the login after its last backslash, where SharePoint would take it from
            // the directory.
            XElement e = UserElement(web, login);
            if (e == null)
            {
                bool system = string.Equals(PlainLogin(login), SystemAccountLogin, StringComparison.OrdinalIgnoreCase);
                string plain = PlainLogin(login);
                e = new XElement("User",
                    new XAttribute("ID", system ? SystemAccountId : NextPrincipalId(web)),
                    // A forms user keeps his claim (i:0#.f|provider|name), by which the product tells forms users apart.
                    new XAttribute("LoginName", login.StartsWith("i:0#.f|", StringComparison.OrdinalIgnoreCase) ? login : plain),
                    new XAttribute("Name", name ?? (system ? "System Account" : plain.Substring(plain.IndexOf('\\') + 1))),
                    new XAttribute("Email", email ?? string.Empty),
                    new XAttribute("Notes", notes ?? string.Empty));
                if (system) e.Add(new XAttribute("IsSiteAdmin", "TRUE"));
                SecurityXml.Child(SiteXml(web), "Users").Add(e);
            }
            return new SPUser(e, web);
        }

        public static IEnumerable<XElement> RoleDefinitionElements(SPWeb web)
        {
            XElement site = SiteXml(web);
            XElement defs = site.Element("RoleDefinitions");
            if (defs == null)
            {
                defs = new XElement("RoleDefinitions",
                    RoleDef(1073741829, "Full Control", SPRoleType.Administrator, SPBasePermissions.FullMask, 1),
                    RoleDef(1073741828, "Design", SPRoleType.WebDesigner, DesignPermissions, 32),
                    RoleDef(1073741830, "Edit", SPRoleType.Editor, EditPermissions, 48),
                    RoleDef(1073741827, "Contribute", SPRoleType.Contributor, ContributePermissions, 64),
                    RoleDef(1073741826, "Read", SPRoleType.Reader, ReadPermissions, 128),
                    RoleDef(1073741825, "Limited Access", SPRoleType.Guest, LimitedPermissions, 160));
                site.Add(defs);
            }
            return defs.Elements("RoleDefinition");
        }

        static XElement RoleDef(int id, string name, SPRoleType type, SPBasePermissions permissions, int order)
        {
            return new XElement("RoleDefinition", new XAttribute("ID", id), new XAttribute("Name", name),
                new XAttribute("Type", type), new XAttribute("BasePermissions", permissions), new XAttribute("Order", order));
        }

        const SPBasePermissions LimitedPermissions = SPBasePermissions.ViewFormPages | SPBasePermissions.Open
            | SPBasePermissions.BrowseUserInfo | SPBasePermissions.UseClientIntegration | SPBasePermissions.UseRemoteAPIs;

        const SPBasePermissions ReadPermissions = LimitedPermissions | SPBasePermissions.ViewListItems
            | SPBasePermissions.OpenItems | SPBasePermissions.ViewVersions | SPBasePermissions.ViewPages
            | SPBasePermissions.CreateSSCSite | SPBasePermissions.CreateAlerts;

        const SPBasePermissions ContributePermissions = ReadPermissions | SPBasePermissions.AddListItems
            | SPBasePermissions.EditListItems | SPBasePermissions.DeleteListItems | SPBasePermissions.DeleteVersions
            | SPBasePermissions.ManagePersonalViews | SPBasePermissions.BrowseDirectories
            | SPBasePermissions.AddDelPrivateWebParts | SPBasePermissions.UpdatePersonalWebParts
            | SPBasePermissions.EditMyUserInfo;

        const SPBasePermissions EditPermissions = ContributePermissions | SPBasePermissions.ManageLists;

        const SPBasePermissions DesignPermissions = EditPermissions | SPBasePermissions.ApproveItems
            | SPBasePermissions.CancelCheckout | SPBasePermissions.AddAndCustomizePages
            | SPBasePermissions.ApplyThemeAndBorder | SPBasePermissions.ApplyStyleSheets;
    }
}
