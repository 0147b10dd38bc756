/*
 * Holds shared constants and helpers for the cross-site and cascaded lookup features: field type
 * names, feature identifiers, product keys and a source item limit. The tracer and the lookup
 * value service are created on first access, kept in static fields and handed back on later calls.
 * GetTraceUtility instead asks TraceUtility for an instance under its own category on every call.
 * IsValidConvertField decides whether an existing field may be converted, using IsFieldLookup to
 * leave out built-in task and issue lookups, and RenderControl turns a web control into its HTML.
 */
using System;
using System.Linq;
using Microsoft.SharePoint;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint.Administration;
using ElriFen.SharePoint;
using ElriFen.ListTransfer.Logging;
using ElriFen.License;
using System.IO;
using System.Globalization;

namespace ElriFen.CrossSiteLookup
{
    public static class ProjectGlobal
    {
        /// <summary>
        /// IsValidConvertField rejects these type names even when a field passes every other check.
        /// The match is exact and case-sensitive.
        /// </summary>
        public static readonly string[] FilterLookupTypeCantConvert = new string[] { "TaxonomyFieldTypeMulti", "TaxonomyFieldType" };

        /// <summary>
        /// These are compared against SPField.TypeAsString. Each multi name is its single name with
        /// a ".Multi" suffix added.
        /// </summary>
        public static readonly string CascadedLookupTypeAsString = "Rentanor.SharePoint.LookupPro.CascadedLookup";
        public static readonly string MultipleCascadedLookupTypeAsString = "Rentanor.SharePoint.LookupPro.CascadedLookup.Multi";
        public static readonly string CrossSiteLookupTypeAsString = "Rentanor.SharePoint.LookupPro.CrossSiteLookup";
        public static readonly string MultipleCrossSiteLookupTypeAsString = "Rentanor.SharePoint.LookupPro.CrossSiteLookup.Multi";

        /// <summary>
        /// FeatureId_CrossSite also supplies the log configuration key read by SPTracer and
        /// GetTraceUtility.
        /// </summary>
        public static readonly Guid FeatureId_CrossSite = new Guid("700E6C97-C296-46c6-BAFD-5838E860DAA5");
        public static readonly Guid FeatureId_Cascaded = new Guid("D9AFC374-FF3B-4cf9-8624-52045B8429F3");
        
        public static readonly string ProductKey_CrossSite = "Rentanor_SharePoint_LookupPro";
        public static readonly string ProductKey_Cascaded = "Rentanor_SharePoint_LookupPro_Cascaded";
        public static readonly string ProjectName = "ElriFen.CrossSiteLookup";
        public static readonly string BuyNowUrl_CrossSite = "http://www.vendor.example/lookupbuynow.html";
        public static readonly string BuildVersion = "4.2.508.0";


        private static TraceUtility sptracer;

        private static readonly string LogCategory = "Cascaded Lookup";

        /// <summary>
        /// A shared ceiling of 2000 items for source lists, exposed for other code to read.
        /// </summary>
        public static readonly int SourceListItemsLimit = 2000;

        /// <summary>
        /// On first access it reads the default severity set under the cross-site feature's log
        /// key, gets a tracer named after ProjectName and sets its default level to Medium. Later
        /// calls return that same instance.
        /// </summary>
        public static TraceUtility SPTracer
        {
            get
            {
                if (sptracer == null)
                {
                    string productId = FeatureUtility.GetProductLogConfigurationKey(FeatureId_CrossSite);
                    TraceSeverity tlevel = TraceUtility.GetDefaultTraceSeverity(productId);
                    sptracer = TraceUtility.GetInstance(ProjectName, tlevel);
                    sptracer.DefaultLogLevel = TraceSeverity.Medium;
                }
                return sptracer;
            }
        }

        /// <summary>
        /// Builds a new license helper for the given web on every call, filling it from the
        /// constants above. The version is parsed from BuildVersion, and the license is marked as
        /// tied to user count.
        /// </summary>
        public static LicenseUtilityEx GetLicenseUtilForCrossSite(SPWeb web)
        {
            return new LicenseUtilityEx(web)
            {
                FeatureId = ProjectGlobal.FeatureId_CrossSite,
                ProjectName = ProjectGlobal.ProjectName,
                ProductKey = ProjectGlobal.ProductKey_CrossSite,
                BuyNowUrl = ProjectGlobal.BuyNowUrl_CrossSite,
                ProductName = Resource.ElriFen_CrossSiteLookup.FeatureTitle,
                RelatedToUserAmount = true,
                ProductVersion = new Version(BuildVersion),
                MajorVersionReleaseDate = new DateTime(2012, 1, 22)
            };
        }

