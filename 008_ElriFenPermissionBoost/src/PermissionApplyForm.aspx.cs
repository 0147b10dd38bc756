/*
 * Applies a saved item-permission setting to a list's items in batches, one batch per request,
 * behind a SharePoint long-operation progress page. OnInit checks the license first. OnLoad then
 * reads the list GUID and the setting from the request, and opens the list with elevated
 * privileges. It assigns permissions to up to APPLY_COUNT items starting at FromID. If the batch
 * was full, it redirects to itself with the next FromID. Otherwise it ends on the list's
 * WrkSetng.aspx page.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ElriFen.Util;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;
using System.Security.Permissions;
using Microsoft.SharePoint.Utilities;
using System.Web;
using System.Collections.Generic;

namespace ElriFen.PermissionBoost
{
    public partial class PermissionApplyForm : PermissionSettingPage
    {
        /// <summary>
        /// FormName returns this value, and it is the target of the self-redirect that starts each
        /// next batch.
        /// </summary>
        public static String PAGE_NAME = "PermissionApplyForm.aspx";
        public static readonly String LIST_ID = "List";
        public static readonly String FROM_ID = "FromID";
        /// <summary>
        /// The batch size per request; a batch of exactly this many items is taken to mean more
        /// items may follow.
        /// </summary>
        private static readonly int APPLY_COUNT = 50;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Runs in OnInit, so the license is checked before OnLoad does any permission work.
            ProjectGlobal.GetLicenseUtility(Web, PermissionProductType.ItemPermission).VerifyLicense();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The List parameter must hold a GUID; the Guid constructor throws on a malformed
            // value.
            Guid listId = new Guid(Request.Params[LIST_ID]);
            SPList targetList = Web.Lists[listId];
            PermissionSetting permissionSetting = LoadPermissionSetting();

            // With no association data, or a disabled setting, no item is touched and the user
            // goes straight back to WrkSetng.aspx.
            if (permissionSetting != null && permissionSetting.Enabled)
            {
                // Item updates go through the list handed to the delegate, which is opened under
                // elevated privileges, not through targetList.
                SecurityUtility.RunWithElevatedPrivileges(
                    Site.ID, Web.ID, targetList.ID,
                    delegate(SPList delegateList)
                    {
                        // Zero on the first request; later requests carry the next starting ID in
                        // FromID.
                        Int32 firstId = 0;
                        if (!string.IsNullOrEmpty(Request.Params[FROM_ID]))
                        {
                            firstId = Convert.ToInt32(Request.Params[FROM_ID]);
                        }

                        using (SPLongOperation longOperation = new SPLongOperation(Page))
                        {
                            // The trailing HTML on the progress page is formatted with the batch's
                            // starting ID.
                            longOperation.TrailingHTML = String.Format(PermissionApplyFormRes.TrailingHTML, firstId);
                            longOperation.Begin();

                            SPQuery query = new SPQuery();
                            // A recursive scope makes the query also return items inside folders,
                            // not only top-level ones.
                            query.ViewAttributes = "Scope=\"Recursive\"";
                            SPListItemCollection items = QueryUtility.QueryPartial(delegateList, query, firstId, (uint)APPLY_COUNT);

                            Int32 itemCount = items.Count;
                            // Allows item changes during this request without a form digest check,
                            // since the work runs in OnLoad.
                            delegateList.ParentWeb.AllowUnsafeUpdates = true;
                            if (itemCount > 0)
                            {
                                for (Int32 index = 0; index < itemCount; index++)
                                {
                                    try
                                    {
                                        SPListItem item = items[index];
                                        // Taken before the assignment, so an item that fails
                                        // does not bring the next page back to it.
                                        firstId = item.ID;
                                        // Folders still move firstId forward but get no permission
                                        // assignment.
                                        if (item.FileSystemObjectType != SPFileSystemObjectType.Folder)
                                        {
                                            PermissionAssigner.AssignPermissionToItem(item, permissionSetting);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }

                            // Example: 50 items whose last ID is 137 give FromID=138 on the next
                            // request, while a batch of 30 ends the operation.
                            if (itemCount == APPLY_COUNT)
                            {
                                firstId++;
                                Redirect(String.Format("{0}?{1}={2}", PermissionApplyForm.PAGE_NAME, PermissionApplyForm.FROM_ID, firstId));
                            }
                            else
                            {
                                // End closes the progress page and redirects to the list's
                                // settings page, relative to the layouts folder.
                                longOperation.End(String.Format("WrkSetng.aspx?List={0}", listId),
                                    SPRedirectFlags.Static | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current, string.Empty);
                            }
                        }
                    }
                );
            }
            else
            {
                SPUtility.Redirect(String.Format("WrkSetng.aspx?List={0}", listId),
                    SPRedirectFlags.Static | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current, string.Empty);
            }
        }

        /// <summary>
        /// Returns PermissionSetting2 from the association data in the request, or null when that
        /// parameter is absent or deserializes to null.
        /// </summary>
        private PermissionSetting LoadPermissionSetting()
        {
            PermissionAssociationDataV1 permissionAssociationData = null;
            if (Request.Params[PermissionSettingPage.ASSOCIATION_DATA] != null)
            {
                permissionAssociationData = PermissionAssociationDataV1.Deserialize(Request.Params[PermissionSettingPage.ASSOCIATION_DATA]);
            }

            if (permissionAssociationData != null)
            {
                return permissionAssociationData.PermissionSetting2;
            }
            return null;
        }

        #region Override Methods

        public override string FormName
        {
            get { return PAGE_NAME; }
        }

        public override PermissionSettingType PermissionSettingType
        {
            get { return PermissionSettingType.ItemPermission; }
        }

        #endregion
    }
}
