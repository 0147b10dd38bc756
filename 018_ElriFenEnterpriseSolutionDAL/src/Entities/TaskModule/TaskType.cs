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
    }
}
