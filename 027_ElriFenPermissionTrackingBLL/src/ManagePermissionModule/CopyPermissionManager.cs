/*
 * Provides copying of one user's SharePoint group memberships to another user. GetUserGroups opens
 * the site collection for a URL zone, resolves the login in the root web and returns that user's
 * group collection. CopyGroupsToUser takes such a collection and adds the resolved target user to
 * each group in it.
 */
using System;
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.ManagePermissionModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.Core.Aop.WrapAttribute;
using Microsoft.SharePoint.Administration;

namespace ElriFen.PermissionTracking.BLL.ManagePermissionModule
{
    public class CopyPermissionManager : ICopyPermissionManager
    {
        #region ICopyPermissionManager Members

        public bool CopyUserAllPermissionDirectly(string sourcUserLoginName, string targetUserLoginName)
        {
            throw new NotImplementedException();
        }

        public bool CopyUserAllPermissionWithSharePointGroup(string sourcUserLoginName, string targetUserLoginName)
        {
            throw new NotImplementedException();
        }

        public bool CopyUserSpecialPermissionDirectly(string sourcUserLoginName, string targetUserLoginName, IEnumerable<ScopeTreeNodeInfo> scopeTreeNodeInfos)
        {
            throw new NotImplementedException();
        }

        public bool CopyUserSpecialPermissionWithSharePointGroup(string sourcUserLoginName, string targetUserLoginName, IEnumerable<ScopeTreeNodeInfo> scopeTreeNodeInfos)
        {
            throw new NotImplementedException();
        }

        #endregion


        /// <summary>
        /// The login is resolved with EnsureUser against the root web, so a login not yet known to
        /// the site is added before its groups are read.
        /// </summary>
        public static SPGroupCollection GetUserGroups(string loginName, Guid siteId, SPUrlZone urlZone)
        {
            SPSite site = new SPSite(siteId, urlZone);
            SPUser user = site.RootWeb.EnsureUser(loginName);
            SPGroupCollection groups = user.Groups;
            // Reading Count loads the groups while the site is still open.
            int groupCount = groups.Count;
            site.Dispose();

            return groups;
        }
        /// <summary>
        /// Returns false only when EnsureUser yields null. Otherwise it returns true, including
        /// when gc is empty and nothing changes.
        /// </summary>
        public static bool CopyGroupsToUser(SPGroupCollection gc, string loginName, Guid siteId, SPUrlZone urlZone)
        {
            SPSite site = new SPSite(siteId, SPUrlZone.Default);
            SPUser user = site.RootWeb.EnsureUser(loginName);
            site.Dispose();
            if (user == null)
                return false;
            
            // Each group is saved separately with Update. An exception partway through leaves the
            // groups already handled with the user added.
            foreach (SPGroup g in gc)
            {
                g.AddUser(user);
                g.Update();
            }

            return true;
        }
    }
}
