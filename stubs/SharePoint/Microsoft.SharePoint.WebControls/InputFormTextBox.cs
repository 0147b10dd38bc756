// Stand-in for Microsoft.SharePoint.WebControls.InputFormTextBox, which no registry serves:
// a text box of a settings page (an input, or a textarea when multi-line or rich text).
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class InputFormTextBox : TextBox
    {
        private bool richText;

        public bool RichText
        {
            get { return richText; }
            set
            {
                richText = value;
                if (value)
                    TextMode = TextBoxMode.MultiLine;
            }
        }
    }
}
