/*
 * Reads and deletes persisted log records, and each method is marked with the transaction and
 * exception-handling attributes. GetAllLogs loads every LogInfo and parses its content into a
 * LogDTO. It drops records whose content does not split into exactly five fields.
 */
using System;
using System.Collections.Generic;
using Castle.ActiveRecord;
using ElriFen.EnterpriseSolution.SystemInterface.LogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.LogModule;
using ElriFen.EnterpriseSolution.BLL.Aop.WrapAttribute;
using ElriFen.Core.Aop.WrapAttribute;

namespace ElriFen.EnterpriseSolution.BLL.LogModule
{
    public class SystemLogManager : ISystemLog
    {
        #region ISystemLog Members

        [NotThrowException]
        [LogException]
        [Transaction]
        public IList<LogDTO> GetAllLogs()
        {
            List<LogDTO> logDtos = new List<LogDTO>();
            IList<LogInfo> infos = LogInfo.GetAllLogInfos();

            foreach (LogInfo info in infos)
            {
                // The markers are removed and the rest is split on ';'. For example,
                // "[ElriFenStart]x;Type-A;Method-B;Exception-C;y[ElriFenEnd]" yields type A,
                // method B and exception C, and fields 0 and 4 are ignored.
                string content = info.Content.Replace("[ElriFenStart]", string.Empty);
                content = content.Replace("[ElriFenEnd]", string.Empty);
                string[] fields = content.Split(new char[] { ';' });
                if (fields.Length == 5)
                {
                    // Replace strips each prefix anywhere in the field, not only at its start.
                    string type = fields[1].Replace("Type-", string.Empty);
                    string methodName = fields[2].Replace("Method-", string.Empty);
                    string exceptionText = fields[3].Replace("Exception-", string.Empty);
                    LogDTO log = new LogDTO();
                    log.Created = info.Created;
                    log.Type = type;
                    log.Method = methodName;
                    log.Exception = exceptionText;
                    logDtos.Add(log);
                }
            }
            return logDtos;
        }
        
        [NotThrowException]
        [LogException]
        [Transaction]
        public void ClearLogs()
        {
            // Deletes every LogInfo record in one call.
            ActiveRecordBase<LogInfo>.DeleteAll();
        }
        #endregion
    }
}
