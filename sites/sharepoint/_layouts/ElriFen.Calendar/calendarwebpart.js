/* Calendar Rollup (009): the web part's client side: the web parts' registration; on the web part's page, its view
   asked for through its callback once the page is loaded and drawn from the reply, the "add event" link (the web part's
   EventCreationMark) shown on the day or time slot under the pointer, which opens the event editor in the web part's
   editor container (renderEventEditor) whose Save sends saveEvent (each field's message shown, or on saveSucceed the
   editor closed and the view drawn again), and an event's delete, confirmed, sent as deleteEvent; and, for the print
   and PDF pages, RenderCalendar, which draws each registered web part's view and then marks the rollup (class
   spb-calendarrollup) render="finsh", the sign the PDF export waits for before it takes the picture. */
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
    var view = document.getElementById(options.calendarViewID), mark = document.getElementById(options.creationmark);
    if (!view || !mark || options.isPrinting) return;
    // The add link on the day (a day of the month, the head of a day: an all-day event) or the time slot (an hour or
    // half hour of the week or day view, its day the head of its column) under the pointer.
    function minutes(t) {
        return t.toISOString().substring(0, 16).replace('T', ' ');
    }
    view.addEventListener('mouseover', function (e) {
        var day = e.target.closest('[date]:not([evtid=week])') || e.target.querySelector(':scope > div[date]');
        var slot = e.target.closest('td[time]'), head = slot && slot.closest('table').rows[0].cells[slot.cellIndex];
        var date = slot ? head && head.getAttribute('date') : day && day.getAttribute('date');
        if (!date || !view.contains(slot || day)) return;
        var at = slot || view.querySelector('div[date="' + date + '"]') || day;
        if (mark.parentNode !== at) at.appendChild(mark);
        mark.style.display = '';
        var from = new Date(date + 'T00:00:00Z');
        if (slot) from.setUTCMinutes(60 * +slot.getAttribute('time') + (slot.parentNode.className === 'ms-acal-hour30' ? 30 : 0));
        mark.slot = slot ? [minutes(from), minutes(new Date(from.getTime() + 3600000)), false] : [minutes(from), minutes(from), true];
    });
    mark.querySelector('a[evtid=new_item]').onclick = function () {
        SPB.CallCalendarWebPart(options, ['renderEventEditor'].concat(mark.slot).join(','), 'renderEventEditor');
        return false;
    };
}

// The web part's callback (<web part client id>CallServer) with the form's current values (the editor's fields).
SPB.CallCalendarWebPart = function (options, arg, action) {
    __theFormPostData = '';
    __theFormPostCollection = new Array();
    WebForm_InitCallback();
    window[options.context.ID + 'CallServer'](arg, { action: action, options: options });
};

// An event's delete (calendar.js), after its confirmation: deleteEvent,<event id>,<source id>.
SPB.DeleteCalendarEvent = function (options, item) {
    if (confirm(SPB.resources.deleteEventConfirm)) SPB.CallCalendarWebPart(options, 'deleteEvent,' + item.ID + ',' + item.CalendarAccessorId, 'deleteEvent');
};

SPB.ShowUpdateViewNotify = function () {
    document.body.style.cursor = 'progress';
};

// The replies to the web part's callbacks. renderEventEditor: the editor, put in the editor's container (its closer
// hides it, its Save sends saveEvent); saveEvent: saveSucceed (the editor closed and the view asked for again) or each
// field's message (key=$=message=$=...) shown in the message row under its field; deleteEvent: nothing (the view asked for
// again); the view (ChangeDate): date=$=view markup=$=view type=$=caption=$=year=$=month (from 0)=$=day, whose markup
// replaces the view (context.calendarPnl) and whose events are laid in. Each may answer error=<message>.
function SPB_CalendarWebPart_ReceiveServerData(arg, context) {
    document.body.style.cursor = '';
    if (!context) return;
    if (arg && arg.indexOf('error=') === 0) {
        alert(arg.substring(6));
        return;
    }
    var options = context.options, editor = options && document.getElementById(options.creatorContainer);
    if (context.action === 'renderEventEditor') {
        editor.innerHTML = arg;
        editor.style.display = 'block';
        var closer = editor.querySelector('.editorCloser'), save = editor.querySelector('input[type=submit]');
        if (closer) closer.onclick = function () {
            editor.style.display = 'none';
        };
        if (save) save.onclick = function () {
            SPB.CallCalendarWebPart(options, 'saveEvent', 'saveEvent');
            return false;
        };
        editor.scrollIntoView();
        return;
    }
    if (context.action === 'saveEvent' && arg !== 'saveSucceed') {
        var rows = editor.querySelectorAll('tr.ErrorMessageRow'), under = { title: 0, starttime: 1, endtime: 2, time: 2 };
        for (var r = 0; r < rows.length; r++) rows[r].style.display = 'none';
        var messages = (arg || '').split('=$=');
        for (var m = 0; m + 1 < messages.length; m += 2) {
            var row = rows[under[messages[m]]];
            if (!row) continue;
            row.cells[1].textContent = messages[m + 1];
            row.style.display = '';
        }
        return;
    }
    if (context.action === 'saveEvent' || context.action === 'deleteEvent') {
        editor.style.display = 'none';
        // After this reply is done with: a callback started inside another's reply upsets WebForm's list of callbacks.
        setTimeout(function () {
            SPB.toolBars[options.toolbarID].step(0);
        }, 0);
        return;
    }
    if (!arg || context.action !== 'ChangeDate') return;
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
