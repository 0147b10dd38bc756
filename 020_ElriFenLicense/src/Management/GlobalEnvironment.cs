/*
 * Scans every site collection in the farm's content and administration web applications to find
 * the one with the most counted users and the sites whose root web carries a license property key,
 * then holds the result in static fields and persists it as XML in a farm property. The static
 * constructor seeds the cache from that stored copy. Reading GreatestSiteId scans on the calling
 * thread when nothing is cached, and starts a background rescan once the cache is 30 minutes old.
 * ClearCache backdates the refresh time and drops both cached and stored values, so the next read
 * scans again. GetInitializationProgress reports how far a background scan has got.
 */
using ElriFen.SharePoint.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Xml.Serialization;
using ElriFen.SharePoint;
using System.DirectoryServices;
using ElriFen.SharePoint.Extensions;

namespace ElriFen.License.Management
{
    public class GlobalEnvironment
    {
        /// <summary>
        /// The largest site id;
        /// </summary>
        private static Guid? largestSiteId = null;
        /// <summary>
        /// Ids of site collections found with a license property key; null until loaded, and
        /// replaced as a whole list after each successful scan.
        /// </summary>
        private static List<Guid> licensedSites = null;
        /// <summary>
        /// Guards the first, synchronous load in GreatestSiteId.
        /// </summary>
        private static object lockObject = new object();
        /// <summary>
        /// Serializes the decision to start a background rescan, so concurrent readers start at
        /// most one.
        /// </summary>
        private static object asyncRefreshLockObject = new object();
        /// <summary>
        /// True while a scan runs; set before the background thread starts so other readers skip a
        /// second rescan, and reset at the end of Initialize().
        /// </summary>
        private static bool initializing = false;
        /// <summary>
        /// Time of the last successful scan, or of type load when the stored values are used;
        /// compared against ConfigurationExpirationTime.
        /// </summary>
        private static DateTime configurationLastRefreshed;
        /// <summary>
        /// Cache lifetime in minutes.
        /// </summary>
        static readonly int ConfigurationExpirationTime = 30;
        /// <summary>
        /// Denominator for progress; only set when a background scan is started.
        /// </summary>
        private static int totalSites = 0;
        /// <summary>
        /// Sites visited so far in the current scan, counted whether or not reading them succeeded.
        /// </summary>
        private static int scanned = 0;

        /// <summary>
        /// The refresh clock starts at type load, so stored values count as fresh for 30 minutes.
        /// Stored values are used only when their LargestSiteId is not empty; otherwise
        /// largestSiteId stays null and the first read of GreatestSiteId scans synchronously.
        /// </summary>
        static GlobalEnvironment()
        {
            configurationLastRefreshed = DateTime.Now;
            if (GlobalEnvironment.Configuration.Exists)
            {
                if (GlobalEnvironment.Configuration.Current.LargestSiteId != Guid.Empty)
                {
                    largestSiteId = GlobalEnvironment.Configuration.Current.LargestSiteId;
                    licensedSites = GlobalEnvironment.Configuration.Current.LicensedSites;
                }
            }
        }


        /// <summary>
        /// The largest site id;
        /// </summary>
        public static Guid GreatestSiteId
        {
            get
            {
                // Double-checked locking: only the first caller scans, and the rest wait on the
                // lock and then find the value set.
                if (!largestSiteId.HasValue)
                {
                    lock (lockObject)
                    {
                        if (!largestSiteId.HasValue)
                        {
                            GlobalEnvironment.Initialize(false);
                        }
                    }
                }

                // A stale cache is refreshed on another thread, and this caller still gets the old
                // value at once.
                if (!initializing)
                {
                    if (IsConfigurationExpired())
                    {
                        lock (asyncRefreshLockObject)
                        {
                            if (!initializing)
                            {
                                if (IsConfigurationExpired())
                                {
                                    GlobalEnvironment.Initialize(true);
                                }
                            }
                        }
                    }
                }



                // If no scan has recorded a site, largestSiteId is still null here and reading
                // Value throws InvalidOperationException.
                return largestSiteId.Value;
            }
        }

        /// <summary>
        /// Counts users on the cached largest site live. GetUserAmount returns -1 when the elevated
        /// call fails. Nulling largestSiteId then forces a synchronous rescan before the second
        /// count. A second failure still returns -1.
        /// </summary>
        public static int GreatestSiteUserAmount
        {
            get
            {
                int count = GetUserAmount(GlobalEnvironment.GreatestSiteId);
                if (count == -1)
                {
                    largestSiteId = null;
                    count = GetUserAmount(GlobalEnvironment.GreatestSiteId);
                }
                return count;
            }
        }

        public static List<Guid> LicensedSites
        {
            get
            {
                // Read only for its side effect of loading or refreshing the cached values.
                var id = GlobalEnvironment.GreatestSiteId;
                return licensedSites;
            }
        }

