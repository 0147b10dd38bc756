/*
 * Lists the functions that expression text can call, from arithmetic and date arithmetic to
 * string, conversion, condition and people functions.
 */
namespace ElriFen.SharePoint.ExpressionParser
{
    /// <summary>
    /// 表达式函数类型.
    /// </summary>
    public enum ExpressionFunction
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no function; the rest follow in
        /// order up to IsNull at 25.
        /// </summary>
        Abs = 1,
        AddDays,
        AddHours,
        AddMonths,
        AddYears,
        Day,
        DiffDays,
        DiffHours,
        GetDate,
        GetTime,
        Hour,
        If,
        IndexOf,
        IsChanged,
        Month,
        SubString,
        ToDateTime,
        ToInt,
        ToLower,
        ToNumber,
        ToUpper,
        ToPeople,
        Weekday,
        Year,
        IsNull
    }
}
