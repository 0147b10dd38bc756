// Stand-in for Microsoft.SharePoint.SPFieldCurrency, which no registry serves: the static text of an amount that
// Batch Edit's column copiers (023 FieldCopy) write into text columns.
using System.Globalization;

namespace Microsoft.SharePoint
{
    public partial class SPFieldCurrency
    {
        public static string GetFieldValueAsText(double value, CultureInfo culture, int currencyLocaleId, SPNumberFormatTypes format)
        {
            NumberFormatInfo money = new CultureInfo(currencyLocaleId).NumberFormat;
            if (format != SPNumberFormatTypes.Automatic)
            {
                money = (NumberFormatInfo)money.Clone();
                money.CurrencyDecimalDigits = (int)format;
            }
            return value.ToString("C", money);
        }
    }
}
