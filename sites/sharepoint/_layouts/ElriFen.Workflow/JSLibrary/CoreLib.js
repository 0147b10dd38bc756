// The workflow dialogs' common script (ConfigPageHelper includes it after jQuery on every dialog page): the functions
// their controls' event attributes name, the OK and Cancel of the dialogs that have no server handler (SetBasicInfo,
// StartOption, RecoverWorkfow, VariablesSettings), and the closing of a picker whose OK defined closepage(). The page
// writes webUrl; dialogs close through SharePoint's SP.UI.ModalDialog.

function stringTrim(text) {
    return String(text).replace(/^\s+|\s+$/g, '');
}

// AjaxHandler.aspx, as the designer posts to it.
function wf_post(fields, done) {
    $.post(webUrl + '/_layouts/ElriFen.Workflow/AjaxHandler.aspx', fields, function (text) {
        var answer = JSON.parse(text);
        if (answer.hasError) {
            alert(answer.message);
            return;
        }
        done(answer.result);
    }, 'text');
}

function wf_query(name) {
    var match = new RegExp('[?&]' + name + '=([^&]*)', 'i').exec(location.search);
    return match ? decodeURIComponent(match[1].replace(/\+/g, ' ')) : '';
}

function wf_close(value) {
    SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.OK, value);
}

// Delay, loop: an emptied number box gets its default back (unless the loop's limit is off); the box's message
// element (ctl_msg) shows while the text is no whole number.
function checkNullValue(input, defaultValue, checkBoxId) {
    if (checkBoxId && !document.getElementById(checkBoxId).checked) {
        return;
    }
    if (stringTrim(input.value) == '') {
        input.value = defaultValue;
    }
    var message = document.getElementById(input.getAttribute('ctl_msg'));
    if (message) {
        message.style.display = /^\d+$/.test(stringTrim(input.value)) ? 'none' : '';
    }
}

// Condition, loop: a basic condition needs a row with a column.
function validBasicCondition() {
    var basic = $("input[type='radio'][value='basic']");
    if (basic.length == 0 || !basic[0].checked) {
        return true;
    }
    var columns = $("select[id$='BasicConditionEditor_Column0']");
    var rows = $("select[id*='BasicConditionEditor_Column']").filter(function () { return this.value != ''; });
    if (rows.length == 0) {
        columns.css('border', '1px solid red').focus();
        return false;
    }
    return true;
}

// The recipients' external column page: the basic or the advanced panel, as the category chosen; going to advanced
// takes the basic condition's expression when the user agrees.
function SPB_ConditionCategorySelectChanged(radioListId, args) {
    var radios = document.getElementById(radioListId).getElementsByTagName('input');
    var advanced = radios.length > 1 && radios[1].checked;
    document.getElementById(args[0]).style.display = advanced ? 'none' : '';
    document.getElementById(args[1]).style.display = advanced ? '' : 'none';
    if (advanced && args[2] && args[2].getAdvancedExpression && confirm(args[4])) {
        document.getElementById(args[3]).value = args[2].getAdvancedExpression();
    }
}

// AddVariable: the default value's box of the type chosen.
var wf_variableBoxes = {
    Text: ['tbDefaultValue'], MultiLine: ['tbMultiple'], Integer: ['tbInteger', 'divIntegerErrorMsg'], Float: ['tbNumber', 'divNumberErrorMsg'],
    DateTime: ['rblDateTime', 'divDate', 'divDateErrorMsg'], User: ['peUser'], YesOrNo: ['ddlBoolean'], ListItemID: []
};

function ChangePanel(radio) {
    for (var type in wf_variableBoxes) {
        for (var i = 0; i < wf_variableBoxes[type].length; i++) {
            // A message (ErrorMsg) shows only as the server showed it, after OK refused the value; another type hides it.
            if (type != radio.value || !/ErrorMsg$/.test(wf_variableBoxes[type][i])) {
                $("[id$='" + wf_variableBoxes[type][i] + "']").toggle(type == radio.value);
            }
        }
    }
    if (radio.value == 'DateTime') {
        ChangeDefaultDate($("input[id*='rblDateTime']:checked")[0]);
    }
}

function ChangeDefaultDate(radio) {
    $("[id$='divDate']").toggle(radio != null && radio.value == 'SpecifyDate');
}

