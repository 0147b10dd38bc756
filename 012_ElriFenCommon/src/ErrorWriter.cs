using System;
using System.Text;
using System.Web;

namespace ElriFen.Common
{
    /// <summary>
    /// How much of an error an ErrorWriter shows.
    /// </summary>
    public enum ErrorStyle
    {
        /// <summary>The messages only, with a link that shows the details.</summary>
        Link,
        /// <summary>Type, message and stack trace of the error and its inner errors.</summary>
        Detail,
        Detailed = Detail
    }

    /// <summary>
    /// Writes errors as HTML for an error page or in place of a web part's output.
    /// </summary>
    public class ErrorWriter
    {
        private readonly ErrorStyle style;
        private readonly StringBuilder html = new StringBuilder();

        public ErrorWriter(ErrorStyle style)
        {
            this.style = style;
        }

        public void Write(Exception error)
        {
            if (error == null)
            {
                return;
            }
            if (error is HttpUnhandledException && error.InnerException != null)
            {
                error = error.InnerException;
            }

            StringBuilder messages = new StringBuilder();
            StringBuilder details = new StringBuilder();
            for (Exception e = error; e != null; e = e.InnerException)
            {
                if (messages.Length > 0)
                {
                    messages.Append("<br/>");
                }
                messages.Append(HttpUtility.HtmlEncode(e.Message));
                details.AppendFormat("<div><b>{0}</b>: {1}<pre>{2}</pre></div>",
                    HttpUtility.HtmlEncode(e.GetType().FullName), HttpUtility.HtmlEncode(e.Message), HttpUtility.HtmlEncode(e.StackTrace ?? string.Empty));
            }

            if (style == ErrorStyle.Link)
            {
                string id = "errorDetail" + Guid.NewGuid().ToString("N");
                html.AppendFormat("<div class=\"ms-error\">{0} <a href=\"javascript:void(0)\" onclick=\"var d=document.getElementById('{1}');d.style.display=d.style.display=='none'?'':'none';\">Details</a><div id=\"{1}\" style=\"display:none\">{2}</div></div>",
                    messages, id, details);
            }
            else
            {
                html.AppendFormat("<div class=\"ms-error\">{0}</div>", details);
            }
        }

        public override string ToString()
        {
            return html.ToString();
        }
    }
}
