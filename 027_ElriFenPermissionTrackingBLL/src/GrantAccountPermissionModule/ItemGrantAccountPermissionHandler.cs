/*
 * Grants an account permission on a single list item as the item step of the grant handler chain.
 * HandleRequest leaves the work to the inherited InternalGrantPermission, mapping a null result to
 * an empty string and anything else to "Success.". GetSecurableObject supplies the SPListItem for
 * a row and sets Scope and Url. When the item has no name, GetTitle reads a display title from the
 * most fitting field the list offers.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.SharePoint.Aop.WrapAttribute;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.BLL.FolderModule;
using ElriFen.PermissionTracking.BLL.GroupModule;
using ElriFen.PermissionTracking.BLL.CommonModule;
using ElriFen.PermissionTracking.BLL.CommonModule.SearchModule;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.PermissionTracking.BLL.CommonModule.WebModule;
using System.Linq;

namespace ElriFen.PermissionTracking.BLL.GrantAccountPermissionModule
{
    internal class ItemGrantAccountPermissionHandler : GrantAccountPermissionHandler
    {
        public override string HandleRequest(GrantAccountPermissionContext grantAccountPermissionContext)
        {
            if (grantAccountPermissionContext.ItemType == DataGridItemType.Item)
            {
                OperationLog = grantAccountPermissionContext.OperationLogInfo;
                return InternalGrantPermission(grantAccountPermissionContext) == null
                    ? string.Empty
                    : "Success.";
            }
            // Other item types are not forwarded; they end here with an empty string.
            return string.Empty;
        }

        protected override SPSecurableObject GetSecurableObject(SPWeb web, DataGridRow dataGridRow)
        {
            var item = dataGridRow as ItemRow;
            try
            {
                // The list is found by the row's ListId GUID and the item by its ItemId; an
                // unknown list or item throws and is handled below.
                var spItem = web.Lists[new Guid(dataGridRow.ListId)].GetItemById(item.ItemId);
                if (spItem != null)
                {
                    Scope = string.IsNullOrEmpty(spItem.Name) ? GetTitle(spItem) : spItem.Name;
                    // Url joins the web URL and the item's relative URL through CombinUrl.
                    Url = CombinUrl(web.Url, spItem.Url);
                }
                return spItem;
            }
            catch (System.Exception)
            {
                // Any lookup failure is logged under the row's title, or under the no-title text
                // when the title is empty, and rethrown as an SPException.
                Log(string.Empty, 
                    string.IsNullOrEmpty(item.Title) ? DomainResource.Search_Result_NoTitle : item.Title,
                    string.Empty, OperationResultType.Error, 
                    string.Format(DomainResource.Log_InvalidItemScope, item.Title));
                throw new SPException(string.Format(DomainResource.Log_InvalidItemScope, item.Title));
            }
        }

        /// <summary>
        /// Picks the field that names an item in this order: URL for a links list, then file name
        /// for a document library, then Title. It returns null when the list has none of them.
        /// Example: a document library yields FileLeafRef even though it also has Title.
        /// </summary>
        private SPField GetField(SPList list)
        {
            SPField field = null;
            if (list.BaseTemplate == SPListTemplateType.LinksList && list.Fields.Contains(SPBuiltInFieldId.URL))
            {
                field = list.Fields[SPBuiltInFieldId.URL];
            }
            if (field == null && list.BaseType == SPBaseType.DocumentLibrary && list.Fields.Contains(SPBuiltInFieldId.FileLeafRef))
            {
                field = list.Fields[SPBuiltInFieldId.FileLeafRef];
            }
            if (field == null && list.Fields.Contains(SPBuiltInFieldId.Title))
            {
                field = list.Fields[SPBuiltInFieldId.Title];
            }
            return field;
        }

        /// <summary>
        /// A null field or a failed read is swallowed, and an empty result falls back to the
        /// resource's no-title text, so callers get that text rather than null or empty.
        /// </summary>
        protected string GetTitle(SPListItem listItem)
        {
            string title = null;
            try
            {
                var field = GetField(listItem.ParentList);
                title = field.GetFieldValueAsText(listItem[field.Id]);
            }
            catch (System.Exception) { }
            if (string.IsNullOrEmpty(title))
            {
                title = DomainResource.Search_Result_NoTitle;
            }
            return title;
        }
    }
}
