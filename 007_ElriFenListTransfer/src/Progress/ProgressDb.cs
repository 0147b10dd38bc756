/*
 * Keeps an in-memory map from Guid to ProgressData behind the IProgress operations. Every
 * operation locks on the instance. Contains, Get and Delete only look up or remove entries. New
 * either replaces an existing entry or adds one, and an add that pushes the count past
 * currentMaxProgressData triggers a sweep. The sweep drops entries created more than 48 hours ago
 * and recomputes the threshold from what remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElriFen.ListTransfer.Progress
{
    internal class ProgressDb : IProgress
    {
        private Dictionary<Guid, ProgressData> progressCollection = new Dictionary<Guid, ProgressData>();
        /// <summary>
        /// Entry count above which the next add triggers a sweep. It starts at 100 and is reset
        /// after each sweep.
        /// </summary>
        private int currentMaxProgressData = DefaultProgressDataIncreaseStep;
        /// <summary>
        /// Age limit in hours, measured from each entry's Created time.
        /// </summary>
        private static readonly int InvalidProgressData = 48; // complete progress data will expire after 48 hours
        private static readonly int DefaultProgressDataIncreaseStep = 100;

        internal Dictionary<Guid, ProgressData> ProgressCollection
        {
            get { return this.progressCollection; }
        }

        #region IProgress Members

        public bool Contains(Guid id)
        {
            lock (this)
            {
                return ProgressCollection.ContainsKey(id);
            }
        }

        public ProgressData Get(Guid id)
        {
            ProgressData data = null;
            lock (this)
            {
                // Contains takes the same lock again, and C# locks are re-entrant on the owning
                // thread, so this nesting does not deadlock.
                if (Contains(id))
                {
                    data = ProgressCollection[id];
                }
            }
            return data;
        }

        public ProgressData New(Guid id)
        {
            ProgressData data = new ProgressData(id);
            lock (this)
            {
                if (Contains(id))
                {
                    // Reusing an id swaps in fresh data without growing the map, so no sweep runs.
                    ProgressCollection[id] = data;
                }
                else
                {
                    ProgressCollection.Add(id, data);
                    // Swept under the same lock, so no entry added meanwhile is lost.
                    if (ProgressCollection.Count > currentMaxProgressData)
                    {
                        // The sweep runs inside the lock, so no other caller sees the map
                        // mid-replacement.
                        ClearInvalidProgressData();
                    }
                }
            }
            return data;
        }

        public ProgressData Delete(Guid id)
        {
            ProgressData data = null;
            lock (this)
            {
                if (Contains(id))
                {
                    data = ProgressCollection[id];
                    ProgressCollection.Remove(id);
                }
            }
            return data;
        }

        #endregion

        internal void ClearInvalidProgressData()
        {
            Dictionary<Guid, ProgressData> validProgressCollection = new Dictionary<Guid, ProgressData>();
            foreach (ProgressData data in ProgressCollection.Values)
            {
                // An entry is kept while Created plus 48 hours is later than the current UTC time.
                if (data.Created.AddHours(InvalidProgressData) > DateTime.UtcNow)
                {
                    validProgressCollection.Add(data.Id, data);
                }
            }
            int validProgressDataCount = validProgressCollection.Count;
            // The new threshold is the count of kept entries rounded down to a multiple of 100,
            // then doubled, with 100 as the floor. For example, 250 kept entries give 250 / 100 *
            // 100 * 2 = 400, and 40 give 0, so the threshold becomes 100.
            currentMaxProgressData = Math.Max(DefaultProgressDataIncreaseStep, validProgressDataCount / DefaultProgressDataIncreaseStep * DefaultProgressDataIncreaseStep * 2); ;
            // The field is replaced rather than edited in place, and ProgressCollection returns
            // the new map from then on.
            progressCollection = validProgressCollection;
        }
    }
}
