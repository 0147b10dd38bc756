// Stands in for SharePoint's SP.Core.js, which the product's pages include: the product calls none of its members
// (the status bar, notices and dialogs it uses are in SP.js and sp.ui.dialog.js), so it only says it has loaded.
if (window.NotifyScriptLoadedAndExecuteWaitingJobs) NotifyScriptLoadedAndExecuteWaitingJobs("sp.core.js");
