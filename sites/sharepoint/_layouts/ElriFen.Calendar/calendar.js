/* Calendar Rollup (009): the calendar view's client side. The server draws the grid (cells carry their day as
   date="yyyy-MM-dd") and sends the events in the hidden data panel (class defaultEvents, attribute data: the item list
   in an extra pair of braces); this lays each event into the days it spans, with the class c<source id> that the
   source's colour styles (and the colours of a colour rule the event meets), in the cells the view scripts find. On the
   web part's page an event's title opens its source's page for it (the source's ViewItemUrl), its edit and delete links
   (where the source lets the user) the source's edit page and the delete callback (calendarwebpart.js), and a month day
   with more events than it shows gives the rest behind its "more items" link. */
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

// The page of a source's event: the source's page (urlName: ViewItemUrl or EditItemUrl) for the event's id.
SPB.CalendarEventUrl = function (profiles, accessorId, id, urlName) {
    for (var i = 0; i < profiles.length; i++) {
        var url = profiles[i][urlName];
        if (profiles[i].ID === accessorId && url) return url + (url.indexOf('?') < 0 ? '?' : '&') + 'ID=' + encodeURIComponent(id) + '&accessorId=' + accessorId;
    }
    return null;
};

// The events a month day shows before its "more items" link.
SPB.monthDayItems = 3;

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
    var calendar = SPB.spbCalendars && SPB.spbCalendars[id], showing = calendar && calendar.showingAccessors;
    var options = (calendar && calendar.options) || {}, profiles = (options.context && options.context.AccessorProfiles) || [];
    function link(box, text, onclick) {
        var a = document.createElement('a');
        a.href = 'javascript:;';
        a.className = 'spb-eventaction';
        a.appendChild(document.createTextNode(text));
        a.onclick = function () {
            onclick();
            return false;
        };
        box.appendChild(a);
    }
    function open(item, urlName) {
        var url = SPB.CalendarEventUrl(profiles, item.CalendarAccessorId, item.ID, urlName);
        if (url) window.location.href = url;
    }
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
            if (item.IsRecurrence) {
                var mark = document.createElement('span');
                mark.title = item.IsRecurrenceException ? SPB.resources.recurrenceExceTitle : SPB.resources.recurrenceTitle;
                mark.appendChild(document.createTextNode('\u21bb'));
                box.appendChild(mark);
            }
            if (!options.isPrinting) {
                text.onclick = open.bind(null, item, 'ViewItemUrl');
                var profile = profiles.filter(function (p) { return p.ID === item.CalendarAccessorId; })[0];
                if (profile && profile.ClientCanEdit && !item.ReadOnly) link(box, SPB.resources.editEvent, open.bind(null, item, 'EditItemUrl'));
                if (profile && profile.ClientCanDelete && !item.ReadOnly) link(box, SPB.resources.deleteEvent, SPB.DeleteCalendarEvent.bind(null, options, item));
            }
            // A colour rule of the source that the event meets gives its own colours.
            if (item.BackgroundColor) box.style.backgroundColor = item.BackgroundColor;
            if (item.ForegroundColor) text.style.color = item.ForegroundColor;
            cell.appendChild(box);
        }
    }
    // A month day with more events than it shows: the rest hidden behind its link (n more items), which shows them all
    // and then collapses them again (the basic setting ExpandAll shows them all at first).
    if (options.isPrinting || !root.querySelector('table.ms-acal-month')) return;
    for (var k = 0; k < cells.length; k++) {
        var boxes = cells[k].getElementsByClassName('ms-acal-item');
        if (boxes.length <= SPB.monthDayItems) continue;
        (function (cell, boxes, expanded) {
            var more = document.createElement('a'), hidden = boxes.length - SPB.monthDayItems;
            more.href = 'javascript:;';
            more.className = 'spb-moreitems';
            more.onclick = function () {
                expanded = !expanded;
                for (var b = SPB.monthDayItems; b < boxes.length; b++) boxes[b].style.display = expanded ? '' : 'none';
                more.textContent = expanded ? SPB.resources.collapseText
                    : hidden === 1 ? SPB.resources.moreItemSingle : SPB.resources.moreItemMulti.replace('{0}', hidden);
                return false;
            };
            cell.appendChild(more);
            more.onclick(); // from the other state to the first one
        })(cells[k], boxes, !(options.basicSetting && options.basicSetting.ExpandAll));
    }
};
