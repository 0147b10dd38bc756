// List Transfer's copy and move dialog script (CopyItem.aspx). It reads what the page writes: SPBListTransferContext_Var
// (the handler's URL, the source list, the site tree around it, the saved target folder) and the SPB client object
// (the controls' client IDs, the messages). The target is picked in the site tree (CopyTargetUrl; the tree's webs,
// lists and folders come from the handler's Type=Web|List|Folder) or typed as a URL and checked with Type=CheckUrl;
// SelectTargetType says which ("Dropdown" or "Input"). Manual column mapping reads the columns from Type=ColumnMapping
// and posts the pairs as "source target source target ..." in the field columnmappingresult.
(function () {
    var context, controls, resources, emptyField = "00000000-0000-0000-0000-000000000000";
    var checkedUrl = "", mappingTarget = null, mapping = null;

    function byId(id) { return document.getElementById(id); }
    function bySuffix(name) { return document.querySelector("[id$='_" + name + "']"); }
    function control(name) { return byId(controls[name]); }
    function query(name) {
        var match = new RegExp("[?&]" + name + "=([^&]*)", "i").exec(window.location.search);
        return match ? decodeURIComponent(match[1].replace(/\+/g, " ")) : "";
    }
    function get(params, done) {
        var url = context.SourceWebUrl + "?SourceList=" + encodeURIComponent(context.SourceListId);
        for (var key in params) url += "&" + key + "=" + encodeURIComponent(params[key]);
        var request = new XMLHttpRequest();
        request.open("GET", url, true);
        request.onreadystatechange = function () {
            if (request.readyState !== 4) return;
            var answer = null;
            try { answer = JSON.parse(request.responseText); } catch (e) { }
            done(answer);
        };
        request.send(null);
    }

    // Target mode: the tree ("Dropdown") or the URL box ("Input").
    function setMode(mode) {
        control("SelectTargetType").value = mode;
        control("SelectTarget_Tree").style.display = mode === "Input" ? "none" : "";
        control("SelectTarget_Url").style.display = mode === "Input" ? "" : "none";
        bySuffix("LableEmptyTargetUrl").style.display = "none";
        loadMapping(currentTarget());
    }
    function currentTarget() {
        return control("SelectTargetType").value === "Input" ? checkedUrl : control("CopyTargetUrl").value;
    }

    // The site tree: webs expand, lists and folders are targets.
    var tree = {
        id: function () { return controls.SPBTreeControl; },
        holder: function () { return byId(tree.id() + "_TreeHolder"); },
        toggle: function () {
            var holder = tree.holder();
            holder.style.display = holder.style.display === "none" ? "" : "none";
        },
        draw: function (node, parent, level) {
            var row = document.createElement("div");
            row.style.paddingLeft = (level * 16) + "px";
            row.style.whiteSpace = "nowrap";
            var sign = document.createElement("span");
            sign.style.display = "inline-block";
            sign.style.width = "14px";
            sign.style.cursor = "pointer";
            var icon = document.createElement("img");
            icon.src = node.ImageUrl || "";
            icon.style.width = "16px";
            icon.style.height = "16px";
            var text = document.createElement("a");
            text.href = "#";
            text.textContent = " " + node.Text;
            text.setAttribute("data-id", node.Id);
            row.appendChild(sign);
            row.appendChild(icon);
            row.appendChild(text);
            var children = document.createElement("div");
            parent.appendChild(row);
            parent.appendChild(children);
            var loaded = node.ChildNodes && node.ChildNodes.length > 0;
            var open = loaded;
            function showSign() { sign.textContent = node.ContainSubNodes || loaded ? (open ? "-" : "+") : ""; }
            function expand() {
                if (!node.ContainSubNodes && !loaded) return;
                open = !open;
                children.style.display = open ? "" : "none";
                showSign();
                if (open && !loaded) {
                    loaded = true;
                    get({ Type: ["Site", "Web", "List", "Folder"][node.Type] || "Folder", url: node.Value }, function (nodes) {
                        if (!nodes || !nodes.length) { node.ContainSubNodes = false; showSign(); return; }
                        for (var i = 0; i < nodes.length; i++) tree.draw(nodes[i], children, level + 1);
                    });
                }
            }
            if (loaded) for (var i = 0; i < node.ChildNodes.length; i++) tree.draw(node.ChildNodes[i], children, level + 1);
            showSign();
            sign.onclick = expand;
            text.onclick = function () {
                if (node.Type === 2 || node.Type === 3) tree.select(node);
                else expand();
                return false;
            };
            if (node.Id === context.TargetRootFolderId) tree.select(node);
        },
        select: function (node) {
            control("CopyTargetUrl").value = node.Value;
            byId(tree.id() + "_SelectTargetText").textContent = node.Text;
            byId(tree.id() + "_SelectedImage").style.backgroundImage = "url('" + node.ImageUrl + "')";
            tree.holder().style.display = "none";
            bySuffix("LableEmptyTargetUrl").style.display = "none";
            loadMapping(node.Value);
        }
    };

    function checkUrl() {
        var box = control("TargetUrl"), error = control("TargetUrlError");
        checkedUrl = "";
        error.textContent = "";
        get({ Type: "CheckUrl", url: box.value, RootFolder: query("RootFolder") }, function (answer) {
            if (answer && answer.status === "success") {
                box.value = answer.url;
                checkedUrl = answer.url;
                bySuffix("LableEmptyTargetUrl").style.display = "none";
                loadMapping(checkedUrl);
            } else {
                error.textContent = answer ? answer.message : "";
                loadMapping("");
            }
        });
    }

    // Manual column mapping: one row per source column, its choices the target columns the handler allows.
    function loadMapping(target) {
        var table = byId("SPBColumnMappingTable");
        var manual = bySuffix("ColumnMapManually").checked;
        table.style.display = manual && target ? "" : "none";
        if (!target || target === mappingTarget) return;
        mappingTarget = target;
        mapping = null;
        while (table.rows.length > 1) table.deleteRow(1);
        get({ Type: "ColumnMapping", targetList: target }, function (answer) {
            if (!answer || target !== mappingTarget) return;
            mapping = answer;
            var defaults = {};
            for (var i = 0; i < answer.DefaultColumnMapping.length; i++)
                defaults[answer.DefaultColumnMapping[i].SourceInternalName] = answer.DefaultColumnMapping[i].TargetInternalName;
            for (var s = 0; s < answer.SourceFields.length; s++) {
                var source = answer.SourceFields[s];
                if (source.InternalName === emptyField) continue;
                var row = table.insertRow(-1);
                row.insertCell(-1).textContent = source.Name + (source.Required ? " *" : "");
                var select = document.createElement("select");
                select.setAttribute("data-source", source.InternalName);
                var targets = answer.TargetFields[source.InternalName] || [];
                for (var t = 0; t < targets.length; t++) {
                    var option = new Option(targets[t].Name, targets[t].InternalName);
                    option.selected = defaults[source.InternalName] === targets[t].InternalName;
                    select.options.add(option);
                }
                select.onchange = duplicateCheck;
                row.insertCell(-1).appendChild(select);
            }
            permissionCheck(answer);
        });
    }
    function mappingSelects() { return byId("SPBColumnMappingTable").getElementsByTagName("select"); }
    function duplicateCheck() {
        var used = {}, selects = mappingSelects();
        for (var i = 0; i < selects.length; i++) {
            var value = selects[i].value;
            if (value === emptyField) continue;
            if (used[value]) { alert(resources.duplicateTargetField); return false; }
            used[value] = true;
        }
        return true;
    }
    function permissionCheck(answer) {
        var permission = bySuffix("PreserveInfoItemPermission");
        if (permission) {
            permission.disabled = !answer.AllowManagePermission;
            if (permission.disabled) permission.checked = false;
            permission.parentNode.title = permission.disabled ? resources.ToolTip_Permission : "";
        }
    }

    function submit() {
        var target = currentTarget();
        if (!target) {
            bySuffix("LableEmptyTargetUrl").style.display = "";
            return false;
        }
        var pairs = [];
        if (bySuffix("ColumnMapManually").checked) {
            if (!mapping || !duplicateCheck()) return false;
            var selects = mappingSelects();
            for (var i = 0; i < selects.length; i++)
                if (selects[i].value !== emptyField) pairs.push(selects[i].getAttribute("data-source"), selects[i].value);
        }
        document.getElementsByName("columnmappingresult")[0].value = pairs.join(" ");
        return true;
    }

    function init() {
        context = window.SPBListTransferContext_Var;
        controls = window.SPB.Controls;
        resources = window.SPB.Resources;
        var form = control("CopyTargetUrl").form;
        var field = document.createElement("input");
        field.type = "hidden";
        field.name = "columnmappingresult";
        form.appendChild(field);

        tree.draw(context.SiteTreeContent, tree.holder(), 0);
        byId(tree.id() + "_DDLImage").onclick = tree.toggle;
        byId(tree.id() + "_SelectTargetText").onclick = tree.toggle;
        bySuffix("TargetTypeTree").onclick = function () { setMode("Dropdown"); return false; };
        bySuffix("TargetTypeUrl").onclick = function () { setMode("Input"); return false; };
        bySuffix("TargetUrlCheck").onclick = checkUrl;
        control("TargetUrl").onchange = function () { checkedUrl = ""; };
        bySuffix("ColumnMapAuto").onclick = function () { loadMapping(currentTarget()); };
        bySuffix("ColumnMapManually").onclick = function () { loadMapping(currentTarget()); };
        bySuffix("ButtonCopy").onclick = submit;
        setMode(control("SelectTargetType").value === "Input" ? "Input" : "Dropdown");
        if (control("SelectTargetType").value === "Input" && control("TargetUrl").value) checkUrl();
    }

    if (document.readyState === "complete") init();
    else window.addEventListener("load", init);
})();
