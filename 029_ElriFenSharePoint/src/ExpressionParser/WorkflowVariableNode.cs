/*
 * Represents a workflow variable as a leaf in an expression tree and supplies its type and value.
 * A node comes either from a dotted reference plus a variable handler, or from a bare name plus a
 * node parser. When a parser is set, it answers both the type and the value; otherwise the handler
 * does. User-typed variables from the handler are looked up in the item's web and returned as an
 * ID;#Name string.
 */
using Microsoft.SharePoint;

namespace ElriFen.SharePoint.ExpressionParser
{
    public class WorkflowVariableNode : Node
    {
        public static readonly string NodePrefix = "Workflow";
        private static readonly string NodeStart = "[" + NodePrefix;
        private static readonly string Separator = ".";
        private static readonly string NodeEnd = "]";

        public string VariableName { get; set; }

        /// <summary>
        /// Set when the node was made by a node parser, which then gives its type and value.
        /// </summary>
        public INodeParser Parser { get; set; }

        public IWorkflowVariable WorkflowVariableHandler { get; set; }

        public WorkflowVariableNode(string workflowVariable, IWorkflowVariable workflowVariableHandler)
        {
            NodeName = workflowVariable;
            // Keeps only the segment after the first dot, so "Workflow.Approver" gives "Approver"
            // and "Workflow.A.B" gives "A". The reference must contain a dot, or the index is out
            // of range.
            VariableName = workflowVariable.Split('.')[1];
            WorkflowVariableHandler = workflowVariableHandler;
        }

        /// <summary>
        /// A variable made by a node parser: the name is the variable's own name.
        /// </summary>
        public WorkflowVariableNode(string variableName, INodeParser parser, SPWeb currentWeb)
        {
            NodeName = variableName;
            VariableName = variableName;
            Parser = parser;
            CurrentWeb = currentWeb;
        }

        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();
            // The parser takes precedence, and nodes built with the parser constructor have no
            // handler to fall back on.
            if (Parser != null)
                return Parser.CalculateType(this);

            // Nodes from the first constructor depend on a non-null handler here.
            return WorkflowVariableHandler.GetVariableType(VariableName);
        }

        public override object Calculate(SPListItem item)
        {
            CheckNode();
            if (Parser != null)
                return Parser.CalculateValue(this);
            // A user variable is resolved to a principal so that the result matches the lookup
            // format of a user field.
            if (WorkflowVariableHandler.GetVariableType(VariableName) == SPFieldType.User)
            {
                try
                {
                    // Trailing semicolons are trimmed before the lookup, so a value ending in ";"
                    // is searched without it.
                    string peopleName = WorkflowVariableHandler.GetVariableValue(VariableName).ToString().TrimEnd(';');
                    SPPrincipal principal = PeopleUtility.GetPeople(item.Web, peopleName);

                    // For example, principal ID 7 named Approvers gives "7;#Approvers".
                    return principal.ID + ";#" + principal.Name;
                }
                catch
                {
                    // Any failure while resolving gives an empty string instead of an exception,
                    // including GetPeople returning null so that reading ID fails.
                    return string.Empty;
                }
            }
            return WorkflowVariableHandler.GetVariableValue(VariableName);
        }

        protected void CheckNode()
        {
            // Variables are leaves, so a left or right child is an error.
            if (LeftNode != null || RightNode != null)
            {
                throw new ExpressionException.MoreNodeException(this);
            }
        }
    }
}
