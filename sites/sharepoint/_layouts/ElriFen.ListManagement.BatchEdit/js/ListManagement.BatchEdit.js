// Batch Edit (023): the script of list pages (a ScriptLink of the feature ElriFen.ListManagement.BatchEdit): the
// product's jQuery alias bpe$ (CustomRibbonTagsAndNotes), the Actions menu entries (CustomEditMetadata,
// CustomUploadAndEdit, CustomTagsAndNotes) and the commands of the library tab (Ribbon.xml), which act on the items
// ticked in the list view and open Batch Edit's pages in a dialog; ElriFen.ListManagement.resetDialogTitle, which the
// edit forms call on the page that opened them. The entries open nothing while the licence (jeRender.aspx) is invalid.
if (!window.jQuery) {
    document.write('<script type="text/javascript" src="/_layouts/ElriFen.ListManagement.Basic/js/jquery.js"><\/script>');
}
document.write('<script type="text/javascript">var bpe$ = window.bpe$ || jQuery;<\/script>');
// The licence state for these entries (ElriFen.ListManagement.BatchEdit.LicenseValid, InvalidLicenseMessage).
document.write('<script type="text/javascript" src="/_layouts/15/ElriFen.ListManagement.BatchEdit/jeRender.aspx"><\/script>');

window.ElriFen = window.ElriFen || {};
ElriFen.ListManagement = ElriFen.ListManagement || {};
ElriFen.ListManagement.BatchEdit = ElriFen.ListManagement.BatchEdit || {};

// The upload-and-edit entry is offered only to 32-bit Internet Explorer (CustomUploadAndEdit's HiddenScript).
ElriFen.ListManagement.getIsIE = function () {
    return /MSIE |Trident\//.test(navigator.userAgent);
};

ElriFen.ListManagement.getIsIE64 = function () {
    return /Win64; x64/.test(navigator.userAgent);
};

// The open dialog takes the title of the page it shows.
ElriFen.ListManagement.resetDialogTitle = function (title) {
    var dialog = SP.UI.ModalDialog.get_childDialog();
    if (dialog) dialog.set_title(title);
};

