// Stand-in for Microsoft.SharePoint.WebControls.SPRibbon (continued): whether the ribbon's commands can be used; a
// disabled ribbon is rendered greyed (class ms-cui-disabled).
namespace Microsoft.SharePoint.WebControls
{
    public partial class SPRibbon
    {
        private bool disabled;

        public bool Enabled
        {
            get { return !disabled; }
            set { disabled = !value; }
        }
    }
}
