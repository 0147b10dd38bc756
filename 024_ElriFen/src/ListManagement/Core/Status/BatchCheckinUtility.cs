/*
 * Helper routines for list, folder, control-tree, field and browser checks used by the batch
 * check-in features, plus elevated removal of a workflow from a list item. The folder-ID queries
 * turn a folder into the IDs of every item beneath it, and callers such as IsAllItemsCheckedOut
 * merge these with IDs chosen directly. The control walkers and validator helpers work on a page's
 * control tree: ValidateFieldControl runs validation, and IsFieldControlValid reads the results
 * afterwards. None of the methods keep state between calls.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ElriFen.ListManagement.Core.Status
{
    public class BatchCheckinUtility
    {
        /// <summary>
        /// Ribbon command ID of the upload-multiple-documents menu entry, exposed for other code to
        /// match against.
        /// </summary>
        public static string MultiUploadRibbonButtonID = "Ribbon.Documents.New.AddDocument.Menu.Upload.UploadMultiple";

        /// <summary>
        /// Returns the IDs of the items anywhere under the folder. The 'Recursive' scope goes into
        /// subfolders but leaves the folder items themselves out. Only the ID field is requested,
        /// so column 0 of each row is the ID. A null table gives an empty list.
        /// </summary>
        public static List<int> GetItemIdsInFolder(SPList sourceList, SPFolder folder)
        {
            List<int> itemIDs = new List<int>();
            var query = new SPQuery()
            {
                Folder = folder,
                ViewXml = @"
                <View Scope='Recursive'>
                  <Query>
                  </Query>
                </View>                  
                ",
                ViewFields = "<FieldRef Name='ID' />"
            };
            // This value is only a placeholder: GetDataTable overwrites it through the out
            // parameter, and it is not read afterwards.
            SPListItemCollectionPosition itemCollectionPosition = new SPListItemCollectionPosition(string.Empty);

            DataTable table = sourceList.GetDataTable(query, SPListGetDataTableOptions.None, out itemCollectionPosition);
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    itemIDs.Add((int)row[0]);
                }
            }
            return itemIDs;
        }

        /// <summary>
        /// Runs the same recursive query once per folder list-item ID and appends the results.
        /// Nested folders give duplicate IDs: passing folders 4 and 7, where 7 lies inside 4, adds
        /// 7's items twice. IsAllItemsCheckedOut removes these duplicates with Union.
        /// </summary>
        public static List<int> GetItemIdsInFolder(SPList sourceList, int[] folderIds)
        {
            List<int> itemIDs = new List<int>();
            foreach (int id in folderIds)
            {
                var query = new SPQuery()
                {
                    Folder = sourceList.GetItemById(id).Folder,
                    ViewXml = @"
                <View Scope='Recursive'>
                  <Query>
                  </Query>
                </View>                  
                ",
                    ViewFields = "<FieldRef Name='ID' />"
                };
                SPListItemCollectionPosition itemCollectionPosition = new SPListItemCollectionPosition(string.Empty);

                DataTable table = sourceList.GetDataTable(query, SPListGetDataTableOptions.None, out itemCollectionPosition);
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        itemIDs.Add((int)row[0]);
                    }
                }
            }
            return itemIDs;
        }

        /// <summary>
        /// Returns null for an empty URL, for a folder that does not exist, for one not inside a
        /// list, and for one with no backing list item, such as a list's root folder. Callers get a
        /// folder only when it has an item they can act on.
        /// </summary>
        public static SPFolder GetFolder(SPWeb web, string url)
        {
            SPFolder folder = null;
            if (!string.IsNullOrEmpty(url))
            {
                folder = web.GetFolder(url);
                if (!folder.Exists || folder.ParentListId == Guid.Empty || folder.Item == null)
                    folder = null;
            }
            return folder;
        }

        /// <summary>
        /// Depth-first, pre-order search. Each child is tested before its own children, so the
        /// first match in tree order wins. The root itself is never tested. A null root gives null.
        /// </summary>
        public static System.Web.UI.Control FindControlRecursivly(System.Web.UI.Control root, Predicate<System.Web.UI.Control> predicate)
        {
            if (root != null)
            {
                foreach (System.Web.UI.Control ctrl in root.Controls)
                {
                    if (predicate(ctrl)) return ctrl;

                    Control target = FindControlRecursivly(ctrl, predicate);
                    if (target != null)
                        return target;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike FindControlRecursivly, this visits every match, not only the first. When a
        /// control matches, the action runs on it and its children are not visited. Non-matching
        /// controls are descended into. The root itself is never tested.
        /// </summary>
        public static void WalkThroughControls(System.Web.UI.Control root, Predicate<System.Web.UI.Control> predicate, Action<System.Web.UI.Control> action)
        {
            if (root != null)
            {
                foreach (System.Web.UI.Control ctrl in root.Controls)
                {
                    if (predicate(ctrl))
                        action(ctrl);
                    else
                        BatchCheckinUtility.WalkThroughControls(ctrl, predicate, action);
                }
            }
        }

        /// <summary>
        /// With content types disabled, the field's own Hidden and ReadOnly flags decide; otherwise
        /// the list's content types are consulted. A field with no parent list counts as visible
        /// and editable.
        /// </summary>
        public static bool IsHiddenOrReadOnlyField(SPField field)
        {
            bool result = false;
            SPList parentList = field.ParentList;
            if (parentList != null)
            {
                if (!parentList.AllowContentTypes)
                {
                    result = (field.Hidden || field.ReadOnlyField);
                }
                else
                {
                    result = IsHiddenOrReadOnlyFieldInContentTypes(field, parentList.ContentTypes);
                }
            }
            return result;
        }

        /// <summary>
        /// Content types are scanned in order. Within each one, only the first field with the same
        /// ID is checked before the inner loop stops. The result is true as soon as any content
        /// type marks the field hidden or read-only. For example, Title visible in Document but
        /// hidden in Folder gives true. A field that appears in no content type gives false.
        /// </summary>
        public static bool IsHiddenOrReadOnlyFieldInContentTypes(SPField field, SPContentTypeCollection contentTypes)
        {
            bool result = false;
            for (int i = 0; i < contentTypes.Count; i++)
            {
                foreach (SPField fieldInContentType in contentTypes[i].Fields)
                {
                    if (fieldInContentType.Id.Equals(field.Id))
                    {
                        if (fieldInContentType.Hidden || fieldInContentType.ReadOnlyField)
                        {
                            result = true;
                        }
                        break;
                    }
                }
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        public static bool HasFieldControl(SPField field)
        {
            return field.FieldRenderingControl != null;
        }

        /// <summary>
        /// Only multi-line text fields in FullHtml mode count. Plain or other rich-text modes give
        /// false.
        /// </summary>
        public static bool IsEnhancedRichTextField(SPField field)
        {
            bool result = false;
            if (field is SPFieldMultiLineText)
            {
                result = (((field as SPFieldMultiLineText).RichTextMode) == SPRichTextMode.FullHtml);
            }
            return result;
        }

        /// <summary>
        /// Any exception from the indexer, for example when the ID is not in the list, is
        /// swallowed, and null is returned.
        /// </summary>
        public static SPField GetFieldByID(SPList list, Guid fieldID)
        {
            SPField field = null;
            try
            {
                field = list.Fields[fieldID];
            }
            catch (Exception)
            {
            }

            return field;
        }

        /// <summary>
        /// The description always targets the new-item form mode, whatever mode the caller is in.
        /// </summary>
        public static FieldDescription CreateFieldDescription(SPList list, SPField field)
        {
            FieldDescription des = new FieldDescription();
            des.ListId = list.ID;
            des.FieldName = field.InternalName;
            des.ControlMode = SPControlMode.New;

            return des;
        }

        internal static bool IsIValidator(System.Web.UI.Control control)
        {
            return control != null && control is IValidator;
        }

        /// <summary>
        /// Child validators are gathered first. A required DateTimeField is judged only on whether
        /// its Value is null, and its own Validate is skipped. Every other control runs Validate.
        /// Each child validator is then validated as well. Call this before IsFieldControlValid,
        /// which only reads the flags set here.
        /// </summary>
        public static void ValidateFieldControl(BaseFieldControl baseFieldControl, bool required)
        {
            List<Control> list = new List<Control>();
            list = FormUtility.FindChildControls(baseFieldControl, new FormUtility.ControlMatch(IsIValidator));
            if ((baseFieldControl is DateTimeField) && required)
            {
                if (baseFieldControl.Value == null)
                {
                    baseFieldControl.IsValid = false;
                }
            }
            else
            {
                baseFieldControl.Validate();
            }
            foreach (Control control in list)
            {
                if (control is IValidator)
                {
                    (control as IValidator).Validate();
                }
            }
        }

        /// <summary>
        /// Returns false if the field control is invalid or if any child validator is invalid,
        /// stopping at the first failure. It reads existing IsValid flags and triggers no
        /// validation.
        /// </summary>
        public static bool IsFieldControlValid(BaseFieldControl baseFieldControl)
        {
            bool valid = true;
            List<Control> items = new List<Control>();
            items = FormUtility.FindChildControls(baseFieldControl, new FormUtility.ControlMatch(IsIValidator));
            valid = baseFieldControl.IsValid;
            if (valid)
            {
                foreach (Control control in items)
                {
                    valid = (control as IValidator).IsValid;
                    if (!valid)
                    {
                        break;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Returns true only for an Internet Explorer browser type on Win32, and then fills in the
        /// versions. In every other case both outputs stay 0.
        /// </summary>
        internal static bool IEVersion(HttpRequest req, out int majorVersion, out double minorVersion)
        {
            bool isIEOnWin32 = false;
            majorVersion = 0;
            minorVersion = 0;
            if (req != null)
            {
                HttpBrowserCapabilities browser = req.Browser;
                if (browser != null &&
                    browser.Type.IndexOf("IE") >= 0 &&
                    browser.Win32)
                {
                    majorVersion = browser.MajorVersion;
                    minorVersion = browser.MinorVersion;
                    isIEOnWin32 = true;
                }
            }
            return isIEOnWin32;
        }

        /// <summary>
        /// Examples: 5.5 gives major 5 and minor 0.5, so the result is true. 5.0 fails because of
        /// the minor version. 6.0 and later pass on the major version alone.
        /// </summary>
        public static bool IsIE55Up(HttpRequest req)
        {
            int majorversion;
            double minorversion;
            bool isIE55Up = false;
            if (IEVersion(req, out majorversion, out minorversion))
            {
                isIE55Up = (majorversion >= 6) || ((majorversion >= 5) && (minorversion >= 0.5));
            }
            return isIE55Up;
        }

        /// <summary>
        /// Runs under the system account. The target's item is reloaded through that context, and
        /// the first active workflow on it with the same association ID is removed. If none is
        /// active, nothing changes. AllowUnsafeUpdates is set so the write is allowed within the
        /// request.
        /// </summary>
        private static void RemoveWorkflow(SPWorkflow targetWorkflow)
        {
            SecurityUtility.RunWithSystemAccountPrivileges(targetWorkflow.SiteId, SPUrlZone.Default, delegate(SPSite delegateSite)
            {
                using (SPWeb delegateWeb = delegateSite.OpenWeb(targetWorkflow.WebId))
                {
                    delegateWeb.AllowUnsafeUpdates = true;
                    using (SPWorkflowManager workflowManager = delegateSite.WorkflowManager)
                    {
                        SPListItem item = delegateWeb.Lists.GetList(targetWorkflow.ListId, true).GetItemById(targetWorkflow.ParentItem.ID);
                        SPWorkflowCollection activeWorkflows = workflowManager.GetItemActiveWorkflows(item);
                        SPWorkflow workflowToRemove = null;
                        foreach (SPWorkflow workflow in activeWorkflows)
                        {
                            if (workflow.AssociationId == targetWorkflow.AssociationId)
                            {
                                workflowToRemove = workflow;
                                break;
                            }
                        }
                        if (workflowToRemove != null)
                            workflowManager.RemoveWorkflowFromListItem(workflowToRemove);
                    }
                }
            });

        }
    }
}