(function (BatchEdit) {
    // Libraries (the templates Ribbon.xml gives the library tab) are edited on the document pages.
    var libraryTemplates = [101, 109, 115, 119, 130, 433, 850, 851, 1300, 2100];

    function pageUrl(page, query) {
        return _spPageContextInfo.webServerRelativeUrl.replace(/\/$/, '') + '/_layouts/15/ElriFen.ListManagement.BatchEdit/' + page
            + '?List=' + encodeURIComponent(SP.ListOperation.Selection.getSelectedList()) + query;
    }

    function isLibrary() {
        return bpe$.inArray(Number(_spPageContextInfo.listBaseTemplate), libraryTemplates) >= 0;
    }

    // The ticked items: their IDs, and those of ticked folders apart.
    function selected() {
        var result = { items: [], folders: [] };
        bpe$.each(SP.ListOperation.Selection.getSelectedItems(), function (i, item) {
            (item.fsObjType == 1 ? result.folders : result.items).push(item.id);
        });
        result.count = result.items.length + result.folders.length;
        return result;
    }

    function rootFolder() {
        var match = /[?&]RootFolder=([^&#]*)/i.exec(location.search);
        return match ? match[1] : '';
    }

    function openDialog(url) {
        if (BatchEdit.LicenseValid == 'False') {
            alert(BatchEdit.InvalidLicenseMessage);
            return;
        }
        SP.UI.ModalDialog.showModalDialog({
            url: url,
            dialogReturnValueCallback: function (result) { SP.UI.ModalDialog.RefreshPage(result); }
        });
    }

    function openForSelection(libraryPage, listPage, separator, query) {
        var selection = selected();
        if (selection.count == 0) {
            alert('Select one or more items first.');
            return;
        }
        openDialog(pageUrl(isLibrary() ? libraryPage : listPage,
            '&items=' + selection.items.join(separator) + '&folders=' + selection.folders.join(separator) + (query || '')));
    }

    // Edit the ticked items at once.
    BatchEdit.PictureClassifyHandler = function () {
        openForSelection('BatchEdit.aspx', 'ListItemEditPage.aspx', '|');
    };

    // Edit the ticked items one by one.
    BatchEdit.PictureClassifyOneByOneHandler = function () {
        openForSelection('EditOneByOne.aspx', 'ListItemEditOneByOnePage.aspx', '|');
    };

    // Edit every item of the folder on screen.
    BatchEdit.ClassifyAllHandler = function () {
        openDialog(pageUrl(isLibrary() ? 'BatchEdit.aspx' : 'ListItemEditPage.aspx', '&ClassifyAll=true&RootFolder=' + rootFolder()));
    };

    // Upload documents, then edit them (RibbonDelegateControl's BatchEditUploadPageUrl); a browser that sends files
    // itself gets the page of several files at once (Upload.aspx: SupportHtml5=1).
    BatchEdit.PictureUploadAndEditHandler = function () {
        openDialog(BatchEditUploadPageUrl + (window.FormData ? '&SupportHtml5=1' : ''));
    };

    // Tags and notes of the ticked items.
    BatchEdit.TagAndNoteActivity = function () {
        var selection = selected();
        if (selection.items.length == 0) {
            alert('Select one or more items first.');
            return;
        }
        openDialog(_spPageContextInfo.webServerRelativeUrl.replace(/\/$/, '') + '/_layouts/15/ElriFen.ListManagement.BatchEdit/TagAndNotePage.aspx?listId='
            + encodeURIComponent(SP.ListOperation.Selection.getSelectedList()) + '&id=' + selection.items.join(','));
    };

    // The library tab's commands (Ribbon.xml), handled by a page component of the list page.
    var commands = {
        'ElriFen.ListManagement.BatchEdit.PictureClassify': BatchEdit.PictureClassifyHandler,
        'ElriFen.ListManagement.BatchEdit.PictureClassifyOneByOne': BatchEdit.PictureClassifyOneByOneHandler,
        'ElriFen.ListManagement.BatchEdit.ClassifyAll': BatchEdit.ClassifyAllHandler,
        'ElriFen.ListManagement.BatchEdit.PictureUploadAndEdit': BatchEdit.PictureUploadAndEditHandler,
        'ElriFen.ListManagement.BatchEdit.BulkCheckIn': function () {
            openForSelection('CheckinPage.aspx', 'CheckinPage.aspx', '|');
        },
        // The ActionHandler first says whether the list has content approval on and one of the ticked items to approve.
        'ElriFen.ListManagement.BatchEdit.BatchApprovalReject': function () {
            var ids = selected().items.join(',');
            var request = new XMLHttpRequest();
            request.open('POST', pageUrl('ActionHandler.aspx', ''));
            request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            request.onload = function () {
                var result = JSON.parse(request.responseText);
                if (!result.Succeed) {
                    alert(result.Message);
                    return;
                }
                openDialog(pageUrl('BatchApprovalPage.aspx', '&ID=' + ids));
            };
            request.send('command=BatchApprovalReject&param=' + encodeURIComponent(ids));
        },
        'ListManagementButton.SharePoint.Ribbon.CustomTabDocLib.TagsAndNotesGroup.Controls.TagAndNoteActivity': BatchEdit.TagAndNoteActivity
    };
    BatchEdit.PageComponent = {
        getId: function () { return 'ElriFen.ListManagement.BatchEdit.PageComponent'; },
        getFocusedCommands: function () { return []; },
        getGlobalCommands: function () {
            var ids = [];
            for (var id in commands) ids.push(id);
            return ids;
        },
        isFocusable: function () { return false; },
        receiveFocus: function () { return false; },
        yieldFocus: function () { return true; },
        canHandleCommand: function (commandId) {
            if (commandId == 'ElriFen.ListManagement.BatchEdit.PictureUploadAndEdit') return ElriFen.ListManagement.HavePermissionCache !== false;
            if (commandId == 'ElriFen.ListManagement.BatchEdit.ClassifyAll') return ElriFen.ListManagement.HaveItemCache !== false;
            return !!commands[commandId];
        },
        handleCommand: function (commandId) {
            if (!commands[commandId]) return false;
            commands[commandId]();
            return true;
        }
    };
    SP.SOD.executeOrDelayUntilScriptLoaded(function () {
        SP.Ribbon.PageManager.get_instance().addPageComponent(BatchEdit.PageComponent);
    }, 'sp.ribbon.js');
})(ElriFen.ListManagement.BatchEdit);

// The tags-and-notes entry of the Actions menu (CustomTagsAndNotes).
var ListManagementButton = window.ListManagementButton || {};
ListManagementButton.SharePoint = { Ribbon: { CustomTabDocLib: { TagsAndNotesGroup: { Controls: {
    TagAndNoteActivity: ElriFen.ListManagement.BatchEdit.TagAndNoteActivity
} } } } };
