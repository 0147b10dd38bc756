/*
 * Edits every item in the folder the current request is showing, using the base class's per-item
 * edit loop. Execute gets the item IDs from the context list and the folder at RootFolderUrl. It
 * puts their count on the shared OperationStatus and then runs the edit on a new thread. It
 * returns without waiting, so a caller follows progress only through the status counters.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.ListManagement.Core.Status;
using System.Web;

namespace ElriFen.ListManagement.BatchEdit.Action
{
    public class EditAllItemInCurrentFolderAction : EditItemAction
    {
        public EditAllItemInCurrentFolderAction(HttpRequest request, ContentTypeProperties properties, SPList list)
            : this(request, properties, list, null)
        {
        }

        public EditAllItemInCurrentFolderAction(HttpRequest request, ContentTypeProperties properties, SPList list, Dictionary<string, bool> fillEmptyOptions)
            : this(request, properties, list, fillEmptyOptions, true)
        {
        }

        public EditAllItemInCurrentFolderAction(HttpRequest request, ContentTypeProperties properties, SPList list, Dictionary<string, bool> fillEmptyOptions, bool changeContentType)
            : base(request, properties, list, fillEmptyOptions, changeContentType)
        {
        }


        public override void Execute(OperationStatus status)
        {
            // The IDs come from SPContext's list and folder, but the edit loop looks each ID up
            // again in the list passed to the constructor.
            List<int> ids = BatchCheckinUtility.GetItemIdsInFolder(SPContext.Current.List, BatchCheckinUtility.GetFolder(SPContext.Current.Web, SPContext.Current.RootFolderUrl));
            // Count is set before the thread starts, so anything reading the status sees the total
            // straight away.
            status.Count = ids.Count;

            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                EditFieldsPropertiesForItems(ids, status);
            });
            thread.Start();
        }
    }
}
