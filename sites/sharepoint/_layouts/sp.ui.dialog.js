// Stands in for SharePoint's sp.ui.dialog.js: SP.UI.ModalDialog.showModalDialog opens the options' url in a framed
// dialog over the page, with IsDlg=1 added to its query as SharePoint's dialog does (the page's IsDialogMode); the
// dialog page closes it through its frame (window.frameElement.commitPopup(value): OK, cancelPopUp(): Cancel,
// commonModalDialogClose(result, value)) or SP.UI.ModalDialog.commonModalDialogClose, and the result and value go to
// the options' dialogReturnValueCallback. SP.UI.DialogResult names the results; SP.UI.ModalDialog.get_childDialog
// answers the dialog on top (its title set by set_title) and RefreshPage, a callback, reloads the page after OK.
(function () {
    if (window.SP && SP.UI && SP.UI.ModalDialog) return; // loaded already
    window.SP = window.SP || {};
    SP.UI = SP.UI || {};

    SP.UI.DialogResult = { invalid: -1, cancel: 0, OK: 1 };

    // The dialogs open over the top window, as SharePoint's do; its list holds them, the last one on top.
    function host() {
        try {
            if (window.top.document) return window.top;
        } catch (e) {
        }
        return window;
    }

    function open(options) {
        var win = host(), doc = win.document;
        var dialogs = win._spStandInDialogs = win._spStandInDialogs || [];
        var cover = doc.createElement("div");
        cover.style.cssText = "position:fixed;left:0;top:0;right:0;bottom:0;background:rgba(0,0,0,0.3);z-index:" + (1000 + 2 * dialogs.length);
        var box = doc.createElement("div");
        box.className = "ms-dlgContent";
        box.style.cssText = "position:fixed;left:50%;top:50%;transform:translate(-50%,-50%);background:#fff;border:1px solid #888;z-index:" + (1001 + 2 * dialogs.length);
        var bar = doc.createElement("div");
        bar.className = "ms-dlgTitle";
        bar.style.cssText = "padding:4px 8px;background:#eee;font-weight:bold";
        var title = doc.createElement("span");
        title.className = "ms-dlgTitleText";
        title.appendChild(doc.createTextNode(options.title || ""));
        bar.appendChild(title);
        var frame = doc.createElement("iframe");
        frame.className = "ms-dlgFrame";
        frame.style.cssText = "display:block;border:0;width:" + (options.width || 600) + "px;height:" + (options.height || 400) + "px";
        frame.dialogArgs = options.args;

        var closed = false;
        function close(result, value) {
            if (closed) return;
            closed = true;
            dialogs.splice(dialogs.indexOf(frame), 1);
            if (cover.parentNode) cover.parentNode.removeChild(cover);
            if (box.parentNode) box.parentNode.removeChild(box);
            if (typeof options.dialogReturnValueCallback === "function") options.dialogReturnValueCallback(result, value);
        }
        frame.commitPopup = function (value) { close(SP.UI.DialogResult.OK, value); };
        frame.cancelPopUp = function () { close(SP.UI.DialogResult.cancel, null); };
        frame.commonModalDialogClose = function (result, value) { close(result, value); };
        var titled = !!options.title;
        frame.spDialog = { set_title: function (text) { titled = true; title.textContent = text; } };

        if (options.showClose !== false) {
            var x = doc.createElement("button");
            x.type = "button";
            x.className = "ms-dlgCloseBtn";
            x.title = "Close";
            x.style.cssText = "float:right";
            x.appendChild(doc.createTextNode("\u00d7"));
            x.onclick = function () { frame.cancelPopUp(); };
            bar.appendChild(x);
        }
        // Each page the dialog shows: its title when neither the options nor set_title give one, and its size when
        // autoSize is set (or no size is given).
        frame.addEventListener("load", function () {
            var page;
            try {
                page = frame.contentWindow.document;
            } catch (e) {
                return;
            }
            if (!titled) title.textContent = page.title;
            if (options.autoSize || (!options.width && !options.height)) {
                var root = page.documentElement;
                frame.style.width = Math.min(Math.max(root.scrollWidth, 300) + 20, win.innerWidth - 40) + "px";
                frame.style.height = Math.min(Math.max(root.scrollHeight, 100) + 20, win.innerHeight - 80) + "px";
            }
        });
        box.appendChild(bar);
        box.appendChild(frame);
        doc.body.appendChild(cover);
        doc.body.appendChild(box);
        dialogs.push(frame);
        frame.src = /[?&]IsDlg=/i.test(options.url) ? options.url
            : options.url.replace(/^([^?#]*)(\?[^#]*)?/, function (all, path, query) { return path + (query ? query + "&" : "?") + "IsDlg=1"; });
        return frame.spDialog;
    }

    SP.UI.ModalDialog = {
        showModalDialog: open,
        // Closes the dialog this page shows in, else the last one opened.
        commonModalDialogClose: function (result, value) {
            var frame = window.frameElement;
            if (!frame || !frame.commonModalDialogClose) {
                var dialogs = host()._spStandInDialogs || [];
                frame = dialogs[dialogs.length - 1];
            }
            if (frame) frame.commonModalDialogClose(result, value);
        },
        get_childDialog: function () {
            var dialogs = host()._spStandInDialogs || [];
            return dialogs.length ? dialogs[dialogs.length - 1].spDialog : null;
        },
        RefreshPage: function (result) {
            if (result === SP.UI.DialogResult.OK) window.location.reload();
        }
    };

    if (window.NotifyScriptLoadedAndExecuteWaitingJobs) NotifyScriptLoadedAndExecuteWaitingJobs("sp.ui.dialog.js");
})();
