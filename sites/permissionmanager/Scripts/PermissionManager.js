// The Permission Manager console (Main.aspx): the scope tree and the grids that Services/DataGrid.asmx describes, the
// toolbars' dialogs (their texts are window.permissionManagerResources, written by Main.aspx.cs) and the service calls
// of their jobs, the operation logs' result detail (window.resultDetailDialog) and the licence message
// (window.permissionManagerLicenseInfo). Dojo (the Dojo master loads it) does the requests; the page is plain DOM.
var pm = { res: {}, node: null, section: null, pagNode: null };

// A call of a service method (JSON, as the services' ScriptService answers it): the answer's "d", a JSON text parsed.
pm.call = function (service, method, params) {
    return new Promise(function (resolve, reject) {
        require(["dojo/request/xhr"], function (xhr) {
            xhr.post("Services/" + service + ".asmx/" + method, {
                data: JSON.stringify(params || {}), handleAs: "json",
                headers: { "Content-Type": "application/json; charset=utf-8" }
            }).then(function (answer) {
                var d = answer ? answer.d : null;
                if (typeof d === "string" && /^\s*[\[{]/.test(d)) { d = JSON.parse(d); }
                resolve(d);
            }, function (error) {
                var message = error.message;
                try { message = JSON.parse(error.response.text).Message; } catch (e) { }
                pm.alert(message);
                reject(error);
            });
        });
    });
};

pm.el = function (tag, attributes, children) {
    var element = document.createElement(tag);
    for (var name in attributes || {}) {
        if (name === "html") { element.innerHTML = attributes[name]; }
        else if (name === "text") { element.textContent = attributes[name]; }
        else if (name.indexOf("on") === 0) { element[name] = attributes[name]; }
        else { element.setAttribute(name, attributes[name]); }
    }
    (children || []).forEach(function (child) { if (child) { element.appendChild(typeof child === "string" ? document.createTextNode(child) : child); } });
    return element;
};

// A dialog: a title, its sections (each a heading, a description and its fields) and its buttons.
pm.dialog = function (title, sections, buttons) {
    var box = pm.el("div", { "class": "pmDialog", style: "position:fixed;top:40px;left:25%;width:50%;max-height:80%;overflow:auto;background:#fff;border:1px solid #666;padding:8px;z-index:1000" });
    box.appendChild(pm.el("h2", { text: title }));
    sections.forEach(function (section) {
        if (section.nodeType) { box.appendChild(section); return; }
        box.appendChild(pm.el("h3", { text: section[0] }));
        if (section[1]) { box.appendChild(pm.el("p", { text: section[1] })); }
        (section[2] || []).forEach(function (field) { box.appendChild(field); });
    });
    var bar = pm.el("div");
    box.close = function () { if (box.parentNode) { box.parentNode.removeChild(box); } };
    (buttons || []).forEach(function (button) {
        bar.appendChild(pm.el("button", { type: "button", text: button[0], onclick: function () { button[1] ? button[1](box) : box.close(); } }));
    });
    box.appendChild(bar);
    document.body.appendChild(box);
    return box;
};

pm.alert = function (message) {
    pm.dialog(pm.res.Dialog_Confirm_Title || "", [pm.el("p", { text: message })], [[pm.res.ConfirmDialog_OkLabel]]);
};

pm.confirm = function (message, yes) {
    pm.dialog(pm.res.Dialog_Confirm_Title, [pm.el("p", { text: message })],
        [[pm.res.ConfirmDialog_YesLabel, function (box) { box.close(); yes(); }], [pm.res.ConfirmDialog_NoLabel]]);
};

// A grid from a column structure ({name, field, width}; a name may be markup) and its rows; rows can be ticked.
pm.grid = function (structure, items, selectable) {
    var table = pm.el("table", { border: "1", cellspacing: "0", style: "width:100%;border-collapse:collapse" });
    var head = pm.el("tr");
    if (selectable) { head.appendChild(pm.el("th", { style: "width:20px" })); }
    structure.forEach(function (column) { head.appendChild(pm.el("th", { html: column.name || column.title || "", style: "width:" + (column.width || "auto") })); });
    table.appendChild(head);
    if (!items || items.length === 0) {
        table.appendChild(pm.el("tr", {}, [pm.el("td", { colspan: structure.length + 1, text: pm.res.DataGrid_NoDataMessage })]));
    }
    (items || []).forEach(function (item, index) {
        var row = pm.el("tr");
        row.item = item;
        if (selectable) { row.appendChild(pm.el("td", {}, [pm.el("input", { type: "checkbox", "class": "pmRowCheck", "data-index": index })])); }
        structure.forEach(function (column) {
            var value = column.field ? item[column.field] : "";
            if (column.field === "FormatMembers") { value = String(item.Members); }
            if (value === null || value === undefined) { value = ""; }
            row.appendChild(pm.el("td", column.field === "Detail" ? { html: value } : { text: String(value) }));
        });
        table.appendChild(row);
    });
    table.checkedItems = function () {
        return Array.prototype.filter.call(table.querySelectorAll(".pmRowCheck"), function (box) { return box.checked; })
            .map(function (box) { return items[+box.getAttribute("data-index")]; });
    };
    return table;
};

// The rows a toolbar button works on: the ticked rows of the grid, else the row of the node picked in the tree.
pm.selectedItems = function () {
    var grid = document.getElementById(pm.section === "pag" ? "PeopleAndGroupsGrid" : pm.section === "search" ? "SearchGrid" : "ScopeGrid").lastChild;
    var items = grid && grid.checkedItems ? grid.checkedItems() : [];
    var node = pm.section === "pag" ? pm.pagNode : pm.node;
    if (items.length === 0 && node && node.row) { items = [node.row]; }
    return items;
};

pm.scopeNames = function (items) {
    return pm.el("ul", {}, items.map(function (item) { return pm.el("li", { text: item.Title || item.Name || item.Url || item.Id }); }));
};

pm.input = function (id) { return pm.el("input", { type: "text", id: id, style: "width:90%" }); };

pm.check = function (id, label, checked, radioName) {
    var box = pm.el("input", { type: radioName ? "radio" : "checkbox", id: id, name: radioName || id });
    box.checked = !!checked;
    return pm.el("div", {}, [box, pm.el("label", { "for": id, text: label })]);
};

pm.value = function (id) { return document.getElementById(id).value; };
pm.checked = function (id) { return document.getElementById(id).checked; };

// Names typed in a people field (";" between them), resolved by the search service to their login names.
pm.resolve = function (names, siteId) {
    var list = names.split(";").map(function (name) { return name.trim(); }).filter(function (name) { return name; });
    if (list.length === 0) { pm.alert(pm.res.PeoplePicker_Required); return Promise.reject(); }
    return pm.call("SearchManager", "ResolvePrincipal", { webAppId: "", siteId: siteId, names: list.join("^_;_^"), principalType: 15 })
        .then(function (dtos) {
            var logins = [], unknown = [];
            logins.entries = [];
            dtos.forEach(function (dto) {
                if (dto.Entries && dto.Entries.length > 0) { logins.push(dto.Entries[0].LoginName); logins.entries.push(dto.Entries[0]); } else { unknown.push(dto.PassInName); }
            });
            if (unknown.length > 0) { pm.alert(pm.res.PeoplePicker_NoMatch + ": " + unknown.join("; ")); throw new Error("unresolved"); }
            return logins;
        });
};

// The result of an operation: its detail log (LogManager), in the result detail dialog.
window.resultDetailDialog = {
    ShowDetail: function (id, title) {
        pm.call("LogManager", "GetPermissionDetailLog", { actionId: +id }).then(function (detail) {
            var body = [];
            ((detail && detail.Propertys) || []).forEach(function (property) { body.push(pm.el("div", { text: property.Key + ": " + property.Value })); });
            ((detail && detail.Messages) || []).forEach(function (message) { body.push(pm.el("p", { text: message })); });
            var show = function () { pm.dialog(title, body, [[pm.res.Dialog_ResultDetail_Close, function (box) { box.close(); pm.refresh(); }]]); };
            if (detail && detail.Structure && detail.Structure.length > 0) { body.push(pm.grid(detail.Structure, detail.Items)); show(); return; }
            // Logs of other kinds (group members, ...): their detail rows as they are.
            pm.call("LogManager", "GetOperationDetailLogInfos", { actionId: +id }).then(function (rows) {
                var columns = Object.keys((rows && rows[0]) || {}).map(function (field) { return { name: field, field: field }; });
                body.push(pm.grid(columns, rows));
                show();
            });
        });
    }
};

// ---- The scope tree: web applications, their site collections, webs, lists, folders and items (DataGrid.asmx).
pm.treeNode = function (label, node, row, container, onPick) {
    var item = pm.el("li");
    var toggle = pm.el("a", { href: "javascript:void(0)", text: node ? "+ " : "\u00a0\u00a0 ", style: "text-decoration:none" });
    var text = pm.el("a", { href: "javascript:void(0)", text: label, "class": "pmTreeLabel" });
    var children = pm.el("ul", { style: "display:none" });
    var entry = { label: label, node: node, row: row, element: item, children: children, loaded: false };
    toggle.onclick = function () {
        if (!node) { return; }
        if (children.style.display === "none") { pm.expand(entry, onPick); } else { children.style.display = "none"; toggle.textContent = "+ "; }
    };
    text.onclick = function () {
        Array.prototype.forEach.call(document.querySelectorAll(".pmTreeLabel"), function (label) { label.style.fontWeight = ""; });
        text.style.fontWeight = "bold";
        onPick(entry);
    };
    entry.toggle = toggle;
    item.appendChild(toggle); item.appendChild(text); item.appendChild(children);
    container.appendChild(item);
    return entry;
};

pm.expand = function (entry, onPick) {
    entry.children.style.display = "";
    entry.toggle.textContent = "- ";
    if (entry.loaded) { return Promise.resolve(); }
    entry.loaded = true;
    return pm.childNodes(entry).then(function (nodes) {
        nodes.forEach(function (child) { pm.treeNode(child[0], child[1], child[2], entry.children, onPick); });
    });
};

pm.items = function (node) { return pm.call("DataGrid", "GetTreeNodeItems", { nodeJson: JSON.stringify(node) }); };

// The node whose grid lists a row's children (null for a row without children).
pm.rowNode = function (row) {
    switch (row.ItemType) {
        case "WebApplication": return { type: "WebAppUrlZone", id: row.Id };
        case "RootSite": case "SiteCollection": case "RootWeb": case "Portal": case "Web": case "SubSite":
            return { type: "ListTitle", id: row.WebId, siteId: row.SiteId, webId: row.WebId, urlZone: row.UrlZone };
        case "List": case "RootList":
            return { type: "TitleFilterListItem", id: row.Id, siteId: row.SiteId, webId: row.WebId, urlZone: row.UrlZone };
        case "Library": case "DocumentLibrary":
            return { type: "DocumentLibraryTitle", id: row.Id, siteId: row.SiteId, webId: row.WebId, urlZone: row.UrlZone };
        case "Folder": case "RootFolder": case "DocumentSet":
            return { type: "FolderTitle", id: row.Id, siteId: row.SiteId, webId: row.WebId, urlZone: row.UrlZone };
        default: return null;
    }
};

pm.childNodes = function (entry) {
    var node = entry.node;
    var toNodes = function (grid) {
        return ((grid && grid.Items) || []).map(function (row) {
            // A folder's row names no list: it is the list (or the folder's list) it was reached from.
            if (!row.ListId && /Folder|DocumentSet/.test(row.ItemType)) { row.ListId = entry.row.ListId || entry.row.Id; }
            return [row.Title || row.Name, pm.rowNode(row), row];
        });
    };
    if (node.type === "ListTitle") {
        // A web: its sub-webs, then its lists.
        return Promise.all([pm.items({ type: "SubWebTitle", siteId: node.siteId, webId: node.webId, urlZone: node.urlZone }), pm.items(node)])
            .then(function (grids) { return toNodes(grids[0]).concat(toNodes(grids[1])); });
    }
    return pm.items(node).then(toNodes);
};

pm.pickScope = function (entry) {
    pm.node = entry;
    if (pm.section === "cvp") { pm.showCVP(); }
    pm.showGrid();
};

pm.showGrid = function () {
    var host = document.getElementById("ScopeGrid");
    if (!pm.node || !pm.node.node) { host.innerHTML = ""; return Promise.resolve(); }
    var filter = pm.value("ScopeFilter");
    var request = filter ? pm.call("DataGrid", "GetFilterItems", { nodeJson: JSON.stringify(pm.node.node), filter: filter }) : pm.items(pm.node.node);
    return request.then(function (grid) {
        host.innerHTML = "";
        if (grid) { host.appendChild(pm.grid(grid.Structure, grid.Items, true)); }
    });
};

pm.refresh = function () { return pm.section === "pag" ? pm.showPeopleGrid() : pm.showGrid(); };

// The grids' refresh cell (DataGrid.asmx's column structures): the image reloads the grid; the cell's own clicks and
// presses stay off the grid.
window.RefreshClick = function (image, event) { event.stopPropagation(); pm.showGrid(); };
window.RefreshContainerClick = function (cell, event) { event.stopPropagation(); };
window.RefreshContainerDown = function (cell, event) { event.stopPropagation(); };
window.RefreshTopDown = function (image, event) { event.stopPropagation(); };
window.RefreshOver = function (image, event) { image.style.cursor = "pointer"; image.style.outline = "1px solid #999"; };
window.RefreshMove = function (image, event) { image.style.cursor = "pointer"; };
window.RefreshOut = function (image, event) { image.style.outline = ""; };
window.peopleAndGroupsManager = {
    RefreshButtonClick: function (event) { event.stopPropagation(); pm.showPeopleGrid(); }
};

// ---- The management toolbar.
pm.needItems = function () {
    var items = pm.selectedItems();
    if (items.length === 0) { pm.alert(pm.res.Error_SelectAnOption); }
    return items;
};

pm.siteOf = function (items) { return items[0].SiteId || (pm.node && pm.node.row && pm.node.row.SiteId); };

pm.grantDialog = function () {
    var items = pm.needItems(); if (items.length === 0) { return; }
    var siteId = pm.siteOf(items);
    Promise.all([pm.call("PermissionManager", "GetSitePermissionLevels", { items: siteId }),
        pm.call("PermissionManager", "GetSiteCollectionGroups", { items: siteId })]).then(function (answers) {
        var levels = answers[0] || [], groups = answers[1] || [];
        var levelBoxes = levels.filter(function (level) { return !level.IsHidden; }).map(function (level) { return pm.check("GrantLevel" + level.Id, level.DisplayName); });
        var groupList = pm.el("select", { id: "GrantGroup" }, groups.map(function (group) { return pm.el("option", { value: group.Id, text: group.Name || group.DisplayName || group.Text }); }));
        pm.dialog(pm.res.GrantDialog_Title, [
            [pm.res.GrantDialog_Scopes_Title, pm.res.GrantDialog_Scopes_Descripton, [pm.scopeNames(items)]],
            [pm.res.GrantDialog_AccountName_Title, pm.res.GrantDialog_AccountName_Description, [pm.el("label", { text: pm.res.GrantDialog_AccountName_UserName }), pm.input("GrantAccounts")]],
            [pm.res.GrantDialog_Permissions_Title, pm.res.GrantDialog_Permissions_Description,
                [pm.check("GrantToGroup", pm.res.GrantDialog_Permissions_AddAccounts, groups.length > 0, "GrantType"), groupList,
                 pm.check("GrantDirectly", pm.res.GrantDialog_Permissions_GrantAccountDirectly, groups.length === 0, "GrantType")].concat(levelBoxes)]
        ], [[pm.res.GrantDialog_Button_Grant, function (box) {
            var directly = pm.checked("GrantDirectly");
            var chosenLevels = levels.filter(function (level) { var b = document.getElementById("GrantLevel" + level.Id); return b && b.checked; })
                .map(function (level) { return { Id: String(level.Id), Text: level.DisplayName }; });
            var chosenGroups = directly ? [] : Array.prototype.filter.call(groupList.options, function (o) { return o.selected; })
                .map(function (o) { return { Id: o.value, Text: o.text }; });
            if (directly && chosenLevels.length === 0) { pm.alert(pm.res.GrantDialog_SelectPermissionLevelsError); return; }
            if (!directly && chosenGroups.length === 0) { pm.alert(pm.res.GrantDialog_SelectGroupError); return; }
            pm.resolve(pm.value("GrantAccounts"), siteId).then(function (logins) {
                var grant = function () {
                    return pm.call("PermissionManager", "GrantPermission", { items: JSON.stringify(items), grantProfileJsons: JSON.stringify(logins),
                        permissionLevelJsons: JSON.stringify(chosenLevels), groupJsons: JSON.stringify(chosenGroups), isGrandDirectly: directly })
                        .then(function (id) { box.close(); window.resultDetailDialog.ShowDetail(id, pm.res.GrantPermissionResultDialog_Title); });
                };
                // Permissions given directly need the scopes' own permissions: those that inherit break first, when the user agrees.
                var inheriting = items.filter(function (item) { return item.HasUniquePermission === false; });
                if (!directly || inheriting.length === 0) { return grant(); }
                pm.confirm(pm.res.ConfirmDialog_BreakInheritance, function () {
                    pm.call("PermissionManager", "BreakInheritedPermission", { json: JSON.stringify(inheriting), bBreakPermission: true }).then(function () {
                        inheriting.forEach(function (item) { item.HasUniquePermission = true; });
                        grant();
                    });
                });
            });
        }], [pm.res.GrantDialog_Button_Cancel]]);
    });
};

pm.removeDialog = function () {
    var items = pm.needItems(); if (items.length === 0) { return; }
    pm.dialog(pm.res.Dialog_RemovePermission_Title, [
        [pm.res.Dialog_RemovePermission_Scopes, pm.res.Dialog_RemovePermission_ScopesDescription, [pm.scopeNames(items)]],
        [pm.res.Dialog_RemovePermission_AccountName, pm.res.Dialog_RemovePermission_AccountNameDescription, [pm.input("RemoveAccounts")]],
        [pm.res.Dialog_RemovePermission_RemovePermission, pm.res.Dialog_RemovePermission_RemovePermissionDescription,
            [pm.check("RemoveDirectly", pm.res.Dialog_RemovePermission_RemovePermissionDirectly, true), pm.check("RemoveGroups", pm.res.Dialog_RemovePermission_RemovePermissionGroups, false)]]
    ], [[pm.res.Dialog_RemovePermission_Remove, function (box) {
        if (!pm.checked("RemoveDirectly") && !pm.checked("RemoveGroups")) { pm.alert(pm.res.Error_SelectAnOption); return; }
        pm.resolve(pm.value("RemoveAccounts"), pm.siteOf(items)).then(function (logins) {
            return pm.call("PermissionManager", "RemoveUserPermission", { loginNameJson: JSON.stringify(logins), selectedItemJson: JSON.stringify(items),
                removeGroup: pm.checked("RemoveGroups"), removeDirectly: pm.checked("RemoveDirectly") });
        }).then(function (id) { box.close(); window.resultDetailDialog.ShowDetail(id, pm.res.Dialog_ResultDetail_Title_RemoveUserPermission); });
    }], [pm.res.Dialog_RemovePermission_Cancel]]);
};

pm.cloneDialog = function () {
    var items = pm.needItems(); if (items.length === 0) { return; }
    pm.dialog(pm.res.Dialog_ClonePermission_Title, [
        [pm.res.Dialog_ClonePermission_Scope, pm.res.Dialog_ClonePermission_ScopeDescription, [pm.scopeNames(items)]],
        [pm.res.Dialog_ClonePermission_From, pm.res.Dialog_ClonePermission_FromDescription, [pm.input("CloneFrom")]],
        [pm.res.Dialog_ClonePermission_To, pm.res.Dialog_ClonePermission_ToDescription, [pm.input("CloneTo")]],
        [pm.res.Dialog_ClonePermission_Rule, pm.res.Dialog_ClonePermission_RuleDescription,
            [pm.check("CloneDirectly", pm.res.Dialog_ClonePermission_GroupAndUser, true), pm.check("CloneGroups", pm.res.Dialog_ClonePermission_GroupMembership, true),
             pm.check("CloneSub", pm.res.Dialog_ClonePermission_IncludeSub, false)]]
    ], [[pm.res.Dialog_ClonePermission_Clone, function (box) {
        if (!pm.checked("CloneDirectly") && !pm.checked("CloneGroups")) { pm.alert(pm.res.CloneDialog_SelectNoOperation); return; }
        var siteId = pm.siteOf(items);
        Promise.all([pm.resolve(pm.value("CloneFrom"), siteId), pm.resolve(pm.value("CloneTo"), siteId)]).then(function (logins) {
            return pm.call("PermissionManager", "ClonePermission", { items: JSON.stringify(items), fromProfile: JSON.stringify(logins[0][0]),
                toProfile: JSON.stringify(logins[1]), isCloneDirectly: pm.checked("CloneDirectly"), isCloneSPGroup: pm.checked("CloneGroups"), containsSubLevel: pm.checked("CloneSub") });
        }).then(function (id) { box.close(); window.resultDetailDialog.ShowDetail(id, pm.res.Dialog_ResultDetail_Title_Clone); });
    }], [pm.res.Dialog_ClonePermission_Cancel]]);
};

pm.inheritanceDialog = function () {
    var items = pm.needItems(); if (items.length === 0) { return; }
    pm.dialog(pm.res.Dialog_BreakInheritance_Title, [
        [pm.res.Dialog_BreakInheritance_Scope, pm.res.Dialog_BreakInheritance_ScopeDescription, [pm.scopeNames(items)]],
        [pm.res.Dialog_BreakInheritance_Operations, pm.res.Dialog_BreakInheritance_OperationsDescription,
            [pm.check("BreakInherit", pm.res.Dialog_BreakInheritance_BreakInheritOption, true, "Inheritance"), pm.check("Inherit", pm.res.Dialog_BreakInheritance_InheritOption, false, "Inheritance")]]
    ], [[pm.res.Dialog_BreakInheritance_Yes, function (box) {
        var broken = pm.checked("BreakInherit");
        pm.call("PermissionManager", "BreakInheritedPermission", { json: JSON.stringify(items), bBreakPermission: broken }).then(function (id) {
            // The rows (the picked node's among them) follow what was done, as after the grant's own break.
            items.forEach(function (item) { item.HasUniquePermission = broken; });
            box.close(); window.resultDetailDialog.ShowDetail(id, pm.res.Dialog_ResultDetail_Title_Inheritance);
        });
    }], [pm.res.Dialog_BreakInheritance_No]]);
};

pm.deadAccountDialog = function () {
    var items = pm.needItems(); if (items.length === 0) { return; }
    var siteId = pm.siteOf(items);
    var scopeName = items[0].Title || items[0].Url;
    pm.dialog(pm.res.Dialog_CleanDeadAccount_Title, [
        [pm.res.Dialog_CleanDeadAccount_Scope, pm.res.Dialog_CleanDeadAccount_ScopeDescription,
            [pm.el("p", { text: scopeName }), pm.check("DeadDeleted", pm.res.Dialog_CleanDeadAccount_DeletedInDomain, true), pm.check("DeadDisabled", pm.res.Dialog_CleanDeadAccount_DisabledInDomain, true)]]
    ], [[pm.res.Dialog_CleanDeadAccount_ScopeNext, function (box) {
        pm.call("AccountManager", "GetDeadUser", { siteId: siteId, isDelete: pm.checked("DeadDeleted"), isDisabled: pm.checked("DeadDisabled") }).then(function (users) {
            box.close();
            var grid = pm.grid([{ name: pm.res.Dialog_ClearDeadUserResult_LoginName, field: "LoginName", width: "40%" },
                { name: pm.res.Dialog_ClearDeadUserResult_DisplayName, field: "DisplayName", width: "30%" },
                { name: pm.res.Dialog_ClearDeadUserResult_StatusInDomain, field: "UserType", width: "30%" }], users, true);
            pm.dialog(pm.res.Dialog_CleanDeadAccount_Title, [[pm.res.Dialog_CleanDeadAccount_DeadAccounts, pm.res.Dialog_CleanDeadAccount_DeadAccountsDescription, [grid]],
                pm.el("p", { text: pm.res.Dialog_CleanDeadAccount_Notes })], [
                [pm.res.Dialog_CleanDeadAccount_PrevBack, function (list) { list.close(); pm.deadAccountDialog(); }],
                [pm.res.Dialog_CleanDeadAccount_PrevClear, function (list) {
                    var logins = grid.checkedItems().map(function (user) { return user.LoginName; });
                    if (logins.length === 0) { pm.alert(pm.res.Error_SelectAnOption); return; }
                    pm.call("AccountManager", "RemoveDeadUser", { siteId: siteId, json: JSON.stringify(logins), scopeName: scopeName })
                        .then(function (id) { list.close(); window.resultDetailDialog.ShowDetail(id, pm.res.Dialog_ResultDetail_Title_RemoveUser); });
                }], [pm.res.Dialog_CleanDeadAccount_PrevCancel]]);
        });
    }], [pm.res.Dialog_CleanDeadAccount_ScopeCancel]]);
};

pm.viewPermissionDialog = function () {
    var items = pm.needItems(); if (items.length === 0) { return; }
    pm.call("PermissionManager", "GetPermissionSets", { items: JSON.stringify(items) }).then(function (view) {
        var grid = pm.grid(view.GridLayouts, view.PermissionSets);
        // One scope: each account's permissions can be edited or deleted there.
        if (items.length === 1) {
            grid.rows[0].appendChild(pm.el("th", { text: pm.res.PermissionSettings_Actions }));
            (view.PermissionSets || []).forEach(function (set, index) {
                grid.rows[index + 1].appendChild(pm.el("td", {}, [
                    pm.el("button", { type: "button", text: pm.res.PermissionSettings_Button_Edit, onclick: function () { box.close(); pm.editPermissionDialog(items[0], set); } }),
                    pm.el("button", { type: "button", text: pm.res.PermissionSettings_Button_Delete, onclick: function () { box.close(); pm.deletePermission(items[0], set); } })]));
            });
        }
        var box = pm.dialog(pm.res.Dialog_EditPermission_UsersOrGroupsContentTitle, [pm.scopeNames(items), grid], [[pm.res.Dialog_ResultDetail_Close]]);
        box.id = "ViewPermissionDialog";
    });
};

pm.editPermissionDialog = function (item, set) {
    var itemJson = JSON.stringify([item]);
    pm.call("PermissionManager", "GetUserPermissionLevels", { item: itemJson, siteId: item.SiteId, loginName: set.PricipleName, isSPGroup: set.IsSPGroup }).then(function (levels) {
        var boxes = levels.map(function (level) { return pm.check("EditLevel" + level.Id, level.DisplayName, level.IsChecked); });
        pm.dialog(pm.res.Dialog_EditPermission_Title, [
            [pm.res.Dialog_EditPermission_UsersOrGroups, pm.res.Dialog_EditPermission_UsersOrGroupsDesc, [pm.el("p", { text: set.PricipleName })]],
            [pm.res.Dialog_EditPermission_ChoosePermissions, pm.res.Dialog_EditPermission_ChoosePermissionsDesc, boxes]
        ], [[pm.res.Dialog_EditPermission_Ok, function (box) {
            var chosen = levels.filter(function (level) { return pm.checked("EditLevel" + level.Id); }).map(function (level) { return { Id: String(level.Id), Text: level.DisplayName }; });
            if (chosen.length === 0) { pm.alert(pm.res.EditPermission_UnselectPermissionLevel); return; }
            pm.call("PermissionManager", "EditPermissionSets", { itemJson: itemJson, loginName: set.PricipleName, permissionLevelJsons: JSON.stringify(chosen), isSPGroup: set.IsSPGroup })
                .then(function (id) { box.close(); window.resultDetailDialog.ShowDetail(id, pm.res.Dialog_ResultDetail_Title_EditPermission); });
        }], [pm.res.Dialog_EditPermission_Cancel]]);
    });
};

// Deleting an account's permissions on a scope that inherits breaks the inheritance first (the confirmation says so).
pm.deletePermission = function (item, set) {
    pm.confirm(item.HasUniquePermission === false ? pm.res.Confirm_DeletePermission_Break : pm.res.Confirm_DeletePermission_NoBreak, function () {
        pm.call("PermissionManager", "DeletePermissionSet", { itemJson: JSON.stringify([item]), loginName: set.PricipleName, isSPGroup: set.IsSPGroup })
            .then(function (id) { window.resultDetailDialog.ShowDetail(id, pm.res.Dialog_ResultDetail_Title_DeletePermission); });
    });
};

pm.exportPermission = function () {
    var items = pm.needItems(); if (items.length === 0) { return; }
    pm.call("PermissionManager", "GetBase64String", { normalString: JSON.stringify(items) }).then(function (base64) {
        window.location.href = "ExportImportModule/ExportPermissionSetsForm.aspx?Items=" + encodeURIComponent(base64);
    });
};

// The import dialog (Main.aspx's ImportPermissionDialog): upload a .spb, see what it holds, merge or replace.
pm.importDialog = function () {
    var items = pm.needItems(); if (items.length === 0) { return; }
    var texts = document.getElementById("ImportPermissionDialog").cloneNode(true);
    texts.removeAttribute("id");
    texts.style.display = "";
    var file = pm.el("input", { type: "file", id: "ImportFile", name: "file", accept: ".spb" });
    var fileName = pm.el("input", { type: "hidden", name: "name" });
    var upload = pm.el("form", { method: "post", enctype: "multipart/form-data" }, [fileName, file]);
    var preview = pm.el("div", { id: "ImportPreview" });
    var uploaded = null;
    // The upload handler answers as Dojo's iframe transport reads it: the answer in a textarea.
    file.onchange = function () {
        fileName.value = file.files[0].name;
        require(["dojo/request/iframe"], function (iframe) {
            iframe.post("ExportImportModule/UploadHandler.ashx", { form: upload, handleAs: "text" }).then(function (text) {
                var answer = (new Function("return " + text))()[0];
                if (answer.errorMessage) { pm.alert(answer.errorMessage); return; }
                uploaded = answer.serverFileName;
                pm.call("PermissionManager", "GetImportFileProview", { fileName: uploaded }).then(function (sets) {
                    preview.innerHTML = "";
                    preview.appendChild(pm.grid([{ name: pm.res.ImportDialog_ImportPermissionsAccount, field: "Account", width: "50%" },
                        { name: pm.res.ImportDialog_ImportPermissionsAccessType, field: "AccessType", width: "50%" }], pm.importRows(sets)));
                });
            });
        });
    };
    pm.dialog(pm.res.ImportPermissionResultDialog_Title, [pm.scopeNames(items), texts, upload, preview, pm.check("ImportReplace", texts.querySelectorAll("p")[4].textContent, false)],
        [[pm.res.CVPImportDialog_Ok, function (box) {
            if (!uploaded) { pm.alert(pm.res.ImportDialog_SelectOneFile); return; }
            pm.call("PermissionManager", "ImportPermissionSets", { serverFileName: uploaded, isReplace: pm.checked("ImportReplace"), items: JSON.stringify(items) })
                .then(function () { box.close(); pm.refresh(); pm.viewPermissionDialog(); });
        }], [pm.res.CVPImportDialog_Cancel]]);
};

// The accounts and permission levels of an uploaded file's permission sets, one row each.
pm.importRows = function (sets) {
    var rows = [];
    (sets || []).forEach(function (set) {
        (set.Permissions || set.PermissionSets || [set]).forEach(function (permission) {
            rows.push({ Account: permission.PricipleName || permission.LoginName || permission.Name || permission.Account, AccessType: permission.Permission || permission.AccessType || "" });
        });
    });
    return rows;
};

pm.viewGroupsDialog = function () {
    var items = pm.needItems(); if (items.length === 0) { return; }
    var siteId = pm.siteOf(items), webId = items[0].WebId;
    pm.call("PermissionManager", "GetSharepointGroups", { siteId: siteId, webId: webId }).then(function (groups) {
        groups.Items.forEach(function (group) { group.Members = (group.Members || []).join("; "); });
        pm.dialog(pm.res.Dialog_SharepointGroups_Title, [pm.grid(groups.Structure, groups.Items)], [
            [pm.res.Dialog_SharepointGroup_Export, function () { window.location.href = "Export/ExportSharepointGroups.aspx?siteId=" + siteId + "&webId=" + webId; }],
            [pm.res.Dialog_SharepointGroup_Close]]);
    });
};

// ---- Search: an account's permissions under the picked scope.
pm.search = function () {
    var node = pm.node && pm.node.row;
    if (!node) { pm.alert(pm.res.Error_SelectAnOption); return; }
    // The node's level as SearchLevel names it (a web's is Site; others have none) and its list and folder.
    var empty = "00000000-0000-0000-0000-000000000000", level = (pm.rowNode(node) || {}).type === "ListTitle" ? "Site"
        : { List: "List", RootList: "List", Library: "List", DocumentLibrary: "List", Folder: "Folder", RootFolder: "Folder", DocumentSet: "Folder" }[node.ItemType] || "None";
    pm.resolve(pm.value("SearchAccount"), node.SiteId).then(function (logins) {
        pm.searchParameter = { SiteId: node.SiteId, WebId: node.WebId, ListId: level === "List" ? node.Id : level === "Folder" ? node.ListId : empty,
            FolderId: level === "Folder" ? node.Id : empty, AccountName: logins[0], StartIndex: 0, EndIndex: 100, IsContainItems: true, ScopeName: node.Title || node.Url,
            SearchPermissionLevel: level, PermissionType: pm.checked("SearchUniqueOnly") ? "OnlyUniquePermission" : "AllPermission" };
        return pm.call("SearchManager", "GetSearchPageInfo", { searchParemeterForJson: JSON.stringify(pm.searchParameter) });
    }).then(function (page) {
        // A search that failed (without SharePoint's content database, here) answers null: no rows.
        page = typeof page === "object" && page || {};
        var host = document.getElementById("SearchGrid");
        host.innerHTML = "";
        if (page.Description) { host.appendChild(pm.el("p", { text: page.Description })); }
        host.appendChild(pm.grid(page.Structures || [], page.SearchAccountPermissionItems, true));
    });
};

pm.exportSearch = function () {
    if (!pm.searchParameter) { pm.alert(pm.res.Error_SelectAnOption); return; }
    pm.post("Export/UserAndGroup.ExportSearchUser.aspx", { paramJson: JSON.stringify(pm.searchParameter) });
};

pm.post = function (url, fields) {
    var form = pm.el("form", { method: "post", action: url });
    for (var name in fields) { form.appendChild(pm.el("input", { type: "hidden", name: name, value: fields[name] })); }
    document.body.appendChild(form);
    form.submit();
    document.body.removeChild(form);
};

// ---- People and groups: a site collection's users, SharePoint groups (and their members) and domain groups.
pm.pagChildNodes = function (entry) {
    var node = entry.node;
    if (node.type === "WebApplicationTitle" || node.type === "WebAppUrlZone") {
        return pm.items(node).then(function (grid) {
            return grid.Items.map(function (row) {
                if (row.ItemType === "WebApplication") { return [row.Name, { type: "WebAppUrlZone", id: row.Id }, row]; }
                return [row.Title, { type: "Site", siteId: row.SiteId, webId: row.WebId, urlZone: row.UrlZone }, row];
            });
        });
    }
    if (node.type === "Site") {
        var scope = { siteId: node.siteId, webId: node.webId, urlZone: node.urlZone };
        return Promise.resolve([
            [window.CVPResources.AllUsers, Object.assign({ type: "AllUserTitle" }, scope), entry.row],
            [pm.res.CheckMembersGroupDialog_SharePointGroups, Object.assign({ type: "SharePointGroupsTitle" }, scope), entry.row],
            [pm.res.CheckMembersGroupDialog_DomainGroups, Object.assign({ type: "DomainGroupChildNode" }, scope), entry.row]]);
    }
    if (node.type === "SharePointGroupsTitle") {
        return pm.allGroups(node).then(function (grid) {
            return grid.Items.map(function (group) {
                var child = { type: "SharePointGroupChildNode", id: group.Id, siteId: node.siteId, webId: node.webId, urlZone: node.urlZone };
                return [group.Name, Object.assign({ leaf: true }, child), group];
            });
        });
    }
    return Promise.resolve([]);
};

pm.toolbarIds = ["ManagementToolbar", "SearchToolbar", "SharePointGroupsToolbar", "AllUsersToolbar", "MemberShiperToolbar", "DomainGroupsToolbar"];

pm.showToolbar = function (id) {
    pm.toolbarIds.forEach(function (toolbar) { document.getElementById(toolbar).style.display = toolbar === id ? "" : "none"; });
};

pm.pickPeople = function (entry) {
    pm.pagNode = entry;
    var toolbars = { AllUserTitle: "AllUsersToolbar", SharePointGroupsTitle: "SharePointGroupsToolbar", SharePointGroupChildNode: "MemberShiperToolbar", DomainGroupChildNode: "DomainGroupsToolbar" };
    pm.showToolbar(toolbars[entry.node.type]);
    pm.showPeopleGrid();
};

pm.showPeopleGrid = function () {
    var host = document.getElementById("PeopleAndGroupsGrid");
    host.innerHTML = "";
    if (!pm.pagNode || !/Title$|ChildNode$/.test(pm.pagNode.node.type)) { return Promise.resolve(); }
    var node = Object.assign({}, pm.pagNode.node); delete node.leaf;
    var filter = pm.value("PeopleFilter");
    var request = filter ? pm.call("DataGrid", "GetUserAndGroupFilterItems", { nodeJson: JSON.stringify(node), filter: filter })
        : node.type === "SharePointGroupsTitle" ? pm.allGroups(node) : pm.call("DataGrid", "GetUserAndGroupItems", { nodeJson: JSON.stringify(node) });
    if (node.type === "SharePointGroupsTitle" && pm.pagNode.loaded) {
        // The groups under the node follow the grid.
        pm.pagNode.loaded = false;
        pm.pagNode.children.innerHTML = "";
        pm.pagExpand(pm.pagNode);
    }
    return request.then(function (grid) {
        if (grid) { host.appendChild(pm.grid(grid.Structure, grid.Items, true)); }
    });
};

// Every group of the site collection (the web's associated groups alone would leave out the groups made here).
pm.allGroups = function (node) {
    return pm.call("DataGrid", "GetSharePointGroups", { siteId: node.siteId, webId: node.webId, zone: node.urlZone, showAllGroups: true });
};

pm.pagScope = function () { var node = pm.pagNode.node; return { siteId: node.siteId, webId: node.webId }; };

pm.pagChecked = function () {
    var grid = document.getElementById("PeopleAndGroupsGrid").firstChild;
    var items = grid && grid.checkedItems ? grid.checkedItems() : [];
    if (items.length === 0) { pm.alert(pm.res.Error_SelectAnOption); }
    return items;
};

// The operation's log, in the result detail dialog.
pm.messageResult = function (title) {
    return function (id) { window.resultDetailDialog.ShowDetail(id, title); };
};

pm.groupDialog = function (group) {
    var scope = pm.pagScope();
    pm.call("PermissionManager", "GetSitePermissionLevels", { items: scope.siteId }).then(function (levels) {
        var chosen = group ? pm.call("PermissionManager", "GetGroupPermissionLevels", { siteId: scope.siteId, webId: scope.webId, groupName: group.Name }) : Promise.resolve([]);
        return chosen.then(function (groupLevels) {
            var has = (groupLevels || []).map(function (level) { return level.Id; });
            var boxes = levels.map(function (level) { return pm.check("GroupLevel" + level.Id, level.DisplayName, has.indexOf(level.Id) >= 0 || (groupLevels || []).some(function (l) { return l.Id === level.Id && l.IsChecked; })); });
            var sections = [
                [pm.res.SharePointGroup_Create_NameAndDesc, pm.res.SharePointGroup_Create_NameAndDesc_Remark,
                    [pm.el("label", { text: pm.res.SharePointGroup_Create_NameAndDesc_Name }), pm.input("GroupName"), pm.el("label", { text: pm.res.SharePointGroup_Create_NameAndDesc_Desc }), pm.input("GroupDesc")]],
                [pm.res.SharePointGroup_Create_Owner, pm.res.SharePointGroup_Create_Owner_Remark, [pm.input("GroupOwner")]]];
            if (!group) { sections.push([pm.res.SharePointGroup_Create_Members, pm.res.SharePointGroup_Create_Members_Remark, [pm.input("GroupMembers")]]); }
            sections.push([pm.res.SharePointGroup_Create_GroupPermission, pm.res.SharePointGroup_Create_GroupPermission_Remark, boxes]);
            pm.dialog(group ? pm.res.SharePointGroup_Edit_Title : pm.res.SharePointGroup_Create_Title, sections, [[group ? pm.res.Dialog_EditPermission_Ok : pm.res.SharePointGroup_Create_Button_Create, function (box) {
                var name = pm.value("GroupName").trim();
                if (!name) { pm.alert(pm.res.SharePointGroup_Create_Validate_Name); return; }
                var chosenLevels = levels.filter(function (level) { return pm.checked("GroupLevel" + level.Id); }).map(function (level) { return { Id: String(level.Id), Text: level.DisplayName }; });
                var members = group ? Promise.resolve([]) : (pm.value("GroupMembers").trim() ? pm.resolve(pm.value("GroupMembers"), scope.siteId) : Promise.resolve([]));
                Promise.all([pm.resolve(pm.value("GroupOwner"), scope.siteId), members]).then(function (logins) {
                    var owner = JSON.stringify({ LoginName: logins[0][0], PrincialType: String(logins[0].entries[0].PrincialType) });
                    if (group) {
                        return pm.call("PermissionManager", "EditSharePointGroup", { siteId: scope.siteId, webId: scope.webId, oldGroupName: group.Name, groupName: name,
                            groupDesc: pm.value("GroupDesc"), owner: owner, permissionLevelJsons: JSON.stringify(chosenLevels) }).then(pm.messageResult(pm.res.SharePointGroup_Edit_ResultTitle));
                    }
                    return pm.call("PermissionManager", "CreateSharePointGroup", { siteId: scope.siteId, webId: scope.webId, groupName: name, groupDesc: pm.value("GroupDesc"),
                        owner: owner, memberJsons: JSON.stringify(logins[1]), permissionLevelJsons: JSON.stringify(chosenLevels) }).then(pm.messageResult(pm.res.SharePointGroup_Create_ResultTitle));
                }).then(function () { box.close(); });
            }], [pm.res.SharePointGroup_Create_Button_Cancel]]);
            if (group) {
                document.getElementById("GroupName").value = group.Name;
                document.getElementById("GroupDesc").value = group.Description || "";
                document.getElementById("GroupOwner").value = group.FullOwner || group.Owner || "";
            }
        });
    });
};

pm.editGroup = function () { var groups = pm.pagChecked(); if (groups.length) { pm.groupDialog(groups[0]); } };

pm.deleteGroups = function () {
    var groups = pm.pagChecked(); if (!groups.length) { return; }
    var scope = pm.pagScope();
    pm.confirm(pm.res.Confirm_DeleteSharePointGroup, function () {
        pm.call("PermissionManager", "DeleteSharePointGroup", { siteId: scope.siteId, webId: scope.webId,
            groupJsons: JSON.stringify(groups.map(function (group) { return { Id: group.Id, Text: group.Name, Name: group.Name }; })) })
            .then(pm.messageResult(pm.res.SharePointGroup_Delete_ResultTitle));
    });
};

pm.exportTree = function (type) {
    var node = pm.pagNode.node;
    pm.post("Export/UserAndGroup.ManagerExportExcel.aspx", { paramJson: JSON.stringify({ type: type, siteId: node.siteId, webId: node.webId, urlZone: node.urlZone, id: node.id || "" }), isShowAllGroups: "true" });
};

pm.removeUsers = function () {
    var users = pm.pagChecked(); if (!users.length) { return; }
    var scope = pm.pagScope(), logins = JSON.stringify(users.map(function (user) { return user.LoginName; }));
    pm.confirm(pm.res.Confirm_DeleteUsersFromSiteCollection, function () {
        pm.call("PermissionManager", "DeleteUsersFromSiteCollection", { siteId: scope.siteId, webId: scope.webId, userJsons: logins })
            .then(pm.messageResult(pm.res.SiteCollection_DeleteUsers_ResultTitle));
    });
};

pm.checkMembership = function () {
    var users = pm.pagChecked(); if (!users.length) { return; }
    var scope = pm.pagScope();
    pm.call("SearchManager", "GetGroupsFromUser", { siteId: scope.siteId, webId: scope.webId, name: users[0].LoginName }).then(function (groups) {
        var list = function (names) { return pm.el("ul", {}, (names || []).map(function (name) { return pm.el("li", { text: name.DisplayName || name.Name || name }); })); };
        var sections = [pm.el("p", { text: pm.res.CheckMembersGroupDialog_Description + " " + users[0].LoginName })];
        var any = false;
        [["DomainGroups", "CheckMembersGroupDialog_DomainGroups"], ["FormGroups", "CheckMembersGroupDialog_FormGroups"], ["SharePointGroups", "CheckMembersGroupDialog_SharePointGroups"]].forEach(function (kind) {
            var names = groups && (groups[kind[0]] || groups[kind[0].replace("SharePoint", "Sharepoint")]);
            if (names && names.length) { any = true; }
            sections.push([pm.res[kind[1]], null, [list(names)]]);
        });
        if (!any) { sections.push(pm.el("p", { text: pm.res.CheckMembersGroupDialog_NotFoundGroup })); }
        var box = pm.dialog(pm.res.CheckMembersGroupDialog_Title, sections, [[pm.res.CheckMembersGroupDialog_CancelButton]]);
        box.id = "CheckMembershipDialog";
    });
};

pm.addUsers = function () {
    var scope = pm.pagScope(), group = pm.pagNode.row;
    pm.dialog(pm.res.SharePointGroup_Members_AddUsers_DialogTitle, [[pm.res.SharePointGroup_Members_AddUsers_Dialog_ItemTitle, pm.res.SharePointGroup_Members_AddUsers_Dialog_ItemRemark, [pm.input("AddUsersNames")]]],
        [[pm.res.SharePointGroup_Members_AddUsers_Dialog_OKButton, function (box) {
            if (!pm.value("AddUsersNames").trim()) { pm.alert(pm.res.SharePointGroup_AddUsers_NoEmpty); return; }
            pm.resolve(pm.value("AddUsersNames"), scope.siteId).then(function (logins) {
                return pm.call("PermissionManager", "AddUsersToSharePointGroup", { siteId: scope.siteId, webId: scope.webId, groupName: group.Name, memberJsons: JSON.stringify(logins) });
            }).then(function (answer) { box.close(); pm.messageResult(pm.res.SharePointGroup_Members_AddUsers_ResultTitle)(answer); });
        }], [pm.res.SharePointGroup_Members_AddUsers_Dialog_CancelButton]]);
};

pm.removeFromGroup = function () {
    var users = pm.pagChecked(); if (!users.length) { return; }
    var scope = pm.pagScope(), group = pm.pagNode.row, logins = JSON.stringify(users.map(function (user) { return user.LoginName; }));
    pm.confirm(pm.res.Confirm_DeleteUsersFromSharePointGroup, function () {
        pm.call("PermissionManager", "DeleteUsersFromSharePointGroup", { siteId: scope.siteId, webId: scope.webId, groupName: group.Name, memberJsons: logins })
            .then(pm.messageResult(pm.res.SharePointGroup_Members_Remove_ResultTitle));
    });
};

// Copy or move the ticked members of the picked group to other groups of a web of the site collection.
pm.copyOrMove = function (move) {
    var users = pm.pagChecked(); if (!users.length) { return; }
    var scope = pm.pagScope(), group = pm.pagNode.row;
    pm.call("PermissionManager", "GetSiteCollectionWebInfos", { siteId: scope.siteId, webId: scope.webId }).then(function (info) {
        var groups = (info.Groups || []).filter(function (g) { return String(g.Id) !== String(group.Id); });
        var boxes = groups.map(function (g) { return pm.check("CamGroup" + g.Id, g.Name || g.Text || g.DisplayName); });
        pm.dialog(move ? pm.res.CAMDialog_MoveTitle : pm.res.CAMDialog_CopyTitle, [
            [pm.res.CAMDialog_SelectUsers_Title, pm.res.CAMDialog_SelectUsers_Descripton, [pm.el("p", { text: users.map(function (u) { return u.LoginName; }).join("; ") })]],
            [pm.res.CAMDialog_SelectGroups_Title, pm.res.CAMDialog_SelectGroups_Description, [pm.el("h4", { text: pm.res.CAMDialog_SharePointGroups })].concat(boxes)]
        ], [[pm.res.CAMDialog_Button_Ok, function (box) {
            var targets = groups.filter(function (g) { return pm.checked("CamGroup" + g.Id); }).map(function (g) { return { Id: String(g.Id), Text: g.Name || g.Text || g.DisplayName }; });
            if (targets.length === 0) { pm.alert(pm.res.CAMDialog_SelectGroups_NoneSelected); return; }
            pm.call("PermissionManager", move ? "MoveGroupMembers" : "CopyGroupMembers", { targetSiteId: scope.siteId, targetWebId: scope.webId, targetGroups: JSON.stringify(targets),
                members: JSON.stringify(users.map(function (u) { return u.LoginName; })), sourceWebId: scope.webId, sourceGroup: JSON.stringify({ Id: String(group.Id), Text: group.Name }) })
                .then(function (answer) { box.close(); pm.messageResult(move ? pm.res.SharePointGroup_Members_MoveUsers_ResultTitle : pm.res.SharePointGroup_Members_CopyUsers_ResultTitle)(answer); });
        }], [pm.res.CAMDialog_Button_Cancel]]);
    });
};

pm.checkDomainMembers = function () {
    var groups = pm.pagChecked(); if (!groups.length) { return; }
    var scope = pm.pagScope();
    pm.call("DataGrid", "GetDomainUsers", { siteId: scope.siteId, webId: scope.webId, groupKey: groups[0].LoginName || groups[0].Id }).then(function (users) {
        pm.dialog(pm.res.CheckDomainMembersDialog_Title, [pm.grid(users.Structure, users.Items)], [[pm.res.CheckDomainMembersDialog_CancelButton]]);
    });
};

pm.deleteDomainGroups = function () {
    var groups = pm.pagChecked(); if (!groups.length) { return; }
    var scope = pm.pagScope();
    pm.confirm(pm.res.Confirm_DeleteDomainGroupsFromSiteCollection, function () {
        pm.call("PermissionManager", "DeleteDomainGroupsFromSiteCollection", { siteId: scope.siteId, webId: scope.webId, dgJsons: JSON.stringify(groups.map(function (g) { return g.LoginName || g.DisplayName; })) })
            .then(pm.messageResult(pm.res.SiteCollection_DeleteDomainGroups_ResultTitle));
    });
};

// ---- Home: the operation logs, each with its detail.
pm.showLogs = function (pageIndex) {
    pm.call("LogManager", "GetOperationLogInfo", { pageIndex: pageIndex, pageItemAccount: 20 }).then(function (page) {
        var host = document.getElementById("OperationLogGrid");
        host.innerHTML = "";
        host.appendChild(pm.grid(page.Structures, page.PageItemInfos));
        var pages = Math.max(1, Math.ceil(page.ItemCount / 20));
        var pager = pm.el("div");
        for (var i = 1; i <= pages; i++) {
            pager.appendChild(pm.el("a", { href: "javascript:void(0)", text: " " + i + " ", onclick: (function (n) { return function () { pm.showLogs(n); }; })(i) }));
        }
        host.appendChild(pager);
    });
};

// The sections of the console (Main.aspx.cs's navigation texts).
pm.show = function (section) {
    pm.section = section;
    ["HomeSection", "ScopeSection", "SearchSection", "PeopleAndGroupsSection", "CVPSection"].forEach(function (id) { document.getElementById(id).style.display = "none"; });
    var sections = { home: "HomeSection", manage: "ScopeSection", search: "ScopeSection", pag: "PeopleAndGroupsSection", cvp: "ScopeSection" };
    document.getElementById(sections[section]).style.display = "";
    document.getElementById("SearchSection").style.display = section === "search" ? "" : "none";
    document.getElementById("CVPSection").style.display = section === "cvp" ? "" : "none";
    pm.showToolbar(section === "manage" ? "ManagementToolbar" : section === "search" ? "SearchToolbar" : null);
    if (section === "home") { pm.showLogs(1); }
    if (section === "cvp") { pm.showCVP(); }
    if (section === "pag" && pm.pagNode) { pm.pickPeople(pm.pagNode); }
};

// CVP: the column permission parts of the list picked in the tree.
pm.showCVP = function () {
    var row = pm.node && pm.node.row;
    var frame = document.getElementById("CVPFrame");
    if (!row || (row.ItemType !== "List" && row.ItemType !== "Library")) { frame.removeAttribute("src"); return; }
    frame.src = "CVP/PermissionPart/ColumnPermissionMainForm.aspx?Site=" + row.SiteId + "&Web=" + row.WebId + "&List=" + row.Id;
};

pm.cvpQuery = function () {
    var row = pm.node && pm.node.row;
    if (!row || (row.ItemType !== "List" && row.ItemType !== "Library")) { pm.alert(pm.res.Error_SelectAnOption); return null; }
    return "Site=" + row.SiteId + "&Web=" + row.WebId + "&List=" + row.Id + "&Type=Column";
};

pm.exportCVP = function () {
    var query = pm.cvpQuery();
    if (query) { window.location.href = "CVP/Export/ExportPermission.aspx?" + query; }
};

// The import page in a frame; it says when it has imported, or was cancelled.
pm.importCVP = function () {
    var query = pm.cvpQuery();
    if (!query) { return; }
    var frame = pm.el("iframe", { id: "CVPImportFrame", src: "CVP/Import/ImportPermission.aspx?" + query, style: "width:100%;height:200px;border:0" });
    var box = pm.dialog(pm.res.CVP_UploadFileTitle, [frame], []);
    var listener = function (event) {
        if (event.source !== frame.contentWindow) { return; }
        window.removeEventListener("message", listener);
        box.close();
        pm.showCVP();
    };
    window.addEventListener("message", listener);
};

pm.buttons = {
    GrantPermissionButton: pm.grantDialog, RemoveAccountPermissionButton: pm.removeDialog, ClonePermissionButton: pm.cloneDialog,
    CleanDeadAccountButton: pm.deadAccountDialog, ViewPermissionButton: pm.viewPermissionDialog, ExportPermissionButton: pm.exportPermission,
    ImportPermissionButton: pm.importDialog, ChangeInheritanceButton: pm.inheritanceDialog, ViewGroupButton: pm.viewGroupsDialog,
    SearchGrantPermissionButton: pm.grantDialog, SearchRemoveAccountPermissionButton: pm.removeDialog, SearchClonePermissionButton: pm.cloneDialog,
    ExportSearchResultExcelButton: pm.exportSearch,
    GrantSharePointGroupButton: function () { pm.groupDialog(null); }, EditSharePointGroupButton: pm.editGroup, DeleteSharePointGroupButton: pm.deleteGroups,
    ExportSharePointGroupButton: function () { pm.exportTree("GroupExportAllGroupsNodeType"); },
    RemoveUsersButton: pm.removeUsers, CheckMembershipButton: pm.checkMembership, ExportAllUsersButton: function () { pm.exportTree("SiteExportAllUsersNodeType"); },
    AddUsersButton: pm.addUsers, RemoveUserFromGroupButton: pm.removeFromGroup,
    CopyUsersToButton: function () { pm.copyOrMove(false); }, MoveUsersToButton: function () { pm.copyOrMove(true); },
    ExportAllMembersButton: function () { pm.exportTree("GroupExportAllMembersNodeType"); },
    CheckDomainMembersButton: pm.checkDomainMembers, DeleteDomainGroupButton: pm.deleteDomainGroups,
    ExportAllDomainGroupsButton: function () { pm.exportTree("DomainGroupExportNodeType"); }
};

require(["dojo/domReady!"], function () {
    pm.res = window.permissionManagerResources || {};
    Array.prototype.forEach.call(document.querySelectorAll("[data-text]"), function (element) { element.textContent = pm.res[element.getAttribute("data-text")]; });
    // The CVP section is offered where the farm has Column View Permission 4 (IsCVP4Existing).
    if (document.getElementById("IsCVP4Existing").value !== "True") { document.querySelector("#Navigation a[onclick*=cvp]").style.display = "none"; }
    document.getElementById("CVPExport").textContent = window.CVPResources.Export;
    document.getElementById("CVPImport").textContent = window.CVPResources.Import;
    // The trial or licence message, with the purchase link.
    var licence = window.permissionManagerLicenseInfo;
    if (licence && licence.ShowMessage) {
        var message = document.getElementById("LicenseMessage");
        message.appendChild(pm.el("span", { text: licence.Message + " " }));
        if (licence.PurchaseLink) { message.appendChild(pm.el("a", { href: licence.PurchaseLink, target: "_blank", text: licence.PurchaseLink })); }
        message.style.display = "";
    }
    Array.prototype.forEach.call(document.querySelectorAll("span[RibbonId]"), function (button) {
        for (var id in pm.buttons) {
            if (button.id === id || button.id.slice(-id.length - 1) === "_" + id) {
                button.onclick = (function (action) { return function () { if (!button.hasAttribute("disabled")) { action(); } }; })(pm.buttons[id]);
                button.style.cursor = "pointer";
            }
        }
    });
    pm.toolbarIds.forEach(function (id) {
        var toolbar = document.getElementById(id) || document.querySelector("[id$='_" + id + "']");
        if (toolbar) { toolbar.id = id; }
    });
    pm.treeNode(pm.res.Navigation_ManagePermission, { type: "WebApplicationTitle" }, null, document.getElementById("ScopeTree"), pm.pickScope);
    pm.treeNode(pm.res.Navigation_PeopleAndGroups, { type: "WebApplicationTitle" }, null, document.getElementById("PeopleAndGroupsTree"), pm.pickPeople);
    // The people-and-groups tree expands by its own rules.
    var pagRoot = document.getElementById("PeopleAndGroupsTree").firstChild;
    pagRoot.querySelector("a").onclick = null;
    var rootEntry = { node: { type: "WebApplicationTitle" }, children: pagRoot.querySelector("ul"), toggle: pagRoot.querySelector("a"), loaded: false };
    pm.pagExpand = function (entry) {
        entry.children.style.display = ""; entry.toggle.textContent = "- ";
        if (entry.loaded) { return Promise.resolve(); }
        entry.loaded = true;
        return pm.pagChildNodes(entry).then(function (nodes) {
            nodes.forEach(function (child) {
                var created = pm.treeNode(child[0], child[2] && child[1].leaf ? null : child[1], child[2], entry.children, pm.pickPeople);
                if (child[1].leaf) { created.node = child[1]; }
                created.toggle.onclick = function () { if (created.children.style.display === "none") { pm.pagExpand(created); } else { created.children.style.display = "none"; created.toggle.textContent = "+ "; } };
            });
        });
    };
    rootEntry.toggle.onclick = function () { pm.pagExpand(rootEntry); };
    pm.show("manage");
});
