/*
 * Drives a dialog that adds, edits or deletes one external recipient: a web and list picked from a
 * site collection, a set of person-or-group columns of that list, and an optional filter
 * condition. The whole recipient collection travels between the dialog and its opener as XML in a
 * hidden field. SetData reads it on postback to fill the controls for an edit. GetData or the
 * delete handler rewrite it, prefix it with "Result=$=", and register a closepage function that
 * hands the value back through the SharePoint modal dialog. Every SPSite and SPWeb the page opens
 * is collected in _disposables and released in OnUnload.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using ElriFen.SharePoint;
using ElriFen.License;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Controls.Data;
using ElriFen.Util.Xml;
using ElriFen.Workflow.Designer;
using Microsoft.SharePoint.Workflow;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.Extensions;
using WorkflowUtility = ElriFen.Workflow.Common.WorkflowUtility;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public class ExternalRecipientPage : PageBase
    {
        /// <summary>
        /// Created in OnInit before any binding, because BindCondition and
        /// GetNodeParsersWithoutProperty read the workflow ID and variables from it.
        /// </summary>
        private ConfigPageHelper _helper;
        /// <summary>
        /// Caches for DynamicSite and DynamicWeb, reset to null in OnUnload once the objects are
        /// disposed.
        /// </summary>
        private SPSite _dynamicSite;
        private SPWeb _dynamicWeb;
        /// <summary>
        /// Owns every SPSite and SPWeb this page opens, including those from GetExternalList.
        /// OnUnload disposes them in reverse order of addition, so a web is released before the
        /// site it was opened from.
        /// </summary>
        private readonly List<IDisposable> _disposables = new List<IDisposable>();

        #region Controls

        protected LicenseControl spbLicenseControl;
        protected Label WebLabel;
        protected HtmlGenericControl WebPanel;
        protected DropDownList SiteDropDownList;
        protected Label ListLabel;
        protected HtmlGenericControl ListPanel;
        protected DropDownList ListDropDownList;
        protected Panel plListBeInUsedError;
        protected Label PersonColumnLabel;
        protected Panel plSelectColumns;
        protected HtmlGenericControl ColumnPanel;
        protected CheckBoxList ColumnCheckBoxList;
        protected Label ConditionCategoryLabel;
        protected RadioButtonList ConditionCategoryRadioButtonList;
        protected Panel BasicConditionPanel;
        protected BasicConditionEditor ConditionDesigner;
        protected Panel AdvancedConditionPanel;
        protected AdvancedConditionEditor AdvancedConditionControl;
        protected Button OKButton;
        protected Button DeleteButton;
        protected HtmlInputButton CancelButton;
        protected HtmlInputHidden ExternalColumnControlClientIDHtmlInputHidden;
        protected HtmlInputHidden ExternalColumnDialogClientIDHtmlInputHidden;
        protected HiddenField CanSetAgain;

        #endregion

        #region  ResourceKey

        /// <summary>
        /// These strings are resource keys passed to ProjectGlobal.ResourceManager.Core.GetText,
        /// not display text.
        /// </summary>
        private class ResourceKey
        {
            public static readonly string ExternalColumnTitle = "Control_ColumnPicker_ItemGroup_ExternalColumn";
            public static readonly string VariableTitle = "Control_ColumnPicker_ItemGroup_WorkflowVariable";
            public static readonly string ColumnTitle = "Control_ColumnPicker_ItemGroup_Column";
            public static readonly string SpecialTitle = "Control_ColumnPicker_ItemGroup_Special";
            public static readonly string ConvertConditionConfirmInfo = "ExternalRecipientPage_Message_ConvertConditionConfirmInfoText";

            public static readonly string ConfirmToDelete = "ExternalRecipientPage_Message_ConfirmToDelete";
            public static readonly string ExistDestinationListError = "ExternalRecipientPage_Message_ExistDestinationListError";
            public static readonly string NoColumnError = "ExternalRecipientPage_Message_NoColumnError";
            public static readonly string SelectColumns = "ExternalRecipientPage_Message_SelectColumns";
        }

        #endregion 

        LicenseUtilityEx licenseUtil;
        /// <summary>
        /// Fetched on first use and reused for the rest of the request by ManageLicense.
        /// </summary>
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
        #region Properties
        /// <summary>
        /// Parsed on each access; a missing or malformed SiteID query value makes the Guid
        /// constructor throw.
        /// </summary>
        protected Guid DynamicSiteID
        {
            get
            {
                return new Guid(this.Page.Request.QueryString["SiteID"]);
            }
        }
        /// <summary>
        /// The site is opened once per request and disposed when the page unloads. DynamicWeb
        /// opens a web only when the selected web changes.
        /// </summary>
        protected SPSite DynamicSite
        {
            get
            {
                if (_dynamicSite == null)
                {
                    _dynamicSite = new SPSite(DynamicSiteID);
                    _disposables.Add(_dynamicSite);
                }
                return _dynamicSite;
            }
        }
        /// <summary>
        /// Item values are web IDs written by BuildWebItem. When nothing is selected, the first
        /// item is selected so that Text yields a parseable GUID.
        /// </summary>
        protected Guid DynamicWebID
        {
            get
            {
                if (SiteDropDownList.SelectedIndex < 0)
                    SiteDropDownList.SelectedIndex = 0;
                return new Guid(SiteDropDownList.Text);
            }
        }
        /// <summary>
        /// The web is reopened only when the selected ID differs from the cached one. A web
        /// replaced here stays in _disposables until unload, so it is still released.
        /// </summary>
        protected SPWeb DynamicWeb
        {
            get
            {
                Guid webId = DynamicWebID;
                if (_dynamicWeb == null || _dynamicWeb.ID != webId)
                {
                    _dynamicWeb = DynamicSite.OpenWeb(webId);
                    _disposables.Add(_dynamicWeb);
                }
                return _dynamicWeb;
            }
        }
        /// <summary>
        /// Item values are list IDs written by BindListDropDownList, with the same fall-back to the
        /// first item.
        /// </summary>
        protected Guid DynamicListID
        {
            get
            {
                if (ListDropDownList.SelectedIndex < 0)
                    ListDropDownList.SelectedIndex = 0;
                return new Guid(ListDropDownList.Text);
            }
        }
        /// <summary>
        /// Looked up again on each access, so it always follows the current web and list
        /// selections.
        /// </summary>
        protected SPList DynamicList
        {
            get
            {
                return DynamicWeb.Lists[DynamicListID];
            }
        }
        /// <summary>
        /// The list the workflow itself is attached to. BindListDropDownList keeps it out of the
        /// destination choices.
        /// </summary>
        protected Guid CurrentListID
        {
            get
            {
                return new Guid(this.Page.Request.QueryString["CurrentList"]);
            }
        }
        protected SPList CurrentList
        {
            get
            {
                return Web.Lists[CurrentListID];
            }
        }
        protected string ConditionType
        {
            get
            {
                // Any non-empty ConditionType value yields "Advanced"; only a missing or empty
                // value yields "Basic".
                if (!string.IsNullOrEmpty(Request.QueryString["ConditionType"]))
                {
                    return "Advanced";
                    }
                return "Basic";
            }
        }
        #endregion

        #region  Override

        protected override void ManageLicense()
        {
            this.spbLicenseControl.Visible = LicenseUtil.ShowLicenseManagementMessage;
            this.spbLicenseControl.DisplayMode = LicenseUtil.LicenseMessageDisplayMode;
            this.spbLicenseControl.LicenseMesssage = LicenseUtil.LicenseManagementMessage;
            this.spbLicenseControl.LicenseLinkUrl = LicenseUtil.LicensePageUrl;

            // With an invalid license neither saving nor deleting is possible from this dialog.
            OKButton.Enabled = LicenseUtil.LicenseValid;
            DeleteButton.Enabled = LicenseUtil.LicenseValid;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            _helper = new ConfigPageHelper(this);
            // Runs on every request. On a postback the posted selections are not yet applied at
            // this stage of the page lifecycle, so Page_Load rebinds from the selected web when
            // the site dropdown caused the postback.
            BindDynamic(BindType.All);
            AdvancedConditionControl.OnTestCondition += AdvancedConditionControl_OnTestCondition;
            RegisterEvent();
            // Kept in a hidden field so client script can find it through the gIdContainer
            // variable set in RegisterScript.
            ExternalColumnControlClientIDHtmlInputHidden.Value = Request.QueryString["ExternalID"];
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The posted event target is checked directly so the list and column controls match
            // the new web before any event handler or SetData runs.
            if (Request.Form["__EVENTTARGET"] == SiteDropDownList.UniqueID)
            {
                BindDynamic(BindType.Web);
            }
            // Rebuilt on every request so both condition editors always have picker data for the
            // currently selected list.
            BindCondition(DynamicList);
            if (IsPostBack)
            {
                // Only postbacks carry the recipient XML in the hidden field, which SetData needs
                // to restore an edit.
                SetData();
            }
        }

        protected override void OnUnload(EventArgs e)
        {
            // Walks backwards so objects opened later, such as webs, are disposed before the sites
            // they came from.
            for (int i = _disposables.Count - 1; i >= 0; i--)
            {
                _disposables[i].Dispose();
            }
            _disposables.Clear();
            // Clearing the caches makes any later access open new objects instead of reusing
            // disposed ones.
            _dynamicWeb = null;
            _dynamicSite = null;
            base.OnUnload(e);
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// All rebinds the web tree, the lists and the columns. Web rebinds the lists and the
        /// columns. Any other value rebinds only the columns. The columns always come from
        /// DynamicList, so they follow the current selections.
        /// </summary>
        private void BindDynamic(BindType btype)
        {
            if (BindType.All == btype)
            {
                BindWebDropDownList(DynamicSite);
            }
            if (BindType.All == btype || BindType.Web == btype)
            {
                BindListDropDownList(DynamicWeb);
            }
            BindPersonOrGroupFieldCheckBoxList(DynamicList);
        }
        /// <summary>
        /// Bind All subWebsite to specified website
        /// </summary>
        /// <param name="Site"></param>
        private void BindWebDropDownList(SPSite Site)
        {
            if (SiteDropDownList != null)
            {
                SiteDropDownList.Items.Clear();
                List<ListItem> items = new List<ListItem>();
                BuildWebItem(Site.RootWeb, string.Empty, false, ref items);
                SiteDropDownList.Items.AddRange(items.ToArray());
                // Only the first request takes the selection from the WebID query value; on later
                // requests the posted selection applies.
                if (!IsPostBack)
                {
                    SiteDropDownList.Text = Request.QueryString["WebID"];
                }
            }
        }
        
        private void BuildWebItem(SPWeb web, string prefix, bool isLast, ref List<ListItem> items)
        {
            string mark = isLast ? prefix + "　└" : prefix + "　├";
            if (web.IsRootWeb)
                mark = "-";
            else
                prefix += isLast ? "　　　" : "　│　";
            
            if (web.Lists.Count > 0)
            {
                ListItem item = new ListItem(mark+web.Title, web.ID.ToString());
                item.Attributes.Add("title", web.Title);
                items.Add(item);
            }

            // The using block disposes the subweb collection once the recursion below it finishes.
            using (SPBWebList subwebs = web.GetSubwebs())
            {
                // Siblings are ordered by title with a culture-sensitive string comparison.
                subwebs.Sort(CompareWebsite);

                // The counter tells the recursive call which child is last, so that child gets the
                // "└" branch and no continuing "│" for its descendants.
                int count = subwebs.Count;
                int visited = 0;
                foreach (SPWeb subweb in subwebs)
                {
                    visited++;
                    BuildWebItem(subweb, prefix, visited == count, ref items);
                }
            }
        }
        

        private int CompareWebsite(SPWeb x, SPWeb y)
        {
            return string.Compare(x.Title, y.Title);
        }
        /// <summary>
        /// Bind Puclic List only to specified website
        /// </summary>
        /// <param name="web"></param>
        private void BindListDropDownList(SPWeb web)
        {
            if (ListDropDownList != null)
            {
                ListDropDownList.Items.Clear();
                ListItem listOption = null;
                foreach (SPList list in web.Lists)
                {
                    if (!list.Hidden && list.RequestAccessEnabled)
                    {
                        if (list.ID != CurrentListID)
                        {
                            listOption = new ListItem();
                            listOption.Text = list.Title;
                            listOption.Value = list.ID.ToString();
                            listOption.Attributes.Add("title", listOption.Text);
                            ListDropDownList.Items.Add(listOption);
                            // On the first request the selection is taken from the ListID query
                            // value.
                            if (!IsPostBack)
                                ListDropDownList.Text = Request.QueryString["ListID"];
                        }
                    }
                }               
            }
        }
        /// <summary>
        /// Fills the checkbox list with the person-or-group columns of the given list. Each item's
        /// value equals its text, so GetData and BindColumnCheckBoxList match columns by display
        /// text.
        /// </summary>
        private void BindPersonOrGroupFieldCheckBoxList(SPList list)
        {
            if (ColumnCheckBoxList != null)
            {
                this.ColumnCheckBoxList.Items.Clear();
                List<PickerItem> personColumns = new List<PickerItem>();
                personColumns = new ColumnHandler(list, null).GetRelatedPersonOrGroupColumnList();
                ListItem columnOption;
                foreach (PickerItem item in personColumns)
                {
                    columnOption = new ListItem();
                    columnOption.Text = item.Text;
                    columnOption.Attributes["title"] = columnOption.Text;

                    columnOption.Value = item.Text;
                    ColumnCheckBoxList.Items.Add(columnOption);
                }
            }
        }
        /// <summary>
        /// Builds four picker groups: special columns, workflow variables, columns of the current
        /// list, and columns of the selected destination list. The advanced editor gets all four.
        /// The basic designer gets every group except the special one, along with the node parsers.
        /// The destination group is formatted with DynamicList's title as its prefix and is marked
        /// IsQuery.
        /// </summary>
        private void BindCondition(SPList list)
        {
            ColumnHandler columnHandler = new ColumnHandler();
            SpecialColumnHandler specialHandler = new SpecialColumnHandler(list, null, new WorkflowKeyWords());
            columnHandler.List = list;

            AdvancedConditionControl.List = list;

            PickerItemGroup externalGroup = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ExternalColumnTitle));
            PickerItemGroup variableGroup = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.VariableTitle));
            PickerItemGroup specialGroup = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.SpecialTitle));
            PickerItemGroup currentGroup = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ColumnTitle));
            
            specialGroup.AddRange(specialHandler.GetSpecialColumnList(new SpecialPickerItemFormater(new WorkflowKeyWords())));
            externalGroup.AddRange(columnHandler.GetColumnList(new ColumnPickerItemFormater(DynamicList.Title, new WorkflowKeyWords())));
            variableGroup.AddRange(WorkflowUtility.GetWorkflowVariableList(_helper.WorkflowID));

            externalGroup.IsQuery = true;

            ColumnHandler currentHandler = new ColumnHandler(CurrentList, null, new WorkflowKeyWords());
            currentGroup.AddRange(currentHandler.GetColumnList());

            AdvancedConditionControl.EnableColumnGroup = true;
            AdvancedConditionControl.DataSource.Clear();
            AdvancedConditionControl.DataSource.Add(specialGroup);
            AdvancedConditionControl.DataSource.Add(variableGroup);
            AdvancedConditionControl.DataSource.Add(currentGroup);
            AdvancedConditionControl.DataSource.Add(externalGroup);
            // Only the advanced editor is data-bound here; the basic designer just receives its
            // data source and parsers.
            AdvancedConditionControl.DataBind();

            ConditionDesigner.DataSource.Clear();
            ConditionDesigner.DataSource.Add(variableGroup);
            ConditionDesigner.DataSource.Add(currentGroup);
            ConditionDesigner.DataSource.Add(externalGroup);

            ConditionDesigner.NodeParsers = GetNodeParsersWithoutProperty();
        }

        /// <summary>
        /// Used by the advanced editor to test a condition. It adds a workflow activation
        /// properties parser to the base set. An empty condition returns false with an empty
        /// message and is never parsed.
        /// </summary>
        private bool AdvancedConditionControl_OnTestCondition(SPList list, string condition, out string message)
        {
            ConditionHandler filteHandler = new ConditionHandler();

            NodeParserCollection parsers = GetNodeParsersWithoutProperty();
            SPWorkflowActivationPropertiesHandler handler =
                new SPWorkflowActivationPropertiesHandler(null);
            handler.NodeFormater = new SpecialPickerItemFormater(new WorkflowKeyWords());

            parsers.Add(handler);

            if (string.IsNullOrEmpty(condition))
            {
                message = string.Empty;
                return false;
            }
            return filteHandler.Test(condition, out message,parsers);
        }

        /// <summary>
        /// Builds parsers for one FieldNodeParser per valid source-list tag of the advanced editor,
        /// using that tag's prefix. It then adds a parser for the current list with an empty
        /// prefix, and a parser for the workflow variables from _helper. Activation properties are
        /// left out here and added only by the test callback.
        /// </summary>
        private NodeParserCollection GetNodeParsersWithoutProperty()
        {
            NodeParserCollection parsers = new NodeParserCollection(base.Web);
            if (AdvancedConditionControl.SourceListTags != null)
            {
                foreach (var listTag in AdvancedConditionControl.SourceListTags)
                {
                    SPList ExternalList = GetExternalList(listTag);
                    // Tags that are null or invalid produce no list and are skipped rather than
                    // failing the whole parser set.
                    if (ExternalList != null)
                    {
                        ColumnPickerItemFormater formatter = new ColumnPickerItemFormater(listTag.Prefix, new WorkflowKeyWords());
                        FieldNodeParser nodeParser = new FieldNodeParser(ExternalList, formatter);
                        parsers.Add(nodeParser);
                    }
                }
            }

            ColumnPickerItemFormater cformater = new ColumnPickerItemFormater("", new WorkflowKeyWords());
            FieldNodeParser cnodeParser = new FieldNodeParser(CurrentList, cformater);
            parsers.Add(cnodeParser);
            ConditionWithWorkflowVariable cwpn = new ConditionWithWorkflowVariable();
            cwpn.Variables = _helper.GetVariables();
            cwpn.NodeFormater = new VariablesPickerItemFormater("", new WorkflowKeyWords());

            parsers.Add(cwpn);

            return parsers;
        }

        private void BindConditionCategoryRadioButtonList(ConditionCategory conditionCategory)
        {
            // WebUI maps to the first radio item and every other category to the second. The radio
            // order must therefore be WebUI then Advanced, because OKButton_Click and SetData also
            // treat index 1 as the advanced editor.
            if (conditionCategory == ConditionCategory.WebUI)
            {
                ConditionCategoryRadioButtonList.SelectedIndex = 0;
            }
            else
            {
                ConditionCategoryRadioButtonList.SelectedIndex = 1;
            }
        }
        protected override void SetControlVisibility()
        {
            base.SetControlVisibility();
            // Deleting makes sense only for an existing recipient, so the button appears just when
            // Action is Edit.
            DeleteButton.Visible = (this.Request.QueryString["Action"] == RecipientAction.Edit.ToString());
        }
        protected override void RegisterScript()
        {
            base.RegisterScript();

            // Builds one client call that passes the basic and advanced panel IDs, the designer
            // ID, the advanced text box ID, the confirmation text and the radio list ID. It runs
            // whenever the radio list is clicked.
            string selectChanageFunctionName = string.Format("SPB_ConditionCategorySelectChanged('{5}', new Array('{0}', '{1}', {2}, '{3}', '{4}'));", BasicConditionPanel.ClientID,
                       AdvancedConditionPanel.ClientID,
                       ConditionDesigner.ClientID,
                       AdvancedConditionControl.ConditionTextBoxClientID,
                       ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ConvertConditionConfirmInfo),
                       ConditionCategoryRadioButtonList.ClientID
                       );

            this.ConditionCategoryRadioButtonList.Attributes["onclick"] = selectChanageFunctionName;

            // The same call runs once at startup with the designer ID replaced by null, inside
            // try/catch so a client error does not stop the rest of the page script.
            Page.ClientScript.RegisterStartupScript(GetType(), "ChangeConditionCategory",
                    @"try{
" + selectChanageFunctionName.Replace(ConditionDesigner.ClientID, "null") + @"
} 
catch(ex)
{};  "
                , true);

            // Publishes gIsPostBack, gIsEdit and the IDs of the two hidden fields as global client
            // variables for the dialog's script.
            string javascript = string.Empty;
            if (!IsPostBack)
            {
                javascript = @" var gIsPostBack = false;";
            }
            else
            {
                javascript = @" var gIsPostBack = true;";
            }
            javascript += string.Format(@" var gIsEdit={0}; ", Request.QueryString["Action"] == "Edit" ? "true" : "false");
            javascript += string.Format(@" var gIdContainer = '{0}';", ExternalColumnControlClientIDHtmlInputHidden.ClientID);
            javascript += string.Format(@" var gValueContainer = '{0}';", ExternalColumnDialogClientIDHtmlInputHidden.ClientID);

            Page.ClientScript.RegisterClientScriptBlock(GetType(), "GlobalVariables", javascript, true);
        }
        private void RegisterEvent()
        {
            // Auto postback is needed so a new web or list selection rebinds the lists, columns
            // and condition pickers on the server.
            SiteDropDownList.AutoPostBack = true;
            ListDropDownList.AutoPostBack = true;
            SiteDropDownList.SelectedIndexChanged += new EventHandler(SiteDropDownList_SelectedIndexChanged);
            ListDropDownList.SelectedIndexChanged += new EventHandler(ListDropDownList_SelectedIndexChanged);
            OKButton.Click += new EventHandler(OKButton_Click);
            // The browser confirm returns false when declined, which cancels the postback so
            // DeleteButton_Click never runs.
            DeleteButton.OnClientClick = string.Format("if (!confirm('{0}')) return false;", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ConfirmToDelete));
            DeleteButton.Click += new EventHandler(DeleteButton_Click);
        }
        /// <summary>
        /// Restores the edited recipient into the controls once per dialog. It skips Add actions
        /// and any request after CanSetAgain has been set to "false", so later postbacks such as a
        /// list change do not overwrite what the user has chosen since.
        /// </summary>
        private void SetData()
        {
            if (Request.QueryString["Action"] != RecipientAction.Add.ToString() && CanSetAgain.Value != "false")
            {
                List<ExternalRecipient> recipients = new List<ExternalRecipient>();
                string recipientsXml = ExternalColumnDialogClientIDHtmlInputHidden.Value;
                if (!string.IsNullOrEmpty(recipientsXml))
                {
                    recipients = XmlSerializerT<List<ExternalRecipient>>.Deserialize(recipientsXml);
                    // The recipient to edit is found by the Recipient query value; if none
                    // matches, the controls keep their current state.
                    ExternalRecipient recipient = recipients.Find(ex => ex.ID == new Guid(Request.QueryString["Recipient"]));
                    if (recipient != null)
                    {
                        if (recipient.Filter != null)
                        {
                            BindConditionCategoryRadioButtonList(recipient.Filter.Category);
                        }
                        else
                        {
                            // A recipient without a filter opens in the first, basic category.
                            ConditionCategoryRadioButtonList.SelectedIndex = 0;
                        }
                        SiteDropDownList.Text = recipient.WebID.ToString();
                        
                        ListDropDownList.Text = recipient.ListID.ToString();
                        
                        BindColumnCheckBoxList(recipient.Columns);
                        AdvancedConditionControl.List = DynamicList;
                        if (recipient.Filter != null)
                        {
                            // The stored content goes only into the editor that matches the
                            // restored category: CAML for the basic designer, condition text for
                            // the advanced editor.
                            if (ConditionCategoryRadioButtonList.SelectedIndex == 0)
                            {
                                ConditionDesigner.CAMLValue = recipient.Filter.Content;
                            }
                            else
                            {
                                AdvancedConditionControl.Condition = recipient.Filter.Content; 
                            }
                        }
                    }
                }
                // Set even when no XML or no matching recipient was found, so restoring is
                // attempted only once.
                CanSetAgain.Value = "false";
            }
        }

        /// <summary>
        /// Returns "Key=$=payload", where the key is Exist for a destination list already in use,
        /// NoColumn when no column is checked, or Result followed by the serialized collection.
        /// OKButton_Click branches on these prefixes.
        /// </summary>
        private string GetData()
        {
            string result = string.Empty;
            List<ExternalRecipient> recipients = new List<ExternalRecipient>();
            string recipientsXml = ExternalColumnDialogClientIDHtmlInputHidden.Value;
            if (!string.IsNullOrEmpty(recipientsXml))
                recipients = XmlSerializerT<List<ExternalRecipient>>.Deserialize(recipientsXml);

            bool isExist = false;
            // Only the first recipient with the same destination list is checked. For Add any
            // match is a conflict. For Edit a match is a conflict only if it is a different
            // recipient from the one named by the Recipient query value. Example: editing R1,
            // which targets list L, passes when R1 is the first entry for L.
            foreach (var recipient in recipients)
            {
                if (recipient.ListID == DynamicList.ID)
                {
                    isExist = true;
                    if (Request.QueryString["Action"] != RecipientAction.Edit.ToString()) break;
                    isExist = isExist && recipient.ID != new Guid(Page.Request.QueryString["Recipient"]);
                    break;
 
                }
            }
            if (isExist)
            {
                result = string.Format(@"{0}=$={1}", "Exist", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ExistDestinationListError));
            }
            else
            {
                List<string> selectedColumns = new List<string>();
                foreach (ListItem item in ColumnCheckBoxList.Items)
                {
                    if (item.Selected)
                    {
                        selectedColumns.Add(item.Text);
                    }
                }
                if (selectedColumns.Count > 0)
                {
                    ExternalRecipient externalRecipient;
                    if (Request.QueryString["Action"] == RecipientAction.Add.ToString())
                    {
                        externalRecipient = new ExternalRecipient();
                    }
                    else
                    {
                        // For an edit the existing object is changed in place, so serializing the
                        // collection below picks up the changes without adding it again.
                        externalRecipient = recipients.Find(ex => ex.ID == new Guid(Request.QueryString["Recipient"]));
                    }
                    // A new ID is assigned on every save, edits included, so the stored ID differs
                    // from the Recipient value this dialog was opened with.
                    externalRecipient.ID = Guid.NewGuid();
                    externalRecipient.SiteID = DynamicSite.ID;
                    externalRecipient.SiteName = DynamicSite.PortalName;
                    externalRecipient.WebID = DynamicWeb.ID;
                    externalRecipient.WebName = DynamicWeb.Title;
                    externalRecipient.ListID = DynamicList.ID;
                    externalRecipient.ListName = DynamicList.Title;
                    externalRecipient.Columns = selectedColumns;

                    Condition filter = new Condition();
                    // SelectedValue is parsed by enum name, so the radio item values must be
                    // ConditionCategory member names.
                    filter.Category = (ConditionCategory)Enum.Parse(typeof(ConditionCategory), ConditionCategoryRadioButtonList.SelectedValue);
                    filter.PickerTags = AdvancedConditionControl.SourceListTags;
                    ConditionTagReferenceAnalyzer analyzer = null;
                    switch (filter.Category)
                    {
                        case ConditionCategory.WebUI:
                            filter.Content = ConditionDesigner.CAMLValue;
                            filter.AdvancedContent = ConditionDesigner.AdvancedValue;
                            // The analyzer records which picker tags the condition actually uses,
                            // and these are stored with the filter as ReferenceTags.
                            analyzer = new ConditionTagReferenceAnalyzer(ConditionDesigner.AdvancedValue, ConditionDesigner.DataSource);
                            filter.ReferenceTags = analyzer.GetInUsedReferenceTags();
                            break;
                        case ConditionCategory.Advanced:
                            filter.Content = AdvancedConditionControl.Condition;
                            filter.PickerTags = AdvancedConditionControl.SourceListTags;
                            analyzer = new ConditionTagReferenceAnalyzer(AdvancedConditionControl.Condition, AdvancedConditionControl.DataSource);
                            filter.ReferenceTags = analyzer.GetInUsedReferenceTags();
                            break;
                    }

                    externalRecipient.Filter = filter;
                    // Only a new recipient is appended; an edited one is already in the
                    // collection.
                    if (Request.QueryString["Action"] == RecipientAction.Add.ToString())
                    {
                        recipients.Add(externalRecipient);
                    }
                    result = @"Result=$=" + XmlSerializerT<List<ExternalRecipient>>.Serialize(recipients);
                }
                else
                {
                    result = string.Format(@"{0}=$={1}", "NoColumn", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.NoColumnError));
                }
            }
            return result;
        }
        /// <summary>
        /// Checks every item whose text appears in the given names and leaves the other items as
        /// they are.
        /// </summary>
        private void BindColumnCheckBoxList(List<string> fields)
        {
            if (ColumnCheckBoxList != null)
            {
                foreach (ListItem item in ColumnCheckBoxList.Items)
                {
                    if (fields.Contains(item.Text))
                    {
                        item.Selected = true;
                    }
                }
            }
        }
        /// <summary>
        /// Returns null for a null or invalid tag. The site and web stay open until the page
        /// unloads, so the returned list can be used for the rest of the request.
        /// </summary>
        private SPList GetExternalList(ColumnPickerListTag listTag)
        {
            SPList externalList = null;
            if (listTag != null && listTag.IsValidate)
            {
                // Each call opens its own site and web even for a repeated tag; both are
                // registered in _disposables so the returned list stays usable until unload.
                SPSite siteCollection = new SPSite(new Guid(listTag.SiteID));
                _disposables.Add(siteCollection);
                SPWeb web = siteCollection.OpenWeb(new Guid(listTag.WebID));
                _disposables.Add(web);
                externalList = web.Lists.GetList(new Guid(listTag.ListID), false);
            }
            return externalList;
        }
        #endregion
        #region EventHandler
        /// <summary>
        /// A new destination list invalidates columns and conditions that refer to the old list.
        /// The columns and pickers are rebuilt and both conditions are cleared.
        /// </summary>
        void ListDropDownList_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindDynamic(BindType.List);
            BindCondition(DynamicList);
            AdvancedConditionControl.Condition = "";
            ConditionDesigner.CAMLValue = "";
        }
        /// <summary>
        /// Conditions are cleared first, then the lists of the newly selected web and the columns
        /// of its selected list are rebound.
        /// </summary>
        void SiteDropDownList_SelectedIndexChanged(object sender, EventArgs e)
        {
            AdvancedConditionControl.Condition = "";
            ConditionDesigner.CAMLValue = "";
            BindDynamic(BindType.Web);
            BindCondition(DynamicList);
        }
        void OKButton_Click(object sender, EventArgs e)
        {
            // Both error panels are hidden first, so only errors from this click are shown.
            plListBeInUsedError.Visible = false;
            plSelectColumns.Visible = false;
            bool IsValidate = true;
            // Index 1 is the advanced category, so only the editor the user is working in is
            // validated.
            if (ConditionCategoryRadioButtonList.SelectedIndex == 1)
            {
                IsValidate &= AdvancedConditionControl.Validate();
            }
            else
            {
                IsValidate &= ConditionDesigner.Validate();
            }
            // GetData runs even when editor validation failed, so column and duplicate-list errors
            // are shown in the same round trip.
            string resultString = GetData();
            if (resultString.StartsWith("NoColumn=$="))
            {
                plSelectColumns.Visible = true;
                IsValidate = false;
            }
            else if (resultString.StartsWith("Exist=$="))
            {
                plListBeInUsedError.Visible = true;
                IsValidate = false;
            }
            // The script only defines closepage, which closes the SharePoint modal dialog with OK
            // and the hidden field value as its result.
            if (IsValidate && resultString.StartsWith("Result=$="))
            {
                ExternalColumnDialogClientIDHtmlInputHidden.Value = resultString;
                Page.ClientScript.RegisterStartupScript(GetType(), "ClosePage", @"function closepage(){ SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.OK, document.getElementById('" + ExternalColumnDialogClientIDHtmlInputHidden.ClientID + "').value); return false;}", true);
            }
        }

        /// <summary>
        /// Removes the recipient named by the Recipient query value and returns the rest the same
        /// way OK does. If nothing matches, the collection is returned unchanged. Any exception,
        /// such as unreadable XML or a malformed GUID, is caught, no close script is registered,
        /// and the hidden field keeps its value.
        /// </summary>
        private void DeleteButton_Click(object sender, EventArgs e)
        {
            List<ExternalRecipient> recipients = new List<ExternalRecipient>();
            string recipientsXml = ExternalColumnDialogClientIDHtmlInputHidden.Value;
            if (!string.IsNullOrEmpty(recipientsXml))
            {
                try
                {
                    recipients = XmlSerializerT<List<ExternalRecipient>>.Deserialize(recipientsXml);
                    recipients.Remove(recipients.Find(cur => cur.ID == new Guid(Page.Request.QueryString["Recipient"])));
                    string resultString = XmlSerializerT<List<ExternalRecipient>>.Serialize(recipients);
                    ExternalColumnDialogClientIDHtmlInputHidden.Value = @"Result=$=" + resultString;
                    Page.ClientScript.RegisterStartupScript(GetType(), "ClosePage", @"function closepage(){SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.OK, document.getElementById('" + ExternalColumnDialogClientIDHtmlInputHidden.ClientID + "').value); return false;}", true);
                }
                catch
                {
                }
            }
        }
        #endregion
    }
}
