// Stand-in for Microsoft.SharePoint.Administration.Claims.SPClaimProviderManager, which no registry serves:
// converts identifiers and users to claims and back, and lists the farm's claim providers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration.Claims
{
    public sealed partial class SPClaimProviderManager
    {
        SPClaimProviderManager() { }

        public static SPClaimProviderManager Local { get { return new SPClaimProviderManager(); } }

        public SPClaim ConvertIdentifierToClaim(string identifier, SPIdentifierTypes identifierType)
        {
            if (identifierType == SPIdentifierTypes.WindowsSecurityGroupSid)
                return new SPClaim(false, '+', 'w', null, identifier);
            return new SPClaim(true, '#', 'w', null, identifier.ToLowerInvariant());
        }

        /// <summary>The user's claim: its login when claims-encoded, else a Windows logon-name claim.</summary>
        public SPClaim ConvertSPUserToClaim(SPUser user)
        {
            string login = user.LoginName;
            if (login.Length > 5 && (login.StartsWith("i:0", StringComparison.Ordinal) || login.StartsWith("c:0", StringComparison.Ordinal)) && login.Contains("|"))
            {
                string[] parts = login.Split('|');
                char typeCode = login[3];
                char issuer = login.Length > 5 ? login[5] : 'w';
                string issuerName = parts.Length > 2 ? parts[1] : null;
                return new SPClaim(login[0] == 'i', typeCode, issuer, issuerName, parts[parts.Length - 1]);
            }
            return ConvertIdentifierToClaim(login, SPIdentifierTypes.WindowsSamAccountName);
        }

        /// <summary>The identifier of an encoded claim: the text after its last '|'; for a Windows group SID claim, the
        /// login (DOMAIN\name) of the farm's account with that SID, as Windows translates a SID, when there is one.</summary>
        public string ConvertClaimToIdentifier(string encodedClaim)
        {
            if (string.IsNullOrEmpty(encodedClaim)) return encodedClaim;
            int bar = encodedClaim.LastIndexOf('|');
            string identifier = bar >= 0 ? encodedClaim.Substring(bar + 1) : encodedClaim;
            XElement account = !encodedClaim.StartsWith("c:0+.w|", StringComparison.Ordinal) ? null : SPFarm.Local.Xml.Descendants("User")
                .FirstOrDefault(u => string.Equals((string)u.Attribute("Sid"), identifier, StringComparison.OrdinalIgnoreCase));
            return account != null ? (string)account.Attribute("LoginName") : identifier;
        }

        public List<SPTrustedClaimProvider> TrustedClaimProviders
        {
            get { return SecurityXml.Children(SPFarm.Local.Xml, "TrustedClaimProviders", "TrustedClaimProvider").Select(e => new SPTrustedClaimProvider(e)).ToList(); }
        }

        /// <summary>
        /// The providers for a URL: a forms provider for each forms zone of the web application the URL belongs to,
        /// then (unless forms only) the trusted providers.
        /// </summary>
        internal IEnumerable<SPClaimProvider> GetClaimProvidersForContext(Uri context, SPClaimProviderOperationOptions mode, IEnumerable<string> providerNames)
        {
            var providers = new List<SPClaimProvider>();
            XElement app = SPFarm.Local.Xml.Elements("WebApplication").FirstOrDefault(w =>
            {
                Uri url;
                return Uri.TryCreate(SecurityXml.Get(w, "Url", string.Empty), UriKind.Absolute, out url) && context != null
                    && string.Equals(url.Authority, context.Authority, StringComparison.OrdinalIgnoreCase);
            });
            if (app != null)
                foreach (XElement iis in app.Elements("IisSettings").Where(i => SecurityXml.Get(i, "MembershipProvider") != null))
                    providers.Add(new SPFormsClaimProvider(SecurityXml.Get(iis, "MembershipProvider"), SecurityXml.Get(iis, "RoleProvider")));
            if ((mode & SPClaimProviderOperationOptions.AllowFormsAuthenticationOnly) == 0)
                providers.AddRange(TrustedClaimProviders);
            if (providerNames != null)
                providers = providers.Where(p => providerNames.Contains(p.Name)).ToList();
            return providers;
        }
    }
}
