// A view rule's views (ViewPermissionControl): "disable edit in datasheet" applies only to a view given full access
// (PermissionLevel.ReadAndWrite, "2"); the server turns datasheet editing off for the other access types.
function ElriFen_PermissionBoost_OnAccessTypeDropDownListChange(event, editInDataSheetViewCheckBox) {
    var dropDown = event.target || event.srcElement;
    editInDataSheetViewCheckBox.disabled = dropDown.value != "2";
    if (editInDataSheetViewCheckBox.disabled) editInDataSheetViewCheckBox.checked = true;
}

function ElriFen_PermissionBoost_InitializeEditInDataSheetViewCheckBoxState(accessTypeDropDownId, editInDataSheetViewCheckBoxId) {
    var dropDown = document.getElementById(accessTypeDropDownId);
    var checkBox = document.getElementById(editInDataSheetViewCheckBoxId);
    if (!dropDown || !checkBox) return;
    checkBox.disabled = dropDown.value != "2";
    if (checkBox.disabled) checkBox.checked = true;
}