function DeleteVariable(workflowId, variableName) {
    if (!confirm($("input[id$='btnDelete']").val() + ' ' + variableName + '?')) {
        return;
    }
    wf_post({ _method: 'DeleteVariable', workflowID: workflowId, listID: listID, variableName: encodeURIComponent(variableName) }, function () {
        wf_close('');
    });
}

// RequestDataActivity: the data the step asks for (g_UserDatas, as the page wrote them and as AddData adds them),
// shown in the page and kept in its HFUserDatas field (name,type,description,variable,choices, each URL-encoded; one per '=$=').
var Form = {
    getValue: function () {
        var lines = [];
        for (var i = 0; i < g_UserDatas.length; i++) {
            var data = g_UserDatas[i];
            lines.push($.map([data.dataName, data.dataTypeValue, data.dataDescription, data.variableName, data.dataExternal], function (field) {
                return encodeURIComponent(field || '');
            }).join(','));
        }
        $("input[id$='HFUserDatas']").val(lines.join('=$='));
    },

    submit: function () {
        Form.getValue();
        return true;
    },

    show: function () {
        var table = $('#wf_UserDatas');
        if (table.length == 0) {
            table = $("<table id='wf_UserDatas'></table>").insertAfter($("input[id$='HFUserDatas']"));
        }
        table.empty();
        for (var i = 0; i < g_UserDatas.length; i++) {
            var row = $('<tr></tr>').appendTo(table);
            var data = g_UserDatas[i];
            var cells = [data.dataName, data.dataTypeText, data.dataDescription, data.variableName];
            for (var j = 0; j < cells.length; j++) {
                $('<td></td>').text(cells[j]).appendTo(row);
            }
        }
    }
};

// The AddData dialog's argument: the data asked for so far.
var g_ContentypeField = null;

function getNewArgs() {
    g_ContentypeField = g_UserDatas;
}

function onDialogClose(result, value) {
    if (result == SP.UI.DialogResult.OK) {
        g_UserDatas.push(value);
        Form.show();
        Form.getValue();
    }
}

// AddData: the variables of the data type chosen (g_variables), and the new data handed back to RequestDataActivity.
function filterVariables(radio) {
    var list = $("select[id$='DDLVariables']")[0];
    while (list.options.length > 1) {
        list.remove(1);
    }
    for (var i = 0; i < g_variables.length; i++) {
        if (g_variables[i].variableTypeValue == radio.value) {
            list.options.add(new Option(g_variables[i].variableName, g_variables[i].variableTypeValue));
        }
    }
}

function closePage() {
    var name = $("input[id$='TextDataName']");
    var variable = $("select[id$='DDLVariables']")[0];
    var type = $("input[id*='DataTypeRadios']:checked");
    var taken = false;
    var asked = window.frameElement && window.frameElement.dialogArgs ? window.frameElement.dialogArgs : [];
    for (var i = 0; i < asked.length; i++) {
        taken = taken || asked[i].dataName == stringTrim(name.val());
    }
    if (stringTrim(name.val()) == '' || taken) {
        name.css('border', '1px solid red').focus();
        return;
    }
    if (variable.selectedIndex < 1) {
        $(variable).css('border', '1px solid red').focus();
        return;
    }
    wf_close({
        dataName: stringTrim(name.val()),
        dataTypeValue: type.val(),
        dataTypeText: $("label[for='" + type.attr('id') + "']").text(),
        dataDescription: $("textarea[id$='txtDataDescription']").val(),
        variableName: variable.options[variable.selectedIndex].text,
        dataExternal: $("textarea[id$='TxtExternal']").val()
    });
}

// QueryDataActivity and QueryCondition (their page writes g_activityBase): a list chosen on SelectList.aspx
// (?CurrentList=&selectedWeb=&selectedList=; it hands back {siteId, webId, listId}) goes into the page's returnWebId and
// returnListId fields and is posted with the page's list event.
function qd_dialog(page, query, args, onOk) {
    SP.UI.ModalDialog.showModalDialog({
        url: webUrl + '/_layouts/ElriFen.Workflow/' + page + '?workflowID=' + encodeURIComponent(g_activityBase.workflowId) +
            '&sequenceActivityID=' + encodeURIComponent(g_activityBase.sequenceActivityID) + query,
        args: args, width: 700, height: 500, showClose: true,
        dialogReturnValueCallback: function (result, value) {
            if (result == SP.UI.DialogResult.OK) {
                onOk(value);
            }
        }
    });
}

