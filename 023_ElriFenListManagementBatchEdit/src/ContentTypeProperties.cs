/*
 * Applies a batch edit to one SharePoint list item for a single content type. UpdateItem first
 * writes supplied values straight into eligible fields through SetFieldValue, which picks a path
 * by the field's type name. It then copies values between columns as listed in MappingColumns
 * through CopyFieldValue, which picks a FieldCopier subclass by the source field's type. Both
 * passes share the fill-empty test in IsFieldEmpty, the caller's CanUserEditField check and the
 * AppendingColumns list, which turns replacing into adding. UpdateItem only changes the item in
 * memory; SetItemContentType is the one method here that saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.Office.DocumentManagement;
using Microsoft.SharePoint.WebControls;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;
using Microsoft.Office.Server.UserProfiles;
using Microsoft.SharePoint.Administration;
using SPPrincipalType = Microsoft.SharePoint.Utilities.SPPrincipalType;
using SPPrincipalInfo = Microsoft.SharePoint.Utilities.SPPrincipalInfo;
using System.Web;
using Microsoft.SharePoint.JSGrid;
using Microsoft.SharePoint.Taxonomy;

using PickerEntity = Microsoft.SharePoint.WebControls.PickerEntity;
using ElriFen.ListManagement.Core.Compatibility;

using ElriFen.ListManagement.Core.Compatibility.Permission;
using ElriFen.ListManagement.Core.Utils;
using ElriFen.ListManagement.BatchEdit.FieldCopy;


namespace ElriFen.ListManagement.BatchEdit
{
    public class ContentTypeProperties
    {
        /// <summary>
        /// Key that the edit pass in UpdateItem skips, so an entry under this name in the editable
        /// values is never written to any field.
        /// </summary>
        public static readonly String PreverseSysInfo = "Preserve_851FD120_C942_440E_AB94_5A14A42FFA88";

        #region fields and properties

        /// <summary>
        /// Content type ID string; SetItemContentType parses it into an SPContentTypeId when
        /// switching the item.
        /// </summary>
        private String contentTypeID;
        public String ContentTypeID
        {
            get { return contentTypeID; }
            set { contentTypeID = value; }
        }

        /// <summary>
        /// Only its count is read in this class: a non-empty dictionary enables the direct-edit
        /// pass in UpdateItem, while the values written come from that method's own argument.
        /// </summary>
        private Dictionary<String, object> fieldValues;
        public Dictionary<String, object> FieldValues
        {
            get { return fieldValues; }
            set { fieldValues = value; }
        }

        /// <summary>
        /// Maps target column internal name (key) to source column internal name (value);
        /// UpdateItem copies each source into its target and may rewrite an entry when FileLeafRef
        /// is both a target and a source.
        /// </summary>
        private Dictionary<String, String> mappingColumns;
        public Dictionary<String, String> MappingColumns
        {
            get { return mappingColumns; }
            set { mappingColumns = value; }
        }

        /// <summary>
        /// Target columns whose new value is added to the existing one instead of replacing it;
        /// read for multi-value taxonomy and user fields in SetFieldValue and handed to each copier
        /// as AppendValue.
        /// </summary>
        private List<String> appendingColumns = new List<string>();
        public List<String> AppendingColumns
        {
            get { return appendingColumns; }
            set { appendingColumns = value; }
        }
        #endregion

        #region ctor

        /// <summary>
        /// Starts with empty value and mapping dictionaries, so UpdateItem does nothing until
        /// callers fill them.
        /// </summary>
        public ContentTypeProperties(String contentTypeID)
        {
            this.contentTypeID = contentTypeID;
            this.fieldValues = new Dictionary<string, object>();
            this.mappingColumns = new Dictionary<string, string>();
        }
        #endregion

        #region Update item functions

        /// <summary>
        /// Runs the direct-edit pass and then the copy pass on the same in-memory item, so copies
        /// run after the values just written. A fillEmptyOptions entry of true means write only
        /// when IsFieldEmpty reports the current value as empty; a null dictionary or a missing key
        /// means overwrite. A refusal from columnPermission skips that field silently. The item is
        /// not saved here.
        /// </summary>
        public void UpdateItem(SPListItem item, Dictionary<string, bool> fillEmptyOptions, Dictionary<string, object> editbaleFieldValues, IColumnAPI columnPermission)
        {


            // The pass is gated on this object's FieldValues being non-empty, though the values
            // come from editbaleFieldValues.
            if (FieldValues.Count > 0)
            {//edit
                foreach (string fieldInternalName in editbaleFieldValues.Keys)
                {
                    var fillEmpty = fillEmptyOptions != null && fillEmptyOptions.ContainsKey(fieldInternalName) ? fillEmptyOptions[fieldInternalName] : false;
                    if (fieldInternalName == PreverseSysInfo)
                    {
                        continue;
                    }

                    // Fields not in the item's current content type are skipped, even if the list
                    // has them.
                    if (item.ContentType.Fields.ContainsField(fieldInternalName))
                    {
                        SPField itemField = null;
                        itemField = item.Fields.GetFieldByInternalName(fieldInternalName);

                        // Fields hidden from the edit form are left alone, except the file name
                        // column FileLeafRef, which is let through.
                        if (itemField.CanBeDisplayedInEditForm || fieldInternalName == "FileLeafRef")
                        {
                            if (!fillEmpty || IsFieldEmpty(item, fieldInternalName, itemField))
                            {
                                if (columnPermission.CanUserEditField(item, itemField, item.ParentList.ParentWeb.CurrentUser))
                                {
                                    object columnValue = editbaleFieldValues[fieldInternalName];
                                    SetFieldValue(item, itemField, columnValue);

                                    // When some mapping uses FileLeafRef as its source, the new
                                    // name is also stored in the item's property bag, adding the
                                    // key on first use and overwriting it afterwards.
                                    if (fieldInternalName == "FileLeafRef" && MappingColumns.ContainsValue(fieldInternalName))
                                    {
                                        if (!item.Properties.ContainsKey("GarriRex_FileLeafRef_NewValue"))
                                            item.Properties.Add("GarriRex_FileLeafRef_NewValue", columnValue);
                                        else
                                            item.Properties["GarriRex_FileLeafRef_NewValue"] = columnValue;
                                    }
                                }

                            }
                        }
                    }
                }
            }
            if (this.MappingColumns.Count > 0)
            {
                // If FileLeafRef is both a target and a source, the first mapping that reads from
                // it (matched ignoring case) is pointed at FileLeafRef's own source. Example:
                // {FileLeafRef: A, B: FileLeafRef} becomes {FileLeafRef: A, B: A}.
                if (MappingColumns.Keys.Contains("FileLeafRef") && MappingColumns.Values.Contains("FileLeafRef"))
                {
                    var sourceName = string.Empty;
                    foreach (var key in MappingColumns.Keys)
                    {
                        if (MappingColumns[key].Equals("FileLeafRef", StringComparison.OrdinalIgnoreCase))
                        {
                            sourceName = key;
                            break;
                        }
                    }
                    // The write happens after the loop has exited; changing a dictionary entry
                    // while enumerating its keys would make the enumerator throw.
                    MappingColumns[sourceName] = MappingColumns["FileLeafRef"];
                }



                // Targets already written in this call, possibly through recursion from an earlier
                // key, are skipped so no column is copied twice.
                List<String> copiedColumns = new List<string>();
                foreach (string fieldInternalName in this.mappingColumns.Keys)
                {
                    if (copiedColumns.Contains(fieldInternalName))
                    {
                        continue;
                    }
                    var fillEmpty = fillEmptyOptions != null && fillEmptyOptions.ContainsKey(fieldInternalName) ? fillEmptyOptions[fieldInternalName] : false;
                    SPField itemField = null;
                    itemField = item.Fields.GetFieldByInternalName(fieldInternalName);

                    // Fill-empty and permission checks apply to this top-level target only;
                    // targets reached by recursion inside CopyFieldValue are written without them.
                    if (!fillEmpty || IsFieldEmpty(item, fieldInternalName, itemField))
                    {
                        if (columnPermission.CanUserEditField(item, itemField, item.ParentList.ParentWeb.CurrentUser))
                        {
                            CopyFieldValue(item, MappingColumns[fieldInternalName], fieldInternalName, ref copiedColumns);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Copies source into target. If the source is itself a mapped target that has not yet been
        /// written, its own source is copied into it first, recursively, so chains such as C to B
        /// to A resolve in order. The target is marked before recursing, so a mapping cycle ends.
        /// </summary>
        private void CopyFieldValue(SPListItem item, String sourceFieldInternalName, String targetFieldInternalName, ref List<String> copiedColumns)
        {
            // Example with {A: B, B: C}: copying into A finds that B is itself a target, marks A,
            // copies C into B, then copies B into A; when the outer loop reaches B it is already
            // marked and skipped.
            if (MappingColumns.ContainsKey(sourceFieldInternalName) && !copiedColumns.Contains(sourceFieldInternalName))
            {
                copiedColumns.Add(targetFieldInternalName);
                CopyFieldValue(item, MappingColumns[sourceFieldInternalName], sourceFieldInternalName, ref copiedColumns);
                CopyFieldValue(item, sourceFieldInternalName, targetFieldInternalName, ref copiedColumns);
                return;
            }

            // A chained target can be added twice; the list is only used for Contains checks, so
            // the duplicate changes nothing.
            copiedColumns.Add(targetFieldInternalName);

            SPField sourceField = item.Fields.GetFieldByInternalName(sourceFieldInternalName);
            SPField targetField = item.Fields.GetFieldByInternalName(targetFieldInternalName);

            FieldCopier handlerCopier = null;

            // The copier is chosen by the source field's type, not the target's; a type not listed
            // leaves handlerCopier null and the target unchanged.
            switch (sourceField.Type)
            {
                case SPFieldType.Text:
                    {
                        handlerCopier = new TextFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.Note:
                    {
                        handlerCopier = new NoteFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.Choice:
                case SPFieldType.OutcomeChoice:
                    {
                        handlerCopier = new ChoiceFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.MultiChoice:
                    {
                        handlerCopier = new MultiChoiceFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.Lookup:
                    {
                        handlerCopier = new LookupFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.Boolean:
                    {
                        handlerCopier = new BooleanFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.Number:
                    {
                        NumberFieldCopier nCopier = new NumberFieldCopier(item, sourceField, targetField);

                        handlerCopier = nCopier;

                        break;
                    }
                case SPFieldType.Currency:
                    {
                        handlerCopier = new CurrencyFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.Counter:
                case SPFieldType.Integer:
                    {
                        handlerCopier = new IntegerFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.DateTime:
                    {
                        handlerCopier = new DateTimeFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.User:
                    {
                        handlerCopier = new UserFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.URL:
                    {
                        handlerCopier = new LinkFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.Recurrence:
                    {
                        handlerCopier = new RecurrenceFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.Invalid:
                    {
                        handlerCopier = new InvalidFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.AllDayEvent:
                    {
                        handlerCopier = new AllDayEventFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.WorkflowStatus:
                    {
                        handlerCopier = new WorkflowStatusFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.ModStat:
                    {
                        handlerCopier = new ModStatFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.Computed:
                    {
                        handlerCopier = new ComputedFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.Calculated:
                    {
                        handlerCopier = new CalculatedFieldCopier(item, sourceField, targetField);
                        break;
                    }
                case SPFieldType.File:
                    {
                        handlerCopier = new FileFieldCopier(item, sourceField, targetField);
                        break;
                    }
            }

            if (handlerCopier != null)
            {
                // Appending is decided by the target column, matching how AppendingColumns is
                // keyed.
                handlerCopier.AppendValue = AppendingColumns != null && AppendingColumns.Contains(targetField.InternalName);
                handlerCopier.Copy();
            }

            return;
        }

        #region set and get field value

        /// <summary>
        /// Dispatches on TypeAsString so taxonomy, business data and the named custom lookup types
        /// get their own handling; any other type name falls to the default assignment.
        /// </summary>
        private void SetFieldValue(SPListItem item, SPField field, object fieldValue)
        {
            string fieldTypeAsString = field.TypeAsString;
            switch (fieldTypeAsString)
            {
                case "TaxonomyFieldType":
                    {
                        SetValueForTaxonomyField(item, field, fieldValue);
                    }
                    break;
                case "TaxonomyFieldTypeMulti":
                    {

                        // Only the multi-value taxonomy type supports appending here; single
                        // taxonomy values always replace.
                        if (AppendingColumns.Contains(field.InternalName))
                        {
                            AppendTaxonomyFieldValue(item, field, fieldValue);
                        }
                        else
                            SetValueForTaxonomyFieldMulti(item, field, fieldValue);
                    }
                    break;

                case "BusinessData":
                    {
                        // Any error from a business data value is swallowed, leaving the fields as
                        // far as DealWithBusinessDataField got.
                        try
                        {
                            DealWithBusinessDataField(item, field, fieldValue);
                        }
                        catch (Exception)
                        {
                        }
                        break;
                    }

                case "Rentanor.SharePoint.DiscussionColumn.DiscussionColumn":
                    {
                        item[field.InternalName] = fieldValue;
                        break;
                    }
                case "Rentanor.SharePoint.LookupPro.CrossSiteLookup":
                case "Rentanor.SharePoint.LookupPro.CascadedLookup":
                    {
                        ProcessCascadedLookupField(item, field, fieldValue);
                        break;
                    }
                case "Rentanor.SharePoint.LookupPro.CrossSiteLookup.Multi":
                case "Rentanor.SharePoint.LookupPro.CascadedLookup.Multi":
                    {
                        // Only an SPFieldLookupValueCollection is written; any other value leaves
                        // the field unchanged.
                        var coll = fieldValue as SPFieldLookupValueCollection;
                        if (coll != null)
                        {
                            item[field.InternalName] = coll;
                            break;
                        }
                        break;
                    }
                default:
                    {
                        //SPFieldUrlValue
                        if (field.Type == SPFieldType.URL)
                        {
                            item[field.InternalName] = fieldValue ?? String.Empty;
                        }

                        // User fields listed in AppendingColumns merge with the existing users;
                        // other fields get a plain assignment of fieldValue.
                        if (field.Type == SPFieldType.User)
                        {
                            if (AppendingColumns.Contains(field.InternalName))
                            {
                                AppendUserValue(item, field, fieldValue);
                            }
                            else
                            {
                                item[field.InternalName] = fieldValue;
                            }
                        }
                        else
                        {
                            item[field.InternalName] = fieldValue;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Turns the incoming value into a single lookup value: an SPFieldLookupValue is written as
        /// is, a collection gives its first entry or null when empty, and anything else is parsed
        /// as an item ID. Example: "7" loads item 7 from the lookup list and writes
        /// SPFieldLookupValue(7, text), where text is the edit-form text of the lookup's shown
        /// column. A null value, a non-lookup field, an unparsable ID or a missing item leaves the
        /// field unchanged.
        /// </summary>
        private static void ProcessCascadedLookupField(SPListItem item, SPField field, object fieldValue)
        {
            var lookupField = field as SPFieldLookup;
            if (lookupField != null && fieldValue != null)
            {
                if (fieldValue is SPFieldLookupValue)
                {
                    item[field.InternalName] = fieldValue;
                }
                else if (fieldValue is SPFieldLookupValueCollection)
                {
                    var lookupValues = fieldValue as SPFieldLookupValueCollection;
                    item[field.InternalName] = (lookupValues.Count > 0) ? lookupValues[0] : null;
                }
                else
                {
                    int lookupItemId;
                    if (int.TryParse(fieldValue.ToString(), out lookupItemId))
                    {
                        var lookupItem = GetLookupListItem(lookupField, lookupItemId);

                        if (lookupItem != null)
                        {
                            var lookupShownField = lookupItem.Fields.GetField(lookupField.LookupField);

                            String lookupItemValue = lookupShownField.GetFieldValueForEdit(lookupItem[lookupField.LookupField]);

                            item[field.InternalName] = new SPFieldLookupValue(lookupItem.ID, lookupItemValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds an item in the list a lookup column points at. "Self", or the parent list's own ID
        /// in braced form (ToString("B")), means the same list, read directly. Otherwise the list
        /// GUID and web ID are used inside the delegate passed to
        /// SecurityUtility.RunWithAccountsChainPrivileges, where any exception is swallowed and
        /// null is returned. Null is also returned when the field has no parent list, no lookup
        /// list or no web ID.
        /// </summary>
        internal static SPListItem GetLookupListItem(SPFieldLookup lookupField, int itemId)
        {
            SPList lookupList = null;
            SPListItem lookupListItem = null;
            if (lookupField.ParentList != null)
            {
                if (lookupField.LookupList == "Self" || lookupField.LookupList.Equals(lookupField.ParentList.ID.ToString("B")))
                {
                    lookupListItem = lookupField.ParentList.GetItemById(itemId);
                    return lookupListItem;
                }
                else if (!string.IsNullOrEmpty(lookupField.LookupList) && lookupField.LookupWebId != Guid.Empty)
                {
                    SecurityUtility.RunWithAccountsChainPrivileges(lookupField.ParentList.ParentWeb.Site, delegateSite =>
                    {
                        SPWeb delegateWeb = null;
                        try
                        {
                            // The web opened here is disposed in finally whether or not the lookup
                            // succeeds.
                            delegateWeb = delegateSite.OpenWeb(lookupField.LookupWebId);
                            lookupList = delegateWeb.Lists[new Guid(lookupField.LookupList)];
                            lookupListItem = lookupList.GetItemById(itemId);
                        }
                        catch
                        {
                        }
                        finally
                        {
                            if (delegateWeb != null)
                            {
                                delegateWeb.Dispose();
                            }
                        }
                    });
                }
            }

            return lookupListItem;
        }

        /// <summary>
        /// Reads a value from mappingColumn for writing into field. "Modified" yields the current
        /// UTC time and "Modified_x0020_By" the current user of SPContext's web, not the item's
        /// stored values; other names read the item. For Text and Note targets the value is turned
        /// into text by the source column's GetFieldValueAsText.
        /// </summary>
        private object GetFieldValueByMappingColumn(SPListItem item, SPField field, string mappingColumn)
        {
            object fieldValue = null;
            SPField ci = item.Fields.GetFieldByInternalName(mappingColumn);
            if (mappingColumn == "Modified")
            {
                fieldValue = DateTime.UtcNow;
            }
            else if (mappingColumn == "Modified_x0020_By")
            {
                fieldValue = SPContext.Current.Web.CurrentUser;
            }
            else
                fieldValue = item[mappingColumn];

            SPFieldType ft = field.Type;
            if (ft == SPFieldType.Text || ft == SPFieldType.Note)
            {
                fieldValue = ci.GetFieldValueAsText(fieldValue);
            }

            return fieldValue;
        }

        /// <summary>
        /// Counts a value as empty when it is null, when a LookupMulti field holds no lookup
        /// values, when any other collection has zero elements, or, on a Server farm, when a
        /// taxonomy value has no term GUID. An empty string is not tested for and counts as filled.
        /// </summary>
        private static bool IsFieldEmpty(SPListItem item, String fieldInternalName, SPField field)
        {
            var fieldValue = item[fieldInternalName];
            var isEmpty = false;

            if (fieldValue == null)
                isEmpty = true;
            if (field.TypeAsString == "LookupMulti")
            {
                var lookupValues = item[fieldInternalName] as SPFieldLookupValueCollection;
                if (lookupValues == null || lookupValues.Count == 0)
                    isEmpty = true;
            }
            else if (fieldValue is System.Collections.ICollection)
            {
                if (((System.Collections.ICollection)fieldValue).Count == 0)
                {
                    isEmpty = true;
                }
            }
            else
            {// 增加对TaxonomyField的判断
                isEmpty = IsTaxEmpty(item, fieldValue, isEmpty);
            }

            return isEmpty;
        }

        /// <summary>
        /// Taxonomy values are only checked outside SharePoint Foundation; on Foundation the
        /// incoming flag is returned unchanged.
        /// </summary>
        private static bool IsTaxEmpty(SPListItem item, object data, bool isEmpty)
        {
            if (!ServerUtility.IsSharePointFoundation(item.ParentList.ParentWeb.Site.WebApplication.Farm))
            {
                return IsTaxEmpty_Server(item, data, isEmpty);
            }

            return IsTaxEmpty_Foundation(item, data, isEmpty);
        }

        /// <summary>
        /// Can only turn the flag to true: a TaxonomyFieldValue with an empty TermGuid counts as
        /// empty, any other value keeps the incoming flag.
        /// </summary>
        private static bool IsTaxEmpty_Server(SPListItem item, object data, bool isEmpty)
        {
            bool isLocalEmpty = isEmpty;
            if (data is TaxonomyFieldValue && String.IsNullOrEmpty(((TaxonomyFieldValue)data).TermGuid))
            {
                isLocalEmpty = true;
            }

            return isLocalEmpty;
        }

        private static bool IsTaxEmpty_Foundation(SPListItem item, object data, bool isEmpty)
        {
            return isEmpty;
        }

        /// <summary>
        /// Casts without checks; a field that is not a TaxonomyField, or a failing SetFieldValue,
        /// ends in the catch, which traces the exception and does not rethrow.
        /// </summary>
        private static void SetValueForTaxonomyField(SPListItem item, SPField field, object value)
        {
            try
            {
                TaxonomyField tax = field as TaxonomyField;
                TaxonomyFieldValue taxVal = value as TaxonomyFieldValue;
                tax.SetFieldValue(item, taxVal);
            }
            catch (Exception e)
            {
                ProjectGlobal.GetTraceUtility().WriteTrace(e);
            }
        }

        /// <summary>
        /// Same pattern for multi-value taxonomy fields, expecting a TaxonomyFieldValueCollection.
        /// </summary>
        private static void SetValueForTaxonomyFieldMulti(SPListItem item, SPField field, object value)
        {
            try
            {
                TaxonomyField tax = field as TaxonomyField;
                TaxonomyFieldValueCollection taxVal = value as TaxonomyFieldValueCollection;
                tax.SetFieldValue(item, taxVal);
            }
            catch (Exception e)
            {
                ProjectGlobal.GetTraceUtility().WriteTrace(e);
            }
        }

        /// <summary>
        /// Adds new terms to the current collection and writes it back. With no current collection
        /// the new value is set outright; with a current collection but a value that is not a
        /// collection, nothing changes. Errors are traced, not rethrown.
        /// </summary>
        private static void AppendTaxonomyFieldValue(SPListItem item, SPField field, object value)
        {
            try
            {
                TaxonomyField tax = field as TaxonomyField;
                TaxonomyFieldValueCollection curValue = item[field.InternalName] as TaxonomyFieldValueCollection;
                TaxonomyFieldValueCollection appendValue = value as TaxonomyFieldValueCollection;
                if (curValue != null)
                {
                    if (appendValue != null)
                    {
                        curValue.AddRange(appendValue);
                        tax.SetFieldValue(item, curValue);
                    }
                }
                else
                {
                    tax.SetFieldValue(item, appendValue);
                }
            }
            catch (Exception e)
            {
                ProjectGlobal.GetTraceUtility().WriteTrace(e);
            }

        }

        /// <summary>
        /// Expects the value as a user string, which the field parses into a user collection that
        /// is added to the current users. When the field holds no SPFieldUserValueCollection the
        /// raw value is assigned instead; a string that does not parse to a collection leaves the
        /// current users unchanged. Errors are traced, not rethrown.
        /// </summary>
        private static void AppendUserValue(SPListItem item, SPField field, object value)
        {
            try
            {
                var curValue = item[field.InternalName] as SPFieldUserValueCollection;
                if (curValue != null)
                {
                    var appendValue = field.GetFieldValue(value as string) as SPFieldUserValueCollection;
                    if (appendValue != null)
                    {
                        curValue.AddRange(appendValue);
                        item[field.InternalName] = curValue;
                    }
                }
                else
                {
                    item[field.InternalName] = value;
                }
            }
            catch (Exception e)
            {
                ProjectGlobal.GetTraceUtility().WriteTrace(e);
            }


        }
        #endregion

        #region Set item content type

        /// <summary>
        /// Parses the stored ID, assigns it and saves with SystemUpdate(false), which writes
        /// without a new version and without changing Modified or Editor.
        /// </summary>
        public void SetItemContentType(SPListItem item)
        {
            SPContentTypeId ctId = new SPContentTypeId(contentTypeID);
            item["ContentTypeId"] = ctId;
            item.SystemUpdate(false);

        }



        /// <summary>
        /// 编辑BusinessData类型的字段
        /// </summary>
        /// <param name="item"></param>
        /// <param name="field"></param>
        /// <param name="fieldValue"></param>
        private void DealWithBusinessDataField(SPListItem item, SPField field, object fieldValue)
        {
            // Expects an ArrayList of PickerEntity; any other value is ignored. An empty list
            // clears the identifier column (RelatedField), the display column and each secondary
            // column. For a non-empty list each entity writes in turn, so the last one wins.
            var pickerEntities = fieldValue as System.Collections.ArrayList;
            if (pickerEntities != null)
            {
                if (pickerEntities.Count == 0)
                {
                    item[field.RelatedField] = "";
                    item[field.InternalName] = "";
                    string[] names = ((SPBusinessDataField)field).GetSecondaryFieldsNames();
                    if (names.Length != 0)
                    {
                        // The field's SecondaryFieldsWssStaticNames metadata is URL-decoded and
                        // split on spaces, and the column names used begin after the first
                        // names.Length tokens. Example: with 2 secondary names, tokens 2 and 3 are
                        // written.
                        string[] metaeName = HttpUtility.UrlDecode(ElriFen.SharePoint.FieldUtility.GetFieldMetaValue(field, "SecondaryFieldsWssStaticNames")).Split(' ');
                        for (int i = 0, j = names.Length; i < j; i++)
                        {
                            item[metaeName[i + j]] = "";
                        }
                    }
                }
                else
                    foreach (PickerEntity entity in pickerEntities)
                    {
                        item[field.RelatedField] = entity.Key;
                        item[field.InternalName] = entity.DisplayText;
                        // Each written value is traced at High severity.
                        ProjectGlobal.GetTraceUtility().WriteTrace(String.Format("External FieldName: {0} Value: {1} RelatedField: {2}", field.Title, entity.DisplayText, entity.Key), TraceSeverity.High);

                        string[] names = ((SPBusinessDataField)field).GetSecondaryFieldsNames();
                        if (names.Length != 0)
                        {
                            // Same mapping as the clearing branch: the secondary value names[i]
                            // goes to token i + names.Length.
                            string[] metaeName = HttpUtility.UrlDecode(ElriFen.SharePoint.FieldUtility.GetFieldMetaValue(field, "SecondaryFieldsWssStaticNames")).Split(' ');
                            for (int i = 0, j = names.Length; i < j; i++)
                            {
                                item[metaeName[i + j]] = entity.EntityData[names[i]];
                                ProjectGlobal.GetTraceUtility().WriteTrace(
                                String.Format("External FieldName: {0} RelatedField: {1} Value: {2}", field.Title, metaeName[i + j], entity.EntityData[names[i]]), TraceSeverity.High);
                            }
                        }
                    }
            }
        }
        #endregion


        #endregion



    }
}
