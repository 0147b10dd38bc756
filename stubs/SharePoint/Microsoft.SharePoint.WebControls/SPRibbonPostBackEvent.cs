// Stand-in for Microsoft.SharePoint.WebControls.SPRibbonPostBackEvent, which no registry serves: a ribbon command
// posted back to the page (see SPRibbonPostBackCommand).
namespace Microsoft.SharePoint.WebControls
{
    public partial class SPRibbonPostBackEvent
    {
        internal SPRibbonPostBackEvent(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }
}
