// Stand-in for SharePoint (Microsoft.SharePoint.WorkflowActions.Helper): the helper declarative workflow
// actions use to turn names into mail addresses.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint.WorkflowActions
{
    public static class Helper
    {
        /// <summary>
        /// Turns "a;b;c" (login names, group names or addresses) into the addresses of those users
        /// and of the groups' members, joined with ";". Names the web does not know are dropped.
        /// </summary>
        public static string ResolveToEmailName(WorkflowContext context, string names)
        {
            List<string> emails = new List<string>();
            foreach (string part in (names ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string name = part.Trim();
                if (name.Length == 0)
                {
                    continue;
                }
                if (name.Contains("@"))
                {
                    AddOnce(emails, name);
                    continue;
                }
                SPUser user = FindUser(context.Web, name);
                if (user != null)
                {
                    AddOnce(emails, user.Email);
                    continue;
                }
                SPGroup group = FindGroup(context.Web, name);
                if (group != null)
                {
                    foreach (SPUser member in group.Users)
                    {
                        AddOnce(emails, member.Email);
                    }
                }
            }
            return string.Join(";", emails.ToArray());
        }

        private static SPUser FindUser(SPWeb web, string name)
        {
            foreach (SPUser user in web.SiteUsers)
            {
                if (string.Equals(user.LoginName, name, StringComparison.OrdinalIgnoreCase) || string.Equals(user.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return user;
                }
            }
            return null;
        }

        private static SPGroup FindGroup(SPWeb web, string name)
        {
            foreach (SPGroup group in web.SiteGroups)
            {
                if (string.Equals(group.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return group;
                }
            }
            return null;
        }

        private static void AddOnce(List<string> emails, string email)
        {
            if (!string.IsNullOrEmpty(email) && !emails.Contains(email))
            {
                emails.Add(email);
            }
        }
    }
}
