/*
 * Carries one principal across the WCF boundary as a data contract holding a login name, display
 * name, SharePoint ID and principal type; the properties are set only by the constructor.
 */
using System.Runtime.Serialization;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.EnterpriseSolution.Services.Contracts
{
    [DataContract]
    public class PrincipalInfo
    {
        [DataMember]
        public string LoginName { get; private set; }

        [DataMember]
        public string DisplayName { get; private set; }

        [DataMember]
        public int PrincipalId { get; private set; }

        [DataMember]
        public SPPrincipalType PrincipalType { get; private set; }

        /// <summary>
        /// The service passes -1 as principalId for principals that it did not look up in a site.
        /// </summary>
        public PrincipalInfo(string loginName, string displayName, int principalId, SPPrincipalType principalType)
        {
            LoginName = loginName;
            DisplayName = displayName;
            PrincipalId = principalId;
            PrincipalType = principalType;
        }

    }
}
