/*
 * An ILog that discards every message, for setups where no log output is wanted.
 */
using ElriFen.Core.Aop.DependencyInjection;

namespace ElriFen.PermissionTracking.Core.Log
{
    public class DebugLog : ILog
    {
        public void Write(string message)
        {
            //do nothing for debug.
        }
    }
}
