/*
 * Works the same way as EditSelectedItemAction, reading selected item and folder IDs from the
 * request. Because it derives from the check-in action, the background thread also checks each
 * item in after editing it. The constructors default fill-empty options to null and
 * changeContentType to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using Microsoft.SharePoint;
using ElriFen.ListManagement.Core.Status;

namespace ElriFen.ListManagement.BatchEdit.Action
{
    public class EditSelectedItemAndCheckInAction : EditItemAndCheckInAction
    {
        public EditSelectedItemAndCheckInAction(HttpRequest request, ContentTypeProperties properties, SPList list, CheckInArgs arg)
            : this(request, properties, list, null, arg)
        { }

        public EditSelectedItemAndCheckInAction(HttpRequest request, ContentTypeProperties properties, SPList list,
                Dictionary<string, bool> fillEmptyOptions, CheckInArgs arg): this(request, properties, list, fillEmptyOptions, arg, true)
        { }

        public EditSelectedItemAndCheckInAction(HttpRequest request, ContentTypeProperties properties, SPList list, 
                Dictionary<string, bool> fillEmptyOptions,CheckInArgs arg, bool changeContentType):base(request, properties, list,fillEmptyOptions, arg, changeContentType)
        {
        }

        public override void Execute(OperationStatus status)
        {
            // Item IDs are separated by '|' and empty entries are dropped; "folders" is optional.
            string[] selectedIds = Request["items"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            string[] selectedFolderIds = String.IsNullOrEmpty(Request["folders"]) ? null : Request["folders"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            List<int> itemIdsList = System.Array.ConvertAll<string, int>(selectedIds, Convert.ToInt32).ToList();
            if (selectedFolderIds != null && selectedFolderIds.Length > 0)
            {
                List<int> folderIds = Array.ConvertAll<string, int>(selectedFolderIds, Convert.ToInt32).ToList();
                // Folder contents are merged in and duplicate IDs are removed, so an item that was
                // both selected and inside a selected folder is edited once.
                itemIdsList = itemIdsList.Union(Core.Status.BatchCheckinUtility.GetItemIdsInFolder(this.List, folderIds.ToArray())).ToList();
            }
            status.Count = itemIdsList.Count;
            // EditFieldsPropertiesForItems resolves to the check-in override, which runs here
            // without blocking the request.
            Thread result = new Thread(() => { EditFieldsPropertiesForItems(itemIdsList, status); });
            result.Start();    


        }
    }
}
