// One unit of people named in another list's column (ListFieldRecipientControl): changing its site or list asks the
// server for the new lists, column choices and condition (callback answered as {DataFieldID, DataFieldValue,
// WebDropDownListID, SelectWebWarningLabelID, ListListID, ListOptionsResult, UserFieldPanelID, UserFieldPanelResult,
// ConditionPanelID, ConditionPanelResult, ScriptFileUrl, ChildrenStartUpScripts, Success, ErrorMessage}).
var ElriFen_PG_OldValues = {};

// The callback's argument: the kind of change, which the server's RaiseCallbackEvent parses.
function ElriFen_PG_RaiseCallbackEvent(callbackType) {
    return callbackType;
}

// Remembers the site chosen before a change, to go back to when the new site has no list.
function ElriFen_PG_SaveOldValue(dropDown) {
    ElriFen_PG_OldValues[dropDown.id] = dropDown.value;
}

function ElriFen_PG_HideConditionPanel(checkBoxId, conditionPanelId) {
    var checkBox = document.getElementById(checkBoxId);
    var panel = document.getElementById(conditionPanelId);
    if (checkBox && panel) panel.style.display = checkBox.checked ? "" : "none";
}

function ElriFen_PG_ChangeWeb(result, context) {
    var data = eval("(" + result + ")");
    var warning = document.getElementById(data.SelectWebWarningLabelID);
    if (!data.Success) {
        var webList = document.getElementById(data.WebDropDownListID);
        if (webList && ElriFen_PG_OldValues[webList.id] != null) webList.value = ElriFen_PG_OldValues[webList.id];
        if (warning) warning.innerText = data.ErrorMessage;
        return;
    }
    if (warning) warning.innerText = "";
    var listList = document.getElementById(data.ListListID);
    while (listList.options.length > 0) listList.remove(0);
    for (var i = 0; i < data.ListOptionsResult.length; i++) {
        listList.add(new Option(data.ListOptionsResult[i].Text, data.ListOptionsResult[i].Value));
    }
    ElriFen_PG_ChangeList(result, context);
}

function ElriFen_PG_ChangeList(result, context) {
    var data = eval("(" + result + ")");
    var userFieldPanel = document.getElementById(data.UserFieldPanelID);
    if (userFieldPanel) userFieldPanel.innerHTML = data.UserFieldPanelResult;
    var conditionPanel = document.getElementById(data.ConditionPanelID);
    if (conditionPanel) conditionPanel.innerHTML = data.ConditionPanelResult;
    document.getElementById(data.DataFieldID).value = data.DataFieldValue;
    for (var i = 0; data.ChildrenStartUpScripts && i < data.ChildrenStartUpScripts.length; i++) {
        eval(data.ChildrenStartUpScripts[i]);
    }
}
