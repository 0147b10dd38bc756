/*
 * Lists comparison and relative date operators. FilterControl keys the client operator info by
 * these names and sends each value.
 */
namespace ElriFen.ListManagement.AdvancedFilter.Model
{
    using System;

    [Serializable]
    public enum Operator
    {
        Equal,
        Nequal,
        GreatThan,
        LessThan,
        Contains,
        Begins,
        Between,
        Last7Days,
        LastWeek,
        Last14Days,
        ThisMonth,
        Last30Days,
        LastMonth
    }
}
