// Batch Edit (023): the script of ResultSummaryPage.aspx (ResourceRegister.RegisterResultSummaryPageJs): the counts of
// the finished run (Batch Edit's ActionHandler.aspx, command QueryStatus with SPB.Resources.statusId), the link to its
// log (SPB.Resources.redirectUrl, ViewLogPage.aspx) and the button that closes the dialog; or the note that there was
// nothing to edit (isEmptyFolder).
(function () {
    var res;

    function line(parent, text) {
        var p = document.createElement('p');
        p.textContent = text;
        parent.appendChild(p);
        return p;
    }

    function render(box, status) {
        var failed = status.Count - status.SucceedNum;
        line(box, failed > 0 ? res.labWarnning : res.labFinished);
        line(box, res.successDescription + ': ' + status.SucceedNum + ' / ' + status.Count);
        if (failed > 0) line(box, res.errorDescription + ': ' + failed);
        var log = document.createElement('a');
        log.href = res.redirectUrl;
        log.textContent = res.viewLog;
        line(box, '').appendChild(log);
    }

    // SPB.Resources (ClientObjectRegister) is written after this script.
    window.addEventListener('load', function () {
        res = SPB.Resources;
        var box = document.createElement('div');
        document.getElementById('s4-bodyContainer').appendChild(box);
        line(box, res.dataTimeNow + ' ' + res.showTimeNow);
        var close = document.createElement('input');
        close.type = 'button';
        close.value = res.finishPageClose;
        close.onclick = function () { window.frameElement.commitPopup(); };
        if (res.isEmptyFolder == 'true') {
            line(box, res.noDocument);
            box.appendChild(close);
            return;
        }
        var request = new XMLHttpRequest();
        request.open('POST', location.pathname.replace(/ResultSummaryPage\.aspx$/i, 'ActionHandler.aspx'));
        request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
        request.onload = function () {
            render(box, JSON.parse(request.responseText));
            box.appendChild(close);
        };
        request.send('command=QueryStatus&param=' + encodeURIComponent(res.statusId));
    });
})();
