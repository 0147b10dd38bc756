// Stand-in for Microsoft.SharePoint.WebControls.RenderingTemplate, which no registry serves:
// a named template declared in a .ascx under _controltemplates.
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    [ParseChildren(true)]
    public partial class RenderingTemplate : Control
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(TemplateContainer))]
        public ITemplate Template { get; set; }
    }
}
