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
        public static readonly int MaxPrecedence = 20;
        public Node()
        {
            Precedence = MaxPrecedence;
        }
        public abstract SPFieldType CalculateType(SPList list);
        public abstract object Calculate(SPListItem item);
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
