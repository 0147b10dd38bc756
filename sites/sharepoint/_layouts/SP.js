// Stands in for SharePoint's SP.js: the status bar under the ribbon (SP.UI.Status), the notices at the top right
// (SP.UI.Notify), each showing its text, and the selected items of the page's list view (SP.ListOperation.Selection:
// the ticked item check boxes of the host's list view), and the client side of the MoreColorsPicker control
// (SP.Application.UI.MoreColorsPicker: a colour chosen or typed goes to set_colorValue).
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

    function ticked() {
        return document.querySelectorAll("table.ms-listviewtable input.s4-itm-cbx:checked");
    }
    SP.ListOperation = {
        Selection: {
            // The ticked items: [{ id, fsObjType }].
            getSelectedItems: function () {
                var items = [], boxes = ticked();
                for (var i = 0; i < boxes.length; i++)
                    items.push({ id: parseInt(boxes[i].value, 10), fsObjType: parseInt(boxes[i].getAttribute("data-fsobjtype"), 10) });
                return items;
            },
            // The list of the ticked items, else the page's list.
            getSelectedList: function () {
                var boxes = ticked();
                if (boxes.length) return boxes[0].closest("table.ms-listviewtable").getAttribute("data-list");
                return window._spPageContextInfo ? _spPageContextInfo.pageListId : null;
            }
        }
    };

    SP.Application = SP.Application || {};
    SP.Application.UI = SP.Application.UI || {};
    SP.Application.UI.MoreColorsPicker = function (chooser, box) {
        var picker = this;
        this.box = box;
        chooser.addEventListener("input", function () { picker.set_colorValue(chooser.value); });
        box.addEventListener("change", function () { picker.set_colorValue(box.value); });
    };
    // The chosen colour: into the value box and the new colour's swatch.
    SP.Application.UI.MoreColorsPicker.prototype.set_colorValue = function (value) {
        this.box.value = value;
        var swatch = document.querySelector("div.new");
        if (swatch) swatch.style.backgroundColor = value;
    };

    // The dialogs' script comes with it, as SharePoint loads it on demand, on pages that include SP.js alone.
    if (!SP.UI.ModalDialog) {
        var dialogs = document.currentScript.src.replace(/[^\/]*$/, "sp.ui.dialog.js");
        if (document.readyState === "loading") document.write("<script type=\"text/javascript\" src=\"" + dialogs + "\"></" + "script>");
        else document.head.appendChild(document.createElement("script")).src = dialogs;
    }

    if (window.NotifyScriptLoadedAndExecuteWaitingJobs) NotifyScriptLoadedAndExecuteWaitingJobs("sp.js");
})();
