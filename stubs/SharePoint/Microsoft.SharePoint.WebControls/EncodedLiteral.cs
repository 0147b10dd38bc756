// Stand-in for Microsoft.SharePoint.WebControls.EncodedLiteral, which no registry serves:
// text written to the page HTML-encoded (or as the chosen encoding).
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public enum EncodeMethod { HtmlEncode = 0, HtmlEncodeAllowSimpleTextFormatting = 1, EcmaScriptStringLiteralEncode = 2, NoEncode = 3 }

    public partial class EncodedLiteral : Control
    {
        public string Text { get; set; }
        public EncodeMethod EncodeMethod { get; set; }

        protected override void Render(HtmlTextWriter output)
        {
            string text = Text ?? string.Empty;
            switch (EncodeMethod)
            {
                case EncodeMethod.NoEncode:
                    output.Write(text);
                    break;
                case EncodeMethod.EcmaScriptStringLiteralEncode:
                    output.Write(HttpUtility.JavaScriptStringEncode(text));
                    break;
                case EncodeMethod.HtmlEncodeAllowSimpleTextFormatting:
                    output.Write(HttpUtility.HtmlEncode(text).Replace("\r\n", "<br/>").Replace("\n", "<br/>"));
                    break;
                default:
                    output.Write(HttpUtility.HtmlEncode(text));
                    break;
            }
        }
    }
}
