/*
 * Bridges SharePoint webs and the forms claims service. EnsureUser first asks SharePoint to
 * resolve a name; if that gives nothing, it has the service create the forms user and asks
 * SharePoint again. FormatUser turns encoded claim logins into readable names, and IsFormUser
 * detects forms claims by prefix. AddUser sends forms names to the service and returns the group
 * re-read from the web.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Administration.Claims;

using ElriFen.EnterpriseSolution.DAL.ServiceAgents.FBAModule;

namespace ElriFen.EnterpriseSolution.DAL.ServiceAgents
{
    public class PrincipalUtility
    {
        /// <summary>
        /// Members without a value count on from the previous one. After Error = Fail at 2,
        /// AddToGroup is 3 and ExceedADMaxSearchLimit is 4, while Yes equals Success at 1.
        /// </summary>
        public enum AddUserType
        {
            None,
            Success,
            Fail,
            // Names that 027 uses; a second spelling of a member is an alias of it.
            Succeed = Success,
            Error = Fail,
            /// <summary>The account was added to a group rather than as a user.</summary>
            AddToGroup,
            /// <summary>The directory search found more entries than it may return.</summary>
            ExceedADMaxSearchLimit,
            Yes = Success,
        }

        // Fields
        private const string FormMemberPrefix = "i:0#.f|";
        /// <summary>
        /// These prefixes are matched literally by StartsWith, and FormatUser uses each one's
        /// Length to decide how much to cut off.
        /// </summary>
        private const string FormRolePrefix = "c:0-.f|";
        private const string WindowsMemberPrefix = "i:0#.w|";
        private const string WindowsRolePrefix = "c:0+.w|";

        // Methods
        public static SPUser EnsureUser(SPWeb web, string principalName)
        {
            // Returns null when SharePoint fails both before and after the service call, or when
            // the service returns no PrincipalInfo.
            var user = TryGetEnsureUser(web, principalName);
            if (user == null)
            {
                // The service is reached at a fixed path under the web's own URL, so the web must
                // host that endpoint.
                FBAUserRepository autoCompleteUserAgent = new FBAUserRepository(string.Format("{0}/_vti_bin/ElriFen.FormsClaimServices/FormsClaimServices.svc", web.Url));
                var principalInfo = autoCompleteUserAgent.EnsureUser(web.Site.ID, web.ID, principalName);
                if (principalInfo != null)
                {
                    user = TryGetEnsureUser(web, principalName);
                }
            }

            return user;
        }

        /// <summary>
        /// extent the spweb.ensureuser, if throw exception, we still can roll back
        /// </summary>
        /// <param name="web"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static SPUser TryGetEnsureUser(SPWeb web, string name)
        {
            SPUser user = null;
            var originalAllowUnsafeUpdates = web.AllowUnsafeUpdates;
            // Set so that EnsureUser may add the user to the web. The finally block restores the
            // saved value even when EnsureUser throws.
            web.AllowUnsafeUpdates = true;
            try
            {
                user = web.EnsureUser(name);
            }
            catch (Exception)
            {
                // The retry runs only when the web URL contains "https:". It converts the name to
                // a Windows account claim and ensures that claim's encoded form; any failure is
                // swallowed and leaves user null.
                try
                {
                    //for support SSL
                    if (web.Url.IndexOf("https:", StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        SPClaim claim = SPClaimProviderManager.Local.ConvertIdentifierToClaim(name, SPIdentifierTypes.WindowsSamAccountName);
                        if (claim != null)
                        {
                            var encoded = claim.ToEncodedString();
                            user = web.EnsureUser(encoded);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                web.AllowUnsafeUpdates = originalAllowUnsafeUpdates;
            }
            return user;
        }

        public static string FormatUser(SPWeb web, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            // Forms member example: "i:0#.f|prov|bob" is decoded and its 7-character prefix
            // removed. FormatFormUser then turns "prov|bob" into "prov:bob".
            if (name.StartsWith(FormMemberPrefix))
            {
                name = SPHttpUtility.UrlKeyValueDecode(name);
                return FormatFormUser(name.Substring(FormMemberPrefix.Length));
            }
            if (name.StartsWith(FormRolePrefix))
            {
                name = SPHttpUtility.UrlKeyValueDecode(name);
                return FormatFormUser(name.Substring(FormRolePrefix.Length));
            }
            if (name.StartsWith(WindowsMemberPrefix))
            {
                name = SPHttpUtility.UrlKeyValueDecode(name);
                // A Windows member keeps only what follows the prefix, so "i:0#.w|dom\bob" becomes
                // "dom\bob".
                return name.Substring(WindowsMemberPrefix.Length);
            }
            if (name.StartsWith(WindowsRolePrefix))
            {
                name = SPHttpUtility.UrlKeyValueDecode(name);
                // A Windows role is resolved through the web and shown by its SharePoint name. If
                // EnsureUser returns null, the decoded name falls through.
                SPUser user = web.EnsureUser(name);
                if (user != null)
                {
                    return user.Name;
                }
            }
            return name;
        }

        private static string FormatFormUser(string format)
        {
            // Only the first '|' splits provider from user; with no '|', the text is returned as
            // is.
            int index = format.IndexOf('|');
            if (index >= 0)
            {
                string provider = format.Substring(0, index);
                string userName = format.Substring(index + 1);
                return string.Format("{0}:{1}", provider, userName);
            }
            return format;
        }

        public static bool IsFormUser(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            return name.StartsWith(FormMemberPrefix) || name.StartsWith(FormRolePrefix);
        }

        /// <summary>
        /// Only forms users and roles are added, through the claims service; for any other name the
        /// group comes back untouched and addUserType is Success: 027's callers (grant, clone, groups and
        /// members) then add the user to the group themselves.
        /// </summary>
        public static SPGroup AddUser(SPWeb web, SPGroup group, string name, out AddUserType addUserType)
        {
            SPGroup returnGroup = group;
            addUserType = AddUserType.Success;
            if (IsFormUser(name))
            {
                FBAUserRepository autoCompleteUserAgent = new FBAUserRepository(string.Format("{0}/_vti_bin/ElriFen.FormsClaimServices/FormsClaimServices.svc", web.Url));
                // The service adds the login to the group by its ID, and its boolean result alone
                // picks Success or Fail.
                if (autoCompleteUserAgent.AddUser(web.Site.ID, web.ID, group.ID, name))
                {
                    addUserType = AddUserType.Success;
                }
                else
                {
                    addUserType = AddUserType.Fail;
                }
                // The group is fetched again from the web after the service call, so the caller
                // gets a fresh object rather than the one passed in.
                returnGroup = web.SiteGroups.GetByID(group.ID);
            }
            return returnGroup;
        }
    }
}
