/*
 * Gathers the bulk editing feature's shared constants, stored settings and helper routines in one
 * static class. Settings are kept as XML in property bags: batch check-in settings on a list's
 * root folder and library template choices on the site's root web. The load methods fall back to
 * defaults when a value is missing or unreadable. The static constructor fills the escape table
 * and the default supported template list before any member runs, and EscapeSettingXml,
 * IsSupportedListTemplate and GetLibraryTemplates read them. Other helpers check edit and preserve
 * rights, expanding directory groups recursively, build batch XML, attach and detach this
 * feature's item event receivers, render controls and hand files to document routing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Microsoft.SharePoint;
using ElriFen.License;
using ElriFen.ListTransfer.Logging;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.WebControls;
using ElriFen.ListManagement.BatchEdit.Model;
using ElriFen.ListManagement.Core.Utils;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;
using Microsoft.SharePoint.WebPartPages;
using System.Reflection;
using Microsoft.SharePoint.Portal.WebControls;
using System.Web.Script.Serialization;
using Microsoft.SharePoint.Utilities;
using Microsoft.Office.RecordsManagement.RecordsRepository;
using ElriFen.ListManagement.Core;
using ResourceKey = ElriFen.ListManagement.BatchEdit.Resource.PRIBENIX_ElriFen_ListManagement_BatchEdit_Common;
using SPKeys = ElriFen.ListManagement.BatchEdit.Resource.PRIBENIX_ElriFen_ListManagement_BatchEdit_Common;
using SPWebExtensions = ElriFen.ListManagement.Core.Utils.SPWebExtensions;

namespace ElriFen.ListManagement.BatchEdit
{
    /// <summary>
    /// Every member is static, so the tables the static constructor fills are shared by all
    /// requests in the process. SupportedListTemplates is a public mutable list, and any change to
    /// it affects every later IsSupportedListTemplate call.
    /// </summary>
    public static class ProjectGlobal
    {

        /// <summary>
        /// Passed with the build version and release date to the license manager when
        /// LicenseUtility builds its utility.
        /// </summary>
        private static readonly string ProductName = @"Bulk Properties Editor";


        // Product's soft version
        private static readonly Version BuildVersion = new Version("3.10.1.901");


        // Product's release date, whose format is yyyy/mm/dd
        private static readonly DateTime ReleaseDate = new DateTime(2014, 1, 26);


        // The ID of this project's feature
        public static readonly Guid FeatureId = new Guid("136bda4d-b10d-4502-b72c-dd586155b12b");


        // The Name of the key in "ProductList.xml"
        public static readonly string ProductKey = @"ElriFen_BatchEdit";


        // The name of the project
        // The key in storing the feature's information in the cache
        public static readonly string ProjectName = @"ElriFen.ListManagement.BatchEdit";


        // The URL for buy now
        public static readonly string BuyNowUrl = @"http://www.garrirex.com/sharepoint-bulk-properties-editor.html";

        public static readonly string DiscardCheckOutPage = @"DiscardCheckOutPage.aspx";

        public static readonly string CheckInPage = @"CheckInPage.aspx";

        public static readonly string MultipleCheckInScript = @"MultipleCheckInScript.js";

        public static readonly string EditOneByOnePage = @"EditOneByOne.aspx";

        public static readonly string ListItemEditOneByOnePage = @"ListItemEditOneByOnePage.aspx";

        public static readonly string ListItemNotExistPagePage = @"ListItemNotExistPage.aspx";

        public static readonly string AccessQueryKey = @"access";

        /// <summary>
        /// Root folder property key under which GetBatchCheckInSetting and LoadBatchCheckInSetting
        /// read the serialized BatchCheckInSetting XML.
        /// </summary>
        public static readonly string BatchCheckInSetting = "_BatchCheckInSetting_";




        public static readonly string AutoNumberKeySetting = "_AutoNumberKeySetting_";

        /// <summary>
        /// The list-level key and the web-level key for the metadata edit setting differ only by
        /// the _web_ part.
        /// </summary>
        public static readonly string MetadaEditKeySetting = "_MetadataEditKeySetting_";

        public static readonly string MetadataEditSettingWebKey = "_MetadataEditKeySetting_web_";

        public static readonly string LAST_TIME = @"LastTime";


        internal static readonly Guid TargetAudiencesFieldID = new Guid("61cbb965-1e04-4273-b658-eedaa662f48d");

        /// <summary>
        /// Field ID that IsSpectialEditableField counts among the specially editable fields.
        /// </summary>
        internal static readonly Guid SourceDocumentFieldID = new Guid("64fa0111-f9e3-405a-94e1-4f06822dbeb9");

        internal static readonly string ROOT_FOLDERKey = "RootFolder";

        internal static readonly string LIST_IDKey = "List";

        internal static readonly string SOURCEKey = "Source";

        internal static readonly string IS_UPLOADKey = "IsUpload";

        /// <summary>
        /// AttachItemEventReceiver registers this class for every receiver it adds.
        /// DetachItemEventReceiver finds this feature's receivers by looking for this string in
        /// their names, and every event name below begins with it, so names built from them always
        /// contain it.
        /// </summary>
        internal static readonly string ItemEventReceiverClassName = "ElriFen.ListManagement.BatchEdit.EventReceiver.ItemEventReceiver";

        /// <summary>
        /// Each event name is joined to a list ID through EventNameFormat, which gives one receiver
        /// name per list and event.
        /// </summary>
        internal static readonly string ItemAddedEventName = "ElriFen.ListManagement.BatchEdit.EventReceiver.ItemEventReceiver.ItemAdded";

        internal static readonly string ItemCheckedInEventName = "ElriFen.ListManagement.BatchEdit.EventReceiver.ItemEventReceiver.ItemCheckedIn";

        internal static readonly string ItemUpdatedEventName = "ElriFen.ListManagement.BatchEdit.EventReceiver.ItemEventReceiver.ItemUpdated";




        public static readonly string CascadedLookupFullName = "Rentanor.SharePoint.LookupPro.CascadedLookup";

        public static readonly string CrosssiteLookupFullName = "Rentanor.SharePoint.LookupPro.CrossSiteLookup";

        public static readonly string MultiCascadedLookupFullName = "Rentanor.SharePoint.LookupPro.CascadedLookup.Multi";

        public static readonly string MultiCrosssiteLookupFullName = "Rentanor.SharePoint.LookupPro.CrossSiteLookup.Multi";

        public static readonly string DiscussionColumnFullName = "Rentanor.SharePoint.DiscussionColumn.DiscussionColumn";

        /// <summary>
        /// The two values GetBatchData can write into the Batch element's OnError attribute.
        /// </summary>
        private static readonly string OnErrorAttributeReturn = "Return";

        private static readonly string OnErrorAttributeContinue = "Continue";

        /// <summary>
        /// Category under which GetTraceUtility creates its trace utility.
        /// </summary>
        private static readonly string LogCategory = @"Batch Checkin";

        /// <summary>
        /// SharePoint field type names for managed metadata, business data and publishing fields.
        /// </summary>
        public const string ManagedMetaDataFieldType = "TaxonomyFieldType";

        public const string ManagedMetaDataFieldMultiType = "TaxonomyFieldTypeMulti";

        public const string BusinessDataType = "BusinessData";

        public const string PublishingHTMLFieldType = "Html";

        public const string PublishingHyperlinkFieldType = "Link";

        public const string PublishingImageFieldType = "Image";

        public const string ItemFileLeafRefPropertyName = "GarriRex_FileLeafRef_NewValue";

        /// <summary>
        /// Maps each two-character sequence, a backslash followed by a letter or by a second
        /// backslash, to the single character it stands for. The static constructor fills it once
        /// and EscapeSettingXml reads it.
        /// </summary>
        private static readonly Dictionary<string, char> escapeStringDic = new Dictionary<string, char>();

        /// <summary>
        /// Gets EscapeStringDic.
        /// </summary>
        public static Dictionary<string, char> EscapeStringDic
        {
            get
            {
                if (escapeStringDic == null)
                {
                    InitializeEscapeStringDictionary(escapeStringDic);
                }
                // Returns the shared instance, so entries changed through this property also
                // change what EscapeSettingXml decodes.
                return escapeStringDic;
            }
        }

        /// <summary>
        /// The feature ID is part of the key, so this feature's template setting has its own entry
        /// in the root web's property bag.
        /// </summary>
        internal static readonly string LibraryTemplateSettingKey = string.Format("LibraryTemplateSetting_{0}", FeatureId);

        internal static readonly Guid AutoTitleWorkflowId = new Guid("F1A5CB43-82B4-46d7-9B4F-CA7B25A83EA5");

        /// <summary>
        /// Default templates for which the feature is enabled when no library template setting is
        /// saved, as EnabledLibraryTemplate uses them.
        /// </summary>
        public static List<SPListTemplateType> SupportedListTemplates = new List<SPListTemplateType>();

        /// <summary>
        /// Joins an event name and a list ID with a dot, giving the ItemAdded event name, a dot and
        /// then the list GUID.
        /// </summary>
        private static readonly string EventNameFormat = "{0}.{1}";

        /// <summary>
        /// Runs once per application domain before the class is first used, so both tables are
        /// ready when any static member runs.
        /// </summary>
        static ProjectGlobal()
        {
            // Fills the escape table. The initializer skips the work when the table already has
            // entries.
            InitializeEscapeStringDictionary(escapeStringDic);

            // Entries are added only to an empty list, so the defaults never appear twice.
            if (SupportedListTemplates.Count == 0)
            {
                SupportedListTemplates.Add(SPListTemplateType.DocumentLibrary);
                // Template types that have no named enum member are added by their numeric IDs.
                SupportedListTemplates.Add((SPListTemplateType)851);
                SupportedListTemplates.Add(SPListTemplateType.XMLForm);
                SupportedListTemplates.Add(SPListTemplateType.PictureLibrary);
                SupportedListTemplates.Add((SPListTemplateType)433);
                SupportedListTemplates.Add((SPListTemplateType)2100);
                SupportedListTemplates.Add((SPListTemplateType)1300);
                SupportedListTemplates.Add(SPListTemplateType.DataConnectionLibrary);
                SupportedListTemplates.Add(SPListTemplateType.WebPageLibrary);
                SupportedListTemplates.Add((SPListTemplateType)850);
                SupportedListTemplates.Add(SPListTemplateType.WebTemplateCatalog);
                SupportedListTemplates.Add(SPListTemplateType.ListTemplateCatalog);
                SupportedListTemplates.Add(SPListTemplateType.WebPartCatalog);
                SupportedListTemplates.Add(SPListTemplateType.MasterPageCatalog);
                SupportedListTemplates.Add(SPListTemplateType.ThemeCatalog);
            }
        }

        /// <summary>
        /// Gets CurrentIsSharePointServer.
        /// </summary>
        internal static bool CurrentIsSharePointServer
        {
            get
            {
                bool result = false;
                // True only when the farm has both the OssNavigation and the Publishing feature
                // definitions. It reads SPContext.Current, so it throws outside a SharePoint
                // request.
                SPFeatureDefinitionCollection featureDefinitions = SPContext.Current.Site.WebApplication.Farm.FeatureDefinitions;
                if (featureDefinitions["OssNavigation"] != null && featureDefinitions["Publishing"] != null)
                {
                    result = true;
                }
                return result;
            }
        }

        /// <summary>
        /// Gets LicenseUtility.
        /// </summary>
        public static LicenseUtilityEx LicenseUtility
        {
            get
            {

                // Caches one license utility per web per HTTP request in HttpContext.Items, so
                // repeated reads within a request do a single lookup. The key includes the web ID,
                // so two webs in one request get separate entries.
                HttpContext httpContext = HttpContext.Current;
                string key = string.Format("{0}-bpe-license", SPContext.Current.Web.ID);
                if (httpContext != null && httpContext.Items[key] != null)
                {
                    return httpContext.Items[key] as LicenseUtilityEx;
                }

                LicenseUtilityEx util = ElriFen.ListManagement.Core.License.LicenseManager.GetLicenseUtil(SPContext.Current.Web, FeatureId, ProductKey, ProjectName, BuyNowUrl, ProductName, BuildVersion, ReleaseDate);
                // Without an HTTP context nothing is cached, and every read calls the license
                // manager again.
                if (httpContext != null)
                {
                    httpContext.Items[key] = util;
                }
                return util;
            }
        }

        /// <summary>
        /// Override Current Feature.FeatureActivated by giving a website.
        /// </summary>
        /// <param name="web"></param>
        /// <returns></returns>
        public static bool FeatureActivated(SPWeb web)
        {

            // Checks this feature's ID on the web passed in, not on the current context's web.
            return web.FeatureActivated(FeatureId);

        }

        /// <summary>
        /// Gets the trace utility.
        /// </summary>
        /// <returns></returns>
        public static TraceUtility GetTraceUtility()
        {
            string propertyName = FeatureUtility.GetProductLogConfigurationKey(FeatureId);
            TraceSeverity traceSeverity = TraceSeverity.High;
            // Always uses the Batch Checkin category with High severity.
            return TraceUtility.GetInstance(LogCategory, traceSeverity);
        }

        /// <summary>
        /// Gets the private field value.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns></returns>
        internal static object GetPrivateFieldValue(object obj, string fieldName)
        {
            // Searches only instance, non-public fields on the object's runtime type. If no field
            // matches, GetField returns null and the call throws a NullReferenceException.
            return obj.GetType().GetField(fieldName,
                BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);
        }




        /// <summary>
        /// Determines whether is listviewwebpart control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        internal static bool IsListViewWebPart(Control control)
        {
            return control is ListViewWebPart;
        }

        /// <summary>
        /// Browsers the is I E6 above.
        /// </summary>
        /// <param name="browser">The browser.</param>
        /// <returns></returns>
        internal static bool BrowerIsIE6Above(HttpBrowserCapabilities browser)
        {
            // The major version must be above 6, so IE 6 returns false and IE 7 or later returns
            // true. Non-IE browsers and the Mac platform also return false.
            if (!BrowserIsIE(browser))
                return false;
            return browser.MajorVersion > 6;
        }

        /// <summary>
        /// Browsers the is I E.
        /// </summary>
        /// <param name="browser">The browser.</param>
        /// <returns></returns>
        internal static bool BrowserIsIE(HttpBrowserCapabilities browser)
        {
            // A browser on the MacPPC platform is reported as not IE, whatever its browser string
            // says.
            if (PlatformIsMac(browser))
            {
                return false;
            }
            return (browser.Browser == "IE");
        }

        /// <summary>
        /// Platforms the is mac.
        /// </summary>
        /// <param name="browser">The browser.</param>
        /// <returns></returns>
        internal static bool PlatformIsMac(HttpBrowserCapabilities browser)
        {
            // Compares the exact platform string, so other Mac platform strings do not match.
            return browser.Platform == "MacPPC";
        }

        /// <summary>
        /// Matches the view selector menu.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns>
        /// 	<c>true</c> if [is view selector menu] [the specified control]; otherwise, <c>false</c>.
        /// </returns>
        internal static bool MatchViewSelectorMenu(Control control)
        {
            return control is ViewSelectorMenu;
        }

        /// <summary>
        /// Gets the batch data.
        /// </summary>
        /// <param name="isContinue">if set to <c>true</c> [is continue].</param>
        /// <param name="methodDatas">The method datas.</param>
        /// <returns></returns>
        internal static string GetBatchData(bool isContinue, List<string> methodDatas)
        {
            // Return is the default, and Continue is used only when isContinue is true.
            string onErrorValue = OnErrorAttributeReturn;
            if (isContinue)
            {
                onErrorValue = OnErrorAttributeContinue;
            }
            StringBuilder methodDataString = new StringBuilder();
            // Method fragments are joined as given, with no separator and no escaping, so each
            // must already be well-formed XML, such as GetMethdData produces.
            foreach (string methodData in methodDatas)
            {
                methodDataString.AppendFormat("{0}", methodData);
            }
            // Wraps the joined methods in an ows:Batch element whose OnError attribute is Return
            // or Continue, after a UTF-8 XML declaration. An empty list gives an empty Batch
            // element.
            return string.Format(@"<?xml version=""1.0"" encoding=""UTF-8""?><ows:Batch OnError=""{0}"">{1}</ows:Batch>", onErrorValue, methodDataString.ToString());
        }

        /// <summary>
        /// Gets the method data.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="listId">The list id.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="fieldValues">The field values.</param>
        /// <returns></returns>
        internal static string GetMethdData(int id, Guid listId, int itemId, Dictionary<string, string> fieldValues)
        {
            StringBuilder methodBuilder = new StringBuilder();
            // Each Method saves one item. SetList names the list by its GUID, Cmd is Save and ID
            // is the item ID, while id only numbers the Method element within the batch.
            methodBuilder.AppendFormat(@"<Method ID=""{0}""><SetList Scope=""Request"">{1}</SetList><SetVar Name=""Cmd"">Save</SetVar><SetVar Name=""ID"">{2}</SetVar>", id, listId, itemId);
            foreach (string fieldName in fieldValues.Keys)
            {
                // Field names are inserted without encoding and values are HTML-encoded. For
                // example, Title set to A&B gives a SetVar named
                // urn:schemas-microsoft-com:office:office#Title containing A&amp;B.
                methodBuilder.AppendFormat(@"<SetVar Name=""urn:schemas-microsoft-com:office:office#{0}"">{1}</SetVar>", fieldName, HttpUtility.HtmlEncode(fieldValues[fieldName]));
            }
            methodBuilder.Append(@"</Method>");
            return methodBuilder.ToString();
        }

        /// <summary>
        /// Convert a multi-choice managed metadata field's lable-id format values to string
        /// </summary>
        /// <param name="subColumnValues">label1, id1, label2, id2, ...</param>
        /// <param name="bAddLeadingTailingDelimiter">;#label1, id1;#lable2, id2;#...;#</param>
        /// <returns></returns>
        internal static string ConvertMultiColumnValueToString(List<string> subColumnValues, bool bAddLeadingTailingDelimiter)
        {
            // Records whether any entry is non-empty. If none is, the method returns an empty
            // string even though delimiters were written.
            bool bColumnHasValues = false;
            StringBuilder outputBuilder = new StringBuilder(255);
            for (int n = 0; n < subColumnValues.Count; n++)
            {
                string curValue = subColumnValues[n];

                // Doubling each semicolon keeps a value's own semicolons from being read as part
                // of the ;# separator, so a;b becomes a;;b.
                if (!string.IsNullOrEmpty(curValue))
                {
                    // Encode any delimiters in the data
                    curValue = curValue.Replace(";", ";;");
                }

                if (!string.IsNullOrEmpty(curValue))
                {
                    bColumnHasValues = true;
                }

                // A separator goes before every entry after the first, and also before the first
                // one when leading and trailing delimiters are requested. Empty entries still get
                // their separator, so the positions of the other entries are kept.
                if (bAddLeadingTailingDelimiter || (n != 0))
                {
                    outputBuilder.Append(@";#");
                }

                outputBuilder.Append(curValue);
            }

            if (!bColumnHasValues)
            {
                // No Values so stop right here
                return string.Empty;
            }

            // Example: entries Term;A and 12 give ;#Term;;A;#12;# with delimiters and Term;;A;#12
            // without them.
            if (bAddLeadingTailingDelimiter)
            {
                outputBuilder.Append(@";#");
            }


            return outputBuilder.ToString();
        }

        /// <summary>
        /// Determines whether the specified field is spectial editable field.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns>
        /// 	<c>true</c> if the specified field is spectial editable field; otherwise, <c>false</c>.
        /// </returns>
        internal static bool IsSpectialEditableField(SPField field)
        {

            // True for the file name, moderation status, Purpose, ConnectionType and source
            // document fields, all matched by ID, and for any field the discussion column test
            // accepts.
            return field.Id == SPBuiltInFieldId.FileLeafRef ||

                   field.Id == SPBuiltInFieldId._ModerationStatus ||

                   ProductIdentifier.IsDiscussionColumnField(field) ||

                   field.Id == SPBuiltInFieldId.Purpose || field.Id == SPBuiltInFieldId.ConnectionType || field.Id == SourceDocumentFieldID;

        }
        /// <summary>
        /// Reflectors the get insantance non public property.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        internal static object ReflectorGetInsantanceNonPublicProperty(object target, string propertyName)
        {

            // Only non-public instance properties are searched, so a public property of that name,
            // or a missing one, makes InvokeMember throw.
            return target.GetType().InvokeMember(propertyName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, target, null);

        }
        /// <summary>
        /// Gets the batch check in setting.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        internal static BatchCheckInSetting GetBatchCheckInSetting(SPList list)
        {

            // Every path returns a usable object. A missing or empty property, or XML that still
            // fails after escaping, gives a default BatchCheckInSetting.
            BatchCheckInSetting setting = new BatchCheckInSetting();
            string xmlSetting = string.Empty;
            // Reads the serialized setting from the list's root folder property bag under the
            // BatchCheckInSetting key.
            if (list.RootFolder.Properties.Contains(ProjectGlobal.BatchCheckInSetting))
                xmlSetting = Convert.ToString(list.RootFolder.Properties[ProjectGlobal.BatchCheckInSetting]);
            if (!String.IsNullOrEmpty(xmlSetting))
            {
                try
                {
                    // If the serializer rejects the XML with InvalidOperationException, the text
                    // is retried once after EscapeSettingXml turns backslash pairs such as \t into
                    // the characters they stand for.
                    setting = ElriFen.Core.Xml.XmlSerializerT.Deserialize<BatchCheckInSetting>(xmlSetting);
                }
                catch (System.InvalidOperationException)
                {

                    try
                    {
                        xmlSetting = EscapeSettingXml(xmlSetting);
                        setting = ElriFen.Core.Xml.XmlSerializerT.Deserialize<BatchCheckInSetting>(xmlSetting);
                    }
                    catch (System.Exception)
                    {
                        setting = new BatchCheckInSetting();
                    }

                }
                catch
                {
                    // Any other exception type skips the retry and gives the default setting.
                    setting = new BatchCheckInSetting();
                }

            }
            else
            {
                setting = new BatchCheckInSetting();
            }
            return setting;
        }

        public static string EscapeSettingXml(string source)
        {
            // The capacity is only a starting size. The output is never longer than the input,
            // because each decoded pair shrinks from two characters to one.
            StringBuilder newValue = new StringBuilder(source.Length * 2);
            char ch = '\0';
            int i = 0;
            while (i < source.Length)
            {
                ch = source[i];
                // A backslash is decoded only when another character follows it and the pair is in
                // the table, so \n becomes a newline and \\ a single backslash. An unknown pair
                // such as \q, or a backslash at the end, is copied as is and scanning resumes at
                // the next character.
                if ((ch == '\\') && (i + 1 < source.Length))
                {
                    string key = ch.ToString() + source[i + 1];
                    if (escapeStringDic.ContainsKey(key))
                    {
                        newValue.Append(escapeStringDic[key]);
                        // Both characters are consumed, so the second backslash of \\ never starts
                        // a new pair. The input \\n therefore gives a backslash followed by n, not
                        // a backslash followed by a newline.
                        i += 2;
                    }
                    else
                    {
                        newValue.Append(ch);
                        i++;
                    }
                }
                else
                {
                    newValue.Append(ch);
                    i++;
                }
            }
            return newValue.ToString();
        }

        internal static object GetField(object target, string fieldName)
        {
            object result = null;


            Type type = target.GetType();
            try
            {
                // Searches public and non-public instance fields. Any failure, including a missing
                // field, is swallowed and null is returned, so a null result can also mean the
                // field itself held null.
                result = type.InvokeMember(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField, null, target, null);


            }
            catch
            {

            }
            return result;
        }

        internal static object GetProperty(object target, string propertyName)
        {
            // Uses the runtime type. The overload taking a Type lets a caller choose the type to
            // search, such as a base class, for the same target.
            return GetProperty(target.GetType(), target, propertyName);
        }

        internal static object GetProperty(Type type, object target, string propertyName)
        {
            // Unlike GetField, nothing is caught here, so a missing property throws to the caller.
            return type.InvokeMember(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty, null, target, null);
        }
        internal static bool IsFieldRequired(SPField field)
        {

            bool required = false;
            SPList list = field.ParentList;
            // A field with no parent list is reported as not required.
            if (list == null)
                return false;
            // When content types are enabled, the field's own Required flag is ignored, and the
            // field counts as required if any one of the list's content types marks it required.
            if (list.AllowContentTypes)
            {
                foreach (SPContentType contentType in list.ContentTypes)
                {
                    if (IsRequiredFieldInContentType(field, contentType))
                    {
                        required = true;
                        break;
                    }

                }

            }
            else
            {
                required = field.Required;
            }

            return required;
        }

        public static bool IsRequiredFieldInContentType(SPField field, SPContentType contentType)
        {
            bool required = false;

            // Matches by field ID within the content type's fields, so a field the content type
            // does not contain gives false.
            foreach (SPField cTypefield in contentType.Fields)
            {
                if (cTypefield.Id.Equals(field.Id) && cTypefield.Required)
                {
                    required = true;
                    break;
                }
            }
            return required;
        }

        /// <summary>
        /// Initialize EscapeString Dictionary
        /// </summary>
        /// <param name="escapeStringDic"></param>
        private static void InitializeEscapeStringDictionary(Dictionary<string, char> escapeStringDic)
        {
            // Entries are added only to an empty dictionary, so a second call does not throw on
            // duplicate keys.
            if (escapeStringDic.Count == 0)
            {
                escapeStringDic.Add(@"\\", '\\');
                escapeStringDic.Add(@"\r", '\r');
                escapeStringDic.Add(@"\n", '\n');
                escapeStringDic.Add(@"\t", '\t');
                escapeStringDic.Add(@"\a", '\x07');
                escapeStringDic.Add(@"\b", '\b');
                escapeStringDic.Add(@"\f", '\f');
                escapeStringDic.Add(@"\v", '\v');
            }
        }

        /// <summary>
        /// Adds the version suffix.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns></returns>
        internal static string AddVersionSuffix(string url)
        {
            // Appends ?v= and the build version, so the URL changes with each build and browsers
            // do not reuse an older cached copy. A URL that already has a query string ends up
            // with a second question mark.
            return string.Format("{0}?v={1}", url, ProjectGlobal.BuildVersion);
        }

        /// <summary>
        /// Loads the batch check in setting.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        internal static BatchCheckInSetting LoadBatchCheckInSetting(SPList list)
        {
            // Unlike GetBatchCheckInSetting, this method has no escape retry, and any failure
            // returns the default setting.
            BatchCheckInSetting setting = new BatchCheckInSetting();
            try
            {
                // A missing key yields null, which leaves the default setting in place.
                object xmlSetting = list.RootFolder.Properties[BatchCheckInSetting];

                if (xmlSetting != null)
                {
                    setting = ElriFen.Core.Xml.XmlSerializerT.Deserialize<BatchCheckInSetting>(xmlSetting.ToString());
                }
            }
            catch (Exception)
            {


            }
            return setting;
        }

        internal static LibraryTemplateSetting LoadLibraryTemplateSetting(SPSite site)
        {
            LibraryTemplateSetting setting = null;

            try
            {
                // The delegate stores the deserialized setting in the outer variable, and that
                // variable is what gets returned. A missing property or any exception leaves it
                // null, which EnabledLibraryTemplate treats as meaning the defaults apply.
                SecurityUtility.RunWithSystemAccountPrivileges(site, delegate(SPSite delegateSite)
                {
                    var plaintext = delegateSite.RootWeb.Properties[LibraryTemplateSettingKey];
                    if (plaintext != null)
                    {
                        setting = ElriFen.Core.Xml.XmlSerializerT.Deserialize<LibraryTemplateSetting>(plaintext.ToString());
                    }
                });
                return setting;
            }
            catch (Exception)
            {
            }
            return setting;
        }

        internal static void SaveLibraryTemplateSetting(SPSite site, LibraryTemplateSetting setting)
        {
            try
            {
                // Serialization happens before the delegate runs, so a serialization failure also
                // ends in the swallowed catch and nothing is written.
                string plaintext = ElriFen.Core.Xml.XmlSerializerT.Serialize<LibraryTemplateSetting>(setting);
                SecurityUtility.RunWithSystemAccountPrivileges(site, delegate(SPSite delegateSite)
                {
                    // Replaces the value of an existing key or adds a new one.
                    if (delegateSite.RootWeb.Properties.ContainsKey(LibraryTemplateSettingKey))
                    {
                        delegateSite.RootWeb.Properties[LibraryTemplateSettingKey] = plaintext;
                    }
                    else
                    {
                        delegateSite.RootWeb.Properties.Add(LibraryTemplateSettingKey, plaintext);
                    }
                    // AllowUnsafeUpdates is set just around Update so the property bag write is
                    // accepted. Exceptions are swallowed, so callers get no signal that a save
                    // failed.
                    delegateSite.RootWeb.AllowUnsafeUpdates = true;
                    delegateSite.RootWeb.Properties.Update();
                    delegateSite.RootWeb.AllowUnsafeUpdates = false;
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the library templates.
        /// </summary>
        /// <param name="site">The site.</param>
        /// <returns></returns>
        internal static List<LibraryTemplate> GetLibraryTemplates(SPSite site)
        {
            // processedID holds each template type ID at most once, so a later template whose ID
            // is already listed is skipped.
            List<LibraryTemplate> templates = new List<LibraryTemplate>();

            List<int> processedID = new List<int>();

            LibraryTemplate lt = null;

            foreach (SPListTemplate spListTemplate in site.RootWeb.ListTemplates)
            {
                // Takes visible document library templates, plus type 850 even when it is hidden
                // or has another base type.
                int templateID = (int)spListTemplate.Type;
                // Library or blog Template
                if ((spListTemplate.BaseType == SPBaseType.DocumentLibrary && !spListTemplate.Hidden) || templateID == 850)
                {
                    if (processedID.Contains(templateID))
                        continue;

                    lt = new LibraryTemplate();
                    lt.ID = (int)spListTemplate.Type;
                    lt.Name = spListTemplate.Name;
                    lt.Enabled = IsSupportedListTemplate(spListTemplate.Type);
                    lt.IsCustomTemplate = spListTemplate.IsCustomTemplate;
                    templates.Add(lt);
                    processedID.Add(lt.ID);
                }
            }
            // Web Template Gallery 
            lt = new LibraryTemplate();
            // The five galleries are always listed and always enabled, whatever the saved setting
            // holds, and their names come from localized resources.
            lt.ID = (int)SPListTemplateType.WebTemplateCatalog;
            lt.Name = ResourceManager.Core.GetText(ResourceKey.WebTemplateGallery);
            lt.Enabled = true;
            lt.IsCustomTemplate = false;
            templates.Add(lt);
            processedID.Add(lt.ID);

            //List Template Gallery
            lt = new LibraryTemplate();
            lt.ID = (int)SPListTemplateType.ListTemplateCatalog;
            lt.Name = ResourceManager.Core.GetText(ResourceKey.ListTemplateGallery);
            lt.Enabled = true;
            lt.IsCustomTemplate = false;
            templates.Add(lt);
            processedID.Add(lt.ID);

            // Web Part Gallery 
            lt = new LibraryTemplate();
            lt.ID = (int)SPListTemplateType.WebPartCatalog;
            lt.Name = ResourceManager.Core.GetText(ResourceKey.WebPartGallery);
            lt.Enabled = true;
            lt.IsCustomTemplate = false;
            templates.Add(lt);
            processedID.Add(lt.ID);

            //MasterPage Gallery 
            lt = new LibraryTemplate();
            lt.ID = (int)SPListTemplateType.MasterPageCatalog;
            lt.Name = ResourceManager.Core.GetText(ResourceKey.MasterPageGallery);
            lt.Enabled = true;
            lt.IsCustomTemplate = false;
            templates.Add(lt);
            processedID.Add(lt.ID);

            //Theme Gallery 
            lt = new LibraryTemplate();
            lt.ID = (int)SPListTemplateType.ThemeCatalog;
            lt.Name = ResourceManager.Core.GetText(ResourceKey.ThemeGallery);
            lt.Enabled = true;
            lt.IsCustomTemplate = false;
            templates.Add(lt);
            processedID.Add(lt.ID);

            // Custom templates saved on the site are then added if their base type is document
            // library. One whose type ID is already listed is dropped.
            foreach (SPListTemplate spListTemplate in site.GetCustomListTemplates(site.RootWeb))
            {
                // Library 
                if (spListTemplate.BaseType == SPBaseType.DocumentLibrary)
                {
                    int templateID = (int)spListTemplate.Type;
                    if (processedID.Contains(templateID))
                        continue;

                    lt = new LibraryTemplate();
                    lt.ID = (int)spListTemplate.Type;
                    lt.Name = spListTemplate.Name;
                    lt.Enabled = IsSupportedListTemplate(spListTemplate.Type);
                    lt.IsCustomTemplate = spListTemplate.IsCustomTemplate;
                    templates.Add(lt);
                    processedID.Add(lt.ID);
                }
            }
            return templates;
        }
        internal static bool EnabledLibraryTemplate(SPList list)
        {
            bool enabled = false;
            // Lists that are not document libraries always give false.
            if (list.BaseType == SPBaseType.DocumentLibrary)
            {
                LibraryTemplateSetting setting = LoadLibraryTemplateSetting(list.ParentWeb.Site);
                // A saved setting decides on its own: when one exists, only its TemplateIds count.
                // When none exists, SupportedListTemplates decides, so a picture library is
                // enabled by default but not once a saved setting leaves its ID out.
                if (setting != null)
                {
                    enabled = setting.TemplateIds.Contains((int)list.BaseTemplate);
                }
                else
                    enabled = IsSupportedListTemplate(list.BaseTemplate);
            }
            return enabled;
        }

        /// <summary>
        /// Enableds the batch check in function.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        internal static bool EnabledBatchCheckInFunction(SPList list)
        {
            // Reads through LoadBatchCheckInSetting, so any read failure yields the Enabled value
            // of a default setting.
            return ProjectGlobal.LoadBatchCheckInSetting(list).Enabled;
        }

        internal static bool IsSupportedListTemplate(SPListTemplateType template)
        {
            return SupportedListTemplates.Contains(template);
        }


        internal static SPBResourceManager ResourceManager
        {
            get
            {
                // Fetches a manager on every read, using the project name and the current thread's
                // UI culture LCID.
                uint lcid = (uint)System.Threading.Thread.CurrentThread.CurrentUICulture.LCID;

                return ElriFen.SharePoint.SPBResourceManager.GetManager(ProjectName, lcid);
            }
        }
        /// <summary>
        /// Renders the control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        internal static string RenderControl(Control control)
        {
            // Renders into an invariant-culture string writer. If rendering throws, the exception
            // is traced and whatever was written before it is still returned.
            System.IO.StringWriter writer = new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            HtmlTextWriter htmlWriter = new HtmlTextWriter((System.IO.TextWriter)writer);
            try
            {

                control.RenderControl(htmlWriter);
            }
            catch (Exception ex)
            {
                GetTraceUtility().WriteTrace(ex);
            }
            finally
            {
                // Closing the HtmlTextWriter also closes the StringWriter, but
                // StringWriter.ToString still returns its text afterwards.
                htmlWriter.Flush();
                htmlWriter.Close();
            }
            return writer.ToString();
        }

        /// <summary>
        /// Attaches the item event receiver.
        /// </summary>
        /// <param name="list">The list.</param>
        internal static void AttachItemEventReceiver(SPList list)
        {
            // Each call adds three receivers without checking for existing ones, so calling it
            // twice registers duplicates. DetachItemEventReceiver removes all of them.
            list.ParentWeb.AllowUnsafeUpdates = true;
            var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();


            var itemAddedReceiver = list.EventReceivers.Add();
            // The name is the event name, a dot and the list ID, which is the pattern
            // DetachItemEventReceiver matches on.
            itemAddedReceiver.Name = string.Format(EventNameFormat, ItemAddedEventName, list.ID);
            itemAddedReceiver.Type = SPEventReceiverType.ItemAdded;
            itemAddedReceiver.SequenceNumber = 10000;
            // The receivers point at the executing assembly's full name and at
            // ItemEventReceiverClassName, so that class must be in this assembly.
            itemAddedReceiver.Assembly = executingAssembly.GetName().FullName;
            itemAddedReceiver.Class = ItemEventReceiverClassName;
            itemAddedReceiver.Update();

            var itemCheckInReceiver = list.EventReceivers.Add();
            itemCheckInReceiver.Name = string.Format(EventNameFormat, ItemCheckedInEventName, list.ID);
            itemCheckInReceiver.Type = SPEventReceiverType.ItemCheckedIn;
            itemCheckInReceiver.SequenceNumber = 10001;
            itemCheckInReceiver.Assembly = executingAssembly.GetName().FullName;
            itemCheckInReceiver.Class = ItemEventReceiverClassName;
            itemCheckInReceiver.Update();

            var itemUpdated = list.EventReceivers.Add();
            itemUpdated.Name = string.Format(EventNameFormat, ItemUpdatedEventName, list.ID);
            itemUpdated.Type = SPEventReceiverType.ItemUpdated;
            itemUpdated.SequenceNumber = 10001;
            itemUpdated.Assembly = executingAssembly.GetName().FullName;
            itemUpdated.Class = ItemEventReceiverClassName;
            itemUpdated.Update();
            list.ParentWeb.AllowUnsafeUpdates = false;
        }

        /// <summary>
        /// Detaches the item event receiver.
        /// </summary>
        /// <param name="list">The list.</param>
        internal static void DetachItemEventReceiver(SPList list)
        {
            // Indexes are collected first and deleted afterwards, because deleting during the scan
            // would change Count and shift the positions.
            List<int> receiverPositions = new List<int>();
            int receiverCount = list.EventReceivers.Count;
            for (int i = 0; i < receiverCount; i++)
            {
                string receiverName = list.EventReceivers[i].Name;

                // A receiver is removed only if its name contains both the receiver class name and
                // this list's ID in its default string form.
                if (receiverName.Contains(ItemEventReceiverClassName))
                {
                    if (receiverName.Contains(list.ID.ToString()))
                        receiverPositions.Add(i);
                }
            }
            int count = 0;
            foreach (int pos in receiverPositions)
            {
                // Each delete moves the later receivers down by one, so each saved index is
                // reduced by the number already deleted. For example, positions 2 and 5 become
                // deletions at 2 and then at 4.
                list.EventReceivers[pos - count].Delete();
                count++;
            }

        }

        /// <summary>
        /// Users the is has edit all permission.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        internal static bool UserIsHasEditAllPermission(SPList list)
        {
            SPWeb web = list.ParentWeb;
            // Only the first metadata edit model is used. With no model at all, every user is
            // allowed.
            List<MetadataEditModel> mtEditModel = CustomListUtility.GetMetadataEditSetting(list);
            if (mtEditModel.Count > 0)
            {
                MetadataEditModel MtModel = mtEditModel[0];
                // When metadata editing is disabled, everyone is denied before any user is
                // checked.
                if (!MtModel.IsEnableMetadata)
                {
                    return false;
                }

                // The web's user: its login name is written as the principals' are (claims
                // prefix included), so the two are compared whole.
                var userLoginName = web.CurrentUser == null ? string.Empty : web.CurrentUser.LoginName;
                // AllowEveryOne grants access to anyone, including a request with no CurrentUser.
                // The two specified modes deny such a request outright, and any other type denies.
                switch (MtModel.SpecifiedType)
                {

                    case SpecifiedUsersType.AllowEveryOne:
                        return true;

                    case SpecifiedUsersType.AllowSpecifiedUsers:

                        if (web.CurrentUser == null)//external user
                            return false;

                        // An entry matches if it resolves to a SharePoint group containing the
                        // current user, to a directory group containing the user's login (searched
                        // up to 500 principals per lookup), or to a user with the same login
                        // ignoring case. Names that resolve to nothing are skipped, and the first
                        // match grants access.
                        foreach (string userName in MtModel.AllowSpecifiedUsers)
                        {

                            SPPrincipal principal = PeopleUtility.EnsurePeople(web, userName);
                            if (principal != null)
                            {
                                if (principal is SPGroup)
                                {


                                    if ((principal as SPGroup).ContainsCurrentUser)
                                        return true;
                                }
                                else
                                {
                                    SPUser user = principal as SPUser;
                                    if (user.IsDomainGroup)
                                    {
                                        bool reachedMax = false;
                                        if (IsUserInADGroup(web, user.LoginName, SPContext.Current.Web.CurrentUser.LoginName, 500, out reachedMax))
                                            return true;
                                        else
                                            continue;
                                    }
                                    else if (user.LoginName.ToLower() == userLoginName.ToLower())
                                    {
                                        return true;
                                    }

                                }
                            }
                        }


                        // No entry matched, so the allow list denies.
                        return false;

                    case SpecifiedUsersType.BlockSpecifiedUsers:
                        if (web.CurrentUser == null)//external user
                            return false;

                        // Uses the same matching as the allow list with the result reversed: the
                        // first match denies, and a user who matches no entry is allowed.
                        foreach (string userName in MtModel.BlockSpecifiedUsers)
                        {

                            SPPrincipal principal = PeopleUtility.EnsurePeople(web, userName);
                            if (principal != null)
                            {
                                if (principal is SPGroup)
                                {
                                    if ((principal as SPGroup).ContainsCurrentUser)
                                        return false;
                                }
                                else
                                {
                                    SPUser user = principal as SPUser;
                                    if (user.IsDomainGroup)
                                    {
                                        bool reachedMax = false;
                                        if (IsUserInADGroup(web, user.LoginName, SPContext.Current.Web.CurrentUser.LoginName, 500, out reachedMax))
                                            return false;
                                        else
                                            continue;
                                    }
                                    else if (user.LoginName.ToLower() == userLoginName.ToLower())
                                    {
                                        return false;
                                    }
                                }
                            }

                        }


                        return true;

                    default:
                        return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Follows the same steps as UserIsHasEditAllPermission, using IsEnablePreserve,
        /// PreserveType and the preserve user lists. The one difference is that a list with no
        /// setting denies instead of allowing.
        /// </summary>
        internal static bool UserIsHasPreservePermission(SPList list)
        {
            SPWeb web = list.ParentWeb;

            List<MetadataEditModel> mtEditModel = CustomListUtility.GetMetadataEditSetting(list);
            if (mtEditModel.Count > 0)
            {
                MetadataEditModel MtModel = mtEditModel[0];
                if (!MtModel.IsEnablePreserve)
                    return false;
                var userLoginName = web.CurrentUser == null ? string.Empty : web.CurrentUser.LoginName;
                switch (MtModel.PreserveType)
                {

                    case SpecifiedUsersType.AllowEveryOne:
                        return true;

                    case SpecifiedUsersType.AllowSpecifiedUsers:

                        if (web.CurrentUser == null)
                            return false;

                        // An entry matches by SharePoint group membership, by nested directory
                        // group membership, or by a case-insensitive login match, and the first
                        // match grants access.
                        foreach (string userName in MtModel.PreserveAllowUsers)
                        {

                            SPPrincipal principal = PeopleUtility.EnsurePeople(web, userName);
                            if (principal != null)
                            {
                                if (principal is SPGroup)
                                {


                                    if ((principal as SPGroup).ContainsCurrentUser)
                                        return true;
                                }
                                else
                                {
                                    SPUser user = principal as SPUser;
                                    if (user.IsDomainGroup)
                                    {
                                        bool reachedMax = false;
                                        if (IsUserInADGroup(web, user.LoginName, SPContext.Current.Web.CurrentUser.LoginName, 500, out reachedMax))
                                            return true;
                                        else
                                            continue;
                                    }
                                    else if (user.LoginName.ToLower() == userLoginName.ToLower())
                                    {
                                        return true;
                                    }

                                }
                            }
                        }


                        return false;

                    case SpecifiedUsersType.BlockSpecifiedUsers:
                        if (web.CurrentUser == null)
                            return false;

                        // The first match denies, and no match allows.
                        foreach (string userName in MtModel.PreserveBlockUsers)
                        {

                            SPPrincipal principal = PeopleUtility.EnsurePeople(web, userName);
                            if (principal != null)
                            {
                                if (principal is SPGroup)
                                {
                                    if ((principal as SPGroup).ContainsCurrentUser)
                                        return false;
                                }
                                else
                                {
                                    SPUser user = principal as SPUser;
                                    if (user.IsDomainGroup)
                                    {
                                        bool reachedMax = false;
                                        if (IsUserInADGroup(web, user.LoginName, SPContext.Current.Web.CurrentUser.LoginName, 500, out reachedMax))
                                            return false;
                                        else
                                            continue;
                                    }
                                    else if (user.LoginName.ToLower() == userLoginName.ToLower())
                                    {
                                        return false;
                                    }
                                }
                            }

                        }


                        return true;

                    default:
                        return false;
                }
            }
            else
            {
                // With no setting, preserving is off (as the settings page shows it), for
                // external users too.
                return false;
            }
        }

        /// <summary>
        /// Determine the username is belongs to the specified group
        /// </summary>
        /// <param name="web"></param>
        /// <param name="groupName"></param>
        /// <param name="username"></param>
        /// <param name="maxCount"></param>
        /// <param name="reachedMax"></param>
        /// <returns></returns>
        private static bool IsUserInADGroup(SPWeb web, string groupName, string username, int maxCount, out bool reachedMax)
        {
            // Looks up at most maxCount principals in this group. reachedMax reports whether that
            // limit was hit, and each nested call overwrites it.
            SPPrincipalInfo[] principals = SPUtility.GetPrincipalsInGroup(web, groupName, maxCount, out reachedMax);
            if (principals == null || principals.Length == 0) return false;
            string currentUser = username.ToUpper();
            foreach (SPPrincipalInfo p in principals)
            {
                // A direct match must be a user principal that is neither a group nor the
                // principal displayed as SYSTEM ACCOUNT, and whose login equals the given name
                // once both are upper-cased.
                if ((!p.IsSharePointGroup && p.PrincipalType != SPPrincipalType.SecurityGroup && p.DisplayName.ToUpper() != "SYSTEM ACCOUNT") && p.LoginName.ToUpper() == currentUser)
                {
                    return true;
                }
                // Nested security groups are searched recursively, each with its own maxCount
                // limit, and the first hit ends the search.
                if (p.PrincipalType == SPPrincipalType.SecurityGroup)
                {
                    if (IsUserInADGroup(web, p.LoginName, username, maxCount, out reachedMax))
                        return true;
                }
            }
            return false;
        }

        internal static bool RouteFileToFinalLocation(SPListItem item)
        {
            SPWeb web = item.Web;
            string finalDestination = string.Empty;
            EcmDocumentRoutingWeb routingWeb = new EcmDocumentRoutingWeb(web);
            bool succeed = false;
            // Acts only when document routing is enabled on the web and the list does not allow
            // deletion. Otherwise it returns false without touching the file.
            if (routingWeb.IsRoutingEnabled && !item.ParentList.AllowDeletion)
            {
                SPFile file = item.File;
                bool isModeration = item.ParentList.EnableModeration;
                bool isChanged = false;
                //If file is not checked-in, check in it
                if (file.CheckOutType != SPFile.SPCheckOutType.None)
                {
                    // A checked-out file is checked in with an empty comment before it is routed.
                    file.CheckIn(string.Empty);
                    isChanged = true;
                }
                //if the list is moderation enable and has approve permission, approve it
                if (isModeration && item.DoesUserHavePermissions(SPBasePermissions.ApproveItems))
                {
                    // Approval happens only when moderation is on and the user holds ApproveItems.
                    // Otherwise the file keeps its current status.
                    file.Approve(string.Empty);
                    isChanged = true;
                }
                // if current user has no permission to approve item,below just check it
                SPListItem routingItem = item;
                if (isChanged)
                {
                    // After a check-in or approval, the item is fetched again by URL, so the
                    // moderation check reads the updated status rather than the old item's.
                    routingItem = web.GetListItem(SPUrlUtility.CombineUrl(web.ServerRelativeUrl, item.Url));
                }
                bool routing = true;
                // With moderation on, routing goes ahead only if the refreshed item is Approved.
                // Without moderation it always goes ahead.
                if (isModeration) //only check whether the file meets the routing condition
                {
                    routing = routingItem.ModerationInformation != null && routingItem.ModerationInformation.Status == SPModerationStatusType.Approved;
                }
                /// tigger router to routing file
                if (routing)
                {
                    // The routing call runs inside the delegate, using a web opened from the
                    // delegate's site at the item's web URL. The using block disposes that web.
                    SecurityUtility.RunWithSystemAccountPrivileges(item.Web.Site, delegate(SPSite newSite)
                        {
                            using (SPWeb rootWeb = newSite.OpenWeb(item.Web.ServerRelativeUrl))
                            {
                                EcmDocumentRoutingWeb elriFenRouterWeb = new EcmDocumentRoutingWeb(rootWeb);
                                rootWeb.AllowUnsafeUpdates = true;
                                object currentDestination = null; //we can not get current file's routing destination.
                                // Calls the router's non-public instance method
                                // RouteFileToFinalLocationNowAsSystem by name. It passes the
                                // refreshed item, the opened web and its current user, an empty
                                // string, an empty final destination and a null current
                                // destination, and the result is parsed as a bool from its string
                                // form.
                                object res = elriFenRouterWeb.Router.GetType().GetMethod("RouteFileToFinalLocationNowAsSystem", BindingFlags.NonPublic | BindingFlags.Instance)
                                    .Invoke(elriFenRouterWeb.Router, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { routingItem, rootWeb, rootWeb.CurrentUser, string.Empty, finalDestination, currentDestination }, System.Globalization.CultureInfo.InvariantCulture);
                                succeed = bool.Parse(res.ToString());
                                rootWeb.AllowUnsafeUpdates = false;
                            }
                        });
                }

            }
            // Stays false unless the routing call ran and returned true.
            return succeed;
        }

        internal static void AddRoutingWarningOnPage(SPList list, Page page)
        {
            // Shows the warning under the same condition that lets RouteFileToFinalLocation route:
            // routing enabled and deletion not allowed.
            if (new EcmDocumentRoutingWeb(list.ParentWeb).IsRoutingEnabled && !list.AllowDeletion)
            {
                var status = new SPPageStatusSetter();
                // Adds a yellow status bar with the batch routing warning from resources to the
                // page's controls.
                status.AddStatus(SPKeys.RoutingFileWarningResource, SPKeys.RoutingFileWarningHtml_Batch, SPPageStatusColor.Yellow);
                page.Controls.Add(status);
            }
        }

    }


}
