/* Calendar Rollup (009): the web part's client side as far as the print and PDF pages need it: the web parts'
   registration, and RenderCalendar, which draws each registered web part's view and then marks the rollup
   (class spb-calendarrollup) render="finsh", the sign the PDF export waits for before it takes the picture. */
var SPB = window.SPB || {};
window.SPB = SPB;
SPB.calendarWebParts = SPB.calendarWebParts || [];

function SPB_RegisterCalendarWebPart(id, options) {
    SPB.calendarWebParts.push({ id: id, options: options });
}

function RenderCalendar(isPrinting, delayLoad) {
    for (var i = 0; i < SPB.calendarWebParts.length; i++) {
        var options = SPB.calendarWebParts[i].options;
        if (SPB.RenderCalendarView) SPB.RenderCalendarView(options.calendarViewID || SPB.calendarWebParts[i].id);
    }
    var rollups = document.querySelectorAll('.spb-calendarrollup');
    for (var r = 0; r < rollups.length; r++) rollups[r].setAttribute('render', 'finsh');
}
