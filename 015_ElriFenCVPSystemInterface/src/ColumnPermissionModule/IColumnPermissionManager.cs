using System;

namespace ElriFen.CVP.SystemInterface.ColumnPermissionModule
{
    /// <summary>
    /// All operations address a list by site, web and list Guid; the type parameter of
    /// GetWebPermissionConfigurations is undocumented and passed through as an int.
    /// </summary>
    public interface IColumnPermissionManager
    {
        /// <summary>
        /// 获取web的所有列表的策略配置列表
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageCount"></param>
        object GetWebPermissionConfigurations(Guid siteId, Guid webId, int pageIndex, int pageCount, int type);
        /// <summary>
        /// 切换列的开关状态
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        /// <param name="enabled"></param>
        void SwitchColumnPermissionConfState(Guid siteId, Guid webId, Guid listId, bool enabled);
        /// <summary>
        /// 设置列的策略为启用或者禁用
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        /// <param name="partId"></param>
        /// <param name="enabled"></param>
        void SwitchColumnPermissionConfPartStatus(Guid siteId, Guid webId, Guid listId, Guid partId, bool enabled);
        /// <summary>
        /// 删除列的一个策略
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        /// <param name="partId"></param>
        void DeleteColumnPermissionConfPart(Guid siteId, Guid webId, Guid listId, Guid partId);
        /// <summary>
        ///  获取列权限的一个策略
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="partId"></param>
        /// <param name="listId"></param>
        object GetColumnPermissionPartById(Guid siteId, Guid webId, String partId, String listId);
        /// <summary>
        /// 获取sharepoint的客户端模型，亦即一级、二级menu和一级、二级系统角色列表
        /// </summary>
        /// <param name="siteId">站点Id</param>
        /// <param name="webId">Web Id</param>
        string GetClientDataModel(Guid siteId, Guid webId, Guid listId);
        /// <summary>
        /// 导出指定的列的权限设置
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        ExportPermissionResult ExportColumnPermission(Guid siteId, Guid webId, Guid listId);
        /// <summary>
        /// 从配置文件中导入列的权限设置
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        /// <param name="configXml"></param>
        bool ImportColumnPermission(Guid siteId, Guid webId, Guid listId, string configXml);
        /// <summary>
        /// 禁用或启用对OM的控制
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        void SetEnableObjectModelControl(Guid siteId, Guid webId, Guid listId, bool disabled);
        /// <summary>
        /// 获取某个列表的所有列权限策略，返回一个json化的数组
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        string GetAllColumnPermissionParts(Guid siteId, Guid webId, Guid listId);
        /// <summary>
        /// 通过partId获取列权限的策略
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        /// <param name="permissionPartId"></param>
        string GetPermissionPartConfig(Guid siteId, Guid webId, Guid listId, Guid permissionPartId);
        /// <summary>
        /// 保存/修改一条列权限策略
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        /// <param name="permissionConfPart"></param>
        SaveColumnPermissionConfResult SaveColumnPermissionConfPart(Guid siteId, Guid webId, Guid listId, ColumnPermissionConfPartEx permissionConfPart);
        /// <summary>
        /// 保存/修改一条检视权限策略
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        /// <param name="permissionConfPart"></param>
        SaveColumnPermissionConfResult SaveViewPermissionConfPart(Guid siteId, Guid webId, Guid listId, ViewPermissionConfPartEx permissionConfPart);
    }
}
