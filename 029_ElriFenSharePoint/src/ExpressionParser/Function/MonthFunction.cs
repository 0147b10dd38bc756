/*
 * A one-argument function node that takes a date-time expression and returns its month as an
 * integer. CalculateType and Calculate make the same checks, first on the node and then on the
 * parameter count and the argument's type. Either method raises an exception for a wrong argument
 * count or a non-date argument.
 */
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    public class MonthFunction : FunctionNode
    {
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            if (Parameters.Count == 1)
            {
                Expression param0 = Parameters[0];
                if (param0.CalculateType() == SPFieldType.DateTime)
                {
                    // The month is a number from 1 to 12, so the declared result type is Integer.
                    return SPFieldType.Integer;
                }
                else
                {
                    throw new ParameterTypeNotMatchException(this);
                }
            }
            // Reached when there are no parameters or more than one.
            throw new ParameterCountException(this);
        }

        public override object Calculate(SPListItem item)
        {
            CheckNode();

            if (Parameters.Count == 1)
            {
                Expression param0 = Parameters[0];
                if (param0.CalculateType() == SPFieldType.DateTime)
                {
                    // The argument's value is converted and only its month is kept, so a value in
                    // March yields 3.
                    return System.Convert.ToDateTime(param0.Calculate(item)).Month;
                }
                else
                {
                    throw new ParameterTypeNotMatchException(this);
                }
            }
            throw new ParameterCountException(this);
        }
    }
}
