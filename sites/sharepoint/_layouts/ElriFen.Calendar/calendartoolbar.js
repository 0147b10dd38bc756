/* Calendar Rollup (009): the web part's toolbar. Its day, week, month and agenda links ask for that view of the
   toolbar's day through the web part's callback (viewChanged); the reply's view, caption and day are shown here. The
   previous and next buttons move the view by its month, week or day, the refresh button asks for it again and the
   date picker's day moves it there (moveToDate, the same callback). */
var SPB = window.SPB || {};
window.SPB = SPB;
SPB.toolBars = SPB.toolBars || {};

function SPB_RegisterToolBar(id, options) {
    var bar = SPB.toolBars[id] = {
        viewType: options.viewType,
        // The day shown: {year, month (from 0), day}.
        day: options.currentDay,
        changeView: function (viewType) {
            function two(n) { return (n < 10 ? '0' : '') + n; }
            options.viewChanged(viewType, bar.day.year + '-' + two(bar.day.month + 1) + '-' + two(bar.day.day));
        },
        showView: function (viewType, caption, day) {
            bar.viewType = viewType;
            bar.day = day;
            var label = document.getElementById(options.dateLabel);
            if (label) label.textContent = caption;
            if (options.dateSelector) {
                options.dateSelector.viewType = viewType;
                options.dateSelector.selectedDate = SPB.CalendarDayKey(new Date(Date.UTC(day.year, day.month, day.day)));
            }
        },
        // The previous or next month, week or day of the view shown (the agenda's by its mode); by 0, the same day again.
        step: function (by) {
            var t = SPB.CalendarViewType, d = new Date(Date.UTC(bar.day.year, bar.day.month, bar.day.day));
            if (bar.viewType === t.day || bar.viewType === t.agendaday) d.setUTCDate(d.getUTCDate() + by);
            else if (bar.viewType === t.week || bar.viewType === t.agendaweek) d.setUTCDate(d.getUTCDate() + 7 * by);
            else if (by) d = new Date(Date.UTC(bar.day.year, bar.day.month + by, 1));
            options.moveToDate(bar.viewType, SPB.CalendarDayKey(d));
        }
    };
    // The date picker's day moves the view to it (the C#'s DatePicker.DateChanged = MoveToDate).
    if (options.dateSelector) options.dateSelector.dateChanged = function (day) {
        options.moveToDate(bar.viewType, day);
    };
    var buttons = [[options.prevItemButton, -1], [options.nextItemButton, 1], [options.refreshButton, 0]];
    for (var b = 0; b < buttons.length; b++) {
        var button = document.getElementById(buttons[b][0]);
        if (button) button.onclick = (function (by) {
            return function () {
                bar.step(by);
                return false;
            };
        })(buttons[b][1]);
    }
    for (var i = 0; i < options.viewSelector.length; i++) {
        var link = document.getElementById(options.viewSelector[i]);
        if (link) link.onclick = function () {
            bar.changeView(+this.getAttribute('vType'));
            return false;
        };
    }
}

// The toolbar's config and calendars buttons: show or hide their menu (the button's next sibling).
SPB.ShowMenu = function (menu) {
    if (menu) menu.style.display = menu.style.display === 'none' ? 'block' : 'none';
};
