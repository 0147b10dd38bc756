/*
 * Downloads the permission settings of selected items as a .spb file. The Items query value is
 * base64 of UTF-8 text, which is decoded and passed to the export manager. The serialized result
 * is written back base64-encoded under a name built from the manager's ScopeName.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using Resources;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;

namespace ElriFen.EnterpriseSolution.ExportImportModule
{
    public partial class ExportPermissionSetsForm : System.Web.UI.Page
    {
        private IPermissionExportManager PermissionExportManager { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            PermissionExportManager = IocContext.GetInstance(Server).ApplicationContext[IocParams.PermissionExportManager] as IPermissionExportManager;
            // Spaces are turned back into '+' because a '+' in base64 arrives as a space after
            // query-string decoding, so "ab c=" is read as "ab+c=". A missing Items value throws.
            string permissionSetsSerializedString = PermissionExportManager.GetExportSerializedString(Encoding.UTF8.GetString(Convert.FromBase64String(Request.QueryString["Items"].Replace(" ", "+").Trim())));

            // An empty result means there is nothing to export; an alert is rendered and no file
            // is sent.
            if (string.IsNullOrEmpty(permissionSetsSerializedString))
            {
                Response.Write(string.Format("<script type='text/javascript'>alert('{0}');</script>", UIResource.ExportPermissionSets_ItemDoesNotExists));
                return;
            }
            // Characters not allowed in file names become underscores, so scope "a/b" gives
            // "a_b_PermissionSettings.spb".
            string fileName = string.Format("{0}_PermissionSettings.spb", PermissionExportManager.ScopeName).Replace("/", "_").Replace("\\", "_").Replace(":", "_").Replace(";", "_").Replace("*", "_").Replace("?", "_").Replace("\"", "_").Replace("<", "_").Replace(">", "_").Replace("|", "_");

            // For msie user agents the name is URL-path-encoded, so spaces and non-ASCII
            // characters survive in the header.
            if (Request.UserAgent.ToLower().IndexOf("msie") > -1)
            {
                fileName = HttpUtility.UrlPathEncode(fileName);
            }
            Context.Response.ClearHeaders();
            Context.Response.ClearContent();
            Context.Response.HeaderEncoding = Encoding.UTF8;
            Context.Response.ContentEncoding = Encoding.UTF8;
            Context.Response.AddHeader("Content-Disposition", string.Format("attachment; filename=\"{0}\"", fileName));
            Context.Response.ContentType = ".spb";
            // The body is base64 text and therefore plain ASCII, so the .spb upload handler's
            // ASCII write keeps it unchanged.
            Context.Response.Write(Convert.ToBase64String(Encoding.UTF8.GetBytes(permissionSetsSerializedString)));
            Context.Response.Flush();
            Context.Response.End();
        }
    }
}
