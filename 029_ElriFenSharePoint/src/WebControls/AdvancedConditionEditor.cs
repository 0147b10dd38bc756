/*
 * Provides a SharePoint web control for typing a condition expression, with pickers for columns,
 * operators and functions whose client-side change handlers insert text into a multi-line text
 * box, plus help links and help text. The editor's list is kept across requests as site, web and
 * list IDs in hidden fields, so the List getter can reopen it on a postback or callback. The Test
 * button starts an ASP.NET client callback: RaiseCallbackEvent runs the OnTestCondition handlers
 * against the list and stores a JSON reply, which GetCallbackResult then returns. Child controls
 * exist only after EnsureChildControls, so every member that touches them calls it first. Scripts,
 * styles, help URLs and captions are registered on each pre-render, and also during data binding
 * when the request is a callback.
 */
namespace ElriFen.SharePoint.WebControls
{
    using System;
    using System.Text;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using ElriFen.SharePoint.ResourceKeys;
    using Microsoft.SharePoint;
    using ElriFen.SharePoint.ExpressionParser;

    /// <summary>
    /// AdvancedConditionEditor
    /// </summary>
    public partial class AdvancedConditionEditor : CompositeControl, ICallbackEventHandler
    {
        #region members for class AdvancedConditionEditor

        /// <summary>
        /// Embedded resource names passed to GetWebResourceUrl and RegisterClientScriptResource, so
        /// each must name a web resource of this assembly.
        /// </summary>
        private static readonly string InsertTextJs =
            "ElriFen.SharePoint.WebControls.Resources.InsertText.js";
        private static readonly string AdvancedConditionEditorJs =
            "ElriFen.SharePoint.WebControls.ConditionEditor.Advanced.Resources.AdvancedConditionEditor.js";
        private static readonly string AdvancedConditionEditorCss =
            "ElriFen.SharePoint.WebControls.ConditionEditor.Advanced.Resources.AdvancedConditionEditor.css";
        private static readonly string ConditionHelpHtml =
            "ElriFen.SharePoint.WebControls.ConditionEditor.Advanced.Resources.ConditionHelp.html";

        /// <summary>
        /// A handler returns true when the condition passes and sets message to the text shown when
        /// it fails.
        /// </summary>
        public delegate bool TestCondition(SPList list, string condition, out string message);
        /// <summary>
        /// Backing field for OnTestCondition; with several handlers attached, invoking it returns
        /// the result and out message of the last handler only.
        /// </summary>
        private TestCondition condition;

        /// <summary>
        /// Set by the List setter, or filled lazily by the List getter from the IDs in the hidden
        /// fields.
        /// </summary>
        private SPList list;
        private SPContentType contentType;

        #endregion

        #region child controls

        protected Table LayoutTable;               //The table this control using to render.
        protected HyperLink ConditionHelpLink;     //Hypperlink to tell user that he/she should come to ConditionHelp.html for help.
        protected TextBox ConditionTextBox;        //TextBox to type the condition in.
        protected HtmlTable ConditionSelectionTable;      //Table with pickers, inser the selected items in ConditionTextBox.
        public ColumnPicker ColumnPicker;            //DropDownList for column name pick.
        private OperatorPicker OperatorPicker;      //DropDownList for operator pick.
        private FunctionPicker FunctionPicker;      //DropDownList for function pick.
        protected HyperLink FieldHelpLink;         //Hypperlink for help on Fields.
        protected HyperLink OperatorHelpLink;      //Hypperlink for help on Operators.
        protected HyperLink FunctionHelpLink;      //Hypperlink for help on Functions.
        protected Panel HelpContent;               //Area to display help content.
        protected HtmlInputButton TestConditionButton;    //Button to Test Condition.
        protected CustomValidator ExpressionValidator;    //Use this for more powerful condition validation.
        protected Label MessageLabel;              //Label block for test condition warning message.
        /// <summary>
        /// The three hidden fields carry the site, web and list IDs across requests; they are
        /// written by the List setter and read by SiteID, WebID and ListID.
        /// </summary>
        protected HiddenField SiteIDHiddenField;
        protected HiddenField WebIDHiddenField;
        protected HiddenField ListIDHiddenField;
        protected HtmlGenericControl ColumnPickerPanel;

        #endregion

        #region public properties

        /// <summary>
        /// The JSON text built by RaiseCallbackEvent and returned by GetCallbackResult; it is empty
        /// unless the callback argument was "Test".
        /// </summary>
        private string result = string.Empty;

        /// <summary>
        /// OnTestCondition
        /// </summary>
        public event TestCondition OnTestCondition
        {
            // Handlers are stored on the private condition delegate, which both Validate and
            // RaiseCallbackEvent invoke.
            add { condition += value; }
            remove { condition -= value; }
        }

