// Stands in for SharePoint's CUI.js (the ribbon's controls), which the product's pages include.
if (window.NotifyScriptLoadedAndExecuteWaitingJobs) NotifyScriptLoadedAndExecuteWaitingJobs("cui.js");
