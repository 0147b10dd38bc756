// The multi-value lookup picker (MultiItemPicker): the possible values on the left, the chosen ones on the right,
// Add and Remove between them, and a search box over the possible values. The container names its parts in
// attributes; DataControl holds the choices "text|id|text|id" ("||" is a "|" in a text) and InitialControl the
// chosen values in SharePoint's form "id;#text;#id;#text" (";;" is a ";" in a text), which the server reads back.
// SPBMultiLookupPicker.setup(container) binds a picker, again after a form script changed its choices.
(function () {
    function split(text, separator) {
        var parts = [], current = '', i;
        text = text || '';
        if (text === '') return parts;
        for (i = 0; i < text.length; i++) {
            if (text.substr(i, separator.length) === separator) {
                if (separator === '|' && text.charAt(i + 1) === '|') { current += '|'; i++; continue; }
                parts.push(current); current = ''; i += separator.length - 1;
            } else if (separator === ';#' && text.substr(i, 2) === ';;') {
                current += ';'; i++;
            } else {
                current += text.charAt(i);
            }
        }
        parts.push(current);
        return parts;
    }

    function setup(container) {
        var part = function (name) { return document.getElementById(container.getAttribute(name)); };
        var candidates = part('CandidateControl'), results = part('ResultControl'), data = part('DataControl');
        var initial = part('InitialControl'), search = part('SearchControl'), add = part('AddControl'), remove = part('RemoveControl');
        if (!candidates || !results || !data || !initial) return;
        var all = [], chosen = [], i, p = split(data.value, '|');
        for (i = 0; i + 1 < p.length; i += 2) all.push({ text: p[i], id: p[i + 1] });
        p = split(initial.value, ';#');
        for (i = 0; i + 1 < p.length; i += 2) chosen.push({ id: p[i], text: p[i + 1] });

        function isChosen(id) { for (var j = 0; j < chosen.length; j++) if (chosen[j].id === id) return true; return false; }

        function fill(target, values) {
            target.innerHTML = '';
            for (var j = 0; j < values.length; j++) {
                var row = document.createElement('div');
                row.appendChild(document.createTextNode(values[j].text));
                row.setAttribute('valueid', values[j].id);
                row.style.cursor = 'default';
                row.onclick = function () {
                    var on = this.getAttribute('selected') !== 'true';
                    this.setAttribute('selected', on ? 'true' : 'false');
                    this.style.backgroundColor = on ? '#3399ff' : '';
                    this.style.color = on ? '#ffffff' : '';
                };
                target.appendChild(row);
            }
        }

        function render() {
            var filter = search ? search.value.toLowerCase() : '', left = [];
            for (var j = 0; j < all.length; j++)
                if (!isChosen(all[j].id) && (!filter || all[j].text.toLowerCase().indexOf(filter) >= 0)) left.push(all[j]);
            fill(candidates, left);
            fill(results, chosen);
            var text = [];
            for (j = 0; j < chosen.length; j++) text.push(chosen[j].id + ';#' + chosen[j].text.replace(/;/g, ';;'));
            if (initial.value !== text.join(';#')) {
                initial.value = text.join(';#');
                if (document.createEvent) {
                    var event = document.createEvent('HTMLEvents');
                    event.initEvent('change', true, false);
                    initial.dispatchEvent(event);
                }
            }
        }

        function selected(target) {
            var ids = [], rows = target.childNodes;
            for (var j = 0; j < rows.length; j++) if (rows[j].getAttribute && rows[j].getAttribute('selected') === 'true') ids.push(rows[j].getAttribute('valueid'));
            return ids;
        }

        if (add) add.onclick = function () {
            var ids = selected(candidates);
            for (var j = 0; j < all.length; j++) for (var k = 0; k < ids.length; k++) if (all[j].id === ids[k]) chosen.push(all[j]);
            render();
            return false;
        };
        if (remove) remove.onclick = function () {
            var ids = selected(results), kept = [];
            for (var j = 0; j < chosen.length; j++) { var keep = true; for (var k = 0; k < ids.length; k++) if (chosen[j].id === ids[k]) keep = false; if (keep) kept.push(chosen[j]); }
            chosen = kept;
            render();
            return false;
        };
        if (search) search.onkeyup = render;
        render();
    }

    window.SPBMultiLookupPicker = { setup: setup };

    function init() {
        var all = document.getElementsByTagName('*');
        for (var i = 0; i < all.length; i++) if (all[i].getAttribute && all[i].getAttribute('CandidateControl')) setup(all[i]);
    }

    if (window.addEventListener) window.addEventListener('load', init, false);
    else if (window.attachEvent) window.attachEvent('onload', init);
})();
