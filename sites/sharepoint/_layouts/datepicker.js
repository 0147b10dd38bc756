// Stands in for SharePoint's datepicker.js, which 009's new event page (EventCreation.aspx) includes for the date boxes
// its callback draws. The stand-in DateTimeControl draws a plain date box without SharePoint's picker button, so no
// member of the script is called.
if (window.NotifyScriptLoadedAndExecuteWaitingJobs) NotifyScriptLoadedAndExecuteWaitingJobs("datepicker.js");
