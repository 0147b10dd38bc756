/*
 * Answers an HTTP request for lookup values. It reads the target site, web, list, view and lookup
 * field from the query string and turns every "FilterFields[name]" parameter into a set of allowed
 * values. It hands the resulting LookupParameter to ProjectGlobal.LookupValueServices and writes
 * the returned JSON as the response body. The CreateNewItem flag chooses which of the two JSON
 * services is called.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using ElriFen.CrossSiteLookup.Service;
using ElriFen.CrossSiteLookup.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;

namespace ElriFen.CascadedLookup.Pages
{
    public class LookupHandler : IHttpHandler
    {
        /// <summary>
        /// Returns true, so ASP.NET may reuse one instance for several requests. That works because
        /// ProcessRequest keeps all request data in locals, and the only field is static readonly.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return true;
            }
        }

        private static readonly string FILTER_FIELDS = "FilterFields";

        public void ProcessRequest(HttpContext context)
        {
            HttpRequest request = context.Request;
            HttpResponse response = context.Response;

            string siteId = request.QueryString["SiteId"];
            string webId = request.QueryString["WebId"];
            string listId = request.QueryString["ListId"];
            string viewId = request.QueryString["ViewId"];
            string lookupField = request.QueryString["LookupField"];
            string viewSort = request.QueryString["ViewSort"];
            string removeDuplicateItems = request.QueryString["RemoveDuplicarte"];
            string multi = request.QueryString["Multi"];
            string format = request.QueryString["ValueFormat"];
            string createNewItem = request.QueryString["CreateNewItem"];
            // Read through the request indexer rather than QueryString, so this flag can also come
            // from posted form fields, cookies or server variables.
            string showAllItemNoMatch = request["ShowAllItemNoMatch"];

            LookupParameter lookupParameter = new LookupParameter();
            lookupParameter.LookupSiteId = StringConvertToGuid(siteId);
            lookupParameter.LookupWebId = StringConvertToGuid(webId);
            lookupParameter.LookupListId = StringConvertToGuid(listId);
            lookupParameter.FilterViewId = StringConvertToGuid(viewId);
            lookupParameter.LookupField = lookupField;
            // An absent parameter is null, and "TRUE".Equals(null, ...) is false, so every flag
            // defaults to off. Matching ignores case, so "true" or "True" also turns a flag on.
            lookupParameter.ShowAllItemNoMatch = "TRUE".Equals(showAllItemNoMatch, StringComparison.OrdinalIgnoreCase);
            lookupParameter.UserViewSort = string.Equals("TRUE", viewSort, StringComparison.OrdinalIgnoreCase);
            lookupParameter.RemoveDuplicateItems = string.Equals("TRUE", removeDuplicateItems, StringComparison.OrdinalIgnoreCase);

            QueryFilterField(request.QueryString, lookupParameter.LookupFilterValues);

            string jsonText = string.Empty;
            if ("TRUE".Equals(createNewItem, StringComparison.OrdinalIgnoreCase))
            {
                jsonText = ProjectGlobal.LookupValueServices.GetLastCreateItemLookupValuesAsJson(lookupParameter);
            }
            else
            {
                jsonText = ProjectGlobal.LookupValueServices.GetLookupValuesExAsJson(lookupParameter);
            }
            
            response.Write(jsonText);
        }


        /// <summary>
        /// Missing or malformed ids become Guid.Empty instead of failing the request. The Guid
        /// constructor throws on null or bad text, and the catch replaces that with Guid.Empty.
        /// </summary>
        private Guid StringConvertToGuid(string guid)
        {
            Guid result; 
            try
            {
                result = new Guid(guid);
            }
            catch
            {
                result = Guid.Empty;
            }
            return result;
        }

        /// <summary>
        /// Adds one entry per query key that starts with "FilterFields[", named by the text up to
        /// the first ']'. For "FilterFields[Country]" the prefix is 13 characters and ']' is at
        /// index 20, so Substring(13, 7) yields "Country".
        /// </summary>
        private void QueryFilterField(NameValueCollection queryString, Dictionary<string, HashSet<string>> filterValues)
        {
            if(queryString!=null)
            {
                string filterFieldPrefix = FILTER_FIELDS + "[";
                string fieldName = string.Empty; HashSet<string> filtervalue = null; List<string> queryFilterFieldValues = null;
                foreach(string key in queryString.AllKeys)
                {
                    if (key.StartsWith(filterFieldPrefix))
                    {
                        filtervalue = null;
                        fieldName = key.Substring(filterFieldPrefix.Length, key.IndexOf(']') - filterFieldPrefix.Length);

                        queryFilterFieldValues = LookupUtility.FieldPropertyDecode(queryString[key], '#', false);

                        // When decoding gives no values, the set holds a single empty string, so
                        // the field still filters, on an empty value, instead of being dropped.
                        if (queryFilterFieldValues != null && queryFilterFieldValues.Count > 0)
                        {
                            filtervalue = new HashSet<string>(queryFilterFieldValues);
                        }
                        else
                        {
                            filtervalue = new HashSet<string>();
                            filtervalue.Add(string.Empty);
                        }

                        // If two keys yield the same field name, Dictionary.Add throws.
                        filterValues.Add(fieldName, filtervalue);
                    }
                }
            }
        }
    }
}
