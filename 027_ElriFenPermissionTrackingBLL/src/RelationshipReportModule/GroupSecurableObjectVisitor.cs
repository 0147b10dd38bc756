/*
 * Builds a report table with one row per SharePoint group associated with a web, holding the
 * group's name, owner, comma-separated members, a link to its people page and the web's scope
 * path. Visits to lists and items add nothing, so only web nodes contribute rows. Each row is
 * written by AddRow into ReportData, whose columns come from CreateReportTable, so the column
 * names in both places must agree.
 */
using System;
using System.Data;
using System.Text;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.BLL.ScopeModule;
using ElriFen.PermissionTracking.Core.Aop.AopProxy;
using ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;

namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    internal class GroupSecurableObjectVisitor : BaseSecurableObjectVisitor
    {
        public override void Visite(WebSecurableObject webSecurableObject)
        {
            var web = webSecurableObject.SPSecurableObject as SPWeb;
            // The web is wrapped in a WebScope obtained through AopProxyWrapper.GetProxy; only its
            // Path is used here, read once for each group.
            var webScope = AopProxyWrapper.GetProxy<IScope>(new WebScope(webSecurableObject.SPSecurableObject as SPWeb));
            foreach (SPGroup group in web.AssociatedGroups)
            {
                string groupOwner = string.Empty;
                // Members default to the AccessDenied resource text and the owner to an empty
                // string. Each is replaced only when the current user has the matching right on
                // the group, so a row is still written for groups the user can't inspect.
                string groupMembers = GroupTableColumnValue.AccessDenied;
                string groupUrl = GetGroupPage(web, group.ID);
                string path = webScope.Path;

                if(group.CanCurrentUserViewMembership)
                {
                    groupMembers = GetGroupMembers(group);
                }
                if(group.CanCurrentUserManageGroup)
                {
                    groupOwner = GetMemberName(group.Owner);
                }

                AddRow(group.Name, groupOwner, groupMembers, groupUrl, path);
            }
        }

        public override void Visite(ListSecurableObject listSecurableObject)
        {
        }

        public override void Visite(ItemSecurableObject itemSecurableObject)
        {
        }

        /// <summary>
        /// These column names are the keys AddRow writes with, and the DataRow indexer throws if a
        /// name is missing, so rename both together. The Operation column holds the people-page URL
        /// from GetGroupPage.
        /// </summary>
        protected override DataTable CreateReportTable()
        {
            var reportDataTable = new DataTable();
            
            var groupNameColumn = new DataColumn("GroupName", typeof(string));
            reportDataTable.Columns.Add(groupNameColumn);            
            var groupOwnerColumn = new DataColumn("GroupOwner", typeof (string));
            reportDataTable.Columns.Add(groupOwnerColumn);
            var groupMembersColumn = new DataColumn("GroupMembers", typeof(string));
            reportDataTable.Columns.Add(groupMembersColumn);
            var operationColumn = new DataColumn("Operation", typeof(string));
            reportDataTable.Columns.Add(operationColumn);
            var pathColumn = new DataColumn("Path", typeof(string));
            reportDataTable.Columns.Add(pathColumn);

            return reportDataTable;
        }

        private void AddRow(
            string groupName,
            string groupOwner,
            string groupMembers,
            string operationUrl,
            string path
            )
        {
            DataRow reportDataRow = ReportData.NewRow();
            reportDataRow["GroupName"] = groupName;
            reportDataRow["GroupOwner"] = groupOwner;
            reportDataRow["GroupMembers"] = groupMembers;
            reportDataRow["Operation"] = operationUrl;
            reportDataRow["Path"] = path;
            ReportData.Rows.Add(reportDataRow);
        }
        private string GetMemberName(SPMember member)
        {
            // Only users and groups produce a name; any other member type yields an empty string.
            string memberName = string.Empty;

            var user = member as SPUser;
            if (user != null)
            {
                memberName = user.Name;
            }
            else
            {
                var group = member as SPGroup;
                if (group != null)
                {
                    memberName = group.Name;
                }
            }

            return memberName;
        }

        private string GetGroupMembers(SPGroup group)
        {
            var sb = new StringBuilder();

            foreach (SPUser user in group.Users)
            {
                // Skips the built-in system account, matched by its login together with either its
                // English or German display name; every other user is appended as 'Name, '.
                if (!(user.Name == "System Account" && user.LoginName == "SHAREPOINT\\system") && !(user.Name == "Systemkonto" && user.LoginName == "SHAREPOINT\\system"))
                {
                    sb.AppendFormat("{0}, ", user.Name);
                }
            }

            // Drops the trailing separator: members A and B build 'A, B, ', TrimEnd removes the
            // space and the comma trim leaves 'A, B'. A group with no listed users yields an empty
            // string.
            return sb.ToString().TrimEnd().TrimEnd(new char[] { ',' });
        }

        private string GetGroupPage(SPWeb web, int groupId)
        {
            string operationUrl = string.Empty;

            if (web != null)
            {
                string webUrl = web.ServerRelativeUrl;
                // Ensures exactly one slash before _layouts: '/sites/a' with group 5 becomes
                // '/sites/a/_layouts/people.aspx?MembershipGroupId=5', while the root '/' gives
                // '/_layouts/people.aspx?MembershipGroupId=5'. A null web yields an empty URL.
                if(!webUrl.EndsWith("/"))
                {
                    webUrl += "/";
                }
                operationUrl = string.Format("{0}_layouts/people.aspx?MembershipGroupId={1}",
                    webUrl, groupId);
            }

            return operationUrl;
        }
    }
}
