/*
 * Node for '-', used both as binary subtraction and, when the left child is absent, as unary
 * negation. CalculateType derives the result type: Integer minus Integer is Integer, and any other
 * numeric mix is Number. Calculate repeats those type checks against the item's parent list, then
 * evaluates the children, converting them to Int32 or Double to match. Non-numeric operands raise
 * TypeNotMatchException, and a missing right child raises NeedNodeException.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Operator
{
    public class SubtractionNode : OperatorNode
    {
        public SubtractionNode()
            : base(ExpressionOperator.Subtraction)
        {
        }

        public override SPFieldType CalculateType(SPList list)
        {
            if (LeftNode != null)
            {
                SPFieldType leftType = LeftNode.CalculateType(list);
                if (RightNode != null)
                {
                    SPFieldType rightType = RightNode.CalculateType(list);

                    //- : Integer - Integer=Integer , Double - Integer = Double
                    switch (leftType)
                    {
                        case SPFieldType.Integer:
                            if (rightType == SPFieldType.Integer || rightType == SPFieldType.Number)
                            {
                                // Returning the right type gives Integer for Integer-Integer and
                                // Number for Integer-Number.
                                return rightType;
                            }
                            else { throw new TypeNotMatchException(this); }
                        case SPFieldType.Number:
                            if (rightType == SPFieldType.Integer || rightType == SPFieldType.Number)
                            {
                                return SPFieldType.Number;
                            }
                            else { throw new TypeNotMatchException(this); }
                        default:
                            throw new TypeNotMatchException(this);
                    }
                }
                else
                {
                    throw new NeedNodeException(this);
                }
            }
            else
            {
                //符号 模式
                if (RightNode != null)
                {
                    SPFieldType type = RightNode.CalculateType(list);
                    if (type == SPFieldType.Integer || type == SPFieldType.Number)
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
        }

        public override object Calculate(SPListItem item)
        {
            SPList list = item.ParentList;
            if (LeftNode != null)
            {
                SPFieldType leftType = LeftNode.CalculateType(list);
                if (RightNode != null)
                {
                    SPFieldType rightType = RightNode.CalculateType(list);
                    //- : Integer - Integer=Integer , Double - Integer = Double
                    switch (leftType)
                    {
                        case SPFieldType.Integer:
                            // Integer 7 minus Integer 2 gives Int32 5, while Integer 7 minus
                            // Number 2.5 is computed in Double and gives 4.5.
                            if (rightType == SPFieldType.Integer)
                            {
                                return Convert.ToInt32(LeftNode.Calculate(item)) - Convert.ToInt32(RightNode.Calculate(item));
                            }
                            else if (rightType == SPFieldType.Number)
                            {
                                return Convert.ToDouble(LeftNode.Calculate(item)) - Convert.ToDouble(RightNode.Calculate(item));
                            }
                            else { throw new TypeNotMatchException(this); }
                        case SPFieldType.Number:
                            // A Number on the left always gives a Double, whichever numeric type
                            // is on the right.
                            if (rightType == SPFieldType.Integer || rightType == SPFieldType.Number)
                            {
                                return Convert.ToDouble(LeftNode.Calculate(item)) - Convert.ToDouble(RightNode.Calculate(item));
                            }
                            else { throw new TypeNotMatchException(this); }
                        default:
                            throw new TypeNotMatchException(this);
                    }
                }
                else
                {
                    throw new NeedNodeException(this);
                }
            }
            else
            {
                //符号 模式
                if (RightNode != null)
                {
                    SPFieldType type = RightNode.CalculateType(list);
                    if (type == SPFieldType.Integer)
                    {
                        // Unary minus keeps the operand's type: Integer 3 gives Int32 -3, and
                        // Number 2.5 gives Double -2.5.
                        return -Convert.ToInt32(RightNode.Calculate(item));
                    }
                    else if (type == SPFieldType.Number)
                    {
                        return -Convert.ToDouble(RightNode.Calculate(item));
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
}
