/*
 * Wraps a delegate call in a try block and handles a failure in one of three ways: swallow it,
 * write it as an error to the Windows event log, or pass it to a handler the caller supplies.
 */
using System;

namespace ElriFen.Common
{
    public static class TryCatch
    {
        public delegate void CodeToRun();
        public delegate void CatchCode(Exception ex);

        public static void Run(CodeToRun codeToRun)
        {
            try
            {
                codeToRun();
            }
            catch { }   //ignore exception
        }

        [Obsolete]
        public static void Run2(CodeToRun codeToRun)
        {
            try
            {
                codeToRun();
            }
            catch (Exception ex)
            {
                // The delegate's module name is used as the event source. WriteEventEntry swallows
                // any failure to write the entry.
                WriteEventEntry(codeToRun.Method.Module.ToString(), ex.StackTrace);     //write to event log                
            }
        }

        public static void Run(CodeToRun codeToRun, CatchCode catchCode)
        {
            try
            {
                codeToRun();
            }
            catch (Exception ex)
            {
                // An exception thrown by the handler itself is not caught.
                catchCode(ex);  //run catch code
            }
        }

        private static void WriteEventEntry(string source, string message)
        {
            try {
                System.Diagnostics.EventLog.WriteEntry(source, message, System.Diagnostics.EventLogEntryType.Error);
            }
            catch { }   //ignore
        }
    }
}
