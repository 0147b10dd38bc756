// Stand-in for the client side of SharePoint's GroupedItemPicker (GipInitializeGroup), which no registry serves:
// the candidates of the chosen group, the chosen items, Add and Remove, and the picker's hidden field
// ("<picker>_data", the chosen ids one a line) kept in step with the chosen items.
function GipInitializeGroup(m, groupId, candidateId, resultId, descriptionId, addId, removeId, dataId, initialId, pickerId, minimumWidth, autoSort, updateSelection) {
    var byId = function (id) { return id ? document.getElementById(id) : null; };
    m.group = byId(groupId);
    m.candidate = byId(candidateId);
    m.result = byId(resultId);
    m.description = byId(descriptionId);
    m.data = byId(dataId);
    if (!m.candidate || !m.result || !m.data) return;
    if (minimumWidth > 0) {
        m.candidate.style.minWidth = minimumWidth + "px";
        m.result.style.minWidth = minimumWidth + "px";
    }
    // Every candidate, in its order, whatever group is shown.
    m.items = [];
    for (var i = 0; i < m.candidate.options.length; i++) {
        m.items.push(m.candidate.options[i]);
    }
    var add = byId(addId), remove = byId(removeId);
    if (add) add.addEventListener("click", function (e) { e.preventDefault(); GipAddSelectedItems(m); });
    if (remove) remove.addEventListener("click", function (e) { e.preventDefault(); GipRemoveSelectedItems(m); });
    m.candidate.addEventListener("dblclick", function () { GipAddSelectedItems(m); });
    m.result.addEventListener("dblclick", function () { GipRemoveSelectedItems(m); });
    m.candidate.addEventListener("change", function () { GipShowDescription(m, m.candidate); });
    m.result.addEventListener("change", function () { GipShowDescription(m, m.result); });
    if (m.group) m.group.addEventListener("change", function () { GipShowGroup(m); });
    GipShowGroup(m);
    GipSaveResult(m);
}

// Shows the candidates of the group chosen in the group list (all of them where there is no group list).
function GipShowGroup(m) {
    var group = m.group && m.group.selectedIndex >= 0 ? m.group.options[m.group.selectedIndex].value : null;
    while (m.candidate.options.length > 0) m.candidate.remove(0);
    for (var i = 0; i < m.items.length; i++) {
        var option = m.items[i];
        if (option.parentNode === m.result) continue;
        if (group === null || option.getAttribute("group") === group) {
            option.selected = false;
            m.candidate.appendChild(option);
        }
    }
}

function GipShowDescription(m, list) {
    if (!m.description || list.selectedIndex < 0) return;
    m.description.innerText = list.options[list.selectedIndex].title || " ";
}

function GipAddSelectedItems(m) {
    var moved = [];
    for (var i = 0; i < m.candidate.options.length; i++) {
        if (m.candidate.options[i].selected) moved.push(m.candidate.options[i]);
    }
    for (var j = 0; j < moved.length; j++) {
        moved[j].selected = false;
        m.result.appendChild(moved[j]);
    }
    GipSaveResult(m);
}

function GipRemoveSelectedItems(m) {
    var moved = [];
    for (var i = 0; i < m.result.options.length; i++) {
        if (m.result.options[i].selected) moved.push(m.result.options[i]);
    }
    for (var j = 0; j < moved.length; j++) {
        moved[j].selected = false;
        if (m.items.indexOf(moved[j]) < 0) m.items.push(moved[j]);
        m.result.removeChild(moved[j]);
    }
    GipShowGroup(m);
    GipSaveResult(m);
}

function GipSaveResult(m) {
    var ids = [];
    for (var i = 0; i < m.result.options.length; i++) {
        ids.push(m.result.options[i].value);
    }
    m.data.value = ids.join("\n");
}
