/* Calendar Rollup (009): the events' tooltip. Over an event of a web part's view (laid in by calendar.js) it shows the
   event's shown fields (ViewFields: the source's columns, as the server gives them), where the web part's basic setting
   ShowTooltip is on; it goes when the pointer leaves the event. */
var SPB = window.SPB || {};
window.SPB = SPB;

(function () {
    var tip = null;

    function eventBox(node) {
        for (; node && node.nodeType === 1; node = node.parentNode) if (node.calendarItem) return node;
        return null;
    }

    function showsTooltip(box) {
        var parts = SPB.calendarWebParts || [];
        for (var i = 0; i < parts.length; i++) {
            var options = parts[i].options, view = document.getElementById(options.calendarViewID || parts[i].id);
            if (view && view.contains(box)) return !options.basicSetting || options.basicSetting.ShowTooltip !== false;
        }
        return true;
    }

    function show(box, e) {
        var fields = box.calendarItem.ViewFields || { Title: box.calendarItem.Title };
        tip = document.createElement('div');
        tip.className = 'spb-tooltip';
        tip.style.cssText = 'position:absolute;z-index:999999;background:#ffffe1;border:1px solid #999;padding:4px 6px;font-size:11px;';
        var table = document.createElement('table');
        for (var name in fields) {
            var row = table.insertRow(-1);
            var head = row.insertCell(-1), value = row.insertCell(-1);
            head.style.fontWeight = 'bold';
            head.appendChild(document.createTextNode(name + ':'));
            value.appendChild(document.createTextNode(fields[name] == null ? '' : fields[name]));
        }
        tip.appendChild(table);
        tip.style.left = (e.pageX + 12) + 'px';
        tip.style.top = (e.pageY + 12) + 'px';
        document.body.appendChild(tip);
    }

    function hide() {
        if (tip && tip.parentNode) tip.parentNode.removeChild(tip);
        tip = null;
    }

    document.addEventListener('mouseover', function (e) {
        var box = eventBox(e.target);
        if (!box || (tip && tip.box === box)) return;
        hide();
        if (showsTooltip(box)) {
            show(box, e);
            tip.box = box;
        }
    });
    document.addEventListener('mouseout', function (e) {
        var box = eventBox(e.target);
        if (box && !box.contains(e.relatedTarget)) hide();
    });
})();
