// Stand-in for Microsoft.SharePoint.Administration.SPContentDatabase, which no registry serves: the content
// database a site collection is in (attributes ContentDatabase and ContentDatabaseConnectionString of the Site element).
namespace Microsoft.SharePoint.Administration
{
    public partial class SPContentDatabase
    {
        private readonly SPSite site;

        internal SPContentDatabase(SPSite site)
        {
            this.site = site;
        }

        public string Name
        {
            get { return SPXml.Get(site.Xml, "ContentDatabase", "WSS_Content"); }
        }

        public string DatabaseConnectionString
        {
            get { return SPXml.Get(site.Xml, "ContentDatabaseConnectionString", string.Empty); }
        }
    }
}
