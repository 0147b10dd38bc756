// Stand-in for Microsoft.SharePoint.WebControls.InputFormRegularExpressionValidator, which no registry serves.
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class InputFormRegularExpressionValidator : RegularExpressionValidator
    {
        public InputFormRegularExpressionValidator()
        {
            Display = ValidatorDisplay.Dynamic;
            CssClass = "ms-error";
        }
    }
}
