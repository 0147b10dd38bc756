/* Calendar Rollup (009): the web part's toolbar. Its day, week, month and agenda links ask for that view of the
   toolbar's day through the web part's callback (viewChanged); the reply's view, caption and day are shown here. */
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
        }
    };
    for (var i = 0; i < options.viewSelector.length; i++) {
        var link = document.getElementById(options.viewSelector[i]);
        if (link) link.onclick = function () {
            bar.changeView(+this.getAttribute('vType'));
            return false;
        };
    }
}
