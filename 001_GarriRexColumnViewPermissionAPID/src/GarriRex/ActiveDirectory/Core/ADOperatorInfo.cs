// The in-house GarriRex.ActiveDirectory library (not in the first commit), the members 001 calls: a domain's users and
// groups found by SID, read over LDAP with System.DirectoryServices.
namespace GarriRex.ActiveDirectory.Core
{
    /// <summary>
    /// The domain a query runs in, and the account it binds with; an empty login binds as the process identity.
    /// </summary>
    public class ADOperatorInfo
    {
        public string OperateDomainName { get; set; }

        public string UserLoginName { get; set; }

        public string Password { get; set; }
    }
}
