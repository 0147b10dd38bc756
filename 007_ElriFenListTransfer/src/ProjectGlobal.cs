/*
 * Holds the product-wide constants and shared helpers the rest of the code reads: identifiers for
 * the feature and license, the sets of list template numbers the product supports, a lazily
 * created logger, a license helper factory and a feature activation check. The template lists and
 * the logger are static and built on first access, so every caller shares the same instances.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.License;
using ElriFen.ListTransfer.Logging;
using Microsoft.SharePoint.Administration;
using System.Collections.Generic;
using ElriFen.ListTransfer.Resource;

namespace ElriFen.ListTransfer
{
    internal class ProjectGlobal
    {


        #region Product Const
        public static readonly Guid FeatureId = new Guid("6928B71F-528D-4e78-B922-00D1EBA8DA29");
        public static readonly string ProductKey = "ElriFen_ListTransfer";
        public static readonly string ProjectName = "ElriFen.ListTransfer";
        public static readonly string BuildVersion = "1.3.508.0";
        public static readonly string BuyNowUrl = Resource.ElriFenListTransferRes.Settings_BuyNow;

        #endregion

        #region Document Type
        private static List<int> _documentSupportType;
        /// <summary>
        /// Built on first read and then returned as the same list; besides the named templates it
        /// holds two raw template numbers, so callers test membership by casting BaseTemplate to
        /// int.
        /// </summary>
        public static List<int> DocumentSupportType
        {
            get
            {
                if (_documentSupportType == null)
                { 
                    _documentSupportType = new List<int>(); 
                    _documentSupportType.Add((int)SPListTemplateType.DocumentLibrary);
                    _documentSupportType.Add((int)SPListTemplateType.PictureLibrary);
                    _documentSupportType.Add((int)SPListTemplateType.XMLForm);
                    _documentSupportType.Add((int)SPListTemplateType.DataConnectionLibrary);
                    _documentSupportType.Add(851);
                    _documentSupportType.Add(433);
                }
                return _documentSupportType;
            }
        }
        #endregion

        #region List Type
        private static List<int> _listSupportType;
        /// <summary>
        /// Built the same way; ActionControl shows its ribbon only when the current list's template
        /// number is in this list or in DocumentSupportType.
        /// </summary>
        public static List<int> ListSupportType
        {
            get
            {
                if (_listSupportType == null)
                {
                    _listSupportType = new List<int>();
                    _listSupportType.Add((int)SPListTemplateType.GenericList);
                    _listSupportType.Add((int)SPListTemplateType.Tasks);
                    _listSupportType.Add((int)SPListTemplateType.TasksWithTimelineAndHierarchy);
                    _listSupportType.Add((int)SPListTemplateType.Announcements);
                    _listSupportType.Add(105);
                    _listSupportType.Add((int)SPListTemplateType.Links);
                    _listSupportType.Add((int)SPListTemplateType.IssueTracking);
                    _listSupportType.Add((int)SPListTemplateType.GanttTasks);
                    _listSupportType.Add(301);
                    _listSupportType.Add(170);
                    _listSupportType.Add(302);
                    _listSupportType.Add(303);
                    _listSupportType.Add(201);
                }
                return _listSupportType;
            }
        }
        #endregion

        private static TraceUtility productLogger;
        public static TraceUtility ProductLogger
        {
            get
            {
                if (productLogger == null)
                {
                    // Created on first use under the name "List Transfer" at Verbose severity, and
                    // reused for every later call.
                    productLogger = TraceUtility.GetInstance("List Transfer", TraceSeverity.Verbose);
                }
                return productLogger;
            }
        }

        public static LicenseUtilityEx GetLicenseUtil(SPWeb web)
        {
            // A new license helper is built on each call for the given web, filled with this
            // class's identifiers, the resource-backed product name and the buy-now link.
            return new LicenseUtilityEx(web)
            {
                FeatureId = FeatureId,
                ProjectName = ProjectName,
                ProductKey = ProductKey,
                BuyNowUrl = BuyNowUrl,
                ProductName = Resource.ElriFenListTransferRes.FeatureTitle,
                RelatedToUserAmount = true,
                ProductVersion = new Version(BuildVersion),
                MajorVersionReleaseDate = new DateTime(2011, 9, 23)
            };
        }

        public static bool FeatureActivated(SPWeb web)
        {
            try
            {
                // Looks the feature up in the site collection's feature collection, not the web's;
                // any exception during the lookup yields false.
                return web.Site.Features[ProjectGlobal.FeatureId] != null;
            }
            catch { return false; }
        }


        internal static string AddVersionSuffix(string url)
        {
            return url;
        }
    }
}
