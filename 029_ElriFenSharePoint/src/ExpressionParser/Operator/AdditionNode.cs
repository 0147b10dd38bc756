/*
 * Implements the plus operator of the expression tree, in both binary and unary form.
 * CalculateType derives the result type from the children's types. Calculate repeats the same type
 * decision against the item's parent list and then evaluates the children. Integer plus Integer
 * stays an int. Any Number operand makes the sum a double. A Text left operand concatenates the
 * text forms of both sides. With no left node the operator is a unary plus on a numeric right
 * operand. A missing right node always throws NeedNodeException.
 */
using System;
using System.Security.Cryptography;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using ElriFen.Common;
using Microsoft.SharePoint.WorkflowActions;
using Microsoft.SharePoint.Workflow.Navigation;
using System.Workflow.ComponentModel;

namespace ElriFen.SharePoint.ExpressionParser.Operator
{
    /// <summary>
    /// Addition
    /// </summary>
    public class AdditionNode : OperatorNode
    {
        /// <summary>
        /// Hands ExpressionOperator.Addition to the base operator node.
        /// </summary>
        public AdditionNode() : base(ExpressionOperator.Addition) { }

        public override SPFieldType CalculateType(SPList list)
        {
            if (this.LeftNode != null)
            {
                SPFieldType leftValueType = this.LeftNode.CalculateType(list);
                if (this.RightNode != null)
                {
                    SPFieldType rightValueType = this.RightNode.CalculateType(list);
                    switch (leftValueType)
                    {
                        // An Integer left operand takes the right operand's type: Integer plus
                        // Integer gives Integer, and Integer plus Number gives Number.
                        case SPFieldType.Integer:
                            if (rightValueType == SPFieldType.Integer
                                || rightValueType == SPFieldType.Number)
                            {
                                return rightValueType;
                            }
                            else
                            {
                                throw new TypeNotMatchException(this);
                            }
                        case SPFieldType.Number:
                            if (rightValueType == SPFieldType.Integer
                                || rightValueType == SPFieldType.Number)
                            {
                                return SPFieldType.Number;
                            }
                            else
                            {
                                throw new TypeNotMatchException(this);
                            }
                        // A Text left operand accepts a right operand of any type, and the result
                        // is Text.
                        case SPFieldType.Text:
                            return SPFieldType.Text;
                        // Any other left type throws, for example a DateTime left operand, even
                        // when the right operand is Text.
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
                // Unary plus: the result keeps the right operand's numeric type, and non-numeric
                // types throw.
                if (this.RightNode != null)
                {
                    SPFieldType rightValueType = this.RightNode.CalculateType(list);
                    if (rightValueType == SPFieldType.Integer
                        || rightValueType == SPFieldType.Number)
                    {
                        return rightValueType;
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
            // Types are derived again from the item's parent list on every call. A tree that
            // passes CalculateType for one list can therefore still throw here for another.
            SPList list = item.ParentList;
            
            if (this.LeftNode != null)
            {
                SPFieldType leftValueType = this.LeftNode.CalculateType(list);
                if (this.RightNode != null)
                {
                    SPFieldType rightValueType = this.RightNode.CalculateType(list);
                    switch (leftValueType)
                    {
                        case SPFieldType.Integer:
                            if (rightValueType == SPFieldType.Integer)
                            {
                                // Both values go through Convert.ToInt32, so 2 + 3 returns the int
                                // 5.
                                return Convert.ToInt32(this.LeftNode.Calculate(item))
                                        + Convert.ToInt32(this.RightNode.Calculate(item));
                            }
                            else if (rightValueType == SPFieldType.Number)
                            {
                                // The int operand is widened to a double, so 2 + 1.5 returns 3.5.
                                return Convert.ToDouble(this.LeftNode.Calculate(item))
                                        + Convert.ToDouble(this.RightNode.Calculate(item));
                            }
                            else
                            {
                                throw new TypeNotMatchException(this);
                            }
                        case SPFieldType.Number:
                            if (rightValueType == SPFieldType.Integer
                                || rightValueType == SPFieldType.Number)
                            {
                                return Convert.ToDouble(this.LeftNode.Calculate(item))
                                        + Convert.ToDouble(this.RightNode.Calculate(item));
                            }
                            else
                            {
                                throw new TypeNotMatchException(this);
                            }
                        case SPFieldType.Text:
                            // Each side is converted with FieldUtility.GetSingleTextValue using
                            // its own field type. The two texts are joined with no separator.
                            return FieldUtility.GetSingleTextValue(item.Web, leftValueType, this.LeftNode.Calculate(item))
                                    + FieldUtility.GetSingleTextValue(item.Web, rightValueType, this.RightNode.Calculate(item));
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
                if (this.RightNode != null)
                {
                    SPFieldType rightValueType = this.RightNode.CalculateType(list);
                    if (rightValueType == SPFieldType.Integer
                        || rightValueType == SPFieldType.Number)
                    {
                        // Returns the right value exactly as computed, with no conversion.
                        return this.RightNode.Calculate(item);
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
