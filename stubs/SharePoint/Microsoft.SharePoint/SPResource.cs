// Stand-in for Microsoft.SharePoint.SPResource, which no registry serves: SharePoint's own strings, read from the
// "core" resource file (core[.culture].resx in the web application's App_GlobalResources or the setup path's
// Resources folder); the key itself when a string is missing.
using System.Globalization;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint
{
    public static partial class SPResource
    {
        public static string GetString(string name, params object[] values)
        {
            return GetString(CultureInfo.CurrentUICulture, name, values);
        }

        public static string GetString(CultureInfo culture, string name, params object[] values)
        {
            string text = SPResourceFiles.Find("core", name, (uint)(culture ?? CultureInfo.CurrentUICulture).LCID) ?? name;
            return values == null || values.Length == 0 ? text : string.Format(culture, text, values);
        }
    }
}
