// Stand-in for SharePoint's SPWeb: the web's activated features, which part 009 (Calendar Rollup, through PublishingWeb)
// reads; kept on the web's element as the site's are on the site's.
namespace Microsoft.SharePoint
{
    public partial class SPWeb
    {
        public SPFeatureCollection Features { get { return new SPFeatureCollection(Xml, this); } }
    }
}
