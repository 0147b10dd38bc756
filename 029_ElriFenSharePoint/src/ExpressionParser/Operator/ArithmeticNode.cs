/*
 * Handles *, / and % between two numeric operands, both when inferring the result's SharePoint
 * field type and when computing a value for a list item; both methods apply the same typing rule.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.SharePoint.ExpressionParser.Operator
{
	public class ArithmeticNode : OperatorNode
	{
		public ArithmeticNode(ExpressionOperator op) : base(op)
		{
		}

		/// <summary>
		/// Both children must exist and be Integer or Number; the result is Integer only when both
		/// are, e.g. Integer * Number gives Number. A missing child throws NeedNodeException, and a
		/// non-numeric one throws TypeNotMatchException.
		/// </summary>
		public override SPFieldType CalculateType(SPList list)
		{
			if (LeftNode != null && RightNode != null)
			{
				SPFieldType leftType = LeftNode.CalculateType(list);
				SPFieldType rightType = RightNode.CalculateType(list);
				if (leftType == SPFieldType.Integer || leftType == SPFieldType.Number)
				{
					if (rightType == SPFieldType.Integer || rightType == SPFieldType.Number)
					{
						if (leftType == SPFieldType.Integer && rightType == SPFieldType.Integer)
						{
							return SPFieldType.Integer;
						}
                        return SPFieldType.Number;
					}
					throw new ExpressionException.TypeNotMatchException(this);
				}
				throw new ExpressionException.TypeNotMatchException(this);
			}
			throw new ExpressionException.NeedNodeException(this);
		}

		public override object Calculate(SPListItem item)
		{
			if (LeftNode != null && RightNode != null)
			{
			    // Types come from item.ParentList, and both values are computed before the type
			    // check, so a null item throws NullReferenceException and operand errors surface
			    // before any type error.
			    SPFieldType leftType = LeftNode.CalculateType(item.ParentList);
				SPFieldType rightType = RightNode.CalculateType(item.ParentList);
                object leftValue = LeftNode.Calculate(item);
				object rightValue = RightNode.Calculate(item);

				if (leftType == SPFieldType.Integer || leftType == SPFieldType.Number)
				{
					if (rightType == SPFieldType.Integer || rightType == SPFieldType.Number)
					{
						// Integer operands use Int32 arithmetic: 7 / 2 gives 3, 7 % 2 gives 1, and
						// a zero divisor throws DivideByZeroException. The double branch below
						// gives 3.5 for 7 / 2 and returns infinity or NaN for a zero divisor.
						if (leftType == SPFieldType.Integer && rightType == SPFieldType.Integer)
						{
							switch (Operator)
							{
								case ExpressionOperator.Multiplication:
									return Convert.ToInt32(leftValue) * Convert.ToInt32(rightValue);
								case ExpressionOperator.Division:
									return Convert.ToInt32(leftValue) / Convert.ToInt32(rightValue);
								case ExpressionOperator.Modulus:
									return Convert.ToInt32(leftValue) % Convert.ToInt32(rightValue);
								default:
									throw new InvalidOperationException();
							}
						}
						switch (Operator)
						{
							case ExpressionOperator.Multiplication:
								return Convert.ToDouble(leftValue) * Convert.ToDouble(rightValue);
							case ExpressionOperator.Division:
								return Convert.ToDouble(leftValue) / Convert.ToDouble(rightValue);
							case ExpressionOperator.Modulus:
								return Convert.ToDouble(leftValue) % Convert.ToDouble(rightValue);
							default:
								throw new InvalidOperationException();
						}
					}
					throw new ExpressionException.TypeNotMatchException(this);
				}
				throw new ExpressionException.TypeNotMatchException(this);
			}
			throw new ExpressionException.NeedNodeException(this);
		}
	}
}
