/*
 * Renders a web control to HTML and escapes its quotes, so the markup can sit inside a JavaScript
 * string literal.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ElriFen.Web;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;



namespace ElriFen.License.Management
{
    public class JsonLicenseData
    {
        public JsonLicenseData(WebControl webControl)
        {
            ControlToRender = webControl;
        }

        public WebControl ControlToRender { get; set; }

        /// <summary>
        /// Removes trailing characters found in trimChars, stopping at the first one that is not.
        /// For example, "a,;," trimmed with ',' and ';' becomes "a".
        /// </summary>
        private void TrimBuilderEnd(StringBuilder builder, params char[] trimChars)
        {
            if (builder != null)
            {
                for (int i = builder.Length; i > 0; i--)
                {
                    bool found = false;
                    foreach (char trimChar in trimChars)
                    {
                        if (trimChar == builder[i - 1])
                        {
                            builder = builder.Remove(i - 1, 1);
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        break;
                    }
                }
            }
        }

        public string GetClientString()
        {
            var clientString = RenderControlEscape(this.ControlToRender);
            return clientString;
        }

        private string Escape(string source)
        {
            // Each quote gets a backslash, so it's becomes it\'s. Backslashes already in the
            // markup are left as they are.
            string escapedString = source.Replace("'", @"\'");
            escapedString = escapedString.Replace("\"", @"\""");
            return escapedString;
        }

        private string RenderControlEscape(Control control)
        {
            var renderString = ControlUtility.Render(control);
            return Escape(renderString);
        }
    }
}