        /// <summary>
        /// SPList
        /// </summary>
        public SPList List
        {
            get
            {
                // Only when no list is cached is it reopened from the hidden-field IDs, so a list
                // given through the setter is returned as is.
                if (list == null)
                {
                    // Any failure while opening the site, the web or the list is swallowed,
                    // leaving list null, so callers must handle a null List.
                    try
                    {
                        using (SPSite site = new SPSite(SiteID))
                        {
                            using (SPWeb web = site.OpenWeb(WebID))
                            {
                                // The list is found by its ID in the opened web; the site and web
                                // are disposed when the using blocks end.
                                list = web.Lists[ListID];
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                return list;
            }

            set
            {
                list = value;
                // Assigning null clears the cached list but leaves the hidden fields holding the
                // previous IDs.
                if (list != null)
                {
                    // create child conrols to set the value.
                    EnsureChildControls();

                    // Storing the IDs lets a later request rebuild the list, because the SPList
                    // object itself is not carried across requests.
                    ListIDHiddenField.Value = list.ID.ToString();
                    // get the web and the site value.
                    SPWeb web = list.ParentWeb;
                    WebIDHiddenField.Value = web.ID.ToString();
                    SiteIDHiddenField.Value = web.Site.ID.ToString();
                }
            }
        }

        /// <summary>
        /// SPContetType
        /// </summary>
        public SPContentType ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }

        /// <summary>
        /// Condition Expression
        /// </summary>
        public string Condition
        {
            get
            {
                // to ensure create child controls.
                EnsureChildControls();

                // The text is trimmed on read, so "  Status == 1 " comes back as "Status == 1" and
                // whitespace alone counts as empty; the setter stores the value untrimmed.
                return ConditionTextBox.Text.Trim();
            }
            set
            {
                // to ensure create child controls.
                EnsureChildControls();

                ConditionTextBox.Text = value;
            }
        }

        /// <summary>
        /// Columns
        /// </summary>
        public List<PickerItem> Columns
        {
            set
            {
                // Write-only; the columns go straight to the column picker, which must exist
                // first.
                EnsureChildControls();

                this.ColumnPicker.Columns = value;
            }
        }

        /// <summary>
        /// SpecialColumns
        /// </summary>
        public List<PickerItem> SpecialColumns
        {
            set
            {
                EnsureChildControls();

                this.ColumnPicker.SpecialColumns = value;
            }
        }

        /// <summary>The picker's items in named groups (columns, variables, special values).</summary>
        public PickerItemGroupCollection DataSource
        {
            // Reads and writes go to the column picker's DataSource, so the picker holds the only
            // copy.
            get
            {
                EnsureChildControls();
                return this.ColumnPicker.DataSource;
            }
            set
            {
                EnsureChildControls();
                this.ColumnPicker.DataSource = value;
            }
        }

        /// <summary>The column picker offers DataSource's groups instead of Columns and SpecialColumns.</summary>
        public bool EnableColumnGroup
        {
            // Forwards to the picker's EnableGroup flag; see the summary above for what it
            // switches.
            get
            {
                EnsureChildControls();
                return this.ColumnPicker.EnableGroup;
            }
            set
            {
                EnsureChildControls();
                this.ColumnPicker.EnableGroup = value;
            }
        }

        /// <summary>
        /// The lists whose columns the condition reads, as picker list tags: the editor's list, and the other lists
        /// of the picker's groups with their prefixes (as the basic editor's DataSource.GetDataSourceListTags).
        /// </summary>
        public ColumnPickerListTagCollection SourceListTags
        {
            get
            {
                // A new collection is built on each read: the editor's own list first, only when
                // ListID parsed to a non-empty GUID, then the tags from DataSource.
                ColumnPickerListTagCollection tags = new ColumnPickerListTagCollection();
                if (ListID != Guid.Empty)
                {
                    tags.Add(new ColumnPickerListTag { SiteID = SiteID.ToString(), WebID = WebID.ToString(), ListID = ListID.ToString() });
                }
                if (DataSource != null)
                {
                    tags.AddRange(DataSource.GetDataSourceListTags());
                }
                return tags;
            }
        }

        /// <summary>
        /// Tests the condition with the OnTestCondition handlers (a condition is required); a failure is shown in
        /// the message label.
        /// </summary>
        public bool Validate()
        {
            // With no handlers attached, any non-empty condition is valid; an empty or
            // whitespace-only condition is invalid and leaves an empty message.
            EnsureChildControls();
            string message = string.Empty;
            bool valid = !string.IsNullOrEmpty(this.Condition);
            if (valid && condition != null)
            {
                // Unlike the callback test, this runs even when List is null, so handlers receive
                // whatever the List getter returns.
                valid = condition(List, this.Condition, out message);
            }
            // A passing test clears the label, so any earlier failure text disappears.
            MessageLabel.Text = valid ? string.Empty : message;
            return valid;
        }

        /// <summary>
        /// The client ID getters create the child controls first so that page scripts can be given
        /// the rendered element IDs.
        /// </summary>
        public string ConditionTextBoxClientID
        {
            get
            {
                EnsureChildControls();

                return this.ConditionTextBox.ClientID;
            }
        }

        public string ColumnPickerPanelClientID
        {
            get
            {
                EnsureChildControls();

                return this.ColumnPickerPanel.ClientID;
            }
        }

        public string SiteIDHideFieldClientID
        {
            get
            {
                EnsureChildControls();

                return this.SiteIDHiddenField.ClientID;
            }
        }

        public string WebIDHideFieldClientID
        {
            get
            {
                EnsureChildControls();

                return this.WebIDHiddenField.ClientID;
            }
        }

        public string ListIDHideFieldClientID
        {
            get
            {
                EnsureChildControls();

                return this.ListIDHiddenField.ClientID;
            }
        }

        /// <summary>
        /// Outer tag used by the control. 
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            // Renders the editor inside a div element instead of the CompositeControl default
            // span.
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>
        /// SPSite's ID
        /// </summary>
        private Guid SiteID
        {
            get
            {
                // to ensure create child controls.
                EnsureChildControls();

                // Defaults to the current context's site; this ID is kept when the hidden field is
                // empty or not a valid GUID.
                Guid siteID = SPContext.Current.Site.ID;
                try
                {
                    siteID = new Guid(SiteIDHiddenField.Value);
                }
                catch (Exception)
                {
                }

                return siteID;
            }
        }

        /// <summary>
        /// SPWeb's ID
        /// </summary>
        private Guid WebID
        {
            get
            {
                    // to ensure create child controls.
                EnsureChildControls();

                // Falls back to Guid.Empty when the hidden field is empty or unparsable.
                Guid webID = Guid.Empty;
                try
                {
                    webID = new Guid(WebIDHiddenField.Value);
                }
                catch (Exception)
                {
                }

                return webID;
            }
        }

        /// <summary>
        /// SPList's ID
        /// </summary>
        private Guid ListID
        {
            get
            {
                // to ensure create child controls.
                EnsureChildControls();
                
                // Falls back to Guid.Empty when the hidden field is empty or unparsable;
                // SourceListTags checks for that value.
                Guid listID = Guid.Empty;
                try
                {
                    listID = new Guid(ListIDHiddenField.Value);
                }
                catch (Exception)
                {
                }

                return listID;
            }
        }

        #endregion

        #region public functions

        /// <summary>
        /// CreateChildControls
        /// </summary>
        protected override void CreateChildControls()
        {
            // The controls must be created before InternalCreateLayout places them into the layout
            // table.
            base.CreateChildControls();
            InternalCreateChildControls();
            InternalCreateLayout();
        }

        /// <summary>
        /// OnDataBinding
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
            // The registration work runs here only for callback requests; normal requests do it in
            // OnPreRender.
            InternalOnDataBinding(e);
        }

        /// <summary>
        /// OnPreRender
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            InternalOnPreRender(e);
        }

        #endregion

        #region ICallbackEventHandler memebers

        public string GetCallbackResult()
        {
            return result;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            // "Test" is the argument sent by the Test button's onclick script set in
            // RegisterCallBackHandler; any other argument leaves result unchanged.
            if (eventArgument == "Test")
            {
                bool isTestSucceed = true;
                string message = string.Empty;
                // Without a list, a condition or a handler, the test is skipped and reported as a
                // success with an empty message.
                if (List != null && this.Condition != string.Empty && condition != null)
                {
                    isTestSucceed = condition(List, this.Condition, out message);
                }
                // bool formats as "True" or "False", so a failed test yields {"result": "False",
                // "message": "..."}, with the result as a JSON string and not a JSON boolean.
                result = "{" + string.Format("\"result\": \"{0}\", \"message\": \"{1}\"", isTestSucceed, EscapeJsonString(message)) + "}";
            }
        }

        #endregion

        #region private functions

        private void InternalCreateChildControls()
        {
            // clearencootrol's child controls to make sure that it's empty.
            Controls.Clear();

            // initial the child control's id and properteis in the initial table.
            // a hyperlink as the help link for the whole condition editor.
            ConditionHelpLink = new HyperLink();
            ConditionHelpLink.ID = "ConditionHelpLink";
            ConditionHelpLink.Target = "_blank";
            ConditionHelpLink.Font.Size = new FontUnit(9, UnitType.Point);
            // a textBox to display the condition text.
            ConditionTextBox = new TextBox();
            ConditionTextBox.ID = "ConditionTextBox";
            ConditionTextBox.Height = new Unit(125, UnitType.Pixel);
            ConditionTextBox.TextMode = TextBoxMode.MultiLine;
            ConditionTextBox.Width = new Unit(98, UnitType.Percentage);
            ConditionTextBox.CssClass = "ms-input";
            ConditionTextBox.Style.Add(HtmlTextWriterStyle.Overflow, "auto");

            // the main table to display the pickers and insert select components into the condition's textBox.
            ConditionSelectionTable = new HtmlTable();
            ConditionSelectionTable.ID = "ConditionSelectionTable";
            ConditionSelectionTable.CellPadding = 0;
            ConditionSelectionTable.CellSpacing = 1;
            ConditionSelectionTable.Width = "100%";

            // create child columns'name ddl.
            ColumnPickerPanel = new HtmlGenericControl("div");
            // The column picker is wrapped in this div so that its client ID can be exposed
            // through ColumnPickerPanelClientID.
            ColumnPickerPanel.ID = "ColumnPickerPanel";
            this.ColumnPicker = new ColumnPicker();
            this.ColumnPicker.ID = "ColumnPicker";
            this.ColumnPicker.Width = new Unit(190, UnitType.Pixel);
            this.ColumnPicker.CssClass = "ms-input";

            // create child columns'operator ddl.
            this.OperatorPicker = new OperatorPicker();
            this.OperatorPicker.ID = "OperatorPicker";
            this.OperatorPicker.Width = new Unit(190, UnitType.Pixel);
            this.OperatorPicker.CssClass = "ms-input";

            // create child columns'function ddl.
            this.FunctionPicker = new FunctionPicker();
            this.FunctionPicker.ID = "FunctionPicker";
            this.FunctionPicker.Width = new Unit(139, UnitType.Pixel);
            this.FunctionPicker.CssClass = "ms-input";

            // create help links for the main table.
            FieldHelpLink = new HyperLink();
            FieldHelpLink.ID = "FieldHelpLink";
            FieldHelpLink.Target = "_blank";
            FieldHelpLink.Font.Size = new FontUnit(8, UnitType.Point);
            OperatorHelpLink = new HyperLink();
            OperatorHelpLink.ID = "OperatorHelpLink";
            OperatorHelpLink.Target = "_blank";
            OperatorHelpLink.Font.Size = new FontUnit(8, UnitType.Point);
            FunctionHelpLink = new HyperLink();
            FunctionHelpLink.ID = "FunctionHelpLink";
            FunctionHelpLink.Target = "_blank";
            FunctionHelpLink.Font.Size = new FontUnit(8, UnitType.Point);

            // create the help content area.
            HelpContent = new Panel();
            HelpContent.ID = "HelpContent";
            HelpContent.Attributes.Add("class", "MainHelpContent");

            // test condition button created.
            TestConditionButton = new HtmlInputButton();
            TestConditionButton.ID = "TestConditionButton";
            TestConditionButton.Attributes.Add("class", "ms-ButtonHeightWidth");
            TestConditionButton.Style.Add(HtmlTextWriterStyle.Width, "80px");

            // create Validator
            ExpressionValidator = new CustomValidator();
            ExpressionValidator.ID = "ExpressionValidator";
            // The validator's rendered element is handed to the client callback as its 'messenger'
            // in RegisterCallBackHandler.
            ExpressionValidator.ValidationGroup = "Submit";
            ExpressionValidator.Font.Size = new FontUnit(8, UnitType.Point);
            ExpressionValidator.Display = ValidatorDisplay.Dynamic;
            ExpressionValidator.Style.Add(HtmlTextWriterStyle.MarginLeft, "3px");

            // create message label
            MessageLabel = new Label();
            MessageLabel.ID = "MessageLabel";
            MessageLabel.Font.Size = new FontUnit(8, UnitType.Point);
            // Hidden when rendered; Validate writes failure text into it, and its element is
            // passed to the client callback as 'tempMessenger'.
            MessageLabel.Style.Add(HtmlTextWriterStyle.Display, "none");

            // create web's context value hidden fileds
            SiteIDHiddenField = new HiddenField();
            SiteIDHiddenField.ID = "SiteIDHiddenField";
            WebIDHiddenField = new HiddenField();
            WebIDHiddenField.ID = "WebIDHiddenField";
            ListIDHiddenField = new HiddenField();
            ListIDHiddenField.ID = "ListIDHiddenField";
        }

        /// <summary>
        /// Create a table to layout the editor block.
        /// </summary>
        private void InternalCreateLayout()
        {
            // set the whole table's properteis.
            LayoutTable = new Table();
            // Four rows: the help link above the text box, the picker table with the help panel, a
            // 5px spacer, and the footer with the button, validator and label.
            LayoutTable.ID = "LayoutTable";
            LayoutTable.CellPadding = 0;
            LayoutTable.CellSpacing = 1;
            LayoutTable.Width = new Unit(100, UnitType.Percentage);
            LayoutTable.Style.Add(HtmlTextWriterStyle.FontSize, "8pt");

            // layout the Condition header part.
            TableRow tableRow1 = new TableRow();
            TableCell tableCell1 = new TableCell();
            tableCell1.CssClass = "ms-descriptiontext";
            tableCell1.Style.Add(HtmlTextWriterStyle.WhiteSpace, "nowrap");
            tableCell1.Style.Add(HtmlTextWriterStyle.FontSize, "8pt");
            Panel ConditionRow = new Panel();
            ConditionRow.Controls.Add(ConditionHelpLink);
            tableCell1.Controls.Add(ConditionRow);
            tableCell1.Controls.Add(ConditionTextBox);
            tableRow1.Cells.Add(tableCell1);

            // layout the selection area part.
            TableRow tableRow2 = new TableRow();
            TableCell tableCell2 = new TableCell();

            // The first row holds the column, operator and function pickers in three cells; the
            // second row puts each picker's help link in the cell below it.
            HtmlTableRow ConditionSelectionRow1 = new HtmlTableRow();
            HtmlTableCell ConditionSelectionRow1Cell1 = new HtmlTableCell();
            HtmlTableCell ConditionSelectionRow1Cell2 = new HtmlTableCell();
            HtmlTableCell ConditionSelectionRow1Cell3 = new HtmlTableCell();
            ConditionSelectionRow1Cell1.Style.Add(HtmlTextWriterStyle.Height, "22px");
            ColumnPickerPanel.Controls.Add(this.ColumnPicker);
            ConditionSelectionRow1Cell1.Controls.Add(this.ColumnPickerPanel);
            ConditionSelectionRow1Cell2.Controls.Add(this.OperatorPicker);
            ConditionSelectionRow1Cell3.Controls.Add(this.FunctionPicker);
            ConditionSelectionRow1.Controls.Add(ConditionSelectionRow1Cell1);
            ConditionSelectionRow1.Controls.Add(ConditionSelectionRow1Cell2);
            ConditionSelectionRow1.Controls.Add(ConditionSelectionRow1Cell3);
            ConditionSelectionTable.Rows.Add(ConditionSelectionRow1);
            
            // add Help link to the last row
            HtmlTableRow ConditionSelectionRow2 = new HtmlTableRow();
            HtmlTableCell ConditionSelectionRow2Cell1 = new HtmlTableCell();
            HtmlTableCell ConditionSelectionRow2Cell2 = new HtmlTableCell();
            HtmlTableCell ConditionSelectionRow2Cell3 = new HtmlTableCell();
            ConditionSelectionRow2Cell1.Style.Add(HtmlTextWriterStyle.Height, "22px");

            ConditionSelectionRow2Cell1.Controls.Add(FieldHelpLink);
            ConditionSelectionRow2Cell2.Controls.Add(OperatorHelpLink);
            ConditionSelectionRow2Cell3.Controls.Add(FunctionHelpLink);
            ConditionSelectionRow2.Controls.Add(ConditionSelectionRow2Cell1);
            ConditionSelectionRow2.Controls.Add(ConditionSelectionRow2Cell2);
            ConditionSelectionRow2.Controls.Add(ConditionSelectionRow2Cell3);
            ConditionSelectionTable.Rows.Add(ConditionSelectionRow2);
            
            tableCell2.Controls.Add(ConditionSelectionTable);
            tableCell2.Controls.Add(HelpContent);
            tableRow2.Cells.Add(tableCell2);

            TableRow tableRow3 = new TableRow();
            TableCell tableCell3 = new TableCell();
            tableCell3.Style.Add(HtmlTextWriterStyle.Height, "5px");
            tableRow3.Cells.Add(tableCell3);

            // layout the footer part.
            TableRow tableRow4 = new TableRow();
            TableCell tableCell4 = new TableCell();
            tableCell4.Style.Add(HtmlTextWriterStyle.FontSize, "8pt");
            tableCell4.Controls.Add(TestConditionButton);
            tableCell4.Controls.Add(ExpressionValidator);
            tableCell4.Controls.Add(MessageLabel);
            tableRow4.Cells.Add(tableCell4);

            LayoutTable.Rows.Add(tableRow1);
            LayoutTable.Rows.Add(tableRow2);
            LayoutTable.Rows.Add(tableRow3);
            LayoutTable.Rows.Add(tableRow4);

            Controls.Add(LayoutTable);
            // The hidden fields sit beside the table, not inside it, so they render whatever the
            // layout holds.
            Controls.Add(SiteIDHiddenField);
            Controls.Add(WebIDHiddenField);
            Controls.Add(ListIDHiddenField);
        }

        /// <summary>
        /// OnDataBinding
        /// </summary>
        /// <param name="e"></param>
        private void InternalOnDataBinding(EventArgs e)
        {
            // Only during a callback are the scripts, help URLs and captions set here; for other
            // requests OnPreRender does all of this work.
            if (Page.IsCallback)
            {
                // register css for the editor.
                RegisterCssFile();

                RegisterJavaScript();

                // add all the child's help link url.
                SetHelpLinkUrl();

                // register a self client callback handler to handler the test of the condition.
                RegisterCallBackHandler();

                // set controls' common attributes.
                SetCommonChildProperties();
            }
        }

        /// <summary>
        /// OnPreRender
        /// </summary>
        /// <param name="e"></param>
        private void InternalOnPreRender(EventArgs e)
        {
            // register css for the editor.
            RegisterCssFile();

            // Runs on every request that reaches pre-render, so the client scripts, help URLs,
            // callback functions and captions are set again each time.
            RegisterJavaScript();

            // register all the child controls' Help link url.
            SetHelpLinkUrl();

            // register a self client callback handler to handler the test of the condition.
            RegisterCallBackHandler();

            // set controls' common attributes.
            SetCommonChildProperties();
        }

        /// <summary>
        /// The captions come from the AdvancedConditionEditorRes resource class and are set on each
        /// pre-render, not when the controls are created.
        /// </summary>
        private void SetCommonChildProperties()
        {
            // set conditione editor's link text.
            ConditionHelpLink.Text = AdvancedConditionEditorRes.ConditionHelpLinkText;
            // set help link's text.
            FieldHelpLink.Text = AdvancedConditionEditorRes.FeildHelpLinkText;
            OperatorHelpLink.Text = AdvancedConditionEditorRes.OperatorHelpLinkText;
            FunctionHelpLink.Text = AdvancedConditionEditorRes.FunctionHelpLinkText;
            // set test condition button's text.
            TestConditionButton.Value = AdvancedConditionEditorRes.TestConditionButtonText;
        }

        /// <summary>
        /// Page.Header must exist, which needs a head element with runat="server"; each call adds a
        /// new link element to the header.
        /// </summary>
        private void RegisterCssFile()
        {
            // register css file's url.
            string cssUrl = Page.ClientScript.GetWebResourceUrl(GetType(),
                    AdvancedConditionEditorCss);

            // link the css file.
            HtmlLink link = new HtmlLink();
            link.Attributes.Add("type", "text/css");
            link.Attributes.Add("rel", "stylesheet");
            link.Attributes.Add("href", cssUrl);
            Page.Header.Controls.Add(link);
        }

        private void SetHelpLinkUrl()
        {
            //control's condition help url.
            //control's field help url.
            //control's operator help url.
            //control's funciton help url.
            string url = Page.ClientScript.GetWebResourceUrl(GetType(),
                AdvancedConditionEditor.ConditionHelpHtml);
            // One resource URL serves all four links; the other three add a fragment, as in url +
            // "#insert_column", which scrolls only if the help page has a matching anchor.
            ConditionHelpLink.NavigateUrl = url;
            FieldHelpLink.NavigateUrl = ConditionHelpLink.NavigateUrl + "#insert_column";
            OperatorHelpLink.NavigateUrl = ConditionHelpLink.NavigateUrl + "#insert_operator";
            FunctionHelpLink.NavigateUrl = ConditionHelpLink.NavigateUrl + "#insert_function";
        }

        /// <summary>
        /// Register client side javascript
        /// </summary>
        private void RegisterJavaScript()
        {
            // InsertText.js is registered before the editor script; RegisterClientScriptResource
            // registers each type and resource pair once per page.
            Type type = GetType();
            Page.ClientScript.RegisterClientScriptResource(type, InsertTextJs);
            Page.ClientScript.RegisterClientScriptResource(type, AdvancedConditionEditorJs);

            // register HelpContenId.
            string key = "helpContentId";
            // The key is fixed, so with several editors on one page only the first one's block is
            // kept and helpContentId names that editor's help panel.
            string scriptContent = string.Format("helpContentId='{0}';",
                HelpContent.ClientID);
            Page.ClientScript.RegisterClientScriptBlock(type, key, scriptContent, true);

            // when select a field, insert to the condition textarea.
            // when select an operator, insert to the condition textarea.
            // when select a fucntion, insert to the condition textarea.
            // when sort the condition textarea, show the corresponding help text.
            string jsTxt = string.Format("javascript:InsertFieldText('{0}', '{1}');",
                ColumnPicker.ClientID, ConditionTextBox.ClientID);
            // Each picker's onchange receives its own client ID and the text box's, so the script
            // knows where to read the choice and where to insert it.
            ColumnPicker.Attributes.Add("onchange", jsTxt);
            jsTxt = string.Format("javascript:InsertNormalText('{0}', '{1}');",
                OperatorPicker.ClientID, ConditionTextBox.ClientID);
            OperatorPicker.Attributes.Add("onchange", jsTxt);
            jsTxt = string.Format("javascript:InsertFunctionText('{0}', '{1}');",
                FunctionPicker.ClientID, ConditionTextBox.ClientID);
            FunctionPicker.Attributes.Add("onchange", jsTxt);
            jsTxt = string.Format("SaveTextBoxPos('{0}'); ParseTextToDisplayHelp('{0}');",
                ConditionTextBox.ClientID);
            // The same handler runs on mouse-up and key-up, so the caret position is saved and the
            // help text updated after every click or keystroke in the text box.
            ConditionTextBox.Attributes.Add("onmouseup", jsTxt);
            ConditionTextBox.Attributes.Add("onkeyup", jsTxt);

            // register help contents.
            type = GetType();
            key = "StartScriptGetHelpContents";
            // Builds a call whose object literal maps lower-cased function and operator names to
            // help text, for example GetFunctionHelpContent({'None':' ', 'defaultValue': 'D',
            // 'abs':'A'});.
            StringBuilder scpitBuilder = new StringBuilder(@"GetFunctionHelpContent({'None':' ', '");
            scpitBuilder.AppendFormat("defaultValue': '{0}', '", 
                EscapeJsonString(AdvancedConditionEditorRes.DefaultHelp));
            // Function names come from the ExpressionFunction enum; GetFunctionHelpContent matches
            // them case-sensitively before the key is lower-cased.
            foreach (string name in Enum.GetNames(typeof(ExpressionFunction)))
            {
                scpitBuilder.Append(name.ToLower() + "':'"
                    + EscapeJsonString(GetFunctionHelpContent(name)) + "', '");
            }

            // Each ExpressionOperator value is turned into its operator text by
            // OperatorNode.GetOperator, and that text both keys the entry and selects the help
            // content.
            foreach (int operatorType in Enum.GetValues(typeof(ExpressionOperator)))
            {
                string op = OperatorNode.GetOperator((ExpressionOperator)operatorType);
                scpitBuilder.Append(op.ToLower() + "':'"
                    + EscapeJsonString(GetOperatorHelpContent(op)) + "', '");
            }

            // Every entry ends with "', '"; replacing its last three characters, ", '", with "});"
            // closes the final value's quote, the object literal and the call.
            scpitBuilder.Replace(", '", "});", scpitBuilder.Length - 3, 3);

            // The fixed key means only the first editor on a page registers the help contents;
            // later editors skip the call.
            if (!Page.ClientScript.IsStartupScriptRegistered(type, key))
            {
                Page.ClientScript.RegisterStartupScript(type, key, scpitBuilder.ToString(), true);
            }
        }

        /// <summary>
        /// Register databinding script
        /// </summary>
        private void RegisterCallBackHandler()
        {
            // to prevent naming conflict for pages with multiple conditioneditors
            string uniqueId = ClientID;

            ClientScriptManager csm = Page.ClientScript;
            // GetCallbackEventReference returns the script that sends "arg" to this control's
            // RaiseCallbackEvent and passes the reply and "context" to the named receiver.
            string server_Callback = csm.GetCallbackEventReference(this,
                "arg",
                string.Format("{0}ReceiveServerData", uniqueId),
                "context");

            // With a ClientID of "ctl00_Editor1", this defines ctl00_Editor1CallServer(arg,
            // context), so editors on one page do not overwrite each other's functions.
            string server_CallFunction = string.Format("function {0}CallServer(arg, context){{{1};}}", uniqueId, server_Callback);

            csm.RegisterClientScriptBlock(GetType(),
                string.Format("{0}CallServer", uniqueId),
                server_CallFunction,
                true);

            // The per-editor receiver only forwards to the shared
            // SPB_AdvancedConditionEditor_ReceiveServerData, which the page's scripts must define.
            string receiveFunction = string.Format(
                "function {0}ReceiveServerData(arg, context){{SPB_AdvancedConditionEditor_ReceiveServerData(arg, context);}}",
                uniqueId);

            csm.RegisterClientScriptBlock(GetType(),
                string.Format("{0}ReceiveServerData", uniqueId),
                receiveFunction,
                true);

            // Clearing __theFormPostData and __theFormPostCollection and then calling
            // WebForm_InitCallback collects the form values again at click time, so the server
            // reads the text as it is now and not as it was at page load.
            TestConditionButton.Attributes["onclick"] = string.Format("__theFormPostData = '';__theFormPostCollection = new Array();WebForm_InitCallback();{0}CallServer('{1}', {2});",
                uniqueId,
                "Test",
                "{ 'action': 'Test', 'messenger': document.getElementById('" + ExpressionValidator.ClientID + "'), 'tempMessenger': document.getElementById('" + MessageLabel.ClientID + "') }");
        }

        /// <summary>
        /// A linear scan over the column picker's items, comparing values exactly and
        /// case-sensitively; it returns false when the picker does not exist.
        /// </summary>
        private bool ExistFieldName(string fieldName)
        {
            bool exists = false;

            if (this.ColumnPicker != null)
            {
                for (int i = 0, count = this.ColumnPicker.Items.Count; i < count; ++i)
                {
                    if (fieldName == this.ColumnPicker.Items[i].Value)
                    {
                        exists = true;
                        break;
                    }
                }
            }

            return exists;
        }

        /// <summary>
        /// The output goes into double-quoted JSON and into single-quoted script strings, so both
        /// quote characters and the backslash must be escaped.
        /// </summary>
        private static string EscapeJsonString(string value)
        {
            // Null and empty input both give an empty string, so handlers that leave message null
            // still produce valid JSON.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"':
                        builder.Append("\\\"");
                        break;
                    case '\\':
                        builder.Append("\\\\");
                        break;
                    case '\n':
                        builder.Append("\\n");
                        break;
                    case '\r':
                        builder.Append("\\r");
                        break;
                    case '\t':
                        builder.Append("\\t");
                        break;
                    default:
                        if (c < ' ' || c == '<' || c == '>' || c == '&' || c == '\'' || c == '\u2028' || c == '\u2029')
                        {
                            builder.AppendFormat("\\u{0:x4}", (int)c);
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Matches the exact ExpressionFunction enum names; any name without a case returns an
        /// empty string, which gives an empty help entry.
        /// </summary>
        private static string GetFunctionHelpContent(string functionName)
        {
            switch (functionName)
            {
                case "Abs":
                    return AdvancedConditionEditorRes.Abs;
                case "AddDays":
                    return AdvancedConditionEditorRes.AddDays;
                case "AddHours":
                    return AdvancedConditionEditorRes.AddHours;
                case "AddMonths":
                    return AdvancedConditionEditorRes.AddMonths;
                case "AddYears":
                    return AdvancedConditionEditorRes.AddYears;
                case "Day":
                    return AdvancedConditionEditorRes.Day;
                case "DiffDays":
                    return AdvancedConditionEditorRes.DiffDays;
                case "DiffHours":
                    return AdvancedConditionEditorRes.DiffHours;
                case "GetDate":
                    return AdvancedConditionEditorRes.GetDate;
                case "GetTime":
                    return AdvancedConditionEditorRes.GetTime;
                case "Hour":
                    return AdvancedConditionEditorRes.Hour;
                case "If":
                    return AdvancedConditionEditorRes.If;
                case "IndexOf":
                    return AdvancedConditionEditorRes.IndexOf;
                case "IsChanged":
                    return AdvancedConditionEditorRes.IsChanged;
                case "Month":
                    return AdvancedConditionEditorRes.Month;
                case "SubString":
                    return AdvancedConditionEditorRes.SubString;
                case "ToDateTime":
                    return AdvancedConditionEditorRes.ToDateTime;
                case "ToInt":
                    return AdvancedConditionEditorRes.ToInt;
                case "ToLower":
                    return AdvancedConditionEditorRes.ToLower;
                case "ToNumber":
                    return AdvancedConditionEditorRes.ToNumber;
                case "ToUpper":
                    return AdvancedConditionEditorRes.ToUpper;
                case "ToPeople":
                    return AdvancedConditionEditorRes.ToPeople;
                case "Weekday":
                    return AdvancedConditionEditorRes.Weekday;
                case "Year":
                    return AdvancedConditionEditorRes.Year;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Matches the operator text case-sensitively, so "IN" must be upper-case here even though
        /// its key in the help script is lower-cased; unknown operators get empty help.
        /// </summary>
        private static string GetOperatorHelpContent(string operatorName)
        {
            switch (operatorName)
            {
                case "!":
                    return AdvancedConditionEditorRes.IsNot;
                case "&&":
                    return AdvancedConditionEditorRes.And;
                case "||":
                    return AdvancedConditionEditorRes.Or;
                case "==":
                    return AdvancedConditionEditorRes.IsEqualTo;
                case "!=":
                    return AdvancedConditionEditorRes.IsNotEqualTo;
                case ">":
                    return AdvancedConditionEditorRes.IsGreaterThan;
                case "<":
                    return AdvancedConditionEditorRes.IsLessThan;
                case ">=":
                    return AdvancedConditionEditorRes.IsGreaterThanOrEqualTo;
                case "<=":
                    return AdvancedConditionEditorRes.IsLessThanOrEqualTo;
                case "IN":
                    return AdvancedConditionEditorRes.IsAPartOf;
                case "+":
                    return AdvancedConditionEditorRes.Plus;
                case "-":
                    return AdvancedConditionEditorRes.Minus;
                case "*":
                    return AdvancedConditionEditorRes.MultipledBy;
                case "/":
                    return AdvancedConditionEditorRes.DividedBy;
                case "%":
                    return AdvancedConditionEditorRes.Remainder;
                case "<<":
                    return AdvancedConditionEditorRes.BitwiseLeftShift;
                case ">>":
                    return AdvancedConditionEditorRes.BitwiseRightShift;
                case "&":
                    return AdvancedConditionEditorRes.Bitwise_And;
                case "^":
                    return AdvancedConditionEditorRes.Bitwise_Xor;
                case "|":
                    return AdvancedConditionEditorRes.Bitwise_Or;
                case "~":
                    return AdvancedConditionEditorRes.Bitwise_Complement;
                default:
                    return string.Empty;
            }
        }
        #endregion
    }
}
