/*
 * Removes permissions for a single list item. It acts only when the grid row is an ItemRow whose
 * type is Item. It collects the login names of the selected principals and looks up the SharePoint
 * item. It then optionally removes the site groups those users belong to and their direct
 * permissions on the item, and saves the operation logs whether or not the item was found. Helpers
 * pick a display title from the item's field values.
 */
namespace ElriFen.PermissionTracking.BLL.RemovePermissionModule
{
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using ElriFen.Core;
    using ElriFen.PermissionTracking.BLL.Resources;
    using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
    using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
    using ElriFen.SharePoint;
    using Microsoft.SharePoint;
    using ElriFen.SharePoint.Aop.WrapAttribute;

    internal class ItemRemovePermissionHandler : RemovePermissionHandler
    {
        /// <summary>
        /// Handle request.
        /// </summary>
        /// <param name="context">Remove Permission Context</param>
        public override void HandleRequest(RemovePermissionContext context)
        {
            ItemRow row = context.DataGridRow as ItemRow;
            // Rows of any other type leave with nothing done and no logs saved.
            if ((row != null) && (row.ItemType == DataGridItemType.Item.ToString()))
            {
                string[] loginNames = context.PrincipalProfiles.Cast<PrincipalProfile>().Select<PrincipalProfile, string>(delegate(PrincipalProfile profile) {
                    return profile.LoginName;
                }).ToArray<string>();
                SPListItem item = this.GetSPItem(new Guid(row.SiteId), new Guid(row.WebId), new Guid(row.ListId), row.ItemId, row.Title);
                if (item != null)
                {
                    if (context.IsRemoveGroup)
                    {
                        // Group removal runs against the root web of the item's site collection,
                        // because site groups are scoped to the site collection.
                        this.RemoveGroupsUserBelongsTo(loginNames, item.Web.Site.RootWeb);
                    }
                    if (context.IsRemoveDirectly)
                    {
                        // When Name is null or empty, the scope name comes from the list's naming
                        // field instead.
                        string scopeName = string.IsNullOrEmpty(item.Name) ? this.GetTitle(item) : item.Name;
                        this.RemovePermissionDirectly(item, scopeName, item.ParentList.ParentWeb, loginNames, this.CombinUrl(item.Web.Url, item.Url));
                    }
                    this.SaveLogs(context.OperationLogInfo);
                    item.Web.Site.Dispose();
                }
                else
                {
                    this.SaveLogs(context.OperationLogInfo);
                }
            }
        }

        private SPField GetField(SPList list)
        {
            SPField field = null;
            // Picks the field that names an item: the URL field for Links lists, then the file
            // name for document libraries, then Title. Each step runs only if the earlier ones
            // found nothing, so the result is null when none of the three fields exists.
            if ((list.BaseTemplate == SPListTemplateType.Links) && list.Fields.Contains(SPBuiltInFieldId.URL))
            {
                field = list.Fields[SPBuiltInFieldId.URL];
            }
            if ((field == null) && ((list.BaseType == SPBaseType.DocumentLibrary) && list.Fields.Contains(SPBuiltInFieldId.FileLeafRef)))
            {
                field = list.Fields[SPBuiltInFieldId.FileLeafRef];
            }
            if ((field == null) && list.Fields.Contains(SPBuiltInFieldId.Title))
            {
                field = list.Fields[SPBuiltInFieldId.Title];
            }
            return field;
        }

        protected string GetTitle(SPListItem listItem)
        {
            string displayName = null;
            try
            {
                SPField field = this.GetField(listItem.ParentList);
                // Any failure here is caught, including a null field, and leads to the no-title
                // text below.
                displayName = field.GetFieldValueAsText(listItem[field.Id]);
            }
            catch (Exception)
            {
            }
            if (string.IsNullOrEmpty(displayName))
            {
                displayName = DomainResource.Search_Result_NoTitle;
            }
            return displayName;
        }
    }
}
