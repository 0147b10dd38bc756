/*
 * A SharePoint user control for writing a condition expression and checking it before it is saved.
 * Dropdowns of fields, operators and functions insert text into ExpressionTextBox through client
 * script, and a help panel and the state of the test button follow the typed text. The expression
 * is checked either as a Boolean condition or as something that must turn into a CAML query,
 * chosen by the condition type. Errors go to ExpressionValidator on postback or come back as JSON
 * through an asynchronous client callback. InitializeControl stores the lists, condition type and
 * workflow name in plain fields, so on each request it must run before any collect, test or
 * callback method.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using ElriFen.Web;
using Microsoft.SharePoint;
namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// Edits one expression string. ICallbackEventHandler lets the test button check the expression
    /// without a full postback, and IStartupScriptControl exposes the startup scripts to the host.
    /// </summary>
    public class ConditionControl : System.Web.UI.UserControl, ICallbackEventHandler, IStartupScriptControl
    {
        protected DropDownList FieldDropDownList;
        protected DropDownList OperatorDropDownList;
        protected DropDownList FunctionDropDownList;
        protected TextBox ExpressionTextBox;
        protected Panel ConditionHelpPanel;
        protected CustomValidator ExpressionValidator;
        protected Label FailureStateLabel;
        protected Label TestStateLabel;
        protected HyperLink AlertConditionHelpLink;
        protected HyperLink FeildHelpLink;
        protected HyperLink OperatorHelpLink;
        protected HyperLink FunctionHelpLink;

        /// <summary>
        /// The onclick attribute of this button is written in RegisterCallBack, and its client ID
        /// is put into every enable-button script built in RegisterJavascript.
        /// </summary>
        public HtmlButton TestButton;

        /// <summary>
        /// Chooses which lists feed the field dropdown and which check GetConditionErrorMessage
        /// runs. Its value is only kept for the current request.
        /// </summary>
        private ConditionType conditionType;
        private SPList currentList;
        /// <summary>
        /// The list whose fields a CAML query is built against. It can be null: GetNormalFields
        /// then returns nothing, so no external items are added and externalList.Title is never
        /// read there.
        /// </summary>
        private SPList externalList;
        /// <summary>
        /// Title of the workflow status column to hide from the current list's fields, compared in
        /// IsWorkflowStatusField.
        /// </summary>
        private string workflowAssociationName;

        /// <summary>
        /// Stores the context first, because the later check methods read these fields. It then
        /// rebuilds all three dropdowns. Each builder clears its items, so calling this again does
        /// not duplicate entries.
        /// </summary>
        public void InitializeControl(SPList currentList, SPContentType contentType, SPList externalList, ConditionType conditionType, string workflowAssociationName)
        {
            this.currentList = currentList;
            this.externalList = externalList;
            this.conditionType = conditionType;
            this.workflowAssociationName = workflowAssociationName;

            this.InitializeFieldDropDownList(currentList, externalList, contentType, conditionType);
            this.InitializeFunctionDropDownList();
            this.InitializeOperatorDropDownList();
        }

        /// <summary>
        /// Only fills the text box. No check runs until CollectData, CollectCAMLConditionData or
        /// the test button.
        /// </summary>
        public void SetData(string conditionString)
        {
            this.ExpressionTextBox.Text = conditionString;
        }

        /// <summary>
        /// Always checks with TestCondition as a Boolean expression against the current list,
        /// whatever conditionType is. An empty text passes and returns true. On failure
        /// CheckConditionCorrect marks the validator invalid with the message, and the method
        /// returns false.
        /// </summary>
        public bool CollectData(out string conditionString)
        {
            bool result = false;
            conditionString = this.ExpressionTextBox.Text;
            string errorMessage = TestCondition(this.currentList, conditionString);
            result = this.CheckConditionCorrect(errorMessage);

            return result;
        }
        
        /// <summary>
        /// With needCheck false the text is returned and accepted without parsing. With a check,
        /// current-list fields are allowed only when conditionType is MakeCamlWithCurrentFields;
        /// the Condition type also passes false here.
        /// </summary>
        public bool CollectCAMLConditionData(out string conditionString, bool needCheck)
        {
            bool result = false;
            conditionString = ExpressionTextBox.Text;
            if (needCheck)
            {
                string errorMessage = TestMakeCamlQueryString(currentList, externalList, conditionType == ConditionType.MakeCamlWithCurrentFields, conditionString);
                result = CheckConditionCorrect(errorMessage);
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// The label is cleared on every load so a success text from an earlier request does not
        /// stay on screen. SetUIText adds its help panel again on each load because dynamically
        /// added controls are not recreated for the control. The scripts are wired on each load
        /// because they embed the current client IDs.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            TestStateLabel.Text = string.Empty;
            SetUIText();
            this.RegisterJavascript();
            RegisterCallBack();
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
        }

        /// <summary>
        /// Server-side check on a postback. Success only sets the label text; failure puts the
        /// message into the validator so it renders as invalid.
        /// </summary>
        protected void TestButton_Click(Object sender, EventArgs e)
        {
            string conditionString = this.ExpressionTextBox.Text;
            string errorMessage = GetConditionErrorMessage(conditionString);

            if (string.IsNullOrEmpty(errorMessage))
            {
                this.TestStateLabel.Text = ConditionControlRes.Sussceeful;
            }
            else
            {
                this.ExpressionValidator.IsValid = false;
                this.ExpressionValidator.ErrorMessage = errorMessage;
            }
        }

        /// <summary>
        /// Maps the condition type to a check. Each returns an empty string for a valid expression.
        /// A type not handled here gives an empty message, which callers treat as success.
        /// </summary>
        private string GetConditionErrorMessage(string conditionString)
        {
            string errorMessage = string.Empty;
            switch (this.conditionType)
            {
                case ConditionType.Condition:
                    errorMessage = TestCondition(currentList, conditionString);
                    break;
                case ConditionType.MakeCamlWithCurrentFields:
                    errorMessage = TestMakeCamlQueryString(this.currentList, externalList, true, conditionString);
                    break;
                case ConditionType.MakeCamlWithoutCurrentFields:
                    errorMessage = TestMakeCamlQueryString(this.currentList, externalList, false, conditionString);
                    break;
                default:
                    break;
            }

            return errorMessage;
        }

        /// <summary>
        /// The help panel is a child of ConditionHelpPanel, whose client ID is passed to the
        /// operator, function and text box scripts in RegisterJavascript. It starts with the
        /// default help text.
        /// </summary>
        private void SetUIText()
        {
            this.TestButton.InnerText = ConditionControlRes.TestCondition;


            Panel helpStateTipPanel = new Panel();
            ConditionHelpPanel.Controls.Add(helpStateTipPanel);
            helpStateTipPanel.CssClass = "HelpTip";

            Literal helpTipLiteral = new Literal();
            helpStateTipPanel.Controls.Add(helpTipLiteral);
            helpTipLiteral.Text = ConditionControlRes.DefaultHelp;
        }

        /// <summary>
        /// The control itself is the callback target, so ASP.NET routes the request to
        /// RaiseCallbackEvent and GetCallbackResult. The JSON result goes to the client function
        /// named here, and the call runs asynchronously. The argument is null; GetCallbackResult
        /// reads ExpressionTextBox.Text from the posted form values instead.
        /// </summary>
        private void RegisterCallBack()
        {
            string callbackFunctionString = "ElriFen_PG_TestCondidtion";
            string jsFunctionCallBackRef = this.Page.ClientScript.GetCallbackEventReference(this, null, callbackFunctionString, null, true);

            // ProjectGlobal.InitCallBack is placed in front of the callback reference so the
            // client-side setup runs before the asynchronous call is sent; the ";" ends the call before
            // the button's own post back script, which ASP.NET appends to this onclick.
            TestButton.Attributes["onclick"] = string.Format("{0}{1};", ProjectGlobal.InitCallBack, jsFunctionCallBackRef);
        }

        /// <summary>
        /// The list always starts with three entries: a placeholder whose value is empty, then the
        /// Now and Today pseudo-fields. Both are labelled with the DateTime type name, and their
        /// values wrap the node name in FieldNodeStart and FieldNodeEnd so the inserted text parses
        /// as a field reference. The condition type then decides which lists add their fields. An
        /// unknown type leaves just those three entries.
        /// </summary>
        private void InitializeFieldDropDownList(SPList currentList, SPList externalList, SPContentType contentType, ConditionType conditionType)
        {
            this.FieldDropDownList.Items.Clear();
            this.FieldDropDownList.Items.Add(new ListItem(ConditionControlRes.InsertColumn, ""));

            string nowkey = string.Format("{0} ({1})", SpecialFieldTypeRes.ResourceManager.GetString(NowNode.NodeName), FieldNode.GetFieldTypedDisplayName(currentList, SPFieldType.DateTime));
            this.FieldDropDownList.Items.Add(new ListItem(nowkey, string.Concat(FieldNode.FieldNodeStart, NowNode.NodeName, FieldNode.FieldNodeEnd)));
            string todaykey = string.Format("{0} ({1})", SpecialFieldTypeRes.ResourceManager.GetString(TodayNode.NodeName), FieldNode.GetFieldTypedDisplayName(currentList, SPFieldType.DateTime));
            this.FieldDropDownList.Items.Add(new ListItem(todaykey, string.Concat(FieldNode.FieldNodeStart, TodayNode.NodeName, FieldNode.FieldNodeEnd)));

            switch (conditionType)
            {
                case ConditionType.Condition:
                    InsertCurrentListFieldsToFieldDropDownList(currentList, contentType);
                    break;
                case ConditionType.MakeCamlWithCurrentFields:
                    InsertCurrentListFieldsToFieldDropDownList(currentList, contentType);
                    InsertExternalListFieldsToFieldDropDownList(externalList, contentType);
                    break;
                case ConditionType.MakeCamlWithoutCurrentFields:
                    InsertExternalListFieldsToFieldDropDownList(externalList, contentType);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Item text is "ListTitle--FieldTitle (type)" so external columns can be told apart from
        /// current-list columns of the same name. The value comes from ExternalFieldNode, which
        /// takes the list as well as the field. Because string.Empty is passed as the workflow
        /// name, the workflow-status exclusion only matches a status field whose title is empty.
        /// </summary>
        private void InsertExternalListFieldsToFieldDropDownList(SPList externalList, SPContentType contentType)
        {
            List<SPField> externalFields = new List<SPField>();
            GetNormalFields(externalFields, externalList, contentType, string.Empty);
            externalFields.Sort(CompareField);
            foreach (SPField externalField in externalFields)
            {
                string fieldTypeName = FieldNode.GetFieldTypeDisplayName(externalField);
                ListItem item = new ListItem();
                item.Text = string.Format("{0}--{1} ({2})", externalList.Title, externalField.Title, fieldTypeName);
                item.Value = ExternalFieldNode.GetListFieldNodeText(externalList, externalField);
                this.FieldDropDownList.Items.Add(item);
            }
        }

        /// <summary>
        /// Here the stored workflowAssociationName is passed, so this association's own status
        /// column is left out. The value text comes from FieldNode.GetFieldNodeText for the field
        /// alone.
        /// </summary>
        private void InsertCurrentListFieldsToFieldDropDownList(SPList currentList, SPContentType contentType)
        {
            List<SPField> fields = new List<SPField>();
            GetNormalFields(fields, currentList, contentType, workflowAssociationName);
            fields.Sort(CompareField);
            foreach (SPField field in fields)
            {
                string fieldTypeName = FieldNode.GetFieldTypeDisplayName(field);
                ListItem item = new ListItem();
                item.Text = string.Format("{0} ({1})", field.Title, fieldTypeName);
                item.Value = FieldNode.GetFieldNodeText(field);
                this.FieldDropDownList.Items.Add(item);
            }
        }

        /// <summary>
        /// Clears the target list first, so a null list gives an empty result. When a content type
        /// is given, a field is kept only if the content type contains its internal name or
        /// FieldUtility counts it as a common list field. Every remaining field must also pass
        /// CanCalculateField.
        /// </summary>
        private static void GetNormalFields(List<SPField> fields, SPList list, SPContentType contentType, string workflowAssociationName)
        {
            fields.Clear();
            if (list != null)
            {
                foreach (SPField f in list.Fields)
                {
                    if (contentType != null)
                    {
                        if ((!contentType.Fields.ContainsField(f.InternalName)) && (!FieldUtility.IsListCommonField(f)))
                        {
                            continue;
                        }
                    }

                    if (CanCalculateField(list, f, workflowAssociationName))
                    {
                        fields.Add(f);
                    }
                }
            }
        }

        /// <summary>
        /// The placeholder's value is "0", while the field and function placeholders use "". Each
        /// ExpressionOperator value is turned into its symbol, and the six bitwise symbols are
        /// dropped before items are added.
        /// </summary>
        private void InitializeOperatorDropDownList()
        {
            this.OperatorDropDownList.Items.Clear();

            this.OperatorDropDownList.Items.Add(new ListItem(ConditionControlRes.InsertOperator, "0"));
            foreach (int i in Enum.GetValues(typeof(ExpressionOperator)))
            {
                string operatorName = OperatorNode.GetOperator((ExpressionOperator)i);
                //Not support Bitwise operation now
                if (operatorName == "&" || operatorName == "|" ||
                    operatorName == "^" || operatorName == "<<" ||
                    operatorName == ">>" || operatorName == "~")
                {
                    continue;
                }

                ListItem item = new ListItem();
                item.Text = OperatorNode.GetOperatorText((ExpressionOperator)i);
                item.Value = operatorName;
                this.OperatorDropDownList.Items.Add(item);
            }
        }

        /// <summary>
        /// Skips seven names, including IsChanged, even though GetFunctionHelpContent has help text
        /// for it. Item text and value are both the bare function name.
        /// </summary>
        private void InitializeFunctionDropDownList()
        {
            this.FunctionDropDownList.Items.Clear();

            this.FunctionDropDownList.Items.Add(new ListItem(ConditionControlRes.InsertFunction, ""));
            foreach (string functionName in FunctionNode.AllFunctionNames)
            {
                if (functionName == "Abs" || functionName == "AddYears" ||
                    functionName == "ToInt" || functionName == "ToLower" ||
                    functionName == "ToUpper" || functionName == "ToNumber" || functionName.Equals("IsChanged"))
                {
                    continue;
                }


                ListItem item = new ListItem();
                item.Text = functionName;
                item.Value = functionName;
                this.FunctionDropDownList.Items.Add(item);
            }
        }

        /// <summary>
        /// Shared by both collect methods. An empty or null message means valid; otherwise the
        /// validator is made invalid and given the message so it shows on render.
        /// </summary>
        private bool CheckConditionCorrect(string errorMessage)
        {
            bool result = false;
            if (string.IsNullOrEmpty(errorMessage))
            {
                result = true;
            }
            else
            {
                this.ExpressionValidator.IsValid = false;
                this.ExpressionValidator.ErrorMessage = errorMessage;
                result = false;
            }

            return result;
        }

        /// <summary>
        /// A null or empty condition returns an empty string, so it counts as valid. Otherwise the
        /// expression is parsed against the list and its calculated type must be Boolean; a number
        /// or text result gives the generic validator message. Each CalculationException subtype
        /// maps to its own resource format, with the exception message as {0}. Unlisted subtypes
        /// get ExpressionError. Exceptions that are not CalculationException are not caught and
        /// reach the caller.
        /// </summary>
        public static string TestCondition(SPList list, string conditionString)
        {
            bool result = true;
            string errorMessage = string.Empty;
            if (!string.IsNullOrEmpty(conditionString))
            {
                // test Condition has error
                try
                {
                    ElriFen.SharePoint.ExpressionParser.Expression expression = new ElriFen.SharePoint.ExpressionParser.Expression(list, conditionString);
                    SPFieldType calculatedType = expression.CalculateType();
                    if (calculatedType != SPFieldType.Boolean)
                    {
                        errorMessage = ConditionControlRes.ExpressionValidator_ErrorMessage;
                        result = false;
                    }
                }
                catch (CalculationException exception)
                {
                    if (exception is FieldNotFoundException)
                    {
                        errorMessage = string.Format(ConditionControlRes.NotExistColumn, exception.Message);
                    }
                    else if (exception is UnknownSymbolException)
                    {
                        errorMessage = string.Format(ConditionControlRes.CanNotIdentifyMark, exception.Message);
                    }
                    else if (exception is NeedNodeException)
                    {
                        errorMessage = string.Format(ConditionControlRes.OperatorNeedMoreOperand, exception.Message);
                    }
                    else if (exception is TypeNotMatchException)
                    {
                        errorMessage = string.Format(ConditionControlRes.OperandTypeNotMatch, exception.Message);
                    }
                    else if (exception is ParameterEmptyException)
                    {
                        errorMessage = string.Format(ConditionControlRes.NullParameter, exception.Message);
                    }
                    else if (exception is ParameterTypeNotMatchException)
                    {
                        errorMessage = string.Format(ConditionControlRes.ParameterTypeNotMatch, exception.Message);
                    }
                    else if (exception is ParameterCountException)
                    {
                        errorMessage = string.Format(ConditionControlRes.ParameterCountNotMatch, exception.Message);
                    }
                    else if (exception is SymbolNotMatchException)
                    {
                        errorMessage = string.Format(ConditionControlRes.SignNotMatch, exception.Message);
                    }
                    else if (exception is MoreNodeException)
                    {
                        errorMessage = string.Format(ConditionControlRes.MoreNode, exception.Message);
                    }
                    else if (exception is UnableCalculateException)
                    {
                        errorMessage = string.Format(ConditionControlRes.UnableCalculation, exception.Message);
                    }
                    else
                    {
                        errorMessage = ConditionControlRes.ExpressionError;
                    }

                    result = false;
                }
            }

            if (result)
            {
                return string.Empty;
            }
            else
            {
                return errorMessage;
            }
        }

        /// <summary>
        /// Unlike TestCondition, this does not check the result type itself. TestMakeCamlQuery
        /// signals problems by throwing, and RootNodeNotReturnBooleanException maps to the same
        /// message that TestCondition gives for a non-Boolean type. The ListNotMatch format also
        /// gets externalList.Title as {1}, so that branch needs a non-null external list. A
        /// ConstantResultException is caught on its own and counts as success, so an expression
        /// with a constant result passes.
        /// </summary>
        public static string TestMakeCamlQueryString(SPList currentList, SPList externalList, bool containCurrentFields, string conditionString)
        {
            bool result = true;
            string errorMessage = string.Empty;
            if (!string.IsNullOrEmpty(conditionString))
            {
                try
                {
                    ElriFen.SharePoint.ExpressionParser.Expression expression = new ElriFen.SharePoint.ExpressionParser.Expression(currentList, conditionString);
                    expression.TestMakeCamlQuery(currentList, externalList, containCurrentFields);
                }
                catch (CalculationException exception)
                {
                    if (exception is RootNodeNotReturnBooleanException)
                    {
                        errorMessage = ConditionControlRes.ExpressionValidator_ErrorMessage;
                    }
                    else if (exception is FieldNotFoundException)
                    {
                        errorMessage = string.Format(ConditionControlRes.NotExistColumn, exception.Message);
                    }
                    else if (exception is UnknownSymbolException)
                    {
                        errorMessage = string.Format(ConditionControlRes.CanNotIdentifyMark, exception.Message);
                    }
                    else if (exception is NeedNodeException)
                    {
                        errorMessage = string.Format(ConditionControlRes.OperatorNeedMoreOperand, exception.Message);
                    }
                    else if (exception is TypeNotMatchException)
                    {
                        errorMessage = string.Format(ConditionControlRes.OperandTypeNotMatch, exception.Message);
                    }
                    else if (exception is ParameterEmptyException)
                    {
                        errorMessage = string.Format(ConditionControlRes.NullParameter, exception.Message);
                    }
                    else if (exception is ParameterTypeNotMatchException)
                    {
                        errorMessage = string.Format(ConditionControlRes.ParameterTypeNotMatch, exception.Message);
                    }
                    else if (exception is ParameterCountException)
                    {
                        errorMessage = string.Format(ConditionControlRes.ParameterCountNotMatch, exception.Message);
                    }
                    else if (exception is SymbolNotMatchException)
                    {
                        errorMessage = string.Format(ConditionControlRes.SignNotMatch, exception.Message);
                    }
                    else if (exception is MoreNodeException)
                    {
                        errorMessage = string.Format(ConditionControlRes.MoreNode, exception.Message);
                    }
                    else if (exception is UnableCalculateException)
                    {
                        errorMessage = string.Format(ConditionControlRes.UnableCalculation, exception.Message);
                    }
                    else if (exception is UnableMakeQueryException)
                    {
                        errorMessage = string.Format(ConditionControlRes.UnableMakeCAML, exception.Message);
                    }
                    else if (exception is ResultNotBooleanException)
                    {
                        errorMessage = string.Format(ConditionControlRes.ResultNotBoolean, exception.Message);
                    }
                    else if (exception is ExternalFieldNodeListNotMatchException)
                    {
                        errorMessage = string.Format(ConditionControlRes.ListNotMatch, exception.Message, externalList.Title);
                    }
                    else
                    {
                        errorMessage = ConditionControlRes.ExpressionError;
                    }
                    result = false;
                }
                catch (ConstantResultException)
                {
                    result = true;
                }
            }

            if (result)
            {
                return string.Empty;
            }
            else
            {
                return errorMessage;
            }
        }

        /// <summary>
        /// Help text for one function name. Names with no case, and any name not in the switch,
        /// give an empty string, which GetHelpContentScript writes as an empty help entry.
        /// </summary>
        private static string GetFunctionHelpContent(string functionName)
        {
            switch (functionName)
            {
                case "AddDays":
                    return ConditionControlRes.AddDays;
                case "AddHours":
                    return ConditionControlRes.AddHours;
                case "AddMonths":
                    return ConditionControlRes.AddMonths;
                case "Day":
                    return ConditionControlRes.Day;
                case "DiffDays":
                    return ConditionControlRes.DiffDays;
                case "DiffHours":
                    return ConditionControlRes.DiffHours;
                case "GetDate":
                    return ConditionControlRes.GetDate;
                case "GetTime":
                    return ConditionControlRes.GetTime;
                case "Hour":
                    return ConditionControlRes.Hour;
                case "If":
                    return ConditionControlRes.If;
                case "IndexOf":
                    return ConditionControlRes.IndexOf;
                case "IsChanged":
                    return ConditionControlRes.IsChanged;
                case "Month":
                    return ConditionControlRes.Month;
                case "SubString":
                    return ConditionControlRes.SubString;
                case "ToDateTime":
                    return ConditionControlRes.ToDateTime;
                case "ToPeople":
                    return ConditionControlRes.ToPeople;
                case "Weekday":
                    return ConditionControlRes.Weekday;
                case "Year":
                    return ConditionControlRes.Year;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Bare file name. RegisterJavascript passes it through UrlUtility with this assembly
        /// before including it.
        /// </summary>
        internal static string InsertTextJS = "InsertText.js";
        /// <summary>
        /// The include is registered once per control type under one key. The enable-button script
        /// uses its own text as the key, and that text contains this instance's client IDs, so each
        /// instance on a page gets its own entry. Every dropdown change and every key or mouse
        /// release in the text box also calls EnableTestButtonBaseExpressionTextBox, so the button
        /// state follows the text. The help table is the same for all instances and is registered
        /// once per type.
        /// </summary>
        private void RegisterJavascript()
        {
            Type thisType = this.GetType();
            string controlClientScriptKey = "ConditionScript";
            string jsFileUrl = InsertTextJS;
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(thisType, controlClientScriptKey))
            {
                jsFileUrl = UrlUtility.MakeSuffixedJavascriptUrl(jsFileUrl, Assembly.GetExecutingAssembly());
                this.Page.ClientScript.RegisterClientScriptInclude(thisType, controlClientScriptKey, jsFileUrl);
            }

            string enableTestButtonScript = this.GetEnableTestConditionButtonScript();
            if (!this.Page.ClientScript.IsStartupScriptRegistered(enableTestButtonScript))
            {
                this.Page.ClientScript.RegisterStartupScript(thisType, enableTestButtonScript, enableTestButtonScript, true);
            }

            string insertTextFieldScript = string.Format("javascript:InsertFieldText('{0}', '{1}'); EnableTestButtonBaseExpressionTextBox('{1}', '{2}');", FieldDropDownList.ClientID, ExpressionTextBox.ClientID, TestButton.ClientID);
            FieldDropDownList.Attributes.Add("onchange", insertTextFieldScript);
            string insertTextOperatorScript = string.Format("javascript:InsertNormalText('{0}', '{1}', '{3}'); EnableTestButtonBaseExpressionTextBox('{1}', '{2}');", OperatorDropDownList.ClientID, ExpressionTextBox.ClientID, TestButton.ClientID, this.ConditionHelpPanel.ClientID);
            OperatorDropDownList.Attributes.Add("onchange", insertTextOperatorScript);
            string insertTextFunctionScript = string.Format("javascript:InsertFunctionText('{0}', '{1}', '{3}'); EnableTestButtonBaseExpressionTextBox('{1}', '{2}');", FunctionDropDownList.ClientID, ExpressionTextBox.ClientID, this.TestButton.ClientID, this.ConditionHelpPanel.ClientID);
            FunctionDropDownList.Attributes.Add("onchange", insertTextFunctionScript);
            string parseTextAndDispayScript = string.Format("SaveTextBoxPos('{0}'); EnableTestButtonBaseExpressionTextBox('{0}', '{1}'); ParseTextToDisplayHelp('{0}', '{2}');", ExpressionTextBox.ClientID, this.TestButton.ClientID, this.ConditionHelpPanel.ClientID);
            ExpressionTextBox.Attributes.Add("onmouseup", parseTextAndDispayScript);
            ExpressionTextBox.Attributes.Add("onkeyup", parseTextAndDispayScript);

            string helpContentScriptKey = "startScriptGetHelpContents";
            string jsStirngGetHelpContent = GetHelpContentScript();
            if (!this.Page.ClientScript.IsStartupScriptRegistered(thisType, helpContentScriptKey))
            {
                this.Page.ClientScript.RegisterStartupScript(thisType, helpContentScriptKey, jsStirngGetHelpContent, true);
            }
        }

        /// <summary>
        /// Builds one script call that passes a JavaScript object literal. The keys are the
        /// lowercased function and operator names, plus 'None' and 'defaultValue'. Each entry is
        /// appended as name':'help', ' so the text always ends with the three characters ", '". The
        /// Replace over the last three characters turns that tail into "});". For example, with a
        /// single function Day the tail ends 'day':'&lt;help&gt;'});. The defaultValue entry makes
        /// sure that tail exists even with no functions or operators. Functions and bitwise
        /// operators hidden from the dropdowns are still included.
        /// </summary>
        private static string GetHelpContentScript()
        {
            StringBuilder sbHelpContent = new StringBuilder("GetFunctionHelpContent({'None':' ', '");
            sbHelpContent.AppendFormat("defaultValue': '{0}', '", ConditionControlRes.DefaultHelp);
            IEnumerable<string> functionNames = FunctionNode.AllFunctionNames;
            foreach (string functionName in functionNames)
            {
                sbHelpContent.Append((functionName.ToLower() + "':'" + GetFunctionHelpContent(functionName) + "', '"));
            }

            foreach (int i in Enum.GetValues(typeof(ExpressionOperator)))
            {
                string operatorName = OperatorNode.GetOperator((ExpressionOperator)i);
                sbHelpContent.Append((operatorName.ToLower() + "':'" + GetOperatorHelpContent(operatorName) + "', '"));
            }

            sbHelpContent.Replace(", '", "});", sbHelpContent.Length-3,3);

            return sbHelpContent.ToString();
        }
        
        /// <summary>
        /// Run at startup so the button state matches text already in the box, for example after
        /// SetData.
        /// </summary>
        private string GetEnableTestConditionButtonScript()
        {
            return string.Format("EnableTestButtonBaseExpressionTextBox('{0}', '{1}');", ExpressionTextBox.ClientID, TestButton.ClientID);
        }

        /// <summary>
        /// Help text for an operator symbol. It covers the bitwise symbols too, because
        /// GetHelpContentScript walks every ExpressionOperator value. Unknown symbols give an empty
        /// string.
        /// </summary>
        private static string GetOperatorHelpContent(string operatorName)
        {
            switch (operatorName)
            {
                case "!":
                    return ConditionControlRes.IsNot;
                case "&&":
                    return ConditionControlRes.And;
                case "||":
                    return ConditionControlRes.Or;
                case "==":
                    return ConditionControlRes.IsEqualTo;
                case "!=":
                    return ConditionControlRes.IsNotEqualTo;
                case ">":
                    return ConditionControlRes.IsGreaterThan;
                case "<":
                    return ConditionControlRes.IsLessThan;
                case ">=":
                    return ConditionControlRes.IsGreaterThanOrEqualTo;
                case "<=":
                    return ConditionControlRes.IsLessThanOrEqualTo;
                case "IN":
                    return ConditionControlRes.IsAPartOf;
                case "+":
                    return ConditionControlRes.Plus;
                case "-":
                    return ConditionControlRes.Minus;
                case "*":
                    return ConditionControlRes.MultipledBy;
                case "/":
                    return ConditionControlRes.DividedBy;
                case "%":
                    return ConditionControlRes.Remainder;
                case "<<":
                    return ConditionControlRes.BitwiseLeftShift;
                case ">>":
                    return ConditionControlRes.BitwiseRightShift;
                case "&":
                    return ConditionControlRes.Bitwise_And;
                case "^":
                    return ConditionControlRes.Bitwise_Xor;
                case "|":
                    return ConditionControlRes.Bitwise_Or;
                case "~":
                    return ConditionControlRes.Bitwise_Complement;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Sorts fields by display title with the culture-sensitive string.CompareTo. Two fields
        /// with the same title compare equal and keep no fixed order.
        /// </summary>
        private int CompareField(SPField field1, SPField field2)
        {
            return field1.Title.CompareTo(field2.Title);
        }
        /// <summary>
        /// A field must first pass FieldUtility.IsNormalField. It is then dropped if it is the
        /// workflow name, content type, parent leaf name or parent version string field, or this
        /// association's workflow status column. The UI version string field is kept only when the
        /// list has versioning enabled.
        /// </summary>
        private static bool CanCalculateField(SPList list, SPField field, string workflowAssociationName)
        {
            bool result = false;
            result = FieldUtility.IsNormalField(field);
            if (result)
            {
                result = (field.Id != SPBuiltInFieldId.WorkflowName) 
                    && !IsWorkflowStatusField(field, workflowAssociationName)
                    && (field.Id != SPBuiltInFieldId.ContentType)
                    && (field.Id != SPBuiltInFieldId.ParentLeafName)
                    && (field.Id != SPBuiltInFieldId.ParentVersionString);
            }

            if (result)
            {
                if (field.Id == SPBuiltInFieldId._UIVersionString)
                {
                    result = list.EnableVersioning;
                }
            }

            return result;
        }

        /// <summary>
        /// Both the status field type and an exact title match are needed, so status columns of
        /// other workflow associations stay available.
        /// </summary>
        private static bool IsWorkflowStatusField(SPField field, string workflowAssociationName)
        {
            return (field.Type == SPFieldType.WorkflowStatus) && (field.Title == workflowAssociationName);
        }

        #region ICallbackEventHandler Members

        /// <summary>
        /// Runs the same check as TestButton_Click, but returns the outcome as JSON instead of
        /// setting controls. The client IDs of the state label, validator and failure label go back
        /// in the result so the client callback can update those elements. On success the error
        /// message holds the success text.
        /// </summary>
        public string GetCallbackResult()
        {
            string conditionString = ExpressionTextBox.Text;
            string errorMessage = GetConditionErrorMessage(conditionString);
            BasicData data = new BasicData();
            data.WarningLabelID = TestStateLabel.ClientID;
            data.ExpressionValidatorID = ExpressionValidator.ClientID;
            data.FailureLabelID = FailureStateLabel.ClientID;
            if (string.IsNullOrEmpty(errorMessage))
            {
                data.ErrorMessage = ConditionControlRes.Sussceeful;
                data.Successed = true;
            }
            else
            {
                data.ErrorMessage = errorMessage;
                data.Successed = false;
            }

            return JsonConverter.ToJSON(data);
        }

        /// <summary>
        /// Nothing is needed here: the callback argument is null and GetCallbackResult reads the
        /// expression from the text box.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
        }

        /// <summary>
        /// Serializable result of one callback, turned into JSON by JsonConverter. The strings
        /// default to empty and the success flag to false. Successed reads and writes the field
        /// named successful.
        /// </summary>
        [Serializable]
        public class BasicData
        {
            string expressionValidatorID = string.Empty;
            string failureLabelID = string.Empty;
            string warningLabelID = string.Empty;
            string errorMessage = string.Empty;
            bool successful;

            public string ExpressionValidatorID
            {
                get { return expressionValidatorID; }
                set { expressionValidatorID = value; }
            }

            public string WarningLabelID
            {
                get { return warningLabelID; }
                set { warningLabelID = value; }
            }

            public string FailureLabelID
            {
                get { return failureLabelID; }
                set { failureLabelID = value; }
            }

            public string ErrorMessage
            {
                get { return errorMessage; }
                set { errorMessage = value; }
            }

            public bool Successed
            {
                get { return successful; }
                set { successful = value; }
            }
        }
        #endregion

        #region IStartupScriptControl Members

        /// <summary>
        /// Builds a new list on every read, holding the same enable-button and help-content scripts
        /// that RegisterJavascript registers.
        /// </summary>
        public List<string> StartUpScripts
        {
            get
            {
                List<string> startupList = new List<string>();
                startupList.Add(this.GetEnableTestConditionButtonScript());
                startupList.Add(GetHelpContentScript());
                return startupList;
            }
        }
        #endregion
    }
}
