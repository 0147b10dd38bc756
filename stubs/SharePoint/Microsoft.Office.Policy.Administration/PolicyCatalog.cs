// Stand-in for Microsoft.Office.Policy.Administration, which no registry serves. The product imports this namespace but calls nothing in it;
// this type is here so that the namespace exists. (The information management policies of a site.)
namespace Microsoft.Office.Policy.Administration
{
    public partial class PolicyCatalog
    {
    }
}
