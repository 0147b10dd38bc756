/* Calendar Rollup (009): the filter of a rollup's events (CalendarFilterSettingPage, opened in SharePoint's dialog from
   the toolbar's filter entry). The page writes FilterContext (its controls' ids, the filter cookie's name, texts) and
   spServerColumns (the columns that can be filtered: title, start and end, and the sources' shown columns). A condition
   (column, operator, value) is checked by the page's callback (DataValidate: {IsRange, Type, Values}; the reply
   {Success, Msg} comes to SPBFilter.Validate) and then listed; Apply keeps the conditions in the filter cookie as the web
   part reads them (a FilterContext: ShowInWebPart and Condition, the list of FilterCondition, URL-encoded, each ';'
   written as "^_^.,^_^") and closes the dialog, the rollup then asking for its view again. */
var SPBFilter = window.SPBFilter || {};

(function () {
    var marker = '^_^.,^_^';
    // The operators of a column's type (the names the server compares by) and their texts in FilterContext.Resource.
    var operators = {
        Text: ['Contains', 'NotContain', 'Equal'],
        DateTime: ['Equal', 'NotEqual', 'GreaterThan', 'LessThan', 'GreaterThanEqual', 'LessThanEqual'],
        Number: ['Equal', 'NotEqual', 'GreaterThan', 'LessThan', 'GreaterThanEqual', 'LessThanEqual']
    };
    var texts = { Contains: 'Op_Contains', NotContain: 'Op_NotContain', Equal: 'Op_Equal', NotEqual: 'Op_NotEqual', GreaterThan: 'Op_GreaterThan',
        LessThan: 'Op_LessThan', GreaterThanEqual: 'Op_GreaterThanEqual', LessThanEqual: 'Op_LessThanEqual' };

    function kind(type) {
        if (type === 'DateTime') return 'DateTime';
        if (/^(Number|Currency|Integer|Decimal)$/.test(type)) return 'Number';
        return 'Text';
    }

    function readCookie(name) {
        var parts = document.cookie.split('; ');
        for (var i = 0; i < parts.length; i++) {
            if (parts[i].indexOf(name + '=') === 0) {
                try {
                    return JSON.parse(decodeURIComponent(parts[i].substring(name.length + 1)).split(marker).join(';'));
                } catch (e) {
                    return null;
                }
            }
        }
        return null;
    }

    function page() {
        var ctx = window.FilterContext, columns = window.spServerColumns || [];
        var columnList = document.getElementById(ctx.ColumnSelector), operatorList = document.getElementById(ctx.OperationSelector);
        var input = document.getElementById('filterValue'), message = document.getElementById('filterMessage');
        var table = document.getElementById('filterConditions'), show = document.getElementById(ctx.DisplayInCalendarCtrl);
        var saved = readCookie(ctx.WebPartId);
        var conditions = saved && saved.Condition ? saved.Condition : [];
        if (show && saved) show.checked = !!saved.ShowInWebPart;

        columnList.options.length = 0;
        for (var c = 0; c < columns.length; c++) columnList.options[columnList.options.length] = new Option(columns[c].DisplayName, c);
        function fillOperators() {
            var column = columns[+columnList.value];
            operatorList.options.length = 0;
            var names = column ? operators[kind(column.TypeAsString)] : [];
            for (var o = 0; o < names.length; o++) operatorList.options[operatorList.options.length] = new Option(ctx.Resource[texts[names[o]]] || names[o], names[o]);
        }
        columnList.onchange = fillOperators;
        fillOperators();

        function draw() {
            while (table.rows.length) table.deleteRow(0);
            for (var i = 0; i < conditions.length; i++) {
                var condition = conditions[i], row = table.insertRow(-1);
                row.insertCell(-1).appendChild(document.createTextNode(condition.DisplayName + ' ' +
                    (ctx.Resource[texts[condition.Operator]] || condition.Operator) + ' ' + condition.Value.join(', ')));
                var remove = document.createElement('a');
                remove.href = 'javascript:void(0)';
                remove.appendChild(document.createTextNode('\u00d7'));
                remove.onclick = (function (index) {
                    return function () {
                        conditions.splice(index, 1);
                        draw();
                        return false;
                    };
                })(i);
                row.insertCell(-1).appendChild(remove);
            }
        }
        draw();

        // A condition is listed once the server finds its value right for the column's type.
        SPBFilter.Validate = function (result, context) {
            var answer = JSON.parse(result);
            message.textContent = '';
            if (!answer.Success) {
                message.textContent = (answer.Msg || []).filter(function (m) { return m; }).join(' ');
                return;
            }
            conditions.push(context);
            input.value = '';
            draw();
        };

        document.getElementById(ctx.AddCtrl).onclick = function () {
            var column = columns[+columnList.value];
            if (!column) return;
            var condition = {
                Column: column.InternalName,
                Operator: operatorList.value,
                DataType: column.TypeAsString,
                DisplayName: column.DisplayName,
                Value: [input.value],
                LogicChar: 0
            };
            DataValidate(JSON.stringify({ IsRange: false, Type: column.TypeAsString, Values: [input.value] }), condition);
        };

        function close(result) {
            var frame = window.frameElement;
            if (frame && frame.commonModalDialogClose) frame.commonModalDialogClose(result, null);
            else window.history.back();
        }
        document.getElementById('btnApply').onclick = function () {
            var value = JSON.stringify({ ShowInWebPart: !!(show && show.checked), Condition: conditions }).split(';').join(marker);
            document.cookie = ctx.WebPartId + '=' + encodeURIComponent(value) + '; path=/';
            close(1);
        };
        document.getElementById('btnCancel').onclick = function () {
            close(0);
        };
    }

    // The page writes its context after its form, so it is read once the page is parsed.
    function start() {
        if (window.FilterContext && window.spServerColumns) page();
    }
    if (document.readyState === 'loading') document.addEventListener('DOMContentLoaded', start);
    else start();
})();
