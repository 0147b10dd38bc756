// Stand-in for Microsoft.SharePoint.Utilities.SPHttpUtility (lookups' part): HTML decoding that can leave the
// encoded tag brackets (&lt; &gt;) as they are, so that decoded text cannot become markup.
namespace Microsoft.SharePoint.Utilities
{
    public static partial class SPHttpUtility
    {
        public static string HtmlDecode(string value, bool doNotDecodeTags)
        {
            if (value == null || !doNotDecodeTags)
                return HtmlDecode(value);
            const string lt = "\u0001lt\u0001", gt = "\u0001gt\u0001";
            string kept = value.Replace("&lt;", lt).Replace("&gt;", gt);
            return HtmlDecode(kept).Replace(lt, "&lt;").Replace(gt, "&gt;");
        }
    }
}
