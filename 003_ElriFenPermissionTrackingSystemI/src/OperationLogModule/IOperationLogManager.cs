namespace ElriFen.PermissionTracking.SystemInterface.OperationLogModule
{
    /// <summary>
    /// Pages through the operation log and can clear it entirely.
    /// </summary>
    public interface IOperationLogManager
    {
       /// <summary>
       /// pageIndex selects the page and pageItemCount its size.
       /// </summary>
       PageInfo GetPageItemInfo(int pageIndex, int pageItemCount);
       void ClearAllLogs();
    }

    /// <summary>
    /// Outcome recorded for each logged operation; Warning marks a completion that came with
    /// problems.
    /// </summary>
    public enum OperationResultType
    {
        Successful,
        Failed,
        Unknow,
        Warning
    }
}
