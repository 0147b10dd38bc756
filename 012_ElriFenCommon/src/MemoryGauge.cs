/*
 * Tracks managed heap and process private memory with shared static snapshots. StartMesuare
 * records the baselines. Each MeasureNow records current values and the change since the previous
 * MeasureNow. GCMemoryUse and ProcessMemoryUse report the totals since the baseline.
 */
using System;
using System.Diagnostics;

namespace ElriFen.Common
{
    /// <summary>
    /// 内存消耗测量工具
    /// </summary>
    public static class MemoryGauge
    {
        #region 变量
        /// <summary>
        /// 测量开始时使用的内存快照
        /// </summary>
        public static long GC_MemoryStart = 0;
        /// <summary>
        /// 测量结束时使用的内存快照
        /// </summary>
        public static long GC_MemoryEnd = 0;
        /// <summary>
        /// 上次测量时使用的内存快照
        /// </summary>
        public static long GC_MemoryLast = 0;
        /// <summary>
        /// 上次测量之后直到现在为止使用了多少内存
        /// </summary>
        public static long GC_LastMemoryUse = 0;

        /// <summary>
        /// 测量开始时当前进程使用的内存快照
        /// </summary>
        public static long Process_MemoryStart = 0;
        /// <summary>
        /// 测量结束时当前进程使用的内存快照
        /// </summary>
        public static long Process_MemoryEnd = 0;
        /// <summary>
        /// 上次测量时当前进程使用的内存快照
        /// </summary>
        public static long Process_MemoryLast = 0;
        /// <summary>
        /// 上次测量之后直到现在为止当前进程使用了多少内存
        /// </summary>
        public static long Process_LastMemoryUse = 0;

        /// <summary>
        /// Stays null until StartMesuare runs, so it also marks whether a baseline exists.
        /// </summary>
        private static Process MyProcess;
        #endregion

        /// <summary>
        /// 当前为止共使用的堆内存.
        /// </summary>
        public static long GCMemoryUse
        {
            get { return GC_MemoryEnd - GC_MemoryStart; }
        }

        /// <summary>
        /// 当前为止当前进程共使用的内存.
        /// </summary>
        public static long ProcessMemoryUse
        {
            get { return Process_MemoryEnd - Process_MemoryStart; }
        }

        /// <summary>
        /// 记录测量开始时的内存快照
        /// </summary>
        public static void StartMesuare()
        {
            MyProcess = Process.GetCurrentProcess();
            // Passing true makes the call collect garbage before reading, so unreachable objects
            // are left out of the count, but the call can be slow.
            GC_MemoryStart = GC.GetTotalMemory(true);
            Process_MemoryStart = MyProcess.PrivateMemorySize64;
        }

        /// <summary>
        /// 记录当前的内存快照,并计算内存消耗
        /// </summary>
        public static void MeasureNow()
        {
            // Without a prior start, the baseline is taken here, so the first totals come out near
            // zero.
            if (MyProcess == null)
            {
                StartMesuare();
            }
            
            GC_MemoryEnd = GC.GetTotalMemory(true);
            // GC_MemoryLast starts at 0, so the first delta is the whole heap; for example, a 10
            // MB heap gives 10 MB.
            GC_LastMemoryUse = GC_MemoryEnd - GC_MemoryLast;
            GC_MemoryLast = GC_MemoryEnd;

            // Process caches its property values, so without Refresh the reading would stay at the
            // start value.
            MyProcess.Refresh();
            Process_MemoryEnd = MyProcess.PrivateMemorySize64;
            Process_LastMemoryUse = Process_MemoryEnd - Process_MemoryLast;
            Process_MemoryLast = Process_MemoryEnd;
        }



    }//end class
}//end namespace
