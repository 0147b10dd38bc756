// Stand-in for Microsoft.SharePoint.Utilities.SPUrlUtility, which no registry serves: URL helpers.
namespace Microsoft.SharePoint.Utilities
{
    public static partial class SPUrlUtility
    {
        /// <summary>Joins two URL parts with exactly one '/' between them.</summary>
        public static string CombineUrl(string baseUrlPath, string additionalNodes)
        {
            baseUrlPath = baseUrlPath ?? string.Empty;
            additionalNodes = additionalNodes ?? string.Empty;
            if (baseUrlPath.Length == 0) return additionalNodes;
            if (additionalNodes.Length == 0) return baseUrlPath;
            return baseUrlPath.TrimEnd('/') + "/" + additionalNodes.TrimStart('/');
        }
    }
}
