// Stand-in for Microsoft.SharePoint.SPFieldNumber, which no registry serves: the static text of a number that
// Batch Edit's column copiers (023 FieldCopy) write into text columns.
using System.Globalization;

namespace Microsoft.SharePoint
{
    public partial class SPFieldNumber
    {
        public static string GetFieldValueAsText(double value, CultureInfo culture, bool showAsPercentage, SPNumberFormatTypes format)
        {
            string pattern = format == SPNumberFormatTypes.Automatic ? "G" : "N" + (int)format;
            return showAsPercentage ? (value * 100).ToString(pattern, culture) + " %" : value.ToString(pattern, culture);
        }
    }
}
