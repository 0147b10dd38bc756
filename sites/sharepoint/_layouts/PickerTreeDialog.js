// Stands in for SharePoint's PickerTreeDialog.js, which 023's upload page includes where the list has folders.
if (window.NotifyScriptLoadedAndExecuteWaitingJobs) NotifyScriptLoadedAndExecuteWaitingJobs("pickertreedialog.js");
