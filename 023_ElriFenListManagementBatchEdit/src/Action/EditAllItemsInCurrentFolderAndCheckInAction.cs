/*
 * Runs the edit-and-check-in action over every item in the folder the current request is showing.
 * The constructors pass a CheckInArgs through to the base class, with fillEmptyOptions defaulting
 * to null and changeContentType to true. Execute collects the folder's item IDs and records their
 * count on the shared OperationStatus. It then runs EditFieldsPropertiesForItems on a new thread
 * and returns at once.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.ListManagement.Core.Status;
using System.Web;

namespace ElriFen.ListManagement.BatchEdit.Action
{
    public class EditAllItemsInCurrentFolderAndCheckInAction : EditItemAndCheckInAction
    {
        public EditAllItemsInCurrentFolderAndCheckInAction(HttpRequest request, ContentTypeProperties properties, SPList list, CheckInArgs arg)
            : this(request, properties, list, null, arg)
        {
        }

        public EditAllItemsInCurrentFolderAndCheckInAction(HttpRequest request, ContentTypeProperties properties, SPList list, Dictionary<string, bool> fillEmptyOptions, CheckInArgs arg)
            : this(request, properties, list, fillEmptyOptions, arg, true)
        {

        }

        public EditAllItemsInCurrentFolderAndCheckInAction(HttpRequest request, ContentTypeProperties properties, SPList list, Dictionary<string, bool> fillEmptyOptions, CheckInArgs arg, bool changeContentType)
            : base(request, properties, list, fillEmptyOptions, arg, changeContentType)
        {

        }
        public override void Execute(OperationStatus status)
        {
            // The folder is resolved from the request's RootFolderUrl, so the result depends on
            // the folder the user is viewing, not on the list argument.
            List<int> ids = BatchCheckinUtility.GetItemIdsInFolder(SPContext.Current.List, BatchCheckinUtility.GetFolder(SPContext.Current.Web, SPContext.Current.RootFolderUrl));
            status.Count = ids.Count;
            // The thread is never joined, so the caller sees completion only through the
            // OperationStatus counters and WriteStatus.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                EditFieldsPropertiesForItems(ids, status);
            });
            thread.Start();
        }
    }
}
