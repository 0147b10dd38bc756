using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.SharePoint
{
    public static partial class FieldUtility
    {
        /// <summary>
        /// The history of an append-only text column as HTML, newest first: each version that changed
        /// it, with who wrote it and when.
        /// </summary>
        public static string GetAppendtextAsHtml(SPListItem item, string fieldTitle)
        {
            StringBuilder html = new StringBuilder();
            string later = null;
            foreach (SPListItemVersion version in item.Versions)
            {
                string text = version[fieldTitle] == null ? string.Empty : version[fieldTitle].ToString();
                if (text.Length > 0 && text != later)
                {
                    html.AppendFormat("<div><b>{0} ({1}):</b> {2}</div>",
                        SPHttpUtility.HtmlEncode(version.CreatedBy == null ? string.Empty : version.CreatedBy.LookupValue),
                        version.Created.ToString("g"),
                        text);
                }
                later = text;
            }
            return html.ToString();
        }
    }
}
