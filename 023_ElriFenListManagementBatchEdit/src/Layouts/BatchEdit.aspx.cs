/*
 * Serves the batch-edit page for several list items at once. It resolves the target item IDs from
 * the query string or the current folder and checks out files when the list requires it. On OK it
 * builds one of four edit actions from the form values, runs it against an operation status and
 * redirects to a progress page. TotalItemCount fills the shared itemsid list as a side effect, so
 * it must be read before CheckedOutAllFiles walks that list. The Save override routes the ribbon
 * save through the same OK handler, and OnPreRender re-posts the items and folders values as
 * hidden fields.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using ElriFen.ListManagement.BatchEdit.Action;
using ElriFen.ListManagement.BatchEdit.Model;
using ElriFen.ListManagement.BatchEdit.WebControls;
using ElriFen.ListManagement.Core.Status;
using ElriFen.ListManagement.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ServerUtility = ElriFen.ListManagement.Core.Utils.ServerUtility;

namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    public class BatchEdit : RibbonPage
    {
        /// <summary>
        /// Selected items minus those whose check-out threw an exception in CheckedOutAllFiles;
        /// zero sends the user to the summary page.
        /// </summary>
        protected int currentItemsCount = 0;
        /// <summary>
        /// Taken from the edit form in GetAction and handed to whichever action is built.
        /// </summary>
        private bool changeContentType;

        #region Properties

        /// <summary>
        /// Item IDs the page works on, filled only by the TotalItemCount getter and then walked by
        /// CheckedOutAllFiles.
        /// </summary>
        protected List<int> itemsid = new List<int>();


        /// <summary>
        /// Cache for TotalItemCount; it is null until the first read, so the IDs are gathered at
        /// most once per request.
        /// </summary>
        private int? totalItemCount;

        protected int TotalItemCount
        {
            get
            {
                if (!totalItemCount.HasValue)
                {
                    // With ClassifyAll=true every item in the folder given by the context's
                    // RootFolderUrl is taken, and itemsid is replaced rather than appended to.
                    if (this.Request.QueryString["ClassifyAll"] == "true")
                    {
                        itemsid = BatchCheckinUtility.GetItemIdsInFolder(SPContext.Current.List, BatchCheckinUtility.GetFolder(SPContext.Current.Web, SPContext.Current.RootFolderUrl));
                        totalItemCount = itemsid.Count;
                    }
                    else
                    {
                        // Otherwise the items parameter must be present; it holds IDs joined by
                        // '|', and empty pieces such as a trailing separator are dropped. Each
                        // piece must parse as an integer or Convert.ToInt32 throws.
                        string[] itemIds = this.Request["items"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        string[] folderIds = string.IsNullOrEmpty(this.Request["folders"]) ? null : this.Request["folders"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                        List<int> itemIdList = Array.ConvertAll(itemIds, Convert.ToInt32).ToList();
                        if (folderIds != null && folderIds.Length > 0)
                        {
                            List<int> folderIdList = Array.ConvertAll(folderIds, Convert.ToInt32).ToList();
                            // Union merges the selected IDs with those inside the selected folders
                            // and drops duplicates, for example items 3|5| and folder 7 holding
                            // items 5 and 9 give 3, 5, 9, a count of three.
                            itemIdList = itemIdList.Union(BatchCheckinUtility.GetItemIdsInFolder(SPContext.Current.List, folderIdList.ToArray())).ToList();
                        }
                        totalItemCount = itemIdList.Count;
                        // Unlike the ClassifyAll branch, these IDs are added to whatever itemsid
                        // already holds.
                        this.itemsid.AddRange(itemIdList);
                    }
                }
                return totalItemCount.Value;
            }
        }
        #endregion


        #region Event

        #region Controls

        protected string labFormTitle;

        protected CssRegistration CssRegistration1;
        protected ScriptLink ScriptLink2;
        protected ScriptLink ScriptLink11;
        protected ScriptLink ScriptLink1;
        protected System.Web.UI.WebControls.HiddenField hfManualFields;
        protected System.Web.UI.WebControls.HiddenField hfAppendOnFields;
        protected System.Web.UI.WebControls.HiddenField hfMappedFields;
        protected HtmlGenericControl divStep1;
        protected BatchEditForm PropertyEditForm;
        protected System.Web.UI.WebControls.Literal CheckInDes;
        protected HtmlInputCheckBox CheckIn;
        protected System.Web.UI.WebControls.Literal CBIsCheckInInfor;
        protected HtmlTableRow checkin1;
        protected System.Web.UI.WebControls.Literal Literal1;
        protected System.Web.UI.WebControls.Literal Literal5;
        protected System.Web.UI.WebControls.RadioButtonList CheckInTypeRadioButtonList;
        protected HtmlTableRow checkin2;
        protected System.Web.UI.WebControls.Literal Literal2;
        protected System.Web.UI.WebControls.Literal Literal4;
        protected System.Web.UI.WebControls.RadioButtonList CheckOutSwitchRadioButtonList;
        protected HtmlTableRow checkin3;
        protected System.Web.UI.WebControls.Literal Literal3;
        protected System.Web.UI.WebControls.Literal Literal6;
        protected System.Web.UI.WebControls.TextBox CheckInComment;
        protected System.Web.UI.WebControls.Label Message;
        protected System.Web.UI.WebControls.Button OKButton;
        protected System.Web.UI.WebControls.Button CancelButton;

        protected void OKButton_Click(object sender, EventArgs e)
        {
            // Only a valid form leads to an action; otherwise the form's RemoveValidation is
            // called and nothing is run on this postback.
            if (PropertyEditForm.Validate())
            {
                OperationStatus status = CreateStatus();
                EditItemAction action = GetAction();
                // The status Id is passed to the progress page in the statusId parameter below.
                action.Execute(status);

                // IsDlg is 1 in dialog mode and 0 otherwise; isEmptyFolder is always false on this
                // path.
                var redierctUrl = string.Format(@"{0}/_layouts/15/ElriFen.ListManagement.BatchEdit/ProgressPage.aspx?IsDlg={1}&isEmptyFolder=false&statusId=" + status.Id.ToString(), SPContext.Current.Web.Url, IsDialogMode ? "1" : "0");
                Response.Redirect(redierctUrl);
            }
            else
            {
                PropertyEditForm.RemoveValidation();
            }
        }
        #endregion

        protected override void Save()
        {
            base.Save();
            // A ribbon save goes through the same validation, action and redirect as the OK
            // button.
            OKButton_Click(this, new EventArgs());
        }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            HiddenSaveNext = true;
            labFormTitle = @Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_BatchEdit_Title;
            Title = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_BatchEdit_Title;
            // With ClassifyAll=true the edit-all title replaces the batch-edit title set just
            // above.
            if (!string.IsNullOrEmpty(this.Request.QueryString["ClassifyAll"]) && this.Request.QueryString["ClassifyAll"] == "true")
            {
                labFormTitle = @Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.SelectActionPage_EditAll_Title; Title = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.SelectActionPage_EditAll_Title;
            }


            // Counting, check-out and the check-in row setup run only on the first request; later
            // postbacks keep their control state.
            if (!IsPostBack)
            {
                var totalCount = this.TotalItemCount;
                OperationStatus status = CreateStatus();
                int checkoutFileCount = CheckedOutAllFiles(status);
                // Example: 10 items with 2 failed check-outs leave 8; when there are no items, or
                // every check-out fails, the count is zero.
                currentItemsCount = totalCount - checkoutFileCount;
                if (currentItemsCount == 0)
                {
                    string errorUrl = string.Format(@"{0}/_layouts/15/ElriFen.ListManagement.BatchEdit/ResultSummaryPage.aspx?IsDlg=1&isEmptyFolder=true", SPContext.Current.Web.Url);
                    // Response.Redirect ends the response here, so nothing below runs for an empty
                    // selection.
                    Response.Redirect(errorUrl);
                }

                // The list setting CheckInShow decides whether the three check-in rows are shown;
                // when they are shown, check-in starts ticked.
                if (!CustomListUtility.GetMetadataListSetting(SPContext.Current.List, "CheckInShow"))
                {
                    this.checkin1.Attributes.Add("style", "display:none;");
                    this.checkin2.Attributes.Add("style", "display:none;");
                    this.checkin3.Attributes.Add("style", "display:none;");
                }
                else
                {
                    CheckIn.Checked = true;
                }
            }
            // Radio labels and click handlers are set on every request, because attributes added
            // to list items in code aren't kept in view state.
            RadioTextAndEvent();

            // Only with both major and minor versions does the check-in box toggle all three rows;
            // otherwise the first row is hidden and the handler gets only rows 2 and 3.
            if (SPContext.Current.List.EnableVersioning && SPContext.Current.List.EnableMinorVersions)
            {
                CheckIn.Attributes.Add("onclick", "checkin_onclick('1,2,3')");
            }
            else
            {
                this.checkin1.Attributes.Add("style", "display:none;");
                CheckIn.Attributes.Add("onclick", "checkin_onclick('2,3')");
            }
            // A routing warning is added only for document libraries on farms that aren't
            // SharePoint Foundation.
            if (SPContext.Current.List.BaseTemplate == SPListTemplateType.DocumentLibrary && !ServerUtility.IsSharePointFoundation(SPContext.Current.Site.WebApplication.Farm))
            {
                ProjectGlobal.AddRoutingWarningOnPage(SPContext.Current.List, this);
            }
        }

        /// <summary>
        /// Checks out every file in itemsid that nobody has checked out, but only when the list's
        /// PropertiesXml holds RequireCheckout="True", and returns how many items threw during
        /// this; lists without that setting return 0.
        /// </summary>
        private int CheckedOutAllFiles(Core.Status.OperationStatus status)
        {
            bool hasChanged = true;
            int errorNumber = 0;
            var showChangedInfo = false;
            if (SPContext.Current.List.PropertiesXml.IndexOf("RequireCheckout=\"True\"") > 0)
            {
                // Unsafe updates are allowed because the check-outs write during a GET, and
                // CatchAccessDeniedException is turned off so an access-denied failure reaches the
                // catch below as an exception; both settings are reset after the loop.
                SPContext.Current.Web.AllowUnsafeUpdates = true;
                var orginalState = SPSecurity.CatchAccessDeniedException;
                SPSecurity.CatchAccessDeniedException = false;
                foreach (int id in itemsid)
                {
                    var item = SPContext.Current.List.GetItemById(id);
                    try
                    {
                        // Files already checked out by anyone are left alone and aren't counted as
                        // errors.
                        if (item.File.CheckedOutByUser == null)
                        {
                            // Files whose CheckOutType is Offline use the overload taking true and
                            // null; all others use the plain check-out.
                            if (item.File.CheckOutType == SPFile.SPCheckOutType.Offline)
                            {
                                item.File.CheckOut(true, null);
                            }
                            else
                            {
                                item.File.CheckOut();
                            }
                            // Since hasChanged is set to true once, this flips the flag on the
                            // first successful check-out.
                            showChangedInfo |= hasChanged;
                        }


                    }
                    catch (System.Exception)
                    {
                        // Any failure, including access denied, only counts the item and moves on
                        // to the next one.
                        errorNumber++;
                    }

                }
                SPSecurity.CatchAccessDeniedException = orginalState;
                SPContext.Current.Web.AllowUnsafeUpdates = false;
                if (showChangedInfo)
                {
                    // When at least one file was checked out here, the parent window's
                    // dialogstatus is set to 'closed' in script.
                    ClientScript.RegisterStartupScript(GetType(), ClientID + "dialogstatus", "window.parent.dialogstatus = 'closed';", true);
                }
            }
            return errorNumber;
        }

        /// <summary>
        /// True when the first option of the check-out switch is chosen.
        /// </summary>
        private bool RetainCheckedout
        {
            get
            {
                return CheckOutSwitchRadioButtonList.SelectedIndex == 0;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            HideActionGroup();
            // The items and folders values are re-posted as hidden fields so that on postback
            // Request[...] still finds them, since that indexer also searches the posted form.
            ClientScript.RegisterHiddenField("items", this.Request["items"]);
            ClientScript.RegisterHiddenField("folders", this.Request["folders"]);
        }

        /// <summary>
        /// Expects at least three items in the check-in type list, in the order minor, major,
        /// overwrite minor; choosing major disables the check-out switch, matching GetAction, which
        /// never retains check-out for MajorCheckIn.
        /// </summary>
        protected void RadioTextAndEvent()
        {
            CheckInTypeRadioButtonList.Items[0].Text = @Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_VersionSection_MinorVersion;
            CheckInTypeRadioButtonList.Items[1].Text = @Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_VersionSection_MajorVersion;
            CheckInTypeRadioButtonList.Items[2].Text = @Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_VersionSection_OverwriteMinor;

            CheckInTypeRadioButtonList.Items[0].Attributes.Add("onclick", "enableCheckOutSwitchRadioButtonList()");
            CheckInTypeRadioButtonList.Items[1].Attributes.Add("onclick", "diableCheckOutSwitchRadioButtonList()");
            CheckInTypeRadioButtonList.Items[2].Attributes.Add("onclick", "enableCheckOutSwitchRadioButtonList()");
        }
        /// <summary>
        /// Builds one of four actions from two choices: ClassifyAll=true picks the
        /// edit-all-in-folder actions, otherwise the selected-item ones, and a ticked CheckIn picks
        /// the variant that also checks in using CheckInArgs.
        /// </summary>
        private EditItemAction GetAction()
        {
            EditItemAction action = null;
            ContentTypeProperties contentTypeProperties = new ContentTypeProperties(PropertyEditForm.CurrentContentTypeID);
            Dictionary<string, string> mappingColumns = new Dictionary<string, string>();
            Dictionary<string, bool> terms;
            // CollectFieldValues returns the field values and also fills mappingColumns and the
            // terms map, both of which are passed on to the action.
            contentTypeProperties.FieldValues = PropertyEditForm.CollectFieldValues(ref mappingColumns, out terms);

            contentTypeProperties.MappingColumns = mappingColumns;
            contentTypeProperties.AppendingColumns = PropertyEditForm.AppendingColumns;
            this.changeContentType = PropertyEditForm.ChangeContentType;

            if (this.Request.QueryString["ClassifyAll"] == "true")
            {
                if (CheckIn.Checked)
                {
                    CheckInArgs args = new CheckInArgs();
                    args.Comment = CheckInComment.Text;
                    // SelectedValue must be a name or number of SPCheckinType, or Enum.Parse
                    // throws.
                    args.CheckInType = (SPCheckinType)Enum.Parse(typeof(SPCheckinType), CheckInTypeRadioButtonList.SelectedValue);
                    // Example: MajorCheckIn gives false even when the first switch option is
                    // chosen, while MinorCheckIn with the first option gives true.
                    args.RetainCheckedout = args.CheckInType != SPCheckinType.MajorCheckIn && CheckOutSwitchRadioButtonList.SelectedIndex == 0;
                    action = new EditAllItemsInCurrentFolderAndCheckInAction(this.Request, contentTypeProperties, SPContext.Current.List, terms, args, this.changeContentType);
                }
                else
                {
                    action = new EditAllItemInCurrentFolderAction(this.Request, contentTypeProperties, SPContext.Current.List, terms, this.changeContentType);
                }
            }
            else
            {
                if (CheckIn.Checked)
                {
                    CheckInArgs args = new CheckInArgs();
                    args.Comment = CheckInComment.Text;
                    args.CheckInType = (SPCheckinType)Enum.Parse(typeof(SPCheckinType), CheckInTypeRadioButtonList.SelectedValue);
                    args.RetainCheckedout = args.CheckInType != SPCheckinType.MajorCheckIn && CheckOutSwitchRadioButtonList.SelectedIndex == 0;
                    action = new EditSelectedItemAndCheckInAction(this.Request, contentTypeProperties, SPContext.Current.List, terms, args, this.changeContentType);
                }
                else
                {
                    action = new EditSelectedItemAction(this.Request, contentTypeProperties, SPContext.Current.List, terms, this.changeContentType);
                }
            }
            return action;
        }
        #endregion
    }
}
