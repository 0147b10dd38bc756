/*
 * Resolves SharePoint users and groups from names, field values and people searches. GetPeople
 * tries site users first and then site groups. EnsurePeople uses that lookup and, if it finds
 * nothing, adds the user to the web through a SecurityUtility delegate. The field helpers parse a
 * user field's value into principals. The search helpers query principals and keep only those
 * whose login, with any domain prefix removed, or display name equals the search text, ignoring
 * case.
 */
using ElriFen.SharePoint.Security;
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using ElriFen.Common;

namespace ElriFen.SharePoint
{
    public static class PeopleUtility
    {
        public static List<SPPrincipal> GetPeoplesFromFieldValue(SPWeb web, object fieldValue)
        {
            List<SPPrincipal> peoples = new List<SPPrincipal>();

            // Parses a raw value such as "7;#Name" into user values; Convert.ToString turns a null
            // value into an empty string, which gives no entries.
            SPFieldUserValueCollection userValues = new SPFieldUserValueCollection(web, Convert.ToString(fieldValue));
            // The delegate is built once and captures the userValue variable, not its value, so
            // each TryCatch.Run call works on the entry assigned just before it.
            TryCatch.CodeToRun currentCodeToRun = null;
            SPFieldUserValue userValue = null;
            foreach (SPFieldUserValue currentUserValue in userValues)
            {
                userValue = currentUserValue;
                if (currentCodeToRun == null)
                {
                    currentCodeToRun = () =>
                    {
                        // An entry that resolves to a user is added directly. Otherwise its lookup
                        // text is tried as a site group name, and a group that cannot be found is
                        // skipped silently.
                        if (userValue.User != null)
                        {
                            peoples.Add(userValue.User as SPPrincipal);
                        }
                        else
                        {
                            try
                            {
                                peoples.Add(web.SiteGroups[userValue.LookupValue] as SPPrincipal);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    };
                }
                TryCatch.Run(currentCodeToRun);
            }
            return peoples;
        }

        public static SPPrincipal EnsurePeople(SPWeb web, string peopleName)
        {
            // An existing user or group is returned at once, without the elevated call.
            SPPrincipal returnPrincipal = GetPeople(web, peopleName);

            if (returnPrincipal != null)
                return returnPrincipal;
            try
            {
                SPUser returnUser = null;
                // The delegate gets a web from SecurityUtility, and unsafe updates are allowed on
                // it only for the EnsureUser call.
                SecurityUtility.RunWithElevatedPrivileges(web, (delegateWeb) =>
                {
                    delegateWeb.AllowUnsafeUpdates = true;
                    returnUser = delegateWeb.EnsureUser(peopleName);
                    delegateWeb.AllowUnsafeUpdates = false;
                });

                return returnUser;
            }
            catch (Exception)
            {
                // Any exception while ensuring the user gives null.
                return null;
            }
        }

        public static SPPrincipal GetPeople(SPWeb web, string peopleName)
        {
            // A null or empty name returns null without any lookup.
            if (!string.IsNullOrEmpty(peopleName))
            {
                try
                {
                    // Users are tried first, so a name that matches both a user and a group
                    // resolves to the user.
                    return web.SiteUsers[peopleName] as SPPrincipal;
                }
                catch (UnauthorizedAccessException exp)
                {
                    // Access-denied errors are rethrown to the caller; any other failure falls
                    // through to the group lookup.
                    throw exp;
                }
                catch
                {
                    try
                    {
                        return web.SiteGroups[peopleName] as SPPrincipal;
                    }
                    catch (UnauthorizedAccessException exp)
                    {
                        throw exp;
                    }
                    catch { return null; }
                }
            }
            else
            {
                return null;
            }
        }

        public static List<SPPrincipal> GetPeoplesFromField(SPListItem item, string fieldName)
        {
            List<SPPrincipal> result = new List<SPPrincipal>();

            SPField field = FieldUtility.GetRelatedField(item.ParentList, fieldName);
            // Only user fields are read; any other field type, or a null value, gives an empty
            // list.
            if (field is SPFieldUser)
            {
                object value = FieldUtility.GetRelatedValue(item, fieldName);
                if (value != null)
                {
                    return GetPeoplesFromFieldValue(item.Web, value);
                }
            }

            return result;
        }

        public static IList<SPPrincipalInfo> GetPrincipalInfos(SPWeb web, string userName)
        {
            // The search returns at most 50 principals before they are filtered.
            int resultLimit = 50;
            bool moreResult = false;
            // Searches all principal types and sources and resolves the results against the site's
            // users.
            IList<SPPrincipalInfo> result = SPUtility.SearchPrincipals(web, userName, SPPrincipalType.All, SPPrincipalSource.All, web.SiteUsers, resultLimit, out moreResult);
            // The search can return partial matches, so the results are narrowed to exact name
            // matches.
            return GetUniquePrincipalInfos(result, userName);
        }

        public static string GetLoginNameNoComputerName(string loginName)
        {
            if (loginName.Contains(@"\"))
            {
                string[] loginNamesplit = loginName.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                return loginNamesplit[1];
            }
            else
            {
                return loginName;
            }
        }

        private static IList<SPPrincipalInfo> GetUniquePrincipalInfos(IList<SPPrincipalInfo> principalInfos, string userName)
        {
            IList<SPPrincipalInfo> assuredPrincipalInfos = new List<SPPrincipalInfo>();
            // Uses the same single captured delegate as GetPeoplesFromFieldValue; principalInfo is
            // reassigned before each run.
            TryCatch.CodeToRun currentCodeToRun = null;
            SPPrincipalInfo principalInfo = null;
            foreach (SPPrincipalInfo currentPrincipalInfo in principalInfos)
            {
                principalInfo = currentPrincipalInfo;
                if (currentCodeToRun == null)
                {
                    currentCodeToRun = () =>
                    {
                        string principalUserName = GetLoginNameNoComputerName(principalInfo.LoginName);
                        // Either test is enough: searching "user" matches login "DOMAIN\USER" or
                        // display name "User".
                        if (principalUserName.Equals(userName, StringComparison.OrdinalIgnoreCase) || principalInfo.DisplayName.Equals(userName,
                            StringComparison.OrdinalIgnoreCase))
                        {
                            assuredPrincipalInfos.Add(principalInfo);
                        }

                    };
                }
                TryCatch.Run(currentCodeToRun);
            }

            return assuredPrincipalInfos;
        }
    }
}
