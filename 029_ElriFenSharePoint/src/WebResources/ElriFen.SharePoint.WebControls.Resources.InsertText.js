// Inserts picker values (columns, operators, functions) into a text box at the caret that
// SaveTextBoxPos remembered; used by ColumnPicker and AdvancedConditionEditor.
var SPB_TextBoxPos = {};

function SaveTextBoxPos(textBoxId) {
    var box = document.getElementById(textBoxId);
    if (box && typeof box.selectionStart === "number") {
        SPB_TextBoxPos[textBoxId] = { start: box.selectionStart, end: box.selectionEnd };
    }
}

function InsertTextAtPos(textBoxId, text) {
    var box = document.getElementById(textBoxId);
    if (!box) return;
    var pos = SPB_TextBoxPos[textBoxId] || { start: box.value.length, end: box.value.length };
    box.value = box.value.substring(0, pos.start) + text + box.value.substring(pos.end);
    var caret = pos.start + text.length;
    SPB_TextBoxPos[textBoxId] = { start: caret, end: caret };
    box.focus();
    if (box.setSelectionRange) box.setSelectionRange(caret, caret);
}

function TakePickerValue(pickerId) {
    var picker = document.getElementById(pickerId);
    if (!picker || picker.selectedIndex <= 0) return null;
    var value = picker.options[picker.selectedIndex].value;
    picker.selectedIndex = 0;
    return value;
}

function InsertFieldText(pickerId, textBoxId) {
    var value = TakePickerValue(pickerId);
    if (value) InsertTextAtPos(textBoxId, value);
}

function InsertNormalText(pickerId, textBoxId) {
    var value = TakePickerValue(pickerId);
    if (value) InsertTextAtPos(textBoxId, " " + value + " ");
}

function InsertFunctionText(pickerId, textBoxId) {
    var value = TakePickerValue(pickerId);
    if (value) InsertTextAtPos(textBoxId, value + "()");
}

function InsertFieldTextToRichTextBos(pickerId, targetId) {
    var value = TakePickerValue(pickerId);
    var target = document.getElementById(targetId);
    if (!value || !target) return;
    if (typeof target.value === "string") {
        InsertTextAtPos(targetId, value);
    } else {
        target.innerHTML += value;
    }
}
