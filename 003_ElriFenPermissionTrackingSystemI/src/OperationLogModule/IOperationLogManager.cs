/*
 * Declares paged reading of operation logs and clearing all of them.
 */
namespace ElriFen.PermissionTracking.SystemInterface.OperationLogModule
{
    public interface IOperationLogManager
    {
       PageInfo GetPageItemInfo(int pageIndex, int pageItemCount);
       void ClearAllLogs();
    }
}
