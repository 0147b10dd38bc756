/*
 * Checks in a batch of documents from the current SharePoint document library. Item ids come from
 * the "items" query string, and the check-in options come from the page's form controls. OnLoad
 * caches the library and hides the version choice when minor versions are off. The OK click
 * validates the form digest, runs CheckinDocument and then NavigateAway. CheckinDocument checks in
 * each checked-out file, may route it, tallies each outcome in counters and can check successful
 * items out again; NavigateAway turns the tallies into one message that closes the dialog.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.ListManagement.Core.Utils;
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    public class CheckinPage : LayoutsPageBase
    {
        protected InputFormSection VersionSection;
        protected RadioButtonList CheckInTypeRadioButtonList;
        protected RadioButtonList CheckOutSwitchRadioButtonList;
        protected TextBox CommentTextBox;
        /// <summary>
        /// Set in OnLoad and read later for the library's versioning settings, so the current list
        /// must be a document library.
        /// </summary>
        private SPDocumentLibrary spDocList;
        /// <summary>
        /// Each counter is raised once per item for its outcome; NavigateAway reports only the
        /// counters above zero.
        /// </summary>
        private int dealingErrorCount;
        private int retainDealingCount;
        private int retainDealingErrorCount;
        private int nodealingCount;
        private int missingRequiredFieldsCount;
        /// <summary>
        /// Ids that were checked in and not routed; it drives both the success count and the
        /// optional re-checkout.
        /// </summary>
        private List<int> checkedInItemIds = new List<int>();

        protected override void OnLoad(EventArgs e)
        {
            RightsCheckMode = LayoutsPageBase.RightsCheckModes.None;
            base.OnLoad(e);
            this.spDocList = (SPContext.Current.List as SPDocumentLibrary);
            if (!this.spDocList.EnableMinorVersions)
            {
                // With this section hidden, CheckinDocument ignores the radio list and takes the
                // check-in type from the library's versioning settings.
                this.VersionSection.Visible = false;
            }
        }
        protected void OKButton_Click(object sender, EventArgs e)
        {
            // The digest is checked before any change is made. NavigateAway must run last because
            // it ends the response.
            SPUtility.ValidateFormDigest();
            this.CheckinDocument();
            this.NavigateAway();
        }
        private void CheckinDocument()
        {
            // Ids are separated by pipes, and empty entries are dropped, so "3|7||12" gives 3, 7
            // and 12. A missing or empty value changes nothing, and the dialog closes with an
            // empty message.
            string text = base.Request.QueryString["items"];
            if (!String.IsNullOrEmpty(text))
            {
                // If minor versions are on, the radio value is parsed by enum name. If only
                // versioning is on, MajorCheckIn is used. If neither is on, OverwriteCheckIn is
                // kept.
                SPCheckinType cType = SPCheckinType.OverwriteCheckIn;
                if (this.VersionSection.Visible)
                {
                    cType = (SPCheckinType)Enum.Parse(typeof(SPCheckinType), this.CheckInTypeRadioButtonList.SelectedValue);
                }
                else if (this.spDocList.EnableVersioning)
                {
                    cType = SPCheckinType.MajorCheckIn;
                }
                // The first option, at index 0, means the user wants each file checked out again
                // after its check-in.
                bool keepCheckedOut = this.CheckOutSwitchRadioButtonList.SelectedIndex == 0;
                string comments = this.CommentTextBox.Text;
                string[] itemIdValues = text.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < itemIdValues.Length; i++)
                {
                    string value = itemIdValues[i];
                    int itemId = Convert.ToInt32(value);
                    SPListItem item = null;
                    try
                    {
                        // An unknown id throws ArgumentException and is counted as an error; item
                        // stays null and the id is skipped.
                        item = SPContext.Current.List.GetItemById(itemId);
                    }
                    catch (ArgumentException)
                    {
                        this.dealingErrorCount++;
                    }
                    if (item != null)
                    {
                        // Items that lack required fields are not checked in. NavigateAway adds a
                        // platform message for them instead of a count.
                        if (!item.MissingRequiredFields)
                        {
                            SPFile file = item.File;
                            // A file that is not checked out, or an item with no file, is counted
                            // as having nothing to check in.
                            if (file != null && file.CheckOutType != SPFile.SPCheckOutType.None)
                            {
                                try
                                {
                                    // Major and minor check-ins pass the chosen type straight
                                    // through. Any other type, apart from overwrite, uses the
                                    // plain CheckIn.
                                    if (cType == SPCheckinType.MinorCheckIn || cType == SPCheckinType.MajorCheckIn)
                                    {
                                        CheckinPage.CheckinFile(file, comments, cType);
                                    }
                                    else if (cType == SPCheckinType.OverwriteCheckIn)
                                    {
                                        // Without any versioning, an overwrite is a plain
                                        // check-in. Otherwise it is allowed only for the user who
                                        // holds the checkout; the exception thrown below is caught
                                        // and counted as an error.
                                        if (!this.spDocList.EnableMinorVersions && !this.spDocList.EnableVersioning)
                                        {
                                            CheckinPage.CheckinFile(file, comments);
                                        }
                                        else
                                        {
                                            // The checkout user field is parsed into a user, and
                                            // its login is compared with the current user's. An
                                            // anonymous user yields an empty string, which never
                                            // matches.
                                            SPFieldUserValue checkoutUser = new SPFieldUserValue(base.Web, Convert.ToString(item[SPBuiltInFieldId.CheckoutUser]));
                                            string currentLoginName = CheckinPage.GetCurrentLoginName(base.Web);
                                            if (checkoutUser.User.LoginName == currentLoginName)
                                            {
                                                CheckinPage.CheckinFile(file, comments, cType);
                                            }
                                            else
                                            {
                                                throw new Exception("Only the user check out this document could overwrite check in the document");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        CheckinPage.CheckinFile(file, comments);
                                    }
                                    bool routed = false;
                                    // Routing is tried only for the plain document library
                                    // template on farms that are not SharePoint Foundation. A
                                    // routed item is left out of checkedInItemIds, so it is
                                    // neither counted as a success nor checked out again.
                                    if (item.ParentList.BaseTemplate == SPListTemplateType.DocumentLibrary && !ServerUtility.IsSharePointFoundation(item.ParentList.ParentWeb.Site.WebApplication.Farm))
                                    {
                                        routed = ProjectGlobal.RouteFileToFinalLocation(item);
                                    }
                                    if (!routed)
                                    {
                                        this.checkedInItemIds.Add(itemId);
                                    }
                                }
                                catch (Exception)
                                {
                                    // Any failure in the check-in or the routing counts the item
                                    // as an error, and the loop goes on with the next id.
                                    this.dealingErrorCount++;
                                }
                            }
                            else
                            {
                                this.nodealingCount++;
                            }
                        }
                        else
                        {
                            this.missingRequiredFieldsCount++;
                        }
                    }
                }
                // Items are checked out again only if at least one succeeded and the user chose to
                // keep them checked out.
                if (this.checkedInItemIds.Count > 0 & keepCheckedOut)
                {
                    this.CheckOutItems(this.checkedInItemIds);
                }
            }
        }
        /// <summary>
        /// Each id is fetched again. Any exception is swallowed per item, so one failure does not
        /// stop the rest; successes and failures are tallied separately.
        /// </summary>
        private void CheckOutItems(List<int> successfulCheckInItemIDs)
        {
            foreach (int itemId in successfulCheckInItemIDs)
            {
                try
                {
                    SPFile file = SPContext.Current.List.GetItemById(itemId).File;
                    // An offline checkout type uses the local checkout overload with no
                    // last-modified value; any other type uses a plain checkout.
                    if (file.CheckOutType == SPFile.SPCheckOutType.Offline)
                    {
                        file.CheckOut(true, null);
                    }
                    else
                    {
                        file.CheckOut();
                    }
                    this.retainDealingCount++;
                }
                catch
                {
                    this.retainDealingErrorCount++;
                }
            }
        }
        /// <summary>
        /// AllowUnsafeUpdates is raised only for the duration of the CheckIn call and is set back
        /// to false afterwards. The two-argument overload below does the same.
        /// </summary>
        internal static void CheckinFile(SPFile item, string comments, SPCheckinType checkinType)
        {
            item.Web.AllowUnsafeUpdates = true;
            item.CheckIn(comments, checkinType);
            item.Web.AllowUnsafeUpdates = false;
        }
        internal static void CheckinFile(SPFile item, string comments)
        {
            item.Web.AllowUnsafeUpdates = true;
            item.CheckIn(comments);
            item.Web.AllowUnsafeUpdates = false;
        }
        private static string GetCurrentLoginName(SPWeb web)
        {
            // Returns an empty string when the web has no current user.
            string result = string.Empty;
            if (web.CurrentUser != null)
            {
                result = web.CurrentUser.LoginName;
            }
            return result;
        }
        private void NavigateAway()
        {
            // Parts are added in a fixed order, joined by a single space, and each appears only
            // when its count is non-zero. For example, 2 successes and 1 error give the success
            // text, a space, then the failure text.
            string text = string.Empty;
            if (this.checkedInItemIds.Count > 0)
            {
                text = string.Format(Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.CheckInPage_Dealing_Success, this.checkedInItemIds.Count.ToString());
            }
            if (this.dealingErrorCount > 0)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    text += " ";
                }
                text += string.Format(Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.CheckInPage_Dealing_Fail, this.dealingErrorCount.ToString());
            }
            if (this.retainDealingCount > 0)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    text += " ";
                }
                text += string.Format(Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.CheckInPage_RetainCheckOut_Success, this.retainDealingCount.ToString());
            }
            if (this.retainDealingErrorCount > 0)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    text += " ";
                }
                text += string.Format(Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.CheckInPage_RetainCheckOut_Fail, this.retainDealingErrorCount.ToString());
            }
            if (this.nodealingCount > 0)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    text += " ";
                }
                text += string.Format(Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.CheckInPage_NoItemCheckIn_CountMessage, this.nodealingCount.ToString());
            }
            if (this.missingRequiredFieldsCount > 0)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    text += " ";
                }
                text += SPResource.GetString("CheckInWithMissingFields");
            }
            // The text is encoded as an ECMAScript string literal before it is placed inside
            // single quotes. The script sets the parent's notifier flag and commits the popup with
            // the message. Flush and End then stop any further page processing.
            base.Context.Response.Write(string.Format("<script type='text/javascript'>window.parent.notifier = true; window.frameElement.commitPopup('{0}');</script>", SPHttpUtility.EcmaScriptStringLiteralEncode(text)));
            base.Context.Response.Flush();
            base.Context.Response.End();
        }
    }
}
