using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.SharePoint.ExpressionParser
{
    /// <summary>
    /// Now, means now time of SharePoint server.
    /// </summary>
    public class NowNode : Node
    {
        public static readonly string NodeName = "Now";

        /// <summary>
        /// The name of the constant in a formula, [Now].
        /// </summary>
        public static readonly string ConstantNodeName = NodeName;

        /// <summary>
        /// Inilitialize a instance.
        /// </summary>
        public NowNode()
            : base()
        {
        }

        /// <summary>
        /// Check this node.
        /// </summary>
        protected void CheckNode()
        {
            // Now is a leaf, so any child node is rejected.
            if (LeftNode != null || RightNode != null)
            {
                throw new MoreNodeException(this);
            }
        }

        /// <summary>
        /// Calculate expression node type.
        /// </summary>
        /// <param name="list">SharePoint list.</param>
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();
            return SPFieldType.DateTime;
        }

        /// <summary>
        /// Calculate expression value.
        /// </summary>
        /// <param name="item">SharePoint item.</param>
        /// <returns>Calculation result.</returns>
        public override object Calculate(SPListItem item)
        {
            CheckNode();
            // GetServerNow is converted with the web's regional time zone. The result is therefore
            // in that web's local time, not the server's.
            return SPUtility.GetServerNow(item.Web);
        }

        /// <summary>
        /// Result is "[Now]".
        /// </summary>
        public override string ToString()
        {
            return "[Now]";
        }
    }
}
