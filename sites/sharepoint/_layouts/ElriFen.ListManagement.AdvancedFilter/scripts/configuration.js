// Advanced Filter's settings page: posts the chosen columns, the match rule and the panel option to AjaxHandler.ashx
// (command=saveConfig, serializedString = the FilterConfiguration as JSON).
(function () {
    var af = window.ElriFen.ListManagement.AdvancedFilter;
    function query(name) {
        var m = new RegExp("[?&]" + name + "=([^&]*)", "i").exec(window.location.search);
        return m ? decodeURIComponent(m[1]) : "";
    }
    af.SaveConfiguration = function () {
        var columns = [];
        var rows = document.querySelectorAll("#ColumnSettings tr.column");
        for (var i = 0; i < rows.length; i++) {
            var row = rows[i];
            if (!row.querySelector("input.selected").checked) continue;
            var name = row.querySelector("input.customname").value;
            if (!name) { alert(af.resources.DisplayNameRequired); return false; }
            columns.push({
                InternalName: row.getAttribute("data-internalname"),
                ColumnType: row.getAttribute("data-columntype"),
                CustomName: name,
                Position: parseInt(row.querySelector("input.position").value, 10) || 0
            });
        }
        if (columns.length == 0) { alert(af.resources.ColumnsRequired); return false; }
        var match = document.querySelector("select[id$='MatchTypeDDL']");
        var remember = document.querySelector("input[id$='RememberStatusCbx']");
        var configuration = { Columns: columns, MatchType: match.value, RememberFilterPanelStatus: remember.checked };
        var body = "command=saveConfig&serializedString=" + encodeURIComponent(JSON.stringify(configuration));
        var request = new XMLHttpRequest();
        request.open("POST", "AjaxHandler.ashx?List=" + encodeURIComponent(query("List")), true);
        request.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        request.onload = function () {
            var answer = JSON.parse(request.responseText);
            if (answer.success) window.history.back(); else alert(answer.message || answer.Message);
        };
        request.send(body);
        return false;
    };
    // The saved configuration marks its columns on load.
    document.addEventListener("DOMContentLoaded", function () {
        var saved = (af.Configuration && af.Configuration.Columns) || [];
        var rows = document.querySelectorAll("#ColumnSettings tr.column");
        for (var i = 0; i < rows.length; i++) {
            for (var j = 0; j < saved.length; j++) {
                if (saved[j].InternalName == rows[i].getAttribute("data-internalname")) {
                    rows[i].querySelector("input.selected").checked = true;
                    rows[i].querySelector("input.customname").value = saved[j].CustomName || "";
                }
            }
        }
    });
})();
