/*
 * Runs a dialog for choosing who a workflow message goes to: people and groups, person/group
 * columns of the current list, columns from other lists, typed addresses or column references, and
 * string workflow variables. On first load it fills the choice controls. On postback it restores a
 * saved recipient from hfRecipientValue once, then rebuilds the other-list table on every request
 * so its delete buttons can raise events. Those other-list entries exist only as serialized XML in
 * ExternalHiddenValue, changed by a child dialog and by the delete command. On save, GetData
 * collects and validates the selections, and OnSave hands "id=$=display=$=xml" back to the opener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ElriFen.Workflow.Designer;
using ElriFen.SharePoint.WebControls;
using ElriFen.Util.Xml;
using System.Text;
using ElriFen.SharePoint;
using System.Text.RegularExpressions;
using ElriFen.Workflow.Controls.Data;
using System.Collections;
using ElriFen.Workflow.Controls;
using PickerItem = ElriFen.SharePoint.WebControls.PickerItem;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public class RecipientPickerPage : Common.ChildDialogPageBase
    {
        #region Controls

        protected System.Web.UI.WebControls.Label SelectUserTitleLabel;
        protected System.Web.UI.WebControls.Label SelectUserDescLabel;
        protected System.Web.UI.WebControls.Label UserLabel;
        protected Microsoft.SharePoint.WebControls.PeopleEditor PeopleEditor;
        protected HtmlTableRow SelectUserColumnRow;
        protected System.Web.UI.WebControls.Label SelectUserColumnTitleLabel;
        protected System.Web.UI.WebControls.Label SelectUserColumnDescLabel;
        protected System.Web.UI.WebControls.Label PersonColumnLabel;
        protected System.Web.UI.WebControls.Label CurrentListPersonColumnLabel;
        protected System.Web.UI.WebControls.CheckBoxList PersonOrGroupFieldCheckBoxList;
        protected System.Web.UI.WebControls.Label lblExternalListColumns;
        protected System.Web.UI.WebControls.Label lblExternalListColumnsDescr;
        protected System.Web.UI.WebControls.Label ExternalColumnLabel;
        protected System.Web.UI.WebControls.CheckBox EnableExternalColumnCheckBox;
        protected System.Web.UI.WebControls.Panel ExternalColumnPanel;
        protected HtmlGenericControl Div1;
        protected System.Web.UI.WebControls.Table ExternalColumnTable;
        protected System.Web.UI.WebControls.HyperLink AddExternalColumnHyperLink;
        protected System.Web.UI.WebControls.HiddenField ExternalHiddenValue;
        protected System.Web.UI.WebControls.Label EmailAddressTitleLabel;
        protected System.Web.UI.WebControls.Label EmailAddressDescLabel;
        protected System.Web.UI.WebControls.Label EmailAddressLabel;
        protected System.Web.UI.WebControls.TextBox EmailTextBox;
        protected global::ElriFen.SharePoint.WebControls.ColumnPicker FieldDropDownList;
        protected System.Web.UI.WebControls.Label ErrorMessageLabel;
        protected System.Web.UI.WebControls.Label LbWorflowVariableTitle;
        protected System.Web.UI.WebControls.Label LbVariableDesc;
        protected System.Web.UI.WebControls.Label LbWorflowVariable;
        protected System.Web.UI.WebControls.CheckBoxList CheckBoxListWorkflowVariables;
        protected System.Web.UI.WebControls.HiddenField hfRecipientID;
        protected System.Web.UI.WebControls.HiddenField hfRecipientValue;
        protected System.Web.UI.WebControls.HiddenField CanSetAgain;

        #endregion

        private global::ElriFen.SharePoint.WebControls.ColumnHandler currHandler;
        private ConfigPageHelper CurrentHelp;

        #region Properties

        /// <summary>
        /// Parses the "listID" query value; a missing or malformed value yields Guid.Empty instead
        /// of an exception here.
        /// </summary>
        protected Guid ListID
        {
            get
            {
                try
                {
                    return new Guid(Page.Request.QueryString["listID"]);
                }
                catch
                {
                    return Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Looked up again on every access, not cached.
        /// </summary>
        protected SPList List
        {
            get { return Web.Lists[ListID]; }
        }

        /// <summary>
        /// Only the exact text "false" disables this; a missing parameter or any other value leaves
        /// it enabled.
        /// </summary>
        protected bool EnableEmailAddress
        {
            get
            {
                return Request.QueryString["EnableEmail"] != "false";
            }
        }

        /// <summary>
        /// Same rule as EnableEmailAddress: only "EnableWorkflow=false" turns it off.
        /// </summary>
        protected bool EnableWorkflowVariable
        {
            get
            {
                return Request.QueryString["EnableWorkflow"] != "false";
            }
        }

        /// <summary>
        /// Creates one handler per page instance on first use and attaches List only while the
        /// handler has none, so later reads reuse the same bound handler.
        /// </summary>
        private global::ElriFen.SharePoint.WebControls.ColumnHandler CurrentHandler
        {
            get
            {
                if (currHandler == null)
                {
                    currHandler = new global::ElriFen.SharePoint.WebControls.ColumnHandler();
                }
                if (currHandler.List == null)
                {
                    currHandler.List = List;
                }
                return currHandler;
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// CurrentHelp must exist before Page_Load, because variable binding and GetData both read
        /// variables through it.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            CurrentHelp = new ConfigPageHelper(this);

            // Allows users, distribution lists, security groups and SharePoint groups to be
            // picked.
            PeopleEditor.SelectionSet = "User,DL,SecGroup,SPGroup";

            // Copied from the query string on every request, so the id prefix that OnSave writes
            // always matches the Recipient parameter.
            hfRecipientID.Value = Request.QueryString["Recipient"];
        }

        /// <summary>
        /// Binding happens only on first load, so postbacks keep the selections held in view state.
        /// SetData runs next so a saved recipient overrides the empty controls once. The error
        /// label is hidden on each postback and shown again only if GetEmailAddressData finds a
        /// problem.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindEmailDDL();
                BindWorflowVariable();
                BindPersonOrGroupFieldCheckBoxList();
            }

            if (IsPostBack)
            {
                SetData();

                ErrorMessageLabel.Visible = false;
            }

            // Runs on every request, because the dynamic delete LinkButtons must exist again
            // before postback events are raised or bt_Command never fires.
            BuildExternalColumnList();
            // Event subscriptions are not kept between requests, so the handler is attached on
            // every request.
            VariablePickerControl.RecoverAndUpdatePageData += new EventHandler(variablePicker1_RecoverAndUpdatePageData);
        }

        /// <summary>
        /// Rebinding the variable list clears its checks, so the checked values are captured first
        /// and reapplied. For example, if "[Variable.Approver]" was checked and still exists after
        /// rebinding, it stays checked; a tag whose variable is gone is dropped.
        /// </summary>
        void variablePicker1_RecoverAndUpdatePageData(object sender, EventArgs e)
        {
            List<string> tags = GetSelectedVariable();

            BindWorflowVariable();

            //bind completed
            foreach (System.Web.UI.WebControls.ListItem li in CheckBoxListWorkflowVariables.Items)
            {
                if (tags.Contains(li.Value))
                {
                    li.Selected = true;
                }
            }
        }

        /// <summary>
        /// Returns the values of checked items, which are the "[Variable.Name]" tags set by
        /// BindWorflowVariable.
        /// </summary>
        private List<string> GetSelectedVariable()
        {
            List<string> tags = new List<string>();
            foreach (System.Web.UI.WebControls.ListItem li in CheckBoxListWorkflowVariables.Items)
            {
                if (li.Selected)
                {
                    tags.Add(li.Value);
                }
            }

            return tags;
        }

        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
        }

        /// <summary>
        /// Runs after postback events, so the panel style reflects the checkbox state after SetData
        /// and any user change; an unchecked box grays out the other-list section.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!EnableExternalColumnCheckBox.Checked)
            {
                ExternalColumnPanel.CssClass = "Gray";
            }
            else
            {
                ExternalColumnPanel.CssClass = "";
            }
        }

        /// <summary>
        /// Adds one unnamed group of email-capable columns to the picker. It is called only on
        /// first load, so the group is not appended twice.
        /// </summary>
        private void BindEmailDDL()
        {
            //Bind field list
            PickerItemGroup fieldGroup = new PickerItemGroup(string.Empty);
            fieldGroup.AddRange(this.CurrentHandler.GetEmailColumnList());
            FieldDropDownList.DataSource.Add(fieldGroup);
            FieldDropDownList.DataBind();
        }

        /// <summary>
        /// Keeps only String variables and overwrites each Description with its tag. For example, a
        /// variable named Approver shows as "Approver" with the value "[Variable.Approver]".
        /// SetVariablesData matches on these values, and GetWorkflowVariableData stores them.
        /// </summary>
        private void BindWorflowVariable()
        {
            List<global::ElriFen.SharePoint.WebControls.Variable> variables = CurrentHelp.GetVariables().FindAll(variable => variable.VariableType == VariableType.String);
            variables.ForEach(variable => variable.Description = string.Format("[Variable.{0}]", variable.Name));

            CheckBoxListWorkflowVariables.DataTextField = "Name";
            CheckBoxListWorkflowVariables.DataValueField = "Description";

            CheckBoxListWorkflowVariables.DataSource = variables;
            CheckBoxListWorkflowVariables.DataBind();
        }

        /// <summary>
        /// Lists the person or group columns that the handler reports for the current list, shown
        /// by Text and stored by Value.
        /// </summary>
        private void BindPersonOrGroupFieldCheckBoxList()
        {
            PersonOrGroupFieldCheckBoxList.DataTextField = "Text";
            PersonOrGroupFieldCheckBoxList.DataValueField = "Value";
            PersonOrGroupFieldCheckBoxList.DataSource = this.CurrentHandler.GetAllRelatedPersonOrGroupColumnList();
            PersonOrGroupFieldCheckBoxList.DataBind();
        }

        protected override void RegisterScript()
        {
            base.RegisterScript();

            // The add link opens the child dialog in Add mode for the current web and list.
            AddExternalColumnHyperLink.Attributes["onclick"] = MakeDialog(Web.ID.ToString(), List.ID.ToString());

            string stringScript = string.Empty;
            if (!IsPostBack)
            {
                // Client script reads these globals: whether this is a postback and, below,
                // whether the page is editing and which hidden fields hold the recipient id and
                // value.
                stringScript = @" var gIsPostBack = false;";
            }
            else
            {
                stringScript = @" var gIsPostBack = true;";
            }

            // Emitted as true only when Action exactly equals the Edit enum name; any other value,
            // or none, gives false.
            stringScript += String.Format(@" var gIsEdit={0}; ", (Request.QueryString["Action"] == RecipientAction.Edit.ToString()).ToString().ToLower());
            stringScript += String.Format(@" var gIdContainer = '{0}';", hfRecipientID.ClientID);
            stringScript += String.Format(@" var gValueContainer = '{0}';", hfRecipientValue.ClientID);

            Page.ClientScript.RegisterClientScriptBlock(GetType(), "GlobalVariables", stringScript, true);
        }

        /// <summary>
        /// Add mode has no existing recipient, so the recipient id is empty.
        /// </summary>
        private string MakeDialog(string webid, string listid)
        {
            return MakeDialog(webid, listid, "", RecipientAction.Add);
        }

        /// <summary>
        /// Builds client script that opens the child dialog at ExternalRecipientPage.aspx. It
        /// passes the site, the target web and list, the current list, the URL-encoded WorkflowID,
        /// and the client id of ExternalHiddenValue as ExternalID.
        /// </summary>
        private string MakeDialog(string webid, string listid, string RecipientId, RecipientAction action)
        {
            string urlFormat = @"{0}/_layouts/ElriFen.Workflow/{1}?SiteID={2}&WebID={3}&ListID={4}&CurrentList={5}&WorkflowID={6}&ExternalID={7}&Action={8}";
            string dialogUrl = string.Format(urlFormat, Web.Url, "ExternalRecipientPage.aspx", Site.ID.ToString(), webid, listid, ListID.ToString(), Microsoft.SharePoint.Utilities.SPHttpUtility.UrlKeyValueEncode(Request["WorkflowID"]), ExternalHiddenValue.ClientID, action.ToString(), RecipientId);
            // The recipient id is appended separately, and only for non-Add actions, so edit
            // dialogs know which entry they open.
            if (action != RecipientAction.Add)
            {
                dialogUrl += string.Format("&Recipient={0}", RecipientId);
            }

            // The URL is escaped for a JavaScript string literal because it sits inside single
            // quotes; the dialog's return value goes to the client function onDialogClose.
            string stringScript = "SP.UI.ModalDialog.showModalDialog({url: '" + Microsoft.SharePoint.Utilities.SPHttpUtility.EcmaScriptStringLiteralEncode(dialogUrl) + "', autoSize: true, showClose:true, title: '" + ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ExternalRecipientDialogTitle) + "', dialogReturnValueCallback: onDialogClose});";
            // Prefixes a guard so that clicking does nothing while the other-list checkbox is
            // unchecked.
            stringScript = "if(!document.getElementById('" + EnableExternalColumnCheckBox.ClientID + "').checked) return;" + stringScript;

            return stringScript;
        }

        private void BuildExternalColumnList()
        {
            // Clears and rebuilds the whole table each time, starting with a header of list, web,
            // columns and an empty action column.
            ExternalColumnTable.Rows.Clear();
            ExternalColumnTable.Attributes["width"] = "100%";
            ExternalColumnTable.Attributes["style"] = "border-collapse: collapse;";
            ExternalColumnTable.BorderWidth = Unit.Pixel(0);
            ExternalColumnTable.CellPadding = 0;
            TableRow row = new TableRow();
            TableHeaderCell thc = new TableHeaderCell();
            thc.CssClass = "ms-vh2-nofilter";
            thc.Text = ProjectGlobal.ResourceManager.Core.GetText(RecipientPickerPage.ResourceKey.ListGridHeaderText);
            row.Cells.Add(thc);

            thc = new TableHeaderCell();
            thc.CssClass = "ms-vh2-nofilter";
            thc.Text = ProjectGlobal.ResourceManager.Core.GetText(RecipientPickerPage.ResourceKey.WebGridHeaderText);
            row.Cells.Add(thc);

            thc = new TableHeaderCell();
            thc.CssClass = "ms-vh2-nofilter";
            thc.Text = ProjectGlobal.ResourceManager.Core.GetText(RecipientPickerPage.ResourceKey.ColumnGridHeaderText);
            row.Cells.Add(thc);

            thc = new TableHeaderCell();
            thc.CssClass = "ms-vh2-nofilter";
            thc.Text = string.Empty;
            row.Cells.Add(thc);

            ExternalColumnTable.Rows.Add(row);

            List<ExternalRecipient> externalColumns = new List<ExternalRecipient>();
            // An empty hidden value means no entries, so only the header row is rendered.
            if (!string.IsNullOrEmpty(ExternalHiddenValue.Value))
            {
                externalColumns = XmlSerializerT<List<ExternalRecipient>>.Deserialize(ExternalHiddenValue.Value);
                TableRow rw;
                string oddOrEvenRowCSS = "";
                int i = 0;
                TableCell tc;
                foreach (ExternalRecipient externalColumn in externalColumns)
                {
                    rw = new TableRow();
                    tc = new TableCell();
                    // Row styles alternate starting from no class: the first row is plain, the
                    // second "ms-alternating", the third plain again.
                    rw.CssClass = oddOrEvenRowCSS;
                    oddOrEvenRowCSS = oddOrEvenRowCSS == "ms-alternating" ? "" : "ms-alternating";
                    tc = new TableCell();
                    tc.CssClass = "ms-vb2";
                    System.Web.UI.WebControls.HyperLink he = new System.Web.UI.WebControls.HyperLink();
                    // IDs depend only on list order, so each postback recreates the same IDs and
                    // events reach the matching control. The increment happens here, so for the
                    // first row the edit link is "EditColumnItemHyperLink0" and the delete button
                    // and image below use 1.
                    he.ID = "EditColumnItemHyperLink" + i++;
                    he.Text = externalColumn.ListName;
                    he.NavigateUrl = "#";
                    // Opens the child dialog in Edit mode for this entry's own web, list and id.
                    he.Attributes["onclick"] = MakeDialog(externalColumn.WebID.ToString(), externalColumn.ListID.ToString(), externalColumn.ID.ToString(), RecipientAction.Edit);
                    tc.Controls.Add(he);
                    rw.Cells.Add(tc);

                    tc = new TableCell();
                    tc.CssClass = "ms-vb2";
                    tc.Text = externalColumn.WebName;
                    rw.Cells.Add(tc);

                    // Joins the entry's column names with ", ", so ["Title", "Owner"] shows as
                    // "Title, Owner" and an empty list shows an empty cell.
                    int count = 0;
                    string columns = string.Empty;
                    foreach (string column in externalColumn.Columns)
                    {
                        if (count > 0)
                        {
                            columns += ", ";
                        }
                        columns += column;
                        count++;
                    }
                    tc = new TableCell();
                    tc.CssClass = "ms-vb2";
                    tc.Text = columns;
                    rw.Cells.Add(tc);

                    tc = new TableCell();
                    tc.CssClass = "ms-vb2";
                    LinkButton hyk = new LinkButton();
                    hyk.ID = "DeleteColumnItemHyperLink" + i;
                    // Returns false, blocking the postback, if the user cancels the confirm or if
                    // the other-list checkbox is unchecked; only a confirmed click with the box
                    // checked posts back.
                    hyk.OnClientClick = "var tag=confirm('" + ProjectGlobal.ResourceManager.Core.GetText(RecipientPickerPage.ResourceKey.ConfirmDeleteExternalColumn) + "');if(tag){if(!document.getElementById('" + EnableExternalColumnCheckBox.ClientID + "').checked) return false;}else{return false;}";
                    // The entry id is carried as the command argument so bt_Command can find the
                    // entry to remove.
                    hyk.CommandArgument = externalColumn.ID.ToString();
                    hyk.CommandName = "delete";
                    System.Web.UI.WebControls.Image im = new System.Web.UI.WebControls.Image();
                    im.ImageUrl = "/_layouts/images/DELITEM.GIF";
                    im.ID = "BackImg" + i;
                    hyk.Controls.Add(im);
                    hyk.ToolTip = ProjectGlobal.ResourceManager.Core.GetText(RecipientPickerPage.ResourceKey.DeleteActionTip);
                    hyk.Command += new CommandEventHandler(bt_Command);
                    tc.Controls.Add(hyk);
                    rw.Cells.Add(tc);

                    ExternalColumnTable.Rows.Add(rw);
                }
            }
        }

        /// <summary>
        /// Removes the entry whose ID matches the argument from the XML list. If none matches, Find
        /// returns null and nothing is removed. The list is then reserialized, and the table is
        /// rebuilt so the row disappears in this same response.
        /// </summary>
        void bt_Command(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "delete")
            {
                List<ExternalRecipient> externalColumns = new List<ExternalRecipient>();
                if (!string.IsNullOrEmpty(ExternalHiddenValue.Value))
                {
                    externalColumns = XmlSerializerT<List<ExternalRecipient>>.Deserialize(ExternalHiddenValue.Value);
                }

                externalColumns.Remove(externalColumns.Find(ex => ex.ID == new Guid(e.CommandArgument.ToString())));
                ExternalHiddenValue.Value = XmlSerializerT<List<ExternalRecipient>>.Serialize(externalColumns);

                BuildExternalColumnList();
            }
        }

        /// <summary>
        /// Gathers every selection into one Recipient and returns whether the typed addresses are
        /// valid; recipientValue is filled even when validation fails.
        /// </summary>
        private bool GetData(out string recipientValue)
        {
            string emailError = string.Empty;
            bool valid = true;
            Recipient recipientData = new Recipient();

            int accountCount = PeopleEditor.Accounts.Count;
            if (accountCount > 0)
            {
                for (int i = 0; i < accountCount; i++)
                {
                    string account = PeopleEditor.Accounts[i].ToString();
                    string dispayMemberValue = string.Empty;
                    try
                    {
                        // Takes the display text from the resolved entity at the same index. If
                        // that entry is missing or not a PickerEntity, the exception falls back to
                        // the account string.
                        dispayMemberValue = (PeopleEditor.ResolvedEntities[i] as PickerEntity).DisplayText.ToString();
                    }
                    catch
                    {
                        dispayMemberValue = PeopleEditor.Accounts[i].ToString();
                    }
                    recipientData.Peoples.Add(account);
                    recipientData.DisplayNames.Add(dispayMemberValue);
                }
            }

            recipientData.UserFields.AddRange(GetUserFieldData());
            // Other-list entries are stored only while the checkbox is checked; a deserialization
            // failure is swallowed and leaves the default list in place.
            recipientData.EnabledExternalRecipient = EnableExternalColumnCheckBox.Checked;
            if (recipientData.EnabledExternalRecipient)
            {
                try
                {
                    if (!string.IsNullOrEmpty(ExternalHiddenValue.Value))
                    {
                        recipientData.ExternalRecipients = XmlSerializerT<List<ExternalRecipient>>.Deserialize(ExternalHiddenValue.Value);
                    }
                }
                catch { }
            }

            // Addresses are parsed and validated only when the textbox has text, so an empty box
            // can never fail validation.
            if (!string.IsNullOrEmpty(EmailTextBox.Text))
            {
                valid = GetEmailAddressData(List, recipientData.Emails, out emailError);
            }


            List<string> workflowVariables = new List<string>();
            workflowVariables = GetWorkflowVariableData();
            recipientData.WorkflowVariables.AddRange(workflowVariables);

            var stringVariables = this.CurrentHelp.GetVariables().FindAll(variable => variable.VariableType == VariableType.String);
            // Called after all selections are in recipientData, so it works on the final set
            // together with the String variables.
            RecipientReferenceTagsAnalyzer.InitReferencedTags(List, stringVariables, recipientData);

            // The result is the selector's display text, then "=$=", then the full Recipient XML.
            recipientValue = RecipientSelector.GetRecipientData(recipientData);
            recipientValue += "=$=" + XmlSerializerT<Recipient>.Serialize(recipientData);
            return valid;
        }

        /// <summary>
        /// Skipped in Add mode, and after the first successful pass, through the CanSetAgain flag
        /// kept in a hidden field across postbacks. hfRecipientValue must hold Recipient XML alone
        /// here. Because this runs before BuildExternalColumnList, the restored other-list XML
        /// appears in the table in the same request.
        /// </summary>
        private void SetData()
        {
            if (Request.QueryString["Action"] == RecipientAction.Add.ToString() || CanSetAgain.Value == "false")
            {
                return;
            }

            if (!string.IsNullOrEmpty(hfRecipientValue.Value))
            {
                Recipient recipientData = XmlSerializerT<Recipient>.Deserialize(hfRecipientValue.Value);

                SetPeopleData(recipientData.Peoples);
                SetEmailAddressData(recipientData.Emails);
                SetVariablesData(recipientData.WorkflowVariables);
                SetUserFieldData(recipientData.UserFields);
                EnableExternalColumnCheckBox.Checked = recipientData.EnabledExternalRecipient;
                ExternalHiddenValue.Value = XmlSerializerT<List<ExternalRecipient>>.Serialize(recipientData.ExternalRecipients);
            }

            // Set even when hfRecipientValue was empty, so restoration is attempted only once per
            // dialog.
            CanSetAgain.Value = "false";
        }

        /// <summary>
        /// Joins accounts with commas and no trailing separator, so ["a", "b"] becomes "a,b".
        /// </summary>
        private void SetPeopleData(List<string> peoples)
        {
            StringBuilder sb = new StringBuilder();
            int peopleCount = peoples.Count;
            for (int i = 0; i < peopleCount; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }

                sb.Append(peoples[i]);
            }
            PeopleEditor.CommaSeparatedAccounts = sb.ToString();
        }

        /// <summary>
        /// Counts down the remaining items so the separator goes only between addresses: three
        /// addresses become "x; y; z".
        /// </summary>
        private void SetEmailAddressData(List<string> emails)
        {
            StringBuilder sb = new StringBuilder();
            int emailsLeft = emails.Count;
            foreach (string strEmail in emails)
            {
                emailsLeft--;
                sb.Append(strEmail);
                if (emailsLeft > 0)
                {
                    sb.Append("; ");
                }
            }

            EmailTextBox.Text = sb.ToString();
        }

        /// <summary>
        /// Checks each stored tag whose item still exists; tags with no matching item are ignored.
        /// </summary>
        private void SetVariablesData(List<string> variables)
        {
            for (int i = 0; i < variables.Count; i++)
            {
                System.Web.UI.WebControls.ListItem li = CheckBoxListWorkflowVariables.Items.FindByValue(variables[i]);
                if (li != null)
                    li.Selected = true;
            }
        }

        /// <summary>
        /// Checks the columns whose values were saved; saved columns no longer offered are ignored.
        /// </summary>
        private void SetUserFieldData(List<string> userFields)
        {
            ListItemCollection items = PersonOrGroupFieldCheckBoxList.Items;

            if (items != null)
            {
                foreach (System.Web.UI.WebControls.ListItem item in items)
                {
                    if (userFields.Contains(item.Value))
                    {
                        item.Selected = true;
                    }
                }
            }
        }

        private List<string> GetUserFieldData()
        {
            List<string> userFields = new List<string>();

            foreach (System.Web.UI.WebControls.ListItem item in PersonOrGroupFieldCheckBoxList.Items)
            {
                if (item.Selected)
                {
                    userFields.Add(item.Value);
                }
            }

            return userFields;
        }

        /// <summary>
        /// Refills emails from the textbox, split on the email separators and trimmed, and adds
        /// every entry even if it later fails. Each entry is either a column reference wrapped in
        /// FieldNodeStart and FieldNodeEnd, or an address matched against EmailPattern. All entries
        /// are checked, but only the last error message is kept and shown.
        /// </summary>
        private bool GetEmailAddressData(SPList list, List<string> emails, out string error)
        {
            bool valid = true;
            error = string.Empty;
            emails.Clear();
            string[] lstStrEmails = FieldUtility.SentenceParser.ParseParameters(EmailTextBox.Text, EmailUtility.EmailSeperators, true, true, true);
            foreach (string strEmail in lstStrEmails)
            {
                string strEmailFinal = strEmail.Trim();
                emails.Add(strEmailFinal);
            }
            foreach (string strEmail in emails)
            {
                if (strEmail[0] == global::ElriFen.SharePoint.ExpressionParser.FieldNode.FieldNodeStart)
                {
                    if (strEmail[strEmail.Length - 1] == global::ElriFen.SharePoint.ExpressionParser.FieldNode.FieldNodeEnd)
                    {
                        // Strips the delimiters. If the remaining name is longer than two
                        // characters and quoted, the quotes are removed and escapes undone, so a
                        // wrapped "\"My Col\"" resolves to My Col.
                        string strColumnName = strEmail.Substring(1, strEmail.Length - 2);
                        if (strColumnName.Length > 2 && strColumnName[0] == '"' && strColumnName[strColumnName.Length - 1] == '"')
                        {
                            strColumnName = FieldUtility.QuotationParser.RemoveEscape(strColumnName.Substring(1, strColumnName.Length - 2));
                        }
                        SPField sPField = null;
                        try
                        {
                            // A lookup that throws is reported as "not a list column".
                            sPField = FieldUtility.GetFieldByCurrentCultureTitle(list.Fields, strColumnName);
                        }
                        catch
                        {
                            error = string.Format(ProjectGlobal.ResourceManager.Core.GetText(RecipientPickerPage.ResourceKey.IsNotListColumn), strColumnName);
                            valid = false;
                        }
                        if (null != sPField)
                        {
                            // A referenced column must be text, multi-choice, lookup or an
                            // InfoPath field to supply addresses.
                            if (!(sPField is SPFieldText || sPField is SPFieldMultiChoice || sPField is SPFieldLookup || FieldUtility.IsInfoPathField(sPField)))
                            {
                                error = string.Format(ProjectGlobal.ResourceManager.Core.GetText(RecipientPickerPage.ResourceKey.IsNotTextColumn), strColumnName);
                                valid = false;
                            }
                        }
                    }
                    else
                    {
                        // Starts with the column marker but lacks the closing one.
                        error = string.Format(ProjectGlobal.ResourceManager.Core.GetText(RecipientPickerPage.ResourceKey.ColumnFormatError), strEmail);
                        valid = false;
                    }
                }
                else if (!Regex.IsMatch(strEmail, EmailUtility.EmailPattern))
                {
                    error = string.Format(ProjectGlobal.ResourceManager.Core.GetText(RecipientPickerPage.ResourceKey.EmailAddressFormatError), strEmail);
                    valid = false;
                }
            }

            // The label stays hidden on success because Page_Load hid it at the start of the
            // postback.
            if (!valid)
            {
                ErrorMessageLabel.Text = error;
                ErrorMessageLabel.Visible = true;
            }

            return valid;
        }

        /// <summary>
        /// Returns the "[Variable.Name]" tags of the checked variables.
        /// </summary>
        private List<string> GetWorkflowVariableData()
        {
            List<string> variables = new List<string>();

            foreach (System.Web.UI.WebControls.ListItem item in CheckBoxListWorkflowVariables.Items)
            {
                if (item.Selected)
                {
                    variables.Add(item.Value);
                }
            }

            return variables;
        }

        /// <summary>
        /// On success, stores "recipientId=$=display=$=xml" in the hidden field and registers a
        /// closepage function that closes the dialog with OK and that value; this only defines the
        /// function. On failure, no script is registered and the dialog stays open with the error
        /// label.
        /// </summary>
        protected override void OnSave(object sender, EventArgs e)
        {
            base.OnSave(sender, e);

            string recipientValue;
            bool isSaveSuccess = GetData(out recipientValue);
            if (isSaveSuccess)
            {
                hfRecipientValue.Value = hfRecipientID.Value + "=$=" + recipientValue;
                Page.ClientScript.RegisterStartupScript(GetType(), "ClosePage", "function closepage(){SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.OK, document.getElementById('" + hfRecipientValue.ClientID + "').value); return false;}", true);
            }
        }

        #endregion

        /// <summary>
        /// Resource keys for ProjectGlobal text lookups. The message entries are used as format
        /// strings, with the offending column name or address as {0}.
        /// </summary>
        private class ResourceKey
        {
            public readonly static string ExternalRecipientDialogTitle = "RecipientPickerPage_ExternalRecipientDialogTitle";
            public readonly static string ListGridHeaderText = "RecipientPickerPage_GridHeader_List";
            public readonly static string WebGridHeaderText = "RecipientPickerPage_GridHeader_Web";
            public readonly static string ColumnGridHeaderText = "RecipientPickerPage_GridHeader_Column";
            public readonly static string ConfirmDeleteExternalColumn = "RecipientPickerPage_Message_ConfirmDeleteExternalColumn";
            public readonly static string DeleteActionTip = "RecipientPickerPage_Tip_Delete";
            public readonly static string IsNotListColumn = "RecipientPickerPage_Message_IsNotListColumn";
            public readonly static string IsNotTextColumn = "RecipientPickerPage_Message_IsNotTextColumn";
            public readonly static string ColumnFormatError = "RecipientPickerPage_Message_ColumnFormatError";
            public readonly static string EmailAddressFormatError = "RecipientPickerPage_Message_EmailAddressFormatError";
        }
    }
}
