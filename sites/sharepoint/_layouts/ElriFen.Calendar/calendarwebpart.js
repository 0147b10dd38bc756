/* Calendar Rollup (009): the web part's client side: the web parts' registration; on the web part's page, its view
   asked for through its callback once the page is loaded and drawn from the reply; and, for the print and PDF pages,
   RenderCalendar, which draws each registered web part's view and then marks the rollup (class spb-calendarrollup)
   render="finsh", the sign the PDF export waits for before it takes the picture. */
var SPB = window.SPB || {};
window.SPB = SPB;
SPB.calendarWebParts = SPB.calendarWebParts || [];

SPB.spbCalendars = SPB.spbCalendars || {};

function SPB_RegisterCalendarWebPart(id, options) {
    SPB.calendarWebParts.push({ id: id, options: options });
    // The sources the view shows, whose ids the web part's callback sends: the enabled ones.
    var showing = {}, profiles = (options.context && options.context.AccessorProfiles) || [];
    for (var i = 0; i < profiles.length; i++) if (profiles[i].Enabled) showing[profiles[i].ID] = true;
    SPB.spbCalendars[options.calendarViewID || id] = { options: options, showingAccessors: showing };
    // A web part drawn without its events (delayLoad) asks for its view through its toolbar once the page is loaded.
    if (options.delayLoad) window.addEventListener('load', function () {
        var bar = SPB.toolBars && SPB.toolBars[options.toolbarID];
        if (bar) bar.changeView(bar.viewType);
    });
}

SPB.ShowUpdateViewNotify = function () {
    document.body.style.cursor = 'progress';
};

// The reply to the web part's view callback: date=$=view markup=$=view type=$=caption=$=year=$=month (from 0)=$=day,
// or error=<message>. The markup replaces the view (context.calendarPnl) and the view's events are laid in.
function SPB_CalendarWebPart_ReceiveServerData(arg, context) {
    document.body.style.cursor = '';
    if (!arg || !context || context.action !== 'ChangeDate') return;
    if (arg.indexOf('error=') === 0) {
        alert(arg.substring(6));
        return;
    }
    var parts = arg.split('=$=');
    var day = { year: +parts[4], month: +parts[5], day: +parts[6] };
    document.getElementById(context.calendarPnl).innerHTML = parts[1];
    SPB.RenderCalendarView(context.calendarPnl, new Date(Date.UTC(day.year, day.month, day.day)));
    for (var i = 0; i < SPB.calendarWebParts.length; i++) {
        var options = SPB.calendarWebParts[i].options;
        var bar = options.calendarViewID === context.calendarPnl && SPB.toolBars && SPB.toolBars[options.toolbarID];
        if (bar) bar.showView(+parts[2], parts[3], day);
    }
}

function RenderCalendar(isPrinting, delayLoad) {
    for (var i = 0; i < SPB.calendarWebParts.length; i++) {
        var options = SPB.calendarWebParts[i].options;
        // The print and PDF pages give the view's day (calendarCurrentDate, yyyy-MM-dd): the day view lays its events under it.
        var m = /^(\d+)-(\d+)-(\d+)/.exec(options.calendarCurrentDate || '');
        var day = m ? new Date(Date.UTC(+m[1], +m[2] - 1, +m[3])) : undefined;
        if (SPB.RenderCalendarView) SPB.RenderCalendarView(options.calendarViewID || SPB.calendarWebParts[i].id, day);
    }
    var rollups = document.querySelectorAll('.spb-calendarrollup');
    for (var r = 0; r < rollups.length; r++) rollups[r].setAttribute('render', 'finsh');
}
