/*
 * Renders and processes the form on which an assignee fills in the data a workflow task asks for.
 * OnInit checks that the user is a site administrator or the task's assignee, then builds one
 * input row per variable deserialized from the task's extended properties; Page_Load then appends
 * a link to the item the workflow runs on and lists that item's visible fields. On submit, each
 * row's value is read back, checked against its variable's type and, if every row passes, saved to
 * the task with a Completed status. After a submit or cancel, OnPreRender emits script that closes
 * the dialog or window.
 */
namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Utilities;
    using Microsoft.SharePoint.WebControls;
    using Microsoft.SharePoint.Workflow;

    using global::ElriFen.SharePoint;
    using global::ElriFen.Workflow.Controls;
    using global::ElriFen.Workflow.Designer;
    using global::ElriFen.Workflow.Model.Activities;
    using global::ElriFen.Workflow.Runtime.Activities;
    using global::ElriFen.Workflow.Common;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Request data form page class
    /// </summary>
    public class RequestDataEdit : global::ElriFen.SharePoint.PageBase
    {
        /// <summary>
        /// The special fields collect
        /// </summary>
        private static readonly string SpecialFields = "28cf69c5-fa48-462a-b5cd-27b6f9d2bd5f,"
                                                + "d31655d1-1d5b-4511-95a1-7a09e9b75bf2,"
                                                + "1df5e554-ec7e-46a6-901d-d85a3881cb18,"
                                                + "8c06beca-0777-48f7-91c7-6da68bc07b69,"
                                                + "dce8262a-3ae9-45aa-aab4-83bd75fb738a";

        /// <summary>
        /// Ids whose values ConvertToString renders as a link to the user display page instead of
        /// as plain text; both also appear in SpecialFields.
        /// </summary>
        private static readonly string CreatedByAndModifiedByField = "1df5e554-ec7e-46a6-901d-d85a3881cb18,"
                                                + "d31655d1-1d5b-4511-95a1-7a09e9b75bf2";

        /// <summary>
        /// The current helper
        /// </summary>
        private ConfigPageHelper helper;
        /// <summary>
        /// Set by a successful submit or by cancel, and read in OnPreRender to decide whether the
        /// closing script is emitted.
        /// </summary>
        private bool NeedClose = false;

        protected TinyMceEditor TinyMCE;
        protected Label TaskInfoLabel;
        protected Table FormTable;
        protected Label RelateItemInfoLable;
        protected Table rptProperties;
        protected Button BtnSubmit;
        protected Button BtnCancel;
        protected EncodedLiteral EncodedLiteral1;

        /// <summary>
        /// Gets the web id.
        /// </summary>
        protected System.Guid WebId
        {
            get
            {
                // A malformed "Web" value makes the Guid constructor throw a FormatException,
                // unlike ListId, which falls back to Guid.Empty.
                if (!string.IsNullOrEmpty(Request.QueryString["Web"]))
                {
                    return new Guid(Request.QueryString["Web"]);
                }
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Gets the list id.
        /// </summary>
        protected Guid ListId
        {
            get
            {
                Guid guid;
                // Both a missing and a malformed "List" value produce Guid.Empty, which List
                // treats as "no list".
                if (!string.IsNullOrEmpty(Request.QueryString["List"]))
                {
                    try
                    {
                        guid = new Guid(Request.QueryString["List"]);
                    }
                    catch
                    {
                        guid = Guid.Empty;
                    }
                }
                else
                {
                    return Guid.Empty;
                }
                return guid;
            }
        }

        /// <summary>
        /// Gets the item id.
        /// </summary>
        protected int ItemId
        {
            get
            {
                // int.Parse throws on a non-numeric "ID"; a missing value gives 0.
                if (!string.IsNullOrEmpty(Request.QueryString["ID"]))
                {
                    return int.Parse(Request.QueryString["ID"]);
                }
                return 0;
            }
        }

        protected SPList _list;
        protected SPList List
        {
            get
            {
                // Looked up once per request and cached; it stays null while ListId is Guid.Empty.
                if (_list == null && ListId != Guid.Empty)
                {
                    _list = Web.Lists[ListId];
                }
                return _list;
            }
        }

        private SPListItem taskItem;

        protected SPListItem TaskItem
        {
            get
            {
                // Cached after the first read, so every later call in the same request sees the
                // same task item; it stays null when no list is resolved.
                if (taskItem == null && List != null)
                {
                    taskItem = List.GetItemById(ItemId);
                }
                return taskItem;
            }
        }

        /// <summary>
        /// Handles the Init event of the Page control.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            // ValidateUser runs before CreatePage so that a denied user is redirected before any
            // task data is rendered. The input controls are created here, during Init, so they
            // exist before view state and posted values are loaded into them on postback.
            base.OnInit(e);
            this.helper = new ConfigPageHelper(this);
            this.ValidateUser();
            this.CreatePage();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs after CreatePage, so the "Related Content" row always ends up as the last row
            // of FormTable; GetData relies on that when it skips the final row.
            BindWorkflowItemInfo();
        }

        protected SPRegionalSettings Region
        {
            get
            {
                // Supplies the locale, 24-hour mode and calendar type that CreatePage applies to
                // every date control.
                return SPContext.Current.Web.RegionalSettings;
            }
        }

        /// <summary>
        /// Handles the PreRender event of the Page control.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // Once the task is Completed the form is read-only, so the submit button is hidden on
            // every later visit.
            this.BtnSubmit.Visible = !this.IsRequested();

            ScriptLink.RegisterScriptAfterUI(this.Page, "SP.Core.js", false, true);
            ScriptLink.RegisterScriptAfterUI(this.Page, "CUI.js", false, true);
            ScriptLink.RegisterScriptAfterUI(this.Page, "core.js", true, false);
            ScriptLink.RegisterScriptAfterUI(this.Page, "SP.Ribbon.js", false, true);
            ScriptLink.RegisterScriptAfterUI(this.Page, "SP.Runtime.js", false, true);
            ScriptLink.RegisterScriptAfterUI(this.Page, "SP.js", false, true);

            this.Page.ClientScript.RegisterClientScriptInclude("jquery", this.Web.Url + "/_layouts/ElriFen.Workflow/JSLibrary/jquery-1.5.2.min.js");

            string script;
            // IsDlg is present when the page is opened in a SharePoint modal dialog; the script
            // then closes the dialog with an OK result instead of closing the browser window.
            if (!string.IsNullOrEmpty(this.Request["IsDlg"]))
            {
                script = @"
                   <script language='javascript' type='text/javascript'>
                        $(function(){
                             SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.OK, '');
                        });
                    </script>
                    ";

            }
            else
            {
                script = @"
                   <script language='javascript' type='text/javascript'>
                        $(function(){
                             window.open('','_parent','');  
                             window.close();
                        });
                    </script>
                    ";
                // Outside a dialog, cancel closes the window on the client and returns false, so
                // no postback reaches BtnCancel_Click. In a dialog, the postback sets NeedClose
                // and the dialog script closes it.
                this.BtnCancel.OnClientClick = "window.close();return false;";
            }

            if (NeedClose)
            {
                // The script is only emitted after a successful submit or a cancel postback, so a
                // normal page load never closes itself.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "onload", script);
            }

            CssRegistration.Register("forms.css");

            base.OnPreRender(e);
        }

        /// <summary>
        /// Creates the page.
        /// </summary>
        private void CreatePage()
        {
            // Rows are added in the same order as this list; GetData later pairs row i with
            // variable i from a fresh call to GetVariableFields.
            List<DataVariablePair> list = this.GetVariableFields();

            TableRow row = null;
            Control control = null;
            Label labError = null;

            Hashtable properties = GetExternalProperties();

            bool isRequested = this.IsRequested();

            foreach (DataVariablePair pair in list)
            {
                row = new TableRow();
                TableCell cellLeft = new TableCell();
                cellLeft.CssClass = "ms-formlabel";
                cellLeft.Attributes["width"] = "25%";
                cellLeft.Style.Add("font-weight", "normal");
                Label lblTitle = new Label();
                lblTitle.Text = pair.DataName;
                cellLeft.Controls.Add(lblTitle);
                Label lblRequired = new Label();
                lblRequired.Style[HtmlTextWriterStyle.Color] = "red";
                lblRequired.Style[HtmlTextWriterStyle.MarginLeft] = "2px";
                // Every variable is marked with a red asterisk because TestDataValue rejects any
                // empty value, whatever its type.
                lblRequired.Text = "*";
                cellLeft.Controls.Add(lblRequired);
                row.Cells.Add(cellLeft);

                TableCell cellRight = new TableCell();
                cellRight.CssClass = "ms-formbody ms-authoringcontrols";


                // A Completed task shows stored values as text instead of input controls, so
                // GetData must not run against such a form.
                if (!isRequested)
                {
                    // DataType holds an SPFieldType enum name, so each branch compares against the
                    // enum's ToString text.
                    if (pair.DataType == SPFieldType.Choice.ToString())
                    {
                        control = new DropDownList();
                        DropDownList choiceList = control as DropDownList;
                        if (!string.IsNullOrEmpty(pair.DataExternal))
                        {
                            // DataExternal holds one choice per line; empty lines are kept as
                            // empty options because StringSplitOptions.None is used.
                            string[] choices = pair.DataExternal.Split(new string[] { "\n" }, StringSplitOptions.None);

                            foreach (var item in choices)
                            {
                                choiceList.Items.Add(new ListItem(item));
                            }
                        }

                    }
                    else if (pair.DataType == SPFieldType.DateTime.ToString())
                    {
                        control = new DateTimeControl();
                        DateTimeControl dateControl = control as DateTimeControl;
                        // Enum.Parse receives the numeric text of the region's calendar type,
                        // which maps to the SPCalendarType member with that value.
                        dateControl.LocaleId = Convert.ToInt32(this.Region.LocaleId);
                        dateControl.HoursMode24 = this.Region.Time24;
                        dateControl.Calendar = (SPCalendarType)Enum.Parse(typeof(SPCalendarType), this.Region.CalendarType.ToString());
                        dateControl.IsRequiredField = true;
                    }
                    else if (pair.DataType == SPFieldType.Boolean.ToString())
                    {
                        control = new DropDownList();
                        DropDownList boolList = control as DropDownList;
                        // These two items produce "True" or "False", the only texts that the
                        // Boolean branch of TestDataValue accepts.
                        boolList.Items.Add("True");
                        boolList.Items.Add("False");
                    }
                    else if (pair.DataType == SPFieldType.User.ToString())
                    {
                        control = new PeopleEditor();
                        PeopleEditor editor = control as PeopleEditor;
                        editor.SelectionSet = "User,DL,SecGroup,SPGroup";
                    }
                    else if (pair.DataType == SPFieldType.Note.ToString())
                    {
                        control = new TextBox();
                        TextBox textbox = control as TextBox;
                        textbox.TextMode = TextBoxMode.MultiLine;
                        // The mce_editable class marks the text box for the TinyMCE rich text
                        // editor, which is why a stored Note value is later shown as unencoded
                        // HTML.
                        textbox.CssClass = "mce_editable";
                    }
                    else
                    {
                        control = new TextBox();
                        (control as TextBox).CssClass = "ms-input";
                    }

                    if (control != null)
                    {
                        labError = new Label();
                        labError.Style[HtmlTextWriterStyle.Color] = "red";
                        // The error label is always added right after the input control, so
                        // GetData can read it as Controls[1] of the cell while the input is
                        // Controls[0].
                        labError.ID = string.Format("{0}_{1}", "Error", pair.DataName);
                        labError.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RequiredData);
                        labError.Visible = false;
                        // For a variable named "Amount" the ID becomes "RequestData__Amount" (see
                        // GetControlName).
                        control.ID = GetControlName(pair.DataName);
                        cellRight.Controls.Add(control);
                        cellRight.Controls.Add(labError);
                    }


                }
                else
                {
                    // A Note value is the rich text editor's HTML; other values are plain text.
                    cellRight.Text = pair.DataType == SPFieldType.Note.ToString() ? pair.DataValue : SPHttpUtility.HtmlEncode(pair.DataValue);
                }

                if (!string.IsNullOrEmpty(pair.DataDescription) && !isRequested)
                {
                    HtmlGenericControl description = new HtmlGenericControl("div");
                    // The description is inserted as raw HTML and is shown only while the form is
                    // editable.
                    description.InnerHtml = pair.DataDescription;
                    cellRight.Controls.Add(description);
                }

                row.Cells.Add(cellRight);
                this.FormTable.Rows.Add(row);
            }
        }

        /// <summary>
        /// Resource names passed to ProjectGlobal.ResourceManager.Core.GetText for the validation
        /// messages shown under each input.
        /// </summary>
        private class ResourceKey
        {
            public static readonly string RequiredData = "RequestDataEdit_RequiredData";
            public static readonly string IntegerError = "RequestDataEdit_IntegerError";
            public static readonly string IntegerOutOfScope = "RequestDataEdit_IntegerOutOfScope";
            public static readonly string NumberError = "RequestDataEdit_NumberError";
        }
        /// <summary>
        /// Gets the variable fields.
        /// </summary>
        /// <returns></returns>
        private List<DataVariablePair> GetVariableFields()
        {
            Hashtable externalData = this.GetExternalProperties();
            // The task's extended properties carry the variables as a serialized
            // List<DataVariablePair> under RequestDataActivity.VARIABLESMAPPINGKEY; an empty value
            // gives null.
            string strMapping = externalData[RequestDataActivity.VARIABLESMAPPINGKEY].ToString();
            if (!string.IsNullOrEmpty(strMapping))
            {
                return SerializeUtil.Deserialize(typeof(List<DataVariablePair>), strMapping) as List<DataVariablePair>;
            }

            return null;
        }

        /// <summary>
        /// Validates the current user.
        /// </summary>
        private void ValidateUser()
        {
            // Site administrators skip the check entirely; everyone else must match the task's
            // AssignedTo value.
            if (!this.Web.CurrentUser.IsSiteAdmin)
            {
                string currentUserName = this.Context.User.Identity.Name.ToLower();
                bool allowed = false;

                try
                {
                    string principalName = SPContext.Current.Web.CurrentUser.LoginName.ToLower();

                    // The AssignedTo text is parsed into a user value; when it resolves to no
                    // user, its lookup id is treated as a site group id and membership of the
                    // current user decides.
                    SPFieldUserValue user = new SPFieldUserValue(this.Web, this.TaskItem[SPBuiltInFieldId.AssignedTo].ToString());
                    if (user.User == null)
                    {
                        allowed = this.Web.SiteGroups.GetByID(user.LookupId).ContainsCurrentUser;
                    }
                    else
                    {
                        // A user matches either by the request identity name or by the SharePoint
                        // login name, compared case-insensitively.
                        allowed = user.User.LoginName.ToLower() == currentUserName || principalName == user.User.LoginName.ToLower();
                    }
                }
                catch (Exception)
                {
                }

                // Any exception above leaves allowed false, so a missing task, an empty AssignedTo
                // or an unknown group all end in the access denied page.
                if (!allowed)
                {
                    ProjectGlobal.RedirectToAccessDeniedPage();
                }
            }
        }

        /// <summary>
        /// Determines whether requested.
        /// </summary>
        /// <returns>
        ///     <c>true</c> if requested; otherwise, <c>false</c>.
        /// </returns>
        private bool IsRequested()
        {
            Hashtable externalData = this.GetExternalProperties();
            // The ordinal comparison is case-sensitive: only the exact text "Completed" counts as
            // requested.
            return externalData.Contains("TaskStatus") && string.CompareOrdinal((string)externalData["TaskStatus"], "Completed") == 0;
        }

        /// <summary>
        /// Gets the external properties.
        /// </summary>
        /// <returns>the external properties.</returns>
        private Hashtable GetExternalProperties()
        {
            // The extended properties are read from the task item on every call, so
            // BtnSubmit_Click sees the current status, not a cached one.
            return SPWorkflowTask.GetExtendedPropertiesAsHashtable(this.TaskItem);
        }

        /// <summary>
        /// Gets the control value.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns>the control value.</returns>
        private string GetControlValue(Control control)
        {
            string result = string.Empty;
            if (control is TextBox)
            {
                result = (control as TextBox).Text;
            }
            else if (control is PeopleEditor)
            {
                PeopleEditor editor = control as PeopleEditor;
                // All resolved and unresolved account entries are joined with commas, for example
                // two accounts give "a,b"; an empty editor gives an empty string.
                string[] ss = Array.ConvertAll<object, string>(editor.Accounts.ToArray(), o => o.ToString());
                result = string.Join(",", ss);
            }
            else if (control is DateTimeControl)
            {
                DateTimeControl dateControl = control as DateTimeControl;
                // An invalid or empty date yields an empty string, which TestDataValue then
                // rejects as missing.
                dateControl.Validate();
                if (dateControl.IsValid && !dateControl.IsDateEmpty)
                {
                    result = dateControl.SelectedDate.ToString();
                }
                else
                {
                    result = string.Empty;
                }
            }
            else if (control is RadioButton)
            {
                result = (control as RadioButton).Checked.ToString();
            }
            else if (control is DropDownList)
            {
                // For a DropDownList, Text is the selected item's value.
                result = (control as DropDownList).Text;
            }

            // A control of any other type yields an empty string and so fails the required check.
            return result;
        }

        /// <summary>
        /// Test if the value is OK.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="variable">The variable.</param>
        /// <param name="outValue">The out value.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>True or false indicating if the value is OK.</returns>
        private bool TestDataValue(string value, DataVariablePair variable, out string outValue, out string errorMessage)
        {
            bool result = true;
            // By default the value passes through unchanged and the message is the required-data
            // text; only the numeric branches replace either.
            outValue = value;
            errorMessage = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RequiredData); 
            if (string.IsNullOrEmpty(value))
            {
                // Every variable is required, so an empty value fails for every type.
                return false;
            }
            
            if (variable.DataType == SPFieldType.Boolean.ToString())
            {
                bool tempBool;
                // bool.TryParse accepts "True" or "False" in any letter case and with surrounding
                // spaces.
                result = bool.TryParse(value, out tempBool);
            }
            else if (variable.DataType == SPFieldType.Integer.ToString())
            {
                string pattern = "\\b[1-9]\\d*\\b";
                Regex re = new Regex(pattern); 
                if (!re.IsMatch(value))
                {
                    result = false;
                    errorMessage = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.IntegerError); 
                }

                int tempInt;
                // int.TryParse decides the final result here; a value beyond the Int32 range, for
                // example "3000000000", fails and reports the out-of-scope message.
                result = int.TryParse(value, out tempInt);
                if (!result)
                {
                    errorMessage = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.IntegerOutOfScope); 
                }
            }
            else if (variable.DataType == SPFieldType.Number.ToString() || variable.DataType == SPFieldType.Currency.ToString())
            {
                string pattern = "\\b[1-9]\\d*(\\.[0-9]+){0,1}\\b";
                Regex re = new Regex(pattern);
                if (!re.IsMatch(value))
                {
                    errorMessage = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.NumberError); 
                    result = false;
                }
                double tempDouble;
                // The parsed value is written back in its own formatting, so "3.50" is stored as
                // "3.5".
                result = double.TryParse(value, out tempDouble);
                if (result)
                {
                    outValue = tempDouble.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        private bool GetData(out string strMapping)
        {
            List<DataVariablePair> variablePairs = this.GetVariableFields();
            TableRow row = null;
            strMapping = string.Empty;

            Control control;
            string newData;
            bool result = true;
            // The last row of FormTable is the "Related Content" row added by Page_Load, so the
            // loop stops one row short to cover only the variable rows.
            for (int i = 0; i < this.FormTable.Rows.Count - 1; i++)
            {
                row = this.FormTable.Rows[i];
                control = row.Cells[1].Controls[0];
                string strValue = GetControlValue(control);
                Label LabError = row.Cells[1].Controls[1] as Label;

                string errorMessage = LabError.Text;
                // Each failing row shows its own message; processing continues so every invalid
                // input is flagged in one pass.
                if (TestDataValue(strValue, variablePairs[i], out newData, out errorMessage))
                {
                    variablePairs[i].DataValue = newData;
                    LabError.Visible = false;
                }
                else
                {
                    LabError.Text = errorMessage;
                    LabError.Visible = true;
                    result = false;
                }
            }
            // The variables are serialized only when every row passes; otherwise strMapping stays
            // empty and nothing is saved.
            if (result)
                strMapping = SerializeUtil.Seralize(variablePairs);
            return result;
        }

        private void BindWorkflowItemInfo()
        {
            // The task carries the id of the list and item its workflow runs on; these are
            // resolved in the current web.
            Guid initListId = new Guid(TaskItem[SPBuiltInFieldId.WorkflowListId].ToString());
            int initListItemId = int.Parse(TaskItem[SPBuiltInFieldId.WorkflowItemId].ToString());
            SPList initList = Web.Lists[initListId];
            SPListItem item = initList.GetItemById(initListItemId);

            TableRow row = new TableRow();
            TableCell cellLeft = new TableCell();
            cellLeft.CssClass = "ms-formlabel";
            cellLeft.Attributes["width"] = "25%";
            cellLeft.Style.Add("font-weight", "normal");
            cellLeft.Text = "Related Content";
            row.Cells.Add(cellLeft);

            TableCell cellRight = new TableCell();
            cellRight.Text = ConvertToString(item, initList.Fields[SPBuiltInFieldId.Title]);
            cellRight.CssClass = "ms-formbody ms-authoringcontrols";
            row.Cells.Add(cellRight);
            
            // This row links to the workflow item, while its individual field values go into
            // rptProperties.
            FormTable.Rows.Add(row);
            TableCell cellFieldLeft = null, cellFieldRight = null;
            foreach (SPField field in initList.Fields)
            {
                if (IsValidField(field))
                {
                    row = new TableRow();
                    cellFieldLeft = new TableCell();
                    cellFieldLeft.CssClass = "ms-formlabel";
                    cellFieldLeft.Attributes["width"] = "25%";
                    cellFieldLeft.Style.Add("font-weight", "normal");
                    cellFieldLeft.Text = field.Title;
                    row.Cells.Add(cellFieldLeft);
                    cellFieldRight = new TableCell();
                    cellFieldRight.CssClass = "ms-formbody ms-authoringcontrols";
                    cellFieldRight.Text = ConvertToString(item, field);
                    row.Cells.Add(cellFieldRight);
                    rptProperties.Rows.Add(row);
                }

            }
        }

        private bool IsValidField(SPField field)
        {
            // A field listed in SpecialFields is always shown, even when the flags below would
            // hide it.
            if (SpecialFields.IndexOf(field.Id.ToString()) >= 0)
            {
                return true;
            }

            // Display, list-settings and edit-form flags hide a field only when explicitly false;
            // a null flag counts as shown.
            if (field.ShowInDisplayForm != null && !field.ShowInDisplayForm.Value)
            {
                return false;
            }

            if (field.ShowInListSettings != null && !field.ShowInListSettings.Value)
            {
                return false;
            }

            if (field.Hidden || field.ReadOnlyField || !field.ShowInVersionHistory)
            {
                return false;
            }

            if (field.ShowInEditForm != null)
            {
                if (!field.ShowInEditForm.Value)
                {
                    return false;
                }
            }

            return true;
        }

        private string ConvertToString(SPListItem item, SPField field)
        {
            string valueString = string.Empty;
            if (item != null && field != null)
            {
                try
                {
                    if (field.Id == SPBuiltInFieldId.Title)
                    {
                        // The title is HTML-encoded and wrapped in a link to the list's default
                        // display form, for example "DispForm.aspx?ID=7" for item 7.
                        valueString = string.Format("<A href='{0}?ID={1}'>{2}</A>", item.ParentList.DefaultDisplayFormUrl, item.ID, SPHttpUtility.HtmlEncode(field.GetFieldValueAsText(item[field.Id])));
                    }
                    else if (CreatedByAndModifiedByField.IndexOf(field.Id.ToString()) >= 0)
                    {
                        // The stored user value has the form "5;#Name"; splitting on ";" and "#"
                        // with empty entries removed gives ["5","Name"], which becomes a link to
                        // userdisp.aspx?ID=5 showing Name.
                        string[] userData = item[field.Id].ToString().Split(new string[] { ";", "#" }, StringSplitOptions.RemoveEmptyEntries);
                        valueString = string.Format("<A href='{0}/_layouts/15/userdisp.aspx?ID={1}'>{2}</A>", this.Web.Url.ToLower(), userData[0], userData[1]);
                    }
                    else if (field is SPFieldMultiLineText)
                    {
                        SPFieldMultiLineText textField = field as SPFieldMultiLineText;

                        if (textField != null && textField.AppendOnly)
                        {
                            // An append-only text field keeps its entries in version history, so
                            // FieldUtility builds the HTML from those versions instead of from the
                            // current value.
                            valueString = FieldUtility.GetAppendtextAsHtml(item, field.Title);
                        }
                        else
                        {
                            valueString = field.GetFieldValueAsHtml(item[field.Id]);
                        }
                    }
                    else
                    {
                        valueString = SPHttpUtility.HtmlEncode(field.GetFieldValueAsText(item[field.Id]));
                    }
                }
                catch
                {
                    // Any failure while reading or formatting a value leaves the cell empty
                    // instead of breaking the page.
                    valueString = string.Empty;
                }
            }

            return valueString;
        }
        /// <summary>
        /// Gets the name of the control.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>the name of the control.</returns>
        private string GetControlName(string name)
        {
            // The literal already ends with "_" and the format adds another, so "Amount" becomes
            // "RequestData__Amount".
            return string.Format("{0}_{1}", "RequestData_", name);
        }

        /// <summary>
        /// Handles the Click event of the BtnSubmit control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        protected void BtnSubmit_Click(object sender, EventArgs e)
        {
            this.Validate();
            Hashtable data = this.GetExternalProperties();
            // The status is checked again on submit, so a repeated postback after completion
            // writes nothing.
            if (!data.Contains("TaskStatus") || string.CompareOrdinal((string)data["TaskStatus"], "Completed") != 0)
            {
                if (this.IsValid)
                {
                    Hashtable newData = new Hashtable();
                    newData["TaskStatus"] = "Completed";
                    string strMappingData;
                    bool blSucceed = GetData(out strMappingData);
                    if (blSucceed)
                    {
                        newData[RequestDataActivity.VARIABLESMAPPINGKEY] = strMappingData;
                        // Both the Completed status and the new variable values are written in one
                        // AlterTask call; then the button is hidden and OnPreRender emits the
                        // closing script.
                        SPWorkflowTask.AlterTask(this.TaskItem, newData, true);
                        this.BtnSubmit.Visible = false;
                        NeedClose = true;
                    }
                }
            }


        }

        /// <summary>
        /// Handles the Click event of the BtnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        protected void BtnCancel_Click(object sender, EventArgs e)
        {
            // Only sets the flag; OnPreRender then emits the script that closes the dialog or
            // window without saving anything.
            NeedClose = true;
        }

        

    }
}
