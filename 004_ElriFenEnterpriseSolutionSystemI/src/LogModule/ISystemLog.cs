/*
 * Contract to read every stored log entry as a LogDTO and to clear them.
 */
using System.Collections.Generic;

namespace ElriFen.EnterpriseSolution.SystemInterface.LogModule
{
    public interface ISystemLog
    {
        IList<LogDTO> GetAllLogs();
        void ClearLogs();
    }
}
