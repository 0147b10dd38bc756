// The workflow designer's page component (WorkflowDesigner.aspx.cs registers it with
// ElriFen.Workflow.PageComponent.initialize()): the ribbon's commands, which the page's getGlobalCommands, commandEnabled
// and handleCommand name, and the canvas. The page writes workflowID, isNew, listID, webUrl, previousPageUrl,
// needRecoverWorkflow and needSaveOrPublishedEnabled; the steps, as AjaxHandler.aspx renders them, are tables of class
// ActivityZone (activityID, configurationUrl, dialogWidth, dialogHeight) with a DropZone after each; the toolbox holds
// one tab per catalog with its activities (activityType). Dialogs open through SharePoint's SP.UI.ModalDialog.
var ElriFen = window.ElriFen || {};
ElriFen.Workflow = ElriFen.Workflow || {};

ElriFen.Workflow.PageComponent = {
    instance: {
        getId: function () { return 'ElriFen.Workflow.PageComponent'; },
        getFocusedCommands: function () { return []; },
        getGlobalCommands: function () { return getGlobalCommands(); },
        isFocusable: function () { return false; },
        canHandleCommand: function (commandId) { return commandEnabled(commandId); },
        handleCommand: function (commandId, properties, sequence) { return handleCommand(commandId, properties, sequence); }
    },

    initialize: function () {
        wf_initDesigner();
        SP.SOD.executeOrDelayUntilScriptLoaded(function () {
            SP.Ribbon.PageManager.get_instance().addPageComponent(ElriFen.Workflow.PageComponent.instance);
        }, 'SP.Ribbon.js');
    }
};

// A designer opened in a dialog (DialogMaster's ribbon) creates the variable there.
ElriFen.Workflow.MasterRibbon = {
    createVariable: function (isInDialog) { createVariable(isInDialog); }
};

var wf_texts = {};

// AjaxHandler.aspx: POST _method and the method's fields (listID and workflowID always: the handler checks the user's
// permission on them, and the form's names are read without letter case, so they stand for workflowId too); the
// answer is a ReturnValue (result, message, hasError).
function wf_ajax(method, fields, done) {
    var body = '_method=' + encodeURIComponent(method) + '&listID=' + encodeURIComponent(listID) + '&workflowID=' + encodeURIComponent(workflowID);
    for (var name in fields) {
        body += '&' + name + '=' + encodeURIComponent(fields[name]);
    }
    var request = new XMLHttpRequest();
    request.open('POST', webUrl + '/_layouts/ElriFen.Workflow/AjaxHandler.aspx', true);
    request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    request.onreadystatechange = function () {
        if (request.readyState != 4) {
            return;
        }
        var answer;
        try {
            answer = JSON.parse(request.responseText);
        } catch (e) {
            answer = { hasError: true, message: request.status + ' ' + request.statusText };
        }
        if (answer.hasError) {
            alert(answer.message);
            return;
        }
        done(answer.result);
    };
    request.send(body);
}

function wf_dialog(page, query, title, width, height, onOk, onCancel) {
    SP.UI.ModalDialog.showModalDialog({
        url: webUrl + '/_layouts/ElriFen.Workflow/' + page + '?workflowID=' + encodeURIComponent(workflowID) + '&listID=' + encodeURIComponent(listID) + query,
        title: title,
        width: width,
        height: height,
        dialogReturnValueCallback: function (result, value) {
            if (result == SP.UI.DialogResult.OK && onOk) {
                onOk(value);
            } else if (result != SP.UI.DialogResult.OK && onCancel) {
                onCancel();
            }
        }
    });
}

