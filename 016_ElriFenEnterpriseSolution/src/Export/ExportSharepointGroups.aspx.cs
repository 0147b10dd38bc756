/*
 * Streams the SharePoint groups of one web as an Excel download built with EPPlus. Page_Load asks
 * the group manager for the groups and their members. It writes a header row from the first three
 * structure titles, then one row per group, and names the file after the web's first property
 * value.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using ElriFen.PermissionTracking.SystemInterface.GroupModule;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.EnterpriseSolution.Core;
using OfficeOpenXml;
using ElriFen.PermissionTracking.SystemInterface.OperationLogModule;
using Resources;

namespace ElriFen.EnterpriseSolution.Export
{
    public partial class ExportSharepointGroups : GetLanguageBasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string siteId = Request["siteId"];
            string webId = Request["webId"];
            // Unless both ids are present, nothing is written and the page renders normally.
            if (siteId != null && webId != null)
            {
                ResultDetailWrapper groupEntity = (IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.GroupManager] as IGroupManager).GetGroupsAndMembers(Guid.Parse(siteId), Guid.Parse(webId));
                if (groupEntity != null)
                {
                    var package = new ExcelPackage();
                    var sheet = package.Workbook.Worksheets.Add("SharepointGroups");
                    sheet.Cells[1, 1].Value = groupEntity.Structure[0].title;
                    sheet.Cells[1, 2].Value = groupEntity.Structure[1].title;
                    sheet.Cells[1, 3].Value = groupEntity.Structure[2].title;
                    int row = 2;
                    string webUrl = groupEntity.Propertys[0].Value.Replace("/", " ").Replace("\\", " ").Replace(":", " ").Replace("*", " ").Replace("?", " ").Replace("\"", " ").Replace("<", " ").Replace(">", " ").Replace("|", " ");
                    webUrl = webUrl.Length > 40 ? webUrl.Substring(0, 40) : webUrl;
                    string fileName = string.Format("Sharepoint Groups of {0}.xlsx",webUrl);

                    foreach (object entry in groupEntity.Items)
                    {
                        // Items that are not GroupProfile are skipped without using a row, so the
                        // rows stay contiguous.
                        GroupProfile item = entry as GroupProfile;
                        if (item != null)
                        {
                            sheet.Cells[row, 1].Value = item.DisplayName;
                            sheet.Cells[row, 2].Value = item.GroupOwner;
                            sheet.Cells[row, 3].Value = string.Join(",", item.Members.ToArray());
                            row++;
                        }
                    }

                    if (Request.UserAgent.ToLower().Contains("msie"))
                    {
                        // % is escaped before # so that the % introduced by %23 is not escaped
                        // again; UrlPathEncode then turns spaces into %20, so "a #1.xlsx" becomes
                        // "a%20%231.xlsx".
                        fileName = HttpUtility.UrlPathEncode(fileName.Replace("%", "%25").Replace("#", "%23"));
                    }
                    // Clearing headers and content first, and ending the response after the bytes,
                    // keeps page markup out of the file.
                    Context.Response.ClearHeaders();
                    Context.Response.ClearContent();
                    // UTF-8 header encoding lets browsers other than IE receive non-ASCII file
                    // names unescaped.
                    Context.Response.HeaderEncoding = Encoding.UTF8;
                    Context.Response.ContentEncoding = Encoding.UTF8;
                    Response.AddHeader("content-disposition", "attachment;  filename=\"" + fileName + "\"");
                    Context.Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    Context.Response.BinaryWrite(package.GetAsByteArray());
                    Context.Response.Flush();
                    Context.Response.End();
                }
                else
                {
                    Response.Write(string.Format("<script type='text/javascript'>alert('{0}.');</script>", UIResource.ExportSharepointGroups_ItemDoesNotExists));
                }
            }
        }
    }
}
