// The advanced condition editor's client side: help for the word at the caret, and the result of
// the "Test condition" callback.
var helpContentId;
var SPB_HelpContents = {};

function GetFunctionHelpContent(contents) {
    SPB_HelpContents = contents;
}

function ParseTextToDisplayHelp(textBoxId) {
    var box = document.getElementById(textBoxId);
    var help = document.getElementById(helpContentId);
    if (!box || !help) return;
    var caret = typeof box.selectionStart === "number" ? box.selectionStart : box.value.length;
    var before = box.value.substring(0, caret);
    var match = /([A-Za-z]+|[^\sA-Za-z0-9\[\]"(),]+)\s*\(?\s*$/.exec(before);
    var word = match ? match[1].toLowerCase() : "";
    help.innerHTML = SPB_HelpContents[word] || SPB_HelpContents["defaultValue"] || "";
}

function SPB_AdvancedConditionEditor_ReceiveServerData(arg, context) {
    var data = JSON.parse(arg);
    var ok = data.result === "True";
    var target = context.tempMessenger || context.messenger;
    if (context.messenger && context.messenger !== target) context.messenger.style.display = "none";
    if (target) {
        target.innerHTML = data.message;
        target.style.display = "";
        target.style.color = ok ? "green" : "red";
    }
}
