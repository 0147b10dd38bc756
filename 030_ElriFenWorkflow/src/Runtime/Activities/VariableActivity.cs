/*
 * Workflow activity that, when executed, turns a serialized variable configuration into two tables
 * keyed by variable name: one of initial values and one of SharePoint field types. VariableConfig
 * is deserialized into Variable definitions, and each definition's DefaultValue text is converted
 * according to its VariableType. The finished tables replace Variables and VariablesFieldType, and
 * the activity then closes through the base Execute. Its values are stored through dependency
 * properties registered on this type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using Microsoft.SharePoint.WorkflowActions;
using Microsoft.SharePoint.Workflow;
using System.Workflow.Runtime;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using Microsoft.SharePoint;

namespace ElriFen.Workflow.Runtime.Activities
{
    public class VariableActivity: Activity
    {
        public static DependencyProperty VariablesProperty = DependencyProperty.Register("Variables", typeof(Hashtable), typeof(VariableActivity));
        public string VariableConfig
        {
            get
            {
                return (string)this.GetValue(VariableConfigProperty);
            }
            set
            {
                this.SetValue(VariableConfigProperty, value);
            }
        }
        public static DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(WorkflowContext), typeof(VariableActivity));
        public static DependencyProperty WorkflowPropertiesProperty = DependencyProperty.Register("WorkflowProperties", typeof(SPWorkflowActivationProperties), typeof(VariableActivity));
        public static DependencyProperty VariablesFieldTypeProperty = DependencyProperty.Register("VariablesFieldType", typeof(Hashtable), typeof(VariableActivity));
        public static DependencyProperty VariableConfigProperty = DependencyProperty.Register("VariableConfig", typeof(string), typeof(VariableActivity));

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            Hashtable variablesNew = new Hashtable();
            Hashtable variablesfieldtypeNew = new Hashtable();
            // A config that deserializes to null leaves both tables empty, and the current tables
            // are still replaced with those empty ones.
            VariablesDefination = SerializeUtil.Deserialize(typeof(List<Variable>), VariableConfig) as List<Variable>;
            if (VariablesDefination != null)
            {
                foreach (Variable item in VariablesDefination)
                {
                    object defaultValue = null;
                    SPFieldType spType = WorkflowUtility.GetSPFieldTypeByVariableType(item.VariableType);
                    switch (item.VariableType)
                    {
                        case VariableType.DateTime:
                            // "Blank" is checked first, so a value containing both "Blank" and
                            // "Todaydate" yields null; a null DefaultValue throws here.
                            if (!item.DefaultValue.Contains("Blank"))
                            {
                                if (item.DefaultValue.Contains("Todaydate"))
                                {
                                    // Today is the current local date at midnight.
                                    defaultValue = DateTime.Today;
                                }
                                else
                                {
                                    // Parsing follows the current culture, and unparsable text
                                    // throws out of Execute.
                                    defaultValue = DateTime.Parse(item.DefaultValue);
                                }
                            }
                            break;
                        case VariableType.Integer:
                            // int.Parse throws FormatException on text such as "1.5", ending
                            // execution with an exception.
                            defaultValue = int.Parse(item.DefaultValue);
                            break;
                        case VariableType.Number:
                            // Stored as float, so a default like 0.1 keeps only single precision.
                            defaultValue = float.Parse(item.DefaultValue);
                            break;
                        case VariableType.MultipleLines:
                            // Semicolons become commas, e.g. "a;b;c" becomes "a,b,c".
                            defaultValue = item.DefaultValue.Replace (";",",");
                            break;
                        case VariableType.YesNo:
                            // bool.Parse accepts only True or False, ignoring case and surrounding
                            // white space; text such as "yes" or "1" throws.
                            defaultValue = bool.Parse(item.DefaultValue);
                            break;
                        case VariableType.ListItemID:                          
                            // Context must be bound before Execute runs, since the current item's
                            // id becomes the value.
                            defaultValue = Context.ItemId;
                            break;
                        case VariableType.SingleLine:
                             defaultValue = item.DefaultValue;
                            break;
                        case VariableType.Choice:
                            defaultValue = item.DefaultValue;
                            break;
                        case VariableType.User:
                            // User variables are skipped entirely, so they appear in neither
                            // table.
                            continue;
                    }
                    // Types not handled above still get an entry with a null value; Hashtable.Add
                    // throws when two definitions share a name or a name is null.
                    variablesNew.Add(item.Name, defaultValue);                   
                    variablesfieldtypeNew.Add(item.Name, spType);                    
                }
            }
            // Both tables are replaced rather than merged, so values from an earlier run are
            // discarded.
            Variables = variablesNew;
            VariablesFieldType = variablesfieldtypeNew;
            // The base implementation reports the activity as closed.
            return base.Execute(executionContext);
        }

        public Hashtable Variables
        {
            get
            {
                return (Hashtable)this.GetValue(VariablesProperty);
            }
            set
            {
                this.SetValue(VariablesProperty, value);
            }
        }

        public SPWorkflowActivationProperties WorkflowProperties
        {
            get
            {
                return (SPWorkflowActivationProperties)this.GetValue(WorkflowPropertiesProperty);
            }
            set
            {
                this.SetValue(WorkflowPropertiesProperty, value);
            }
        }

        public WorkflowContext Context
        {
            get
            {                
                return (WorkflowContext)this.GetValue(ContextProperty);
            }
            set
            {
                this.SetValue(ContextProperty, value);
            }
        }
        public Hashtable VariablesFieldType
        {
            get
            {
                return (Hashtable)this.GetValue(VariablesFieldTypeProperty);
            }
            set
            {
                this.SetValue(VariablesFieldTypeProperty, value);
            }
        }
        /// <summary>
        /// Plain property, not a dependency property; each Execute overwrites it with the freshly
        /// deserialized definitions.
        /// </summary>
        public List<Variable> VariablesDefination { get; set; } //for UI
    }
}
