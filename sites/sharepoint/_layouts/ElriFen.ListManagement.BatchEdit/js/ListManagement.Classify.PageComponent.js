// Batch Edit (023): the script of its edit forms (BatchEdit.aspx, ListItemEditPage.aspx, EditOneByOne.aspx,
// ListItemEditOneByOnePage.aspx), which RibbonPage registers with "ListManagement.Classify.PageComponent.initialize()".
// Each column's row (_controltemplates/ElriFen.ListManagement.BatchEdit.ascx) has its markers, named by the column's
// internal name, that the forms' server code reads: hid_manual_ (1: save the typed value; 0: copy the column named in
// hid_fld_), hid_fld_title_, hid_fillemptyonly_ (fill only the items where it is empty), hid_lck_ (one by one: keep it
// for the next items). Also the forms' check-in choices and the ribbon's page component (Save, Previous, Skip post back
// as RibbonPage.RaisePostBackEvent reads them).
var bpe$ = window.bpe$ || window.jQuery;
var SPB = window.SPB || {};
SPB.Classifier = SPB.Classifier || {};

// A copied column: the row shows the source column's title and posts it instead of a typed value.
SPB.Classifier.showInsertMode = function (name, sourceName, sourceTitle) {
    bpe$('span#cfv_' + name).text(sourceTitle);
    bpe$('input#hid_fld_title_' + name).val(sourceTitle);
    bpe$('input#hid_fld_' + name).val(sourceName);
    bpe$('input#hid_manual_' + name).val(0);
    bpe$('div#editctl_' + name).hide();
    bpe$('div#mapctl_' + name).show();
    bpe$('a#map_btn_' + name).hide();
    bpe$('a#edit_btn_' + name).show();
};

// Back to the typed value.
SPB.Classifier.showEditMode = function (name) {
    bpe$('input#hid_fld_' + name).val('');
    bpe$('input#hid_fld_title_' + name).val('');
    bpe$('input#hid_manual_' + name).val(1);
    bpe$('div#mapctl_' + name).hide();
    bpe$('div#editctl_' + name).show();
    bpe$('a#edit_btn_' + name).hide();
    bpe$('a#map_btn_' + name).show();
};

// The columns copied so far, as SelectColumnPage reads them (mc: target-$-source=$=...), so it offers no loop.
SPB.Classifier.mappedColumns = function () {
    var mc = [];
    bpe$('input[id^="hid_fld_"]').not('[id^="hid_fld_title_"]').each(function () {
        if (this.value) mc.push(this.id.substring(8) + '-$-' + this.value);
    });
    return mc.join('=$=');
};

// Opens SelectColumnPage for the column; its OK hands back the chosen column.
SPB.Classifier.selectColumn = function (name) {
    var url = selectColumnPageUrl + '&fldName=' + encodeURIComponent(name) + '&mc=' + encodeURIComponent(SPB.Classifier.mappedColumns());
    SP.UI.ModalDialog.showModalDialog({
        url: url,
        title: selectColumnDialogTitle,
        dialogReturnValueCallback: function (result, value) {
            if (result == SP.UI.DialogResult.OK && value) {
                SPB.Classifier.showInsertMode(name, value.internalName, value.title);
            }
        }
    });
};

// "Fill only where empty" and "fill all" switch of a column on the batch form.
SPB.Classifier.toggleFillOption = function (span, name) {
    var res = SPB.Classifier.BPEResource || {};
    var emptyOnly = bpe$(span).text() != '1';
    bpe$(span).text(emptyOnly ? '1' : '0')
        .attr('class', emptyOnly ? 'mv-btn-emptyonly' : 'mv-btn-fillall')
        .attr('title', emptyOnly ? res.FillOptionEmptyOnlyTitle : res.FillOptionAllTitle);
    bpe$('input#hid_fillemptyonly_' + name).val(emptyOnly ? 1 : 0);
};

// One by one: 1 keeps the column's value for the next items; 0 hides the lock of a column that cannot be kept.
function setLockStatus(name, status) {
    var button = bpe$('a#lckbt_' + name);
    if (status == 1) {
        bpe$('input#hid_lck_' + name).val(1);
        button.text('Unlock');
    } else {
        bpe$('input#hid_lck_' + name).val(0);
        button.hide();
    }
}

// The content type's lock; a locked content type other than the item's is chosen again (the form opens in it).
function setContentTypeLockStatus(name, status, contentTypeId, choiceId) {
    bpe$('input#hid_lck_' + name).val(status);
    bpe$('a#lckbt_' + name).text(status == 1 ? 'Unlock' : 'Lock');
    if (contentTypeId && choiceId) {
        bpe$('#' + choiceId).val(contentTypeId).change();
    }
}

function hideMapBtn(name) {
    bpe$('a#map_btn_' + name).hide();
}

