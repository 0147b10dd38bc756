/* Calendar Rollup (009): the source settings pages (SPListCalendarSettingPage, ExchangeCalendarSettingPage,
   GoogleCalendarSettingPage, ECTCalendarSettingPage) and the event pages. The pages' OK and Test buttons call the
   validators here and then the page's callback ("Save", "Test", "SiteChanged", "ListChanged", "ColumnChanged"); the
   handlers here show its reply, whose parts are joined by "=$=": "True=$=<settings page URL>" after a save (the page goes
   there), "False=$=<message>" when refused (shown under the name), and the rendered controls the page sends back
   (they replace the page's own, by id). */
var SPB = window.SPB || {};
window.SPB = SPB;
// The pages' scripts call jQuery by the name spbCR (jQuery may be included after this file).
window.spbCR = window.spbCR || function () {
    return window.jQuery.apply(this, arguments);
};

(function () {
    var separator = '=$=';

    function show(label, text) {
        if (!label) return;
        if (text !== undefined) label.textContent = text;
        label.style.display = '';
    }

    function clear(label) {
        if (!label) return;
        label.textContent = '';
    }

    // Replaces the element of the same id by the rendered control the server sent (a select or an input).
    function replaceControl(html) {
        var box = document.createElement('div');
        box.innerHTML = html;
        var control = box.firstElementChild;
        if (!control || !control.id) return null;
        var old = document.getElementById(control.id);
        if (old) old.parentNode.replaceChild(control, old);
        return control;
    }

    // A colour rule's value control for the column chosen: the column's values (a select) or a box (an input); the
    // other one is hidden.
    function valueControl(html) {
        var box = document.createElement('div');
        box.innerHTML = html;
        var control = box.firstElementChild;
        if (!control || !control.id) return;
        var old = document.getElementById(control.id);
        var other = document.getElementById(/_Value$/.test(control.id) ? control.id.replace(/_Value$/, '_Input') : control.id.replace(/_Input$/, '_Value'));
        // The page may have drawn only the other one (the server leaves the hidden one out).
        if (old) old.parentNode.replaceChild(control, old);
        else if (other) other.parentNode.insertBefore(control, other);
        if (other) other.style.display = 'none';
    }

    // The field picker's choices from the server's JSON (internal name: title): the candidates; the chosen ones are cleared.
    function fillFieldPicker(context, json) {
        var fields = {};
        try {
            fields = json ? JSON.parse(json) : {};
        } catch (e) {
        }
        var candidates = context.candidatePanel, results = context.resultPanel;
        if (candidates) {
            candidates.options.length = 0;
            for (var name in fields) candidates.options[candidates.options.length] = new Option(fields[name], name);
        }
        if (results) results.options.length = 0;
        var data = document.getElementById(context.itemPickerId + '_data');
        if (data) data.value = '';
    }

    // The reply to a save: to the settings page, or the message under the name.
    function saved(parts, context) {
        if (parts[0] === 'True') {
            window.location.href = parts[1];
            return true;
        }
        return false;
    }

    // A column mapping: the column chosen, and no two of title, start and end the same.
    function checkColumn(list, label, noneError, others, sameError) {
        if (!list) return true;
        clear(label);
        if (!list.value) {
            show(label, noneError);
            return false;
        }
        for (var i = 0; i < others.length; i++) {
            if (others[i] && others[i].value && others[i].value === list.value) {
                show(label, sameError);
                return false;
            }
        }
        return true;
    }

    window.SPB_SPListCalendarSetting_TitleSelectionValidate = function (o) {
        return checkColumn(o.titleColumnList, o.titleLabel, o.noneTitleError, [], o.sameColumnError);
    };

    window.SPB_SPListCalendarSetting_StartReduplicateSelectionValidate = function (o) {
        return checkColumn(o.stColumnList, o.stLabel, o.noneStartError, [o.etColumnList], o.sameColumnError);
    };

    window.SPB_SPListCalendarSetting_EndReduplicateSelectionValidate = function (o) {
        return checkColumn(o.etColumnList, o.etLabel, o.noneEndError, [o.stColumnList], o.sameColumnError);
    };

    window.SPB_SPListCalendarSetting_Validate = function (o) {
        var ok = true;
        if (o.sourceList) {
            clear(o.sourceListLabel);
            if (!o.sourceList.value) {
                // The list's message is the first option's text ("select the source list").
                show(o.sourceListLabel, o.sourceList.options.length ? o.sourceList.options[0].text : '');
                ok = false;
            }
        }
        ok = SPB_SPListCalendarSetting_TitleSelectionValidate(o) && ok;
        ok = SPB_SPListCalendarSetting_StartReduplicateSelectionValidate(o) && ok;
        ok = SPB_SPListCalendarSetting_EndReduplicateSelectionValidate(o) && ok;
        return ok;
    };

    window.SPB_SPListCalendarSetting_ReceiveServerData = function (arg, context) {
        var parts = (arg || '').split(separator);
        switch (context.action) {
            case 'SiteChanged':
                // The list, view, title, start, end and all-day columns.
                for (var s = 0; s < parts.length; s++) replaceControl(parts[s]);
                fillFieldPicker(context, '');
                break;
            case 'ListChanged':
                // The list, title, start, end and all-day columns, the field picker's JSON, the colour rule's column
                // and value control, and the view.
                for (var l = 0; l < parts.length; l++) {
                    if (l === 5) fillFieldPicker(context, parts[l]);
                    else if (l === 7) valueControl(parts[l]);
                    else replaceControl(parts[l]);
                }
                break;
            case 'ColumnChanged':
                valueControl(arg);
                break;
            case 'Save':
                if (!saved(parts, context)) show(context.nameErrorLabel, parts[1]);
                break;
        }
    };

    // Exchange: the address, user and password filled (their validators show what is missing).
    window.SPB_ExchangeCalendarSetting_Validate = function (o) {
        var ok = true, targets = [o.serviceUrlTarget, o.userNameTarget, o.passwordTarget];
        for (var i = 0; i < targets.length; i++) {
            var target = targets[i];
            if (!target) continue;
            var validators = window.Page_Validators || [];
            for (var v = 0; v < validators.length; v++) {
                if (validators[v].controltovalidate === target.id && window.ValidatorValidate) window.ValidatorValidate(validators[v]);
            }
            if (!target.value.replace(/^\s+|\s+$/g, '')) ok = false;
        }
        return ok;
    };

    // A connection tested and failed is not saved until it is tested again.
    window.SPB_ExchangeCalendarSetting_TestResultValidate = function (o) {
        return SPB.lastTestSucceeded !== false;
    };

    window.SPB_ExchangeTypeChanged = function (versionListId, serviceUrlId, onlineUrl) {
        var version = document.getElementById(versionListId), url = document.getElementById(serviceUrlId);
        if (!version || !url) return;
        // Exchange Online (100) has one address.
        if (version.value === '100') url.value = onlineUrl;
        else if (url.value === onlineUrl) url.value = '';
    };

    function testDone(context) {
        if (context.testButton) {
            context.testButton.removeAttribute('disabled');
            context.testButton.value = context.testButtonText;
        }
    }

    function resetMessages(context) {
        clear(context.nameErrorLabel);
        if (context.existAccountErrorLabel) context.existAccountErrorLabel.style.display = 'none';
        if (context.existEXUrlErrorLabel) context.existEXUrlErrorLabel.style.display = 'none';
    }

    window.SPB_ExchangeCalendarSetting_ReceiveServerData = function (arg, context) {
        var parts = (arg || '').split(separator);
        switch (context.action) {
            case 'ColumnChanged':
                valueControl(arg);
                break;
            case 'Test':
                testDone(context);
                resetMessages(context);
                SPB.lastTestSucceeded = parts[0] === 'True';
                if (parts[1] === 'ExistAccount') {
                    show(context.existAccountErrorLabel);
                    clear(context.testInfoTarget);
                } else {
                    show(context.testInfoTarget, parts[1]);
                    context.testInfoTarget.style.color = SPB.lastTestSucceeded ? 'green' : 'red';
                }
                break;
            case 'Save':
                resetMessages(context);
                if (saved(parts, context)) break;
                if (parts[1] === 'ExistAccount') show(context.existAccountErrorLabel);
                else show(context.nameErrorLabel, parts[1]);
                break;
        }
    };

    // Google: a calendar of the account chosen (the list is filled by the test).
    window.SPB_GoogleCalendarSetting_Validate = function (o) {
        if (o.existAccountErrorLabel) o.existAccountErrorLabel.style.display = 'none';
        clear(o.calendarErrorLabel);
        if (!o.calendarList || !o.calendarList.value) {
            show(o.calendarErrorLabel, o.calendarErrorMsg);
            return false;
        }
        return true;
    };

    window.SPB_GoogleCalendarSetting_ReceiveServerData = function (arg, context) {
        var parts = (arg || '').split(separator);
        switch (context.action) {
            case 'Test':
                // True|False=$=message=$=the account's calendars (a select).
                testDone(context);
                resetMessages(context);
                show(context.testInfoTarget, parts[1]);
                context.testInfoTarget.style.color = parts[0] === 'True' ? 'green' : 'red';
                if (parts[2]) replaceControl(parts[2]);
                break;
            case 'Save':
                resetMessages(context);
                if (saved(parts, context)) break;
                // "ExistCalendar": the calendar is another source's already.
                if (parts[1] === 'ExistCalendar') show(context.existAccountErrorLabel);
                else show(context.nameErrorLabel, parts[1]);
                break;
        }
    };

    // External content type: its identifier column chosen.
    window.SPB_ECTCalendarSetting_IdentifierSelectionValidate = function (o) {
        if (!o.identifierList) return true;
        clear(o.identifierLabel);
        if (!o.identifierList.value) {
            show(o.identifierLabel, o.noneIdentifierError);
            return false;
        }
        return true;
    };

    window.SPB_ECTCalendarSetting_Validate = function (o) {
        var ok = SPB_ECTCalendarSetting_IdentifierSelectionValidate(o);
        ok = SPB_SPListCalendarSetting_TitleSelectionValidate(o) && ok;
        ok = SPB_SPListCalendarSetting_StartReduplicateSelectionValidate(o) && ok;
        ok = SPB_SPListCalendarSetting_EndReduplicateSelectionValidate(o) && ok;
        return ok;
    };

    window.SPB_ECTCalendarSetting_ReceiveServerData = function (arg, context) {
        var parts = (arg || '').split(separator);
        switch (context.action) {
            case 'Test':
                // hasError=$=message=$=identifier, title, start, end and all-day columns=$=the columns' JSON; on a
                // failure only the flag and the message.
                clear(context.nameErrorLabel);
                if (parts.length < 8) {
                    show(context.nameErrorLabel, parts[1]);
                    break;
                }
                if (parts[0] === 'True') show(context.nameErrorLabel, parts[1]);
                for (var i = 2; i < 7; i++) replaceControl(parts[i]);
                fillFieldPicker(context, parts[7]);
                break;
            case 'Save':
                // "Invalid=$=message": the content type is not a calendar's.
                if (!saved(parts, context)) show(context.nameErrorLabel, parts[1]);
                break;
        }
    };

    // The event pages (Disp/Edit Exchange, Google and external content type events), opened in SharePoint's dialog from the
    // rollup or on their own: a saved or deleted event closes the dialog with OK (1), the rollup then showing it again;
    // on its own the page goes back to the rollup's page (crollupUrl).
    window.CloseDialog = function (refresh, result) {
        var frame = window.frameElement;
        if (frame && frame.commonModalDialogClose) {
            frame.commonModalDialogClose(result, refresh);
            return;
        }
        var back = /[?&]crollupUrl=([^&]*)/.exec(window.location.search);
        if (back) window.location.href = decodeURIComponent(back[1]);
        else window.history.back();
    };

    window.CloseDialogWithSuccess = function () {
        CloseDialog(true, 1);
    };

    window.saveEventSucceed = function () {
        CloseDialog(true, 1);
    };

    // A new event's start and end from the query (the day and time clicked on the rollup): the date box, hour and minute
    // of the start and end date controls.
    window.SPB_InitAppoinment = function (startDate, startHour, startMinutes, endDate, endHour, endMinutes) {
        function set(name, date, hour, minutes) {
            var box = document.querySelector('input[id$="_' + name + '_' + name + 'Date"]');
            var hours = document.querySelector('select[id$="_' + name + '_' + name + 'DateHours"]');
            var mins = document.querySelector('select[id$="_' + name + '_' + name + 'DateMinutes"]');
            if (box && date) box.value = date;
            if (hours && hour) hours.value = String(parseInt(hour, 10));
            if (mins && minutes) mins.value = String(parseInt(minutes, 10));
        }
        set('StartDatePicker', startDate, startHour, startMinutes);
        set('EndDatePicker', endDate, endHour, endMinutes);
    };

    // The recurrence's pattern: the panel of the type chosen (daily 0, weekly 1, monthly 2, yearly 3) is shown.
    window.SPB_EditExchangeEvent_RecurrenceTypeSelectChanged = function (list, panels) {
        var chosen = list.querySelector('input:checked'), order = [panels.dailyPanel, panels.weeklyPanel, panels.monthlyPanel, panels.yearlyPanel];
        for (var i = 0; i < order.length; i++) {
            if (order[i]) order[i].style.display = chosen && +chosen.value === i ? '' : 'none';
        }
    };

    // The event page's delete (its callback answers True or False): a deleted event closes the page.
    window.SPB_EditExchangeEvent_ReceiveServerData = function (arg, context) {
        if (context.action === 'Delete' && arg === 'True') CloseDialogWithSuccess();
        else if (arg === 'False') alert(SPB.errorMes || arg);
    };

    window.SPB_DispExchangeEvent_ReceiveServerData = function (arg, context) {
        SPB_EditExchangeEvent_ReceiveServerData(arg, context);
    };

    // A read-only source takes no add, edit or delete permission: the permission control is off while read-only is ticked.
    window.SPB_BindPermissionSettingToReadonly = function (readonlyId, permissionId) {
        var box = document.getElementById(readonlyId);
        if (!box) return;
        function apply() {
            var inputs = document.querySelectorAll('[id^="' + permissionId + '_"]');
            for (var i = 0; i < inputs.length; i++) {
                if (/^(INPUT|SELECT|TEXTAREA|BUTTON)$/.test(inputs[i].tagName)) inputs[i].disabled = box.checked;
            }
        }
        box.addEventListener('click', apply);
        apply();
    };
})();
