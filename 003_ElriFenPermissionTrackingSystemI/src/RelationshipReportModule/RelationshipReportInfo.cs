/*
 * One report row that links an account to a permission level at a scope. It holds the web and list
 * ids, the scope name and type, the account's display and login names, the level, the GivenVia
 * text and a security string. TableColumnNames holds matching column keys for most of these
 * values.
 */
using System;
using ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface.SearchModule;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;

namespace ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule
{
	public class RelationshipReportInfo
    {
        public Guid WebId { get; set; }
        public Guid ListId { get; set; }
        public string ScopeName { get; set; }
        public string AccountDisplayName { get; set; }
        public string AccountLoginName { get; set; }
        public PermissionLevelInfo PermissionLevel { get; set; }
        public string GivenVia { get; set; }

        public string Security { get; set; }
        public ScopeType ScopeType { get; set; }
    }
}
