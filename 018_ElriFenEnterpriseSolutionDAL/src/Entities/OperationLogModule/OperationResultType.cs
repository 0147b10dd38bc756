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
        Warning = 3,
        // Names that 027 uses. The numbers are stored in the database: new members come after the existing ones,
        // and a second spelling of a member is an alias of it.
        Success = Successful,
        Succeeded = Successful,
        Fail = Failed,
        Failure = Failed,
        Error = Failed,
        Exception = Failed,
    }
}
