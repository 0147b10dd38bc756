// Stand-in for Microsoft.SharePoint.WebPartPages.WebPartPreview, which no registry serves:
// the container that shows a web part in the web part gallery's preview.
using System.Web.UI;

namespace Microsoft.SharePoint.WebPartPages
{
    public partial class WebPartPreview : Control, INamingContainer
    {
    }
}
