/*
 * Declares the queries behind a scope tree: a node for a site and web, the child nodes of a given
 * node, and lookups on one scope described by ScopeCriteria. Node queries come in three forms: one
 * with no user parameters, one taking a tracked login name and a group flag, and one taking a
 * permission level id. Every query takes an SPUrlZone.
 */
using System;
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;
using Microsoft.SharePoint.Administration;

namespace ElriFen.PermissionTracking.SystemInterface.ScopeModule
{
    public interface IScopeManager
    {
        ScopeTreeNodeInfo GetNodeInfo(Guid siteId, Guid webId, SPUrlZone urlZone);

        ScopeTreeNodeInfo GetNodeInfo(Guid siteId, Guid webId, string currentUserLoginName, String trackUserLoginName, Boolean isTrackUserGroup, SPUrlZone urlZone);

        ScopeTreeNodeInfo GetNodeInfo(Guid siteId, Guid webId, string currentUserLoginName, Int32 permissionLevelId, SPUrlZone urlZone);

        /// <summary>
        /// Child queries take the parent node and a ScopeTreeNodeInfoZone, and their extra
        /// parameters mirror the three GetNodeInfo overloads.
        /// </summary>
        IList<ScopeTreeNodeInfo> GetCheckScopeChildNodeInfos(ScopeTreeNodeInfo scopeTreeNodeInfo, ScopeTreeNodeInfoZone scopeTreeNodeInfoZone, string currentUserLoginName, SPUrlZone urlZone);

        IList<ScopeTreeNodeInfo> GetCheckAccountChildNodeInfos(ScopeTreeNodeInfo scopeTreeNodeInfo, ScopeTreeNodeInfoZone scopeTreeNodeInfoZone, string currentUserLoginName, string trackUserLoginName, Boolean isTrackUserGroup, SPUrlZone urlZone);

        IList<ScopeTreeNodeInfo> GetCheckPermissionLevelChildNodeInfos(ScopeTreeNodeInfo scopeTreeNodeInfo, ScopeTreeNodeInfoZone scopeTreeNodeInfoZone, string currentUserLoginName, Int32 permissionLevelId, SPUrlZone urlZone);

        Boolean IsScopeExists(ScopeCriteria scopeCriteria, SPUrlZone urlZone);

        String GetScopeTitle(ScopeCriteria scopeCriteria, SPUrlZone urlZone);

        String GetPermissionPageUrl(ScopeCriteria scopeCriteria, SPUrlZone urlZone);
    }
}
