/*
 * Lets the user choose what to do with the files they just uploaded: check them in, edit them all
 * at once, or edit them one by one. The uploaded set comes from a list query for items the current
 * user modified at or after the uploadTime query value. Prerender turns off the check-in choice
 * when any of those items lacks required fields. The OK handler rebuilds the query string with the
 * item IDs and redirects to the chosen page, or closes the popup when nothing was uploaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Collections.Specialized;
using System.Web;

namespace ElriFen.ListManagement.BatchEdit.Layouts
{

    public class SelectActionPage : LayoutsPageBase
    {
        protected System.Web.UI.WebControls.RadioButton CheckinRadioButton;

        protected System.Web.UI.WebControls.RadioButton EditAllRadioButton;

        protected System.Web.UI.WebControls.RadioButton EditOneByOneRadioButton;

        protected override void OnLoad(EventArgs e)
        {
            RightsCheckMode = RightsCheckModes.OnPreInit;

            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // If the uploaded items don't have metadata, the uploaded items can't be checked in.
            bool isAnyItemsMissingRequiredFields = false;
            // Runs the full upload query from the list's root folder on every render and stops at
            // the first item missing required fields.
            foreach (SPListItem item in GetUploadedItems(SPContext.Current.List, SPContext.Current.List.RootFolder))
            {
                if (item.MissingRequiredFields)
                {
                    isAnyItemsMissingRequiredFields = true;
                    break;
                }
            }            

            if (isAnyItemsMissingRequiredFields)
            {
                // Check-in is disabled and unchecked, and edit-all becomes the selected option in
                // its place.
                this.CheckinRadioButton.Enabled = false;
                this.CheckinRadioButton.Checked = false;
                this.EditAllRadioButton.Checked = true;

                // The client function disableCheckInPanel runs once the body is ready, using bpe$
                // as the selector function.
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "DisableCheckInPanel", "bpe$('body').ready(function(){disableCheckInPanel();});", true);
            }
        }

        protected void OKButton_Click(object sender, EventArgs e)
        {
            // Check-in is the target when none of the radio buttons is checked.
            string url = "/_layouts/15/ElriFen.ListManagement.BatchEdit/CheckinPage.aspx";
            if (this.CheckinRadioButton.Checked)
            {
                url = "/_layouts/15/ElriFen.ListManagement.BatchEdit/CheckinPage.aspx";
            }
            else if (this.EditAllRadioButton.Checked)
            {
                url = "/_layouts/15/ElriFen.ListManagement.BatchEdit/BatchEdit.aspx";
            }
            else if (this.EditOneByOneRadioButton.Checked)
            {
                url = "/_layouts/15/ElriFen.ListManagement.BatchEdit/EditOneByOne.aspx";
            }
            // The uploaded items are queried again here because this click handler runs on
            // postback before prerender, so nothing from prerender is available yet.
            IList<SPListItem> uploadedItems = GetUploadedItems(SPContext.Current.List, SPContext.Current.List.RootFolder);

            if (uploadedItems.Count == 0)
            {
                // With nothing uploaded, the popup is committed and closed instead of redirecting.
                this.ClosePopup();

                return;
            }

            StringBuilder itemIds = new StringBuilder();
            foreach (SPListItem uploadedItem in uploadedItems)
            {
                // Each ID is preceded by a pipe, so IDs 3 and 8 give "|3|8". The leading empty
                // segment is dropped by the RemoveEmptyEntries split on the receiving pages.
                itemIds.Append("|");
                itemIds.Append(uploadedItem.ID);
            }

            // Request.QueryString is read-only, so it is parsed into a new collection that can be
            // changed, and the other existing values carry over.
            var queryStringCollection = HttpUtility.ParseQueryString(this.Request.QueryString.ToString());
            queryStringCollection.Set("items", itemIds.ToString());
            // folders is cleared, so the receiving pages count only the listed items and do not
            // expand any folder.
            queryStringCollection.Set("folders", string.Empty);

            if (this.EditAllRadioButton.Checked)
            {
                // BatchClassify=true is read by RibbonPage.RegisterScript and becomes the page
                // component's BatchEdit flag.
                queryStringCollection.Add("BatchClassify", "true");
            }

            this.Redirect(queryStringCollection, url);
        }

        private IList<SPListItem> GetUploadedItems(SPList sourceList, SPFolder folder)
        {
            // uploadTime must be present and parseable, or DateTime.Parse throws. The value is
            // converted to the ISO 8601 form used in the query's DateTime comparison.
            string uploadTime =
                SPUtility.CreateISO8601DateTimeFromSystemDateTime(DateTime.Parse(this.Request.QueryString["uploadTime"]));

            SPQuery uploadedItemQuery = new SPQuery();
            uploadedItemQuery.Folder = folder;
            // Matches items whose Editor lookup ID is the current user, whose Modified is at or
            // after the upload time including the time part, and whose FSObjType is 0. The search
            // covers every subfolder below folder.
            uploadedItemQuery.ViewXml = string.Format(@"
                <View Scope='RecursiveAll'>
                  <Query><Where>
<And>
    <And>
        <Eq><FieldRef Name='Editor' LookupId='True'/><Value Type='Integer'>{0}</Value></Eq>
        <Geq><FieldRef Name='Modified' /><Value  Type='DateTime' IncludeTimeValue='true'>{1}</Value></Geq>
    </And>
    <Eq><FieldRef Name='FSObjType' /><Value Type='Integer'>0</Value></Eq>
</And>
                </Where></Query>
                </View>                  
                ",
                SPContext.Current.Web.CurrentUser.ID,
                uploadTime);

            IList<SPListItem> result = sourceList.GetItems(uploadedItemQuery).Cast<SPListItem>().ToList();

            // Reorders the results so that each item with a Folder comes first, followed by the
            // items whose file sits directly in that folder. The remaining items keep their query
            // order at the end.
            var folderItems = result.Where(item => item.Folder != null).ToList();
            IList<SPListItem> sortedResult = new List<SPListItem>();

            foreach (SPListItem item in folderItems)
            {
                sortedResult.Add(item);
                // Placed items are removed from result, so the final Union does not add them
                // again.
                result.Remove(item);

                var relatedItems = result.Where(i => i.File != null && i.File.ParentFolder.UniqueId == item.Folder.UniqueId).ToList();

                sortedResult = sortedResult.Union(relatedItems).ToList();

                foreach (var removingItem in relatedItems)
                {
                    result.Remove(removingItem);
                }
            }

            sortedResult = sortedResult.Union(result).ToList();

            return sortedResult;
        }

        private void Redirect(NameValueCollection queryStringCollection, string url)
        {
            string result = SPContext.Current.Web.Url + "/" + url;

            string q = "?" + queryStringCollection.ToString();
            result += q;

            // The true argument ends the response once the redirect is issued.
            this.Response.Redirect(result, true);
        }

        private void ClosePopup()
        {
            // Clears any buffered output, then ends the response after writing only the script
            // that commits the hosting dialog frame.
            this.Response.Clear();
            this.Response.Write("<script type='text/javascript'>window.frameElement.commitPopup();</script>");
            this.Response.Flush();
            this.Response.End();
        }
    }
}
