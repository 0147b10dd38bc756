// Stand-in for Microsoft.SharePoint.SPFieldDateTime (added by base-web): date and time columns are edited on list
// forms through a DateTimeField.
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
    public partial class SPFieldDateTime
    {
        public override BaseFieldControl FieldRenderingControl
        {
            get
            {
                BaseFieldControl control = new DateTimeField();
                control.FieldName = InternalName;
                return control;
            }
        }
    }
}
