/*
 * Expression tree node for the ordering operators >, >=, < and <=. CalculateType accepts two
 * numeric operands (Integer or Number, in any mix) or two DateTime operands, and reports Boolean.
 * Calculate evaluates both children against a list item and compares them as Int32, Double or
 * DateTime according to the children's types. A missing child raises NeedNodeException, and any
 * other pair of types raises TypeNotMatchException.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Operator
{
    public class ComparationNode : OperatorNode
    {
        public ComparationNode(ExpressionOperator op)
            : base(op)
        {
        }

        public override SPFieldType CalculateType(SPList list)
        {
            // Both children are required, and this null check runs before either child's type is
            // computed.
            if (LeftNode == null || RightNode == null)
            {
                throw new NeedNodeException(this);
            }
            else
            {
                SPFieldType leftType = LeftNode.CalculateType(list);
                SPFieldType rightType = RightNode.CalculateType(list);
                //< > <= >= : (Integer|Double)-(Integer|Double)
                if (leftType == SPFieldType.Integer || leftType == SPFieldType.Number)
                {
                    if (rightType == SPFieldType.Integer || rightType == SPFieldType.Number)
                    {
                        return SPFieldType.Boolean;
                    }
                    else
                    {
                        throw new TypeNotMatchException(this);
                    }
                }
                else if (leftType == SPFieldType.DateTime && rightType == SPFieldType.DateTime)
                {
                    return SPFieldType.Boolean;
                }
                else
                {
                    throw new TypeNotMatchException(this);
                }
            }
        }

        public override object Calculate(SPListItem item)
        {
            if (LeftNode == null || RightNode == null)
            {
                throw new NeedNodeException(this);
            }
            else
            {
                // Both children are evaluated before the type check, so a type mismatch is
                // reported only after both operands have been computed.
                SPFieldType leftType = LeftNode.CalculateType(item.ParentList);
                SPFieldType rightType = RightNode.CalculateType(item.ParentList);
                object left = LeftNode.Calculate(item);
                object right = RightNode.Calculate(item);

                //< > <= >= : (Integer|Double)-(Integer|Double)
                if (leftType == SPFieldType.Integer || leftType == SPFieldType.Number)
                {
                    if (rightType == SPFieldType.Integer || rightType == SPFieldType.Number)
                    {
                        // Integer comparison happens only when both sides are Integer. Any mix
                        // with Number is compared as Double, so Integer 3 against Number 2.5 gives
                        // 3.0 > 2.5, which is true.
                        if (leftType == SPFieldType.Integer && rightType == SPFieldType.Integer)
                        {
                            switch (Operator)
                            {
                                case ExpressionOperator.GreaterThan:
                                    return Convert.ToInt32(left) > Convert.ToInt32(right);
                                case ExpressionOperator.GreaterThanOrEqualTo:
                                    return Convert.ToInt32(left) >= Convert.ToInt32(right);
                                case ExpressionOperator.LessThan:
                                    return Convert.ToInt32(left) < Convert.ToInt32(right);
                                case ExpressionOperator.LessThanOrEqualTo:
                                    return Convert.ToInt32(left) <= Convert.ToInt32(right);
                                // The constructor accepts any ExpressionOperator, so operators
                                // other than the four ordering ones end up here.
                                default:
                                    throw new InvalidOperationException();
                            }
                        }
                        else
                        {
                            switch (Operator)
                            {
                                case ExpressionOperator.GreaterThan:
                                    return Convert.ToDouble(left) > Convert.ToDouble(right);
                                case ExpressionOperator.GreaterThanOrEqualTo:
                                    return Convert.ToDouble(left) >= Convert.ToDouble(right);
                                case ExpressionOperator.LessThan:
                                    return Convert.ToDouble(left) < Convert.ToDouble(right);
                                case ExpressionOperator.LessThanOrEqualTo:
                                    return Convert.ToDouble(left) <= Convert.ToDouble(right);
                                default:
                                    throw new InvalidOperationException();
                            }
                        }
                    }
                    else
                    {
                        throw new TypeNotMatchException(this);
                    }
                }
                else if (leftType == SPFieldType.DateTime && rightType == SPFieldType.DateTime)
                {
                    switch (Operator)
                    {
                        case ExpressionOperator.GreaterThan:
                            return Convert.ToDateTime(left) > Convert.ToDateTime(right);
                        case ExpressionOperator.GreaterThanOrEqualTo:
                            return Convert.ToDateTime(left) >= Convert.ToDateTime(right);
                        case ExpressionOperator.LessThan:
                            return Convert.ToDateTime(left) < Convert.ToDateTime(right);
                        case ExpressionOperator.LessThanOrEqualTo:
                            return Convert.ToDateTime(left) <= Convert.ToDateTime(right);
                        default:
                            throw new InvalidOperationException();
                    }
                }
                else
                {
                    throw new TypeNotMatchException(this);
                }
            }
        }
    }
}
