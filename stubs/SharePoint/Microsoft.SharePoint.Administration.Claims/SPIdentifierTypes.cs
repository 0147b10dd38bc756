// Stand-in for Microsoft.SharePoint.Administration.Claims.SPIdentifierTypes, SPClaimProviderOperationOptions and
// SPClaimEntityTypes, which no registry serves.
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint.Administration.Claims
{
    public enum SPIdentifierTypes { WindowsSamAccountName = 0, WindowsUserPrincipalName = 1, WindowsSimpleName = 2, WindowsSecurityGroupSid = 3 }

    [Flags]
    public enum SPClaimProviderOperationOptions { None = 0, OverrideVisibleConfiguration = 1, AllowFormsAuthenticationOnly = 2 }

    public static partial class SPClaimEntityTypes
    {
        internal const string User = "User";
        internal const string SecurityGroup = "SecGroup";
        internal const string DistributionList = "DistributionList";
        internal const string FormsRole = "FormsRole";

        /// <summary>The entity types a people look-up of those principal types asks claim providers for.</summary>
        public static string[] ConvertFromPrincipalType(Uri context, SPPrincipalType principalType)
        {
            var types = new List<string>();
            if ((principalType & SPPrincipalType.User) != 0) types.Add(User);
            if ((principalType & SPPrincipalType.SecurityGroup) != 0) { types.Add(SecurityGroup); types.Add(FormsRole); }
            if ((principalType & SPPrincipalType.DistributionList) != 0) types.Add(DistributionList);
            return types.ToArray();
        }
    }
}
