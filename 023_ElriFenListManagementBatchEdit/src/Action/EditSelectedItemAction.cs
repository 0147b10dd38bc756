/*
 * Collects the item IDs to edit from the request and starts the batch edit on a background thread.
 * Execute returns as soon as the thread has started, and progress is reported through the shared
 * OperationStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using System.Threading;
using System.Web;
using ElriFen.ListManagement.Core.Status;

namespace ElriFen.ListManagement.BatchEdit.Action
{
    public class EditSelectedItemAction : EditItemAction
    {
        public EditSelectedItemAction(HttpRequest request, ContentTypeProperties properties, SPList list, 
                Dictionary<string, bool> fillEmptyOptions):this(request, properties,list,fillEmptyOptions, true)
        { }

        public EditSelectedItemAction(HttpRequest request, ContentTypeProperties properties, SPList list, 
                Dictionary<string, bool> fillEmptyOptions, bool changeContentType):base(request, properties, list,fillEmptyOptions, changeContentType)
        {
        }

        public override void Execute(OperationStatus status)
        {
            // The "items" value must be present. It is split on '|' and empty entries are dropped,
            // so "3|5|" gives 3 and 5; a non-numeric entry makes Convert.ToInt32 throw.
            string[] selectedIds = Request["items"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            string[] selectedFolderIds = String.IsNullOrEmpty(Request["folders"])?null : Request["folders"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            List<int> itemIdsList = System.Array.ConvertAll<string, int>(selectedIds, Convert.ToInt32).ToList();
           
            if (selectedFolderIds != null && selectedFolderIds.Length > 0)
            {
                List<int> folderIds = Array.ConvertAll<string, int>(selectedFolderIds, Convert.ToInt32).ToList();
                // Union adds the items found in the selected folders and removes duplicates. For
                // example, items 3,5 plus folder items 5,8 give 3,5,8.
                itemIdsList = itemIdsList.Union(Core.Status.BatchCheckinUtility.GetItemIdsInFolder(this.List, folderIds.ToArray())).ToList();
            }
            // The total is set before the thread starts, so progress can be measured against it.
            status.Count = itemIdsList.Count;
            Thread result = new Thread(() => { EditFieldsPropertiesForItems(itemIdsList, status); });
            result.Start();    

        }
    }
}
