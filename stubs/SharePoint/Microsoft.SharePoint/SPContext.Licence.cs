// Stand-in for Microsoft.SharePoint.SPContext (licence centre): the site map node the request's page stands at.
// Central Administration pages (ElriFen.SharePoint.CentralAdminPageUtil) set it by reflection to pick their tab.
namespace Microsoft.SharePoint
{
    public partial class SPContext
    {
        private System.Web.SiteMapNode m_currentNode;
    }
}
