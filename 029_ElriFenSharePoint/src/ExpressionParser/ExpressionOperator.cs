/*
 * Lists the expression operators, ordered as in C# operator precedence from unary negation down to
 * logical OR, with In placed just before LogicalAnd.
 */
namespace ElriFen.SharePoint.ExpressionParser
{
    /// <summary>
    /// 表达式运算符
    /// </summary>
    public enum ExpressionOperator
    {
        /// <summary>
        /// Starts at 1, so 0 names no operator; LogicalOr ends the sequence at 21.
        /// </summary>
        LogicalNegation = 1,
        BitwiseComplement,
        Multiplication,
        Division,
        Modulus,
        Addition,
        Subtraction,
        BitwiseShiftLeft,
        BitwiseShiftRight,
        LessThan,
        LessThanOrEqualTo,
        GreaterThan,
        GreaterThanOrEqualTo,
        EqualTo,
        NotEqualTo,
        BitwiseAnd,
        BitwiseExclusiveOr,
        BitwiseOr,
        In,
        LogicalAnd,
        LogicalOr
    }
}
