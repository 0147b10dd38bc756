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
            SID = SecurityXml.Get(principal, "Sid");
            PrincipalId = inSite ? SecurityXml.GetInt(principal, "ID", -1) : -1;
            PrincipalType = isGroup ? SPPrincipalType.SharePointGroup
                : SecurityXml.GetBool(principal, "IsDomainGroup") ? SPPrincipalType.SecurityGroup : SPPrincipalType.User;
        }

        internal SPPrincipalInfo(string loginName, string displayName, int principalId, SPPrincipalType principalType)
        {
            LoginName = loginName;
            DisplayName = displayName;
            PrincipalId = principalId;
            PrincipalType = principalType;
        }

        public string LoginName { get; }

        public string DisplayName { get; }

        public int PrincipalId { get; }

        /// <summary>The Windows SID of the principal (its Sid attribute), or null; internal as in SharePoint, read by reflection.</summary>
        internal string SID { get; }

        public SPPrincipalType PrincipalType { get; }

        public bool IsSharePointGroup { get { return PrincipalType == SPPrincipalType.SharePointGroup; } }
    }
}
