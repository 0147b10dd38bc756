// Stands in for SharePoint's core.js (with the parts of its init.js that the product calls), which the host's pages
// load: script on demand (ExecuteOrDelayUntilScriptLoaded, SP.SOD), the body-load list (_spBodyOnLoadFunctionNames),
// removeStatus, and the list item functions that the product's controls write (NewItem2, EditItem2, DispEx,
// STSNavigateWithCheckoutAlert, NavigateToSubNewAspxV4, MSOPGrid_doBuilder, MSOPGrid_BuilderVisible).
(function () {
    if (window.SP && SP.SOD) return; // loaded already (the master and the page both include it)
    window.SP = window.SP || {};

    // Script on demand: a job waits for the script of that name (any letter case) to say it has loaded.
    var loaded = {}, waiting = {};
    window.ExecuteOrDelayUntilScriptLoaded = function (job, name) {
        var key = (name || "").toLowerCase();
        if (loaded[key]) {
            job();
            return true;
        }
        (waiting[key] = waiting[key] || []).push(job);
        return false;
    };
    window.NotifyScriptLoadedAndExecuteWaitingJobs = function (name) {
        var key = (name || "").toLowerCase();
        loaded[key] = true;
        var jobs = waiting[key] || [];
        delete waiting[key];
        for (var i = 0; i < jobs.length; i++) jobs[i]();
    };
    SP.SOD = {
        executeOrDelayUntilScriptLoaded: window.ExecuteOrDelayUntilScriptLoaded,
        notifyScriptLoadedAndExecuteWaitingJobs: window.NotifyScriptLoadedAndExecuteWaitingJobs
    };

    // The names of functions to run once the page has loaded.
    window._spBodyOnLoadFunctionNames = window._spBodyOnLoadFunctionNames || [];
    window.addEventListener("load", function () {
        for (var i = 0; i < _spBodyOnLoadFunctionNames.length; i++) {
            var f = window[_spBodyOnLoadFunctionNames[i]];
            if (typeof f === "function") f();
        }
    });

    // The status bar (SP.UI.Status in SP.js).
    window.removeStatus = function (id) {
        if (SP.UI && SP.UI.Status) SP.UI.Status.removeStatus(id);
    };

    // List items and documents (the links that 029's ItemUtility and DocumentUtility write).
    window.STSNavigate = function (url) {
        window.location.href = url;
    };
    // The new and edit forms open in the window.
    window.NewItem2 = function (event, url) {
        STSNavigate(url);
        return false;
    };
    window.EditItem2 = function (event, url) {
        STSNavigate(url);
        return false;
    };
    // Opens a document: a form a server renders (the redirect given with a leading "1") or else the link itself.
    window.DispEx = function (link, event, transformServiceOn, shouldTransformExtension, transformHandleUrl, htmlTrProgId,
        defaultItemOpen, progId, htmlType, serverFileRedirect) {
        if (event && event.preventDefault) event.preventDefault();
        STSNavigate(serverFileRedirect && serverFileRedirect.charAt(0) === "1" ? serverFileRedirect.substring(1) : link.href);
        return false;
    };
    // Edits a document's properties; where the library requires check-out and the document is not checked out, the
    // user confirms first.
    window.STSNavigateWithCheckoutAlert = function (url, requireCheckout, isCheckedOut, documentUrl, webUrl, currentUserId, checkedOutUserId) {
        if (requireCheckout == 1 && isCheckedOut != "1"
            && !confirm("You must check out this item before making changes. Do you want to continue?"))
            return;
        STSNavigate(url);
    };
    // "Alert me" on an item: SharePoint's new alert page for the list and item.
    window.NavigateToSubNewAspxV4 = function (event, webUrl, query) {
        STSNavigate(webUrl.replace(/\/$/, "") + "/_layouts/SubNew.aspx?" + query + "&Source=" + encodeURIComponent(window.location.href));
        return false;
    };
    // A text box's builder button ("..."): shown while the box has the focus; it opens the builder page in a dialog
    // with the box's text and puts back the text that the dialog returns on OK.
    window.MSOPGrid_BuilderVisible = function (button) {
        if (button) button.style.display = "";
    };
    window.MSOPGrid_doBuilder = function (url, editor, features) {
        SP.UI.ModalDialog.showModalDialog({
            url: url, args: editor.value, width: 430, height: 340,
            dialogReturnValueCallback: function (result, value) {
                if (result === SP.UI.DialogResult.OK) editor.value = value;
            }
        });
    };

    NotifyScriptLoadedAndExecuteWaitingJobs("core.js");
})();
