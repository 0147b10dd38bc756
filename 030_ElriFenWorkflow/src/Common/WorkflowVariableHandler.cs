using System.Collections;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.WebControls;

namespace ElriFen.Workflow.Common
{
    /// <summary>
    /// Gives expressions the values of a running workflow's variables: Variables maps a variable
    /// name to its value, VariablesType the name to its SPFieldType.
    /// </summary>
    public class WorkflowVariableHandler : INodeParser
    {
        public Hashtable Variables { get; set; }

        public Hashtable VariablesType { get; set; }

        public PickerItemFormater NodeFormater { get; set; }

        public virtual SPFieldType CalculateType(Node node)
        {
            if (VariablesType != null && VariablesType[node.NodeName] is SPFieldType)
            {
                return (SPFieldType)VariablesType[node.NodeName];
            }
            return SPFieldType.Text;
        }

        public virtual object CalculateValue(Node node)
        {
            return Variables == null ? null : Variables[node.NodeName];
        }

        public bool CanParse(string nodeName)
        {
            if (NodeFormater != null && NodeFormater.IsCaptived(nodeName))
            {
                string name = NodeFormater.GetOriginalText(nodeName);
                return (Variables != null && Variables.ContainsKey(name)) || (VariablesType != null && VariablesType.ContainsKey(name));
            }
            return false;
        }

        public Node CreateNodeByFormateName(string nodeName, SPWeb currentWeb)
        {
            if (CanParse(nodeName))
            {
                return new WorkflowVariableNode(NodeFormater.GetOriginalText(nodeName), this, currentWeb);
            }
            return null;
        }
    }

    /// <summary>
    /// The variable parser for text with tokens (mail subjects and bodies): every value comes back
    /// as text, an unset one as an empty string.
    /// </summary>
    public class VariableRegParser : WorkflowVariableHandler
    {
        public override SPFieldType CalculateType(Node node)
        {
            return SPFieldType.Text;
        }

        public override object CalculateValue(Node node)
        {
            object value = base.CalculateValue(node);
            return value == null ? string.Empty : value.ToString();
        }
    }
}