        /// <summary>
        /// Backdating by ConfigurationExpirationTime makes IsConfigurationExpired true at once.
        /// Nulling largestSiteId makes the next GreatestSiteId read scan on the calling thread.
        /// </summary>
        internal static void ClearCache()
        {
            configurationLastRefreshed = DateTime.Now.AddMinutes(-ConfigurationExpirationTime);
            largestSiteId = null;
            licensedSites = null;
            GlobalEnvironment.Configuration.Clear();
        }

        /// <summary>
        /// Example: refreshed at 10:00, this returns false at 10:29 and true at 10:30.
        /// </summary>
        private static bool IsConfigurationExpired()
        {
            var timeSpan = DateTime.Now.Subtract(configurationLastRefreshed);
            return timeSpan.TotalMinutes >= ConfigurationExpirationTime;
        }

        /// <summary>
        /// With async true it returns at once if a scan is flagged as running. Otherwise it sets
        /// the flag, counts sites for progress and runs Initialize() on a new thread. With async
        /// false it scans on the calling thread.
        /// </summary>
        internal static void Initialize(bool async)
        {
            if (async)
            {
                //await and sync initialize at the sametime, should return.
                if (initializing) { return; }
                else { initializing = true; }

                totalSites = CalculateTotalSites();
                System.Threading.ThreadStart ts = new System.Threading.ThreadStart(Initialize);
                System.Threading.Thread th = new System.Threading.Thread(ts);
                th.Start();
            }
            else
            {
                Initialize();
            }
        }

        /// <summary>
        /// Gives a rounded percentage, for example 37 of 120 sites is 30.8, giving 31. It returns 0
        /// while either count is zero, which avoids dividing by zero. This covers synchronous
        /// scans, which never set totalSites.
        /// </summary>
        internal static int GetInitializationProgress()
        {
            int result = 0;
            if (scanned == 0 || totalSites == 0)
            {
                result = 0;
            }
            else
            {
                result = Convert.ToInt32((double)scanned / (double)totalSites * 100);
            }
            return result;
        }

        /// <summary>
        /// Keeps the site with the highest count of users who are valid and not disabled, plus
        /// every site with a license key. Results are published only if a site was found; otherwise
        /// the old cache and refresh time stay, so a later expired read scans again.
        /// </summary>
        private static void Initialize()
        {
            initializing = true;
            Guid? siteId = null;
            int userAmount = 0;
            scanned = 0;
            var disabledUserNames = GetDisabledUsers();

            List<SPWebApplication> webApplications = new List<SPWebApplication>();
            webApplications.AddRange(SPWebService.ContentService.WebApplications);
            webApplications.AddRange(SPWebService.AdministrationService.WebApplications);

            // Built apart from the static field, which readers keep seeing until the swap below.
            var licensedSites = new List<Guid>();
            foreach (var webApp in webApplications)
            {
                foreach (SPSite site in webApp.Sites)
                {
                    scanned++;
                    try
                    {
                        // Runs first under the current identity, then under the system account if
                        // that throws.
                        SecurityUtility.CodeToRunElevatedWithSite runElevated = (privilegedSite) =>
                        {
                            foreach (var key in privilegedSite.RootWeb.Properties.Keys)
                            {
                                if (((string)key).StartsWith("Rentanor_SharePoint_License_", StringComparison.OrdinalIgnoreCase))
                                {
                                    //site has license, add to list.
                                    licensedSites.Add(privilegedSite.ID);
                                    // Stop at the first matching key so a site is added once.
                                    break;
                                }
                            }

                            var users = privilegedSite.RootWeb.SiteUsers;
                            // The counted amount can never exceed users.Count, so such a site
                            // cannot win. For example, with a best of 50, a site with 40 users is
                            // skipped without enumerating them.
                            if (users.Count <= userAmount)
                            {
                                return;
                            }
                            int amount = 0;
                            foreach (SPUser user in users)
                            {
                                // Strips the domain, so "DOMAIN\name" becomes "name". With no
                                // backslash, pos is -1 and the whole name is kept.
                                var pos = user.LoginName.LastIndexOf("\\");
                                var loginName = user.LoginName.Substring(pos + 1).ToLower();
                                if (!disabledUserNames.Contains(loginName) && user.IsValidUser())
                                {
                                    amount++;
                                }
                            }
                            // Strictly greater, so on a tie the earlier site is kept.
                            if (amount > userAmount)
                            {
                                siteId = privilegedSite.ID;
                                userAmount = amount;
                            }
                        };

                        try
                        {
                            // Exceptions from both attempts are swallowed, so one unreadable site
                            // does not stop the scan.
                            SecurityUtility.RunWithoutAccessDenied(() => { try { runElevated(site); } catch { SecurityUtility.RunWithSystemAccountPrivileges(site, runElevated); } });
                        }
                        catch (Exception)
                        {

                        }
                    }
                    finally
                    {
                        // Each SPSite from the enumeration is disposed once it has been read.
                        site.Dispose();
                    }
                }
            }

            if (siteId != null)
            {
                GlobalEnvironment.largestSiteId = siteId;
                GlobalEnvironment.licensedSites = licensedSites; ;
                configurationLastRefreshed = DateTime.Now;
                // Save also replaces Configuration.Current with this instance.
                Configuration.Save(new Configuration() { LargestSiteId = siteId.Value, LicensedSites = licensedSites });
            }
            initializing = false;
        }

