// The in-house ElriFen.ActiveDirectory library (not in the first commit), the members 017 and 027 call: account names and the LDAP path of a domain, read over LDAP
// with System.DirectoryServices.
using System;

namespace ElriFen.ActiveDirectory.Service
{
    /// <summary>
    /// Splits Windows account names ("DOMAIN\name").
    /// </summary>
    public static class ADUtility
    {
        /// <summary>
        /// The account name without its domain; a claims login ("i:0#.w|DOMAIN\name") gives the part after the last '|'.
        /// </summary>
        public static string GetUserName(string loginName)
        {
            if (string.IsNullOrEmpty(loginName))
            {
                return loginName;
            }
            string name = loginName.Substring(loginName.LastIndexOf('|') + 1);
            return name.Substring(name.IndexOf('\\') + 1);
        }

        /// <summary>
        /// The domain of an account name, or the empty string when it names none.
        /// </summary>
        public static string GetDomainName(string loginName)
        {
            if (string.IsNullOrEmpty(loginName))
            {
                return string.Empty;
            }
            string name = loginName.Substring(loginName.LastIndexOf('|') + 1);
            int slash = name.IndexOf('\\');
            return slash < 0 ? string.Empty : name.Substring(0, slash);
        }

        /// <summary>
        /// The LDAP path of a domain's directory. Windows finds a domain's controller from its name ("LDAP://DOMAIN");
        /// elsewhere the setting ELRIFEN_LDAP names it: "DOMAIN=host:port/naming context", several separated by ';'.
        /// </summary>
        public static string GetDomainPath(string domainName)
        {
            string setting = Environment.GetEnvironmentVariable("ELRIFEN_LDAP") ?? string.Empty;
            foreach (string entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = entry.IndexOf('=');
                if (equals > 0 && string.Equals(entry.Substring(0, equals).Trim(), domainName, StringComparison.OrdinalIgnoreCase))
                {
                    return "LDAP://" + entry.Substring(equals + 1).Trim();
                }
            }
            return "LDAP://" + domainName;
        }
    }
}
