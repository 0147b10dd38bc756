// Stand-in for Microsoft.SharePoint.Utilities.SPPrincipalInfo, which no registry serves: a user or group found by
// SPUtility's principal look-ups.
using System.Xml.Linq;

namespace Microsoft.SharePoint.Utilities
{
    public sealed partial class SPPrincipalInfo
    {
        internal SPPrincipalInfo(XElement principal, bool inSite)
        {
            bool isGroup = principal.Name.LocalName == "Group";
            LoginName = isGroup ? SecurityXml.Get(principal, "Name") : SecurityXml.Get(principal, "LoginName", string.Empty);
            DisplayName = SecurityXml.Get(principal, "Name", LoginName);
            Email = SecurityXml.Get(principal, "Email", string.Empty);
            Department = SecurityXml.Get(principal, "Department", string.Empty);
            JobTitle = SecurityXml.Get(principal, "JobTitle", string.Empty);
            SIPAddress = SecurityXml.Get(principal, "SIPAddress", string.Empty);
            PrincipalId = inSite ? SecurityXml.GetInt(principal, "ID", -1) : -1;
            PrincipalType = isGroup ? SPPrincipalType.SharePointGroup
                : SecurityXml.GetBool(principal, "IsDomainGroup") ? SPPrincipalType.SecurityGroup : SPPrincipalType.User;
        }

        internal SPPrincipalInfo(string loginName, string displayName, string email, int principalId, SPPrincipalType principalType)
        {
            LoginName = loginName;
            DisplayName = displayName;
            Email = email;
            PrincipalId = principalId;
            PrincipalType = principalType;
        }

        public string LoginName { get; }

        public string DisplayName { get; }

        public string Email { get; }

        public string Department { get; }

        public string JobTitle { get; }

        public string SIPAddress { get; }

        public int PrincipalId { get; }

        public SPPrincipalType PrincipalType { get; }

        public bool IsSharePointGroup { get { return PrincipalType == SPPrincipalType.SharePointGroup; } }
    }
}
