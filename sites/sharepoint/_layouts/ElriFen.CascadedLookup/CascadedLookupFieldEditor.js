// The Cascaded Lookup column's settings script (CascadedLookupFieldEditor.ascx), after the Cross-Site Lookup's
// (SPBInitControls is extended): the filter rows, each a column of the source list (posted as spbFilterFieldN) and
// the parent column of this list it must equal (spbParentFieldN), from spbFilterInfo (the source list's and this
// list's columns and the saved pairs). A column may be used once on either side, and a parent may not be a column
// that depends on this one (makeDeadlockFieldIds). When another source list is chosen (or another web, whose lists
// the Cross-Site Lookup's script reloads), the page is posted back in the background, without OK, and the rows are
// drawn again from the spbFilterInfo the editor writes for that list. The Cross-Site Lookup's settings script is
// loaded first.
(function ($) {
    if (!window.SPBInitControls)
        $.ajax({ url: '/_layouts/ElriFen.CrossSiteLookup/CrossSiteLookupFieldEditor.js', dataType: 'script', async: false });
    var baseInit = window.SPBInitControls;
    var rows = 0;

    function select(name, pairs, value) {
        var s = $('<select/>').attr('name', name);
        $.each(pairs || [], function (i, pair) { $('<option/>').text(pair.First).val(pair.Second).appendTo(s); });
        s.val(value || '');
        return s;
    }

    function addRow(container, filterId, parentId) {
        var n = rows++;
        $('<div class="spb-filter-row"/>')
            .append($('<span/>').text(spbResources.filterFieldDesc + ' '))
            .append(select('spbFilterField' + n, spbFilterInfo.LookupListFilterFields, filterId))
            .append($('<span/>').text(' = ' + spbResources.parentFieldDesc + ' '))
            .append(select('spbParentField' + n, spbFilterInfo.CurrentListParentFields, parentId))
            .appendTo(container);
    }

    function check(options) {
        var used = {}, message = '';
        $('select[name^="spbFilterField"], select[name^="spbParentField"]').each(function () {
            if (!this.value) return;
            var side = this.name.indexOf('spbFilter') === 0 ? 'filter' : 'parent';
            if (used[side + this.value]) message = side === 'filter' ? spbResources.filterFieldSameError : spbResources.parentFieldSameError;
            used[side + this.value] = true;
            if (side === 'parent' && $.inArray(this.value, options.makeDeadlockFieldIds || []) >= 0) message = spbResources.deadlockErrorMessage;
        });
        return message;
    }

    function drawRows(container) {
        container.find('.spb-filter-row').remove();
        $.each(spbFilterInfo.FilterSetting || [], function (i, pair) { addRow(container, pair.First, pair.Second); });
    }

    // The editor writes spbFilterInfo for the source list that is posted: a postback without OK gives the new list's.
    function reloadRows(container) {
        var form = container.closest('form');
        $.post(form.attr('action'), form.serialize(), function (html) {
            var match = /var spbFilterInfo = (\{[^\n]*?\});/.exec(html);
            if (!match) return;
            window.spbFilterInfo = $.parseJSON(match[1]);
            window.spbFilterInfo.FilterSetting = [{ First: '', Second: '' }];
            drawRows(container);
        }, 'text');
    }

    window.SPBInitControls = function (options) {
        baseInit(options);
        var container = $('#' + options.filterFieldSettingID);
        $('<div/>').text(spbResources.filterDesc).appendTo(container);
        drawRows(container);
        $('#' + options.listSelectControlID).change(function () { reloadRows(container); });
        $('#' + options.webSelectControlID).change(function () {
            $(document).one('ajaxStop', function () { reloadRows(container); });
        });
        $('#' + options.addNewFieldLinkID).text(spbResources.addNewFilter).click(function () { addRow(container); return false; });
        $(container).closest('form').submit(function () {
            var message = check(options);
            if (message) { window.alert(message); return false; }
            return true;
        });
    };
})(jQuery);
