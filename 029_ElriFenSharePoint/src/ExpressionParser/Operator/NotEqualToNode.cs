/*
 * Implements the not-equal operator over two operands of SharePoint field types. CalculateType
 * accepts Integer or Number only against each other, any pairing that includes Text, two
 * multi-value types, or two equal types. Calculate evaluates both operands and then chooses a
 * comparison by type: numeric, case-insensitive text, order-insensitive set comparison for
 * multi-value types, or a per-type comparison for Boolean, DateTime and URL. Missing operands
 * raise NeedNodeException and disallowed pairings raise TypeNotMatchException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Operator
{
    public class NotEqualToNode : OperatorNode
    {
        public NotEqualToNode()
            : base(ExpressionOperator.NotEqualTo)
        {
        }

        public override SPFieldType CalculateType(SPList list)
        {
            if (this.LeftNode != null && this.RightNode != null)
            {
                SPFieldType leftType = this.LeftNode.CalculateType(list);
                SPFieldType rightType = this.RightNode.CalculateType(list);

                // A numeric left operand is checked first, so Integer against Text fails here even
                // though Text against Integer passes the Text rule below.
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
                else
                {
                    // With a non-numeric left operand, Text on either side makes any pairing
                    // comparable as text.
                    if (leftType == SPFieldType.Text || rightType == SPFieldType.Text)
                    {
                        return SPFieldType.Boolean;
                    }
                    else
                    {
                        // FieldNode.FieldTypeIsMultiValues decides which types count here; the two
                        // multi-value types may differ.
                        if (FieldNode.FieldTypeIsMultiValues(leftType) && FieldNode.FieldTypeIsMultiValues(rightType))
                        {
                            return SPFieldType.Boolean;
                        }
                        else
                        {
                            if (leftType == rightType)
                            {
                                return SPFieldType.Boolean;
                            }
                            else
                            {
                                throw new TypeNotMatchException(this);
                            }
                        }
                    }
                }
            }
            else
            {
                throw new NeedNodeException(this);
            }
        }

        public override object Calculate(SPListItem item)
        {
            if (this.LeftNode != null && this.RightNode != null)
            {
                // Types are recomputed against the item's parent list to choose the comparison.
                SPFieldType leftType = this.LeftNode.CalculateType(item.ParentList);
                SPFieldType rightType = this.RightNode.CalculateType(item.ParentList);

                // Both values are computed before any type check, so operand evaluation happens
                // even when the pairing is then rejected.
                object valueLeft = this.LeftNode.Calculate(item);
                object valueRight = this.RightNode.Calculate(item);

                if (leftType == SPFieldType.Integer || leftType == SPFieldType.Number)
                {
                    if (rightType == SPFieldType.Integer || rightType == SPFieldType.Number)
                    {
                        // Two Integers compare as int; if either side is Number, both convert to
                        // double, so 3 and 3.0 are equal and the result is false.
                        if (leftType == SPFieldType.Integer && rightType == SPFieldType.Integer)
                        {
                            return !(Convert.ToInt32(valueLeft) == Convert.ToInt32(valueRight));
                        }
                        else
                        {
                            return !(Convert.ToDouble(valueLeft) == Convert.ToDouble(valueRight));
                        }
                    }
                    else
                    {
                        throw new TypeNotMatchException(this);
                    }
                }
                else
                {
                    // Note joins Text here, so any Text or Note operand reduces both sides to one
                    // string each and compares them ignoring case: "Abc" against "abc" gives
                    // false.
                    if (leftType == SPFieldType.Text || rightType == SPFieldType.Text ||
                        leftType == SPFieldType.Note || rightType == SPFieldType.Note)
                    {
                        // Each side is reduced by its own field type, so a Text operand can be
                        // compared with an operand of another type.
                        string stringValueLeft = FieldUtility.GetSingleTextValue(item.Web, leftType, valueLeft);
                        string stringValueRight = FieldUtility.GetSingleTextValue(item.Web, rightType, valueRight);

                        return !stringValueLeft.Equals(stringValueRight, StringComparison.OrdinalIgnoreCase);
                    }
                    else
                    {
                        // Multi-value operands differ when their counts differ or some left value
                        // is missing from the right; order is ignored, so [a, b] against [b, a]
                        // gives false and [a] against [a, b] gives true.
                        if (FieldNode.FieldTypeIsMultiValues(leftType) && FieldNode.FieldTypeIsMultiValues(rightType))
                        {
                            List<string> stringValuesLeft = FieldUtility.GetMultiTextValues(item.Web, leftType, valueLeft);
                            List<string> stringValuesRight = FieldUtility.GetMultiTextValues(item.Web, rightType, valueRight);

                            if (stringValuesLeft.Count == stringValuesRight.Count)
                            {
                                foreach (string value in stringValuesLeft)
                                {
                                    if (!stringValuesRight.Contains(value))
                                    {
                                        // Contains is ordinal and case-sensitive here, unlike the
                                        // text branch above.
                                        return true;
                                    }
                                }

                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                        else
                        {
                            // Reached only for equal types outside the branches above; Boolean,
                            // DateTime and URL have comparisons, and any other type throws
                            // InvalidOperationException.
                            if (leftType == rightType)
                            {
                                if (leftType == SPFieldType.Text)
                                {
                                    string stringValueLeft = Convert.ToString(valueLeft);
                                    string stringValueRight = Convert.ToString(valueRight);

                                    return stringValueLeft != stringValueRight;
                                }
                                else
                                {
                                    if (leftType == SPFieldType.Note)
                                    {
                                        string stringValueLeft = FieldUtility.GetSingleTextValue(item.Web, leftType, valueLeft);
                                        string stringValueRight = FieldUtility.GetSingleTextValue(item.Web, rightType, valueRight);

                                        return !stringValueLeft.Equals(stringValueRight, StringComparison.OrdinalIgnoreCase);
                                    }
                                    else
                                    {
                                        if (leftType == SPFieldType.Boolean)
                                        {
                                            // Convert.ToBoolean turns null into false, so a null
                                            // value and false count as equal.
                                            bool boolValueLeft = Convert.ToBoolean(valueLeft);
                                            bool boolValueRight = Convert.ToBoolean(valueRight);

                                            return !(boolValueLeft == boolValueRight);
                                        }
                                        else
                                        {
                                            if (leftType == SPFieldType.DateTime)
                                            {
                                                DateTime dateValueLeft = Convert.ToDateTime(valueLeft);
                                                DateTime dateValueRight = Convert.ToDateTime(valueRight);

                                                // DateTime inequality compares ticks only and
                                                // ignores Kind, so values that differ by any
                                                // fraction of a second count as different.
                                                return dateValueLeft != dateValueRight;
                                            }
                                            else
                                            {
                                                if (leftType == SPFieldType.URL)
                                                {
                                                    // SPFieldUrlValue parses the stored "url,
                                                    // description" form; only the Url parts are
                                                    // compared, ignoring case, so a change to the
                                                    // description alone gives false.
                                                    SPFieldUrlValue urlValueLeft = new SPFieldUrlValue(Convert.ToString(valueLeft));
                                                    SPFieldUrlValue urlValueRight = new SPFieldUrlValue(Convert.ToString(valueRight));

                                                    return !string.Equals(urlValueLeft.Url, urlValueRight.Url, StringComparison.OrdinalIgnoreCase);
                                                }
                                                else
                                                {
                                                    // Other equal types have no comparison and throw
                                                    // here at evaluation time, even though CalculateType
                                                    // accepted them.
                                                    throw new InvalidOperationException();
                                                }
                                            }
                                        }
                                    }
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
            else
            {
                throw new NeedNodeException(this);
            }
        }
    }
}
