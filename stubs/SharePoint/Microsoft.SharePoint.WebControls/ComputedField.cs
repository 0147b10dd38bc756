// Stand-in for Microsoft.SharePoint.WebControls.ComputedField, which no registry serves: the control of a column
// whose value is computed (such as a lookup that counts related items): its text in every mode, nothing to edit.
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class ComputedField : BaseFieldControl
    {
        protected override void CreateChildControls()
        {
        }

        protected override void RenderFieldForInput(HtmlTextWriter output)
        {
            RenderFieldForDisplay(output);
        }

        /// <summary>A computed value is not written back.</summary>
        public override void UpdateFieldValueInItem()
        {
        }
    }
}