function qd_selectList(eventTarget) {
    var web = $("input[id$='returnWebId']"), list = $("input[id$='returnListId']");
    qd_dialog('SelectList.aspx', '&CurrentList=' + encodeURIComponent(g_activityBase.listId) + '&selectedWeb=' + encodeURIComponent(web.val()) +
        '&selectedList=' + encodeURIComponent(list.val()), null, function (value) {
        var chosen = JSON.parse(value);
        if (!chosen.listId) {
            return;
        }
        web.val(chosen.webId);
        list.val(chosen.listId);
        __doPostBack(eventTarget, '');
    });
}

// QueryDataActivity: the chain of the lists' conditions, kept in hfCondition (one QueryCondition JSON per '$$__$$') and
// posted as the queryCondition fields. An entry's condition is set on QueryCondition.aspx, opened on the list before it
// (the step's list for the first, else the list the entry before names); an entry on that list alone names that list.
var qd_splitter = '$$__$$';

function qd_entries() {
    var text = $("input[id$='hfCondition']").val();
    return text ? text.split(qd_splitter) : [];
}

function qd_previousList(entries, index) {
    if (index == 0) {
        return { web: $("input[id$='returnWebId']").val(), list: $("input[id$='returnListId']").val(), title: $("span[id$='listName']").text() };
    }
    var before = JSON.parse(entries[index - 1]);
    return { web: before.WebId, list: before.ListId, title: before.ListTitle };
}

function qd_editCondition(index) {
    var entries = qd_entries();
    var previous = qd_previousList(entries, index);
    qd_dialog('QueryCondition.aspx', '&selectedWeb=' + encodeURIComponent(previous.web) + '&selectedList=' + encodeURIComponent(previous.list),
        index < entries.length ? entries[index] : null, function (value) {
        var entry = JSON.parse(value);
        if (!entry.ListId) {
            entry.WebId = previous.web;
            entry.ListId = previous.list;
            entry.ListTitle = previous.title;
        }
        entries[index] = JSON.stringify(entry);
        qd_showEntries(entries);
    });
}

function qd_showEntries(entries) {
    var hidden = $("input[id$='hfCondition']").val(entries.join(qd_splitter));
    $("input[name='queryCondition']").remove();
    var box = $('#qd_entries');
    if (box.length == 0) {
        box = $("<div id='qd_entries'></div>").insertAfter(hidden);
    }
    box.empty();
    $.each(entries, function (index, text) {
        $("<input type='hidden' name='queryCondition' />").val(text).insertAfter(hidden);
        var entry = JSON.parse(text);
        var condition = entry.ConditionStr ? $($.parseXML(entry.ConditionStr)).find('AdvancedContent').text() : '';
        var row = $('<div></div>').text((index + 1) + '. ' + $('<div/>').html(entry.ListTitle || '').text() + ': ' + condition + ' ').appendTo(box);
        $("<a href='#'>Edit</a>").click(function () { qd_editCondition(index); return false; }).appendTo(row);
        row.append(' ');
        $("<a href='#'>Delete</a>").click(function () { entries.splice(index, 1); qd_showEntries(entries); return false; }).appendTo(row);
    });
    if ($("input[id$='returnListId']").val()) {
        $("<a href='#'>Add condition</a>").click(function () { qd_editCondition(entries.length); return false; }).appendTo(box);
    }
}

