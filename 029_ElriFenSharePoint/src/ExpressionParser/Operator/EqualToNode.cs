/*
 * Implements the equality operator for the expression tree, producing a Boolean from a left and a
 * right child node. CalculateType and Calculate test the operand types in the same order: numeric,
 * then Text on either side, then both multi-value, then identical types. The first rule that
 * matches decides, and any other combination raises TypeNotMatchException. A missing child raises
 * NeedNodeException.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using ElriFen.SharePoint;

namespace ElriFen.SharePoint.ExpressionParser.Operator
{
    public class EqualToNode : OperatorNode
    {
        public EqualToNode()
            : base(ExpressionOperator.EqualTo)
        {
        }

        public override SPFieldType CalculateType(SPList list)
        {
            if (LeftNode != null && RightNode != null)
            {
                SPFieldType leftType = LeftNode.CalculateType(list);
                SPFieldType rightType = RightNode.CalculateType(list);

                // The numeric rule is tested first, so a Number on the left with Text on the right
                // throws. Text on the left with a Number on the right reaches the Text rule and is
                // allowed.
                if (leftType == SPFieldType.Number
                    || leftType == SPFieldType.Currency)
                {
                    if(rightType == SPFieldType.Number
                        || rightType == SPFieldType.Currency)
                    {
                        return SPFieldType.Boolean;
                    }
                    else
                    {
                        throw new TypeNotMatchException(this);
                    }
                }
                else if (leftType == SPFieldType.Text
                        || rightType == SPFieldType.Text)
                {
                    return SPFieldType.Boolean;
                }
                else if (FieldNode.FieldTypeIsMultiValues(leftType)
                    && FieldNode.FieldTypeIsMultiValues(rightType))
                {
                    return SPFieldType.Boolean;
                }
                else if (leftType == rightType)
                {
                    return SPFieldType.Boolean;
                }
                else
                {
                    throw new TypeNotMatchException(this);
                }
            }
            else
            {
                // Both children must be set, and the same check guards Calculate.
                throw new NeedNodeException(this);
            }
        }

        public override object Calculate(SPListItem item)
        {
            if (LeftNode != null && RightNode != null)
            {
                // Operand types come from the item's parent list. Both operands are evaluated
                // before any type branch, even when their types then prove incompatible.
                SPFieldType leftType = LeftNode.CalculateType(item.ParentList);
                SPFieldType rightType = RightNode.CalculateType(item.ParentList);

                object leftNodeResult = LeftNode.Calculate(item);
                object rightNodeResult = RightNode.Calculate(item);

                if (leftType == SPFieldType.Number
                    || leftType == SPFieldType.Currency)
                {
                    if (rightType == SPFieldType.Number
                        || rightType == SPFieldType.Currency)
                    {
                        if (leftType == SPFieldType.Number
                            && rightType == SPFieldType.Number)
                        {
                            // Two Number operands are compared after conversion to double. If
                            // either side is Currency, both are compared as double.
                            return System.Convert.ToDouble(leftNodeResult)
                                    == System.Convert.ToDouble(rightNodeResult);
                        }
                        else
                        {
                            return System.Convert.ToDouble(leftNodeResult)
                                    == System.Convert.ToDouble(rightNodeResult);
                        }
                    }
                    else
                    {
                        throw new TypeNotMatchException(this);
                    }
                }
                else if (leftType == SPFieldType.Text
                        || rightType == SPFieldType.Text)
                {
                    // Each side is reduced to one text value using its own type, so a User or
                    // Lookup value compared with Text matches by that text, with an ordinal
                    // comparison that ignores case.
                    string leftText = FieldUtility.GetSingleTextValue(item.Web, leftType, leftNodeResult);
                    string rightText = FieldUtility.GetSingleTextValue(item.Web, rightType, rightNodeResult);
                    return leftText.Equals(rightText, StringComparison.OrdinalIgnoreCase);
                }
                else if (FieldNode.FieldTypeIsMultiValues(leftType)
                    && FieldNode.FieldTypeIsMultiValues(rightType))
                {
                    List<string> leftTextValues = FieldUtility.GetMultiTextValues(item.Web, leftType, leftNodeResult);
                    List<string> rightTextValues = FieldUtility.GetMultiTextValues(item.Web, rightType, rightNodeResult);


                    // The lists are equal when the counts match and every left value is found on
                    // the right, case-sensitively. Order does not matter, so [a, b] equals [b, a].
                    // Duplicates are not tallied, so [a, a] equals [a, b]: both counts are 2 and
                    // each a is found.
                    if (leftTextValues.Count == rightTextValues.Count)
                    {
                        foreach (string value in leftTextValues)
                        {
                            if (!rightTextValues.Contains(value))
                            {
                                return false;
                            }
                        }

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (leftType == rightType)
                {
                    if (leftType == SPFieldType.Text)
                    {
                        return System.Convert.ToString(leftNodeResult) == System.Convert.ToString(rightNodeResult);
                    }
                    else if (leftType == SPFieldType.Boolean)
                    {
                        return System.Convert.ToBoolean(leftNodeResult) == System.Convert.ToBoolean(rightNodeResult);
                    }
                    else if (leftType == SPFieldType.DateTime)
                    {
                        // DateTime equality compares ticks only, so the times must match to the
                        // tick and their Kind is ignored.
                        return System.Convert.ToDateTime(leftNodeResult) == System.Convert.ToDateTime(rightNodeResult);
                    }
                    else if (leftType == SPFieldType.URL)
                    {
                        // SPFieldUrlValue parses the stored "url, description" text. Only the Url
                        // parts are compared, ignoring case, so values with different descriptions
                        // still count as equal.
                        SPFieldUrlValue leftValue = new SPFieldUrlValue(System.Convert.ToString(leftNodeResult));
                        SPFieldUrlValue rightValue = new SPFieldUrlValue(System.Convert.ToString(rightNodeResult));

                        return string.Equals(leftValue.Url, rightValue.Url, StringComparison.OrdinalIgnoreCase);
                    }
                    else if (leftType == SPFieldType.MultiChoice)
                    {
                        // MultiChoice values are flattened to one text each and compared ignoring
                        // case.
                        string leftText = FieldUtility.GetSingleTextValue(item.Web, leftType, leftNodeResult);
                        string rightText = FieldUtility.GetSingleTextValue(item.Web, rightType, rightNodeResult);
                        return leftText.Equals(rightText, StringComparison.OrdinalIgnoreCase);
                    }
                    else
                    {
                        // Any other shared type passes CalculateType but throws here, because no
                        // comparison is defined for it.
                        throw new InvalidOperationException();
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
