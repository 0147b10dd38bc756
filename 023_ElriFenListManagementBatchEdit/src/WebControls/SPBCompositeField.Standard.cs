/*
 * Renders one field row of a SharePoint batch-edit form, with a selection checkbox, a preset value
 * and a fill-mode marker for that row. OnInit swaps a missing Choice default for an empty string.
 * OnPreRender restores a posted lookup text. On the first request only, it then calls SetCheckBox,
 * SetDefaultValue and SetFillMode in that order. The default comes from folder-level metadata
 * defaults on SharePoint Server, or else from the field, and a helper chosen by field type either
 * sets the field control's value or registers bpe$ document-ready script that clears or checks the
 * inputs in the browser. Each helper finds its controls by position or ID under Controls[0].
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.Office.Policy;
using Microsoft.Office.DocumentManagement;
using System.Collections.Specialized;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.ListManagement.BatchEdit.WebControls
{
    /// <summary>
    /// Extends the SharePoint CompositeField. Every helper expects Controls[0] to hold the template
    /// controls "FieldCheckBox" and "FormField".
    /// </summary>
    public class SPBCompositeField : CompositeField
    {
        System.Action OnSaveViewState;

        #region Clear a null default value
        protected override void OnInit(EventArgs e)
        {
            // The default is replaced only for a Choice field with no default that is shown in
            // Edit mode for ItemId 0. Because the change comes before base.OnInit, the base
            // initialization already reads the empty string and not null.
            if (Field.Type == SPFieldType.Choice && this.ItemId == 0 && (this.ControlMode == SPControlMode.Edit && (Field.DefaultValue == null)))
            {
                Field.DefaultValue = string.Empty;
            }
            base.OnInit(e);
        }
        #endregion

        protected override void OnPreRender(EventArgs e)
        {
            // The base pre-render runs first, so the child controls are in place before the code
            // below searches them and changes them.
            base.OnPreRender(e);

            if (Field is SPFieldLookup)
            {
                // The key is built from the field's internal name; for an internal name of
                // "Project" it is "SPProject_Hidden". A first value of "0" is treated like no
                // value, and nothing is restored.
                string[] hidtext = Page.Request.Form.GetValues("SP" + this.Field.InternalName + "_Hidden");
                if (hidtext != null && hidtext.Length != 0 && hidtext[0] != "0")
                {
                    // The predicate matches only a TextBox whose class attribute is exactly
                    // "ms-lookuptypeintextbox"; a box with any other class string is not matched.
                    Predicate<Control> predicate = (control) =>
                    {
                        TextBox testBox = control as TextBox;
                        if ((testBox != null) && (testBox.Attributes["class"] == "ms-lookuptypeintextbox"))
                        {
                            return true;
                        }
                        return false;
                    };
                    TextBox tb = BatchCheckinUtility.FindControlRecursivly(this, predicate) as TextBox;
                    if (tb != null && tb.Attributes["class"] == "ms-lookuptypeintextbox")
                    {
                        // The posted value is kept in a startValue attribute on the box, and the
                        // startup script passes the box element to SPBBC_ReFillHiddenField. The
                        // script text also serves as the registration key, so the same box yields
                        // a single call per page.
                        tb.Attributes.Add("startValue", hidtext[0]);
                        string script = string.Format("SPBBC_ReFillHiddenField(document.getElementById('{0}'));", tb.ClientID);
                        Page.ClientScript.RegisterStartupScript(this.GetType(), script, script, true);
                    }
                }
            }

            // On a postback the controls keep the values the user posted; SetDefaultValue assigns
            // control.Value, so running it on a postback would overwrite those values.
            if (!Page.IsPostBack)
            {
                SetCheckBox();
                SetDefaultValue();
                SetFillMode();
            }
        }

        #region Constructor
        public SPBCompositeField() : base()
        {
        }
        #endregion

        private void SetCheckBox()
        {
            // The checkbox is obtained with an "as" cast and then used without a null check, so
            // the template must contain an HTML control with the ID "FieldCheckBox".
            HtmlControl cb = Controls[0].FindControl("FieldCheckBox") as HtmlControl;
            string displayType = BatchCheckinUtility.GetDisplayType(Field);
            // The controlType attribute carries the display type string from GetDisplayType for
            // use by the client.
            cb.Attributes.Add("controlType", displayType);

            bool containsAllRequired = Model.CustomListUtility.GetMetadataListSetting(List, "ContainsAllRequired");
            // When the field is required and the list setting ContainsAllRequired is on, the box
            // is disabled and checked, so the user cannot deselect the field. Otherwise the
            // SelectAllChecked setting only pre-checks the box and leaves it editable.
            if (Field.Required && containsAllRequired)
            {
                cb.Disabled = true;
                cb.Attributes.Add("checked", "checked");
            }
            else if(Model.CustomListUtility.GetMetadataListSetting(List, "SelectAllChecked"))
            {
                cb.Attributes.Add("checked", "checked");
            }
        }
        private void SetDefaultValue()
        {
            // Editor and Modified are skipped, so their controls keep whatever the base control
            // rendered.
            if (Field.Id == SPBuiltInFieldId.Editor || Field.Id == SPBuiltInFieldId.Modified)
            {
                return;
            }

            string defaultValue = null;
            // On SharePoint Server a folder-level default takes precedence. A null or empty result
            // falls back to the field's own default; with a folder default "Draft" and a field
            // default "Final", the value used is "Draft".
            if (ProjectGlobal.CurrentIsSharePointServer)
            {
                defaultValue = GetDefaultValueFromDocSettings();
            }
            if (string.IsNullOrEmpty(defaultValue))
            {
                defaultValue = Field.DefaultValue;
            }

            // The field control is the first child of the "FormField" control that sits inside
            // Controls[0].
            BaseFieldControl control = Controls[0].FindControl("FormField").Controls[0] as BaseFieldControl;
            // The switch uses TypeAsString and not SPFieldType, so custom types such as the
            // taxonomy ones are matched by their type name.
            switch (this.Field.TypeAsString)
            {
                case "TaxonomyFieldType":
                case "TaxonomyFieldTypeMulti":
                    SetDefaultValueForManagedMetadata(control, defaultValue);
                    break;
                case "DateTime":
                    SetDefaultValueForDatetime(control, defaultValue);
                    break;
                case "Choice":
                    SetDefaultValueForSingleChoice(control, defaultValue);
                    break;
                case "MultiChoice":
                    SetDefaultValueForMultiChoice(control, defaultValue);
                    break;
                case "Currency":
                    SetDefaultValueForCurrency(control, defaultValue);
                    break;
                case "URL":
                    SetDefaultValueForLink(control, defaultValue);
                    break;
                case "LayoutVariationsField":
                case "ContentTypeIdFieldType":
                case "PublishingScheduleStartDateFieldType":
                case "PublishingScheduleEndDateFieldType":
                    //Don't set default value for these 4 types 
                    break;
                default:
                    // In the general case, GetFieldValueForEdit turns the stored string into the
                    // control's edit value. Any exception is swallowed and leaves the control as
                    // it was rendered.
                    try
                    {
                        control.Value = control.Field.GetFieldValueForEdit(defaultValue);
                    }
                    catch
                    {
                    }
                    break;

            }
        }
        private void SetDefaultValueForLink(BaseFieldControl control, string fieldValue)
        {
            Control textControl = BatchCheckinUtility.FindControlRecursivly(control as UrlField, (p) => 
            {
                if (p is System.Web.UI.WebControls.TextBox)
                {
                    return true;
                }
                return false;
            });

            if (string.IsNullOrEmpty(fieldValue))
            {
                try
                {
                    control.Value = control.Field.GetFieldValueForEdit(fieldValue);
                    if (textControl != null)
                    {
                        (textControl as TextBox).Text = "http://";
                    }
                }
                catch
                {
                }

            }
            else
            {
                control.Value = control.Field.GetFieldValueForEdit(fieldValue);
            }

        }

        private void SetDefaultValueForSingleChoice(BaseFieldControl control, string fieldValue)
        {
            if (!string.IsNullOrEmpty(fieldValue))
            {
                Predicate<Control> predicate = (item) => item is ListControl;
                // The predicate matches any ListControl, but the result is cast to DropDownList. A
                // ListControl of another kind therefore gives null here and takes the radio-button
                // branch.
                DropDownList ddlControl = BatchCheckinUtility.FindControlRecursivly(control, predicate) as DropDownList;

                if (ddlControl != null)
                {
                    // The entry with an empty value is removed so that the blank choice is not
                    // offered alongside the preset default.
                    ListItem li = ddlControl.Items.FindByValue("");
                    if (li != null)
                    {
                        ddlControl.Items.Remove(li);
                    }
                    control.Value = control.Field.GetFieldValue(fieldValue);
                }
                else
                {
                    SPFieldChoice fieldchoice = this.Field as SPFieldChoice;
                    if (fieldchoice != null)
                    {
                        bool needFillInChoice = true;
                        // Child control i of the field control is taken to be the radio button for
                        // choice i. Every match sets the button and clears needFillInChoice.
                        for (int i = 0; i < fieldchoice.Choices.Count; i++)
                        {
                            if (fieldchoice.Choices[i] == fieldValue)
                            {
                                (control.Controls[i] as RadioButton).Checked = true;
                                needFillInChoice = false;
                            }
                        }
                        // The fill-in radio button sits at index Choices.Count. For choices A, B
                        // and C with a default of "X", nothing matches, so Controls[3] is checked
                        // and "X" is written into the first text box.
                        if (fieldchoice.FillInChoice && needFillInChoice)
                        {
                            (control.Controls[fieldchoice.Choices.Count] as RadioButton).Checked = true;
                            Control txtControl = BatchCheckinUtility.FindControlRecursivly(control, (p) => { return p is TextBox; });
                            if (txtControl != null)
                            {
                                (txtControl as TextBox).Text = fieldValue;
                            }
                        }
                    }
                }
            }
            else
            {
                // With no default, the script unchecks every option in the browser. For an empty
                // mapping, each box or radio whose text is not contained in "" is cleared.
                // ClientID is the script key, so each field instance registers its own block.
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), ClientID, GenerateUncheckScript(Controls[0].FindControl("FormField") as FormField, fieldValue), true);
            }
        }

        private void SetDefaultValueForMultiChoice(BaseFieldControl control, string fieldValue)
        {
            if (string.IsNullOrEmpty(fieldValue))
            {
                // With no default, every CheckBox found inside the control is cleared.
                BatchCheckinUtility.WalkThroughControls(control, 
                                                (p) => p is CheckBox,
                                                (p) => (p as CheckBox).Checked = false);
            }
            else
            {
                string sep = SPFieldMultiChoiceValue.Delimiter;
                // GetFieldValue parses the stored form, which is separated by
                // SPFieldMultiChoiceValue.Delimiter (";#"). For example, ";#A;#X;#" yields the two
                // values A and X.
                SPFieldMultiChoiceValue multichoice = this.Field.GetFieldValue(fieldValue) as SPFieldMultiChoiceValue;
                if (multichoice != null)
                {
                    List<string> mutliValues = new List<string>();

                    //package def value
                    for (int i = 0; i < multichoice.Count; i++)
                    {
                        mutliValues.Add(multichoice[i]);
                    }

                    CheckBoxChoiceField cbField = control as CheckBoxChoiceField;
                    SPFieldMultiChoice sfmc = Field as SPFieldMultiChoice;

                    if (sfmc != null && cbField != null)
                    {
                        //set check for controls
                        for (int i = 0; i < sfmc.Choices.Count; i++)
                        {
                            string fillInOptionText = sfmc.Choices[i];
                            //check to see if choice is in the default value
                            if (mutliValues.Any(v => v == fillInOptionText))
                            {
                                (cbField.Controls[i] as CheckBox).Checked = true;
                            }
                            else
                            {
                                (cbField.Controls[i] as CheckBox).Checked = false;
                            }
                        }
                    }
 
                    // The fill-in box comes after the last choice box, and its text gets every
                    // default value that is not a regular choice, joined with the delimiter.
                    if (sfmc != null && cbField != null && sfmc.FillInChoice)
                    {
                        // Values that equal a regular choice are removed, so only the values that
                        // must go into the fill-in box remain.
                        mutliValues = mutliValues.Where(v => !sfmc.Choices.Contains(v)).ToList();
                    }
                    // The fill-in box is touched only when at least one leftover value exists;
                    // otherwise it stays as rendered.
                    if (sfmc != null && cbField != null && sfmc.FillInChoice && mutliValues.Count > 0)
                    {

                        // The leftover values are joined with the delimiter; for example, X and Y
                        // become "X;#Y".
                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < mutliValues.Count; i++)
                        {
                            if (i > 0)
                            {
                                sb.Append(sep);
                            }
                            sb.Append(mutliValues[i]);
                        }
                        (cbField.Controls[sfmc.Choices.Count] as CheckBox).Checked = true;

                        // The first TextBox inside the checkbox field receives the joined text and
                        // gets a TabIndex of 0.
                        Control txtControl = BatchCheckinUtility.FindControlRecursivly(cbField, (p) => { return p is TextBox; });
                        if (txtControl != null)
                        {
                            (txtControl as TextBox).TabIndex = 0;
                            (txtControl as TextBox).Text = sb.ToString();
                        }
                    }

                }

            }


        }


        /// <summary>
        /// Gets the by Document Set feature provisioned default value for advanced field from the Document Set the document created in
        /// </summary>
        /// <returns></returns>
        private string GetDefaultValueFromDocSettings()
        {
            // MetadataDefaults reads the per-folder column defaults that Document Management
            // stores for the list.
            MetadataDefaults defaultValues = new MetadataDefaults(List);
            // Reads the RootFolder query value; it is null when the request has none.
            string rootFolderName = Page.Request.QueryString["RootFolder"];

            // The search starts at the server-relative URL of the item context's root folder.
            string itemCtxRootUrl = this.ItemContext.Web.GetFolder(this.ItemContext.RootFolderUrl).ServerRelativeUrl;
            // ListRootFolder holds the parent of the list root folder; for "/sites/a/Docs" it is
            // "/sites/a".
            string ListRootFolder = List.RootFolder.ServerRelativeUrl.Substring(0, List.RootFolder.ServerRelativeUrl.LastIndexOf('/'));
            string fieldName = Field.InternalName;
            string defValue = null;
            string folderUrl = itemCtxRootUrl;
            // The loop reads the default at the current folder and then cuts off the last URL
            // segment. Starting from "/sites/a/Docs/Set1", it reads Set1, then "/sites/a/Docs",
            // and stops when the URL reaches "/sites/a" or a value is found. The innermost folder
            // that has a default wins, and the method returns null when no folder has one.
            do
            {
                defValue = defaultValues.GetFieldDefault(folderUrl, fieldName); ;
                folderUrl = folderUrl.Substring(0, folderUrl.LastIndexOf('/'));
            } while (!folderUrl.Equals(ListRootFolder) && defValue == null);

            return defValue;
        }


        /// <summary>
        /// Generates a javascript to clean up the datetime control to null state.
        /// </summary>
        /// <param name="ff"></param>
        /// <returns></returns>
        private string GenerateDateTimeCleanUpScript(FormField ff)
        {
            //1.For DateTime Control, It has date,month,day and time three componets to compose
            //  so we need to clean up all of them to null state.
            //2.Another design feature of DateTime is if the date was filled and the time was 
            //  null then system will complaine "user have to fills in the time" .
            //3.Using JQuery
            StringBuilder sbScript = new StringBuilder();
            // Three controls are taken by fixed position under the form field: the first is a text
            // input that is emptied, and the other two are selects that are reset to their first
            // option. Replacing '$' in UniqueID with '_' gives the client id, so "ctl00$f$d"
            // becomes "ctl00_f_d".
            sbScript.Append(string.Format("bpe$(document).ready(function() {{bpe$('input[id={0}]').val('');", ff.Controls[0].Controls[0].Controls[1].Controls[0].UniqueID.Replace('$', '_')));
            sbScript.Append(string.Format("bpe$('select[id={0}]').val(bpe$('select[id={0}] option:first').val());", ff.Controls[0].Controls[0].Controls[1].Controls[1].UniqueID.Replace('$', '_')));
            sbScript.Append(string.Format("bpe$('select[id={0}]').val(bpe$('select[id={0}] option:first').val());}});", ff.Controls[0].Controls[0].Controls[1].Controls[2].UniqueID.Replace('$', '_')));

            return sbScript.ToString();

        }

        /// <summary>
        /// Generates a javascript to clean up the currency control to null state.
        /// </summary>
        /// <param name="ff"></param>
        /// <returns></returns>
        private string GenerateCurrencyCleanUpScript(FormField ff)
        {
            // Only the first child under the form field's first control is used: the input with
            // its client id plus "_TextField" is emptied. When there are no children, the result
            // is an empty string.
            foreach (Control c in ff.Controls[0].Controls)
            {
                return string.Format("bpe$(document).ready(function() {{bpe$('input[id={0}_TextField]').val('');}});", c.UniqueID.Replace('$', '_'));
            }
            return string.Empty;
        }

        private string GenerateUncheckScript(FormField ff, string mappedTo)
        {
            StringBuilder sbScript = new StringBuilder();
            sbScript.Append("bpe$(document).ready(function() {");

            StringCollection stc = new StringCollection();

            string[] mappedValues = new string[] { };
            if (!string.IsNullOrEmpty(mappedTo))
            {
                // Apostrophes are turned into &#39; so that a value cannot end the single-quoted
                // strings in the generated script.
                mappedTo = mappedTo.Replace("'", "&#39;");
                // Splitting on ";#" and dropping empty entries turns ";#A;#X;#" into the two
                // values A and X.
                mappedValues = mappedTo.Split(new string[] { ";#" }, StringSplitOptions.RemoveEmptyEntries);
            }

            foreach (Control c in ff.Controls[0].Controls)
            {
                // The exact type is compared, so a control that only derives from CheckBox falls
                // through to the later branches.
                if (typeof(CheckBox) == c.GetType()) //check box 
                {
                    CheckBox oCheckBox = (CheckBox)c;
                    // stc collects the texts of the boxes and radios seen so far; the fill-in
                    // tests below rely on it.
                    stc.Add(oCheckBox.Text);


                    string specifyValue = string.Empty;
                    if (mappedValues.Length > 0)
                    {
                        // The last mapped value is treated as the candidate for the fill-in
                        // option.
                        specifyValue = mappedValues[mappedValues.Length - 1];
                    }

                    // A box is unchecked when there is no mapping, or when it is a regular box
                    // whose text does not appear inside mappedTo, or when it is the localized
                    // "specify your own value" box and the last mapped value equals a box text
                    // already seen. The test is a substring test, so "A" counts as present in
                    // "AB". Without a web, the language falls back to 1033.
                    if ((mappedTo == null) ||
                        ((oCheckBox.Text != SPUtility.GetLocalizedString("$Resources:SpecifyYourOwnValue", "InformationManager", SPContext.Current.Web != null ? SPContext.Current.Web.Language :
                                                                          1033)) && !mappedTo.Contains(oCheckBox.Text)) ||
                        ((oCheckBox.Text == SPUtility.GetLocalizedString("$Resources:SpecifyYourOwnValue", "InformationManager", SPContext.Current.Web != null ? SPContext.Current.Web.Language :
                                                                          1033)) && stc.Contains(specifyValue)))
                    {
                        sbScript.Append(string.Format("bpe$('input[id={0}]').attr('checked', false);", oCheckBox.ClientID));
                    }
                    else
                    {
                        sbScript.Append(string.Format("bpe$('input[id={0}]').attr('checked', 'checked');", oCheckBox.ClientID));
                    }
                }
                else if (typeof(TextBox) == c.GetType())
                {
                    // The text box gets the last mapped value only when that value is not a box
                    // text seen earlier. Because stc grows during the loop, only the boxes before
                    // the text box count.
                    if (!(stc.Contains(mappedValues.Length == 0 ? string.Empty : mappedValues[mappedValues.Length - 1])) && mappedValues.Length > 0)
                    {
                        //Fix the notification require bug, fill any content to the fill in option, and reset it to empty to 
                        //fix the extra red * in the normal HTML text field
                        sbScript.Append(string.Format("bpe$('input[id={0}]').focus();bpe$('input[name={0}]').attr('value', '{1}');",
                                            c.ClientID,
                                            mappedValues.Length == 0 ? string.Empty : mappedValues[mappedValues.Length - 1]));
                    }
                }
                else if (typeof(RadioButton) == c.GetType())
                {
                    RadioButton oRadioButton = (RadioButton)c;
                    stc.Add(oRadioButton.Text);

                    // Radios use the same substring test against mappedTo as the boxes.
                    if ((mappedTo == null) || (!mappedTo.Contains(oRadioButton.Text)))
                    {
                        sbScript.Append(string.Format("bpe$('input[id={0}]').removeAttr('checked');", oRadioButton.ClientID));
                    }
                    else
                    {
                        sbScript.Append(string.Format("bpe$('input[id={0}]').attr('checked', 'checked');", oRadioButton.ClientID));
                    }
                }
                else if (c is TemplateContainer)
                {
                    //DateTime Control
                    if (ff.Value.GetType() != typeof(DateTimeField))
                    {
                        DateTime dt = (DateTime)(ff.Value);
                    }

                }
            }
            // This closes the document-ready function that was opened at the start.
            sbScript.Append("});");
            return sbScript.ToString();
        }

        private void SetDefaultValueForCurrency(BaseFieldControl control, string fieldValue)
        {
            // Only a null default registers the cleanup script; an empty string or a real value
            // leaves the currency control as rendered.
            if (fieldValue == null)
            {
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), ClientID, GenerateCurrencyCleanUpScript(Controls[0].FindControl("FormField") as FormField), true);
            }
        }

        private void SetDefaultValueForDatetime(BaseFieldControl control, string fieldValue)
        {
            // A field default of "[Today]", in any letter case, replaces any folder default.
            if (string.Compare(Field.DefaultValue, "[Today]", StringComparison.OrdinalIgnoreCase) == 0)
            {
                fieldValue = "[Today]";
            }

            if (!string.IsNullOrEmpty(fieldValue))
            {
                //Embedded Token [Today]
                if (string.Compare(fieldValue, "[Today]", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The current UTC time is converted to the site's regional time zone, and
                    // seconds are then dropped, so 14:37:52 becomes 14:37:00.
                    DateTime nowDateTime = SPContext.Current.RegionalSettings.TimeZone.UTCToLocalTime(DateTime.UtcNow);
                    
                    DateTime trimedDateTime = new DateTime(nowDateTime.Year, nowDateTime.Month, nowDateTime.Day,
                                           nowDateTime.Hour, nowDateTime.Minute, 0,
                                           new System.Globalization.GregorianCalendar());
                    control.Value = trimedDateTime;
                }
                //Date time in SPfashion
                else
                {

                    try
                    {
                        // A stored default is in XML date-time form; it is parsed and then
                        // converted from UTC to site local time. A FormatException leaves the
                        // control unchanged, and other exceptions are not caught here.
                        DateTime dtm = SPUtility.CreateSystemDateTimeFromXmlDataDateTimeFormat(fieldValue);
                        control.Value = SPContext.Current.RegionalSettings.TimeZone.UTCToLocalTime(dtm);
                    }
                    catch (FormatException)
                    {
                        //Invalid default value;
                    }
                }
            }
            else
            {
                // With no default at all, the date and time inputs are emptied in the browser on
                // document ready.
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), ClientID, GenerateDateTimeCleanUpScript(Controls[0].FindControl("FormField") as FormField), true);
            }
        }

        private void SetDefaultValueForManagedMetadata(BaseFieldControl control, string fieldValue)
        {
            TaxonomyField tf = control.Field as TaxonomyField;
            // Nothing is set when the control's field is not a TaxonomyField or when the default
            // is empty.
            if (tf != null && !string.IsNullOrEmpty(fieldValue))
            {
                // A multi-value field receives a collection parsed from the string, and a
                // single-value field receives one parsed value.
                if (tf.AllowMultipleValues)
                {
                    TaxonomyFieldValueCollection tfvc = new TaxonomyFieldValueCollection(fieldValue);
                    control.Value = tfvc;
                }
                else
                {
                    TaxonomyFieldValue tfv = new TaxonomyFieldValue(fieldValue);
                    control.Value = tfv;
                }
            }
        }

        private void SetFillMode()
        {

            // OnlyFillInEmpty chooses between the empty-only mode (value "1") and the fill-all
            // mode (value "0").
            bool emptyFillEnabled = Model.CustomListUtility.GetMetadataListSetting(List, "OnlyFillInEmpty");

            Literal fillOptionTitle = BatchCheckinUtility.FindControlRecursivly(this,
                                                              control => control.ID == "FillOptionTitle") as Literal;
            Literal fillOptionCssClass = BatchCheckinUtility.FindControlRecursivly(this,
                                                              control => control.ID == "FillOptionCssClass") as Literal;
            Literal fillOptionValue = BatchCheckinUtility.FindControlRecursivly(this,
                                                              control => control.ID == "FillOptionValue") as Literal;
            // The three literals are written only when all of them are found; if any one is
            // missing, the rendered text is left as it is.
            if (fillOptionTitle != null && fillOptionCssClass != null && fillOptionValue != null)
            {
                if (emptyFillEnabled)
                {
                    fillOptionTitle.Text = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.FillOptionEmptyOnlyTitle;
                    fillOptionCssClass.Text = "mv-btn-emptyonly";
                    fillOptionValue.Text = "1";
                }
                else
                {
                    fillOptionTitle.Text = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.FillOptionAllTitle;
                    fillOptionCssClass.Text = "mv-btn-fillall";
                    fillOptionValue.Text = "0";
                }
            }

            string resKey = "BPEFillOPTIONRESOURCE";
            // The resource script is registered once per page under the page type and resKey. The
            // single-argument check also uses the page type, so later field instances skip it.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(resKey))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(this.Page.GetType(), resKey,
                    string.Format(@"bpe$(function(){{
                        SPB.Classifier.BPEResource = SPB.Classifier.BPEResource || {{}}; 
                        SPB.Classifier.BPEResource.FillOptionEmptyOnlyTitle = '{0}';
                        SPB.Classifier.BPEResource.FillOptionAllTitle = '{1}';}});",
                        Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.FillOptionEmptyOnlyTitle,
                        Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.FillOptionAllTitle),
                    true);
            }
        }
    }
}
