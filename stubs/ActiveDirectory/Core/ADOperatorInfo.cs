// Stand-in for GarriRex.ActiveDirectory.Core.ADOperatorInfo: the domain and account a directory query runs as.
namespace GarriRex.ActiveDirectory.Core
{
    public class ADOperatorInfo
    {
        public string OperateDomainName { get; set; }
        public string UserLoginName { get; set; }
        public string Password { get; set; }
    }
}
