/*
 * Holds the command IDs of the list form ribbon's Publish, Cancel, Delete Item and Attach File
 * buttons as strings, and gathers all four into one shared list that callers can search.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.PermissionBoost
{
    public class BuiltInListFormRibbonCommandID
    {
        public static readonly List<string> CommandIDs = new List<string>();
        public static readonly string Publish = "Ribbon.ListForm.Edit.Commit.Publish";
        public static readonly string Cancel = "Ribbon.ListForm.Edit.Commit.Cancel";
        public static readonly string DeleteItem = "Ribbon.ListForm.Display.Manage.DeleteItem";
        public static readonly string AttachFile = "Ribbon.ListForm.Edit.Actions.AttachFile";

        /// <summary>
        /// Static field initializers run before this body, so each string is already set when it is
        /// added.
        /// </summary>
        static BuiltInListFormRibbonCommandID()
        {
            CommandIDs.Add(Publish);
            CommandIDs.Add(Cancel);
            CommandIDs.Add(DeleteItem);
            CommandIDs.Add(AttachFile);
        }
    }
}
