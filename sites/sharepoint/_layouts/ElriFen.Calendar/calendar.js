/* Calendar Rollup (009): the calendar view's client side as far as the print and PDF pages need it. The server draws
   the grid (cells carry their day as date="yyyy-MM-dd") and sends the events in the hidden data panel
   (class defaultEvents, attribute data: the item list in an extra pair of braces); this lays each event into the
   days it spans, with the class c<source id> that the source's colour styles (and the colours of a colour rule the event
   meets), in the cells the view scripts find. */
var SPB = window.SPB || {};
window.SPB = SPB;
SPB.calendarViews = SPB.calendarViews || {};

function SPB_RegisterCalendarView(id, context) {
    SPB.calendarViews[id] = context;
}

SPB.ParseCalendarDay = function (text) {
    // The items' dates are written in the invariant culture: MM/dd/yyyy HH:mm:ss.
    var m = /^(\d+)\/(\d+)\/(\d+)/.exec(text || '');
    return m ? new Date(Date.UTC(+m[3], +m[1] - 1, +m[2])) : null;
};

SPB.CalendarDayKey = function (day) {
    function two(n) { return (n < 10 ? '0' : '') + n; }
    return day.getUTCFullYear() + '-' + two(day.getUTCMonth() + 1) + '-' + two(day.getUTCDate());
};

// Each view script (calendar-monthview.js, -weekview, -dayview) adds a function that finds the cells of its view's
// grid that hold a day's events (date="yyyy-MM-dd"), given the root and the view's day when it is known.
SPB.calendarViewCells = SPB.calendarViewCells || [];

SPB.RenderCalendarView = function (id, selectedDay) {
    var root = document.getElementById(id);
    if (!root) return;
    var panel = root.querySelector('.defaultEvents');
    var data = panel ? panel.getAttribute('data') : null;
    if (!data || data.charAt(0) !== '{') return;
    var items;
    try {
        items = JSON.parse(data.substring(1, data.length - 1));
    } catch (e) {
        return;
    }
    var cells = [];
    for (var v = 0; v < SPB.calendarViewCells.length && cells.length === 0; v++) cells = SPB.calendarViewCells[v](root, selectedDay);
    var byDay = {};
    for (var c = 0; c < cells.length; c++) byDay[cells[c].getAttribute('date')] = cells[c];
    // The sources the toolbar's calendars menu shows (calendarwebpart.js); the others' events are left out.
    var showing = SPB.spbCalendars && SPB.spbCalendars[id] && SPB.spbCalendars[id].showingAccessors;
    for (var i = 0; i < items.length; i++) {
        var item = items[i];
        if (showing && !showing[item.CalendarAccessorId]) continue;
        var start = SPB.ParseCalendarDay(item.StartDate), end = SPB.ParseCalendarDay(item.EndDate) || start;
        if (!start) continue;
        for (var day = start; day <= end; day = new Date(day.getTime() + 86400000)) {
            var cell = byDay[SPB.CalendarDayKey(day)];
            if (!cell) continue;
            var box = document.createElement('div');
            box.className = 'ms-acal-item etb c' + item.CalendarAccessorId;
            box.calendarItem = item; // read by tooltip.js
            var text = document.createElement('div');
            text.className = 'ms-acal-mdiv';
            text.appendChild(document.createTextNode((item.IsAllDayEvent ? '' : (item.StartTime ? item.StartTime + ' ' : '')) + item.Title));
            box.appendChild(text);
            // A colour rule of the source that the event meets gives its own colours.
            if (item.BackgroundColor) box.style.backgroundColor = item.BackgroundColor;
            if (item.ForegroundColor) text.style.color = item.ForegroundColor;
            cell.appendChild(box);
        }
    }
};
