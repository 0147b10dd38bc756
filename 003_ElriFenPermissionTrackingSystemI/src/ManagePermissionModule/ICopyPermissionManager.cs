/*
 * Declares four ways to copy one user's permissions to another user, by login name: all
 * permissions, or only those on the given scope tree nodes, each in a direct and a
 * SharePoint-group variant, with a Boolean result.
 */
using System;
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;

namespace ElriFen.PermissionTracking.SystemInterface.ManagePermissionModule
{
    public interface ICopyPermissionManager
    {
        Boolean CopyUserAllPermissionDirectly(string sourcUserLoginName, string targetUserLoginName);

        Boolean CopyUserAllPermissionWithSharePointGroup(string sourcUserLoginName, string targetUserLoginName);

        Boolean CopyUserSpecialPermissionDirectly(string sourcUserLoginName, string targetUserLoginName, IEnumerable<ScopeTreeNodeInfo> scopeTreeNodeInfos);

        Boolean CopyUserSpecialPermissionWithSharePointGroup(string sourcUserLoginName, string targetUserLoginName, IEnumerable<ScopeTreeNodeInfo> scopeTreeNodeInfos);
    }
}
