/*
 * Keeps approval answers in a hidden list on a SharePoint web and reads them back as
 * ApprovalParameter objects. The first read of ApprovalHistoryList looks the list up by title with
 * elevated rights and creates it with its columns if the lookup fails. The list is then cached on
 * the instance for later calls. GetApprovalItem reads an item's fields, and SaveApprovalResult
 * writes the outcome and handled flag back to a given item.
 */
namespace ElriFen.Workflow.Common
{
    using System;
    using ElriFen.SharePoint.Security;
    using Microsoft.SharePoint;
    using Model.Activities;

    public class ApprovalHistory
    {
        /// <summary>
        /// These names are used both as column names when the list is created and as field keys
        /// when items are read or written, so renaming one changes both sides.
        /// </summary>
        public static readonly string FieldTaskName = "TaskName";
        public static readonly string FieldWorkflowInstanceID = "WorkflowInstanceID";
        public static readonly string FieldBody = "Body";
        public static readonly string FieldExpectedDuration = "ExpectedDuration";

        public static readonly string FieldStartTime = "StartTime";
        public static readonly string FieldEndTime = "EndTime";

        public static readonly string FieldWebID = "WebID";
        public static readonly string FieldListID = "ListID";
        public static readonly string FieldItemID = "ItemID";

        public static readonly string FieldIsHandled = "IsHandled";
        public static readonly string FieldOutcome = "Outcome";
        public static readonly string FieldHandledMethod = "HandledMethod";

        public static readonly string FieldDescription = "Description";

        public static readonly string FieldSubject = "Subject";

        public static readonly string FieldApprovalOption = "ApprovalOption";

        public static readonly string ApprovalHistoryListName = "GarriRexWorkflowApprovalHistory";
        
        private SPWeb currentWeb;
        private SPList approvalHistoryList;

        /// <summary>
        /// Leaves currentWeb null, so EnsureList later falls back to the web of the current
        /// SPContext.
        /// </summary>
        public ApprovalHistory()
        { }

        public ApprovalHistory(SPWeb web)
        {
            this.currentWeb = web;
        }

