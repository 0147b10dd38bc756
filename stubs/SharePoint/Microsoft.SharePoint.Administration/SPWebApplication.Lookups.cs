// Stand-in for Microsoft.SharePoint.Administration.SPWebApplication (lookups' part): the list view threshold
// (attribute MaxItemsPerThrottledOperation of <WebApplication>, 5000 when absent, as SharePoint's default).
namespace Microsoft.SharePoint.Administration
{
    public partial class SPWebApplication
    {
        public uint MaxItemsPerThrottledOperation
        {
            get { return (uint)SPXml.GetInt(Xml, "MaxItemsPerThrottledOperation", 5000); }
        }
    }
}
