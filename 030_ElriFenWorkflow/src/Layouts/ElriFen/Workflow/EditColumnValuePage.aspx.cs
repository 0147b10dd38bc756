/*
 * Runs a two-step modal dialog that lets the user choose a value for one list column. On the first
 * request a startup script copies the value held by the opener's hidden text box into the sctl
 * hidden field and posts back through Button1. Button1_Click then decodes that value, offers the
 * edit modes the column's type allows and shows the second panel. There the value is entered
 * either through a SharePoint FormField bound to a new-item context or through a TextEditControl.
 * The OK handler stores the value, display text and mode in hidden fields, and a startup script
 * returns them to the opener as it closes the dialog. Query-string parameters are cached in
 * ViewState, and the list context and field are resolved lazily and kept for the rest of the
 * request.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using System.IO;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;

using ElriFen.License;
using ElriFen.Workflow;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Common;

using System.Reflection;
using Microsoft.SharePoint.Taxonomy;
using ElriFen.Web;
using ElriFen.Workflow.Controls.Data;
using ElriFen.Workflow.Controls;

#endregion

namespace ElriFen.Workflow.Layouts.ElriFen.Workflow {
    /// <summary>
    /// OnInit binds the editors to the column and Page_Load sets the first-panel state. The click
    /// handlers switch panels or gather the result, and the SetControlVisibility and RegisterScript
    /// overrides pick the visible editor and the script for the current panel.
    /// </summary>
    public class EditColumnValuePage : PageBase
    {
        /// <summary>
        /// Query-string names read by the ViewState-backed properties below. ParamSid names the
        /// opener's control whose hidden text box supplies the starting value, and ParamVType
        /// carries a FieldEditValueOption name.
        /// </summary>
        internal const string ParamWebId = "webid";
        internal const string ParamListId = "ListId";
        internal const string ParamFieldId = "FieldId";
        internal const string ParamWFId = "wfid";
        internal const string ParamSid = "sid";
        internal const string ParamCId = "CId";
        internal const string ParamSListId = "SListId";
        internal const string ParamVType = "VType";

        /// <summary>
        /// Resource Keys
        /// </summary>
        private class ResourceKey
        {
            /// <summary>
            /// Item0 labels option value "1" (enter through the column's own form control) and
            /// Item1 labels option value "2" (customized text); Button1_Click adds them in that
            /// order.
            /// </summary>
            public static readonly string RadioButtonList1_Item0 = "EditColumnValuePage_RadioButtonList1_Item0_Text";
            public static readonly string RadioButtonList1_Item1 = "EditColumnValuePage_RadioButtonList1_Item1_Text";
        }

        #region Controls

        protected LicenseControl spbLicenseControl;
        protected Panel panel1;
        /// <summary>
        /// Receives the serialized starting value copied from the opener by the first-panel script;
        /// Button1_Click reads it.
        /// </summary>
        protected HiddenField sctl;
        /// <summary>
        /// Posted back by the first-panel script once sctl has been filled.
        /// </summary>
        protected LinkButton Button1;
        protected Panel panel2;
        protected Label Label_inputType;
        protected RadioButtonList RadioButtonList1;
        protected Label TitleLabel;
        protected FormField FormField1;
        protected TextEditControl TextField1;
        protected Button AssociateWorkflow;
        protected Button Cancel;
        /// <summary>
        /// ctl_returnvalue, ctl_returntext and ctl_FieldEditValueType carry the OK handler's
        /// results into the close script, which reads them by client ID.
        /// </summary>
        protected HiddenField ctl_returnvalue;
        protected HiddenField ctl_returntext;
        protected HiddenField ctl_FieldEditValueType;

        #endregion

        /// <summary>
        /// Set only by AssociateWorkflow_Click; RegisterScript checks it to decide whether to emit
        /// the dialog-close script.
        /// </summary>
        private bool _okClicked;
        private ConfigPageHelper _helper;

        #region License

        /// <summary>
        /// Fetched from ProjectGlobal on first use and reused for the rest of this page instance.
        /// </summary>
        private LicenseUtilityEx licenseUtil=null;
        private LicenseUtilityEx LicenseUtil 
        {
            get 
            {
                if (licenseUtil == null)
                {
                    licenseUtil = ProjectGlobal.GetProductLicense();
                }
                return licenseUtil;
            }
        }

        /// <summary>
        /// Mirrors the license state into the license banner and disables the OK button when the
        /// license is not valid, so no result can be returned then.
        /// </summary>
        protected override void ManageLicense() 
        {
            spbLicenseControl.Visible = LicenseUtil.ShowLicenseManagementMessage;
            spbLicenseControl.DisplayMode = LicenseUtil.LicenseMessageDisplayMode;
            spbLicenseControl.LicenseMesssage = LicenseUtil.LicenseManagementMessage;
            spbLicenseControl.LicenseLinkUrl = LicenseUtil.LicensePageUrl;

            this.AssociateWorkflow.Enabled = LicenseUtil.LicenseValid;
        }

        #endregion

        #region Private Properties
        /// <summary>
        /// Each of these properties reads its query-string parameter on the first get and stores it
        /// in ViewState. Later gets return the stored value, a missing parameter yields an empty
        /// string, and the setter overwrites the stored value.
        /// </summary>
        private string WebId
        {
            get
            {
                if (ViewState["WebId"] == null)
                {
                    ViewState["WebId"] = Request.QueryString[ParamWebId];
                }
                if (ViewState["WebId"] != null)
                {
                    return ViewState["WebId"].ToString();
                }
                return string.Empty;
            }
            set
            {
                ViewState["WebId"] = value;
            }
        }

        private string ListId
        {
            get
            {
                if (ViewState[ParamListId] == null)
                {
                    ViewState[ParamListId] = Request.QueryString[ParamListId];
                }
                if (ViewState[ParamListId] != null)
                {
                    return ViewState[ParamListId].ToString();
                }
                return string.Empty;
            }
            set
            {
                ViewState[ParamListId] = value; 
            }
        }

        public string SourceListId
        {
            get
            {
                if (ViewState["SourceListId"] == null)
                {
                    ViewState["SourceListId"] = Request.QueryString[ParamSListId];
                }
                if (ViewState["SourceListId"] != null)
                {
                    return ViewState["SourceListId"].ToString();
                }
                return string.Empty;
            }
            set
            {
                ViewState["SourceListId"] = value;
            }
        }

        private string FieldId
        {
            get
            {
                if (ViewState[ParamFieldId] == null)
                {
                    ViewState[ParamFieldId] = Request.QueryString[ParamFieldId];
                }
                if (ViewState[ParamFieldId] != null)
                {
                    return ViewState[ParamFieldId].ToString();
                }
                return string.Empty;
            }
            set
            {
                ViewState[ParamFieldId] = value; 
            }
        }

        public string ContentTypeId
        {
            get
            {
                if (ViewState["ContentTypeId"] == null)
                {
                    ViewState["ContentTypeId"] = Request.QueryString[ParamCId];
                }
                if (ViewState["ContentTypeId"] != null)
                {
                    return ViewState["ContentTypeId"].ToString();
                }
                return string.Empty;
            }
            set
            {
                ViewState["ContentTypeId"] = value;
            }     
        }
        private string WorkflowId
        {
            get
            {
                if (ViewState["WorkflowId"] == null)
                {
                    ViewState["WorkflowId"] = Request.QueryString[ParamWFId];
                }
                if (ViewState["WorkflowId"] != null)
                {
                    return ViewState["WorkflowId"].ToString();
                }
                return string.Empty;
            }
            set
            {
                ViewState["WorkflowId"] = value;
            }
        }

        private string SourceCtrlId
        {
            get
            {
                if (ViewState["SourceCtrlId"] == null)
                {
                    ViewState["SourceCtrlId"] = Request.QueryString[ParamSid];
                }
                if (ViewState["SourceCtrlId"] != null)
                {
                    return ViewState["SourceCtrlId"].ToString();
                }
                return string.Empty;
            }
            set
            {
                ViewState["SourceCtrlId"] = value;
            }
        }

        /// <summary>
        /// Resolved once and kept in ViewState; GetAssociationData overwrites it with the mode the
        /// user actually chose.
        /// </summary>
        private FieldEditValueOption FieldEditValueType
        {
            get
            {
                if (ViewState["FieldEditValueType"] == null)
                {
                    FieldEditValueOption ret = FieldEditValueOption.EnterValue;
                    // Without a VType parameter the mode stays EnterValue; otherwise the name is
                    // parsed with Enum.Parse, which throws on a name the enum does not define.
                    string valueTypeName = Request.QueryString[ParamVType];
                    if (!string.IsNullOrEmpty(valueTypeName))
                    {
                        ret = (FieldEditValueOption)System.Enum.Parse(typeof(FieldEditValueOption), valueTypeName);
                    }

                    // When no field could be resolved only the text editor is usable, so the mode
                    // becomes CustomizeValue whatever VType said.
                    if (IsSimpleMode)
                    {
                        ret = FieldEditValueOption.CustomizeValue;
                    }

                    ViewState["FieldEditValueType"] = ret;
                    return ret;
                }
                else
                {
                    return (FieldEditValueOption)ViewState["FieldEditValueType"];
                }
            }
            set
            {
                ViewState["FieldEditValueType"] = value;
            }
        }

        /// <summary>
        /// Caches for CurrentItemContext and CurrentField. A null result is not cached, so a failed
        /// lookup is tried again on the next get.
        /// </summary>
        private SPContext currentItemContext = null;
        private SPField itemField = null;
        #endregion

        #region Public Properties

        /// <summary>
        /// Builds a context for a new item (item id 0) in the list named by ListId, in the web
        /// named by WebId or else the current Web. Returns null when ListId is empty or any step
        /// throws, for example on a malformed GUID.
        /// </summary>
        public SPContext CurrentItemContext
        {
            get
            {
                if (currentItemContext == null && Context != null)
                {
                    if (!string.IsNullOrEmpty(ListId))
                    {
                        try
                        {
                            SPWeb itemWeb = Web;
                            if (!string.IsNullOrEmpty(WebId))
                            {
                                // OpenWeb resolves the GUID within the current site collection, so
                                // WebId must name a web of the same site.
                                itemWeb = Site.OpenWeb(new Guid(WebId)); 
                            }

                            currentItemContext = SPContext.GetContext(Context, 0, new Guid(ListId), itemWeb);
                        }
                        catch
                        {
                            currentItemContext = null;
                        }
                    }

                    if (currentItemContext != null)
                    {
                        // New mode makes FormField1 render an empty editor for the column instead
                        // of reading an existing item.
                        currentItemContext.FormContext.FormMode = SPControlMode.New;
                    }
                }
                return currentItemContext;
            }
        }

        /// <summary>
        /// With a content type id, the field is taken from that content type's field collection so
        /// its content-type-specific settings apply; otherwise it comes from the list context's
        /// fields. Any failure, such as an unknown id, returns null, which puts the page into
        /// simple mode.
        /// </summary>
        public SPField CurrentField
        {
            get
            {
                if(itemField != null) {
                    return itemField;
                }

                if(CurrentItemContext != null) {
                    SPField field = null;
                    try {
                        if(string.IsNullOrEmpty(ContentTypeId)) {
                            field = CurrentItemContext.Fields[new Guid(FieldId)];
                        } else {
                            field = CurrentItemContext.List.ContentTypes[new SPContentTypeId(ContentTypeId)].Fields[new Guid(FieldId)];
                        }
                    } catch {
                        field = null;
                    }

                    itemField = field;
                
                }

                return itemField;
            }
        }

        /// <summary>
        /// True for Text, Note and File columns, and when no field is resolved; these are edited
        /// only through TextField1. Every other type gets FormField1 plus the text option where
        /// allowed.
        /// </summary>
        private bool IsFieldTypeSupport
        {
            get
            {
                bool ret = true;
                if (CurrentField != null)
                {
                    SPFieldType fieldType = CurrentField.Type;
                    switch (fieldType)
                    {
                        case SPFieldType.Text:
                        case SPFieldType.Note:
                        case SPFieldType.File:
                            ret = true;
                            break;

                        default:
                            ret = false;
                            break;
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// False for Recurrence, CrossProjectLink and AllDayEvent, which therefore offer only the
        /// form-control option; true for every other type and when no field is resolved.
        /// </summary>
        private bool IsFieldEnabledCustomize
        {
            get
            {
                bool ret = true;
                if (CurrentField != null)
                {
                    SPFieldType fieldType = CurrentField.Type;
                    switch (fieldType)
                    {
                        case SPFieldType.Recurrence:
                        case SPFieldType.CrossProjectLink:
                        case SPFieldType.AllDayEvent:
                            ret = false;
                            break;

                        default:
                            ret = true;
                            break;
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Simple mode means no column could be resolved: only the text editor is offered and
        /// FieldEditValueType becomes CustomizeValue.
        /// </summary>
        protected bool IsSimpleMode
        {
            get
            {
                return CurrentField == null;
            }
        }

        #endregion

        #region Page life cycle
        /// <summary>
        /// The editors are bound to the column here, during init, before Page_Load and the click
        /// handlers run.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            InitialUtilities();
        }

        /// <summary>
        /// The helper is recreated on every request. The panel state is set only on the first GET;
        /// later requests keep whatever Button1_Click set.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            _helper = new ConfigPageHelper(this);

            if (!IsPostBack && !IsCallback)
            {
                panel1.Visible = true;
                panel2.Visible = !panel1.Visible;
            }
        }

        /// <summary>
        /// On the edit panel option "2" shows the text editor and any other selection shows
        /// FormField1, so exactly one of them is visible.
        /// </summary>
        protected override void SetControlVisibility()
        {
            base.SetControlVisibility();

            if (panel2.Visible)
            {
                if (RadioButtonList1.SelectedValue == "2")
                {
                    TextField1.Visible = true;
                    FormField1.Visible = !TextField1.Visible;
                }
                else
                {
                    FormField1.Visible = true;
                    TextField1.Visible = !FormField1.Visible;
                }
            }
        }

        /// <summary>
        /// On the edit panel a script is emitted only after OK; on the first panel the script
        /// fetches the opener's value and posts back.
        /// </summary>
        protected override void RegisterScript()
        {
            base.RegisterScript();
            if (panel2.Visible)
            {
                if (this._okClicked)
                {
                    if (RadioButtonList1.SelectedValue == "1")
                    {
                        // With the form-control option a failing validator keeps the dialog open
                        // so the errors show; the text option skips this check.
                        if (!Page.IsValid)
                        {
                            return;
                        }
                    }

                    // The registration key keeps the script from being added twice in one
                    // response.
                    string sRegUseEmailScriptKey = "AssociateWorkflow_Click";
                    if (!Page.ClientScript.IsStartupScriptRegistered(GetType(), sRegUseEmailScriptKey))
                    {
                        StringBuilder sb = new StringBuilder();

                        sb.Append("function EditColumnValuePage_Close() { \r\n");
                        // retVal is ordered as mode, display text, serialized value;
                        // commonModalDialogClose hands it to the opener's dialog callback with
                        // result 1.
                        sb.Append(string.Format(" var retVal=[document.getElementById('{0}').value,document.getElementById('{1}').value,document.getElementById('{2}').value];", ctl_FieldEditValueType.ClientID, ctl_returntext.ClientID, ctl_returnvalue.ClientID));
                        sb.Append("SP.UI.ModalDialog.commonModalDialogClose(1,retVal);");
                        sb.Append("return false;");
                        sb.Append("};EditColumnValuePage_Close();");

                        Page.ClientScript.RegisterStartupScript(GetType(), sRegUseEmailScriptKey, sb.ToString(), true);
                    }
                    
                }
            }
            else
            {
                // For the first request, the script looks for the element with id SourceCtrlId +
                // "_hiddenTextBoxID" in the parent document and then in each frame of the top
                // window. It copies that element's value, or an empty string, into sctl and posts
                // back as Button1.
                string sRegUseEmailScriptKey = "Button1_Click";
                if (!Page.ClientScript.IsStartupScriptRegistered(GetType(), sRegUseEmailScriptKey))
                {
                    StringBuilder sb = new StringBuilder();
                    // __doPostBack receives Button1's client id with every underscore turned into
                    // '$', which relies on the unique id differing from the client id only in
                    // those separators. SourceCtrlId is JavaScript-string-encoded because it is
                    // placed inside a quoted literal.
                    sb.AppendFormat(@"function getParentWindowValue(){{ 
                                                var rv ='';
                                                if(window.parent&& window.parent.document){{
                                                    var sourceCtl=null;
                                                                        sourceCtrl=window.parent.document.getElementById('{0}_hiddenTextBoxID');
                                                    if(sourceCtrl) {{
                                                        rv=sourceCtrl.value;
                                                    }}
                                                    else {{ 
                                                        if(window.top && window.top.frames){{ 
                                                            for(var i=0;i<window.top.frames.length;i++){{ 
                                                                sourceCtrl=window.top.frames[i].document.getElementById('{0}_hiddenTextBoxID');
                                                                if(sourceCtrl){{
                                                                    rv=sourceCtrl.value;break;
                                                                }}
                                                            }}
                                                        }}
                                                    }}
                                                }}
                                                return rv;
                                            }}
                                            function invokeClick(element) {{
                                                __doPostBack(element.id.replace(/_/g,'$'),'');
                                            }}
                                            var sctl=document.getElementById('{1}');
                                            var btn1=document.getElementById('{2}');
                                            sctl.value=getParentWindowValue();
                                            invokeClick(btn1);", HttpUtility.JavaScriptStringEncode(SourceCtrlId), sctl.ClientID, Button1.ClientID);

                    Page.ClientScript.RegisterStartupScript(GetType(), sRegUseEmailScriptKey, sb.ToString(), true);
                }
            }
        }
        #endregion
    
        #region Event Handlers
        /// <summary>
        /// Runs on the script's postback with the opener's value in sctl. The options are built
        /// before the value is applied, because SetAssociationData routes the value by the selected
        /// option.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            RadioButtonList1.Items.Clear();

            // Example: a DateTime column gets options "1" and "2" with FormField1 shown; an
            // AllDayEvent column gets only "1"; a Text column gets only "2" with TextField1 shown.
            if (!IsFieldTypeSupport)
            {
                RadioButtonList1.Items.Add(new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RadioButtonList1_Item0), "1"));
                if (IsFieldEnabledCustomize)
                {
                    RadioButtonList1.Items.Add(new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RadioButtonList1_Item1), "2"));
                }

                FormField1.Visible = true;
                TextField1.Visible = !FormField1.Visible;
            }
            else {
                RadioButtonList1.Items.Add(new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RadioButtonList1_Item1), "2"));

                TextField1.Visible = true;
                FormField1.Visible = !TextField1.Visible;
            }

            // Index 1 is option "2", so a CustomizeValue mode preselects the text editor when both
            // options exist. Otherwise the first option is selected, for example "2" for a Text
            // column.
            if (RadioButtonList1.Items.Count > 1 && FieldEditValueType == FieldEditValueOption.CustomizeValue)
            {
                RadioButtonList1.SelectedIndex = 1;
            }
            else {
                RadioButtonList1.SelectedIndex = 0;
            }

            // An empty sctl leaves the editors blank, and a value that fails to deserialize is
            // ignored the same way.
            if (!string.IsNullOrEmpty(sctl.Value))
            {
                try
                {
                    TextWithReferenceTags textWithTags = (TextWithReferenceTags)SerializeUtil.Deserialize(typeof(TextWithReferenceTags), sctl.Value);

                    SetAssociationData(textWithTags.Text);
                }
                catch { }
            }

            // After this switch, RegisterScript no longer emits the fetch script.
            panel1.Visible = false;
            panel2.Visible = !panel1.Visible;
        }

        /// <summary>
        /// Sets _okClicked so RegisterScript emits the close script on this response.
        /// GetAssociationData must run before the display text is built, because it sets both
        /// _retDisplayText and FieldEditValueType.
        /// </summary>
        protected void AssociateWorkflow_Click(object sender, EventArgs e)
        {
            this._okClicked = true;

            // The stored value wraps GetAssociationData's string together with TextField1's
            // reference tags, whichever editor was used.
            ctl_returnvalue.Value = SerializeUtil.Seralize(new TextWithReferenceTags(GetAssociationData()) { ReferenceTags = TextField1.Tags });
            // The display text is derived from the chosen mode, the column and the text
            // GetAssociationData recorded.
            ctl_returntext.Value = FieldEditControl.GetListFieldDisplayValue(FieldEditValueType, CurrentField, _retDisplayText);
            // The mode is stored by enum name, the same form the VType parameter accepts.
            ctl_FieldEditValueType.Value = FieldEditValueType.ToString();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs from OnInit, so _okClicked starts false on every request until the OK handler sets it.
        /// </summary>
        private void InitialUtilities()
        {
            _okClicked = false;

            PopulateFormFields();
        }

        /// <summary>
        /// FormField1 is bound only for columns outside Text, Note and File. TextField1 receives
        /// the source list, workflow, web and field identifiers whether or not a context exists;
        /// the web id is passed only when given.
        /// </summary>
        private void PopulateFormFields()
        {
            if (CurrentItemContext != null)
            {

                if (CurrentField != null)
                {
                    if (!IsFieldTypeSupport)
                    {
                        this.FormField1.ControlMode = CurrentItemContext.FormContext.FormMode;
                        this.FormField1.ItemContext = CurrentItemContext;

                        if (!string.IsNullOrEmpty(ContentTypeId))
                        {
                            try
                            {
                                // With a content type, the field object is placed into
                                // FormField1's non-public m_fld member by reflection, so the
                                // content-type version is used rather than one looked up by name.
                                // If that throws, the exception is caught and ignored and
                                // FormField1 is left without that field.
                                typeof(FieldMetadata).InvokeMember("m_fld", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.SetField, null, this.FormField1, new object[] { CurrentField});
                            }
                            catch(Exception ex) {
                                string exTip = ex.Message;
                            }
                        }
                        else
                        {
                            // Without a content type, FormField1 finds the field by internal name
                            // in its item context.
                            this.FormField1.FieldName = CurrentField.InternalName;
                        }
                    }

                    TextField1.FieldType = CurrentField.Type;
                    TextField1.CurrentField = CurrentField;
                }
                
                TextField1.ListId = CurrentItemContext.ListId.ToString();
            }

            TextField1.SourceListId = SourceListId;
            TextField1.WorkflowID = WorkflowId;
            TextField1.SourceWeb = Web;

            if (!string.IsNullOrEmpty(WebId))
            {
                TextField1.WebId = WebId;
            }
            TextField1.FieldId = FieldId;
        }
        
        /// <summary>
        /// Loads a stored value string into the editor of the selected option; Button1_Click calls
        /// it after choosing the option.
        /// </summary>
        private void SetAssociationData(string strValue)
        {
            if (RadioButtonList1.SelectedValue == "1")
            {
                object objValue = null;
                try
                {
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        // Only DateTime, the boolean-like types, Integer, Lookup and Recurrence
                        // are converted here. For other types objValue stays null and the string
                        // is handled by the taxonomy branch below.
                        SPFieldType fieldType = CurrentField.Type;
                        switch (fieldType)
                        {
                            case SPFieldType.DateTime:
                                objValue = DateTime.Parse(strValue);
                                break;
                            case SPFieldType.Boolean:
                            case SPFieldType.CrossProjectLink:
                            case SPFieldType.AllDayEvent:
                                objValue = bool.Parse(strValue);
                                break;
                            case SPFieldType.Integer:
                                objValue = int.Parse(strValue);
                                break;
                            case SPFieldType.Lookup:
                            case SPFieldType.Recurrence:
                                objValue = strValue;
                                break;
                            default:
                                break;
                        }
                    }

                    if (objValue != null)
                    {
                        if (CurrentField.Type == SPFieldType.Recurrence)
                        {
                            string sValue = objValue.ToString();
                            // A recurrence value in the form GetAssociationData writes, such as
                            // "True|data|start|range|zone", is split. Part 0 is the on/off flag,
                            // parts 1 and 2 go to the recurrence data control, and the rest is
                            // ignored; a pipe at position 0 does not count.
                            if (sValue.IndexOf("|") > 0)
                            {
                                string[] vals = sValue.Split(new char[] { '|' });
                                objValue = vals[0];

                                // The recurrence editor is FormField1's non-public m_childControl,
                                // reached by reflection; its RecurrenceDataField child receives
                                // the pattern and start date.
                                RecurrenceField rf = typeof(FormField).InvokeMember("m_childControl", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, this.FormField1, null) as RecurrenceField;
                                if (rf != null)
                                {
                                    RecurrenceDataControl rdc = rf.TemplateContainer.FindControl("RecurrenceDataField") as RecurrenceDataControl;
                                    if (rdc != null)
                                    {
                                        rdc.ItemContext = this.FormField1.ItemContext;
                                        rdc.Value = vals[1];
                                        rdc.StartDate = DateTime.Parse(vals[2].ToString());
                                    }
                                }

                            }
                            // FormField1 receives a boolean for recurrence columns; a plain "True"
                            // or "False" without pipes is parsed directly.
                            objValue = bool.Parse(objValue.ToString());
                        }
                        FormField1.Value = objValue;
                    }
                    else if (!string.IsNullOrEmpty(strValue))
                    {
                        // Taxonomy columns are recognized by the full name of their value type; a
                        // single-value column takes the first term of the parsed collection.
                        if (CurrentField.FieldValueType.FullName == "Microsoft.SharePoint.Taxonomy.TaxonomyFieldValueCollection")
                        {
                            FormField1.Value = TaxonomyUtil.GetTaxonomyCollection(strValue);
                        }
                        else if (CurrentField.FieldValueType.FullName == "Microsoft.SharePoint.Taxonomy.TaxonomyFieldValue")
                        {
                            FormField1.Value = TaxonomyUtil.GetTaxonomyCollection(strValue)[0];
                        }
                        else
                        {
                            FormField1.Value = strValue;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any parse or reflection failure lands here and leaves FormField1 with the
                    // value it already had.
                    objValue = null;

                    string exTip = ex.Message;
                }
            }
            else
            {
                // For the text option, the string becomes both the text and the selected value of
                // TextField1.
                TextField1.TextValue = strValue;
                TextField1.SelectedValue = strValue;
            }
        }

        /// <summary>
        /// Display text for the result; GetAssociationData sets it and AssociateWorkflow_Click
        /// reads it right after.
        /// </summary>
        private string _retDisplayText = string.Empty;
        /// <summary>
        /// Returns the value string for the selected option and records that option as
        /// FieldEditValueType.
        /// </summary>
        private string GetAssociationData()
        {
            string ret = string.Empty;
            if (RadioButtonList1.SelectedValue == "1")
            {
                FieldEditValueType = FieldEditValueOption.EnterValue;
                if (FormField1.Value != null)
                {
                    // For AllDayEvent and Recurrence, FormField1's value is an int flag:
                    // AllDayEvent is on at 1 and Recurrence at -1, and any other number gives
                    // "False".
                    if (CurrentField.Type == SPFieldType.AllDayEvent)
                    {
                        if ((int)FormField1.Value == 1)
                        {
                            _retDisplayText = bool.TrueString;
                            return bool.TrueString;
                        }
                        else
                        {
                            _retDisplayText = bool.FalseString;
                            return bool.FalseString;
                        }
                    }
                    else if (CurrentField.Type == SPFieldType.Recurrence)
                    {
                        if ((int)FormField1.Value == -1)
                        {
                            RecurrenceField rf = typeof(FormField).InvokeMember("m_childControl", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, this.FormField1, null) as RecurrenceField;
                            if (rf != null)
                            {
                                RecurrenceDataControl rdc = rf.TemplateContainer.FindControl("RecurrenceDataField") as RecurrenceDataControl;
                                if (rdc != null)
                                {
                                    _retDisplayText = bool.TrueString;
                                    // This five-part string is what SetAssociationData splits when
                                    // the dialog reopens; the display text is just "True".
                                    return string.Format("{0}|{1}|{2}|{3}|{4}", new string[] { bool.TrueString, rdc.Value, rdc.StartDate.ToString(), rdc.EndDateRangeType.ToString(), rdc.TimeZoneID.ToString() });
                                }
                            }

                            _retDisplayText = bool.TrueString;
                            return bool.TrueString;
                        }
                        else
                        {
                            _retDisplayText = bool.FalseString;
                            return bool.FalseString;
                        }
                    }
                    else if(CurrentField.Type == SPFieldType.Lookup) {
                        SPFieldLookup lookupField = CurrentField as SPFieldLookup;

                        // A multi-value lookup uses the value's string form as both value and
                        // display text.
                        if (lookupField.AllowMultipleValues)
                        {
                            _retDisplayText = FormField1.Value.ToString();

                            return _retDisplayText;
                        }
                        else
                        {
                            // For a single lookup, the display text is the selected item's text in
                            // the editor's "Lookup" drop-down, while the returned value stays
                            // FormField1's value string. If the editor or drop-down is not found,
                            // both use the value string.
                            LookupField lkField = typeof(FormField).InvokeMember("m_childControl", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, this.FormField1, null) as LookupField;
                            if (lkField != null)
                            {
                                DropDownList ddl = lkField.FindControl("Lookup") as DropDownList;
                                if (ddl != null)
                                {
                                    _retDisplayText = ddl.Items[ddl.SelectedIndex].Text;
                                }
                                else
                                {
                                    _retDisplayText = FormField1.Value.ToString();
                                }
                            }
                            else
                            {
                                _retDisplayText = FormField1.Value.ToString();
                            }

                            return FormField1.Value.ToString();
                        }
                    }
                    else
                    {
                        _retDisplayText = FormField1.Value.ToString();

                        return _retDisplayText;
                    }
                }
                else
                {
                    _retDisplayText = string.Empty;
                    return _retDisplayText;
                }
            }
            else
            {
                // For the text option, TextField1's text serves as both value and display text.
                FieldEditValueType = FieldEditValueOption.CustomizeValue;
                ret = TextField1.TextValue;
                
                _retDisplayText = ret;

                return ret;
            }
        }
        #endregion
    }
}
