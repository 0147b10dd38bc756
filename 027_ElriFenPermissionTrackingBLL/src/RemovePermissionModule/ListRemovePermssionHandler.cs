/*
 * Removes the chosen principals' permissions from a data grid row that is a list or document
 * library, as one link in a chain of remove-permission handlers. It looks up the list by the row's
 * site, web and list ids. Depending on the context flags, it then takes the users out of the root
 * web's site groups and removes their role assignments on the list. Log details are saved whether
 * or not the lookup succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.PermissionTracking.BLL.Resources;

namespace ElriFen.PermissionTracking.BLL.RemovePermissionModule
{
    internal class ListRemovePermssionHandler : RemovePermissionHandler
    {
        public override void HandleRequest(RemovePermissionContext context)
        {
            ListRow listRow;
            // The cast gives null for any other row type, and that row is passed to the next
            // handler.
            if ((listRow = context.DataGridRow as ListRow) != null)
            {
                if (listRow.ItemType == DataGridItemType.List.ToString() ||
                    listRow.ItemType == DataGridItemType.Document_Library.ToString())
                {
                    // Each login is resolved again by the base class against the web where it is
                    // used.
                    string[] logins = context.PrincipalProfiles.Cast<PrincipalProfile>().Select(profile => profile.LoginName).ToArray();
                    // Each id string must be a valid GUID, since the Guid constructor throws a
                    // FormatException otherwise.
                    var list = GetSPList(new Guid(listRow.SiteId), new Guid(listRow.WebId), new Guid(listRow.Id), listRow.Title);
                    if (list != null)
                    {
                        if (context.IsRemoveGroup)
                        {
                            RemoveGroupsUserBelongsTo(logins, list.ParentWeb.Site.RootWeb);
                        }
                        if (context.IsRemoveDirectly)
                        {
                            RemovePermissionDirectly(list, list.Title, list.ParentWeb, logins,
                                CombinUrl(list.ParentWeb.Url, list.RootFolder.Url));
                        }
                        SaveLogs(context.OperationLogInfo);
                        // Disposes the site the list was reached through only after both removals
                        // and the save, since those steps use webs that belong to it.
                        list.ParentWeb.Site.Dispose();
                    }
                    else
                    {
                        // A null list means a lookup failed, and the failure entry that the lookup
                        // logged is still saved here.
                        SaveLogs(context.OperationLogInfo);
                    }
                    return;
                }
            }
            // Rows of other types, and list rows of other item types, go on to the next handler.
            Seccsessor.HandleRequest(context);
        }
    }
}
