/*
 * Static helpers for batch editing in lists and libraries. Folder helpers run a recursive CAML
 * query that returns only the IDs of non-folder items. Control-tree helpers search or act on page
 * controls depth first. Field helpers decide whether a field counts as hidden or read-only across
 * content types, map fields to display-type names, and read or validate field control values.
 * Further helpers detect Internet Explorer versions, trim a ribbon button, and restart auto-start
 * workflows, removing an existing instance as the system account when needed.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Data;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.Utilities;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;


namespace ElriFen.ListManagement.BatchEdit
{
    /// <summary>
    /// Holds no instance state; the only shared value is the ribbon control ID that HideRibbonItem
    /// trims.
    /// </summary>
    public class BatchCheckinUtility
    {
        public static string MultiUploadRibbonButtonID = "Ribbon.Documents.New.AddDocument.Menu.Upload.UploadMultiple";

        /// <summary>
        /// Get items in the specified folder and nested folder
        /// </summary>
        /// <param name="sourceList"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static List<int> GetItemIdsInFolder(SPList sourceList, SPFolder folder)
        {
            List<int> idList = new List<int>();
            SPQuery query = new SPQuery();

            // Setting Folder limits the query to this folder; the Recursive scope in the view XML
            // then extends it into every subfolder.
            query.Folder = folder;

            // FSObjType 0 keeps items and files and drops folders, so only leaf item IDs come
            // back.
            query.ViewXml = @"
                <View Scope='Recursive'>
                  <Query>
                    <Where>
                        <Eq>
                            <FieldRef Name='FSObjType' />
                            <Value Type='Number'>0</Value>
                        </Eq>
                    </Where>
                  </Query>
                </View>                  
                ";
            // ID is the only view field, so column 0 of each returned row holds the item ID read
            // below.
            query.ViewFields = @"<FieldRef Name='ID' />";

            SPListItemCollectionPosition position = new SPListItemCollectionPosition(string.Empty);

            DataTable table = sourceList.GetDataTable(query, SPListGetDataTableOptions.None, out position);
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    // The cast unboxes the ID straight to int, which depends on the column holding
                    // an integer.
                    idList.Add((int)row[0]);
                }
            }
            return idList;
        }

        public static List<int> GetItemIdsInFolder(SPList sourceList, int[] folderIds)
        {
            List<int> idList = new List<int>();

            // One query runs per folder ID and the results are appended without de-duplication. If
            // folder 5 contains folder 8, passing both 5 and 8 lists the items under 8 twice.
            foreach (int folderId in folderIds)
            {
                SPQuery query = new SPQuery();
                // GetItemById throws for an ID that is not in the list, which ends the whole call.
                query.Folder = sourceList.GetItemById(folderId).Folder;
                query.ViewXml = @"
                <View Scope='Recursive'>
                  <Query>
                    <Where>
                        <Eq>
                            <FieldRef Name='FSObjType' />
                            <Value Type='Number'>0</Value>
                        </Eq>
                    </Where>
                  </Query>
                </View>                  
                ";
                query.ViewFields = @"<FieldRef Name='ID' />";

                SPListItemCollectionPosition position = new SPListItemCollectionPosition(string.Empty);

                DataTable table = sourceList.GetDataTable(query, SPListGetDataTableOptions.None, out position);
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        idList.Add((int)row[0]);
                    }
                }
            }


            return idList;
        }

        /// <summary>
        /// Get a folder object but null if the folder does not exist or is not a document library folder
        /// </summary>
        /// <param name="web"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static SPFolder GetFolder(SPWeb web, string url)
        {
            SPFolder folder = null;

            // A null or empty URL skips the lookup and returns null.
            if (!string.IsNullOrEmpty(url))
            {
                folder = web.GetFolder(url);

                // Rejects folders that do not exist, folders that belong to no list, and folders
                // without a backing list item.
                if (!folder.Exists || folder.ParentListId == Guid.Empty || folder.Item == null)
                {
                    folder = null;
                }
            }

            return folder;
        }

        /// <summary>
        /// Find a control recursivly satisfying given condition
        /// </summary>
        /// <param name="root"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static Control FindControlRecursivly(Control root, Predicate<Control> predicate)
        {
            // Depth first: each control is tested before its children, and the first match in
            // document order is returned. Null is returned when nothing matches.
            if (root != null)
            {
                foreach (Control control in root.Controls)
                {
                    if (predicate.Invoke(control))
                    {
                        return control;
                    }

                    Control nextControl = FindControlRecursivly(control, predicate);

                    if (nextControl != null)
                    {
                        return nextControl;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Walk through all controls and execute action against the control matching given condition
        /// </summary>
        /// <param name="root"></param>
        /// <param name="predicate"></param>
        /// <param name="action"></param>
        public static void WalkThroughControls(Control root, Predicate<Control> predicate, Action<Control> action)
        {
            if (root != null)
            {
                foreach (Control control in root.Controls)
                {
                    // A matching control gets the action, but its children are not visited. A
                    // matching panel's child controls are therefore never tested, even if they
                    // would match too.
                    if (predicate.Invoke(control))
                    {
                        action.Invoke(control);
                    }
                    else
                    {
                        WalkThroughControls(control, predicate, action);
                    }
                }
            }
        }

        public static void HideRibbonItem(Page page)
        {
            // When the page has no ribbon, the call does nothing.
            SPRibbon ribbon = SPRibbon.GetCurrent(page);
            if (ribbon != null)
            {
                ribbon.TrimById(MultiUploadRibbonButtonID);
            }
        }

        /// <summary>
        /// Returns false when the field has no parent list. With content types not allowed only
        /// the field's own flags count. Otherwise a field hidden or read-only in any list content type
        /// counts as hidden.
        /// </summary>
        public static bool IsHiddenOrReadOnlyField(SPField field)
        {
            bool isHidden = false;

            SPList list = field.ParentList;

            if (list != null)
            {
                // content types disabled
                if (!list.AllowContentTypes)
                {
                    isHidden = field.Hidden || field.ReadOnlyField;
                }
                else
                {
                    // With content types enabled, the field's own Hidden and ReadOnlyField flags
                    // are not consulted; only its copies inside the list content types decide.
                    isHidden = IsHiddenOrReadOnlyFieldInContentTypes(field, list.ContentTypes);
                }
            }

            return isHidden;
        }

        public static bool IsHiddenOrReadOnlyFieldInContentTypes(SPField field, SPContentTypeCollection contentTypes)
        {
            bool isHidden = false;

            // Returns true as soon as any content type holds the field flagged hidden or
            // read-only. A field in no content type returns false.
            for (int i = 0; i < contentTypes.Count; i++)
            {
                foreach (SPField f in contentTypes[i].Fields)
                {
                    if (f.Id.Equals(field.Id))
                    {
                        if (f.Hidden || f.ReadOnlyField)
                        {
                            isHidden = true;
                        }
                        // A field ID appears at most once in a content type, so the inner search
                        // stops at the first match.
                        break;
                    }
                }

                if (isHidden)
                {
                    break;
                }
            }

            return isHidden;
        }

        public static bool HasFieldControl(SPField field)
        {
            // A null rendering control means the field cannot be shown as an editable control.
            return field.FieldRenderingControl != null;
        }




        #region Field control value handler
        public static object GetFieldControlValue(BaseFieldControl fieldControl)
        {
            object value = null;

            // A full-HTML rich text field rendered by RichTextField has its value read from a
            // member named hiddenInput, fetched through ProjectGlobal.GetField.
            if (IsEnhancedRichTextField(fieldControl.Field)
                && fieldControl is RichTextField)
            {
                HtmlInputHidden hiddenInput = ProjectGlobal.GetField((RichTextField)fieldControl, "hiddenInput") as HtmlInputHidden;
                // If that member is missing or is not an HtmlInputHidden, the method returns null.
                if (hiddenInput != null)
                {
                    value = hiddenInput.Value;
                }
            }
            else if (fieldControl != null)
            {
                value = fieldControl.Value;
            }
            else
            {
                value = null;
            }
            return value;
        }
        #endregion

        public static bool IsEnhancedRichTextField(SPField field)
        {
            bool result = false;

            if (field is SPFieldMultiLineText)
            {
                // Only FullHtml mode counts as enhanced; plain or basic rich text does not.
                result = ((SPFieldMultiLineText)field).RichTextMode == SPRichTextMode.FullHtml;
            }

            return result;
        }

        public static SPField GetFieldByID(SPList list, Guid fieldID)
        {
            SPField field = null;

            try
            {
                // The Guid indexer throws when the list has no such field; the catch turns that
                // into a null result.
                field = list.Fields[fieldID];
            }
            catch (Exception ex)
            {
            }

            return field;
        }

        public static string GetDisplayType(SPField field)
        {
            string type = field.TypeAsString;

            // The result is an enum member name string, so callers compare strings rather than
            // enum values.
            string fieldDisplayType = Enum.GetName(typeof(FieldDisplayType), FieldDisplayType.Normal);

            // User fields are tested first because SPFieldUser derives from SPFieldLookup and
            // would otherwise be classed as a lookup. The target audiences field is matched by its
            // ID and also gets User.
            if (field is SPFieldUser || field.Id == ProjectGlobal.TargetAudiencesFieldID)
            {
                fieldDisplayType = Enum.GetName(typeof(FieldDisplayType), FieldDisplayType.User);
            }
            else if (type == "TaxonomyFieldType" || type == "TaxonomyFieldTypeMulti")
            {
                // Taxonomy fields are identified by type name and get the literal
                // "ManagedMetadata", which is not taken from the enum.
                fieldDisplayType = "ManagedMetadata";
            }
            else if (field is SPFieldLookup)
            {
                // A lookup allowing several values maps to MultipleLookup; any other lookup maps
                // to SingleLookup.
                if (((SPFieldLookup)field).AllowMultipleValues == true)
                { // SPFieldLookup.AllowMultipleValues
                    fieldDisplayType = Enum.GetName(typeof(FieldDisplayType), FieldDisplayType.MultipleLookup);
                }
                else
                {
                    fieldDisplayType = Enum.GetName(typeof(FieldDisplayType), FieldDisplayType.SingleLookup);
                }
            }
            else if (field is SPFieldMultiLineText)
            {
                // Only FullHtml multi-line text maps to RichText; other multi-line text maps to
                // Normal.
                if (((SPFieldMultiLineText)field).RichTextMode == SPRichTextMode.FullHtml)
                {
                    fieldDisplayType = Enum.GetName(typeof(FieldDisplayType), FieldDisplayType.RichText);
                }
                else
                {
                    fieldDisplayType = Enum.GetName(typeof(FieldDisplayType), FieldDisplayType.Normal);
                }
            }
            else if (type == "BusinessData")
            {
                // Business data fields also get a literal name that is not taken from the enum.
                fieldDisplayType = "BusinessData";
            }
            else
            {
                fieldDisplayType = Enum.GetName(typeof(FieldDisplayType), FieldDisplayType.Normal);
            }

            return fieldDisplayType;
        }

        public static FieldDescription CreateFieldDescription(SPList list, SPField field)
        {
            var fieldDescr = new FieldDescription
            {
                ListId = list.ID,
                FieldName = field.InternalName,
                ControlMode = SPControlMode.New
            };

            return fieldDescr;
        }


        public static void ValidateFieldControl(BaseFieldControl baseFieldControl, bool required)
        {
            // The validator children are collected before any validation runs.
            List<Control> validators = FormUtility.FindChildControls(baseFieldControl, IsIValidator);

            // DateTimeField does not get the control-level Validate call; only its child
            // validators run.
            if (!(baseFieldControl is DateTimeField)) baseFieldControl.Validate();

            foreach (Control c in validators)
            {
                IValidator iv = c as IValidator;

                if (iv != null)
                {
                    iv.Validate();

                    // Validation stops at the first failing validator, so later validators keep
                    // whatever state they had before.
                    if (!iv.IsValid)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reads only the stored IsValid results, so ValidateFieldControl, or some other
        /// validation, must already have run on this control.
        /// </summary>
        public static bool IsFieldControlValid(BaseFieldControl baseFieldControl)
        {
            bool valid = true;

            List<Control> validators = FormUtility.FindChildControls(baseFieldControl, IsIValidator);

            // The control's own result is checked first, and validator children are read only when
            // it is valid.
            valid = baseFieldControl.IsValid;



            if (valid)
            {
                foreach (Control c in validators)
                {
                    IValidator iv = c as IValidator;

                    valid = iv.IsValid;

                    if (!valid)
                    {
                        // The method stops at the first invalid validator; for example, with
                        // validators valid, invalid, valid it returns false after the second.
                        break;
                    }
                }
            }

            return valid;
        }

        internal static bool IsIValidator(Control control)
        {
            return control != null && control is IValidator;
        }

        #region IE Version check
        internal static bool IEVersion(HttpRequest req, out int majorVersion, out double minorVersion)
        {
            bool isIE = false;
            majorVersion = 0;
            minorVersion = 0;

            if (req != null)
            {
                HttpBrowserCapabilities bc = req.Browser;
                if (bc != null)
                {
                    // The browser counts as IE only when its type contains "IE" and it reports a
                    // Win32 platform. Otherwise both versions stay 0.
                    if (bc.Type.IndexOf("IE") >= 0 && bc.Win32)
                    {
                        majorVersion = bc.MajorVersion;
                        minorVersion = bc.MinorVersion;
                        isIE = true;
                    }
                }
            }
            return isIE;
        }
        public static bool IsIE55Up(HttpRequest req)
        {
            int majorVersion;
            double minorVersion;
            bool bResult = false;
            if (IEVersion(req, out majorVersion, out minorVersion))
            {
                // Version 5.5 passes because major is 5 and minor is 0.5 or more; 5.0 fails; any
                // version 6 or later passes whatever its minor number.
                bResult = (majorVersion >= 6) || (majorVersion >= 5 && minorVersion >= 0.5);
            }
            return bResult;
        }
        #endregion

        public static void ForceRunAssociatedWorkflows(SPListItem listItem)
        {
            // A null item returns without doing anything.
            if (listItem == null)
            {
                return;
            }
            SPSite currentSite = listItem.Web.Site;
            SPWeb currentWeb = listItem.Web;
            SPWorkflowManager wfManager = currentSite.WorkflowManager;
            SPList oList = listItem.ParentList;
            // The active instances are read once before the loop and reused for every association.
            SPWorkflowCollection wfCollection = wfManager.GetItemActiveWorkflows(listItem);
            foreach (SPWorkflowAssociation association in oList.WorkflowAssociations)
            {
                // skip autotitle workflow
                if (!association.Enabled || !association.AutoStartChange || association.Id == ProjectGlobal.AutoTitleWorkflowId)
                {
                    continue;
                }

                bool exists = false;
                SPWorkflow alreadyRunning = null;
                // A match on association ID means an instance already exists for this association,
                // so none is started for it unless the check below removes it.
                foreach (SPWorkflow wf in wfCollection)
                {
                    if (wf.AssociationId == association.Id)
                    {
                        alreadyRunning = wf;
                        // workflow is already start or workflow started is finished
                        exists = true;
                        break;
                    }
                }

                if (alreadyRunning != null && alreadyRunning.InternalState == (SPWorkflowState.NotStarted | SPWorkflowState.Running))
                {
                    // existing workflow in error status will not allow new workflow start until the old workflow is removed.
                    exists = false;
                    RemoveWorkflow(alreadyRunning);
                }

                if (!exists)
                {
                    // start a new workflow
                    wfManager.StartWorkflow(listItem, association, association.AssociationData, false);
                }
            }
        }

        private static void RemoveWorkflow(SPWorkflow targetWorkflow)
        {
            // SecurityUtility.RunWithSystemAccountPrivileges gives the delegate an SPSite for the
            // workflow's site, so the item and workflow are reopened from IDs rather than through
            // the caller's objects.
            SecurityUtility.RunWithSystemAccountPrivileges(targetWorkflow.SiteId, SPUrlZone.Default, delegate (SPSite delegateSite)
            {
                using (SPWeb delegateWeb = delegateSite.OpenWeb(targetWorkflow.WebId))
                {
                    // Lets the web accept changes during the removal without a form digest check.
                    delegateWeb.AllowUnsafeUpdates = true;

                    using (SPWorkflowManager workflowManager = delegateSite.WorkflowManager)
                    {
                        SPListItem item = delegateWeb.Lists.GetList(targetWorkflow.ListId, true)
                            .GetItemById(targetWorkflow.ParentItem.ID);

                        // The active instances are looked up again, and the one with the same
                        // association ID is removed, rather than removing the object that was
                        // passed in.
                        var workflows = workflowManager.GetItemActiveWorkflows(item);

                        SPWorkflow exsitingWorkflow = null;

                        // Normal workflow topping at the same item.
                        foreach (SPWorkflow wf in workflows)
                        {
                            if (wf.AssociationId == targetWorkflow.AssociationId)
                            {
                                exsitingWorkflow = wf;
                                break;
                            }
                        }

                        if (exsitingWorkflow != null)
                        {
                            // When no matching active instance is found, nothing is removed.
                            workflowManager.RemoveWorkflowFromListItem(exsitingWorkflow);
                        }
                    }
                }
            });
        }
    }
}
