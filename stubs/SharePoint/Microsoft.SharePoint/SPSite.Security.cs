// Stand-in for Microsoft.SharePoint.SPSite, which no registry serves: the user a site is opened for, its system
// account and owner, in the area of sp-security.
using System;
using System.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPSite
    {
        /// <summary>The system account when the site was opened inside SPSecurity.RunWithElevatedPrivileges, else null.</summary>
        string elevatedLogin = SPSecurity.IsElevated ? SPPrincipalStore.SystemAccountLogin : null;

        /// <summary>The login the site acts for: the system account when opened elevated, else the opener's token or the request's user (UserLoginName).</summary>
        internal string SecurityLogin { get { return elevatedLogin ?? UserLoginName; } }

        void OpenFor(SPUserToken userToken)
        {
            elevatedLogin = null;
            UserLoginName = userToken.LoginName;
        }

        public SPSite(string requestUrl, SPUserToken userToken) : this(requestUrl)
        {
            OpenFor(userToken);
        }

        public SPSite(Guid id, SPUserToken userToken) : this(id)
        {
            OpenFor(userToken);
        }

        public SPSite(Guid id, Administration.SPUrlZone zone, SPUserToken userToken) : this(id, zone)
        {
            OpenFor(userToken);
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
    }
}
