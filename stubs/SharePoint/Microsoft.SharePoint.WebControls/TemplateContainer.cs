// Stand-in for Microsoft.SharePoint.WebControls.TemplateContainer, which no registry serves:
// the naming container a template-based control instantiates its template in.
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class TemplateContainer : Control, INamingContainer
    {
    }
}
