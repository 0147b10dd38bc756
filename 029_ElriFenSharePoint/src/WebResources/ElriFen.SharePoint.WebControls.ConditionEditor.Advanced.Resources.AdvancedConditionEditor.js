// The advanced condition editor's client side: the result of the "Test condition" callback (the help for
// the word at the caret is InsertText.js's, which the editor loads too).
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
