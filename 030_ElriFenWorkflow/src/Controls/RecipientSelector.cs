/*
 * Renders a one-row table holding a read-only text box with a recipient summary, a hidden field
 * with the XML-serialized Recipient, and an image button that opens a SharePoint modal dialog. At
 * PreRender the button's click script is built from the dialog settings, and a shared close
 * callback is registered for the page. When the dialog returns OK, the callback splits the
 * returned string on '=$=' into the hidden field's client ID, the display text and the value, and
 * writes them into the page. Value converts between the Recipient object and the hidden field, and
 * GetRecipientData turns a Recipient into the semicolon-separated text shown in the box.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;
using ProjectGlobal = ElriFen.Workflow.ProjectGlobal;
using System.Web.UI.WebControls;
using ElriFen.Util.Xml;
using ElriFen.Workflow.Controls.Data;

namespace ElriFen.Workflow.Controls
{
    /// <summary>
    /// This is a control for select Recipient, which is an user in current OA
    /// </summary>
    public class RecipientSelector : CompositeControl
    {
        /// <summary>
        /// Key under which the shared close callback is registered, so several selectors on one
        /// page emit that script block once.
        /// </summary>
        private static readonly string JavaScriptKey = "{3515E2AC-FAE6-44C0-A36D-5A737C8EC438}";
        /// <summary>
        /// Prefix for this control's ViewState keys, joined with the control ID and property name,
        /// e.g. "RecipientSelector" + "sel1" + "DialogUrl".
        /// </summary>
        private static readonly string Name = "RecipientSelector";
        protected TextBox ContextTextBox;                    // Textbox to show the display text

        protected HiddenField HiddenValue;                       // Hidden to store the realvalue
        protected ImageButton SetButton;

        /// <summary>
        /// Zero or negative means unset, and TextBoxWidth then falls back to 60.
        /// </summary>
        private int textBoxWidth;

        /// <summary>
        /// Held in a plain field rather than ViewState, so a value set in code lasts only for the
        /// current request; when empty, the workflowID query string parameter is used.
        /// </summary>
        private string workflowID;

        private class ResourceKey
        {
            public static readonly string UserSelectorTitle = "Control_RecipientSelector_UserSelectorTitle";
        }

        #region implement properties

        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// Summary text for the text box; any exception, including the NullReferenceException
        /// GetRecipientData raises when Value is null, yields an empty string.
        /// </summary>
        public string Content
        {
            get 
            {
                try
                {
                    return GetRecipientData(this.Value);   
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns null before child controls exist, when the hidden field is empty, or when its
        /// text does not deserialize as a Recipient.
        /// </summary>
        public Recipient Value
        {
            get
            {
                if (HiddenValue == null)
                {
                    return null;
                }
                if (string.IsNullOrEmpty(HiddenValue.Value))
                {
                    return null;
                }
                try
                {
                    return XmlSerializerT<Recipient>.Deserialize(HiddenValue.Value);     
                }
                catch
                {
                    return null;
                }
                
            }
            set
            {
                // Creates HiddenValue if needed before it is written.
                EnsureChildControls();

                // Assigning null leaves the previous hidden value in place rather than clearing
                // it.
                if (value != null)
                {
                    HiddenValue.Value = XmlSerializerT<Recipient>.Serialize(value);
                }
            }
        }

        public int TextBoxWidth
        {
            get
            {
                if (textBoxWidth <= 0)
                {
                    return 60;
                }
                else
                {
                    return textBoxWidth;
                }
            }

            set
            {
                textBoxWidth = value;
            }
        }

        public string TextBoxCssClass
        {
            get;
            set;
        }

        public string ButtonCssClass
        {
            get;
            set;
        }

        public int ButtonLeftMargin
        {
            get;
            set;
        }

        /// <summary>
        /// The dialog and option settings below persist in ViewState, so values set on first load
        /// survive postbacks; each getter returns a default when nothing is stored.
        /// </summary>
        public string DialogUrl
        {
            get
            {
                if (ViewState[Name + this.ID + "DialogUrl"] != null)
                {
                    return ViewState[Name + this.ID + "DialogUrl"].ToString();
                }

                return string.Empty;
            }

            set
            {
                ViewState[Name + this.ID + "DialogUrl"] = value;
            }
        }

        public int DialogWidth
        {
            get
            {
                if (ViewState[Name + this.ID + "DialogWidth"] != null)
                {
                    // Stored values are reparsed from their string form, e.g. a stored 900 comes
                    // back through "900".
                    return int.Parse(ViewState[Name + this.ID + "DialogWidth"].ToString());
                }

                return 700;
            }

            set
            {
                ViewState[Name + this.ID + "DialogWidth"] = value;
            }
        }

        public int DialogHeight
        {
            get
            {
                if (ViewState[Name + this.ID + "DialogHeight"] != null)
                {
                    return int.Parse(ViewState[Name + this.ID + "DialogHeight"].ToString());
                }

                return 800;
            }

            set
            {
                ViewState[Name + this.ID + "DialogHeight"] = value;
            }
        }

        public string DialogTitle
        {
            get
            {
                if (ViewState[Name + this.ID + "DialogTitle"] != null)
                {
                    return ViewState[Name + this.ID + "DialogTitle"].ToString() ;
                }
                return "Recipient";
            }

            set
            {
                ViewState[Name + this.ID + "DialogTitle"] = value;
            }
        }

        public bool DialogAutoSize
        {
            get
            {
                if (ViewState[Name + this.ID + "DialogAutoSize"] != null)
                {
                    return bool.Parse(ViewState[Name + this.ID + "DialogAutoSize"].ToString());
                }

                return true;
            }

            set
            {
                ViewState[Name + this.ID + "DialogAutoSize"] = value;
            }
        }

        public string ListID
        {
            get
            {
                if (ViewState[Name + this.ID + "ListID"] != null)
                {
                    return ViewState[Name + this.ID + "ListID"].ToString();
                }

                // Falls back to the listID query string parameter, which is null when absent.
                return Page.Request.QueryString["listID"];
            }

            set
            {
                ViewState[Name + this.ID + "ListID"] = value;
            }
        }

        public string WorkflowID
        {
            get
            {
                if (!string.IsNullOrEmpty(workflowID))
                {
                    return workflowID;
                }
                return Page.Request.QueryString["workflowID"];
               
            }

            set
            {
                this.workflowID = value;
            }
        }

        public bool EnableEmail
        {
            get
            {
                if (ViewState[Name + this.ID + "EnableEmail"] != null)
                {
                    return bool.Parse(ViewState[Name + this.ID + "EnableEmail"].ToString());
                }

                return false;
            }
            set
            {
                ViewState[Name + this.ID + "EnableEmail"] = value;
            }
        }

        public bool EnableWorkflowVariable
        {
            get
            {
                if (ViewState[Name + this.ID + "EnableWorkflowVariable"] != null)
                {
                    return bool.Parse(ViewState[Name + this.ID + "EnableWorkflowVariable"].ToString());
                }

                return false;
            }
            set
            {
                ViewState[Name + this.ID + "EnableWorkflowVariable"] = value;
            }
        }

        public string Title
        {
            get
            {
                if (ViewState[Name + this.ID + "Title"] != null)
                {
                    return ViewState[Name + this.ID + "Title"].ToString();
                }

                // The default tooltip is the resource text keyed by ResourceKey.UserSelectorTitle.
                return ProjectGlobal.ResourceManager.Core.GetText(RecipientSelector.ResourceKey.UserSelectorTitle);
            }
            set
            {
                ViewState[Name + this.ID + "Title"] = value;
            }
        }

        /// <summary>
        /// 客户端验证Label控件的ID，当检测到本控件的值发生变化时，如果值非空则自动隐藏该控件，反之则自动显示
        /// </summary>
        public string ClientValidateMsgCtrlID
        {
            get
            {
                // Stored under a fixed key; ViewState belongs to this control instance, so the key
                // needs no prefix to stay apart from other selectors.
                object stringValue = this.ViewState["ClientValidateMsgCtrlID"];
                return (null == stringValue) ? string.Empty : stringValue.ToString();
            }
            set { this.ViewState["ClientValidateMsgCtrlID"] = value; }
        }
        #endregion

        #region Overide CompositeControl

        /// <summary>
        /// Shows the HTML tag name of the control. The tag is always <table>.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Table; }
        }

        /// <summary>
        /// Initializes the control.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Clears earlier children so repeated creation does not duplicate them; the fixed IDs
            // let the hidden field recover its posted value on postback.
            Controls.Clear();

            // Initialize internal controls
            this.ContextTextBox = new TextBox();
            ContextTextBox.ID = "ContextText";
            this.Controls.Add(ContextTextBox);            

            this.HiddenValue = new HiddenField();
            // The client ID of this field is passed into the dialog URL and comes back as the
            // first part of the return value, which is how the close callback finds it.
            HiddenValue.ID = "ContextValue";
            Controls.Add(HiddenValue);        

            this.SetButton = new ImageButton();
            SetButton.ID = "SetButton";
            SetButton.ImageUrl = "/_layouts/images/edititem.gif";
            Controls.Add(SetButton);        
         
            ChildControlsCreated = true;
        }

        /// <summary>
        /// Adds the attributes of the <table> tag to the output stream
        /// for rendering on the client.
        /// </summary>
        /// <param name="writer">The HTML writer.</param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
        }

        /// <summary>
        /// Renders the contents of the control to the specified writer.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"></see> object that receives the control content.</param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            // The first cell holds the text box followed directly by the hidden field; the close
            // callback relies on that order, walking back from the hidden input past text nodes to
            // reach the text box.
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            ContextTextBox.CssClass = this.TextBoxCssClass;
            ContextTextBox.Width = this.TextBoxWidth;

            // Text is rebuilt from Value on each render, so the box always reflects the hidden
            // field.
            ContextTextBox.Text = this.Content;
            ContextTextBox.RenderControl(writer);
            HiddenValue.RenderControl(writer);
            writer.RenderEndTag();

            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            SetButton.Style.Add(HtmlTextWriterStyle.VerticalAlign, "middle");
            // Margin comes from ButtonLeftMargin in pixels, e.g. 5 gives margin-left 5px.
            SetButton.Style.Add(HtmlTextWriterStyle.MarginLeft, string.Format("{0}px", this.ButtonLeftMargin.ToString()));
            SetButton.CssClass = this.ButtonCssClass;
            SetButton.Attributes["title"] = this.Title;
            SetButton.AlternateText = this.Text;
            SetButton.RenderControl(writer);            
            writer.RenderEndTag();
            writer.RenderEndTag();
            
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Built at PreRender so the ViewState-backed dialog settings and the child client IDs
            // are final.
            this.RegisterJS();
        }

        /// <summary>
        /// Register JS file
        /// </summary>
        private void RegisterJS()
        {
            // The click script opens the dialog and returns false, so the image button does not
            // post back.
            string dialogScript = this.MakeDialog(this.DialogUrl, this.ListID, this.WorkflowID, this.HiddenValue.ClientID, EnableEmail, EnableWorkflowVariable);
            this.SetButton.OnClientClick = string.Format("{0}{1}; return false;", string.Empty, dialogScript);

            // Registration is per page type and key, so only the first selector to reach this
            // point decides whether the validation part is included and whose client ID it uses.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(this.Page.GetType(), JavaScriptKey))
            {

                // The callback sets the hidden field to the third part of the return value and the
                // nearest preceding element sibling to the second part.
                string script = @"function RecipientSelectoronDialogClose(dialogResult, returnValue) {
                    if (dialogResult == SP.UI.DialogResult.OK) {
                        var rtns = returnValue.split('=$=');
                        var ele = document.getElementById(rtns[0]);
                        ele.value = rtns[2];
                        var showInput = ele.previousSibling;
                        while (showInput.nodeType == 3) {
                            showInput = showInput.previousSibling;
                        }
                        if (showInput != null) {
                            showInput.value = rtns[1];
                        }";
                StringBuilder sb = new StringBuilder(script);
                // With a message control set, a page function named <clientID>_validate takes over
                // if defined; otherwise the message is hidden when the text is non-blank and shown
                // when it is blank.
                if (!string.IsNullOrEmpty(this.ClientValidateMsgCtrlID))
                {
                    sb.AppendFormat(@"var msg_ctrl=document.getElementById('{0}');
                                                if (showInput && msg_ctrl) {{
                                                    if (typeof({1}_validate) != 'undefined') {{
                                                        {1}_validate(showInput, msg_ctrl);
                                                        return;
                                                    }}
                                                    if ((showInput.value.length > 0 && stringTrim(showInput.value).length > 0)) {{
                                                        msg_ctrl.style.display = 'none';
                                                    }}
                                                    else {{
                                                        if (msg_ctrl) msg_ctrl.style.display = '';
                                                    }}
                                                }} ", ClientValidateMsgCtrlID, this.ClientID);
                }
                // Closes the OK branch and the function opened in the base script.
                sb.Append(@" }
                                       } ");
                this.Page.ClientScript.RegisterClientScriptBlock(this.Page.GetType(), JavaScriptKey, sb.ToString(), true);
            }
           
            // Disabling the text box keeps users from typing in it; disabled inputs are not
            // posted, so the hidden field alone carries the value back.
            ContextTextBox.Attributes.Add("disabled", "disabled");
        }

        /// <summary>
        /// Returns script that, at click time, picks Action 'Edit' when the hidden field already
        /// has text and 'Add' otherwise, then opens the dialog with that action in the URL.
        /// </summary>
        private string MakeDialog(string absoluteURL, string listid, string workflowID, string recipientClientID, bool enableEmail, bool enableWorkflowVariable)
        {
            string detect = "var temp = document.getElementById('" + recipientClientID + "').value.length>0?'Edit':'Add'; ";
            // "'+temp+'" splices the client variable into the single-quoted URL literal; list and
            // workflow IDs are URL-encoded with apostrophes escaped so they cannot end that
            // literal.
            string url = string.Format("{0}?ListID={1}&WorkflowID={2}&Recipient={3}&Action={4}&EnableEmail={5}&EnableWorkflow={6}",
                        absoluteURL,
                        EncodeQueryValue(listid),
                        EncodeQueryValue(workflowID),
                        recipientClientID,
                        "'+temp+'",
                        enableEmail.ToString().ToLower(),
                        enableWorkflowVariable.ToString().ToLower()
                        );
            string size;
            // Fixed size applies only when auto-size is off; e.g. DialogAutoSize false with the
            // defaults gives "width: 700, height: 800", otherwise "autoSize: true".
            if (!DialogAutoSize)
            {
                size = string.Format("width: {0}, height: {1}", this.DialogWidth, this.DialogHeight);
            }
            else
            {
                size = string.Format("autoSize: {0}", DialogAutoSize.ToString().ToLower());
            }
            // Options object for showModalDialog, with the shared callback named as
            // dialogReturnValueCallback.
            string detailValue = string.Format("url:'{0}', {1}, title:'{2}', showClose:true, dialogReturnValueCallback:{3}",
                                               url, 
                                               size, 
                                               this.DialogTitle,
                                               "RecipientSelectoronDialogClose");
            return detect + "SP.UI.ModalDialog.showModalDialog({" + detailValue + "});";
        }

        /// <summary>
        /// Null or empty becomes an empty string; e.g. "a b'c" becomes "a+b%27c", since UrlEncode
        /// leaves apostrophes as they are.
        /// </summary>
        private static string EncodeQueryValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return HttpUtility.UrlEncode(value).Replace("'", "%27");
        }

        /// <summary>
        /// Joins display names, user fields in brackets, external recipients, emails and workflow
        /// variables in that order, separating items and groups with "; " and skipping empty
        /// groups; e.g. names A and B, field Manager and variable V give "A; B; [Manager]; V".
        /// DisplayNames, UserFields, Emails and WorkflowVariables must be non-null, since only
        /// ExternalRecipients is null-checked.
        /// </summary>
        public static string GetRecipientData(Recipient recipient)
        {
            string displayString = string.Empty;
            int hit = 0;
            string displayNames = string.Empty;
            foreach (string item in recipient.DisplayNames)
            {
                if (hit > 0)
                {
                    displayNames += "; ";
                }
                displayNames += item;
                hit++;
            }

            if (hit > 0)
            {
                displayString += displayNames;
            }

            hit = 0;
            string userFields = string.Empty;
            foreach (string field in recipient.UserFields)
            {
                if (hit > 0)
                {
                    userFields += "; ";
                }
                userFields += string.Format("[{0}]", field);
                hit++;
            }

            if (hit > 0)
            {
                if (!string.IsNullOrEmpty(displayString))
                {
                    displayString += "; ";
                }
                displayString += userFields;
            }

            string externalRecipients = string.Empty;
           List<ExternalRecipient> _externalRecipients = recipient.ExternalRecipients;
            if (_externalRecipients!=null && _externalRecipients.Count > 0)
            {
                // Each external recipient with at least one column renders as [Web.List.<col1;
                // col2>]; entries without columns are skipped.
                string format = "[{0}.{1}.<{2}>]";
                hit = 0;
                foreach (ExternalRecipient item in _externalRecipients)
                {
                    List<string> _columns = item.Columns; 
                    if (_columns != null && _columns.Count > 0)
                    {
                        int columnHit = 0;
                        string columns = string.Empty;
                        foreach (string column in _columns)
                        {
                            if (columnHit > 0)
                            {
                                columns += "; ";
                            }
                            columns += column;
                            columnHit++;
                        }
                        if (hit > 0)
                        {
                            externalRecipients += "; ";
                        }
                        externalRecipients += string.Format(format, item.WebName, item.ListName, columns);
                        hit++;
                    }
                }
            }
            if (!string.IsNullOrEmpty(externalRecipients))
            {
                if (!string.IsNullOrEmpty(displayString))
                {
                    displayString += "; ";
                }
                displayString += externalRecipients;
            }


            hit = 0;
            string emails = string.Empty;
            foreach (string field in recipient.Emails)
            {
                if (hit > 0)
                {
                    emails += "; ";
                }
                emails += field;
                hit++;
            }

            if (hit > 0)
            {
                if (!string.IsNullOrEmpty(displayString))
                {
                    displayString += "; ";
                }
                displayString += emails;
            }

            hit = 0;
            string variables = string.Empty;
            foreach (string field in recipient.WorkflowVariables)
            {
                if (hit > 0)
                {
                    variables += "; ";
                }
                variables += field;
                hit++;
            }

            if (hit > 0)
            {
                if (!string.IsNullOrEmpty(displayString))
                {
                    displayString += "; ";
                }
                displayString += variables;
            }

            return displayString;
        }

        #endregion
    }
}
