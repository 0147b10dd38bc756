/*
 * Process-wide singleton that hands out one shared IProgress store, a ProgressDb created with the
 * manager. Instance uses double-checked locking on synObj so concurrent first calls still create a
 * single manager. GetProgress returns that same store every time.
 */
using System;

namespace ElriFen.ListTransfer.Progress
{
    internal class ProgressManager
    {
        private static object synObj = new object();

        private static ProgressManager instance;

        private IProgress progress;

        public static ProgressManager Instance
        {
            get
            {
                if (null == instance)
                {
                    lock (synObj)
                    {
                        if (null == instance)
                        {
                            instance = new ProgressManager();
                        }
                    }
                }

                return instance;
            }
        }

        private ProgressManager()
        {
            progress = new ProgressDb();
        }

        public IProgress GetProgress()
        {
            return progress;
        }

    }
}
