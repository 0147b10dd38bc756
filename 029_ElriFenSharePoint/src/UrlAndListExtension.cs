using Microsoft.SharePoint;

namespace ElriFen.SharePoint
{
    /// <summary>Extension forms of FieldUtility.GetHostUrl and ListUtility.GetFormByType.</summary>
    public static class UrlAndListExtension
    {
        /// <summary>The scheme and host of a URL ("http://host:port").</summary>
        public static string GetHostUrl(this string siteUrl)
        {
            return FieldUtility.GetHostUrl(siteUrl);
        }

        public static SPForm GetFormByType(this SPList list, PAGETYPE pageType)
        {
            return ListUtility.GetFormByType(list, pageType);
        }
    }
}
