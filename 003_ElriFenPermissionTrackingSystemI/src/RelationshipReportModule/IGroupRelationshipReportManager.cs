/*
 * Declares one report call that turns scope criteria and an SPUrlZone into a DataTable of group
 * relationships.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;
using System.Data;
using Microsoft.SharePoint.Administration;

namespace ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule
{
    public interface IGroupRelationshipReportManager{
        DataTable GetGroupRelationshipReport(List<ScopeCriteria> scopeCriterias, SPUrlZone urlZone);
    }
}