function wf_initDesigner() {
    var tabs = document.querySelectorAll('.ToolBox a.Tab');
    for (var i = 0; i < tabs.length; i++) {
        tabs[i].onclick = function () {
            for (var j = 0; j < tabs.length; j++) {
                tabs[j].nextSibling.style.display = tabs[j] == this ? '' : 'none';
            }
        };
    }
    var activities = document.querySelectorAll('.ToolBox div.Activity');
    for (var k = 0; k < activities.length; k++) {
        activities[k].draggable = true;
        activities[k].ondragstart = function (e) {
            e.dataTransfer.setData('text', this.getAttribute('activityType'));
        };
    }
    var canvas = wf_canvas();
    canvas.ondragover = function (e) {
        if (wf_dropTarget(e.target)) {
            e.preventDefault();
        }
    };
    canvas.ondrop = function (e) {
        var target = wf_dropTarget(e.target);
        if (target) {
            e.preventDefault();
            wf_addActivity(e.dataTransfer.getData('text'), target);
        }
    };
    canvas.onclick = wf_canvasClick;

    wf_ajax('GetResourceByName', {}, function (result) {
        for (var i = 0; i < result.length; i++) {
            wf_texts[result[i].Key] = result[i].Value;
        }
        wf_decorate(canvas);
        if (document.getElementById('IsWorkflowExist').value == 'false') {
            alert(wf_texts.WorkflowDesigner_WFNonExist);
        } else if (isNew) {
            addNewWorkflow();
        } else if (needRecoverWorkflow) {
            // The canvas shows the saved version: recovered, the draft's changes are saved and shown; declined, the
            // draft goes back to the saved version.
            wf_dialog('RecoverWorkfow.aspx', '', wf_texts.WorkflowDesigner_recoverWorkflow, 400, 200, function () {
                wf_ajax('SaveWorkflow', {}, function () { location.reload(); });
            }, function () {
                wf_ajax('OverrideDraft', {}, function () { });
            });
        }
    });
}

function wf_canvas() {
    return document.querySelector('.WorkSpace');
}

// Where a dragged activity lands: a drop zone, or the empty canvas (the workflow's first step).
function wf_dropTarget(element) {
    for (; element; element = element.parentNode) {
        if (element.className == 'DropZone') {
            return element;
        }
        if (element == wf_canvas()) {
            return element.querySelector('table.ActivityZone') ? null : element;
        }
    }
    return null;
}

// The step's path from the root: the activityIDs of the zones around it, comma-separated (sequenceActivityID).
function wf_path(zone) {
    var ids = [];
    for (var element = zone; element && element != wf_canvas(); element = element.parentNode) {
        if (element.tagName == 'TABLE' && /\bActivityZone\b/.test(element.className)) {
            ids.unshift(element.getAttribute('activityID'));
        }
    }
    return ids.join(',');
}

function wf_zoneOf(element) {
    for (; element && element != wf_canvas(); element = element.parentNode) {
        if (element.tagName == 'TABLE' && /\bActivityZone\b/.test(element.className)) {
            return element;
        }
    }
    return null;
}

function wf_parse(html) {
    var holder = document.createElement('div');
    holder.innerHTML = html;
    return holder;
}

// A step's edit-labels and delete links (its dialog opens on a click on the step itself).
function wf_decorate(root) {
    var zones = root.querySelectorAll('table.ActivityZone');
    for (var i = 0; i < zones.length; i++) {
        var zone = zones[i];
        if (/\bBranch\b/.test(zone.className) || zone.getAttribute('wfDecorated')) {
            continue;
        }
        zone.setAttribute('wfDecorated', 'true');
        var links = document.createElement('div');
        links.className = 'ActivityLinks';
        links.innerHTML = "<a href='javascript:void(0)' wfCommand='labels'></a> <a href='javascript:void(0)' wfCommand='delete'></a>";
        links.firstChild.appendChild(document.createTextNode(wf_texts.WorkflowDesigner_EditLabels));
        links.lastChild.appendChild(document.createTextNode(wf_texts.WorkflowDesigner_Delete));
        if (zone.getAttribute('deletable') == 'false') {
            links.removeChild(links.lastChild);
        }
        var cell = zone.rows[0].cells[0];
        cell.insertBefore(links, cell.firstChild);
    }
}

