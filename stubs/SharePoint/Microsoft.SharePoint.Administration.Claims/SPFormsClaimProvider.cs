// Stand-in for Microsoft.SharePoint.Administration.Claims.SPFormsClaimProvider, which no registry serves: resolves
// forms users and roles through the ASP.NET membership and role providers named in the web application's IIS
// settings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Security;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.Administration.Claims
{
    public partial class SPFormsClaimProvider : SPClaimProvider
    {
        readonly string membershipProvider;
        readonly string roleProvider;

        internal SPFormsClaimProvider(string membershipProvider, string roleProvider)
        {
            this.membershipProvider = membershipProvider;
            this.roleProvider = roleProvider;
        }

        public override string Name { get { return "Forms"; } }

        public override PickerEntity[] Resolve(Uri context, string[] entityTypes, string resolveInput)
        {
            var found = new List<PickerEntity>();
            bool users = entityTypes == null || entityTypes.Contains(SPClaimEntityTypes.User);
            bool roles = entityTypes == null || entityTypes.Contains(SPClaimEntityTypes.FormsRole);
            MembershipProvider members = string.IsNullOrEmpty(membershipProvider) ? null : Membership.Providers[membershipProvider];
            if (users && members != null)
            {
                MembershipUser user = members.GetUser(resolveInput, false);
                if (user != null) found.Add(Entity(user.UserName, user.UserName, "FormsUser", true, membershipProvider));
            }
            RoleProvider roleSource = string.IsNullOrEmpty(roleProvider) ? null : Roles.Providers[roleProvider];
            if (roles && roleSource != null && roleSource.RoleExists(resolveInput))
                found.Add(Entity(resolveInput, resolveInput, "FormsRole", false, roleProvider));
            return found.ToArray();
        }

        PickerEntity Entity(string key, string display, string entityType, bool identity, string provider)
        {
            var claim = new SPClaim(identity, identity ? '#' : '-', 'f', provider.ToLowerInvariant(), key.ToLowerInvariant());
            return new PickerEntity
            {
                Key = claim.ToEncodedString(),
                DisplayText = display,
                EntityType = entityType,
                ProviderName = Name,
                ProviderDisplayName = Name,
                IsResolved = true,
                Claim = claim,
            };
        }
    }
}
