/* Calendar Rollup (009): the week view. The events go under the heads of the week's days (td[evtid=day][date]);
   calendar.js lays them in. */
var SPB = window.SPB || {};
window.SPB = SPB;
SPB.calendarViewCells = SPB.calendarViewCells || [];

SPB.calendarViewCells.push(function (root) {
    return root.querySelectorAll('table.ms-acal-detail tr.ms-acal-week-top td[evtid=day][date]');
});
