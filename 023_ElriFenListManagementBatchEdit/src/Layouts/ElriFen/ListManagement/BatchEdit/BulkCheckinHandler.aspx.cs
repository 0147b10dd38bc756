/*
 * Answers a client request for bulk check-in. It reads comma-separated item IDs from the param
 * request value and fetches those items from the current list in one CAML query. Any folder among
 * them is expanded into the checked-out files beneath it. It writes a small object literal with
 * valid, items and message fields, then ends the response so no page markup follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint;
using System.Web.UI;
using Microsoft.SharePoint.Administration;
using System.Text;
using Microsoft.Office.DocumentManagement.DocumentSets;
using System.Web;

namespace ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit
{
    public class BulkCheckInHandler : LayoutsPageBase
    {
        protected override bool AllowAnonymousAccess { get { return false; } }
        protected void Page_Load(object sender, EventArgs e)
        {
            string param = Request.Params["param"];
            List<string> itemsId = new List<string>();
            itemsId.AddRange(param.Split(','));

            SPListItemCollection queryedItem = QueryListItemsById(SPContext.Current.List, itemsId);
            List<SPListItem> checkedOutItems = FilterCheckedOutItems(queryedItem);

            StringBuilder sbres = new StringBuilder();
            StringBuilder sbIds = new StringBuilder();

            // An ID is kept when the current user is the system account, or when the file was not
            // checked out by the system account. Each kept ID gets a leading bar, so IDs 3 and 7
            // give |3|7. An item reached both directly and through a selected folder is appended
            // twice.
            foreach (SPListItem item in checkedOutItems)
            {
                if (SPContext.Current.Web.CurrentUser.LoginName == "SHAREPOINT\\system" || item.File.CheckedOutByUser.LoginName!="SHAREPOINT\\system")
                {
                    sbIds.Append("|" + item.ID);
                }
                
            }
            sbres.Append("{");
            // valid counts every checked-out item found, before the system-account filter, and
            // prints as 'True' or 'False'. The message is written on every response.
            sbres.AppendFormat("valid: '{0}',", checkedOutItems.Count > 0);
            sbres.AppendFormat("items: '{0}',", sbIds.ToString());
            sbres.AppendFormat("message: '{0}'", Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BulkCheckIn_NoneCheckedOutMsg);
            sbres.Append("}");

            Response.Clear();
            Response.Write(sbres.ToString());
            Response.End();

        }

        private SPListItemCollection QueryListItemsById(SPList list, List<string> itemsId)
        {
            StringBuilder sbQuery = new StringBuilder("<Where><In><FieldRef Name='ID'/><Values>");
            foreach (string id in itemsId)
            {
                // SecurityElement.Escape replaces XML special characters so each ID cannot break
                // the query markup.
                sbQuery.AppendFormat("<Value Type='Integer'>{0}</Value>", System.Security.SecurityElement.Escape(id));
            }
            sbQuery.Append("</Values></In></Where>");
            SPQuery query = new SPQuery()
            {
                Query = sbQuery.ToString()
            };
            // Recursive scope lets IDs of items inside subfolders match, not only items at the
            // list root.
            query.ViewAttributes = "Scope=\"Recursive\"";
            return list.GetItems(query);
        }
        private List<SPListItem> FilterCheckedOutItems(SPListItemCollection items)
        {
            List<SPListItem> checkedOutItems = new List<SPListItem>();
            foreach (SPListItem item in items)
            {
                // An item can add itself, when its file is checked out, and also, when it is a
                // folder, every checked-out file found below it.
                if (item.File != null && item.File.CheckedOutByUser != null)
                {
                    checkedOutItems.Add(item);
                }
                if (item.Folder != null)
                {
                    checkedOutItems.AddRange(GetCheckedOutItemsByFolder(item.Folder));
                }
            }
            return checkedOutItems;
        }

        private List<SPListItem> GetCheckedOutItemsByFolder(SPFolder folder)
        {
            List<SPListItem> checkedOutItems = new List<SPListItem>();
            // The walk is depth-first: files in this folder are collected first, then each
            // subfolder in turn.
            foreach (SPFile file in folder.Files)
            {
                if (file.CheckedOutByUser != null)
                {
                    checkedOutItems.Add(file.Item);
                }
            }
            foreach (SPFolder subFolder in folder.SubFolders)
            {
                checkedOutItems.AddRange(GetCheckedOutItemsByFolder(subFolder));
            }
            return checkedOutItems;
        }
    }
}
