// Stand-in for Microsoft.SharePoint.WebControls.UIVersionedContent, which no registry serves:
// shows its content template only when the web's UI version is the control's UIVersion.
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    [ParseChildren(true)]
    public partial class UIVersionedContent : Control, INamingContainer
    {
        public int UIVersion { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(TemplateContainer))]
        public ITemplate ContentTemplate { get; set; }

        private bool IsCurrentVersion
        {
            get
            {
                SPContext context = SPContext.Current;
                return UIVersion == 0 || context == null || context.Web == null || context.Web.UIVersion == UIVersion;
            }
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            if (ContentTemplate == null || !IsCurrentVersion)
                return;
            TemplateContainer container = new TemplateContainer();
            ContentTemplate.InstantiateIn(container);
            Controls.Add(container);
        }
    }
}
