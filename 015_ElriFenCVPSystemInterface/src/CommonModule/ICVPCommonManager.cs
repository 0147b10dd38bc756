/*
 * Queries information about a site's webs, a web's lists, and a list's fields and base template,
 * each located by site, web and list Guids; most results come back as strings.
 */
using System;
using System.Collections.Generic;

namespace ElriFen.CVP.SystemInterface.CommonModule
{
    public interface ICVPCommonManager
    {
        string GetFieldsInfoOfList(Guid siteId, Guid webId, Guid listId);
        /// <summary>
        /// Takes only the site Id, unlike the other queries, which need a web or list.
        /// </summary>
        string GetWebsInfoOfSite(Guid siteId);
        List<object> GetLists(Guid siteId, Guid webId);
        /// <summary>
        /// 获取某个列表的字段
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        /// <param name="containLookup">是否显示lookup型字段</param>
        Dictionary<String, List<String>> GetFieldColumns(Guid siteId, Guid webId, Guid listId, bool containLookup);
        string GetListBaseTemplate(Guid siteId, Guid webId, Guid listId);
    }
}
