/*
 * Implements a one-argument null test for the expression language. Its type is Boolean, and its
 * value is true when the argument evaluates to null or to text that is empty.
 */
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
	public class IsNullFunction : FunctionNode
	{
        public IsNullFunction(SPWeb currentWeb)
            : base(currentWeb)
		{
            NodeName = ExpressionFunction.IsNull.ToString();
		}
		

		public override SPFieldType CalculateType()
		{
            this.CheckNode();

            // Any other count, such as zero or two, is rejected with ParameterCountException
            // before a type is reported.
            if (Parameters.Count == 1)
            {
                return SPFieldType.Boolean;
            }
            else
            {
                throw new ParameterCountException(this);
            }

		}
		
		public override object Calculate()
		{
            this.CheckNode();

            if (Parameters.Count == 1)
            {
                var left = Parameters[0];
                var leftValue = left.Calculate();
                
                if (leftValue == null)
                {
                    return true;
                }

                else
                {
                    // Only an empty ToString result counts as null. The number 0 gives "0" and so
                    // false, and a string of one space also gives false.
                    return string.IsNullOrEmpty(leftValue.ToString());
                }
                
            }
            else
            {
                throw new ParameterCountException(this);
            }

		}

	}
}
