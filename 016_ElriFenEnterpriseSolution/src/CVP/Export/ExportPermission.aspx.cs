/*
 * Streams a list's column or view permission configuration to the browser as a downloadable XML
 * file. Page_Load picks a manager from the Type query value, asks it for an
 * ExportPermissionResult, and writes that result's Content bytes under its ConfigFileName,
 * adjusting the file name header for each browser.
 */
using System;
using System.Web;
using System.Web.UI;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.CVP.SystemInterface.ViewPermissionModule;
using ElriFen.CVP.SystemInterface.ColumnPermissionModule;


namespace ElriFen.EnterpriseSolution.CVP.Export
{
    public partial class ExportPermission : System.Web.UI.Page
    {
        private IViewPermissionManager ViewPermissionManager { get; set; }
        private IColumnPermissionManager ColumnPermissionManager { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both managers come from the shared Spring container held by IocContext; a missing
            // registration yields null through the as-cast.
            ColumnPermissionManager = (IocContext.GetInstance(Server).ApplicationContext)[IocParams.ColumnPermissionManager] as IColumnPermissionManager;
            ViewPermissionManager = (IocContext.GetInstance(Server).ApplicationContext)[IocParams.ViewPermissionManager] as IViewPermissionManager;
            Guid siteId = new Guid(Request.QueryString["Site"]);
            Guid webId = new Guid(Request.QueryString["Web"]);
            Guid listId = new Guid(Request.QueryString["List"]);
            string type = Request.QueryString["Type"];
            ExportPermissionResult exportresult = null;
            // Type must be exactly "Column" or "View" (case-sensitive); only those two values
            // assign exportresult before it is read below.
            if (type == "Column")
            {
                exportresult = ColumnPermissionManager.ExportColumnPermission(siteId, webId, listId);
            }
            else if (type == "View")
            {
                exportresult = ViewPermissionManager.ExportViewPermission(siteId, webId, listId);
            }

            string configFileName = exportresult.ConfigFileName;

            // For msie user agents the name is URL-path-encoded, so spaces and non-ASCII
            // characters survive in the header.
            if (Request.UserAgent.ToLower().Contains("msie"))
            {
                configFileName = HttpUtility.UrlPathEncode(configFileName);
            }

            Response.Clear();
            // Firefox gets a quoted filename; every other browser gets it unquoted.
            if (Request.UserAgent.ToLower().Contains("firefox"))
            {
                Response.AddHeader("Content-Disposition", string.Format("attachment;filename=\"{0}\"", configFileName));
            }
            else
            {
                Response.AddHeader("Content-Disposition", string.Format("attachment;filename={0}", configFileName));
            }
            Response.ContentType = "text/xml";
            Response.BinaryWrite(exportresult.Content);
            // End sends the buffered bytes and stops the page, so no page markup is appended to
            // the file.
            Response.End();
        }
    }
}
