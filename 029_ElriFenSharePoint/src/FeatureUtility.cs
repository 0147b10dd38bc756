using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Text.RegularExpressions;

namespace ElriFen.SharePoint
{
    /// <summary>
    ///  SharePoint Feature attribute utility.
    /// </summary>
    public class FeatureUtility
    {
        private static readonly string FeatureManufacturerKey = "Manufacturer";
        private static readonly string ElriFenValue = "ElriFen";
        private static readonly string LogConfigurationProperty = "LogConfiguration";

        /// <summary>
        /// Gets all activated features in current site collection which were created by ElriFen.
        /// </summary>
        /// <returns>List of features.</returns>
        public static List<SPFeature> GetElriFenFeatures()
        {
            // Reads SPContext.Current, so this overload works only inside a request that has a
            // SharePoint context.
            return FeatureUtility.GetElriFenFeatures(SPContext.Current.Site);
        }

        /// <summary>
        /// Gets all activated features in specify site collection which were created by ElriFen.
        /// </summary>
        /// <param name="site">The site collection.</param>
        /// <returns>List of features.</returns>
        public static List<SPFeature> GetElriFenFeatures(SPSite site)
        {
            // An empty list is returned for a null site or when no feature matches; callers never
            // get null.
            List<SPFeature> list = new List<SPFeature>();
            if (site != null)
            {
                foreach (SPFeature feature in site.Features)
                {
                    try
                    {
                        // Only features whose definition carries the Manufacturer property with
                        // the exact value "ElriFen" are kept; the comparison is case-sensitive.
                        if (feature.Definition.Properties[FeatureUtility.FeatureManufacturerKey].Value == ElriFenValue)
                        {
                            // Only features in the site collection's own Features collection are
                            // seen, so web-scoped or farm-scoped features are not listed here.
                            list.Add(feature);
                        }
                    }
                    catch (Exception)
                    {
                      //cannot read properties skip this feature.
                    }
                }
            }
            return list;
        }

        /// <summary>
        ///  Gets product name from SPFeature's Title property.
        /// </summary>
        /// <param name="featureTitle">SPFeature's Title propery</param>
        /// <returns></returns>
        public static string GetProductName(string featureTitle)
        {
            string productName = featureTitle;
            string productVersion = string.Empty;
            GetProductNameAndVersion(featureTitle, out productName, out productVersion);
            return productName;
        }

        /// <summary>
        ///  Gets product version from SPFeature's Title property.
        /// </summary>
        /// <param name="featureTitle">SPFeature's Title propery</param>
        /// <returns></returns>
        public static string GetProductVersion(string featureTitle)
        {
            string productName = featureTitle;
            string productVersion = string.Empty;
            GetProductNameAndVersion(featureTitle, out productName, out productVersion);
            return productVersion;
        }

        /// <summary>
        ///  Gets product name and product version from SPFeature's Title property.
        /// </summary>
        /// <param name="featureTitle">SPFeature's Title propery</param>
        /// <param name="productName">product name</param>
        /// <param name="productVersion">product version</param>
        /// <returns>If is product feature return true or return false.</returns>
        public static bool GetProductNameAndVersion(string featureTitle, out string productName, out string productVersion)
        {
            //parse product version from product feature's title
            Regex r = new Regex(@" *\d{1,2}\.\d{1,2}\.\d{3,4}\.\d+ *$", RegexOptions.RightToLeft);
            // RightToLeft anchors the search at the end, so only a trailing version is matched.
            // For example, "Tix Reports 2.1.1030.7" gives name "Tix Reports" and version
            // "2.1.1030.7".
            Match m = r.Match(featureTitle);
            if (m.Success)
            {
                // Remove(m.Index) drops the version and its leading spaces, so the name carries no
                // trailing blank before the version.
                productName = featureTitle.Remove(m.Index);
                // The matched value can still include the spaces that trail after the version.
                productVersion = m.Value;
            }
            else
            {
                // When there is no version, the whole title becomes the name and the method
                // returns false.
                productName = featureTitle;
                productVersion = string.Empty;
            }

            return m.Success;
        }

        /// <summary>
        /// Gets product feature's description text, remove the "ElriFen" description line from it.
        /// </summary>
        /// <param name="featureDescription">the product feature's description</param>
        /// <returns>clean description</returns>
        public static string GetProductDescription(string featureDescription)
        {
            string productDescription = featureDescription;
            //remove special attribute "ElriFen" line.
            Regex r = new Regex(@"\(.*ElriFen.*\) *$|（.*ElriFen.*） *$", RegexOptions.IgnoreCase|RegexOptions.RightToLeft);
            Match m = r.Match(featureDescription);
            if (m.Success)
            {
                // Text before the bracket, including any space or line break, is kept as it is.
                productDescription = featureDescription.Remove(m.Index);
            }

            return productDescription;
        }

        /// <summary>
        /// Gets product's log configuration key value from feature's property.
        /// </summary>
        /// <param name="featureId">ElriFen special feature GUID.</param>
        /// <returns></returns>
        public static string GetProductLogConfigurationKey(Guid featureId)
        {
            return GetPropertyValue(featureId, LogConfigurationProperty);
        }

        /// <summary>
        /// Reads the property value from the specified feature GUID.
        /// Return empty string if specified property is not exist.
        /// </summary>
        /// <param name="featureId">ElriFen special feature GUID.</param>
        /// <param name="propertyName">Property name.</param>
        public static string GetPropertyValue(Guid featureId, string propertyName)
        {
            string value = string.Empty;
            SPFarm localFarm = SPFarm.Local;
            // The property is read from the farm-wide definition, so the feature does not have to
            // be activated anywhere.
            SPFeatureDefinition definition = localFarm.FeatureDefinitions[featureId];
            // Both a missing definition and a missing property give an empty string, never null.
            if (definition != null && definition.Properties[propertyName] != null)
            {
                value = definition.Properties[propertyName].Value;
            }
            return value;
        }
    }
}
