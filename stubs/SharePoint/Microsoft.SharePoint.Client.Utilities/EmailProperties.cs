// Stand-in for Microsoft.SharePoint.Client.Utilities, which no registry serves. The product imports this namespace but calls nothing in it;
// this type is here so that the namespace exists. (The client object model's e-mail message.)
namespace Microsoft.SharePoint.Client.Utilities
{
    public partial class EmailProperties
    {
    }
}
