/*
 * Keeps a process-wide, in-memory store of objects keyed by string id, each stamped with the UTC
 * time it was last added or read. Retrieval refreshes that stamp. Once more than CleanInterval
 * minutes have passed since the last sweep, it starts a background thread that collects ids idle
 * for longer than TimeOut minutes and removes them. All state is static and shared by every
 * caller, and the two dictionaries are meant to hold the same keys at all times.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ElriFen.ListManagement.BatchEdit
{
    public class CacheManager
    {
        /// <summary>
        /// Minutes an entry may sit unused before a sweep counts it as expired; it is public so
        /// callers can change it, and each sweep reads the current value.
        /// </summary>
        public static int TimeOut = 10;
        /// <summary>
        /// Minutes between sweeps; with the defaults, the first read more than 20 minutes after a
        /// sweep starts another one, which drops entries unused for over 10 minutes.
        /// </summary>
        private static int CleanInterval = 20;
        private static List<string> expiredIds = new List<string>();
        private static Dictionary<string, object> cache = new Dictionary<string, object>();
        private static Dictionary<string, DateTime> cacheTime = new Dictionary<string, DateTime>();
        /// <summary>
        /// Starts at DateTime.MinValue, so the first Retrieval call always starts a sweep.
        /// </summary>
        private static DateTime lastCleanTime;
        private static object lok = new object();

        /// <summary>
        /// Returns null both for a missing id and when anything throws, because the catch swallows
        /// every exception; a hit counts as a use and pushes back that entry's expiry.
        /// </summary>
        public static object Retrieval(string id)
        {
            object data = null;
            try
            {
                lock (lok)
                {
                    if (cache.ContainsKey(id))
                    {
                        data = cache[id];
                        cacheTime[id] = DateTime.UtcNow;
                    }
                }
                // Checked on every call, hit or miss; the stamp is set only after the thread
                // starts, so the next interval is measured from this call.
                if (DateTime.UtcNow > lastCleanTime.AddMinutes(CleanInterval))
                {
                    Thread thread = new Thread(RecycleGarbage);
                    thread.Start();
                    lastCleanTime = DateTime.UtcNow;
                }
            }
            catch { }
            return data;
        }

        public static bool Contain(string id)
        {
            return cache.ContainsKey(id);
        }

        public static void Add(string id, object data)
        {
            lock (lok)
            {
                if (!cache.ContainsKey(id))
                {
                    cache.Add(id, data);
                    // The matching time entry lets the sweep work out the age of every cached id.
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
                lock (lok)
                {
                    if (cache.ContainsKey(id))
                    {
                        cache.Remove(id);
                        cacheTime.Remove(id);
                    }
                }
            }
        }



        #region GC谷
        private static void RecycleGarbage()
        {
            // Finding and removing run under one lock, so no add or read can refresh an entry
            // between being judged expired and being removed.
            lock (lok)
            {
                FindExpred();
                CleanExpired();
            }
        }       

        private static void CleanExpired()
        {
            for (int i = 0; i < expiredIds.Count; i++)
            {
                string id = expiredIds[i];
                if (cache.ContainsKey(id))
                {
                    lock (lok)
                    {
                        if (cache.ContainsKey(id))
                        {
                            cache.Remove(id);
                            cacheTime.Remove(id);
                        }
                    }
                }
            }

            // Cleared so the next sweep starts only with the ids it finds itself.
            expiredIds.Clear();
        }

        private static void FindExpred()
        {
            foreach (string id in cache.Keys)
            {
                // Example: with TimeOut 10, an entry last touched at minute 0 is collected by any
                // sweep that runs after minute 10.
                if (cacheTime[id].AddMinutes(TimeOut) < DateTime.UtcNow)
                {
                    if (cache.ContainsKey(id))
                    {
                        lock (lok)
                        {
                            expiredIds.Add(id);
                        }
                    }
                }
            }
        }
        #endregion

    }

}
