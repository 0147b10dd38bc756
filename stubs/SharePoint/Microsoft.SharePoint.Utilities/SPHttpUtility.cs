// Stand-in for Microsoft.SharePoint.Utilities.SPHttpUtility, which no registry serves: HTML, URL and script
// encoding helpers.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Microsoft.SharePoint.Utilities
{
    public static partial class SPHttpUtility
    {
        public static string HtmlEncode(string value)
        {
            return value == null ? null : HttpUtility.HtmlEncode(value).Replace("'", "&#39;");
        }

        public static void HtmlEncode(string value, TextWriter output)
        {
            output.Write(HtmlEncode(value));
        }

        public static string HtmlDecode(string value)
        {
            return value == null ? null : HttpUtility.HtmlDecode(value);
        }

        public static string HtmlUrlAttributeEncode(string url)
        {
            return HtmlEncode(UrlPathEncode(url, true));
        }

        /// <summary>The text as it is: SharePoint's marker for text already safe for HTML.</summary>
        public static string NoEncode(string value)
        {
            return value;
        }

        /// <summary>Encodes the path part of a URL (spaces, non-ASCII and unsafe characters), keeping the query and, if allowed, the fragment.</summary>
        public static string UrlPathEncode(string urlToEncode, bool allowHashParameter)
        {
            if (string.IsNullOrEmpty(urlToEncode)) return urlToEncode;
            int cut = urlToEncode.IndexOf('?');
            int hash = urlToEncode.IndexOf('#');
            if (hash >= 0 && (cut < 0 || hash < cut)) cut = hash;
            string path = cut >= 0 ? urlToEncode.Substring(0, cut) : urlToEncode;
            string rest = cut >= 0 ? urlToEncode.Substring(cut) : string.Empty;
            if (!allowHashParameter && rest.Contains("#")) rest = rest.Replace("#", "%23");
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(path))
            {
                char c = (char)b;
                if (b < 0x80 && (char.IsLetterOrDigit(c) || "/:.-_~!$&'()*+,;=@%".IndexOf(c) >= 0)) sb.Append(c);
                else sb.Append('%').Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }
            return sb.ToString() + rest;
        }

        /// <summary>Encodes a value for a query string: everything but letters, digits and "-_.!*'()" as %XX of its UTF-8 bytes.</summary>
        public static string UrlKeyValueEncode(string keyOrValueToEncode)
        {
            if (string.IsNullOrEmpty(keyOrValueToEncode)) return keyOrValueToEncode;
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(keyOrValueToEncode))
            {
                char c = (char)b;
                if (b < 0x80 && (char.IsLetterOrDigit(c) || "-_.!*'()".IndexOf(c) >= 0)) sb.Append(c);
                else sb.Append('%').Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        public static string UrlKeyValueDecode(string keyOrValueToDecode)
        {
            return keyOrValueToDecode == null ? null : HttpUtility.UrlDecode(keyOrValueToDecode);
        }

        public static string UrlEncodeFilenameForHttpHeader(string filename)
        {
            return UrlKeyValueEncode(filename);
        }

        /// <summary>Escapes text for a JavaScript string literal (quotes, backslashes, line breaks, '&lt;' and non-ASCII as \uXXXX).</summary>
        public static string EcmaScriptStringLiteralEncode(string scriptLiteralToEncode)
        {
            if (string.IsNullOrEmpty(scriptLiteralToEncode)) return scriptLiteralToEncode;
            var sb = new StringBuilder();
            foreach (char c in scriptLiteralToEncode)
            {
                if (c == '\\') sb.Append("\\\\");
                else if (c == '\'') sb.Append("\\'");
                else if (c == '"') sb.Append("\\\"");
                else if (c == '\n') sb.Append("\\n");
                else if (c == '\r') sb.Append("\\r");
                else if (c < 0x20 || c > 0x7e || c == '<' || c == '>' || c == '&') sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>The text of simple HTML: tags dropped, &lt;br&gt; and block ends as line breaks, entities decoded, cut to the length.</summary>
        public static string ConvertSimpleHtmlToText(string htmlToConvert, int maxLength)
        {
            if (string.IsNullOrEmpty(htmlToConvert)) return htmlToConvert;
            string text = Regex.Replace(htmlToConvert, @"<\s*br\s*/?\s*>|</\s*(p|div|li|tr)\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            text = HttpUtility.HtmlDecode(text).Trim();
            return maxLength >= 0 && text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }
    }
}