$(function () {
    // A picker whose OK succeeded defined closepage(): it hands its value back.
    if (typeof closepage == 'function') {
        closepage();
        return;
    }

    if (typeof g_UserDatas != 'undefined') {
        Form.show();
    }
    if (typeof g_variables != 'undefined') {
        filterVariables($("input[id*='DataTypeRadios']:checked")[0]);
    }

    var type = $("input[id*='rblType']:checked");
    if (type.length > 0 && typeof regVariableName != 'undefined') {
        ChangePanel(type[0]);
    }

    // A picker opened to edit: the value its opener holds (in the field gIdContainer names), posted to fill the page.
    if (typeof gIsPostBack != 'undefined' && !gIsPostBack && gIsEdit) {
        var openerId = document.getElementById(gIdContainer).value;
        var frames = [window.parent];
        for (var f = 0; f < window.top.frames.length; f++) {
            frames.push(window.top.frames[f]);
        }
        for (var i = 0; i < frames.length; i++) {
            var field = frames[i].document.getElementById(openerId);
            if (field) {
                document.getElementById(gValueContainer).value = field.value;
                __doPostBack('', '');
                break;
            }
        }
    }

    var page = location.pathname.substring(location.pathname.lastIndexOf('/') + 1).toLowerCase();

    // QueryDataActivity: the list (its columns come back with the page) and the chain of conditions.
    if (page == 'querydataactivity.aspx') {
        $("<a href='#'>Select list</a>").click(function () { qd_selectList('__changelist__'); return false; }).insertAfter($("span[id$='listName']")).before(' ');
        qd_showEntries(qd_entries());
    }

    // QueryCondition: the entry being edited (the dialog's argument) is posted to fill the page once; matching with
    // another list asks for that list, and matching the list alone drops it (each clears the editors).
    if (page == 'querycondition.aspx') {
        var entry = window.frameElement ? window.frameElement.dialogArgs : null;
        if (entry && $("input[id$='HFDataLoaded']").val() != 'true') {
            var loaded = JSON.parse(entry);
            $('#_returnValue').val(entry);
            $("input[id$='returnWebId']").val(loaded.MatchType == '1' ? String(loaded.WebId) : '');
            $("input[id$='returnListId']").val(loaded.MatchType == '1' ? String(loaded.ListId) : '');
            __doPostBack('__loadcondition__', '');
            return;
        }
        $("select[id$='DDLMatchType']").change(function () {
            if (this.value == '1') {
                qd_selectList('__changematchconditionlist__');
            } else {
                $("input[id$='returnWebId'], input[id$='returnListId']").val('');
                __doPostBack('__changematchconditionlist__', '');
            }
        });
    }
    var ok = $("input[id$='btnOk']");
    $("input[id$='btnCancel']").filter(function () { return !this.getAttribute('onclick'); }).click(function () {
        SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.cancel);
        return false;
    });

    // SetBasicInfo: the name (required, no characters a file name can't hold, 255 at most; a changed one not taken
    // by another workflow of the list) and description, handed to the designer, which saves them.
    if (page == 'setbasicinfo.aspx') {
        ok.click(function () {
            var name = stringTrim($("input[id$='txtName']").val());
            var description = $("textarea[id$='txtDescription'], input[id$='txtDescription']").val();
            $("[id$='txtNameRequired'], [id$='txtWorkflowNameInvalid'], [id$='txtWorkflowNameTooLong']").hide();
            if (name == '') {
                $("[id$='txtNameRequired']").show();
                return false;
            }
            if (/[~"#%&*:<>?\/\\{|}]/.test(name)) {
                $("[id$='txtWorkflowNameInvalid']").show();
                return false;
            }
            if (name.length > 255) {
                $("[id$='txtWorkflowNameTooLong']").show();
                return false;
            }
            var value = JSON.stringify({ name: name, description: description });
            if (name == $("input[id$='txtOriginalName']").val()) {
                wf_close(value);
                return false;
            }
            wf_post({ _method: 'IsWorkflowExist', workflowName: name, listID: workflowBaseInfo.listID }, function (exists) {
                if (exists) {
                    $("[id$='txtWorkflowNameInvalid']").show();
                } else {
                    wf_close(value);
                }
            });
            return false;
        });
    }

    // StartOption: how the workflow starts and its task list, handed to the designer (SetStartOptions' fields).
    if (page == 'startoption.aspx') {
        ok.click(function () {
            wf_close(JSON.stringify({
                manual: String($("input[id$='chkStartmanullay']")[0].checked),
                created: String($("input[id$='chkStartOnCreated']")[0].checked),
                modified: String($("input[id$='chkStartOnModified']")[0].checked),
                taskListId: $("select[id$='listboxTaskList']").val()
            }));
            return false;
        });
    }

    // VariablesSettings: done.
    $("input[id$='btnOK']").click(function () {
        wf_close('');
        return false;
    });

    // RecoverWorkfow: the designer takes the published version as its draft.
    if (page == 'recoverworkfow.aspx') {
        ok.click(function () {
            wf_close('');
            return false;
        });
    }
});
