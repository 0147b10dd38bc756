/*
 * Answers requests posted to this page by picking a status command from the posted "command" value
 * and building it with the posted "param" and, for some commands, "permission". It then writes the
 * command's Execute result as the whole response body.
 */
using System;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint;
using System.Web;
using ElriFen.ListManagement.Basic;


namespace ElriFen.ListManagement.Basic.Layouts
{
    public class ActionHandler : UnsecuredLayoutsPageBase
    {
        protected override bool AllowAnonymousAccess
        {
            get { return true; }
        }
        Core.Status.ICommand command;
        protected void Page_Load(object sender,EventArgs e)
        {
            string methodName = Request.Form["command"];
            string param = Request.Form["param"];
            string permission = Request.Form["permission"];
            // Only the five listed names are handled. QueryStatus is the only one that also gets a
            // StatusManager built on the current web.
            switch (methodName)
            { 
                case "FolderIsHaveItem":
                    command = new Core.Status.FolderIsHaveItemCommand(param);
                    break;
                case "FolderIsHavePermission":
                    command = new Core.Status.FolderIsHavePermissionCommand(param,permission);
                    break;
                case "QueryStatus":
                    command = new Core.Status.QueryStatusCommand(param,new Core.Status.StatusManager(SPContext.Current.Web));
                    break; 
                case "OneListControlDisable":
                    command = new Core.Status.ListIsEnabledRibbonControl(param, permission);
                    break;
                case "IsAllItemsCheckedOut":
                    command = new Core.Status.IsAllItemsCheckedOut(param, permission);
                    break;
                
            }
            var result = command.Execute();

            // Clearing first drops any markup already buffered, and End stops the rest of the page
            // lifecycle, so the response holds only the result string.
            Response.Clear();
            Response.Write(result);
            Response.End();
        }
    }    
}
