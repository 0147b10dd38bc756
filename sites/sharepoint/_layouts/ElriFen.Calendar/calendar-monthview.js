/* Calendar Rollup (009): the month view. Its grid has a row of item cells under each week's day numbers
   (div[date]); calendar.js lays each day's events into them. */
var SPB = window.SPB || {};
window.SPB = SPB;
SPB.calendarViewCells = SPB.calendarViewCells || [];

SPB.calendarViewCells.push(function (root) {
    return root.querySelectorAll('table.ms-acal-month div[date]');
});
