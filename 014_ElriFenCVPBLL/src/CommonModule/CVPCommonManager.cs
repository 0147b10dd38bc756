using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.CVP.SystemInterface.CommonModule;
using ElriFen.SharePoint.Aop.WrapAttribute;
using Microsoft.SharePoint;

namespace ElriFen.CVP.BLL.CommonModule
{
    /// <summary>What the settings pages list to choose from: a site's webs, a web's lists, a list's fields and person columns.</summary>
    public class CVPCommonManager : ICVPCommonManager
    {
        /// <summary>The list's visible fields (id, title, internal name, type) as JSON.</summary>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string GetFieldsInfoOfList(Guid siteId, Guid webId, Guid listId)
        {
            using (SPSite site = new SPSite(siteId))
            using (SPWeb web = site.OpenWeb(webId))
            {
                var fields = web.Lists[listId].Fields.Cast<SPField>()
                    .Where(field => !field.Hidden)
                    .Select(field => new { Id = field.Id, field.Title, field.InternalName, Type = field.Type.ToString(), field.ReadOnlyField })
                    .ToList();
                return new JavaScriptSerializer().Serialize(fields);
            }
        }

        /// <summary>Every web of the site (id, title, server-relative URL) as JSON.</summary>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string GetWebsInfoOfSite(Guid siteId)
        {
            using (SPSite site = new SPSite(siteId))
            {
                var webs = new List<object>();
                foreach (SPWeb web in site.AllWebs)
                {
                    using (web)
                    {
                        webs.Add(new { Id = web.ID, web.Title, Url = web.ServerRelativeUrl });
                    }
                }
                return new JavaScriptSerializer().Serialize(webs);
            }
        }

        /// <summary>The web's visible lists (id, title).</summary>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public List<object> GetLists(Guid siteId, Guid webId)
        {
            using (SPSite site = new SPSite(siteId))
            using (SPWeb web = site.OpenWeb(webId))
            {
                return web.Lists.Cast<SPList>().Where(list => !list.Hidden).Select(list => (object)new { Id = list.ID, list.Title }).ToList();
            }
        }

        /// <summary>
        /// The list's columns that can name people, by kind: "User" (person columns) and, when containLookup is set,
        /// "Lookup" (lookup columns, whose looked-up items may hold people); each a list of titles.
        /// </summary>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public Dictionary<string, List<string>> GetFieldColumns(Guid siteId, Guid webId, Guid listId, bool containLookup)
        {
            using (SPSite site = new SPSite(siteId))
            using (SPWeb web = site.OpenWeb(webId))
            {
                List<SPField> fields = web.Lists[listId].Fields.Cast<SPField>().Where(field => !field.Hidden).ToList();
                var columns = new Dictionary<string, List<string>>
                {
                    { "User", fields.Where(field => field.Type == SPFieldType.User).Select(field => field.Title).ToList() }
                };
                if (containLookup)
                {
                    columns.Add("Lookup", fields.Where(field => field.Type == SPFieldType.Lookup).Select(field => field.Title).ToList());
                }
                return columns;
            }
        }

        /// <summary>The list's template number (100 custom list, 101 document library, ...).</summary>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string GetListBaseTemplate(Guid siteId, Guid webId, Guid listId)
        {
            using (SPSite site = new SPSite(siteId))
            using (SPWeb web = site.OpenWeb(webId))
            {
                return ((int)web.Lists[listId].BaseTemplate).ToString();
            }
        }
    }
}
