/*
 * Declares three lookups of an operation's detail records, each keyed by the same integer action
 * id.
 */
using System.Collections.Generic;

namespace ElriFen.PermissionTracking.SystemInterface.OperationLogModule
{
    public interface IOperationDetailLogManager
    {
        IList<PermissionOperationDetail> GetPermissionOperationDetails(int actionId);
        ResultDetailWrapper GetSettingsCenterPermissionOperationLogDetails(int actionId);
        ResultDetailWrapper GetOperationDetailLogs(int actionId);
    }
}