function wf_canvasClick(e) {
    var zone = wf_zoneOf(e.target);
    if (!zone || /\bBranch\b/.test(zone.className)) {
        return;
    }
    var path = wf_path(zone);
    var command = e.target.getAttribute('wfCommand');
    if (command == 'delete') {
        if (confirm(wf_texts.WorkflowDesigner_cinfirmDeleteActivity)) {
            wf_ajax('DeleteActivity', { sequenceActivityID: path }, function () {
                var next = zone.nextSibling;
                if (next && next.className == 'DropZone') {
                    next.parentNode.removeChild(next);
                }
                zone.parentNode.removeChild(zone);
            });
        }
    } else if (command == 'labels') {
        wf_dialog('EditLables.aspx', '&sequenceActivityID=' + encodeURIComponent(path), wf_texts.WorkflowDesigner_ConfigureActivityLabel, 400, 300, function () {
            wf_refreshActivity(zone, path);
        });
    } else if (zone.getAttribute('editable') != 'false' && zone.getAttribute('configurationUrl')) {
        wf_dialog(zone.getAttribute('configurationUrl'), '&sequenceActivityID=' + encodeURIComponent(path), wf_texts.WorkflowDesigner_ConfigureActivity,
            parseInt(zone.getAttribute('dialogWidth'), 10), parseInt(zone.getAttribute('dialogHeight'), 10), function () {
                wf_refreshActivity(zone, path);
            });
    }
    e.stopPropagation();
}

// The zone's own container of that class (not one of a step in its branches).
function wf_own(zone, className) {
    var found = zone.querySelectorAll('.' + className);
    for (var i = 0; i < found.length; i++) {
        if (wf_zoneOf(found[i]) == zone) {
            return found[i];
        }
    }
    return null;
}

// The step as AjaxHandler renders it now, its branches' steps kept.
function wf_refreshActivity(zone, path) {
    wf_ajax('GetActivityHtml', { sequenceActivityID: path }, function (result) {
        var fresh = wf_parse(result.activityui).firstChild;
        var containers = ['LeftBranch', 'RightBranch', 'LoopBody'];
        var pairs = [];
        for (var i = 0; i < containers.length; i++) {
            pairs.push([wf_own(zone, containers[i]), fresh.querySelector('.' + containers[i])]);
        }
        for (var j = 0; j < pairs.length; j++) {
            var from = pairs[j][0], to = pairs[j][1];
            if (from && to) {
                to.innerHTML = '';
                while (from.firstChild) {
                    to.appendChild(from.firstChild);
                }
            }
        }
        zone.parentNode.replaceChild(fresh, zone);
        wf_decorate(fresh.parentNode);
    });
}

// Adds the toolbox's activity where it was dropped: after the step before the drop zone, first in the branch or
// loop around it, or first in the workflow.
function wf_addActivity(typeId, target) {
    var relativeIDs = '';
    var relation = '';
    var before = target.previousSibling;
    if (target != wf_canvas() && before && before.tagName == 'TABLE') {
        relativeIDs = wf_path(before);
    } else if (wf_zoneOf(target)) {
        relativeIDs = wf_path(wf_zoneOf(target));
        relation = 'Child';
    }
    wf_ajax('AddActivity', { relativeIDs: relativeIDs, typeId: typeId, relation: relation, activityID: '' }, function (result) {
        var added = wf_parse(result.activityui + "<div class='DropZone'><img src='/_layouts/ElriFen.Workflow/Images/drop_act_here_def.png' /></div>");
        var zone = added.firstChild;
        var parent = target == wf_canvas() ? target : target.parentNode;
        var next = target == wf_canvas() ? null : target.nextSibling;
        while (added.firstChild) {
            parent.insertBefore(added.firstChild, next);
        }
        wf_decorate(parent);
        wf_addBranches(zone);
    });
}

// A condition or approval gets its two branches (each added first, so the right one goes in first), a loop the branch
// it renders.
function wf_addBranches(zone) {
    var path = wf_path(zone);
    var loopBranch = zone.querySelector('.LoopBody table.ActivityZone');
    if (loopBranch) {
        wf_ajax('AddActivity', { relativeIDs: path, typeId: 'Branch', relation: 'Child', activityID: loopBranch.getAttribute('activityID') }, function () { });
        return;
    }
    var right = zone.querySelector('.RightBranch');
    var left = zone.querySelector('.LeftBranch');
    if (!right || !left) {
        return;
    }
    wf_ajax('AddActivity', { relativeIDs: path, typeId: 'Branch', relation: 'Child', activityID: '' }, function (first) {
        right.innerHTML = first.activityui;
        wf_ajax('AddActivity', { relativeIDs: path, typeId: 'Branch', relation: 'Child', activityID: '' }, function (second) {
            left.innerHTML = second.activityui;
        });
    });
}

