/*
 * Classifies field values for filtering, from dates and numbers to users, recurrence and all-day
 * flags.
 */
namespace ElriFen.Calendar.Model
{
    public enum FilterFieldType
    {
        DateTime = 0,
        DateOnly = 1,
        Number = 2,
        Text = 3,
        Boolean = 4,
        RichText = 5,
        User = 6,
        Recurrence = 7,
        AllDayEvent = 8
    }
}
