/*
 * Composite web control for editing one list field value inside a workflow editor. It renders a
 * one-row table that holds three things: a display text box, which is read-only unless told
 * otherwise, two hidden fields, and an image button. The first hidden field holds the serialized
 * TextWithReferenceTags value, and the second holds the name of the chosen FieldEditValueOption.
 * The button opens a SharePoint modal dialog page, passing list, field, workflow and content type
 * identifiers stored in ViewState. A client callback registered per instance copies the dialog's
 * three returned values back into those fields, and the next postback carries them to the server.
 * At render time the stored text is turned into a display string for the resolved SPField by
 * GetListFieldDisplayValue.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Utilities;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Controls.Data;
using LayoutsPageBase = Microsoft.SharePoint.WebControls.LayoutsPageBase;

namespace ElriFen.Workflow.Controls
{
    /// <summary>
    /// Validators attached to this control read the Value property.
    /// </summary>
    [ValidationProperty("Value")]
    public class FieldEditControl : CompositeControl
    {
        /// <summary>
        /// These fixed IDs keep child ClientIDs stable across postbacks. RegisterJS embeds those
        /// ClientIDs in client script.
        /// </summary>
        internal string DisplayTextBoxID = "displayTextBoxID";
        internal string HiddenTextBoxID = "hiddenTextBoxID";
        internal string HiddenFieldValueTypeTextBoxID = "hiddenFieldValueTypeTextBoxID";
        protected TextBox displayTextBox;
        protected HiddenField hiddenTextBox;
        protected HiddenField hiddenFieldValueTypeTextBox;
        protected ImageButton PickerButton;
        /// <summary>
        /// Cache of the deserialized value. It is filled lazily from the hidden field, or directly
        /// by the setter.
        /// </summary>
        private TextWithReferenceTags editorValue;

        public TextWithReferenceTags Value
        {
            get
            {
                // The hidden field exists only after CreateChildControls, so it must be created
                // before it is read.
                EnsureChildControls();
                try
                {
                    if (editorValue == null
                        && !string.IsNullOrEmpty(hiddenTextBox.Value))
                    {
                        // The cache is assigned only when deserialization succeeds. On an
                        // exception the getter returns null and the next read tries again.
                        editorValue = (TextWithReferenceTags)SerializeUtil.Deserialize
                            (typeof(TextWithReferenceTags), hiddenTextBox.Value);
                    }
                    return editorValue;
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                EnsureChildControls();
                editorValue = value;
                // Setting null clears both the cache and the hidden field's serialized text.
                if (value != null)
                {
                    // The serialized copy goes into the hidden field so the value survives the
                    // postback, where the getter rebuilds it.
                    hiddenTextBox.Value = SerializeUtil.Seralize(editorValue);
                }
                else
                {
                    hiddenTextBox.Value = string.Empty;
                }
            }
        }

        #region "Controls' Property"
        /// <summary>
        /// Width, Height and CssClass are forwarded to the display text box, not the outer table.
        /// AddAttributesToRender writes no size or class for the table itself.
        /// </summary>
        public override Unit Width
        {
            get
            {
                EnsureChildControls();
                return displayTextBox.Width;
            }
            set
            {
                EnsureChildControls();
                displayTextBox.Width = value;
            }
        }

        public override Unit Height
        {
            get
            {
                EnsureChildControls();
                return displayTextBox.Height;
            }
            set
            {
                EnsureChildControls();
                displayTextBox.Height = value;
            }
        }

        public override string CssClass
        {
            get
            {
                EnsureChildControls();
                return displayTextBox.CssClass;
            }
            set
            {
                EnsureChildControls();
                displayTextBox.CssClass = value;
            }
        }

        #endregion

        #region "Get and set param from UI"

        public bool ReadOnly
        {
            get
            {
                object readOnly = ViewState["FieldEditControlReadOnly"];
                if (readOnly == null)
                {
                    // An unset flag counts as read-only, so the text box is rendered disabled
                    // unless ReadOnly is set to false explicitly.
                    return true;
                }
                else
                {
                    return (bool)readOnly;
                }
            }
            set
            {
                ViewState["FieldEditControlReadOnly"] = value;
            }
        }

        /// <summary>
        /// This and the other identifier properties below live in ViewState and default to an empty
        /// string. RegisterJS copies them into the dialog URL's query string.
        /// </summary>
        public string WebId
        {
            get
            {
                object webId = ViewState["WebId"];
                if (webId == null)
                {
                    return string.Empty;
                }
                else
                {
                    return webId.ToString();
                }
            }
            set
            {
                ViewState["WebId"] = value;
            }
        }

        public string ListId
        {
            get
            {
                object listId = ViewState["ListId"];
                if (listId == null)
                {
                    return string.Empty;
                }
                else
                {
                    return listId.ToString();
                }
            }
            set
            {
                ViewState["ListId"] = value;
            }
        }

        public string SourceListId
        {
            get
            {
                object sourceListId = ViewState["SourceListId"];
                if (sourceListId == null)
                {
                    return string.Empty;
                }
                else
                {
                    return sourceListId.ToString();
                }
            }
            set
            {
                ViewState["SourceListId"] = value;
            }
        }

        public string ContentTypeId
        {
            get
            {
                // Sent to the dialog page as the CId parameter.
                object contentTypeId = this.ViewState["ContentTypeId"];
                if (contentTypeId != null)
                {
                    return contentTypeId.ToString();
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["ContentTypeId"] = value;
            }
        }

        public string FieldId
        {
            get
            {
                object fieldId = ViewState["FieldId"];
                if (fieldId == null)
                {
                    return string.Empty;
                }
                else
                {
                    return fieldId.ToString();
                }
            }
            set
            {
                ViewState["FieldId"] = value;
            }
        }


        public string WorkflowID
        {
            get
            {
                object workflowId = this.ViewState["WorkflowID"];
                if (workflowId == null)
                {
                    return string.Empty;
                }
                else
                {
                    return workflowId.ToString();
                }
            }
            set
            {
                this.ViewState["WorkflowID"] = value;
            }
        }

        public string WindowTitle
        {
            get
            {
                object title = ViewState["WindowTitle"];
                //default title
                if (title == null)
                {
                    // The fallback dialog title is used both in the URL, URL-encoded, and in the
                    // dialog's title option.
                    return "EditColumn";
                }
                return title.ToString();
            }
            set
            {
                ViewState["WindowTitle"] = value;
            }
        }

        public string Title
        {
            get
            {
                object title = ViewState["Title"];
                //default title
                if (title == null)
                {
                    // The default tooltip for the picker button comes from the resource text under
                    // ResourceKey.SelectorTitle.
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.SelectorTitle);
                }
                return title.ToString();
            }
            set
            {
                ViewState["Title"] = value;
            }
        }

        public string ClientValidateMsgCtrlID
        {
            get
            {
                // Client ID of an element whose visibility the dialog callback toggles, depending
                // on whether a non-blank value came back.
                object ctrl = ViewState["ClientValidateMsgCtrlID"];
                if (ctrl == null)
                {
                    return string.Empty;
                }
                else
                {
                    return ctrl.ToString();
                }
            }
            set
            {
                ViewState["ClientValidateMsgCtrlID"] = value;
            }
        }

        public string InternalValidateCtrlID
        {
            get
            {
                // Client ID of the hidden field that receives the serialized value from the
                // dialog.
                return hiddenTextBox.ClientID;
            }
        }

        public string FieldEditValueTypeExpress
        {
            get
            {
                EnsureChildControls();
                string valueType = hiddenFieldValueTypeTextBox.Value;
                // An empty hidden field reads as the EnterValue option name.
                if (string.IsNullOrEmpty(valueType))
                {
                    return FieldEditValueOption.EnterValue.ToString();
                }
                else
                {
                    return valueType.ToString();
                }
            }
            set
            {
                EnsureChildControls();
                // Setting null or an empty string stores the EnterValue name, so the hidden field
                // is never left empty by this setter.
                if (!string.IsNullOrEmpty(value))
                {
                    hiddenFieldValueTypeTextBox.Value = value;
                }
                else
                {
                    hiddenFieldValueTypeTextBox.Value = FieldEditValueOption.EnterValue.ToString();
                }
            }
        }
        #endregion

        #region "Property used in control"

        private FieldEditValueOption FieldEditValueType
        {
            get
            {
                // Unlike the public property, this getter does not call EnsureChildControls.
                // Callers use it only after the child controls exist.
                string valueTypeData = hiddenFieldValueTypeTextBox.Value;
                if (string.IsNullOrEmpty(valueTypeData))
                {
                    //保證有值
                    hiddenFieldValueTypeTextBox.Value = FieldEditValueTypeExpress;
                    // Writes the default option name back into the hidden field, so the value
                    // rendered to the client is never empty.
                    valueTypeData = hiddenFieldValueTypeTextBox.Value;
                }
                FieldEditValueOption valueType = FieldEditValueOption.EnterValue;
                try
                {
                    // Enum.Parse is case-sensitive. "CustomizeValue" parses to that member, while
                    // "xyz" throws and falls back to EnterValue.
                    valueType = (FieldEditValueOption)Enum.Parse(
                        typeof(FieldEditValueOption), valueTypeData);
                }
                catch
                {
                    valueType = FieldEditValueOption.EnterValue;
                }
                return valueType;
            }
        }

        private bool IsSimpleMode
        {
            get
            {
                // True when no field is targeted, meaning the control edits a value that is not
                // tied to a list field.
                return string.IsNullOrEmpty(FieldId);
            }
        }

        #region "Controls' Property"

        private string RootUrl
        {
            get
            {
                // Walks up the parent chain to the nearest LayoutsPageBase and uses its web URL.
                // The result is empty when the control is not hosted under such a page.
                var layoutsPage = GetParentLayoutsPageBasedControl(this);
                if (layoutsPage != null)
                {
                    return layoutsPage.Web.Url;
                }
                return string.Empty;
            }
        }

        private string ImgUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(RootUrl))
                {
                    // With a web URL the image path is absolute under that web. Otherwise it is
                    // server-relative.
                    return string.Format("{0}/_layouts/images/edititem.gif", RootUrl);
                }
                return "/_layouts/images/edititem.gif";
            }
        }

        private string ClientBrowser
        {
            get
            {
                // Lower-cased, trimmed browser name from the request's capabilities.
                return Page.Request.Browser.Browser.ToLower().Trim();
            }
        }
        #endregion

        #endregion

        private SPList CurrentList
        {
            get
            {
                try
                {
                    // An empty or malformed ListId makes the Guid constructor throw, and the catch
                    // returns null. The same happens when the page is not a LayoutsPageBase. Each
                    // read resolves the list again.
                    Guid listGuid = new Guid(ListId);
                    SPList curList = (this.Page as LayoutsPageBase).Web.Lists.GetList(listGuid, true);
                    if (curList != null)
                    {
                        return curList;
                    }
                }
                catch
                {
                    return null;
                }

                return null;
            }
        }

        /// <summary>
        /// Null when the list cannot be resolved, FieldId is empty or not a Guid, or the field
        /// lookup throws.
        /// </summary>
        private SPField CurrentField
        {
            get
            {
                if (CurrentList != null)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(FieldId))
                        {
                            Guid fieldGuid = new Guid(FieldId);
                            return CurrentList.Fields[fieldGuid];
                        }
                    }
                    catch
                    {
                        return null;
                    }
                }
                return null;
            }
        }

        private bool IsSupportedField
        {
            get
            {
                bool isSupported = true;
                // Only counter, attachments and cross-project link fields hide the picker. Any
                // other type, and an unresolved field, are treated as supported.
                if (CurrentField != null)
                {
                    switch (CurrentField.Type)
                    {
                        case SPFieldType.Counter://ID
                        case SPFieldType.Attachments:
                        case SPFieldType.CrossProjectLink:
                            isSupported = false;
                            break;
                        default:
                            isSupported = true;
                            break;
                    }
                }
                else
                {
                    isSupported = true;
                }
                return isSupported;
            }
        }

        private bool IsRichMode
        {
            get
            {
                // Only a multi-line text (Note) field can be rich. Every other case, including an
                // unresolved field, reports false.
                if (CurrentField != null
                    && CurrentField.Type == SPFieldType.Note)
                {
                    SPFieldMultiLineText mlText = (SPFieldMultiLineText)CurrentField;
                    if (mlText != null)
                    {
                        return mlText.RichText;
                    }
                }
                return false;
            }
        }

        private SPRichTextMode RichTextMode
        {
            get
            {
                // For a Note field this returns that field's rich text mode, and for anything else
                // Compatible.
                if (CurrentField != null
                    && CurrentField.Type == SPFieldType.Note)
                {
                    SPFieldMultiLineText mlText = (SPFieldMultiLineText)CurrentField;
                    if (mlText != null)
                    {
                        return mlText.RichTextMode;
                    }
                }
                return SPRichTextMode.Compatible;
            }
        }

        #region "Override Methods"
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                // The control's outer element is a table, which RenderContents fills with one row.
                return HtmlTextWriterTag.Table;
            }
        }

        /// <summary>
        /// Children are rebuilt from scratch in a fixed order with fixed IDs. Posted hidden field
        /// values can therefore be matched back to the same controls on postback.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();

            displayTextBox = new TextBox();
            displayTextBox.ID = DisplayTextBoxID;
            Controls.Add(displayTextBox);

            hiddenTextBox = new HiddenField();
            hiddenTextBox.ID = HiddenTextBoxID;
            Controls.Add(hiddenTextBox);

            hiddenFieldValueTypeTextBox = new HiddenField();
            hiddenFieldValueTypeTextBox.ID = HiddenFieldValueTypeTextBoxID;
            Controls.Add(hiddenFieldValueTypeTextBox);

            PickerButton = new ImageButton();
            PickerButton.ID = "pickerButton";
            PickerButton.ImageUrl = ImgUrl;
            Controls.Add(PickerButton);

            base.CreateChildControls();
        }

        /// <summary>
        /// The base method is not called, so the table gets only its id and zero border, padding
        /// and spacing.
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            //table
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
        }

        /// <summary>
        /// Produces one row with two cells. The first holds the text box and both hidden fields,
        /// and the second holds the picker button.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);

            //textbox
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            if (ReadOnly)
            {
                // Browsers do not submit disabled inputs, so the typed display text is never
                // posted. The real value travels only in the hidden field.
                displayTextBox.Attributes.Add("disabled", "disabled");
            }
            if (Value != null)
            {
                // The display form is computed from the stored text for the resolved field and
                // option. When a value exists, this replaces the raw text OnPreRender put into the
                // box.
                displayTextBox.Text = GetListFieldDisplayValue(FieldEditValueType, CurrentField, Value.Text);
            }
            displayTextBox.RenderControl(writer);

            //text store hidden fields.
            hiddenTextBox.RenderControl(writer);

            //FieldValueType
            hiddenFieldValueTypeTextBox.RenderControl(writer);
            writer.RenderEndTag();

            //PickerButton cell
            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            //添加控件与按钮之间的空白
            PickerButton.Style.Add("padding-left", "2px");
            // The button's tooltip is Title, which falls back to the resource text.
            PickerButton.Attributes["title"] = Title;
            PickerButton.RenderControl(writer);
            writer.RenderEndTag();

            writer.RenderEndTag();
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The base runs first. Then the picker's visibility and its client script are set up
            // before rendering.
            base.OnPreRender(e);

            if (ReadOnly)
            {
                if (Value != null)
                {
                    displayTextBox.Text = Value.Text;
                }
            }

            if (IsSupportedField)
            {
                PickerButton.Visible = true;

                // The click script and callback are registered only when the picker is shown.
                RegisterJS();
            }
            else
            {
                PickerButton.Visible = false;
            }
        }

        private void RegisterJS()
        {
            // Builds the button's onclick script. The script opens the edit dialog with a URL that
            // combines RootUrl, the page path and the query parameters.
            StringBuilder sb_script = new StringBuilder();

            // A client expression, not a value, so the value type is read from the hidden field at
            // click time. A choice returned by an earlier dialog is therefore sent.
            string readValueType = string.Format(
                    "document.getElementById('{0}').value", this.hiddenFieldValueTypeTextBox.ClientID);

            sb_script.Append("SP.UI.ModalDialog.showModalDialog({");

            if (string.IsNullOrEmpty(RootUrl))
            {
                sb_script.Append("url:'");
            }
            else
            {
                sb_script.Append(string.Format("url:'{0}", RootUrl));
            }

            // Placeholder order is not sequential. {0} is ListId, {1} FieldId, {2} WorkflowID, {3}
            // ContentTypeId, {4} SourceListId, {5} this control's ClientID and {6} the encoded
            // WindowTitle.
            sb_script.Append(
                string.Format("/_layouts/ElriFen.Workflow/EditColumnValuePage.aspx?" +
                "ListId={0}&CId={3}&FieldId={1}&wfid={2}&SListId={4}&sid={5}" +
                "&windowTitle={6}",
                this.ListId, this.FieldId, this.WorkflowID, this.ContentTypeId, this.SourceListId, this.ClientID,
                SPHttpUtility.UrlKeyValueEncode(this.WindowTitle))
                );

            // The webid parameter is added only when WebId is set, so the dialog page gets no
            // empty webid.
            if (!string.IsNullOrEmpty(WebId))
            {
                sb_script.AppendFormat("&webid={0}", WebId);
            }

            // Closes the URL string literal, concatenates the client expression, and reopens an
            // empty literal before the comma. This yields
            // url:'...&VType='+document.getElementById('id').value+''.
            sb_script.Append
                (string.Format("&VType='+{0}+'',", readValueType));

            sb_script.Append("autoSize:true,");
            sb_script.Append(string.Format("title:'{0}',", WindowTitle));
            sb_script.Append("showClose:true,");
            // The callback named here is the per-instance function defined further down under the
            // same ClientID suffix.
            sb_script.Append(
                string.Format("dialogReturnValueCallback:FieldEditControl_DialogReturnValueCallBack_{0}",
                                    ClientID));
            sb_script.Append("})");

            //必須有此 return. 否則圖片配點擊後會發生回發
            sb_script.Append(";return false;");
            // The assembled script runs in place of the ImageButton's default client behaviour.
            PickerButton.OnClientClick = sb_script.ToString();

            //注冊客戶端腳本
            string scriptKey = string.Format("FieldEditControl_DialogReturnValueCallBack_Key_{0}", ClientID);
            // The key includes ClientID, so several controls on one page each get their own
            // callback. Each one is emitted once.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(scriptKey))
            {
                StringBuilder sbScript = new StringBuilder();
                // The dialog passes its result flag and a value array. The fields are updated only
                // when the flag is OK.
                sbScript.Append
                    (string.Format("function FieldEditControl_DialogReturnValueCallBack_{0}(rflag,rValue) \r\n", ClientID));
                sbScript.Append("{\r\n");
                sbScript.Append(" if(rflag==SP.UI.DialogResult.OK){\r\n");
                sbScript.Append(
                    string.Format("var ctl1=document.getElementById('{0}');\r\n", displayTextBox.ClientID)
                    );
                sbScript.Append(
                    string.Format("var ctl2=document.getElementById('{0}');\r\n", hiddenTextBox.ClientID)
                    );
                sbScript.Append(
                    string.Format("var ctl3=document.getElementById('{0}');\r\n", hiddenFieldValueTypeTextBox.ClientID)
                    );
                // The array order is fixed: [0] is the value type, [1] the display text, and [2]
                // the serialized value for the hidden field.
                sbScript.Append(" ctl3.value=rValue[0];ctl1.value=rValue[1];ctl2.value=rValue[2];");

                //tip message validate
                if (!string.IsNullOrEmpty(ClientValidateMsgCtrlID))
                {
                    sbScript.Append(
                        string.Format(" var msg_ctrl=document.getElementById('{0}');\r\n", ClientValidateMsgCtrlID)
                        );
                    // The message element is hidden when the returned hidden value has
                    // non-whitespace text, and shown otherwise.
                    sbScript.Append
                        (" if(ctl2.value.length>0 && stringTrim(ctl2.value).length>0 && msg_ctrl ) msg_ctrl.style.display='none';\r\n");
                    sbScript.Append(" else { if(msg_ctrl )  msg_ctrl.style.display='';}\r\n");
                }

                sbScript.Append("}\r\n"); //end if
                sbScript.Append("}\r\n"); //end function

                // The last argument makes ASP.NET wrap the block in script tags.
                this.Page.ClientScript.RegisterClientScriptBlock(
                        this.GetType(), scriptKey, sbScript.ToString(), true);
            }
        }
        #endregion

        #region "Helper Methods"
        /// <summary>
        /// Used to get the containerpage object of one control."
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        private LayoutsPageBase GetParentLayoutsPageBasedControl(Control control)
        {
            // Starts from the parent, so the control itself is never returned. Without a
            // LayoutsPageBase ancestor the result is null.
            if (control != null)
            {
                for (Control p = control.Parent; p != null; p = p.Parent)
                {
                    if (p is LayoutsPageBase)
                    {
                        return (LayoutsPageBase)p;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 獲取顯示的列表項值
        /// </summary>
        /// <param name="valueOption">列表欄位的值的類型</param>
        /// <param name="field">列表項欄位</param>
        /// <param name="fieldValue">列表項欄位值</param>
        public static string GetListFieldDisplayValue(
            FieldEditValueOption valueOption, SPField field, string fieldValue)
        {
            // The value option is checked first, then a missing field, then an empty value, and
            // only then does the field type decide. Any exception in the type-specific part falls
            // back to the raw value.
            string displayVal = string.Empty;

            //自定義類型，直接呈現值
            if (valueOption == FieldEditValueOption.CustomizeValue)
            {
                // With CustomizeValue the raw text is shown. Only Note fields are converted
                // through GetFieldValueAsText, and a failed conversion also shows the raw text.
                if (!string.IsNullOrEmpty(fieldValue))
                {
                    if (field != null && field.Type == SPFieldType.Note)
                    {
                        try
                        {
                            fieldValue = field.GetFieldValueAsText(fieldValue);
                        }
                        catch
                        {
                            return fieldValue;
                        }
                    }
                    return fieldValue;
                }
                else
                {
                    return displayVal;
                }
            }

            // Without a field definition nothing can be converted, so the raw value or an empty
            // string is shown.
            if (field == null)
            {
                if (!string.IsNullOrEmpty(fieldValue))
                {
                    return fieldValue;
                }
                else
                {
                    return displayVal;
                }
            }

            if (string.IsNullOrEmpty(fieldValue))
            {
                // Here an empty or null value is returned as it was given, so null stays null.
                return fieldValue;
            }

            try
            {
                switch (field.Type)
                {
                    case SPFieldType.Lookup:
                        SPFieldLookup lookUpField = field as SPFieldLookup;
                        // Multi-value lookups are formatted by the field itself. A single lookup
                        // stores an item ID that must be resolved in the lookup list.
                        if (lookUpField.AllowMultipleValues)
                        {
                            displayVal = field.GetFieldValueAsText(fieldValue);
                        }
                        else
                        {
                            // Opens the lookup web and disposes it after reading. A non-numeric
                            // value or a missing item throws, and the catch shows the raw value.
                            using (SPWeb web = SPContext.Current.Site.OpenWeb(lookUpField.LookupWebId))
                            {
                                SPList list = web.Lists[new Guid(lookUpField.LookupList)];
                                SPListItem item = list.GetItemById(Int32.Parse(fieldValue));
                                displayVal = item[lookUpField.LookupField].ToString();
                            }
                        }

                        break;

                    case SPFieldType.Recurrence:
                        displayVal = fieldValue;
                        // Shows only the text before the first '|'. "abc|def" becomes "abc", while
                        // "|x" stays "|x" because IndexOf returns 0 there.
                        if (fieldValue.IndexOf("|") > 0)
                        {
                            string[] parts = fieldValue.Split(new char[] { '|' });
                            displayVal = parts[0];
                        }
                        break;

                    default:
                        //級聯查詢
                        if (!string.IsNullOrEmpty(fieldValue)
                            && field.FieldTypeDefinition.TypeName.IndexOf("Rentanor.SharePoint.LookupPro.CascadedLookup") >= 0)
                        {
                            // Fields whose type definition name contains the cascaded lookup type
                            // name are handled like lookups, even though their Type is not Lookup.
                            SPFieldLookup cascadedLookupField = field as SPFieldLookup;
                            //CDN
                            if (cascadedLookupField.AllowMultipleValues)
                            {
                                // A multi-value string such as "1;#Red;#2;#Blue" is parsed into
                                // its entries, and the looked-up texts are joined as "Red; Blue".
                                SPFieldLookupValueCollection cValues = null;
                                cValues
                                    = new SPFieldLookupValueCollection(fieldValue);
                                if (cValues == null)
                                {
                                    return string.Empty;
                                }
                                StringBuilder cdnSB = new StringBuilder();
                                for (int index = 0; index < cValues.Count; index++)
                                {
                                    if (index > 0)
                                    {
                                        cdnSB.Append("; ");
                                    }
                                    cdnSB.Append(cValues[index].LookupValue);
                                }

                                return cdnSB.ToString();
                            }
                            //SDN
                            using (SPWeb web = SPContext.Current.Site.OpenWeb(cascadedLookupField.LookupWebId))
                            {
                                // A single value is resolved by item ID in the lookup list, as for
                                // the plain Lookup case.
                                SPList list = web.Lists[new Guid(cascadedLookupField.LookupList)];
                                SPListItem item = list.GetItemById(Int32.Parse(fieldValue));
                                displayVal = item[cascadedLookupField.LookupField].ToString();
                            }

                            break;
                        }

                        //Taxonomy Value
                        if (field.FieldValueType.FullName == "Microsoft.SharePoint.Taxonomy.TaxonomyFieldValueCollection")
                        {
                            // Single and multi taxonomy values both go through the same display
                            // helper.
                            displayVal = TaxonomyUtil.GetTaxonomyFieldValueDisplayText(fieldValue);
                        }
                        else if (field.FieldValueType.FullName == "Microsoft.SharePoint.Taxonomy.TaxonomyFieldValue")
                        {
                            displayVal = TaxonomyUtil.GetTaxonomyFieldValueDisplayText(fieldValue);
                        }
                        else
                        {
                            //其它字段類型
                            displayVal = field.GetFieldValueAsText(fieldValue);
                            //URL field without description: drop the trailing comma
                            if (field.Type == SPFieldType.URL && !string.IsNullOrEmpty(displayVal))
                            {
                                // GetFieldValueAsText gives "url, description". When the
                                // description is blank, as in "u, ", this keeps just "u". A URL
                                // containing its own comma splits into more parts and is left
                                // unchanged.
                                string[] values = displayVal.Split(new char[] { ',' });
                                if (values.Length == 2 && string.IsNullOrEmpty(values[1].Trim()))
                                {
                                    displayVal = values[0];
                                }
                            }
                        }
                        break;
                }
            }
            catch
            {
                displayVal = fieldValue;
            }
            return displayVal;
        }

        /// <summary>
        /// Get value within repeat instance tag.
        /// </summary>
        /// <param name="recurrenceXML"></param>
        /// <returns></returns>
        public static string GetRecurrencePropertyRepeatInstances(string recurrenceXML)
        {
            // Returns the text inside the repeatInstances element of a recurrence XML string, or
            // an empty string.
            return FieldEditControl.GetRecurrenceProperty(recurrenceXML, "repeatInstances");
        }

        /// <summary>
        /// Get value within windowEnd tag.
        /// </summary>
        /// <param name="recurrenceXML"></param>
        /// <returns></returns>
        public static string GetRecurrencePropertyWindowEnd(string recurrenceXML)
        {
            // Returns the text inside the windowEnd element, or an empty string.
            return FieldEditControl.GetRecurrenceProperty(recurrenceXML, "windowEnd");
        }

        private static string GetRecurrenceProperty(string recurrenceXML, string propertyName)
        {
            string result = string.Empty;
            StringReader stringReader = new StringReader(recurrenceXML);
            // With a null XmlResolver, no external DTDs or entities are fetched while reading.
            XmlTextReader reader = new XmlTextReader(stringReader);
            reader.XmlResolver = null;
            try
            {
                reader.MoveToContent();
                while (reader.Read())
                {
                    /* The start or end element recurrence itself is skipped. */
                    if ((XmlNodeType.Element == reader.NodeType || XmlNodeType.EndElement == reader.NodeType) && "recurrence" == reader.Name)
                    {
                        // The recurrence element's own tags are skipped, so only nested elements
                        // are compared with the property name.
                        continue;
                    }
                    else if (propertyName == reader.Name)
                    {
                        // At a matching node, the next node is the element's text. Its value is
                        // taken, then the reader moves past it. For
                        // <repeatInstances>5</repeatInstances> the result is "5", and a later
                        // match overwrites an earlier one.
                        if (!reader.Read())
                        {
                            throw new ArgumentException();
                        }
                        result = reader.Value;
                        if (!reader.Read())
                        {
                            throw new ArgumentException();
                        }
                    }
                }
            }
            catch
            {
                // Malformed XML, or a match with no following nodes, yields an empty string rather
                // than an exception.
                result = string.Empty;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Judge whether the field type is a simple type
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        internal static bool IsSingleOptionValue(SPField field)
        {
            // A null field, and the six listed types, count as single-option. Every other type
            // does not.
            bool isSingleOption = true;
            if (field != null)
            {
                switch (field.Type)
                {
                    case SPFieldType.Text:
                    case SPFieldType.Note:
                    case SPFieldType.File:
                    case SPFieldType.Recurrence:
                    case SPFieldType.CrossProjectLink:
                    case SPFieldType.AllDayEvent:
                        isSingleOption = true;
                        break;

                    default:
                        isSingleOption = false;
                        break;
                }
            }

            return isSingleOption;
        }
        #endregion

        /// <summary>
        /// Resource key for the default picker title.
        /// </summary>
        private class ResourceKey
        {
            public static readonly string SelectorTitle = "Control_FieldEditControl_SelectorTitle";
        }
    }
}
