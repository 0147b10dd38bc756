/*
 * Binary operator node for left and right shifts on integers. Both children must exist and be
 * typed Integer. Calculate checks this again before evaluating them, then converts each result
 * with Convert.ToInt32 and shifts.
 */
using System;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using SPFieldType = Microsoft.SharePoint.SPFieldType;
using SPList = Microsoft.SharePoint.SPList;
using SPListItem = Microsoft.SharePoint.SPListItem;

namespace ElriFen.SharePoint.ExpressionParser.Operator
{
    public class BitwiseShiftNode : OperatorNode
    {
        public BitwiseShiftNode(ExpressionOperator op) : base(op)
        { }

        public override SPFieldType CalculateType(SPList list)
        {
            // A missing child raises NeedNodeException; a non-Integer side raises
            // TypeNotMatchException.
            if (LeftNode != null && RightNode != null)
            {
                SPFieldType LeftType = LeftNode.CalculateType(list);
                SPFieldType RightType = RightNode.CalculateType(list);
                if (LeftType == SPFieldType.Integer && RightType == SPFieldType.Integer)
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
            if (LeftNode != null && RightNode != null)
            {
                SPFieldType LeftType = LeftNode.CalculateType(item.ParentList);
                SPFieldType RightType = RightNode.CalculateType(item.ParentList);
                if (LeftType == SPFieldType.Integer && RightType == SPFieldType.Integer)
                {
                    object inputLeft = LeftNode.Calculate(item);
                    object inputRight = RightNode.Calculate(item);

                    switch (this.Operator)
                    {
                        case ExpressionOperator.BitwiseShiftLeft:
                            // C# uses only the low five bits of an int shift count, so 1 << 3
                            // gives 8 and 1 << 33 gives 2.
                            return Convert.ToInt32(inputLeft) << Convert.ToInt32(inputRight);

                        case ExpressionOperator.BitwiseShiftRight:
                            // Arithmetic shift with the sign kept: -8 >> 1 gives -4.
                            return Convert.ToInt32(inputLeft) >> Convert.ToInt32(inputRight);

                        default:
                            // Only the two shift operators are handled; any other operator passed
                            // to the constructor fails here at evaluation, not in CalculateType.
                            throw new NotSupportedException();
                    }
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
