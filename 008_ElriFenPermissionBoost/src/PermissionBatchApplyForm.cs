/*
 * Applies the batch permission settings held in AssociationData to the list's items in chunks of
 * APPLY_COUNT, one chunk per request, under an elevated context behind a long-operation screen.
 * Each pass reads the FromID query value and processes one chunk. If the chunk was full, the pass
 * sends the browser back to this same page with FromID moved past the last item handled; a short
 * chunk ends the run on the list settings page. The settings and the List parameter survive each
 * hop because the base class Redirect carries them.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;
using ElriFen.Util;
using ElriFen.Web;

namespace ElriFen.PermissionBoost
{
    public class PermissionBatchApplyForm : PermissionBatchPageBase
    {
        public PermissionBatchApplyForm() : base() { }

        public static readonly string PAGE_NAME = "PermissionBatchApplyForm.aspx";
        public static readonly string FROM_ID = "FromID";

        /// <summary>
        /// Chunk size per request, and also the test for whether more items may remain: 50 items
        /// returned means another pass, while 37 means the run is done.
        /// </summary>
        private static readonly int APPLY_COUNT = 50;
			
        override protected void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The license is checked once per request, before OnLoad starts any batch work.
            ProjectGlobal.GetLicenseUtility(this.Web, PermissionProductType.PermissionBatch).VerifyLicense();
        }

        override protected void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // AssociationData is null when the base page could not deserialize the posted settings
            // XML, and nothing is applied then.
            if (AssociationData == null
                || List == null)
            {
                return;
            }

            SecurityUtility.RunWithElevatedPrivileges(this.Site.ID, this.Web.ID, 
                this.List.ID, delegateList =>
            {
                // create data
                int fromId = 0;
                // A missing FromID means this is the first pass, which starts from 0.
                if (!string.IsNullOrEmpty(Request.Params[FROM_ID]))
                {
                    fromId = Convert.ToInt32(Request.Params[FROM_ID]);
                }

                using (SPLongOperation longOperation = new SPLongOperation(this.Page))
                {
                    SPListItemCollection items = null;
                    // The progress text shows the FromID this pass starts from.
                    longOperation.TrailingHTML = string.Format(PermissionApplyFormRes.TrailingHTML, fromId);
                    longOperation.Begin();

                    // apply broken everwhere
                    SPQuery query = new SPQuery();
                    query.ViewFields = string.Empty;
                    // Recursive scope also takes in items inside subfolders, not just the root
                    // level.
                    query.ViewAttributes = "Scope=\"Recursive\"";

                    items = QueryUtility.QueryPartial(delegateList, query, fromId, (uint)APPLY_COUNT);
                    int count = items.Count;

                    delegateList.ParentWeb.AllowUnsafeUpdates = true;

                    if (count > 0)
                    {
                        TryCatch.CodeToRun tryCodeItem = null;
                        for (int i = 0; i < count; i++)
                        {
                            if (tryCodeItem == null)
                            {
                                // One delegate is built and reused for every item. It reads
                                // items[i] when it runs, so each call sees the current loop index.
                                // It sets fromId to the item's ID at its end, so after the loop
                                // fromId holds the last ID handled.
                                tryCodeItem = () =>
                                {
                                    SPListItem item = items[i];
                                    if (item.FileSystemObjectType != SPFileSystemObjectType.Folder)
                                    {
                                        // Do not break on folder permission, keep same with apply topology
                                        if (!item.HasUniqueRoleAssignments)
                                        {
                                            item.BreakRoleInheritance(true);
                                            // Set again after breaking inheritance so that later
                                            // updates in this batch still run with unsafe updates
                                            // on.
                                            delegateList.ParentWeb.AllowUnsafeUpdates = true;
                                        }

                                        AssociationData.AssignItemPermissionForPermissionBatch(item);
                                    }

                                    fromId = item.ID;
                                };
                            }

                            TryCatch.Run(tryCodeItem);
                        }
                    }

                    // Example: a full chunk ending at item ID 137 sets FromID to 138 for the next
                    // pass. When exactly APPLY_COUNT items remain, one more pass finds none and
                    // then ends.
                    if (count == APPLY_COUNT)
                    {
                        fromId++;
                        string url = MakeApplyPageUrl(fromId);
                        this.Redirect(url);
                        longOperation.End(url, SPRedirectFlags.Default | SPRedirectFlags.UseSource | SPRedirectFlags.Trusted, HttpContext.Current, string.Empty);
                    }
                    else
                    {
                        // The final pass returns to the list settings page of the list resolved by
                        // the base page.
                        longOperation.End(string.Format("listedit.aspx?List={0}", listId), SPRedirectFlags.Default | SPRedirectFlags.UseSource | SPRedirectFlags.Trusted, HttpContext.Current, string.Empty);
                    }
                }
            });
        }

        /// <summary>
        /// Builds the relative URL for the next pass; for 138 it gives the page name with
        /// FromID=138 appended. The base Redirect adds the List parameter afterwards.
        /// </summary>
        public static string MakeApplyPageUrl(int fromIndex)
        {
            Dictionary<string, string> pageParams = new Dictionary<string, string>();
            pageParams.Add(PermissionBatchApplyForm.FROM_ID, fromIndex.ToString());

            return UrlUtility.AppendParameters(string.Format("{0}?", PAGE_NAME), pageParams);
        }

        public override string FormName
        {
            get { return PAGE_NAME; }
        }
    }
}
