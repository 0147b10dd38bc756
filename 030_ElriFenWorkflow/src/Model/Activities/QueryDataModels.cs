using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Controls.Data;
using ElriFen.Workflow.Runtime;

namespace ElriFen.Workflow.Model.Activities
{
    /// <summary>
    /// One list of the query-data step's chain: the list (site, web, list), the condition its items
    /// must meet (ConditionStr is the same condition as XML), how it matches the previous list, and
    /// the next list of the chain.
    /// </summary>
    [Serializable]
    public class QueryCondition
    {
        public string SiteId { get; set; }

        public string WebId { get; set; }

        public string ListId { get; set; }

        public string ListTitle { get; set; }

        /// <summary>Not in the dialogs' JSON (its reference tags are abstract): ConditionStr carries it there.</summary>
        [ScriptIgnore]
        public Condition Condition { get; set; }

        private string conditionStr;

        /// <summary>The condition as XML: the one set, or else Condition's (so the condition dialog's JSON carries it).</summary>
        public string ConditionStr
        {
            get { return conditionStr ?? (Condition == null ? null : SerializeUtil.Seralize(Condition)); }
            set { conditionStr = value; }
        }

        public string MatchType { get; set; }

        public QueryCondition NextQuery { get; set; }
    }

    /// <summary>
    /// Settings of the query-data step: the chain of list queries, and the column of the last
    /// list whose value goes into a workflow variable.
    /// </summary>
    [Serializable]
    [WorkflowContextBinder(PropertyName = "Context")]
    [WorkflowPropertiesBinder(PropertyName = "WorkflowProperties")]
    [WorkflowVariablesBinder(PropertyName = "WorkflowVariables")]
    [WorkflowVariablesTypeBinder(PropertyName = "WorkflowVariablesType")]
    public class QueryDataParameter : ActivityConfigBase, IValidatable
    {
        public string PropertySiteId { get; set; }

        public string PropertyWebId { get; set; }

        public string PropertyListId { get; set; }

        public Guid PropertyFieldId { get; set; }

        public string PropertyVariableName { get; set; }

        public ReferenceTagCollection ReferenceTags { get; set; }

        public QueryCondition RootQueryCondition { get; set; }

        /// <summary>The whole setting as XML, which the runtime activity gets (markup keeps it as one attribute).</summary>
        [WorkflowParameterMapping(TargetPropertyName = "QueryConfig")]
        public string QueryConfig
        {
            get { return SerializeUtil.Seralize(this); }
        }

        /// <summary>A chain is valid when it has a list and every list of it names its list and has a condition.</summary>
        public static bool ValidQuery(QueryCondition root)
        {
            if (root == null)
            {
                return false;
            }
            for (QueryCondition query = root; query != null; query = query.NextQuery)
            {
                if (string.IsNullOrEmpty(query.ListId) || (query.Condition == null && string.IsNullOrEmpty(query.ConditionStr)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>As the dialog saves it: a list, its column, the variable and a valid chain.</summary>
        public bool Validate()
        {
            return !string.IsNullOrEmpty(PropertyListId) && PropertyFieldId != Guid.Empty
                && !string.IsNullOrEmpty(PropertyVariableName) && ValidQuery(RootQueryCondition);
        }
    }

    /// <summary>One piece of data the request-data step asks for, and the variable it goes into.</summary>
    [Serializable]
    public class DataVariablePair
    {
        public string DataName { get; set; }

        /// <summary>An SPFieldType name (Text, Note, Number, Integer, DateTime, Boolean, Choice...).</summary>
        public string DataType { get; set; }

        public string DataDescription { get; set; }

        /// <summary>The value the assignee entered.</summary>
        public string DataValue { get; set; }

        public string VariableName { get; set; }

        /// <summary>Type details, such as the choices of a Choice (one per line).</summary>
        public string DataExternal { get; set; }

        public ReferenceTagCollection ReferenceTags { get; set; }
    }

    /// <summary>
    /// Settings of the request-data step: whom to ask (DataFrom), the data to ask for and their
    /// variables, the task title and the mail that announces it.
    /// </summary>
    [Serializable]
    [WorkflowContextBinder(PropertyName = "Context")]
    [WorkflowPropertiesBinder(PropertyName = "WorkflowProperties")]
    [WorkflowVariablesBinder(PropertyName = "WorkflowVariables")]
    [WorkflowVariablesTypeBinder(PropertyName = "WorkflowVariablesType")]
    public class RequestDataConfig : ActivityConfigBase, IValidatable
    {
        public Recipient DataFrom { get; set; }

        public List<DataVariablePair> ContentFieldsMapping { get; set; }

        public TextWithReferenceTags EmailSubject { get; set; }

        public TextWithReferenceTags EmailBody { get; set; }

        public bool PropertyEnableSendEmail { get; set; }

        public string PropertyTaskName { get; set; }

        /// <summary>The whole setting as XML, which the runtime activity gets (markup keeps it as one attribute).</summary>
        [WorkflowParameterMapping(TargetPropertyName = "RequestConfig")]
        public string RequestConfig
        {
            get { return SerializeUtil.Seralize(this); }
        }

        /// <summary>As the dialog saves it: the person asked, the data asked for and, with the mail on, its subject.</summary>
        public bool Validate()
        {
            bool hasPerson = DataFrom != null && (DataFrom.Peoples.Count > 0 || DataFrom.UserFields.Count > 0 || DataFrom.WorkflowVariables.Count > 0);
            bool hasSubject = EmailSubject != null && !string.IsNullOrWhiteSpace(EmailSubject.Text);
            return hasPerson && ContentFieldsMapping != null && ContentFieldsMapping.Count > 0 && (!PropertyEnableSendEmail || hasSubject);
        }
    }
}
