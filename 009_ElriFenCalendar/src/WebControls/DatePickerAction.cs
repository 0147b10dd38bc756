/*
 * Names the date picker interactions: show or hide, move to a date, click a day.
 */
namespace ElriFen.Calendar.WebControls
{
    public enum DatePickerAction
    {
        ShowOrHide = 0,
        MoveToDate = 1,
        ClickDay = 2,
    }
}
