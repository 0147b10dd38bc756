/*
 * Implements the unary bitwise complement operator, which takes only a right operand.
 * CalculateType and Calculate both reject a left operand with LeftNodeException, a missing right
 * operand with NeedNodeException, and a right operand whose type is not Integer with
 * TypeNotMatchException.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Operator
{
    public class BitwiseComplementNode : OperatorNode
    {
        public BitwiseComplementNode()
            : base(ExpressionOperator.BitwiseComplement)
        {
        }

        public override SPFieldType CalculateType(SPList list)
        {
            if (LeftNode != null)
            {
                throw new LeftNodeException(this);
            }

            if (RightNode != null)
            {
                SPFieldType rightType = RightNode.CalculateType(list);
                if (rightType == SPFieldType.Integer)
                {
                    return SPFieldType.Integer;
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

        public override object Calculate(SPListItem item)
        {
            if (LeftNode != null)
            {
                throw new LeftNodeException(this);
            }

            if (RightNode != null)
            {
                // The type is checked again against the item's parent list, so Calculate enforces
                // the Integer rule on its own.
                SPFieldType rightType = RightNode.CalculateType(item.ParentList);
                if (rightType == SPFieldType.Integer)
                {
                    object valueRight = RightNode.Calculate(item);
                    // Two's complement: ~5 is -6 and ~0 is -1; Convert.ToInt32 turns a null value
                    // into 0, which gives -1.
                    return ~Convert.ToInt32(valueRight);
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
