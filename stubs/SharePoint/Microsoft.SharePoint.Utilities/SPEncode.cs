// Stand-in for Microsoft.SharePoint.Utilities.SPEncode, which no registry serves: HTML and URL encoding helpers.
using System.Web;

namespace Microsoft.SharePoint.Utilities
{
    public static partial class SPEncode
    {
        public static string HtmlEncode(string value) { return SPHttpUtility.HtmlEncode(value); }

        public static string UrlEncode(string urlToEncode) { return SPHttpUtility.UrlKeyValueEncode(urlToEncode); }

        /// <summary>Decodes %XX escapes of a URL (a '+' stays a '+').</summary>
        public static string UrlDecodeAsUrl(string urlToDecode)
        {
            return urlToDecode == null ? null : HttpUtility.UrlDecode(urlToDecode.Replace("+", "%2B"));
        }
    }
}
