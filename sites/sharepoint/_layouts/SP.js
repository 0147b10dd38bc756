// Stands in for SharePoint's SP.js: the status bar under the ribbon (SP.UI.Status) and the notices at the top right
// (SP.UI.Notify), each showing its text.
(function () {
    if (window.SP && SP.UI && SP.UI.Status) return; // loaded already
    window.SP = window.SP || {};
    SP.UI = SP.UI || {};

    var next = 0;
    function area(id, css) {
        var element = document.getElementById(id);
        if (!element) {
            element = document.createElement("div");
            element.id = id;
            element.style.cssText = css;
            document.body.insertBefore(element, document.body.firstChild);
        }
        return element;
    }

    var colors = { red: "#f5d6d6", yellow: "#fff1c4", green: "#dff0d8", blue: "#dde8f3" };
    SP.UI.Status = {
        // A status line (title in bold, then the HTML), first or last in the bar; answers its id.
        addStatus: function (title, html, atBegin) {
            var bar = area("pageStatusBar", "");
            var line = document.createElement("div");
            line.id = "status_" + (++next);
            line.className = "ms-status-status";
            line.style.cssText = "padding:4px 8px;background:" + colors.yellow;
            line.innerHTML = (title ? "<b>" + title + "</b> " : "") + (html || "");
            if (atBegin && bar.firstChild) bar.insertBefore(line, bar.firstChild);
            else bar.appendChild(line);
            return line.id;
        },
        setStatusPriColor: function (id, color) {
            var line = document.getElementById(id);
            if (line) line.style.background = colors[color] || color;
        },
        removeStatus: function (id) {
            var line = document.getElementById(id);
            if (line) line.parentNode.removeChild(line);
        }
    };

    SP.UI.Notify = {
        // A notice (HTML); unless sticky it goes after five seconds. Answers its id.
        addNotification: function (html, sticky) {
            var box = area("notificationArea", "position:fixed;top:8px;right:8px;z-index:2000");
            var notice = document.createElement("div");
            notice.id = "notify_" + (++next);
            notice.className = "ms-notificationArea-notification";
            notice.style.cssText = "margin-bottom:4px;padding:6px 10px;background:#fff;border:1px solid #999";
            notice.innerHTML = html;
            box.appendChild(notice);
            if (!sticky) setTimeout(function () { SP.UI.Notify.removeNotification(notice.id); }, 5000);
            return notice.id;
        },
        removeNotification: function (id) {
            var notice = document.getElementById(id);
            if (notice) notice.parentNode.removeChild(notice);
        }
    };

    if (window.NotifyScriptLoadedAndExecuteWaitingJobs) NotifyScriptLoadedAndExecuteWaitingJobs("sp.js");
})();
