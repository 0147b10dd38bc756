using Microsoft.SharePoint;

namespace ElriFen.SharePoint.ExpressionParser
{
    /// <summary>
    /// Base of the expression tree; a node starts at MaxPrecedence (20) so operands bind tighter
    /// than any operator, whose precedence is always lower.
    /// </summary>
    public abstract class Node
    {
        public Node LeftNode { get; set; }
        public Node RightNode { get; set; }
        public int Precedence { get; set; }
        /// <summary>
        /// The name the node was created from (a column, variable or function name).
        /// </summary>
        public string NodeName { get; set; }
        /// <summary>
        /// The web of the expression, for nodes made by a node parser.
        /// </summary>
        public SPWeb CurrentWeb { get; set; }
        public static readonly int MaxPrecedence = 20;
        public Node()
        {
            Precedence = MaxPrecedence;
        }
        public abstract SPFieldType CalculateType(SPList list);
        public abstract object Calculate(SPListItem item);
        /// <summary>
        /// Type and value of a node whose values come from its node parser rather than from a list and item.
        /// </summary>
        public virtual SPFieldType CalculateType()
        {
            return CalculateType((SPList)null);
        }
        public virtual object Calculate()
        {
            return Calculate((SPListItem)null);
        }
        /// <summary>
        /// Default yields no filter text; OperatorNode overrides it to build a CAML comparison.
        /// </summary>
        public virtual string MakeCamlQueryString(SPList externalList,SPList currentList,SPListItem currentItem)
        {
            return string.Empty;
        }
        public virtual void TestMakeCamlQuery(SPList currentList, SPList externalList, bool containCurrentFields)
        {
        }
    }
}
