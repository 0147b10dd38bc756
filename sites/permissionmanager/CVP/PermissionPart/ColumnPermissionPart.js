// The column permission part editor (ColumnPermissionPart.aspx): reads SPBCVP (the list's fields, the part being
// edited, the CVP texts) and saves the part through CVPManager.asmx/SaveColumnPermissionConfPart. The part's condition
// comes from ConditionPage.aspx, opened in a frame over the editor, which hands the checked condition back.
require(["dojo/request/xhr", "dojo/domReady!"], function (xhr) {
    var res = SPBCVP.resource;
    var part = SPBCVP.permissionPart && !(SPBCVP.permissionPart instanceof Array) ? SPBCVP.permissionPart : null;
    var grant = part && part.PermissionGrants && part.PermissionGrants[0] ? part.PermissionGrants[0] : {};
    var editor = document.getElementById("ColumnPermissionPartEditor");
    var el = function (tag, attributes, text) {
        var element = document.createElement(tag);
        for (var name in attributes || {}) { element.setAttribute(name, attributes[name]); }
        if (text !== undefined) { element.textContent = text; }
        return element;
    };
    var row = function (label, field) {
        var p = el("p");
        p.appendChild(el("label", {}, label + " "));
        p.appendChild(field);
        editor.appendChild(p);
        return field;
    };
    var call = function (method, params) {
        return xhr.post("../../Services/CVPManager.asmx/" + method, { data: JSON.stringify(params), handleAs: "json",
            headers: { "Content-Type": "application/json; charset=utf-8" } }).then(function (answer) {
            return typeof answer.d === "string" && /^\s*[\[{]/.test(answer.d) ? JSON.parse(answer.d) : answer.d;
        }, function (error) {
            var message = error.message;
            try { message = JSON.parse(error.response.text).Message; } catch (e) { }
            alert(message);
            throw error;
        });
    };

    editor.appendChild(el("h2", {}, SPBCVP.isEdit ? res.ModifyPermissionPart : res.AddPermissionPart));
    var name = row(res.PartNameLabelText, el("input", { type: "text", id: "PartName" }));
    name.value = part ? part.Name : "";
    var people = row(res.EnterUsersOrGroupsLabelText, el("input", { type: "text", id: "PartPeople", style: "width:60%" }));
    people.value = part && part.IncludePeoples && part.IncludePeoples.Principals ? part.IncludePeoples.Principals.join("; ") : "";

    // Each column: visible, hidden (on every form) or read-only (on the edit and new forms).
    editor.appendChild(el("h3", {}, res.ChooseColumnsLabelText));
    var settingOf = function (fieldName) {
        var forms = grant.FormPermission || {};
        var all = [].concat(forms.ViewFormFieldPermissionSettings || [], forms.EditFormFieldPermissionSettings || [], forms.NewFormFieldPermissionSettings || []);
        var found = all.filter(function (setting) { return setting.FieldName === fieldName; })[0];
        return found ? String(found.FieldPermissionType) : "";
    };
    var pickers = SPBCVP.fieldsInfo.filter(function (field) { return !field.ReadOnlyField; }).map(function (field) {
        var select = el("select", { "data-field": field.InternalName, id: "Column_" + field.InternalName });
        [["", res.Visible], ["Hidden", res.Hidden], ["ReadOnly", res.ReadOnly]].forEach(function (option) {
            select.appendChild(el("option", { value: option[0] }, option[1]));
        });
        select.value = settingOf(field.InternalName) === "ReadOnly" ? "ReadOnly" : settingOf(field.InternalName) ? "Hidden" : "";
        row(field.Title, select);
        return select;
    });

    // The condition: edited and checked on the condition page.
    editor.appendChild(el("h3", {}, res.Conditions));
    var conditionOn = row(res.ConditionsLabelText, el("input", { type: "checkbox", id: "ConditionEnabled" }));
    conditionOn.checked = !!grant.IsConditionEnabled;
    var condition = row(res.ConditionTitle, el("input", { type: "text", id: "PartCondition", readonly: "readonly", style: "width:60%" }));
    condition.value = grant.Condition || "";
    var edit = el("button", { type: "button", id: "EditConditionButton" }, res.EditCondition);
    editor.appendChild(edit);
    var frame = null;
    edit.onclick = function () {
        frame = el("iframe", { id: "ConditionFrame", style: "position:fixed;top:5%;left:5%;width:90%;height:85%;background:#fff;border:1px solid #666",
            src: "ConditionPage.aspx?Site=" + SPBCVP.siteID + "&Web=" + SPBCVP.webID + "&List=" + SPBCVP.listID + "&camlValue=" + encodeURIComponent(condition.value) });
        document.body.appendChild(frame);
    };
    window.addEventListener("message", function (event) {
        if (!frame || event.source !== frame.contentWindow) { return; }
        if (event.data && event.data.condition !== undefined) {
            condition.value = event.data.condition;
            conditionOn.checked = condition.value !== "";
        }
        frame.parentNode.removeChild(frame);
        frame = null;
    });

    var message = el("p", { id: "PartMessage", style: "color:red" });
    var save = el("button", { type: "button", id: "SavePartButton" }, res.SavePart);
    var cancel = el("button", { type: "button" }, res.Cancel);
    editor.appendChild(save);
    editor.appendChild(cancel);
    editor.appendChild(message);
    cancel.onclick = function () { window.location.href = SPBCVP.mainPageUrl; };
    save.onclick = function () {
        if (!name.value.trim()) { message.textContent = res.MsgPermissionPartNameRequired; return; }
        var names = people.value.split(";").map(function (n) { return n.trim(); }).filter(function (n) { return n; });
        if (names.length === 0) { message.textContent = res.EmptyUserError; return; }
        var view = [], editForm = [], newForm = [];
        pickers.forEach(function (select) {
            var field = select.getAttribute("data-field");
            if (select.value === "Hidden") {
                view.push({ FieldName: field, FieldPermissionType: "Hidden" });
                editForm.push({ FieldName: field, FieldPermissionType: "Hidden" });
                newForm.push({ FieldName: field, FieldPermissionType: "Hidden" });
            } else if (select.value === "ReadOnly") {
                editForm.push({ FieldName: field, FieldPermissionType: "ReadOnly" });
                newForm.push({ FieldName: field, FieldPermissionType: "ReadOnly" });
            }
        });
        if (view.length + editForm.length === 0) { message.textContent = res.EmptyColumnSelection; return; }
        call("ResolvePrincipal", { webAppId: "", siteId: SPBCVP.siteID, names: names.join("^_;_^"), principalType: 15 }).then(function (dtos) {
            var principals = [], wrong = [];
            dtos.forEach(function (dto, index) {
                if (dto && dto.Entries && dto.Entries.length) { principals.push(dto.Entries[0].LoginName); } else { wrong.push(names[index]); }
            });
            if (wrong.length) { message.textContent = res.WrongUserNames + ": " + wrong.join("; "); return; }
            var saved = {
                Name: name.value.trim(), Enabled: part ? part.Enabled : true, IncludePeoples: { Principals: principals },
                PermissionGrants: [{ IsConditionEnabled: conditionOn.checked && condition.value !== "", IsBasicCondition: false, Condition: condition.value,
                    FormPermission: { ViewFormFieldPermissionSettings: view, EditFormFieldPermissionSettings: editForm, NewFormFieldPermissionSettings: newForm } }]
            };
            if (part && part.Id) { saved.Id = part.Id; }
            return call("SaveColumnPermissionConfPart", { siteId: SPBCVP.siteID, webId: SPBCVP.webID, listId: SPBCVP.listID, permissionConfPart: saved }).then(function (result) {
                if (result.succeed) { window.location.href = result.nextStepUrl || SPBCVP.mainPageUrl; }
                else { message.textContent = result.errorMsg; }
            });
        });
    };
});
