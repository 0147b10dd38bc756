// Batch Edit (023): the script of ProgressPage.aspx (ResourceRegister.RegisterProgressPageJs). It asks Batch Edit's
// ActionHandler.aspx for the run's status (command QueryStatus with SPB.Resources.statusId) every second, shows how many
// items are done, and goes on to the result summary (SPB.Resources.redirectUrl) when the run is finished.
(function () {
    var res;
    var handlerUrl;
    var text;

    function show(status) {
        text.textContent = res.processPageText + ' ' + status.ProcessedNum + ' / ' + status.Count;
    }

    function query() {
        var request = new XMLHttpRequest();
        request.open('POST', handlerUrl);
        request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
        request.onload = function () {
            var status = JSON.parse(request.responseText);
            show(status);
            if (status.IsFinished || status.Terminated) {
                location.href = res.redirectUrl;
            } else {
                setTimeout(query, 1000);
            }
        };
        request.send('command=QueryStatus&param=' + encodeURIComponent(res.statusId));
    }

    // SPB.Resources (ClientObjectRegister) is written after this script.
    window.addEventListener('load', function () {
        res = SPB.Resources;
        handlerUrl = res.redirectUrl.replace(/ResultSummaryPage\.aspx.*$/, 'ActionHandler.aspx');
        text = document.createElement('p');
        text.textContent = res.textContent;
        document.getElementById('s4-bodyContainer').appendChild(text);
        query();
    });
})();
