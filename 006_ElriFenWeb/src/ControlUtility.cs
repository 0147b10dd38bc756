using System.Globalization;
using System.IO;
using System.Web.UI;

namespace ElriFen.Web
{
    /// <summary>
    /// Helpers for server controls outside a page's own rendering.
    /// </summary>
    public static class ControlUtility
    {
        /// <summary>
        /// The HTML that the control renders.
        /// </summary>
        public static string Render(Control control)
        {
            using (StringWriter text = new StringWriter(CultureInfo.InvariantCulture))
            using (HtmlTextWriter writer = new HtmlTextWriter(text))
            {
                control.RenderControl(writer);
                writer.Flush();
                return text.ToString();
            }
        }
    }
}
