// List Transfer's progress page script (Progress.aspx). It reads SPBListTransferContext_Progress_Var (ProgressId, the
// handler's URL SourceWebUrl, the Target folder's URL) and the SPB client object (the messages, the Stop button's
// client ID), polls the handler's Type=Progress every second and shows the count, the status and each item's message
// in #SPBListTransferProgress. Stop asks (CopyProgress_Warning) and sends Type=CancelProgress; once the transfer is
// complete it closes the page. GoToTarget opens the target folder.
(function () {
    var context, resources, done = false, stopped = false, shown = false;

    function res(key) { return resources[key] || key; }
    function handler(type) {
        return context.SourceWebUrl + "?Type=" + type + "&ProgressId=" + encodeURIComponent(context.ProgressId) + "&_=" + new Date().getTime();
    }
    function text(parent, tag, value) {
        var element = document.createElement(tag);
        element.textContent = value;
        parent.appendChild(element);
        return element;
    }

    function show(progress) {
        var box = document.getElementById("SPBListTransferProgress");
        box.innerHTML = "";
        var heading = progress.Complete ? res("CopyProgress_Complete") : res("CopyProgress_Status");
        text(box, "div", heading + ": " + progress.CurrentUploadFile + " / " + progress.TotalUploadFile);
        if (progress.Status) text(box, "div", progress.Status);
        if (progress.Messages && progress.Messages.length) {
            var toggle = text(box, "a", shown ? res("Collapse") : res("Expand"));
            toggle.href = "#";
            var list = document.createElement("ul");
            list.style.display = shown ? "" : "none";
            for (var i = 0; i < progress.Messages.length; i++) text(list, "li", progress.Messages[i].Message);
            box.appendChild(list);
            toggle.onclick = function () {
                shown = !shown;
                list.style.display = shown ? "" : "none";
                toggle.textContent = shown ? res("Collapse") : res("Expand");
                return false;
            };
        }
    }

    function finish() {
        done = true;
        document.getElementById(window.SPB.Controls.Stop).value = res("OK");
    }

    function poll() {
        var request = new XMLHttpRequest();
        request.open("GET", handler("Progress"), true);
        request.onreadystatechange = function () {
            if (request.readyState !== 4) return;
            var progress = null;
            try { progress = JSON.parse(request.responseText); } catch (e) { }
            if (progress) show(progress);
            // A complete transfer is answered once; the handler forgets it after that.
            if (!progress || progress.Complete) finish();
            else window.setTimeout(poll, 1000);
        };
        request.send(null);
    }

    function close() {
        if (window.frameElement && window.frameElement.commonModalDialogClose) window.frameElement.commonModalDialogClose(0, null);
        else window.history.back();
    }

    function stop() {
        if (done || stopped) { close(); return; }
        if (!window.confirm(res("CopyProgress_Warning"))) return;
        stopped = true;
        var request = new XMLHttpRequest();
        request.open("GET", handler("CancelProgress"), true);
        request.onreadystatechange = function () { if (request.readyState === 4) close(); };
        request.send(null);
    }

    function init() {
        context = window.SPBListTransferContext_Progress_Var;
        resources = window.SPB.Resources;
        document.getElementById(window.SPB.Controls.Stop).onclick = stop;
        document.querySelector("[id$='_GoToTarget']").onclick = function () {
            (window.top || window).location.href = context.Target;
        };
        text(document.getElementById("SPBListTransferProgress"), "div", res("Processing"));
        poll();
    }

    if (document.readyState === "complete") init();
    else window.addEventListener("load", init);
})();
