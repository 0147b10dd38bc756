// Stand-in for Microsoft.SharePoint.WebControls.FieldMetadata, which no registry serves:
// a form component bound to one field of its item context's list, by internal name.
namespace Microsoft.SharePoint.WebControls
{
    public partial class FieldMetadata : FormComponent
    {
        private string fieldName;
        private SPField m_fld;

        public virtual string FieldName
        {
            get { return fieldName ?? (m_fld == null ? null : m_fld.InternalName); }
            set
            {
                fieldName = value;
                m_fld = null;
            }
        }

        public virtual SPField Field
        {
            get
            {
                if (m_fld == null && !string.IsNullOrEmpty(fieldName) && Fields != null)
                    m_fld = Fields.GetFieldByInternalName(fieldName);
                return m_fld;
            }
        }
    }
}
