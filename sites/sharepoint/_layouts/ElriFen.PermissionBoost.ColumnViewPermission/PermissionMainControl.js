// The main permission pages (PermissionMainControl) and their export and import dialogs (DownloadXMLDialog.aspx,
// UploadXMLDialog.aspx): the enable choice, the assign-permission choice, and the data migration buttons.
var ElriFen_PU_LicenseEnabled = false;

// Shows the assign-permission section only while the permission is enabled.
function BS_PU_EnableAssignPermission(enableListName, assignPanelId, assignTitlePanelId) {
    var checkedRadio = document.querySelector("input[name='" + enableListName + "']:checked");
    var enabled = checkedRadio != null && checkedRadio.value == "True";
    var ids = [assignPanelId, assignTitlePanelId];
    for (var i = 0; i < ids.length; i++) {
        var panel = document.getElementById(ids[i]);
        if (panel) panel.style.display = enabled ? "" : "none";
    }
}

// The assign-permission check box: ticking it asks first, as it sets the permissions of every existing item.
function BS_PU_EnableRedirectPageSetting(checkBoxId, confirmMessage) {
    var checkBox = document.getElementById(checkBoxId);
    if (checkBox && checkBox.checked && !confirm(confirmMessage)) checkBox.checked = false;
}

// While the permission is disabled (or the licence is not valid) its settings are shown by their disabled copies
// and the parts and data migration cells can't be used.
function ElriFen_PU_EnableOrDisableElements(enableListName, relativeRadiosId, fakeRelativeRadiosId, defaultViewRadiosId,
        fakeDefaultViewRadiosId, partsCellId, dataMigrationCellId) {
    var checkedRadio = document.querySelector("input[name='" + enableListName + "']:checked");
    var enabled = ElriFen_PU_LicenseEnabled && checkedRadio != null && checkedRadio.value == "True";
    var pairs = [[relativeRadiosId, fakeRelativeRadiosId], [defaultViewRadiosId, fakeDefaultViewRadiosId]];
    for (var i = 0; i < pairs.length; i++) {
        var real = document.getElementById(pairs[i][0]), fake = document.getElementById(pairs[i][1]);
        if (real) real.style.display = enabled ? "" : "none";
        if (fake) fake.style.display = enabled ? "none" : "";
    }
    var cells = [partsCellId, dataMigrationCellId];
    for (var j = 0; j < cells.length; j++) {
        var cell = document.getElementById(cells[j]);
        if (!cell) continue;
        cell.style.opacity = enabled ? "" : "0.5";
        cell.style.pointerEvents = enabled ? "" : "none";
    }
}

// Export: the setting as the page holds it, with the two choices as they are now set, shown in the download dialog.
function SharPointBoost_PU_OpenDownloadWindow(exportDataField, fileNameField, relativeRadiosId, defaultViewRadiosId) {
    var xml = new DOMParser().parseFromString(exportDataField.value, "text/xml");
    var choices = [["RelativeColummPermissionToView", relativeRadiosId], ["DefaultViewPermissionType", defaultViewRadiosId]];
    for (var i = 0; i < choices.length; i++) {
        var node = xml.getElementsByTagName(choices[i][0])[0];
        var checkedRadio = document.querySelector("#" + choices[i][1] + " input:checked");
        if (node && checkedRadio) node.textContent = checkedRadio.value;
    }
    SP.UI.ModalDialog.showModalDialog({
        url: "DownloadXMLDialog.aspx?xmlName=" + encodeURIComponent(fileNameField.value),
        args: new XMLSerializer().serializeToString(xml),
        width: 640,
        height: 480
    });
}

// Import: the upload dialog checks the file; its OK hands the setting back, which the Import button then posts.
function SharPointBoost_PU_ImportData(importDataField, permissionSettingType, suffix) {
    var button = window.event ? window.event.target : null;
    if (button && button.getAttribute("data-imported") == "true") {
        button.removeAttribute("data-imported");
        return true;
    }
    SP.UI.ModalDialog.showModalDialog({
        url: "UploadXMLDialog.aspx?permissiontype=" + encodeURIComponent(permissionSettingType) + "&v=" + encodeURIComponent(suffix),
        width: 560,
        height: 400,
        dialogReturnValueCallback: function (result, settingData) {
            if (result != SP.UI.DialogResult.OK || !settingData) return;
            importDataField.value = settingData;
            if (button) {
                button.setAttribute("data-imported", "true");
                button.click();
            }
        }
    });
    return false;
}

// In the dialogs: Cancel closes the dialog.
function ElriFen_PU_CancelBottonClick() {
    window.frameElement.cancelPopUp();
}

// In the upload dialog: OK hands the checked setting back to the page.
function ElriFen_PU_ImportOKButtonClick(settingDataTextBoxId) {
    window.frameElement.commitPopup(document.getElementById(settingDataTextBoxId).value);
}

// In the download dialog: the setting handed to the dialog goes into its text box, which Download posts.
function toTextArea(textBoxId) {
    var box = document.getElementById(textBoxId);
    if (box && window.frameElement && window.frameElement.dialogArgs != null) box.value = window.frameElement.dialogArgs;
}
