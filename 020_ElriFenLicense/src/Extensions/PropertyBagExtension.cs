/*
 * Reads and writes named string values in the property bag of the local farm and of a web. Farm
 * changes call the farm's Update after each set or remove. The web change updates the web's
 * property bag. No caller has to save afterwards.
 */
using System;
using System.Globalization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace ElriFen.SharePoint.Extensions
{
    /// <summary>
    /// The farm's and a web's property bag as the licence engine keeps its data there (020's calls); each change is
    /// saved at once.
    /// </summary>
    public static class PropertyBagExtension
    {
        public static string GetPropertyString(this SPFarm farm, string key)
        {
            object value = farm.Properties[key];
            // A missing key gives null. Other values are converted with the invariant culture, so
            // the text does not depend on the server's culture.
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static bool ExistProperty(this SPFarm farm, string key)
        {
            // A key stored with a null value still counts as present.
            return farm.Properties.ContainsKey(key);
        }

        public static void SetProperty(this SPFarm farm, string key, string value)
        {
            farm.Properties[key] = value;
            farm.Update();
        }

        public static void RemoveProperty(this SPFarm farm, string key)
        {
            farm.Properties.Remove(key);
            farm.Update();
        }

        public static void UpdateProperty(this SPWeb web, string key, string value)
        {
            // The web's own AllowUnsafeUpdates value is saved first and restored in finally. The
            // write is thus allowed even on a GET request, and the web is left as found even when
            // Update throws.
            bool allowUnsafeUpdates = web.AllowUnsafeUpdates;
            try
            {
                web.AllowUnsafeUpdates = true;
                SPPropertyBag properties = web.Properties;
                properties[key] = value;
                properties.Update();
            }
            finally
            {
                web.AllowUnsafeUpdates = allowUnsafeUpdates;
            }
        }
    }
}
