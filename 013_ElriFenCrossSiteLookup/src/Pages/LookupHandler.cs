/*
 * Answers a lookup request from a popup by reading site, web, list, view and field identifiers and
 * option flags from the query string into a LookupParameter. One of three LookupValueServices
 * calls then builds the text, which is written to the response unchanged. An identifier that
 * cannot be parsed becomes Guid.Empty, so the request carries on instead of failing.
 */
using System;
using System.Web;
using ElriFen.CrossSiteLookup.Service;
using ElriFen.SharePoint;
using Microsoft.SharePoint;
using static ElriFen.CrossSiteLookup.ProjectGlobal;

namespace ElriFen.CrossSiteLookup.Pages
{
    /// <summary>
    /// This is the handler for javascript popup window in filter data in modal dialog.
    /// </summary>
    public class LookupHandler : IHttpHandler
    {
        /// <summary>
        /// Return whether this handler can be reused.
        /// </summary>
        public bool IsReusable
        {
            // The class holds no fields, so one instance can serve many requests without carrying
            // state between them.
            get { return true; }
        }

        /// <summary>
        /// Handle the request
        /// </summary>
        /// <param name="context">current http context</param>
        public void ProcessRequest(HttpContext context)
        {
            HttpRequest request = context.Request;
            HttpResponse response = context.Response;

            string siteId = request.QueryString["SiteId"];
            string webId = request.QueryString["WebId"];
            string listId = request.QueryString["ListId"];
            string viewId = request.QueryString["ViewId"];
            string fieldName = request.QueryString["LookupField"];
            string viewSort = request.QueryString["ViewSort"];
            string removeDuplicateItems = request.QueryString["RemoveDuplicarte"];
            string multilookup = request.QueryString["Multi"];
            string valueFormat = request.QueryString["ValueFormat"];
            string createNewItem = request.QueryString["CreateNewItem"];

            LookupParameter parameter = new LookupParameter();
            parameter.LookupSiteId = StringConvertToGuid(siteId);
            parameter.LookupWebId = StringConvertToGuid(webId);
            parameter.LookupListId = StringConvertToGuid(listId);
            
            parameter.FilterViewId = StringConvertToGuid(viewId);                                   
            parameter.LookupField = fieldName;
            // Each flag is true only when its value is "TRUE" in any letter case; an absent
            // parameter gives null, which compares unequal, so a value such as "1" or a missing
            // FolderMode both give false.
            parameter.FolderModel = string.Equals(@"TRUE", request.QueryString["FolderMode"], StringComparison.OrdinalIgnoreCase);
            parameter.UserViewSort = string.Equals(@"TRUE",viewSort,StringComparison.OrdinalIgnoreCase); 
            parameter.RemoveDuplicateItems = string.Equals(@"TRUE",removeDuplicateItems,StringComparison.OrdinalIgnoreCase);

            string lookupValues = string.Empty;
            // CreateNewItem is checked first, so it wins when both it and Multi are TRUE;
            // otherwise Multi selects the multi-value form, and the single-value form is the
            // default.
            if ("TRUE".Equals(createNewItem, StringComparison.OrdinalIgnoreCase))
            {
                lookupValues = LookupValueServices.GetLastCreateItemLookupValuesAsJson(parameter);
            }
            else if(string.Equals(@"TRUE",multilookup,StringComparison.OrdinalIgnoreCase))
            {
                lookupValues = LookupValueServices.GetMultiLookupValuesAsString(parameter);
            }
            else
            {
                lookupValues = LookupValueServices.GetLookupValuesAsString(parameter);
            }
                        
            response.Write(lookupValues);

        }

        /// <summary>
        /// Convert a string to guid, when failed, return empty guid value.
        /// </summary>
        /// <param name="guid">a string represent a guid.</param>
        /// <returns>convert guid</returns>
        private Guid StringConvertToGuid(string guid)
        {
            Guid result;
            try
            {
                // The constructor throws for null as well as for a badly formed string, so the
                // catch covers both a missing query value and text such as "abc".
                result = new Guid(guid);
            }
            catch
            {
                result = Guid.Empty;
            }

            return result;
        }
    }
}
