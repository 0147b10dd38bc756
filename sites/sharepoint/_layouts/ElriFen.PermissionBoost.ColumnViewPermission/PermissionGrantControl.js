// A rule part's grants (PermissionGrantControl): Add asks the server for a new grant unit (callback answered as
// {PermissionGrantsTableID, NewTableRowValue, BasicDataFieldID, BasicDataFieldValue, ChildrenStartUpScripts,
// DeleteButtonIDsArray, NewDeleteButtonID}); Delete hides a unit and marks it deleted ("1" in its HideThisField),
// and the last unit shown keeps no Delete.
function ElriFen_PG_AddPermissionGrantUnit(result, context) {
    var data = eval("(" + result + ")");
    var table = document.getElementById(data.PermissionGrantsTableID);
    var cell = table.insertRow(-1).insertCell(-1);
    cell.innerHTML = data.NewTableRowValue;
    document.getElementById(data.BasicDataFieldID).value = data.BasicDataFieldValue;
    var deleteButtonIds = window[data.DeleteButtonIDsArray];
    if (deleteButtonIds) {
        deleteButtonIds.push(data.NewDeleteButtonID);
        ElriFen_PG_CheckDeleteButtonsDispalyState(deleteButtonIds);
    }
    for (var i = 0; data.ChildrenStartUpScripts && i < data.ChildrenStartUpScripts.length; i++) {
        eval(data.ChildrenStartUpScripts[i]);
    }
}

function ElriFen_PG_DeletePermissionGrantUnit(headerId, panelId, hideFieldId, deleteButtonIds, deleteButtonId, confirmMessage) {
    if (!confirm(confirmMessage)) return;
    document.getElementById(headerId).style.display = "none";
    document.getElementById(panelId).style.display = "none";
    document.getElementById(hideFieldId).value = "1";
    var index = deleteButtonIds.indexOf(deleteButtonId);
    if (index >= 0) deleteButtonIds.splice(index, 1);
    ElriFen_PG_CheckDeleteButtonsDispalyState(deleteButtonIds);
}

function ElriFen_PG_CheckDeleteButtonsDispalyState(deleteButtonIds) {
    for (var i = 0; i < deleteButtonIds.length; i++) {
        var button = document.getElementById(deleteButtonIds[i]);
        if (button) button.style.display = deleteButtonIds.length > 1 ? "" : "none";
    }
}
