using ElriFen.SharePoint;
using System.Collections.Generic;


using Microsoft.SharePoint;
using System.Web.Script.Serialization;

namespace ElriFen.CrossSiteLookup.Service
{
    public interface ILookupValueServices
    {
        /// <summary>
        /// Get the lookup column options in the parent list by the lookup parameter, which sets the field values.
        /// </summary>
        /// <param name="parentNode">Parent lookup parameter node</param>
        /// <returns>List of the mapped lookup value</returns>
        List<LookupValue> GetLookupValues(LookupParameter parentNode);

        /// <summary>
        /// Get the lookup column options in the specific parent list by the lookup parameter, which sets the field values.
        /// </summary>
        /// <param name="list">Parent lookup list</param>
        /// <param name="parentNode">Parent lookup parameter node</param>
        /// <returns>list of the mapped lookup values</returns>
        List<LookupValue> GetLookupValues(SPList list, LookupParameter parentNode);

        /// <summary>
        /// Get the lookup column option values in the special parent list, which use the parent node as filters.
        /// The result format as the following ["1;#" , "2;#" , "3;#", ... , "n;#"].
        /// </summary>
        /// <param name="parentNode">Parent lookup column parameter</param>
        /// <returns>Lookup column option value strings.</returns>
        string GetLookupValuesAsString(LookupParameter parentNode);

        /// <summary>
        /// Get the lookup column option values in the specific parent list, which use the parent node as filters.
        /// The result format as the following ["1;#" , "2;#" , "3;#", ... , "n;#"]
        /// </summary>
        /// <param name="list">The parent lookup list.</param>
        /// <param name="parentNode">Parent lookup column parameter.</param>
        /// <returns>Lookup column option values strings.</returns>
        string GetLookupValuesAsString(SPList list, LookupParameter parentNode);

        /// <summary>
        /// Get the lookup column option values in the parent list, which use the parent node as filters.
        /// The result format as the following ["1" , "2" , "3", ... , "n"]. Remove the lookup id and ";#" strings.
        /// </summary>
        /// <param name="parentNode">Parent lookup column parameter</param>
        /// <returns>Multiline values</returns>
        string GetMultiLookupValuesAsString(LookupParameter parentNode);

        /// <summary>
        /// Same result as the overload above, but it reads the given list instead of the one
        /// resolved from parentNode.
        /// </summary>
        string GetMultiLookupValuesAsString(SPList list, LookupParameter parentNode);

        /// <summary>
        /// Reports whether the list holds more items than fit in one page of lookup options.
        /// </summary>
        bool HasMoreData(SPList list);

        /// <summary>
        /// Same check as above, against an explicit item limit.
        /// </summary>
        bool HasMoreData(SPList list, uint limit);

        /// <summary>
        /// Returns lookup values for the most recently created item, serialized as JSON.
        /// </summary>
        string GetLastCreateItemLookupValuesAsJson(LookupParameter parentNode);
    }
}
