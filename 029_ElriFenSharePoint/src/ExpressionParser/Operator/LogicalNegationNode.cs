/*
 * Evaluates the unary logical NOT of an expression tree. The operand must sit in RightNode,
 * LeftNode must stay empty, and the operand's type must be Boolean. Type checking and evaluation
 * apply the same three checks in the same order.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Operator
{
    public class LogicalNegationNode : OperatorNode
    {
        public LogicalNegationNode()
            : base(ExpressionOperator.LogicalNegation)
        {
        }

        /// <summary>
        /// Returns Boolean or throws. A set LeftNode gives LeftNodeException, a missing RightNode
        /// gives NeedNodeException, and a non-Boolean operand gives TypeNotMatchException.
        /// </summary>
        public override SPFieldType CalculateType(SPList list)
        {
            if (this.LeftNode != null)
            {
                throw new LeftNodeException(this);
            }
            if (this.RightNode != null)
            {
                SPFieldType type = this.RightNode.CalculateType(list);
                if (type == SPFieldType.Boolean)
                {
                    return type;
                }
                else
                {
                    throw new TypeNotMatchException(this);
                }
            }
            else
            {
                throw new NeedNodeException(this);
            }
        }

        /// <summary>
        /// Checks the operand type against item.ParentList before evaluating, so item must not be
        /// null. An operand evaluating to true returns false.
        /// </summary>
        public override object Calculate(SPListItem item)
        {
            if (this.LeftNode != null)
            {
                throw new LeftNodeException(this);
            }
            if (this.RightNode != null)
            {
                SPFieldType type = this.RightNode.CalculateType(item.ParentList);
                if (type == SPFieldType.Boolean)
                {
                    object value = this.RightNode.Calculate(item);
                    return !Convert.ToBoolean(value);
                }
                else
                {
                    throw new TypeNotMatchException(this);
                }
            }
            else
            {
                throw new NeedNodeException(this);
            }

        }
    }
}
