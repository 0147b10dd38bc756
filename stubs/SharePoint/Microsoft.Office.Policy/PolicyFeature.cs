// Stand-in for Microsoft.Office.Policy, which no registry serves. The product imports this namespace but calls nothing in it;
// this type is here so that the namespace exists. (An information management policy feature.)
namespace Microsoft.Office.Policy
{
    public partial class PolicyFeature
    {
    }
}
