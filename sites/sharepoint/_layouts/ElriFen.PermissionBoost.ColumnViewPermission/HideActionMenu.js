// A view's hidden action menu choices (HideActionMenuControl), chosen in the menu ContextMenu.js shows. The value field
// holds "0" when the whole Actions menu is hidden, else the hidden items' types joined by "&" ("" when nothing is
// hidden); the state table shows the cell of each hidden choice (cells named by the type's number) or the
// "all visible" cell.
function ElriFen_PG_InitializeContextMenu() {
    var current = ElriFen_PG_ContextMenu.Current;
    var value = document.getElementById(current.Data.ValueFieldID).value;
    var hidden = value == "" ? [] : value.split("&");
    for (var i = 0; i < current.Items.length; i++) {
        var table = document.getElementById(current.Items[i].ItemElementID);
        var checkBox = document.getElementById(current.Items[i].CheckBoxElementID);
        checkBox.checked = value == "0" || hidden.indexOf(table.getAttribute("itemtype")) >= 0;
    }
}

function ElriFen_PG_ClearContextMenu() {
    var current = ElriFen_PG_ContextMenu.Current;
    for (var i = 0; i < current.Items.length; i++) {
        document.getElementById(current.Items[i].CheckBoxElementID).checked = false;
    }
}

// The whole menu hidden or shown: every item with it.
function ElriFen_PG_ChangeHideActionMenu() {
    var current = ElriFen_PG_ContextMenu.Current;
    var main = null;
    for (var i = 0; i < current.Items.length; i++) {
        if (document.getElementById(current.Items[i].ItemElementID).getAttribute("ismain") == "true") {
            main = document.getElementById(current.Items[i].CheckBoxElementID);
        }
    }
    for (var j = 0; j < current.Items.length; j++) {
        document.getElementById(current.Items[j].CheckBoxElementID).checked = main.checked;
    }
}

// One item hidden or shown: the whole menu counts as hidden when every item is.
function ElriFen_PG_ChangeHideActionMenuItem() {
    var current = ElriFen_PG_ContextMenu.Current;
    var main = null, allHidden = true;
    for (var i = 0; i < current.Items.length; i++) {
        var checkBox = document.getElementById(current.Items[i].CheckBoxElementID);
        if (document.getElementById(current.Items[i].ItemElementID).getAttribute("ismain") == "true") {
            main = checkBox;
        } else if (!checkBox.checked) {
            allHidden = false;
        }
    }
    if (main) main.checked = allHidden;
}

function ElriFen_PG_RefreshValueFieldValue() {
    var current = ElriFen_PG_ContextMenu.Current;
    var valueField = document.getElementById(current.Data.ValueFieldID);
    var hidden = [], wholeMenu = false;
    for (var i = 0; i < current.Items.length; i++) {
        var itemTable = document.getElementById(current.Items[i].ItemElementID);
        if (!document.getElementById(current.Items[i].CheckBoxElementID).checked) continue;
        if (itemTable.getAttribute("ismain") == "true") wholeMenu = true;
        else hidden.push(itemTable.getAttribute("itemtype"));
    }
    valueField.value = wholeMenu ? "0" : hidden.join("&");
    eval(valueField.getAttribute("refresh"));
}

function ElriFen_PG_DisplayMenuState(stateTableId, valueFieldId, allVisibleCellId) {
    var table = document.getElementById(stateTableId);
    var value = document.getElementById(valueFieldId).value;
    var hidden = value == "" ? [] : value.split("&");
    var cells = table.getElementsByTagName("td");
    for (var i = 0; i < cells.length; i++) {
        var type = cells[i].id.substring(cells[i].id.lastIndexOf("_") + 1);
        var shown = cells[i].id == allVisibleCellId ? value == "" : (value == "0" ? type == "0" : hidden.indexOf(type) >= 0);
        cells[i].style.display = shown ? "" : "none";
    }
}