        /// <summary>
        /// Walks the same web applications as the scan. If the enumeration throws, it returns the
        /// count reached so far.
        /// </summary>
        internal static int CalculateTotalSites()
        {
            int count = 0;
            try
            {
                List<SPWebApplication> webApplications = new List<SPWebApplication>();
                webApplications.AddRange(SPWebService.ContentService.WebApplications);
                webApplications.AddRange(SPWebService.AdministrationService.WebApplications);
                foreach (var webApp in webApplications)
                {
                    count += webApp.Sites.Count;
                }
            }
            catch { }
            return count;
        }

        /// <summary>
        /// Counts users the same way as the scan, under elevated privileges. Returns -1 if the call
        /// throws, which GreatestSiteUserAmount treats as a signal to rescan.
        /// </summary>
        private static int GetUserAmount(Guid siteId)
        {
            int amount = 0;
            SecurityUtility.CodeToRunElevatedWithSite runElevated = (privilegedSite) =>
            {
                List<string> disabledUserNames = GetDisabledUsers();

                foreach (SPUser user in privilegedSite.RootWeb.SiteUsers)
                {
                    var pos = user.LoginName.LastIndexOf("\\");
                    var loginName = user.LoginName.Substring(pos + 1).ToLower();
                    if (!disabledUserNames.Contains(loginName) && user.IsValidUser())
                    {
                        amount++;
                    }
                }
            };

            //System running this assembly may not have the access privileges so just pretend to be system running this code.
            try
            {
                SecurityUtility.RunWithElevatedPrivileges(siteId, runElevated);
            }
            catch
            {
                amount = -1;
            }
            return amount;
        }

        private static List<string> GetDisabledUsers()
        {
            return WindowsUserUtility.GetDisabledUsers();
        }

        #region For configuration.
        /// <summary>
        /// Persisted shape: the public LargestSiteId and LicensedSites are what the XML serializer
        /// stores in the farm property.
        /// </summary>
        public class Configuration
        {
            static readonly string StorageKey = "ElriFenLicenseGlobalEnvironmentConfiguration";
            /// <summary>
            /// A separate lock from the outer class; it guards current and writes to the farm
            /// property.
            /// </summary>
            private static object lockObject = new object();

            public static bool Exists
            {
                get
                {
                    return SPFarm.Local.ExistProperty(StorageKey);
                }
            }

            public Guid LargestSiteId { get; set; }

            public List<Guid> LicensedSites { get; set; }

            /// <summary>
            /// Lazily loaded by Current and replaced by Save.
            /// </summary>
            static Configuration current = null;
            internal static Configuration Current
            {
                get
                {
                    lock (lockObject)
                    {
                        if (current == null)
                        {
                            current = Load();
                        }
                    }
                    return current;
                }
            }

            /// <summary>
            /// Returns a new empty Configuration when the property is absent, but null when it
            /// exists with an empty string.
            /// </summary>
            internal static Configuration Load()
            {
                Configuration configuration = null;
                if (Exists)
                {
                    var xml = SPFarm.Local.GetPropertyString(StorageKey);
                    if (!string.IsNullOrEmpty(xml))
                    {
                        configuration = Common.Xml.XmlSerializerT<Configuration>.Deserialize(xml);
                    }
                }
                else
                {
                    configuration = new Configuration();
                }

                return configuration;
            }
            /// <summary>
            /// Serializes, writes and swaps the cache under one lock, so Current never holds a
            /// value other than the last written one.
            /// </summary>
            internal static void Save(Configuration configuration)
            {
                string xml;
                lock (lockObject)
                {
                    xml = Common.Xml.XmlSerializerT<Configuration>.Serialize(configuration);
                    SPFarm.Local.SetProperty(StorageKey, xml);
                    current = configuration;
                }
            }

            /// <summary>
            /// Does nothing if the id is already listed. Otherwise it changes the cached instance
            /// and rewrites the whole configuration. Current takes this same lock, which is safe
            /// because Monitor locks are re-entrant.
            /// </summary>
            internal static void AddLicensedSiteId(Guid id)
            {
                lock (lockObject)
                {
                    if (!Current.LicensedSites.Contains(id))
                    {
                        Current.LicensedSites.Add(id);
                        var xml = Common.Xml.XmlSerializerT<Configuration>.Serialize(Current);
                        SPFarm.Local.SetProperty(StorageKey, xml);
                    }
                }
            }

            /// <summary>
            /// Removal errors are ignored. The cached current instance is not reset, so Current
            /// still returns the last loaded value.
            /// </summary>
            internal static void Clear()
            {
                try
                {
                    SPFarm.Local.RemoveProperty(StorageKey);
                }
                catch (Exception)
                {

                }
            }
        }
        #endregion
    }
}
