// The in-house GarriRex.ActiveDirectory library (not in the first commit), the members 001 calls: a domain's users and
// groups found by SID, read over LDAP with System.DirectoryServices.
using System.DirectoryServices;
using System.Security.Principal;
using System.Text;
using ElriFen.ActiveDirectory.Service;

namespace GarriRex.ActiveDirectory.Core
{
    /// <summary>
    /// Searches the operator's domain. The domain's LDAP path is ElriFen.ActiveDirectory's (the setting ELRIFEN_LDAP
    /// where no domain controller is found from the name); no domain searches the computer's own (an empty path).
    /// </summary>
    internal static class ADSearcher
    {
        internal static DirectorySearcher Create(IADOperator adOperator, string filter, params string[] properties)
        {
            ADOperatorInfo info = adOperator.GetOperatorInfo();
            string path = string.IsNullOrEmpty(info.OperateDomainName) ? string.Empty : ADUtility.GetDomainPath(info.OperateDomainName);
            DirectoryEntry root = string.IsNullOrEmpty(info.UserLoginName)
                ? new DirectoryEntry(path)
                : new DirectoryEntry(path, info.UserLoginName, info.Password);
            return new DirectorySearcher(root, filter, properties);
        }

        /// <summary>
        /// The first objectSid of a search result in its text form (S-1-5-...), upper case: Active Directory gives the
        /// binary SID, a directory that keeps it as text gives the text. Null when the entry has none.
        /// </summary>
        internal static string GetSid(SearchResult result)
        {
            // Mono gives null, not an empty collection, for an attribute the entry lacks.
            ResultPropertyValueCollection values = result.Properties["objectSid"];
            if (values == null || values.Count == 0)
            {
                return null;
            }
            byte[] binary = values[0] as byte[];
            return (binary != null ? new SecurityIdentifier(binary, 0).Value : values[0].ToString()).ToUpperInvariant();
        }

        /// <summary>
        /// A value escaped for an LDAP filter (RFC 4515): '*', '(', ')', '\' and NUL as \xx.
        /// </summary>
        internal static string Escape(string value)
        {
            var escaped = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '*' || c == '(' || c == ')' || c == '\\' || c == '\0')
                {
                    escaped.AppendFormat("\\{0:x2}", (int)c);
                }
                else
                {
                    escaped.Append(c);
                }
            }
            return escaped.ToString();
        }
    }
}
