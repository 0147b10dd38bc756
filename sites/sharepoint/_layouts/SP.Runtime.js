// Stands in for SharePoint's SP.Runtime.js (the client object model's runtime), which the product's pages include:
// the product calls none of its members, so it only says it has loaded.
if (window.NotifyScriptLoadedAndExecuteWaitingJobs) NotifyScriptLoadedAndExecuteWaitingJobs("sp.runtime.js");