        /// <summary>
        /// Returns true only when all of these hold: the field is visible; it is of Invalid type or
        /// a real lookup; it casts to SPFieldLookup with both a target list and a target field; it
        /// is not already fieldTypeString or that type's multiple variant; it is not a dependent
        /// lookup; and its type is not listed in FilterLookupTypeCantConvert. A field typed
        /// TaxonomyFieldType therefore ends false even if it meets every other condition.
        /// </summary>
        public static bool IsValidConvertField(SPField field, string fieldTypeString)
        {
            bool result = false;

            // Invalid is the Type that custom field types report, which is why it is accepted next
            // to Lookup. The cast below then drops any custom type that does not derive from
            // SPFieldLookup.
            if (!field.Hidden && (field.Type == SPFieldType.Invalid || IsFieldLookup(field)))
            {
                SPFieldLookup lookupField = field as SPFieldLookup;

                if (lookupField != null
                    && !string.IsNullOrEmpty(lookupField.LookupList)
                    && !string.IsNullOrEmpty(lookupField.LookupField)
                    && field.TypeAsString != fieldTypeString
                    && field.TypeAsString != fieldTypeString + Pages.ConvertFromForm.MULTIPLE_POSTFIX
                    && !lookupField.IsDependentLookup)
                {
                    result = true;
                    foreach (string ignoreType in FilterLookupTypeCantConvert)
                    {
                        if (ignoreType.Equals(field.TypeAsString))
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// True for Lookup-typed fields, except the built-in Predecessors lookup on task lists and
        /// RelatedIssues on issue lists. A field with no parent list is treated as an ordinary
        /// lookup.
        /// </summary>
        private static bool IsFieldLookup(SPField field)
        {
            bool result = false;

            if (field.Type == SPFieldType.Lookup)
            {
                result = true;

                if (null != field.ParentList)
                {
                    if (field.InternalName.Equals("Predecessors"))
                    {
                        if (field.ParentList.BaseTemplate == SPListTemplateType.AdminTasks ||
                            field.ParentList.BaseTemplate == SPListTemplateType.GanttTasks ||
                            field.ParentList.BaseTemplate == SPListTemplateType.Tasks)
                            result = false;
                    }
                    else if (field.InternalName.Equals("RelatedIssues"))
                    {
                        if (field.ParentList.BaseTemplate == SPListTemplateType.Issues)
                            result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The severity still comes from the cross-site feature's log key, but the tracer is
        /// requested under the Cascaded Lookup category.
        /// </summary>
        public static TraceUtility GetTraceUtility()
        {
            string productId = FeatureUtility.GetProductLogConfigurationKey(FeatureId_CrossSite);
            TraceSeverity tlevel = TraceUtility.GetDefaultTraceSeverity(productId);
            return TraceUtility.GetInstance(LogCategory, tlevel);
        }

        internal static string AddVersionSuffix(string url)
        {
            return url;
        }

        private static ElriFen.CrossSiteLookup.Service.ILookupValueServices lookupValueServices;

        /// <summary>
        /// Created on first access and reused afterwards. Callers reach the cross-site
        /// implementation only through the interface.
        /// </summary>
        internal static ElriFen.CrossSiteLookup.Service.ILookupValueServices LookupValueServices
        {
            get
            {
                if (lookupValueServices == null)
                {
                    lookupValueServices = new ElriFen.CrossSiteLookup.Service.CrossSiteLookupValueService();
                }
                return ProjectGlobal.lookupValueServices;
            }
        }

        /// <summary>
        /// Renders the control into an invariant-culture string writer and returns the markup. The
        /// control is rendered as it stands, so its child controls must already exist.
        /// </summary>
        internal static string RenderControl(System.Web.UI.Control control)
        {
            StringWriter stringWrite = new StringWriter(CultureInfo.InvariantCulture);
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            control.RenderControl(htmlWrite);
            return stringWrite.ToString();
        }
    }
}
