using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;

namespace ElriFen.Web
{
    /// <summary>
    /// Builds the URLs that the products' pages redirect to and the script URLs they register.
    /// </summary>
    public static class UrlUtility
    {
        /// <summary>
        /// Appends the parameters, URL-encoded, to the query string of the URL. A URL without a query
        /// gets "?", and a URL that already ends in "?" or "&amp;" gets no extra separator.
        /// </summary>
        public static string AppendParameters(string url, IDictionary<string, string> parameters)
        {
            StringBuilder builder = new StringBuilder(url ?? string.Empty);
            if (parameters == null || parameters.Count == 0)
            {
                return builder.ToString();
            }

            string separator;
            if (builder.ToString().IndexOf('?') < 0)
            {
                separator = "?";
            }
            else if (builder.Length > 0 && (builder[builder.Length - 1] == '?' || builder[builder.Length - 1] == '&'))
            {
                separator = string.Empty;
            }
            else
            {
                separator = "&";
            }

            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                builder.Append(separator);
                builder.Append(HttpUtility.UrlEncode(parameter.Key));
                builder.Append('=');
                builder.Append(HttpUtility.UrlEncode(parameter.Value ?? string.Empty));
                separator = "&";
            }
            return builder.ToString();
        }

        /// <summary>
        /// The URL of a page with the parameters as its query string.
        /// </summary>
        public static string MakeUrl(string pageUrl, IDictionary<string, string> parameters)
        {
            return AppendParameters(pageUrl, parameters);
        }

        /// <summary>
        /// Adds the file version of the assembly to a script URL ("v=1.2.3.4"), so that a browser loads
        /// the script again after the product is upgraded.
        /// </summary>
        public static string MakeSuffixedJavascriptUrl(string scriptUrl, Assembly assembly)
        {
            string version = null;
            AssemblyFileVersionAttribute fileVersion =
                (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyFileVersionAttribute));
            if (fileVersion != null)
            {
                version = fileVersion.Version;
            }
            if (string.IsNullOrEmpty(version))
            {
                version = assembly.GetName().Version.ToString();
            }

            Dictionary<string, string> suffix = new Dictionary<string, string>();
            suffix.Add("v", version);
            return AppendParameters(scriptUrl, suffix);
        }

        /// <summary>
        /// Adds a script to a client event attribute (such as "onclick") of a server control, after
        /// the script the attribute already holds. A script that is there already is not added again.
        /// </summary>
        public static void AddClientEventHandle(IAttributeAccessor control, string eventName, string script)
        {
            string existing = control.GetAttribute(eventName);
            if (string.IsNullOrEmpty(existing))
            {
                control.SetAttribute(eventName, script);
                return;
            }
            if (existing.Contains(script))
            {
                return;
            }
            string separator = existing.TrimEnd().EndsWith(";") ? string.Empty : ";";
            control.SetAttribute(eventName, existing + separator + script);
        }
    }
}
