// Stand-in for Microsoft.SharePoint.Utilities.SPUtility, which no registry serves: setup-path, URL, page, date,
// principal and resource helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.Utilities
{
    public static partial class SPUtility
    {
        /// <summary>The SharePoint setup folder ("14 hive"): the setting SHAREPOINT_SETUP_PATH, else the folder of this assembly.</summary>
        public static string SetupRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("SHAREPOINT_SETUP_PATH");
                return string.IsNullOrEmpty(root) ? AppDomain.CurrentDomain.BaseDirectory : root;
            }
        }

        public static string GetGenericSetupPath(string subPath)
        {
            return Path.Combine(SetupRoot, (subPath ?? string.Empty).Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar));
        }

        /// <summary>The setup path for a compatibility level; the stand-in has one setup folder for every level.</summary>
        public static string GetVersionedGenericSetupPath(string subPath, int compatibilityLevel)
        {
            return GetGenericSetupPath(subPath);
        }

        /// <summary>True when the farm's CompatibilityLevel attribute (default 14) is 15 or more.</summary>
        public static bool IsCompatibilityLevel15Up
        {
            get
            {
                SPFarm farm = SPFarm.Local;
                return farm != null && SecurityXml.GetInt(farm.Xml, "CompatibilityLevel", 14) >= 15;
            }
        }

        // ---- pages and URLs ----

        /// <summary>The server-relative URL of the request's web: the request path before "/_layouts/", else the context's web.</summary>
        static string RequestWebUrl(HttpContext context)
        {
            string path = context.Request.Path;
            int layouts = path.IndexOf("/_layouts/", StringComparison.OrdinalIgnoreCase);
            if (layouts >= 0) return path.Substring(0, layouts);
            return SPContext.GetContext(context).Web.ServerRelativeUrl.TrimEnd('/');
        }

        public static bool Redirect(string url, SPRedirectFlags flags, HttpContext context)
        {
            return Redirect(url, flags, context, null);
        }

        /// <summary>
        /// Redirects the response: to the request's Source parameter when UseSource is set and one is given (same host
        /// unless Trusted), else to the URL, a relative one taken under the web's _layouts (with or without
        /// RelativeToLayoutsPage: the product names _layouts pages so under Default and Static too).
        /// </summary>
        public static bool Redirect(string url, SPRedirectFlags flags, HttpContext context, string queryString)
        {
            string target = url ?? string.Empty;
            bool fromSource = false;
            if ((flags & SPRedirectFlags.UseSource) != 0)
            {
                string source = context.Request.QueryString["Source"];
                if (!string.IsNullOrEmpty(source) && ((flags & SPRedirectFlags.Trusted) != 0 || IsLocalUrl(source, context)))
                {
                    target = source;
                    fromSource = true;
                }
            }
            if (!fromSource && !target.StartsWith("/", StringComparison.Ordinal) && !target.Contains("://"))
                target = RequestWebUrl(context) + "/_layouts/" + target;
            if (!string.IsNullOrEmpty(queryString))
                target += (target.Contains("?") ? "&" : "?") + queryString.TrimStart('?', '&');
            bool relative = !target.Contains("://") && !target.StartsWith("//", StringComparison.Ordinal);
            if ((flags & SPRedirectFlags.CheckUrl) != 0 && !(relative || IsLocalUrl(target, context)) && (flags & SPRedirectFlags.Trusted) == 0)
                throw new ArgumentException("The redirect URL is not in this farm.", "url");
            context.Response.Redirect(target, (flags & SPRedirectFlags.DoNotEndResponse) == 0);
            return true;
        }

        static bool IsLocalUrl(string url, HttpContext context)
        {
            if (url.StartsWith("/", StringComparison.Ordinal) && !url.StartsWith("//", StringComparison.Ordinal)) return true;
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) && string.Equals(uri.Host, context.Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Shows SharePoint's error page (_layouts/error.aspx) with the message, which the server keeps for it
        /// (its ErrorId parameter names it: the page writes the product's HTML, and no request's text of its own); a
        /// response already being redirected ends with that redirect: it is sent, and nothing the page writes after
        /// it (Mono loses the redirect's abort once a catch-all has caught it, and the page renders on).</summary>
        public static void TransferToErrorPage(string message)
        {
            HttpContext context = HttpContext.Current;
            if (context == null) throw new SPException(message);
            if (context.Response.IsRequestBeingRedirected)
            {
                context.Response.Flush();
                context.Response.SuppressContent = true;
                context.Response.End();
                return;
            }
            string id = Guid.NewGuid().ToString("N");
            HttpRuntime.Cache.Insert("ErrorText" + id, message, null, DateTime.UtcNow.AddMinutes(10), System.Web.Caching.Cache.NoSlidingExpiration);
            context.Response.Redirect(RequestWebUrl(context) + "/_layouts/error.aspx?ErrorId=" + id, true);
        }

        /// <summary>A posted request must carry the form digest (__REQUESTDIGEST) that the page's FormDigest control writes.</summary>
        public static bool ValidateFormDigest()
        {
            HttpContext context = HttpContext.Current;
            if (context == null || !string.Equals(context.Request.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase)) return true;
            if (string.IsNullOrEmpty(context.Request.Form["__REQUESTDIGEST"]))
                throw new SPException("The security validation for this page is invalid. Click Back in your Web browser, refresh the page, and try your operation again.");
            return true;
        }

        /// <summary>Replaces a leading ~site/ or ~sitecollection/ with the request web's server-relative URL.</summary>
        public static string ReplaceEmbeddedPrefixedUrlsWithServerRelativeUrls(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            HttpContext context = HttpContext.Current;
            string web = context == null ? string.Empty : RequestWebUrl(context);
            return text.Replace("~sitecollection/", "/").Replace("~site/", web + "/");
        }

        public static bool IsValidStringInput(string pattern, string input)
        {
            return input != null && Regex.IsMatch(input, pattern);
        }

        // ---- dates ----

        public static DateTime GetServerNow(SPWeb web)
        {
            return web.RegionalSettings.TimeZone.UTCToLocalTime(DateTime.UtcNow);
        }

        /// <summary>The UTC date in the web's time zone, formatted in the web's locale.</summary>
        public static string FormatDate(SPWeb web, DateTime date, SPDateFormat format)
        {
            DateTime local = web.RegionalSettings.TimeZone.UTCToLocalTime(date);
            CultureInfo culture = web.Locale ?? CultureInfo.CurrentCulture;
            switch (format)
            {
                case SPDateFormat.DateOnly: return local.ToString("d", culture);
                case SPDateFormat.TimeOnly: return local.ToString("t", culture);
                case SPDateFormat.ISO8601: return local.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                default: return local.ToString("d", culture) + " " + local.ToString("t", culture);
            }
        }

        public static TimeSpan GetTimeSpanFromTimeZone(SPTimeZone timeZone)
        {
            DateTime utc = DateTime.UtcNow;
            return timeZone.UTCToLocalTime(utc) - utc;
        }

        public static string CreateISO8601DateTimeFromSystemDateTime(DateTime dtValue)
        {
            return dtValue.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }

        public static DateTime CreateDateTimeFromISO8601DateTimeString(string strDateTime)
        {
            return DateTime.ParseExact(strDateTime, new[] { "yyyy-MM-ddTHH:mm:ssZ", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        /// <summary>A date as SharePoint's XML data writes it ("yyyy-MM-ddTHH:mm:ssZ" or "yyyy-MM-dd HH:mm:ss"), read as written.</summary>
        public static DateTime CreateSystemDateTimeFromXmlDataDateTimeFormat(string strDT)
        {
            return DateTime.ParseExact(strDT.Trim(), new[] { "yyyy-MM-ddTHH:mm:ssZ", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        public static int GetCalendarYearMin(int calendarType)
        {
            Calendar calendar = SPIntlCal.CalendarOf(calendarType);
            return calendar.GetYear(calendar.MinSupportedDateTime);
        }

        public static int GetCalendarYearMax(int calendarType)
        {
            Calendar calendar = SPIntlCal.CalendarOf(calendarType);
            return calendar.GetYear(calendar.MaxSupportedDateTime);
        }

        // ---- principals ----

        static IEnumerable<XElement> AllPrincipals(SPWebApplication webApp)
        {
            return webApp.Xml.Descendants("User");
        }

        static bool Matches(XElement user, string input)
        {
            string plain = SPPrincipalStore.PlainLogin(input);
            string login = SecurityXml.Get(user, "LoginName", string.Empty);
            return string.Equals(login, plain, StringComparison.OrdinalIgnoreCase)
                || string.Equals(login.Substring(login.IndexOf('\\') + 1), plain, StringComparison.OrdinalIgnoreCase)
                || string.Equals(SecurityXml.Get(user, "Sid"), input, StringComparison.OrdinalIgnoreCase)
                || string.Equals(SecurityXml.Get(user, "Name"), input, StringComparison.OrdinalIgnoreCase)
                || string.Equals(SecurityXml.Get(user, "Email"), input, StringComparison.OrdinalIgnoreCase);
        }

        static bool OfType(SPPrincipalInfo info, SPPrincipalType scopes)
        {
            return (info.PrincipalType & scopes) != 0;
        }

        /// <summary>A Windows user or group of the web application's site collections matching the login, SID, name or e-mail.</summary>
        public static SPPrincipalInfo ResolveWindowsPrincipal(SPWebApplication webApp, string input, SPPrincipalType scopes, bool inputIsEmailOnly)
        {
            return AllPrincipals(webApp)
                .Where(u => inputIsEmailOnly ? string.Equals(SecurityXml.Get(u, "Email"), input, StringComparison.OrdinalIgnoreCase) : Matches(u, input))
                .Select(u => new SPPrincipalInfo(u, false))
                .FirstOrDefault(i => OfType(i, scopes));
        }

        public static SPPrincipalInfo ResolvePrincipal(SPWebApplication webApp, SPUrlZone? zone, string input, SPPrincipalType scopes, SPPrincipalSource sources, bool inputIsEmailOnly)
        {
            return ResolveWindowsPrincipal(webApp, input, scopes, inputIsEmailOnly);
        }

        /// <summary>Users (of the container) and groups of the web's site whose login, name or e-mail contains the input.</summary>
        public static IList<SPPrincipalInfo> SearchPrincipals(SPWeb web, string input, SPPrincipalType scopes, SPPrincipalSource sources, SPUserCollection usersContainer, int maxCount, out bool reachedMaxCount)
        {
            input = input ?? string.Empty;
            Func<XElement, bool> contains = e => new[] { "LoginName", "Name", "Email" }
                .Any(a => SecurityXml.Get(e, a, string.Empty).IndexOf(input, StringComparison.OrdinalIgnoreCase) >= 0);
            IEnumerable<XElement> users = usersContainer != null ? usersContainer.Cast<SPUser>().Select(u => u.Xml) : SPPrincipalStore.UserElements(web);
            List<SPPrincipalInfo> found = users.Concat(SPPrincipalStore.GroupElements(web))
                .Where(contains)
                .Select(e => new SPPrincipalInfo(e, true))
                .Where(i => OfType(i, scopes))
                .ToList();
            reachedMaxCount = found.Count > maxCount;
            return found.Take(maxCount).ToList();
        }

        /// <summary>
        /// The members of a SharePoint group, or of a domain group: as SharePoint asks Active Directory, the directory that
        /// the setting ELRIFEN_LDAP names for the group's domain ("DOMAIN=host:port/naming context", several separated by
        /// ';'), else the group's &lt;Member ID/LoginName&gt; children in the farm file.
        /// </summary>
        public static SPPrincipalInfo[] GetPrincipalsInGroup(SPWeb web, string input, int maxCount, out bool reachedMaxCount)
        {
            XElement group = SPPrincipalStore.GroupElements(web).FirstOrDefault(g => string.Equals(SecurityXml.Get(g, "Name"), input, StringComparison.OrdinalIgnoreCase));
            // A domain group's account (DOMAIN\name; of a claim, the part after its last '|') and its domain's directory.
            string account = (input ?? string.Empty).Substring((input ?? string.Empty).LastIndexOf('|') + 1);
            int slash = account.IndexOf('\\');
            string directory = group == null && slash > 0 ? DirectoryOf(account.Substring(0, slash)) : null;
            group = group ?? SPPrincipalStore.UserElement(web, input);
            var members = new List<SPPrincipalInfo>();
            if (directory != null)
            {
                members.AddRange(DirectoryMembers(directory, account.Substring(0, slash), account.Substring(slash + 1)));
            }
            else if (group != null)
            {
                foreach (XElement m in group.Elements("Member"))
                {
                    string login = SecurityXml.Get(m, "LoginName");
                    XElement member = login != null ? SPPrincipalStore.UserElement(web, login) : SPPrincipalStore.UserElement(web, SecurityXml.GetInt(m, "ID"));
                    if (member != null) members.Add(new SPPrincipalInfo(member, true));
                    else if (login != null) members.Add(new SPPrincipalInfo(login, login.Substring(login.IndexOf('\\') + 1), -1, SPPrincipalType.User));
                }
            }
            reachedMaxCount = members.Count > maxCount;
            return members.Take(maxCount).ToArray();
        }

        /// <summary>The directory ("host:port/naming context") that ELRIFEN_LDAP names for a domain, or null.</summary>
        static string DirectoryOf(string domain)
        {
            foreach (string entry in (Environment.GetEnvironmentVariable("ELRIFEN_LDAP") ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = entry.IndexOf('=');
                if (equals > 0 && string.Equals(entry.Substring(0, equals).Trim(), domain, StringComparison.OrdinalIgnoreCase)) return entry.Substring(equals + 1).Trim();
            }
            return null;
        }

        /// <summary>The members of the directory's group of that account name (sAMAccountName): its member entries, as DOMAIN\account.</summary>
        static IEnumerable<SPPrincipalInfo> DirectoryMembers(string directory, string domain, string name)
        {
            string server = directory.Split('/')[0];
            string filter = "(&(objectClass=group)(sAMAccountName=" + Regex.Replace(name, @"[*()\\\x00]", c => "\\" + ((int)c.Value[0]).ToString("x2")) + "))";
            using (var root = new System.DirectoryServices.DirectoryEntry("LDAP://" + directory))
            using (var searcher = new System.DirectoryServices.DirectorySearcher(root, filter, new[] { "member" }))
            {
                System.DirectoryServices.SearchResult found = searcher.FindOne();
                // Mono gives null, not an empty collection, for an attribute the entry lacks.
                var dns = found == null ? null : found.Properties["member"];
                foreach (object dn in dns ?? (System.Collections.IEnumerable)new object[0])
                {
                    using (var entry = new System.DirectoryServices.DirectoryEntry("LDAP://" + server + "/" + dn))
                    {
                        string account = (string)entry.Properties["sAMAccountName"].Value;
                        string display = (string)(entry.Properties["displayName"].Value ?? entry.Properties["cn"].Value ?? account);
                        bool isGroup = entry.Properties["objectClass"].Cast<object>().Any(c => string.Equals((string)c, "group", StringComparison.OrdinalIgnoreCase));
                        yield return new SPPrincipalInfo(domain + "\\" + account, display, -1, isGroup ? SPPrincipalType.SecurityGroup : SPPrincipalType.User);
                    }
                }
            }
        }

        // ---- resources ----

        /// <summary>
        /// Resolves "$Resources:file,key" (or "$Resources:key" in the default file) from the .resx files of the web
        /// application's App_GlobalResources and the setup path's Resources folder, for the language; the text itself
        /// when it is no resource reference or the key is not found.
        /// </summary>
        public static string GetLocalizedString(string source, string defaultResourceFile, uint language)
        {
            if (string.IsNullOrEmpty(source) || !source.StartsWith("$Resources:", StringComparison.OrdinalIgnoreCase)) return source;
            string reference = source.Substring("$Resources:".Length).TrimEnd(';');
            string file = defaultResourceFile;
            string key = reference;
            int comma = reference.IndexOf(',');
            if (comma >= 0)
            {
                file = reference.Substring(0, comma);
                key = reference.Substring(comma + 1);
            }
            if (string.IsNullOrEmpty(file)) return source;
            string value = SPResourceFiles.Find(file, key, language);
            return value ?? source;
        }
    }

    /// <summary>Reads resource strings from .resx files (culture-specific first, then neutral).</summary>
    internal static class SPResourceFiles
    {
        static readonly Dictionary<string, Dictionary<string, string>> cache = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public static string Find(string file, string key, uint language)
        {
            var folders = new List<string>();
            if (HttpRuntime.AppDomainAppPath != null) folders.Add(Path.Combine(HttpRuntime.AppDomainAppPath, "App_GlobalResources"));
            folders.Add(SPUtility.GetGenericSetupPath("Resources"));
            folders.Add(SPUtility.GetGenericSetupPath("CONFIG\\Resources"));
            string culture = null;
            try { if (language != 0) culture = new CultureInfo((int)language).Name; } catch (CultureNotFoundException) { }
            foreach (string folder in folders)
            {
                var names = new List<string>();
                if (!string.IsNullOrEmpty(culture)) names.Add(file + "." + culture + ".resx");
                names.Add(file + ".resx");
                foreach (string name in names)
                {
                    string path = Path.Combine(folder, name);
                    Dictionary<string, string> strings = Load(path);
                    string value;
                    if (strings != null && strings.TryGetValue(key, out value)) return value;
                }
            }
            return null;
        }

        static Dictionary<string, string> Load(string path)
        {
            lock (cache)
            {
                Dictionary<string, string> strings;
                if (cache.TryGetValue(path, out strings)) return strings;
                if (File.Exists(path))
                {
                    strings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (XElement data in XDocument.Load(path).Root.Elements("data"))
                        strings[(string)data.Attribute("name")] = (string)data.Element("value");
                }
                cache[path] = strings;
                return strings;
            }
        }
    }
}
