// Stand-in for TinyMCE 3.x (tiny_mce.js), which no registry serves (npm's tinymce starts at 4, without the 3.x theme
// and plugins that 030's TinyMceEditor configures): tinyMCE.init leaves the boxes of its editor_selector class as the
// plain text boxes they are (visible, posting their text), and tinymce.activeEditor.execCommand('mceInsertContent',
// false, value), which 029's ColumnPicker writes, inserts the value at the caret of the box last used. Only the members
// the product calls.
var tinymce = {
    activeEditor: null,

    init: function (settings) {
        var selector = settings.editor_selector;
        var isEditable = function (element) {
            return element && element.classList && element.classList.contains(selector);
        };
        var first = function () {
            tinymce.activeEditor = tinymce.activeEditor || tinymce.editorOf(document.getElementsByClassName(selector)[0]);
        };
        if (document.readyState == 'loading') {
            document.addEventListener('DOMContentLoaded', first);
        } else {
            first();
        }
        document.addEventListener('focusin', function (e) {
            if (isEditable(e.target)) {
                tinymce.activeEditor = tinymce.editorOf(e.target);
            }
        });
    },

    editorOf: function (box) {
        return box ? {
            execCommand: function (command, ui, value) {
                if (command != 'mceInsertContent') {
                    return false;
                }
                var start = box.selectionStart, end = box.selectionEnd;
                box.value = box.value.substring(0, start) + value + box.value.substring(end);
                box.focus();
                box.setSelectionRange(start + value.length, start + value.length);
                return true;
            }
        } : null;
    }
};
var tinyMCE = tinymce;
