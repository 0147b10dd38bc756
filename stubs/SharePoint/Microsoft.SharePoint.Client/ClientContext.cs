// Stand-in for Microsoft.SharePoint.Client, which no registry serves. The product imports this namespace but calls nothing in it;
// this type is here so that the namespace exists. (The client object model's context.)
namespace Microsoft.SharePoint.Client
{
    public partial class ClientContext
    {
    }
}
