// Stand-in for Microsoft.SharePoint.WebControls.CheckBoxChoiceField, which no registry serves:
// a multiple-choice column's control drawn as check boxes.
namespace Microsoft.SharePoint.WebControls
{
    public partial class CheckBoxChoiceField : BaseFieldControl
    {
    }
}
