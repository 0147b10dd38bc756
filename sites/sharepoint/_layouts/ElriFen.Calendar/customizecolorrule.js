/* Calendar Rollup (009): a source's colour rules (the customize colour section of the list and Exchange source pages).
   A rule gives the events whose column (CustomizeColorSettingSection_Column) has a value (its _Value list, or its _Input
   box for a typed column) a background and a text colour. The rules go to the hidden StyleRulesField as the server reads
   them (a list of CalendarItemStyleRule: BackgroundColor, ForeColor, Condition {Column, Operator, DataType, DisplayName,
   Value}); the rules the server wrote there are listed, each with its remove link, under the section's controls, and
   a rule is added with the colours chosen beside them. The value control for a column is the page's callback's
   (ColumnChanged, in calendarsetting.js). */
(function () {
    function byEnd(suffix) {
        return document.querySelector('[id$="_' + suffix + '"]');
    }

    function rules(field) {
        try {
            return field.value ? JSON.parse(field.value) : [];
        } catch (e) {
            return [];
        }
    }

    function store(field, list) {
        field.value = list.length ? (window.jQuery && jQuery.toJSON ? jQuery.toJSON(list) : JSON.stringify(list)) : '';
    }

    function draw(field, table) {
        var list = rules(field);
        while (table.rows.length) table.deleteRow(0);
        for (var i = 0; i < list.length; i++) {
            var rule = list[i], row = table.insertRow(-1);
            var text = row.insertCell(-1);
            text.style.cssText = 'padding:2px 6px;background-color:' + rule.BackgroundColor + ';color:' + rule.ForeColor;
            text.appendChild(document.createTextNode(rule.Condition.DisplayName + ' = ' + (rule.Condition.Value || []).join(', ')));
            var remove = document.createElement('a');
            remove.href = 'javascript:void(0)';
            remove.appendChild(document.createTextNode('Remove'));
            remove.onclick = (function (index) {
                return function () {
                    var now = rules(field);
                    now.splice(index, 1);
                    store(field, now);
                    draw(field, table);
                    return false;
                };
            })(i);
            row.insertCell(-1).appendChild(remove);
        }
    }

    function colour(title, value) {
        var label = document.createElement('label'), input = document.createElement('input');
        input.type = 'color';
        input.value = value;
        label.appendChild(document.createTextNode(' ' + title + ' '));
        label.appendChild(input);
        return { label: label, input: input };
    }

    function start() {
        var field = byEnd('StyleRulesField'), input = byEnd('CustomizeColorSettingSection_Input');
        if (!field || !input) return;
        var box = document.createElement('div');
        var back = colour('Background', '#ffd966'), fore = colour('Text', '#000000');
        var add = document.createElement('input');
        add.type = 'button';
        add.value = 'Add';
        var table = document.createElement('table');
        box.appendChild(back.label);
        box.appendChild(fore.label);
        box.appendChild(add);
        box.appendChild(table);
        input.parentNode.insertBefore(box, input.nextSibling);
        add.onclick = function () {
            var column = byEnd('CustomizeColorSettingSection_Column');
            var values = byEnd('CustomizeColorSettingSection_Value'), typed = byEnd('CustomizeColorSettingSection_Input');
            if (!column || !column.value) return;
            var option = column.options[column.selectedIndex];
            var useList = values && values.style.display !== 'none' && values.options.length > 0;
            var value = useList ? values.value : (typed ? typed.value : '');
            if (!value) return;
            var list = rules(field);
            list.push({
                BackgroundColor: back.input.value.toUpperCase(),
                ForeColor: fore.input.value.toUpperCase(),
                Condition: {
                    Column: column.value,
                    Operator: 'Equal',
                    DataType: option.getAttribute('dataType') || (typed && typed.getAttribute('bind-type')) || 'Text',
                    DisplayName: option.text,
                    Value: [value]
                }
            });
            store(field, list);
            draw(field, table);
        };
        draw(field, table);
    }

    if (document.readyState === 'loading') document.addEventListener('DOMContentLoaded', start);
    else start();
})();
