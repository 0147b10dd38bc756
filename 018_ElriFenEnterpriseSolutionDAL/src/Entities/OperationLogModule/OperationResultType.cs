namespace ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule
{
    /// <summary>
    /// 操作结果类型
    /// </summary>
    public enum OperationResultType
    {
        /// <summary>
        /// 成功
        /// </summary>
        Successful = 0,

        /// <summary>
        /// 失败
        /// </summary>
        Failed = 1,

        /// <summary>
        /// 未知
        /// </summary>
        Unknow = 2,

        /// <summary>
        /// 成功（部分权限不存在）
        /// </summary>
        Warning = 3
    }
}
