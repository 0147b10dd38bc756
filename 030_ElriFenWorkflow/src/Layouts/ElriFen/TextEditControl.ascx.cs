/*
 * Edits the value for one SharePoint field in a workflow step. The author either types free text
 * into txtBody on panel2, or picks a column, special field or workflow variable with ColumnPicker1
 * on panel1. IDs, field type and the current field's location live in ViewState so they survive
 * postbacks, and the SPField itself is reloaded lazily from the saved GUIDs. Page_Load chooses the
 * visible panel from the field type, sets up the picker on first load only, and fills
 * spbColumnPicker with grouped insert items built by BindData. TextValue and Tags read back from
 * whichever panel is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using System.Web.Security;
using ElriFen.Workflow.Controls.Data;
using ElriFen.SharePoint;
using WorkflowUtility = ElriFen.Workflow.Common.WorkflowUtility;

namespace ElriFen.Workflow.Layouts.ElriFen
{
    public partial class TextEditControl : UserControl
    {
        /// <summary>
        /// Resource keys for the three picker group titles. Page_Load and BindData both use them,
        /// so the titles match.
        /// </summary>
        private class ResourceKey
        {
            public static readonly string ColumnTitle = "Control_ColumnPicker_ItemGroup_Column";
            public static readonly string VariableTitle = "Control_ColumnPicker_ItemGroup_WorkflowVariable";
            public static readonly string SpecialTitle = "Control_ColumnPicker_ItemGroup_Special";
        }

        /// <summary>
        /// The source web is not kept in ViewState and has to be set on every request. Without it
        /// GetPickerItemGroupCollection returns null.
        /// </summary>
        private SPWeb __sourceWeb;
        /// <summary>
        /// Cache for CurrentField. It is empty after a postback until the getter rebuilds it from
        /// ViewState.
        /// </summary>
        private SPField currentField;

        public string FieldId
        {
            get
            {
                if (this.ViewState["FieldId"] != null)
                {
                    return this.ViewState["FieldId"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set { this.ViewState["FieldId"] = value; }
        }

        public string WebId
        {
            get
            {
                if (this.ViewState["WebId"] != null)
                {
                    return this.ViewState["WebId"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set { this.ViewState["WebId"] = value; }
        }

        /// <summary>
        /// The stored ID is returned in braces. For example "abc" becomes "{abc}", while a value
        /// that already contains "{" is returned as stored.
        /// </summary>
        public string ListId
        {
            get
            {
                object storedListId = this.ViewState["ListId"];
                if (storedListId != null)
                {
                    string listId = storedListId.ToString();
                    if (listId.IndexOf("{") < 0)
                    {
                        listId = "{" + listId + "}";
                    }
                    return listId;
                }
                else
                {
                    return string.Empty;
                }
            }
            set { this.ViewState["ListId"] = value; }
        }

        public string SourceListId
        {
            get { return this.ViewState["SourceListId"] == null ? string.Empty : this.ViewState["SourceListId"].ToString(); }
            set { this.ViewState["SourceListId"] = value; }
        }

        public string WorkflowID
        {
            get { return this.ViewState["WorkflowID"] == null ? string.Empty : this.ViewState["WorkflowID"].ToString(); }
            set { this.ViewState["WorkflowID"] = value; }
        }

        /// <summary>
        /// In picker mode the result is the picker's selected value. Otherwise it is the textbox
        /// text passed through EncodeSpecialChars, which returns it unchanged. The setter always
        /// writes to the textbox, even in picker mode.
        /// </summary>
        public string TextValue
        {
            get
            {
                if (this.panel1.Visible)
                {
                    return this.ColumnPicker1.SelectedValue;
                }
                else
                {
                    return EncodeSpecialChars(this.txtBody.Text);
                }
            }
            set { this.txtBody.Text = value; }
        }

        /// <summary>
        /// In picker mode this yields at most one tag: the one whose TagName equals the selected
        /// value. In text mode the typed text is analysed against the same groups the insert picker
        /// offers. No match, or any exception, gives null.
        /// </summary>
        public ReferenceTagCollection Tags
        {
            get
            {
                try
                {
                    if (this.panel1.Visible)
                    {
                        var tags = new ReferenceTagCollection();
                        var pickedTag = this.ColumnPicker1.ReferenceTags.Find(tag=>this.ColumnPicker1.SelectedValue==tag.TagName);
                        if(pickedTag!=null)
                        {
                            tags.Add(pickedTag);
                            return tags;
                        }
                    }
                    else
                    {
                        return ConditionTagReferenceAnalyzer.GetInReferencedTagsBySourceData(txtBody.Text, GetPickerItemGroupCollection());
                    }
                }
                catch { }
                return null;
            }
        }

        public string SelectedValue
        {
            get { return this.ViewState["SelectedValue"] == null ? string.Empty : this.ViewState["SelectedValue"].ToString(); }
            set { this.ViewState["SelectedValue"] = value; }
        }

        /// <summary>
        /// Only Note fields can be rich. The answer comes from the field's RichText setting, and it
        /// is false whenever CurrentField cannot be loaded.
        /// </summary>
        public bool IsRichMode
        {
            get
            {
                if (this.FieldType == SPFieldType.Note && this.CurrentField != null)
                {
                    SPFieldMultiLineText field = (SPFieldMultiLineText)this.CurrentField;
                    if (field != null)
                    {
                        return field.RichText;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Falls back to Compatible when the field is not a loadable Note field.
        /// </summary>
        private SPRichTextMode RichTextMode
        {
            get
            {
                if (this.FieldType == SPFieldType.Note && this.CurrentField != null)
                {
                    SPFieldMultiLineText field = (SPFieldMultiLineText)this.CurrentField;
                    if (field != null)
                    {
                        return field.RichTextMode;
                    }
                }
                return SPRichTextMode.Compatible;
            }
        }

        public SPWeb SourceWeb
        {
            get { return __sourceWeb; }
            set { __sourceWeb = value; }
        }

        /// <summary>
        /// Unset means Text, which SetControlVisible turns into a single-line box of at most 255
        /// characters.
        /// </summary>
        public SPFieldType FieldType
        {
            get { return this.ViewState["fieldType"] == null ? SPFieldType.Text : (SPFieldType)this.ViewState["fieldType"]; }
            set { this.ViewState["fieldType"] = value; }
        }

        /// <summary>
        /// The getter reopens the site and web only when nothing is cached and all four GUIDs are
        /// saved. The setter saves those GUIDs, and null clears all four.
        /// </summary>
        internal SPField CurrentField
        {
            get
            {
                if (this.currentField == null && this.ViewState["CurrentFieldSiteID"] != null && this.ViewState["CurrentFieldWebID"] != null && this.ViewState["CurrentFieldListID"] != null && this.ViewState["CurrentFieldID"] != null)
                {
                    using (SPSite site = new SPSite((Guid)this.ViewState["CurrentFieldSiteID"]))
                    {
                        using (SPWeb web = site.OpenWeb((Guid)this.ViewState["CurrentFieldWebID"]))
                        {
                            SPList list = web.Lists[(Guid)this.ViewState["CurrentFieldListID"]];
                            this.currentField = list.Fields[(Guid)this.ViewState["CurrentFieldID"]];
                        }
                    }
                }
                return this.currentField;
            }
            set
            {
                this.currentField = value;
                if (this.currentField != null)
                {
                    this.ViewState["CurrentFieldSiteID"] = this.currentField.ParentList.ParentWeb.Site.ID;
                    this.ViewState["CurrentFieldWebID"] = this.currentField.ParentList.ParentWeb.ID;
                    this.ViewState["CurrentFieldListID"] = this.currentField.ParentList.ID;
                    this.ViewState["CurrentFieldID"] = this.currentField.Id;
                }
                else
                {
                    this.ViewState["CurrentFieldSiteID"] = null;
                    this.ViewState["CurrentFieldWebID"] = null;
                    this.ViewState["CurrentFieldListID"] = null;
                    this.ViewState["CurrentFieldID"] = null;
                }
            }
        }

        /// <summary>
        /// Detection is a substring match on the field type's TypeName.
        /// </summary>
        private bool IsElriFenCascadedLookup
        {
            get
            {
                if (this.CurrentField != null)
                {
                    if (CurrentField.FieldTypeDefinition.TypeName.IndexOf("Rentanor.SharePoint.LookupPro.CascadedLookup")>=0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private bool IsElriFenMultiCascadedLookup
        {
            get
            {
                if (IsElriFenCascadedLookup)
                {
                    SPFieldLookup lookup = this.CurrentField as SPFieldLookup;
                    return lookup.AllowMultipleValues;
                }
                return false;
            }
        }

        /// <summary>
        /// SetControlVisible runs on every request so that the panel choice follows FieldType. The
        /// picker is configured only on the first load and keeps that setup across postbacks.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.SetControlVisible();
            if (!Page.IsPostBack)
            {
                // Bind column and workflow variable groups
                this.ColumnPicker1.WorkflowID = this.WorkflowID;
                this.ColumnPicker1.FilterType = this.FieldType;
                this.ColumnPicker1.SpecialGroupTitle = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.SpecialTitle);
                this.ColumnPicker1.VariableGroupTitle = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.VariableTitle);
                this.ColumnPicker1.ColumnGroupTitle = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ColumnTitle);
                if (string.IsNullOrEmpty(this.SourceListId))
                {
                    this.ColumnPicker1.ListID = Guid.Empty;
                }
                else
                {
                    // SourceListId must be a valid GUID string here, or the Guid constructor
                    // throws.
                    this.ColumnPicker1.ListID = new Guid(this.SourceListId);
                }
                BindSPBColumnPicker();
            }

            // Assigned on every request, because the picker gets CurrentField from this control
            // each time.
            this.ColumnPicker1.CurrentField = this.CurrentField;
            if (this.IsRichMode)
            {
                this.spbColumnPicker.TargetControlType = "TinyMce";
                this.spbColumnPicker.Attributes.Add("IsTinyMceControl", "true");
            }
            // The insert picker is hidden when it has one item or none.
            this.spbColumnPicker.Visible = this.spbColumnPicker.Items.Count > 1;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Rich mode turns the textbox into a 175-high editor area marked with the mce_editable
            // class.
            if (this.IsRichMode)
            {
                this.txtBody.Height = 175;
                this.txtBody.CssClass = "mce_editable";
            }
            if (this.panel2.Visible && !this.IsRichMode)
            {
                string scriptString = "FocusTextBox";
                // The script key is shared by every instance of this control type, so on a page
                // with several instances only the first visible plain textbox gets focus.
                if (!this.Page.ClientScript.IsStartupScriptRegistered(this.GetType(), scriptString))
                {
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), scriptString, string.Format("document.getElementById('{0}').focus();", this.txtBody.ClientID), true);
                }
            }
            // Pushes the ViewState-held selection to the picker on every render.
            this.ColumnPicker1.InitSelectedValue = this.SelectedValue;
        }


        /// <summary>
        /// Returns its input unchanged, so the typed text is passed through as is.
        /// </summary>
        private string EncodeSpecialChars(string str)
        {
            return str;
        }

        /// <summary>
        /// Maps the field type to an input. DateTime, Boolean, Number, Currency and URL use the
        /// picker. Note uses the textbox as set by the markup. Text, Choice, Lookup, MultiChoice
        /// and File use a single-line box of at most 255 characters. Any other type uses the picker
        /// for Managed Metadata fields and the textbox otherwise.
        /// </summary>
        private void SetControlVisible()
        {
            switch (this.FieldType)
            {
                case SPFieldType.DateTime:
                case SPFieldType.Boolean:
                case SPFieldType.Number:
                case SPFieldType.Currency:
                case SPFieldType.URL:
                    this.panel2.Visible = false;
                    this.panel1.Visible = true;
                    break;
                case SPFieldType.Note:
                    this.panel2.Visible = true;
                    this.panel1.Visible = false;
                    break;
                case SPFieldType.Text:
                    this.panel2.Visible = true;
                    this.txtBody.TextMode = TextBoxMode.SingleLine;
                    this.txtBody.MaxLength = 255;
                    this.txtBody.CssClass = "ms-input";
                    this.panel1.Visible = false;
                    break;
                case SPFieldType.Choice:
                case SPFieldType.Lookup:
                case SPFieldType.MultiChoice:
                case SPFieldType.File:
                    this.panel2.Visible = true;
                    this.txtBody.TextMode = TextBoxMode.SingleLine;
                    this.txtBody.MaxLength = 255;
                    this.panel1.Visible = false;
                    break;
                default:
                    // The check is done on the display name "Managed Metadata".
                    if (this.CurrentField != null && this.CurrentField.FieldTypeDefinition.TypeDisplayName == "Managed Metadata")
                    {
                        // Taxonomy field
                        this.panel2.Visible = false;
                        this.panel1.Visible = true;
                        break;
                    }
                    else
                    {
                        this.panel2.Visible = true;
                        this.panel1.Visible = false;
                        break;
                    }
            }
        }

        private void BindSPBColumnPicker()
        {
            // The groups are null when SourceWeb or SourceListId is missing, or when a WebId is
            // set but CurrentField cannot be loaded.
            PickerItemGroupCollection groups = this.GetPickerItemGroupCollection();
            this.spbColumnPicker.DataSource = groups;
            this.spbColumnPicker.DataBind();
        }
        
        private PickerItemGroupCollection GetPickerItemGroupCollection()
        {
            PickerItemGroupCollection groups=null;
            // Groups are built only when both a source web and a source list ID are present, and
            // stay null otherwise.
            if (this.SourceWeb != null && !string.IsNullOrEmpty(this.SourceListId))
            {
                SPList sourceList = this.SourceWeb.Lists.GetList(new Guid(this.SourceListId), true);
                if (string.IsNullOrEmpty(this.WebId))
                {
                    groups = BindData(sourceList, null);
                }
                else
                {
                    using (SPWeb webContext = this.SourceWeb.Site.OpenWeb(this.WebId))
                    {
                        if (this.CurrentField != null)
                        {
                            SPList parentList = this.CurrentField.ParentList;
                            groups = BindData(sourceList, parentList);
                        }
                    }
                }
            }
            return groups;
        }

        /// <summary>
        /// Always returns the three groups in a fixed order: columns, special fields, then workflow
        /// variables. Any of them may be empty.
        /// </summary>
        private PickerItemGroupCollection BindData(SPList sourceList, SPList currentList)
        {
            PickerItemGroup columnGroups = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ColumnTitle));
            PickerItemGroup specialGroups = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.SpecialTitle));
            PickerItemGroup workflowVariables = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.VariableTitle));
            PickerItemGroupCollection groups = new PickerItemGroupCollection();
            groups.Add(columnGroups);
            groups.Add(specialGroups);
            groups.Add(workflowVariables);

            ColumnHandler ch = new ColumnHandler(sourceList, null, new WorkflowKeyWords());
            SpecialColumnHandler sch = new SpecialColumnHandler(sourceList, null, new WorkflowKeyWords());
            // For lookups, only source-list lookup columns on the same lookup list as the current
            // field are offered, and dependent lookups are left out. The special group stays empty
            // in this case.
            if (this.FieldType == SPFieldType.Lookup || IsElriFenCascadedLookup)
            {
                SPFieldLookup currFieldLookup = this.CurrentField as SPFieldLookup;
                ColumnPickerItemFormater formatter = new ColumnPickerItemFormater("", new WorkflowKeyWords());
                foreach (SPField field in sourceList.Fields)
                {
                    if (field.Type == SPFieldType.Lookup || field.FieldTypeDefinition.TypeName.Contains("Rentanor.SharePoint.LookupPro.CascadedLookup"))
                    {
                        SPFieldLookup fieldLookup = field as SPFieldLookup;
                        // When the current field cannot be read as a lookup, no columns are added.
                        if (currFieldLookup != null && fieldLookup.LookupList == currFieldLookup.LookupList && !fieldLookup.IsDependentLookup)
                        {
                            string fieldTypeDisplayName = FieldNode.GetFieldTypeDisplayName(fieldLookup);

                            ColumnPickerItem item = new ColumnPickerItem();
                            item.Prefix = formatter.NodePrefix;
                            // The text reads "Title (type display name)", and the value is the
                            // escaped title run through the column formatter.
                            item.Text = formatter.FormatText(string.Format("{0} ({1})", fieldLookup.Title, fieldTypeDisplayName));
                            item.Value = formatter.FormatValue(FieldUtility.EscapeFieldName(fieldLookup.Title));
                            item.SiteID = fieldLookup.ParentList.ParentWeb.Site.ID.ToString();
                            item.WebID = fieldLookup.ParentList.ParentWeb.ID.ToString();
                            item.ListID = fieldLookup.ParentList.ID.ToString();
                            item.FieldID = fieldLookup.Id.ToString();
                            item.FieldTitle = fieldLookup.Title;
                            item.FieldType = fieldLookup.Type.ToString();
                            columnGroups.Add(item);
                        }
                    }
                }
                this.spbColumnPicker.EnableGroup = true;
                if (!string.IsNullOrEmpty(this.WorkflowID))
                {
                    // Variables are filtered to the Lookup type, whatever the current field's own
                    // type is.
                    workflowVariables.AddRange(WorkflowUtility.GetWorkflowVariableList(this.WorkflowID, SPFieldType.Lookup));
                }
            }
            else
            {
                // Columns are filtered against the current field. A null result is skipped.
                List<PickerItem> columns = ch.GetColumnListByFilterField(this.CurrentField);
                if (columns != null)
                {
                    columnGroups.AddRange(columns);
                }
                if (this.FieldType != SPFieldType.Lookup)
                {
                    // Special fields use SpecialPickerItemFormater, so each value is wrapped in
                    // the FieldNode markers.
                    List<PickerItem> source = sch.GetSpecialColumnList(FieldType, new SpecialPickerItemFormater(new WorkflowKeyWords()));
                    specialGroups.AddRange(source);
                }
                if (!string.IsNullOrEmpty(this.WorkflowID))
                {
                    // Bind workflow variable combo
                    List<PickerItem> workflowVariableList = WorkflowUtility.GetWorkflowVariableList(this.WorkflowID, FieldType);
                    workflowVariables.AddRange(workflowVariableList);
                }
                this.spbColumnPicker.EnableGroup = true;
            }
            return groups;
        }
    }
}
