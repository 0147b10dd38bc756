// Batch Edit's auto-complete (023, AutoCompleteMetadata): ElriFen.ListManagement.AutoComplete.init(info) for each
// switched-on text column of a list form: typing in the column's box (info.UIClientID, or the box of the form's row
// that SharePoint's CompositeField comment names FieldInternalName="info.fieldName") suggests the list's values that
// begin with the typed text, from AjaxHandler.aspx (jQuery UI's autocomplete).
window.ElriFen = window.ElriFen || {};
ElriFen.ListManagement = ElriFen.ListManagement || {};
ElriFen.ListManagement.AutoComplete = ElriFen.ListManagement.AutoComplete || {};
// The jQuery that jQuery UI extended (AutoCompleteMetadata includes it just before this file); a script included later
// (006's ElriFen.Web/jquery.js) puts another jQuery in window.jQuery.
ElriFen.ListManagement.AutoComplete.jQuery = window.jQuery;

ElriFen.ListManagement.AutoComplete.findBox = function (info) {
    var box = document.getElementById(info.UIClientID.replace(/\\/g, ''));
    if (box) return box;
    var walker = document.createTreeWalker(document.body, NodeFilter.SHOW_COMMENT, null, false);
    while (walker.nextNode()) {
        if (walker.currentNode.nodeValue.indexOf('FieldInternalName="' + info.fieldName + '"') >= 0) {
            return walker.currentNode.parentNode.querySelector('input[type=text]');
        }
    }
    return null;
};

ElriFen.ListManagement.AutoComplete.init = function (info) {
    var $ = ElriFen.ListManagement.AutoComplete.jQuery;
    $(function () {
        var box = ElriFen.ListManagement.AutoComplete.findBox(info);
        if (!box) return;
        $(box).addClass('spb-autocomplete').autocomplete({
            minLength: 1,
            source: function (request, response) {
                $.getJSON(info.webUrl + '/_layouts/15/ElriFen.ListManagement.AutoComplete/AjaxHandler.aspx',
                    { List: info.listId, field: info.fieldName, keyword: request.term }, response)
                    .fail(function () { response([]); });
            }
        });
    });
};
