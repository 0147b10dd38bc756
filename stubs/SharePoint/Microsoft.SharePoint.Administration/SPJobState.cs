// Stand-in for Microsoft.SharePoint.Administration.SPJobState, which no registry serves: the state of one run of a
// job over the sites of a content database.
namespace Microsoft.SharePoint.Administration
{
    public partial class SPJobState
    {
    }
}
