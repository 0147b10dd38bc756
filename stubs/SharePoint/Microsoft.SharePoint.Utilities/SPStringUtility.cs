// Stand-in for Microsoft.SharePoint.Utilities.SPStringUtility, which no registry serves: string helpers.
using System.Linq;

namespace Microsoft.SharePoint.Utilities
{
    public static partial class SPStringUtility
    {
        public static string RemoveNonAlphaNumericChars(string value)
        {
            return value == null ? null : new string(value.Where(char.IsLetterOrDigit).ToArray());
        }
    }
}