        /// <summary>
        /// Built lazily and kept per instance, so one object resolves the list only once.
        /// </summary>
        public SPList ApprovalHistoryList
        {
            get
            {
                if (this.approvalHistoryList == null)
                {
                    this.approvalHistoryList = this.EnsureList(this.currentWeb);
                }
                return this.approvalHistoryList;
            }
        }
        public ApprovalParameter GetApprovalItem(int itemId)
        {
            // Reading the property creates the list on first use, even when the item ID is then
            // rejected.
            SPList list = this.ApprovalHistoryList;
            if (itemId < 0)
            {
                return null;
            }
            try
            {
                ApprovalParameter parameter = new ApprovalParameter();
                SPListItem item = this.ApprovalHistoryList.Items.GetItemById(itemId);
                parameter.Outcome = this.ConvertToString(item[FieldOutcome]);
                // The option is kept as text holding an integer, so a stored "2" becomes
                // (ApprovalOptions)2.
                parameter.ApprovalOption = (ApprovalOptions)int.Parse(item[FieldApprovalOption].ToString());
                parameter.Body = this.ConvertToString(item[FieldBody]);
                // An empty or missing flag counts as false; any other value goes to bool.Parse,
                // which accepts the lowercase "true" or "false" written by SaveApprovalResult.
                parameter.IsHandled = bool.Parse(string.IsNullOrEmpty(this.ConvertToString(item[FieldIsHandled])) ? "false" : item[FieldIsHandled].ToString());
                parameter.ListID = this.ConvertToString(item[FieldListID]);
                // ItemID is a text column, so its value is parsed here; an empty value gives an
                // empty string, which int.Parse rejects.
                parameter.ItemID = int.Parse(this.ConvertToString(item[FieldItemID]));
                return parameter;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// meetEvent becomes the IsHandled value, and the outcome is stored as the text of its
        /// ToString.
        /// </summary>
        public void SaveApprovalResult(ApprovalOutcome outcome, int itemId, bool meetEvent)
        {
            // The list is opened again under the elevated account, so an approver without write
            // rights on it can still save the answer.
            SPList historyList = ApprovalHistoryList;
            SecurityUtility.RunWithElevatedPrivileges(historyList.ParentWeb.Site.ID, historyList.ParentWeb.ID, historyList.ID, delegate(SPList list)
            {
                // Turned on only around the single item update and turned off again after it.
                list.ParentWeb.AllowUnsafeUpdates = true;
                SPListItem item = list.Items.GetItemById(itemId);
                item[FieldOutcome] = outcome.ToString();
                // Stored as lowercase text so GetApprovalItem can parse it back with bool.Parse.
                item[FieldIsHandled] = meetEvent.ToString().ToLower();
                item[FieldHandledMethod] = "mannul";
                item.Update();
                list.ParentWeb.AllowUnsafeUpdates = false;
            });
        }

        /// <summary>
        /// Opens a fresh site and web as the elevated account, finds or creates the list there, and
        /// passes only its ID back out of the delegate.
        /// </summary>
        private SPList EnsureList(SPWeb web)
        {
            SPWeb targetWeb = web;
            // Without a web from the constructor, the list is resolved on the current request's
            // web.
            if (targetWeb == null)
            {
                targetWeb = SPContext.Current.Web;
            }

            SPList targetList = null;
            Guid targetListId = Guid.Empty;
            SPSecurity.CodeToRunElevated elevatedFunction = delegate()
            {
                using (SPSite site = new SPSite(targetWeb.Site.ID))
                {
                    using (SPWeb elevatedWeb = site.OpenWeb(targetWeb.ID))
                    {
                        try
                        {
                            // The title indexer throws when no list has this title, and that throw
                            // is the signal to create it.
                            targetList = elevatedWeb.Lists[ApprovalHistoryListName];
                        }
                        catch (Exception)
                        {
                            targetList = this.CreateApprovalHistoryList(elevatedWeb);
                        }
                        // Only the ID leaves the delegate, because targetList belongs to
                        // elevatedWeb, which is disposed when the using block ends.
                        targetListId = targetList.ID;
                    }
                }
            };
            SPSecurity.RunWithElevatedPrivileges(elevatedFunction);
            // The list is taken from the caller's web, which stays open after the elevated site
            // and web are disposed.
            return targetWeb.Lists[targetListId];
        }

        /// <summary>
        /// Makes a hidden generic list with every history column as an optional field; the third
        /// Add argument is the required flag.
        /// </summary>
        private SPList CreateApprovalHistoryList(SPWeb elevatedWeb)
        {
            SPList approvalHistoryList = null;
            elevatedWeb.AllowUnsafeUpdates = true;
            SPListCollection listCollection = elevatedWeb.Lists;

            // The list is added by title, which is the same title EnsureList uses to find it.
            Guid listId = listCollection.Add(ApprovalHistoryListName, "ElriFen.Workflow ApprovalHistory List", SPListTemplateType.GenericList);

            approvalHistoryList = listCollection[listId];
            approvalHistoryList.Hidden = true;

            SPFieldCollection fields = approvalHistoryList.Fields;
            fields.Add(FieldTaskName, SPFieldType.Text, false);
            fields.Add(FieldWorkflowInstanceID, SPFieldType.Text, false);
            fields.Add(FieldBody, SPFieldType.Text, false);
            fields.Add(FieldExpectedDuration, SPFieldType.DateTime, false);

            fields.Add(FieldStartTime, SPFieldType.DateTime, false);
            fields.Add(FieldEndTime, SPFieldType.DateTime, false);

            fields.Add(FieldWebID, SPFieldType.Text, false);
            fields.Add(FieldListID, SPFieldType.Text, false);
            fields.Add(FieldItemID, SPFieldType.Text, false);

            fields.Add(FieldIsHandled, SPFieldType.Boolean, false);

            fields.Add(FieldOutcome, SPFieldType.Text, false);
            fields.Add(FieldHandledMethod, SPFieldType.Text, false);

            fields.Add(FieldDescription, SPFieldType.Note, false);

            fields.Add(FieldSubject, SPFieldType.Text, false);
            fields.Add(FieldApprovalOption, SPFieldType.Text, false);

            // Saves the Hidden flag and the new columns on the list.
            approvalHistoryList.Update();

            elevatedWeb.AllowUnsafeUpdates = false;
            return approvalHistoryList;
        }

        /// <summary>
        /// Maps a null field value to an empty string so callers can test with
        /// string.IsNullOrEmpty.
        /// </summary>
        private string ConvertToString(object value)
        {
            if (value != null)
            {
                return value.ToString();
            }
            return string.Empty;
        }
    }
}
