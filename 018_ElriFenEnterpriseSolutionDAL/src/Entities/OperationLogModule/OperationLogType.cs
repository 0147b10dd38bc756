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
        DeleteDomainGroupsFromSiteCollection = 17,
        // Names that 027 uses. The numbers are stored in the database: new members come after the existing ones,
        // and a second spelling of a member is an alias of it.
        ClonePermissions = ClonePermission,
        GrantPermissions = GrantPermission,
        RemovePermissions = RemovePermission,
        ImportPermissions = ImportPermission,
        ChangePermissionInheritance = ChangeInheritance,
        CleanDeadUser = CleanDeadUsers,
        RemoveDeadUser = CleanDeadUsers,
        DeadUser = CleanDeadUsers,
        EditPermissions = EditPermission,
        DeletePermission = DeltePermission,
        DeletePermissions = DeltePermission,
        GroupCreate = CreateSharePointGroup,
        GroupCreateAddingMember = AddUsersToSharePointGroup,
        SharePointGroup_Manage_Group_Member_Add = AddUsersToSharePointGroup,
        GroupDelete = DeleteSharePointGroup,
        SharePointGroupDelete = DeleteSharePointGroup,
        GroupModify = EditSharePointGroup,
        SharePointGroupEdit = EditSharePointGroup,
        SharePointGroupRemovedUser = RemoveUsersFromSharePointGroup,
        SharePointGroup_Manage_Group_Member_Remove = RemoveUsersFromSharePointGroup,
        DeleteUserFromSiteCollection = DeleteUsersFromSiteCollection,
        SiteCollectionDeleteUser = DeleteUsersFromSiteCollection,
        SiteCollection_DeleteUser = DeleteUsersFromSiteCollection,
        SharePointGroupCopy = CopyUsersToSharePointGroup,
        SharePointGroup_Manage_Group_Member_Copy = CopyUsersToSharePointGroup,
        SharePointGroupMove = MoveUsersToSharePointGroup,
        SharePointGroup_Manage_Group_Member_Move = MoveUsersToSharePointGroup,
        SiteCollectionDeleteDomainGroups = DeleteDomainGroupsFromSiteCollection,
        SiteCollection_DeleteDomainGroups = DeleteDomainGroupsFromSiteCollection,
        /// <summary>Permission levels given to a new group as it is created.</summary>
        GroupCreateAssigningPermission = 18,
        /// <summary>A member's entry in a group changed (GroupMemberManager).</summary>
        SharePointGroupUserChanged = 19,
        /// <summary>A grant of permissions: GrantAccountPermissionManager's name for GrantPermission.</summary>
        Operation = GrantPermission,
        /// <summary>A group created with its first members (logged apart from CreateSharePointGroup).</summary>
        CreateSharePointGroupAndAddUsers = 21,
    }
}
