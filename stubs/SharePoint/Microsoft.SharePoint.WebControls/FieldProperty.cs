// Stand-in for Microsoft.SharePoint.WebControls.FieldProperty, which no registry serves: writes one property of its
// field (PropertyName: InternalName, Title, Type), as SharePoint's CompositeField template does in its
// <!-- FieldName="..." FieldInternalName="..." FieldType="..." --> comment.
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public class FieldProperty : FieldMetadata
    {
        public string PropertyName { get; set; }

        protected override void Render(HtmlTextWriter output)
        {
            if (Field == null)
                return;
            string value = PropertyName == "InternalName" ? Field.InternalName
                : PropertyName == "Title" ? Field.Title
                : PropertyName == "Type" ? Field.Type.ToString() : null;
            output.Write(HttpUtility.HtmlEncode(value));
        }
    }
}
