/* Calendar Rollup (009): the day view. Its one head (th.ms-acal-day-top) carries no date; given the view's day, it
   takes that date, and calendar.js lays the day's events under it. */
var SPB = window.SPB || {};
window.SPB = SPB;
SPB.calendarViewCells = SPB.calendarViewCells || [];

SPB.calendarViewCells.push(function (root, day) {
    var head = root.querySelector('table.ms-acal-detail th.ms-acal-day-top');
    if (!head || !day) return [];
    head.setAttribute('date', SPB.CalendarDayKey(day));
    return [head];
});
