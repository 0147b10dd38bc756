// A view rule's views (ViewPermissionControl): "disable edit in datasheet" applies only to a view given full access (PermissionLevel.ReadAndWrite, "2").
function ElriFen_PermissionBoost_OnAccessTypeDropDownListChange(event, editInDataSheetViewCheckBox) {
    var dropDown = event.target || event.srcElement;
    editInDataSheetViewCheckBox.disabled = dropDown.value != "2";
}

function ElriFen_PermissionBoost_InitializeEditInDataSheetViewCheckBoxState(accessTypeDropDownId, editInDataSheetViewCheckBoxId) {
    var dropDown = document.getElementById(accessTypeDropDownId);
    var checkBox = document.getElementById(editInDataSheetViewCheckBoxId);
    if (dropDown && checkBox) checkBox.disabled = dropDown.value != "2";
}
