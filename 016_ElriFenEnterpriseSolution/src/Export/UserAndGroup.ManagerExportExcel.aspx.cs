/*
 * Builds an Excel export of users, SharePoint groups, group members or domain groups for one tree
 * node and sends it as a download. Page_Load deserializes the node from "paramJson" and switches
 * on its type. Each branch looks up a site or group name first, and if that name is null it shows
 * a script alert and stops. Otherwise it fetches the rows through the IExportExcelManager from the
 * IoC context and fills one worksheet with a matching Export method. Every sheet starts with the
 * title, description and header rows from CreateSheetTitle, whose "header" style CreateExcel
 * registers. RespondtoClient then cleans the file name and writes the package bytes as the
 * response.
 */
using System;
using System.Web;
using Microsoft.SharePoint;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using OfficeOpenXml.Style.XmlAccess;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.EnterpriseSolution.BLL.ServerModule;
using ElriFen.PermissionTracking.SystemInterface.UserAndGroupModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using System.Web.Script.Serialization;
using Microsoft.SharePoint.Administration;
using ElriFen.EnterpriseSolution.BLL.Resources;
using System.Text;

namespace ElriFen.EnterpriseSolution.Export
{
    public class UserAndGroupManagerExportExcel : GetLanguageBasePage
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        /// <summary>
        /// Set at the start of each Page_Load from the IoC context. Every export helper reads data
        /// through it.
        /// </summary>
        private IExportExcelManager ExportExcelManager
        {
            get;
            set;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            ExportExcelManager = IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.ExportExcelManager] as IExportExcelManager;
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            string jsonString = Request["paramJson"];
            // A missing or empty parameter writes an alert script and ends the handler without
            // producing a workbook.
            if (string.IsNullOrEmpty(jsonString))
            {
                OccurErrors(string.Format(Resources.UIResource.UserAndGroup_Export_Failed, ""));
                return;
            }
            TreeNode treeNode = serializer.Deserialize<TreeNode>(jsonString);
            // The node's type text must be a TreeNodeType member name. Enum.Parse throws
            // ArgumentException for any other text.
            var treeNodeType = (TreeNodeType)Enum.Parse(typeof(TreeNodeType), treeNode.type);
            var excel = CreateExcel();
            string fileName = string.Empty;
             
