// Stand-in for Microsoft.SharePoint.SPField (part of the web controls area): the control that
// renders and edits the field on list forms.
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
    public partial class SPField
    {
        public virtual BaseFieldControl FieldRenderingControl
        {
            get
            {
                BaseFieldControl control = this is SPFieldUser ? new UserField()
                    : this is SPFieldRecurrence ? new RecurrenceField()
                    : GetType() == typeof(SPFieldLookup) && !((SPFieldLookup)this).AllowMultipleValues ? new LookupField()
                    : new BaseFieldControl();
                control.FieldName = InternalName;
                return control;
            }
        }
    }
}
