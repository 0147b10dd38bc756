/* Calendar Rollup (009): the agenda view. The server writes its list with the events; its mode buttons (by month,
   week or day) keep the mode in the cookie AgendaViewMode, which the server reads, and ask for the agenda again;
   an event's title opens the event's page. */
var SPB = window.SPB || {};
window.SPB = SPB;
SPB.CalendarRollup = SPB.CalendarRollup || {};
SPB.CalendarRollup.AgendaView = SPB.CalendarRollup.AgendaView || function () { };

// The web part whose calendar view is the element given (the view's id is a global name for it).
SPB.CalendarWebPartOf = function (calendar) {
    for (var i = 0; i < SPB.calendarWebParts.length; i++) {
        var options = SPB.calendarWebParts[i].options;
        if (options.calendarViewID === calendar.id) return options;
    }
    return null;
};

SPB.CalendarRollup.AgendaView.prototype.radioButtonListClick = function (list, calendar) {
    var chosen = window.event && window.event.target;
    if (!chosen || chosen.tagName !== 'INPUT') return;
    document.cookie = 'AgendaViewMode=' + chosen.value + '; path=/';
    var options = SPB.CalendarWebPartOf(calendar);
    var bar = options && SPB.toolBars && SPB.toolBars[options.toolbarID];
    if (bar) bar.changeView(SPB.CalendarViewType.agenda);
};

function SPB_AgenderShowItem(calendar, id, accessorId) {
    var options = SPB.CalendarWebPartOf(calendar);
    var url = options && SPB.CalendarEventUrl(options.context.AccessorProfiles, accessorId, id, 'ViewItemUrl');
    if (url) window.location.href = url;
    return false;
}