// A lookup of many items keeps its chosen item in the hidden field that its box names (optHid).
function SPBBC_ReFillHiddenField(textBox) {
    if (!textBox) return;
    var hidden = document.getElementById(textBox.getAttribute('optHid'));
    if (hidden) hidden.value = textBox.getAttribute('startValue');
}

// Check-in choices: the check box shows or hides the rows it names (checkin1, checkin2, checkin3).
function checkin_onclick(rows) {
    var box = bpe$('input[id$="_CheckIn"]')[0];
    bpe$.each(rows.split(','), function (i, n) {
        bpe$('tr[id$="_checkin' + n + '"]').toggle(box.checked);
    });
}

// One by one: the check box shows or hides the version, keep-checked-out and comment rows.
function ShowCheckInOption(box) {
    bpe$('tr[id$="_VersionSection"], tr[id$="_SwitchRadioSection"], tr[id$="_CheckInCommentSection"]').toggle(box.checked);
}

// A major version is checked in for good: "keep checked out" is offered only with the other choices.
function enableCheckOutSwitchRadioButtonList() {
    bpe$('[id$="_CheckOutSwitchRadioButtonList"] input').prop('disabled', false);
}

function diableCheckOutSwitchRadioButtonList() {
    bpe$('[id$="_CheckOutSwitchRadioButtonList"] input').prop('disabled', true);
}

bpe$(function () {
    // Copy, edit, fill option and lock buttons of each row.
    bpe$('a[id^="map_btn_"]').click(function () { SPB.Classifier.selectColumn(this.id.substring(8)); });
    bpe$('a[id^="edit_btn_"]').click(function () { SPB.Classifier.showEditMode(this.id.substring(9)); });
    bpe$('input[id^="hid_fillemptyonly_"]').each(function () {
        var name = this.id.substring(18);
        var span = bpe$(this).nextAll('span.mv-btn-emptyonly, span.mv-btn-fillall').first();
        this.value = span.text() == '1' ? 1 : 0;
        span.css('cursor', 'pointer').click(function () { SPB.Classifier.toggleFillOption(this, name); });
    });
    bpe$('a[id^="lckbt_"]').click(function () {
        var name = this.id.substring(6);
        var locked = bpe$('input#hid_lck_' + name).val() == '1';
        bpe$('input#hid_lck_' + name).val(locked ? 0 : 1);
        bpe$(this).text(locked ? 'Lock' : 'Unlock');
    });
    // Select all ticks every column that can be edited.
    if (window.SPB_SelectAllPropertiesID) {
        bpe$('#' + SPB_SelectAllPropertiesID).click(function () {
            bpe$('input[id$="_FieldCheckBox"]:enabled').prop('checked', true);
        });
    }
    // One by one: the check box shows or hides its check-in choices.
    bpe$('tr[id$="_VersionSection"]').length && bpe$('input[id$="_CheckIn"]').click(function () { ShowCheckInOption(this); });
});

// The forms' ribbon tab (ListManagement.Classify.Tab): its Save, Save and next, Previous and Skip buttons post back to
// the page as RibbonPage.RaisePostBackEvent reads them.
var ListManagement = window.ListManagement || {};
ListManagement.Classify = ListManagement.Classify || {};
ListManagement.Classify.PageComponent = {
    commands: {
        'ListManagement.Classify.Tab.CommitGroup.Controls.SaveActivity': 'Save',
        'ListManagement.Classify.Tab.CommitGroup.Controls.SaveNextActivity': 'Save',
        'ListManagement.Classify.Tab.ActionsGroup.Controls.PreviousActivity': 'Previous',
        'ListManagement.Classify.Tab.ActionsGroup.Controls.SkipActivity': 'Skip'
    },
    initialize: function () {
        SP.Ribbon.PageManager.get_instance().addPageComponent(ListManagement.Classify.PageComponent);
    },
    getId: function () { return 'ListManagement.Classify.PageComponent'; },
    getFocusedCommands: function () { return []; },
    getGlobalCommands: function () {
        var ids = [];
        for (var id in this.commands) ids.push(id);
        return ids;
    },
    isFocusable: function () { return false; },
    receiveFocus: function () { return false; },
    yieldFocus: function () { return true; },
    canHandleCommand: function (commandId) {
        var id = this.commands[commandId];
        if (id == 'Save') return window.ListManagement_Classify_PageComponent_canSave !== false;
        if (id == 'Previous') return window.ListManagement_Classify_PageComponent_canPrevious !== false;
        if (id == 'Skip') return window.ListManagement_Classify_PageComponent_canNext !== false;
        return false;
    },
    handleCommand: function (commandId) {
        var id = this.commands[commandId];
        if (!id) return false;
        var form = document.forms[0];
        bpe$('<input type="hidden" name="__EVENTTARGET" />').val('__Page').appendTo(form);
        bpe$('<input type="hidden" name="__EVENTARGUMENT" />').val('{"Id":"' + id + '"}').appendTo(form);
        form.submit();
        return true;
    }
};