// The ribbon's commands.
function manageWorkflow() {
    location.href = webUrl + '/_layouts/ElriFen.Workflow/WorkflowSettings.aspx?ListID=' + encodeURIComponent(listID);
}

// A new workflow: its name and description, then the designer opens it; from a saved one, first a new designer.
function addNewWorkflow() {
    if (!isNew) {
        location.href = webUrl + '/_layouts/ElriFen.Workflow/WorkflowDesigner.aspx?listID=' + encodeURIComponent(listID) + '&src=' + encodeURIComponent(previousPageUrl);
        return;
    }
    SP.UI.ModalDialog.showModalDialog({
        url: webUrl + '/_layouts/ElriFen.Workflow/SetBasicInfo.aspx?listID=' + encodeURIComponent(listID),
        title: wf_texts.WorkflowDesigner_SetBaseInfo,
        width: 500,
        height: 300,
        dialogReturnValueCallback: function (result, value) {
            if (result != SP.UI.DialogResult.OK) {
                return;
            }
            var info = JSON.parse(value);
            wf_ajax('AddWorkflow', { workflowName: info.name, workflowDescription: info.description }, function () {
                location.href = webUrl + '/_layouts/ElriFen.Workflow/WorkflowDesigner.aspx?listID=' + encodeURIComponent(listID) + '&workflowID=' + encodeURIComponent(workflowID) + '&src=' + encodeURIComponent(previousPageUrl);
            });
        }
    });
}

function saveWorkflow() {
    wf_ajax('SaveWorkflow', {}, function () {
        alert(wf_texts.WorkflowDesigner_saveWFSuccess);
    });
}

function deleteWorkflow() {
    if (!confirm(wf_texts.WorkflowDesigner_confirmDelete)) {
        return;
    }
    if (isNew) {
        location.href = previousPageUrl;
        return;
    }
    wf_ajax('DeleteWorkflow', {}, function () {
        alert(wf_texts.WorkflowDesigner_successDeleteWF);
        location.href = previousPageUrl;
    });
}

// Publishes when every step's settings are complete; otherwise the incomplete steps are marked.
function publishWorkflow() {
    wf_ajax('CheckAllActivities', {}, function (invalid) {
        if (invalid.length > 0) {
            for (var i = 0; i < invalid.length; i++) {
                var zone = wf_canvas().querySelector("table.ActivityZone[activityID='" + invalid[i] + "']");
                if (zone) {
                    zone.style.outline = '2px solid red';
                }
            }
            alert(wf_texts.WorkflowDesigner_alertPublishNonValid);
            return;
        }
        wf_ajax('PublishWorkflow', {}, function (published) {
            alert(published ? wf_texts.WorkflowDesigner_tipPublishSuccessful : wf_texts.WorkflowDesigner_tipPublishFailed);
        });
    });
}

function resetWorkflowBasicInfo() {
    wf_dialog('SetBasicInfo.aspx', '', wf_texts.WorkflowDesigner_SetBaseInfo, 500, 300, function (value) {
        var info = JSON.parse(value);
        wf_ajax('ResetBasicInfo', { name: info.name, description: info.description }, function () {
            alert(wf_texts.WorkflowDesigner_setBaseInfoSuccessful);
        });
    });
}

function setStartOptions() {
    wf_dialog('StartOption.aspx', '', wf_texts.WorkflowDesigner_StartOptions, 500, 300, function (value) {
        var options = JSON.parse(value);
        wf_ajax('SetStartOptions', options, function () { });
    });
}

// In a step's dialog ('true') the dialog's page is posted back to show the new variable.
function createVariable(isInDialog) {
    wf_dialog('AddVariable.aspx', '', wf_texts.WorkflowDesigner_AddVariable, 500, 450, function () {
        if (isInDialog == 'true') {
            __doPostBack('VariablePicker', 'RefreshThisPage');
        }
    });
}

function manageVariables() {
    wf_dialog('VariablesSettings.aspx', '', wf_texts.WorkflowDesigner_VariablesSettings, 500, 450, null);
}
