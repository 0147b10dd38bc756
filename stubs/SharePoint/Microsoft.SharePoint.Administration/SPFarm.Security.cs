// Stand-in for Microsoft.SharePoint.Administration.SPFarm, which no registry serves: the farm's features, feature
// definitions, servers, solutions, services and administrators, in the area of sp-security.
using System;
using System.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPFarm
    {
        public SPFeatureDefinitionCollection FeatureDefinitions { get { return new SPFeatureDefinitionCollection(this); } }

        public SPServerCollection Servers { get { return new SPServerCollection(this); } }

        public SPSolutionCollection Solutions { get { return new SPSolutionCollection(this); } }

        public SPServiceCollection Services { get { return new SPServiceCollection(this); } }

        public bool CurrentUserIsAdministrator() { return CurrentUserIsAdministrator(false); }

        /// <summary>True for the system account and for the logins in the farm's Administrators attribute (';'-separated).</summary>
        public bool CurrentUserIsAdministrator(bool allowContentApplicationAccess)
        {
            string login = SPPrincipalStore.PlainLogin(SPSecurity.AmbientLogin);
            if (string.Equals(login, SPPrincipalStore.SystemAccountLogin, StringComparison.OrdinalIgnoreCase)) return true;
            return SecurityXml.Get(Xml, "Administrators", string.Empty).Split(';')
                .Any(a => string.Equals(a.Trim(), login, StringComparison.OrdinalIgnoreCase));
        }
    }
}
