/*
 * Clones permissions onto a single SharePoint list item as one link in a chain of clone handlers:
 * HandleRequest takes only list-item requests and passes every other item type to Successor.
 * ClonePermission finds the SPListItem in one of two ways. It either uses the securable object
 * already held by the context, or it opens the site and web from the GUIDs in the item row. It
 * then sets the inherited Scope and Url from the item, optionally copies direct permissions, and
 * then copies groups. GetTitle and GetField pick the column used as the item's display title.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;

namespace ElriFen.PermissionTracking.BLL.CloneAccountPermissionModule
{
    internal class ItemCloneAccountPermissionHandler : CloneAccountPermissionHandler
    {
        #region Overrides of CloneAccountPermissionHandler

        /// <summary>
        /// Handles the request.
        /// </summary>
        /// <param name="cloneAccountPermissionContext">The clone account permission context.</param>
        /// <returns></returns>
        public override string HandleRequest(CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            // Only list-item rows are handled here. The context's operation log is stored in the
            // inherited OperationLog before cloning starts, and the fixed status string is
            // returned once ClonePermission completes. Any other item type is forwarded to
            // Successor unchanged.
            if (cloneAccountPermissionContext.ItemType == DataGridItemType.ListItem)
            {
                OperationLog = cloneAccountPermissionContext.OperationLogInfo;
                ClonePermission(cloneAccountPermissionContext.ItemRow as ItemRow, cloneAccountPermissionContext);
                return "Sucessful.";
            }

            return Successor.HandleRequest(cloneAccountPermissionContext);
        }

        #endregion
        /// <summary>
        /// Clones the permission.
        /// </summary>
        /// <param name="itemRow">The item row.</param>
        /// <param name="cloneAccountPermissionContext">The clone account permission context.</param>
        public void ClonePermission(ItemRow itemRow, CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            // When the context already carries the securable object, it is cast to SPListItem and
            // its own Web is used, so nothing is opened or disposed. Otherwise the site and web
            // are opened from the row's ids and disposed when the using blocks end.
            if (cloneAccountPermissionContext.SecurableObject != null)
            {
                var listItem = cloneAccountPermissionContext.SecurableObject as SPListItem;

                Scope = GetTitle(listItem);

                // Url joins the web URL and the item's URL with a single slash. Scope and Url are
                // both assigned before either copy call runs.
                Url = string.Format("{0}/{1}", listItem.Web.Url, listItem.Url);

                // Direct permissions are copied only when the context asks for them. Groups are
                // copied in both cases, and always after the direct copy.
                if (cloneAccountPermissionContext.IsCloneDirectlyPermission)
                {
                    CopyDirectlyPermission(cloneAccountPermissionContext, listItem, listItem.Web);
                }
                CopyGroup(cloneAccountPermissionContext, listItem.Web);
            }
            else
            {
                // SiteId, WebId, ListId and Id are GUID strings. A value that does not parse makes
                // the Guid constructor throw before anything is opened.
                using (var site = GetSiteById(new Guid(itemRow.SiteId),SPUrlZone.Default))
                {
                    using (var web = GetWebById(site, new Guid(itemRow.WebId),string.Empty))
                    {
                        var listItem = GetItemById(web, new Guid(itemRow.ListId), new Guid(itemRow.Id), itemRow.Title);

                        Scope = GetTitle(listItem);

                        Url = string.Format("{0}/{1}", web.Url, listItem.Url);

                        if (cloneAccountPermissionContext.IsCloneDirectlyPermission)
                        {
                            CopyDirectlyPermission(cloneAccountPermissionContext, listItem, web);
                        }

                        CopyGroup(cloneAccountPermissionContext, web);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the title column by preference. The URL field is used for Links lists.
        /// FileLeafRef is used for document libraries. Title is used for anything else. For
        /// example, a document library that is not a Links list skips the first test and uses
        /// FileLeafRef. The method returns null when none of these fields exists on the list.
        /// </summary>
        private SPField GetField(SPList list)
        {
            SPField field = null;
            if (list.BaseTemplate == SPListTemplateType.Links &&
                list.Fields.Contains(SPBuiltInFieldId.URL))
            {
                field = list.Fields[SPBuiltInFieldId.URL];
            }

            if (field == null && list.BaseType == SPBaseType.DocumentLibrary &&
                list.Fields.Contains(SPBuiltInFieldId.FileLeafRef))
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
        /// Any exception while reading the title is swallowed, including the one raised when
        /// GetField returns null and field.Id is read. The title is then left null.
        /// </summary>
        protected string GetTitle(SPListItem listItem)
        {
            string title = null;
            try
            {
                SPField field = GetField(listItem.ParentList);
                title = field.GetFieldValueAsText(listItem[field.Id]);
            }
            catch (Exception)
            {
            }

            // A null or empty title is replaced by the resource text for items without a title, so
            // Scope is never empty.
            if (string.IsNullOrEmpty(title))
            {
                title = DomainResource.Search_Result_NoTitle;
            }

            return title;
        }
    }
}
