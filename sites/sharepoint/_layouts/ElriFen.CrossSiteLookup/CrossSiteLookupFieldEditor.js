// The Cross-Site Lookup column's settings script (CrossSiteLookupFieldEditor.ascx). SPBInitControls: choosing a web
// reloads its lists, the first list's columns and the additional-columns box from the list-info service
// (SPBListInfoService.ashx?action=lists&webId=...); choosing a list reloads its columns (action=fields). The lookup
// relationship part shows only for a list of the web being edited. CancelOtherFilter: folder mode excludes the view
// filter. ConfirmConvertType: asks before a column is turned back into a standard lookup.
var spbEditorOptions;

function SPBInitControls(options) {
    spbEditorOptions = options;
    var $ = jQuery;
    var webs = $('#' + options.webSelectControlID), lists = $('#' + options.listSelectControlID);

    function fillSelect(select, pairs, selected) {
        select.empty();
        $.each(pairs || [], function (i, pair) {
            $('<option/>').text(pair.First).val(pair.Second).appendTo(select);
        });
        if (selected) select.val(selected);
    }

    function showFields(reply) {
        fillSelect($('#' + options.lookupFieldSelectControlID), reply.fields);
        $('#' + options.additionalFieldsControlID).html(reply.html || (window.spbResources ? spbResources.noneAdditionalFields : ''));
    }

    function showRelationshipPart() {
        var sameWeb = (webs.val() || '').toLowerCase() === (options.currentWebID || '').toLowerCase();
        $('#' + options.relationshipPartID).toggle(sameWeb && options.isSiteColumn !== 'true');
    }

    webs.change(function () {
        $.get(options.listInfoServiceUrl, { action: 'lists', webId: webs.val() }, function (text) {
            var info = $.parseJSON(text);
            fillSelect(lists, info.lists, info.defaultList);
            showFields({ fields: info.fieldsInDefaultList, html: info.htmlOfAdditionalFields });
            showRelationshipPart();
        }, 'text');
    });
    lists.change(function () {
        $.get(options.listInfoServiceUrl, { action: 'fields', webId: webs.val(), listId: lists.val() }, function (text) {
            var info = $.parseJSON(text);
            showFields({ fields: info.First, html: info.Second });
        }, 'text');
    });
    $('#' + options.cbxCreateNewItem).click(function () {
        $('#' + options.tbCreateNewItem).prop('disabled', !this.checked);
    });
    $('#' + options.tbCreateNewItem).prop('disabled', !$('#' + options.cbxCreateNewItem).prop('checked'));
    showRelationshipPart();
}

function SPBValidateCreateItemLinkText(source, args) {
    var create = document.getElementById(spbEditorOptions.cbxCreateNewItem);
    args.IsValid = !create || !create.checked || jQuery.trim(args.Value) !== '';
}

function CancelOtherFilter(folderMode) {
    if (!folderMode) return;
    jQuery(folderMode).closest('td').find('input:checkbox').not(folderMode).each(function () {
        if (/FilterByView/.test(this.id)) {
            if (folderMode.checked) this.checked = false;
            this.disabled = folderMode.checked;
        }
    });
}

function ConfirmConvertType(checkBox, message) {
    if (checkBox.checked && !window.confirm(message)) checkBox.checked = false;
}
