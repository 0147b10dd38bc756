// Batch Edit's auto-complete settings (023, AutoCompleteListSetting.ascx): "select all" and the text columns' check
// boxes follow each other (ElriFen.ListManagement.AutoComplete.relativeSelect(event, other id)).
window.ElriFen = window.ElriFen || {};
ElriFen.ListManagement = ElriFen.ListManagement || {};
ElriFen.ListManagement.AutoComplete = ElriFen.ListManagement.AutoComplete || {};

ElriFen.ListManagement.AutoComplete.relativeSelect = function (event, otherId) {
    var clicked = event.target || event.srcElement;
    if (clicked.tagName != 'INPUT') return;
    var other = document.getElementById(otherId);
    if (other.tagName == 'INPUT') {
        // A column's box: "select all" is ticked when every column is.
        var list = clicked.closest('table');
        var boxes = list.querySelectorAll('input[type=checkbox]');
        var all = true;
        for (var i = 0; i < boxes.length; i++) all = all && boxes[i].checked;
        other.checked = all;
    } else {
        // "Select all": every column's box follows it.
        var columns = other.querySelectorAll('input[type=checkbox]');
        for (var j = 0; j < columns.length; j++) columns[j].checked = clicked.checked;
    }
};
