// The in-house GarriRex.ActiveDirectory library (not in the first commit), the members 001 calls: a domain's users and
// groups found by SID, read over LDAP with System.DirectoryServices.
namespace GarriRex.ActiveDirectory.Core
{
    /// <summary>
    /// Who queries the directory: the caller gives the domain and the account to bind with.
    /// </summary>
    public interface IADOperator
    {
        ADOperatorInfo GetOperatorInfo();
    }
}
