using System.Runtime.Serialization;

namespace ElriFen.EnterpriseSolution.DAL.ServiceAgents.FBAModule
{
    /// <summary>
    /// Client copy of the forms claims service's principal (019's Contracts.PrincipalInfo), under the same data
    /// contract name.
    /// </summary>
    [DataContract(Name = "PrincipalInfo", Namespace = "http://schemas.datacontract.org/2004/07/ElriFen.EnterpriseSolution.Services.Contracts")]
    public class PrincipalInfo
    {
        [DataMember]
        public string LoginName { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public int PrincipalId { get; set; }

        [DataMember]
        public SPPrincipalType PrincipalType { get; set; }
    }
}
