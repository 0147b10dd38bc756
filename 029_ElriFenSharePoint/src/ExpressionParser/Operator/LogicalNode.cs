using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Operator
{
    /// <summary>
    /// This node contains logical operations.
    /// </summary>
    public class LogicalNode : OperatorNode
    {
        #region constructor
        /// <summary>
        /// Constructor with expression operator that this kind of 
        /// node deal with.
        /// </summary>
        /// <param name="op">Operator</param>
        public LogicalNode(ExpressionOperator op)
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
        /// <returns>SPFieldType.Boolean</returns>
        /// <exception cref="NeedNodeException">This node has two child nodes.</exception>
        /// <exception cref="TypeNotMatchException">
        /// If the result of both node is not of type boolean will throw expection.
        /// </exception>
        public override SPFieldType CalculateType(SPList list)
        {
            // Both operands must be boolean. No conversion from numbers or text is attempted.
            if (this.LeftNode != null && this.RightNode != null)
            {
                SPFieldType leftType = this.LeftNode.CalculateType(list);
                SPFieldType rightType = this.RightNode.CalculateType(list);
                if (leftType == SPFieldType.Boolean && rightType == SPFieldType.Boolean)
                    return SPFieldType.Boolean;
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
        /// <param name="item"></param>
        /// <returns></returns>
        /// <exception cref="NeedNodeException">This node has two child nodes.</exception>
        /// <exception cref="TypeNotMatchException">
        /// If the result of both node is not of type boolean will throw expection.
        /// </exception>
        public override object Calculate(SPListItem item)
        {
            if (this.LeftNode != null && this.RightNode != null)
            {
                // Both child types are checked against the item's parent list before any value is
                // calculated.
                SPFieldType leftType = this.LeftNode.CalculateType(item.ParentList);
                SPFieldType rightType = this.RightNode.CalculateType(item.ParentList);
                if (leftType == SPFieldType.Boolean && rightType == SPFieldType.Boolean)
                {
                    // Both sides are always calculated before they are combined, so an error on
                    // the right still throws even when the left value alone decides the result.
                    object leftValue = this.LeftNode.Calculate(item);
                    object rightValue = this.RightNode.Calculate(item);

                    switch (this.Operator)
                    {
                        case ExpressionOperator.LogicalAnd:
                            return Convert.ToBoolean(leftValue) && Convert.ToBoolean(rightValue);
                        case ExpressionOperator.LogicalOr:
                            return Convert.ToBoolean(leftValue) || Convert.ToBoolean(rightValue);
                        default:
                            throw new System.InvalidOperationException();
                    }
                }
                else
                    throw new TypeNotMatchException(this);
            }
            else
                throw new NeedNodeException(this);
        }



        /// <summary>
        /// Creates CAML (Collaborative Application Markup Language) query that will be used to filter lists to fetch items.
        /// </summary>
        /// <param name="externalList">The external list used for the lookup-expression.</param>
        /// <param name="currentList">The current list from which the expression comes from.</param>
        /// <param name="currentItem">The current item that is used in the calculation. (May be null)</param>
        /// <returns></returns>
        /// <exception cref="NeedNodeException">This node has two child nodes.</exception>
        /// <exception cref="ConstantResultException">The result is just a boolean constant.</exception>
        public override string MakeCamlQueryString(SPList externalList, SPList currentList, SPListItem currentItem)
        {
            string camlLeft = null;
            string camlRight = null;

            #region Left
            // A side that reduces to a constant is dropped when it cannot change the result, e.g.
            // true under AND or false under OR, and the other side becomes the whole query. A
            // deciding constant, false under AND or true under OR, is rethrown so the parent
            // treats this whole node as constant.
            try
            {
                camlLeft = this.LeftNode.MakeCamlQueryString(externalList, currentList, currentItem);
            }
            catch (ConstantResultException ex)
            {
                if ((this.Operator == ExpressionOperator.LogicalAnd && !ex.BoolResult) ||
                    (this.Operator == ExpressionOperator.LogicalOr && ex.BoolResult))
                    throw;
            }
            #endregion

            #region Right
            try
            {
                camlRight = this.RightNode.MakeCamlQueryString(externalList, currentList, currentItem);
            }
            catch (ConstantResultException ex)
            {
                if ((this.Operator == ExpressionOperator.LogicalAnd && !ex.BoolResult) ||
                    (this.Operator == ExpressionOperator.LogicalOr && ex.BoolResult))
                    throw;
            }
            #endregion

            if (!string.IsNullOrEmpty(camlLeft) && !string.IsNullOrEmpty(camlRight))
            {
                // The template receives both child queries concatenated as its single format
                // argument.
                string template = GetOperatorCamlTemplate(this.Operator);
                return string.Format(template, camlLeft + camlRight);
            }
            else if (!string.IsNullOrEmpty(camlLeft))
                return camlLeft;
            else if (!string.IsNullOrEmpty(camlRight))
                return camlRight;
            else
                throw new ConstantResultException(this.Operator == ExpressionOperator.LogicalAnd);
        }

        /// <summary>
        /// The argument order here is current list first, unlike MakeCamlQueryString, which takes
        /// the external list first.
        /// </summary>
        public override void TestMakeCamlQuery(SPList currentList, SPList externalList, bool containCurrentFields)
        {
            this.LeftNode.TestMakeCamlQuery(currentList, externalList, containCurrentFields);
            this.RightNode.TestMakeCamlQuery(currentList, externalList, containCurrentFields);
        }

        #endregion
    }
}
