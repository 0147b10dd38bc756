/*
 * Lets the expression parser treat a formatted picker token as a reference to a workflow variable.
 * CanParse accepts a name only when NodeFormater recognizes it as wrapped and its unwrapped text
 * equals the Name of an entry in Variables. CreateNodeByFormateName then builds a
 * WorkflowVariableNode from that unwrapped name and passes this parser to it; Variables and
 * NodeFormater must be set first.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;


namespace ElriFen.Workflow.Designer
{
    public class ConditionWithWorkflowVariable : INodeParser
    {
        public List<Variable> Variables { get; set; }
        public PickerItemFormater NodeFormater { get; set; }

        /// <summary>
        /// Matches by exact, case-sensitive name; the loop never stops early, so when names repeat
        /// the last match wins, and with no match the type comes from a newly constructed Variable.
        /// </summary>
        public SPFieldType CalculateType(Node node)
        {
            Variable variable = new Variable();
            foreach (Variable v in Variables)
            {
                if (v.Name.Equals(node.NodeName))
                {
                    variable = v;
                }
            }
            return WorkflowUtility.GetSPFieldTypeByVariableType(variable.VariableType);
        }

        /// <summary>
        /// Same lookup as CalculateType, returning the matched variable's DefaultValue.
        /// </summary>
        public object CalculateValue(Node node)
        {
           Variable variable = new Variable();
            foreach (Variable v in Variables)
            {
                if (v.Name.Equals(node.NodeName))
                {
                    variable = v;
                }
            }
            return variable.DefaultValue;
        }

        public bool CanParse(string nodeName)
        {

            if (NodeFormater.IsCaptived(nodeName))
            {
                string variableName = NodeFormater.GetOriginalText(nodeName);
                return Variables != null && Variables.Exists(v => variableName.Equals(v.Name));
            }
            return false;
        }

        public Node CreateNodeByFormateName(string nodeName, SPWeb currentWeb)
        {
            if (CanParse(nodeName))
            {
                string variableName = NodeFormater.GetOriginalText(nodeName);
                return new WorkflowVariableNode(variableName, this, currentWeb);
            }
            return null;
        }

     
    }
}
