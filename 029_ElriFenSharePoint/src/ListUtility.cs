/*
 * Helpers for SharePoint lists. They find a form by page type, build the list's absolute folder
 * URL, and write or clear values in the property bag of the list's root folder. The property bag
 * writes run through SecurityUtility with elevated privileges.
 */
using ElriFen.SharePoint.Security;
using System;
using Microsoft.SharePoint;

namespace ElriFen.SharePoint
{
    public static class ListUtility
    {
        public static SPForm GetFormByType(SPList list, PAGETYPE pageType)
        {
            SPForm newUrlForm = null;
            // The loop does not stop at a match, so the last form of the requested type is
            // returned, or null when there is none.
            foreach (SPForm form in list.Forms)
            {
                if (form.Type == pageType)
                {
                    newUrlForm = form;
                }
            }
            return newUrlForm;
        }

        public static string GetListUrl(SPList list)
        {
            string listUrl = string.Empty;
            if (list.ParentWeb != null && list.ParentWeb.Site != null)
            {
                string siteUrl = list.ParentWeb.Site.Url;
                string url = string.Format("{0}{1}", FieldUtility.GetHostUrl(siteUrl), list.DefaultViewUrl);
                // Cutting at the last '/' drops the view page: a DefaultViewUrl ending
                // "/Lists/Tasks/AllItems.aspx" leaves ".../Lists/Tasks". Without a parent web and
                // site the result is empty.
                listUrl = url.Substring(0, url.LastIndexOf('/'));
            }
            return listUrl;
        }

        public static void SaveListProperty(SPList list, string key, string value)
        {
            SecurityUtility.CodeToRunElevatedWithList codeToRun = delegate(SPList delegateList)
                {
                    // Unsafe updates are allowed on the parent web so that the root folder's
                    // Update is not refused on a request without a form digest.
                    delegateList.ParentWeb.AllowUnsafeUpdates = true;
                    delegateList.RootFolder.Properties[key] = value;
                    delegateList.RootFolder.Update();
                };
            SecurityUtility.RunWithElevatedPrivileges(list, codeToRun);
        }

        public static void RemoveListProperty(SPList list, string key)
        {
            SecurityUtility.CodeToRunElevatedWithList codeToRun = delegate(SPList delegateList)
            {
                delegateList.ParentWeb.AllowUnsafeUpdates = true;
                // The key is cleared by setting its value to null rather than by removing it from
                // the bag.
                delegateList.RootFolder.Properties[key] = null;
                delegateList.RootFolder.Update();
            };
            SecurityUtility.RunWithElevatedPrivileges(list, codeToRun);
        }
    }
}
