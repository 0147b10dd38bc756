/*
 * Renders a batch-edit form for the current SharePoint list and collects which fields the user
 * chose to change, and how. It instantiates a named control template and then reads posted inputs
 * by naming convention: hid_manual_X marks field X as edited by hand, hid_fld_X names a column to
 * copy from, and hid_fillemptyonly_X and appendColumn_X carry options. OnInit records which
 * multi-value user and taxonomy columns can be appended. Validate fills the mapping and append
 * lists, which RegisterJS, called from OnPreRender, writes back into the page as startup script.
 * CollectFieldValues returns the manual values and copy mappings to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using ElriFen.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.JSGrid;
using ElriFen.ListManagement.BatchEdit.Resource;


namespace ElriFen.ListManagement.BatchEdit.WebControls
{
    /// <summary>
    /// Form to edit selected list item.
    /// </summary>
    public class BatchEditForm : FormComponent
    {
        private ITemplate template;

        private SPContentType contentType;

        /// <summary>
        /// Form template, loaded by the template name when not set.
        /// </summary>
        public ITemplate Template
        {
            get
            {
                // The template is loaded by TemplateName and cached on first access; when neither
                // is set it stays null, and CreateChildControls falls back to the default form.
                if (template == null && TemplateName != null)
                {
                    template = SPControlTemplateManager.GetTemplateByName(TemplateName);
                }

                return template;
            }
            set
            {
                template = value;
            }
        }

        /// <summary>
        /// The Content Type ID of current list.
        /// </summary>
        public string CurrentContentTypeID
        {
            get
            {
                // Request[...] searches the query string, form, cookies and server variables, and
                // a ContentTypeId value found there overrides the list's first content type.
                string contentTypeId = Page.Request["ContentTypeId"];
                if (contentTypeId != null)
                {
                    return contentTypeId;
                }

                // get the first content type of the list.
                return List.ContentTypes[0].Id.ToString();
            }
        }

        /// <summary>
        /// The current content type of the selected item.
        /// </summary>
        public SPContentType ContentType
        {
            get
            {
                // If the request carries an empty ContentTypeId, CurrentContentTypeID returns "",
                // and the first list content type is used. The value is recomputed on every
                // access, so the field only holds the last result.
                if (!string.IsNullOrEmpty(this.CurrentContentTypeID))
                {
                    contentType = this.List.ContentTypes[new SPContentTypeId(this.CurrentContentTypeID)];
                }
                else
                {
                    contentType = this.List.ContentTypes[0];
                }

                return contentType;
            }
        }

        /// <summary>
        /// Lable -- no fields are editable.
        /// </summary>
        private Label NoEditableFieldAlert
        {
            get
            {
                // The search runs over this control's subtree, so the label is found only after
                // the template has been instantiated; before that the property gives null.
                Predicate<Control> predicate = delegate(Control control)
                {
                    return control.ID == "LabelNoEditableProperty";
                };
                return BatchCheckinUtility.FindControlRecursivly(this, predicate) as Label;
            }
        }
        
        /// <summary>
        /// These are set in CreateChildControls from the template and stay null on the default-form
        /// path.
        /// </summary>
        protected HyperLink SelectAllFieldLink;
        protected HiddenField MappingColumnHiddenField;
        protected CheckBox ContentTypeCheckBox;

        // the colunms that copied from other item.
        private Dictionary<string, CacheField> tempMappingColumns = new Dictionary<string, CacheField>();

        /// <summary>
        /// canAppendingColumns is filled from the content type in OnInit and needAppendingColumns
        /// from the posted appendColumn_ checkboxes in Validate; RegisterJS turns both into script.
        /// </summary>
        private List<string> canAppendingColumns = new List<string>();
        private List<string> needAppendingColumns = new List<string>();

        /// <summary>
        /// Gets if change content type.
        /// </summary>
        public bool ChangeContentType
        {
            get
            {
                // When no checkbox exists, as on the default-form path, a content type change is
                // treated as requested.
                return ContentTypeCheckBox == null || ContentTypeCheckBox.Checked;
            }
        }

        /// <summary>
        /// Get appending column names
        /// </summary>
        public List<string> AppendingColumns 
        { 
            get { return needAppendingColumns; } 
        } 

        /// <summary>
        /// Sets the item context and collects the columns that can be appended.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            base.ItemContext = SPContext.Current;
            // GetAppendingColumn runs at init, so canAppendingColumns is filled before OnPreRender
            // calls RegisterJS.
            GetAppendingColumn();
        }

        /// <summary>
        /// Create form template.
        /// </summary>
        protected override void CreateChildControls()
        {
            // && binds tighter than ||, so the default form is built at design time or whenever no
            // template is available.
            if (SPContext.Current != null && SPContext.Current.IsDesignTime || Template == null)
            {
                // In design time or other case that template can't be created
                // Create default Form template
                base.CreateChildControls();
                return;
            }

            // Earlier children are cleared so that the template container becomes the only child.
            Controls.Clear();
            TemplateContainer container = new TemplateContainer();
            Template.InstantiateIn(container);
            this.Controls.Add(container);

            SelectAllFieldLink = container.FindControl("HyperLinkSelectAllField") as HyperLink;
            // The template must provide SPB_LM_BatchEdit_ChangeContentType with the
            // ChkChangeContentType checkbox inside its first child control.
            ContentTypeCheckBox = container.FindControl("SPB_LM_BatchEdit_ChangeContentType").Controls[0].FindControl("ChkChangeContentType") as CheckBox;

            //check the change content type checkbox when the parameter is set.
            if (Page.Request["ChangeContentType"] == "1")
            {
                ContentTypeCheckBox.Checked = true;
            }

            // The template must also contain a control with ID PreservTr for the permission-based
            // hiding below.
            MappingColumnHiddenField = container.FindControl("MappingColumnHiddenField") as HiddenField;
            // Hide the Preserv Modified By and Modified Date and Time option if the current user doesn't have related permission
            if (!ProjectGlobal.UserIsHasPreservePermission(SPContext.Current.List))
            {
                container.FindControl("PreservTr").Visible = false;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // when there is no editable field, set SelectAll ImageUrl to 'checkall.gif'.
            Predicate<Control> predicate = delegate(Control control)
            {
                return control is SPBCompositeField;
            };
            // Finding no SPBCompositeField in the subtree means no field is editable; the alert
            // label is shown and the select-all image is swapped. This runs before RegisterJS, so
            // the script sees the label's new visibility.
            if (BatchCheckinUtility.FindControlRecursivly(this, predicate) == null)
            {
                Label label = NoEditableFieldAlert;
                if (label != null)
                {
                    label.Visible = true;
                    SelectAllFieldLink.ImageUrl = "/_layouts/15/images/ElriFen.ListManagement.BatchEdit/CHECKALL.GIF";
                }
            }

            CssRegistration.Register("forms.css");
            RegisterJS();
        }       

        /// <summary>
        /// Collect the field values from the form.
        /// </summary>
        /// <returns>dictionary list that contains the property values of the list item.</returns>
        internal Dictionary<string, object> CollectFieldValues(ref Dictionary<string, string> mappingColumns, out Dictionary<string, bool> fillEmptyOptions)
        {
            // For each checked field, a manual value goes into the result, keyed by internal name;
            // otherwise the column named by hid_fld_ is added to mappingColumns. The caller must
            // pass a non-null mappingColumns, and Add throws if it already holds that column name.
            Dictionary<string, object> resultValue = new Dictionary<string, object>();

            fillEmptyOptions = new Dictionary<string, bool>();
            foreach (FormField formField in GetSelectedFormFields())
            {
                string columnName = formField.Field.InternalName;

                // Skips a column that already has a manual value in the result.
                if (!resultValue.ContainsKey(columnName))
                {
                    if (Page.Request["hid_manual_" + columnName] == "1")
                    {
                        object columnValue;
                        // Business data fields take the picker's resolved entities instead of
                        // FormField.Value.
                        if (formField.Field.TypeAsString == "BusinessData")
                        {
                            columnValue = this.GetValueForBusinessDataField(formField);
                        }
                        else
                        {
                            columnValue = formField.Value;
                        }
                        resultValue.Add(columnName, columnValue);
                    }
                    else
                    {
                        string internalName = Page.Request["hid_fld_" + columnName];
                        if (!string.IsNullOrEmpty(internalName))
                            mappingColumns.Add(columnName, internalName);
                    }
                }

                // Each selected field gets a fill-empty flag that is true only when
                // hid_fillemptyonly_X posts "1"; the first occurrence of a column decides the
                // flag.
                if (!fillEmptyOptions.ContainsKey(columnName))
                {
                    fillEmptyOptions[columnName] = Page.Request[string.Format("hid_fillemptyonly_{0}",columnName)] == "1";
                }
            }

            // A non-empty posted PreverseSysInfo value adds that key with true to the same
            // dictionary as the column values.
            if (!string.IsNullOrEmpty(Page.Request.Form[ContentTypeProperties.PreverseSysInfo]))
            {
                resultValue.Add(ContentTypeProperties.PreverseSysInfo, true);
            }

            return resultValue;
        }

        /// <summary>
        /// Validate filed values.
        /// </summary>
        /// <returns>True if all the field values are valid, otherwise false.</returns>
        internal bool Validate()
        {
            // Page.Validate runs all page validators, but the return value reflects only the
            // per-field checks below on selected manual fields.
            Page.Validate();

            List<FormField> fields = GetSelectedFormFields();
            // The content type comes from CurrentContentTypeID, so a ContentTypeId request
            // parameter changes which fields count as required.
            SPContentType ct = List.ContentTypes[new SPContentTypeId(CurrentContentTypeID)];
            bool datavalid = true;
            foreach (FormField formField in fields)
            {
                if (Page.Request["hid_manual_" + formField.Field.InternalName] == "1")
                {
                    // The field control is taken to be the FormField's first child.
                    BaseFieldControl fieldctl = formField.Controls[0] as BaseFieldControl;
                    bool required = ProjectGlobal.IsRequiredFieldInContentType(formField.Field, ct);
                    BatchCheckinUtility.ValidateFieldControl(fieldctl, required);
                    if (!BatchCheckinUtility.IsFieldControlValid(fieldctl))
                    {
                        datavalid = false;
                    }
                }
                else
                {
                    // Mapped fields are stored in tempMappingColumns for RegisterJS; since Add
                    // meets the same key on a second run, Validate must be called only once per
                    // request.
                    string internalName = Page.Request["hid_fld_" + formField.Field.InternalName];
                    string title = Page.Request["hid_fld_title_" + formField.Field.InternalName];
                    tempMappingColumns.Add(formField.Field.InternalName, new CacheField() { InternalName = internalName, Title = title });
                }

                // Append column
                if (Page.Request["appendColumn_" + formField.Field.InternalName] == "on")
                {
                    needAppendingColumns.Add(formField.Field.InternalName);
                }
            }

            return datavalid;
        }

        /// <summary>
        /// If Validate faild, remove the Errormessage of the uncheckedfields.
        /// </summary>
        internal void RemoveValidation()
        {
            // Only unchecked required fields are touched: their validators are forced valid so
            // that fields the user did not select cannot block the page, and user fields also lose
            // their error text.
            List<FormField> fields = GetUncheckedFormFields();

            foreach (FormField field in fields)
            {
                //Remove the validator of the unchecked field
                if (field.Field.Required)
                {
                    var childs = FormUtility.FindChildControls(field, delegate(Control control)
                    {
                        return control is IValidator;
                    });

                    foreach (Control control in childs)
                    {
                        (control as IValidator).IsValid = true;
                        if (field.Field is SPFieldUser)
                        {
                            (control as IValidator).ErrorMessage = string.Empty;
                        }
                    }
                }
            }
        }

        #region Private Methods

        #region Field Value Retrieval

        /// <summary>
        /// Get Value For BusinessData Field.
        /// </summary>
        /// <param name="fieldControl"></param>
        /// <returns></returns>
        private object GetValueForBusinessDataField(FormField fieldControl)
        {
            object newValueObject = null;
            // The ItemPicker is expected as the first grandchild; any other structure gives null.
            if (fieldControl.Controls.Count > 0 && fieldControl.Controls[0].Controls.Count > 0)
            {
                Control control = fieldControl.Controls[0].Controls[0];
                if (control is ItemPicker)
                {
                    newValueObject = ((ItemPicker)control).ResolvedEntities;
                }
            }

            return newValueObject;
        }
        #endregion


        /// <summary>
        /// Register JS.
        /// </summary>
        private void RegisterJS()
        {
            Type currentType = this.GetType();

            Label noEditableLabel = NoEditableFieldAlert;
            // Defines the form ID, the select-all link client ID and the no-field flag as script
            // globals; the bool is concatenated as "True" or "False".
            Page.ClientScript.RegisterStartupScript(currentType, "listeditform", @"var propertyEditFormID = 'spb_lm_BatchEdit_Form';
                                                                                                          var SPB_SelectAllPropertiesID = '" + (SelectAllFieldLink != null ? SelectAllFieldLink.ClientID : string.Empty) + "'; var SPB_NoFieldEditable='" + (noEditableLabel != null && noEditableLabel.Visible) + "';", true);

            string key;
            // The script text is also its registration key, so identical text is registered once;
            // the content type id and name are JavaScript-encoded because they sit inside single
            // quotes.
            key = string.Format(@"var SPBBCCurrentContentType={{id:'{0}',name:'{1}'}}; var currentListId='{2}';", HttpUtility.JavaScriptStringEncode(CurrentContentTypeID), HttpUtility.JavaScriptStringEncode(ContentType.Name), SPContext.Current.ListId.ToString());
            Page.ClientScript.RegisterStartupScript(currentType, key, key, true);

            // The content type id is URL-encoded and then JavaScript-encoded because it ends up in
            // a query string inside a script literal.
            key = string.Format(@"var selectColumnPageUrl = '{0}/_layouts/15/ElriFen.ListManagement.BatchEdit/SelectColumnPage.aspx?List={1}&ctId={2}'; var selectColumnDialogTitle = '{3}'; bpe$('span[id^=""map_title_""]').text('{4}'); bpe$('a[id^=""map_btn_""]').attr('title', '{5}'); bpe$('a[id^=""edit_btn_""]').attr('title', '{6}');bpe$('a[id^=""lckbt_""]').attr('title', '{7}');", HttpUtility.JavaScriptStringEncode(SPContext.Current.Web.Url), SPContext.Current.ListId.ToString(), HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(CurrentContentTypeID)), SPB_ElriFen_ListManagement_BatchEdit_Core.ListEditForm_CopyColumnDialog_Title, SPB_ElriFen_ListManagement_BatchEdit_Core.ListEditForm_CopyColumn_Content, SPB_ElriFen_ListManagement_BatchEdit_Core.ListEditForm_CopyColumn_Title, SPB_ElriFen_ListManagement_BatchEdit_Core.ListEditForm_EditColumn_Title, SPB_ElriFen_ListManagement_BatchEdit_Core.ListEditForm_Lock_ToolTip);
            Page.ClientScript.RegisterStartupScript(currentType, key, key, true);

            // For each mapped column, the script restores the source title and internal name into
            // the hidden inputs, sets hid_manual_ to 0, hides the edit control and shows the
            // mapping panel.
            if (tempMappingColumns.Count > 0)
            {
                StringBuilder sbScript = new StringBuilder();
                foreach (string title in tempMappingColumns.Keys)
                {
                    // The loop variable holds the dictionary key, which is the field's internal
                    // name and fills the {0} element ids.
                    sbScript.AppendFormat("bpe$('span#cfv_{0}').text('{1}');bpe$('input#hid_fld_title_{0}').val('{1}');bpe$('input#hid_fld_{0}').val('{2}');bpe$('input#hid_manual_{0}').val(0);bpe$('div#editctl_{0}').hide();bpe$('div#mapctl_{0}').show();", title, HttpUtility.JavaScriptStringEncode(tempMappingColumns[title].Title), HttpUtility.JavaScriptStringEncode(tempMappingColumns[title].InternalName));
                }
                Page.ClientScript.RegisterStartupScript(currentType, this.ClientID + "MappingColumn", sbScript.ToString(), true);
            }

            // Shows the append option for each column that OnInit found appendable.
            if (canAppendingColumns.Count > 0)
            {
                StringBuilder sbScript = new StringBuilder();
                foreach (string field in canAppendingColumns)
                {
                    sbScript.AppendFormat(@"bpe$('div#appendDiv_{0}').show();", field);
                }
                Page.ClientScript.RegisterStartupScript(currentType, this.ClientID + "CanAppendingColumn", sbScript.ToString(), true);
            }

            // Checks the append box again for each column that Validate recorded as posted for
            // appending.
            if (needAppendingColumns.Count > 0)
            {
                StringBuilder sbScript = new StringBuilder();
                foreach (string field in needAppendingColumns)
                {
                    sbScript.AppendFormat(@"bpe$('input#appendColumn_{0}').attr('checked', true);", field);
                }
                Page.ClientScript.RegisterStartupScript(currentType, this.ClientID + "NeedAppendingColumn", sbScript.ToString(), true);
            }

            // Registered only when the template supplied the checkbox; the handler asks for
            // confirmation with the resource tip and unchecks the box if the user declines.
            if (ContentTypeCheckBox != null)
            {
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "spb_onContentTypeChecked", "var spb_BatchEdit_changeContentTypeRes=\"" + ElriFen.ListManagement.BatchEdit.Resource.PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.ChangeContentTypeTip+ "\"; function spb_onContentTypeChecked(ctrl){if(ctrl && ctrl.checked){ if(!confirm(spb_BatchEdit_changeContentTypeRes))ctrl.checked=false; }} bpe$(function(){ bpe$(\":checkbox[id$='ChkChangeContentType']\").attr('onclick','spb_onContentTypeChecked(this)');});", true);
            }
        }

        #region Appending Column

        private void GetAppendingColumn()
        {
            if (ContentType != null)
            {
                // Appendable columns are multi-value user fields and fields whose type string is
                // TaxonomyFieldTypeMulti in the current content type.
                foreach (SPField field in ContentType.Fields)
                {
                    if (field.Type == SPFieldType.User)
                    {
                        SPFieldUser userField = field as SPFieldUser;
                        if (userField.AllowMultipleValues)
                        {
                            canAppendingColumns.Add(userField.InternalName);
                        }
                    }
                    else if(field.TypeAsString == "TaxonomyFieldTypeMulti")
                    {
                        canAppendingColumns.Add(field.InternalName);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Get the selected form fields.
        /// </summary>
        /// <returns>The selected form fields.</returns>
        private List<FormField> GetSelectedFormFields()
        {
            List<FormField> fields = new List<FormField>();

            Predicate<Control> predicate = delegate(Control p)
            {
                // A field counts as selected when the second control of its parent is a checked
                // HtmlInputCheckBox, so the template must keep that layout.
                return (p is FormField) &&
                    (p.Parent.Controls[1] as HtmlInputCheckBox).Checked;
            };

            Action<Control> action = delegate(Control p)
            {
                fields.Add(p as FormField);
            };

            BatchCheckinUtility.WalkThroughControls(this, predicate, action);

            return fields;
        }

        /// <summary>
        /// Get the unselected form fields.
        /// </summary>
        /// <returns>The unselected form fields.</returns>
        private List<FormField> GetUncheckedFormFields()
        {
            List<FormField> fields = new List<FormField>();

            Predicate<Control> predicate = delegate(Control p)
            {
                // This mirrors GetSelectedFormFields with the same layout rule and the opposite
                // checkbox state.
                return (p is FormField) &&
                    !(p.Parent.Controls[1] as HtmlInputCheckBox).Checked;
            };

            Action<Control> action = delegate(Control p)
            {
                fields.Add(p as FormField);
            };

            BatchCheckinUtility.WalkThroughControls(this, predicate, action);

            return fields;
        }
        #endregion
    }


    /// <summary>
    /// Cache Mapping Field
    /// </summary>
    public class CacheField
    {
        /// <summary>
        /// Title of Field
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Internalname of field
        /// </summary>
        public string InternalName
        {
            get;
            set;
        }
    }
}