            // Each case parses the site and web ids as Guids and the urlZone as an SPUrlZone, so
            // malformed values throw before any data is read. A type not listed leaves fileName
            // empty and still reaches RespondtoClient.
            switch (treeNodeType)
            {
               // Exports all users of the site. A null site name is treated as a missing site and
               // reported through an alert instead of a file.
               case TreeNodeType.SiteExportAllUsersNodeType:
                  {
                     var siteName = ExportExcelManager.GetSiteName(new Guid(treeNode.siteId), new Guid(treeNode.webId), (SPUrlZone)Enum.Parse(typeof(SPUrlZone), treeNode.urlZone));
                     if (siteName == null)
                     {
                           OccurErrors(string.Format(Resources.UIResource.UserAndGroup_Export_NotExists, "SiteID " + treeNode.webId));
                           return;
                     }
                     var users = ExportExcelManager.GetAllUsers(new Guid(treeNode.siteId), new Guid(treeNode.webId), (SPUrlZone)Enum.Parse(typeof(SPUrlZone), treeNode.urlZone));
                     ExportAllUsersToExcel(excel, users, siteName);
                     // The file name joins the site name and the localized action name, for
                     // example "Team_AllUsers.xlsx" when the action text is "AllUsers".
                     fileName = string.Format("{0}_{1}.xlsx",siteName, Resources.UIResource.UserAndGroup_Export_Action_AllUsers);

                     break;
                  }
               case TreeNodeType.GroupExportAllGroupsNodeType:
                  {
                     var siteName = ExportExcelManager.GetSiteName(new Guid(treeNode.siteId), new Guid(treeNode.webId), (SPUrlZone)Enum.Parse(typeof(SPUrlZone), treeNode.urlZone));
                     if (siteName == null)
                     {
                           OccurErrors(string.Format(Resources.UIResource.UserAndGroup_Export_NotExists, "SiteID " + treeNode.webId));
                           return;
                     }
                     // A missing or empty flag means false. Any other value goes to bool.Parse,
                     // which accepts only "true" or "false", ignoring case, and throws otherwise.
                     bool isShowAllGroups = !string.IsNullOrEmpty(Request["isShowAllGroups"]) && bool.Parse(Request["isShowAllGroups"]);
                     var groups = ExportExcelManager.GetSharePointGroups(new Guid(treeNode.siteId), new Guid(treeNode.webId), (SPUrlZone)Enum.Parse(typeof(SPUrlZone), treeNode.urlZone), isShowAllGroups);
                     ExportAllGroupsToExcel(excel, groups, siteName);

                     fileName = string.Format("{0}_{1}.xlsx", siteName, Resources.UIResource.UserAndGroup_Export_Action_AllGroups);
                     break;
                  }
               // Exports the members of one group. treeNode.id is parsed as the integer group id
               // for both the name lookup and the member query.
               case TreeNodeType.GroupExportAllMembersNodeType:
                  {
                     var groupName = ExportExcelManager.GetGroupName(new Guid(treeNode.siteId), new Guid(treeNode.webId), int.Parse(treeNode.id), (SPUrlZone)Enum.Parse(typeof(SPUrlZone), treeNode.urlZone));
                     if (groupName == null)
                     {
                           OccurErrors(string.Format(Resources.UIResource.UserAndGroup_Export_NotExists, "GroupID " + treeNode.id));
                           return;
                     }
                     var members = ExportExcelManager.GetSharePointUsers(new Guid(treeNode.siteId), new Guid(treeNode.webId), (SPUrlZone)Enum.Parse(typeof(SPUrlZone), treeNode.urlZone),int.Parse(treeNode.id));
                     ExportAllMembersToExcel(excel, members, groupName);
                     fileName = string.Format("{0}_{1}.xlsx", groupName, Resources.UIResource.UserAndGroup_Export_Action_AllMembers);
                     break;
                  }
               // Exports domain groups of the site, each row listing the group's members.
               case TreeNodeType.DomainGroupExportNodeType:
                  {
                     var siteName = ExportExcelManager.GetSiteName(new Guid(treeNode.siteId), new Guid(treeNode.webId), (SPUrlZone)Enum.Parse(typeof(SPUrlZone), treeNode.urlZone));
                     if (siteName == null)
                     {
                           OccurErrors(string.Format(Resources.UIResource.UserAndGroup_Export_NotExists, "SiteID " + treeNode.siteId));
                           return;
                     }
                     var domainGroups = ExportExcelManager.GetDomainGroups(new Guid(treeNode.siteId), new Guid(treeNode.webId), (SPUrlZone)Enum.Parse(typeof(SPUrlZone), treeNode.urlZone));
                     ExportDomainGroupsToExcel(excel, domainGroups,siteName);

                     fileName = string.Format("{0}_{1}.xlsx", siteName, Resources.UIResource.UserAndGroup_Export_Action_AllDomainGroups);
                     break;
                  }
            }

