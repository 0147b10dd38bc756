// The people named in other lists' columns (ListFieldRecipientRepeaterControl): Add asks the server for a new unit
// (callback answered as {ListFieldRecipientTableID, NewTableRowValue, BasicDataFieldID, BasicDataFieldValue,
// ChildrenStartUpScripts}); Delete hides a unit and marks it deleted ("1" in its HideThisField).
function ElriFen_PG_AddListFieldsUnit(result, context) {
    var data = eval("(" + result + ")");
    var table = document.getElementById(data.ListFieldRecipientTableID);
    var cell = table.insertRow(-1).insertCell(-1);
    cell.innerHTML = data.NewTableRowValue;
    document.getElementById(data.BasicDataFieldID).value = data.BasicDataFieldValue;
    for (var i = 0; data.ChildrenStartUpScripts && i < data.ChildrenStartUpScripts.length; i++) {
        eval(data.ChildrenStartUpScripts[i]);
    }
}

function ElriFen_PG_DeleteListFieldsUnit(tableId, panelId, hideFieldId, confirmMessage) {
    if (!confirm(confirmMessage)) return;
    document.getElementById(tableId).style.display = "none";
    document.getElementById(panelId).style.display = "none";
    document.getElementById(hideFieldId).value = "1";
}
