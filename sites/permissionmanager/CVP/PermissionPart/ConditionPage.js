// The condition page (ConditionPage.aspx): the advanced condition editor checks the condition against the list given
// in the query (its Test button), OK runs the page's validation callback (conditionPageValidate) and hands the
// condition to the part editor that opened the page in a frame; Cancel closes it unchanged.
var argument = "", context = null;

// The page's validation answered: an empty answer lets the condition through.
function advancedValidateCallBack(result, context) {
    if (result) { advancedValidateError(result, context); return; }
    window.parent.postMessage({ condition: argument }, "*");
}

function advancedValidateError(message, context) {
    document.getElementById(SPB.CVP.conditionEditorId + "_MessageLabel").textContent = message;
}

require(["dojo/domReady!"], function () {
    var query = {};
    window.location.search.substring(1).split("&").forEach(function (pair) {
        var parts = pair.split("=");
        query[decodeURIComponent(parts[0]).toLowerCase()] = decodeURIComponent((parts[1] || "").replace(/\+/g, " "));
    });
    var editorId = SPB.CVP.conditionEditorId;
    // The editor finds the list it checks the condition against from its hidden fields.
    document.getElementById(editorId + "_SiteIDHiddenField").value = query.site;
    document.getElementById(editorId + "_WebIDHiddenField").value = query.web;
    document.getElementById(editorId + "_ListIDHiddenField").value = query.extlistid || query.list;
    var text = document.getElementById(editorId + "_ConditionTextBox");
    if (query.camlvalue && !text.value) { text.value = query.camlvalue; }

    var bar = document.createElement("p");
    var ok = document.createElement("button");
    ok.type = "button";
    ok.id = "ConditionOkButton";
    ok.textContent = SPB.CVP.resources.Ok;
    ok.onclick = function () {
        argument = text.value;
        conditionPageValidate();
    };
    var cancel = document.createElement("button");
    cancel.type = "button";
    cancel.textContent = SPB.CVP.resources.Cancel;
    cancel.onclick = function () { window.parent.postMessage({ cancel: true }, "*"); };
    bar.appendChild(ok);
    bar.appendChild(cancel);
    document.getElementById(editorId).parentNode.appendChild(bar);
});
