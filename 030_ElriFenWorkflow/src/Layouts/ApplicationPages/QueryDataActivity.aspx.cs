/*
 * Code-behind for the dialog that configures a query-data activity: the user picks a web and list,
 * one of its columns, a chain of query conditions and a variable whose type fits that column.
 * OnInit fills each dropdown with only its placeholder item. Page_Load then reacts to a list or
 * column change that caused the postback, and on first load it restores the saved
 * QueryDataParameter. OnPreRender shows the chosen list and emits the client script context.
 * OnSave checks everything through GetData, then either saves and closes the dialog or writes the
 * conditions back into hfCondition.
 */
using ElriFen.SharePoint.Security;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using ElriFen.License;
using ElriFen.SharePoint;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Model.Activities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    /// <summary>
    /// The protected controls come from the page markup; returnWebId and returnListId hold the
    /// chosen web and list as GUID strings.
    /// </summary>
    public class QureyDataActivity : DialogPageBase
    {
        protected Literal LtrDescription;
        protected HtmlGenericControl lbListTitle;
        protected Label listName;
        protected HtmlInputHidden returnListId;
        protected HtmlInputHidden returnWebId;
        protected Label SelectListError;
        protected HtmlGenericControl lbColumnTitle;
        protected DropDownList dpListSelectColumn;
        protected Label SelectColumnError;
        protected Label labelCondition;
        protected Label ConfigureConditionError;
        protected HiddenField hfCondition;
        protected HtmlGenericControl labelVarliable;
        protected DropDownList dplistVarliable;
        protected Label StoreInVariableError;

        private static readonly string ActivityId = "C0D39AF2-53AC-4648-B321-27845794A7C7";
        /// <summary>
        /// Written between consecutive JSON-serialized conditions in hfCondition, with none after
        /// the last.
        /// </summary>
        private const string CRITERIASPLITOR = "$$__$$";
        private ConfigPageHelper Helper;

        /// <summary>
        /// Page_Load compares the posted __EVENTTARGET with this value to detect a postback raised
        /// by choosing another list.
        /// </summary>
        protected static readonly string CHANGELISTEVT = "__changelist__";

        /// <summary>
        /// Reads the value posted in this request; Request.Form gives null on a first GET, where
        /// the key is absent.
        /// </summary>
        private string SelectedWebId
        {
            get
            {
                return Request.Form[returnWebId.UniqueID];
            }
        }

        private string SelectedListId
        {
            get
            {
                return Request.Form[returnListId.UniqueID];
            }
        }
        /// <summary>
        /// The binding methods later append items after each placeholder, and GetData relies on the
        /// variable placeholder sitting at index zero.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Helper = new ConfigPageHelper(this);

            this.InitFieldsOpts();
            this.InitVariableOpts();
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Attached on every request; the handler refills the variable list while keeping the
            // chosen variable.
            VariablePickerControl.RecoverAndUpdatePageData += new EventHandler(VariablePickerControl_RecoverAndUpdatePageData);

            // A list change rebuilds the column items, resets the variables to the placeholder and
            // empties the serialized conditions.
            if (Page.Request.Form["__EVENTTARGET"] == CHANGELISTEVT)
            {
                this.BindFieldsToDplist(this.SelectedWebId, this.SelectedListId);
                this.InitVariableOpts();
                hfCondition.Value = "";
            }
            else if (Page.Request.Form["__EVENTTARGET"] == dpListSelectColumn.UniqueID)
            {
                // A change posted by the column dropdown itself refills the variables to those
                // matching the new column's type.
                this.BindVariableToDpList(this.Helper.GetVariables(), this.SelectedWebId, this.SelectedListId);
            }

            // The hidden ids are restored first so the bindings below can use them, and the column
            // is selected before BindVariableToDpList reads its SelectedItem.
            if (!IsPostBack)
            {
                QueryDataParameter param = Helper.GetActivityConfig<QueryDataParameter>();

                returnWebId.Value = param.PropertyWebId;
                returnListId.Value = param.PropertyListId;

                this.BindFieldsToDplist(param.PropertyWebId, param.PropertyListId);

                // Text sets the selected value, so the column whose id equals the saved field id
                // is selected.
                dpListSelectColumn.Text = param.PropertyFieldId.ToString();
                this.BindVariableToDpList(this.Helper.GetVariables(), param.PropertyWebId, param.PropertyListId);
                dplistVarliable.Text = param.PropertyVariableName;

                SerializeCondtionToHidden(param.RootQueryCondition);
            }
        }

        /// <summary>
        /// Rebinding replaces every item, so the chosen name is kept first and reselected only if
        /// it is still offered; otherwise the cleared selection leaves the placeholder showing.
        /// </summary>
        private void VariablePickerControl_RecoverAndUpdatePageData(object sender, EventArgs e)
        {
            string varName = dplistVarliable.SelectedValue;
            BindVariableToDpList(Helper.GetVariables(), SelectedWebId, SelectedListId);
            dplistVarliable.ClearSelection();
            var li = dplistVarliable.Items.FindByValue(varName);
            if (li != null)
            {
                li.Selected = true;
            }
        }

        /// <summary>
        /// Shows the posted list on postback and the restored hidden values on first load. The
        /// placeholder text set first remains when no list is set or the lookup fails.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            listName.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.NullListText);
            if (this.IsPostBack && !string.IsNullOrEmpty(this.SelectedListId))
            {
                this.SetListName(this.SelectedWebId, this.SelectedListId);
            }
            else if (!this.IsPostBack && !string.IsNullOrEmpty(this.returnWebId.Value) && !string.IsNullOrEmpty(this.returnListId.Value))
            {
                this.SetListName(this.returnWebId.Value, this.returnListId.Value);
            }

            // Doubled braces escape String.Format and produce the literal braces of the JavaScript
            // object.
            string activityBaseTemplate = "var g_activityBase = {{ \"webUrl\": \"{0}\", \"listId\": \"{1}\", \"workflowId\": \"{2}\", \"sequenceActivityID\": \"{3}\"}};";

            // The web URL and the query string value are JavaScript-encoded because they go inside
            // double quotes; the GUIDs need no encoding.
            String scriptBlock = String.Format(activityBaseTemplate, HttpUtility.JavaScriptStringEncode(Web.Url), this.Helper.ListID.ToString(),
                               this.Helper.WorkflowID.ToString(), HttpUtility.JavaScriptStringEncode(Request.QueryString["sequenceActivityID"]));
            // The last argument true makes ASP.NET wrap the block in script tags.
            Page.ClientScript.RegisterStartupScript(GetType(), "ActivityBaseInfo", scriptBlock,true);

            base.OnPreRender(e);
        }
        /// <summary>
        /// Refills the variable dropdown with the variables whose type fits the newly selected
        /// column.
        /// </summary>
        protected void dpListSelectColumn_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            List<Variable> variables = Helper.GetVariables();
           BindVariableToDpList(variables, SelectedWebId, SelectedListId);            
        }

        /// <summary>
        /// new Guid throws FormatException for a string that is not a GUID; the callers dispose the
        /// returned web with using.
        /// </summary>
        private SPWeb GetWebById(string webId)
        {
            Guid changedWebId = new Guid(webId);
            //"SPSite.AllWebs" might throw FileNotFoundException
            return SPContext.Current.Site.OpenWeb(changedWebId);
        }
        /// <summary>
        /// 根据ListID，获取本ListName
        /// </summary>
        /// <param name="web"></param>
        /// <param name="listId"></param>
        /// <returns></returns>
        private SPList GetListName(SPWeb web, string listId)
        {
            // The indexer throws when no list has this id, which the callers catch.
            Guid listGuid = new Guid(listId);
            return web.Lists[listGuid];
        }

        /// <summary>
        /// Any failure, such as a missing web or list, leaves the placeholder text set in
        /// OnPreRender.
        /// </summary>
        private void SetListName(string webId, string listId)
        {
            try
            {
                using (SPWeb web = GetWebById(webId))
                {
                    SPList currentList = GetListName(web, listId);
                    listName.Text = string.Format("{0} >> {1}", web.Title, currentList.Title);
                }
            }
            catch { }
        }

        /// <summary>
        /// 获取DropDownList上选中的字段，根据字段类型取回相应的变量列表;
        /// </summary>
        /// <param name="variables"></param>
        /// <param name="strWebId"></param>
        /// <param name="strListId"></param>
        private void BindVariableToDpList(List<Variable> variables, string strWebId, string strListId)
        {
            // The field is looked up by the selected column's display text, not its id. Without
            // both ids, or when no field matches, only the placeholder is offered.
            if (!string.IsNullOrEmpty(strWebId) && !string.IsNullOrEmpty(strListId))
            {
                try
                {
                    using (SPWeb web = GetWebById(strWebId))
                    {
                        SPList currentList = GetListName(web, strListId);
                        SPField field = FieldUtility.GetRelatedField(currentList, dpListSelectColumn.SelectedItem.Text);
                        if (field != null)
                        {
                            GetVariableValueByFieldType(variables, field);
                        }
                        else { InitVariableOpts(); }
                    }
                }
                catch { }
            }
            else
            {
                InitVariableOpts();
            }

        }

        /// <summary>
        /// 返回某字段类型对应的变量列表
        /// </summary>
        /// <param name="variables"></param>
        /// <param name="field"></param>
        public void GetVariableValueByFieldType(List<Variable> variables, SPField field)
        {

            // Calculated columns are mapped to their result type first, so a calculated column
            // that yields a date offers DateTime variables.
            SPFieldType trueType = this.GetRealType(field);

            // The built-in ID field is tested before any type and offers ItemId variables.
            if (field.Id == SPBuiltInFieldId.ID)
            {
                GetVariableByFieldType(variables, VariableType.ItemId);
            }
            else if (trueType == SPFieldType.Text)
            {
                this.GetVariableByFieldType(variables, VariableType.Text);
            }
            else if (trueType == SPFieldType.DateTime)
            {
                this.GetVariableByFieldType(variables, VariableType.DateTime);
            }
            else if (trueType == SPFieldType.Integer || field.Type == SPFieldType.Counter)
            {
                // A Counter column offers Integer variables, just as an Integer column does.
                this.GetVariableByFieldType(variables, VariableType.Integer);
            }
            else if (trueType == SPFieldType.Number)
            {
                this.GetVariableByFieldType(variables, VariableType.Number);
            }
            else if (trueType == SPFieldType.User)
            {
                this.GetVariableByFieldType(variables, VariableType.User);
            }
            else if (trueType == SPFieldType.Boolean)
            {
                this.GetVariableByFieldType(variables, VariableType.Boolean);
            }
            else if (trueType == SPFieldType.Note)
            {
                this.GetVariableByFieldType(variables, VariableType.Note);
            }
            else if (trueType == SPFieldType.Currency)
            {
                // Currency columns offer Number variables.
                this.GetVariableByFieldType(variables, VariableType.Number);
            }
            else if (trueType == SPFieldType.Attachments)
            {
                // Attachments columns offer Boolean variables.
                this.GetVariableByFieldType(variables, VariableType.Boolean);
            }
            else
            {
                // Any other type falls back to Text variables.
                this.GetVariableByFieldType(variables, VariableType.Text);
            }
        }

        /// <summary>
        /// The placeholder has an empty value at index zero; GetData treats that index as no
        /// variable chosen.
        /// </summary>
        private void InitVariableOpts()
        {
            dplistVarliable.Items.Clear();
            ListItem li = new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.VariableDefault), "");
            dplistVarliable.Items.Add(li);
        }

        /// <summary>
        /// Rebuilds from the placeholder each time, then adds one item per variable of exactly this
        /// type, in list order, with the name as both text and value.
        /// </summary>
        private void GetVariableByFieldType(List<Variable> variables, VariableType fieldType)
        {
            InitVariableOpts();

            IEnumerable<Variable> filteredVariables = variables.Where(variable => variable.VariableType == fieldType); 
            foreach (Variable variable in filteredVariables)
            {
                ListItem li = new ListItem(variable.Name, variable.Name);
                dplistVarliable.Items.Add(li);
            }
        }

        /// <summary>
        /// 初始化字段
        /// </summary>
        private void InitFieldsOpts()
        {
            // The value "0" is not a GUID, so if the placeholder stays selected the parse in
            // GetData fails and shows the column error.
            dpListSelectColumn.Items.Clear();
            ListItem defListItem = new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ColumnDefault), "0");
            dpListSelectColumn.Items.Add(defListItem);
        }

        /// <summary>
        /// 绑定字段到DropDownList
        /// </summary>
        /// <param name="strListId">选定的List的ID</param>
        public void BindFieldsToDplist(string strWebId, string strListId)
        {
            // Both ids stay Guid.Empty unless both strings are given, and then the lookup is
            // skipped, leaving only the placeholder.
            Guid webId = Guid.Empty;
            Guid listId = Guid.Empty;            

            this.InitFieldsOpts();

            if (!string.IsNullOrEmpty(strWebId) && !string.IsNullOrEmpty(strListId))
            {
                webId = new Guid(strWebId);
                listId = new Guid(strListId);
            }
            if (webId != Guid.Empty && listId != Guid.Empty)
            {
                // The delegate receives a site from SecurityUtility.RunWithElevatedPrivileges and
                // opens the web and list by id. Each row from ListFieldsOperate.GetFilesData
                // becomes an item with Name as text and ID as value. Any exception leaves only the
                // placeholder.
                SecurityUtility.CodeToRunElevatedWithSite elevatedCode = null;
                try
                {
                    SPSite workingSite = SPContext.Current.Site;
                    if (elevatedCode == null)
                    {
                        elevatedCode = orgsite =>
                        {
                            using (SPWeb web = orgsite.AllWebs[webId])
                            {
                                SPList list = web.Lists[listId];
                                var fields = ListFieldsOperate.GetFilesData(list);
                                foreach (DataRow row in fields.Rows)
                                {
                                    ListItem li = new ListItem(row["Name"].ToString(), row["ID"].ToString());
                                    dpListSelectColumn.Items.Add(li);
                                }
                            }
                        };
                    }
                    SecurityUtility.RunWithElevatedPrivileges(workingSite, elevatedCode);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Walks the NextQuery chain from the root, appending each condition as JSON plus the
        /// separator. It then removes the trailing separator, which always exists because a
        /// non-null root runs the loop once. Example: two conditions A and B give A$$__$$B. A null
        /// root leaves the field empty.
        /// </summary>
        private void SerializeCondtionToHidden(QueryCondition rootQuery)
        {
            hfCondition.Value = string.Empty;
            if (rootQuery!=null)
            {
                QueryCondition query = rootQuery;
                JavaScriptSerializer js = new JavaScriptSerializer();
                StringBuilder builder = new StringBuilder();
                while(query!=null)
                {
                    builder.Append(js.Serialize(query));
                    builder.Append( CRITERIASPLITOR );
                    query = query.NextQuery;
                }
                builder.Remove(builder.Length - CRITERIASPLITOR.Length, CRITERIASPLITOR.Length);
                hfCondition.Value = builder.ToString();
            }
        }

        /// <summary>
        /// Clears every error label and then fills the parameter from the posted controls, showing
        /// the label for each failed check. The out parameter is always assigned, so OnSave can
        /// write back whatever conditions were read even when this returns false.
        /// </summary>
        private bool GetData(out QueryDataParameter queryDataParameter)
        {
            bool valid = true;
            SelectListError.Visible = false;
            SelectColumnError.Visible = false;
            ConfigureConditionError.Visible = false;
            StoreInVariableError.Visible = false;

            queryDataParameter = new QueryDataParameter();

            queryDataParameter.WorkflowId = this.Helper.WorkflowID;
            queryDataParameter.PropertyWebId = this.returnWebId.Value;
            queryDataParameter.PropertySiteId = this.Site.ID.ToString();
            queryDataParameter.PropertyListId = this.returnListId.Value ;
            if (string.IsNullOrEmpty(this.returnListId.Value))
            {
                SelectListError.Visible = true;
            }
            try
            {
                // The placeholder "0" or an empty text throws here, which marks the column
                // invalid.
                queryDataParameter.PropertyFieldId = new Guid(this.dpListSelectColumn.Text);
            }
            catch
            {
                valid = false;
                SelectColumnError.Visible = true;
            }
            
            // Index zero is the placeholder, so a variable counts as chosen only above it.
            if (dplistVarliable.SelectedIndex > 0)
            {
                queryDataParameter.PropertyVariableName = dplistVarliable.Text;
                queryDataParameter.ReferenceTags = new ReferenceTagCollection();

                var variables = Helper.GetVariables();
                // Each variable with exactly the chosen name becomes a reference tag linked to
                // that variable.
                IEnumerable<Variable> filteredVariables = variables.Where(v => v.Name == dplistVarliable.Text);
                foreach (Variable var in filteredVariables)
                {
                    queryDataParameter.ReferenceTags.Add(new VariableReferenceTag(var.Name, var.Name) { RelatedVariable = var });
                }
            }
            else
            {
                StoreInVariableError.Visible = true;
                valid = false;
            }


            // Every posted value named queryCondition is read in order, each holding one
            // JSON-serialized QueryCondition.
            string[] strConditions = this.Request.Form.GetValues("queryCondition");
            if (strConditions == null || strConditions.Length == 0 )
            {
                //条件组不应该为空
                valid = false;
            }
            else
            {
                QueryCondition rootQuery = null;//记录根对象
                JavaScriptSerializer js = new JavaScriptSerializer();
                QueryCondition query = null, preQuery = null;
                Condition condition = null;
                // Empty entries are skipped, and the others are linked in posted order through
                // NextQuery, with preQuery marking the tail. A non-empty ConditionStr is also
                // deserialized into a Condition and attached. Example: values A, empty, B give
                // root A whose NextQuery is B.
                foreach (string strCondition in strConditions)
                {
                    if (!string.IsNullOrEmpty(strCondition))
                    {
                        query = js.Deserialize<QueryCondition>(strCondition);
                        if (!string.IsNullOrEmpty(query.ConditionStr))
                        {
                            condition = (Condition)SerializeUtil.Deserialize(typeof(Condition), query.ConditionStr);
                            query.Condition = condition;
                        }
                        if (rootQuery == null)
                        {
                            rootQuery = query;
                            preQuery = rootQuery;
                        }
                        else {
                            preQuery.NextQuery = query;
                            preQuery = preQuery.NextQuery;
                        }
                    }
                }
                queryDataParameter.RootQueryCondition = rootQuery;
                // ValidQuery judges the whole chain, and its result alone decides the condition
                // error label.
                bool queryValid = QueryDataParameter.ValidQuery(rootQuery);
                valid &= queryValid;
                ConfigureConditionError.Visible = !queryValid;
            }

            return valid;
        }

        /// <summary>
        /// 获取字段在SharePoint表示中的类型
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private SPFieldType GetRealType(SPField field)
        {
            // Only Calculated columns are inspected: the ResultType attribute of the schema XML is
            // parsed as an SPFieldType name. If that attribute is missing or does not parse, the
            // exception is swallowed and Calculated is returned, which the caller maps to Text
            // variables.
            SPFieldType trueType = field.Type;
            if (field.Type == SPFieldType.Calculated)
            {
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver the schema XML cannot pull in external resources.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(field.SchemaXml);
                    String strResultType = xmlDoc.DocumentElement.Attributes["ResultType"].Value;
                    trueType = (SPFieldType)Enum.Parse(typeof(SPFieldType), strResultType);
                }
                catch
                {
                }
            }
            return trueType;

        }

        #region 点击OK按钮
        /// <summary>
        /// Saves and closes only when every check passes; otherwise the dialog stays open and the
        /// posted conditions go back into hfCondition so they show again.
        /// </summary>
        protected override void OnSave(object sender, EventArgs e)
        {
            base.OnSave(sender, e);
            QueryDataParameter queryDataParameter;
            bool valid = GetData(out queryDataParameter);
            if (valid)
            {
                Helper.SaveActivityConfig(queryDataParameter);
                Helper.CloseWindow();
            }
            else
            {
                SerializeCondtionToHidden(queryDataParameter.RootQueryCondition);
            }
        }

        #endregion

        /// <summary>
        /// Resource keys passed to ProjectGlobal.ResourceManager.Core.GetText for the placeholder
        /// items and the empty-list label.
        /// </summary>
        private class ResourceKey
        {
            public static readonly string VariableDefault = "Activity_QueryData_ListItem_VariableDefault";
            public static readonly string ColumnDefault = "Activity_QueryData_ListItem_ColumnDefault";
            public static readonly string NullListText = "Activity_QueryData_Label_NullListText";
        }
    }
}
