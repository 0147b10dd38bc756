// Stand-in for Microsoft.SharePoint.BusinessData.Administration, which no registry serves. The product imports this namespace but calls nothing in it;
// this type is here so that the namespace exists. (The catalog of Business Data Connectivity models as administrators edit it.)
namespace Microsoft.SharePoint.BusinessData.Administration
{
    public partial class AdministrationMetadataCatalog
    {
    }
}
