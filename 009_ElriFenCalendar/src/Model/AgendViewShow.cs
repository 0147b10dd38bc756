/*
 * Chooses the span an agenda view shows: month, week or day.
 */
namespace ElriFen.Calendar.Model
{
    public enum AgendViewShow
    {
        ByMonth = 0,
        ByWeek = 1,
        ByDay = 2
    }
}
