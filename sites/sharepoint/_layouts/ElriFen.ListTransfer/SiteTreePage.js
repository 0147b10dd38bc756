// List Transfer's site tree page script (SiteTreePage.aspx, a dialog). It reads SPBListTransferContext_SiteTreePage_Var
// (SiteTreeContent: the tree around the page's list, as a JSON string; OkButtonId: the dialog's OK) and draws the tree
// in #SPBListTransferSiteTree; a web's or folder's children come from ListTransferHandler.ashx (Type=Web|List|Folder,
// &url=&SourceList=). A list or folder is the choice: OK hands its URL back to the dialog's caller.
(function () {
    var context, chosen = null;

    function query(name) {
        var match = new RegExp("[?&]" + name + "=([^&]*)", "i").exec(window.location.search);
        return match ? decodeURIComponent(match[1].replace(/\+/g, " ")) : "";
    }
    function children(node, done) {
        var request = new XMLHttpRequest();
        request.open("GET", "ListTransferHandler.ashx?Type=" + (["Site", "Web", "List", "Folder"][node.Type] || "Folder")
            + "&url=" + encodeURIComponent(node.Value) + "&SourceList=" + encodeURIComponent(query("List")), true);
        request.onreadystatechange = function () {
            if (request.readyState !== 4) return;
            var nodes = [];
            try { nodes = JSON.parse(request.responseText) || []; } catch (e) { }
            done(nodes);
        };
        request.send(null);
    }

    function draw(node, parent, level) {
        var row = document.createElement("div"), sign = document.createElement("span"), text = document.createElement("a");
        var list = document.createElement("div"), loaded = node.ChildNodes && node.ChildNodes.length > 0, open = loaded;
        row.style.paddingLeft = (level * 16) + "px";
        sign.style.display = "inline-block";
        sign.style.width = "14px";
        sign.style.cursor = "pointer";
        text.href = "#";
        text.textContent = node.Text;
        row.appendChild(sign);
        row.appendChild(text);
        parent.appendChild(row);
        parent.appendChild(list);
        function showSign() { sign.textContent = node.ContainSubNodes || loaded ? (open ? "-" : "+") : ""; }
        sign.onclick = function () {
            if (!node.ContainSubNodes && !loaded) return;
            open = !open;
            list.style.display = open ? "" : "none";
            showSign();
            if (open && !loaded) {
                loaded = true;
                children(node, function (nodes) {
                    for (var i = 0; i < nodes.length; i++) draw(nodes[i], list, level + 1);
                    if (!nodes.length) { node.ContainSubNodes = false; showSign(); }
                });
            }
        };
        text.onclick = function () {
            if (node.Type !== 2 && node.Type !== 3) { sign.onclick(); return false; }
            if (chosen) chosen.style.fontWeight = "";
            chosen = text;
            chosen.style.fontWeight = "bold";
            chosen.setAttribute("data-url", node.Value);
            if (context.OkButtonId) document.getElementById(context.OkButtonId).disabled = false;
            return false;
        };
        if (loaded) for (var i = 0; i < node.ChildNodes.length; i++) draw(node.ChildNodes[i], list, level + 1);
        showSign();
    }

    function init() {
        context = window.SPBListTransferContext_SiteTreePage_Var;
        draw(JSON.parse(context.SiteTreeContent), document.getElementById("SPBListTransferSiteTree"), 0);
        var ok = context.OkButtonId ? document.getElementById(context.OkButtonId) : null;
        if (!ok) return;
        ok.disabled = true;
        ok.onclick = function () {
            var url = chosen.getAttribute("data-url");
            if (window.frameElement && window.frameElement.commitPopup) window.frameElement.commitPopup(url);
            return false;
        };
    }

    if (document.readyState === "complete") init();
    else window.addEventListener("load", init);
})();
