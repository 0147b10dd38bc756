/*
 * Runs as a workflow step with no waiting: it reads its settings from the QueryConfig XML and
 * leaves the result in the shared WorkflowVariables table. Execute checks the chain, then calls
 * Match on the first list. Match searches depth first and backtracks: for each item of a list,
 * Holds tests that list's condition, and Match then recurses into the next list with that item as
 * the previous one. Items from a successful path are recorded by list id. Execute then reads the
 * configured column from the item recorded for the configured list.
 */
using System;
using System.Collections;
using System.Workflow.ComponentModel;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WorkflowActions;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Model.Activities;
using Activity = System.Workflow.ComponentModel.Activity;

namespace ElriFen.Workflow.Runtime.Activities
{
    /// <summary>
    /// The query-data step of a published workflow: it walks the step's chain of lists, in each list
    /// taking the first item whose condition holds (the condition may name the workflow's item, the
    /// variables, the item taken from the list before and the list's own item, each list by its
    /// picker prefix), and puts the chosen column of the item found in the step's list into the
    /// step's variable. When no item matches, the variable keeps its value.
    /// </summary>
    public class QueryDataActivity : Activity
    {
        /// <summary>
        /// The registered names have to match the binder PropertyName values and the
        /// WorkflowParameterMapping target ("QueryConfig") that QueryDataParameter declares,
        /// because those names are how the settings reach these properties.
        /// </summary>
        public static DependencyProperty QueryConfigProperty = DependencyProperty.Register("QueryConfig", typeof(string), typeof(QueryDataActivity));
        public static DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(WorkflowContext), typeof(QueryDataActivity));
        public static DependencyProperty WorkflowPropertiesProperty = DependencyProperty.Register("WorkflowProperties", typeof(SPWorkflowActivationProperties), typeof(QueryDataActivity));
        public static DependencyProperty WorkflowVariablesProperty = DependencyProperty.Register("WorkflowVariables", typeof(Hashtable), typeof(QueryDataActivity));
        public static DependencyProperty WorkflowVariablesTypeProperty = DependencyProperty.Register("WorkflowVariablesType", typeof(Hashtable), typeof(QueryDataActivity));

        /// <summary>The step's QueryDataParameter as XML.</summary>
        public string QueryConfig
        {
            get { return (string)GetValue(QueryConfigProperty); }
            set { SetValue(QueryConfigProperty, value); }
        }

        public WorkflowContext Context
        {
            get { return (WorkflowContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        public SPWorkflowActivationProperties WorkflowProperties
        {
            get { return (SPWorkflowActivationProperties)GetValue(WorkflowPropertiesProperty); }
            set { SetValue(WorkflowPropertiesProperty, value); }
        }

        public Hashtable WorkflowVariables
        {
            get { return (Hashtable)GetValue(WorkflowVariablesProperty); }
            set { SetValue(WorkflowVariablesProperty, value); }
        }

        public Hashtable WorkflowVariablesType
        {
            get { return (Hashtable)GetValue(WorkflowVariablesTypeProperty); }
            set { SetValue(WorkflowVariablesTypeProperty, value); }
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            QueryDataParameter parameter = (QueryDataParameter)SerializeUtil.Deserialize(typeof(QueryDataParameter), QueryConfig);
            Hashtable found = new Hashtable();
            // ValidQuery runs first so that Match never meets a missing ListId, or a list that has
            // neither Condition nor ConditionStr.
            if (QueryDataParameter.ValidQuery(parameter.RootQueryCondition) && Match(parameter.RootQueryCondition, null, found))
            {
                // If PropertyListId names a list that is not part of the chain, nothing is found
                // here and the variable is left unchanged.
                SPListItem item = found[new Guid(parameter.PropertyListId)] as SPListItem;
                if (item != null && !string.IsNullOrEmpty(parameter.PropertyVariableName))
                {
                    // The column is read by field id and stored as its raw item value, with no
                    // conversion to the variable's type.
                    WorkflowVariables[parameter.PropertyVariableName] = item[parameter.PropertyFieldId];
                }
            }
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>Takes an item of the query's list that meets its condition and for which the rest of the chain matches too.</summary>
        private bool Match(QueryCondition query, SPListItem previous, Hashtable found)
        {
            if (query == null)
            {
                // The end of the chain counts as a match, so an item of the last list is accepted
                // as soon as its own condition holds.
                return true;
            }
            // A null SiteId or WebId means the list is in the workflow's own site or web.
            using (SPSite site = new SPSite(new Guid(query.SiteId ?? WorkflowProperties.Site.ID.ToString())))
            using (SPWeb web = site.OpenWeb(new Guid(query.WebId ?? WorkflowProperties.Web.ID.ToString())))
            {
                SPList list = web.Lists[new Guid(query.ListId)];
                // For example, if item a1 of list A passes its condition but no item of list B
                // matches with a1 as previous, a2 of A is tried next.
                foreach (SPListItem candidate in list.Items)
                {
                    if (Holds(query.Condition ?? (Condition)SerializeUtil.Deserialize(typeof(Condition), query.ConditionStr), candidate, previous) && Match(query.NextQuery, candidate, found))
                    {
                        // The entry is written only after the rest of the chain has matched, so
                        // found holds only the items of the successful path.
                        found[list.ID] = candidate;
                        return true;
                    }
                }
            }
            return false;
        }

        private bool Holds(Condition condition, SPListItem candidate, SPListItem previous)
        {
            // The parsers are built anew for each candidate, so field parsers added for one item
            // never stay around for the next.
            NodeParserCollection parsers = SendEmailActivity.ValueParsers(WorkflowProperties, WorkflowVariables, WorkflowVariablesType);
            if (condition.PickerTags != null)
            {
                foreach (ColumnPickerListTag tag in condition.PickerTags)
                {
                    // A tag takes the candidate if it names the candidate's list, or else the
                    // previous item if it names that item's list. Tags that name any other list
                    // add no parser.
                    SPListItem item = new Guid(tag.ListID) == candidate.ParentList.ID ? candidate
                        : previous != null && new Guid(tag.ListID) == previous.ParentList.ID ? previous : null;
                    if (item != null && !string.IsNullOrEmpty(tag.Prefix))
                    {
                        parsers.Add(new FieldNodeParser(item, new ColumnPickerItemFormater(tag.Prefix, new WorkflowKeyWords())));
                    }
                }
            }
            // The calculated result is converted to a Boolean, and true means the item meets the
            // condition.
            return Convert.ToBoolean(new Expression(condition.AdvancedContent, parsers).Calculate());
        }
    }
}
