/*
 * Returns the localized texts for the feature description and title and for the ribbon group and
 * filter button. Each property looks up its key on demand in the SPBClassifierAdvancedFilterCommon
 * resource file, using the UI culture current at the time of the read. GetResources gathers all
 * nine texts into one dictionary keyed by the property names.
 */
using System.Resources;
using System.Collections.Generic;
using System.Xml.XPath;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using System.Globalization;

namespace ElriFen.ListManagement.AdvancedFilter.Resource
{
    public class SPBClassifierAdvancedFilterCommonRes
    {

        /// <summary>
        /// Wraps a key in the $Resources:key form that SPUtility.GetLocalizedString resolves.
        /// </summary>
        static readonly string ResourceFormat = "$Resources:{0}";
        static string fileName = "SPBClassifierAdvancedFilterCommon";

        /// <summary>
        /// Read on every lookup, so the text follows the thread's UI culture at the time of the
        /// call.
        /// </summary>
        static uint cid
        {
            get { return (uint)CultureInfo.CurrentUICulture.LCID; }
        }

        /// <summary>
        /// Looks up the key in the file named by fileName for the given locale id; for example,
        /// FeatureTitle becomes $Resources:FeatureTitle.
        /// </summary>
        static string GetText(string resourceKey, uint cid)
        {
            string resKey = string.Format(ResourceFormat, resourceKey);
            return SPUtility.GetLocalizedString(resKey, fileName, cid);
        }

        public static string FeatureDescription
        {
            get
            {

            return GetText("FeatureDescription",cid);

            }
        }
        public static string FeatureTitle
        {
            get
            {

            return GetText("FeatureTitle",cid);

            }
        }
        public static string RibbonAdvancedFilterGroupDes
        {
            get
            {

            return GetText("RibbonAdvancedFilterGroupDes",cid);

            }
        }
        public static string RibbonAdvancedFilterGroupTitle
        {
            get
            {

            return GetText("RibbonAdvancedFilterGroupTitle",cid);

            }
        }
        public static string RibbonFilterDes
        {
            get
            {

            return GetText("RibbonFilterDes",cid);

            }
        }
        public static string RibbonFilterText
        {
            get
            {

            return GetText("RibbonFilterText",cid);

            }
        }
        public static string RibbonFilterTitle
        {
            get
            {

            return GetText("RibbonFilterTitle",cid);

            }
        }
        public static string RibbonFilterToolTipDes
        {
            get
            {

            return GetText("RibbonFilterToolTipDes",cid);

            }
        }
        public static string RibbonFilterToolTipTitle
        {
            get
            {

            return GetText("RibbonFilterToolTipTitle",cid);

            }
        }

        /// <summary>
        /// Builds a new dictionary on each call, so every text is looked up again. Keys equal the
        /// property names, and Dictionary.Add throws if a key is listed twice.
        /// </summary>
        internal static Dictionary<string, string> GetResources()
        {
            Dictionary<string, string> resources = new Dictionary<string, string>();
            resources.Add("FeatureDescription",FeatureDescription);
            resources.Add("FeatureTitle",FeatureTitle);
            resources.Add("RibbonAdvancedFilterGroupDes",RibbonAdvancedFilterGroupDes);
            resources.Add("RibbonAdvancedFilterGroupTitle",RibbonAdvancedFilterGroupTitle);
            resources.Add("RibbonFilterDes",RibbonFilterDes);
            resources.Add("RibbonFilterText",RibbonFilterText);
            resources.Add("RibbonFilterTitle",RibbonFilterTitle);
            resources.Add("RibbonFilterToolTipDes",RibbonFilterToolTipDes);
            resources.Add("RibbonFilterToolTipTitle",RibbonFilterToolTipTitle);
            return resources;
        }
    }
}
