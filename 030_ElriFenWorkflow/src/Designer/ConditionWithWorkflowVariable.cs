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

        public SPFieldType CalculateType(Node node)
        {
            Variable vb = new Variable();
            foreach (Variable v in Variables)
            {
                if (v.Name.Equals(node.NodeName))
                {
                    vb = v;
                }
            }
            return WorkflowUtility.GetSPFieldTypeByVariableType(vb.VariableType);
        }

        public object CalculateValue(Node node)
        {
           Variable vb = new Variable();
            foreach (Variable v in Variables)
            {
                if (v.Name.Equals(node.NodeName))
                {
                    vb = v;
                }
            }
            return vb.DefaultValue;
        }

        public bool CanParse(string nodeName)
        {

            if (NodeFormater.IsCaptived(nodeName))
            {
                string tempNodeName = NodeFormater.GetOriginalText(nodeName);
                return Variables != null && Variables.Exists(v => tempNodeName.Equals(v.Name));
            }
            return false;
        }

        public Node CreateNodeByFormateName(string nodeName, SPWeb currentWeb)
        {
            if (CanParse(nodeName))
            {
                string tempNodeName = NodeFormater.GetOriginalText(nodeName);
                return new WorkflowVariableNode(tempNodeName, this, currentWeb);
            }
            return null;
        }

     
    }
}
