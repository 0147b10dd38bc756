/*
 * Implements a three-argument conditional for the expression tree: a Boolean condition, then the
 * value for true and the value for false. CalculateType decides the result type from both branch
 * types. Calculate evaluates the condition against a list item, then evaluates only the chosen
 * branch and converts it to text when either branch is Text. Count and type errors raise
 * ParameterCountException and ParameterTypeNotMatchException.
 */
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using ElriFen.SharePoint;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    public class IfFunction : FunctionNode
    {
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            if (Parameters.Count == 3)
            {
                Expression condition = Parameters[0];
                SPFieldType conditionType = condition.CalculateType();

                Expression expressionA = Parameters[1];
                SPFieldType expressionAType = expressionA.CalculateType();

                Expression expressionB = Parameters[2];
                SPFieldType expressionBType = expressionB.CalculateType();

                // A non-Boolean condition is rejected before the branches are compared.
                if (conditionType == SPFieldType.Boolean)
                {
                    // Identical branch types give that type. Otherwise only Text paired with User
                    // or Lookup, in either order, is accepted and yields Text, so Text with
                    // Number, for instance, throws.
                    if (expressionAType == expressionBType)
                    {
                        return expressionAType;
                    }
                    else if (expressionAType == SPFieldType.Text)
                    {
                        if (expressionBType == SPFieldType.User
                            || expressionBType == SPFieldType.Lookup)
                        {
                            return SPFieldType.Text;
                        }
                    }
                    else if (expressionBType == SPFieldType.Text)
                    {
                        if (expressionAType == SPFieldType.User
                            || expressionAType == SPFieldType.Lookup)
                        {
                            return SPFieldType.Text;
                        }
                    }

                    throw new ParameterTypeNotMatchException(this);
                }
                else
                {
                    throw new ParameterTypeNotMatchException(this);
                }
            }
            else
            {
                throw new ParameterCountException(this);
            }
        }

        public override object Calculate(SPListItem item)
        {
            CheckNode();

            // Calculate repeats the count and condition checks but not the branch compatibility
            // test, so branch types that CalculateType rejects are returned here as raw values.
            if (Parameters.Count == 3)
            {
                Expression condition = Parameters[0];
                SPFieldType conditionType = condition.CalculateType();

                Expression expressionA = Parameters[1];
                SPFieldType expressionAType = expressionA.CalculateType();

                Expression expressionB = Parameters[2];
                SPFieldType expressionBType = expressionB.CalculateType();

                if (conditionType == SPFieldType.Boolean)
                {
                    // Both branch types are computed up front, but only the chosen branch
                    // expression is evaluated.
                    if (System.Convert.ToBoolean(condition.Calculate(item)) == true)
                    {
                        object resultA = expressionA.Calculate(item);
                        if (expressionAType == SPFieldType.Text
                           || expressionBType == SPFieldType.Text)
                        {
                            // The result is converted using its own branch type. Example: with a
                            // User field as the true branch and a Text expression as the false
                            // branch, a true condition returns the user's single text value, which
                            // matches the Text type reported by CalculateType.
                            return FieldUtility.GetSingleTextValue(item.Web, expressionAType, resultA);
                        }
                        else
                        {
                            return resultA;
                        }
                    }
                    else
                    {
                        object resultB = expressionB.Calculate(item);
                        if (expressionAType == SPFieldType.Text
                            || expressionBType == SPFieldType.Text)
                        {
                            return FieldUtility.GetSingleTextValue(item.Web, expressionBType, resultB);
                        }
                        else
                        {
                            return resultB;
                        }
                    }
                }
                else
                {
                    throw new ParameterTypeNotMatchException(this);
                }
            }
            else
            {
                throw new ParameterCountException(this);
            }
        }

    }
}
