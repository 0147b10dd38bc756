namespace ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule
{
    /// <summary>
    /// 操作日志类型
    /// </summary>
    public enum OperationLogType
    {
        /// <summary>
        /// 克隆权限操作类型
        /// </summary>
        ClonePermission = 1,

        /// <summary>
        /// 授权权限操作类型
        /// </summary>
        GrantPermission = 2,

        /// <summary>
        /// 移除权限操作类型
        /// </summary>
        RemovePermission = 3,

        /// <summary>
        /// 导入权限操作
        /// </summary>
        ImportPermission = 4,

        /// <summary>
        /// 修改权限集继承类型
        /// </summary>
        ChangeInheritance = 5,

        /// <summary>
        /// 清理失效账户
        /// </summary>
        CleanDeadUsers = 6,

        /// <summary>
        /// 编辑权限
        /// </summary>
        EditPermission = 7,

        /// <summary>
        /// 删除权限
        /// </summary>
        DeltePermission = 8,

        /// <summary>
        /// 创建SharePoint账户
        /// </summary>
        CreateSharePointGroup = 9,

        /// <summary>
        /// 添加用户到SharePoint账户
        /// </summary>
        AddUsersToSharePointGroup = 10,

        /// <summary>
        /// 删除SharePoint账户
        /// </summary>
        DeleteSharePointGroup = 11,

        /// <summary>
        /// 编辑SharePoint账户
        /// </summary>
        EditSharePointGroup = 12,
        
        /// <summary>
        /// 从SharePont账户移除用户
        /// </summary>
        RemoveUsersFromSharePointGroup = 13,

        /// <summary>
        /// 从站点集中删除用户
        /// </summary>
        DeleteUsersFromSiteCollection = 14,

        /// <summary>
        /// 复制用户到SharePoint账户
        /// </summary>
        CopyUsersToSharePointGroup = 15,

        /// <summary>
        /// 移动用户到SharePoint账户
        /// </summary>
        MoveUsersToSharePointGroup = 16,

        /// <summary>
        /// 从站点集中删除域内账户
        /// </summary>
        DeleteDomainGroupsFromSiteCollection = 17
    }
}
