/*
 * Resets role inheritance on list items that have unique permissions, working through the list in
 * batches so a single request does not run too long. OnInit checks the licence, finds the list
 * from the "List" query parameter and requires ManageLists rights on it. OnLoad resumes at the
 * "FromIndex" parameter and processes up to APPLY_COUNT items inside an SPLongOperation. It then
 * redirects back to this page with the next index, or to listedit.aspx for the list once the end
 * is reached.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;
using ElriFen.Util;
using PermissionProductLicenseUtility2 = ElriFen.License.LicenseUtilityEx;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// Restores the permission inheritance of every item in the list that has unique permissions.
    /// </summary>
    public class PermissionInheritApplyForm : PageBase
    {
        public static string PAGE_NAME = "PermissionInheritApplyForm.aspx";
        /// <summary>
        /// Number of items handled per request before the page redirects to itself to continue.
        /// </summary>
        private static readonly int APPLY_COUNT = 50;
        public static readonly string LIST_ID = "List";
        public static readonly string FROM_INDEX = "FromIndex";

        private SPList list;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Licence
            PermissionProductLicenseUtility2 utility = ProjectGlobal.GetLicenseUtility(Web, PermissionProductType.PermissionBatch);
            utility.VerifyLicense();

            // Getting a list
            Guid listID = new Guid(Request.Params[LIST_ID]);
            list = Web.Lists[listID];

            // Validate the rights.
            SecurityUtility.VerifyPermissions(list, SPBasePermissions.ManageLists);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            int fromIndex = 0;
            // With no FromIndex the run starts at the first item. A non-numeric value makes
            // Convert.ToInt32 throw.
            if (!string.IsNullOrEmpty(Request.Params[FROM_INDEX]))
            {
                fromIndex = Convert.ToInt32(Request.Params[FROM_INDEX]);
            }

            using (SPLongOperation longOperation = new SPLongOperation(Page))
            {
                // The total is read once per request, and each follow-up request uses the same
                // bound and the same indexing.
                int totalCount = list.Items.Count;
                longOperation.TrailingHTML = string.Format(PermissionApplyFormRes.TrailingHTML, fromIndex, totalCount);
                longOperation.Begin();
                int count = 0;
                // SharePoint refuses writes made during a GET without a form digest unless unsafe
                // updates are allowed on the web.
                this.Web.AllowUnsafeUpdates = true;
                SPListItemCollection items = list.Items;
                for (int i = fromIndex; i < totalCount; i++)
                {
                    // The delegate runs at once, so the captured loop variable i is the current
                    // index when the item is fetched.
                    TryCatch.Run(delegate
                    {
                        SPListItem item = items[i];
                        if (item.HasUniqueRoleAssignments)
                        {
                            item.ResetRoleInheritance();
                        }
                    });

                    // Avoiding the timeout
                    if (++count == APPLY_COUNT)
                    {
                        fromIndex = i + 1;
                        // The redirect URL carries the list ID and the next start index, for
                        // example
                        // "{project}/PermissionInheritApplyForm.aspx?List={id}&FromIndex=50".
                        longOperation.End(string.Format("{0}/{1}?{2}={3}&{4}={5}", ProjectGlobal.ProjectName, PAGE_NAME, LIST_ID, list.ID, FROM_INDEX, fromIndex), SPRedirectFlags.Static | SPRedirectFlags.CheckUrl, HttpContext.Current, string.Empty);
                        return;
                    }
                }
                this.Web.AllowUnsafeUpdates = false;
                // Once every remaining index has been visited, the user is sent to the list's
                // settings page.
                longOperation.End(string.Format("listedit.aspx?List={0}", list.ID), SPRedirectFlags.Static | SPRedirectFlags.CheckUrl, HttpContext.Current, string.Empty);
            }
        }

    }
}
