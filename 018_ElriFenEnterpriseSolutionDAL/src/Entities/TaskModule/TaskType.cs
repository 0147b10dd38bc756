namespace ElriFen.EnterpriseSolution.DAL.Entities.TaskModule
{
    /// <summary>
    /// 定时任务类型
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// 克隆账户权限
        /// </summary>
        CloneAccountPermission,
        // Names that 027 uses. The numbers are stored in the database: new members come after the existing ones,
        // and a second spelling of a member is an alias of it.
        CloneAccountPermissionTsak = CloneAccountPermission,
        ModifyPermisison,
    }
}
