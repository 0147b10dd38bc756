// Stand-in for Microsoft.SharePoint.SPSite, which no registry serves: the user a site is opened for, its system
// account and owner, in the area of sp-security.
using System;
using System.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPSite
    {
        /// <summary>The login the site acts for, taken when the site is opened (see SPSecurity.AmbientLogin).</summary>
        internal string SecurityLogin { get; private set; } = SPSecurity.AmbientLogin;

        public SPSite(string requestUrl, SPUserToken userToken) : this(requestUrl)
        {
            SecurityLogin = userToken.LoginName;
        }

        public SPSite(Guid id, SPUserToken userToken) : this(id)
        {
            SecurityLogin = userToken.LoginName;
        }

        public SPSite(Guid id, Administration.SPUrlZone zone, SPUserToken userToken) : this(id, zone)
        {
            SecurityLogin = userToken.LoginName;
        }

        public SPUserToken UserToken { get { return new SPUserToken(SecurityLogin); } }

        public SPUser SystemAccount { get { return SPPrincipalStore.EnsureUser(RootWeb, SPPrincipalStore.SystemAccountLogin); } }

        /// <summary>The site collection's owner: the user named by the site's Owner attribute (a login).</summary>
        public SPUser Owner
        {
            get
            {
                string login = SecurityXml.Get(Xml, "Owner");
                return string.IsNullOrEmpty(login) ? null : SPPrincipalStore.EnsureUser(RootWeb, login);
            }
            set { SecurityXml.Set(Xml, "Owner", value == null ? null : value.LoginName); }
        }

        public bool CatchAccessDeniedException { get; set; } = true;

        public SPBasePermissions GetEffectiveRightsForAcl(SPReusableAcl acl)
        {
            return SPPermissionEvaluator.Permissions(RootWeb, acl.Scope, SecurityLogin);
        }

        public Administration.SPContentDatabase ContentDatabase { get { return new Administration.SPContentDatabase(this); } }

        public SPFeatureCollection Features { get { return new SPFeatureCollection(Xml, this); } }

        public Administration.SPFeatureDefinitionCollection FeatureDefinitions { get { return Administration.SPFarm.Local.FeatureDefinitions; } }

        public SPEventReceiverDefinitionCollection EventReceivers { get { return new SPEventReceiverDefinitionCollection(Xml); } }
    }
}
