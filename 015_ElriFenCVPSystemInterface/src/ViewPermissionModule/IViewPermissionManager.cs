using System;
using ElriFen.CVP.SystemInterface.ColumnPermissionModule;

namespace ElriFen.CVP.SystemInterface.ViewPermissionModule
{
    /// <summary>
    /// Mirrors IColumnPermissionManager for view permissions; list, switch, delete, import and
    /// export take the same site, web and list Guids.
    /// </summary>
    public interface IViewPermissionManager
    {
        /// <summary>
        /// 获取SPWeb中的检视权限的策略
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageCount"></param>
        Object GetWebPermissionConfigurations(Guid siteId, Guid webId, int pageIndex, int pageCount, int type);
        /// <summary>
        /// 切换指定列表的检视权限的启用和禁用状态
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        /// <param name="enabled"></param>
        void SwitchViewPermissionConfState(Guid siteId, Guid webId, Guid listId, bool enabled);
        /// <summary>
        /// 设置检视权限策略的启用和禁用状态
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        /// <param name="partId"></param>
        /// <param name="enabled"></param>
        void SwitchViewPermissionConfPartStatus(Guid siteId, Guid webId, Guid listId, Guid partId, bool enabled);
        /// <summary>
        /// 删除一个已有的策略配置
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        /// <param name="partId"></param>
        void DeleteViewPermissionConfPart(Guid siteId, Guid webId, Guid listId, Guid partId);
        /// <summary>
        /// Ids are passed as strings here, unlike the Guid-based methods.
        /// </summary>
        Object GetViewPermissionPartById(Guid siteId, Guid webId, String partId, String listId);
        /// <summary>
        /// 导出检视权限策略
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        ExportPermissionResult ExportViewPermission(Guid siteId, Guid webId, Guid listId);
        /// <summary>
        /// 从配置文件中导入检视权限策略配置
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        /// <param name="configXml"></param>
        bool ImportViewPermission(Guid siteId, Guid webId, Guid listId, String configXml);
        /// <summary>
        /// 获取SharePoint的客户端模型
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        string GetClientDataModel(Guid siteId, Guid webId, Guid listId);
        /// <summary>
        /// 获取检视权限的高级设置
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        object GetViewAdvanceSetting(Guid siteId, Guid webId, Guid listId);
        /// <summary>
        /// 保存检视权限的高级设置
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        /// <param name="ht"></param>
        void SaveViewPermissionAdvanceSetting(Guid siteId, Guid webId, Guid listId, System.Collections.Hashtable ht);
        /// <summary>
        /// 获取某个列表树的所有检视权限策略，返回一个json化的数组.
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        string GetAllViewPermissionParts(Guid siteId, Guid webId, Guid listId);
        /// <summary>
        /// Looks up one part's configuration by Guid and returns it as a string, like the column
        /// manager's method of the same name.
        /// </summary>
        string GetPermissionPartConfig(Guid siteId, Guid webId, Guid listId, Guid permissionPartId);
        /// <summary>
        /// 获取检视权限中的，视图列表
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        string GetListViews(Guid siteId, Guid webId, Guid listId);
    }
}
