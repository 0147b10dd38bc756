using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Operator
{
    /// <summary>
    /// This node contains bitwise operations.
    /// </summary>
    public class BitwiseLogicNode : OperatorNode
    {
        #region constructor
        /// <summary>
        /// Constructor with expression operator that this kind of 
        /// node deal with.
        /// </summary>
        /// <param name="op">Operator</param>
        public BitwiseLogicNode(ExpressionOperator op)
            : base(op)
        {
        }
        #endregion

        #region public methods


        /// <summary>
        /// Verifies if this node is correct.
        /// Gets the Microsoft.SharePoint.SPFieldType of this node results.
        /// </summary>
		/// <param name="list"></param>
        /// <returns>SPFieldType.Integer</returns>
        /// <exception cref="NeedNodeException">This node has two child nodes.</exception>
        /// <exception cref="TypeNotMatchException">
        /// If the result of both node is not of type SPFieldType.Integer will throw expection.
        /// </exception>
        public override SPFieldType CalculateType(SPList list)
        {
            if (this.LeftNode != null && this.RightNode != null)
            {
                SPFieldType leftType = this.LeftNode.CalculateType(list);
                SPFieldType rightType = this.RightNode.CalculateType(list);
                // Both operands must be integers. Number operands are rejected rather than
                // truncated.
                if (leftType == SPFieldType.Integer && rightType == SPFieldType.Integer)
                    return SPFieldType.Integer;
                else
                    throw new TypeNotMatchException(this);
            }
            else
                throw new NeedNodeException(this);
        }

        /// <summary>
        /// Calculates the value of this node and returns it.
        /// If this node is containing other nodes it will calculate theirs values to.
        /// </summary>
        /// <param name="item">The current item, the item the expression will be checked against.</param>
        /// <returns></returns>
        /// <exception cref="NeedNodeException">This node has two child nodes.</exception>
        /// <exception cref="TypeNotMatchException">
        /// If the result of both node is not of type SPFieldType.Integer will throw expection.
        /// </exception>
        public override object Calculate(SPListItem item)
        {
            if (this.LeftNode != null && this.RightNode != null)
            {
				SPFieldType leftType = this.LeftNode.CalculateType(item.ParentList);
				SPFieldType rightType = this.RightNode.CalculateType(item.ParentList);
                if (leftType == SPFieldType.Integer && rightType == SPFieldType.Integer)
                {
                    // Both sides are calculated before the operator is applied, so an error on
                    // either side always throws.
                    object leftValue = this.LeftNode.Calculate(item);
                    object rightValue = this.RightNode.Calculate(item);

                    switch (this.Operator)
                    {
                        // Examples with 6 and 3: AND gives 2, OR gives 7, exclusive OR gives 5.
                        // Operands are 32-bit, so negative values use two's complement, e.g. -1
                        // AND 6 gives 6.
                        case ExpressionOperator.BitwiseAnd:
                            return Convert.ToInt32(leftValue) & Convert.ToInt32(rightValue);
                        case ExpressionOperator.BitwiseOr:
                            return Convert.ToInt32(leftValue) | Convert.ToInt32(rightValue);
                        case ExpressionOperator.BitwiseExclusiveOr:
                            return Convert.ToInt32(leftValue) ^ Convert.ToInt32(rightValue);
                        default:
                            // Any other operator given to this node, including shifts or
                            // complement, ends here with InvalidOperationException.
                            throw new System.InvalidOperationException();
                    }
                }
                else
                    throw new TypeNotMatchException(this);
            }
            else
                throw new NeedNodeException(this);
        }
        #endregion
    }
}
