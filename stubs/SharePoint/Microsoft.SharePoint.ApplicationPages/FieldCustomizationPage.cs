// Stand-in for Microsoft.SharePoint.ApplicationPages.FieldCustomizationPage and FieldEditPage, which no registry
// serves: the pages that create a column (_layouts/FldNew.aspx) and change one (_layouts/FldEdit.aspx). A custom
// column type's editor control is placed in FieldEditorNewSection; the edit page's BtnDelete deletes the column.
// Field editors reach both fields through reflection, as they are not public.
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.ApplicationPages
{
    public partial class FieldCustomizationPage : LayoutsPageBase
    {
        protected PlaceHolder FieldEditorNewSection;
    }

    public partial class FieldEditPage : FieldCustomizationPage
    {
        protected Button BtnDelete;
    }
}
