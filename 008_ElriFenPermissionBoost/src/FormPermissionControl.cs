/*
 * Builds the settings UI that lets a user choose which list columns are hidden on the display and
 * new forms, and which are read-only or hidden on the edit form. It converts those choices to and
 * from a FormPermissionSetting. InitializeControl must run first: it fills the pickers with the
 * list's eligible fields, records whether the list has a new form, and caches the attachments
 * field. SetData then preselects saved choices on the first request only. CollectData rebuilds the
 * setting's three lists from the pickers' selections and fails validation when all three end up
 * empty.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WorkflowActions;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// User controler of FormPermission webpart
    /// </summary>
    public class FormPermissionControl : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.CustomValidator FormPermissionValidator;
        protected System.Web.UI.WebControls.Label DisplayFormTitleLabel;
        protected System.Web.UI.WebControls.Label DisplayFormColumnsLabel;
        protected System.Web.UI.WebControls.Label DisplayFormWarningLabel;
        protected GroupedPickerControl DisplayFormGroupPicker;
        protected System.Web.UI.WebControls.Label NewFormTitleLabel;
        protected System.Web.UI.WebControls.Label NewFormColumnsLabel;
        protected GroupedPickerControl NewFormGroupPicker;
        protected System.Web.UI.WebControls.Label EditFormTitleLabel;
        protected System.Web.UI.WebControls.Label EditFormColumnsLabel;
        protected DoubleGroupedPickerControl EditFormDoubleGroupPicker;

        /// <summary>
        /// Cached attachments field of the list, looked up only when the list's runtime type is
        /// exactly SPList; it stays null otherwise or when the lookup fails, and GetRealFieldName
        /// then leaves the attachments token unchanged.
        /// </summary>
        private SPFieldAttachments currentAttachmentField;

        /// <summary>
        /// Set by InitializeControl from ProjectGlobal.ContainNewForm and read by SetData,
        /// CollectData and FilterElements, so those rely on InitializeControl having run on the
        /// same instance.
        /// </summary>
        private bool containNewForm;

        /// <summary>
        /// Initialize the control
        /// </summary>
        /// <param name="list">Current SPList</param>
        public void InitializeControl(SPList list)
        {
            containNewForm = ProjectGlobal.ContainNewForm(list);
            // Empties the display and new-form candidate lists before refilling them from the
            // list's fields.
            DisplayFormGroupPicker.ItemPicker.Clear();
            NewFormGroupPicker.ItemPicker.Clear();

            // Add item to the grouped picker
            string temFieldToken;
            foreach (SPField itemF in list.Fields)
            {
                // Filter the field 
                if (ShowInNewAndEditForm(itemF))
                {
                    temFieldToken = string.Empty;
                    // The attachments column is keyed by AttachmentFieldToken, the attachments
                    // field id as a string, so the stored key does not depend on that column's
                    // title; every other field is keyed by its title.
                    if (itemF.Type == SPFieldType.Attachments)
                    {
                        temFieldToken = FormPermissionSetting.AttachmentFieldToken;
                    }
                    else
                    {
                        temFieldToken = itemF.Title;
                    }

                    // Add the field into picker
                    if (containNewForm)
                    {
                        // The file-name field is offered on the display and edit pickers but never
                        // on the new-form picker.
                        if (!itemF.Id.Equals(SPBuiltInFieldId.FileLeafRef))
                            NewFormGroupPicker.ItemPicker.AddItem(temFieldToken, itemF.Title, itemF.Description, string.Empty);
                    }
                    DisplayFormGroupPicker.ItemPicker.AddItem(temFieldToken, itemF.Title, itemF.Description, string.Empty);
                    EditFormDoubleGroupPicker.ItemPicker.AddItem(temFieldToken, itemF.Title, itemF.Description, string.Empty);
                }

                // If the list is user infomation list, need not filter the field
                if (list.BaseTemplate == SPListTemplateType.UserInformation)
                {
                    // For the user information list, fields passing ShowInUserInforListDisplayForm
                    // that are not shown in version history are added to the display picker keyed
                    // by title, independent of the new/edit filter above.
                    if (ShowInUserInforListDisplayForm(itemF) && (!itemF.ShowInVersionHistory))
                        DisplayFormGroupPicker.ItemPicker.AddItem(itemF.Title, itemF.Title, itemF.Description, string.Empty);
                }
            }

            // Exact type comparison, so derived lists such as SPDocumentLibrary skip the lookup
            // and keep currentAttachmentField null.
            if (list.GetType() == typeof(SPList))
            {
                // Any failure of the lookup is ignored and leaves currentAttachmentField null.
                try
                {
                    //When there is no attachment column, exception will throw.
                    currentAttachmentField = list.Fields[SPBuiltInFieldId.Attachments] as SPFieldAttachments;
                }
                catch (Exception)
                { }
            }

            // Filter the elements
            FilterElements();
        }

        /// <summary>
        /// Set the data to the control
        /// </summary>
        /// <param name="list">Current SPList</param>
        /// <param name="formPermission">form permission setting</param>
        public void SetData(SPList list, FormPermissionSetting formPermission)
        {
            // If it is postback, we need not again set the data .
            if (IsPostBack)
            {
                // Saved settings are applied only on the first request, so on postback the
                // selections made on the page are not overwritten.
                return;
            }

            // Init the values of pickers of each column
            string fieldToken;
            foreach (FieldPermissionSetting itemF in formPermission.DisplayFormFieldPermissionSettings)
            {
                // Only Invisible entries preselect the display picker; entries with any other
                // level are ignored here.
                if (itemF.FieldPermissionLevel == PermissionLevel.Invisible)
                {
                    // The stored token is mapped to the real column name and checked against the
                    // list, so entries for columns no longer in the list are skipped silently.
                    fieldToken = GetRealFieldName(itemF.FieldName);
                    if (ListContainFieldByName(list, fieldToken))
                    {
                        DisplayFormGroupPicker.ItemPicker.AddSelectedItem(
                            itemF.FieldName, fieldToken);
                    }
                }
            }
            if (containNewForm)
            {
                foreach (FieldPermissionSetting item in formPermission.NewFormFieldPermissionSettings)
                {
                    if (item.FieldPermissionLevel == PermissionLevel.Invisible)
                    {
                        fieldToken = GetRealFieldName(item.FieldName);
                        if (ListContainFieldByName(list, fieldToken))
                        {
                            NewFormGroupPicker.ItemPicker.AddSelectedItem(
                                item.FieldName, fieldToken);
                        }
                    }
                }
            }

            foreach (FieldPermissionSetting itemF in formPermission.EditFormFieldPermissionSettings)
            {
                fieldToken = GetRealFieldName(itemF.FieldName);
                if (ListContainFieldByName(list, fieldToken))
                {
                    // On the edit form, Invisible goes to the second selection box and Read to the
                    // first; a ReadAndWrite entry selects neither.
                    if (itemF.FieldPermissionLevel == PermissionLevel.Invisible)
                    {
                        EditFormDoubleGroupPicker.ItemPicker.AddSelected2Item(
                          itemF.FieldName, fieldToken);
                    }

                    if (itemF.FieldPermissionLevel == PermissionLevel.Read)
                    {
                        EditFormDoubleGroupPicker.ItemPicker.AddSelected1Item(
                          itemF.FieldName, fieldToken);
                    }
                }
            }
        }

        private bool ListContainFieldByName(SPList list, string fieldName)
        {
            bool containField = false;
            // The attachments token counts as present only while the list has attachments enabled.
            if (fieldName.Equals(FormPermissionSetting.AttachmentFieldToken))
            {
                containField = list.EnableAttachments;
            }
            else
            {
                // Existence is decided by whether indexing the field collection by this name
                // throws; any exception means absent.
                try
                {
                    SPField field = list.Fields[fieldName];
                    containField = true;
                }
                catch (Exception)
                {
                    containField = false;
                }
            }

            return containField;
        }

        /// <summary>
        /// Collect the setting data
        /// </summary>
        /// <param name="formPermission">Form permission setting</param>
        /// <returns>if successful, return true,else return false</returns>
        public bool CollectData(FormPermissionSetting formPermission)
        {
            bool successful = true;
            formPermission.DisplayFormFieldPermissionSettings.Clear();
            // Each form type is added back to the setting's flags, so after collecting, all three
            // forms are enabled regardless of earlier removals.
            formPermission.AddFormType(FormType.DisplayForm);
            FieldPermissionSetting temfieldP;

            foreach (string item in DisplayFormGroupPicker.ItemPicker.SelectedIds)
            {
                temfieldP = new FieldPermissionSetting(item, PermissionLevel.Invisible);
                formPermission.DisplayFormFieldPermissionSettings.Add(temfieldP);
            }

            // NewForm is flagged even when the list has no new form, but its list is only cleared
            // and refilled when it does; otherwise earlier entries stay and still count in the
            // emptiness check below.
            formPermission.AddFormType(FormType.NewForm);
            if (containNewForm)
            {
                formPermission.NewFormFieldPermissionSettings.Clear();
                foreach (string item in NewFormGroupPicker.ItemPicker.SelectedIds)
                {
                    temfieldP = new FieldPermissionSetting(item, PermissionLevel.Invisible);
                    formPermission.NewFormFieldPermissionSettings.Add(temfieldP);
                }
            }

            formPermission.EditFormFieldPermissionSettings.Clear();
            formPermission.AddFormType(FormType.EditForm);
            // Selected1Ids become Read and Selected2Ids become Invisible, the same mapping SetData
            // uses when loading.
            foreach (string item in EditFormDoubleGroupPicker.ItemPicker.Selected1Ids)
            {
                temfieldP = new FieldPermissionSetting(item, PermissionLevel.Read);
                formPermission.EditFormFieldPermissionSettings.Add(temfieldP);
            }

            foreach (string item in EditFormDoubleGroupPicker.ItemPicker.Selected2Ids)
            {
                temfieldP = new FieldPermissionSetting(item, PermissionLevel.Invisible);
                formPermission.EditFormFieldPermissionSettings.Add(temfieldP);
            }

            // Example: with nothing chosen on any picker all three lists are empty, so the
            // validator is marked invalid with the resource message and false is returned; the
            // setting object has already been modified by then.
            if ((formPermission.NewFormFieldPermissionSettings.Count == 0)
                && (formPermission.DisplayFormFieldPermissionSettings.Count == 0)
                && (formPermission.EditFormFieldPermissionSettings.Count == 0))
            {
                this.FormPermissionValidator.IsValid = false;
                this.FormPermissionValidator.ErrorMessage = FormPermissionControlRes.FormPermissionValidator_ErrorMessage;
                successful = false;
            }

            return successful;
        }

        /// <summary>
        /// Raises the <see cref="E:Load"/> event.
        /// </summary>
        /// <param name="e"><see cref="System.EventArgs"/> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Label texts come from resources and are reassigned on every load, postbacks
            // included.
            SetUIText();
        }

        #region private methods
        /// <summary>
        /// A field qualifies when FieldUtility reports it for the edit or new form, or when it is
        /// the attachments field; the file-name field qualifies only if its parent list is a
        /// document library.
        /// </summary>
        private static bool ShowInNewAndEditForm(SPField field)
        {
            bool show = false;
            // Avoid the attachments column added in document library and the modified and created column
            if (ElriFen.SharePoint.FieldUtility.ShowInEditForm(field)
                || ElriFen.SharePoint.FieldUtility.ShowInNewForm(field)
                || (field.Id == SPBuiltInFieldId.Attachments))
            {
                if (field.Id == SPBuiltInFieldId.FileLeafRef)
                {
                    show = field.ParentList is SPDocumentLibrary;
                }
                else
                {
                    show = true;
                }
            }
            else
            {
                show = false;
            }
            return show;
        }

        /// <summary>
        /// Accepts fields FieldUtility.IsNormalField approves whose ShowInViewForms is true or
        /// unset, excluding one field with a fixed id and the built-in Created, Author, Modified
        /// and Editor fields.
        /// </summary>
        private bool ShowInUserInforListDisplayForm(SPField field)
        {
            if (ElriFen.SharePoint.FieldUtility.IsNormalField(field))
            {
                if ((field.ShowInViewForms ?? true)
                    && (field.Id != new Guid("0def8ebb-ce84-4e64-a871-2b42938995e9"))
                    && (field.Id != SPBuiltInFieldId.Created)
                    && (field.Id != SPBuiltInFieldId.Author)
                    && (field.Id != SPBuiltInFieldId.Last_x0020_Modified)
                    && (field.Id != SPBuiltInFieldId.Editor))
                {
                    return true;
                }
            }
            return false;
        }

        private void SetUIText()
        {
            DisplayFormTitleLabel.Text = FormPermissionControlRes.DisplayFormTitleLabel_Text;
            DisplayFormColumnsLabel.Text = FormPermissionControlRes.DisplayFormColumnsLabel_Text;
            DisplayFormWarningLabel.Text = FormPermissionControlRes.DisplayFormWarningLabel_Text;

            NewFormTitleLabel.Text = FormPermissionControlRes.NewFormTitleLabel_Text;
            NewFormColumnsLabel.Text = FormPermissionControlRes.NewFormColumnsLabel_Text;

            EditFormTitleLabel.Text = FormPermissionControlRes.EditFormTitleLabel_Text;
            EditFormColumnsLabel.Text = FormPermissionControlRes.EditFormColumnsLabel_Text;
        }

        /// <summary>
        /// Maps a title equal to the cached attachments field's title to that field's id string;
        /// any other name, or any name when no attachments field is cached, is returned unchanged.
        /// </summary>
        private string GetFieldToken(string fieldName)
        {
            string fieldToken = fieldName;
            if ((currentAttachmentField != null) && (currentAttachmentField.Title == fieldName))
            {
                fieldToken = currentAttachmentField.Id.ToString();
            }

            return fieldToken;
        }

        /// <summary>
        /// The attachments token becomes the cached attachments title; any other value, or the
        /// token when no attachments field was cached, is returned as is.
        /// </summary>
        private string GetRealFieldName(string fieldToken)
        {
            string realFieldName = fieldToken;
            //Handle attachment field since SPSite is different from site for executing code
            if (fieldToken.Equals(FormPermissionSetting.AttachmentFieldToken)
                && (currentAttachmentField != null))
            {
                realFieldName = currentAttachmentField.Title;
            }

            return realFieldName;
        }

        private void FilterElements()
        {
            // The new-form title, columns label and picker are shown or hidden together according
            // to whether the list has a new form.
            this.NewFormTitleLabel.Visible = this.NewFormColumnsLabel.Visible = this.NewFormGroupPicker.Visible = containNewForm;
        }
        #endregion
    }
}
