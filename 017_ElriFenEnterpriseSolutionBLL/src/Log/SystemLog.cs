/*
 * Persists each log message as a new LogInfo record, stamped with the local current time, through
 * the record's own Save call.
 */
using System;
using ElriFen.ActiveDirectory;
using ElriFen.EnterpriseSolution.DAL.Entities.LogModule;
using ElriFen.Core.Aop.DependencyInjection;

namespace  ElriFen.EnterpriseSolution.BLL.Log
{
    public class SystemLog : ILog 
    {
        public void Write(string message)
        {
            LogInfo info = new LogInfo();
            info.Content = message;
            info.Created = DateTime.Now;
            info.Save();
        }
    }
}
