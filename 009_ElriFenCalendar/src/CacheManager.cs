/*
 * Keeps a process-wide, in-memory store of objects by string key, together with the UTC time each
 * key was last added or read. Add inserts or overwrites an entry under lockObject, and Retrieval
 * refreshes the time on a hit. Once CleanInterval minutes have passed since the last sweep,
 * Retrieval starts a background thread running RecycleGarbage. RecycleGarbage calls FindExpred,
 * which queues keys idle longer than TimeOut minutes in expiredIds, and then CleanExpired, which
 * removes those keys from both dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ElriFen.Calendar
{
    public class CacheManager
    {
        private static object lockObject = new object();
        
        /// <summary>
        /// Time span (minutes) to keep a cache obj, defaut is 24 hours
        /// </summary>
        public static int TimeOut = 24 * 60;
        /// <summary>
        /// Minutes between background sweeps. Because lastCleanTime starts at DateTime.MinValue,
        /// the first Retrieval call already starts a sweep.
        /// </summary>
        private static int CleanInterval = 24 * 60;

        private static DateTime lastCleanTime;
        private static List<string> expiredIds = new List<string>();

        private static Dictionary<string, object> cache = new Dictionary<string, object>();

        private static Dictionary<string, DateTime> cacheTime = new Dictionary<string, DateTime>();

        /// <summary>
        /// Returns null for a missing id, the same as for a stored null; Contain tells the two
        /// apart. A hit resets the entry's timestamp, so expiry counts from the last read or write.
        /// Any exception is swallowed.
        /// </summary>
        public static object Retrieval(string id)
        {
            object result = null;
            try
            {
                if (cache.ContainsKey(id))
                {
                    result = cache[id];
                    cacheTime[id] = DateTime.UtcNow;
                }
                if (DateTime.UtcNow > lastCleanTime.AddMinutes(CleanInterval))
                {
                    Thread bkThread = new Thread(RecycleGarbage);
                    bkThread.Start();
                    lastCleanTime = DateTime.UtcNow;
                }
            }
            catch 
            {

            }
            return result;
            
        }

        public static bool Contain(string id)
        {
            return cache.ContainsKey(id);
        }

        /// <summary>
        /// Both dictionaries are written under the same lock, so each key in cache has a matching
        /// time in cacheTime.
        /// </summary>
        public static void Add(string id, object data)
        {
            lock (lockObject)
            {
                if (!cache.ContainsKey(id))
                {
                    cache.Add(id, data);
                    cacheTime.Add(id, DateTime.UtcNow);
                }
                else
                {
                    cache[id] = data;
                    cacheTime[id] = DateTime.UtcNow;
                }
            }
        }

        public static void Remove(string id)
        {
            if (cache.ContainsKey(id))
            {
                lock (lockObject)
                {
                    if (cache.ContainsKey(id))
                    {
                        cache.Remove(id);
                        cacheTime.Remove(id);
                    }
                }
                
            }
        }

        private static void RecycleGarbage()
        {
            FindExpred();
            CleanExpired();
        }

        /// <summary>
        /// Removes the ids gathered by FindExpred, rechecking each key under the lock as Remove
        /// does, then empties the list for the next sweep.
        /// </summary>
        private static void CleanExpired()
        {
            for (int i = 0; i < expiredIds.Count;i++ )
            {
                string id = expiredIds[i];
                if (cache.ContainsKey(id))
                {
                    lock (lockObject)
                    {
                        if (cache.ContainsKey(id))
                        {
                            cache.Remove(id);
                            cacheTime.Remove(id);
                        }
                    }
                }
            }
            expiredIds.Clear();
        }

        private static void FindExpred()
        {
            // The sweep runs on its own thread; Add takes the same lock, so the keys do not change under it.
            lock (lockObject)
            foreach (string key in cache.Keys)
            {
                // Example: with TimeOut at 1440, an entry last touched 25 hours ago has 1500
                // minutes elapsed, past the limit, so its key is queued.
                if (cacheTime[key].AddMinutes(TimeOut) < DateTime.UtcNow)
                {
                    if (cache.ContainsKey(key))
                    {
                        lock (lockObject)
                        {
                            expiredIds.Add(key);
                        }
                    }
                }
            }
        }

    }
}
