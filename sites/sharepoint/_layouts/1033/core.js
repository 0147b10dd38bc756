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

    NotifyScriptLoadedAndExecuteWaitingJobs("core.js");
})();
