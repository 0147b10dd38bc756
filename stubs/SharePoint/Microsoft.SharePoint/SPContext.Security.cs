// Stand-in for Microsoft.SharePoint.SPContext, which no registry serves: the features of the context's site and
// web, in the area of sp-security.
namespace Microsoft.SharePoint
{
    public partial class SPContext
    {
        public SPFeatureCollection SiteFeatures { get { return Site.Features; } }
    }
}
