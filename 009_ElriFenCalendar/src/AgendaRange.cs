/*
 * Gives the agenda renderer a date range object that keeps the monthly range behaviour for a
 * selected date.
 */
namespace ElriFen.Calendar
{
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Utilities;
    using System.Runtime.CompilerServices;

    internal class AgendaRange : MonthlyRange
    {
        public AgendaRange(DateOptions dateOpt, SimpleDate selectedDate) : base(dateOpt, selectedDate)
        {
        }
    }
}
