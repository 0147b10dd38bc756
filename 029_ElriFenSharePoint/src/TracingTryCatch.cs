/*
 * Wraps TryCatch.Run so that each caught exception is first written to the trace.
 */
using System;
using ElriFen.Common;
using ElriFen.SharePoint.Util;

namespace ElriFen.SharePoint
{
    public static class TracingTryCatch
    {
        public static void Run(TryCatch.CodeToRun codeToRun)
        {
            TryCatch.Run(codeToRun, ex => { try { TraceUtil.GetTraceUtility().WriteTrace(ex); } catch (Exception) { } });
        }
        public static void Run(TryCatch.CodeToRun codeToRun, TryCatch.CatchCode catchCode)
        {
            // Tracing failures are swallowed, so catchCode still runs with the original exception.
            TryCatch.Run(codeToRun, ex => { try { TraceUtil.GetTraceUtility().WriteTrace(ex); } catch (Exception) { } catchCode(ex); });
        }
    }
}
