// Inserts picker values (columns, operators, functions) into a text box at the caret that
// SaveTextBoxPos remembered, and shows the help for the word at the caret; used by ColumnPicker and
// AdvancedConditionEditor, and served to 008's condition control as its InsertText.js.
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

var helpContentId;
var SPB_HelpContents = {};

function GetFunctionHelpContent(contents) {
    SPB_HelpContents = contents;
}

function ParseTextToDisplayHelp(textBoxId, helpId) {
    var box = document.getElementById(textBoxId);
    var help = document.getElementById(helpId || helpContentId);
    if (!box || !help) return;
    var caret = typeof box.selectionStart === "number" ? box.selectionStart : box.value.length;
    var before = box.value.substring(0, caret);
    var match = /([A-Za-z]+|[^\sA-Za-z0-9\[\]"(),]+)\s*\(?\s*$/.exec(before);
    var word = match ? match[1].toLowerCase() : "";
    help.innerHTML = SPB_HelpContents[word] || SPB_HelpContents["defaultValue"] || "";
}

// 008's condition control: its Test button is usable only when there is an expression to test.
function EnableTestButtonBaseExpressionTextBox(textBoxId, testButtonId) {
    var box = document.getElementById(textBoxId);
    var button = document.getElementById(testButtonId);
    if (box && button) button.disabled = box.value.replace(/\s+/g, "").length == 0;
}
