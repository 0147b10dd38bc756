// Stand-in for Microsoft.SharePoint.WebControls.InputFormRequiredFieldValidator, which no registry serves.
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class InputFormRequiredFieldValidator : RequiredFieldValidator
    {
        public InputFormRequiredFieldValidator()
        {
            Display = ValidatorDisplay.Dynamic;
            CssClass = "ms-error";
        }
    }
}
