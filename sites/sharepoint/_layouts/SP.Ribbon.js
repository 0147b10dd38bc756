// Stands in for SharePoint's SP.Ribbon.js (the ribbon's page manager), which the product's pages include.
if (window.NotifyScriptLoadedAndExecuteWaitingJobs) NotifyScriptLoadedAndExecuteWaitingJobs("sp.ribbon.js");
