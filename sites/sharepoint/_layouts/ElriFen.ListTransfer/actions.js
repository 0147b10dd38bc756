// List Transfer's ribbon and toolbar commands (ElriFen_ListTransfer_Ribbon), registered by ActionControl on list and
// library pages. ActionControl's ClientObjectRegister gives window.ListTran.Context (licenseValid) and
// window.ListTran.Resources (the messages); the page gives the list (?List= or _spPageContextInfo) and the selection.
var ElriFen_ListTransfer_Ribbon = (function () {
    var clipboardCookie = "copyToClipBoardCookie";

    function res(key) { return (window.ListTran && ListTran.Resources && ListTran.Resources[key]) || key; }
    function query(name) {
        var match = new RegExp("[?&]" + name + "=([^&]*)", "i").exec(window.location.search);
        return match ? decodeURIComponent(match[1].replace(/\+/g, " ")) : "";
    }
    function webUrl() {
        if (window._spPageContextInfo && _spPageContextInfo.webAbsoluteUrl) return _spPageContextInfo.webAbsoluteUrl;
        return window.location.protocol + "//" + window.location.host;
    }
    function listId() {
        if (window._spPageContextInfo && _spPageContextInfo.pageListId) return _spPageContextInfo.pageListId;
        return query("List");
    }
    function handlerUrl() { return webUrl() + "/_layouts/15/ElriFen.ListTransfer/ListTransferHandler.ashx"; }
    function selectedIds() {
        var ids = [];
        if (window.SP && SP.ListOperation && SP.ListOperation.Selection) {
            var items = SP.ListOperation.Selection.getSelectedItems();
            for (var i = 0; i < items.length; i++) ids.push(items[i].id);
        }
        return ids;
    }
    function licensed() {
        if (window.ListTran && ListTran.Context && ListTran.Context.licenseValid === "True") return true;
        alert(res("licenseMessage"));
        return false;
    }
    function open(url) {
        if (window.SP && SP.UI && SP.UI.ModalDialog) SP.UI.ModalDialog.showModalDialog({ url: url });
        else window.open(url, "_blank");
    }
    function get(url, done) {
        var request = new XMLHttpRequest();
        request.open("GET", url, true);
        request.onreadystatechange = function () {
            if (request.readyState === 4) done(request.status === 200 ? JSON.parse(request.responseText) : { Message: request.statusText });
        };
        request.send(null);
    }
    function dialog(op, ids) {
        if (!licensed()) return;
        if (ids.length === 0) { alert(res("Message_NoItemsCopied")); return; }
        open(webUrl() + "/_layouts/15/ElriFen.ListTransfer/CopyItem.aspx?List=" + encodeURIComponent(listId())
            + "&RootFolder=" + encodeURIComponent(query("RootFolder")) + "&ids=" + ids.join("|") + "&op=" + op + "&IsDlg=1");
    }
    function picker(op, context) {
        if (!licensed()) return;
        open(context.WebUrl + "/_layouts/15/ElriFen.ListTransfer/SelectItem.aspx?List=" + encodeURIComponent(context.ListId)
            + "&View=" + encodeURIComponent(context.ViewId) + "&RootFolder=" + encodeURIComponent(context.RootFolder || "") + "&op=" + op + "&isdlg=1");
    }
    function toClipboard(op) {
        if (!licensed()) return;
        var ids = selectedIds();
        if (ids.length === 0) { alert(res("Message_NoItemsCopied")); return; }
        document.cookie = clipboardCookie + "=" + encodeURIComponent(webUrl() + "||" + listId() + "||" + op + "||" + ids.join("|")) + "; path=/";
        alert(res(op === "Move" ? "Message_CuttoClipboard" : "Message_CopiedToClipBoard").replace("{0}", ids.length));
    }
    function clipboard() {
        var match = new RegExp("(?:^|; )" + clipboardCookie + "=([^;]*)").exec(document.cookie);
        return match ? match[1] : "";
    }

    return {
        enableCopyItemsRibbon: function () { return selectedIds().length > 0; },
        enableMoveItemsRibbon: function () { return selectedIds().length > 0; },
        enableDuplicateRibbon: function () { return selectedIds().length === 1; },
        enableCopyToClipboardRibbon: function () { return selectedIds().length > 0; },
        enableCutToClipboardRibbon: function () { return selectedIds().length > 0; },
        enablePasteRibbon: function () { return clipboard() !== ""; },
        copyItems: function () { dialog("copy", selectedIds()); },
        moveItems: function () { dialog("move", selectedIds()); },
        copyItemSelect: function (context) { picker("copy", context); },
        moveItemSelect: function (context) { picker("move", context); },
        copyToClipboard: function () { toClipboard("Copy"); },
        cutToClipboard: function () { toClipboard("Move"); },
        duplicateItem: function () {
            if (!licensed()) return;
            var ids = selectedIds();
            if (ids.length !== 1) return;
            get(handlerUrl() + "?Type=duplicateitem&list=" + encodeURIComponent(listId()) + "&id=" + ids[0]
                + "&RootFolder=" + encodeURIComponent(query("RootFolder")), function (answer) {
                if (answer.result === "OK") window.location.href = answer.message;
                else alert(answer.message || res("duplicateFailed"));
            });
        },
        paste: function () {
            if (!licensed() || clipboard() === "") return;
            get(handlerUrl() + "?Type=CopyToClipBoard&List=" + encodeURIComponent(listId())
                + "&RootFolder=" + encodeURIComponent(query("RootFolder")), function (answer) {
                alert(answer.ResultMsg || answer.Message);
                if (answer.ResultMsg) window.location.reload();
            });
        },
        registerKeyHandler: function () {
            document.addEventListener("keydown", function (e) {
                if (!e.ctrlKey || /input|textarea/i.test((e.target || {}).tagName || "")) return;
                var key = String.fromCharCode(e.keyCode).toUpperCase();
                if (key === "C") ElriFen_ListTransfer_Ribbon.copyToClipboard();
                else if (key === "X") ElriFen_ListTransfer_Ribbon.cutToClipboard();
                else if (key === "V") ElriFen_ListTransfer_Ribbon.paste();
            });
        }
    };
})();
