/*
 * Declares one report call that combines scope, account and permission-level criteria with a
 * PermissionInheritance value, a user login name and a URL zone into a DataTable.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using System.Data;
using Microsoft.SharePoint.Administration;


namespace ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule
{
    public interface IPermissionRelationshipReportManager
    {
        DataTable GetRelationshipReport(List<ScopeCriteria> scopeCriterias, List<AccountCriteria> accountCriterias, List<PermissionLevelCriteria> permissionLevelCriterias, PermissionInheritance permissionInheritance, string currentUserLoginName, SPUrlZone urlZone);
    }
}
