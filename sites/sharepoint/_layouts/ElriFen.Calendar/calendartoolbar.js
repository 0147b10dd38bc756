/* Calendar Rollup (009): the web part's toolbar. Its day, week, month and agenda links ask for that view of the
   toolbar's day through the web part's callback (viewChanged); the reply's view, caption and day are shown here. The
   previous and next buttons move the view by its month, week or day, the refresh button asks for it again and the
   date picker's day moves it there (moveToDate, the same callback); the menu's print and PDF entries open the print page
   and the PDF of the view shown, its filter entry the filter page (calendar-filter.js), and the calendars menu chooses the
   sources whose events are shown. */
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
    // The web part of this toolbar: its view's id and the sources it shows (calendarwebpart.js).
    function calendar() {
        for (var i = 0; i < SPB.calendarWebParts.length; i++) {
            var o = SPB.calendarWebParts[i].options;
            if (o.toolbarID === id) return SPB.spbCalendars[o.calendarViewID];
        }
        return null;
    }
    // The menu's print and PDF entries: the print page, and the PDF of the view, of the view shown with its sources.
    function pageUrl(page) {
        function two(n) { return (n < 10 ? '0' : '') + n; }
        var shown = calendar();
        return options.webUrl + '/_layouts/15/ElriFen.Calendar/' + page + '?crollupId=' + encodeURIComponent(options.webpartID) +
            '&crollupUrl=' + options.crollupUrl + '&viewType=' + bar.viewType +
            '&date=' + bar.day.year + '-' + two(bar.day.month + 1) + '-' + two(bar.day.day) +
            '&accessors=' + (shown ? Object.keys(shown.showingAccessors).join(',') : '');
    }
    var menu = document.getElementById(options.configMenuContainer);
    var print = menu && menu.querySelector('li.printoption'), pdf = menu && menu.querySelector('li.printpdfoption');
    if (print) print.onclick = function () {
        menu.style.display = 'none';
        window.open(pageUrl('PrintDialog.aspx'));
        return false;
    };
    if (pdf) pdf.onclick = function () {
        menu.style.display = 'none';
        var shown = calendar(), view = shown && document.getElementById(shown.options.calendarViewID);
        window.location.href = pageUrl('ExportPdf.aspx') + '&webpartWidth=' + (view ? view.offsetWidth : 900);
        return false;
    };
    // The calendars menu: a source's entry shows or hides its events, the first entry all of them; the view is asked for again.
    var sources = document.getElementById(options.filterPanel);
    var entries = sources ? sources.getElementsByTagName('li') : [];
    for (var e = 0; e < entries.length; e++) entries[e].onclick = function () {
        var shown = calendar();
        if (!shown) return false;
        var source = this.getAttribute('accessorID'), on = !this.querySelector('span.checked');
        for (var j = 0; j < entries.length; j++) {
            var other = entries[j].getAttribute('accessorID');
            if (source && other !== source && j > 0) continue;
            if (other) {
                if (on) shown.showingAccessors[other] = true;
                else delete shown.showingAccessors[other];
            }
        }
        for (var k = 0; k < entries.length; k++) {
            var each = entries[k].getAttribute('accessorID'), span = entries[k].querySelector('span');
            var checked = each ? !!shown.showingAccessors[each] : Object.keys(shown.showingAccessors).length === entries.length - 1;
            if (span) span.className = checked ? 'checked' : '';
        }
        bar.step(0);
        return false;
    };
    // The menu's filter entry: the filter page in SharePoint's dialog; its conditions applied, the view is asked for again.
    var filter = document.getElementById(options.calFilterButton);
    if (filter) filter.onclick = function () {
        menu.style.display = 'none';
        SP.UI.ModalDialog.showModalDialog({
            title: options.filterTitle,
            url: options.webUrl + '/_layouts/15/ElriFen.Calendar/CalendarFilterSettingPage.aspx?crollupId=' + encodeURIComponent(options.webpartID) +
                '&crollupUrl=' + options.crollupUrl,
            dialogReturnValueCallback: function (result) {
                if (result === SP.UI.DialogResult.OK) bar.step(0);
            }
        });
        return false;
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

// The toolbar's config and calendars buttons: show or hide their menu (the button's next sibling), the toolbar's other
// menu closed.
SPB.ShowMenu = function (menu) {
    if (!menu) return;
    var shown = menu.style.display !== 'none', bar = menu.closest('.spb-calendarrollup-toolbars');
    var menus = bar ? bar.querySelectorAll('.popup') : [menu];
    for (var i = 0; i < menus.length; i++) menus[i].style.display = 'none';
    menu.style.display = shown ? 'none' : 'block';
};
