using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser;

namespace ElriFen.Workflow.Common
{
    /// <summary>
    /// An expression node for a special workflow value ([ListTitle], [Initiator], [ItemDispUrl]...);
    /// its parser computes the type and the value from the running workflow.
    /// </summary>
    public class SpecialWorkflowNode : Node
    {
        public SpecialWorkflowNode(string nodeName, INodeParser parser, SPWeb currentWeb)
        {
            NodeName = nodeName;
            Parser = parser;
            CurrentWeb = currentWeb;
            VariableType = (SpecialFieldType)Enum.Parse(typeof(SpecialFieldType), nodeName);
        }

        public INodeParser Parser { get; private set; }

        public SpecialFieldType VariableType { get; private set; }

        public override SPFieldType CalculateType(SPList list)
        {
            return Parser.CalculateType(this);
        }

        public override object Calculate(SPListItem item)
        {
            return Parser.CalculateValue(this);
        }
    }
}
