// Stand-in for Microsoft.SharePoint.WebControls.PeopleEditor, which no registry serves:
// resolves typed accounts, names or e-mail addresses to the context web's users and groups.
using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace Microsoft.SharePoint.WebControls
{
    public partial class PeopleEditor : EntityEditorWithPicker
    {
        public PeopleEditor()
        {
            SelectionSet = "User";
        }

        // Comma-separated kinds that may be picked: User, DL, SecGroup, SPGroup.
        public string SelectionSet { get; set; }

        public static string GetAccountFromSid(byte[] accountSid)
        {
            SecurityIdentifier sid = new SecurityIdentifier(accountSid, 0);
            try
            {
                return sid.Translate(typeof(NTAccount)).Value;
            }
            catch (Exception)
            {
                return sid.Value;
            }
        }

        private bool Allows(string kind)
        {
            foreach (string part in (SelectionSet ?? string.Empty).Split(','))
            {
                if (part.Trim().Equals(kind, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        public override PickerEntity ValidateEntity(PickerEntity needsValidation)
        {
            needsValidation.IsResolved = false;
            string key = needsValidation.Key;
            SPContext context = SPContext.Current;
            if (string.IsNullOrEmpty(key) || context == null || context.Web == null)
                return needsValidation;
            SPWeb web = context.Web;

            bool users = Allows("User");
            bool domainGroups = Allows("SecGroup") || Allows("DL");
            if (users || domainGroups)
            {
                SPUser user = FindUser(web, key, users, domainGroups);
                if (user != null)
                {
                    needsValidation.Key = user.LoginName;
                    needsValidation.DisplayText = user.Name;
                    needsValidation.EntityType = user.IsDomainGroup ? "SecGroup" : "User";
                    needsValidation.EntityData["AccountName"] = user.LoginName;
                    needsValidation.EntityData["Email"] = user.Email;
                    needsValidation.EntityData["SPUserID"] = user.ID.ToString();
                    needsValidation.IsResolved = true;
                    return needsValidation;
                }
            }
            if (Allows("SPGroup"))
            {
                foreach (SPGroup group in web.SiteGroups)
                {
                    if (group.Name.Equals(key, StringComparison.OrdinalIgnoreCase))
                    {
                        needsValidation.Key = group.Name;
                        needsValidation.DisplayText = group.Name;
                        needsValidation.EntityType = "SPGroup";
                        needsValidation.EntityData["AccountName"] = group.Name;
                        needsValidation.EntityData["SPGroupID"] = group.ID.ToString();
                        needsValidation.IsResolved = true;
                        return needsValidation;
                    }
                }
            }
            return needsValidation;
        }

        private static SPUser FindUser(SPWeb web, string key, bool users, bool domainGroups)
        {
            foreach (SPUser user in web.SiteUsers)
            {
                if ((user.IsDomainGroup ? domainGroups : users) && Matches(user, key))
                    return user;
            }
            try
            {
                SPUser user = web.EnsureUser(key);
                return user != null && (user.IsDomainGroup ? domainGroups : users) ? user : null;
            }
            catch (SPException)
            {
                return null;
            }
        }

        private static bool Matches(SPUser user, string key)
        {
            if (string.Equals(user.LoginName, key, StringComparison.OrdinalIgnoreCase)
                || string.Equals(user.Name, key, StringComparison.OrdinalIgnoreCase)
                || string.Equals(user.Email, key, StringComparison.OrdinalIgnoreCase))
                return true;
            string login = user.LoginName ?? string.Empty;
            int separator = Math.Max(login.LastIndexOf('\\'), login.LastIndexOf('|'));
            return separator >= 0 && login.Substring(separator + 1).Equals(key, StringComparison.OrdinalIgnoreCase);
        }
    }
}
