/*
 * Designer-side helpers built around a workflow's variables and its configuration text. Variable
 * types are translated to SharePoint field types, and that translation decides which variables of
 * the Draft version, loaded from WorkflowRepository, are offered as picker items for a target
 * field type. Two regex helpers strip simple paired HTML tags and remove a Version element from
 * configuration data.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.SharePoint;
using Microsoft.SharePoint.WorkflowActions;
using Microsoft.SharePoint.Workflow;
using ElriFen.SharePoint.WebControls;
using System.Workflow.ComponentModel;
using ElriFen.SharePoint.ExpressionParser;
using System.Text.RegularExpressions;

namespace ElriFen.Workflow.Common
{
    public class WorkflowUtility
    {
        /// <summary>
        /// Counter and Integer both map to Integer and Float maps to Number; Array, and any
        /// unlisted value, stays Invalid.
        /// </summary>
        public static SPFieldType GetSPFieldTypeByVariableType(VariableType variableType)
        {
            SPFieldType fieldType = SPFieldType.Invalid;
            switch (variableType)
            {
                case VariableType.Array:
                    break;

                case VariableType.Bool:
                    fieldType = SPFieldType.Boolean;
                    break;

                case VariableType.Counter:
                    fieldType = SPFieldType.Integer;
                    break;

                case VariableType.DateTime:
                    fieldType = SPFieldType.DateTime;
                    break;

                case VariableType.Float:
                    fieldType = SPFieldType.Number;
                    break;

                case VariableType.Integer:
                    fieldType = SPFieldType.Integer;
                    break;

                case VariableType.String:
                    fieldType = SPFieldType.Text;
                    break;

                case VariableType.Note:
                    fieldType = SPFieldType.Note;
                    break;

                case VariableType.User:
                    fieldType = SPFieldType.User;
                    break;
            }

            return fieldType;
        }

        /// <summary>
        /// Uses a VariablesPickerItemFormater over fresh WorkflowKeyWords as the default formatter.
        /// </summary>
        public static List<PickerItem> GetWorkflowVariableList(string workflowID)
        {
            return GetWorkflowVariableList(workflowID, new VariablesPickerItemFormater(new WorkflowKeyWords()));
        }

        /// <summary>
        /// Returns every Draft-version variable, in stored order, as a picker item carrying its
        /// Variable. An empty result comes back as null, so callers must check for null.
        /// </summary>
        public static List<PickerItem> GetWorkflowVariableList(string workflowID, PickerItemFormater format)
        {
            WorkflowRepository repository = new WorkflowRepository();
            Model.Workflow workflow = repository.GetWorkflow(workflowID, VersionType.Draft);

            List<PickerItem> collection = new List<PickerItem>();

            List<Variable> variables = workflow.Variables;

            if (variables != null)
            {
                
                foreach (Variable variable in variables)
                {
                    VariablePickerItem item = new VariablePickerItem();
                    
                    item.Text = format.FormatText(variable.Name);
                    item.Value = format.FormatValue(variable.Name);
                    item.Variable = variable;
                    collection.Add(item);
                }
            }

            return collection.Count > 0 ? collection : null;
        }

        public static List<PickerItem> GetWorkflowVariableList(string workflowID, SPFieldType fieldType)
        {
            return GetWorkflowVariableList(workflowID, fieldType, new VariablesPickerItemFormater(new WorkflowKeyWords()));
        }

        /// <summary>
        /// Compatibility rules, checked in order: an exact type match; a Text target takes any
        /// non-Note variable; a Note or Invalid target takes all; a Currency target takes Number
        /// variables; File, Choice, MultiChoice and Lookup targets take Text variables. For
        /// example, target Choice with a String and an Integer variable keeps only the String one.
        /// </summary>
        public static List<PickerItem> GetWorkflowVariableList(string workflowID, SPFieldType fieldType, PickerItemFormater format)
        {
            WorkflowRepository repository = new WorkflowRepository();
            Model.Workflow workflow = repository.GetWorkflow(workflowID, VersionType.Draft);

            List<PickerItem> collection = new List<PickerItem>();

            List<Variable> variables = workflow.Variables;

            // A null formatter falls back to one built from an empty string.
            if (format == null)
            {
                format = new PickerItemFormater("");
            }

            if (variables != null)
            {
                SPFieldType variableFieldType;
                foreach (Variable variable in variables)
                {
                    variableFieldType = GetSPFieldTypeByVariableType(variable.VariableType);
                    if (variableFieldType == fieldType)
                    {
                        VariablePickerItem item = new VariablePickerItem();
                        item.Text = format.FormatText(variable.Name); 
                        item.Value = format.FormatValue(variable.Name);
                        item.Variable = variable;
                        collection.Add(item);
                    }
                    else if (fieldType == SPFieldType.Text && variableFieldType != SPFieldType.Note)
                    {
                        VariablePickerItem item = new VariablePickerItem();
                        item.Text = format.FormatText(variable.Name);
                        item.Value = format.FormatValue(variable.Name);
                        item.Variable = variable;
                        collection.Add(item);
                    }
                    else if (fieldType == SPFieldType.Note || fieldType == SPFieldType.Invalid)
                    {
                        VariablePickerItem item = new VariablePickerItem();
                        item.Text = format.FormatText(variable.Name);
                        item.Value = format.FormatValue(variable.Name);
                        item.Variable = variable;
                        collection.Add(item);
                    }
                    else if (variableFieldType == SPFieldType.Number && fieldType == SPFieldType.Currency)
                    {
                        VariablePickerItem item = new VariablePickerItem();
                        item.Text = format.FormatText(variable.Name);
                        item.Value = format.FormatValue(variable.Name);
                        item.Variable = variable;
                        collection.Add(item);
                    }
                    else if ((fieldType == SPFieldType.File || fieldType == SPFieldType.Choice)
                        || fieldType == SPFieldType.MultiChoice || fieldType == SPFieldType.Lookup)
                    {
                        if (variableFieldType == SPFieldType.Text)
                        {
                            VariablePickerItem item = new VariablePickerItem();
                            item.Text = format.FormatText(variable.Name);
                            item.Value = format.FormatValue(variable.Name);
                            item.Variable = variable;
                            collection.Add(item);
                        }
                    }
                }
            }

            // Same null-for-empty convention as the unfiltered overload.
            return collection.Count > 0 ? collection : null;
        }

        /// <summary>
        /// Replaces each opening and closing tag pair whose content has no angle brackets with that
        /// content, in a single pass, so only innermost pairs go:
        /// "&lt;p&gt;&lt;b&gt;x&lt;/b&gt;&lt;/p&gt;" becomes "&lt;p&gt;x&lt;/p&gt;". Group 2
        /// absorbs attributes, so the closing tag need only repeat the tag name. Null input throws
        /// ArgumentNullException.
        /// </summary>
        public static string RemoveHtmlTag(string RichText)
        {
            string ret = RichText;

            Regex pattern = new Regex("<([^<>]*)([^<>]*)>(?:([^<>]*))<\\/\\1>");
            ret = pattern.Replace(ret, delegate(Match m) {
                return m.Groups[3].Value;
            });

            return ret;
        }

        /// <summary>
        /// Finds the first Version element whose text contains no "&lt;", then removes every exact
        /// copy of it, because string.Replace replaces all occurrences. Input without such an
        /// element comes back unchanged, and null input throws ArgumentNullException.
        /// </summary>
        public static string ClearVersionSection(string configData)
        {
            string ret = configData;

            Match m = Regex.Match(ret, @"(<Version>[^<]*</Version>)");
            if (m.Success)
            {
                // Version Section
                ret = ret.Replace(m.Groups[0].Value, "");
            }

            return ret;
        }

    }

}
