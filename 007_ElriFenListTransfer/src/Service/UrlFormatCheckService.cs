/*
 * Validates a URL entered as the destination of a list transfer and resolves it to a folder URL.
 * CheckUrlFormat branches on whether the URL has a query string: with one, the RootFolder
 * parameter can name the folder; without one, the URL itself is tried as a folder. Either way it
 * falls back to the root folder of the list at that URL and checks that this list is similar to
 * the source list. It then rejects a destination equal to the source folder. Sites are opened with
 * the current user's token, and failures surface as exceptions rather than as return values.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.ListTransfer.Excep;
using ElriFen.ListTransfer.Resource;
using Microsoft.SharePoint.Utilities;
using ElriFen.ListTransfer.Data;
using ElriFen.ListTransfer.Service;
using ElriFen.ListTransfer.ItemCopy;

namespace ElriFen.ListTransfer.Service
{
    internal class UrlFormatCheckService
    {
        #region Property

        /// <summary>
        /// Created on first use of Instance and shared afterward; the service holds no other state.
        /// </summary>
        private static UrlFormatCheckService instance = null;

        public static UrlFormatCheckService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UrlFormatCheckService();
                }
                return instance;
            }
        }
        #endregion

        public CheckUrlData CheckUrlFormat(string url, SPList sourceList, string rootFolder)
        {
            CheckUrlData checkUrl = null;
            if (string.IsNullOrEmpty(url))
            {
                // Null or empty input throws before any site is opened.
                throw new ArgumentNullException();
            }

            if (url.IndexOf("?") >= 0)
            {
                checkUrl = CheckContainsQueryStringUrl(url, sourceList);
            }
            else
            {
                checkUrl = CheckSimpleUrl(url, sourceList);
            }

            var sourceUrl = GetFolderUrl(sourceList, rootFolder);

            // The comparison ignores case, so a destination that differs from the source folder
            // only in letter case still counts as the current location.
            if (String.Equals(sourceUrl, checkUrl.Result, StringComparison.OrdinalIgnoreCase))
            {
                throw new ListMatchException(ElriFenListTransferRes.CheckUrl_IsCurrentTarget);
            }

            return checkUrl;
        }

        private bool IsParent(string parentUrl, string currentUrl)
        {
            // A slash is appended to both sides so that sibling names sharing a prefix do not
            // match. For parent .../a/b and current .../a/bc, the string .../a/bc/ does not start
            // with .../a/b/, so the result is false. The prefix test is case-sensitive, while the
            // equality test that excludes the URL itself ignores case.
            return (currentUrl + "/").StartsWith(parentUrl + "/") && (!string.Equals(parentUrl, currentUrl, StringComparison.OrdinalIgnoreCase));
        }

        private string GetFolderUrl(SPList sourceList, string rootFolder)
        {
            SPFolder folder = null;
            string result = string.Empty;
            SPWeb web = sourceList.ParentWeb;

            // The given folder counts only if it exists and has a list item; otherwise the list's
            // root folder is used.
            if (!String.IsNullOrEmpty(rootFolder))
            {
                folder = web.GetFolder(rootFolder);
                if (folder.Exists && folder.Item != null)
                {
                    result = String.Format("{0}/{1}", web.Url, folder.Url);
                }
            }
            if (string.IsNullOrEmpty(result))
            {
                folder = sourceList.RootFolder;
                result = String.Format("{0}/{1}", web.Url, folder.Url);
            }

            return result;
        }

        private CheckUrlData CheckContainsQueryStringUrl(string url, SPList sourceList)
        {
            int index = url.IndexOf("?");
            // Split at the first '?'. The part before it is opened as a site and is also reused as
            // the list URL fallback.
            string siteUrl = url.Substring(0, index);
            string queryString = url.Substring(index + 1);

            var parameters = SplitUrlParameters(queryString);
            string folderUrl = string.Empty;

            // SplitUrlParameters lowercases the keys, so the lookup uses the lowercased name.
            if (parameters.ContainsKey("RootFolder".ToLower()))
            {
                folderUrl = parameters["RootFolder".ToLower()];
            }

            CheckUrlData result = new CheckUrlData();

            // Get the web by url.
            using (SPSite site = new SPSite(siteUrl, SPContext.Current.Web.CurrentUser.UserToken))
            {
                using (SPWeb web = site.OpenWeb())
                {
                    // IsSameSite compares site collection IDs, not URLs.
                    result.IsSameSite = (site.ID == sourceList.ParentWeb.Site.ID);
                    //If there is queryString for folderUrl and it's parameter  lead to a folder which contains a built-in list.  
                    if (!string.IsNullOrEmpty(folderUrl))
                    {
                        SPFolder folder = web.GetFolder(folderUrl);
                        // A folder outside any list has an empty ParentListId and is ignored.
                        // Result then stays empty, so the list fallback below runs.
                        if (folder.Exists && folder.ParentListId != Guid.Empty)
                        {
                            SPList list = web.Lists[folder.ParentListId];
                            CheckListIsSimular(list, sourceList);
                            result.Result = string.Format("{0}/{1}", web.Url, folder.Url);
                        }
                    }
                    //Get rootFolder url.
                    if (string.IsNullOrEmpty(result.Result))
                    {
                        result.Result = GetListUrl(web, sourceList, siteUrl);
                    }
                }
            }

            return result;
        }

        private string GetListUrl(SPWeb web, SPList sourceList, string url)
        {
            SPList list = null;
            try
            {
                list = web.GetListFromUrl(url);
            }
            catch (Exception ex)
            {
                // Any failure to resolve a list is rethrown as a plain Exception with the
                // CheckUrl_Invalid message, keeping the original as the inner exception.
                throw new Exception(ElriFenListTransferRes.CheckUrl_Invalid, ex);
            }
            
            CheckListIsSimular(list, sourceList);

            return string.Format("{0}/{1}", web.Url, list.RootFolder.Url);
        }

        private Dictionary<string, string> SplitUrlParameters(string urlPrameters)
        {
            // 1.Split url prameters with '&'
            string[] prs = urlPrameters.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);

            // 2.Split prameters with '='
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (var item in prs)
            {
                // Only name=value pairs with exactly two non-empty parts are kept, so "a=" and
                // "a=b=c" are dropped. Names are lowercased and values URL-decoded. A name
                // repeated in the query makes Dictionary.Add throw.
                string[] x = item.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                if (x.Length == 2)
                {
                    dic.Add(x[0].ToLower(), SPEncode.UrlDecodeAsUrl(x[1]));
                }
            }
            return dic;
        }

        private CheckUrlData CheckSimpleUrl(string url, SPList sourceList)
        {
            CheckUrlData result = new CheckUrlData();

            // Get the web by url.
            using (SPSite site = new SPSite(url, SPContext.Current.Web.CurrentUser.UserToken))
            {
                using (SPWeb web = site.OpenWeb())
                {
                    result.IsSameSite = (site.ID == sourceList.ParentWeb.Site.ID);
                    //If the requested url points to a folder of a list.
                    SPFolder folder = web.GetFolder(url);
                    if (folder.Exists && folder.ParentListId != Guid.Empty)
                    {
                        SPList list = web.Lists[folder.ParentListId];
                        CheckListIsSimular(list, sourceList);
                        result.Result = string.Format("{0}/{1}", web.Url, folder.Url);
                    }

                    //Get rootFolder url.
                    if (string.IsNullOrEmpty(result.Result))
                    {
                        result.Result = GetListUrl(web, sourceList, url);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// SiteTreeService.IsSimilarList decides what counts as similar; a mismatch throws
        /// ListMatchException.
        /// </summary>
        private void CheckListIsSimular(SPList list,SPList sourceList)
        {
            if (!SiteTreeService.IsSimilarList(list, sourceList))
            {
                throw new ListMatchException(ElriFenListTransferRes.CheckUrl_ListNotSimular);
            }
        }
    }
}
