// Stands in for SharePoint's PickerTreeDialog.js, which 023's upload page includes where the list has folders:
// LaunchPickerTreeDialog opens the picker page (PickerTreeView.aspx of the web at siteUrl) in SP.UI.ModalDialog on the
// list the anchor names ("SPList:{id}?SPWeb:{id}:"), and on OK hands the chosen folder to the callback as SharePoint's
// picker does: [web id, list id, folder's URL in the web, its full URL, its name].
function LaunchPickerTreeDialog(title, text, filter, anchor, siteUrl, lcid, featureId, errorString, iconUrl, sourceSmtObjectId, callback) {
    var list = (/SPList:([^?]*)/.exec(anchor) || [])[1] || "";
    SP.UI.ModalDialog.showModalDialog({
        url: siteUrl.replace(/\/$/, "") + "/_layouts/PickerTreeView.aspx?List=" + encodeURIComponent(list),
        dialogReturnValueCallback: function (result, value) {
            if (result == SP.UI.DialogResult.OK && typeof callback === "function") callback(value);
        }
    });
}
if (window.NotifyScriptLoadedAndExecuteWaitingJobs) NotifyScriptLoadedAndExecuteWaitingJobs("pickertreedialog.js");
