/*
 * Evaluates a one-parameter function that tells whether a field's value differs from its earlier
 * value. The single parameter must be an expression whose root node is a FieldNode. Calculate
 * reads that node's current value and its history value and compares them as strings.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    public class IsChangedFunction : FunctionNode
    {
        public override Microsoft.SharePoint.SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            if (Parameters.Count == 1)
            {
                Expression exp = Parameters[0];

                if (exp.RootNode is FieldNode)
                {
                    return SPFieldType.Boolean;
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
            if (Parameters.Count == 1)
            {
                Expression exp = Parameters[0];

                // Only a bare field reference qualifies; an expression built on a field, whose
                // root is an operator or a function, is rejected.
                if (exp.RootNode is FieldNode)
                {
                    FieldNode field = exp.RootNode as FieldNode;
                    string valueCurrent = Convert.ToString(field.Calculate(item));
                    string valueOld = Convert.ToString(field.CalculateHistory(item));

                    // Convert.ToString turns null into an empty string, so a null old value and an
                    // empty current value count as unchanged; the comparison is ordinal and
                    // case-sensitive.
                    if (!string.Equals(valueCurrent, valueOld))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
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