            // Reached only after a case completes. Every early return above sends an alert instead
            // of a file.
            RespondtoClient(excel, fileName);
        }

        private void RespondtoClient(ExcelPackage package, string fileName)
        {
            // A null package sends nothing.
            if (package == null)
            {
                return;
            }
            // Each character that is not allowed in Windows file names becomes "_", so "A/B:
            // Users.xlsx" becomes "A_B_ Users.xlsx".
            fileName = fileName.Replace("/", "_").Replace("\\", "_").Replace(":", "_").Replace(";", "_").Replace("*", "_")
                        .Replace("?", "_").Replace("\"", "_").Replace("<", "_").Replace(">", "_").Replace("|", "_");
            // For user agents containing "msie", "%" is escaped before "#". Otherwise the "%"
            // inside "%23" would be escaped again. Then the name is path-encoded, so "50%#.xlsx"
            // becomes "50%25%23.xlsx".
            if (Request.UserAgent.ToLower().Contains("msie"))
            {
                fileName = HttpUtility.UrlPathEncode(fileName.Replace("%", "%25").Replace("#", "%23"));
            }

            // Clearing first drops any buffered page output, so the response holds only the
            // workbook bytes.
            Context.Response.Clear();
            Context.Response.HeaderEncoding = Encoding.UTF8;
            Context.Response.ContentEncoding = Encoding.UTF8;
            // The name is quoted so spaces and commas left after cleaning stay part of the file
            // name.
            Response.AddHeader("content-disposition", string.Format("attachment;filename=\"{0}\"", fileName));
            Context.Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            Context.Response.BinaryWrite(package.GetAsByteArray());
            Context.Response.Flush();
            // Response.End stops the page from appending its own markup to the binary output.
            Context.Response.End();
            package.Dispose();
        }

        private void OccurErrors(string error)
        {
            // JavaScriptStringEncode escapes quotes and backslashes so the message stays inside
            // the single-quoted alert literal. A period is appended to every message.
            Response.Write(string.Format("<script type='text/javascript'>alert('{0}.');</script>", HttpUtility.JavaScriptStringEncode(error)));
        }
        
        private ExcelPackage CreateExcel()
        {
            // The "header" named style is created once per package. CreateSheetTitle assigns it by
            // name, so this must run before any sheet is built.
            var excel = new ExcelPackage();
            ExcelNamedStyleXml header = excel.Workbook.Styles.CreateNamedStyle("header");
            header.Style.Font.Bold = true;
            header.Style.Font.Color.SetColor(System.Drawing.Color.White);
            header.Style.Fill.PatternType = ExcelFillStyle.Solid;
            header.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Gray);
            return excel;
        }

        /// <summary>
        /// Fills rows 1 to 3 of a sheet across columns 1 to colSpan. Row 1 holds the 24-point bold
        /// title and row 2 the wrapped description, both merged. Row 3 gets the header style, and
        /// the caller writes its captions afterwards.
        /// </summary>
        private void CreateSheetTitle(ExcelWorksheet sheet, string title, string description, int colSpan)
        {
            sheet.Cells.Style.VerticalAlignment = ExcelVerticalAlignment.Bottom;
            sheet.Cells[1, 1].Value = title;
            sheet.Cells[1, 1].Style.Font.Size = 24;
            sheet.Cells[1, 1].Style.Font.Bold = true;
            sheet.Cells[1, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

            // With colSpan 4 this merges A1:D1, matching the number of data columns the caller
            // writes.
            sheet.Cells[1, 1, 1, colSpan].Merge = true;

            sheet.Cells[2, 1].Value = description;
            sheet.Cells[2, 1, 2, colSpan].Merge = true;
            sheet.Cells[2, 1].Style.WrapText = true;
            sheet.Cells[3, 1, 3, colSpan].StyleName = "header";

            // Marking row 2 as custom height keeps Excel from resizing it automatically.
            sheet.Row(2).CustomHeight = true;
        }

        /// <summary>
        /// Writes one row per user from row 4 down: name, title, department and email. The sheet is
        /// named after the localized "all users" action.
        /// </summary>
        private void ExportAllUsersToExcel(ExcelPackage excel, DataGridInfo<SharePointUserRow> allUsersDataInfo, string siteName)
        {
            ExcelWorksheet sheet = excel.Workbook.Worksheets.Add(Resources.UIResource.UserAndGroup_Export_Action_AllUsers);
            string sheetTitle = string.Format("{0}_{1}", siteName, Resources.UIResource.UserAndGroup_Export_Action_AllUsers);
            string description = string.Format(Resources.UIResource.UserAndGroup_Export_AllUsers_Description, siteName);
            CreateSheetTitle(sheet, sheetTitle, description, 4);
            sheet.Cells[3, 1].Value = Resources.UIResource.UserAndGroupDataGridManager_Name;
            sheet.Cells[3, 2].Value = Resources.UIResource.UserAndGroupDataGridManager_Title;
            sheet.Cells[3, 3].Value = Resources.UIResource.UserAndGroupDataGridManager_Department;
            sheet.Cells[3, 4].Value = Resources.UIResource.UserAndGroupDataGridManager_Email;

            // Data rows start right below the header row that CreateSheetTitle styles as row 3.
            int rowIndex = 4;
            foreach (var item in allUsersDataInfo.Items)
            {
                sheet.Cells[rowIndex, 1].Value = item.Name;
                sheet.Cells[rowIndex, 2].Value = item.Title;
                sheet.Cells[rowIndex, 3].Value = item.Department;
                sheet.Cells[rowIndex, 4].Value = item.Email;
                rowIndex++;
            }

            sheet.Cells.AutoFitColumns();
        }

        /// <summary>
        /// Same four-column layout as the all-users sheet, filled with one group's members. The
        /// group name goes into the title and description.
        /// </summary>
        private void ExportAllMembersToExcel(ExcelPackage excel, DataGridInfo<SharePointUserRow> allMembersDataInfo, string groupName)
        {
            ExcelWorksheet sheet = excel.Workbook.Worksheets.Add(Resources.UIResource.UserAndGroup_Export_Action_AllMembers);
            string sheetTitle = string.Format("{0}_{1}", groupName, Resources.UIResource.UserAndGroup_Export_Action_AllMembers);
            string description = string.Format(Resources.UIResource.UserAndGroup_Export_AllMembers_Description, groupName);
            CreateSheetTitle(sheet, sheetTitle, description, 4);
            sheet.Cells[3, 1].Value = Resources.UIResource.UserAndGroupDataGridManager_Name;
            sheet.Cells[3, 2].Value = Resources.UIResource.UserAndGroupDataGridManager_Title;
            sheet.Cells[3, 3].Value = Resources.UIResource.UserAndGroupDataGridManager_Department;
            sheet.Cells[3, 4].Value = Resources.UIResource.UserAndGroupDataGridManager_Email;

            int rowIndex = 4;
            foreach (var item in allMembersDataInfo.Items)
            {
                sheet.Cells[rowIndex, 1].Value = item.Name;
                sheet.Cells[rowIndex, 2].Value = item.Title;
                sheet.Cells[rowIndex, 3].Value = item.Department;
                sheet.Cells[rowIndex, 4].Value = item.Email;
                rowIndex++;
            }

            sheet.Cells.AutoFitColumns();
        }

        /// <summary>
        /// Two columns: the domain group's display name and its members joined five per line by
        /// JoinGroupMembers.
        /// </summary>
        private void ExportDomainGroupsToExcel(ExcelPackage excel, DataGridInfo<DomainGroupExcelRow> groupsInfo, string siteName)
        {
            ExcelWorksheet sheet = excel.Workbook.Worksheets.Add(Resources.UIResource.UserAndGroup_Export_Action_AllGroups);
            string sheetTitle = string.Format("{0}_{1}", siteName, Resources.UIResource.UserAndGroup_Export_Action_AllDomainGroups);
            string description = string.Format(Resources.UIResource.UserAndGroup_Export_AllDomainGroups_Description, siteName);
            int rowIndex = 4;
            CreateSheetTitle(sheet, sheetTitle, description, 2);
            sheet.Cells[3, 1].Value = Resources.UIResource.UserAndGroup_DomainGroupDiaplsyName;
            sheet.Cells[3, 2].Value = Resources.UIResource.UserAndGroup_Export_GroupMembers;
            foreach (var item in groupsInfo.Items)
            {
                sheet.Cells[rowIndex, 1].Value = item.DisplayName;
                sheet.Cells[rowIndex, 2].Value = JoinGroupMembers(item.Members.ToArray());
                // Groups with more than 50 members get an explicit height of 15 points per
                // five-member line. For 53 members that is 53/5 = 10, plus 1 for the remainder, so
                // 11 lines × 15 = 165. Smaller groups keep the default height.
                if (item.Members.Count > 50)
                {
                    sheet.Row(rowIndex).CustomHeight = true;
                    sheet.Row(rowIndex).Height = (item.Members.Count / 5 + (item.Members.Count % 5 == 0 ? 0 : 1)) * 15;
                }
                rowIndex++;
            }

            sheet.Cells.AutoFitColumns();
            // Wrapping is set after auto-fit, so the line breaks in the member list show inside
            // the cell.
            sheet.Column(2).Style.WrapText = true;
        }

        /// <summary>
        /// Five columns per SharePoint group: name, owner, description, the Members value as given,
        /// and AllMembers joined five per line.
        /// </summary>
        private void ExportAllGroupsToExcel(ExcelPackage excel, DataGridInfo<SharePointGroupExcelRow> groupsInfo, string siteName)
        {
            ExcelWorksheet sheet = excel.Workbook.Worksheets.Add(Resources.UIResource.UserAndGroup_Export_Action_AllGroups);
            string sheetTitle = string.Format("{0}_{1}", siteName, Resources.UIResource.UserAndGroup_Export_Action_AllGroups);
            string description = string.Format(Resources.UIResource.UserAndGroup_Export_AllGroups_Description, siteName);
            int rowIndex = 4;
            CreateSheetTitle(sheet, sheetTitle, description, 5);
            sheet.Cells[3, 1].Value = Resources.UIResource.UserAndGroup_SharePointGroupsName;
            sheet.Cells[3, 2].Value = Resources.UIResource.UserAndGroup_SharePointGroupsOwner;
            sheet.Cells[3, 3].Value = Resources.UIResource.UserAndGroup_SharePointGroupsDescription;
            sheet.Cells[3, 4].Value = Resources.UIResource.UserAndGroup_SharePointGroupsMembers;
            sheet.Cells[3, 5].Value = Resources.UIResource.UserAndGroup_Export_GroupMembers;
            foreach (var item in groupsInfo.Items)
            {
                sheet.Cells[rowIndex, 1].Value = item.Name;
                sheet.Cells[rowIndex, 2].Value = item.Owner;
                sheet.Cells[rowIndex, 3].Value = item.Description;
                sheet.Cells[rowIndex, 4].Value = item.Members;
                sheet.Cells[rowIndex, 5].Value = JoinGroupMembers(item.AllMembers.ToArray());
                // Uses the same height rule as the domain group sheet, counted on AllMembers, for
                // example 60 members gives 12 lines and 180 points.
                if (item.AllMembers.Count > 50)
                {
                    sheet.Row(rowIndex).CustomHeight = true;
                    sheet.Row(rowIndex).Height = (item.AllMembers.Count / 5 + (item.AllMembers.Count % 5 == 0 ? 0 : 1)) * 15;
                }
                rowIndex++;
            }

            sheet.Cells.AutoFitColumns();
            // After auto-fit, the description column is fixed at width 60 and wrapped, and the
            // joined member column is wrapped as well.
            sheet.Column(3).Width = 60;
            sheet.Column(3).Style.WrapText = true;
            sheet.Column(5).Style.WrapText = true;
        }

        //5 groups member =》 1 line value
        private string JoinGroupMembers(string[] members)
        {
            // An empty member list gives an empty cell. This check also keeps the trim below from
            // being applied to an empty builder.
            if (members.Length == 0)
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < members.Length; i++)
            {
                builder.Append(members[i] + ",");
                // A newline follows every fifth member (index 4, 9, 14 and so on), so each cell
                // line holds up to five names.
                if (i % 5 == 4)
                {
                    builder.Append("\n");
                }
            }

            // The text is cut at the last comma, which is always the one appended after the final
            // member. ["a","b","c","d","e","f"] builds "a,b,c,d,e,\nf," and returns
            // "a,b,c,d,e,\nf". With exactly five members the trailing newline is dropped too.
            return builder.ToString(0, builder.ToString().LastIndexOf(','));
        }
    }
}
