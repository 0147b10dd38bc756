/*
 * Runs a small server-side command chosen by the posted "command" name and writes the command's
 * result as the whole response body. Page_Load reads the command name plus the optional "param"
 * and "permission" form values, and builds one ICommand for that name. After the switch it
 * executes the command and ends the response. The one exception is the check-out confirmation
 * text, which is serialized to JSON and sent straight away without building a command.
 */
using ElriFen.ListManagement.Core.Status;
using System;
using System.Web.Script.Serialization;

namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    public class ActionHandler : Microsoft.SharePoint.WebControls.UnsecuredLayoutsPageBase
    {
        protected override bool AllowAnonymousAccess
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Set by exactly one switch case per request, then executed once after the switch.
        /// </summary>
        private ICommand command;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The posted form value wins; Request["command"] is only a fallback, and it also
            // searches the query string, so a plain GET can name the command too.
            var commandName = this.Request.Form["command"];
            if (string.IsNullOrEmpty(commandName))
                commandName = this.Request["command"];
            // Both values are read from the posted form only, and each command interprets them in
            // its own way.
            var param = this.Request.Form["param"];
            var permission = this.Request.Form["permission"];
            switch (commandName)
            {
                case "GetCheckOutConfirmMessage":
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    Response.Clear();
                    Response.Write(serializer.Serialize(new ResultMetaData () {Message = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.SelectDocumentPage_CheckOutConfirmMessage }));
                    // Response.End stops the request here, so the break and the shared execution
                    // code after the switch never run for this command.
                    Response.End();
                    break;
                case "FolderIsHaveItem":
                    command = new FolderIsHaveItemCommand(param);
                    break;
                case "FolderIsHavePermission":
                    command = new FolderIsHavePermissionCommand(param, permission);
                    break;
                case "QueryStatus":
                    // The status manager is bound to the web of the current request, so status
                    // lookups run against that site.
                    command = new QueryStatusCommand(param, new StatusManager(Microsoft.SharePoint.SPContext.Current.Web));
                    break;
                case "OneListControlDisable":
                    command = new ListIsEnabledRibbonControl(param, permission);
                    break;
                case "IsAllItemsCheckedOut":
                    command = new IsAllItemsCheckedOut(param, permission);
                    break;
                case "ILikeIt":
                    command = new global::ElriFen.ListManagement.BatchEdit.TagAndNote.QuickTagCommand(param);
                    break;
                case "BatchApprovalReject":
                    command = new BatchApprovalRejectCommand(param, Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchApprovalPage_ContentApproval_Deny, Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchApprovalPage_HasNoItemToApproval);
                    break;
                case "GetPdfStream":
                    // Unlike the other commands, this one takes no posted param; it works on the
                    // list and item ID that SharePoint resolves from the request URL.
                    command = new global::ElriFen.ListManagement.BatchEdit.Action.GetPdfStreamAction(Microsoft.SharePoint.SPContext.Current.List, Microsoft.SharePoint.SPContext.Current.ItemId);
                    break;
                case "CheckoutEx":
                    command = new global::ElriFen.ListManagement.Core.Status.CheckoutEx(param);
                    break;

            }

            // Nothing is written when the command returns null, but the response is still ended,
            // so the client receives an empty body.
            var result = command.Execute();
            if (result != null)
            {
                Response.Clear();
                Response.Write(result);
            }
            Response.End();
        }
    }
}
