// Advanced Filter's panel on a list view page. The filter control registers the data it reads (ElriFen.ListManagement.
// AdvancedFilter: FilterSetting, operatorsInfo, ExternalData, Resources, LicenseValid) and the hidden fields
// SPBSerializedString and SPBAdvancedFilterCommand; "Filter" posts the page with command "filter" and the user's
// values, "Reset" with command "reset". The ribbon button (command ElriFen.ListManagement.AdvancedFilter.Toggle)
// shows or hides the panel.
(function () {
    var af = window.ElriFen.ListManagement.AdvancedFilter;
    var panel = null;

    function text(key) { return (af.Resources && af.Resources[key]) || key; }

    function operatorsFor(type) {
        var names = ["Equal", "Nequal", "Contains", "Begins"];
        if (type == "Number" || type == "Integer" || type == "Currency" || type == "Counter") names = ["Equal", "Nequal", "GreatThan", "LessThan"];
        if (type == "DateTime") names = ["Equal", "GreatThan", "LessThan", "Last7Days", "LastWeek", "Last14Days", "ThisMonth", "Last30Days", "LastMonth"];
        if (type == "Choice" || type == "MultiChoice" || type == "Boolean") names = ["Equal", "Nequal"];
        return names;
    }

    function submit(command, setting) {
        var form = document.forms[0];
        form.elements["SPBAdvancedFilterCommand"].value = command;
        form.elements["SPBSerializedString"].value = setting ? JSON.stringify(setting) : "";
        var click = document.createElement("input");
        click.type = "hidden";
        click.name = command == "filter" ? "SPBFilterClick" : "SPBResetClick";
        click.value = "true";
        form.appendChild(click);
        form.submit();
    }

    function build() {
        var setting = af.FilterSetting;
        if (!setting || !setting.Configuration || af.LicenseValid != "True") return null;
        var columns = setting.Configuration.Columns.slice().sort(function (a, b) { return a.Position - b.Position; });
        var box = document.createElement("div");
        box.id = "SPBAdvancedFilterPanel";
        box.className = "spb-advancedfilter";
        var rows = [];
        columns.forEach(function (column) {
            var saved = (setting.Values || {})[column.InternalName] || { Operator: "Equal", Values: [] };
            var row = document.createElement("div");
            row.className = "spb-filter-row";
            var label = document.createElement("label");
            label.textContent = column.CustomName || column.InternalName;
            var op = document.createElement("select");
            operatorsFor(column.ColumnType).forEach(function (name) {
                var info = af.operatorsInfo[name] || {};
                var option = new Option(info.name || name, name);
                option.selected = saved.Operator == name || saved.Operator === info.operator2;
                op.appendChild(option);
            });
            var value;
            var choices = af.ExternalData && af.ExternalData.ChoiceOptions && af.ExternalData.ChoiceOptions[column.InternalName];
            if (choices) {
                value = document.createElement("select");
                value.multiple = true;
                choices.forEach(function (c) { var o = new Option(c, c); o.selected = saved.Values.indexOf(c) >= 0; value.appendChild(o); });
            } else {
                value = document.createElement("input");
                value.type = "text";
                value.value = saved.Values.length ? saved.Values[0] : "";
            }
            row.appendChild(label); row.appendChild(op); row.appendChild(value);
            box.appendChild(row);
            rows.push({ column: column, op: op, value: value });
        });
        var filter = document.createElement("button");
        filter.type = "button";
        filter.textContent = text("FilterButtonText");
        filter.onclick = function () {
            var values = {};
            rows.forEach(function (r) {
                var list = r.value.multiple
                    ? Array.prototype.filter.call(r.value.options, function (o) { return o.selected; }).map(function (o) { return o.value; })
                    : (r.value.value ? [r.value.value] : []);
                values[r.column.InternalName] = { Operator: r.op.value, Values: list };
            });
            submit("filter", { Configuration: setting.Configuration, Values: values });
        };
        var reset = document.createElement("button");
        reset.type = "button";
        reset.textContent = text("Reset");
        reset.onclick = function () { submit("reset", null); };
        box.appendChild(filter); box.appendChild(reset);
        return box;
    }

    af.Toggle = function () {
        if (!panel) {
            panel = build();
            if (!panel) return;
            document.forms[0].insertBefore(panel, document.forms[0].firstChild);
            return;
        }
        panel.style.display = panel.style.display == "none" ? "" : "none";
    };

    document.addEventListener("DOMContentLoaded", function () {
        var command = document.forms[0] && document.forms[0].elements["SPBAdvancedFilterCommand"];
        if (command && command.value == "filter") af.Toggle();
    });
})();
