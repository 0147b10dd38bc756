/*
 * For each web visited, adds one report row per group associated with that web, and adds nothing
 * for lists, folders or items. Each row holds the group's name, its owner, a comma-joined list of
 * members, a link to the group's people page, and the web scope's path. Owner and members are
 * filled only when the current user may see them. Rows go into the inherited ReportData table, so
 * the column names in CreateReportTable must match the keys that AddRow writes.
 */
using System;
using System.Data;
using ElriFen.PermissionTracking.BLL.ScopeModule;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule;
using ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using ElriFen.SharePoint.Aop.AopProxy;
using System.Text;

namespace ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule
{
    internal class GroupSecurableObjectVisitor : SearchSecurableObjectVisitor
    {
        public override void Visite(WebSecurableObject webSecurableObject)
        {
            var web = webSecurableObject.SPSecurableObject as Microsoft.SharePoint.SPWeb;
            // The scope is built only for its Path, which every group row of this web shares.
            var webScope = AopProxyWrapper.GetProxy<WebScope, IScope>(new WebScope(webSecurableObject.SPSecurableObject as Microsoft.SharePoint.SPWeb));

            foreach (Microsoft.SharePoint.SPGroup group in web.AssociatedGroups)
            {
                var owner = string.Empty;
                // This value is kept when membership is hidden from the current user. That lets
                // the column tell hidden membership apart from an empty group, for which
                // GetGroupMembers returns an empty string.
                var members = GroupTableColumnValue.AccessDenied;  //Access denied
                var groupPageUrl = GetGroupPage(web, group.ID);
                var path = webScope.Path;

                if (group.CanCurrentUserViewMembership)
                {
                    members = GetGroupMembers(group);
                }

                // When the current user cannot manage the group, the owner stays an empty string.
                if(group.CanCurrentUserManageGroup)
                {
                    owner = GetMemberName(group.Owner);
                }

                AddRow(group.Name, owner, members, groupPageUrl, path);
            }
        }

        /// <summary>
        /// Lists, folders and items add no rows, so the report lists only groups that are
        /// associated with webs.
        /// </summary>
        public override void Visite(ListSecurableObject listSecurableObject)
        {
            return;
        }

        public override void Visite(FolderSecurableObject folderSecurableObject)
        {
            return;
        }

        public override void Visite(ItemSecurableObject itemSecurableObject)
        {
            return;
        }

        /// <summary>
        /// The "Operation" column holds the group page URL built by GetGroupPage.
        /// </summary>
        protected override DataTable CreateReportTable()
        {
            var table = new DataTable();
            var groupName = new DataColumn("GroupName", typeof(string));
            table.Columns.Add(groupName);
            var groupOwner = new DataColumn("GroupOwner", typeof(string));
            table.Columns.Add(groupOwner);
            var groupMembers = new DataColumn("GroupMembers", typeof(string));
            table.Columns.Add(groupMembers);
            var operation = new DataColumn("Operation", typeof(string));
            table.Columns.Add(operation);
            var path = new DataColumn("Path", typeof(string));
            table.Columns.Add(path);

            return table;
        }

        private void AddRow(string groupName, string groupOwner, string groupMembers, string operationUrl, string path)
        {
            var row = ReportData.NewRow();
            row["GroupName"] = groupName;
            row["GroupOwner"] = groupOwner;
            row["GroupMembers"] = groupMembers;
            row["Operation"] = operationUrl;
            row["Path"] = path;
            ReportData.Rows.Add(row);
        }

        /// <summary>
        /// An owner can be a user or a group, and either way its Name is returned. Any other
        /// SPMember type gives an empty string.
        /// </summary>
        private string GetMemberName(Microsoft.SharePoint.SPMember member)
        {
            var returnValue = string.Empty;
            var user = member as Microsoft.SharePoint.SPUser;
            if (user != null)
            {
                returnValue = user.Name;
            }
            else
            {
                var subGroup = member as Microsoft.SharePoint.SPGroup;
                if (subGroup != null)
                {
                    returnValue = subGroup.Name;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Only direct entries in group.Users are listed, and the system account is skipped under
        /// both its English and its German display name. Each name is followed by ", ", so "Ann,
        /// Bob, " loses the trailing space and then the comma, giving "Ann, Bob". An empty group
        /// gives "".
        /// </summary>
        private string GetGroupMembers(Microsoft.SharePoint.SPGroup group)
        {
            var sb = new StringBuilder();
            foreach (Microsoft.SharePoint.SPUser user in group.Users)
            {
                if (!(user.Name == "System Account" && user.LoginName == "SHAREPOINT\\system") &&
                    !(user.Name == "Systemkonto" && user.LoginName == "SHAREPOINT\\system"))
                {
                    sb.AppendFormat("{0}, ", user.Name);
                }
            }

            return sb.ToString().TrimEnd().TrimEnd(',');
        }

        /// <summary>
        /// A null web gives an empty string.
        /// </summary>
        private string GetGroupPage(Microsoft.SharePoint.SPWeb web, int groupId)
        {
            var groupPage = string.Empty;
            if (web != null)
            {
                var webUrl = web.ServerRelativeUrl;
                // A slash is appended only when it is missing, so the root web's "/" stays "/".
                // For example, web "/sites/a" with group 5 gives
                // "/sites/a/_layouts/people.aspx?MembershipGroupId=5".
                if (!webUrl.EndsWith("/"))
                {
                    webUrl = webUrl + "/";
                }

                groupPage = string.Format(@"{0}_layouts/people.aspx?MembershipGroupId={1}", webUrl, groupId);
            }

            return groupPage;
        }
    }
}
