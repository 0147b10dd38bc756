// The single-value lookup picker (DropdownControl): a text box with a list of the choices under it. The control's
// element names its parts in attributes (SelectValue: hidden item id, SelectText: the text box, DropdownImg,
// DropdownOptions); the text box's "choices" attribute holds "text|id|text|id" ("||" is a "|" in a text).
(function () {
    function parseChoices(text) {
        var parts = [], current = '', i;
        text = text || '';
        for (i = 0; i < text.length; i++) {
            if (text.charAt(i) === '|') {
                if (text.charAt(i + 1) === '|') { current += '|'; i++; }
                else { parts.push(current); current = ''; }
            } else {
                current += text.charAt(i);
            }
        }
        parts.push(current);
        var choices = [];
        for (i = 0; i + 1 < parts.length; i += 2) choices.push({ text: parts[i], id: parts[i + 1] });
        return choices;
    }

    // Lets other scripts (a cascaded column's filters) follow the choice.
    function changed(element) {
        if (!document.createEvent) return;
        var event = document.createEvent('HTMLEvents');
        event.initEvent('change', true, false);
        element.dispatchEvent(event);
    }

    function setup(control) {
        var hidden = document.getElementById(control.getAttribute('SelectValue'));
        var input = document.getElementById(control.getAttribute('SelectText'));
        var image = document.getElementById(control.getAttribute('DropdownImg'));
        var options = document.getElementById(control.getAttribute('DropdownOptions'));
        if (!hidden || !input || !options || control.spbDropdown) return;
        control.spbDropdown = true;
        var choices = [];
        options.style.display = 'none';
        options.style.position = 'absolute';

        function show(filter) {
            choices = parseChoices(input.getAttribute('choices'));
            var list = document.createElement('ul'), shown = 0;
            list.className = 'spb-dropdown-options';
            for (var i = 0; i < choices.length; i++) {
                var choice = choices[i];
                if (filter && choice.text.toLowerCase().indexOf(filter.toLowerCase()) < 0) continue;
                var item = document.createElement('li');
                item.appendChild(document.createTextNode(choice.text));
                if (choice.id === hidden.value) item.className = 'spb-dropdown-selectoption';
                item.onmousedown = (function (c) { return function () { pick(c); }; })(choice);
                list.appendChild(item);
                shown++;
            }
            if (shown === 0) {
                var none = document.createElement('li');
                none.appendChild(document.createTextNode(window.spbLookupSelectControlResource ? spbLookupSelectControlResource.NoMatch : ''));
                list.appendChild(none);
            }
            options.innerHTML = '';
            options.appendChild(list);
            options.style.display = 'block';
        }

        function pick(choice) {
            hidden.value = choice.id;
            input.value = choice.text;
            options.style.display = 'none';
            changed(hidden);
        }

        input.onkeyup = function () { show(input.value); };
        input.onblur = function () {
            options.style.display = 'none';
            choices = parseChoices(input.getAttribute('choices'));
            for (var i = 0; i < choices.length; i++) if (choices[i].id === hidden.value) input.value = choices[i].text;
        };
        if (image) {
            image.onmouseover = function () { image.src = image.getAttribute('hoversrc'); };
            image.onmousedown = function () { image.src = image.getAttribute('clicksrc'); };
            image.onclick = function () { if (options.style.display === 'block') options.style.display = 'none'; else show(''); };
        }
    }

    window.SPBDropdownControl = { setup: setup };

    function init() {
        var all = document.getElementsByTagName('*');
        for (var i = 0; i < all.length; i++) if (all[i].getAttribute && all[i].getAttribute('DropdownOptions')) setup(all[i]);
    }

    if (window.addEventListener) window.addEventListener('load', init, false);
    else if (window.attachEvent) window.attachEvent('onload', init);
})();
