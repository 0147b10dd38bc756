/*
 * Resolves SharePoint users by login name with elevated privileges. EnsureUser opens and closes
 * its own site and web for a single lookup. UserOperation opens an elevated site and web once in
 * its constructor, reuses them for permission checks and user field values, and releases them in
 * Dispose, so it belongs in a using block.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using System;

namespace ElriFen.ListTransfer.Utilities
{
    class UserInfoUtities
    {
        /// <summary>
        /// The site and web are opened inside the elevated delegate and disposed before it returns;
        /// only the resolved SPUser leaves, through the captured local. Errors from web.EnsureUser
        /// are not caught here.
        /// </summary>
        public static SPUser EnsureUser(string url, string logoUser)
        {
            SPUser user = null;
            SPSecurity.RunWithElevatedPrivileges(delegate ()
            {
                using (SPSite site = new SPSite(url))
                {
                    using (SPWeb web = site.OpenWeb())
                    {
                        user = web.EnsureUser(logoUser);
                    }
                }
            });
            return user;
        }
    }

    class UserOperation : IDisposable
    {
        private SPSite site;
        private SPWeb web;

        /// <summary>
        /// The site and web are created inside the elevated delegate, so they keep the elevated
        /// identity after the delegate ends. AllowUnsafeUpdates lets later updates through this web
        /// go ahead without a form digest check.
        /// </summary>
        public UserOperation(string url)
        {
            site = null;
            web = null;
            SPSecurity.CodeToRunElevated elevatedAction = null;
            elevatedAction = delegate
            {
                site = new SPSite(url);
                web = site.OpenWeb();
                web.AllowUnsafeUpdates = true;
            };
            SPSecurity.RunWithElevatedPrivileges(elevatedAction);
        }

        /// <summary>
        /// Checked against the given user, not the elevated identity the web was opened with.
        /// </summary>
        public bool HaveBrowseUserInfoPermission(SPUser user)
        {
            return this.web.DoesUserHavePermissions(user.LoginName, SPBasePermissions.BrowseUserInfo);
        }

        /// <summary>
        /// Any failure from EnsureUser, such as an unknown login, is swallowed and returned as
        /// null.
        /// </summary>
        public SPUser GetUser(string name)
        {
            SPUser user = null;
            try
            {
                user = this.web.EnsureUser(name);
            }
            catch (Exception)
            {
            }
            return user;
        }

        /// <summary>
        /// Returns null instead of throwing when the name cannot be resolved.
        /// </summary>
        public SPFieldUserValue GetFieldUserValue(string name)
        {
            var user = this.GetUser(name);
            if (user != null)
            {
                return new SPFieldUserValue(this.web, user.ID, user.Name);
            }

            return null;
        }

        /// <summary>
        /// Expects a non-null user and looks nothing up.
        /// </summary>
        internal SPFieldUserValue GetFieldUserValue(SPUser user)
        {
            return new SPFieldUserValue(this.web, user.ID, user.Name);
        }

        /// <summary>
        /// The web is released before the site it was opened from.
        /// </summary>
        public void Dispose()
        {
            if (this.web != null)
            {
                this.web.Dispose();
            }
            if (this.site != null)
            {
                this.site.Dispose();
            }
        }
    }
}
